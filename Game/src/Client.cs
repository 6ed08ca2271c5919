/*
 * Holds the game's saved key-value settings as a sorted string collection, reached through the
 * lazily created static Ref. Ref builds a persistent _Client object and loads either the main save
 * file or, when a level is being reloaded, one of the in-memory level strings. The static Get and
 * Set helpers read and change only this in-memory copy. Nothing reaches storage until Save or
 * SaveAndGetData copies every entry into the SAVE object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Client : SerializableSortedStrings
{
	public const string BuildVersion = "1.0";
	internal string file;
	/// <summary>
	/// Owner of the single Client instance; a null value here is what makes Ref create it.
	/// </summary>
	private static ClientScript clientMono;

	private SAVE save;

	public Client() : base(new string[0]) {
	}

	public static string friendLevelData = string.Empty;
	public static string mavisLevelData = string.Empty;
	public static string dracLevelData = string.Empty;

	public static Client Ref {
		get {
			if(clientMono == null){
				clientMono = new GameObject("_Client").AddComponent<ClientScript>();
				clientMono.client = new Client();
				clientMono.client.Items = new List< SerializableSortedStrings.SerializableStringEntry >();

				// Reloading a level outside the menu's own scene restores from the static level
				// data strings, chosen by level type, with Friend as the fallback.
				if(RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene && RG_AsyncMenu.IsInReload)
				{
					switch(RG_AsyncMenu.Instance.LevelType){
						case RG_AsyncMenu.eLevelType.MavisLevel:
							clientMono.client.Load("Save_Mavis", mavisLevelData);
							break;
						case RG_AsyncMenu.eLevelType.DracLevel:
							clientMono.client.Load("Save_Drac", dracLevelData);
							break;
						default:
							clientMono.client.Load("Save_Friend", friendLevelData);
							break;
					}
				}
				else
				{
					clientMono.client.Load("Save");
				}

				// Kept across scene loads so the same instance and its data survive.
				UnityEngine.Object.DontDestroyOnLoad(clientMono.gameObject);
			}
			
			return clientMono.client;
		}
	}
	
	public void Save(){
		if(save == null) {
			Debug.LogError("Save is null, file name = " + file + "\n" + this.ToString());
			return;
		}
		
		this["SaveVersion"] = BuildVersion;
		// The backing store is emptied first, so keys removed from this collection also disappear
		// from the saved file.
		save.DeleteAll();
		foreach(SerializableStringEntry entry in this.Items){
			save.SetString(entry.Key, entry.Value);
		}

		save.Save();
	}

	public void Load(string fileName){
		this.Clear();
		file = fileName;
		save = new SAVE(fileName);
		
		// Entries are appended in the store's key order and sorted once afterwards.
		foreach(string key in save.hashTable.Keys) {
			this.AddFastSequential(key, save.GetString(key));
		}
		this.Sort();
	}

	public void Load(string fileName, string encryptedCompressed){
		this.Clear();
		file = fileName;
		save = new SAVE(fileName, encryptedCompressed);
		
		foreach(string key in save.hashTable.Keys) {
			this.AddFastSequential(key, save.GetString(key));
		}
		this.Sort();
	}

	/// <summary>
	/// Does nothing for a null or empty string; otherwise it loads the string under fileName and
	/// writes it to storage.
	/// </summary>
	public void LoadAndSave(string fileName, string encryptedCompressed){
		if(!string.IsNullOrEmpty(encryptedCompressed))
		{
			this["SaveVersion"] = BuildVersion;
			this.Load(fileName, encryptedCompressed);
			if(save != null) {
				save.Save();
			}
		}
	}

	public string SaveAndGetData() {
		if(save == null) {
			Debug.LogError("Save is null, file name = " + file + "\n" + this.ToString());
			return null;
		}
		
		this["SaveVersion"] = BuildVersion;
		save.DeleteAll();
		foreach(SerializableStringEntry entry in this.Items){
			save.SetString(entry.Key, entry.Value);
		}
		// Copies the entries the same way as Save, but the SAVE object also returns the written
		// data as a string.
		return save.SaveAndGetData();
	}

	public string GetSavedData() {
		if(save != null)
		{
			return save.GetSavedData();
		}
		
		return null;
	}

	public static int GetInt(string key, int defaultValue){
		// A missing key is added with its default, stored as text, so later reads and the next
		// Save see it.
		if(!Ref.Exists(key)){
			Ref.Add(key, defaultValue.ToString());
			return defaultValue;
		}else{
			return GetInt(key);
		}
	}
	
	public static int GetInt(string key){
		return Ref[key].Int();
	}

	public static void SetInt(string key, int value){
		Ref[key] = value.ToString();
	}
	
	
	public static float GetFloat(string key, float defaultValue){
		if(!Ref.Exists(key)){
			Ref.Add(key, defaultValue.ToString());
			return defaultValue;
		}else{
			return GetFloat(key);
		}
	}
	
	public static float GetFloat(string key){
		return Ref[key].Float();
	}
	
	public static void SetFloat(string key, float value){
		Ref[key] = value.ToString();
	}
	
	
	public static bool GetBool(string key, bool defaultValue){
		if(!Ref.Exists(key)){
			Ref.Add(key, defaultValue.ToString());
			return defaultValue;
		}else{
			return GetBool(key);
		}
	}
	
	public static bool GetBool(string key){
		return Ref[key].Bool();
	}
	
	public static void SetBool(string key, bool value){
		Ref[key] = value.ToString();
	}
	
	
	public static string GetString(string key, string defaultValue){
		if(!Ref.Exists(key)){
			Ref.Add(key, defaultValue);
			return defaultValue;
		}else{
			return GetString(key);
		}
	}
	
	public static string GetString(string key){
		return Ref[key];
	}
	
	public static void SetString(string key, string value){
		Ref[key] = value;
	}

	public static void DeleteAll(){
		Ref.Clear();
	}

	public static bool HasKey(string key){
		return Ref.Exists(key);
	}

	/// <summary>
	/// Removes the key.
	/// </summary>
	/// <returns>true if removed</returns>
	/// <param name="key">Key.</param>
	public static bool DeleteKey(string key){
		return Ref.Remove(key);
	}
}

public class ClientScript : MonoBehaviour
{
	public Client client;
}
