using UnityEngine;

// A hunt-module item the player can own (base of Weapon and Clothing): its scene object once
// spawned, the slot it is equipped in, and buying. Ownership is the item's Inventory quantity.
[System.Serializable]
public class StoreItem : UniqueToolItem
{
	// The spawned object of this item (set when its bundle is loaded).
	public GameObject gameObject;
	public EquipSlot equippedSlot;
	public bool isLoaned;

	public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }

	// Unique items are bought once.
	public virtual bool IsItemBought()
	{
		return Inventory.GetItemQuantity(guid) > 0;
	}

	public bool CanBuyMore()
	{
		return !IsItemBought();
	}

	// Gives the item without charging for it (loot, rewards).
	public void ForceBuyItem()
	{
		OnItemBought();
		foreach (MenuController mc in Object.FindObjectsOfType<MenuController>())
			mc.OnItemPurchased(this);
	}

	protected virtual void OnItemBought()
	{
		Inventory.IncrementItemQuantity(guid);
	}
}
