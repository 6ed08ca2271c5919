using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

public class BootTests
{
	// A new game opens on the first-time park tutorial (which hides the top bar until its first task is done); once the save
	// marks it done, the next start comes back from the save to the park's top bar with the new game's level and currencies.
	[Fact]
	public void BootsFromTheSplashToTheParkAndComesBackFromTheSave()
	{
		using var game = new GameRun(false);
		string first = game.Play("wait 30", "screen");
		Assert.Contains("Starting a new game", first);
		Assert.Contains("== scene ParkScene", first);
		Assert.Contains("Tutorial_Initial1/TextBox/Bubble/Label: Tap the ranger to continue.", first);

		game.EditSave(save => save["Tutorial_initialParkComplete"] = "True");
		string second = game.Play("wait 30", "screen");
		Assert.DoesNotContain("Starting a new game", second);
		Assert.DoesNotContain("Tutorial_Initial1", second);
		Assert.Contains("TopBar/Level/LevelLabel: 1", second);
		Assert.Contains("TopBar/Currencies/SoftCurrency/CurrencyAmount: 500", second);
		Assert.Contains("TopBar/Currencies/HardCurrency/CurrencyAmount: 10", second);
	}

	[Fact]
	public void WithTheTimeServerDownTheBootWaitsForRetry()
	{
		using var game = new GameRun();
		string output = game.Start("--offline", "wait 15", "screen", "server start", "click RetryButton", "wait 40", "screen");
		int retry = output.IndexOf("Could not connect to server. / Please check your internet connection.");
		Assert.True(retry >= 0, output);
		Assert.Contains("== scene ParkScene", output.Substring(retry));
	}

	// Two text entries under one name, as a data edit can leave them: the game data still loads and the park opens.
	[Fact]
	public void TextEntriesSharingANameStillLoadTheGameData()
	{
		using var game = new GameRun();
		game.ChangeViews();
		// The three copies of the build's asset are the same: base64 of LZF. It is written back as the build writes it, in
		// literal runs (a control byte n, then n + 1 plain bytes).
		string[] assets = { "Server/Game_Data.p", "RemoteData/Game_Data_compressed.txt", "WelvinorGamesData/game_variable_api_files/cdn_files/Game_Data_compressed.txt" };
		string text = Encoding.UTF8.GetString(CLZF2.Decompress(Convert.FromBase64String(File.ReadAllText(Path.Combine(game.ProgramDir, "Resources", assets[0])))));
		string entry = "<MainCategoryData><Name>Welcome</Name>";
		int start = text.IndexOf(entry), end = text.IndexOf("</MainCategoryData>", start) + "</MainCategoryData>".Length;
		byte[] data = Encoding.UTF8.GetBytes(text.Insert(end, text[start..end].Replace("txt-welcome", "txt-welcome-back").Replace("Welcome to the park!", "Welcome back!")));
		string changed = Convert.ToBase64String(data.Chunk(32).SelectMany(run => run.Prepend((byte)(run.Length - 1))).ToArray());
		foreach (string asset in assets) File.WriteAllText(Path.Combine(game.ProgramDir, "Resources", asset), changed);
		string run = game.Play("wait 30", "screen");
		Assert.DoesNotContain("same key", run);
		Assert.Contains("TopBar/Level/LevelLabel: 1", run);
	}
}
