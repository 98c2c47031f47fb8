/*
 * Loads each character in turn, waiting for one to finish before starting the next. The shuriken
 * effect set is fetched through AssetBundleMan, cloned under m_rootObj, and its request is
 * released at once. Each step ticks its progress entry even when it loaded nothing, so the
 * progress count can reach its end.
 */
using System.Collections;
using UnityEngine;

public partial class BattleCtrl2 : MonoBehaviour
{
	/// <summary>
	/// Loads a stage's assets: the party (first load only), the enemies, the quest BGMs (first load
	/// only), the effect set and the story part's characters, marking each progress entry that
	/// _InitLoadProgress registered. LoadProc waits for Assets_LoadEnd.
	/// </summary>
	IEnumerator LoadAssets() {
		if(b_load1st && BattleInfo2.s_inst.m_player != null) {
			for(int i = 0 ; i < BattleInfo2.s_inst.m_player.Length ; i++) {
				yield return StartCoroutine(LoadCharacter(BattleInfo2.s_inst.m_player[i], i));
			}
			if(BattleInfo2.s_inst.m_friend != null && !string.IsNullOrEmpty(BattleInfo2.s_inst.m_friend.m_id)) {
				// The friend's slot index follows the party's, so with three party members the
				// friend loads as index 3.
				yield return StartCoroutine(LoadCharacter(BattleInfo2.s_inst.m_friend, BattleInfo2.s_inst.m_player.Length));
			}
		}
		if(BattleInfo2.s_inst.m_enemy != null) {
			for(int i = 0 ; i < BattleInfo2.s_inst.m_enemy.Length ; i++) {
				// Enemies are numbered from 0 on their own, apart from the party's indexes.
				yield return StartCoroutine(LoadCharacter(BattleInfo2.s_inst.m_enemy[i], i));
			}
		}

		if(b_load1st && BattleInfo2.s_inst.questInfo != null) {
			yield return StartCoroutine(LoadBgm(BattleInfo2.s_inst.questInfo.bgm));
			// m_loadBgmRegisteredName is rewritten by each LoadBgm call, so it is read straight
			// after each one.
			m_mainBgmEx = m_loadBgmRegisteredName;
			yield return StartCoroutine(LoadBgm(BattleInfo2.s_inst.questInfo.bgmBoss));
			m_bossBgmEx = m_loadBgmRegisteredName;
		}

		if(m_shurikenSet == null) {
			bool wait = true;
			AssetBundleContainer ac = null;
			string reqId = AssetBundleMan.s_inst.Load("BtlShurikenEffects2", (AssetBundleContainer p) => { ac = p; wait = false; }, 0);
			// The callback gets null when the download fails; the wait then ends with ac null and
			// nothing is cloned.
			while(wait) { yield return null; }
			if(ac != null) {
				yield return ac.LoadAsset<GameObject>("BtlShurikenEffects2");
				GameObject go = GameObject.Instantiate(ac.AssetObj) as GameObject;
				if(go != null) {
					BUtil.Nest(m_rootObj, go, false);
					m_shurikenSet = go.GetComponent<EffectSetForShuriken>();
				}
			}
			// Unload(false) leaves the cloned object in place; the progress entry is marked even
			// when loading failed.
			AssetBundleMan.s_inst.Unload(reqId);
			BattleInfo2.s_inst.SetLoadProgress("ShurikenEffects", true);
		}

		AdvLoad(() => { BattleInfo2.s_inst.SetLoadProgress("AdvLoad_halfway", true); });
		while(!m_advLoad) { yield return null; }
		// The half-way entry is marked here too, so it is set before AdvLoad is marked.
		BattleInfo2.s_inst.SetLoadProgress("AdvLoad_halfway", true);
		BattleInfo2.s_inst.SetLoadProgress("AdvLoad", true);

		m_procPhase = ProcPhase.Assets_LoadEnd;
	}
}
