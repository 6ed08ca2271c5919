/*
 * Checks decorations in edit mode through GameRun scripts and the save file: moving a bench,
 * storing it and placing it back, and refusing a move onto another bench. Benches reads positions
 * from the save with a regex that expects backslash-escaped quotes, so it finds them in JSON held
 * inside a string value. It returns one "x,y" pair per saved bench.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class InventoryTests
{
	const string Card = "UI Root/Camera/uiCommon/StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate";
	/// <summary>
	/// Buys one Park Bench from the Decorations tab's ItemTemplate[1] card and confirms the
	/// purchase.
	/// </summary>
	static readonly string[] BuyABench = { "click Store Button", "wait 2", "click DecorationsTab", "wait 1", "click " + Card + "[1]", "wait 1", "click Confirm Button", "wait 1" };

	static string Save(GameRun game) => File.ReadAllText(game.SaveFile);
	// Where the saved benches stand, in order.
	static string[] Benches(GameRun game) => Regex.Matches(Save(game), @"dec-bench\\"",\\""uniqueId\\"":\\""[^\\]+\\"",\\""x\\"":\\""(-?\d+)\\"",\\""y\\"":\\""(-?\d+)")
		.Select(m => m.Groups[1].Value + "," + m.Groups[2].Value).ToArray();
	/// <summary>
	/// Every coin amount printed by the dumps, in order.
	/// </summary>
	static int[] Coins(string output) => Regex.Matches(output, @"SoftCurrency/CurrencyAmount: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();

	[Fact]
	public void EditModeMovesADecorationThenStoresItAndPlacesItBackForFree()
	{
		using var game = new GameRun();
		game.Play(new[] { "wait 30" }.Concat(BuyABench).ToArray());
		// Single also asserts that the purchase placed exactly one bench.
		string bought = Benches(game).Single();

		game.Play("wait 20", "click Edit Mode Button", "wait 1", "tapon Park Bench(Clone)", "wait 1",
			"dragon Park Bench(Clone) by -150 0", "wait 1", "click Confirm Button", "wait 1");
		string moved = Benches(game).Single();
		// Dragging the bench 150 to the left and confirming changes its saved position.
		Assert.NotEqual(bought, moved);

		string output = game.Play("wait 20", "screen", "click Edit Mode Button", "wait 1", "tapon Park Bench(Clone)", "wait 1",
			"click Storage Button", "wait 1", "screen", "click UI Root/Camera/Popup/MessagePopupMenu/MenuRoot/Options/Option Template", "wait 1",
			"click Inventory Button", "wait 1", "click ButtonDecorations", "wait 1", "screen",
			"click UI Root/Camera/uiCommon/InventoryStorageMenu/MenuRoot/DragPanel/Grid/0 - Park Bench", "wait 1", "click Confirm Button", "wait 1", "screen");
		Assert.Contains("Do you want to move Park Bench into storage?", output);
		Assert.Contains("InventoryStorageMenu/MenuRoot/DragPanel/Grid/0 - Park Bench/Quantity: 1 / 1", output);
		int[] coins = Coins(output);
		// The coin amount is the same in every dump, so storing the bench and placing it back cost
		// nothing.
		Assert.True(coins.All(c => c == coins[0]));
		string save = Save(game);
		Assert.Contains("\"Quantity_dec-bench\": \"1\"", save);
		// One bench is owned and none is left in storage, so it is back in the park, and it
		// appears there only once.
		Assert.Contains("\"QuantityStored_dec-bench\": \"0\"", save);
		Assert.Single(Benches(game));
	}

	[Fact]
	public void MovingADecorationOntoAnOccupiedSpotIsRefusedAndItGoesBack()
	{
		using var game = new GameRun();
		// Running BuyABench twice gives two benches, Park Bench(Clone) and Park Bench(Clone)[2].
		game.Play(new[] { "wait 30" }.Concat(BuyABench).Concat(BuyABench).ToArray());
		string[] before = Benches(game);
		Assert.Equal(2, before.Length);

		string output = game.Play("wait 20", "click Edit Mode Button", "wait 1", "tapon Park Bench(Clone)[2]", "wait 1",
			"dragon Park Bench(Clone)[2] -> Park Bench(Clone)", "wait 1", "click Confirm Button", "wait 1", "screen",
			"click Cancel Button", "wait 1", "tapon Park Bench(Clone)[2]", "wait 1", "click Confirm Button", "wait 1");
		Assert.Contains("NoticeMenu/MenuRoot/Message: There's no room to place this", output);
		// The refusal, the Cancel and the later tap and confirm together leave both saved
		// positions as they were.
		Assert.Equal(before, Benches(game));
	}
}
