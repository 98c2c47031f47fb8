using System;
using UnityEngine;

/// <summary>
/// The device id: made once and kept in PlayerPrefs.
/// </summary>
public class UIID
{
	private const string KEY = "UIID";

	// The stored id, made and saved first if there is none.
	public static string create()
	{
		string id = get();
		if (string.IsNullOrEmpty(id)) {
			id = Guid.NewGuid().ToString();
			PlayerPrefs.SetString(KEY, id);
			PlayerPrefs.Save();
		}
		return id;
	}

	// The stored id, or an empty string.
	public static string get()
	{
		return PlayerPrefs.GetString(KEY, string.Empty);
	}
}
