/*
 * Keeps string keys and values in a Hashtable that callers read and write directly, then turns
 * them into sorted, indented JSON. Save writes that JSON to the file, while GetSavedData packs it
 * as gzip plus base64. The first constructor fills the table from the file. The second fills it
 * from a packed string produced by Pack, and nothing touches disk until Save is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The key/value store behind Client. The file (persistentDataPath/&lt;name&gt;.sav) is a JSON
/// object of strings; the packed form (base64 of the gzipped JSON) is what SaveAndGetData returns
/// for upload and what another player's park arrives in.
/// </summary>
public class SAVE
{
	public Hashtable hashTable = new Hashtable();
	readonly string file;

	public SAVE(string fileName)
	{
		file = fileName;
		string path = FilePath;
		if (File.Exists(path))
		{
			// A file that fails to read or parse is only logged, so the store starts empty, and
			// the next Save replaces that file with the current contents.
			try { Read(File.ReadAllText(path)); }
			catch (Exception e) { Debug.LogError("[SAVE] could not read " + path + ": " + e.Message); }
		}
	}

	// Loads from the packed form instead of the file; Save then writes it to the file.
	public SAVE(string fileName, string encryptedCompressed)
	{
		file = fileName;
		// No catch here, so a packed string that is not valid base64, gzip or JSON throws out of
		// the constructor.
		if (!string.IsNullOrEmpty(encryptedCompressed))
			Read(Unpack(encryptedCompressed));
	}

	string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, file + ".sav"); }
	}

	public string GetString(string key)
	{
		// A missing key and a non-string value both read as an empty string, so callers can't tell
		// either one from a stored empty value.
		return hashTable[key] as string ?? string.Empty;
	}

	public void SetString(string key, string value)
	{
		hashTable[key] = value;
	}

	public void DeleteAll()
	{
		hashTable.Clear();
	}

	public void Save()
	{
		string path = FilePath;
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// The JSON goes to a .tmp file and is then moved over the real file, so a write that stops
		// partway leaves the previous save intact.
		File.WriteAllText(path + ".tmp", Write());
		File.Move(path + ".tmp", path, true);
	}

	public string SaveAndGetData()
	{
		Save();
		return GetSavedData();
	}

	public string GetSavedData()
	{
		return Pack(Write());
	}

	string Write()
	{
		SortedDictionary<string, string> d = new SortedDictionary<string, string>(StringComparer.Ordinal);
		// Ordinal key order makes equal contents give identical JSON and packed text, and a
		// non-string value is written as an empty string.
		foreach (DictionaryEntry e in hashTable) d[(string)e.Key] = e.Value as string ?? string.Empty;
		return JsonSerializer.Serialize(d, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
	}

	void Read(string json)
	{
		// Loading replaces the whole table instead of merging into it.
		hashTable.Clear();
		Dictionary<string, string> d = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
		if (d != null)
			foreach (KeyValuePair<string, string> e in d) hashTable[e.Key] = e.Value;
	}

	public static string Pack(string text)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			// The gzip stream is closed before ToArray so that its final block and footer reach
			// the memory stream.
			using (GZipStream gz = new GZipStream(ms, CompressionLevel.Optimal))
			{
				byte[] b = Encoding.UTF8.GetBytes(text);
				gz.Write(b, 0, b.Length);
			}
			return Convert.ToBase64String(ms.ToArray());
		}
	}

	public static string Unpack(string packed)
	{
		using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(packed)))
		using (GZipStream gz = new GZipStream(ms, CompressionMode.Decompress))
		using (StreamReader r = new StreamReader(gz, Encoding.UTF8))
			return r.ReadToEnd();
	}
}
