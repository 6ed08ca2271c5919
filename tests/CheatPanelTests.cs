using Xunit;

public class CheatPanelTests
{
	[Fact]
	public void WithItsTwoSwitchesOnTheCheatPanelOpensFromItsButtonAndItsButtonsAct()
	{
		using var game = new GameRun();
		game.ChangeViews(("Scenes/0LoadFirst.view", "use_CHEATS: false", "use_CHEATS: true"), ("Scenes/InitObjects.view", "cheatsEnabled: false", "cheatsEnabled: true"));
		// The Ranger Station collected (5 XP), its next collection minutes away. The panel's button at the top left, then Reset Collection Timers,
		// SoftCurrency's "+", Quick Timers, Ignore Player Level in Store, Save Now and "<"; two more collections, the second a quick one.
		string[] screens = game.Play("wait 300", "tapon Ranger Station(Clone)", "wait 3", "tapon Ranger Station(Clone)", "wait 3", "screen", "tap 91 634", "screen", "tap 823 576", "tap 291 504",
			"tap 1006 576", "tap 91 360", "tap 1006 36", "screen", "tap 25 36", "wait 1", "tapon Ranger Station(Clone)", "wait 5",
			"tapon Ranger Station(Clone)", "wait 3", "screen").Split("== scene");
		Assert.Contains("XPLabel: 5/40", screens[1]);
		Assert.Contains("[button] v 001 / FPS: 30 at 91 634", screens[1]);
		Assert.Contains("[label] SoftCurrency: 520 at 91 504", screens[2]);
		Assert.Contains("[button] + at 291 504", screens[2]);
		Assert.Contains("[button] Quick Timers: False at 1006 576", screens[2]);
		Assert.Contains("[button] Reset Collection Timers at 823 576", screens[2]);
		Assert.Contains("[label] SoftCurrency: 10520", screens[3]);
		Assert.Contains("[button] Quick Timers: True", screens[3]);
		Assert.Contains("[button] Ignore Player Level in Store: True", screens[3]);
		Assert.DoesNotContain("Quick Timers", screens[4]);
		Assert.Contains("XPLabel: 15/40", screens[4]);
		var save = game.Save();
		Assert.Equal("True", (string)save["Cheat_quickTimers"]);
		Assert.Equal("True", (string)save["Cheat_ignorePlayerLevelInStore"]);
	}
}
