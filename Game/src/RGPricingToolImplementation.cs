/*
 * Attaches prices and sale flags from an external item collection to items held by GenericEditor,
 * so that reading a pricing property returns the collection's value. Start builds groupData, which
 * maps each group label to its group name and a numeric ID chosen by the selected platform. When
 * OnLoadedItems receives the collection, it stores it and waits until GenericEditor reports it has
 * loaded. It then gathers items from several named groups, gives each one a lookup key taken from
 * its display name, and installs OverrideData as that item's property read hook. The static
 * ApplyUiStickers turns sticker objects under a UI root on or off from an item's flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RGPlugins;
using RGPlugins.PricingTool;
using UnityEngine;
using Object = UnityEngine.Object;

public class RGPricingToolImplementation : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awakened instance wins. ApplyUiStickers hides the
	/// stickers when no instance exists.
	/// </summary>
	public static RGPricingToolImplementation Ref;

	public bool editor_serializeDownloadedData;

	public Dictionary<string, SerializableSortedStrings> groupData = new Dictionary<string, SerializableSortedStrings>();

	private Plateform platform;
	private ItemCollection rgItems;
	/// <summary>
	/// Filled once GenericEditor has loaded. It holds every item whose property reads are routed
	/// through OverrideData.
	/// </summary>
	private List<ViewableItem> effectedItems;
	private List<SerializableSortedStrings> debugViewRgItems;

	private void Awake()
	{
		Ref = this;
	}

	private void Start()
	{
		// Reads the platform once, at start. A later change to the selected platform does not
		// rebuild groupData.
		LoadPlateformGroupData(PluginsManager.selectedPlateform);
	}

	private void LoadPlateformGroupData(Plateform plateform)
	{
		// A fresh dictionary is made on each call, so a repeated call does not hit duplicate-key
		// errors from the Add calls below.
		groupData = new Dictionary<string, SerializableSortedStrings>();
		platform = plateform;

		string group = "Building";
		string gname = "Group_Buildings";
		// Stays 0 for any platform not listed, so such platforms store the groupID "0". For
		// example, Android gives Building the groupID "593".
		int gid = 0;
		switch (platform)
		{
			case Plateform.Amazon: gid = 611; break;
			case Plateform.iOS: gid = 602; break;
			case Plateform.Android: gid = 593; break;
		}
		// Stores the group name and the ID as text under the keys groupName and groupID.
		groupData.Add(group, new SerializableSortedStrings("groupName", gname, "groupID", gid.ToString()));

		group = "Complete Timer Now Cost Range";
		gname = "Group_CompleteTimerNow";
		gid = 0;
		switch (platform)
		{
			case Plateform.Amazon: gid = 612; break;
			case Plateform.iOS: gid = 603; break;
			case Plateform.Android: gid = 594; break;
		}
		groupData.Add(group, new SerializableSortedStrings("groupName", gname, "groupID", gid.ToString()));

		group = "Currency";
		gname = "Group_Currency";
		gid = 0;
		switch (platform)
		{
			case Plateform.Amazon: gid = 613; break;
			case Plateform.iOS: gid = 604; break;
			case Plateform.Android: gid = 595; break;
		}
		groupData.Add(group, new SerializableSortedStrings("groupName", gname, "groupID", gid.ToString()));

		group = "Decoration";
		gname = "Group_Decorations";
		gid = 0;
		switch (platform)
		{
			case Plateform.Amazon: gid = 614; break;
			case Plateform.iOS: gid = 605; break;
			case Plateform.Android: gid = 596; break;
		}
		groupData.Add(group, new SerializableSortedStrings("groupName", gname, "groupID", gid.ToString()));

		group = "Elite Spin Wheel Package";
		gname = "Group_EliteSpinWheelPackages";
		gid = 0;
		switch (platform)
		{
			case Plateform.Amazon: gid = 615; break;
			case Plateform.iOS: gid = 606; break;
			case Plateform.Android: gid = 597; break;
		}
		groupData.Add(group, new SerializableSortedStrings("groupName", gname, "groupID", gid.ToString()));

		group = "Expansion";
		gname = "Group_ExpansionData";
		gid = 0;
		switch (platform)
		{
			case Plateform.Amazon: gid = 616; break;
			case Plateform.iOS: gid = 607; break;
			case Plateform.Android: gid = 598; break;
		}
		groupData.Add(group, new SerializableSortedStrings("groupName", gname, "groupID", gid.ToString()));

		group = "Item";
		gname = "Group_Items";
		gid = 0;
		switch (platform)
		{
			case Plateform.Amazon: gid = 617; break;
			case Plateform.iOS: gid = 608; break;
			case Plateform.Android: gid = 599; break;
		}
		groupData.Add(group, new SerializableSortedStrings("groupName", gname, "groupID", gid.ToString()));

		group = "Rewards Box";
		gname = "Group_RewardsBoxes";
		gid = 0;
		switch (platform)
		{
			case Plateform.Amazon: gid = 618; break;
			case Plateform.iOS: gid = 609; break;
			case Plateform.Android: gid = 600; break;
		}
		groupData.Add(group, new SerializableSortedStrings("groupName", gname, "groupID", gid.ToString()));

		group = "Timer Speed Up";
		gname = "Group_TimerSpeedUps";
		gid = 0;
		switch (platform)
		{
			case Plateform.Amazon: gid = 619; break;
			case Plateform.iOS: gid = 610; break;
			case Plateform.Android: gid = 601; break;
		}
		groupData.Add(group, new SerializableSortedStrings("groupName", gname, "groupID", gid.ToString()));
	}

	public void OnLoadedItems(ItemCollection RgItems)
	{
		Debug.Log("On Loaded RG Pricing items");
		rgItems = RgItems;
		// The collection can arrive before the editor data, so the hooks are installed only after
		// the wait below.
		StartCoroutine(WaitForGameDataLoad());
	}

	IEnumerator WaitForGameDataLoad()
	{
		// Polls once per frame until GenericEditor reports it has loaded.
		while(!GenericEditor.loaded)
			yield return null;

		effectedItems = GetEffectedItems();
		debugViewRgItems = new List<SerializableSortedStrings>(effectedItems.Count);
		foreach (ViewableItem item in effectedItems)
		{
			// From here on, every property read on this item passes through OverrideData.
			item.Properties.overrideGetValue = OverrideData;
		}

		Debug.Log("Tool data loaded, applying override functions for effected RG pricing items, Count = " + effectedItems.Count);
	}

	/// <summary>
	/// Returns true only when the value changed. newValue starts as currentValue, so a false result
	/// leaves the value as it was. With no collection loaded, nothing is overridden.
	/// </summary>
	private bool OverrideData(string key, string currentValue, SerializableSortedStrings allProperties, out string newValue)
	{
		newValue = currentValue;
		if (rgItems == null)
			return false;
		Item item;
		// The lookup key is the cleaned display name that GetEffectedItems stored.
		if ((item = rgItems.GetItem(allProperties.GetValue("RG Pricing Lookup", false))) == null)
		{
			// Clears the hook on this property set so that later reads of this item stop running
			// the failing lookup.
			allProperties.overrideGetValue = null;
			Debug.LogError("RG Pricing Error: Item '"+ allProperties.GetValue("RG Pricing Lookup", false) + "' could not be found in RG Item Collection, pricing cannot be used. Perhaps the display name has changed?\n" + allProperties.ToString(false));
			// When the item is missing, the sale keys still report "True", and every other key
			// keeps its stored value.
			if(key == "OnSale" || key == "IsOnSale")
			{
				newValue = true.ToString();
				return true;
			}
			return false;
		}

		// Generic key aliases are applied first, then tag-specific keys may replace them. For
		// example, a Currency item reading "Amount Given" with "Hard Currency" gets Price1, and
		// any other currency type gets Price2.
		newValue = GetGenericValueOverride(item, key, currentValue);
		switch (allProperties.GetValue("Tag", false))
		{
			default: break;
			case "Currency":
				switch (key)
				{
					default: break;
					case "Amount Given":
						if (allProperties.GetValue("Type of Currency Given", false) == "Hard Currency")
						{
							newValue = item.Price1.ToString();
						}
						else
						{
							newValue = item.Price2.ToString();
						}
						break;
				}
				break;
			case "Complete Timer Now Cost Range":
				switch (key)
				{
					default: break;
					case "Cost":
						// The currency is chosen from the display name, and a price of -1 or below
						// is skipped. If neither branch applies, newValue keeps the generic
						// result, which for "Cost" is the current value.
						if(allProperties.GetValue("Display Name", false).Contains("Hard Currency") && item.Price1 > -1)
						{
							newValue = item.Price1.ToString();
						}
						else if (allProperties.GetValue("Display Name", false).Contains("Soft Currency") && item.Price2 > -1)
						{
							newValue = item.Price2.ToString();
						}
						else
						{
							Debug.LogWarning("Could not determine which currency type to use for " + allProperties);
						}
						break;
				}
				break;
			case "Vehicle":
				switch (key)
				{
					default: break;
					// Adds refuel key names to the generic price aliases. Price1 is used for the
					// hard-currency keys and Price2 for the soft-currency keys.
					case "Refuel Hard Currency Cost": case "HardCurrency": case "Hard Currency Cost": case "Price1":
						newValue = item.Price1.ToString();
						break;
					case "Refuel Soft Currency Cost": case "SoftCurrency": case "Soft Currency Cost": case "Price2":
						newValue = item.Price2.ToString();
						break;
				}
				break;
		}
		// Uses an ordinal string comparison. A value that maps to the same text as the stored one
		// counts as no override.
		return currentValue != newValue;
	}

	/// <summary>
	/// Maps several spellings of each key to one field of the item. Boolean fields come back as
	/// "True" or "False". An unknown key returns currentValue unchanged.
	/// </summary>
	private string GetGenericValueOverride(Item item, string key, string currentValue)
	{
		switch (key)
		{
			default: break;
			case "OnSale": case "IsOnSale": return item.IsOnSale.ToString();
			case "Currency1": return item.Currency1.ToString();
			case "Currency2": return item.Currency2.ToString();
			case "HardCurrency": case "Hard Currency Cost": case "Price1": return item.Price1.ToString();
			case "SoftCurrency": case "Soft Currency Cost": case "Price2": return item.Price2.ToString();
			case "Order": return item.Order.ToString();
			case "IsDiscounted": case "IsOnDiscount": return item.IsOnDiscount.ToString();
			case "DiscountValue": case "Discount": return item.Discount.ToString();
			case "HotSelling": case "IsHotSelling": return item.IsHotSelling.ToString();
			case "NewItem": case "IsNewItem": return item.IsNewItem.ToString();
		}
		return currentValue;
	}

	/// <summary>
	/// Gathers all the items that were given overrides. Consider this as being priceable as opposed to having a price.
	/// </summary>
	/// <returns>A list of items with overrides on them.</returns>
	public List<ViewableItem> GetEffectedItems()
	{
		// Builds the list in a fixed group order. Buildings, decorations, items and reward boxes
		// are first sorted by display name.
		List<ViewableItem> list = new List<ViewableItem>();

		List<ViewableItem> group;
		group = GenericEditor.GetGroup("Group_Buildings");
		group.Sort(CompareDisplayName);
		list.AddRange(group);

		group = GenericEditor.GetGroup("Group_CompleteTimerNowCosts");
		foreach (ViewableItem item in group)
		{
			// Each entry in this group names a sub-group by its ID. Only sub-groups that exist are
			// added, and the entry itself is not.
			List<ViewableItem> subGroup = GenericEditor.GetGroup("Group_CompleteTimerNowCostRange_"+item.ID);
			if (subGroup != null)
				list.AddRange(subGroup);
		}

		group = GenericEditor.GetGroup("Group_Currency");
		list.AddRange(group);

		group = GenericEditor.GetGroup("Group_Decorations");
		group.Sort(CompareDisplayName);
		list.AddRange(group);

		group = GenericEditor.GetGroup("Group_EliteSpinWheelPackages");
		list.AddRange(group);

		group = GenericEditor.GetGroup("Group_ExpansionData");
		list.AddRange(group);

		group = GenericEditor.GetGroup("Group_Items");
		group.Sort(CompareDisplayName);
		list.AddRange(group);

		group = GenericEditor.GetGroup("Group_RewardsBoxes");
		group.Sort(CompareDisplayName);
		list.AddRange(group);

        group = GenericEditor.GetGroup("Group_TimerSpeedUps");
		list.AddRange(group);

		foreach (ViewableItem item in list)
		{
			// The lookup key is the display name with apostrophes removed and outer spaces
			// trimmed. For example, " Farmer's Hut " becomes "Farmers Hut".
			item.Properties["RG Pricing Lookup"] = item["Display Name"].Replace("'", string.Empty).Trim();
		}

		return list;
	}

	private int CompareDisplayName(ViewableItem x, ViewableItem y)
	{
		// string.Compare uses the current culture and orders a null name before any text.
		return string.Compare(x["Display Name"], y["Display Name"]);
	}

	/// <summary>
	/// Does nothing when there is no root. It hides the whole root when the pricing plugin is off
	/// or no instance exists.
	/// </summary>
	public static void ApplyUiStickers(SerializableSortedStrings item, Transform uiStickerRoot)
	{
		if (null == uiStickerRoot)
			return;
		if (!Plugins.m || !Plugins.m.useRGpricing || !Ref)
		{
			uiStickerRoot.SetActive(false);
			return;
		}

		bool isHotSelling = item["IsHotSelling"].Bool(),
			 isNewItem = item["IsNewItem"].Bool(),
			 isOnDiscount = item["IsOnDiscount"].Bool();
		string discountValue = item["DiscountValue"];

		uiStickerRoot.FindRecursive("Sticker-Hot").SetActive(isHotSelling);
		uiStickerRoot.FindRecursive("Sticker-New").SetActive(isNewItem);
		Transform discountRoot = uiStickerRoot.FindRecursive("Sticker-Discount");
		// The discount value text is shown only when the item is on discount.
		if (isOnDiscount)
		{
			discountRoot.SetActive(true); // Parent GameObject must be active for NGUI generate it
			if (string.IsNullOrEmpty(discountValue))
				discountValue = "Discounted"; // Fallback in case they did not create a discount value for this item
			Transform discountNumber = discountRoot.FindRecursive("Discount Value");
			discountNumber.SetActive(true);
			// Shows the stored discount value, or the fallback word when none was set.
			discountNumber.SetText(discountValue);
		}
		else
		{
			discountRoot.SetActive(false);
		}
	}
}
