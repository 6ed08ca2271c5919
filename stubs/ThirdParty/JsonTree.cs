// Shared by the JSON stand-ins (WyrmTale.JSON, Prime31's JSON helpers): JSON text to plain objects through System.Text.Json.
using System;
using System.Collections.Generic;
using System.Text.Json;

internal static class JsonTree
{
	// Objects become wrap(fields) (the dictionary itself by default), arrays List<object>, numbers long or double;
	// null for empty or malformed text.
	public static object Parse(string json, Func<Dictionary<string, object>, object> wrap = null)
	{
		if (string.IsNullOrEmpty(json)) return null;
		try { using (var d = JsonDocument.Parse(json)) return Read(d.RootElement, wrap ?? (f => f)); }
		catch (JsonException) { return null; }
	}

	static object Read(JsonElement e, Func<Dictionary<string, object>, object> wrap)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				var d = new Dictionary<string, object>();
				foreach (var p in e.EnumerateObject()) d[p.Name] = Read(p.Value, wrap);
				return wrap(d);
			case JsonValueKind.Array:
				var l = new List<object>();
				foreach (var v in e.EnumerateArray()) l.Add(Read(v, wrap));
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: long n; return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
