/*
 * Runs GameRun sessions against the game's offline services: achievements while signed out, a
 * pricing file, inbox rewards (one of which downloads a save from a local server), the level-six
 * review prompt and the account popup. Tests that need data write JSON under the program's
 * Resources folder before the game starts, then delete it in finally so that later tests start
 * without it. Other tests edit the save file between two Play calls so they can skip long play.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The online features against their stand-ins: achievements while signed out, the inbox.</summary>
public class OnlineFeaturesTests
{
	const string Card = "UI Root/Camera/uiCommon/StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate";

	[Fact]
	public void TenDecorationsUnlockAnAchievementKeptPendingWhileSignedOut()
	{
		using var game = new GameRun();
		// Ten rounds of the six buy steps, flattened into one sequence of sixty commands.
		var buyTen = Enumerable.Repeat(new[] { "click Store Button", "click DecorationsTab", "click " + Card, "wait 1", "click Confirm Button", "wait 1" }, 10).SelectMany(c => c);
		string output = game.Play(new[] { "wait 10" }.Concat(buyTen).ToArray());

		Assert.Contains("Place 10 Decorrations, (1/10)", output);
		// Log line printed when the achievement is granted.
		Assert.Contains("grantAchievement =ACHIEVEMENT_ID_PREFIXCw", output);
		Assert.Contains("\"ACHIEVEMENT_ID_PREFIXCw_count\": \"10\"", File.ReadAllText(game.SaveFile));
		// The count of 10 is kept in the save, while the unlock stays pending in PlayerPrefs
		// because the user is signed out.
		Assert.Contains("\"ACHIEVEMENT_ID_PREFIXCw\": \"pending\"", File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json")));
	}

	[Fact]
	public void PricingFileOverridesStorePricesSaleFlagsAndStickers()
	{
		// The pricing stand-in reads <program folder>/Resources/RemoteData/pricing.json.
		string pricing = Path.Combine(System.AppContext.BaseDirectory, "Resources", "RemoteData", "pricing.json");
		// Park Bench gets a price of 15, a discount label and the hot sticker. Flower Bed is taken
		// off sale. Fountain is discounted without a label.
		File.WriteAllText(pricing, "[{\"Name\":\"Park Bench\",\"Price2\":15,\"IsOnDiscount\":true,\"Discount\":\"25% OFF\",\"IsHotSelling\":true},"
			+ "{\"Name\":\"Flower Bed\",\"Price2\":35,\"IsOnSale\":false},{\"Name\":\"Fountain\",\"Price2\":5000,\"IsOnDiscount\":true}]");	// records need not name every field
		try
		{
			using var game = new GameRun();
			string output = game.Play("wait 10", "click Store Button", "click DecorationsTab", "screen");

			// Only the last Decorations listing is searched.
			string store = output.Substring(output.LastIndexOf("CategoryText: Decorations"));
			// The hot sticker's line must directly follow the bench's name line.
			Assert.Contains("ItemTemplate/NameText: Park Bench\nUI Root/Camera/uiCommon/StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate/Sales Icons/Sticker-Hot: HOT", store);
			Assert.Contains("Sticker-Discount/Discount Value: 25% OFF", store);
			// The lazy match across lines finds the Fountain's discount sticker. It shows
			// Discounted because the Fountain's record gives no Discount text.
			Assert.Matches(@"NameText: Fountain\n(.*\n)*?.*Sticker-Discount/Discount Value: Discounted", store);
			// The newline makes 15 match the whole cost text.
			Assert.Contains("HasCost/CostText: 15\n", store);
			// IsOnSale false keeps Flower Bed out of the listing.
			Assert.DoesNotContain("Flower Bed", store);
		}
		finally { File.Delete(pricing); }
	}

	[Fact]
	public void InboxBadgeCountsTheRewardAndCollectingPaysIt()
	{
		// The inbox stand-in reads <program folder>/Resources/RemoteData/inbox.json.
		string inbox = Path.Combine(System.AppContext.BaseDirectory, "Resources", "RemoteData", "inbox.json");
		// Creates the RemoteData folder in case it does not exist yet.
		Directory.CreateDirectory(Path.GetDirectoryName(inbox));
		// A single soft-currency reward of 50 coins, with Id 7.
		File.WriteAllText(inbox, "[{\"Id\":7,\"RewardName\":\"Gift Coins\",\"NpcName\":\"Ranger Rose\",\"Quantity\":50,\"Type\":\"eHTR_SoftCurrency\",\"Description\":\"A gift\"}]");
		try
		{
			using var game = new GameRun();
			string output = game.Play("wait 10", "screen", "click Inbox Button", "click UI Root/Camera/uiCommon/InboxMenu/MenuRoot/ScrollParent/Grid/ItemTemplate",
				"click CollectButton", "wait 1", "screen");

			Assert.Contains("Inbox Button/indicator/NumRewards: 1", output);
			Assert.Contains("Popup/Window Rectangle Wide/Text: You have won 50 Coins as a reward", output);
			// The collection is recorded in PlayerPrefs under the inbox Id, 7.
			Assert.Contains("\"HTInbox_7_collected\": 1", File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json")));
			// before is the first coin amount printed and after is the last. For example, 100
			// followed by 150 passes the next check.
			string before = output.Split("SoftCurrency/CurrencyAmount: ")[1].Split('\n')[0], after = output.Split("SoftCurrency/CurrencyAmount: ").Last().Split('\n')[0];
			Assert.Equal(int.Parse(before) + 50, int.Parse(after));
		}
		finally { File.Delete(inbox); }
	}

	[Fact]
	public void AProgressionRewardDownloadsItsSaveFromTheLocalServerAndReloadsTheGame()
	{
		using var game = new GameRun();
		// The first Play creates the save that the served copy is built from.
		game.Play("wait 10");
		// The served save is this park at level 3 with 1234 coins and 42 gems, packed as a save travels (gzip, base64).
		string json = File.ReadAllText(game.SaveFile).Replace("\"T Shirts\": \"214\"", "\"T Shirts\": \"216\"")
			.Replace("\"HandkerchiefID\": \"1253\"", "\"HandkerchiefID\": \"1987\"").Replace("\"SugarType\": \"961\"", "\"SugarType\": \"993\"");
		var packed = new MemoryStream();
		// Disposing the GZipStream finishes the gzip data and closes packed. MemoryStream.ToArray
		// still works on a closed stream.
		using (var gzip = new System.IO.Compression.GZipStream(packed, System.IO.Compression.CompressionLevel.Optimal)) gzip.Write(System.Text.Encoding.UTF8.GetBytes(json));
		string served = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Server", "progress-test.sav");
		string inbox = Path.Combine(System.AppContext.BaseDirectory, "Resources", "RemoteData", "inbox.json");
		File.WriteAllText(served, System.Convert.ToBase64String(packed.ToArray()));
		// A progression reward whose Data URL names the served file.
		File.WriteAllText(inbox, "[{\"Id\":8,\"RewardName\":\"Saved Park\",\"NpcName\":\"Ranger Rose\",\"Quantity\":1,\"Type\":\"eHTR_Progression\",\"Data\":\"http://127.0.0.1:8765/progress-test.sav\"}]");
		try
		{
			string output = game.Play("wait 10", "click Inbox Button", "click UI Root/Camera/uiCommon/InboxMenu/MenuRoot/ScrollParent/Grid/ItemTemplate", "screen",
				"click CollectButton", "wait 20", "screen");

			Assert.Contains("ItemInfo/CollectButton/CollectText: LOAD", output);
			// The remaining assertions look only at the output after the reload message.
			string reloaded = output.Substring(output.IndexOf("Reloading the game (OwnLevel)"));
			Assert.Contains("PLUGINS, Awake()", reloaded);
			Assert.Contains("TopBar/Level/LevelLabel: 3", reloaded);
			Assert.Contains("SoftCurrency/CurrencyAmount: 1234", reloaded);
			Assert.Contains("HardCurrency/CurrencyAmount: 42", reloaded);
			Assert.Contains("\"HTInbox_8_collected\": 1", File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json")));
		}
		finally { File.Delete(served); File.Delete(inbox); }
	}

	[Fact]
	public void ReachingLevelSixAsksTheDeviceForAReview()
	{
		using var game = new GameRun();
		game.Play("wait 10");
		// Level 5 with 395 of the 400 XP it needs (945 XP from a new game: too long to play); the Ranger Station pays 5 XP every 5 minutes.
		string save = game.SaveFile;
		File.WriteAllText(save, File.ReadAllText(save).Replace("\"T Shirts\": \"214\"", "\"T Shirts\": \"218\"").Replace("\"Softballs\": \"159\"", "\"Softballs\": \"554\""));

		// The extra 301 seconds let the Ranger Station's five-minute cycle finish, and its 5 XP
		// takes 395 to 400, which is level 6.
		string output = game.Play("wait 10", "wait 301", "tapon Ranger Station(Clone)", "wait 2", "screen");
		Assert.Contains("] review prompt: ", output);
		Assert.Contains("TopBar/Level/LevelLabel: 6", output);
		// The flag that asks for a review is stored in the save.
		Assert.Contains("\"Level 6 Reached Ask For Reviews On Launch\": \"True\"", File.ReadAllText(save));
	}

	[Fact]
	public void SignedOutTheAccountPopupShowsSignInAndMyParkReloadsThePark()
	{
		using var game = new GameRun();
		string output = game.Play("wait 10", "click SelectMap", "click AccountButton", "screen", "click AccountInfo/Button1",
			"click AccountInfo/Back", "click SelectMap", "click FriendsButton", "screen", "click FriendsList/Back", "click SelectMap", "click MyParkButton", "wait 15", "screen");

		Assert.Contains("AccountPopup/AccountInfo/Button1/FbButton: LOGIN", output);
		// Sign-in reports that it is unavailable, and the account stays signed out.
		Assert.Contains("Facebook login: not available, the account stays signed out", output);
		Assert.Contains("AccountPopup/FriendsList/Center: No friends to show. Sign in to visit your friends' towns.", output);
		// My Park reloads the game, and the assertions after this point check the reloaded park at
		// level 1.
		string reloaded = output.Substring(output.IndexOf("Reloading the game (OwnLevel)"));
		Assert.Contains("[ParkSceneScript] park loaded", reloaded);
		Assert.Contains("TopBar/Level/LevelLabel: 1", reloaded);
	}
}
