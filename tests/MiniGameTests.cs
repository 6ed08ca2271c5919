using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class MiniGameTests
{
	[Fact]
	public void TheDuckPondLoadsTheShootingRoundAndItsCooldownLocksPlay()
	{
		using var game = new GameRun();
		string first = game.Play("wait 30", "tapon Duck Pond(Clone)", "screen",
			"click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10", "screen", "click StartHunt", "wait 5", "screen");
		Assert.Contains("LoadMiniGameMenu/MenuRoot/TitleText: Duck Shoot", first);
		Assert.Contains("Load level 'SpinWheel'", first);
		Assert.Contains("Weapon Card(Clone)/Name: Pump Shotgun", first);
		Assert.Contains("ChangeState from weaponSelect to play", first);
		Assert.Contains("HuntController/Hunting UI/TimeLeftLabel: 1m", first);

		// The round set the cooldown: the building's menu is locked and Play does not start the game.
		string second = game.Play("wait 30", "tapon Duck Pond(Clone)", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 5", "screen");
		Assert.Contains("uiLocked/Desc: The spin game will be ready in...", second);
		Assert.DoesNotContain("Load level 'SpinWheel'", second);
		Assert.Contains("== scene ParkScene", second);
	}

	[Fact]
	public void TwoQuickHitsMakeAStreakAndCollectBringsTheCrateBackToTheParkSaved()
	{
		using var game = new GameRun();
		// Pick the owned gun, start, fire when the first duck crosses the sights and again as the next one does.
		string output = game.Play("wait 30", "tapon Duck Pond(Clone)", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10",
			"click Weapon Card(Clone)[1]", "click StartHunt", "wait 7.3", "click FireWeapon", "wait 0.55", "click FireWeapon", "wait 0.5", "screen", "wait 95", "screen",
			"click Results Button", "screen", "click Results Button", "wait 10", "screen");
		Assert.Equal(2, Regex.Matches(output, @"Duck\(Clone\) OnGotShot\(\)").Count);
		Assert.Contains("StreakText(Clone): STREAK x2", output);
		Assert.DoesNotContain("Exception", output);
		int score = int.Parse(Regex.Match(output, @"ResultsScreen/Score: (\d+)").Groups[1].Value);
		Assert.True(score >= 200, "score " + score);
		Assert.Contains("Results Button/Label: COLLECT", output);
		int coins = int.Parse(Regex.Match(output, @"Crate1/Reward/TextMesh: (\d+) Coins").Groups[1].Value);
		string park = output.Substring(output.LastIndexOf("== scene"));	// Collect, Continue: back in the park
		Assert.StartsWith("== scene ParkScene", park);
		Assert.Contains("SoftCurrency/CurrencyAmount: " + (500 + coins), park);

		JsonObject save = game.Save();
		Assert.Equal("411fddbd-baa7-4417-9b9a-a5cbc802976f", (string)save["MiniGame_Duck Hunting_activeGunId"]);	// the new game's Pump Shotgun
		Assert.Equal((1253 + coins).ToString(), (string)save["HandkerchiefID"]);
	}

	// The Camp Kitchen's Blast Call row unlocked with a bread roll (the unlock gives no call), then crafted twice (2 gems each):
	// the first craft ends while the game starts again, the second with the menu shut.
	[Fact]
	public void CraftedBlastCallsAreTheRoundsBoostsAndATappedCrateOpensBeforeCollect()
	{
		using var game = new GameRun();
		game.Play([.. CraftingTests.KitchenWithIngredients[..10],
			"click Blast Call/uiStateNotStarted/Ingredients/CraftItemTemplate", "wait 1", "click BuyButton", "wait 1", "click Blast Call/uiStateNotStarted/SubmitButton",
			"wait 70", "click CraftingMenu/MenuRoot/CloseButton", "tapon Camp Kitchen(Clone)", "wait 2", "click Blast Call/uiStateCraftComplete/UseOrRefuelButton", "wait 58"]);
		string output = game.Play("wait 70", "tapon Camp Kitchen(Clone)", "wait 2", "click Blast Call/uiStateCraftComplete/UseOrRefuelButton", "wait 1",
			"click CraftingMenu/MenuRoot/CloseButton", "wait 70", "tapon Duck Pond(Clone)", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10",
			"click StartHunt", "wait 7.3", "screen", "click Explosion", "wait 1", "screen",
			"click Explosion", "wait 1", "click Explosion", "wait 95", "click prizeCrate1", "screen");
		Assert.DoesNotContain("Exception", output);
		Assert.Contains("BoostUi/Explosion/Count: 2", output);
		Assert.Contains("Hunting UI/ScoreLabel: 200", output);	// the two ducks in view exploded
		Assert.Contains("BoostUi/Explosion/Count: 1", output);
		Assert.Equal(2, Regex.Matches(output, "Explosion, numDucks in").Count);	// the third press had nothing to spend
		string results = output.Substring(output.LastIndexOf("== scene"));
		Assert.Matches(@"Crate1/Reward/TextMesh: \S", results);	// opened by the tap, before Collect
		Assert.DoesNotContain("Crate2/Reward", results);
		Assert.Equal("0", (string)game.Save()["Quantity_itm-call-explosion"]);
	}

	// From a new game: collect the Ranger Station to level 2, build the Prize Wheel from the store, tap it when built (its
	// gun comes with it), play with that gun and collect.
	[Fact]
	public void ThePrizeWheelBuiltFromTheStorePlaysItsRoundAndCollectBringsThePrizeBackToTheParkSaved()
	{
		using var game = new GameRun();
		string output = game.Play(new[] { "wait 30" }.Concat(Enumerable.Range(0, 8).SelectMany(_ => new[] { "wait 301", "tapon Ranger Station(Clone)" })).Concat(new[] {
			"click LevelUpMenu/MenuRoot/CloseButton", "click Store Button", "wait 2", "click BuildingsTab", "wait 1", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate[1]", "wait 2",
			"click Confirm Button", "wait 130", "tapon Prize Wheel(Clone)", "wait 3", "tapon Prize Wheel(Clone)", "screen",
			"click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10", "screen", "click Weapon Card(Clone)", "click StartHunt", "wait 6.5",
			"click FireWeapon", "wait 1", "click FireWeapon", "wait 95", "click Results Button", "screen", "click Results Button", "wait 10", "screen" }).ToArray());
		Assert.Contains("LoadMiniGameMenu/MenuRoot/TitleText: Prize Wheel Spin", output);
		Assert.Contains("Weapon Card(Clone)/Name: Wheel Shotgun", output);
		Assert.Contains("Duck(Clone) OnGotShot()", output);
		Assert.Contains("Crate1/Reward/TextMesh: 50 Coins", output);
		Assert.DoesNotContain("Exception", output);
		string park = output.Substring(output.LastIndexOf("== scene"));
		Assert.StartsWith("== scene ParkScene", park);
		Assert.Contains("SoftCurrency/CurrencyAmount: 460", park);	// 500 + 8 x 20 - 250 + the 50 coins

		JsonObject save = game.Save();
		Assert.Equal("wpn-wheel-shotgun", (string)save["MiniGame_Spin Game_activeGunId"]);
		Assert.Equal("1213", (string)save["HandkerchiefID"]);
		Assert.NotNull(save["MiniGame_NextPlayTime_mg-spin-wheel"]);
	}

	[Fact]
	public void TheDuckShootTutorialRunsOnTheFirstPlayOnly()
	{
		using var game = new GameRun();
		game.Play("wait 30");
		game.EditSave(save => { foreach (int n in new[] { 1, 5, 7, 8, 9, 10 }) save.Remove("tutorialComplete_Tutorial Duck Shoot " + n); });

		// START, a missed shot, a tap, the boost given; at the results a tap, the crate, a tap, Collect and Continue.
		string first = game.Play("wait 30", "tapon Duck Pond(Clone)", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10", "screen",
			"click StartHunt", "wait 1", "click FireWeapon", "wait 3", "screen", "tap 5 715", "wait 2", "screen", "click Explosion", "wait 95",
			"tap 5 715", "wait 6", "click prizeCrate1", "wait 2", "tap 5 715", "click Results Button", "click Results Button", "wait 10");
		Assert.Contains("Tutorial Duck Shoot 1/TextBox/Bubble/Label: Tap START to begin the hunt.", first);
		Assert.Contains("Tutorial Duck Shoot 5/TextBox/Bubble/Label: Missed!", first);
		Assert.Contains("Tutorial Duck Shoot 7/TextBox/Bubble/Label: Here is a free Explosion boost.", first);
		JsonObject done = game.Save();
		foreach (int n in new[] { 1, 5, 7, 8, 9, 10 })
			Assert.Equal("True", (string)done["tutorialComplete_Tutorial Duck Shoot " + n]);

		// The next play, once the hour's cooldown is over, shows no step.
		string second = game.Play("wait 3600", "tapon Duck Pond(Clone)", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10", "screen",
			"click StartHunt", "wait 1", "click FireWeapon", "wait 3", "screen");
		Assert.Contains("ChangeState from weaponSelect to play", second);
		Assert.DoesNotContain("Tutorial Duck Shoot", second);
	}

	[Fact]
	public void AVarmintAimedAtByADragIsHitAndScoresItsKill()
	{
		using var game = new GameRun();
		// The first varmint pops up or runs in from a side; the drag turns the view until the crosshair stands on it.
		string output = game.Play("wait 30", "tapon Varmint Range(Clone)", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10",
			"click StartHunt", "wait 2.5", "dragon Crosshair -> Beaver(Clone)", "click FireWeapon", "wait 1", "screen");
		Assert.Contains("Beaver(Clone) OnGotShot()", output);
		Assert.Contains("Hunting UI/ScoreLabel: 100", output);	// the Beaver's killScore, no streak yet
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void CompleteNowAfterARoundChargesAndUnlocksPlay()
	{
		using var game = new GameRun();
		// The speed-up menu opened and closed before the round (the ranger station's income timer), then a round lost.
		string output = game.Play("wait 30", "tapon Ranger Station(Clone)", "wait 2", "tapon Ranger Station(Clone)", "wait 2",
			"click ConcessionMenu/MenuRoot/ButtonSpeedUp", "wait 1", "screen", "click TimerSpeedUpMenu/MenuRoot/CloseButton", "wait 1",
			"tapon Varmint Range(Clone)", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10", "click StartHunt", "wait 95",
			"click Results Button", "click Results Button", "wait 10", "tapon Varmint Range(Clone)", "wait 1", "screen",
			"click LoadMiniGameMenu/MenuRoot/uiLocked/ButtonCompleteNow", "wait 1", "screen");
		string[] screens = output.Split("== scene");
		Assert.Contains("[menu] TimerSpeedUpMenu open", screens[1]);
		Assert.Contains("uiLocked/ButtonCompleteNow/Cost: 5", screens[^2]);
		Assert.Contains("HardCurrency/CurrencyAmount: 5", screens[^1]);	// 10 gems, less the 5
		Assert.Contains("LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm/Label: Play", screens[^1]);
		Assert.DoesNotContain("no view named", output);
	}
}
