// Stand-in for WyrmTale's JSON object class (not the original): named fields, `serialized` text and typed reads,
// parsing and writing handed on to System.Text.Json. Objects read back as JSON, arrays as List<object>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace WyrmTale
{
	public class JSON
	{
		Dictionary<string, object> fields = new Dictionary<string, object>();
		static readonly CultureInfo C = CultureInfo.InvariantCulture;

		public object this[string name]
		{
			get { object v; return fields.TryGetValue(name, out v) ? v : null; }
			set { fields[name] = value; }
		}

		public string serialized
		{
			get
			{
				var ms = new MemoryStream();
				using (var w = new Utf8JsonWriter(ms)) Write(w, this);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
			set
			{
				var j = JsonTree.Parse(value, f => new JSON { fields = f }) as JSON;
				fields = j != null ? j.fields : new Dictionary<string, object>();
			}
		}

		public string ToString(string name) { var v = this[name]; return v == null ? string.Empty : Convert.ToString(v, C); }
		public int ToInt(string name) { var v = this[name]; return v == null ? 0 : Convert.ToInt32(v, C); }
		public bool ToBoolean(string name) { var v = this[name]; return v != null && Convert.ToBoolean(v, C); }

		public T[] ToArray<T>(string name)
		{
			var list = new List<T>();
			var items = this[name] as IEnumerable;
			if (items != null && !(items is string))
				foreach (var e in items) list.Add(e is T ? (T)e : (T)Convert.ChangeType(e, typeof(T), C));
			return list.ToArray();
		}

		public override string ToString() { return serialized; }

		static void Write(Utf8JsonWriter w, object v)
		{
			if (v == null) w.WriteNullValue();
			else if (v is JSON)
			{
				w.WriteStartObject();
				foreach (var kv in ((JSON)v).fields) { w.WritePropertyName(kv.Key); Write(w, kv.Value); }
				w.WriteEndObject();
			}
			else if (v is string) w.WriteStringValue((string)v);
			else if (v is bool) w.WriteBooleanValue((bool)v);
			else if (v is float || v is double || v is decimal) w.WriteNumberValue(Convert.ToDouble(v, C));
			else if (v is IConvertible && !(v is char) && !(v is Enum) && !(v is DateTime)) w.WriteNumberValue(Convert.ToInt64(v, C));
			else if (v is IEnumerable)
			{
				w.WriteStartArray();
				foreach (var e in (IEnumerable)v) Write(w, e);
				w.WriteEndArray();
			}
			else w.WriteStringValue(Convert.ToString(v, C));
		}
	}
}
