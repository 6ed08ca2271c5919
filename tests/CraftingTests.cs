using Xunit;

public class CraftingTests
{
	// From a new game: buy the Camp Kitchen in the store and finish it; in its CraftingMenu buy the
	// Camp Burger's ingredients (ItemLocateMenu), cook it, and when the timer is done eat it.
	static readonly string[] BuildTheKitchen = {
		"wait 20", "click Store Button", "wait 2", "click StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate[2]", "wait 2",
		"click Confirm Button", "wait 200", "tapon Camp Kitchen(Clone)", "wait 3",
	};

	[Fact]
	public void CookingAndEatingARecipeStartsItsCollectionBonus()
	{
		using var game = new GameRun();
		string output = game.Play(Concat(BuildTheKitchen,
			"tapon Camp Kitchen(Clone)", "wait 2",
			"click Camp Burger/uiStateNotStarted/Ingredients/CraftItemTemplate", "wait 1", "click PlusButton", "click BuyButton", "wait 1",
			"click Camp Burger/uiStateNotStarted/Ingredients/CraftItemTemplate[2]", "wait 1", "click BuyButton", "wait 1",
			"screen", "click Camp Burger/uiStateNotStarted/SubmitButton", "wait 2", "screen",
			"wait 130", "click CraftingMenu/MenuRoot/CloseButton", "tapon Camp Kitchen(Clone)", "wait 2",
			"click Camp Burger/uiStateCraftComplete/UseOrRefuelButton", "wait 2", "screen"));
		int cooking = output.IndexOf("Camp Burger/uiStateCraftInProgress/DescCraftInProgress: Cooking");
		Assert.True(cooking > 0, output);
		Assert.Contains("Camp Burger/uiStateNotStarted/Ingredients/CraftItemTemplate/CraftItemText: 2/2", output.Substring(0, cooking));
		Assert.Contains("HardCurrency/CurrencyAmount: 957", output.Substring(cooking));
		Assert.Contains("Item_Engage -> Consumed;Camp Kitchen;Camp Burger", output);
		Assert.Contains("uiStateCraftInProgress/DescCraftInProgress: +10% XP for 1h 0m for tasks completed with all characters.", output);
		Assert.Contains("Camp Burger/uiStateCraftInProgress/Timerbar/Time: Time Left: 59m", output);
	}

	static string[] Concat(string[] first, params string[] then) => [.. first, .. then];
}
