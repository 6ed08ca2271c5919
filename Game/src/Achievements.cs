/*
 * Tracks progress toward a fixed set of achievements, each an Achievement object in
 * allAchievements keyed by a short string. The static constructor fills the table and subscribes
 * handlers to game events. SetupParksceneCallbacks adds three more subscriptions, and methods such
 * as OnSpunMiniGameWheel are called directly. Each handler looks up its achievement, skips it once
 * achieved, and either adds to count or sets achieved. Achievement stores both values through
 * Client under keys built from keyPrefix. Its achieved setter records each unlock in
 * recentAchievements and raises OnAchievementAchieved, which feeds the count of "CQ".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class Achievements
{
	/// <summary>
	/// Prepended to every achievement key for Client storage, for the PlayerPrefs lookup in
	/// UpdateMissedAchievements and for the IDs passed to Plugins.m. Changing it means values
	/// stored under the old keys are no longer read.
	/// </summary>
	public const string keyPrefix = "ACHIEVEMENT_ID_PREFIX";
	/// <summary>
	/// When true, Achievement's setters log every progress change and every unlock.
	/// </summary>
	public static bool debug = true;
	/// <summary>
	/// Filled once by the static constructor. Keys must be unique, because Dictionary.Add throws on
	/// a duplicate.
	/// </summary>
	public static Dictionary<string, Achievement> allAchievements = new Dictionary<string, Achievement>();
	/// <summary>
	/// Gets each achievement as its achieved flag turns true. Nothing in this class removes
	/// entries, and ClearAchievements leaves the list as it is.
	/// </summary>
	public static List<Achievement> recentAchievements = new List<Achievement>();

	/// <summary>
	/// Runs on first use of Achievements, so the subscriptions exist only from then on and earlier
	/// events are not counted. Entries whose number argument is positive unlock by counting up to
	/// it. Entries with -1 unlock only when a handler sets achieved directly.
	/// </summary>
	static Achievements()
	{
		Achievement.OnAchievementAchieved += OnAchievementAchieved;
		ConcessionScript.OnCollectedResources += OnCollectedResources;
		DepotBuildingMenu.OnOpenedRewardsBox += OnOpenedRewardsBox;
		MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
		Inventory.OnItemQuantityChanged += OnItemQuantityChanged;
		Inventory.OnItemQuantityChanged2 += OnItemQuantityChanged2;

		Achievement achievement = new Achievement("AA", "icon-spin-it", "Spin it !", "Go play Spin the wheel", "You Span the wheel!", -1, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("AQ", "icon-spin-it-real-good", "Spin it real good !", "Spin the wheel 100 times", "You Span the wheel 100 times!", 100, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("Ag", "icon-master-of-technology", "Master of Technology", "Use your device to place a building", "You used your touchscren to place a building...genius", -1, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("Aw", "icon-the-drac-pack", "The Drac Pack", "Get the pack back together by unlocking Drac, Wayne, Frank, Murray, and Griffin", "The boys are back together just like the good ole' days (a few hundred years ago)!", -1, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("BQ", "icon-potion-devotion", "Potion Devotion", "Drink 10 Potions from Babayaga's House", "You drank 10 potions from Babayaga's House...might want to call a cab home", 10, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("Bg", "icon-top-chef", "Top Chef", "Cook & Eat 15 Meals at Hell's Kitchen", "You ate 15 meals at Hell's Kitchen...and they say the Gremlins eat too much", 15, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("Bw", "icon-human-hospitality", "Human Hospitality", "Place 9 Human Accommodations", "You placed 9 Human Accomodations! Now we just have to clear the monsters from under their beds!", 9, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("CA", "icon-mavis-mania", "Mavis Mania", "Complete 30 Tasks with Mavis", "You completed 30 tasks with Mavis...somone has a favorite character.", 30, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		// This count rises in OnAchievementAchieved, once for each other unlock.
		achievement = new Achievement("CQ", "icon-over-achiever", "Overachiever", "Unlock 15 Achievements", "Congrats, you got an achievement for getting other achievements....showoff", 15, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("Cg", "icon-leave-it-to-bloby", "Leave It to Blobby", "Complete 25 Tasks with Blobby", "You completed 25 tasks with Blobby! You may want to go clean off some of that slime.", 25, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("Cw", "icon-undead-decoration", "Undead Decoration", "Place 10 Decorrations", "You placed 10 decorations! It so ultra-medieval vintage chic!", 10, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("DA", "icon-passion-for-fashion", "Passion for Fashion", "Collect from Griffin's InvisiSuite 35 Times", "You collected from Griffin's InvisiSuite 35 times! Not sure how you can even see it!", 35, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("DQ", "icon-souvenir-shopper", "Souvenir Shopper", "Open 40 Daily Boxes from the Gift Shop", "You opened 40 Daily Boxes from the Gift Shop! Why give gifts to others when you can give them to yourself?!", 40, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("Dg", "icon-family-matters", "Family Matters", "Unite the Dracula family by unlocking Drac, Mavis, Dennis, and Vlad.", "You unlocked Drac, Mavis, Dennis, and Vlad!", -1, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("Dw", "icon-gift-giver", "Gift Giver", "Give 20 Gifts to your Facebook friends", "You gave 20 gifts to your friends! In return, you get to play this game for FREE!", 20, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("EA", "icon-the-social-networker", "The Social Networker", "Sign in to Facebook", "You signed into Facebook! That's more than Drac can do.", -1, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("EQ", "icon-village-visitor", "Village Visitor", "Visit 15 Player Resorts", "You visited 15 player resorts!", 15, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("Eg", "icon-old-school", "Old School", "Complete 25 Tasks with Vlad", "You completed 25 tasks with Vlad and you're still alive! Double win!", 25, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
		achievement = new Achievement("Ew", "icon-top-monster", "Top Monster", "Reach Level 30", "You reached level 30! That's super impressive!", -1, AchievementType.standard);
		allAchievements.Add(achievement.key, achievement);
	}

	/// <summary>
	/// Dereferences CraftingMenu.Ref and ParkSceneScript.m, so both must be set before this runs.
	/// Each call adds another handler to each event, so a second call would make one event add
	/// twice to a count.
	/// </summary>
	public static void SetupParksceneCallbacks()
	{
		CraftingMenu.Ref.OnConsumedRecipe += OnConsumedRecipe;
		ParkSceneScript.m.OnTaskCollectedCallback += OnTaskCollectedCallback;
		ConcessionScript.OnConstructionFinishedCallback += OnConstructionFinishedCallback;
	}

	/// <summary>
	/// Deletes the stored flag and count of every achievement, so the getters no longer find stored
	/// values, then calls Plugins.m.ResetAchievements.
	/// </summary>
	public static void ClearAchievements()
	{
		Debug.Log("ClearAchievements");
		foreach(Achievement achievement in allAchievements.Values)
			achievement.Clear();

		Plugins.m.ResetAchievements();
	}

	/// <summary>
	/// For each achievement whose PlayerPrefs entry under the prefixed key holds "pending", calls
	/// Plugins.m.grantAchievementsMissed and deletes the entry, so each pending entry is reported
	/// once.
	/// </summary>
	public static void UpdateMissedAchievements()
	{
		foreach(Achievement achievement in allAchievements.Values)
		{
			if(PlayerPrefs.GetString(keyPrefix + achievement.key) == "pending")
			{
				Plugins.m.grantAchievementsMissed(keyPrefix + achievement.key, achievement.name, achievement.icon);
				PlayerPrefs.DeleteKey(keyPrefix + achievement.key);
			}
		}
	}

	public static void GiveRandomAchievements()
	{
		Debug.Log("GiveRandomAchievements");
		// Random.Range with ints excludes the upper bound. With 19 entries the bound is 19 / 2 =
		// 9, so 2 to 8 grants are requested.
		GiveAchievements(Random.Range(2, allAchievements.Count / 2));
	}

	public static void GiveOneAchievements()
	{
		Debug.Log("GiveOneAchievements");
		GiveAchievements(1);
	}

	/// <summary>
	/// Walks allAchievements in enumeration order and skips unlocked entries. A candidate is taken
	/// when Random.Range(0, 100) returns 51 to 99, and always once only one grant remains. Counted
	/// achievements unlock because the count setter reaches countTarget; the others unlock by
	/// setting achieved. Example: with remaining = 2, the first candidate loses its roll, the
	/// second wins (remaining 1), and the third is taken without a roll. The loop can end with
	/// grants left over. Each unlock also raises OnAchievementAchieved, which can add to "CQ"
	/// during the same pass.
	/// </summary>
	private static void GiveAchievements(int remaining)
	{
		foreach(Achievement achievement in allAchievements.Values)
		{
			if(achievement.achieved)
				continue;

			if(Random.Range(0, 100) > 50 || remaining == 1)
			{
				if(achievement.countTarget > 0)
					achievement.count = achievement.countTarget;
				else
					achievement.achieved = true;

				remaining--;
				if(remaining <= 0)
					break;
			}
		}
	}

	public static void OnAnimalKilled(GameObject deadDuck)
	{
	}

	/// <summary>
	/// Adds one to "DA" each time resources are collected from the building whose data.ID equals
	/// invisiSuiteID; 35 collections unlock it.
	/// </summary>
	private static void OnCollectedResources(ConcessionData building, List<SerializableSortedStrings> uiData)
	{
		Achievement achievement = null;
		string invisiSuiteID = "002fd8bf-f192-4383-ba9a-f78f881d4fcf";
		if(building.data.ID == invisiSuiteID && allAchievements.TryGetValue("DA", out achievement) && !achievement.achieved)
			achievement.count++;
	}

	/// <summary>
	/// Compares task.charID with the three IDs. A task counts toward at most one of "CA", "Cg" and
	/// "Eg", and tasks for any other character count toward none.
	/// </summary>
	private static void OnTaskCollectedCallback(TaskData task)
	{
		Achievement achievement = null;
		string mavisID = "96abae89-b393-4cdc-8a1b-05aa61f67d4c";
		string blobbyID = "e396a85c-de82-41fe-8c12-9313d929b08c";
		string vladID = "d341c2e1-e2b9-40a9-b84e-f43779d0c822";

		if(task.charID == mavisID)
		{
			if(allAchievements.TryGetValue("CA", out achievement) && !achievement.achieved)
				achievement.count += 1;
		}
		else if(task.charID == blobbyID)
		{
			if(allAchievements.TryGetValue("Cg", out achievement) && !achievement.achieved)
				achievement.count += 1;
		}
		else if(task.charID == vladID && allAchievements.TryGetValue("Eg", out achievement) && !achievement.achieved)
		{
			achievement.count += 1;
		}
	}

	/// <summary>
	/// Reacts to any change, up or down, in the quantity of an item tagged "Character". An
	/// achievement unlocks only when the changed item belongs to its group and every ID in that
	/// group has a quantity above zero, so gaining the last missing member triggers it. The family
	/// array shares its first ID with dracPack and holds the same values as mavisID and vladID in
	/// OnTaskCollectedCallback.
	/// </summary>
	private static void OnItemQuantityChanged(string itemID, int amount)
	{
		ViewableItem item = GenericEditor.GetItem(itemID);
		if(!item)
			return;

		Achievement achievement = null;
		if(item["Tag"] == "Character")
		{
			if(allAchievements.TryGetValue("Aw", out achievement) && !achievement.achieved)
			{
				string[] dracPack = new string[] { "8793dc5f-ab45-461d-a756-e90ad096ee67", "d7018b76-5855-44fd-a875-a4b5841a5456", "60f552bf-492d-42c5-b753-df40662b4de4", "b2affe04-c789-469f-be3d-8eab3ac69259", "8f8b6b6d-bc43-4520-a5bc-0827e28bb97b" };
				// Contains limits the check to changes of group members. All stops at the first
				// member with a quantity of 0.
				if(dracPack.Contains(itemID) && dracPack.All(entry => Inventory.GetItemQuantity(entry) > 0))
					achievement.achieved = true;
			}

			if(allAchievements.TryGetValue("Dg", out achievement) && !achievement.achieved)
			{
				string[] family = new string[] { "8793dc5f-ab45-461d-a756-e90ad096ee67", "96abae89-b393-4cdc-8a1b-05aa61f67d4c", "c856ab06-b872-4d4c-bc30-2572212d1c73", "d341c2e1-e2b9-40a9-b84e-f43779d0c822" };
				if(family.Contains(itemID) && family.All(entry => Inventory.GetItemQuantity(entry) > 0))
					achievement.achieved = true;
			}
		}
	}

	/// <summary>
	/// Counts only rises, and only one per event whatever the size. A decoration going from 2 to 5
	/// adds 1 to "Cw"; a drop from 5 to 4 adds nothing.
	/// </summary>
	private static void OnItemQuantityChanged2(string itemID, int newQuantity, int oldQuantity)
	{
		if(newQuantity > oldQuantity)
		{
			ViewableItem item = GenericEditor.GetItem(itemID);
			Achievement achievement = null;
			if(item["Tag"] == "Decoration" && allAchievements.TryGetValue("Cw", out achievement) && !achievement.achieved)
				achievement.count++;
		}
	}

	public static void OnMiniGameFinished(ViewableItem miniGameData, int score, float playTimeInSeconds)
	{
	}

	/// <summary>
	/// Reads PlayerLevel on each level-up, so "Ew" unlocks on the first level-up that reaches 30 or
	/// more.
	/// </summary>
	private static void OnPlayerLevelUp()
	{
		Achievement achievement = null;
		if(allAchievements.TryGetValue("Ew", out achievement) && !achievement.achieved && MainControlScript.Instance.PlayerLevel >= 30)
			achievement.achieved = true;
	}

	/// <summary>
	/// Does nothing when itemEntry.data tests false. Otherwise it routes by the "Recipe Type"
	/// field: "Potions" adds to "BQ", "Kitchen" adds to "Bg", and any other type adds to neither.
	/// </summary>
	private static void OnConsumedRecipe(CraftItem itemEntry)
	{
		Achievement achievement = null;
		if(itemEntry.data)
		{
			if(itemEntry.data["Recipe Type"] == "Potions")
			{
				if(allAchievements.TryGetValue("BQ", out achievement) && !achievement.achieved)
					achievement.count += 1;
			}
			else if(itemEntry.data["Recipe Type"] == "Kitchen" && allAchievements.TryGetValue("Bg", out achievement) && !achievement.achieved)
			{
				achievement.count += 1;
			}
		}
	}

	/// <summary>
	/// isEliteSpin is not read, so every spin counts. The first spin unlocks "AA", and each spin
	/// adds to "AQ" until it reaches 100.
	/// </summary>
	public static void OnSpunMiniGameWheel(bool isEliteSpin)
	{
		Achievement achievement = null;
		if(allAchievements.TryGetValue("AA", out achievement) && !achievement.achieved)
			achievement.achieved = true;

		if(allAchievements.TryGetValue("AQ", out achievement) && !achievement.achieved)
			achievement.count++;
	}

	public static void MasterOfTechnology()
	{
		Achievement achievement = null;
		if(allAchievements.TryGetValue("Ag", out achievement) && !achievement.achieved)
			achievement.achieved = true;
	}

	/// <summary>
	/// Adds to "Bw" only for constructions whose "Character" field is null or empty; buildings with
	/// a character set are skipped.
	/// </summary>
	private static void OnConstructionFinishedCallback(ConcessionData cd)
	{
		Achievement achievement = null;
		if(allAchievements.TryGetValue("Bw", out achievement) && string.IsNullOrEmpty(cd.data["Character"]) && !achievement.achieved)
			achievement.count++;
	}

	/// <summary>
	/// Raised by the achieved setter for every unlock, including the unlock of "CQ" itself. By then
	/// "CQ" reads as achieved, so that event adds nothing. Example: the 15th other unlock sets the
	/// count to 15, the count setter unlocks "CQ", and the nested event is ignored.
	/// </summary>
	private static void OnAchievementAchieved(Achievement achieved)
	{
		Achievement achievement = null;
		if(allAchievements.TryGetValue("CQ", out achievement) && !achievement.achieved)
			achievement.count++;
	}

	/// <summary>
	/// Only the box whose ID equals dailyBoxID counts toward "DQ".
	/// </summary>
	private static void OnOpenedRewardsBox(ViewableItem item, List<SerializableSortedStrings> rewardsUiData)
	{
		Achievement achievement = null;
		string dailyBoxID = "039293d6-d42a-4e14-9367-833848b97b5c";
		if(item.ID == dailyBoxID && allAchievements.TryGetValue("DQ", out achievement) && !achievement.achieved)
			achievement.count++;
	}

	public static void OnFacebookLogin()
	{
		Achievement achievement = null;
		if(allAchievements.TryGetValue("EA", out achievement) && !achievement.achieved)
			achievement.achieved = true;
	}
}

/// <summary>
/// Holds one achievement's fixed text and target and keeps its progress in Client storage. Two
/// instances with the same key therefore share the same state.
/// </summary>
public class Achievement
{
	/// <summary>
	/// Raised by the achieved setter after each unlock has been stored and passed to
	/// Plugins.m.grantAchievement.
	/// </summary>
	public static System.Action<Achievement> OnAchievementAchieved = null;

	public string key { get; private set; }
	public string name { get; private set; }
	public string descPreComplete { get; private set; }
	public string descPostComplete { get; private set; }
	public AchievementType myType { get; private set; }
	public string icon;
	/// <summary>
	/// When false, the count and achieved setters ignore writes, but the getters still return the
	/// stored values.
	/// </summary>
	public bool enabled = true;
	public int countTarget { get; private set; }
	/// <summary>
	/// Stored under prefix + key + "_count". The getter reads storage on every access, so count++
	/// is a read followed by a write. The setter works only when countTarget is positive and keeps
	/// storing counts after the unlock. Reaching the target, for example 100 of 100 for "AQ", sets
	/// achieved.
	/// </summary>
	public int count
	{
		get { return Client.GetInt(Achievements.keyPrefix + this.key + "_count"); }
		set
		{
			if(!enabled)
				return;

			if(this.countTarget > 0)
			{
				Client.SetInt(Achievements.keyPrefix + this.key + "_count", value);
				if(!this.achieved)
				{
					if(Achievements.debug)
						Debug.Log("[Achievements] Progess of     " + this.ToString());

					if(value >= this.countTarget)
						this.achieved = true;
				}
			}
			else
				Debug.LogError("A countTarget has not been set yet you are modifying the current count for achievement:\n" + this.ToString());
		}
	}

	/// <summary>
	/// Stored under prefix + key. Writing the value already stored does nothing, so each unlock is
	/// recorded, reported and announced once. Setting the flag to false only stores it.
	/// </summary>
	public bool achieved
	{
		get { return Client.GetBool(Achievements.keyPrefix + this.key, false);  }
		set
		{
			if(!enabled)
				return;

			if(value != this.achieved)
			{
				Client.SetBool(Achievements.keyPrefix + key, value);

				if(Achievements.debug)
					Debug.Log(string.Format("[Achievements] set achieved {0}", this.ToString()));

				if(value)
				{
					Achievements.recentAchievements.Add(this);
					Plugins.m.grantAchievement(Achievements.keyPrefix + key, name, icon, 0);
					if(OnAchievementAchieved != null)
						OnAchievementAchieved(this);
				}
			}
		}
	}

	/// <summary>
	/// Achievements waiting for a report result, oldest first. OnReportAchievementFinished and
	/// OnReportAchievementFailed both act on the head, so results are matched to achievements by
	/// queue order.
	/// </summary>
	static Queue<Achievement> waitingToSend = new Queue<Achievement>();

	/// <summary>
	/// A CountTarget of -1, the default, marks an achievement that unlocks only by setting
	/// achieved. A positive value makes the count setter active.
	/// </summary>
	public Achievement(string Key, string Icon, string Name, string DescPreComplete, string DescPostComplete, int CountTarget = -1, AchievementType achievementType = AchievementType.standard)
	{
		this.key = Key;
		this.icon = Icon;
		this.name = Name;
		this.descPreComplete = DescPreComplete;
		this.descPostComplete = DescPostComplete;
		this.myType = achievementType;
		this.countTarget = CountTarget;
	}

	/// <summary>
	/// Removes both stored keys; recentAchievements and the report queue are not changed.
	/// </summary>
	public void Clear()
	{
		Client.DeleteKey(Achievements.keyPrefix + this.key);
		Client.DeleteKey(Achievements.keyPrefix + this.key + "_count");
	}

	private void SetStrings(string Key, string Name, string Description, AchievementType achievementType)
	{
		this.key = Key;
		this.name = Name;
		this.descPreComplete = Description;
		this.myType = achievementType;
	}

	public void SendToGameCenter()
	{
		Achievement.SendToGameCenter(this);
	}

	/// <summary>
	/// Queues a only if it is not already waiting, so repeated requests for one achievement leave a
	/// single entry.
	/// </summary>
	public static void SendToGameCenter(Achievement a)
	{
		if(!waitingToSend.Contains(a))
			waitingToSend.Enqueue(a);
	}

	/// <summary>
	/// Treats the result as belonging to the head, removes it, and sets key + "_onGC". That key has
	/// no keyPrefix, unlike the achievement's other keys.
	/// </summary>
	public static void OnReportAchievementFinished()
	{
		if(waitingToSend.Count > 0)
		{
			Achievement a = waitingToSend.Dequeue();
			Client.SetBool(a.key + "_onGC", true);
		}
	}

	/// <summary>
	/// Peeks instead of dequeuing, so the failed achievement stays at the head and the next result
	/// is matched to it again.
	/// </summary>
	public static void OnReportAchievementFailed()
	{
		AUDIO.m.PlaySound(AudioClips.NotActive);
		if(waitingToSend.Count > 0)
		{
			Achievement a = waitingToSend.Peek();
			Debug.LogError("Report achievement failed for " + a.ToString());
		}
	}

	/// <summary>
	/// Reads the flag set by OnReportAchievementFinished.
	/// </summary>
	public bool SentToGameCenterOk()
	{
		return Client.GetBool(key + "_onGC");
	}

	public string GetFacebookPostData()
	{
		return "I earned the achievement " + this.name + " - " + this.descPreComplete + " in Hotel Transylvania.";
	}

	/// <summary>
	/// Reads achieved and count from storage. The count part appears only when countTarget is not
	/// -1, for example ", (3/100)" for "AQ".
	/// </summary>
	public override string ToString()
	{
		return Achievements.keyPrefix + this.key +
				", achieved = " + this.achieved + ", " +
				this.name + "  -  " + this.descPreComplete +
				(this.countTarget != -1 ? ", (" + this.count + "/" + this.countTarget + ")" : string.Empty);
	}
}
