/*
 * Plays the game through menus, keys, sliders and a time server to check three things: the exit
 * question, saved options with notification scheduling, and an offline notice. Output is split on
 * the scene marker that each screen command prints. Index 0 is everything before the first screen,
 * and index n holds the nth screen plus whatever follows it.
 */
using System.Globalization;
using System.IO;
using Xunit;

public class SettingsAndExitTests
{
	/// <summary>
	/// Text of the exit confirmation, used to tell whether the question is on screen.
	/// </summary>
	const string ExitQuestion = "MessagePopupMenu/MenuRoot/Desc: Do you wish to exit the game?";

	[Fact]
	public void EscapeAsksToExitNoOrASecondEscapeClosesItYesQuits()
	{
		using var game = new GameRun();
		// Escape over the main menu's About goes back to its Options and asks nothing; a second Escape closes the menu.
		string[] screens = game.Play("wait 30", "click Main Menu Button", "click ButtonAbout", "key Escape", "screen", "key Escape",
			"key Escape", "screen", "click Options/Option Template[2]", "screen",
			"key Escape", "key Escape", "screen", "key Escape", "click Options/Option Template[1]", "wait 5", "screen").Split("== scene");
		// Screen 1 follows Escape over About, with the menu still open on its options. Escape then
		// closes the menu and the next Escape asks to exit (screen 2), and Option Template[2]
		// answers no (screen 3).
		Assert.Contains("[menu] MainMenu open", screens[1]);
		Assert.Contains("uiOptions/HardCurrencySpendConfirm/RadioLabel", screens[1]);
		Assert.DoesNotContain(ExitQuestion, screens[1]);
		Assert.DoesNotContain("[menu] MainMenu open", screens[2]);
		Assert.Contains("[menu] ExitAppConfirmMenu open", screens[2]);
		Assert.Contains(ExitQuestion, screens[2]);
		Assert.DoesNotContain(ExitQuestion, screens[3]);
		Assert.DoesNotContain(ExitQuestion, screens[4]);
		// Option Template[1] answers yes, so the game quits before the last screen command prints,
		// which is why there are five pieces and not six.
		Assert.Contains("Application.Quit", screens[4]);
		Assert.Equal(5, screens.Length);
	}

	[Fact]
	public void OptionsAndTheMusicKeyAreSavedAndPauseSchedulesTheComeBackAndConstructionRemindersWhichResumeCancels()
	{
		using var game = new GameRun();
		string output = game.Play("wait 30", "click Store Button", "wait 2", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate", "wait 1",
			"click Confirm Button", "wait 1", "pause", "resume");
		// The backreference requires the cancel to name the same id that pause scheduled, both for
		// the come-back reminder and for the stand still under construction.
		Assert.Matches(@"notification (\d+) at .*: .*misses you![\s\S]*cancel notification \1", output);
		Assert.Matches(@"notification (\d+) at .*: .*Building Hot Dog Stand is ready![\s\S]*cancel notification \1", output);

		output = game.Play("wait 30", "click Main Menu Button", "screen", "click PushNotifications/Off", "click HardCurrencySpendConfirm/On",
			"slide MusicVolume 0.25", "slide FxVolume 0.5", "slide VoiceVolume 0", "click MainMenu/MenuRoot/CloseButton", "key M", "wait 1",
			"pause", "resume", "click Main Menu Button", "click ButtonHelp", "wait 1", "screen");
		Assert.Contains("[menu] MainMenu open", output);
		Assert.Contains("[menu] HelpMenu open", output);
		Assert.DoesNotContain("HelpMenu/MenuRoot/SettingText", output);	// the settings hint is the tutorial's
		// With push notifications switched off, this pause schedules no come-back reminder.
		Assert.DoesNotContain("misses you!", output);
		string save = File.ReadAllText(game.SaveFile);
		Assert.Contains("\"Options_PushNotifications\": \"False\"", save);
		Assert.Contains("\"Options_HardCurrencySpendConfirm\": \"True\"", save);
		Assert.Contains("\"MusicOn\": \"False\"", save);
		// The volumes are where the finger left the sliders, and a restart keeps them.
		game.Play("wait 30");
		var options = game.Save();
		// The saved volumes are strings. Parsing with the invariant culture keeps the decimal
		// point readable, and the comparison holds to three decimals.
		Assert.Equal(0.25, float.Parse((string)options["Options_MusicVol"], CultureInfo.InvariantCulture), 3);
		Assert.Equal(0.5, float.Parse((string)options["Options_FxVol"], CultureInfo.InvariantCulture), 3);
		Assert.Equal(0, float.Parse((string)options["Options_VOVol"], CultureInfo.InvariantCulture), 3);
	}

	[Fact]
	public void WhenTheTimeServerStopsAnsweringTheParkSaysSoUntilItAnswersAgain()
	{
		using var game = new GameRun();
		// The notice takes the touches on Rose (her quest), the ready Ranger Station, the Store and Main Menu buttons; one Escape closes it
		// without the exit question, and then the station collects (5 XP) and the store opens offline.
		string[] screens = game.Start("--offline", "server start", "wait 300", "server stop", "pause", "resume", "tapon (NPC) Ranger Rose",
			"tapon Ranger Station(Clone)", "click Store Button", "click Main Menu Button", "wait 2", "screen", "key Escape", "tapon Ranger Station(Clone)", "wait 2",
			"click Store Button", "wait 2", "click CurrencyTab", "wait 1", "screen", "server start", "pause", "resume", "wait 2", "screen").Split("== scene");
		// While the server is stopped the notice takes every touch, so no quest is accepted, no XP
		// is gained, and neither the store nor the main menu opens.
		Assert.Contains("[menu] InternetRequiredMenu open", screens[1]);
		Assert.Contains("uiConnectionFailed/Desc: Could not connect to server.", screens[1]);
		Assert.Contains("NumAcceptedQuests: 0", screens[1]);
		Assert.Contains("XPLabel: 0/40", screens[1]);
		Assert.DoesNotContain("[menu] StoreMenuScript open", screens[1]);
		Assert.DoesNotContain("[menu] MainMenu open", screens[1]);
		Assert.DoesNotContain("InternetRequiredMenu", screens[2]);
		Assert.Contains("XPLabel: 5/40", screens[2]);
		Assert.DoesNotContain(ExitQuestion, screens[2]);
		Assert.Contains("StoreMenu/MenuRoot/NotificationText: You are offline.", screens[2]);
		// After the server starts again, pause and resume recheck it, and the store drops its
		// offline notice and lists the currency packs.
		Assert.DoesNotContain("You are offline.", screens[3]);
		Assert.Contains("ItemTemplate/NameText: Sack of Coins", screens[3]);
	}
}
