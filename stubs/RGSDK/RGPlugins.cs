// Stand-in for the studio's RGPlugins SDK (not the real SDK): remote data comes from plain local files,
// analytics/push/progress bars write a log line, receipt checks refuse.
// Local files, all under PluginsManager.RemoteDataFolder = <app folder>/Resources/RemoteData (missing file = no value):
//   Game_Data_compressed.txt  GetFileData: the file's text as is (the game expects base64 of CLZF2-compressed game data XML)
//   variables.txt             GetVariableValue<T>: "key=value" lines, '#' starts a comment line; missing key = default(T)
//   pricing.json              GetAllPricingToolItems: JSON array of items, e.g.
//                             [{"Name":"Gem Pack","Price1":10,"Price2":-1,"Currency1":"","Currency2":"","Order":1,
//                               "IsOnSale":true,"IsOnDiscount":false,"Discount":"","IsHotSelling":false,"IsNewItem":false}]
//                             "Name" is the game's "RG Pricing Lookup" value; no file = no collection (local prices stay).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;
using RGPlugins.IAPVerification;
using RGPlugins.PricingTool;
using RGPlugins.Utilities;

// Global namespace: StoreItemScript calls it without importing RGPlugins.
public static class PluginsManager
{
	public static string RemoteDataFolder = Path.Combine(AppContext.BaseDirectory, "Resources", "RemoteData");
	public static bool isTestDeviceOn = false;
	public static Plateform selectedPlateform = Plateform.Android;
	static Dictionary<string, string> variables;

	static string ReadFile(string name)
	{
		string path = Path.Combine(RemoteDataFolder, name);
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	public static void InitializeRGAnalytics() { RGPluginsLogs.Log("RG analytics started (events are written to the log)"); }

	public static void SendAnalyticsEvent(string eventName, string subEventData)
	{
		RGPluginsLogs.Log("Analytics event " + eventName + ": " + subEventData);
	}

	public static void SendAnalyticsEvent(string eventName, string subEventData, string currencyName, string currencyValue, string accountBalance)
	{
		RGPluginsLogs.Log("Analytics event " + eventName + ": " + subEventData + " [" + currencyName + " " + currencyValue + ", balance " + accountBalance + "]");
	}

	public static void InitializeRGPricingTool(int timeOut) { RGPluginsLogs.Log("Pricing tool reads " + Path.Combine(RemoteDataFolder, "pricing.json")); }

	public static ItemCollection GetAllPricingToolItems()
	{
		string json = ReadFile("pricing.json");
		if (string.IsNullOrEmpty(json)) return null;
		return new ItemCollection(JsonSerializer.Deserialize<List<Item>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }));
	}

	public static void InitializeRGGameVariablesPlugin()
	{
		variables = new Dictionary<string, string>();
		string text = ReadFile("variables.txt");
		if (text == null) return;
		foreach (string line in text.Split('\n'))
		{
			string l = line.Trim();
			int eq = l.IndexOf('=');
			if (l.StartsWith("#") || eq <= 0) continue;
			variables[l.Substring(0, eq).Trim()] = l.Substring(eq + 1).Trim();
		}
	}

	public static T GetVariableValue<T>(string key)
	{
		if (variables == null) InitializeRGGameVariablesPlugin();
		string value;
		if (!variables.TryGetValue(key, out value)) return default(T);
		return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
	}

	public static string GetFileData(string fileName, bool fromCache)
	{
		return ReadFile(fileName);
	}

	public static void RegisterRGPushNotification() { RGPluginsLogs.Log("Push notification registration (no push service here)"); }
}

namespace RGPlugins
{
	public static class RGPluginsManager
	{
		public static bool IsReceiptAuthentic(string productId, string purchaseToken, PurchaseDetails details, int timeOut)
		{
			RGPluginsLogs.Log("Receipt check for " + productId + ": refused (no verification server)");
			return false;
		}
	}
}

namespace RGPlugins.Utilities
{
	public static class RGPluginsLogs
	{
		public static void Log(string message) { Debug.Log("[RGPlugins] " + message); }
	}

	public static class DeviceInfoManager
	{
		public const string BuildVersion = "1.0.0";
		static string id;

		// Stable per machine: a hash of the machine name.
		public static string GetDeviceUniqueIdentifier()
		{
			if (id == null)
			{
				byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				id = Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
			}
			return id;
		}

		public static string GetBuildVersion() { return BuildVersion; }
	}
}

namespace RGPlugins.NativeProgressBar
{
	public static class RGProgressBar
	{
		public static void ShowInfiniteProgressBar(string[] images) { RGPluginsLogs.Log("Progress bar shown (" + string.Join(", ", images) + ")"); }
		public static void DestroyInfiniteProgressBar() { RGPluginsLogs.Log("Progress bar hidden"); }
	}
}

namespace RGPlugins.PricingTool
{
	public enum Plateform { Amazon, iOS, Android }

	public class Item
	{
		public string Name { get; set; }
		public int Price1 { get; set; } = -1;
		public int Price2 { get; set; } = -1;
		public string Currency1 { get; set; } = "";
		public string Currency2 { get; set; } = "";
		public int Order { get; set; }
		public bool IsOnSale { get; set; } = true;
		public bool IsOnDiscount { get; set; }
		public string Discount { get; set; } = "";
		public bool IsHotSelling { get; set; }
		public bool IsNewItem { get; set; }
	}

	public class ItemCollection
	{
		readonly List<Item> items;
		public ItemCollection(List<Item> items) { this.items = items ?? new List<Item>(); }
		public Item GetItem(string name) { return items.FirstOrDefault(i => i.Name == name); }
	}
}

namespace RGPlugins.PushNotification
{
	public static class RGPushNotification
	{
		public static event Action<string> onPushNotificationRegistration;
	}

	public static class RGPushNotificationManager
	{
		// Local reminders go through the notification stand-in, which writes a log line.
		public static bool IsLocalNotiEnabled = true;
		public static void Initialize() { RGPluginsLogs.Log("Push notification manager started"); }
	}
}

namespace RGPlugins.IAPVerification
{
	public class PurchaseDetails
	{
		public string orderId, purchaseTime, developerPayload, purchaseState;
	}
}
