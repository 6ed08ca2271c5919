/*
 * Loads the game's data table from an XML export into static lookup tables and answers queries
 * against them. LoadGameData resets the old state, makes a temporary GameObject carrying a
 * GenericEditor, takes the bytes from Plugins.m.rgGameVariables or from a base64, CLZF2-compressed
 * Resources asset, and hands them to GameDataLoaded. That method deserializes CrafterExportData
 * and walks group, main category, sub category and layout item. It fills Localizations from the
 * text group, StaticData with one ViewableGroup per other group, and allItems with one flattened
 * ViewableItem per entry. GetGroup, GetSingleItem and GetItemProperty read those tables and cache
 * whole-group lists in allGroups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using P31RestKit;
using UnityEngine;
using Object = UnityEngine.Object;

#region Data Classes

/// <summary>
/// The root data object, contains all our imported data
/// </summary>
[Serializable]
public class CrafterExportData 
{
	public List<MainCategoryDataItems> WorldData;
	
	public char CarriageReturnReplacementChar = 'j';	
}

/// <summary>
/// This class contains MainCategoryData, The MainCategoryData 
/// are the first Item shown on the left hand column in Unity and
/// the holder class for other SubCategoryData items.
/// </summary>
[Serializable]
public class MainCategoryDataItems 
{
	public string Name;
	public List<MainCategoryData> MainCategoryItems = new List<MainCategoryData>();
}

/// <summary>
/// The second item in the hierarchal left hand column. This holds the display SubCategoryData items.
/// </summary>
[Serializable]
public class MainCategoryData
{
	public string Name;
	public string UniqueID;
	public List<SubCategoryData> SubCategoryItems = new List<SubCategoryData>();

	/// <summary>
	/// Linear search that returns the first sub category whose Name matches exactly,
	/// case-sensitive, or null when none does.
	/// </summary>
	public SubCategoryData GetSubCategory(string name) {
		foreach(SubCategoryData sub in SubCategoryItems) {
			if(sub.Name == name) {
				return sub;
			}
		}
		return null;
	}

	public override string ToString() {
		return Name;
	}

	/// <summary>
	/// Lets callers write if (data), which is false for a null reference.
	/// </summary>
	public static implicit operator bool(MainCategoryData a) {
		return a != null;
	}
}

/// <summary>
/// Contains the LayoutItemData Unity item which is displayed on the UI I refer 
/// to them as layout items in other parts of code.
/// </summary>
[Serializable]
public class SubCategoryData 
{
	public string Name;
	public List<LayoutItemData> Items = new List<LayoutItemData>();

	public string GetItem(string name) {
		return GetItemByName(name);
	}

	/// <summary>
	/// Returns the Data of the first item whose LayoutItemName matches exactly, or null; a matching
	/// item whose Data is null also gives null.
	/// </summary>
	public string GetItemByName(string name) {
		foreach(LayoutItemData item in Items) {
			if(item.LayoutItemName == name) {
				return item.Data;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the whole LayoutItemData, so a caller can tell a missing item (null) from one whose
	/// Data is null.
	/// </summary>
	public LayoutItemData GetLayoutItemData(string name) {
		foreach(LayoutItemData item in Items) {
			if(item.LayoutItemName == name) {
				return item;
			}
		}

		return null;
	}

	public override string ToString() {
		return Name;
	}
}

/// <summary>
/// Contains the lowest data item displayed in Unity, 2 strings named LayoutItemName and Data
/// </summary>
[Serializable]
public class LayoutItemData 
{
	public string LayoutItemName;
	public string Data;
}

#endregion

/// <summary>
/// Loading runs on the component that LoadGameData adds to a new GameObject. The tables it fills
/// are static, so they outlive that object.
/// </summary>
public class GenericEditor : MonoBehaviour
{
	public bool DebugMode;
	public string loadFile = "Game Data";

	[NonSerialized]
	static bool debug = false;

	/// <summary>
	/// Set false at the start of every load and true only after GameDataLoaded has filled and
	/// sorted all tables.
	/// </summary>
	public static bool loaded = false;

	/// <summary>
	/// Invoked at the end of each completed load, after loaded is already true; null means no
	/// listener.
	/// </summary>
	public static Action OnGameDataLoadedCallback;

	/// <summary>
	/// Filled only from the "Group_Text" group, mapping each entry's Name field to its Text field.
	/// </summary>
	public static Dictionary<string, string> Localizations = new Dictionary<string, string>();

	/// <summary>
	/// Flat table of every loaded entry keyed by UniqueID, plus one entry per group keyed by the
	/// group name; GetItem reads from it.
	/// </summary>
	static SerializableSortedTable allItems = new SerializableSortedTable();

	/// <summary>
	/// Cache of GetGroup results for filters with at most two ':'-separated parts, keyed by the
	/// full filter string.
	/// </summary>
	static Dictionary<string, List<ViewableItem>> allGroups = new Dictionary<string, List<ViewableItem>>();
	
	static ViewableDictionary _Data;
	/// <summary>
	/// Created empty on first access and reused after that. After a load it maps each group name
	/// except "Group_Text" to its ViewableGroup.
	/// </summary>
	public static ViewableDictionary StaticData {
		get {
			if(_Data != null) {
				return _Data;
			}
			_Data = new ViewableDictionary();
			return _Data;
		}
	}
	
	void Awake() {
		// This also runs for the temporary loader object, so that object survives scene loads
		// until GameDataLoaded destroys it.
		DontDestroyOnLoad(gameObject);
	}

	public static void ClearAll() {
		Localizations.Clear();
		// Reading StaticData first guarantees that _Data exists, so the _Data.Clear() on the next
		// line cannot meet a null field.
		StaticData.Clear();
		_Data.Clear();
		if(allItems.Items != null) {
			Debug.Log("[GenericEditor.LoadGameData] clear old items, count = " + allItems.Items.Count);
			allItems.Items.Clear();
		}
		if(allGroups != null) {
			allGroups.Clear();
		}
		loaded = false;
	}
		
	/// <summary>
	/// Always returns true, since new GameObject never gives null. Loading runs synchronously in
	/// the calls below. allGroups is cleared here, as in ClearAll.
	/// </summary>
	public static bool LoadGameData(string file, bool rawFile = false) {
		Localizations.Clear();
		StaticData.Clear();
		_Data.Clear();
		
		if(allItems.Items != null) {
			Debug.Log("[GenericEditor.LoadGameData] clear old items, count = " + allItems.Items.Count);
			allItems.Items.Clear();
		}
		allGroups.Clear();
		loaded = false;
		
		GameObject loadObj = new GameObject("tool obj");
		if( loadObj != null )
		{
			GenericEditor thisComponent = loadObj.AddComponent<GenericEditor>();
			thisComponent.loadFile = file;
			
			// The downloaded variables are used only when the flag is on and the array is
			// non-empty; every other case falls back to the bundled asset.
			if( Plugins.m != null && Plugins.m.useRGGameVariables && Plugins.m.rgGameVariables != null && Plugins.m.rgGameVariables.Length > 0 )
			{
				Debug.Log("[GenericEditor.LoadGameData] Game_Data Loaded from Plugins.m.rgGameVariables, maybe downloaded new or used old download or used Resources file.");
				
				// we could not get this route if the Plugins.m.rgGameVariables was null or had not been downloaded once.
				thisComponent.GameDataLoaded(Plugins.m.rgGameVariables);
			}
			else 
			{
				if( Plugins.m != null && Plugins.m.useRGGameVariables )
					Debug.LogError("Could not use RG Game variables for tool data! Falling back on Resources/Game_Data.xml");
		
				TextAsset asset = Resources.Load("WelvinorGamesData/game_variable_api_files/cdn_files/Game_Data_compressed") as TextAsset;
				// The asset text is base64. Decoding it gives CLZF2-compressed bytes, and
				// decompressing those gives the XML that GameDataLoaded parses.
				byte[] compressedData = Convert.FromBase64String(asset.text);
				byte[] data = CLZF2.Decompress(compressedData);
				thisComponent.GameDataLoaded(data);
				
				Debug.Log("[GenericEditor.LoadGameData] loaded file WelvinorGamesData/game_variable_api_files/cdn_files/Game_Data_compressed");
			}
			
		
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Rebuilds the static tables from the given bytes. It relies on LoadGameData having cleared
	/// them first, because a duplicate key in StaticData is only logged and the old value stays.
	/// </summary>
	void GameDataLoaded( byte[] data )
	{
		if( debug )
			Debug.Log("[GenericEditor.GameDataLoaded] loaded file from resources data.Length = " + data.Length);
		
		MemoryStream stream = new MemoryStream(data);
		if( debug )
			Debug.Log("[GenericEditor.GameDataLoaded] new MemoryStream( data )");
			
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(CrafterExportData));
		if( debug )
			Debug.Log("[GenericEditor.GameDataLoaded] new XmlSerializer( typeof(CrafterExportData) )");
			
		// Deserialize throws on malformed input. The exception leaves loaded false, skips the
		// callback and leaves the loader object alive.
		CrafterExportData ImportedData =  (CrafterExportData)xmlSerializer.Deserialize( stream );
		if( debug )
			Debug.Log("[GenericEditor.GameDataLoaded] (CrafterExportData)xmlSerializer.Deserialize(stream); ImportedData.WorldData.Count = " + ImportedData.WorldData.Count);
		
		if( _Data == null ) {
			_Data = new ViewableDictionary();
			_Data.Name = "All Groups";
		}
		
		foreach( MainCategoryDataItems group in ImportedData.WorldData )
		{
			ViewableGroup newGroup = new ViewableGroup();
			newGroup.ItemDictByID = new ViewableDictionary();
			
			newGroup.Name = group.Name;
			newGroup.ItemDictByID.Name = newGroup.Name + " ItemDictByID";
			
			if( debug )
				Debug.Log("[GenericEditor.GameDataLoaded.foreach group in ImportedData.WorldData ] newGroup.Name = " + newGroup.Name );

			// This group entry in allItems carries no properties: the ViewableItem constructor
			// copies only string values, and ItemDictByID is still empty at this point.
			allItems.AddFastUnsortedNoDuplicate(newGroup.Name, new ViewableItem(newGroup.Name, newGroup.Name, newGroup.ItemDictByID));

			// The text group goes only into Localizations. Each entry keeps the first Name and
			// Text it finds; a name repeated by a later entry takes that entry's text.
			if(group.Name == "Group_Text") {
				foreach( MainCategoryData mainCatData in group.MainCategoryItems )
				{
					// Counts Name and Text items together and stops scanning after two hits. For
					// example, items Name="Hello" then Text="Hi" give Localizations["Hello"] =
					// "Hi".
					int oenCount = 0; // yeah, it's pretty obvious that I suck at english :P
					string locKey = string.Empty;
					string locText = string.Empty;
					foreach( SubCategoryData subCatData in mainCatData.SubCategoryItems )
					{
						foreach( LayoutItemData item in subCatData.Items )
						{
							if(string.Compare(item.LayoutItemName, "Name", true) == 0) {
								locKey = item.Data;
								oenCount++;
							} else if(string.Compare(item.LayoutItemName, "Text", true) == 0) {
								locText = item.Data;
								oenCount++;
							}

							if(oenCount >= 2) {
								break;
							}
						}
						if(oenCount >= 2) {
							break;
						}
					}
					// An entry with no Name item is stored under string.Empty, and an entry with
					// no Text item maps to string.Empty.
					Localizations[locKey] = locText;
				}
				// The continue skips _Data.Add below, so the text group never reaches StaticData
				// or GetGroup; only its group entry in allItems remains.
				continue;
			}
			
			foreach( MainCategoryData mainCatData in group.MainCategoryItems )
			{
				// Each main category becomes one ViewableDictionary of its layout items, flattened
				// across all of its sub categories; sub category names are not kept.
				ViewableDictionary newPropDict = new ViewableDictionary();
				
				newPropDict.Name = mainCatData.Name;
				newPropDict.UniqueID = mainCatData.UniqueID; 
				
				foreach( SubCategoryData subCatData in mainCatData.SubCategoryItems )
				{
					foreach( LayoutItemData item in subCatData.Items )
					{
						// Replacing null is required before Add, because ViewableDictionary.Add
						// calls value.GetType() and would throw on a null value.
						if(item.Data == null) {
							item.Data = string.Empty;
						}

						// Keys are shared across sub categories, so the same LayoutItemName in two
						// sub categories of one entry counts as a duplicate, and the first value
						// stays.
						if( !newPropDict.ContainsKey(item.LayoutItemName ) ) {
							newPropDict.Add(item.LayoutItemName, item.Data);
						} else {
							Debug.LogError("[GenericEditor.GameDataLoaded] " + newPropDict.Name + " - duplicate key: " + item.LayoutItemName);
						}
						
						// The Guid item was already stored as an ordinary property above. Here it
						// also replaces UniqueID, so the entry is filed under its Guid in
						// ItemDictByID and allItems. For example, UniqueID "a1" with Guid
						// "GeneralSettings" ends up keyed "GeneralSettings"; when several Guid
						// items are present, the last one wins.
						if( !string.IsNullOrEmpty( item.LayoutItemName ) && !string.IsNullOrEmpty( item.Data ) && item.LayoutItemName == "Guid" )
						{
							// don't need to add, this really corresponds to the key in a dictionary
							
							// overwrite the default Guid given to newPropDict // it should be checked first btw
							newPropDict.UniqueID = item.Data;
							if( item.Data == "GeneralSettings" && debug )
								Debug.Log("Found GeneralSettings");
						}
					}
				}
				
				if( debug )
					Debug.Log("[GenericEditor.GameDataLoaded.foreach group in ImportedData.WorldData ] " + newPropDict.Name + " - newPropDict.add " + newPropDict.Count + "\nUniqueID = " + newPropDict.UniqueID);

				// ViewableDictionary.Add also appends the entry to ItemDictByID.ViewableDicts. A
				// repeated UniqueID is logged and the first entry is kept.
				newGroup.ItemDictByID.Add(newPropDict.UniqueID, newPropDict);

				if(newGroup.FirstItem == null) {
					newGroup.FirstItem = newPropDict;
				}
				
				// ViewableItem copies the non-empty string properties at this moment, so later
				// changes to newPropDict do not reach allItems.
				allItems.AddFastUnsortedNoDuplicate(newPropDict.UniqueID, new ViewableItem(newPropDict.Name, newPropDict.UniqueID, newPropDict));
				
			if( debug )
				Debug.Log("[GenericEditor.GameDataLoaded] allItems.Count = " + allItems.Items.Count);
		}

			// Adding a ViewableGroup through ViewableDictionary.Add also sets its Name to the key,
			// which here is the same group name.
			_Data.Add( group.Name, newGroup );
		}

		// A component made by LoadGameData leaves DebugMode at false, so the mirror lists that
		// ViewableDictionary.Add built on the root are dropped. The nested group dictionaries keep
		// theirs.
		if(!DebugMode) {
			StaticData.ViewableGroups = null;
			StaticData.ViewableDicts = null;
			StaticData.ViewableStrings = null;
		}

		allItems.Sort(); // just to get around doing sequential sorted adds in the first place

		loaded = true;
		
		Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! Loaded All Game Data, all items count = " + allItems.Items.Count);
		
		if( OnGameDataLoadedCallback != null )
			OnGameDataLoadedCallback();
		
		// Removes the temporary "tool obj" that LoadGameData created; the static tables remain.
		Destroy(gameObject);
	}
	
	/// <summary>
	/// The as cast gives null when the table holds nothing under ID or holds something other than a
	/// ViewableItem.
	/// </summary>
	public static ViewableItem GetItem(string ID ) {
		if(debug) {
			Debug.Log("[GenericEditor.GetItem] " + ID);
		}

		object v = allItems[ID];

		return v as ViewableItem;
	}

	/// <summary>
	/// Substring match on top-level group names, so "Group_" returns every group whose name
	/// contains it. A value that is not a ViewableGroup appears as null in the list.
	/// </summary>
	public static List<ViewableGroup> GetGroups(string categoryNameSubstring) {
		return StaticData.Where(entry => entry.Key.Contains(categoryNameSubstring)).Select(entry => entry.Value as ViewableGroup).ToList();
	}

	/// <summary>
	/// Filter forms are "Group" (all items), "Group:uniqueid:ID", "Group:InternalName:Name" and
	/// "Group:Field:Value". Only the first two-part-or-shorter forms are cached. An unknown group
	/// returns null, not an empty list.
	/// </summary>
	public static List<ViewableItem> GetGroup(string categoryName) {
		if(debug) {	Debug.Log("[GenericEditor.GetGroup] " + categoryName); }

		List<ViewableItem> v = null;
		if(allGroups.TryGetValue(categoryName, out v)) {
			// Returns a copy, so callers can change their list without altering the cache.
			return new List<ViewableItem>(v);
		}

		// Parts after the third are ignored; "A:b:c:d" behaves like "A:b:c".
		string[] itemTypeSplit = categoryName.Split(':');

		ViewableGroup itemList = null;
		object groupObject;
		StaticData.TryGetValue(itemTypeSplit[0], out groupObject);
		
		if( groupObject == null )
			return null;
		
		itemList = groupObject as ViewableGroup;
		
		// With one or two parts the second part is ignored, so "Group_Items:x" returns the whole
		// group but is cached under its own key.
		if(itemTypeSplit.Length <= 2) {
			if(!allGroups.TryGetValue(categoryName, out v)) {
				foreach(ViewableDictionary dict in itemList.ItemDictByID.Values) {
					if(v == null) {
						v = new List<ViewableItem>();
					}
					v.Add(GetItem(dict.UniqueID));
				}
				// An empty group is cached as an empty list.
				if(v == null) {
					v = new List<ViewableItem>();
				}
				allGroups.Add(categoryName, v);
			}

			return new List<ViewableItem>(v);
		}

		// The match on "uniqueid" is case-insensitive. The third part must equal an ItemDictByID
		// key exactly, for example "Group_Items:UniqueID:GeneralSettings".
		bool uniqueIDSearch = string.Compare(itemTypeSplit[1], "uniqueid", true) == 0;
		if(uniqueIDSearch) {
			object id;
			bool r = itemList.ItemDictByID.TryGetValue(itemTypeSplit[2], out id);
			if(r) {
				ViewableDictionary uniqueItemDict = id as ViewableDictionary;
				if(v == null) {
					v = new List<ViewableItem>();
				}
				v.Add(GetItem(uniqueItemDict.UniqueID));

				return v;
			} else {
				Debug.LogWarning("GetGroup: Couldn't find Item by ID: " + itemTypeSplit[2] + "\nGroup: " + itemList.Name);
				return null;	
			}
		} else {
			// InternalName lookup is faster but i'm trusting this game will not get big !!!
			if(itemTypeSplit[1] == "InternalName") {
				// Searches all of allItems, not just this group, and returns the first item whose
				// Name equals the third part. The named group must still exist for control to get
				// here, and the "InternalName" match is case-sensitive.
				var generalItem = allItems.Items.Where(item => (item.Value as ViewableItem).Name == itemTypeSplit[2]).Select(item => item.Value as ViewableItem).FirstOrDefault();
				if(generalItem != null) {
					if(v == null) {
						v = new List<ViewableItem>();
					}
					v.Add(generalItem);
					return v;
				} else {
					return null;
				}
			}

			// Every dictionary in the group must hold the field, because the Dictionary indexer
			// throws KeyNotFoundException on a missing key. The result is null when nothing
			// matches. For example, "Group_Items:Type:Sword" collects each item whose Type is
			// exactly "Sword".
			foreach(ViewableDictionary item in itemList.ItemDictByID.Values) {
				if(item[itemTypeSplit[1]] as string == itemTypeSplit[2]) {
					if(v == null) {
						v = new List<ViewableItem>();
					}
					v.Add(GetItem(item.UniqueID));
				}
			}
		}

		return v;
	}

	/// <summary>
	/// Returns the first match of any GetGroup filter, or null when the group is unknown or the
	/// list is empty.
	/// </summary>
	public static ViewableItem GetSingleItem(string itemFilter) {
		List<ViewableItem> list = GetGroup(itemFilter);
		if(list == null || list.Count == 0) {
			return null;
		}
		return list[0];
	}

	/// <summary>
	/// Returns null when no item matches. Properties whose value was empty were dropped when the
	/// ViewableItem was built, so they read the same as missing ones.
	/// </summary>
	public static string GetItemProperty(string itemFilter, string propertyName) {
		ViewableItem itemDict = GetSingleItem(itemFilter);

		if(itemDict == null) {
			return null;
		}
		
		return itemDict.GetProp(propertyName);
	}
}
