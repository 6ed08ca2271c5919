using System.Linq;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

public class QuestTests
{
	const string Johnny = "c37757da-616f-4055-96db-1e157395ba64";

	[Fact]
	public void AStoryQuestIsAcceptedAdvancedByTheGameCompletedAndComesBackAfterARestart()
	{
		using var game = new GameRun();
		game.Play("wait 20");
		// Vendor Johnny already owned, as after his unlock (issue 12's job): the quest's "Unlock Character" objective is met on acceptance.
		game.EditSave(save => save["Quantity_" + Johnny] = "1");

		string run = game.Play(
			"wait 10", "screen", "click (NPC) Ranger Rose", "wait 2", "screen", "wait 25", "screen",
			"click (NPC) Ranger Rose", "wait 1", "click Task Patrol the Trails/uiUnLocked/StartButton", "wait 70",
			"click (NPC) Ranger Rose", "wait 3", "screen", "click QuestMenu/MenuRoot/CloseButton",
			"click Store Button", "wait 2", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate", "wait 2", "click Confirm Button",
			"wait 90", "tapon Hot Dog Stand(Clone)", "wait 3", "screen",
			"click QuestCompletedMenu/MenuRoot/CloseButton", "wait 1", "screen", "wait 30");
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
		string again = game.Play("wait 30", "click (NPC) Ranger Rose", "wait 25", "screen");
		Assert.Contains("QuestMenu/MenuRoot/QuestName: A Proper Kitchen", again);
		Assert.Contains("Build the Camp Kitchen/ItemQuantity: 0/1", again);
	}

	[Fact]
	public void SubmitHandsInTheObjectivesItemsFromTheInventory()
	{
		using var game = new GameRun();
		game.Play("wait 20");
		// As after the first two quests and a "Count the Birds" task: Settling In and A Proper Kitchen completed, one Mustard Jar owned.
		game.EditSave(save =>
		{
			save["quests"] = "{\"QuestList\":[{\"characterID\":\"8793dc5f-ab45-461d-a756-e90ad096ee67\",\"questID\":\"qst-settling-in\",\"State\":\"completed\","
			+ "\"objectivesCompleted\":\"obj-settle-vic,obj-settle-patrol,obj-settle-stand\",\"objectivesAmount\":\"\"},"
			+ "{\"characterID\":\"8793dc5f-ab45-461d-a756-e90ad096ee67\",\"questID\":\"4f8deb95-b6fa-425c-a2db-9ba2235e380e\",\"State\":\"completed\","
			+ "\"objectivesCompleted\":\"obj-kitchen-build\",\"objectivesAmount\":\"\"}]}";
			save["Quantity_itm-mustard"] = "1";
		});

		string run = game.Play("wait 10", "click (NPC) Ranger Rose", "wait 3", "screen",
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
}
