// Stand-in for MiniJSON: JSON text <-> Dictionary<string,object>/List<object>/string/long/double/bool/null, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Invalid JSON gives null, as MiniJSON does.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try {
				using (var doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
			} catch (JsonException) { return null; }
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind) {
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (var v in e.EnumerateArray()) l.Add(ToObject(v));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long n;
					// MiniJSON reads any number without a dot through Int64.TryParse, so 1e5, or
					// an integer past the range of long, comes back as 0 there. This stub returns
					// a double instead, 100000.0 for 1e5.
					if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out n)) return n;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object v)
		{
			var inv = CultureInfo.InvariantCulture;
			if (v == null) sb.Append("null");
			else if (v is string s) WriteString(sb, s);
			else if (v is bool b) sb.Append(b ? "true" : "false");
			else if (v is IList list) {
				sb.Append('[');
				for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); Write(sb, list[i]); }
				sb.Append(']');
			} else if (v is IDictionary dict) {
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry kv in dict) {
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, kv.Key.ToString());
					sb.Append(':');
					Write(sb, kv.Value);
				}
				sb.Append('}');
			} else if (v is char c) WriteString(sb, c.ToString());
			else if (v is float f) sb.Append(f.ToString("R", inv));
			else if (v is int || v is uint || v is long || v is ulong || v is short || v is ushort || v is byte || v is sbyte)
				sb.Append(Convert.ToString(v, inv));
			else if (v is double || v is decimal) sb.Append(Convert.ToDouble(v).ToString("R", inv));
			else WriteString(sb, v.ToString()); // enums and other objects: their text
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s) {
				switch (c) {
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < 32 || c > 126) sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
