// Stand-in for Path-o-logical's PoolManager (not the real plug-in): the game only names its namespace
// (DuckShootTutorial's `using PathologicalGames`), so nothing else is provided.
namespace PathologicalGames
{
	public static class PoolManager { }
}
