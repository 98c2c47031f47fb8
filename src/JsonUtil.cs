using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class JsonUtil : MonoBehaviour 
{
	/// <summary>
	/// GetInt
	/// </summary>
	/// <param name="value">バリュー</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>int</returns>
	public static int GetInt(JSONValue value, int defaultValue)
	{
		if (value == null) return defaultValue;
		// Numeric strings are accepted; any other type, or an unparsable string, gives the
		// default.
		if (value.Type != Boomlagoon.JSON.JSONValueType.Number)
		{
			if (value.Type == Boomlagoon.JSON.JSONValueType.String)
			{
				int ret = 0;
				if(System.Int32.TryParse(value.Str, out ret))
				{
					return ret;
				}
			}
			return defaultValue;
		}

		if (double.IsNaN(value.Number)) return defaultValue;
		// The cast drops the fraction toward zero; e.g. 2.9 gives 2 and -2.9 gives -2.
		return (int)value.Number;
	}

	/// <summary>
	/// GetInt
	/// </summary>
	/// <param name="json">Json</param>
	/// <param name="prop_name">プロパティ名(パス)</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>int</returns>
	public static int GetInt(JSONObject json, string prop_name, int defaultValue = 0)
	{
		JSONValue value = json.GetValue(prop_name);
		return GetInt(value, defaultValue);
	}

	/// <summary>
	/// GetDouble
	/// </summary>
	/// <param name="value">バリュー</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>double</returns>
	public static double GetDouble(JSONValue value, double defaultValue)
	{
		if (value == null) return defaultValue;
		if (value.Type != Boomlagoon.JSON.JSONValueType.Number)
		{
			if (value.Type == Boomlagoon.JSON.JSONValueType.String)
			{
				double ret = 0;
	    		// Parses with the current culture's number format.
	    		if(System.Double.TryParse(value.Str, out ret))
				{
					return ret;
				}
			}
			return defaultValue;
		}

		if (double.IsNaN(value.Number)) return defaultValue;
		return value.Number;
	}

	/// <summary>
	/// GetDouble
	/// </summary>
	/// <param name="json">Json</param>
	/// <param name="prop_name">プロパティ名(パス)</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>double</returns>
	public static double GetDouble(JSONObject json, string prop_name, double defaultValue) {
		JSONValue value = json.GetValue(prop_name);
		return GetDouble(value, defaultValue);
	}

	/// <summary>
	/// GetFloat
	/// </summary>
	/// <param name="value">バリュー</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>float</returns>
	public static float GetFloat(JSONValue value, float defaultValue) {
		// Values beyond float range become infinity in the cast.
		return (float) GetDouble(value, (double) defaultValue);
	}

	/// <summary>
	/// GetFloat
	/// </summary>
	/// <param name="json">Json</param>
	/// <param name="prop_name">プロパティ名(パス)</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>float</returns>
	public static float GetFloat(JSONObject json, string prop_name, float defaultValue = 0f) {
		return (float) GetDouble(json, prop_name, (double) defaultValue);
	}

	/// <summary>
	/// GetString
	/// </summary>
	/// <param name="value">バリュー</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>string</returns>
	public static string GetString(JSONValue value, string defaultValue) {
		if (value == null) return defaultValue;
		// Only strings are accepted; a number gives the default, not its text.
		if (value.Type != Boomlagoon.JSON.JSONValueType.String) return defaultValue;
		// An empty string also gives the default, so "" can't be told apart from a missing key.
		if (string.IsNullOrEmpty(value.Str)) return defaultValue;

		// Unicode文字をデコードする
		return JSONObject.DecodeUTF(value.Str);
	}
	
	/// <summary>
	/// GetString
	/// </summary>
	/// <param name="json">Json</param>
	/// <param name="prop_name">プロパティ名(パス)</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>string</returns>
	public static string GetString(JSONObject json, string prop_name, string defaultValue = "") {
		JSONValue value = json.GetValue(prop_name);
		return GetString(value, defaultValue);
	}

	/// <summary>
	/// GetStringForce
	/// </summary>
	/// <param name="value">バリュー</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>string</returns>
	public static string GetStringForce(JSONValue value, string defaultValue) {
		if (value == null) return defaultValue;
		// Non-string values come back as their JSON text, e.g. the number 5 as "5".
		if (value.Type != Boomlagoon.JSON.JSONValueType.String) return value.ToString();
		if (string.IsNullOrEmpty(value.Str)) return defaultValue;

		// Unicode文字をデコードする
		return JSONObject.DecodeUTF(value.Str);
	}
	
	/// <summary>
	/// GetStringForce
	/// </summary>
	/// <param name="json">Json</param>
	/// <param name="prop_name">プロパティ名(パス)</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>string</returns>
	public static string GetStringForce(JSONObject json, string prop_name, string defaultValue) {
		JSONValue value = json.GetValue(prop_name);
		return GetStringForce(value, defaultValue);
	}

	/// <summary>
	/// GetBoolean
	/// </summary>
	/// <param name="value">バリュー</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>bool</returns>
	public static bool GetBoolean(JSONValue value, bool defaultValue) {
		if (value == null) return defaultValue;
		if (value.Type != Boomlagoon.JSON.JSONValueType.Boolean)
		{
			if (value.Type == Boomlagoon.JSON.JSONValueType.Number)
			{
				if (double.IsNaN(value.Number)) return defaultValue;
				// Any non-zero number counts as true.
				return (value.Number == 0  ) ? false : true;
			}
			else if (value.Type == Boomlagoon.JSON.JSONValueType.String)
			{
				// Case-insensitive; other strings such as "1" or "yes" give the default.
				string val = value.Str.ToUpper();
				if( val == "TRUE")
				{
					return true;
				}
				else if( val == "FALSE")
				{
					return false;
				}
			}
			return defaultValue;
		}

		return value.Boolean;
	}

	/// <summary>
	/// GetBoolean
	/// </summary>
	/// <param name="json">Json</param>
	/// <param name="prop_name">プロパティ名(パス)</param>
	/// <param name="defaultValue">無かった場合</param>
	/// <returns>bool</returns>
	public static bool GetBoolean(JSONObject json, string prop_name, bool defaultValue) {
		JSONValue value = json.GetValue(prop_name);

		return GetBoolean(value, defaultValue);
	}

	// Hashtableやlistは配列として格納する
	/// <summary>
	/// Hashtableの内容を配列化して格納します
	/// リストに変換してから配列化する
	/// </summary>
	/// <param name="jsonObj">HastTableを格納したJSONデータ</param>
	/// <returns>データを格納したJSON配列</returns>
	public static JSONArray HashtableToArray(JSONObject jsonObj)
	{
		// Keys are dropped; only the values are kept, in enumeration order.
		if (jsonObj == null) return null;

		JSONArray arr = new JSONArray();
		foreach ( KeyValuePair<string, JSONValue> obj in jsonObj) 
		{
			arr.Add(obj.Value);
		}

		return arr;
	}

	/// <summary>
	/// Hashtableの長さを取得します
	/// </summary>
	/// <param name="jsonObj">HashTableを格納したJSONデータ</param>
	/// <returns>HashTableの長さ</returns>
	public static int GetHashtableLength(JSONObject jsonObj)
	{
		// Builds a whole array just to count the entries; null input gives 0.
		JSONArray ar = HashtableToArray(jsonObj);
		if (ar != null) return ar.Length;
		return 0;
	}

	/// <summary>
	/// 文字列をファイルに書き出す
	/// </summary>
	/// <param name="jsonObj">JSONデータ</param>
	/// <param name="filename">書き出すファイル名</param>
	public static void WriteFile(JSONObject jsonObj, string filename)
	{
		WriteFile( jsonObj.ToString(), filename );
	}

	public static void WriteFile(string str, string filename)
	{
	}
}
