using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;

/// <summary>
/// Class holding helper functions mostly for the Game Designer tool (the editor side of the game)
/// </summary>
public class ToolHelper
{
	public static ViewableItem generalSettings;

	/// <summary>
	/// Dictionary containing the lists of prerequisites for items indexed by the item ID.
	/// </summary>
	private static Dictionary<string, List<SerializableSortedStrings>> prerequisites = new Dictionary<string, List<SerializableSortedStrings>>();

	public const string dirAudioFiles = "Audio Files/";
	public const string dirBuildings = "Buildings/";
	public const string dirCharacters = "Character Prefabs/";
	public const string dirCharacterTasks = "Character Tasks/";
	public const string dirDecorations = "Decoration Prefabs/";
	public const string dirDialogActions = "Dialog Actions/";
	public const string dirEventBuildings = "Event Buildings/";
	public const string dirExpansions = "Expansion Prefabs/";
	public const string dirMicroEvents = "Micro Events/";
	public const string dirWeapons = "Weapons/";

	public const string dirIcons = "Icons/";
	public const string dirIconsAchievements = "Icons/Achievements/";
	public const string dirIconsBuildings = "Icons/Buildings/";
	public const string dirIconsCharacters = "Icons/Characters/";
	public const string dirIconsDecorations = "Icons/Decorations/";
	public const string dirIconsDuckCalls = "Icons/Duck Calls/";
	public const string dirIconsEvents = "Icons/Events/";
	public const string dirIconsItems = "Icons/Items/";
	public const string dirIconsQuests = "Icons/Quests/";
	public const string dirIconsRarity = "Icons/Item Rarity/";
	public const string dirIconsRecipes = "Icons/Recipes/";
	public const string dirIconsTasks = "Icons/Tasks/";
	public const string dirIconsVehicles = "Icons/Vehicles/";
	public const string dirIconsWeapons = "Icons/Weapons/";

	public const string iconXP = "icon-XP";
	public const string iconXPDir = dirIconsItems + iconXP;
	public const string iconHardCur = "icon-keys";
	public const string iconHardCurDir = dirIconsItems + iconHardCur;
	public const string iconSoftCur = "icon-coins";
	public const string iconSoftCurDir = dirIconsItems + iconSoftCur;
	public const string iconZombieCur = "icon-zombie";
	public const string iconZombieCurDir = dirIconsItems + iconZombieCur;
	
	public const string Group_Buildings = "Group_Buildings";
	public const string Group_Characters = "Group_Characters";
	public const string Group_CompleteTimerNowCosts = "Group_CompleteTimerNowCosts";
	public const string Group_CompleteTimerNowCostRange_ = "Group_CompleteTimerNowCostRange_";
	public const string Group_CollectionBonuses = "Group_CollectionBonuses";
	public const string Group_CollectionBonuses_ = "Group_CollectionBonuses_";
	public const string Group_CollectionBonusCharacters_ = "Group_CollectionBonusCharacters_";
	public const string Group_Currency = "Group_Currency";
	public const string Group_Decorations = "Group_Decorations";
	public const string Group_Dialogs = "Group_Dialogs";
	public const string Group_DialogEntries_ = "Group_DialogEntries_";
	public const string Group_EliteSpinWheelPackages = "Group_EliteSpinWheelPackages";
	public const string Group_Events = "Group_Events";
	public const string Group_EventCurrencies = "Group_EventCurrencies";
	public const string Group_EventRewards_ = "Group_EventRewards_";
	public const string Group_ExpansionData = "Group_ExpansionData";
	public const string Group_ExpTable = "Group_ExpTable";
	public const string Group_General = "Group_General";
	public const string Group_Items = "Group_Items";
	public const string Group_ItemSubsets = "Group_ItemSubsets";
	public const string Group_ItemSubsetEntries_ = "Group_ItemSubsetEntries_";
	public const string Group_MicroEvents = "Group_MicroEvents";
	public const string Group_MicroEventPrefabParameters_ = "Group_MicroEventPrefabParameters_";
	public const string Group_MiniGames = "Group_MiniGames";
	public const string Group_Objectives_ = "Group_Objectives_";
	public const string Group_Prereqs = "Group_Prereqs";
	public const string Group_Prereqs_ = "Group_Prereqs_";
	public const string Group_Quests = "Group_Quests";
	public const string Group_Quests_ = "Group_Quests_";
	public const string Group_Quests_RecurringTypesAcceptable_ = "Group_Quests_RecurringTypesAcceptable_";
	public const string Group_Recipes = "Group_Recipes";
	public const string Group_Rewards_ = "Group_Rewards_";
	public const string Group_RewardsBoxes = "Group_RewardsBoxes";
	public const string Group_Tasks = "Group_Tasks";
	public const string Group_Tasks_ = "Group_Tasks_";
	public const string Group_TempTasks_ = "Group_TempTasks_";
	public const string Group_TimerSpeedUps = "Group_TimerSpeedUps";
	public const string Group_TimerSpeedUps_ = "Group_TimerSpeedUps_";
	public const string Group_UnlockItems_ = "Group_UnlockItems_";

	public static Dictionary<Rarity, Color> itemRarityColors = new Dictionary<Rarity, Color> ()
	{
		{ Rarity.common, new Color(0f, 0.95f, 0f) },		// Green
		{ Rarity.uncommon, new Color(0f, 0f, 0.95f) },		// Blue
		{ Rarity.rare, new Color(0.95f, 0f, 0.95f) }		// Purple
	};

	/// <summary>
	/// return the currency type from the string of the game engine
	/// </summary>
	public static MainControlScript.CurrencyTypes GetCurrencyType (string type)
	{
		// Both the spaced and unspaced spellings are accepted for each currency.
		switch (type)
		{
			case "HardCurrency":
			case "Hard Cur":
				return MainControlScript.CurrencyTypes.HardCurrency;
			case "SoftCurrency":
			case "Soft Cur":
				return MainControlScript.CurrencyTypes.SoftCurrency;
			case "Exp":
				return MainControlScript.CurrencyTypes.XP;
		}

		// Any string not matched above, including null, is treated as soft currency.
		return MainControlScript.CurrencyTypes.SoftCurrency;
	}
	
	/// <summary>
	/// Gets the currency type required to purchase this item.
	/// </summary>
	public static MainControlScript.CurrencyTypes GetCurrencyType(ViewableItem item)
	{
		return GetCurrencyType(item.Properties);
	}

	/// <summary>
	/// Gets the currency type required to purchase this item.
	/// </summary>
	public static MainControlScript.CurrencyTypes GetCurrencyType(SerializableSortedStrings item)
	{
		// Precedence is event currency first, then hard currency when its cost is above zero,
		// otherwise soft currency. GetItemCost follows the same order, so the currency and the
		// price always agree.
		if (!String.IsNullOrEmpty(item["Event Currency"]))
		{
			return MainControlScript.CurrencyTypes.EventCurrency;
		}

		if (item["Hard Currency Cost"].Int() > 0)
		{
			return MainControlScript.CurrencyTypes.HardCurrency;
		}

		return MainControlScript.CurrencyTypes.SoftCurrency;
	}


	/// <summary>
	/// returns the cost of a given quatity of the items
	/// </summary>
	public static int GetItemCost(ViewableItem item, int amount = 1)
	{
		return GetItemCost(item.Properties, amount);
	}

	/// <summary>
	/// returns the cost of a given quatity of the items
	/// </summary>
	public static int GetItemCost(SerializableSortedStrings item, int amount = 1)
	{
		// The branches must match GetCurrencyType(SerializableSortedStrings). For example, a hard
		// cost of 5 and amount 3 gives 15, and the soft cost is then ignored.
		if (!String.IsNullOrEmpty(item["Event Currency"]))
		{
			return item["Event Currency Cost"].Int() * amount;
		}

		int hardCostPerItem = item["Hard Currency Cost"].Int();

		if (hardCostPerItem > 0)
		{
			return hardCostPerItem * amount;
		}

		// A missing or zero soft cost gives 0. The product is plain int multiplication with no
		// overflow check.
		return item["Soft Currency Cost"].Int() * amount;
	}
	
	/// <summary>
	/// Get the name of the icon for the currencytype by the currency id. Supplying includePath does exactly that.
	/// The currency type could be the id of an item with a currency type or a currency type.
	/// </summary>
	public static string GetCurrencyIconNameFromCurrencyType (string currencytype, bool includePath = false)
	{
		// The string is first tried as an item id, such as an event currency. Only when no item is
		// found is it read as a currency type name, which means unknown names end up with the soft
		// currency icon.
		var itm = GenericEditor.GetItem(currencytype);
		if (itm) {
			if (includePath) {
				return ToolHelper.GetIconPathWithName(itm);
			} else {
				return itm["Icon"];
			}
		} else {
			return GetCurrencyIconNameFromCurrencyType(GetCurrencyType(currencytype), includePath);
		}
	}

	/// <summary>
	/// Gets the name of the icon used to represent a specific currency.
	/// Specify includePath to have the icon include its location e.g. return "Icons/Items/icon-XP" instead of "icon-XP"
	/// </summary>
	public static string GetCurrencyIconNameFromCurrencyType(MainControlScript.CurrencyTypes currencytype, bool includePath = false)
	{
		string iconName = string.Empty;
		string iconNameFull = string.Empty;

		switch(currencytype)
		{
			case MainControlScript.CurrencyTypes.HardCurrency:
				iconName = ToolHelper.iconHardCur;
				iconNameFull = ToolHelper.iconHardCurDir;
				break;
			case MainControlScript.CurrencyTypes.SoftCurrency:
				iconName = ToolHelper.iconSoftCur;
				iconNameFull = ToolHelper.iconSoftCurDir;
				break;
			case MainControlScript.CurrencyTypes.XP:
				iconName = ToolHelper.iconXP;
				iconNameFull = ToolHelper.iconXPDir;
				break;
			case MainControlScript.CurrencyTypes.Zombie:
				iconName = ToolHelper.iconZombieCur;
				iconNameFull = ToolHelper.iconZombieCurDir;
				break;
			// Event currency has no fixed icon, so both names stay empty and an empty string is
			// returned.
			case MainControlScript.CurrencyTypes.EventCurrency:
				Debug.LogError("To GetCurrencyIconNameFromCurrencyType for EventCurrency call GetCurrencyIconNameFromCurrencyType ( string currencytype, bool includePath = false )");
				break;
		}
		
		// return the icon name
		if (includePath) {
			return iconNameFull;
		} else {
			return iconName;
		}
	}

	/// <summary>
	/// get the name based on the amount of the currency type. The currency type can be a type of any currency or the id of an item with a currency type.
	/// </summary>
	/// <param name="amount">Amount.</param>
	/// <param name="currencytype">Currencytype.</param>
	public static string GetCurrencyName (int amount, MainControlScript.CurrencyTypes currencytype)
	{
		// return the name
		switch (currencytype)
		{
		case MainControlScript.CurrencyTypes.SoftCurrency:
			// Only amounts above 1 use the plural key, so 0 and 1 both use the singular name.
			return generalSettings["Soft Currency Display Name" + (amount > 1 ? " Plural" : string.Empty)];
		case MainControlScript.CurrencyTypes.HardCurrency:
			return generalSettings["Hard Currency Display Name" + (amount > 1 ? " Plural" : string.Empty)];
		case MainControlScript.CurrencyTypes.XP:
			return "XP";
		case MainControlScript.CurrencyTypes.RealMoney:
			return "$";
		case MainControlScript.CurrencyTypes.EventCurrency:
			Debug.LogError("To GetCurrencyName for EventCurrency look it up yourself");
			break;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Return the name by the amount of a given event currency.
	/// </summary>
	public static string GetCurrencyName (int amount, string eventCurrencyID )
	{
		var itm = GenericEditor.GetItem(eventCurrencyID);
		if (itm) {
			return itm["Display Name"];
		}
		return "Error";
	}

	/// <summary>
	/// gets the name of the icon referenced by an item, with the extenstion intact
	/// </summary>
	/// <param name='item'>
	/// Item.
	/// </param>
	public static string GetIconPathWithName(ViewableItem item)
	{
		if (item == null || item.Properties == null)
			return string.Empty;

		return GetIconPathWithName(item.Properties);
	}
	/// <summary>
	/// Gets the name of the icon referenced by an item, with the extenstion intact
	/// </summary>
	/// <param name='item'>
	/// Item.
	/// </param>
	public static string GetIconPathWithName(SerializableSortedStrings data)
	{
		if (data == null)
			return string.Empty;

		string itemName = data["Icon"];

		// Tasks and quests borrow their icon from the building, then the character, then the item
		// field. The first one that is non-empty wins. This order must match the folder choice in
		// GetIconPath, or the name and folder will disagree.
		switch (data["Tag"])
		{
		case "Task":
		case "Quest":		
			if (!string.IsNullOrEmpty(data["Icon Building"])) {
				itemName = data["Icon Building"];
			} else if (!string.IsNullOrEmpty(data["Icon Character"])) {
				itemName = data["Icon Character"];
			} else if (!string.IsNullOrEmpty (data ["Icon Item"])) {
				itemName = data["Icon Item"];
			}
			break;
		}

		return GetIconPath(data) + itemName;
	}

	/// <summary>
	/// Gets the path referenced by an item's icon, without extension.
	/// </summary>
	public static string GetIconPath(ViewableItem item)
	{
		if (item == null || item.Properties == null)
			return string.Empty;

		return GetIconPath(item.Properties);
	}

	/// <summary>
	/// Gets the path referenced by an item's icon, without extension.
	/// </summary>
	public static string GetIconPath(SerializableSortedStrings data)
	{
		if (data == null)
			return string.Empty;

		switch (data["Tag"])
		{
		case "Building":
			return ToolHelper.dirIconsBuildings;
		case "Character":
			return ToolHelper.dirIconsCharacters;
		case "Decoration":
			return ToolHelper.dirIconsDecorations;
		case "Duck Call":
			return ToolHelper.dirIconsDuckCalls;
		case "Event":
			return ToolHelper.dirIconsEvents;
		case "Task":
		case "Quest":
			// This uses the same precedence as GetIconPathWithName. With none of the three set,
			// the quest icons folder is used.
			if (!string.IsNullOrEmpty(data["Icon Building"])) {
				return ToolHelper.dirIconsBuildings;
			} else if (!string.IsNullOrEmpty(data["Icon Character"])) {
				return ToolHelper.dirIconsCharacters;
			} else if (!string.IsNullOrEmpty(data["Icon Item"])) {
				return ToolHelper.dirIconsItems;
			} else {
				return ToolHelper.dirIconsQuests;
			}
		case "Recipe":
			return ToolHelper.dirIconsRecipes;
		case "Vehicle":
			return ToolHelper.dirIconsVehicles;
		case "Weapon":
			return ToolHelper.dirIconsWeapons;
		case "MiniGame":
		case "Rewards Box":
		case "Currency":
		case "Timer Speed Up":
		case "Collection Bonus":
		case "Item":
		case "Event Currency":
		// Any tag not listed, including an empty tag, falls into the items folder.
		default:
			return ToolHelper.dirIconsItems;
		}
	}

	/// <summary>
	/// Gets a shared collection bonus name, designed to be used when a character or building has multiple bonuses of the same type and length.
	/// e.g. "+10% item drop rate and +50% soft currencey for 3 hours for tasks completed with all characters."
	/// </summary>
	public static string GenerateSharedCollectionBonusName(ViewableItem sourceItem, bool showTimeLeft)
	{
		StringBuilder name = new StringBuilder();
		List<ViewableItem> applicableCollectionBonuses = new List<ViewableItem>();
		
		if (showTimeLeft)
		{
			// With time left shown, the bonuses come from the running ones whose source matches,
			// not from the designer's group.
			foreach (CollectionBonus bonus in MainControlScript.Instance.collectionBonuses)
			{
				if (bonus.sourceItemId == sourceItem.ID)
				{
					applicableCollectionBonuses.Add(bonus.data);
				}
			}
		}
		else
		{
			List<ViewableItem> collectionBonuses = GenericEditor.GetGroup(Group_CollectionBonuses_ + sourceItem.ID);
			if (collectionBonuses != null)
			{
				// Pointers that resolve to no item are dropped, so the list holds only existing
				// bonus items.
				applicableCollectionBonuses = collectionBonuses.Select(p => new { p, item = GenericEditor.GetItem(p["Pointer"]) }).Where(a => a.item).Select(a => a.item).ToList();
			}
		}
		
		if (applicableCollectionBonuses == null)
		{
			return string.Empty;
		}
		
		// Each group becomes one sentence. The first bonus in a group supplies the percent,
		// duration and target for the whole sentence, which holds because those values are part of
		// the grouping key.
		Dictionary<string, List<ViewableItem>> commonCollectionBonuses = GroupCommonCollectionBonuses(applicableCollectionBonuses);
		// One sentence is written for each group of common collection bonuses.
		string[] commonBonuses = commonCollectionBonuses.Keys.ToArray();
		for (int i = 0; i < commonBonuses.Length; ++i)
		{
			List<ViewableItem> commonBonusGroup = commonCollectionBonuses[commonBonuses[i]];
			ViewableItem firstItem = commonBonusGroup[0];
			List<string> commonBonusTypes = new List<string>();
			foreach (ViewableItem item in commonBonusGroup)
			{
				string bonusType = string.Empty;

				if (item["Type"] == "XP")
				{
					bonusType = "XP";
				}
				else if (item["Type"] == "Soft Currency")
				{
					// The amount 2 forces the plural soft currency name.
					bonusType = GetCurrencyName(2, MainControlScript.CurrencyTypes.SoftCurrency);
				}
				else if (item["Type"] == "Drop Chances")
				{
					bonusType = "item drop rate";
				}

				// Unknown types add nothing, and repeated types are listed once. A group made only
				// of unknown types therefore yields an empty type phrase.
				if (!string.IsNullOrEmpty(bonusType) && !commonBonusTypes.Contains(bonusType))
				{
					commonBonusTypes.Add(bonusType);
				}
			}

			string allBonusTypes = GameUtil.CreateSentence(commonBonusTypes);

			string sharedTimeLength = string.Empty;
			
			if (showTimeLeft)
			{
				// The remaining time comes from the running bonus that matches the first item's
				// tool id. If none is found, the time text stays empty.
				CollectionBonus bonus = MainControlScript.Instance.collectionBonuses.FirstOrDefault(a => a.toolId == firstItem.ID);
				if (bonus != null)
				{
					// Time left is the finish time minus the clock from InternetChecker, not the
					// local device clock.
					sharedTimeLength = GameUtil.FormatTimeSpan(bonus.finishTime - InternetChecker.dateTimeNow);
				}
			}
			else
			{
				sharedTimeLength = GameUtil.FormatTimeSpan(firstItem["Duration Minutes"].Float());
			}
			
			// The trailing space lets the target clause follow directly. Each sentence ends with
			// "." and sentences are joined with no space between them.
			name.Append(string.Format("+{0}% {1} for {2} ", firstItem["% Increase"], allBonusTypes, sharedTimeLength));
			
			if (firstItem["Target"] == "Characters")
			{
				List<ViewableItem> applicableCharacters = GenericEditor.GetGroup(Group_CollectionBonusCharacters_ + firstItem.ID);
				if (applicableCharacters != null)
				{
					name.Append("for tasks completed with ");
					// A single "All" pointer anywhere in the list stands for every character, and
					// the other pointers are ignored.
					if (applicableCharacters.Any(a => a["Pointer"] == "All"))
					{
						name.Append("all characters");
					}
					else
					{
						name.Append(GameUtil.CreateSentence(applicableCharacters.Select(p => new { p, Char = GenericEditor.GetItem(p["Pointer"]) }).Where(a => a.Char != null).Select(a => a.Char["Display Name"]).ToList()));
					}
				}
			}
			else if (firstItem["Target"] == "Buildings")
			{
				name.Append("when collecting from ");
				if (firstItem["Building"] == "All")
				{
					name.Append("all buildings");
				}
				else
				{
					ViewableItem building = GenericEditor.GetItem(firstItem["Building"]);
					if (building)
					{
						if (!string.IsNullOrEmpty(building["Display Name Plural"]))
						{
							name.Append(building["Display Name Plural"]);
						}
						else
						{
							// When no plural name is set, an "s" is added to the singular name.
							name.Append(building["Display Name"] + "s");
						}
					}
				}
			}

			name.Append(".");
		}
		
		return name.ToString();
	}

	/// <summary>
	/// Take a list of CollectionBonuses and return a dictionary that groups the ones that have the same duration, increase percentage, and target.
	/// The keys for this dictionary are unique strings composed of the duration, increase percentage, and building.
	/// </summary>
	public static Dictionary<string, List<ViewableItem>> GroupCommonCollectionBonuses(List<ViewableItem> collectionBonuses)
	{
		Dictionary<string, List<ViewableItem>> groups = new Dictionary<string, List<ViewableItem>>();

		foreach (ViewableItem bonus in collectionBonuses)
		{
			// Identifier for the bonus that represents increase, time, and target.
			StringBuilder otherTargets = null;

			// Some of these options are unused, but adding them just to be safe down the line.
			if (bonus["Target"] == "Characters")
			{
				List<ViewableItem> characters = GenericEditor.GetGroup(Group_CollectionBonusCharacters_ + bonus.ID);
				if (characters != null)
				{
					otherTargets = new StringBuilder();
					for (int i = 0; i < characters.Count; ++i)
					{
						// Pointers are kept in the group's own order, so the same characters
						// listed in another order make a different key.
						otherTargets.Append(characters[i]["Pointer"] + (i < characters.Count-1 ? ";" : string.Empty));
					}
				}
			}

			// The key joins percent, duration, target and either the building or the character
			// pointers. For example, 10% over 180 minutes for characters a and b gives
			// "10;180;Characters;a;b". Bonuses share a group only when all four parts match
			// exactly as strings, so "10" and "10.0" stay apart.
			string groupName = string.Format("{0};{1};{2};{3}", bonus["% Increase"], bonus["Duration Minutes"], bonus["Target"], otherTargets == null ? bonus["Building"] : otherTargets.ToString());
			List<ViewableItem> groupList = null;
			if (!groups.TryGetValue(groupName, out groupList))
			{
				groupList = new List<ViewableItem>();
				groups.Add(groupName, groupList);
			}
			
			groupList.Add(bonus);
			groups[groupName] = groupList;
		}

		return groups;
	}

	/// <summary>
	/// Gets a collection bonus name showing the full sentence describing the bonus.
	/// e.g. "+50% soft currency for 24 hours on all buildings" or "+10% item drop chances for 1 hour on characters Montez, Otto, Coach."
	/// </summary>
	public static string GenerateCollectionBonusName(ViewableItem item)
	{
		return GenerateCollectionBonusName(item, new TimeSpan(), false);
	}

	/// <summary>
	/// Gets a collection bonus name showing the full sentence describing the bonus with the time left (e.g. if it's partially through).
	/// e.g. "+50% soft currency for 24 hours on all buildings" or "+10% item drop chances for 1 hour on characters Montez, Otto, Coach."
	/// </summary>
	public static string GenerateCollectionBonusName(ViewableItem item, TimeSpan timeLeft)
	{
		return GenerateCollectionBonusName(item, timeLeft, true);
	}

	/// <summary>
	/// Gets a collection bonus name showing the full sentence describing the bonus in one of two ways: Either the total time running or the time left (e.g. if it's partially through).
	/// e.g. "+50% soft currency for 24 hours on all buildings" or "+10% item drop chances for 1 hour on characters Montez, Otto, Coach."
	/// </summary>
	public static string GenerateCollectionBonusName(ViewableItem item, TimeSpan timeLeft, bool useTimeLeft)
	{
		string name = string.Format("+{0}% {1} for {2} on ", item["% Increase"], item["Type"] == "Soft Currency" ? GetCurrencyName(2, MainControlScript.CurrencyTypes.SoftCurrency) : item["Type"],
		                            useTimeLeft ? GameUtil.FormatTimeSpan(timeLeft) : GameUtil.FormatTimeSpan(item["Duration Minutes"].Float()));
		if (item["Target"] == "Buildings")
		{
			if (item["Building"] == "All")
			{
				name += "all buildings";
			}
			else
			{
				ViewableItem building = GenericEditor.GetItem(item["Building"]);
				if (building)
				{
					if (!string.IsNullOrEmpty(building["Display Name Plural"]))
					{
						name += building["Display Name Plural"];
					}
					else
					{
						name += building["Display Name"] + "s";
					}
				}
			}
		}
		else
		{
			List<ViewableItem> characters = GenericEditor.GetGroup(Group_CollectionBonusCharacters_ + item.ID);
			if (characters != null)
			{
				if (characters.Any(a => a["Pointer"] == "All"))
				{
					name += "all characters";
				}
				else
				{
					name += GameUtil.CombineStrings(", ", characters.Select(p => new { p, Char = GenericEditor.GetItem(p["Pointer"]) }).Where(a => a.Char != null).Select(a => a.Char["Display Name"]).ToArray());
				}
			}
		}
		return name;
	}

	public static Color GetItemRarityColor(ViewableItem item)
	{
		return GetItemRarityColor(item["Rarity"]);
	}

	public static Color GetItemRarityColor(SerializableSortedStrings data)
	{
		return GetItemRarityColor(data["Rarity"]);
	}

	public static Color GetItemRarityColor(string rarityStr)
	{
		// The match compares against the enum names, so the rarity text must be spelled exactly
		// like the enum member. Anything else returns white.
		foreach (KeyValuePair<Rarity, Color> pair in itemRarityColors)
		{
			if (pair.Key.ToString() == rarityStr)
			{
				return pair.Value;
			}
		}
		return Color.white;
	}
	
	/// <summary>
	/// Takes in an Item or ItemSubsetEntry and returns whether it's rarity was found (and set) or not
	/// </summary>
	public static bool SetRarityIcon (Transform ui, ViewableItem item)
	{
		if (!item) { return false; }

		return SetRarityIcon(ui, item["Rarity"]);
	}

	/// <summary>
	/// Sets the rarity icon.
	/// </summary>
	public static bool SetRarityIcon (Transform ui, SerializableSortedStrings item)
	{
		if (item == null) { return false; }

		return SetRarityIcon(ui, item["Rarity"]);
	}

	/// <summary>
	/// Sets the rarity icon.
	/// </summary>
	public static bool SetRarityIcon (Transform ui, string rarityStr)
	{
		if (string.IsNullOrEmpty(rarityStr)) {
			ui.SetActive(false);
		}

		// Any rarity without a matching icon in the rarity folder hides the element.
		if (!ui.SetIconKeepSizePreserveRatio(dirIconsRarity + rarityStr, true)) {
			ui.SetActive(false);
		}

		// The result reports the active state of the object after the calls, not only whether an
		// icon was found.
		return ui.gameObject.activeSelf;
	}

	/// <summary>
	/// Gets the set of prerequisites for a given item. Requires a list of items with only one level depth,
	/// not one filtered on a certain tag such as "Collection Bonuses". For fastest results, cache the returned list.
	/// </summary>
	public static List<SerializableSortedStrings> GetPrerequisites(string id)
	{
		List<SerializableSortedStrings> prereqs = null;
		// A cache hit skips every group lookup, so repeated calls for the same id are cheap.
		if (!prerequisites.TryGetValue(id, out prereqs))
		{
			// The lookup is built as a local delegate so the five prerequisite tables share one
			// pattern. Group names take the form Group_Prereqs + table + "_" + id, so "Building"
			// with id "abc" reads the group "Group_PrereqsBuilding_abc".
			Func<string, List<SerializableSortedStrings>> addPrereqs = delegate(string tableSubstring)
			{
				List<ViewableItem> entries = GenericEditor.GetGroup(string.Format("{0}{1}_{2}", ToolHelper.Group_Prereqs, tableSubstring, id));
				if (entries != null)
				{
					return entries.Select(entry => new { entry, p = GenericEditor.GetItem(entry["Pointer"]) })
						.Where(a => a.p != null).Select(a => a.p.Properties).ToList();
				}
				return new List<SerializableSortedStrings>();
			};
			
			// The order of the calls fixes the order of the result: buildings, then decor,
			// characters, quests and vehicles. Entries whose pointer resolves to no item are
			// dropped.
			prereqs = addPrereqs("Building");
			prereqs.AddRange(addPrereqs("Decor"));
			prereqs.AddRange(addPrereqs("Character"));
			prereqs.AddRange(addPrereqs("Quest"));
			prereqs.AddRange(addPrereqs("Vehicle"));
			
			// The result is cached per id for the life of the process. Later edits to the
			// prerequisite groups are not seen for an id that was already looked up. Callers share
			// the returned list, so changing it changes the cache.
			prerequisites.Add(id, prereqs);
		}
		return prereqs;
	}
	
	/// <summary>
	/// Gets the set of prerequisites for an item that are needed, assuming that you've already verified that the
	/// item's prerequisites flags are set to be true (e.g. Vehicles need to have their item in inventory to be unlocked).
	/// This operation is faster if cachedPrereqs is non-null.
	/// </summary>
	public static List<SerializableSortedStrings> GetPrerequisitesNeeded(string id, bool vehicleMustBeFueled = false, List<SerializableSortedStrings> cachedPrereqs=null, QuestState questPrereqMetState=(QuestState.accepted | QuestState.completed))
	{
		List<SerializableSortedStrings> prereqs;
		// A supplied list is used as is, so it has to belong to the same id.
		if (cachedPrereqs == null)
		{
			prereqs = GetPrerequisites(id);
		}
		else
		{
			prereqs = cachedPrereqs;
		}
		
		// Capacity is set to the prerequisite count, since the needed list can never be longer.
		List<SerializableSortedStrings> neededPrereqs = new List<SerializableSortedStrings>(prereqs.Count);
		
		foreach (SerializableSortedStrings entry in prereqs)
		{
			// The quantity is read for every entry, even quests, before the tag decides whether it
			// matters.
			int itemQuantity = Inventory.GetItemQuantity(entry["Guid"]);
			// Check whether the player still needs this prerequisite.
			switch (entry["Tag"])
			{
				case "Quest":
					// By default a quest counts as met once it is accepted or completed. Callers
					// can pass other flags to tighten this.
					List<Quest> quest = QuestManager.GetQuests(questPrereqMetState, (a => a.questID == entry["Guid"]));
					if (quest == null || quest.Count == 0)
					{
						neededPrereqs.Add(entry);
					}
					break;
				case "Vehicle":
					// A vehicle is needed when none is owned. When fuel is required, it is also
					// needed if the client flag "Fueled_" + guid is false.
					if (itemQuantity <= 0 || (vehicleMustBeFueled && !Client.GetBool("Fueled_" + entry["Guid"])))
					{
						neededPrereqs.Add(entry);
					}
					break;
				default:
					// Everything else is handled via whether or not the character has it in their inventory.
					if (itemQuantity <= 0)
					{
						neededPrereqs.Add(entry);
					}
					break;
			}
		}
		
		return neededPrereqs;
	}
}
