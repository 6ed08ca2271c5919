/*
 * Plays a new game up to a finished Supply Depot and checks its free daily crate: opening the
 * crate pays coins, buying off its cooldown with too few coins is refused, and the crate's timer
 * keeps running.
 */
using Xunit;

public class DepotTests
{
	// From a new game: build the Camp Kitchen (15 XP) and collect the Ranger Station every 5 minutes (5 XP each) to reach
	// level 2, which unlocks the Supply Depot; buy it, let it finish and open its DepotBuildingMenu.
	[Fact]
	public void AFreeBoxGivesItsRewardAndItsCooldownCannotBeBoughtOffWithTooFewCoins()
	{
		using var game = new GameRun();
		string output = game.Play(
			"wait 20", "click Store Button", "wait 2", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate[2]", "wait 2",
			"click Confirm Button", "wait 200", "tapon Camp Kitchen(Clone)", "wait 3",
			"tapon Ranger Station(Clone)", "wait 300", "tapon Ranger Station(Clone)", "wait 300", "tapon Ranger Station(Clone)",
			"wait 300", "tapon Ranger Station(Clone)", "wait 300", "tapon Ranger Station(Clone)", "wait 300", "tapon Ranger Station(Clone)", "wait 3",
			"click LevelUpMenu/MenuRoot/CloseButton", "click Store Button", "wait 2", "click BuildingsTab", "wait 1",
			"click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate[2]", "wait 2",
			"click Confirm Button", "wait 130", "tapon Supply Depot(Clone)/Indicators", "wait 3", "tapon Supply Depot(Clone)/Indicators", "wait 2",
			"click DepotBuildingMenu/MenuRoot/uiMain/ItemPanel/Grid/Template/uiUnLocked/GetReward", "wait 3", "screen",
			"click DepotBuildingMenu/MenuRoot/uiAwardedItems/OkButton", "wait 1",
			"click DepotBuildingMenu/MenuRoot/uiMain/ItemPanel/Grid/Template/uiLocked/ButtonCompleteNow", "wait 1",
			"click TimerSpeedUpMenu/MenuRoot/uiDynamicPrice/ConfirmButton", "wait 1", "screen",
			"click StoreMenu/MenuRoot/CloseButton", "tapon Supply Depot(Clone)", "wait 2", "screen");
		string[] screens = output.Split("== scene");
		// Three dumps give four chunks. screens[1] is the awarded crate, screens[2] the refused
		// buy-off and screens[3] the reopened depot.
		Assert.True(screens.Length == 4, output);
		Assert.Contains("DepotBuildingMenu/MenuRoot/uiAwardedItems/TitleText: Unboxed Daily Crate", screens[1]);
		// The reward's log line is searched for in the whole output.
		Assert.Contains("Gift_Shop_Reward -> Daily Crate;Coins", output);
		Assert.Contains("NoticeMenu/MenuRoot/Message: You don't have enough Coins to buy this", screens[2]);
		Assert.Contains("StoreMenu/MenuRoot/CategoryText: Currency", screens[2]);
		Assert.Contains("Daily Crate", screens[3]);
		// The reopened depot shows the crate locked with 23h 59m left, so the refused buy-off left
		// the cooldown running.
		Assert.Contains("Template/uiLocked/Timerbar/Time: 23h 59m", screens[3]);
	}
}
