/*
 * Builds and runs scripted battle commands, and drives the battle's loading sequence. JSON
 * commands become damage or status command lists, with characters looked up by position id; the Do
 * methods then apply those lists to living targets. LoadStart shows the wave telop, registers
 * load-progress entries, starts LoadAssets and hands per-frame control to LoadProc. LoadProc
 * advances m_procPhase: it idles in Assets_Load until the phase becomes Assets_LoadEnd, runs
 * AssetsInitCor, and switches to StandbyProc once that coroutine sets Assets_InitEnd.
 * AssetsInitCor builds character objects, calls Init and sets up ADV. Magic effects are pooled and
 * looked up by GameObject name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;


public partial class BattleCtrl2 : MonoBehaviour {

	//-----------------------------------------------------

	//--------------------------------------------------------------------------------------------------------------------------
	public AdvEffectCmdResult DoAdvEffectCmdOne(AdvEffectCmdParam.One one, float ex_percent) {
		// Reports which sides had at least one status applied, so the caller can react per side.
		if(one == null)										{ return AdvEffectCmdResult.None; }
		if(one.m_targets == null)							{ return AdvEffectCmdResult.None; }
		int result_player = 0;
		int result_enemy = 0;
		foreach(var target in one.m_targets) {
			// Revival only reaches dead targets and every other status only living ones, so one
			// target list can carry either kind of command.
			if(one.m_statusType != CharaInfo.Status.Revival &&
				target.IsDead())							{ continue; }
			if(one.m_statusType == CharaInfo.Status.Revival &&
				!target.IsDead())							{ continue; }
			//
			bool ret = target.SetStatus
				(one.m_statusType, one.m_value * ex_percent
				,(one.m_keepTime>0 ? one.m_keepTime : BattleCtrlParam2.GetStatusKeepTime())
				,(one.m_interval>0 ? one.m_interval : BattleCtrlParam2.GetStatusInterval())
				,0 ,string.Empty);
			// The status value is m_value scaled by ex_percent; a keep time or interval of zero or
			// less falls back to the BattleCtrlParam2 defaults. Only targets whose SetStatus
			// returned true are counted.
			if(ret) {
				if(target.m_playerSide)							{ result_player++; }
				else											{ result_enemy++; }
			}
		}
		//
		AdvEffectCmdResult result = AdvEffectCmdResult.None;
		// For example, 2 player hits and 0 enemy hits give Player; hits on both sides give Both;
		// no hits give None.
		if(result_player > 0){
			if(result_enemy > 0)							{ result = AdvEffectCmdResult.Both; }
			else											{ result = AdvEffectCmdResult.Player; }
		}else if(result_enemy > 0)							{ result = AdvEffectCmdResult.Enemy; }
		return result;
	}

	/// <summary>
	/// Runs each entry at full strength (1.0) and discards the per-entry side result.
	/// </summary>
	public void DoAdvEffectCmd(AdvEffectCmdParam cmd) {
		if(cmd == null)										{ return; }
		if(cmd.m_lst == null)								{ return; }
		foreach(var one in cmd.m_lst) {
			DoAdvEffectCmdOne(one, 1.0f);
		}
		return;
	}
	//--------------------------------------------------------------------------------------------------------------------------
	AdvDamageCmdParam.One GetAdvDamageCmdOne(JSONObject jsonObj) {
		// Returns null when the attacker "posA" can't be resolved or when none of the "posDs"
		// targets resolve, so the caller drops the whole entry.
		if(jsonObj == null)									{ return null; }
		Battle.Log(Battle.LogCategory.Adv, "GetAdvDamageCmdOne:" + jsonObj.ToString() );
		string str_posA = JsonUtil.GetString(jsonObj, "posA", string.Empty);
		CharCtrl2 exe = GetCharacterByPosId( str_posA);
		if(exe == null) {
			Battle.Log(Battle.LogCategory.Adv, "error check exe                        " + UnityEngine.Random.value);
			return null;
		}
		//
		List<string> str_posDs = new List<string>();
		JSONArray jsonArray = null;
		// "posDs" may be an array of strings, whose non-string elements are skipped, or a single
		// string. If the key is missing the list stays empty, which leads to the null return
		// below.
		if(jsonObj.TryGetArray("posDs", out jsonArray)) {
			for(int i=0 ; i<jsonArray.Length ; i++) {
				if(jsonArray[i].Type == JSONValueType.String) {
					str_posDs.Add(jsonArray[i].Str);
				}
			}
		}else {
			string lstr;
			if(jsonObj.TryGetString("posDs", out lstr)) {
				str_posDs.Add(lstr);
			}
		}
		List<CharCtrl2> targets = new List<CharCtrl2>();
		// Unresolved ids are dropped silently; for ["A","X"] with only A known, the command keeps
		// one target.
		foreach(string tmp in str_posDs) {
			Battle.Log(Battle.LogCategory.Adv, "podDs:" + tmp);
			CharCtrl2 target = GetCharacterByPosId( tmp );
			if(target != null) {
				targets.Add(target);
			}
		}
		if(targets.Count == 0) {
			Battle.Log(Battle.LogCategory.Adv, "error check target :" + str_posDs.Count + "                        " + UnityEngine.Random.value);
			return null;
		}
		// A missing "param" gives a damage value of 0.
		float fParam = JsonUtil.GetFloat(jsonObj, "param", 0);
		return new AdvDamageCmdParam.One(){
			m_exe = exe,
			m_targets = targets,
			m_value = fParam,
		};
	}
	public AdvDamageCmdParam GetAdvDamageCmd(JSONObject jsonObj) {
		if(jsonObj == null)									{ return null; }
		Battle.Log(Battle.LogCategory.Adv, "GetAdvDamageCmd:" + jsonObj.ToString() );
		AdvDamageCmdParam cmdParam = new AdvDamageCmdParam();
		// "damage" may be an array of command objects or a single object. Entries that fail to
		// parse are left out, so for non-null input the result can be an empty command but is not
		// null.
		JSONValue val = jsonObj["damage"];
		if(val != null) {
			if(val.Type == JSONValueType.Array) {
				for(int i=0 ; i<val.Array.Length ; i++) {
					AdvDamageCmdParam.One one = GetAdvDamageCmdOne(val.Array[i].Obj);
					if(one != null) {
						cmdParam.m_lst.Add(one);
					}
				}
			}else {
				AdvDamageCmdParam.One one = GetAdvDamageCmdOne(val.Obj);
				if(one != null) {
					cmdParam.m_lst.Add(one);
				}
			}
		}
		return cmdParam;
	}

	public void DoAdvDamageCmdOne(AdvDamageCmdParam.One one, float ex_percent) {
		if(one == null)										{ return; }
		if(one.m_targets == null)							{ return; }
		// Dead targets are skipped. Damage is m_value times ex_percent, truncated by the int cast:
		// 150 * 0.5 gives 75, and 99.9 gives 99.
		foreach(var target in one.m_targets) {
			if(target.IsDead())								{ continue; }

			target.SkillDamage((int)(one.m_value * ex_percent));
		}
		return;
	}

	public void DoAdvDamageCmd(AdvDamageCmdParam cmd) {
		if(cmd == null)										{ return; }
		if(cmd.m_lst == null)								{ return; }
		foreach(var one in cmd.m_lst) {
			DoAdvDamageCmdOne(one, 1.0f);
		}
		return;
	}
	//--------------------------------------------------------------------------------------------------------------------------
	AdvCharaStatusCmdParam.One GetAdvCharaStatusCmdOne(JSONObject jsonObj) {
		// Resolves attacker and a single target the same way as the damage parser. The whole JSON
		// object is kept so the target can read its own fields when the command runs.
		if(jsonObj == null)									{ return null; }
		Battle.Log(Battle.LogCategory.Adv, "GetAdvCharaStatusCmdOne:" + jsonObj.ToString() );
		//
		string str_posA = JsonUtil.GetString(jsonObj, "posA", string.Empty);
		CharCtrl2 exe = GetCharacterByPosId( str_posA);
		if(exe == null) {
			Battle.Log(Battle.LogCategory.Adv, "error check exe :" + str_posA + "                        " + Time.time);
			return null;
		}
		//
		string str_posD = JsonUtil.GetString(jsonObj, "posD", string.Empty);
		CharCtrl2 target = GetCharacterByPosId( str_posD);
		if(target == null) {
			Battle.Log(Battle.LogCategory.Adv, "error check target :" + str_posD + "                        " + Time.time);
			return null;
		}
		//
		return new AdvCharaStatusCmdParam.One(){
			m_exe = exe,
			m_target = target,
			m_jsonObj = jsonObj,
		};
	}
	public AdvCharaStatusCmdParam GetAdvCharaStatusCmd(JSONObject jsonObj) {
		if(jsonObj == null)									{ return null; }
		Battle.Log(Battle.LogCategory.Adv, "GetAdvCharaStatusCmd:" + jsonObj.ToString() );
		AdvCharaStatusCmdParam cmdParam = new AdvCharaStatusCmdParam();
		// Same array-or-single handling as "damage", using the "charaStatus" key.
		JSONValue val = jsonObj["charaStatus"];
		if(val != null) {
			if(val.Type == JSONValueType.Array) {
				for(int i=0 ; i<val.Array.Length ; i++) {
					AdvCharaStatusCmdParam.One one = GetAdvCharaStatusCmdOne(val.Array[i].Obj);
					if(one != null) {
						cmdParam.m_lst.Add(one);
					}
				}
			}else {
				AdvCharaStatusCmdParam.One one = GetAdvCharaStatusCmdOne(val.Obj);
				if(one != null) {
					cmdParam.m_lst.Add(one);
				}
			}
		}
		return cmdParam;
	}

	/// <summary>
	/// Only the target is used here; a missing or dead target makes the command a no-op.
	/// </summary>
	public void DoAdvCharaStatusCmdOne(AdvCharaStatusCmdParam.One one) {
		if(one == null)										{ return; }
		if(one.m_target == null)							{ return; }
		if(one.m_target.IsDead())							{ return; }

		one.m_target.ApplyJsonFromScript(one.m_jsonObj);

		return;
	}

	public void DoAdvCharaStatusCmd(AdvCharaStatusCmdParam cmd) {
		if(cmd == null)										{ return; }
		if(cmd.m_lst == null)								{ return; }
		foreach(var one in cmd.m_lst) {
			DoAdvCharaStatusCmdOne(one);
		}
		return;
	}
	//--------------------------------------------------------------------------------------------------------------------------
	public void LoadStart() {
		// PVP battles show no wave telop. For a normal quest with stageIndex 2, the telop gets max
		// 2, now 3 and the quest stage count. Relay quests add questInfo.wave to both numbers and
		// use questInfo.waves as the count.
		if(BattleInfo2.s_inst.isPVP == false) {
			int _waveMax = BattleInfo2.s_inst.stageIndex;
			int _waveNow = BattleInfo2.s_inst.stageIndex + 1;
			int _wave = BattleInfo2.s_inst.GetQuestStageNum();
			if(BattleInfo2.s_inst.isRelay) {
				_waveMax += BattleInfo2.s_inst.questInfo.wave;
				_waveNow += BattleInfo2.s_inst.questInfo.wave;
				_wave = BattleInfo2.s_inst.questInfo.waves;
			}
			// On the first stage of a non-relay quest the max is 0 and becomes the current wave,
			// 1.
			if(_waveMax == 0) {
				_waveMax = _waveNow;
			}
			BattleUI2.s_inst.StartWaveTelop(_waveMax, _waveNow, _wave);
		}
		// Progress entries are registered before the load coroutine starts, because loading marks
		// entries done through SetLoadProgress.
		_InitLoadProgress();
		StartCoroutine(LoadAssets());
		// LoadProc does nothing in Assets_Load until the phase is changed to Assets_LoadEnd.
		m_procPhase = ProcPhase.Assets_Load;
		procUpdate = LoadProc;
	}

	IEnumerator LoadCharacter(BattleInfo2.Character bc, int index) {

		// Loads one character in order: SD model, asset bundles, voice, then extension data. Each
		// step waits for completion before the next starts.
		Battle.Log(Battle.LogCategory.Loader, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>" + index);
		List<string> assetBundleList = new List<string>();
		BattleLoader2.AddCharacterAssetBundleName(assetBundleList, bc);

		if(bc.assetName.Length > 0) {
			TimeKeeper2.BeginSample("LoadCharacter (" + index + ") SDchara:" + bc.assetName);
			CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
			smi.sdmodel_id = bc.assetName;
			CModelHolder.CmdTag cmdTag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDLoad, smi);
			// CModelHolder processes the load command asynchronously; its tag's fin flag is polled
			// every frame.
			while (!cmdTag.fin) {	yield return null;	}
			if(smi.go != null) {
				GameObject go = smi.go;
				// The model is named after its asset so that _InitSDModel can later find it with
				// GameObject.Find. It is parked at y -1000, out of view, until it is nested under
				// a character prefab.
				go.name = bc.assetName;
				go.transform.position = new Vector3(0, -1000, 0);
				BattleInfo2.s_inst.SetLoadProgress(bc.assetName, true);
			}
			TimeKeeper2.EndSample("LoadCharacter (" + index + ") SDchara:" + bc.assetName);
		}
		List<string> reqIds = new List<string>();
		foreach(var assetBundleName in assetBundleList) {
			TimeKeeper2.BeginSample("LoadCharacter (" + index + ") asset:" + assetBundleName);
			BattleInfo2.Preloader.Data pdata = BattleInfo2.s_inst.PreloadFind( assetBundleName );
			// A preloaded copy is simply instantiated and needs no bundle request id.
			if(pdata != null && pdata.m_go != null) {
				GameObject go = GameObject.Instantiate(pdata.m_go);
				go.name = assetBundleName;
				go.transform.position = new Vector3(0, -1000, 0);
				BattleInfo2.s_inst.SetLoadProgress(assetBundleName, true);
			}else {
				bool bLoadEnd = false;
				AssetBundleContainer ac = null;
				// The callback stores the container and ends the wait loop. A null container means
				// nothing is instantiated, but the request id is still recorded.
				string reqId = AssetBundleMan.s_inst.Load(assetBundleName, (p)=>{ ac = p; bLoadEnd = true;}, 0 );
				while (!bLoadEnd) {	yield return null;	}
				if(ac != null) {
					yield return ac.LoadAsset<GameObject>(assetBundleName);
					UnityEngine.Object obj = ac.AssetObj;
					GameObject go = GameObject.Instantiate(obj) as GameObject;
					go.name = assetBundleName;
					go.transform.position = new Vector3(0, -1000, 0);
					BattleInfo2.s_inst.SetLoadProgress(assetBundleName, true);
				}
				reqIds.Add( reqId );
			}
			TimeKeeper2.EndSample("LoadCharacter (" + index + ") asset:" + assetBundleName);
		}
		// m_assetReqId is only replaced when at least one bundle went through AssetBundleMan.
		// _InitCharacterGO later copies it into the CharacterGO.
		if(reqIds.Count > 0) {
			bc.m_assetReqId = reqIds.ToArray();
		}

		TimeKeeper2.BeginSample("LoadCharacter (" + index + ") voice:" + bc.voiceName);
		yield return StartCoroutine( BattleInfo2.s_inst.LoadVoice(bc.voiceName, ()=>{} ) );
		TimeKeeper2.EndSample("LoadCharacter (" + index + ") voice:" + bc.voiceName);
		// Extension data is loaded for the base personality, and also for the metamor card's
		// personality when that card id resolves.
		yield return StartCoroutine( DLJSExtend( bc.GetPersonality(string.Empty).m_id ) );
		MetamorInfo meinfo = bc.GetMetamorInfo();
		if(meinfo != null && !string.IsNullOrEmpty(meinfo.m_cardId)) {
			PersonalityInfo pinfo = BattleInfo2.GetPersonalityInfo(meinfo.m_cardId);
			if(pinfo != null) {
				yield return StartCoroutine( DLJSExtend( pinfo.m_id ) );
			}
		}
		yield break;
	}

	IEnumerator LoadBgm(string bgmName) {
		// Cleared first, so an empty name or an empty download leaves no registered BGM.
		m_loadBgmRegisteredName = string.Empty;
		if(!string.IsNullOrEmpty(bgmName)) {
			string filename = BGM_DIR + bgmName;
			Battle.Log(Battle.LogCategory.Loader, "Load Extra BGM:" + filename);
			yield return StartCoroutine( SEADMan.s_inst.DL(filename, (string retstr)=>{
				if(!string.IsNullOrEmpty(retstr)) {
					m_loadBgmRegisteredName = SEADMan.RegisterStreamBank(filename, filename, retstr, SEADMan.soundType.BGM);
					Battle.Log(Battle.LogCategory.Loader, "Regist Extra BGM:" + m_loadBgmRegisteredName);
				}
			}));
		}
		yield break;
	}
	//--
	void _InitLoadProgress() {
		// Player bundles are only registered on the first load, matching _InitAssets, which
		// rebuilds players only then or for Multi decks. Enemy bundles are registered on every
		// load.
		BattleInfo2.s_inst.ResetLoadProgress();
		if(b_load1st) {
			List<string> wk_assets = new List<string>();
			if(BattleInfo2.s_inst.m_player != null) {
				foreach(var chara in BattleInfo2.s_inst.m_player) {
					BattleLoader2.AddCharacterAssetBundleName(wk_assets, chara);
					foreach(string assetBundleName in wk_assets)
						BattleInfo2.s_inst.AddLoadProgress( assetBundleName );
				}
			}
		}
		List<string> wk_assets2 = new List<string>();
		if(BattleInfo2.s_inst.m_enemy != null) {
			foreach(var chara in BattleInfo2.s_inst.m_enemy) {
				BattleLoader2.AddCharacterAssetBundleName(wk_assets2, chara);
				foreach(string assetBundleName in wk_assets2)
					BattleInfo2.s_inst.AddLoadProgress( assetBundleName );
			}
		}
		// Shuriken effects count toward progress only while m_shurikenSet is still unset.
		if(m_shurikenSet == null)
			BattleInfo2.s_inst.AddLoadProgress("ShurikenEffects");
		// The two ADV entries are always registered, so progress can't complete on assets alone.
		BattleInfo2.s_inst.AddLoadProgress("AdvLoad");
		BattleInfo2.s_inst.AddLoadProgress("AdvLoad_halfway");
	}

	//--
	IEnumerator AssetsInitCor() {
		// Each heavy step is separated by a frame yield to spread the work: characters are built
		// by _InitAssets before Init runs, and ADV setup comes last.
		yield return null;
		TimeKeeper2.BeginSample("BattleCtrl2._InitAssets");
		_InitAssets();
		TimeKeeper2.EndSample("BattleCtrl2._InitAssets");
		yield return null;
		TimeKeeper2.BeginSample("BattleCtrl2._Init");
		Init();
		TimeKeeper2.EndSample("BattleCtrl2._Init");
		yield return null;
		TimeKeeper2.BeginSample("Init Adv");
		// On the first load, pending ADV commands are cancelled and the command set is registered
		// before the mode change. Tutorials also add their own commands. The loop waits until the
		// ChangeMode callback clears fl.
		if(b_load1st) {
			bool fl = true;
			ADVCore.CancelCmdAll();
			m_adv.SetCmdSet();
			if(BattleInfo2.s_inst.isTutorial) {
				TutorialADV.AddCmds();
				m_battleMain.AddTutorialAdvCmds();
				ADVCore.ChangeMode( ADVCore.Mode.TUTORIAL, ()=> { fl = false; });
			}else {
				ADVCore.ChangeMode( ADVCore.Mode.BATTLE, ()=> { fl = false; });
			}
			while(fl) {
				yield return null;
			}
		}else if(BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi) {
			AdvWaveInit(null);
			yield return new WaitForSeconds(0.1f);
		}
		TimeKeeper2.EndSample("Init Adv");
		// Signals LoadProc that initialization has finished.
		m_procPhase = ProcPhase.Assets_InitEnd;
	}

	void LoadProc() {
		// Called every frame through procUpdate; only the LoadEnd and InitEnd phases do work, each
		// once, because each sets the next phase.
		switch(m_procPhase) {
		case ProcPhase.Assets_Load:
			break;
		case ProcPhase.Assets_LoadEnd:
			TimeKeeper2.EndSample("Battle Load");
			m_procPhase = ProcPhase.Assets_Init;
			StartCoroutine( AssetsInitCor() );
			break;
		case ProcPhase.Assets_Init:
			break;
		case ProcPhase.Assets_InitEnd:
			// Timing samples from loading are dumped and cleared before standby starts.
			TimeKeeper2.DumpSamples();
			TimeKeeper2.ResetSamples();
			m_procPhase = ProcPhase.Standby_Wait;
			m_wait = 3;
			procUpdate = StandbyProc;
			break;

		}
	}

	public static string GetMagicDataAlias(int uid, string mst_magic_id) {
		// For uid 5 and "m100" the alias is "5_m100"; GetMagicDataFromPool compares aliases
		// against GameObject names.
		return uid.ToString() + "_" + mst_magic_id;
	}
	/// <summary>
	/// Adding the same instance twice is a no-op. If a different pooled entry has the same
	/// GameObject name, the incoming one is terminated and destroyed and the existing one is kept.
	/// Otherwise the entry is added and m_magicDataDestroy is set.
	/// </summary>
	static void PoolMagicData(MagicData magic) {
		if(BattleCtrl2.s_inst == null)						{ return; }
		foreach(var m in BattleCtrl2.s_inst.m_magicDataPool) {
			if(m == magic) {
				return;
			}
			if(m.gameObject.name == magic.gameObject.name) {
				magic.Term();
				// Detaching first takes the object out of the hierarchy right away, since Destroy
				// only completes at the end of the frame.
				magic.gameObject.transform.parent = null;
				GameObject.Destroy(magic.gameObject);
				return;
			}
		}
		BattleCtrl2.s_inst.m_magicDataPool.Add(magic);
		BattleCtrl2.s_inst.m_magicDataDestroy = true;
	}

	void DestroyMagicData() {
		if(m_magicDataPool == null)						{ return; }
		List<MagicData> newPool = new List<MagicData>();
		for(int i=0 ; i<m_magicDataPool.Count ; i++) {
			// Entries that CheckSpHistoryMagicDataIsMatch reports are carried over to the new
			// pool. All other entries are terminated and destroyed, and the pool is replaced by
			// the survivors.
			if(m_battleMain.CheckSpHistoryMagicDataIsMatch(m_magicDataPool[i]))	{	// 必殺技経過表示と必殺技が一緒の場合は残す
				newPool.Add ( m_magicDataPool[i] ) ;
				continue ;
			}
			m_magicDataPool[i].Term();
			m_magicDataPool[i].gameObject.transform.parent = null;
			GameObject.Destroy(m_magicDataPool[i].gameObject);
			m_magicDataPool[i] = null;
 		}
		m_magicDataPool.Clear();
		m_magicDataPool = newPool ;
	}
	public MagicData GetMagicDataFromPool(string alias) {
		if(m_magicDataPool == null)						{ return null; }
		// Linear search that returns the first entry whose GameObject name equals the alias.
		for(int i=0 ; i<m_magicDataPool.Count ; i++) {
			if(m_magicDataPool[i].gameObject.name == alias) {
				return m_magicDataPool[i];
			}
 		}
		return null;
	}

	//--------------------------------------------------------------------------------------------------------------------------
	bool _InitMagicData(MagicData magic, string id, bool isSpecial, bool isSynchro, bool isPartner, float attackRatio) {
		// An unknown magic id returns false and leaves the MagicData untouched;
		// _InitCharaMagicData ignores the result and still keeps the object.
		MagicInfo minfo = MagicInfo.Find(id);
		if(minfo == null) {
			return false;
		}
		magic.Init();
		magic.SetInfo(minfo);
		magic.IsSpecial = isSpecial;
		magic.IsSynchro = isSynchro;
		magic.IsPartner = isPartner;
		magic.m_personalityAttackRatio = attackRatio;
		return true;
	}

	SDModel _InitSDModel(GameObject go, string assetName, bool playerSide, CharaInfo cinfo, CharaInfo.Type charaType, PersonalityInfo pinfo, int cardLv, GameObject parent) {
		// With no object given, the model loaded by LoadCharacter is found by its asset name. The
		// bracketed rename means a later Find for the same name won't pick this object again.
		if(go == null)										{ go = GameObject.Find(assetName);	}
		if(go != null) {
			go.name = "[" + go.name + "]";
			BUtil.MoveToLayer(go.transform, "char_sd");
			BUtil.Nest(parent, go, false);
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			// Ensures the model has a CharMecanimCtrl flagged for battle and an SDModel, adding
			// either component when absent.
			CharMecanimCtrl charMC = go.GetComponent<CharMecanimCtrl>();
			if(charMC == null) {
				charMC = go.AddComponent<CharMecanimCtrl>();
			}
			if(charMC != null && !charMC.isBattle) {
				charMC.isBattle = true;
			}
			SDModel sdm = go.GetComponent<SDModel>();
			if(sdm == null) {
				sdm = go.AddComponent<SDModel>();
			}
			sdm.Init(assetName, playerSide, cinfo, charaType, pinfo, cardLv);
			return sdm;
		}
		return null;
	}

	void _InitCharaMagicData(CharacterGO cgo, PersonalityInfo pinfo, int cardLv) {
		CharCtrl2 work = cgo.m_work;
		if(work == null)									{ return ; }
		BattleInfo2.Character param = work.param;
		if(param == null)									{ return ; }
		string name = work.m_uid.ToString("00") + " " + param.m_dispName;
		//
		if(pinfo != null) {
			ArrayList magiclist = new ArrayList();
			if(pinfo.m_normalMagic != null) {
				magiclist.Add(pinfo.m_normalMagic);
			}
			if(pinfo.m_specialMagic != null) {
				magiclist.Add(pinfo.m_specialMagic);
			}
			if(pinfo.m_synchroMagic != null) {
				magiclist.Add(pinfo.m_synchroMagic);
			}
			if(pinfo.m_partnerMagic != null) {
				magiclist.Add(pinfo.m_partnerMagic);
			}
			bool s_enb = false;
			bool r_enb = false;
			bool p_enb = false;
			ArrayList vallist = new ArrayList();
			ArrayList namelist = new ArrayList();
			foreach(PersonalityInfo.Magic personalMagic in magiclist) {
				string magicId = personalMagic.m_id;
				string magicAsset = personalMagic.m_seqAssetName;
				// Each of the special, synchro and partner flags is given to at most one entry,
				// and an entry carries only one flag, with priority special over synchro over
				// partner. If special and synchro share id X, the special entry takes isSpecial
				// and the synchro entry then takes isRelay.
				bool isSpeial = (pinfo.m_specialMagic != null && pinfo.m_specialMagic.m_id == personalMagic.m_id) && (!s_enb) ;
				bool isRelay = (pinfo.m_synchroMagic != null && pinfo.m_synchroMagic.m_id == personalMagic.m_id) && (!r_enb)  && (!isSpeial);
				bool isPartner = (pinfo.m_partnerMagic != null && pinfo.m_partnerMagic.m_id == personalMagic.m_id) && (!p_enb)  && (!isSpeial) && (!isRelay) ;
				if(isSpeial)
					s_enb = true ;
				if(isRelay)
					r_enb = true ;
				if(isPartner)
					p_enb = true ;
				float attackRatio = personalMagic.CalcAttackRatio(cardLv);
				// The effect object is found in the scene by its sequence asset name and renamed
				// with the uid and display name, so the same object isn't found twice. It is
				// parented to m_magicRoot, or to m_rootObj when that is absent.
				GameObject mobj = GameObject.Find(magicAsset);
				if(mobj != null) {
					mobj.name = name + " [" + mobj.name + "]";
					if(m_magicRoot != null) {
						mobj.transform.parent = m_magicRoot.transform;
					}else if(m_rootObj != null) {
						mobj.transform.parent = m_rootObj.transform;
					}
					mobj.transform.localPosition = Vector3.zero;
					MagicData mdata = mobj.GetComponent<MagicData>();
					if(mdata != null) {
						_InitMagicData(mdata, magicId, isSpeial, isRelay, isPartner, attackRatio);
						vallist.Add(mobj);
						namelist.Add(magicAsset);
					}
				}
			}
			// The arrays keep the collection order. When no magic object is found, work.m_magics
			// is left as it was.
			if(vallist.Count > 0) {
				work.m_magics = new MagicData[vallist.Count];
				cgo.m_magicName = new string[vallist.Count];
				cgo.m_magics = new GameObject[vallist.Count];
				for(int i=0 ; i<vallist.Count ; i++) {
					cgo.m_magicName[i] = (string)namelist[i];
					cgo.m_magics[i] = (GameObject)vallist[i];
					MagicData mdata = cgo.m_magics[i].GetComponent<MagicData>();
					work.m_magics[i] = mdata;
				}
			}
		}
	}

	CharacterGO _InitCharacterGO(BattleInfo2.Character ch) {
		CharacterGO cgo = null;
		// The SD model is nested under a fresh prefab instance. If the model can't be found, the
		// instance is destroyed and null is returned.
		GameObject go = GameObject.Instantiate(m_sdCharaPrefab);
		SDModel sdm = _InitSDModel(null, ch.assetName, ch.playerSide, ch.info, ch.m_charaType, ch.GetPersonality(string.Empty), ch.m_cardLv, go);
		if(sdm == null) {
			GameObject.Destroy(go);
		} else {
			go.transform.localPosition = new Vector3(0, -1000, 0);
			if(m_rootObj != null) {
				go.transform.parent = m_rootObj.transform;
			}
			CharCtrl2 cc = go.GetComponent<CharCtrl2>();
			if(cc != null) {
				// DestroyImmediate removes any existing CharCtrl2 at once, so the GetComponent
				// calls that follow see only the newly added one.
				UnityEngine.Object.DestroyImmediate(cc);
			}
			cc = go.AddComponent<CharCtrl2>();
			cc.param = ch;
			cc.m_cid = ch.m_id;
			// Uids come from the running m_uid_root counter and are written back to the source
			// data. With uid 5 the name starts "CH05".
			cc.m_uid = m_uid_root ++ ;
			ch.uid = cc.m_uid ;
			cc.name = "CH" + cc.m_uid.ToString("00") + " " + sdm.name;
			cc.m_playerSide = ch.playerSide;
			cgo = new CharacterGO();
			cgo.m_uid = cc.m_uid;
			cgo.m_memberType = ch.memberType;
			cgo.m_assetReqId = ch.m_assetReqId;
			cgo.m_work = cc;
			cgo.m_modelName = ch.assetName;
			cgo.m_model = sdm.gameObject;
			// The model is attached before the magic setup, which reads cgo.m_work and its param.
			cc.SetSDModel(sdm, cc.param.info.m_growType, true);
			_InitCharaMagicData(cgo, ch.GetPersonality(string.Empty) , ch.m_cardLv);
		}
		return cgo;
	}

	CharacterGO GetCharacterGO(int uid) {
		// Searches players first, then enemies; null slots left by failed character builds are
		// skipped.
		foreach(var go in m_playerGO) {
			if(go != null && go.m_uid == uid)	{ return go; }
		}
		foreach(var go in m_enemyGO) {
			if(go != null && go.m_uid == uid)	{ return go; }
		}
		return null;
	}

	protected void InitBG() {
		// Uses the scene object named BG_Top, moves it to the bg_0 layer and keeps the first Light
		// found under it.
		GameObject go = GameObject.Find("BG_Top");
		if(go != null) {
			m_bgTop = go;
			go.layer = LayerMask.NameToLayer("bg_0") ;
			m_bgLight = go.GetComponentInChildren<Light>();
		}
	}
	void _InitAssets() {
		if(b_load1st) {
			if(BattleInfo2.s_inst.m_bg != null && BattleInfo2.s_inst.m_bg.Length > 0) {
				InitBG();
			}
		}
		// Players are rebuilt only on the first load or for Multi decks, while enemies are rebuilt
		// on every call.
		if(b_load1st || BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi) {
			if(BattleInfo2.s_inst.m_player != null) {
				ArrayList wk = new ArrayList();
				foreach(var ch in BattleInfo2.s_inst.m_player) {
					CharacterGO cgo = _InitCharacterGO(ch);
					wk.Add(cgo);
				}
				// The friend is appended after the regular players, but only when it has an asset
				// name.
				if(BattleInfo2.s_inst.m_friend != null && !string.IsNullOrEmpty(BattleInfo2.s_inst.m_friend.assetName)) {
					CharacterGO cgo = _InitCharacterGO(BattleInfo2.s_inst.m_friend);
					wk.Add(cgo);
				}
				// A failed build leaves a null slot, so array indices still match the source order
				// and m_tid equals the index.
				m_playerGO = new CharacterGO[wk.Count];
				m_player = new CharCtrl2[wk.Count];
				for(int i=0 ; i<wk.Count ; i++) {
					var cgo = wk[i] as CharacterGO;
					if(cgo == null) 				{ continue ; }
					m_playerGO[i] = cgo ;
					CharCtrl2 cc = cgo.m_work;
					cc.m_tid = i;
					cc.m_ui = BattleUI2.s_inst.CreateCharaUI(cc.m_playerSide, cc.m_uid.ToString("00") + " " + cc.m_cid);
					// The member type sets the guest kind; any other member type means no guest.
					if(cgo.m_memberType == BattleInfo2.Character.MemberType.Guest_Friend) {
						cc.m_guest = CharCtrl2.GuestType.Friend;
					}else if(cgo.m_memberType == BattleInfo2.Character.MemberType.Guest_Passerby) {
						cc.m_guest = CharCtrl2.GuestType.Passerby;
					}else {
						cc.m_guest = CharCtrl2.GuestType.None;
					}
					m_player[i] = cc;
				}
			}
		}
		//--
		if(BattleInfo2.s_inst.m_enemy != null) {
			ArrayList wk = new ArrayList();
			foreach(var ch in BattleInfo2.s_inst.m_enemy) {
				CharacterGO cgo = _InitCharacterGO(ch);
				wk.Add(cgo);
			}
			// Enemies get the same index and UI setup as players, but no guest type.
			m_enemyGO = new CharacterGO[wk.Count];
			m_enemy = new CharCtrl2[wk.Count];
			for(int i=0 ; i<wk.Count ; i++) {
				if(wk[i] == null)						{ continue; }
				m_enemyGO[i] = (CharacterGO)wk[i] ;
				CharCtrl2 cc = m_enemyGO[i].m_work;
				cc.m_tid = i;
				cc.m_ui = BattleUI2.s_inst.CreateCharaUI(cc.m_playerSide, cc.m_uid.ToString("00") + " " + cc.m_cid);
				m_enemy[i] = cc;
			}
		}
	}
}
