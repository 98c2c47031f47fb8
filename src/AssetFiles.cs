using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// The asset index from assetversions2: bundle CRCs ("assets": {name: crc}) and the MD5 keys of
/// plain files ("files": {name: md5}). Usable once the first index has arrived.
/// </summary>
public static class AssetFiles
{
	public static bool canUse = false;

	private static Dictionary<string, uint> s_assets = new Dictionary<string, uint>();
	private static Dictionary<string, string> s_files = new Dictionary<string, string>();

	// ExCall callback for assetversions2.
	public static void updateIndex(int status, string text)
	{
		if (status != 0 || string.IsNullOrEmpty(text)) {
			return;
		}
		JSONObject jo = JSONObject.Parse(text);
		if (jo == null) {
			return;
		}
		JSONObject o;
		if (jo.TryGetObject("assets", out o)) {
			s_assets.Clear();
			foreach (KeyValuePair<string, JSONValue> kv in o) {
				s_assets[kv.Key] = kv.Value.Type == JSONValueType.Number ? (uint)kv.Value.Number : 0;
			}
		}
		if (jo.TryGetObject("files", out o)) {
			s_files.Clear();
			foreach (KeyValuePair<string, JSONValue> kv in o) {
				if (kv.Value.Type == JSONValueType.String) {
					s_files[kv.Key] = kv.Value.Str;
				}
			}
		}
		canUse = true;
	}

	// The bundle's CRC, 0 when it is not in the index.
	public static uint getAsset(string name)
	{
		uint crc;
		return s_assets.TryGetValue(name, out crc) ? crc : 0;
	}

	// The file's MD5 key, null when it is not in the index.
	public static string getFile(string name)
	{
		string key;
		return s_files.TryGetValue(name, out key) ? key : null;
	}
}
