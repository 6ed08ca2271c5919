using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Works out, grants and describes the rewards of a data item (task, quest, building, event tier,
/// box, mini-game). An item's rewards are:
/// - its own currency fields "XP Reward", "Soft Currency Reward", "Hard Currency Reward" and
///   "Event Currency Reward" (with "Event Currency" naming the currency), each followed by the
///   suffix when one is given (e.g. " On Construction Complete");
/// - the entries of the group "Group_Rewards_" + prefix + ID (+ suffix): "Reward Type" (Soft
///   Currency, Hard Currency, XP, Event Currency, Zombie Currency, Specific Item, Specific Building
///   or Decoration), "Amount" (n or "min:max"), "Item" (or "Pointer": the item's ID, or the event
///   currency's), "Drop Chance" (percent, 100 when empty).
/// Every reward is described by a UI row: "Display Name", "Amount", "Icon", "Icon Path", "Tag",
/// "Rarity", "ID", "Reward Type", "metricType" (XP, SoftCurrency, HardCurrency, EventCurrency,
/// ZombieCurrency or Item) and "DropChance".
/// Running collection bonuses (CollectionBonus) raise XP, soft currency and drop chances when asked.
/// </summary>
public static class Rewards
{
	public static Action<List<SerializableSortedStrings>> OnRewardsGiven;

	// The tasks that belong to a character (Group_Tasks_<character id>).
	public static List<ViewableItem> allCharacterTasks
	{
		get {
			List<ViewableItem> tasks = new List<ViewableItem>();
			foreach (ViewableItem character in GenericEditor.GetGroup(ToolHelper.Group_Characters) ?? new List<ViewableItem>())
				foreach (ViewableItem p in GenericEditor.GetGroup(ToolHelper.Group_Tasks_ + character.ID) ?? new List<ViewableItem>())
				{
					ViewableItem task = string.IsNullOrEmpty(p["Pointer"]) ? p : GenericEditor.GetItem(p["Pointer"]);
					if (task != null && !tasks.Contains(task)) tasks.Add(task);
				}
			return tasks;
		}
	}

	// Grants the item's rewards and returns their UI rows (also sent to OnRewardsGiven).
	public static List<SerializableSortedStrings> GiveRewards(ViewableItem item, bool applyCollectionBonuses = false, bool rollDropChances = true,
		string suffix = null, List<ViewableItem> rewardGroup = null, string groupPrefix = null)
	{
		List<SerializableSortedStrings> rows = new List<SerializableSortedStrings>();
		if (item == null) return rows;
		foreach (SerializableSortedStrings entry in GetEntries(item, suffix, rewardGroup, groupPrefix))
		{
			float chance = DropChance(entry) * (applyCollectionBonuses ? 1f + BonusPercent(item, "Drop Chances") / 100f : 1f);
			if (rollDropChances && UnityEngine.Random.Range(0f, 100f) >= chance) continue;
			int amount = RollAmount(entry["Amount"]);
			if (applyCollectionBonuses && (entry["Reward Type"] == "XP" || entry["Reward Type"] == "Soft Currency"))
				amount = Mathf.RoundToInt(amount * (1f + BonusPercent(item, entry["Reward Type"]) / 100f));
			SerializableSortedStrings row = Grant(entry, amount);
			if (row != null) rows.Add(row);
		}
		if (OnRewardsGiven != null) OnRewardsGiven(rows);
		return rows;
	}

	// The UI rows of everything the item can give, without granting anything.
	public static List<SerializableSortedStrings> GetRewardsUiData(ViewableItem item, bool includeItemCurrencies, bool applyCollectionBonuses,
		bool rollDropChances, string rewardGroup, bool showAmountRange = false)
	{
		List<SerializableSortedStrings> rows = new List<SerializableSortedStrings>();
		if (item == null) return rows;
		List<ViewableItem> group = string.IsNullOrEmpty(rewardGroup) ? null : (GenericEditor.GetGroup(rewardGroup) ?? new List<ViewableItem>());
		foreach (SerializableSortedStrings entry in GetEntries(item, null, group, null))
		{
			if (!includeItemCurrencies && entry["FromItem"] == "True") continue;
			if (rollDropChances && UnityEngine.Random.Range(0f, 100f) >= DropChance(entry)) continue;
			SerializableSortedStrings row = GetRewardUiData(entry, !showAmountRange, applyCollectionBonuses);
			if (row != null)
			{
				if (applyCollectionBonuses && (entry["Reward Type"] == "XP" || entry["Reward Type"] == "Soft Currency"))
					row["Amount"] = Mathf.RoundToInt(row["Amount"].Int() * (1f + BonusPercent(item, entry["Reward Type"]) / 100f)).ToString();
				rows.Add(row);
			}
		}
		return rows;
	}

	// One row per group entry, with its drop chance, for the "possible rewards" lists.
	public static List<SerializableSortedStrings> GetAllPossibleRewardsData(List<ViewableItem> group)
	{
		List<SerializableSortedStrings> rows = new List<SerializableSortedStrings>();
		if (group == null) return rows;
		foreach (ViewableItem entry in group)
		{
			SerializableSortedStrings row = GetRewardUiData(entry.Properties, false, false);
			if (row != null) rows.Add(row);
		}
		return rows;
	}

	// Picks one entry of the group, weighted by drop chance; with onlyUnlocked, items above the
	// player's level are left out.
	public static ViewableItem GetItemDrop(ViewableItem source, List<ViewableItem> group, bool onlyUnlocked, Func<ViewableItem, bool> filter)
	{
		if (group == null || group.Count == 0) return null;
		List<ViewableItem> options = group.Where(e => (filter == null || filter(e)) && (!onlyUnlocked || IsUnlocked(e.Properties))).ToList();
		if (options.Count == 0) return null;
		float total = options.Sum(e => DropChance(e.Properties));
		float roll = UnityEngine.Random.Range(0f, total);
		foreach (ViewableItem e in options)
		{
			roll -= DropChance(e.Properties);
			if (roll <= 0f) return e;
		}
		return options[options.Count - 1];
	}

	// Grants one reward entry and returns its UI row.
	public static SerializableSortedStrings ApplyReward(SerializableSortedStrings entry)
	{
		SerializableSortedStrings row = Grant(entry, RollAmount(entry["Amount"]));
		if (row != null && OnRewardsGiven != null) OnRewardsGiven(new List<SerializableSortedStrings>() { row });
		return row;
	}

	// The UI row of one reward entry; rollAmount picks the amount now, else "Amount" shows the range.
	public static SerializableSortedStrings GetRewardUiData(SerializableSortedStrings entry, bool rollAmount, bool applyCollectionBonuses)
	{
		if (entry == null) return null;
		int[] range = AmountRange(entry["Amount"]);
		string amount = rollAmount ? RollAmount(entry["Amount"]).ToString() : (range[0] == range[1] ? range[0].ToString() : range[0] + "-" + range[1]);
		return Row(entry, amount);
	}

	// Every data item whose rewards can give the item: tasks, quests, buildings, mini-games (any crate) and rewards boxes.
	public static List<ViewableItem> GetLocationsItemCanBeDropped(string itemId)
	{
		List<ViewableItem> found = new List<ViewableItem>();
		string[] sources = { ToolHelper.Group_Tasks, ToolHelper.Group_Quests, ToolHelper.Group_Buildings, ToolHelper.Group_MiniGames, ToolHelper.Group_RewardsBoxes };
		string[] prefixes = { string.Empty, "1_", "2_", "3_" };
		foreach (string source in sources)
			foreach (ViewableItem location in GenericEditor.GetGroup(source) ?? new List<ViewableItem>())
				foreach (string prefix in prefixes)
				{
					List<ViewableItem> group = GenericEditor.GetGroup(ToolHelper.Group_Rewards_ + prefix + location.ID);
					if (group != null && group.Any(e => EntryItemId(e.Properties) == itemId) && !found.Contains(location))
						found.Add(location);
				}
		return found;
	}

	// One line per location: "Task: Name".
	public static string GetItemDropLocationDisplayText(List<ViewableItem> locations)
	{
		if (locations == null) return string.Empty;
		return GameUtil.CombineStrings("\n", locations.Select(l => l["Tag"] + ": " + l["Display Name"]).ToArray());
	}

	// ---- internals ----

	static List<SerializableSortedStrings> GetEntries(ViewableItem item, string suffix, List<ViewableItem> group, string prefix)
	{
		suffix = suffix ?? string.Empty;
		List<SerializableSortedStrings> entries = new List<SerializableSortedStrings>();
		string[,] own = { { "XP Reward", "XP" }, { "Soft Currency Reward", "Soft Currency" }, { "Hard Currency Reward", "Hard Currency" }, { "Event Currency Reward", "Event Currency" } };
		for (int i = 0; i < own.GetLength(0); i++)
		{
			int amount = item[own[i, 0] + suffix].Int();
			if (amount > 0)
				entries.Add(new SerializableSortedStrings("Reward Type", own[i, 1], "Amount", amount.ToString(), "Item", own[i, 1] == "Event Currency" ? item["Event Currency"] : string.Empty, "FromItem", "True"));
		}
		if (group == null) group = GenericEditor.GetGroup(ToolHelper.Group_Rewards_ + (prefix ?? string.Empty) + item.ID + suffix);
		if (group != null)
			foreach (ViewableItem e in group) entries.Add(e.Properties);
		return entries;
	}

	static string EntryItemId(SerializableSortedStrings entry)
	{
		return string.IsNullOrEmpty(entry["Item"]) ? entry["Pointer"] : entry["Item"];
	}

	static float DropChance(SerializableSortedStrings entry)
	{
		string s = string.IsNullOrEmpty(entry["Drop Chance"]) ? entry["DropChance"] : entry["Drop Chance"];
		return string.IsNullOrEmpty(s) ? 100f : s.Float();
	}

	static int[] AmountRange(string amount)
	{
		if (string.IsNullOrEmpty(amount)) return new int[] { 1, 1 };
		return amount.IntRange();
	}

	static int RollAmount(string amount)
	{
		int[] r = AmountRange(amount);
		return UnityEngine.Random.Range(Mathf.Min(r[0], r[1]), Mathf.Max(r[0], r[1]) + 1);
	}

	static bool IsUnlocked(SerializableSortedStrings entry)
	{
		ViewableItem item = GenericEditor.GetItem(EntryItemId(entry));
		return item == null || MainControlScript.Instance == null || item["Level Unlocked"].Int() <= MainControlScript.Instance.PlayerLevel;
	}

	// The running collection bonuses' percent of this type that apply to the item.
	static float BonusPercent(ViewableItem item, string type)
	{
		if (MainControlScript.Instance == null) return 0f;
		float percent = 0f;
		foreach (CollectionBonus bonus in MainControlScript.Instance.collectionBonuses)
		{
			ViewableItem b = bonus.data;
			if (b == null || bonus.finishTime < InternetChecker.dateTimeNow || b["Type"] != type) continue;
			bool applies;
			if (b["Target"] == "Buildings")
				applies = b["Building"] == "All" || b["Building"] == item.ID;
			else
			{
				List<ViewableItem> chars = GenericEditor.GetGroup(ToolHelper.Group_CollectionBonusCharacters_ + b.ID);
				applies = chars != null && chars.Any(p => p["Pointer"] == "All" || p["Pointer"] == item["Character"] || p["Pointer"] == item.ID);
			}
			if (applies) percent += b["% Increase"].Float();
		}
		return percent;
	}

	static SerializableSortedStrings Grant(SerializableSortedStrings entry, int amount)
	{
		MainControlScript mcs = MainControlScript.Instance;
		switch (entry["Reward Type"])
		{
			case "XP": mcs.AdjustXP(amount); break;
			case "Soft Currency": mcs.AdjustSoftCurrency(amount); break;
			case "Hard Currency": mcs.AdjustHardCurrency(amount); break;
			case "Zombie Currency": mcs.AdjustZombieCurrency(amount); break;
			case "Event Currency": mcs.AdjustCurrency(amount, EntryItemId(entry)); break;
			case "Specific Item":
			case "Specific Building or Decoration":
				if (GenericEditor.GetItem(EntryItemId(entry)) == null) return null;
				Inventory.IncrementItemQuantity(EntryItemId(entry), amount);
				break;
			default:
				Debug.LogWarning("[Rewards] unknown reward type: " + entry["Reward Type"]);
				return null;
		}
		return Row(entry, amount.ToString());
	}

	static SerializableSortedStrings Row(SerializableSortedStrings entry, string amount)
	{
		string type = entry["Reward Type"];
		SerializableSortedStrings row;
		int n = amount.Int();
		switch (type)
		{
			case "XP":
				row = CurrencyRow("XP", "XP", ToolHelper.iconXP, amount); break;
			case "Soft Currency":
				row = CurrencyRow(ToolHelper.GetCurrencyName(n, MainControlScript.CurrencyTypes.SoftCurrency), "SoftCurrency", ToolHelper.iconSoftCur, amount); break;
			case "Hard Currency":
				row = CurrencyRow(ToolHelper.GetCurrencyName(n, MainControlScript.CurrencyTypes.HardCurrency), "HardCurrency", ToolHelper.iconHardCur, amount); break;
			case "Zombie Currency":
				row = CurrencyRow("Zombie Currency", "ZombieCurrency", ToolHelper.iconZombieCur, amount); break;
			default:
				ViewableItem item = GenericEditor.GetItem(EntryItemId(entry));
				if (item == null) return null;
				row = new SerializableSortedStrings(item.Properties);
				row["Icon Path"] = ToolHelper.GetIconPath(item);
				row["metricType"] = type == "Event Currency" ? "EventCurrency" : "Item";
				row["Amount"] = amount;
				break;
		}
		row["Reward Type"] = type;
		row["DropChance"] = DropChance(entry).ToString(System.Globalization.CultureInfo.InvariantCulture);
		return row;
	}

	static SerializableSortedStrings CurrencyRow(string name, string metricType, string icon, string amount)
	{
		return new SerializableSortedStrings("Display Name", name, "metricType", metricType, "Icon", icon,
			"Icon Path", ToolHelper.dirIconsItems, "Tag", "Currency", "Amount", amount);
	}
}
