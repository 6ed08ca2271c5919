/*
 * Drives whole game runs through scripted commands and checks the save file. XP and coins earned
 * by collecting must survive a restart, a hand-edited value that no longer matches its mirror must
 * make the game quit, and a save stamped with another device's identity must be wiped. Each Play
 * call starts the game over the same save, so a second call is the restart that reloads it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SaveAndLevelTests
{
	/// <summary>
	/// Each round waits 301 seconds, just past the building's 5-minute timer, and then taps it, so
	/// every tap finds it ready to collect.
	/// </summary>
	static string[] CollectRangerStation(int times) =>
		Enumerable.Range(0, times).SelectMany(_ => new[] { "wait 301", "tapon Ranger Station(Clone)" }).ToArray();

	[Fact]
	public void XpFromCollectingRaisesTheLevelAndEverythingComesBackAfterARestart()
	{
		using var game = new GameRun();
		// The starting building pays 20 coins and 5 XP every 5 minutes; level 1 needs 40 XP.
		string first = game.Play(new[] { "wait 30" }.Concat(CollectRangerStation(9)).Concat(new[] { "wait 2", "screen" }).ToArray());
		Assert.Contains("LevelUpMenu/MenuRoot/LevelText: You have reached Level 2!", first);
		Assert.Contains("TopBar/Level/LevelLabel: 2", first);
		Assert.Contains("TopBar/Level/XPLabel: 5/90", first);
		Assert.Contains("SoftCurrency/CurrencyAmount: 680", first);

		string second = game.Play("wait 30", "screen");
		Assert.Contains("Loading save game", second);
		Assert.Contains("TopBar/Level/LevelLabel: 2", second);
		Assert.Contains("TopBar/Level/XPLabel: 5/90", second);
		Assert.Contains("SoftCurrency/CurrencyAmount: 680", second);
		Assert.Contains("HardCurrency/CurrencyAmount: 10", second);
		Assert.Contains("ZombieCurrency/CurrencyAmount: 0", second);
	}

	[Fact]
	public void ASaveValueEditedByHandSoItNoLongerMatchesItsMirrorQuitsTheGame()
	{
		using var game = new GameRun();
		game.Play("wait 30");
		string save = game.SaveFile;
		// Only this one value is changed, to one its mirror can't match, so the mismatch is what
		// the next start has to catch.
		File.WriteAllText(save, File.ReadAllText(save).Replace("\"HandkerchiefID\": \"1253\"", "\"HandkerchiefID\": \"99999.5\""));

		string output = game.Play("wait 30", "screen");
		Assert.Contains("Application.Quit", output);
		Assert.DoesNotContain("CurrencyAmount", output);
	}

	[Fact]
	public void ASaveFromAnotherDeviceIsWipedAndANewGameStarts()
	{
		using var game = new GameRun();
		game.Play("wait 30");
		game.Play("wait 10"); // the identity is stored from the second start on
		string save = game.SaveFile;
		File.WriteAllText(save, Regex.Replace(File.ReadAllText(save), "\"RGUniqueIdentifier\": \"[^\"]*\"", "\"RGUniqueIdentifier\": \"another-device\""));

		string output = game.Play("wait 30", "screen", "click UnsupportedWindow/OkButton", "wait 30", "screen");
		Assert.Contains("Analytics event CHEAT: DeviceId Mismatched", output);
		Assert.Contains("SplashScreen/UnsupportedWindow/Desc: Saved data is corrupt!", output);
		Assert.Contains("Starting a new game", output);
	}
}
