// Stand-in for the Boomlagoon JSON library (Boomlagoon.JSON): a small JSON parser and writer with the members src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON
{
	public enum JSONValueType
	{
		String,
		Number,
		Object,
		Array,
		Boolean,
		Null
	}

	public class JSONValue
	{
		private string m_str;
		private double m_number;
		private JSONObject m_obj;
		private JSONArray m_array;
		private bool m_boolean;

		public JSONValueType Type { get; private set; }

		public string Str { get { return m_str; } set { m_str = value; Type = JSONValueType.String; } }
		public double Number { get { return m_number; } set { m_number = value; Type = JSONValueType.Number; } }
		public JSONObject Obj { get { return m_obj; } set { m_obj = value; Type = JSONValueType.Object; } }
		public JSONArray Array { get { return m_array; } set { m_array = value; Type = JSONValueType.Array; } }
		public bool Boolean { get { return m_boolean; } set { m_boolean = value; Type = JSONValueType.Boolean; } }

		public JSONValue(JSONValueType type) { Type = type; }
		public JSONValue(string str) { Str = str; }
		public JSONValue(double number) { Number = number; }
		public JSONValue(JSONObject obj) { Obj = obj; }
		public JSONValue(JSONArray array) { Array = array; }
		public JSONValue(bool boolean) { Boolean = boolean; }

		// Deep copy.
		internal JSONValue(JSONValue other)
		{
			Type = other.Type;
			m_str = other.m_str;
			m_number = other.m_number;
			m_boolean = other.m_boolean;
			if (other.m_obj != null) m_obj = new JSONObject(other.m_obj);
			if (other.m_array != null) m_array = new JSONArray(other.m_array);
		}

		public static implicit operator JSONValue(string str) { return new JSONValue(str); }
		public static implicit operator JSONValue(double number) { return new JSONValue(number); }
		public static implicit operator JSONValue(JSONObject obj) { return new JSONValue(obj); }
		public static implicit operator JSONValue(JSONArray array) { return new JSONValue(array); }
		public static implicit operator JSONValue(bool boolean) { return new JSONValue(boolean); }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal void Write(StringBuilder sb)
		{
			switch (Type) {
			case JSONValueType.String: WriteString(sb, m_str); break;
			case JSONValueType.Number: sb.Append(m_number.ToString("R", CultureInfo.InvariantCulture)); break;
			case JSONValueType.Object: if (m_obj == null) sb.Append("null"); else m_obj.Write(sb); break;
			case JSONValueType.Array: if (m_array == null) sb.Append("null"); else m_array.Write(sb); break;
			case JSONValueType.Boolean: sb.Append(m_boolean ? "true" : "false"); break;
			default: sb.Append("null"); break;
			}
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			if (s == null) {
				sb.Append("null");
				return;
			}
			sb.Append('"');
			foreach (char c in s) {
				switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
				}
			}
			sb.Append('"');
		}
	}

	public class JSONArray : IEnumerable<JSONValue>
	{
		private List<JSONValue> m_values = new List<JSONValue>();

		public JSONArray() { }

		// Deep copy.
		public JSONArray(JSONArray other)
		{
			foreach (JSONValue v in other.m_values) m_values.Add(v == null ? null : new JSONValue(v));
		}

		public JSONValue this[int index]
		{
			get { return m_values[index]; }
		}

		public int Length { get { return m_values.Count; } }

		public int Count { get { return m_values.Count; } }

		public void Add(JSONValue value) { m_values.Add(value); }

		public void Clear() { m_values.Clear(); }

		public IEnumerator<JSONValue> GetEnumerator() { return m_values.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return m_values.GetEnumerator(); }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_values.Count; i++) {
				if (i > 0) sb.Append(',');
				if (m_values[i] == null) sb.Append("null");
				else m_values[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		// Keys keep the order in which they were added, as written.
		private List<string> m_keys = new List<string>();
		private Dictionary<string, JSONValue> m_values = new Dictionary<string, JSONValue>();

		public JSONObject() { }

		// Deep copy.
		public JSONObject(JSONObject other)
		{
			foreach (string key in other.m_keys) {
				JSONValue v = other.m_values[key];
				Add(key, v == null ? null : new JSONValue(v));
			}
		}

		public JSONValue this[string key]
		{
			get { return GetValue(key); }
			set { Add(key, value); }
		}

		public void Add(string key, JSONValue value)
		{
			if (!m_values.ContainsKey(key)) m_keys.Add(key);
			m_values[key] = value;
		}

		public void Remove(string key)
		{
			if (m_values.Remove(key)) m_keys.Remove(key);
		}

		public void Clear()
		{
			m_keys.Clear();
			m_values.Clear();
		}

		public bool ContainsKey(string key) { return m_values.ContainsKey(key); }

		public JSONValue GetValue(string key)
		{
			JSONValue v;
			m_values.TryGetValue(key, out v);
			return v;
		}

		public string GetString(string key)
		{
			string s;
			return TryGetString(key, out s) ? s : string.Empty;
		}

		/// <summary>
		/// A missing or non-number key gives 0 here. Boomlagoon's GetNumber gives NaN for a missing
		/// key.
		/// </summary>
		public double GetNumber(string key)
		{
			double d;
			return TryGetNumber(key, out d) ? d : 0.0;
		}

		public bool GetBoolean(string key)
		{
			bool b;
			return TryGetBoolean(key, out b) && b;
		}

		public JSONObject GetObject(string key)
		{
			JSONObject o;
			return TryGetObject(key, out o) ? o : null;
		}

		public JSONArray GetArray(string key)
		{
			JSONArray a;
			return TryGetArray(key, out a) ? a : null;
		}

		public bool TryGetValue(string key, out JSONValue value)
		{
			return m_values.TryGetValue(key, out value);
		}

		/// <summary>
		/// The getters here return their default when the key holds a different JSON type.
		/// Boomlagoon's own getters read the field without checking the type and log an error when
		/// the key is missing.
		/// </summary>
		private JSONValue Typed(string key, JSONValueType type)
		{
			JSONValue v = GetValue(key);
			return v != null && v.Type == type ? v : null;
		}

		public bool TryGetString(string key, out string value)
		{
			JSONValue v = Typed(key, JSONValueType.String);
			value = v != null ? v.Str : null;
			return v != null;
		}

		public bool TryGetNumber(string key, out double value)
		{
			JSONValue v = Typed(key, JSONValueType.Number);
			value = v != null ? v.Number : 0.0;
			return v != null;
		}

		public bool TryGetBoolean(string key, out bool value)
		{
			JSONValue v = Typed(key, JSONValueType.Boolean);
			value = v != null && v.Boolean;
			return v != null;
		}

		public bool TryGetObject(string key, out JSONObject value)
		{
			JSONValue v = Typed(key, JSONValueType.Object);
			value = v != null ? v.Obj : null;
			return v != null;
		}

		public bool TryGetArray(string key, out JSONArray value)
		{
			JSONValue v = Typed(key, JSONValueType.Array);
			value = v != null ? v.Array : null;
			return v != null;
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
		{
			foreach (string key in m_keys.ToArray()) yield return new KeyValuePair<string, JSONValue>(key, m_values[key]);
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < m_keys.Count; i++) {
				if (i > 0) sb.Append(',');
				JSONValue.WriteString(sb, m_keys[i]);
				sb.Append(':');
				JSONValue v = m_values[m_keys[i]];
				if (v == null) sb.Append("null");
				else v.Write(sb);
			}
			sb.Append('}');
		}

		// Turns any \uXXXX sequences left in the text into the characters they stand for.
		public static string DecodeUTF(string text)
		{
			if (text == null || text.IndexOf("\\u", StringComparison.Ordinal) < 0) return text;
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < text.Length) {
				int code;
				if (text[i] == '\\' && i + 6 <= text.Length && text[i + 1] == 'u'
					&& int.TryParse(text.Substring(i + 2, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) {
					sb.Append((char)code);
					i += 6;
				} else {
					sb.Append(text[i]);
					i++;
				}
			}
			return sb.ToString();
		}

		// Returns null when the text is not a JSON object.
		public static JSONObject Parse(string jsonString)
		{
			// Malformed text gives null here without any message. The library also logs an error
			// when parsing fails.
			if (jsonString == null) return null;
			Parser p = new Parser(jsonString);
			try {
				p.SkipSpace();
				if (p.Peek() != '{') return null;
				JSONValue v = p.ReadValue();
				p.SkipSpace();
				if (!p.AtEnd) return null;
				return v.Obj;
			} catch (FormatException) {
				return null;
			}
		}

		private class Parser
		{
			private string m_text;
			private int m_pos;

			public Parser(string text) { m_text = text; }

			public bool AtEnd { get { return m_pos >= m_text.Length; } }

			public char Peek()
			{
				if (AtEnd) throw new FormatException("unexpected end of JSON");
				return m_text[m_pos];
			}

			public void SkipSpace()
			{
				while (!AtEnd && char.IsWhiteSpace(m_text[m_pos])) m_pos++;
			}

			private void Expect(char c)
			{
				SkipSpace();
				if (Peek() != c) throw new FormatException("expected '" + c + "' at " + m_pos);
				m_pos++;
			}

			private bool Word(string w)
			{
				if (string.CompareOrdinal(m_text, m_pos, w, 0, w.Length) != 0) return false;
				m_pos += w.Length;
				return true;
			}

			public JSONValue ReadValue()
			{
				SkipSpace();
				char c = Peek();
				if (c == '{') return new JSONValue(ReadObject());
				if (c == '[') return new JSONValue(ReadArray());
				if (c == '"') return new JSONValue(ReadString());
				if (Word("true")) return new JSONValue(true);
				if (Word("false")) return new JSONValue(false);
				if (Word("null")) return new JSONValue(JSONValueType.Null);
				return new JSONValue(ReadNumber());
			}

			private JSONObject ReadObject()
			{
				JSONObject obj = new JSONObject();
				Expect('{');
				SkipSpace();
				if (Peek() == '}') {
					m_pos++;
					return obj;
				}
				while (true) {
					SkipSpace();
					if (Peek() != '"') throw new FormatException("expected a key at " + m_pos);
					string key = ReadString();
					Expect(':');
					obj.Add(key, ReadValue());
					SkipSpace();
					char c = Peek();
					m_pos++;
					if (c == '}') return obj;
					if (c != ',') throw new FormatException("expected ',' or '}' at " + m_pos);
				}
			}

			private JSONArray ReadArray()
			{
				JSONArray array = new JSONArray();
				Expect('[');
				SkipSpace();
				if (Peek() == ']') {
					m_pos++;
					return array;
				}
				while (true) {
					array.Add(ReadValue());
					SkipSpace();
					char c = Peek();
					m_pos++;
					if (c == ']') return array;
					if (c != ',') throw new FormatException("expected ',' or ']' at " + m_pos);
				}
			}

			private string ReadString()
			{
				StringBuilder sb = new StringBuilder();
				m_pos++;
				while (true) {
					char c = Peek();
					m_pos++;
					if (c == '"') return sb.ToString();
					if (c != '\\') {
						sb.Append(c);
						continue;
					}
					char e = Peek();
					m_pos++;
					switch (e) {
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (m_pos + 4 > m_text.Length) throw new FormatException("bad \\u escape");
						sb.Append((char)int.Parse(m_text.Substring(m_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						m_pos += 4;
						break;
					default: sb.Append(e); break;
					}
				}
			}

			private double ReadNumber()
			{
				int start = m_pos;
				while (!AtEnd && "+-0123456789.eE".IndexOf(m_text[m_pos]) >= 0) m_pos++;
				double d;
				if (m_pos == start || !double.TryParse(m_text.Substring(start, m_pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					throw new FormatException("bad value at " + start);
				return d;
			}
		}
	}
}
