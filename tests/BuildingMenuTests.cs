/*
 * Plays a stand's life in one run: bought from the store, construction sped up with a bought item,
 * its income completed now, then deleted, checked against the printed screens, logged events and
 * the save.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class BuildingMenuTests
{
	const string Card = "UI Root/Camera/uiCommon/StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate";
	const string Item = "TimerSpeedUpMenu/MenuRoot/uiSpeedUpItems/ScrollParent/Grid/ItemTemplate";
	const string Stand = "Hot Dog Stand(Clone)";

	/// <summary>
	/// Collects each printed hard-currency amount in order, so index i is the i-th screen's gems
	/// when each screen prints one.
	/// </summary>
	static int[] Gems(string output) => Regex.Matches(output, @"HardCurrency/CurrencyAmount: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();

	[Fact]
	public void SpeedsUpConstructionCompletesACollectionNowAndDeletesTheBuilding()
	{
		using var game = new GameRun();
		string output = game.Play("wait 30", "click Store Button", "wait 2", "click " + Card, "wait 1", "click Confirm Button", "wait 1",
			// Under construction: the construction menu; a bought speed-up item is used on it and the tap finishes the stand.
			"tapon " + Stand, "wait 2", "screen", "click BuildingUpgradingMenu/MenuRoot/ButtonSpeedUp", "wait 1",
			"click " + Item + "/PurchaseButton", "wait 1", "click " + Item + "/UseSpeedUp", "wait 2", "tapon " + Stand, "wait 3", "screen",
			// Finished: the building menu; complete now makes its income ready for a tap, then the stand is deleted.
			"tapon " + Stand, "wait 2", "screen", "click ConcessionMenu/MenuRoot/ButtonCompleteNow", "wait 2", "tapon " + Stand, "wait 3",
			"tapon " + Stand, "wait 2", "click ConcessionMenu/MenuRoot/DeleteButton", "wait 1", "screen");
		// Text before the first screen lands at index 0, so screens[1] is the first "screen"
		// output.
		string[] screens = output.Split("== scene");
		Assert.Contains("BuildingUpgradingMenu/MenuRoot/FinishText: Hot Dog Stand building construction will finish in", screens[1]);
		Assert.Contains("Use_Speed_Up: Hot Dog Stand;Building Placement;Quick Speed Up", output);
		Assert.Contains("0 Coins/Amount: + 25", screens[2]);
		Assert.Contains("ConcessionMenu/MenuRoot/TitleText: Hot Dog Stand", screens[3]);
		Assert.Contains("ConcessionMenu/MenuRoot/Currency/Amount: 15", screens[3]);
		Assert.Contains("Complete_Now: Hot Dog Stand;Building Collection", output);
		// Searching only after Complete_Now ties the reward to that action.
		Assert.Contains("Building_Reg_Reward: Hot Dog Stand", screens[3].Substring(screens[3].IndexOf("Complete_Now")));
		int[] gems = Gems(output); // construction menu, finished, building menu, deleted
		// Exactly one gem is spent between the building menu and the screen after the delete.
		Assert.Equal(gems[2] - 1, gems[3]);
		// The regex takes the save from the "decorations" key to the end of that line; this id
		// must not appear there.
		Assert.DoesNotContain("a32107b5-e194-4f5a-8935-1ada7e3a4647", Regex.Match(File.ReadAllText(game.SaveFile), "\"decorations\".*").Value);
	}
}
