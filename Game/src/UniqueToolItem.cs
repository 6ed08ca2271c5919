using UnityEngine;


using System;
using System.Text.RegularExpressions;


// base class Weapons, Hide, Skins etc
public class UniqueToolItem
{
	// members
	public string name;
	protected string _guid;				// unique id
	public string description;			// description for wep
	
	// bundle for this wep and skeleton
	public string bundleName {get;protected set;}
	
	// variables specific to each type of gun/skin/back camo
	public ViewableItem _v {get;private set;}
	
	public string nameAlphaNumericOnly
	{
		get
		{
			// creates regular expression that has the alpha_num symbols only
			Regex rgx = new Regex("[^a-zA-Z0-9 -]");
			// Keeps letters, digits, spaces and hyphens: "Bull's-Eye #2" becomes "Bulls-Eye 2". A
			// null name throws.
			string result = rgx.Replace(name, string.Empty);
			return result;
		}
	}
	
	// getter
	public string guid{get{return _guid;}}

	// load the item from its viewable item
	public virtual void Load (ViewableItem viewableItem)
	{
		_v = viewableItem;
		_guid = viewableItem.UniqueID;
		name = viewableItem.Name;
		description = viewableItem.GetProp("Description");
		
		// lod
		bundleName = ApplyLod(viewableItem.GetProp("Bundle"));
	}
	
	// set the guid - this is deprecated except for loaned items where the guid is set to "loaned_" + guid (the item it's replacing)
	public void SetGUID(string newID)
	{
		_guid = newID;
	}

	public static string ApplyLod(string bundleName)
	{
		// if using lod, append the lod value.
		if (!string.IsNullOrEmpty(bundleName) && bundleName.Contains("-lod"))
		{
			// Only the last character is replaced, so "x-lod0" with lodInt 3 gives "x-lod3"; the
			// name must end in a single digit.
			bundleName = bundleName.Substring(0, bundleName.Length - 1) + DATA.m.lodInt;
		}	
	
		return bundleName;
	}

	public static bool IsNullOrEmpty(UniqueToolItem item)
	{
		// An item that was never loaded has no guid and counts as empty.
		return item == null || string.IsNullOrEmpty(item.guid);
	}
}
