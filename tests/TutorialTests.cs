using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class TutorialTests
{
	const string Rose = "(NPC) Ranger Rose", Johnny = "(NPC) Vendor Johnny", Step = "Tutorial Camera/Tutorial_", Tap = "tap 5 715";
	static readonly string[] Dialog = { Tap, "wait 1", Tap, "wait 1", Tap, "wait 3" };

	// A new game: the first-time park tutorial leads through each step's one button (ranger, quest, task, store, placing the stand
	// on its marked spot, unlocking the vendor, the kitchen paid with the gems it grants), saves that it is done and is not
	// repeated; the kitchen tutorial then runs when the kitchen opens, with its free ingredients and speed-up.
	[Fact]
	public void TheFirstTimeParkTutorialAndTheKitchenTutorialLeadANewGameAndAreNotRepeated()
	{
		using var game = new GameRun(false);
		string[] commands = new[] {
			"wait 12", "screen", "click " + Rose, "wait 3" }.Concat(Dialog).Concat(new[] {
			"screen", "click Quest Button", "wait 2", "click Settling In", "wait 2", "click Grid/Send Rose on patrol/DoObjectiveButton", "wait 5",
			"screen", "click Task (highlighted) Patrol the Trails/uiUnLocked/StartButton", "wait 65", "click " + Rose, "wait 6" }).Concat(Dialog).Concat(new[] {
			"screen", "click Store Button", "wait 2", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate", "wait 2", "click Confirm Button", "wait 3",
			"screen", "dragon Hot Dog Stand(Clone) -> Place Building Highlight(Clone)", "wait 2",
			"screen", "click Confirm Button", "wait 93", "tapon Hot Dog Stand(Clone)", "wait 3" }).Concat(Dialog).Concat(new[] {
			"screen", "click " + Johnny, "wait 3", "click ItemTemplate(Clone)/FindButton", "wait 3", "click Count the Birds/FindItem", "wait 4",
			"screen", "click Task (highlighted) Count the Birds/uiUnLocked/StartButton", "wait 303", "click " + Rose, "wait 8",
			"screen", "click 2 Mustard Jar", "wait 5", "click " + Johnny, "wait 3", "click ItemTemplate(Clone)/SubmitButton", "wait 4" }).Concat(Dialog).Concat(new[] {
			"click LevelUpMenu/MenuRoot/CloseButton", "wait 2", "click TaskMenu/MenuRoot/Anchor Right/CloseButton", "wait 3" }).Concat(Dialog).Concat(Dialog).Concat(new[] {
			"screen", "click Store Button", "wait 3", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate", "wait 3", "click Confirm Button", "wait 3",
			"screen", "tapon Camp Kitchen(Clone)", "wait 3", "screen", "click BuildingUpgradingMenu/MenuRoot/ButtonCompleteNow", "wait 6",
			"screen", "click HelpMenu/MenuRoot/CloseButton", "wait 4", "tapon Camp Kitchen(Clone)", "wait 4" }).Concat(Dialog).Concat(new[] {
			"screen", "click QuestMenu/MenuRoot/CloseButton", "tapon Camp Kitchen(Clone)", "wait 3", Tap, "wait 2", Tap, "wait 2", "click Camp Burger/uiStateNotStarted/SubmitButton", "wait 2",
			"click Camp Burger/uiStateCraftInProgress/ButtonSpeedUp", "wait 2",
			"click TimerSpeedUpMenu/MenuRoot/uiSpeedUpItems/ScrollParent/Grid/ItemTemplate/UseSpeedUp", "wait 3", "screen", Tap, "wait 2", "screen" }).ToArray();
		string[] s = game.Play(commands).Split("== scene ParkScene");

		Assert.Contains(Step + "Initial1/TextBox/Bubble/Label: Tap the ranger to continue.", s[1]);
		Assert.DoesNotContain("TopBar/Level", s[1]);	// the tutorial keeps the top bar hidden at first
		Assert.Contains(Step + "Initial2/", s[2]);
		Assert.Contains(Step + "Initial6/", s[3]);
		Assert.Contains(Step + "Initial7/TextBox/Bubble/Label: Tap the store button.", s[4]);
		Assert.Contains("TopBar/Currencies/SoftCurrency/CurrencyAmount: 510", s[4]);	// 500 and the patrol's 10
		Assert.Contains(Step + "Initial9/", s[5]);
		Assert.Contains(Step + "Initial10/", s[6]);	// the stand sits on its mark
		Assert.Contains(Step + "Initial11/TextBox/Bubble/Label: Unlock Johnny", s[7]);
		Assert.Contains(Step + "Initial14/", s[8]);
		Assert.Contains(Step + "Initial15/", s[9]);
		Assert.Contains(Step + "Initial17/", s[10]);
		Assert.Contains(Step + "Initial20/", s[11]);
		Assert.Contains("HardCurrency/CurrencyAmount: 11", s[11]);	// granted: what completing it now costs
		Assert.Contains(Step + "Initial21/", s[12]);
		Assert.Contains("[menu] HelpMenu open", s[13]);
		Assert.Contains("HardCurrency/CurrencyAmount: 10", s[13]);
		Assert.Contains("QuestMenu/MenuRoot/QuestName: Offer Food", s[14]);
		Assert.Contains(Step + "Kitchen1/TextBox/Bubble/Label: Tap the kitchen to cook.", s[14]);
		Assert.Contains(Step + "Kitchen7/", s[15]);
		Assert.DoesNotContain(Step, s[16]);
		JsonObject save = game.Save();
		Assert.Equal("True", (string)save["Tutorial_initialParkComplete"]);
		Assert.Equal("True", (string)save["tutorialComplete_Tutorial_Kitchen7"]);
		Assert.Equal("0", (string)save["Quantity_666c5f44-2b4a-4162-84c1-76e94960fa60"]);	// its free speed-up, given and used

		string again = game.Play("wait 20", "screen");
		Assert.DoesNotContain(Step, again);
		Assert.Contains("TopBar/Level/LevelLabel: 2", again);
	}

	// At level 4 the land-expansion tutorial accepts its quest, gives the plot's price once, points at the plot and at the
	// purchase's YES; the land then clears on its timer and completes the quest.
	[Fact]
	public void TheLandExpansionTutorialComesAtLevelFourAndPaysForThePlotOnce()
	{
		using var game = new GameRun();
		game.Play("wait 10");
		game.EditSave(save =>
		{
			save.Remove("tutorialComplete_Tutorial_LandExpansion1");
			save.Remove("tutorialComplete_Tutorial_LandExpansion2");
			save["T Shirts"] = (int.Parse((string)save["T Shirts"]) + 3).ToString();	// level 4, as the save stores it (290 XP: too long to play)
		});

		string[] s = game.Play("wait 20", "screen", "tapon Expansion(Clone)", "wait 2", "click ExpansionMenu/MenuRoot/BuyButton", "wait 2", "screen",
			"click PurchaseConfirm/MenuRoot/ConfirmPurchase", "wait 310", "screen").Split("== scene ParkScene");
		Assert.Contains(Step + "LandExpansion1/TextBox/Bubble/Label: Tap the land to clear it for your park.", s[1]);
		Assert.Contains("SoftCurrency/CurrencyAmount: 1000", s[1]);	// 500 and the plot's price
		Assert.Contains("ExpansionMenu/MenuRoot/TitleText: North Meadow", s[2]);
		Assert.Contains(Step + "LandExpansion2/", s[2]);
		Assert.Contains("SoftCurrency/CurrencyAmount: 500", s[3]);
		Assert.DoesNotContain(Step, s[3]);
		JsonObject save = game.Save();
		Assert.Equal("1", (string)save["Quantity_exp-north-meadow"]);
		Assert.Contains("\"questID\":\"db6fc1fa-8cc9-4df4-a171-1ee1686bfa3d\",\"State\":\"completed\"", (string)save["quests"]);
		Assert.Equal("True", (string)save["tutorialComplete_Tutorial_LandExpansion1"]);
	}
}
