/*
 * Plays purchases through the store and checks the coins on each screen, the analytics and billing
 * lines, and what the save file holds afterwards. Coins reads the top-bar amounts in order.
 * Characters reads how many characters the park loaded, so two runs can be compared.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StoreTests
{
	const string Card = "UI Root/Camera/uiCommon/StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate";
	/// <summary>
	/// Tool id of the Hot Dog Stand, as it appears both in the save's quantity key and in its
	/// building record.
	/// </summary>
	const string HotDogStand = "a32107b5-e194-4f5a-8935-1ada7e3a4647";

	// The soft currency on the top bar at each `screen`, in order.
	static int[] Coins(string output) => Regex.Matches(output, @"SoftCurrency/CurrencyAmount: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
	static int Characters(string output) => int.Parse(Regex.Match(output, @"park loaded: \d+ objects, (\d+) characters").Groups[1].Value);

	[Fact]
	public void BuysConfirmsFinishesAndCollectsABuilding()
	{
		using var game = new GameRun();
		string output = game.Play("wait 30", "screen", "click Store Button", "wait 2", "screen",
			"click " + Card, "wait 1", "click Confirm Button", "wait 1", "screen",
			"wait 70", "tapon Hot Dog Stand(Clone)", "wait 3", "screen",
			"wait 1800", "tapon Hot Dog Stand(Clone)", "wait 3", "screen");
		Assert.Contains(Card + "/NameText: Hot Dog Stand", output);
		Assert.Contains(Card + "/HasCost/CostText: 100", output);
		Assert.Contains("Analytics event Buy_VI: Character;Hot Dog Stand", output);
		Assert.Contains("Analytics event Building_Reg_Reward: Hot Dog Stand", output);
		// The price of 100 comes off at placement, finishing pays 25, and the collection after the
		// 30-minute wait pays 15.
		int[] coins = Coins(output); // park, store, placed, finished, collected
		Assert.Equal(coins[0] - 100, coins[2]);
		Assert.Equal(coins[2] + 25, coins[3]);
		Assert.Equal(coins[3] + 15, coins[4]);

		string save = File.ReadAllText(game.SaveFile);
		Assert.Contains("\"Quantity_" + HotDogStand + "\": \"1\"", save);
		// The building record sits as escaped JSON inside a string value, so each quote in the
		// pattern is preceded by a literal backslash.
		Match stand = Regex.Match(save, "toolId\\\\\":\\\\\"" + HotDogStand + "\\\\\",\\\\\"lastCollectTime\\\\\":\\\\\"(\\d+)\\\\\",\\\\\"constructionFinishTime\\\\\":\\\\\"(\\d+)\\\\\",\\\\\"level\\\\\":1,\\\\\"underConstruction\\\\\":false");
		Assert.True(stand.Success, save);
		// Collection must come at least 30 × 600,000,000 after construction finished, which is the
		// 1800-second wait counted in 100-nanosecond ticks.
		Assert.True(long.Parse(stand.Groups[1].Value) - long.Parse(stand.Groups[2].Value) >= 30 * 600_000_000L);

		string again = game.Play("wait 20");
		// The bought stand brings one more character when the park loads again.
		Assert.Equal(Characters(output) + 1, Characters(again));
	}

	[Fact]
	public void TooLittleCurrencyOrNoRoomBuysNothing()
	{
		using var game = new GameRun();
		string output = game.Play("wait 30", "click Store Button", "wait 2", "click DecorationsTab", "wait 1", "screen",
			"click " + Card + "[4]", "wait 1", "screen", "click DecorationsTab", "wait 1", "click " + Card + "[5]", "wait 1", "screen");
		string[] screens = output.Split("== scene");
		Assert.Contains(Card + "/NameText: Fountain", screens[1]);
		Assert.Contains(Card + "/HasCost/CostText: 5000", screens[1]);
		// At 5000 the Fountain costs too much, and the notice also moves the store to its Currency
		// tab.
		Assert.Contains("NoticeMenu/MenuRoot/Message: You don't have enough Coins to buy this", screens[2]);
		Assert.Contains("StoreMenu/MenuRoot/CategoryText: Currency", screens[2]);
		Assert.Contains("NoticeMenu/MenuRoot/Message: There's no room to place this", screens[3]);
		Assert.DoesNotContain("Confirm Button/Label", screens[3]);
		int[] coins = Coins(output);
		// Neither refused purchase changes the coins on any screen.
		Assert.True(coins.All(c => c == coins[0]));
	}

	[Fact]
	public void ACurrencyPackGoesToBillingWhichAnswersUnpaid()
	{
		using var game = new GameRun();
		string output = game.Play("wait 30", "click Store Button", "wait 2", "click CurrencyTab", "wait 1", "screen",
			"click " + Card + "[2]", "wait 5", "screen");
		Assert.Contains(Card + "/NameText: Sack of Coins", output);
		// The pack goes to billing, which answers unpaid, so the coins stay the same and the
		// product never reaches the save.
		Assert.Contains("[GoogleIAB] purchaseProduct coins_sack", output);
		Assert.Contains("MessagePopupMenu/MenuRoot/Desc: Please try again later.", output);
		int[] coins = Coins(output);
		Assert.Equal(coins[0], coins[1]);
		Assert.DoesNotContain("coins_sack", File.ReadAllText(game.SaveFile));
	}
}
