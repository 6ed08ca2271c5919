using System.Linq;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

public class QuestTests
{
	const string Rose = "(NPC) Ranger Rose";

	// Settling In as a player plays it: Rose's welcome, her patrol, the Hot Dog Stand from the store, and Vendor Johnny
	// unlocked with the Mustard Jar of her "Count the Birds" task; its reward brings level 2, whose menu is closed.
	public static readonly string[] SettlingIn = {
		"wait 10", "screen", "click " + Rose, "wait 2", "screen", "wait 25", "screen",
		"click " + Rose, "wait 1", "click Task Patrol the Trails/uiUnLocked/StartButton", "wait 70",
		"click " + Rose, "wait 3", "screen", "click " + Rose, "wait 1", "click Task Count the Birds/uiUnLocked/StartButton",
		"click QuestMenu/MenuRoot/CloseButton", "click Store Button", "wait 2", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate", "wait 2",
		"click Confirm Button", "wait 90", "tapon Hot Dog Stand(Clone)", "wait 220", "click " + Rose, "wait 3", "click 2 Mustard Jar", "wait 3",
		"click (NPC) Vendor Johnny", "wait 3", "click ItemTemplate(Clone)/SubmitButton", "wait 5", "click LevelUpMenu/MenuRoot/CloseButton", "wait 3", "screen" };

	// Then A Proper Kitchen (the Camp Kitchen built) while Rose counts the birds again, her Mustard Jar collected at the end.
	public static readonly string[] SettlingInAndAProperKitchen = SettlingIn.Concat(new[] {
		"click QuestCompletedMenu/MenuRoot/CloseButton", "wait 42", "click " + Rose, "click " + Rose, "click Task Count the Birds/uiUnLocked/StartButton",
		"wait 22", "click QuestMenu/MenuRoot/CloseButton", "click Store Button", "wait 2", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate", "wait 2",
		"click Confirm Button", "wait 150", "tapon Camp Kitchen(Clone)", "wait 3", "click QuestCompletedMenu/MenuRoot/CloseButton", "wait 150",
		"click QuestMenu/MenuRoot/CloseButton", "click " + Rose, "wait 3", "click 2 Mustard Jar", "wait 3" }).ToArray();

	[Fact]
	public void AStoryQuestIsAcceptedAdvancedByTheGameCompletedAndComesBackAfterARestart()
	{
		using var game = new GameRun();
		string run = game.Play(SettlingIn.Concat(new[] { "click QuestCompletedMenu/MenuRoot/CloseButton", "wait 1", "screen", "wait 30" }).ToArray());
		string[] screens = run.Split("== scene ParkScene").Skip(1).ToArray();
		Assert.Contains("(NPC) Ranger Rose/UiRoot/exclamation: !", screens[0]);	// her quest marker
		Assert.Contains("SpeechBubbleText: Welcome to the park!", screens[1]);
		Assert.Contains("[menu] QuestMenu open", screens[2]);
		Assert.Contains("QuestMenu/MenuRoot/QuestName: Settling In", screens[2]);
		Assert.Contains("Grid/Send Rose on patrol/ItemQuantity: 0/1", screens[2]);
		Assert.Contains("Rewards/RewardTemplate/Reward: 50", screens[2]);
		Assert.Contains("Grid/Send Rose on patrol/ItemQuantity: 1/1", screens[3]);
		Assert.Contains("[menu] QuestCompletedMenu open", screens[4]);
		Assert.Contains("completed the quest \"Settling In\"", screens[4]);
		Assert.Contains("SoftCurrencyGroup/SoftCurrencyReward: 50", screens[4]);
		Assert.Contains("XpGroup/XpReward: 20", screens[4]);
		Assert.DoesNotContain("QuestCompletedMenu", screens[5]);	// its button closes it
		string quests = game.Save()["quests"].ToString();
		Assert.Contains("\"questID\":\"qst-settling-in\",\"State\":\"completed\"", quests);

		// After a restart the completed quest stays done and the follow-up is the one offered.
		string again = game.Play("wait 30", "click " + Rose, "wait 25", "screen");
		Assert.Contains("QuestMenu/MenuRoot/QuestName: A Proper Kitchen", again);
		Assert.Contains("Build the Camp Kitchen/ItemQuantity: 0/1", again);
	}

	[Fact]
	public void SubmitHandsInTheObjectivesItemsFromTheInventory()
	{
		using var game = new GameRun();
		game.Play(SettlingInAndAProperKitchen);

		string run = game.Play("wait 10", "click " + Rose, "wait 3", "screen",
			"click Grid/Stock the Mustard/DoObjectiveButton", "wait 3", "screen");
		string[] screens = run.Split("== scene ParkScene");
		Assert.Contains("QuestMenu/MenuRoot/QuestName: Mustard Supply", screens[1]);
		Assert.Contains("Grid/Stock the Mustard/DoObjectiveButton/Text: SUBMIT", screens[1]);
		Assert.Contains("Grid/Stock the Mustard/ItemQuantity: 1/1", screens[1]);
		Assert.DoesNotContain("Stock the Mustard/DoObjectiveButton", screens[2]);
		JsonObject save = game.Save();
		Assert.Equal("0", save["Quantity_itm-mustard"].ToString());
		Assert.Contains("\"objectivesCompleted\":\"obj-kitchen-mustard\"", save["quests"].ToString());
	}

	// Mustard Supply handed in from the quest list with the view panned far from Rose, its giver: its reward labels fly
	// from the default position to the top bar and are gone.
	[Fact]
	public void TheRewardsOfAQuestCompletedWithItsGiverOffScreenFlyToTheTopBar()
	{
		using var game = new GameRun();
		game.Play(SettlingInAndAProperKitchen);

		string run = game.Play("wait 10", "click " + Rose, "wait 3", "click QuestMenu/MenuRoot/CloseButton", "wait 3",
			"drag 100 650 1200 100", "drag 100 650 1200 100", "click Quest Button", "wait 1", "click Mustard Supply", "wait 1",
			"click Grid/Stock the Mustard/DoObjectiveButton", "wait 3", "screen", "click QuestCompletedMenu/MenuRoot/CloseButton", "wait 5", "screen");
		string[] screens = run.Split("== scene ParkScene");
		Assert.Contains("completed the quest \"Mustard Supply\"", screens[1]);
		Assert.Contains("Amount: + 30", screens[1]);
		Assert.DoesNotContain("Amount: +", screens[2]);
		Assert.Contains("TopBar/Level/XPLabel: 80/90", screens[2]);
		Assert.Contains("SoftCurrency/CurrencyAmount: 415", screens[2]);
	}
}
