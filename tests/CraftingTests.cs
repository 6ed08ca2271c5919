/*
 * Plays scripted sessions of waits, clicks and taps through GameRun, then checks the printed
 * screens, the logs and the save for the crafting flow. The flow covers cooking a recipe, speeding
 * it up with a bought item, a refused complete-now, and using finished rows. Each test builds its
 * script with Concat from a shared prefix plus its own steps. Several tests split the output on
 * the "== scene" marker: index 0 holds everything before the first "screen", and index n holds the
 * n-th dump together with the log lines printed after it.
 */
using System.IO;
using Xunit;

public class CraftingTests
{
	// From a new game: buy the Camp Kitchen in the store and finish it; open its CraftingMenu and buy the
	// Camp Burger's ingredients through ItemLocateMenu (2 bread rolls, 1 beef patty: 4 gems of the 10).
	internal static readonly string[] KitchenWithIngredients = {
		"wait 20", "click Store Button", "wait 2", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate[2]", "wait 2",
		"click Confirm Button", "wait 200", "tapon Camp Kitchen(Clone)", "wait 3", "tapon Camp Kitchen(Clone)", "wait 2",
		"click Camp Burger/uiStateNotStarted/Ingredients/CraftItemTemplate", "wait 1", "click PlusButton", "click BuyButton", "wait 1",
		"click Camp Burger/uiStateNotStarted/Ingredients/CraftItemTemplate[2]", "wait 1", "click BuyButton", "wait 1",
	};
	/// <summary>
	/// Prefix of the speed-up menu rows. In these scripts ItemTemplate buys the Quick Speed Up and
	/// ItemTemplate[2] the Big Speed Up.
	/// </summary>
	const string SpeedUpItems = "TimerSpeedUpMenu/MenuRoot/uiSpeedUpItems/ScrollParent/Grid/";

	[Fact]
	public void CookingAndEatingARecipeStartsItsCollectionBonus()
	{
		using var game = new GameRun();
		string output = game.Play(Concat(KitchenWithIngredients,
			"screen", "click Camp Burger/uiStateNotStarted/SubmitButton", "wait 2", "screen",
			"wait 130", "click CraftingMenu/MenuRoot/CloseButton", "tapon Camp Kitchen(Clone)", "wait 2",
			"click Camp Burger/uiStateCraftComplete/UseOrRefuelButton", "wait 2", "screen"));
		// The first cooking line splits the output: before it the burger's ingredients must read
		// 2/2, and after it the gems must be 6, which is the 10 starting gems less the 4 spent on
		// ingredients. Requiring > 0 also keeps both Substring calls in range, and the output
		// serves as the failure message.
		int cooking = output.IndexOf("Camp Burger/uiStateCraftInProgress/DescCraftInProgress: Cooking");
		Assert.True(cooking > 0, output);
		Assert.Contains("Camp Burger/uiStateNotStarted/Ingredients/CraftItemTemplate/CraftItemText: 2/2", output.Substring(0, cooking));
		Assert.Contains("HardCurrency/CurrencyAmount: 6", output.Substring(cooking));
		// Eating the finished burger logs an Item_Engage event naming the kitchen and the recipe,
		// and it starts the XP bonus. The bonus lasts 1h 0m, so after the two-second wait its
		// timer reads 59m.
		Assert.Contains("Item_Engage -> Consumed;Camp Kitchen;Camp Burger", output);
		Assert.Contains("uiStateCraftInProgress/DescCraftInProgress: +10% XP for 1h 0m for tasks completed with all characters.", output);
		Assert.Contains("Camp Burger/uiStateCraftInProgress/Timerbar/Time: Time Left: 59m", output);
	}

	[Fact]
	public void ACraftTimerIsSpedUpWithABoughtItemButNotByTheVideoThatNeverFills()
	{
		using var game = new GameRun();
		string output = game.Play(Concat(KitchenWithIngredients,
			"click Camp Burger/uiStateNotStarted/SubmitButton", "wait 2", "click Camp Burger/uiStateCraftInProgress/ButtonSpeedUp", "wait 1", "screen",
			"click " + SpeedUpItems + "ItemTemplate[3]/PurchaseButton", "wait 1", "screen",
			"click Camp Burger/uiStateCraftInProgress/ButtonSpeedUp", "wait 1",
			"click " + SpeedUpItems + "ItemTemplate/PurchaseButton", "wait 1", "screen",
			"click " + SpeedUpItems + "ItemTemplate/UseSpeedUp", "wait 1", "screen"));
		string[] screens = output.Split("== scene");
		// The first dump comes right after the speed-up menu opens, and the video row there shows
		// that no ads are available.
		Assert.Contains("Grid/ItemTemplate/Desc: Currenly No Ads Available", screens[1]);
		// After the video row's PurchaseButton has been clicked, the burger is still cooking.
		Assert.Contains("Camp Burger/uiStateCraftInProgress/DescCraftInProgress: Cooking", screens[2]);
		Assert.Contains("Desc: Speeds up timer by / 15m 0s / You Own: 1", screens[3]);
		// 5 gems is the 10 starting gems less 4 for ingredients and 1 for the Quick Speed Up.
		Assert.Contains("HardCurrency/CurrencyAmount: 5", screens[3]);
		// This log line comes from the later UseSpeedUp click. It lands in screens[3] because each
		// chunk runs up to the next marker.
		Assert.Contains("Use_Speed_Up -> Crafting;Camp Burger;Quick Speed Up", screens[3]);
		// The 15-minute speed-up finished the craft, so the row now offers Eat.
		Assert.Contains("Camp Burger/uiStateCraftComplete/UseOrRefuelButton/Text: Eat", screens[4]);
	}

	[Fact]
	public void CompleteNowWithTooFewGemsLeavesTheCraftCookingAndOpensTheCurrencyTab()
	{
		using var game = new GameRun();
		// The other 6 gems buy two Big Speed Ups, so the 1-gem complete-now price is out of reach.
		string output = game.Play(Concat(KitchenWithIngredients,
			"click Camp Burger/uiStateNotStarted/SubmitButton", "wait 2", "click Camp Burger/uiStateCraftInProgress/ButtonSpeedUp", "wait 1",
			"click " + SpeedUpItems + "ItemTemplate[2]/PurchaseButton", "wait 1", "click " + SpeedUpItems + "ItemTemplate[2]/PurchaseButton", "wait 1",
			"click TimerSpeedUpMenu/MenuRoot/CloseButton", "wait 1", "click Camp Burger/uiStateCraftInProgress/ButtonCompleteNow", "wait 1", "screen",
			"click StoreMenu/MenuRoot/CloseButton", "tapon Camp Kitchen(Clone)", "wait 2", "screen"));
		Assert.Contains("HardCurrency/CurrencyAmount: 0", output);
		Assert.Contains("NoticeMenu/MenuRoot/Message: You don't have enough Gems to buy this", output);
		// The refused complete-now shows the notice and opens the store on its Currency category.
		Assert.Contains("StoreMenu/MenuRoot/CategoryText: Currency", output);
		// The reopened kitchen shows the craft still cooking with about a minute left.
		Assert.Contains("Camp Burger/uiStateCraftInProgress/Timerbar/Time: 1m ", output);
		// No Complete_Now text appears anywhere, so the refused purchase logged no completion.
		Assert.DoesNotContain("Complete_Now", output);
	}

	[Fact]
	public void TheDuckCallCraftSpendsGemsWithoutAPopupAndTheBuggyIsRefuelledAfterItsConfirm()
	{
		using var game = new GameRun();
		// Each kitchen row needs one bread roll (1 gem); after a minute both are complete. The hard-currency confirm is off.
		string output = game.Play(Concat(KitchenWithIngredients[..10],
			"click Blast Call/uiStateNotStarted/Ingredients/CraftItemTemplate", "wait 1", "click BuyButton", "wait 1", "click Blast Call/uiStateNotStarted/SubmitButton",
			"click Camp Buggy/uiStateNotStarted/Ingredients/CraftItemTemplate", "wait 1", "click BuyButton", "wait 1", "click Camp Buggy/uiStateNotStarted/SubmitButton",
			"wait 70", "click CraftingMenu/MenuRoot/CloseButton", "tapon Camp Kitchen(Clone)", "wait 2",
			"click Blast Call/uiStateCraftComplete/UseOrRefuelButton", "wait 1", "click Camp Buggy/uiStateCraftComplete/UseOrRefuelButton", "wait 1", "screen",
			"click ConfirmPurchase", "pause", "resume", "screen"));
		string[] screens = output.Split("== scene");
		// Two dumps give exactly three chunks.
		Assert.True(screens.Length == 3, output);
		// The gems are already spent without a popup; the only confirmation shown is the buggy's
		// refuel, at a cost of 50.
		Assert.Contains("HardCurrency/CurrencyAmount: 6", screens[1]);
		Assert.Contains("Blast Call/uiStateCraftInProgress/Timerbar/Time: 5", screens[1]);
		Assert.Contains("CraftingMenu-Confirmation/Desc: Refuel Camp Buggy?", screens[1]);
		Assert.Contains("CraftingMenu-Confirmation/Cost: 50", screens[1]);
		// After ConfirmPurchase the coins read 250.
		Assert.Contains("SoftCurrency/CurrencyAmount: 250", screens[2]);
		// The save is read only after pause and resume have run, and it stores the buggy's fueled
		// flag as True.
		Assert.Contains("\"Fueled_rcp-camp-buggy\": \"True\"", File.ReadAllText(game.SaveFile));
	}

	/// <summary>
	/// Builds a new array with first's steps followed by then's, so the shared arrays are left
	/// unchanged.
	/// </summary>
	static string[] Concat(string[] first, params string[] then) => [.. first, .. then];
}
