/*
 * Runs the gacha screen's scripted presentation on top of the ADV command interpreter it inherits.
 * Init registers gacha commands in cmdDic through SetCmdSet, then preloads character models and
 * cut-in sequences; isInitOk is set and the caller's callback runs once loading ends. The *Script
 * methods store endAct and either queue a local "end" script or send a JsCall message; the "end"
 * command later runs endAct once. Command handlers that must wait install ADVCore.waitFunc, which
 * returns true while the effect is still running, and then return false. PlayCutIn and Update step
 * a cut-in through phases held in ph.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Boomlagoon.JSON;

[Serializable]
public class ADVGacha : ADVCmds
{
	public Transform	charInstPos;			//キャラクターインスタンス作成位置

	/// <summary>
	/// Set true only at the end of InitCor0 or InitCor1 after every load; the early exits in
	/// InitCor0 (null json or no "gachas" array) call back without setting it.
	/// </summary>
	public bool			isInitOk;

	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy only if it still points to this instance.
	/// </summary>
	public static ADVGacha	s_inst = null;

	/// <summary>
	/// seq_name and chara_id name the cut-in Update plays; they are set by the string Init overload
	/// or copied from an scDic entry in PlayCutIn.
	/// </summary>
	private string	seq_name;
	private string	chara_id;

	public JSONObject	gachas_json;
	public JSONObject	gacha_json;

	/// <summary>
	/// Stored by every *Script method and run at most once by CmdFunc_End, which then clears it.
	/// </summary>
	private System.Action	endAct;

	public GachaSheet	gscom;				//ガチャシートスクリプト
	public GameObject	gsdb;				//ガチャシートダブッタガード

	/// <summary>
	/// Nothing in this class sets isChangeAct true; the wait from CmdFunc_DispChangeButton polls
	/// it, resets it, and reports isChangePress as "result".
	/// </summary>
	public bool		isChangeAct;			//シートチェンジアクション終了
	public bool		isChangePress;			//シートチェンジ

	public TweenCtrl	gsbcom;				//ガチャシートバックTweenCtrl

	public TweenCtrl	cardList;			//カード一覧
	public TweenCtrl	cardResult;			//結果カード一人

	/// <summary>
	/// Keyed by sequence name, including the "no"/"sr" suffix in NOSR mode; OnDestroy unregisters
	/// and destroys every sequence held here.
	/// </summary>
	public Dictionary<string,CASequence>	seqDic  = new Dictionary<string, CASequence>();
	/// <summary>
	/// Maps a gacha key (mst_gacha_id, plus "no"/"sr" in NOSR mode) to {sequence name, chara id},
	/// which PlayCutIn reads.
	/// </summary>
	public Dictionary<string,string[]>		scDic = new Dictionary<string, string[]>();

	/// <summary>
	/// A castDic key also present here is not sent to CModelHolder Dest on deletion; OnDestroy
	/// releases the entries held here instead.
	/// </summary>
	private Dictionary<string,CModelHolder.CharModelInfo> diccmi  = new Dictionary<string, CModelHolder.CharModelInfo>();

	/// <summary>
	/// Cut-in phase: 0 idle, 10 loading the character, 11 start the sequence, 12 wait for it to
	/// end, 13 run cbAct and return to 0.
	/// </summary>
	private int		ph;
	private System.Action	cbAct;

	/// <summary>
	/// Remembered by the gacha-id PlayCutIn and sent as "gacha_id" in StartGachaScript's gachas_end
	/// message.
	/// </summary>
	private string	gacha_id;

	/// <summary>
	/// Only the parameterless-id PlayCutIn changes this, so the gacha-id overload reuses whatever
	/// value was last set.
	/// </summary>
	private bool	delfl	= true;

	protected override void OnDestroy()
	{
		if (s_inst == this) {
			s_inst = null;
		}

		// Runs before the diccmi loop, so a character listed in both maps gets Dest once, from
		// that loop.
		DelCharaAll2();

		foreach ( KeyValuePair<string,CModelHolder.CharModelInfo> kvp in diccmi ) {
			CModelHolder.s_inst.CmdEntry( CModelHolder.Cmd.Dest, kvp.Value );
		}
		diccmi.Clear();

		charInstPos		= null;
		endAct			= null;

		textWinTwCtrl	= null;
		guideLabel		= null;
		guideIcon		= null;
		guideIconCam	= null;
		guideWinTwCtrl	= null;

		if (gachas_json != null) {
			gachas_json.Clear();
			gachas_json = null;
		}

		if (gacha_json != null) {
			gacha_json.Clear();
			gacha_json = null;
		}

		// Each sequence is taken out of the effect and PRIDELOR registries before its object is
		// destroyed.
		foreach ( KeyValuePair<string,CASequence> kvp in seqDic ) {
			CASequence.RemoveEffect(kvp.Value);
			CASequence.UnregisterPRIDELOR(kvp.Value);
			DestroyImmediate(kvp.Value.gameObject, true);
		}
		seqDic.Clear();
		seqDic	= null;
		scDic.Clear();
		scDic	= null;

		seq_name	= null;
		chara_id	= null;

		// Base cleanup runs last, after the derived maps and references are released.
		base.OnDestroy();
	}

	public override void Awake()
	{
		// base.Awake runs first; the text windows are then pointed at labelTextArea using its
		// current color and font size.
		base.Awake();

		s_inst	= this;

		textFuncWin.area		= labelTextArea;
		textFuncWin.textCol		= labelTextArea.color;
		textFuncWin.textSize	= labelTextArea.fontSize;
		textDispWin.area		= labelTextArea;
	}

	/*	/ コマンドとセット	/	*/
	public void SetCmdSet()
	{
		// The curSet guard makes repeat calls return early, so the Add calls below, which throw on
		// an existing key, run only when curSet changes.
		string cn	= GetType().Name;
		if (curSet == cn) {
			return;
		}
		curSet	= GetType().Name;

		SetDefaultCmdSet();

		// Remove ignores missing keys, so these five handlers are replaced whether or not the
		// default set defined them.
		cmdDic.Remove("fadein");
		cmdDic.Remove("fadeout");
		cmdDic.Remove("camera");
		cmdDic.Remove("delchar");
		cmdDic.Remove("deleteAllChara");

		// Fade commands map to CmdFunc_Dummy, so script fades do nothing in this scene.
		cmdDic.Add("fadein", new CmdFunc(CmdFunc_Dummy));
		cmdDic.Add("fadeout", new CmdFunc(CmdFunc_Dummy));
		cmdDic.Add("camera", new CmdFunc(CmdFunc_Camera2));
		cmdDic.Add("delchar", new CmdFunc(CmdFunc_DelChar2));
		cmdDic.Add("deleteAllChara", new CmdFunc(CmdFunc_DelCharAll2));
		cmdDic.Add("getGachasData", new CmdFunc(CmdFunc_SendGachasData));
		cmdDic.Add("getGachaData", new CmdFunc(CmdFunc_SendGachaData));
		cmdDic.Add("end", new CmdFunc(CmdFunc_End));
		cmdDic.Add("dispGachaSheetBack", new CmdFunc(CmdFunc_DispSheetBack));
		cmdDic.Add("undispGachaSheetBack", new CmdFunc(CmdFunc_UndispSheetBack));
		cmdDic.Add("dispGachaSheetPanel", new CmdFunc(CmdFunc_DispSheet));
		cmdDic.Add("undispGachaSheetPanel", new CmdFunc(CmdFunc_UndispSheet));
		cmdDic.Add("dispGachaCardResult", new CmdFunc(CmdFunc_DispCardResult));
		cmdDic.Add("undispGachaCardResult", new CmdFunc(CmdFunc_UndispCardResult));
		cmdDic.Add("dispGachaChangeButton", new CmdFunc(CmdFunc_DispChangeButton));
		cmdDic.Add("undispGachaChangeButton", new CmdFunc(CmdFunc_UndispChangeButton));
		cmdDic.Add("waitGachaSheetPanel", new CmdFunc(CmdFunc_WaitSheet));

		cmdDic.Add("dispGachaCardList", new CmdFunc(CmdFunc_DispCardList));
		cmdDic.Add("undispGachaCardList", new CmdFunc(CmdFunc_UndispCardList));

		cmdDic.Add("setGachaSheetIcon", new CmdFunc(CmdFunc_SetPanelIcon));
		cmdDic.Add("startGachaSheetGetEffect", new CmdFunc(CmdFunc_GetEffect));

		cmdDic.Add("getGachaSheetData", new CmdFunc(CmdFunc_GetSheetData));
	}

	/*	/ 初期化（メインビヘイビア）	/	*/
	public void Init(JSONObject jo, bool isNOSR, Action act)
	{
		// The JSON is copied; command registration and loading wait for the GuideWin.SetUpChara
		// callback, while the camera depth is set right after the request.
		gachas_json	= new JSONObject(jo);

		GuideWin.SetTextArea(guideLabel);
		GuideWin.SetIconParam(guideIcon, guideIconCam);

		GuideWin.SetUpChara(
			delegate
			{
				SetCmdSet();
				StartCoroutine(InitCor0(isNOSR, act));
			}
		);
		GuideWin.s_inst.winCharCam.depth	= 56f;
	}
	public void Init(string _chara_id, string _seq_name, Action act)
	{
		// Single-character path: one model and one sequence are loaded by InitCor1.
		chara_id	= _chara_id;
		seq_name	= _seq_name;

		GuideWin.SetTextArea(guideLabel);
		GuideWin.SetIconParam(guideIcon, guideIconCam);

		GuideWin.SetUpChara(
			delegate
			{
				SetCmdSet();
				StartCoroutine(InitCor1(act));
			}
		);
		GuideWin.s_inst.winCharCam.depth	= 56f;
	}
	private IEnumerator InitCor0(bool isNOSR, Action func)
	{
		// Waits one frame before reading gachas_json.
		yield return 0;

		if (gachas_json == null) {
			func();
			yield break;
		}

		JSONArray ja;
		if (!gachas_json.TryGetArray("gachas", out ja)) {
			func();
			yield break;
		}
		// An entry is skipped if it is not an object, lacks mst_chara_id or seq_name or has them
		// empty, or lacks mst_gacha_id; an empty mst_gacha_id is still accepted.
		foreach (JSONValue jv in ja) {
			if (jv.Obj == null) {
				continue;
			}

			string	charastr;
			if (!jv.Obj.TryGetString("mst_chara_id", out charastr)) {
				continue;
			}
			if (string.IsNullOrEmpty(charastr)) {
				continue;
			}

			string	seqstr;
			if (!jv.Obj.TryGetString("seq_name", out seqstr)) {
				continue;
			}
			if (string.IsNullOrEmpty(seqstr)) {
				continue;
			}

			string	gachaid;
			if (!jv.Obj.TryGetString("mst_gacha_id", out gachaid)) {
				continue;
			}

			// Each LoadCharaCor call clears castDic first, so after the loop only the last entry's
			// model remains; PlayCutIn loads the one it needs again.
			yield return StartCoroutine(LoadCharaCor(charastr));

			// With isNOSR, seq_name "A" and gacha id "G", sequences "Ano" and "Asr" load and scDic
			// gets "Gno"→{"Ano",chara} and "Gsr"→{"Asr",chara}. A repeated gacha key makes
			// scDic.Add throw, ending the coroutine.
			if (isNOSR) {
				yield return StartCoroutine(LoadSeqCor(seqstr + "no"));
				scDic.Add(gachaid + "no", new string[]{seqstr + "no", charastr});

				yield return StartCoroutine(LoadSeqCor(seqstr + "sr"));
				scDic.Add(gachaid + "sr", new string[]{seqstr + "sr", charastr});
			} else {
				yield return StartCoroutine(LoadSeqCor(seqstr));
				scDic.Add(gachaid, new string[]{seqstr, charastr});
			}
		}

		// Assets left behind by the models destroyed during loading are released here, once, after
		// all loads.
		Resources.UnloadUnusedAssets();

		isInitOk	= true;

		if (func != null) {
			func();
		}
	}
	private IEnumerator InitCor1(Action func)
	{
		yield return StartCoroutine(LoadCharaCor(chara_id));

		yield return StartCoroutine(LoadSeqCor(seq_name));

		Resources.UnloadUnusedAssets();

		isInitOk	= true;

		if (func != null) {
			func();
		}
	}
	private IEnumerator LoadCharaCor(string cid)
	{
		// Every non-alias cast member is deactivated, its parent object destroyed and its model
		// sent Dest; alias entries are only dropped from castDic by the Clear below.
		foreach ( KeyValuePair<string, CModelHolder.CharModelInfo> kvp in castDic ) {
			if (kvp.Value != null && kvp.Value.go != null && !kvp.Value.alias) {
				GameObject	rmg	= kvp.Value.go.transform.parent.gameObject;
				CModelHolder.s_inst.SetActive(kvp.Value.go, false);
				Destroy(rmg);
				CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, kvp.Value);
			}
		}
		castDic.Clear();

		// Model, animator, talk and blend-shape names come from mst_costume_array when cid is
		// listed there; a missing key is ignored. Otherwise ParamWatcher's defaults are used.
		if (ParamWatcher.mst_costume_array.ContainsKey(cid)) {
			JSONObject jo	= ParamWatcher.mst_costume_array.GetJsonObject(cid);
			if (!jo.TryGetString("model_id", out ch_modelId)){}
			if (!jo.TryGetString("anime_ctrl", out ch_animatorCtrl)){}
			if (!jo.TryGetString("anime_talk_ctrl", out ch_talkAnimatorCtrl)){}
			if (!jo.TryGetString("anime_shape_ctrl", out ch_blendShape)){}
		} else {
			ParamWatcher.GetDefaultModelName(
				cid,
				out ch_modelId,
				out ch_animatorCtrl,
				out ch_talkAnimatorCtrl,
				out ch_blendShape,
				out ch_modulateCol
			);
		}

		if (castDic.ContainsKey(cid)) {
			if (castDic[cid].model == ch_modelId) {
				GameObject		go		= castDic[cid].go;

				go.transform.parent.parent			= charInstPos;
				go.transform.parent.localPosition	= Vector3.zero;
				go.transform.parent.localRotation	= Quaternion.identity;
				go.transform.parent.localScale		= Vector3.one;

				if (!go.activeInHierarchy) {
					go.GetComponent<CharMecanimCtrl_c>().Reset();
					go.SetActive(true);
				}

				yield break;
			}

			DelChar(cid, true);
		}

		CModelHolder.CharModelInfo	cmi	= new CModelHolder.CharModelInfo();
		cmi.model		= ch_modelId;
		cmi.talkAnim	= ch_talkAnimatorCtrl;
		cmi.blendShape	= ch_blendShape;

		// The load is queued in CModelHolder and polled each frame until cmdtag.fin; cmi.go is
		// read only after that.
		CModelHolder.CmdTag		cmdtag	= CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Load, cmi);
		while (!cmdtag.fin) {
			yield return null;
		}

		// A holder named cid+"_move" is placed at charInstPos's local origin; deletion code
		// destroys the model's parent object together with the model.
		ADVMovePos2	amp	= new GameObject(cid+"_move").AddComponent<ADVMovePos2>();
		amp.transform.parent			= charInstPos;
		amp.transform.localPosition	= Vector3.zero;
		amp.transform.localRotation	= Quaternion.identity;

		cmi.go.name	= cid;
		amp.SetChara(cmi.go);

		if (castDic.ContainsKey(cid)) {
			CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, castDic[cid]);
			castDic[cid]	= cmi;
		} else {
			castDic.Add(cid, cmi);
		}
	}
	private IEnumerator InstantiateChara(string cid, Action act)
	{
		// act runs only after the character has finished loading; PlayCutIn uses it to move ph
		// from 10 to 11.
		yield return StartCoroutine(LoadCharaCor(cid));

		act();
	}
	private IEnumerator LoadSeqCor(string name)
	{
		// Already-loaded names are skipped, so sequences shared by several gachas load and
		// register only once.
		if (seqDic.ContainsKey(name)) {
			yield break;
		}

		UnityEngine.Object	obj	= null;
		yield return StartCoroutine(
			Download(
				name,
				delegate(UnityEngine.Object o)
				{
					obj	= o;
				},
				false
			)
		);

		CASequence	seq	= (obj as GameObject).GetComponent<CASequence>();
		seqDic.Add(name, seq);

		// Registers the sequence for effects and PRIDELOR; OnDestroy reverses both before
		// destroying it.
		CASequence.EntryEffect(seq, false);
		CASequence.RegisterPRIDELOR(seq, false);
	}


	public void SetGachasJson(JSONObject jo)
	{
		gachas_json	= new JSONObject(jo);
	}

	public void SetGachaJson(JSONObject jo)
	{
		gacha_json	= new JSONObject(jo);
	}

	//guideテキストを取得
	public void GetGuideText(string place, JSONObject param)
	{
		// The guide request is sent only after ADVCore has switched to TOP mode.
		ADVCore.ChangeMode(
			ADVCore.Mode.TOP,
			delegate
			{
				ADVCore.JsCall(new JSONObject{
					{"com",		"guide"},
					{"place",	place},
					{"param",	param}
				});
			}
		);
	}

	//ガチャシートのチェンジ表示
	private bool CmdFunc_DispChangeButton()
	{
		if (gscom == null) {
			return true;
		}

		// Turns on the gsdb guard object before showing the change button;
		// CmdFunc_UndispChangeButton reverses this in the opposite order.
		gsdb.SetActive(true);
		gscom.DispChangeButton(true);

		bool	bval;
		jsonCmd.TryGetBoolean("callBack", out bval);

		// Waits until isChangeAct becomes true, then clears it, writes {"result": isChangePress}
		// as "data" to writer2 and returns false to end the wait.
		ADVCore.waitFunc	= delegate(){
			if (isChangeAct) {
				isChangeAct	= false;

				//コールバック引数
				JSONObject	jo	= new JSONObject();
				jo.Add("result",	isChangePress);
				ADVCore.writer2.Add("data", jo);

				return false;
			}
			return true;
		};

		return false;
	}
	private bool CmdFunc_UndispChangeButton()
	{
		if (gscom == null) {
			return true;
		}

		gscom.DispChangeButton(false);
		gsdb.SetActive(false);

		return false;
	}

	//ガチャシート背表紙表示
	private bool CmdFunc_DispSheetBack()
	{
		// "wait" defaults to false; when true, the command holds while gsbcom.IsExec reports
		// running, and a null gsbcom ends the wait at once.
		if (gsbcom != null) {
			gsbcom.Play(1);
		}

		bool	bval;
		if (!jsonCmd.TryGetBoolean("wait", out bval)) {
			bval	= false;
		}

		if (bval) {
			ADVCore.waitFunc	= delegate(){
				return gsbcom != null && gsbcom.IsExec();
			};
			return false;
		}
		return true;
	}
	private bool CmdFunc_UndispSheetBack()
	{
		// Clears GachaTopGUI.isSheetOn before the sheet back is hidden, whether or not gsbcom
		// exists.
		GachaTopGUI.isSheetOn	= false;

		if (gsbcom != null) {
			gsbcom.Play(3);
		}

		bool	bval;
		if (!jsonCmd.TryGetBoolean("wait", out bval)) {
			bval	= false;
		}

		if (bval) {
			ADVCore.waitFunc	= delegate(){
				return gsbcom != null && gsbcom.IsExec();
			};
			return false;
		}
		return true;
	}

	//ガチャシート表示
	private bool CmdFunc_DispSheet()
	{
		// With no gscom the command finishes at once, even when "wait" is true.
		if (gscom == null) {
			return true;
		}

		if (gsbcom != null) {
			gsbcom.Play(1);
		}

		gscom.Disp(true);

		bool	bval;
		if (!jsonCmd.TryGetBoolean("wait", out bval)) {
			bval	= false;
		}

		if (bval) {
			ADVCore.waitFunc	= delegate(){
				return gscom.IsExec();
			};
			return false;
		}
		return true;
	}
	private bool CmdFunc_UndispSheet()
	{
		if (gscom == null) {
			return true;
		}

		gscom.Disp(false);

		if (gsbcom != null) {
			gsbcom.Play(3);
		}

		bool	bval;
		if (!jsonCmd.TryGetBoolean("wait", out bval)) {
			bval	= false;
		}

		if (bval) {
			ADVCore.waitFunc	= delegate(){
				return gscom.IsExec();
			};
			return false;
		}
		return true;
	}

	//ガチャシート演出待ち
	private bool CmdFunc_WaitSheet()
	{
		if (gscom == null) {
			return true;
		}

		// A wait is installed only if a sheet effect is already running; otherwise the script
		// continues at once.
		if (gscom.IsExec()) {
			ADVCore.waitFunc	= delegate(){
				return gscom.IsExec();
			};
			return false;
		}

		return true;
	}

	//ガチャシートパネルをアイコン貼り替え
	private bool CmdFunc_SetPanelIcon()
	{
		if (gscom == null) {
			return false;
		}

		double	num;
		// row and col default to 1 and are truncated by the int cast, so a row of 2.7 selects row
		// 2.
		if (!jsonCmd.TryGetNumber("row", out num)) {
			num = 1.0;
		}

		double	num2;
		if (!jsonCmd.TryGetNumber("col", out num2)) {
			num2 = 1.0;
		}

		bool fl	= true;
		// fl is captured by both delegates: SetIcon's completion callback clears it, which ends
		// the wait.
		gscom.SetIcon((int)num, (int)num2,
			delegate(){
				fl = false;
			} );

		ADVCore.waitFunc	= delegate(){
			return fl;
		};
		return false;
	}

	//ガチャシートのエフェクト
	private bool CmdFunc_GetEffect()
	{
		if (gscom == null) {
			return false;
		}

		double	num;
		// Unlike CmdFunc_SetPanelIcon, a missing row or col defaults to 0 here.
		if (!jsonCmd.TryGetNumber("row", out num)) {
			num = 0.0;
		}

		double	num2;
		if (!jsonCmd.TryGetNumber("col", out num2)) {
			num2 = 0.0;
		}

		gscom.GetEffect((int)num, (int)num2);


		bool	bval;
		if (!jsonCmd.TryGetBoolean("wait", out bval)) {
			bval	= false;
		}

		if (bval) {
			ADVCore.waitFunc	= delegate(){
				return gscom.IsExec();
			};
			return false;
		}

		return true;
	}

	//ガチャシートデータ引き渡す
	private bool CmdFunc_GetSheetData()
	{
		// Sends an empty object as "data"; no sheet data is filled in.
		JSONObject	jo	= new JSONObject();
		ADVCore.writer2.Add("data", jo);

		return true;
	}

	//リストカード出現
	private bool CmdFunc_DispCardList()
	{
		if (cardList == null) {
			return true;
		}

		// Plays step 6 on the card list, and CmdFunc_UndispCardList plays step 7; the same "wait"
		// rule as the sheet commands applies.
		cardList.Play(6);

		bool	bval;
		if (!jsonCmd.TryGetBoolean("wait", out bval)) {
			bval	= false;
		}

		if (bval) {
			ADVCore.waitFunc	= delegate(){
				return cardList.IsExec();
			};
			return false;
		}
		return true;
	}

	//リストカード収納
	private bool CmdFunc_UndispCardList()
	{
		if (cardList == null) {
			return true;
		}

		cardList.Play(7);

		bool	bval;
		if (!jsonCmd.TryGetBoolean("wait", out bval)) {
			bval	= false;
		}

		if (bval) {
			ADVCore.waitFunc	= delegate(){
				return cardList.IsExec();
			};
			return false;
		}
		return true;
	}

	//結果カード出現
	private bool CmdFunc_DispCardResult()
	{
		if (cardResult == null) {
			return true;
		}

		// Same pattern as the card list, on the single result card.
		cardResult.Play(6);

		bool	bval;
		if (!jsonCmd.TryGetBoolean("wait", out bval)) {
			bval	= false;
		}

		if (bval) {
			ADVCore.waitFunc	= delegate(){
				return cardResult.IsExec();
			};
			return false;
		}
		return true;
	}

	//結果カード収納
	private bool CmdFunc_UndispCardResult()
	{
		if (cardResult == null) {
			return true;
		}

		cardResult.Play(7);

		bool	bval;
		if (!jsonCmd.TryGetBoolean("wait", out bval)) {
			bval	= false;
		}

		if (bval) {
			ADVCore.waitFunc	= delegate(){
				return cardResult.IsExec();
			};
			return false;
		}
		return true;
	}

	/*	/ ノベルゲーム用カメラ	/	*/
	protected bool CmdFunc_Camera2()
	{
		CmdFunc_Camera();

		if (curCam != null) {
			// After the inherited camera command runs, the active camera's depth is forced to 53,
			// below the 56 given to the guide character camera in Init.
			curCam.depth	= 53f;
		}
		
		return true;
	}
	/*	/ ADV終了（完全終了）	/	*/
	private bool CmdFunc_End()
	{
		// Stops ADVCore.TOWatch, which the *Script methods start when they send a JsCall.
		ADVCore.TOWatch(false);

		if (endAct != null) {
			endAct();
			endAct	= null;
		}
		return true;
	}
	private bool CmdFunc_SendGachasData()
	{
		// Sends the stored copy as is, which can be null if SetGachasJson or the JSON Init never
		// ran.
		ADVCore.writer2.Add("data", gachas_json);
		return true;
	}
	private bool CmdFunc_SendGachaData()
	{
		ADVCore.writer2.Add("data", gacha_json);
		return true;
	}
	/*	/ キャラクター削除（新規）	/	*/
	private bool CmdFunc_DelChar2()
	{
		string	cname;
		// A missing "name" or an unknown name reports false through ExecJSCallBackFalse, yet the
		// script still continues.
		if (!jsonCmd.TryGetString("name", out cname)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		if (castDic.ContainsKey(cname)) {
			CModelHolder.CharModelInfo	ch	= castDic[cname];

			// The entry leaves castDic before its holder is destroyed, and Dest is skipped for
			// names kept in diccmi.
			castDic.Remove(cname);

			GameObject		rmg	= ch.go.transform.parent.gameObject;
			CModelHolder.s_inst.SetActive(ch.go, false);
			Destroy(rmg);

			if (!diccmi.ContainsKey(cname)) {
				CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, ch);
			}
		} else {
			ADVCore.ExecJSCallBackFalse();
		}
		return true;
	}
	/*	/ キャラクターすべて削除（新規）	/	*/
	private bool CmdFunc_DelCharAll2()
	{
		DelCharaAll2();
		return true;
	}
	private void DelCharaAll2()
	{
		foreach ( KeyValuePair<string, CModelHolder.CharModelInfo> kvp in castDic ) {
			// Entries with a null value or model are not destroyed and are only dropped by the
			// Clear below.
			if (kvp.Value != null && kvp.Value.go != null) {
				GameObject	rmg	= kvp.Value.go.transform.parent.gameObject;
				CModelHolder.s_inst.SetActive(kvp.Value.go, false);
				Destroy(rmg);

				if (!diccmi.ContainsKey(kvp.Key)) {
					CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, kvp.Value);
				}
			}
		}
		castDic.Clear();
	}




	public void PlayCutIn(string _gacha_id, string real, Action act)
	{
		gacha_id	= _gacha_id;

		string[]	names;
		// The key is gacha id plus real, so "G" with "sr" looks up "Gsr" from InitCor0, and "G"
		// with "" looks up the non-NOSR key. With no entry, act runs at once and ph is left as is.
		if (scDic.TryGetValue(gacha_id + real, out names)) {

			seq_name	= names[0];
			chara_id	= names[1];

			ph	= 10;
			StartCoroutine(InstantiateChara(chara_id, () => ph = 11));
			cbAct	= act;
		} else {
			act();
		}
	}

	public void PlayCutIn(Action act, bool _delfl = true)
	{
		delfl	= _delfl;
		ph		= 10;
		// Plays the pair stored by the string Init overload or by an earlier PlayCutIn.
		StartCoroutine(InstantiateChara(chara_id, () => ph = 11));
		cbAct	= act;
	}

	protected override void Update()
	{
		// Each phase advances at most one step per frame; phase 11 starts the stored sequence on
		// the loaded model of chara_id.
		switch (ph) {
			case 11:
				CModelHolder.CharModelInfo	chmdl;
				castDic.TryGetValue(chara_id, out chmdl);
				CASeqMan.StartAction2(seqDic[seq_name], chmdl.go, false, false);

				ph++;
				break;
			case 12:
				// Phase 12 moves on once CASeqMan reports no running sequence, which DestCutIn or
				// CancelCutIn can also bring about.
				if (!CASeqMan.IsExec()) {
					if (delfl) {
						DelChar(chara_id, true);
					}

					ph++;
				}
				break;
			case 13:
				// cbAct runs once and is cleared before ph returns to idle.
				if (cbAct != null) {
					cbAct();
					cbAct	= null;
				}
				ph = 0;
				break;
		}

		// Base updating runs every frame, whatever the cut-in phase.
		base.Update();
	}

	public void DestCutIn()
	{
		CASeqMan.DestSeq();
	}
	public void CancelCutIn()
	{
		CASeqMan.Cancel();
	}

	public void WhiteOut(float t)
	{
		// The wipe is tinted white before the fade plays; IsExecWipe polls the same fadeCtrl.
		wipe.color	= Color.white;
		fadeCtrl.Play(2, t);
	}

	public void WhiteIn(float t)
	{
		wipe.color	= Color.white;
		fadeCtrl.Play(1, t);
	}

	public bool IsExecWipe()
	{
		return fadeCtrl.IsExec();
	}

	public void StartGachaScript(bool isDef, JSONObject _sheet_jsonobject, Action act)
	{
		endAct	= act;

		// isDef queues a local script holding only "end", so endAct runs through CmdFunc_End
		// without a remote script. Otherwise gachas_end is sent with the last cut-in's gacha_id
		// and a copy of sheet_info when given.
		if (isDef) {
			ADVCore.EntryCmdJson("[{ \"command\":\"end\" }]");
		} else {
			JSONObject	sendjo	= new JSONObject();
			sendjo.Add("com",		"gachas_end");
			sendjo.Add("gacha_id",	gacha_id);
			if (_sheet_jsonobject != null) {
				sendjo.Add("sheet_info",	new JSONObject(_sheet_jsonobject));
			}

			ADVCore.JsCall(sendjo);
			// TOWatch stays on until the "end" command turns it off.
			ADVCore.TOWatch(true);
		}
	}

	public void StartGachaScript(bool isDef, Action act)
	{
		// Same as the full overload with no sheet info sent.
		StartGachaScript(isDef, null, act);
	}

	public void BeforGachaScript(bool isDef, string _gacha_id, Action act)
	{
		// Same pattern as StartGachaScript, sending "gachas_start" with the given id instead of
		// the stored one.
		endAct	= act;

		if (isDef) {
			ADVCore.EntryCmdJson("[{ \"command\":\"end\" }]");
		} else {
			ADVCore.JsCall(new JSONObject{
				{"com",			"gachas_start"},
				{"gacha_id",	_gacha_id}
			});
			ADVCore.TOWatch(true);
		}
	}

	public void PreGachaScript(bool isDef, string _gacha_id, Action act)
	{
		// Sends "gachas_prestart" for the given gacha id, or queues the local "end" script when
		// isDef is true.
		endAct	= act;

		if (isDef) {
			ADVCore.EntryCmdJson("[{ \"command\":\"end\" }]");
		} else {
			ADVCore.JsCall(new JSONObject{
				{"com",			"gachas_prestart"},
				{"gacha_id",	_gacha_id}
			});
			ADVCore.TOWatch(true);
		}
	}

	public void PostGachaScript(bool isDef, string _gacha_id, Action act)
	{
		// Sends "gachas_postend" for the given gacha id, or queues the local "end" script when
		// isDef is true.
		endAct	= act;

		if (isDef) {
			ADVCore.EntryCmdJson("[{ \"command\":\"end\" }]");
		} else {
			ADVCore.JsCall(new JSONObject{
				{"com",			"gachas_postend"},
				{"gacha_id",	_gacha_id}
			});
			ADVCore.TOWatch(true);
		}
	}

	public void SheetInfoScript(bool isDef, string _gacha_id, JSONObject _sheet_jsonobject, Action act)
	{
		// Unlike StartGachaScript, sheet_info is sent as passed, without a copy or a null check.
		endAct	= act;

		if (isDef) {
			ADVCore.EntryCmdJson("[{ \"command\":\"end\" }]");
		} else {
			ADVCore.JsCall(new JSONObject{
				{"com",			"gachas_sheetinfo"},
				{"gacha_id",	_gacha_id},
				{"sheet_info",	_sheet_jsonobject}
			});
			ADVCore.TOWatch(true);
		}
	}
	public void SheetChangeScript(bool isDef, string _gacha_id, JSONObject _sheet_jsonobject, Action act)
	{
		// Same pattern as SheetInfoScript, with "gachas_sheetchange" as the message.
		endAct	= act;

		if (isDef) {
			ADVCore.EntryCmdJson("[{ \"command\":\"end\" }]");
		} else {
			ADVCore.JsCall(new JSONObject{
				{"com",			"gachas_sheetchange"},
				{"gacha_id",	_gacha_id},
				{"sheet_info",	_sheet_jsonobject}
			});
			ADVCore.TOWatch(true);
		}
	}

	public void DestGachaScript()
	{
		// Removes every character, then plays step 0 on the text and guide windows and clears
		// their text.
		DelCharaAll2();

		textWinTwCtrl.Play(0);
		textDispWin.Clear();

		guideWinTwCtrl.Play(0);
		GuideWin.s_inst.winText.Clear();
	}

	public void SwitchCamera(bool sw)
	{
		// Enables or disables the current ADV camera without changing its depth; nothing happens
		// when there is none.
		if (curCam != null) {
			curCam.enabled	= sw;
		}
	}
}
