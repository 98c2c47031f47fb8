/*
 * Sets up a battle in stages. It swaps a character's SD model and magic assets through coroutines,
 * pre-downloads extra assets listed on a personality's special magic, and places both teams on
 * slot prefabs chosen from the location and the enemy grid. It then runs the standby phase, which
 * resets and reapplies tokusei and restores counters saved by CrashWatch, and the intro phase,
 * which starts move-ins and BGM. Model and asset loads are polled every frame through flags or
 * command tags set by callbacks. Slot placement flows from SetLocation through _SetTeamLocation
 * into _SetTeamPosition. IntroSetup finishes by handing procUpdate to IntroProc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;
using AttrInfo = BattleCharaLoad.AttrVoiceInfo.AttrInfo;

using ApplyTokuseiParam = ParamWatcher.ApplyTokuseiParam;

public partial class BattleCtrl2 : MonoBehaviour
{

	#region Coroutine

	/// <summary>
	/// Queues an SDLoad command on CModelHolder and polls its tag each frame until fin is set. It
	/// then names the loaded object after the model id and passes it to act, which receives null
	/// when nothing was loaded.
	/// </summary>
	System.Collections.IEnumerator LoadSDModelCor(string str, Action<GameObject> act)
	{
		CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
		smi.sdmodel_id = str;
		CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDLoad, smi);
		while(!cmdtag.fin) { yield return null; }
		if (smi.go != null)
		{
			smi.go.name = str;
		}
		act(smi.go);
	}
	/// <summary>
	/// Does nothing, and reports false, when param is null, modelName is empty or the character
	/// already shows that model. Otherwise it loads the model, optionally rebuilds magic data,
	/// recalculates stats and swaps models. endCB gets true only when the swap reached the end.
	/// </summary>
	public System.Collections.IEnumerator ChangeSDModelCor (CharCtrl2 cc, string modelName, string cardId, bool changeMagic, string growType = null, bool doReposition = true, int effect = 0, System.Action<bool> endCB = null)
	{
		bool ret = false;
		if (cc.param != null && !string.IsNullOrEmpty(modelName) && cc.GetSDModelName() != modelName) {
			GameObject go = null;
			yield return StartCoroutine (LoadSDModelCor (modelName, (_go) => {go = _go;}));
			if (go != null) {
				BattleCtrl2.CharacterGO cgo = GetCharacterGO(cc.m_uid);
				if (cgo != null) {
					if (changeMagic) {
						yield return StartCoroutine (ChangeCharaMagicDataCor(cgo, cc, cardId));
					}
					// Any nonzero effect shows the effect at the character's Effect01 linker and
					// waits two frames before the swap; zero skips it.
					if (effect != 0) {
						Transform linker = cc.GetEffect01();
						if (linker != null) {
							BattleCtrl2.s_inst.ShowEffect (effect == 1 ? "dmg_parade" : "dmg_parade", linker.gameObject, true);
							yield return null;
							yield return null;
						}
					}
					// An enemy given no growType inherits the one in its current info, while a
					// player keeps whatever was passed, null included.
					if (!cc.m_playerSide && string.IsNullOrEmpty (growType)) {
						growType = cc.param.info.m_growType;
					}
					// Stats for the new model come from the character id, its current level and
					// the chosen grow type, not from the old model.
					CharaInfo cinfo = ParamWatcher.CulcCharaParam (cc.m_cid, cc.GetLevel (), growType);
					PersonalityInfo pinfo = BattleInfo2.GetPersonalityInfo (cardId);
					SDModel sdmodel = _InitSDModel (go, modelName, cc.m_playerSide, cinfo, cc.GetCharaType (), pinfo, cc.GetCardLv(), cc.gameObject);
					// SetSDModel returns the model it replaced. That model is terminated, hidden,
					// detached and queued on CModelHolder with del set for SDDestBtl, instead of
					// being destroyed here.
					SDModel oldmodel = cc.SetSDModel (sdmodel, growType, doReposition);
					if (oldmodel != null) {
						oldmodel.Term();
						oldmodel.gameObject.SetActive(false);
						oldmodel.gameObject.transform.parent = null;
						CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
						smi.go = oldmodel.gameObject;
						smi.del = true;
						CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDDestBtl, smi);
						yield return 0;
					}
					// Bookkeeping on the CharacterGO is updated only after the new model is in
					// place and shown.
					cc.Disp (true);
					cgo.m_modelName = modelName;
					cgo.m_model = go;
					ret = true;
				}
			}
		}
		if (endCB != null) {
			endCB (ret);
		}
	}
	/// <summary>
	/// Falls back to a uid lookup when _cgo is null. It rebuilds only if personality info exists
	/// for cardId: it tears down the deck and magic objects, waits a frame, loads each magic bundle
	/// in turn, then reinitialises magic data and deck. endCB is called in every case.
	/// </summary>
	public System.Collections.IEnumerator ChangeCharaMagicDataCor(BattleCtrl2.CharacterGO _cgo, CharCtrl2 cc, string cardId, System.Action endCB = null)
	{
		BattleCtrl2.CharacterGO cgo = _cgo;
		if (cgo == null) {
			cgo = GetCharacterGO (cc.m_uid);
		}
		if (cgo != null) {
			PersonalityInfo pinfo = BattleInfo2.GetPersonalityInfo (cardId);
			if (pinfo != null) {
				cc.TermDeck();
				cgo.DestroyMagics (true);
				yield return null;

				// At most three names are added, one for each of the normal, special and synchro
				// magic slots whose id is non-empty.
				List<string> assetBundleList = new List<string>(8);
				if (pinfo.m_normalMagic != null && !string.IsNullOrEmpty(pinfo.m_normalMagic.m_id)) {
					assetBundleList.Add(pinfo.m_normalMagic.m_seqAssetName);
				}
				if (pinfo.m_specialMagic != null && !string.IsNullOrEmpty(pinfo.m_specialMagic.m_id)) {
					assetBundleList.Add(pinfo.m_specialMagic.m_seqAssetName);
				}
				if (pinfo.m_synchroMagic != null && !string.IsNullOrEmpty(pinfo.m_synchroMagic.m_id)) {
					assetBundleList.Add(pinfo.m_synchroMagic.m_seqAssetName);
				}
				
				bool wait;
				AssetBundleContainer ac;
				foreach (var assetBundleName in assetBundleList) {
					wait = true;
					ac = null;
					var reqId = AssetBundleMan.s_inst.Load(assetBundleName, (System.Action<AssetBundleContainer>)(p =>
					{
						ac = p;
						wait = false;
					}));
					// Bundles load one at a time; the loop resumes only after the Load callback
					// clears wait.
					while(wait) { yield return null; }

					if (ac != null) {
						yield return ac.LoadAsset<GameObject>(assetBundleName);
						UnityEngine.Object asset = ac.AssetObj;
						// Each instantiated sequence object is named after its bundle and parked
						// at y = -1000.
						GameObject magicgo = UnityEngine.Object.Instantiate(asset) as GameObject;
						magicgo.name = assetBundleName;
						magicgo.transform.position = new Vector3(0f, -1000f, 0f);
					}
					// The request is unloaded even when the container came back null.
					AssetBundleMan.s_inst.Unload(reqId);
				}
				_InitCharaMagicData(cgo, pinfo, cc.param.m_cardLv);
				cc.InitDeck();
			}
		}
		if (endCB != null) {
			endCB ();
		}
	}
	/// <summary>
	/// Proceeds only when the personality's special_data is empty or starts with "JS_". It then
	/// reads js_extend from the magic entry found by special_id and parses it as comma-separated
	/// key:value pairs, with single quotes turned into double quotes. For example, "tex:abc,
	/// pridelor:xyz" loads bundle abc unless it is cached and fetches
	/// sounds/story/xyz.pridelor.bytes.
	/// </summary>
	private System.Collections.IEnumerator DLJSExtend(string pid)
	{
		JSONObject jo = ParamWatcher.GetPersonality(pid);
		string text = jo.GetString("special_data");
		if (!string.IsNullOrEmpty(text) && !text.StartsWith("JS_")) {
			yield break;
		}
		JSONObject magic;
		if (!ParamWatcher.mst_magic_array.TryGetObject (jo.GetString ("special_id"), out magic)) {
			yield break;
		}
		// When the entry found is null, text keeps the special_data value and that value is parsed
		// below.
		if (magic != null) {
			if (!magic.TryGetString ("js_extend", out text)) {
				yield break;
			}
		}
		if (string.IsNullOrEmpty(text)) { yield break; }
		string[] sep0 = text.Replace("'", "\"").Split(',');
		foreach (var s0 in sep0)
		{
			// Each entry needs a colon; without one, sep1[1] throws IndexOutOfRangeException. Only
			// the text between the first and second colon is used as the value.
			string[] sep1 = s0.Split(':');
			string tstr = sep1[0].Trim();
			string nstr = sep1[1].Trim();
			switch (tstr)
			{
				case "tex":
				case "prefab":
					string url = NetworkConfig.SAURL + nstr + ".unity3d";
					// A bundle already cached at SAVersion is skipped. Otherwise it is loaded and
					// unloaded as soon as the callback fires, so only the download matters.
					if (Caching.IsVersionCached(url, NetworkConfig.SAVersion))
					{
						continue;
					}
					bool end = false;
					string reqid = AssetBundleMan.s_inst.Load(nstr, (System.Action<AssetBundleContainer>)(p => {
						end = true;
					}));
					while (!end) { yield return null; }
					AssetBundleMan.s_inst.Unload(reqid);
					break;
				case "pridelor":
					// The file's contents are ignored by the empty callback; the coroutine only
					// waits for the download.
					yield return StartCoroutine (SceneLoader.s_inst.DownloadFile ("sounds/story/" + nstr + ".pridelor.bytes", str => {}, true));
					break;
			}
		}
	}

	#endregion

	#region SetPlayerCharacter

	/// <summary>
	/// Places teams, hides characters that will move in later, initialises the UI and fills the
	/// user panel. The panel is filled only on a first load that is not a retry. It then sets the
	/// raid boss name and the quest start telop.
	/// </summary>
	private void Init()
	{
		InitLocation (); 
		// Players are placed only on the first load or in Multi decks; enemies are placed every
		// time.
		SetLocation (BattleInfo2.s_inst.GetLocationNo (), b_load1st || BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi, true);
		if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi) {
			foreach (CharCtrl2 cc in m_player) {
				cc.Disp(false);
			}
		}
		foreach (CharCtrl2 cc in m_enemy) {
			if (cc != null) {
				cc.Disp(false);
			}
		}
		BattleUI2.s_inst.Init ();
		
		int raidHP = BattleInfo2.s_inst.questInfo.raidHP;
		long hiscore = 0L;
		// ContinueInformationLoad may overwrite raidHP and hiscore; its result tells whether this
		// is an intermission resume.
		bool isCont = ContinueInformationLoad (ref raidHP, ref hiscore);

		if (b_load1st && !m_retryStage) {
			BattleUI2.UserPanelInitParam param = new BattleUI2.UserPanelInitParam ();
			param.m_mode = BattleUserPanel2.Mode.Normal;
			if (BattleInfo2.s_inst.isPVP) {
				param.m_mode = BattleUserPanel2.Mode.PVP;
			}
			else if (BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid) {
				param.m_mode = BattleUserPanel2.Mode.Raid;
				m_raidHP = raidHP;
				m_raidMaxHP = BattleInfo2.s_inst.questInfo.raidMaxHP;
				m_hiscore = hiscore;
				param.m_raidHP = m_raidHP;
				param.m_raidMaxHP = m_raidMaxHP;
			}
			else if (BattleInfo2.s_inst.IsTimerMode ()) {
			}
			if (!isCont) {
				param.m_cp = 0;
				param.m_present = 0;
				param.m_kill = 0;
				param.m_timelimit = BattleInfo2.s_inst.questInfo.timelimit;
				BattleUI2.s_inst.InitUserPanel (param);
				if (BattleInfo2.s_inst.IsTimerMode ()) {
					m_battleMain.m_timelimit = BattleInfo2.s_inst.questInfo.timelimit;
				}
			}
			else { // インターミッション時
				// The card count sums all rarities; for example 2 N + 1 R + 0 SR + 1 UR gives 4.
				param.m_cp = m_rewardInterim.m_numCardN + m_rewardInterim.m_numCardR + m_rewardInterim.m_numCardSR + m_rewardInterim.m_numCardUR;
				param.m_present = m_rewardInterim.m_numPresent;
				param.m_kill = m_killCount;
				// On a resume the remaining time already in m_battleMain carries over instead of
				// the quest's full limit.
				param.m_timelimit = m_battleMain.m_timelimit;
				BattleUI2.s_inst.InitUserPanel (param);
				BattleUI2.s_inst.m_userPanel.InitSion (m_rewardInterim.m_numSion);
			}
			if (BattleInfo2.s_inst.isPVP && BattleInfo2.s_inst.questInfo != null) {
				string nickname0 = string.Empty;
				string nickname1 = string.Empty;
				if (BattleInfo2.s_inst.questInfo.vsuser != null) {
					nickname0 = BattleInfo2.s_inst.questInfo.vsuser.m_nickname;
				}
				if (BattleInfo2.s_inst.questInfo.user != null) {
					nickname1 = BattleInfo2.s_inst.questInfo.user.m_nickname;
				}
				// The opponent's nickname goes first and the player's own nickname second; a
				// missing user leaves an empty string.
				BattleUI2.s_inst.SetUsername (nickname0, nickname1);
			}
		}

		if (BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid) {
			if (m_enemy != null) {
				JSONObject c = BattleInfo2.s_inst.GetEventCondition();
				if (c != null) {
					string raid_boss_name = JsonUtil.GetString(c, "raid_boss_name", string.Empty);
					BattleUI2.s_inst.SetRaidEnemyName (raid_boss_name);
				}
			}
		}

		// A last boss gets telop 2 and any other boss gets 1. A plain first load gets 0, and
		// retries get none.
		if (IsBossStage() && !m_retryStage) {
			BattleUI2.s_inst.LoadQuestStartTelop (IsLastBossStage() ? 2 : 1);
		} else if (b_load1st && !m_retryStage) {
			BattleUI2.s_inst.LoadQuestStartTelop (0);
		}
		
	}
	private void InitLocation()
	{
		// Position transforms are cached once. GetComponentsInChildren also returns the tagged
		// root itself.
		if (m_positionTransforms == null) {
			GameObject pp = GameObject.FindGameObjectWithTag("CharaPosition");
			if (pp != null) {
				m_positionTransforms = pp.GetComponentsInChildren<Transform>();
			}
		}
	}
	private void _SetTeamLocation(int location, Transform[] positionTrans, GameObject posPrefab, ref GameObject positionObj, CharCtrl2[] characters)
	{
		// Characters are moved back under m_characterRoot before the old slot object is destroyed,
		// so they are not destroyed along with it.
		if (positionObj != null) {
			foreach (CharCtrl2 cc in characters) {
				if (cc != null) {
					cc.gameObject.transform.parent = m_characterRoot.transform;
				}
			}
			Destroy (positionObj);
			positionObj = null;
		}
		GameObject prefab = Instantiate(posPrefab) as GameObject;
		positionObj = prefab;
		for (int i = 0; i < characters.Length; i++) {
			CharCtrl2 cc = characters[i];
			if (cc != null) {
				// Copies each character's configured positionNo into posNo, which _SetTeamPosition
				// uses to pick a named slot.
				cc.posNo = cc.param.positionNo;
			}
		}
		_SetTeamPosition(location, positionTrans, m_characterRoot, prefab, characters);
	}
	public void SetLocation(int location, bool setPlayer, bool setEnemy, bool camNoChange=false)
	{
		Transform[] posArray = null;
		if (m_positionTransforms != null && m_positionTransforms.Length > 0) {
			posArray = new Transform[m_positionTransforms.Length];
			for (int i = 0; i < m_positionTransforms.Length; i++) {
				posArray[i] = m_positionTransforms[i];
			}
		}
		if (setPlayer && m_player != null) {
			// Players default to m_player5, while PVP, monolith and captain modes each pick their
			// own prefab, checked in that order.
			GameObject self = m_positionData.m_player5;
			if (BattleInfo2.s_inst.isPVP) {
				self = m_positionData.m_player4;
			}
			else if (BattleInfo2.s_inst.isMonolithCode) {
				self = m_positionData.m_player_monolith;
			}
			else if (BattleInfo2.s_inst.isCaptain) {
				self = m_positionData.m_player_captain;
			}
			_SetTeamLocation(location, posArray, self, ref m_playerPositions, m_player );
			m_playerLargeMagicEffectPos = _FindLargeMagicEffectPos(m_playerPositions);
			m_playerZoomPos = _FindZoomPos(m_playerPositions);
		}
		if (setEnemy && m_enemy != null) {
			GameObject enemyPositionPrefab = m_positionData.m_enemy2_3;
			if( BattleInfo2.s_inst.isPVP ) { enemyPositionPrefab = m_positionData.m_enemy4; }
			else {
				int[] rows = new int[3];
				int[] cols = new int[3];
				List<int> posList = new List<int>();
				foreach (CharCtrl2 es in m_enemy) {
					if (es == null || es.param == null) {
						continue;
					}
					int p = es.param.positionNo;
					// Valid enemy cells are 1–9 and 101–109; anything else is logged and left out
					// of the layout count.
					if ((p < 1 || p > 9) && (p < 101 || p > 109)) {
						Battle.Log(1, "!!!!!!!!! enemy[" + es.gameObject.name + "] is invalid positionNo.");
						continue;
					}
					posList.Add(p);
				}
				for (int i = 0; i < posList.Count; i++) {
					int p = posList[i];
					// A 10x value is dropped when its base cell (p - 100) is also present, so each
					// cell counts once. The i-- keeps the loop from skipping the element that
					// shifted into place.
					if (p > 100 && posList.Contains(p - 100)) {
						posList.Remove(p);
						i--;
					}
				}
				foreach (int p in posList) {
					// Cells map to rows by (n - 1) / 3: 1–3 are row 0, 4–6 row 1, 7–9 row 2. cols
					// counts cells in a row other than 3, 6 and 9. For example, cells 1, 2, 4 and
					// 5 give rows[0] = 2 and cols[0] = 2, which selects m_enemy2_3.
					int n = p > 100 ? p - 100 : p;
					int row = (n - 1) / 3;
					rows[row]++;
					if (n % 3 != 0) {
						cols[row]++;
					}
				}
				// 上段あり
				if (rows[2] > 0) {
					// With a top row, cells 4, 5 and 7 give rows[1] = 2 and cols[1] = 2, which
					// selects m_enemy3_2_3.
					if (rows[1] == 2 && cols[1] == 2) {
						enemyPositionPrefab = m_positionData.m_enemy3_2_3;
					}
					else {
						enemyPositionPrefab = m_positionData.m_enemy3_3_3;
					}
				}
				// 上段なし
				else if (posList.Count < 6 && rows[0] == 2 && cols[0] == 2) {
					enemyPositionPrefab = m_positionData.m_enemy2_3;
				}
				else if (posList.Count < 6 && rows[1] == 2 && cols[1] == 2) {
					enemyPositionPrefab = m_positionData.m_enemy3_2;
				}
				else {
					enemyPositionPrefab = m_positionData.m_enemy3_3;
				}
			}
			_SetTeamLocation( location, posArray, enemyPositionPrefab, ref m_enemyPositions, m_enemy );
			m_enemyLargeMagicEffectPos = _FindLargeMagicEffectPos(m_enemyPositions);
			m_enemyZoomPos = _FindZoomPos(m_enemyPositions);
		}
		if (!camNoChange) {
			// The camera is reinitialised for the location unless camNoChange is set.
			m_btlCamScr.Init(location);
			_ApplyCamera();
		}
	}

	private GameObject _FindObjectPos(GameObject parent, string objName)
	{
		// Looks up a named child or path under parent and returns null when it is absent.
		Transform findTrans = parent.transform.FindChild(objName);
		if (findTrans != null) {
			return findTrans.gameObject;
		}
		return null;
	}
	private GameObject _FindLargeMagicEffectPos(GameObject parent)
	{
		return _FindObjectPos(parent, "BFX_01");
	}
	private GameObject _FindZoomPos(GameObject parent)
	{
		return _FindObjectPos(parent, "ZOOM_01");
	}
	/// <summary>
	/// If the slot prefab had no ZOOM_01 child, the cached object is null and reading its transform
	/// throws.
	/// </summary>
	public Transform GetZoomPosition(bool playerSide)
	{
		if (playerSide) {
			return m_playerZoomPos.transform;
		}
		return m_enemyZoomPos.transform;
	}

	/// <summary>
	/// Returns the index of the first non-null transform whose name contains objName, or -1 if none
	/// does. Nulled entries are skipped, so slots already taken are never returned.
	/// </summary>
	private int _FindCharaPosition(Transform[] array, string objName)
	{
		int ret = -1;
		for (int i = 0; i < array.Length; i++) {
			Transform tr = array[i];
			if (tr == null) { continue; }
			if (tr.gameObject.name.IndexOf(objName) < 0) { continue; }
			ret = i;
			break;
		}
		return ret;
	}
	/// <summary>
	/// For example, 3 becomes "CHAR_03". Any negative number gives the bare "CHAR_", which matches
	/// any free slot.
	/// </summary>
	private static string _GetCharaPositionName(int posNo)
	{
		string name = "CHAR_";
		if (posNo < 0) {
			return name;
		}
		return name + posNo.ToString("00");
	}
	/// <summary>
	/// Finds the POS_xx root for the location (2 becomes "POS_02"; if several match, the last wins)
	/// and moves charaRoot onto it. It then makes the slot prefab a child of charaRoot and assigns
	/// slots in two passes: characters with posNo above zero claim their named slot, and the rest
	/// take the first free CHAR_ slot.
	/// </summary>
	private static void _SetTeamPosition(int location, Transform[] posRoots,
									GameObject charaRoot,
									GameObject posData, CharCtrl2[] characters)
	{
		if (posRoots == null) { return; }
		if (posData == null) { return; }
		if (characters == null) { return; }
		if (characters.Length == 0) { return; }
		
		Transform posTransRoot = null;
		string posRootName = "POS_" + location.ToString("00");
		foreach (Transform posTrans in posRoots) {
			if( posTrans.gameObject.name == posRootName ) {
				posTransRoot = posTrans;
			}
		}
		if (posTransRoot == null) {
			return;
		}
		charaRoot.transform.localPosition = posTransRoot.position;
		charaRoot.transform.localRotation = posTransRoot.rotation;
		charaRoot.transform.localScale = posTransRoot.localScale;

		// The prefab's own transform values are captured before reparenting and then applied as
		// local values, so they act as an offset from charaRoot.
		Vector3 localPos = BUtil.Clone(posData.transform.position);
		Quaternion localRot = BUtil.Clone(posData.transform.rotation);
		Vector3 localScale = BUtil.Clone(posData.transform.localScale);
		posData.transform.parent = charaRoot.transform;
		posData.transform.localPosition = localPos;
		posData.transform.localRotation = localRot;
		posData.transform.localScale = localScale;

		int num = characters.Length;

		bool[] charaPosFlag = new bool[num];
		for (int i=0; i<num; ++i) { charaPosFlag[i] = false; }
		
		Transform[] trArray = posData.GetComponentsInChildren<Transform>();

		// 配置位置指定のキャラ
		for (int i = 0; i < num; i++) {
			if (characters [i] == null) { continue; }
			CharCtrl2 cc = characters [i];
			if (cc.posNo > 0) {
				string sName = _GetCharaPositionName (cc.posNo);
				int index = s_inst._FindCharaPosition (trArray, sName);
				if (index >= 0) {
					cc.SetPosition (trArray [index]);
					// Nulling a claimed slot keeps two characters from sharing it.
					trArray [index] = null;
					charaPosFlag [i] = true;
				}
			}
		}
		// 配置位置未指定のキャラ
		for (int i = 0; i < characters.Length; i++) {
			if( characters[i] == null ) { continue; }
			CharCtrl2 cc = characters[i];
			if( charaPosFlag[i] == false ) {
				string sName = _GetCharaPositionName (-1);
				int index = s_inst._FindCharaPosition (trArray, sName);
				if (index >= 0) {
					cc.SetPosition (trArray [index]);
					// Characters 11–12 of the slot name are parsed as the new posNo; on failure
					// posNo becomes -1. A name shorter than 13 characters makes Substring throw.
					var numStr = trArray[index].gameObject.name.Substring(11,2);
					var parsedNo = -1;
					if (int.TryParse (numStr, out parsedNo)) {
						cc.posNo = parsedNo;
					}
					else {
						cc.posNo = -1;
						Battle.Log(1, "position no parse failed.");
					}
					trArray [index] = null;
					charaPosFlag [i] = true;
				}
			}
		}
		for (int i = 0; i < characters.Length; i++) {
			if (characters [i] == null) { continue; }
			CharCtrl2 cc = characters [i];
			// Every non-null character is repositioned, including any that found no free slot.
			cc.reposition ();
		}
	}

	/// <summary>
	/// Searches the side's current slot object. A negative posNo returns the first CHAR_ slot, and
	/// no match returns null.
	/// </summary>
	public Transform GetCharaPosition(bool playerSide, int posNo)
	{
		string posName = _GetCharaPositionName(posNo);
		GameObject posObj = playerSide == true ? m_playerPositions : m_enemyPositions;
		Transform[] trans = posObj.GetComponentsInChildren<Transform>();
		int index = _FindCharaPosition(trans, posName);
		if (index >= 0) {
			return trans[index];
		}
		return null;
	}
	#endregion

	#region Standby
	void StandbyProc()
	{
		
		switch (m_procPhase) {
			case ProcPhase.Standby_Wait:
				// 待機
				m_wait --;
				// Standby_Wait counts m_wait down once per call and moves on only when the count
				// has run out and the UI reports it is initialised.
				if (m_wait <= 0) {
					if (BattleUI2.s_inst.IsInitialized()) {
						m_procPhase = ProcPhase.Standby_End;
					}
				}
				break;
			case ProcPhase.Standby_End:
				bool fromCrashReject = false;
				JSONObject jo = null;
				if (CrashWatch.jo1 != null) {
					jo = CrashWatch.jo1;
					// Saved crash data applies only when its stageIndex matches the current stage.
					fromCrashReject = BattleInfo2.s_inst.stageIndex == (int)jo.GetNumber("stageIndex");
				}
				// 戦闘前常時演出のリセット
				foreach (CharCtrl2 cc in m_player) {
					// Tokusei flags are cleared on both sides before either side is applied, so
					// nothing left over from an earlier stage survives.
					cc.ResetAppliedTokusei();
				}
				foreach (CharCtrl2 cc in m_enemy) {
					cc.ResetAppliedTokusei();
				}
				// 戦闘前常時演出の適用
				_ApplyTokusei (true);
				_ApplyTokusei (false);

				// Players are fully reinitialised only on the first load or in Multi decks, with
				// saved counters looked up by m_posIdStr. Otherwise they keep their state and only
				// reapply tokusei priority.
				if (b_load1st || BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi) {
					foreach (CharCtrl2 cc in m_player) {
						if (cc == null) {
							continue;
						}
						cc.Init ();
						if (fromCrashReject) {
							JSONObject tjo = jo["player"].Obj[cc.m_posIdStr].Obj;
							cc.m_cntSpecial = (int)tjo.GetNumber ("cntSpecial");
							cc.m_damageTotal = (float)tjo.GetNumber ("damageTotal");
							cc.m_cntTouch = (int)tjo.GetNumber ("cntTouch");
							cc.m_cntSoloTouch = (int)tjo.GetNumber ("cntSoloTouch");
							cc.m_cntLinkTouch = (int)tjo.GetNumber ("cntLinkTouch");
						}
					}
				} else {
					foreach (CharCtrl2 cc in m_player) {
						cc.ApplyAppliedTokuseiPriority ();
					}
				}
				foreach (CharCtrl2 cc in m_enemy) {
					cc.Init ();
					// Enemies are always reinitialised; saved stats are restored only when the
					// data has an enemy entry for that position.
					if (fromCrashReject && jo.ContainsKey ("enemy")) {
						JSONObject ejo = jo ["enemy"].Obj;
						if (ejo.ContainsKey (cc.m_posIdStr)) {
							JSONObject tjo = ejo [cc.m_posIdStr].Obj;
							cc.SetEnemyStatForCR (tjo);
						}
					}
				}

				for (int i = 0; i < m_player.Length; i++) {
					m_player [i].SetIcons ();
				}
				for (int i = 0; i < m_enemy.Length; i++) {
					m_enemy [i].SetIcons ();
				}
				IntroSetup ();
				break;
		}
	}
	#endregion

	#region Intro
	void IntroSetup()
	{
		Battle.Log(1, "IntroSetup");
		if (b_load1st && !m_retryStage) {
			SceneLoader.s_inst.FadeIn(0.2f);
		}
		else if (m_retryStage) {
			m_loadingDisp = LoadingDispType.Screen;
			SceneLoader.s_inst.FadeIn(0.2f);
		}
		if (m_loadingDisp == LoadingDispType.Icon) {
			SceneLoader.s_inst.LoadingIconOff();
		} else if (m_loadingDisp == LoadingDispType.Screen) {
			SceneLoader.s_inst.LoadingGUIOff(true);
		}
		m_loadingDisp = LoadingDispType.None;
		m_battleMain.ResetSpGaugeStatus (true, false);
		m_battleMain.ResetSpGaugeStatus (false, false);
		// Counts walking move-ins (not warp, fly or levitate) so the footstep SE plays once if
		// anyone walks in.
		int moveInUseCount = 0;
		foreach (CharCtrl2 cc in m_player) {
			if (cc.IsDead()) {
				cc.Vanish ();
			}
			else if (b_load1st || m_retryStage) {
				cc.WaveMoveIn();
				if (!cc.IsMoveTypeWarp() && !cc.IsMoveTypeFly() && !cc.IsMoveTypeLevitate()) {
					++moveInUseCount;
				}
			}
			else if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi && BattleInfo2.s_inst.stageIndex > 0) {
				cc.reposition();
				cc.Disp(false);
				cc.WarpOut(true);
			}
			cc.StartStage(BattleInfo2.s_inst.stageIndex, m_retryStage ? CharCtrl2.StartType.Retry : CharCtrl2.StartType.Normal);
		}

		foreach (CharCtrl2 cc in m_enemy) {
			cc.StartStage(BattleInfo2.s_inst.stageIndex, m_retryStage ? CharCtrl2.StartType.Retry : CharCtrl2.StartType.Normal);
		}
		// Enemies do not move in on a retry. With crash data for this stage they are placed
		// directly through SetPosForCR instead.
		if (!m_retryStage) {
			bool notFromCrashReject = true;
			if (CrashWatch.jo1 != null) {
				JSONObject jo = CrashWatch.jo1;
				notFromCrashReject = BattleInfo2.s_inst.stageIndex != (int)jo.GetNumber("stageIndex");
			}
			if (notFromCrashReject) {
				foreach (CharCtrl2 cc in m_enemy) {
					cc.WaveMoveIn();
					if (!cc.IsMoveTypeWarp() && !cc.IsMoveTypeFly() && !cc.IsMoveTypeLevitate()) {
						++moveInUseCount;
					}
				}
			}
			else {
				foreach (CharCtrl2 cc in m_enemy) {
					cc.SetPosForCR();
				}
			}
		}
		if (moveInUseCount > 0) {
			SEADMan.Play("bt_ashioto", 0, SEADMan.soundType.ETC);
		}
		// Wait time follows a fixed priority: levitate on either side gives 2.5 s, then fly 3 s,
		// then any warp character 1.5 s, otherwise 1.0 s.
		if (BattleInfo2.s_inst.GetEventMoveInOutType(true) == BattleInfo2.MoveInOutType.Levitate ||
			BattleInfo2.s_inst.GetEventMoveInOutType(false) == BattleInfo2.MoveInOutType.Levitate) {
			m_waitSec = 2.5f;
		}
		else if (BattleInfo2.s_inst.GetEventMoveInOutType(true) == BattleInfo2.MoveInOutType.Fly ||
			BattleInfo2.s_inst.GetEventMoveInOutType(false) == BattleInfo2.MoveInOutType.Fly) {
			m_waitSec = 3f;
		}
		else if (IsWarpTypeCharaExist()) {
			m_waitSec = 1.5f;
		}
		else {
			m_waitSec = 1.0f;
		}
		m_procPhase = ProcPhase.Intro_StartWait;
		// Boss stages do not start the main BGM here; on a non-retry boss stage the current BGM is
		// stopped instead.
		if (!IsBossStage ()) {
			PlayBGM ();
		}
		else if (!m_retryStage) {
			SEADMan.StopBGM (1000);
		}
		if( BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi && BattleInfo2.s_inst.stageIndex > 0 ) {
			foreach( CharCtrl2 cc in m_player ) {
				// The second argument is true for characters that are alive.
				AdvSendDead(cc.posId, !cc.IsDead());
			}
			foreach( CharCtrl2 cc in m_enemy ) {
				AdvSendDead(cc.posId, !cc.IsDead());
			}
		}
		procUpdate = IntroProc;
	}
	public void PlayBGM()
	{
		// m_mainBgmEx takes priority, then the training BGM, then the main BGM.
		if (!string.IsNullOrEmpty (m_mainBgmEx)) {
			PlayMainBGM (m_mainBgmEx);
		}
		else if (BattleInfo2.s_inst.isTraining) {
			PlayMainBGM (BGM_TRAINING);
		}
		else {
			PlayMainBGM (BGM_MAIN);
		}
	}
	#endregion

	#region Util
	public bool IsBossStage()
	{
		// With enemies loaded, returns true only on the last stage with at least one IsBoss enemy;
		// an empty array gives false. With no enemies it defers to BattleInfo2.
		if (m_enemy != null) {
			if (BattleInfo2.s_inst.IsLastStage ()) {
				foreach (CharCtrl2 cc in m_enemy) {
					if (cc.IsBoss ()) {
						return true;
					}
				}
			}
		}
		else {
			return BattleInfo2.s_inst.IsBossStage ();
		}
		return false;
	}
	public bool IsLastBossStage()
	{
		// Checked only on the last stage; m_enemy is assumed non-null here.
		if (BattleInfo2.s_inst.IsLastStage ()) {
			foreach (CharCtrl2 cc in m_enemy) {
				if (cc.IsLastBoss ()) {
					return true;
				}
			}
		}
		return false;
	}
	#endregion
}
