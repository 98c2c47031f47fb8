/*
 * Ends a battle stage. It saves mid-stage progress as JSON to encrypted prefs and reports to the
 * server, and it restores that progress from CrashWatch.jo1 when the stored stage matches. Between
 * stages, NextStageSetup terms and destroys characters, then hands per-frame work to
 * StageDestroyUpdate, which counts m_waitDestroyStage down before calling LoadStart. On exit,
 * _ExitBattle sets m_exitWait while _ExitCor swaps each character's model, and _GotoNextScene
 * clears the characters and picks the destination scene. The load side reads back the same key
 * names the save side writes, so both must change together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Boomlagoon.JSON;

public partial class BattleCtrl2 : MonoBehaviour
{
	/// <summary>
	/// Coroutine, so it must be run through StartCoroutine. It writes the snapshot locally first,
	/// then keeps sending the hash from PlayerPrefsEnc to the server until the server accepts it.
	/// When isEnemySave is true, each enemy's SetCRData output is added under "enemy", keyed by its
	/// m_posIdStr.
	/// </summary>
	IEnumerator ContinueInformationSave(bool isEnemySave)
	{
		JSONObject jo = new JSONObject();

		// Numbers are stored as doubles and cast back on load, so "sp" returns as a float, while
		// counts return as ints.
		jo.Add("stageIndex", (double)BattleInfo2.s_inst.stageIndex);
		jo.Add("killCount", (double)m_killCount);
		jo.Add("overkillCount", (double)m_overkillCount);
		jo.Add("sp", (double)m_battleMain.GetSpGaugeCountF());

		JSONArray ja = new JSONArray();
		foreach(var str in m_skillCharas){
			ja.Add(str);
		}
		jo.Add("skill", ja);

		ja = new JSONArray();
		foreach(var str in m_killEnemies){
			ja.Add(str);
		}
		jo.Add("killenemies", ja);

		jo.Add("timelimit", (double)m_battleMain.m_timelimit);
		jo.Add("raid_hp_now", (double)m_raidHP);
		jo.Add("hiscore_now", (double)m_hiscore);

		// These sections are written only when the dictionaries exist; the loader tolerates their
		// absence and reads them only for Multi decks.
		if (m_charaHPs != null){
			JSONArray hparray = new JSONArray();
			foreach(var key in m_charaHPs.Keys){
				JSONObject hpjo = new JSONObject();
				hpjo.Add("key", key);
				hpjo.Add("hp", (double)m_charaHPs[key].m_hp);
				hpjo.Add("hpmax", (double)m_charaHPs[key].m_hpmax);
				hparray.Add(hpjo);
			}
			jo.Add("mdeck_chara_hp", hparray);
		}
		if (m_posATs != null){
			JSONArray atarray = new JSONArray();
			foreach(var key in m_posATs.Keys){
				JSONObject atjo = new JSONObject();
				atjo.Add("position", (double)key);
				atjo.Add("at", (double)m_posATs[key]);
				atarray.Add(atjo);
			}
			jo.Add("mdeck_pos_at", atarray);
		}

		// ContinueInformationLoad reads every one of these keys with GetNumber and no fallback, so
		// a renamed key here must be renamed there too.
		JSONObject jo1 = new JSONObject();
		jo1.Add("Sion", m_rewardInterim.m_numSion);
		jo1.Add("N", m_rewardInterim.m_numCardN);
		jo1.Add("R", m_rewardInterim.m_numCardR);
		jo1.Add("SR", m_rewardInterim.m_numCardSR);
		jo1.Add("UR", m_rewardInterim.m_numCardUR);
		jo1.Add("Present", m_rewardInterim.m_numPresent);
		jo1.Add("Rainbow", m_rewardInterim.m_numCardRainbow);
		jo1.Add("RN", m_rewardInterim.m_numRelicN);
		jo1.Add("RR", m_rewardInterim.m_numRelicR);
		jo1.Add("RSR", m_rewardInterim.m_numRelicSR);
		jo.Add("rewardInterim", jo1);

		jo1 = new JSONObject();
		// Per-character stats are keyed by m_posIdStr, one object for each entry in m_player.
		foreach (CharCtrl2 cc in m_player)
		{
			JSONObject jo2 = new JSONObject();
				jo2.Add("cntSpecial", cc.m_cntSpecial);
				jo2.Add("damageTotal", cc.m_damageTotal);
				jo2.Add("cntTouch", cc.m_cntTouch);
				jo2.Add("cntSoloTouch", cc.m_cntSoloTouch);
				jo2.Add("cntLinkTouch", cc.m_cntLinkTouch);
			jo1.Add(cc.m_posIdStr, jo2);
		}
		jo.Add("player", jo1);

		if (isEnemySave)
		{
			jo1 = new JSONObject();
			foreach (CharCtrl2 cc in m_enemy)
			{
				JSONObject jo2 = new JSONObject();
					cc.SetCRData(jo2);
				jo1.Add(cc.m_posIdStr, jo2);
			}
			jo.Add("enemy", jo1);
		}

		ja = new JSONArray();

		JSONArray ja_items;

		// Only item objects whose mst_item_id equals "jewel" are copied. If the player has no
		// "items" array, an empty "item_jewels" array is still written.
		if (ParamWatcher.player.TryGetArray("items", out ja_items)) {
			foreach (var jv in ja_items) {
				string itemid;
				if (jv.Obj.TryGetString("mst_item_id", out itemid)) {
					const string jewel_item_id = "jewel";
					if (itemid == jewel_item_id) {
						ja.Add(jv.Obj);
					}
				}
			}
		}

		jo.Add("item_jewels", ja);

		string jostr = jo.ToString();

		string hash;
		// Substring(1) drops the first character of the serialized object, its opening brace. The
		// hash returned here is the only value sent to the server, and Save flushes the local copy
		// before the request starts.
		PlayerPrefsEnc.SetString("nkstrings2", jostr.Substring(1), out hash);
		PlayerPrefs.Save();

		JSONObject jot0 = new JSONObject();
		jot0.Add("crash_h1", hash);

		bool fl0;

		// Status 0 ends the loop, and status 4094 deletes the local snapshot and ends it. Any
		// other status opens an error dialog, waits until its callback clears fl0, then repeats
		// the same request.
		while(true)
		{
			yield return StartCoroutine(EndPoints.s_inst.save_client_data(jot0));
			if (EndPoints.s_inst.statusCode == 0)
				break;

			if (EndPoints.s_inst.statusCode == 4094)
			{
				PlayerPrefs.DeleteKey("nkstrings2");
				break;
			}

			MsgDlgCore.TextData t0 = ErrDlg.FindSAErr(EndPoints.s_inst.statusCode);
			fl0 = true;
			ErrDlg.Open(t0, delegate(int ret) { fl0 = false; }, true);
			while (fl0)
				yield return 0;
		}
	}

	/// <summary>
	/// Returns true and restores state only when CrashWatch.jo1 exists and its stageIndex equals
	/// the current stage. raid_hp and hiscore are overwritten only when their keys are present, so
	/// the caller's values survive otherwise. Skill and kill entries are appended to the existing
	/// lists, not replacing them.
	/// </summary>
	bool ContinueInformationLoad(ref int raid_hp, ref long hiscore)
	{
		bool fl = false;

		if (CrashWatch.jo1 != null)
		{
			Boomlagoon.JSON.JSONObject jo = CrashWatch.jo1;

			// For example, a stored 2.0 casts to 2: with current stage 2 everything below is
			// restored, while with stage 3 nothing is touched and false is returned.
			fl = (BattleInfo2.s_inst.stageIndex == (int)jo.GetNumber("stageIndex"));
			if (fl)
			{
				JSONObject jo1 = jo.GetObject("rewardInterim");
				m_rewardInterim.m_numSion		= (int)jo1.GetNumber("Sion");
				m_rewardInterim.m_numCardN		= (int)jo1.GetNumber("N");
				m_rewardInterim.m_numCardR		= (int)jo1.GetNumber("R");
				m_rewardInterim.m_numCardSR		= (int)jo1.GetNumber("SR");
				m_rewardInterim.m_numCardUR		= (int)jo1.GetNumber("UR");
				m_rewardInterim.m_numPresent	= (int)jo1.GetNumber("Present");
				m_rewardInterim.m_numCardRainbow= (int)jo1.GetNumber("Rainbow");
				m_rewardInterim.m_numRelicN		= (int)jo1.GetNumber("RN");
				m_rewardInterim.m_numRelicR		= (int)jo1.GetNumber("RR");
				m_rewardInterim.m_numRelicSR	= (int)jo1.GetNumber("RSR");

				m_killCount = (int)jo.GetNumber("killCount");
				m_overkillCount = (int)jo.GetNumber("overkillCount");

				JSONArray ja = jo.GetArray("skill");
				foreach (JSONValue jv in ja)
				{
					m_skillCharas.Add(jv.Str);
				}

				ja = jo.GetArray("killenemies");
				foreach (JSONValue jv in ja)
				{
					m_killEnemies.Add(jv.Str);
				}

				// SP is restored by passing the saved value to AddSpGauge rather than by assigning
				// a field.
				AddSpGauge(true, (float)jo.GetNumber("sp"));

				double dest;
				
				if (jo.TryGetNumber("raid_hp_now", out dest))
				{
					raid_hp = (int)dest;
				}
				if (jo.TryGetNumber("hiscore_now", out dest))
				{
					hiscore = (long)dest;
				}

				// The saved time limit is used only in timer mode; otherwise it is forced to 0
				// whatever was stored.
				if (BattleInfo2.s_inst.IsTimerMode())
				{
					m_battleMain.m_timelimit = (float)jo.GetNumber("timelimit");
				}
				else
				{
					m_battleMain.m_timelimit = 0.0f;
				}

				// Missing or non-array entries are skipped, and missing fields fall back to 0 or
				// an empty string through JsonUtil before being passed to KeepPosAT and
				// KeepCharaHP.
				if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi)
				{
					JSONValue val = jo["mdeck_pos_at"];
					if (val != null && val.Type == JSONValueType.Array)
					{
						for (var i = 0; i < val.Array.Length; i++)
						{
							int position = JsonUtil.GetInt(val.Array[i].Obj, "position", 0);
							float at = JsonUtil.GetFloat(val.Array[i].Obj, "at", 0.0f);
							KeepPosAT(position, at);
						}
					}
					val = jo["mdeck_chara_hp"];
					if (val != null && val.Type == JSONValueType.Array)
					{
						for (var i = 0; i < val.Array.Length; i++)
						{
							string key = JsonUtil.GetString(val.Array[i].Obj, "key", string.Empty);
							int hp = JsonUtil.GetInt(val.Array[i].Obj, "hp", 0);
							int hpmax = JsonUtil.GetInt(val.Array[i].Obj, "hpmax", 0);
							KeepCharaHP(key, hp, hpmax);
						}
					}
				}
			}
		}
		return fl;
	}

	/// <summary>
	/// Moves BattleInfo2 to the next stage, updates the ADV deck, then tears the stage down.
	/// Enemies are always destroyed, while players are destroyed and SD models reduced only for
	/// Multi decks. Multi shows the loading screen; other decks show only the icon.
	/// </summary>
	void NextStageSetup()
	{
		Battle.Log(1, "NextStageSetup start");

		foreach (CharCtrl2 cc in m_player)
		{
			if (!cc.IsDead())
			{
			}
		}

		BattleInfo2.s_inst.NextStage();
		StageInfo stageInfo = BattleInfo2.s_inst.GetCurrentStageInfo();
		{
			ADVBattle.s_inst.UpdateDeck(stageInfo.m_id, BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi);
		}
		// This has to run before the destroy calls, because it walks m_player and m_enemy, which
		// those calls set to null.
		_TermStage(TermStageType.NextStage);

		if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi)
		{
			_DestroyPlayers(true);
		}
		_DestroyEnemies(true);

		if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi)
		{
			CModelHolder.s_inst.ReduceSD();
			Resources.UnloadUnusedAssets();
		}

		m_stageResult = Result.None;
		m_retryStage = false;
		procUpdate = StageDestroyUpdate;
		// With 3 here, StageDestroyUpdate goes 3→2, 2→1, then 1→0 and calls LoadStart on its third
		// call.
		m_waitDestroyStage = 3;

		if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi)
		{
			SceneLoader.s_inst.LoadingGUIOn(false);
			m_loadingDisp = LoadingDispType.Screen;
		}
		else
		{
			SceneLoader.s_inst.LoadingIconOn();
			m_loadingDisp = LoadingDispType.Icon;
		}

		Battle.Log(1, "NextStageSetup end");
	}

	/// <summary>
	/// A negative counter is never decremented and never equals 0, so loading then waits for the
	/// Load button drawn in OnGUI.
	/// </summary>
	void StageDestroyUpdate()
	{
		if (m_waitDestroyStage > 0)
			m_waitDestroyStage--;

		if (m_waitDestroyStage == 0)
		{
			Battle.Log(1, "LoadStart");
			// Collecting first frees managed references to the destroyed objects, so
			// UnloadUnusedAssets can release the assets they held.
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			LoadStart();
		}
	}

	/// <summary>
	/// Stops per-frame processing, fades out over 0.2 seconds and deletes the saved resume data
	/// through CrashWatch.DelPrefs. m_exitWait stays true until _ExitCor finishes.
	/// </summary>
	void _ExitBattle()
	{
		procUpdate = null;
		m_procPhase = ProcPhase.None;
		m_exit = true;
		SceneLoader.s_inst.FadeOut(0.2f);
		CrashWatch.DelPrefs();

		// SceneChangeの前に、各キャラクターのモデルを 退場待機ポジションへセットしないと
		// カメラが見ていない位置 = ScreenShotの対象外位置に、SDモデルが残っている
		// それのせいで、ドーン！となると、一瞬だけSDの最後のポーズがレンダリングターゲットに残ってしまう

		m_exitWait = true;
		StartCoroutine(_ExitCor());
	}

	/// <summary>
	/// Waits one frame, then handles characters one at a time: each one with a param and a
	/// non-empty assetName gets FrameOut and a model reload, and this coroutine waits for that
	/// reload to finish. Null arrays are skipped.
	/// </summary>
	IEnumerator _ExitCor()
	{
		yield return null;

		if (m_player != null)
		{
			foreach (CharCtrl2 cc in m_player)
			{
				if (cc.param != null && !string.IsNullOrEmpty(cc.param.assetName))
				{
					cc.FrameOut();
					yield return StartCoroutine(ChangeSDModelCor(cc, cc.param.assetName, cc.param.m_cardId, false, null));
				}
			}
		}
		if (m_enemy != null)
		{
			foreach (CharCtrl2 cc in m_enemy)
			{
				if (cc.param != null && !string.IsNullOrEmpty(cc.param.assetName))
				{
					cc.FrameOut();
					yield return StartCoroutine(ChangeSDModelCor(cc, cc.param.assetName, cc.param.m_cardId, false, null));
				}
			}
		}

		yield return null;
		m_exitWait = false;
	}

	/// <summary>
	/// Destroys all characters, restores the sleep timeout kept in m_sleepTimeout and unloads
	/// voices. For event quests it fetches point data from PointCommu, and a null result makes it
	/// call PointCommu.Dest.
	/// </summary>
	void _GotoNextScene()
	{
		// ゴミの片付け
		_DestroyPlayers(true);
		_DestroyEnemies(true);

		Screen.sleepTimeout = m_sleepTimeout;

		BattleInfo2.s_inst.UnloadVoiceAll();
		if (BattleInfo2.s_inst.isTutorial)
			m_battleMain.RemoveTutorialAdvCmds();

		JSONObject jo = null;

		if (BattleInfo2.s_inst.questType == "event")
		{
			JSONObject cond = BattleInfo2.s_inst.GetEventCondition();
			if (cond != null)
			{
				PointCommu.GetData(cond, true);
				jo = PointCommu.GetPointCommu(cond);
				if (jo == null)
				{
					PointCommu.Dest();
				}
			}
		}

		// A win with talk2 goes through the commu scene. With point data, that scene returns to
		// "SceneRelay", whose act then plays the point script. Point data without this win route
		// loads CommuMain directly. Anything else stops BGM and either goes home on Error or hands
		// off to BtlNextSc.
		if (m_questResult == Result.Win && BattleInfo2.s_inst.questInfo.talk2.Length > 0)
		{
			if (jo == null)
			{
				BattleLoader2.GotoCommuScene(BattleInfo2.s_inst.questInfo.talk2, BattleInfo2.s_inst.backToSceneName);
			}
			else
			{
				int pts = (int)jo.GetNumber("point");

				// The closure captures these locals, so it uses the values read now, even if
				// BattleInfo2 changes before SceneRelay runs it.
				string scriptUrl = string.Copy(jo.GetString("script"));
				string backScene = string.Copy(BattleInfo2.s_inst.backToSceneName);

				SceneRelay.act = delegate()
				{
					ADVCtrl.SetUrl(scriptUrl);
					PointCommu.SaveData(pts);
					PointCommu.Dest();
					ADVCtrl.nextScene = backScene;
					ADVCtrl.skip_btn_on = false;
					Application.LoadLevel("CommuMain");
				};

				BattleLoader2.GotoCommuScene(BattleInfo2.s_inst.questInfo.talk2, "SceneRelay");
			}
		}
		else if (jo != null)
		{
			ADVCtrl.SetUrl(jo.GetString("script"));
			PointCommu.SaveData((int)jo.GetNumber("point"));
			PointCommu.Dest();
			ADVCtrl.nextScene = BattleInfo2.s_inst.backToSceneName;
			ADVCtrl.skip_btn_on = false;
			Application.LoadLevel("CommuMain");
		}
		else
		{
			SEADMan.StopBGM();
			if (m_questResult == Result.Error)
			{
				SceneLoader.GoHomeWithLogin();
			}
			else
			{
				BtlNextSc.ExecParam btlparam = new BtlNextSc.ExecParam();

				btlparam.m_fromCommu = BattleInfo2.s_inst.fromCommu;
				// A PVP loss with a non-empty backToSceneNameLose returns there; every other case
				// returns to backToSceneName.
				if (BattleInfo2.s_inst.isPVP && !m_winFlag && !string.IsNullOrEmpty(BattleInfo2.s_inst.backToSceneNameLose)) {
					btlparam.m_backToSceneName = BattleInfo2.s_inst.backToSceneNameLose;
				}else{
					btlparam.m_backToSceneName = BattleInfo2.s_inst.backToSceneName;
				}

				BtlNextSc.Exec(btlparam);
			}
		}
	}

	/// <summary>
	/// The button appears only while m_waitDestroyStage is negative; pressing it sets the counter
	/// to 0, so the next StageDestroyUpdate calls LoadStart. It is an 80×80 square placed 100 px
	/// from the right edge and 120 px from the bottom.
	/// </summary>
	virtual public void OnGUI()
	{
		if (m_waitDestroyStage < 0)
		{
			if (GUI.Button(new Rect(Screen.width - (40f + 60f), Screen.height - (40f + 80f), 80f, 80f), "Load"))
				m_waitDestroyStage = 0;
		}
	}

	static public CharCtrl2[] GetPlayers(bool playerSide)
	{
		if (playerSide)
			return s_inst.m_player;

		return s_inst.m_enemy;
	}

	/// <summary>
	/// Skips dead and escaped characters. Returns null both when the side's array is null and when
	/// nobody qualifies, never an empty array.
	/// </summary>
	static public CharCtrl2[] GetAlives(bool playerSide)
	{
		CharCtrl2[] cs = GetPlayers(playerSide);
		if (cs != null)
		{
			List<CharCtrl2> l = new List<CharCtrl2>();
			foreach (CharCtrl2 cc in cs)
			{
				if (cc.IsDead() || cc.IsEscape())
					continue;
				l.Add(cc);
			}
			if (l.Count > 0)
			{
				return l.ToArray();
			}
		}
		return null;
	}

	/// <summary>
	/// Players are searched before enemies, and the first posId match wins.
	/// </summary>
	public CharCtrl2 GetCharacterByPosId(string posId)
	{
		foreach (CharCtrl2 cc in m_player)
		{
			if (cc.posId == posId)
				return cc;
		}
		foreach (CharCtrl2 cc in m_enemy)
		{
			if (cc.posId == posId)
				return cc;
		}
		return null;
	}

	/// <summary>
	/// Every existing character's TermStage runs before m_battleMain.term, and a null side is
	/// skipped.
	/// </summary>
	void _TermStage(TermStageType type)
	{
		if (m_player != null)
		{
			foreach (CharCtrl2 cc in m_player)
			{
				cc.TermStage();
			}
		}

		if (m_enemy != null)
		{
			foreach (CharCtrl2 cc in m_enemy)
			{
				cc.TermStage();
			}
		}

		m_battleMain.term(type);
	}

	/// <summary>
	/// Terms every player, destroys UI when destroyObj is true, and nulls each slot and then both
	/// arrays. After this, GetPlayers(true) returns null.
	/// </summary>
	void _DestroyPlayers(bool destroyObj)
	{
		if (m_player != null)
		{
			for (int i = 0; i < m_player.Length; i++)
			{
				m_player[i].Term();
				if (destroyObj)
				{
					m_player[i].DestroyCharaUI();
				}
				m_player[i] = null;
			}
			m_player = null;
		}

		if (m_playerGO != null)
		{
			for (int i = 0; i < m_playerGO.Length; i++)
			{
				m_playerGO[i].DestroyObjects(destroyObj);
				m_playerGO[i] = null;
			}
			m_playerGO = null;
		}
	}

	/// <summary>
	/// Unlike _DestroyPlayers, this keeps the characters and both arrays, only calling TermDeck and
	/// DestroyMagics.
	/// </summary>
	void _DestroyPlayers_WithoutModel(bool destroyObj)
	{
		if (m_player != null)
		{
			for (int i = 0; i < m_player.Length; i++)
			{
				m_player[i].TermDeck();
			}
		}

		if (m_playerGO != null)
		{
			for (int i = 0; i < m_playerGO.Length; i++)
			{
				m_playerGO[i].DestroyMagics(destroyObj);
			}
		}
	}

	void _DestroyEnemies(bool destroyObj)
	{
		if (m_enemy != null)
		{
			for (int i = 0; i < m_enemy.Length; i++)
			{
				if (m_enemy[i] == null) continue;	// 登場前は null
				m_enemy[i].transform.position = new Vector3(0.0f, - 1000.0f, 0.0f);
				m_enemy[i].Disp(true);
				m_enemy[i].Term();
				if (destroyObj)
				{
					m_enemy[i].DestroyCharaUI();
				}
				m_enemy[i] = null;
			}
			m_enemy = null;
		}

		if (m_enemyGO != null)
		{
			for (int i = 0; i < m_enemyGO.Length; i++)
			{
				if (m_enemyGO[i] == null) continue;
				m_enemyGO[i].DestroyObjects(destroyObj);
				m_enemyGO[i] = null;
			}
			m_enemyGO = null;
		}
	}

	/// <summary>
	/// Keeps m_enemy and m_enemyGO intact and skips null GameObject slots the same way.
	/// </summary>
	void _DestroyEnemies_WithoutModel(bool destroyObj)
	{
		if (m_enemy != null)
		{
			for (int i = 0; i < m_enemy.Length; i++)
			{
				// As in _DestroyEnemies, a slot for an enemy that has not appeared yet is skipped.
				if (m_enemy[i] == null) continue;
				m_enemy[i].TermDeck();
			}
		}

		if (m_enemyGO != null)
		{
			for (int i = 0; i < m_enemyGO.Length; i++)
			{
				if (m_enemyGO[i] == null) continue;
				m_enemyGO[i].DestroyMagics(destroyObj);
			}
		}
	}
}
