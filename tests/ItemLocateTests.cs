using Xunit;

public class ItemLocateTests
{
	// To the item-locate menu of the mustard the locked vendor needs (hard-currency confirm switched on, his stand bought and built).
	static readonly string[] ToTheMustard = { "wait 30", "click Main Menu Button", "click HardCurrencySpendConfirm/On", "click MainMenu/MenuRoot/CloseButton",
		"click Store Button", "wait 2", "click UI Root/Camera/uiCommon/StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate", "wait 1",
		"click Confirm Button", "wait 71", "tapon Hot Dog Stand(Clone)", "wait 33",
		"click (NPC) Vendor Johnny", "wait 3", "click ItemTemplate(Clone)/FindButton", "wait 2" };

	// Finding the mustard the locked vendor needs: ItemLocateMenu lists where it drops and its price; Buy goes through
	// PurchaseConfirmMenu (hard-currency confirm switched on), takes the hard currency and puts the jar in the inventory.
	[Fact]
	public void BuyFromItemLocateGoesThroughPurchaseConfirmIntoTheInventory()
	{
		using var game = new GameRun();
		string[] s = game.Play([.. ToTheMustard, "screen",
			"click ItemLocateMenu/MenuRoot/PurchaseItem/BuyButton", "wait 1", "screen", "click PurchaseConfirm/MenuRoot/ConfirmPurchase", "wait 2", "screen"])
			.Split("== scene ParkScene");
		Assert.Contains("ItemLocateMenu/MenuRoot/TitleText: Mustard Jar", s[1]);
		Assert.Contains("ItemLocateMenu/MenuRoot/PurchaseItem/Cost: 1", s[1]);
		Assert.Contains("ItemLocateMenu/MenuRoot/ScrollParent/Grid/Count the Birds/Desc: Count the Birds", s[1]);
		Assert.Contains("HardCurrency/CurrencyAmount: 10", s[2]);
		Assert.Contains("PurchaseConfirm/MenuRoot/Desc: Are you sure you want to buy Mustard Jar?", s[2]);
		Assert.Contains("HardCurrency/CurrencyAmount: 9", s[3]);
		Assert.DoesNotContain("[menu] ItemLocateMenu open", s[3]);
		Assert.Contains("CharacterUnlockMenu/MenuRoot/ScrollParent/Grid/ItemTemplate(Clone)/ProgressText: 1/1", s[3]);
		Assert.Equal("1", (string)game.Save()["Quantity_itm-mustard"]);	// kept by quit, which goes to the background first
	}

	// A quantity raised by mistake comes down: Minus after two Pluses leaves 2, at 2 gems.
	[Fact]
	public void MinusTakesBackAPlus()
	{
		using var game = new GameRun();
		string s = game.Play([.. ToTheMustard, "click PlusButton", "click PlusButton", "click MinusButton", "wait 1", "screen"]);
		Assert.Contains("ItemLocateMenu/MenuRoot/PurchaseItem/Quantity: 2", s);
		Assert.Contains("ItemLocateMenu/MenuRoot/PurchaseItem/Cost: 2", s);
	}
}
