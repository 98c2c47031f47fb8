using System.Collections;
using UnityEngine;

/// <summary>
/// One downloaded asset bundle held by AssetBundleMan. LoadAsset is yielded; the asset found is
/// left in AssetObj (null when the bundle lacks it).
/// </summary>
public class AssetBundleContainer
{
	public string m_name;
	public AssetBundle m_data;
	public int m_refCount;
	public bool m_loading;
	public Object AssetObj;

	public IEnumerator LoadAsset<T>(string name) where T : Object
	{
		AssetObj = null;
		if (m_data != null) {
			AssetObj = m_data.LoadAsset(name, typeof(T));
		}
		yield break;
	}
}
