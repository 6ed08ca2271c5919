/*
 * A string-keyed dictionary of loaded game data that also mirrors each added value into typed
 * lists by its exact runtime type. ViewableGroup pairs a name with an ID-keyed dictionary of
 * entries and its first entry. ViewableItem is a sorted, string-only copy of one entry, with
 * equality decided by UniqueID.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;

[Serializable]
public class ViewableDictionary : Dictionary<string, object> {

	[HideInInspector]
	public string Name;

	public List<string> ViewableStrings;
	public List<ViewableGroup> ViewableGroups;
	public List<ViewableDictionary> ViewableDicts;

	public string UniqueID;
	
	public ViewableDictionary() : base() { }

	/// <summary>
	/// Because this hides Dictionary.Add with new, an Add made through a Dictionary&lt;string,
	/// object&gt; reference skips the mirroring and the duplicate check. A null value throws at
	/// GetType().
	/// </summary>
	public new void Add(string key, object value) {
		// Exact type checks, so a subclass of string, ViewableGroup or ViewableDictionary is not
		// mirrored.
		if(value.GetType() == typeof(string)) {
			if(ViewableStrings == null) {
				ViewableStrings = new List<string>();
			}
			ViewableStrings.Add(key + "|" + value.ToString());
		}
		if(value.GetType() == typeof(ViewableGroup)) {
			if(ViewableGroups == null) {
				ViewableGroups = new List<ViewableGroup>();
			}

			(value as ViewableGroup).Name = key;
			ViewableGroups.Add(value as ViewableGroup);
		}
		if(value.GetType() == typeof(ViewableDictionary)) {
			if(ViewableDicts == null) {
				ViewableDicts = new List<ViewableDictionary>();
			}
			ViewableDicts.Add(value as ViewableDictionary);
		}
		// Mirroring happens before this check, so a duplicate still reaches the list: Add("a","1")
		// then Add("a","2") leaves this["a"] = "1" but ViewableStrings = ["a|1","a|2"].
		if(!ContainsKey(key)) {
			base.Add(key, value);
		} else {
			Debug.Log("error in add key " + key + "\nUniqueID = " + UniqueID);
		}
	}

	/// <summary>
	/// Skips the mirroring and the duplicate check; the base Add throws ArgumentException on a key
	/// that already exists.
	/// </summary>
	public void BaseAdd(string key, object value) {
		base.Add(key, value);
	}

	/// <summary>
	/// Returns null both for a missing key (after a warning) and for a value that is not a string.
	/// </summary>
	public string GetProp(string name) {
		object b;
		bool r = TryGetValue(name, out b);

		if(!r) {
			Debug.LogWarning("Couldn't find Tool Item Property: " + name + " My Name: " + Name);
		}
		return b as string;
	}

	public override string ToString() {
		StringBuilder sb = new StringBuilder();

		foreach(KeyValuePair<string, object> entry in this) {
			sb.Append("\t" + entry.Key + " | " + entry.Value + "\n");
		}

		return sb.ToString();
	}

}

[Serializable]
public class ViewableGroup {
	[HideInInspector]
	public string Name;

	public ViewableDictionary ItemDictByID;
	public ViewableDictionary FirstItem;

	public ViewableGroup() { }
}

[Serializable]
public class ViewableItem {
	public SerializableSortedStrings Properties;
	public string Name;
	public string UniqueID;
	
	public ViewableItem(string name, string uniqueID, SerializableSortedStrings properties) {
		this.Name = name;
		this.UniqueID = uniqueID;
		Properties = new SerializableSortedStrings();
		foreach(var pair in properties.Items) {
			string value = pair.Value;
			if(!string.IsNullOrEmpty(value))
				Properties.AddFastSequential(pair.Key, value);
		}
		Properties.Sort();
	}

	/// <summary>
	/// Copies only non-empty string values, so nested dictionaries and empty fields are dropped;
	/// {Name:"Sword", Cost:""} keeps only Name. Sort runs once after the sequential adds.
	/// </summary>
	public ViewableItem(string name, string uniqueID, ViewableDictionary properties) {
		this.Name = name;
		this.UniqueID = uniqueID;
		Properties = new SerializableSortedStrings();
		foreach(var pair in properties) {
			var value = pair.Value as string;
			if(!string.IsNullOrEmpty(value))
				Properties.AddFastSequential(pair.Key, value);
		}
		Properties.Sort();
	}

	public string ID {
		get {
			return UniqueID;
		}
	}

	/// <summary>
	/// Unlike GetProp and the typed getters, this indexer returns null when Properties or its Items
	/// are null.
	/// </summary>
	public string this[string key] {
		get {
			if(Properties != null && Properties.Items != null) {
				return Properties[key];
			}
			return null;
		}
	}

	public string GetProp(string name) {
		return Properties[name];
	}
	
	public float GetPropFloat(string name) {
		return Properties[name].Float();
	}
	
	public bool GetPropBool(string name) {
		return Properties[name].Bool();
	}

	public int GetPropInt(string name) {
		return Properties[name].Int();
	}

	public override string ToString() {
		StringBuilder sb = new StringBuilder();

		sb.Append(string.Format("\nName | {0}\nID | {1}\nItems:\n{2}", Name, UniqueID, Properties.ToString()));
		
		return sb.ToString();
	}

	/// <summary>
	/// Equality looks only at UniqueID, so items from different groups with the same UniqueID
	/// compare equal.
	/// </summary>
	public override bool Equals(object obj) 
	{
		// If parameter is null, return false.
		if(obj == null) 
		{
			return false;
		}
		
		// If parameter cannot be cast to ViewableItem return false.
		ViewableItem p = obj as ViewableItem; 
		if((object) p == null) 
		{
			return false;
		}
		
		// Return true if the fields match:
		return (UniqueID == p.UniqueID);
	}
	
	public bool Equals(ViewableItem p) 
	{
		// If parameter is null return false:
		if((object) p == null) 
		{
			return false;
		}
		
		// Return true if the fields match:
		return (UniqueID == p.UniqueID);
	}
	
	/// <summary>
	/// Consistent with Equals: a null UniqueID hashes to 0.
	/// </summary>
	public override int GetHashCode() {
		return UniqueID == null ? 0 : UniqueID.GetHashCode();
	}

	public static implicit operator bool(ViewableItem a) {
		return a != null;
	}
}
