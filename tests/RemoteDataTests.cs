using System.IO;
using Xunit;

/// <summary>The remote game data check (AmazonS3) against the local server's tag.txt and Game_Data.p.</summary>
public class RemoteDataTests
{
	[Fact]
	public void NewTagFetchesTheGameDataOnceAndSavesTheTag()
	{
		using var game = new GameRun(false);
		game.Play("wait 10"); // a new game: its defaults wipe the tag saved during the splash
		string fetched = game.Play("wait 10"), again = game.Play("wait 10");

		Assert.Contains("GET http://127.0.0.1:8765/tag.txt", fetched);
		Assert.Contains("GET http://127.0.0.1:8765/Game_Data.p", fetched);
		Assert.True(File.Exists(Path.Combine(game.DataDir, "webgamedata.xml")));
		Assert.Contains("\"webtag\": \"1\"", File.ReadAllText(game.SaveFile));
		Assert.Contains("GET http://127.0.0.1:8765/tag.txt", again);
		Assert.DoesNotContain("Game_Data.p", again);
	}
}
