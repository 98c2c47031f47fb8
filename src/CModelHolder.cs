/*
 * Caches full character models and SD models so that later requests reuse live instances instead
 * of downloading again. Callers queue commands with CmdEntry, and Update runs them in order. Load
 * commands run as coroutines, and Update holds back the rest of the queue until their callback
 * clears isExec. Full models are filed by instance in three dictionaries: deck, dicImoto and
 * dicOthers. Their downloaded assets are shared and reference-counted in modelDic, animDic and
 * BSDic. SD models are held per id in SDModelData, and callers poll CmdTag.fin to learn when their
 * command has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class CModelHolder : MonoBehaviour
{
	/// <summary>
	/// Update dispatches these: Load, LoadBtl and LoadWin run CmdLoad with mode 0, 1 and 2, and
	/// SDDestBtl runs CmdSDDest with mode 1. None matches no case, which is how CmdCancel turns a
	/// queued entry into a no-op.
	/// </summary>
	public enum Cmd
	{
		None = 0,
		Load,
		LoadBtl,
		LoadWin,
		Dest,
		Withdraw,
		UpdateDeckChara,
		SDLoad,
		SDPreload,
		SDDest,
		SDDestBtl,
		SDDestPool,
	};

	/// <summary>
	/// c counts the live instances built from obj, and DestChara destroys the asset once c drops to
	/// zero or below.
	/// </summary>
	public class ObjRef
	{
		public UnityEngine.Object	obj;
		public int					c;
	};

	public class ModelInfo
	{
		public GameObject	go;
		public bool			used;
	};

	/// <summary>
	/// The model, talkAnim and blendShape triple is the identity that every lookup compares. del
	/// marks an instance parked in lstDel or lstDelImoto and waiting for reuse or destruction.
	/// alias marks that the caller got an instance that is already in use.
	/// </summary>
	public class CharModelInfo : ModelInfo
	{
		public string		model;
		public string		talkAnim;
		public string		blendShape;
		public bool			del;
		public bool			alias;
	};

	/// <summary>
	/// CmdSDDest reads del to decide whether to destroy the shared SDModelData once no instance is
	/// handed out.
	/// </summary>
	public class SDModelInfo : ModelInfo
	{
		public string		sdmodel_id;
		public bool			del;
	};

	/// <summary>
	/// go is the pooled template object, and hs holds every object currently handed out, which can
	/// include go itself.
	/// </summary>
	public class SDModelData
	{
		public string		sdmodel_id;
		public GameObject	go;
		public HashSet<GameObject>	hs = new HashSet<GameObject>();
		/// <summary>
		/// Needs s_inst to be set by Awake, because the object is parked under its pool, inactive,
		/// and kept across scene loads.
		/// </summary>
		public SDModelData( string id, GameObject _go )
		{
			sdmodel_id = id;
			DontDestroyOnLoad(_go);
			_go.transform.parent = CModelHolder.s_inst.pool;
			_go.transform.localPosition = Vector3.zero;
			_go.transform.localRotation = Quaternion.Euler(Vector3.zero);
			_go.SetActive(false);
			go = _go;
		}
		/// <summary>
		/// Destroys only the template and empties hs; any clones still in hs are not destroyed
		/// here.
		/// </summary>
		public void Dest()
		{
			if (go != null) {
				GameObject.Destroy(go);
			}
			go = null;
			hs.Clear();
		}

		/// <summary>
		/// The first request gets the template itself; while any object is out, a request gets a
		/// clone. For example, the first call returns go with hs={go}, and a second call clones,
		/// giving hs={go, clone}. Each object handed out has its animator reset to standby with
		/// dead_fl false.
		/// </summary>
		public GameObject GetModel()
		{
			GameObject _go;
			if (hs.Count == 0) {
				_go = go;
			} else {
				_go = (GameObject)GameObject.Instantiate(go);
				DontDestroyOnLoad(_go);
				_go.transform.parent = CModelHolder.s_inst.pool;
				_go.transform.localPosition = Vector3.zero;
				_go.transform.localRotation = Quaternion.Euler(Vector3.zero);
			}
			_go.SetActive(true);
			Animator ac = _go.GetComponent<Animator>();
			if (ac!=null) {
				ac.SetBool("dead_fl",false);
				ac.SetTrigger("standby");
			}
			hs.Add(_go);
			BUtil.MoveToLayer(_go.transform,"char_sd");
			return _go;
		}
		/// <summary>
		/// Objects not in hs are ignored. If the template is returned while others are still out,
		/// go is repointed to a survivor before it is destroyed. So the last object returned is
		/// always the current template, and it is parked instead of destroyed.
		/// </summary>
		public void RetModel( GameObject _go )
		{
			if (!hs.Contains(_go)) {
				return;
			}
			hs.Remove(_go);

			if (hs.Count == 0) {
				_go.transform.parent = CModelHolder.s_inst.pool;
				_go.transform.localPosition = Vector3.zero;
				_go.transform.localRotation = Quaternion.Euler(Vector3.zero);
				_go.SetActive(false);
			} else {
				if (go==_go) {
					// The loop only picks an arbitrary remaining element of the set.
					foreach (GameObject other in hs) {
						this.go = other;
						break;
					}
				}
				GameObject.Destroy(_go);
			}


		}
	}

	/// <summary>
	/// CmdEntry returns this handle. fin turns true when the command completes, and destroy
	/// commands also null mi.
	/// </summary>
	public class CmdTag
	{
		public Cmd			cmd;
		public ModelInfo	mi;
		public bool			fin;
	};

	public static CModelHolder s_inst;

	Dictionary<string, ObjRef>			modelDic = new Dictionary<string, ObjRef>();
	Dictionary<string, ObjRef>			animDic = new Dictionary<string, ObjRef>();
	Dictionary<string, ObjRef>			BSDic = new Dictionary<string, ObjRef>();
	/// <summary>
	/// dicImoto holds at most one entry after any EntryImoto call, and older entries move to
	/// dicOthers. lstDel and lstDelImoto keep unused instances in order, and Reduce destroys them
	/// oldest first.
	/// </summary>
	Dictionary<GameObject, CharModelInfo>	dicDeck = new Dictionary<GameObject, CharModelInfo>();
	Dictionary<GameObject, CharModelInfo>	dicImoto = new Dictionary<GameObject, CharModelInfo>();
	Dictionary<GameObject, CharModelInfo>	dicOthers = new Dictionary<GameObject, CharModelInfo>();
	List<CharModelInfo>	lstDel = new List<CharModelInfo>();
	List<CharModelInfo>	lstDelImoto = new List<CharModelInfo>();
	/// <summary>
	/// dicSD_GO_ID maps each SD object handed out by GetModel back to its id, so it can be returned
	/// later.
	/// </summary>
	Dictionary<string, SDModelData>	dicSD_ID_SMD = new Dictionary<string, SDModelData>();
	Dictionary<GameObject, string>	dicSD_GO_ID = new Dictionary<GameObject, string>();

	Queue<CmdTag>		qCmd = new Queue<CmdTag>();

	public Transform pool;

	/// <summary>
	/// MatchImoto uses these two fields; SetWinCharID sets them.
	/// </summary>
	public string win_cid = "imoto";
	public string win_costype = string.Empty;

	/// <summary>
	/// Goes up when a new instance is filed in dicImoto or dicOthers and down when Reduce or
	/// CmdDest destroys one. Deck entries are not counted on load.
	/// </summary>
	public int charaCnt;

	void Awake()
	{
		s_inst = this;
		charaCnt = 0;
	}

	/// <summary>
	/// Adds a fresh object with CModelHolderODF after every level load.
	/// </summary>
	void OnLevelWasLoaded()
	{
		GameObject go = new GameObject("CModelHolderODF");
		CModelHolderODF odf = go.AddComponent<CModelHolderODF>();
	}

	

	/// <summary>
	/// The command runs on a later Update, never inside this call.
	/// </summary>
	public CmdTag CmdEntry(Cmd cmd, ModelInfo mi)
	{
		CmdTag cmdtag = new CmdTag();
		cmdtag.cmd = cmd;
		cmdtag.mi = mi;
		cmdtag.fin = false;
		qCmd.Enqueue(cmdtag);
		return cmdtag;
	}

	/// <summary>
	/// Works only while the tag is still queued. A cancelled command does nothing and never sets
	/// fin.
	/// </summary>
	public void CmdCancel(CmdTag tag)
	{
		tag.cmd = Cmd.None;
	}

	/// <summary>
	/// ph is 0 while draining the queue and 10 while waiting for an async command. isExec stays
	/// true until that command's callback runs.
	/// </summary>
	CmdTag curCmdTag;
	int ph;
	bool isExec;
	void Update()
	{
		switch (ph) {
		case 0:
			// Synchronous commands run back to back in one frame. The first async command stops
			// the draining, so loads never overlap and queue order holds.
			while (qCmd.Count>0) {
				curCmdTag = qCmd.Dequeue();
				switch (curCmdTag.cmd) {
				case Cmd.Load:
					CmdLoad();
					break;
				case Cmd.LoadBtl:
					CmdLoad(1);
					break;
				case Cmd.LoadWin:
					CmdLoad(2);
					break;
				case Cmd.Dest:
					CmdDest();
					break;
				case Cmd.Withdraw:
					CmdWithdraw();
					break;
				case Cmd.UpdateDeckChara:
					CmdUpdateDeckChara();
					break;
				case Cmd.SDLoad:
					CmdSDLoad();
					break;
				case Cmd.SDPreload:
					CmdSDPreload();
					break;
				case Cmd.SDDest:
					CmdSDDest();
					break;
				case Cmd.SDDestBtl:
					CmdSDDest(1);
					break;
				case Cmd.SDDestPool:
					CmdSDDestPool();
					break;
				}
				if (isExec) {
					ph = 10;
					break;
				}
			}
			break;
		case 10:
			if (!isExec) {
				ph = 0;
			}
			break;
		}
	}

	void CmdLoad(int mode = 0)
	{
		isExec = true;
		StartCoroutine(LoadChara(curCmdTag,mode, ()=>{
			isExec = false;
		}));
	}

	/// <summary>
	/// Looks for a matching instance in this order: deck (skipped in win mode), dicImoto,
	/// dicOthers, and only then builds a new one. In battle mode (1) a busy instance can be shared
	/// as an alias. In normal mode a busy deck or imoto match sets others_fl, so the new copy is
	/// filed in dicOthers.
	/// </summary>
	public IEnumerator LoadChara(CmdTag cmdtag, int mode, System.Action act)
	{
		bool btlfl = mode==1 ? true : false;
		bool winfl = mode==2 ? true : false;
		bool others_fl = false;

		CharModelInfo cmi;
		if (!winfl) {
			// FindChara returns the first match whether or not it is in use, so used is tested
			// next.
			cmi = FindChara(dicDeck, cmdtag.mi as CharModelInfo);
			if (cmi != null) {
				if (!cmi.used) {
					cmi.used = true;
					cmdtag.mi.go = cmi.go;
					cmdtag.mi.used = true;

					cmi.go.SetActive(true);

					CADSetlist cadset = cmi.go.GetComponent<CADSetlist>();
					if (cadset!=null) {
						cadset.Set(string.Empty);
					}
					cmi.go.GetComponent<CharMecanimCtrl_c>().Reset();
					FacialEvent fe = cmi.go.GetComponent<FacialEvent>();
					if (fe!=null) {
						fe.Reset();
					}

					cmdtag.fin = true;
					act();
					yield break;
				} else {
					if (!btlfl) {
						others_fl = true;
					} else {
						cmdtag.mi.go = cmi.go;
						cmdtag.mi.used = true;
						(cmdtag.mi as CharModelInfo).alias = true;
						cmdtag.fin = true;
						act();
						yield break;
					}
				}
			}
		}

		cmi = FindCharaNoWinC(cmdtag.mi as CharModelInfo);
		if (cmi != null) {
			if (!cmi.used) {
				cmi.used = true;
				if (cmi.del) {
					cmi.del = false;
					lstDelImoto.Remove(cmi);
					
				}
				cmdtag.mi.go = cmi.go;
				cmdtag.mi.used = true;
				(cmdtag.mi as CharModelInfo).del = false;

				cmi.go.SetActive(true);
					
				CADSetlist cadset = cmi.go.GetComponent<CADSetlist>();
				if (cadset!=null) {
					cadset.Set(string.Empty);
				}
				cmi.go.GetComponent<CharMecanimCtrl_c>().Reset();
				cmi.go.SendMessage("FacialShape", FacialEvent.BASE,SendMessageOptions.DontRequireReceiver);
					
				cmdtag.fin = true;
				act();
				yield break;
			} else {
				if (!btlfl) {
					others_fl = true;
				}
			}
		}

		cmi = FindChara(dicOthers, cmdtag.mi as CharModelInfo);
		if (cmi != null) {
			if (!cmi.used) {
				cmi.used = true;
				if (cmi.del) {
					cmi.del = false;
					lstDel.Remove(cmi);
					
				}
				cmdtag.mi.go = cmi.go;
				cmdtag.mi.used = true;
				(cmdtag.mi as CharModelInfo).del = false;

				cmi.go.SetActive(true);
					
				CADSetlist cadset = cmi.go.GetComponent<CADSetlist>();
				if (cadset!=null) {
					cadset.Set(string.Empty);
				}
				cmi.go.GetComponent<CharMecanimCtrl_c>().Reset();
				cmi.go.SendMessage("FacialShape", FacialEvent.BASE,SendMessageOptions.DontRequireReceiver);
					
				cmdtag.fin = true;

				// A reused instance taken in win mode moves into dicImoto, and EntryImoto pushes
				// the previous imoto entry into dicOthers.
				if (winfl) {
					dicOthers.Remove(cmi.go);
					EntryImoto(cmdtag.mi.go, cmdtag.mi as CharModelInfo);
				}

				act();
				yield break;
			}
			else {
				if (btlfl) {
					cmdtag.mi.go = cmi.go;
					cmdtag.mi.used = true;
					(cmdtag.mi as CharModelInfo).alias = true;

					cmdtag.fin = true;
					act();
					yield break;
				}
			}
		}
		// Before building a new instance, this clears flagged deck entries and trims parked
		// instances until at most 7 distinct models are cached.
		Reduce(7);

		yield return StartCoroutine(InstChara(cmdtag.mi as CharModelInfo));
		// InstChara leaves go null when the model download failed, and nothing is filed then.
		if (cmdtag.mi.go==null) {
			cmdtag.fin = true;
			act();
			yield break;
		}

		if (!ParamWatcher.IsOK()) {
			others_fl = true;
		}

		if (!others_fl) {
			// Filing order: the imoto slot if the model matches the win character or this is win
			// mode. Otherwise the deck if it matches a non-support deck member, after first
			// loading that member's SD model if it is missing. Otherwise dicOthers.
			if (MatchImoto(cmdtag.mi as CharModelInfo) || winfl) {
				EntryImoto(cmdtag.mi.go, cmdtag.mi as CharModelInfo);
				charaCnt++;
			} else {
				string persona_id = SearchDeck(cmdtag.mi as CharModelInfo);
				if (!string.IsNullOrEmpty(persona_id)) {
					MstCostume mc = ParamWatcher.GetCostumeSetFromPersonalID(persona_id);
					if (mc != null) {
						string sdmodel_id = mc.sdmodel_id;
						if (!dicSD_ID_SMD.ContainsKey(sdmodel_id)) {
							yield return StartCoroutine(LoadSDChara_S0(sdmodel_id));
						}
					}
					dicDeck.Add(cmdtag.mi.go, cmdtag.mi as CharModelInfo);
				}
				else {
					others_fl = true;
				}
			}
		}

		if (others_fl) {
			dicOthers.Add(cmdtag.mi.go, cmdtag.mi as CharModelInfo);
			charaCnt++;
		}

		cmdtag.fin = true;
		act();
	}

	/// <summary>
	/// Keeps dicImoto to a single entry: earlier entries and their pending-delete records are moved
	/// to dicOthers and lstDel, not destroyed.
	/// </summary>
	void EntryImoto(GameObject go, CharModelInfo cmi)
	{
		foreach (var kvp in dicImoto) {
			dicOthers.Add(kvp.Key, kvp.Value);
		}
		foreach (var _cmi in lstDelImoto) {
			lstDel.Add(_cmi);
		}
		dicImoto.Clear();
		lstDelImoto.Clear();
		dicImoto.Add(go, cmi);
	}

	CharModelInfo FindChara(Dictionary<GameObject, CharModelInfo> dic, CharModelInfo cmi)
	{
		foreach (var kvp in dic) {
			if (kvp.Value.model == cmi.model
			&&  kvp.Value.talkAnim == cmi.talkAnim
			&&  kvp.Value.blendShape == cmi.blendShape) {
				return kvp.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Prefers an unused match. An unused entry named winChar is renamed to the model and returned,
	/// while a used winChar is skipped. If only used non-winChar matches exist, the last one found
	/// is returned, so callers must check used.
	/// </summary>
	CharModelInfo FindCharaNoWinC(CharModelInfo cmi)
	{
		CharModelInfo ret = null;
		foreach (var kvp in dicImoto) {
			if (kvp.Value.model == cmi.model
			&&  kvp.Value.talkAnim == cmi.talkAnim
			&&  kvp.Value.blendShape == cmi.blendShape) {
				if (kvp.Value.go.name == "winChar") {
					if (kvp.Value.used) {
						continue;
					}
					kvp.Value.go.name = cmi.model;
				}
				else {
					if (kvp.Value.used) {
						ret = kvp.Value;
						continue;
					}
				}
				return kvp.Value;
			}
		}
		return ret;
	}

	public bool IsExist(CharModelInfo cmi)
	{
		if (FindChara(dicDeck, cmi)!=null) {
			return true;
		}
		if (FindChara(dicImoto, cmi)!=null) {
			return true;
		}
		if (FindChara(dicOthers, cmi)!=null) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Downloads each missing asset once and caches it. A failed model download ends the coroutine
	/// with cmi.go still null. Failed animator downloads are not cached and are simply not applied.
	/// Each count is raised once per instance built, to match the decrements in DestChara.
	/// </summary>
	IEnumerator InstChara(CharModelInfo cmi)
	{
		ObjRef objr0 = null;
		if (!string.IsNullOrEmpty(cmi.model)) {
			if (!modelDic.TryGetValue(cmi.model, out objr0)) {
				objr0 = new ObjRef();
				yield return StartCoroutine(Download<GameObject>(cmi.model, (obj)=>{
					objr0.obj = obj;
					objr0.c = 0;
				}));
				if (objr0.obj==null) {
					yield break;
				}
				modelDic.Add(cmi.model, objr0);
			}
		}

		ObjRef objr1 = null;
		if (!string.IsNullOrEmpty(cmi.talkAnim)) {
			if (!animDic.TryGetValue(cmi.talkAnim, out objr1)) {
				objr1 = new ObjRef();
				yield return StartCoroutine(Download<RuntimeAnimatorController>(cmi.talkAnim, (obj)=>{
					objr1.obj = obj;
					objr1.c = 0;
				}));
				if (objr1.obj!=null) {
					animDic.Add(cmi.talkAnim, objr1);
				}
			}
		}

		ObjRef objr2 = null;
		if (!string.IsNullOrEmpty(cmi.blendShape)) {
			if (!BSDic.TryGetValue(cmi.blendShape, out objr2)) {
				objr2 = new ObjRef();
				yield return StartCoroutine(Download<RuntimeAnimatorController>(cmi.blendShape, (obj)=>{
					objr2.obj = obj;
					objr2.c = 0;
				}));
				if (objr2.obj!=null) {
					BSDic.Add(cmi.blendShape, objr2);
				}
			}
		}


		objr0.c++;
		GameObject go = (GameObject)GameObject.Instantiate(objr0.obj);
		GameObject.DontDestroyOnLoad(go);
		go.transform.parent = pool;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.Euler(Vector3.zero);
		go.tag = "CharaRoot";
		if (objr2!=null && objr2.obj!=null) {
			objr2.c++;
			FacialEvent fe = go.GetComponent<FacialEvent>();
			if (fe!=null && fe.meca!=null) {
				fe.meca.runtimeAnimatorController = objr2.obj as RuntimeAnimatorController;
			}
		}
		// Instances held here are driven by CharMecanimCtrl_c, and Reset is called on it when they
		// are reused or parked.
		go.GetComponent<CharMecanimCtrl>().enabled = false;
		go.GetComponent<CharMecanimCtrl_c>().enabled = true;

		if (objr1!=null && objr1.obj!=null) {
			objr1.c++;
			go.GetComponent<Animator>().runtimeAnimatorController = objr1.obj as RuntimeAnimatorController;
		}

		CADSetlist cadset = go.GetComponent<CADSetlist>();
		if (cadset!=null) {
			cadset.Set(string.Empty);
		}
		go.SendMessage("FacialShape", FacialEvent.BASE,SendMessageOptions.DontRequireReceiver);

		cmi.go = go;
		cmi.used = true;
	}

	/// <summary>
	/// Polls every frame until AssetBundleMan calls back. func receives null when no container came
	/// back, and the load request is unloaded before func is called.
	/// </summary>
	IEnumerator Download<T>(string fn, System.Action<UnityEngine.Object> func) where T: UnityEngine.Object
	{
		UnityEngine.Object obj = null;
		bool end = false;
		AssetBundleContainer ac = null;
		string ldReqId = AssetBundleMan.s_inst.Load(fn, (AssetBundleContainer p)=>{
			ac = p;
			end = true;
		}, 0);
		while (!end) {
			yield return null;
		}
		if (ac!=null) {
			yield return ac.LoadAsset<T>(fn);
			obj = ac.AssetObj;
		}
		AssetBundleMan.s_inst.Unload(ldReqId);
		if (func!=null) {
			func(obj);
		}
	}

	bool MatchImoto(CharModelInfo cmi)
	{
		string mo, at, bs, a, b;
		ParamWatcher.GetCosModelName(win_cid, win_costype, out mo, out a, out at, out bs, out b);
		if ((cmi.model == mo)
		&&  (cmi.talkAnim == at)
		&&  (cmi.blendShape == bs)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Skips support members, where is_support is nonzero, and returns the persona id of the first
	/// member with the same model triple, or null.
	/// </summary>
	string SearchDeck(CharModelInfo cmi)
	{
		Boomlagoon.JSON.JSONArray charas;
		if (ParamWatcher.player["deck"].Obj.TryGetArray("charas", out charas)) {
			foreach (Boomlagoon.JSON.JSONValue jcd in charas) {
				if (jcd.Obj["is_support"].Number != 0) {
					continue;
				}
				string model, talk_anim, blendshape, c, d;
				string per_id = BoosterDeck.GetCostumePersonaIDFromCharaData(jcd.Obj);
				ParamWatcher.GetModelNameFromPersonalID(per_id, out model, out c, out talk_anim, out blendshape, out d);
				if ((cmi.model==model) && (cmi.talkAnim==talk_anim) && (cmi.blendShape==blendshape)) {
					return per_id;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Flagged deck keys are gathered into a list first because a Dictionary can't be changed while
	/// it is enumerated. The loop destroys parked instances, from lstDel before lstDelImoto, until
	/// modelDic has at most max models or both lists are empty. For example, with 9 cached models
	/// and each parked instance the sole user of its model, two destructions reach 7.
	/// </summary>
	public void Reduce(int max)
	{
		CharModelInfo cmi;
		List<GameObject> lst = new List<GameObject>();
		foreach (var kvp in dicDeck) {
			if (kvp.Value.del) {
				lst.Add(kvp.Key);
			}
		}

		for (int i=0; i<lst.Count; i++) {
			if (dicDeck.TryGetValue(lst[i], out cmi)) {
				dicDeck.Remove(lst[i]);
				DestChara(cmi);
			}
		}
		lst.Clear();

		while (modelDic.Count > max) {
			if (lstDel.Count > 0) {
				cmi = lstDel[0];
				lstDel.RemoveAt(0);
				dicOthers.Remove(cmi.go);
				DestChara(cmi);
				charaCnt--;
			} else if (lstDelImoto.Count > 0) {
				cmi = lstDelImoto[0];
				lstDelImoto.RemoveAt(0);
				dicImoto.Remove(cmi.go);
				DestChara(cmi);
				charaCnt--;
			} else break;
		}
	}

	/// <summary>
	/// Deck instances are only parked. An imoto or other instance that is not yet pending is
	/// destroyed outright when its model count is above a limit: above 2 for imoto, above 1 for
	/// others. Otherwise it is parked and queued for reuse, so a count of 2 in dicOthers destroys
	/// and 1 keeps. The modelDic indexer throws if the model is no longer cached.
	/// </summary>
	void CmdDest()
	{
		CharModelInfo cmi;
		if (dicDeck.TryGetValue(curCmdTag.mi.go, out cmi)) {
			SetActive(cmi, false);
		} else if (dicImoto.TryGetValue(curCmdTag.mi.go, out cmi)) {
			if (!lstDelImoto.Contains(cmi)) {
				if (modelDic[(curCmdTag.mi as CharModelInfo).model].c > 2) {
					dicImoto.Remove(curCmdTag.mi.go);
					DestChara(cmi);
					charaCnt--;
				}
				else {
					SetActive(cmi, false);
					cmi.del = true;
					lstDelImoto.Add(cmi);
				}
			}
			else {
				SetActive(cmi, false);
			}
		} else if (dicOthers.TryGetValue(curCmdTag.mi.go, out cmi)) {
			if (!lstDel.Contains(cmi)) {
				if (modelDic[(curCmdTag.mi as CharModelInfo).model].c > 1) {
					dicOthers.Remove(curCmdTag.mi.go);
					DestChara(cmi);
					charaCnt--;
				}
				else {
					SetActive(cmi, false);
					cmi.del = true;
					lstDel.Add(cmi);
				}
			}
			else {
				SetActive(cmi, false);
			}
		}
		curCmdTag.mi = null;	// 削除したキャラへのリファレンスを残したままだと後でリファレンス落ちすることがあるため
		curCmdTag.fin = true;
	}

	/// <summary>
	/// Releases one reference on each asset, and at zero destroys it with DestroyImmediate, asset
	/// destruction allowed, and drops it from the cache. The fields are nulled so this info can no
	/// longer match any lookup.
	/// </summary>
	void DestChara(CharModelInfo cmi)
	{
		GameObject.Destroy(cmi.go);
		ObjRef objref;
		if (modelDic.TryGetValue(cmi.model, out objref)) {
			objref.c--;
			if (objref.c <= 0) {
				UnityEngine.Object.DestroyImmediate(objref.obj, true);
				modelDic.Remove(cmi.model);
			}
		}
		if (!string.IsNullOrEmpty(cmi.talkAnim)) {
			if (animDic.TryGetValue(cmi.talkAnim, out objref)) {
				objref.c--;
				if (objref.c <= 0) {
					UnityEngine.Object.DestroyImmediate(objref.obj, true);
					animDic.Remove(cmi.talkAnim);
				}
			}
		}
		if (!string.IsNullOrEmpty(cmi.blendShape)) {
			if (BSDic.TryGetValue(cmi.blendShape, out objref)) {
				objref.c--;
				if (objref.c <= 0) {
					UnityEngine.Object.DestroyImmediate(objref.obj, true);
					BSDic.Remove(cmi.blendShape);
				}
			}
		}
		cmi.go = null;
		cmi.model = null;
		cmi.talkAnim = null;
		cmi.blendShape= null;
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Runs synchronously: trims to 8 models, parks every instance except those named winChar or
	/// loadChar, then returns all SD objects through ReduceSD.
	/// </summary>
	void CmdWithdraw()
	{
		Reduce(8);
		foreach (var kvp in dicDeck) {
			SetActive(kvp.Value, false);
		}
		foreach (var kvp in dicImoto) {
			if (kvp.Value.go.name == "winChar") {
				continue;
			}
			SetActive(kvp.Value, false);
		}
		foreach (var kvp in dicOthers) {
			if (kvp.Value.go.name == "winChar") {
				continue;
			}
			else if (kvp.Value.go.name == "loadChar") {
				continue;
			}
			SetActive(kvp.Value, false);
		}

		ReduceSD();

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Every handed-out SD object is returned first, so RetModel can leave only the templates. Then
	/// SD data whose id is not in the current deck is destroyed. The ids are copied to a list
	/// because entries are removed during that pass.
	/// </summary>
	public void ReduceSD()
	{
		foreach (var kvp in dicSD_GO_ID) {
			SDModelData smd;
			if (dicSD_ID_SMD.TryGetValue(kvp.Value, out smd)) {
				smd.RetModel(kvp.Key);
			}
		}
		dicSD_GO_ID.Clear();
		List<string> lstDestID = new List<string>();
		foreach (var kvp in dicSD_ID_SMD) {
			lstDestID.Add(kvp.Key);
		}
		foreach (var id in lstDestID) {
			if (!IsSDModelIDInDeck(id)) {
				SDModelData smd = dicSD_ID_SMD[id];
				dicSD_ID_SMD.Remove(id);
				smd.Dest();
			}
		}
		lstDestID.Clear();
	}

	/// <summary>
	/// Unlike SearchDeck, this includes support members. It falls back to mst_persona_id when no
	/// costume persona id is found.
	/// </summary>
	bool IsSDModelIDInDeck(string id)
	{
		Boomlagoon.JSON.JSONArray charas;
		if (ParamWatcher.player["deck"].Obj.TryGetArray("charas", out charas)) {
			foreach (Boomlagoon.JSON.JSONValue jcd in charas) {
				string per_id = BoosterDeck.GetCostumePersonaIDFromCharaData(jcd.Obj);
				MstCostume mc;
				if (!string.IsNullOrEmpty(per_id)) {
					mc = ParamWatcher.GetCostumeSetFromPersonalID(per_id);
				}
				else {	// Fallback
					mc = ParamWatcher.GetCostumeSetFromPersonalID(jcd.Obj.GetString("mst_persona_id"));
				}
				if (id == mc.sdmodel_id) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Deck entries that no longer match a deck member move to dicOthers, flagged del. They are
	/// inserted at the front of lstDel so Reduce destroys them before older parked instances.
	/// </summary>
	void CmdUpdateDeckChara()
	{
		List<GameObject> lstGo = new List<GameObject>();
		foreach (var kvp in dicDeck) {
			if (string.IsNullOrEmpty(SearchDeck(kvp.Value))) {
				lstGo.Add(kvp.Key);
			}
		}
		for (int i=0; i<lstGo.Count; i++) {
			CharModelInfo cmi;
			if (dicDeck.TryGetValue(lstGo[i], out cmi)) {
				cmi.del = true;
				dicDeck.Remove(lstGo[i]);
				dicOthers.Add(cmi.go, cmi);
				lstDel.Insert(0, cmi);
			}
		}

		lstGo.Clear();

		curCmdTag.fin = true;
	}

	/// <summary>
	/// A GameObject that none of the three dictionaries knows is ignored.
	/// </summary>
	public void SetActive(GameObject go, bool fl)
	{
		CharModelInfo cmi;
		if (dicDeck.TryGetValue(go, out cmi)) {
			SetActive(cmi, fl);
		} else if (dicImoto.TryGetValue(go, out cmi)) {
			SetActive(cmi, fl);
		} else if (dicOthers.TryGetValue(go, out cmi)) {
			SetActive(cmi, fl);
		}
	}

	/// <summary>
	/// With true, toggling off then on makes Unity run the disable and enable callbacks again. With
	/// false, the instance is reset, tinted white, parked under pool and deactivated.
	/// </summary>
	void SetActive(CharModelInfo cmi, bool fl)
	{
		if (fl) {
			cmi.used = true;
			cmi.go.SetActive(false);
			cmi.go.SetActive(true);
		} else {
			cmi.used = false;
			cmi.go.transform.parent = pool;
			cmi.go.transform.localPosition = Vector3.zero;
			cmi.go.transform.localRotation = Quaternion.Euler(Vector3.zero);
			cmi.go.GetComponent<CharMecanimCtrl_c>().Reset();
			CharaColor cc = cmi.go.GetComponent<CharaColor>();
			if (cc != null) {
				cc.CharaColor_Set("255 255 255");	// RGB(255,255,255)
			}
			cmi.go.SetActive(false);
		}
	}

	void CmdSDLoad()
	{
		isExec = true;
		StartCoroutine(LoadSDChara(curCmdTag, ()=>{
			isExec = false;
		}));
	}

	/// <summary>
	/// On a failed download smi.go is left null. Otherwise each call gets its own object from
	/// GetModel, recorded so CmdSDDest or ReduceSD can return it.
	/// </summary>
	public IEnumerator LoadSDChara(CmdTag cmdtag, System.Action act)
	{
		SDModelInfo smi = cmdtag.mi as SDModelInfo;

		SDModelData smd;
		if (!dicSD_ID_SMD.TryGetValue(smi.sdmodel_id, out smd)) {
			yield return StartCoroutine(LoadSDChara_S0(smi.sdmodel_id));
			if (!dicSD_ID_SMD.TryGetValue(smi.sdmodel_id, out smd)) {
				smi.go = null;
				cmdtag.fin = true;
				act();
				yield break;
			}
		}
		smi.go = smd.GetModel();
		dicSD_GO_ID.Add(smi.go, smi.sdmodel_id);

		cmdtag.fin = true;
		act();
	}

	/// <summary>
	/// The downloaded prefab is destroyed right after being instantiated, so the instance alone
	/// serves as the template. Callers check dicSD_ID_SMD first, because Add throws on a duplicate
	/// id.
	/// </summary>
	public IEnumerator LoadSDChara_S0(string sdmodel_id)
	{
		UnityEngine.Object obj = null;
		yield return StartCoroutine(Download<GameObject>(sdmodel_id, (_obj)=>{
			obj = _obj;
		}));
		if (obj==null) {
			yield break;
		}
		GameObject go = (GameObject)GameObject.Instantiate(obj);
		UnityEngine.Object.DestroyImmediate(obj, true);

		SDModelData smd = new SDModelData(sdmodel_id, go);
		dicSD_ID_SMD.Add(sdmodel_id, smd);
	}

	void CmdSDPreload()
	{
		isExec = true;
		StartCoroutine(PreloadSDChara(curCmdTag, ()=>{
			isExec = false;
		}));
	}

	/// <summary>
	/// Loads the template without handing out an object, so a later SDLoad needs no download.
	/// </summary>
	public IEnumerator PreloadSDChara(CmdTag cmdtag, System.Action act)
	{
		SDModelInfo smi = cmdtag.mi as SDModelInfo;
		
		SDModelData smd;
		if (!dicSD_ID_SMD.TryGetValue(smi.sdmodel_id, out smd)) {
			yield return StartCoroutine(LoadSDChara_S0(smi.sdmodel_id));
		}

		cmdtag.fin = true;
		act();
	}

	/// <summary>
	/// Returns the object, then destroys the shared data only if nothing else is out, smi.del is
	/// set, and either the id is no longer in the deck or this is battle mode 1.
	/// </summary>
	void CmdSDDest(int mode=0)
	{
		SDModelInfo smi = curCmdTag.mi as SDModelInfo;
		string id;
		if (dicSD_GO_ID.TryGetValue(curCmdTag.mi.go, out id)) {
			dicSD_GO_ID.Remove(curCmdTag.mi.go);
			SDModelData smd;
			if (dicSD_ID_SMD.TryGetValue(id, out smd)) {
				smd.RetModel(curCmdTag.mi.go);
				if ((smd.hs.Count == 0) && smi.del) {
					if (!IsSDModelIDInDeck(id) || mode==1) {
						dicSD_ID_SMD.Remove(id);
						smd.Dest();
					}
				}
			}
		}

		curCmdTag.mi = null;	// 削除したキャラへのリファレンスを残したままだと後でリファレンス落ちすることがあるため
		curCmdTag.fin = true;
	}

	/// <summary>
	/// Destroys the shared data even if objects are still out, dropping their GameObject-to-id
	/// records so ReduceSD and CmdSDDest skip them.
	/// </summary>
	void CmdSDDestPool()
	{
		SDModelInfo smi = curCmdTag.mi as SDModelInfo;
		SDModelData smd;
		if (!dicSD_ID_SMD.TryGetValue(smi.sdmodel_id, out smd)) {
			curCmdTag.fin = true;
			return;
		}
		dicSD_ID_SMD.Remove(smi.sdmodel_id);
		foreach (var go in smd.hs) {
			if (dicSD_GO_ID.ContainsKey(go)) {
				dicSD_GO_ID.Remove(go);
			}
		}
		smd.Dest();
		curCmdTag.fin = true;
	}

	public bool IsExistSD(string sdmodel_id)
	{
		return dicSD_ID_SMD.ContainsKey(sdmodel_id);
	}

	/// <summary>
	/// Parks everything without destroying it. SD objects stay recorded in dicSD_GO_ID and in their
	/// hs sets.
	/// </summary>
	public void Collect()
	{
		foreach (var kvp in dicDeck) {
			SetActive(kvp.Value, false);
		}
		foreach (var kvp in dicImoto) {
			SetActive(kvp.Value, false);
		}
		foreach (var kvp in dicOthers) {
			SetActive(kvp.Value, false);
		}
		foreach (var kvp in dicSD_GO_ID) {
			kvp.Key.transform.parent = pool;
			kvp.Key.SetActive(false);
		}
	}

	public void SetWinCharID(string _cid, string _costype="")
	{
		win_cid = _cid;
		win_costype = _costype;
	}

}
