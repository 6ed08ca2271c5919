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
		var buyTen = Enumerable.Repeat(new[] { "click Store Button", "click DecorationsTab", "click " + Card, "wait 1", "click Confirm Button", "wait 1" }, 10).SelectMany(c => c);
		string output = game.Play(new[] { "wait 10" }.Concat(buyTen).ToArray());

		Assert.Contains("Place 10 Decorrations, (1/10)", output);
		Assert.Contains("grantAchievement =ACHIEVEMENT_ID_PREFIXCw", output);
		Assert.Contains("\"ACHIEVEMENT_ID_PREFIXCw_count\": \"10\"", File.ReadAllText(Path.Combine(game.DataDir, "Save.sav")));
		Assert.Contains("\"ACHIEVEMENT_ID_PREFIXCw\": \"pending\"", File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json")));
	}

	[Fact]
	public void PricingFileOverridesStorePricesSaleFlagsAndStickers()
	{
		// The pricing stand-in reads <program folder>/Resources/RemoteData/pricing.json.
		string pricing = Path.Combine(System.AppContext.BaseDirectory, "Resources", "RemoteData", "pricing.json");
		File.WriteAllText(pricing, "[{\"Name\":\"Park Bench\",\"Price2\":15,\"Currency1\":\"\",\"Currency2\":\"\",\"IsOnDiscount\":true,\"Discount\":\"25% OFF\",\"IsHotSelling\":true},"
			+ "{\"Name\":\"Flower Bed\",\"Price2\":35,\"Currency1\":\"\",\"Currency2\":\"\",\"IsOnSale\":false}]");
		try
		{
			using var game = new GameRun();
			string output = game.Play("wait 10", "click Store Button", "click DecorationsTab", "screen");

			string store = output.Substring(output.LastIndexOf("CategoryText: Decorations"));
			Assert.Contains("ItemTemplate/NameText: Park Bench\nUI Root/Camera/uiCommon/StoreMenu/MenuRoot/ScrollParent/Grid/ItemTemplate/Sales Icons/Sticker-Hot: HOT", store);
			Assert.Contains("Sticker-Discount/Discount Value: 25% OFF", store);
			Assert.Contains("HasCost/CostText: 15\n", store);
			Assert.DoesNotContain("Flower Bed", store);
		}
		finally { File.Delete(pricing); }
	}

	[Fact]
	public void InboxBadgeCountsTheRewardAndCollectingPaysIt()
	{
		// The inbox stand-in reads <program folder>/Resources/RemoteData/inbox.json.
		string inbox = Path.Combine(System.AppContext.BaseDirectory, "Resources", "RemoteData", "inbox.json");
		Directory.CreateDirectory(Path.GetDirectoryName(inbox));
		File.WriteAllText(inbox, "[{\"Id\":7,\"RewardName\":\"Gift Coins\",\"NpcName\":\"Ranger Rose\",\"Quantity\":50,\"Type\":\"eHTR_SoftCurrency\",\"Description\":\"A gift\"}]");
		try
		{
			using var game = new GameRun();
			string output = game.Play("wait 10", "screen", "click Inbox Button", "click UI Root/Camera/uiCommon/InboxMenu/MenuRoot/ScrollParent/Grid/ItemTemplate",
				"click CollectButton", "wait 1", "screen");

			Assert.Contains("Inbox Button/indicator/NumRewards: 1", output);
			Assert.Contains("Popup/Window Rectangle Wide/Text: You have won 50 Coins as a reward", output);
			Assert.Contains("\"HTInbox_7_collected\": 1", File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json")));
			string before = output.Split("SoftCurrency/CurrencyAmount: ")[1].Split('\n')[0], after = output.Split("SoftCurrency/CurrencyAmount: ").Last().Split('\n')[0];
			Assert.Equal(int.Parse(before) + 50, int.Parse(after));
		}
		finally { File.Delete(inbox); }
	}

	[Fact]
	public void SignedOutTheAccountPopupShowsSignInAndMyParkReloadsThePark()
	{
		using var game = new GameRun();
		string output = game.Play("wait 10", "click SelectMap", "click AccountButton", "screen", "click AccountInfo/Button1",
			"click AccountInfo/Back", "click SelectMap", "click FriendsButton", "screen", "click SelectMap", "click MyParkButton", "wait 15", "screen");

		Assert.Contains("AccountPopup/AccountInfo/Button1/FbButton: LOGIN", output);
		Assert.Contains("Facebook login: not available, the account stays signed out", output);
		Assert.Contains("AccountPopup/FriendsList/Center: No friends to show. Sign in to visit your friends' towns.", output);
		string reloaded = output.Substring(output.IndexOf("Reloading the game (OwnLevel)"));
		Assert.Contains("[ParkSceneScript] park loaded", reloaded);
		Assert.Contains("TopBar/Level/LevelLabel: 1", reloaded);
	}
}
