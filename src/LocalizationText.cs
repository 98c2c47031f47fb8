/*
 * Returns localized text for a key, empty when its stored value is null.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LocalizationText : MonoBehaviour 
{
	// ローカライズテキストを取得する 
	public static string GetString( string key )
	{
		return LocalizationData.LocalizationDic[key] ?? string.Empty;
	}
}
