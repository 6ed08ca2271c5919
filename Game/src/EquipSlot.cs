public class EquipSlot
{
	private StoreItem _item = null;

	public EquipSlot (){}

	public EquipSlot(string Key, string defaultItemGuid)
	{
		key = Key;
		if(item != null)
		{
			item.equippedSlot = this;
		}
	}	

	// The unique key to look up the item in Client.
	public string key { get; private set; }

	// The item this slot holds.
	// Setter will save to Client if Key is not null.
	public StoreItem item 
	{
		get
		{
			// Every read resets the item's link back to this slot.
			if(_item != null && !string.IsNullOrEmpty(_item.guid))
			{
				_item.equippedSlot = this;
			}
			return _item;
		}
		set 
		{
			_item = value; 

			// With no key, as from the parameterless constructor, nothing is saved.
			if(!string.IsNullOrEmpty(key))
			{
				if(_item != null && !string.IsNullOrEmpty(_item.guid))
				{
					Client.SetString(key, _item.guid);	// set the key			
					_item.equippedSlot = this;
				}
				else
				{
					// A null or guid-less item clears the saved key rather than storing a blank.
					Client.DeleteKey(key);
				}
			}		
		}
	}

	// the prefab gameobject for this item
	public UnityEngine.GameObject gameObject
	{
		get
		{
			return (item != null) ? _item.gameObject : null;
		}
	}

	// returns true if this item is loaned
	public bool isItemLoaned
	{
		get
		{
			return Client.HasKey(key + "_oldItem");
		}
	}

	// loan an item - can not be forced
	public void LoanItem(StoreItem Item)
	{
		// A single space stands in for an empty slot, so the "_oldItem" key still exists and marks
		// the slot as loaned.
		string loanedItemID = " ";
		if(!UniqueToolItem.IsNullOrEmpty(item))
		{
			loanedItemID = item.guid;
		}

		// cache the original item's id
		Client.SetString(key + "_oldItem", loanedItemID);
		
		// The old id is cached first because this setter overwrites the slot key.
		item = Item;
		
		// set to loaned item
		if(!UniqueToolItem.IsNullOrEmpty(item))
		{
			item.isLoaned = true;
		}
	}

	// restore the loaned item part in this slot
	public void TakeBackLoanedItem()
	{
		if(isItemLoaned)
		{
			if(!UniqueToolItem.IsNullOrEmpty(item))
			{
				item.isLoaned = false;
			}
			StoreItem returnItem = null;
			// Setting null deletes the slot key and leaves the slot empty.
			item = returnItem;

			// put the original id back in the slot key (a single space marks an empty slot), then
			// remove the stored original id
			string oldItemID = Client.GetString(key + "_oldItem");
			if(oldItemID != " ")
			{
				Client.SetString(key, oldItemID);
			}
			Client.DeleteKey(key + "_oldItem");
		}
	}
}
