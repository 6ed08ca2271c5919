using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class RoadsTests
{
	const string Editor = "Path Editor/uiEditPaths/";

	// The saved road tiles: "x,y:quarter turns" each, in order.
	static string[] Road(GameRun game) => Regex.Matches(File.ReadAllText(game.SaveFile),
		@"\\""path\\"",\\""uniqueId\\"":\\""[^\\]+\\"",\\""x\\"":\\""(-?\d+)\\"",\\""y\\"":\\""(-?\d+)\\"",\\""rot\\"":(\d)")
		.Select(m => m.Groups[1].Value + "," + m.Groups[2].Value + ":" + m.Groups[3].Value).ToArray();

	[Fact]
	public void LaysExtendsDeletesAndCancelsARoadAcrossARestart()
	{
		using var game = new GameRun();
		// The first tile goes next to the ranger station; the arrows and a drag from the road's end extend it.
		string laid = game.Play("wait 30", "click Edit Mode Button", "click Edit Paths Button", "wait 1", "screen",
			"click " + Editor + "Confirm Button", "wait 1", "click Arrow1", "dragon path(Clone)[2] by 250 0", "wait 1",
			"click Arrow0", "click " + Editor + "Confirm Button", "wait 1", "screen");
		Assert.Contains(Editor + "Delete Button/Label: Delete Tiles", laid);
		Assert.Contains("uiEditMode/Anchor Bottom/Confirm Button/Label: Confirm", laid.Split("== scene").Last());
		// Ends, straights and the corner take their turns from their neighbours.
		Assert.Equal(new[] { "51,78:1", "54,78:1", "57,78:1", "60,78:0", "60,81:2" }, Road(game));

		// After a restart the road is back; delete mode takes the last tile off, and a cancelled new road leaves nothing.
		string again = game.Play("wait 20", "click Edit Mode Button", "click Edit Paths Button", "wait 1",
			"click " + Editor + "Delete Button", "wait 1", "tapon path(Clone)[5]", "wait 1", "click " + Editor + "Confirm Button", "wait 1",
			"click Edit Paths Button", "wait 1", "click " + Editor + "Confirm Button", "wait 1", "click Arrow3", "click " + Editor + "Cancel Button", "wait 1");
		Assert.Contains("park loaded: 10 objects", again);	// the new game's five and the road's five tiles
		Assert.Equal(new[] { "51,78:1", "54,78:1", "57,78:1", "60,78:3" }, Road(game));
	}

	// Escape acts as the editor's Cancel button: a road being laid is dropped, and from delete mode it leaves no tile either.
	[Fact]
	public void EscapeCancelsTheRoadEditor()
	{
		using var game = new GameRun();
		string output = game.Play("wait 30", "click Edit Mode Button", "click Edit Paths Button", "wait 1",
			"click " + Editor + "Confirm Button", "wait 1", "click Arrow1", "key Escape", "wait 1", "click Edit Paths Button", "wait 1",
			"click " + Editor + "Delete Button", "wait 1", "key Escape", "wait 1", "screen");
		Assert.Contains("uiEditMode/Anchor Bottom/Confirm Button/Label: Confirm", output);
		Assert.DoesNotContain(Editor, output.Split("== scene").Last());
		Assert.Empty(Road(game));
	}
}
