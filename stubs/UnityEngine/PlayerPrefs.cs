// Stand-in for UnityEngine.PlayerPrefs: string/int settings kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// key -> "i:<int>" or "s:<text>"
		static Dictionary<string, string> s_values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						s_values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? s_values;
				}
				return s_values;
			}
		}

		internal static void Reset()
		{
			s_values = null;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
				Save();
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int n;
			if (Values.TryGetValue(key, out v) && v.StartsWith("i:") && int.TryParse(v.Substring(2), out n))
				return n;
			return defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = "i:" + value;
			// Unity writes prefs to disk only on Save or at quit, but this stub rewrites the whole
			// file on every set and on every delete that removes a key.
			Save();
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			string v;
			if (Values.TryGetValue(key, out v) && v.StartsWith("s:"))
				return v.Substring(2);
			return defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = "s:" + value;
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
