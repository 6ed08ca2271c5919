/*
 * Tracks inventory items spent toward unlocking something identified by id. GetUnlockData reads
 * the required items from the editor group "Group_UnlockItems_" plus id and builds display records
 * from the required amount, the saved used count and inventory. SortUnlockData orders those
 * records. UseItemTowardsUnlock moves items out of inventory into the used count, saved under id +
 * "_UnlockCount_" + item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class UnlockItemHelper 
{	
	public static List< SerializableSortedStrings > GetUnlockData( string id )
	{
		List< ViewableItem > group = GenericEditor.GetGroup( "Group_UnlockItems_" + id );
		// Returns null, not an empty list, when the group is missing or empty.
		if( group == null || group.Count <= 0 )
			return null;
		
		List< SerializableSortedStrings > array = new List<SerializableSortedStrings>();
		for( int i = 0; i < group.Count; i++ )
		{
			var entry = group[i];
			int used = GetUsedTowardsUnlockCount( id, entry[ "Pointer" ] );
			int count = entry[ "Amount" ].Int();
			// With Amount 10 and 4 used, Left is 6; when more than Amount is used, Left clamps to
			// 0. Available adds used to held, so holding 3 gives 7, capped at 99.
			SerializableSortedStrings item = new SerializableSortedStrings(
				"ID", entry[ "Pointer" ],
				"Total", count.ToString(),
				"Used", used.ToString(),
				"Left", Mathf.Clamp( count - used, 0, int.MaxValue ).ToString(),
				"DefaultOrder", i.ToString());
			
			item.Add( "Available", Mathf.Min( Inventory.GetItemQuantity( entry[ "Pointer" ] ) + item["Used"].Int(), 99 ).ToString() );
			
			array.Add( item );
		}
		
		return array;
	}
	
	// when sorting on left unlock position
	public static Comparison<SerializableSortedStrings> SortUnlockData()
	{
		// Items that still need something come first, then those whose Left is covered by
		// inventory, with DefaultOrder breaking ties. For example, x needs 2 with 5 held and y
		// needs 4 with 1 held, so x sorts first.
		return ( x, y ) =>
			{
				if( (object)x == (object)y )
					return 0;

				int defaultX = x["DefaultOrder"].Int();
				int defaultY = y["DefaultOrder"].Int();
				
				var xData = GenericEditor.GetItem( x["ID"] );
				var yData = GenericEditor.GetItem( y["ID"] );

				//keep them in default order
				int xLeft = x["Left"].Int();
				int yLeft = y["Left"].Int();
				if( xLeft == 0 && yLeft == 0 )
				{
					if( defaultX < defaultY )
						return -1;
					else if( defaultX > defaultY )
						return 1;
				}
				else if( xLeft != 0 && yLeft == 0 )
					return -1;
				else if( xLeft == 0 && yLeft != 0 )
					return 1;
				
				//maintain the order that has all items visible
				int xAvailable = Inventory.GetItemQuantity(x["ID"]);
				int yAvailable = Inventory.GetItemQuantity(y["ID"]);
				if( xLeft <= xAvailable && yLeft <= yAvailable )
				{
					if( defaultX < defaultY )
						return -1;
					else if( defaultX > defaultY )
						return 1;
				}
				else if( xLeft <= xAvailable && yLeft > yAvailable )
					return -1;
				else if( xLeft > xAvailable && yLeft <= yAvailable )
					return 1;
				
				// put unlocked item to the left of the list
				if( defaultX < defaultY )
					return -1;
				else if( defaultX > defaultY )
					return 1;

				return 0;
			};
	}
	
	// returns false if no items were used
	public static bool UseItemTowardsUnlock( string id, string itemToUse, int count )
	{
		var availCount = Inventory.GetItemQuantity( itemToUse );
		// Nothing is used partially: if fewer than count are held, it returns false and changes
		// nothing.
		if( availCount < count )
			return false;
		
		Inventory.IncrementItemQuantity( itemToUse, -count );
		
		int usedUp = GetUsedTowardsUnlockCount( id, itemToUse );
		SetUsedTowardsUnlockCount( id, itemToUse, usedUp + count );
		return true;
	}	
	public static int GetUsedTowardsUnlockCount( string id, string itemToUse )
	{
		return Client.GetInt( id + "_UnlockCount_" + itemToUse );
	}
	public static void SetUsedTowardsUnlockCount( string id, string itemToUse, int count )
	{
		Client.SetInt( id + "_UnlockCount_" + itemToUse, count );
	}
	
	public static void Debug_ResetUnlockCount( string id )
	{
		// Clears every item's used count for this id, so unlock progress starts again from zero.
		Client.Ref.RemoveAllWithPrefix( id + "_UnlockCount_" );
	}
}
