using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads asset bundles by name from the asset host and shares them between requests. Load
/// returns a request id and calls back with the container (null when the download failed);
/// Unload(id) gives the request up, and a bundle no request holds any more is unloaded.
/// </summary>
public class AssetBundleMan : MonoBehaviour
{
	public static AssetBundleMan s_inst = null;

	// What to do with a bundle when its last request is given up.
	public class HoldType
	{
		public const int Unload = 0;
	}

	private Dictionary<string, AssetBundleContainer> m_bundles = new Dictionary<string, AssetBundleContainer>();
	private Dictionary<string, string> m_requests = new Dictionary<string, string>();	// request id -> bundle name
	private int m_nextId = 0;

	void Awake()
	{
		if (s_inst != null && s_inst != this) {
			Destroy(gameObject);
			return;
		}
		s_inst = this;
		if (transform.parent == null) {
			DontDestroyOnLoad(gameObject);
		}
	}

	void OnDestroy()
	{
		if (s_inst == this) {
			s_inst = null;
		}
	}

	public string Load(string name, Action<AssetBundleContainer> cb, int holdType = HoldType.Unload)
	{
		string id = (++m_nextId).ToString();
		m_requests[id] = name;
		StartCoroutine(LoadCor(id, name, cb));
		return id;
	}

	public void Unload(string id)
	{
		string name;
		if (id == null || !m_requests.TryGetValue(id, out name)) {
			return;
		}
		m_requests.Remove(id);
		AssetBundleContainer ac;
		if (!m_bundles.TryGetValue(name, out ac)) {
			return;
		}
		if (--ac.m_refCount <= 0) {
			m_bundles.Remove(name);
			if (ac.m_data != null) {
				ac.m_data.Unload(false);
				ac.m_data = null;
			}
		}
	}

	private IEnumerator LoadCor(string id, string name, Action<AssetBundleContainer> cb)
	{
		AssetBundleContainer ac;
		if (!m_bundles.TryGetValue(name, out ac)) {
			ac = new AssetBundleContainer();
			ac.m_name = name;
			ac.m_loading = true;
			m_bundles[name] = ac;
			WWW www = WWW.LoadFromCacheOrDownload(NetworkConfig.SAURL + name + ".unity3d", NetworkConfig.SAVersion);
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
				ac.m_data = www.assetBundle;
			} else {
				Debug.LogWarning("AssetBundleMan " + name + ": " + www.error);
			}
			www.Dispose();
			ac.m_loading = false;
			if (ac.m_data == null) {
				// a failed bundle is tried again by the next Load
				m_bundles.Remove(name);
			}
		} else {
			while (ac.m_loading) {
				yield return null;
			}
		}
		if (!m_requests.ContainsKey(id)) {
			// given up before it arrived
			if (ac.m_refCount <= 0 && ac.m_data != null && m_bundles.ContainsKey(name) && !m_requests.ContainsValue(name)) {
				m_bundles.Remove(name);
				ac.m_data.Unload(false);
				ac.m_data = null;
			}
			yield break;
		}
		if (ac.m_data == null) {
			m_requests.Remove(id);
			if (cb != null) cb(null);
			yield break;
		}
		ac.m_refCount++;
		if (cb != null) cb(ac);
	}
}
