using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle voices loaded for the characters, by voice data name. LoadCor downloads the voice
/// data bundle and enters each sound bank in it as a voice; Play plays one voice of a type;
/// Remove (or destroying this component) gives the banks and the bundle back.
/// </summary>
public class BattleVoiceSet : MonoBehaviour
{
	private Dictionary<string, BtCharaVoiceSet> m_sets = new Dictionary<string, BtCharaVoiceSet>();

	void OnDestroy()
	{
		foreach (BtCharaVoiceSet set in m_sets.Values) {
			Release(set);
		}
		m_sets.Clear();
	}

	/// <summary>
	/// Loads the voice data name; endCB runs when done, also when it fails or was loaded before.
	/// holdType goes to AssetBundleMan.Load.
	/// </summary>
	public IEnumerator LoadCor(string name, Action endCB, int holdType)
	{
		if (string.IsNullOrEmpty(name) || m_sets.ContainsKey(name) || AssetBundleMan.s_inst == null) {
			if (endCB != null) endCB();
			yield break;
		}
		BtCharaVoiceSet set = new BtCharaVoiceSet();
		set.m_name = name;
		m_sets.Add(name, set);

		bool loaded = false;
		AssetBundleContainer ac = null;
		set.m_reqId = AssetBundleMan.s_inst.Load(name, (AssetBundleContainer p) => {
			ac = p;
			loaded = true;
		}, holdType);
		while (!loaded) {
			yield return null;
		}
		// Removed while it loaded.
		if (!m_sets.ContainsKey(name) || m_sets[name] != set) {
			if (endCB != null) endCB();
			yield break;
		}
		if (ac != null && ac.m_data != null) {
			foreach (UnityEngine.Object o in ac.m_data.LoadAllAssets()) {
				TextAsset ta = o as TextAsset;
				if (ta == null) {
					continue;
				}
				string bankId = SEADMan.RegisterBank(ta, SEADMan.soundType.VOICE);
				if (!string.IsNullOrEmpty(bankId)) {
					set.AddBank(bankId);
				}
			}
		}
		if (endCB != null) endCB();
	}

	/// <summary>
	/// Plays the voice of type typeStr (index: which one, negative for any) of the voice data name.
	/// </summary>
	public void Play(string name, string typeStr, int index)
	{
		BtCharaVoiceSet set;
		if (name == null || !m_sets.TryGetValue(name, out set)) {
			return;
		}
		string bankId = set.GetBank(typeStr, index);
		if (bankId == null) {
			return;
		}
		SEADMan.Play(bankId, 0, SEADMan.soundType.VOICE);
	}

	public void Remove(string name)
	{
		BtCharaVoiceSet set;
		if (name == null || !m_sets.TryGetValue(name, out set)) {
			return;
		}
		m_sets.Remove(name);
		Release(set);
	}

	public Dictionary<string, BtCharaVoiceSet>.KeyCollection GetDataNames()
	{
		return m_sets.Keys;
	}

	public void Dump()
	{
		foreach (BtCharaVoiceSet set in m_sets.Values) {
			string str = "BattleVoiceSet " + set.m_name + ":";
			foreach (KeyValuePair<string, List<string>> kv in set.m_banks) {
				str += " " + kv.Key + "(" + kv.Value.Count + ")";
			}
			Debug.Log(str);
		}
	}

	private void Release(BtCharaVoiceSet set)
	{
		foreach (List<string> lst in set.m_banks.Values) {
			foreach (string bankId in lst) {
				SEADMan.UnregisterBank(bankId);
			}
		}
		set.m_banks.Clear();
		if (AssetBundleMan.s_inst != null) {
			AssetBundleMan.s_inst.Unload(set.m_reqId);
		}
	}
}
