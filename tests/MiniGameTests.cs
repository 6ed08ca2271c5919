using System.IO;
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
	public void AHitDuckScoresAndCollectBringsTheCrateBackToTheParkSaved()
	{
		using var game = new GameRun();
		game.Play("wait 30");
		string savePath = Path.Combine(game.DataDir, "Save.sav");
		JsonObject save = JsonNode.Parse(File.ReadAllText(savePath)).AsObject();
		save["Quantity_wpn-double-barrel"] = "1";	// the player owns the second gun
		File.WriteAllText(savePath, save.ToJsonString());

		// Pick the owned gun, start, and fire when the first duck crosses the sights.
		string output = game.Play("wait 30", "tapon Duck Pond(Clone)", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10",
			"click Weapon Card(Clone)[2]", "click StartHunt", "wait 7.3", "click FireWeapon", "wait 95", "screen",
			"click Results Button", "screen", "click Results Button", "wait 10", "screen");
		Assert.Contains("Duck(Clone) OnGotShot()", output);
		int score = int.Parse(Regex.Match(output, @"ResultsScreen/Score: (\d+)").Groups[1].Value);
		Assert.True(score >= 110, "score " + score);	// 100 a duck, +10% for this gun
		Assert.Contains("Results Button/Label: COLLECT", output);
		int coins = int.Parse(Regex.Match(output, @"Crate1/Reward/TextMesh: (\d+) Coins").Groups[1].Value);
		string park = output.Substring(output.LastIndexOf("== scene"));	// Collect, Continue: back in the park
		Assert.StartsWith("== scene ParkScene", park);
		Assert.Contains("SoftCurrency/CurrencyAmount: " + (500 + coins), park);

		save = JsonNode.Parse(File.ReadAllText(savePath)).AsObject();
		Assert.Equal("wpn-double-barrel", (string)save["MiniGame_Duck Hunting_activeGunId"]);
		Assert.Equal((1253 + coins).ToString(), (string)save["HandkerchiefID"]);
	}

	[Fact]
	public void ABoostSpendsItsItemAndATappedCrateOpensBeforeCollect()
	{
		using var game = new GameRun();
		game.Play("wait 30");
		string savePath = Path.Combine(game.DataDir, "Save.sav");
		JsonObject save = JsonNode.Parse(File.ReadAllText(savePath)).AsObject();
		save["Quantity_itm-call-explosion"] = "1";	// one explosion boost in the inventory
		File.WriteAllText(savePath, save.ToJsonString());

		string output = game.Play("wait 30", "tapon Duck Pond(Clone)", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10",
			"click StartHunt", "wait 7.3", "screen", "click Explosion", "wait 1", "screen", "click Explosion", "wait 95",
			"click prizeCrate1", "screen");
		Assert.Contains("BoostUi/Explosion/Count: 1", output);
		Assert.Contains("Hunting UI/ScoreLabel: 200", output);	// the two ducks in view exploded
		Assert.Contains("BoostUi/Explosion/Count: 0", output);
		Assert.Single(Regex.Matches(output, "Explosion, numDucks in"));	// the second press had nothing to spend
		string results = output.Substring(output.LastIndexOf("== scene"));
		Assert.Matches(@"Crate1/Reward/TextMesh: \S", results);	// opened by the tap, before Collect
		Assert.DoesNotContain("Crate2/Reward", results);
		Assert.Equal("0", (string)JsonNode.Parse(File.ReadAllText(savePath))["Quantity_itm-call-explosion"]);
	}

	[Fact]
	public void ThePrizeWheelLoadsItsRoundAndCollectBringsThePrizeBackToTheParkSaved()
	{
		using var game = new GameRun();
		game.Play("wait 30");
		string savePath = Path.Combine(game.DataDir, "Save.sav");
		JsonObject save = JsonNode.Parse(File.ReadAllText(savePath)).AsObject();
		// The Prize Wheel, built (as the store would leave it), and the wheel's gun picked on an earlier play.
		JsonObject decorations = JsonNode.Parse((string)save["decorations"]).AsObject(), concessions = JsonNode.Parse((string)save["concessions"]).AsObject();
		decorations["DecorationList"].AsArray().Add(new JsonObject { ["toolId"] = "bld-prize-wheel", ["uniqueId"] = "wheel-1", ["x"] = "5", ["y"] = "-10", ["rot"] = 0, ["modelIndex"] = 0 });
		JsonObject pond = concessions["ConcessionDataList"][0].AsObject();
		concessions["ConcessionDataList"].AsArray().Add(new JsonObject { ["uniqueId"] = "wheel-1", ["toolId"] = "bld-prize-wheel", ["lastCollectTime"] = (string)pond["lastCollectTime"],
			["constructionFinishTime"] = (string)pond["constructionFinishTime"], ["level"] = 1, ["underConstruction"] = false });
		save["decorations"] = decorations.ToJsonString();
		save["concessions"] = concessions.ToJsonString();
		save["Quantity_bld-prize-wheel"] = "1";
		save["MiniGame_Spin Game_activeGunId"] = "wpn-wheel-shotgun";
		File.WriteAllText(savePath, save.ToJsonString());

		string output = game.Play("wait 30", "tapon Prize Wheel(Clone)", "screen", "click LoadMiniGameMenu/MenuRoot/uiUnlocked/Confirm", "wait 10",
			"click StartHunt", "wait 6.5", "click FireWeapon", "wait 1", "click FireWeapon", "wait 95",
			"click Results Button", "screen", "click Results Button", "wait 10", "screen");
		Assert.Contains("LoadMiniGameMenu/MenuRoot/TitleText: Prize Wheel Spin", output);
		Assert.Contains("Load level 'SpinWheel'", output);
		Assert.Contains("Duck(Clone) OnGotShot()", output);
		Assert.Contains("Crate1/Reward/TextMesh: 50 Coins", output);
		string park = output.Substring(output.LastIndexOf("== scene"));
		Assert.StartsWith("== scene ParkScene", park);
		Assert.Contains("SoftCurrency/CurrencyAmount: 550", park);

		save = JsonNode.Parse(File.ReadAllText(savePath)).AsObject();
		Assert.Equal("1303", (string)save["HandkerchiefID"]);	// 1253 + the 50 coins
		Assert.NotNull(save["MiniGame_NextPlayTime_mg-spin-wheel"]);
	}
}
