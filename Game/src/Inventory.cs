/*
 * Inventory stores three separate counts per item id (held, redeemable and stored) as strings in
 * the Client store, under keys made from a prefix plus the id. Each setter first logs the change
 * when cheat inventory debugging is on and the id passes the filter. It then writes the new value
 * and raises a change event. Increment methods read the current count and pass the sum to the
 * matching setter. The list helpers expand a group's owned items into lists that repeat each item
 * once per unit held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Inventory
{
	public static Action<string, int> OnItemQuantityChanged;
	/// <summary>
	/// Receives the id, the new quantity and the previous quantity; the previous quantity is 0 when
	/// no entry existed yet.
	/// </summary>
	public static Action<string, int, int> OnItemQuantityChanged2;
	public static Action<string, int> OnItemRedeemQuantityChanged;


	public static int GetItemQuantity(string id)
	{
		return OBMELIA_Class_Extenders.Int(Client.Ref["Quantity_" + id]);
	}

	public static void SetItemQuantity(string id, int quantity)
	{
		if (CheatsUI.m && CheatsUI.m.settings.debugInventory)
		{
			// An empty filter logs every id; otherwise an id is logged only when it appears as a
			// substring of the filter text, so the filter "coin,gem" matches the id "gem".
			if (string.IsNullOrEmpty(CheatsUI.m.settings.debugInventoryIdFilter) || CheatsUI.m.settings.debugInventoryIdFilter.Contains(id))
			{ 
				int cur = OBMELIA_Class_Extenders.Int(Client.Ref["Quantity_" + id]);
				string msg = string.Format("{0}\t[Inventory.SetItemQuantity] oldQuantity = {1}, newQuantity = {2}, id = {3}", Time.realtimeSinceStartup, cur, quantity, id);
				Debug.Log(msg);
				CheatsUI.Log(msg);
			}
		}

		var entry = Client.Ref.GetEntry("Quantity_" + id);

		// oldQ is read before the overwrite so OnItemQuantityChanged2 can report the change; a
		// missing entry keeps it at 0 and is created through the indexer instead.
		int oldQ = 0;
		if (entry != null)
		{
			oldQ = OBMELIA_Class_Extenders.Int(entry.Value);
			entry._baseValue = quantity.ToString();	// This is our equivalent of entry.Value = quantity.ToString();, but without the CheckAutoSave, because we don't want to wait until the end of the frame to save new item quantities.
		}
		else
			Client.Ref["Quantity_" + id] = quantity.ToString();

		OnItemQuantityChanged?.Invoke(id, quantity);
		OnItemQuantityChanged2?.Invoke(id, quantity, oldQ);
	}

	public static void IncrementItemQuantity(string id, int amount = 1)
	{
		int cur = GetItemQuantity(id);
		// With 3 held and the default amount of 1, this stores 4 and raises both quantity events.
		SetItemQuantity(id, cur + amount);
	}

	
	public static int GetItemRedeemableQuantity(string id)
	{
		return OBMELIA_Class_Extenders.Int(Client.Ref["QuantityRedeemable_" + id]);
	}

	public static void SetItemRedeemableQuantity(string id, int amount)
	{
		if (CheatsUI.m && CheatsUI.m.settings.debugInventory)
		{
			if (string.IsNullOrEmpty(CheatsUI.m.settings.debugInventoryIdFilter) || CheatsUI.m.settings.debugInventoryIdFilter.Contains(id))
			{ 
				int cur = OBMELIA_Class_Extenders.Int(Client.Ref["QuantityRedeemable_" + id]);
				string msg = string.Format("{0}\t[Inventory.SetItemRedeemableQuantity] oldQuantityRedeemable = {1}, newQuantityRedeemable = {2}, id = {3}", Time.realtimeSinceStartup, cur, amount, id);
				Debug.Log(msg);
				CheatsUI.Log(msg);
			}
		}

		Client.Ref["QuantityRedeemable_" + id] = amount.ToString();
		OnItemRedeemQuantityChanged?.Invoke(id, amount);
	}

	public static void IncrementItemRedeemableQuantity(string id, int amount = 1)
	{
		int cur = GetItemRedeemableQuantity(id);
		SetItemRedeemableQuantity(id, cur + amount);
	}


	public static int GetItemStoredQuantity(string id)
	{
		return OBMELIA_Class_Extenders.Int(Client.Ref["QuantityStored_" + id]);
	}

	public static void SetItemStoredQuantity(string id, int amount)
	{
		if (CheatsUI.m && CheatsUI.m.settings.debugInventory)
		{
			if (string.IsNullOrEmpty(CheatsUI.m.settings.debugInventoryIdFilter) || CheatsUI.m.settings.debugInventoryIdFilter.Contains(id))
			{ 
				int cur = OBMELIA_Class_Extenders.Int(Client.Ref["QuantityStored_" + id]);
				string msg = string.Format("{0}\t[Inventory.SetItemStoredQuantity] oldStoredQuantity = {1}, newStoredQuantity = {2}, id = {3}", Time.realtimeSinceStartup, cur, amount, id);
				Debug.Log(msg);
				CheatsUI.Log(msg);
			}
		}

		Client.Ref["QuantityStored_" + id] = amount.ToString();
		OnItemRedeemQuantityChanged?.Invoke(id, amount);
	}

	public static void IncrementItemStoredQuantity(string id, int amount = 1)
	{
		int cur = GetItemStoredQuantity(id);
		SetItemStoredQuantity(id, cur + amount);
	}


	public static List<ViewableItem> GetUnlockedItemsNoDups(string groupName)
	{
		// Keeps the group's items whose held quantity is above zero, in group order.
		return
		(
			GenericEditor.GetGroup(groupName).Where(item => GetItemQuantity(item.ID) > 0).ToList()
		);
	}

	public static List<ViewableItem> GetUnlockedItemsWithDups(string groupName)
	{
		return
		(
			CreateItemQuantityList(GetUnlockedItemsNoDups(groupName))
		);
	}

	public static List<ViewableItem> CreateItemQuantityList(ViewableItem item)	// Items have a list of amounts, this is used to create a cost list.
	{
		// With a quantity of 3 this returns [item, item, item], and with 0 it returns an empty
		// list; a negative quantity makes the List capacity constructor throw.
		var q = GetItemQuantity(item.ID);
		var list = new List<ViewableItem>(q);

		for (int i = 0; i < q; i++)
		{
			list.Add(item);
		}

		return list;
	}

	public static List<ViewableItem> CreateItemQuantityList(List<ViewableItem> items)	// Items have a list of amounts, this is used to create a cost list.
	{
		// The capacity of items.Count is only a starting size, and the list grows as items are
		// added. Order follows the input, so A held 2 and B held 1 gives A, A, B.
		var list = new List<ViewableItem>(items.Count);
		
		foreach (var item in items)
		{ 
			var q = GetItemQuantity(item.ID);

			for (int i = 0; i < q; i++)
			{
				list.Add(item);
			}
		}

		return list;
	}
}
