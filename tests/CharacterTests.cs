using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class CharacterTests
{
	const string Rose = "(NPC) Ranger Rose", Johnny = "(NPC) Vendor Johnny", JohnnyId = "c37757da-616f-4055-96db-1e157395ba64";

	[Fact]
	public void ATaskRunsOnTheClockAcrossARestartAndItsItemUnlocksTheVendor()
	{
		using var game = new GameRun();
		// The vendor's stand bought from the store and built. The vendor is locked: his unlock menu lists the mustard he needs;
		// without it there is no Submit and nothing is spent.
		string locked = game.Play("wait 30", "click Store Button", "wait 2", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate", "wait 2",
			"click Confirm Button", "wait 90", "tapon Hot Dog Stand(Clone)", "wait 3", "click " + Johnny, "wait 3", "screen", "click ItemTemplate(Clone)/SubmitButton", "wait 1", "screen",
			"click CharacterUnlockMenu/MenuRoot/CloseButton", "wait 3",
			"click " + Rose, "wait 30", "click " + Rose, "wait 3", "screen", "click Task Count the Birds/uiUnLocked/StartButton", "wait 3");
		Assert.Contains("[menu] CharacterUnlockMenu open", locked);
		Assert.Contains("CharacterUnlockMenu/MenuRoot/ScrollParent/Grid/ItemTemplate(Clone)/ProgressText: 0/1", locked);
		Assert.Contains("ItemTemplate(Clone)/FindButton/Label: Find", locked);
		Assert.DoesNotContain("Item_Submitted", locked);
		Assert.Contains("TaskMenu/MenuRoot/Anchor Right/ScrollParent/Grid/Task Count the Birds/Time: 5m 0s", locked);
		Assert.Contains("Task_Start -> Count the Birds;Ranger Rose", locked);
		Assert.Contains("tsk-bird-count", game.Save()["tasks"].ToString());

		// After a restart the busy ranger shows the time left; once it has passed a tap collects coins, XP and the mustard.
		string run = game.Play("wait 30", "click " + Rose, "wait 2", "screen", "wait 400", "click " + Rose, "wait 5", "screen",
			"click 2 Mustard Jar", "wait 3", "click " + Rose, "wait 3", "screen", "click TaskMenu/MenuRoot/Anchor Right/CloseButton", "wait 3",
			"click " + Johnny, "wait 3", "click ItemTemplate(Clone)/SubmitButton", "wait 5");
		Assert.Contains("[menu] TaskInProgressMenu open", run);
		Assert.Contains("TaskInProgressMenu/MenuRoot/Desc: Count the Birds", run);
		Assert.Contains("Task_Collected -> Count the Birds;Ranger Rose", run);
		Assert.Contains("SoftCurrency/CurrencyAmount: 450", run);	// 500 - the stand's 100 + its 25 when built + the task's 25
		Assert.Contains("2 Mustard Jar/Name: Mustard Jar", run);
		Assert.Contains("[menu] TasksMenuScript open", run.Substring(run.IndexOf("Task_Collected")));
		Assert.Contains("Character_Unlocked -> Vendor Johnny", run);
		JsonObject save = game.Save();
		Assert.Equal("1", (string)save["Quantity_" + JohnnyId]);
		Assert.Equal("0", (string)save["Quantity_itm-mustard"]);
	}

	// Rose's patrols (5 XP each) bring level 3 before Johnny is unlocked; his unlock then shows the character-groups notice: the
	// group's page with Rose and Johnny owned and Cook Clara to get from the store. Escape closes it; the character list's More
	// button opens it again, its Close button closes it, and the store opens.
	[Fact]
	public void AnUnlockAtLevelThreeShowsTheCharacterGroupsNoticeWhichCloses()
	{
		using var game = new GameRun();
		string[] screens = game.Play(QuestTests.SettlingIn.TakeWhile(c => c != "click " + Johnny)
			.Concat(Enumerable.Range(0, 21).SelectMany(_ => new[] { "click " + Rose, "wait 1", "click Task Patrol the Trails/uiUnLocked/StartButton", "wait 61",
				"click " + Rose, "wait 3", "click LevelUpMenu/MenuRoot/CloseButton" }))
			.Concat(new[] { "click EventStartMenu/MenuRoot/CloseButton", "click " + Johnny, "wait 3", "click ItemTemplate(Clone)/SubmitButton", "wait 5", "screen",
				"key Escape", "wait 1", "screen", "click QuestCompletedMenu/MenuRoot/CloseButton", "click SkipDialogButton", "wait 3", "click Characters Button",
				"click MoreButton", "screen", "click CharacterUnlockedNoticeMenu/MenuRoot/CloseButton", "click Store Button", "wait 2", "screen" }).ToArray())
			.Split("== scene");
		Assert.Contains("TopBar/Level/LevelLabel: 3", screens[^4]);
		Assert.Contains("[menu] CharacterUnlockedNoticeMenu open", screens[^4]);
		Assert.Contains("CharacterUnlockedNoticeMenu/MenuRoot/TitleText: NEW CHARACTER UNLOCKED IN: Park Characters", screens[^4]);
		Assert.Contains("CharacterUnlockedNoticeMenu/MenuRoot/pageNo: 1/1", screens[^4]);
		// Owned characters show no button; Cook Clara's shows Get Now.
		Assert.Contains(string.Join("\n", new[] { "CharName: Ranger Rose", "CharName: Vendor Johnny", "CharName: Cook Clara", "ItemButton/ButtonText: Get Now" }
			.Select(line => "UI Root/Camera/uiCommon/CharacterUnlockedNoticeMenu/MenuRoot/ScrollPanel/GroupGrid/0/holder/ItemTemplate/" + line)), screens[^4]);
		Assert.DoesNotContain("CharacterUnlockedNoticeMenu open", screens[^3]);
		Assert.Contains("CharacterUnlockedNoticeMenu/MenuRoot/TitleText: Park Characters", screens[^2]);
		Assert.DoesNotContain("CharacterUnlockedNoticeMenu open", screens[^1]);
		Assert.Contains("[menu] StoreMenuScript open", screens[^1]);
		Assert.DoesNotContain("Exception", string.Concat(screens));
	}
}
