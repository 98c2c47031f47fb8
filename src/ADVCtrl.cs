/*
 * Plays the communication scenes of the ADV script player. It adds scene-specific commands on top
 * of the inherited command set, moves the scene through a phase counter in Update, and reports the
 * result to the server or to a tutorial JSON at the end. Start feeds a loading progress bar while
 * it prepares sound sets and an effect bundle, then sets ph to 1. Phase 1 waits for ParamWatcher,
 * installs the commands and starts ADVCore from a URL, from query-string parameters, or in
 * tutorial mode. Each CmdFunc_ method returns true when it is finished, or returns false after
 * putting a polling lambda in ADVCore.waitFunc, which returns true while the script must keep
 * waiting. The tap-and-stroke interaction runs as an extra per-frame function in
 * ADVCore.additionalUpdateFunc, and public static fields carry the scene parameters that phase 1
 * reads and OnDestroy clears.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

[System.Serializable]
public class ADVCtrl : ADVCmds {
	public static string s_htmlUrl = null;
	/// <summary>
	/// JSON snapshot from before the scene (the tutorial path sets it in StartSA). EndSA compares
	/// its "charas" array with the end response to find newly gained characters.
	/// </summary>
	public static Boomlagoon.JSON.JSONObject start_jo = null;
	/// <summary>
	/// When non-empty, this is the scene loaded at exit, and it is also required for the skip
	/// button to appear.
	/// </summary>
	public static string nextScene = null;

	/*新Inspector*/
	public ADVDereMeter dereMeter;					// デレメーター
	public GameObject dereEF;						// デレ演出エフェクト

	public GameObject dere2EF;						// デレ２演出エフェクト

	public GameObject nadeEF;						//なでなでエフェクト
	public GameObject dekopinEF;					//でこぴんエフェクト

	public Transform[] guide_pos;
	public GameObject guide_nadenade;				// なでなでガイド（init で保存）
	public GameObject guide_dekopin;				// でこぴんガイド（init で保存）
	/// <summary>
	/// A touch released within this many seconds can count as a flick; CheckNadenade instead
	/// requires the touch to be held at least this long.
	/// </summary>
	public float dekopin_timeLim = 0.1f;			// でこぴん判定猶予時間

	/// <summary>
	/// Expressed in reference-width units; Init_NadeDeko converts it to screen pixels in nade_dx.
	/// </summary>
	public float nadenade_dist = 10f;				// なでなで判定猶予距離
	/// <summary>
	/// Seconds between stroke effects; loaded into nadeef_tc each time an effect fires.
	/// </summary>
	public float nadeef_interval = 1.5f;			// なでなでエフェクト発動間隔
	/*------------*/

	/*show_comu_answer選択肢役*/
	public GameObject select01;						// 選択結果用オブジェクト
	public Card card;								// 選択結果に使うカード

	/*Inspector*/
	public GameObject boost_root;					// 選択結果ブーストスケールのルート
	/*----*/

	/*json*/
	public TextAsset jsontxt = null;
	/*----*/

	/* private */
	private GameObject goEF = null;
	bool retSA = false;								// retire scriptActionが終わったらtrue
	bool okSA = false;								// advStartScriptActionの終了フラグ
	/// <summary>
	/// Values used by Update are 0 until Start ends, 1 for setup, 10 while the script runs, 90 for
	/// the skip fade-out, 100 and 101 for the end report, 102 for idle after leaving, and 110 for
	/// the tutorial scene jump.
	/// </summary>
	int ph = 0;										// このスクリプトの進行フェーズ

	/*なでなで・でこぴん系*/
	Vector3 touch_org = Vector3.zero;				// デコピン
	/// <summary>
	/// Bounding box of the pointer path since the press, in screen pixels. It only grows during a
	/// touch and is reset on the next press.
	/// </summary>
	Rect touch_rect;								// なでなで
	float touch_time = 0f;
	int touch_side = 0;
	bool nade_fl = false;
	/// <summary>
	/// Set in Init_NadeDeko and used both as the minimum stroke box size and as the distance that
	/// triggers each stroke effect.
	/// </summary>
	float nade_dx = 0;								// nade_dist のスクリーン座標系での距離
	/// <summary>
	/// Character ids found in the end response but not in start_jo. CmdFunc_CardOut removes each id
	/// as it shows the CharaGet scene, so each new face is shown only once.
	/// </summary>
	HashSet<string> hsNewface = new HashSet<string>();
	/// <summary>
	/// Counts down every frame while the touch is held; a stroke effect may fire only after it
	/// drops below zero.
	/// </summary>
	float nadeef_tc = 0;							// なでなでエフェクトの触った一回分のクールタイム
	/// <summary>
	/// Position of the last stroke effect (or of the press); the pointer must move more than
	/// nade_dx away from it before the next effect fires.
	/// </summary>
	Vector3 nade_org = Vector3.zero;				// スクロール開始位置
	/// <summary>
	/// Persona id from the last cardIn, which cardOut needs in order to find the character id.
	/// </summary>
	string card_name = string.Empty;
	/// <summary>
	/// Makes sure the nadeAnime JSON plays only once per nade_deko command, even though
	/// CheckNadenade runs every frame.
	/// </summary>
	bool nade_aniFl;

	/// <summary>
	/// Animation queued behind a preAnime. Update plays it once nadecoAnimeWait has run out on a
	/// later frame; the CharAnime overrides discard it.
	/// </summary>
	private Boomlagoon.JSON.JSONObject nadecoAnime;
	private float nadecoAnimeWait;
	private int nadecoFrame;

	/*新なでなでコレに繋げる*/
	int nadedekoResult = 0;
	public ADVSel2Ctrl sel2Ctrl = null;				// 新しい選択肢

	/// <summary>
	/// Node returned by AddLast, kept so that Exec_NadeDeko can be removed from
	/// ADVCore.additionalUpdateFunc. It is null when the function is not registered.
	/// </summary>
	System.Collections.Generic.LinkedListNode<System.Action> llnNadedeko = null;
	/*---*/

	public ADVCharaLvMeter charaLvMeter = null;		// 新キャラLvメーター
	public ADVPlayerLvMeter playerLvMeter = null;	// 新プレイヤーLvメーター
	public CameraShake2 camShake = null;			// コミュの振動
	public TweenCtrl twRed = null;					// コミュの赤画面

	/// <summary>
	/// The character's "dp" value, read in phase 1 and in dereMeterUp and shown by DispDereMeter.
	/// </summary>
	int dere_p;									// デレに達しているデレポイント

	public GameObject card3_top;
	public Card card3;								// 選択肢選択のデータフィードバック用カード

	[HideInInspector]
	public EffectSetForShuriken shurikenSet;
	/// <summary>
	/// Non-null means a tutorial run. It is read in Awake and read again in phase 110 after saving.
	/// </summary>
	private Tutorial.Progress tutoProg;
	public GameObject skip_btn;


	/// <summary>
	/// 必要に応じて継承が可能なOnDestroy。
	/// base.OnDestroy();を忘れてはならない。
	/// </summary>
	protected override void OnDestroy() {
		// Drops scene object references. The statics further down are reset because they outlive
		// this scene and would otherwise leak into the next ADV scene.
		dereMeter = null;
		dereEF = null;
		dere2EF = null;
		nadeEF = null;
		dekopinEF = null;

		guide_pos = null;
		guide_nadenade = null;
		guide_dekopin = null;

		select01 = null;
		card = null;
		boost_root = null;
		jsontxt = null;

		goEF = null;

		touch_cid = null;
		touch_part = null;

		sel2Ctrl = null;

		charaLvMeter = null;
		playerLvMeter = null;

		camShake = null;
		twRed = null;

		shurikenSet = null;

		// Unregisters the touch handler so that ADVCore does not keep calling into this destroyed
		// component.
		if(llnNadedeko != null) {
			ADVCore.additionalUpdateFunc.Remove(llnNadedeko);
			llnNadedeko = null;
		}

		target = string.Empty;
		talk_id = string.Empty;
		bg_name = string.Empty;
		present = string.Empty;
		topic_title = string.Empty;

		if(start_jo != null) {
			start_jo.Clear();
			start_jo = null;
		}
		hsNewface.Clear();
		hsNewface = null;

		skip_btn = null;
		// Restores the default, so each new story shows the skip button unless something turns it
		// off again before the scene starts.
		skip_btn_on = true;

		isNormalCommu = false;
		isCommuEvent = false;
		// Reset to 1, which is the multiplier phase 1 sends as "boost_scale" in commu mode.
		CommuSelCtrl3.boost_scale = 1;

		base.OnDestroy();

		// ADVからコミュに戻る時にフェードアウトが残っていたらコミュの画面がまず真っ黒で表示されてしまうので
		// 有無を言わせずフェードを消す
		SceneLoader.s_inst.FadeOut(0);
	}

	/// <summary>
	/// フレーム更新が開始される前に一度呼び出されます。
	/// base.Awake();を忘れてはならない。
	/// </summary>
	public override void Awake() {
		SceneLoader.s_inst.FadeIn(0f);

		// Fetched before the retSA and skip-button tests below, because both of them depend on
		// whether this is a tutorial.
		tutoProg = Tutorial.GetProgress();

		// Precomputed true for a story that is not a normal commu, has a next scene and is not a
		// tutorial. EndSA then only runs its callback and makes no server call.
		retSA = !isNormalCommu && !string.IsNullOrEmpty(nextScene) && tutoProg == null;

		// The button object is enabled, but its BtnOpe is set inactive; phase 10 activates it only
		// once all fades have settled.
		if(skip_btn_on && tutoProg == null && !string.IsNullOrEmpty(nextScene)) {
			skip_btn.SetActive(true);
			skip_btn.GetComponent<BtnOpe>().SetActive(false,0);
		}

		/// エリアの初期設定
		textFuncWin.area = labelTextArea;
		// Keeps the original label colour and size for the text function window before any command
		// redirects its area.
		textFuncWin.textCol = labelTextArea.color;
		textFuncWin.textSize = labelTextArea.fontSize;

		textDispWin.area = labelTextArea;

		/// 表示ガイドの初期化
		GuideWin.SetIconParam(null, null);

		GuideWin.SetUpChara(() => { });
		/*-----------------*/

		base.Awake();
	}

	/// <summary>
	/// Commandリストの作成
	/// </summary>
	public void SetCmdSet() {
		// Returns early when the commands for this type name are already installed, so running the
		// method again does not add the same entries twice.
		string n = this.GetType().Name;
		if(curSet == n) return;
		curSet = this.GetType().Name;

		SetDefaultCmdSet();

		// Removes the inherited "fadein" so the commu-specific handler can take the key;
		// "fadeinExCommu" is the other fade-in variant.
		cmdDic.Remove("fadein");		// フェードインは２種類に分かれる

		// コミュ専用コマンドの割り当て
		cmdDic.Add(    "end", 				CmdFunc_End					);
		cmdDic.Add(    "fadein", 			CmdFunc_FadeInComu			);
		cmdDic.Add(    "sendResult", 		CmdFunc_SendResult			);
		cmdDic.Add(    "dispDereMeter",		CmdFunc_DispDereMeter		);
		cmdDic.Add(    "dereMeterUp",		CmdFunc_MeterUpDere			);
		cmdDic.Add(    "dereOn",			CmdFunc_DereOn				);
		cmdDic.Add(    "cardIn",			CmdFunc_CardIn				);
		cmdDic.Add(    "cardOut",			CmdFunc_CardOut				);
		cmdDic.Add(    "nade_deko", 		CmdFunc_NadeDeko			);
		cmdDic.Add(    "sel2",	 			CmdFunc_Sel2				);	// ボタン数は‘可変
		cmdDic.Add(    "sel2A",	 			CmdFunc_Sel2A				);	// ボタン数は‘可変
		cmdDic.Add(    "charaMeterUp", 		CmdFunc_MeterUpC			);
		cmdDic.Add(    "charaMeterWait", 	CmdFunc_WaitCMeter			);
		cmdDic.Add(    "dispPlayerExp", 	CmdFunc_DispPExp			);
		cmdDic.Add(    "damageEffect", 		CmdFunc_Damege				);	// 攻撃エフェクト
		cmdDic.Add(    "dispCard", 			CmdFunc_DispCard			);	// 選択結果カード表示
		cmdDic.Add(    "undispCard", 		CmdFunc_UndispCard			);	// 選択結果カード非表示
		cmdDic.Add(    "setCardPos", 		CmdFunc_SetCardPos			);	// 選択結果カードの表示座標変更
		cmdDic.Add(    "dispBoostScale", 	CmdFunc_DispBoostScale		);	// 選択結果ブーストスケール表示
		cmdDic.Add(    "undispBoostScale", 	CmdFunc_UndispBoostScale	);	// 選択結果ブーストスケール非表示
		cmdDic.Add(    "fadeinExCommu", 	CmdFunc_FadeInExCommu		);
		cmdDic.Add(    "dispEventResult",	CmdFunc_DispEventResult		);
		cmdDic.Add(    "getCommuEventSelData",	CmdFunc_SendCommuEventSelData);
	}

	/// <summary>
	/// ロードのための進捗度など。
	/// 後任のことを考えるとあんまり色々とやりたくない。
	/// </summary>
	int progOrg;
	/// <summary>
	/// progTS_c is the number of completed load steps, progTS_t the expected total, progTS_c0 the
	/// step count at the last report, and progTS_t0 the fixed steps that come before ADVCore's own
	/// load count.
	/// </summary>
	int progCur;
	int progTS_c0;
	int progTS_c;
	int progTS_t = 8;
	int progTS_t0 = 2;

	/// <summary>
	/// ローディングプログレスの更新
	/// </summary>
	void UpdateLoadProgress(bool fl=false) {
		// Moves progCur toward 100 by the share of remaining steps finished since the last call.
		// Non-final calls are damped by 0.9 so the bar stays below 100 until the end. Example:
		// progCur 20, total 8, c0 0, c 1 gives 80*(1/8)*0.9 = 9, so the bar shows 29 (30 with fl).
		int progD = progTS_c-progTS_c0;
		// When no step was completed since the last report, the bar stays where it is.
		if(progD == 0) return;
		if(fl) {
			progCur += (int)((100-progCur) * (progD/(float)(progTS_t-progTS_c0)));
		}
		else {
			progCur += (int)((100-progCur) * (progD/(float)(progTS_t-progTS_c0)) * 0.9f);
		}
		SceneLoader.s_inst.UpdateProgress(progCur);
		// Marks these steps as reported, so the next call only counts new ones.
		progTS_c0 = progTS_c;
	}

	/// <summary>
	/// StartとUpdateの間に
	/// </summary>
	public IEnumerator Start () {
		// The bar continues from whatever percentage the scene loader had already reached.
		progOrg = SceneLoader.s_inst.GetProgressPersent();
		progCur = progOrg;

		// ローディング開始
		progTS_c = 1;
		progTS_c0 = 0;
		progTS_c = 0;
		progTS_t = 8;
		progTS_t0 = 2;
		UpdateLoadProgress();

		// Loadインジケーターつける
		LoadingTC.s_inst.BeginTC(() => { SceneLoader.s_inst.LoadingGUIOn(true); });

		nextBtn.Off();

		// SoundTypeマネージャを作って回る
		SoundPRIDELORTypeSet[] sss = FindObjectsOfType<SoundPRIDELORTypeSet>();
		// Each sound set's entry coroutine is awaited one after another before the scene
		// continues.
		for(int i=0; i<sss.Length; i++) {
			yield return StartCoroutine(sss[i].EntryCor());
		}

		// ガイドを非表示
		guide_nadenade.SetActive(false);
		guide_dekopin.SetActive(false);


		UnityEngine.Object o = null;
		GameObject go = null;

		o = null;
		// The callback stores the loaded asset. If nothing arrives, o stays null and shurikenSet
		// stays unset.
		yield return StartCoroutine(Download("CommuShurikenEffects", (UnityEngine.Object obj) => { o = obj;}, false));
		if(o != null) {
			go = Instantiate(o) as GameObject;
			// The instance is parented under this object and its local transform is reset, so the
			// effect set sits at this object's origin.
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;

			shurikenSet = go.GetComponent<EffectSetForShuriken>();
		}
		progTS_c++; UpdateLoadProgress();

		// Hands control to Update, whose phase 1 waits for ParamWatcher.
		ph = 1;
	}

	/// <summary>
	/// Only in a tutorial with a first JSON path, it downloads that JSON, gives it to ParamWatcher
	/// and keeps it as start_jo for the new-character diff. The callback runs in every case.
	/// </summary>
	IEnumerator StartSA(System.Action act) {

		// チュートリアル用にすでに保持されているjson
		if(tutoProg != null && !string.IsNullOrEmpty(tutoProg.m_json1Path)) {
			ParamWatcher.ClearReward();
			yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(tutoProg.m_json1Path));
			ParamWatcher.SetData(SceneLoader.s_inst.m_loadedJson);
			start_jo = SceneLoader.s_inst.m_loadedJson;
		}

		if(act != null) act();
	}

	/// <summary>
	/// シナリオ終了報告
	/// ・本番:ServerAccess
	/// ・チュートリアル:jsonを取得
	/// </summary>
	/// <param name="result">コミュの結果</param>
	/// <param name="act">終了後に行う処理</param>
	/// <returns>The scenario.</returns>
	IEnumerator EndSA(string result, System.Action act) {
		// retSA is set at the end of every completed report, so a second call (for example phase
		// 100 after a sendResult command) only runs the callback.
		if(retSA) {
			act();
			yield break;
		}

		Boomlagoon.JSON.JSONObject jo = null;

		// Starts at a non-zero value so that an unset status counts as a failure.
		int st = 9999;

		// 本番
		if(tutoProg == null) {
			string txt = string.Empty;

			ParamWatcher.ClearReward();

			// ネトゲ復帰
			while(true) {
				// コミュ判定するための値が半端なので。。。
				if(isNormalCommu) {
					yield return StartCoroutine(
						EndPoints.s_inst.ExCall(
							EndPoints.s_inst.communityend(talk_id, result), 
							(int _st, string _txt)=>{ st = _st; txt = _txt; },
							true
						)
					);
				}
				else{
					// For a story that is not a normal commu, nothing is sent; it is marked done
					// and the callback runs.
					retSA = true;
					act();
					yield break;
				}
				if(st != 0) {
					bool wr = true;
					MsgDlg.OpenBg();
					MsgDlgCore.TextData textData = ErrDlg.FindSAErr(st);
					ErrDlg.Open(textData, _ret=>{MsgDlg.CloseBg(); wr = false;}, true);
					while(wr) yield return 0;
				}
				else break;
			}
			// The successful response text becomes the end JSON that ParamWatcher receives.
			jo = Boomlagoon.JSON.JSONObject.Parse(txt);
			ParamWatcher.SetData(jo);
		}
		else if(!string.IsNullOrEmpty(tutoProg.m_json2Path)) {
			ParamWatcher.ClearReward();
			yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(tutoProg.m_json2Path));
			jo = SceneLoader.s_inst.m_loadedJson;
			ParamWatcher.SetData(jo);
		}

		// New characters are ids in the end "charas" array that were missing at the start.
		// Example: start {a,b} and end {a,b,c} adds only c; if start_jo has no "charas", every end
		// id is added.
		if(start_jo != null && jo != null) {
			// 新キャラの取得
			{
				Boomlagoon.JSON.JSONArray ja0 = start_jo.GetArray("charas");
				Boomlagoon.JSON.JSONArray ja1 = jo.GetArray("charas");
				if(ja1 != null) {
					if(ja0 == null) {
						foreach(Boomlagoon.JSON.JSONValue _jv in ja1) {
							hsNewface.Add(_jv.Obj.GetString("mst_chara_id"));
						}
					}
					else {
						HashSet<string> hs0 = new HashSet<string>();
						foreach(Boomlagoon.JSON.JSONValue _jv in ja0) {
							hs0.Add(_jv.Obj.GetString("mst_chara_id"));
						}
						foreach(Boomlagoon.JSON.JSONValue _jv in ja1) {
							string id = _jv.Obj.GetString("mst_chara_id");
							if(!hs0.Contains(id)) hsNewface.Add(id);
						}
						hs0.Clear();
					}
				}
			}
		}

		// Sets retSA before the callback, so any later call returns at once.
		retSA = true;
		act();
	}

	/// <summary>
	/// Does nothing; this scene takes its URL from the static s_htmlUrl set by SetUrl.
	/// </summary>
	public override void SetURL(string url) {
	}
	public static void SetUrl(string url) { s_htmlUrl = url; }
	public static string talk_id = string.Empty;
	public static string target = string.Empty;
	public static string bg_name = string.Empty;
	public static string present = string.Empty;
	public static int present_rank = 1;
	public static int require_cp = 0;
	public static string topic_title = string.Empty;

	public static int isChanceTime = 0;
	public static bool isCommuEvent = false;
	public static bool isNormalCommu = false;			// PP,SP,たのしみ、以外のとき

	public static bool skip_btn_on = true;				// ストーリー中断ボタン。ストーリー始めで表示制御してくるやつはtrue，してこないやつはfalse

	/*ストーリー内容は変わらんけど，優先度がちょい高で引数に渡したい情報*/
	public static Boomlagoon.JSON.JSONObject optParams = new Boomlagoon.JSON.JSONObject();
	/*----------------*/

	/// <summary>
	/// ADV進行の制御
	/// </summary>
	protected override void Update() {
		switch(ph) {
		case 1:
			// Phase 1 is repeated every frame until ParamWatcher reports ready.
			if(!ParamWatcher.IsOK()) break;

			// With a target character, its dp and chara_exp feed the meters; without one, the
			// character meter shows 0.
			if(!string.IsNullOrEmpty(target)) {
				Boomlagoon.JSON.JSONObject jo = ParamWatcher.charas.GetObject(target);
				dere_p = (int)jo.GetNumber("dp");
				charaLvMeter.exp = (int)jo.GetNumber("chara_exp");
				charaLvMeter.UpdateDispExp();
			}
			else {
				charaLvMeter.exp = 0;
				charaLvMeter.UpdateDispExp();
			}

			SetCmdSet();

			ADVCore.LoadWatchOn();
			if(tutoProg == null) {
				// Without a pending changeModeJson, the script is started fresh; otherwise
				// ChangeMode is called with no arguments.
				if(ADVCore.changeModeJson == null) {
					if(s_htmlUrl.IndexOf("http://") == 0 || s_htmlUrl.IndexOf("https://") == 0) {
						ADVCore.SetURL(s_htmlUrl);
						ADVCore.ScriptStart();
						ADVCore.TOWatch(true);
					}
					else {
						// Splits the query string, so "a=1&b=2" becomes {a:"1", b:"2"} with string
						// values. Every piece must contain '=' because b[1] is read.
						ADVCore.mode_extra_jo.Clear();
						string[] a = s_htmlUrl.Split('&');
						for(int i=0; i<a.Length; i++) {
							string[] b = a[i].Split('=');
							ADVCore.mode_extra_jo.Add(b[0].Trim(), (Boomlagoon.JSON.JSONValue)b[1].Trim());
						}


						// コミュだけどキャラ指定が無い（男性用のコミュとか）場合に渡したらあかんパラメータ
						int idx = s_htmlUrl.IndexOf("chara=");
						if(idx >= 0) {
							if(!string.IsNullOrEmpty(present)) {
								ADVCore.mode_extra_jo.Add("present", (Boomlagoon.JSON.JSONValue)present);
								ADVCore.mode_extra_jo.Add("present_rank", (Boomlagoon.JSON.JSONValue)present_rank);
							}
							else {
								ADVCore.mode_extra_jo.Add("present", new Boomlagoon.JSON.JSONValue(Boomlagoon.JSON.JSONValueType.Null));
								ADVCore.mode_extra_jo.Add("present_rank", new Boomlagoon.JSON.JSONValue(Boomlagoon.JSON.JSONValueType.Null));
							}
							if(!string.IsNullOrEmpty(topic_title)) {
								ADVCore.mode_extra_jo.Add("title", (Boomlagoon.JSON.JSONValue)topic_title);
							}
							ADVCore.mode_extra_jo.Add("boost_scale", (Boomlagoon.JSON.JSONValue)CommuSelCtrl3.boost_scale);
						}

						if(!string.IsNullOrEmpty(bg_name)) {
							ADVCore.mode_extra_jo.Add("bg", (Boomlagoon.JSON.JSONValue)bg_name);
						}
						// Added last, after all the values built above.
						foreach(KeyValuePair<string, Boomlagoon.JSON.JSONValue> pair in optParams) {
							ADVCore.mode_extra_jo.Add(pair.Key, pair.Value);
						}

						ADVCore.ChangeMode(ADVCore.Mode.COMMUNICATION);
						ADVCore.TOWatch(true);
					}
				}
				else {
					ADVCore.ChangeMode();
				}
			}
			else {
				// Tutorial path: after StartSA, one step is counted and the total and fixed-step
				// count each grow by one. Then the tutorial commands are added and TUTORIAL mode
				// jumps to step m_no.
				StartCoroutine(StartSA(() => {
					progTS_c++;
					progTS_t++;
					progTS_t0++;
					UpdateLoadProgress();

					// チュートリアル用
					TutorialADV.AddCmds();
					ADVCore.ChangeMode(ADVCore.Mode.TUTORIAL, () => {
						TutorialADV.s_endAct = () => { };
						TutorialADV.Step(tutoProg.m_no);
					});
				}));
			}

			// Cleared on every start path, including the URL and tutorial paths, which never read
			// it.
			optParams.Clear();
			ph = 10;
			break;
		case 10:	// ロード中
			// Progress is tracked while the fade is not yet at group 1 or is still running.
			// Example: loadCnt 3 with progTS_t0 2 gives progTS_c 5. While bLoadCount is false the
			// total follows loadMax+t0 and the call is undamped; otherwise the total only grows to
			// loadMax+t0+1 when exceeded.
			if(fadeCtrl.plyGN != 1 || fadeCtrl.IsExec()) {
				progTS_c = ADVCore.s_inst.loadCnt + progTS_t0;
				if(!ADVCore.s_inst.bLoadCount) {
					progTS_t = ADVCore.s_inst.loadMax + progTS_t0;
				}
				else if(ADVCore.s_inst.loadMax + progTS_t0 > progTS_t) {
					progTS_t = ADVCore.s_inst.loadMax + progTS_t0 + 1;
				}
				UpdateLoadProgress(!ADVCore.s_inst.bLoadCount);
			}

			// ストーリー中断ボタンの表示
			if(skip_btn_on && tutoProg == null && !string.IsNullOrEmpty(nextScene) 
				&& !fadeCtrl.IsExec() && fadeCtrl.curGN == 1 && !SceneLoader.s_inst.IsFadeExec() && SceneLoader.s_inst.twcWipe.curGN != 3) {
				skip_btn.GetComponent<BtnOpe>().SetActive(true,0);
			}
			break;
		case 90:
			// Waits for the fade-out that CBSkipBtn started, then removes characters and the stage
			// before reporting.
			if(!fadeCtrl.IsExec()) {			// フェードアニメまでかませた
				DelCharAll();
				DelStage();
				ph = 100;
			}
			break;
		case 100:
			SEADMan.StopBGM();
			okSA = false;
			// A skipped or ended story reports "0"; okSA is set by the callback and checked in
			// phase 101.
			StartCoroutine(EndSA("0", () => { okSA = true; }));
			ph++;
			break;
		case 101: // okSA==false のときResources.UnloadUnusedAssetsはマズい
			if(!okSA) return;
			if(tutoProg != null) {
				// Moves to 102, which no case handles, so Update idles until the save callback
				// sets phase 110.
				ph++;
				Tutorial.SaveAndCheckNext(() => { ph = 110; });
			}
			else {
				if(!string.IsNullOrEmpty(nextScene)) {
					// Otherwise the next scene is loaded, the statics are cleared, and ph moves to
					// 102, where only the shared tail of Update runs.
					Application.LoadLevel(nextScene);
				}
				else ADVCmds._Log("-------- please push play button to quit ----------");

				target = string.Empty;
				talk_id = string.Empty;
				bg_name = string.Empty;
				present = string.Empty;
				topic_title = string.Empty;
				ph++;
			}
			break;
		case 110:			// チュートリアル用にシーン展開(読み込みはここまでしか出来んので)
			// Reads the tutorial progress again after saving, and loads the scene whose name is
			// stored in m_scene.
			tutoProg = Tutorial.GetProgress();
			if(tutoProg != null) {
				switch(tutoProg.m_scene) {
				case "BattleLoad":	SceneLoader.s_inst.GoBattleLoad();		break;
				case "MyPageV2Kicker":	SceneLoader.s_inst.GoMyPageKicker();	break;
				case "Character_Top":SceneLoader.s_inst.GoCharacter_Top("MyPageV2Kicker");	break;
				case "Mission_Top3":	SceneLoader.s_inst.GoMission_Top();	break;
				case "CommuSelect3":	SceneLoader.s_inst.GoCommuSelect();		break;
				default:
					ADVCmds._Log("m_scene(" + tutoProg.m_scene + ") is not scene name");
					while(true) {System.Threading.Thread.Sleep(1000);}
				}
			}
			else {
				ADVCmds._Log("did not set m_scene");
				while(true) {System.Threading.Thread.Sleep(1000);}
			}
			break;
		}

		// The frame check ensures at least one frame passes after queuing. Then the wait of about
		// 1/30 s runs down, and the queued animation plays once and is discarded.
		if(nadecoAnime != null && nadecoFrame != Time.frameCount) {
			nadecoAnimeWait -= Time.deltaTime;
			if(nadecoAnimeWait < 0) {
				CmdFunc_CharAnimeCore(nadecoAnime);
				nadecoAnime.Clear();
				nadecoAnime = null;
			}
		}
		// Runs after the phase logic and the queued animation.
		base.Update();
	}

	/// <summary>
	/// コマンド関数
	/// </summary>
	bool CmdFunc_End() {
		// The real work happens on the first waitFunc poll, which returns false at once: it moves
		// to phase 100, cancels commands and clears characters and stage.
		ADVCore.TOWatch(false);

		if(skip_btn_on && tutoProg == null && !string.IsNullOrEmpty(nextScene)) {
			skip_btn.GetComponent<BtnOpe>().SetActive(false, 0);
		}
		ADVCore.waitFunc = ()=>{
			ph = 100;
			ADVCore.CancelCmdAll();
			DelCharAll();
			DelStage();
			return false;
		};
		return false;
	}
	/// <summary>
	/// Waits for the loading indicator's EndTC callback, then hides the loading GUI and runs the
	/// inherited fade-in. That result is inverted because a command's true means finished, while
	/// waitFunc's true means keep waiting.
	/// </summary>
	bool CmdFunc_FadeInComu() {
		bool fl = false;
		LoadingTC.s_inst.EndTC(() => { fl = true; });
		ADVCore.waitFunc = ()=>{
			if(fl) {
				SceneLoader.s_inst.LoadingGUIOff(true);
				return !CmdFunc_FadeIn();
			}
			return true;
		};
		return false;
	}
	bool CmdFunc_SendResult() {
		string result;
		// A missing "value" logs, signals failure to the script callback and finishes the command
		// at once.
		if(!ADVCmds.jsonCmd.TryGetString("value", out result)) {
			ADVCmds._Log("'value' is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		okSA = false;
		// Reports the given result now, so the later phase-100 call only runs its callback.
		StartCoroutine(EndSA(result, () => {okSA = true;}));
		ADVCore.waitFunc = ()=>{
			return !okSA;
		};
		return false;
	}
	bool CmdFunc_DispDereMeter() {
		bool fl;
		// Shows the meter when "on" is absent.
		if(!ADVCmds.jsonCmd.TryGetBoolean("on", out fl)) fl = true;

		DispDereMeter(fl);

		return true;
	}
	/// <summary>
	/// デレメーターを表示・非表示するための関数
	/// fl=true:表示 / false:非表示
	/// </summary>
	/// <param name="fl">デレメーターを表示・非表示切り替え</param>
	void DispDereMeter(bool fl) {
		// While the meter is shown, both text windows write into the meter's label; hiding it
		// sends them back to labelTextArea.
		if(fl) {
			dereMeter.SetDere(dere_p);

			textFuncWin.area = dereMeter.labText;
			textDispWin.area = dereMeter.labText;
		}
		else {
			textFuncWin.area = labelTextArea;
			textDispWin.area = labelTextArea;
		}
		dereMeter.Disp(fl);
	}

	/// <summary>
	/// デレメーターを上げる
	/// </summary>
	bool CmdFunc_MeterUpDere() {
		// With no target character this command does nothing and finishes at once.
		if(string.IsNullOrEmpty(target)) return true;

		if(!dereMeter.IsDisp()) DispDereMeter(true);

		Boomlagoon.JSON.JSONObject target_jo = ParamWatcher.charas.GetObject(target);
		int bef_dere_p = (int)target_jo.GetNumber("dDp");
		// The meter gets dp minus dDp as its rise amount, with dp as the final value.
		dere_p = (int)target_jo.GetNumber("dp");

		float fr;
		double d;
		// "frame" counts 30ths of a second, so 45 gives 1.5 s, which is also the default.
		if(ADVCmds.jsonCmd.TryGetNumber("frame", out d)) fr = (float)d/30;
		else fr = 1.5f;
		
		// で、続きが待ち
		bool wait = true;
		dereMeter.MeterUp(dere_p - bef_dere_p, dere_p, fr, () => {wait = false;});
		ADVCore.waitFunc = ()=>{
			return wait;
		};

		return false;
	}

	/// <summary>
	/// デレ演出の開始
	/// </summary>
	bool CmdFunc_DereOn() {
		// The prefab's local transform is saved before reparenting under panel and written back
		// afterwards, so it keeps its own local values there.
		GameObject go = Instantiate(dereEF) as GameObject;
		Vector3    pos =      go.transform.localPosition;
		Quaternion rot =      go.transform.localRotation;
		Vector3    lsc =      go.transform.localScale;
		go.transform.parent = panel.transform;
		go.transform.localScale = lsc;
		go.transform.localRotation = rot;
		go.transform.localPosition = pos;

		EffectAttach[] eas = go.GetComponentsInChildren<EffectAttach>();
		foreach(EffectAttach ea in eas) ea.Play();
		go.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver);

		goEF = go;
		ADVCore.waitFunc = ()=>{
			// A destroyed Unity object compares equal to null, so the script waits until the
			// effect object is gone.
			return goEF != null;
		};
		return false;
	}

	bool CmdFunc_CardIn() {
		string name;
		if(!ADVCmds.jsonCmd.TryGetString("name", out name)) {
			ADVCmds._Log("'name' is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		card_name = name;
		// The tween, the rare or normal sound and the real wait are only set up once CardInit has
		// finished loading the card.
		StartCoroutine(CardInit(name, 0, 1, 0, card, ()=>{
			card.SetElementType(name, false);
TweenCtrl twc = card.transform.parent.gameObject.GetComponent<TweenCtrl>();
twc.Play(1);
ADVCore.waitFunc = ()=>{
	if(twc.IsExec()) return true;
	// Personas with rare above 1 get the rare sound once the entry tween ends.
	if(ParamWatcher.mst_persona_array.GetMaster(name).rare > 1) SEADMan.Play("gacha_get_rare");
	else SEADMan.Play("gacha_get_normal");
	return false;
};
		}));
		// Holds the script until the CardInit callback replaces this placeholder wait.
		ADVCore.waitFunc = ()=>{
			return true;
		};
		return false;
	}
	/// <summary>
	/// Reads speed from the personality's "spd_default" and power from GetPersonaBoost at the given
	/// level, then runs act after the card's synchronous init.
	/// </summary>
	IEnumerator CardInit(string persona_id, int speed, int level, int power, Card _card, System.Action act) {
		Boomlagoon.JSON.JSONObject jo = ParamWatcher.GetPersonality(persona_id);
		int spd = (int)jo.GetNumber("spd_default");
		int pwr = ParamWatcher.GetPersonaBoost(persona_id, level);
		yield return StartCoroutine(_card.InitSync2(persona_id, spd, level, pwr, -1, Card.ThumbTypeClass.ThumbType.FULL));
		act();
	}

	/// <summary>
	/// Plays the exit tween. When it ends and the card's character is in hsNewface, the id is
	/// removed and CharaGet is loaded additively. A nested waitFunc polls for its root, calls Show
	/// and ends when Show's callback sets the local ph to 2.
	/// </summary>
	bool CmdFunc_CardOut() {
		TweenCtrl twc = card.transform.parent.gameObject.GetComponent<TweenCtrl>();
		twc.Play(2);

		GameObject charaGetGO = null;
		CharaGetCtrl charaGet = null;
		int ph = 0;
		ADVCore.waitFunc = ()=>{
			if(!twc.IsExec()) {
				string cid1 = ParamWatcher.mst_persona_array.GetMaster(card_name).mst_chara_id;
				if(hsNewface.Contains(cid1)) {
					hsNewface.Remove(cid1);

					Application.LoadLevelAdditive("CharaGet");
					ADVCore.waitFunc = ()=>{
						switch(ph) {
						case 0:
							charaGetGO = GameObject.Find(CharaGetCtrl.GetRootName());
							if(charaGetGO == null) break;
							// The local ph becomes 1, which falls through to "keep waiting" until
							// the Show callback sets it to 2.
							ph++;
							charaGet = charaGetGO.GetComponent<CharaGetCtrl>();
							charaGet.Show(card_name, null, ()=>{
								charaGetGO = null;
								charaGet = null;
								ph = 2;
							}, false);
							break;
						case 2:
							return false;
						}
						return true;
					};
					return true;
				}
				return false;
			}
			return true;
		};
		return false;
	}

	bool CmdFunc_NadeDeko() {
		bool dekopin_fl = false;
		bool nadenade_fl = false;
		// Both "dekopin" and "nadenade" default to true, and each enabled action shows its guide.
		if(!ADVCmds.jsonCmd.TryGetBoolean("dekopin", out dekopin_fl)) {
			dekopin_fl = true;
		}
		if(dekopin_fl) {
			guide_dekopin.SetActive(true);
		}

		if(!ADVCmds.jsonCmd.TryGetBoolean("nadenade", out nadenade_fl)) {
			nadenade_fl = true;
		}
		if(nadenade_fl) {
			guide_nadenade.SetActive(true);
		}

		// With both actions turned off, there is no way to finish, so the command fails at once.
		if(!dekopin_fl && !nadenade_fl) {
			ADVCmds._Log("both of nadenade and dekopin are false");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		JSONValue jv;
		List<object> textLst = null;
		// "question" may be a string or an array of strings; any other type fails the command.
		if(ADVCmds.jsonCmd.TryGetValue("question", out jv)) {
			if(jv.Type == JSONValueType.String) {
				textLst = new List<object>();
				textLst.Add(jv.Str);
			}
			else if(jv.Type == JSONValueType.Array) {
				textLst = new List<object>();
				for(int i=0; i<jv.Array.Length; i++) {
					textLst.Add(jv.Array[i].Str);
				}
			}
			else {
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		}
		if(textLst != null) {
			textFuncWin.SetText(textLst);
			textFuncWin.TextOut();
			textDispWin.CreateUILabels(textFuncWin.lineLst);

			backLog.Add(textFuncWin.lineLst);

			string iconStr = string.Empty;
			string itmp;
			if(ADVCmds.jsonCmd.TryGetString("icon", out itmp)) {
				iconStr = ParamWatcher.GetShortName(itmp);
			}
			// "nameStr", when present, overrides the name derived from "icon".
			if(ADVCmds.jsonCmd.ContainsKey("nameStr")) {
				iconStr = ADVCmds.jsonCmd.GetString("nameStr");
			}
			labelNameArea.text = iconStr;
		}

#region Init_NadeDeko()
		Init_NadeDeko();

		// Waits for a decision, writes "select" as "dekopin" or "nadenade", then clears the text,
		// name and guides.
		ADVCore.waitFunc = ()=>{
			if(nadedekoResult == 0) return true;

			switch(nadedekoResult) {
			case 1:		ADVCore.writer2.Add("select", (JSONValue)"dekopin");		break;
			case 2:		ADVCore.writer2.Add("select", (JSONValue)"nadenade");	break;
			}

			labelNameArea.text = string.Empty;
			textFuncWin.Init();
			textDispWin.Clear();

			guide_dekopin.SetActive(false);
			guide_nadenade.SetActive(false);
			return false;
		};
#endregion

		return false;
	}

	void Init_NadeDeko() {
#region Init_NadeDeko
		// Clears the touch state so that a touch left over from earlier cannot be taken as the
		// answer.
		b_touch = false;
		touch_cid = null;

		// 猶予距離をスクリーン座標系に変換
		if(((float)Screen.width/(float)Screen.height) <= 1.775f) {
			nade_dx = ((float)nadenade_dist/1136)*Screen.width;		// 画面基準高さが 720 だからX640:Y720 ってことは９：１６で 1136 になるから
		}
		else {
			float wd = 640f*Screen.width/Screen.height;
			nade_dx = ((float)nadenade_dist/wd)*Screen.width;
		}

		nade_aniFl = false;
#endregion

		nadedekoResult = 0;
		// The result is reset before registering, so the waitFunc cannot see an earlier command's
		// answer.
		llnNadedeko = ADVCore.additionalUpdateFunc.AddLast(Exec_NadeDeko);
	}

	/// <summary>
	/// Runs once per frame while registered. A press records the origin and resets the timers, a
	/// held touch tracks the stroke, and a release checks for a flick.
	/// </summary>
	void Exec_NadeDeko() {
		if(!b_touch) {
			if(Input.GetMouseButtonDown(0)) {
				// で、タッチエフェクト表示
				DispTouchEffect(Input.mousePosition, touchEF);

				touch_org = nade_org = Input.mousePosition;			// でこぴん＆なでなでの位置判定
				touch_rect.Set(touch_org.x, touch_org.y, 0, 0);		// なでなでタッチ位置用矩形の初期化。触った位置を初期値として持っておかないと0 : 0にゴミが出る
				touch_time = 0;										// でこぴんでもなでなででもタッチ時間は欲しい
				nadeef_tc = 0f;										// なでなでエフェクト開始前のクールタイム

				b_touch = true;
				#region エフェクト表示予約
				string cid = null;
				GameObject go = GetTouchChara(curCam, ref cid);
				if(go != null) {
					string goName = go.name;
					// Only objects whose name is a key in castDic count as touchable characters.
					if(castDic.ContainsKey(goName)) touch_cid = goName;
				}
				#endregion
			}
		}
		else {
			if(Input.GetMouseButtonUp(0)) {
				// On release, a flick plays "dekoAnime" for the touched character. A preAnime that
				// has param, faceShape or faceCol plays first, and the flick animation is queued
				// about 1/30 s later.
				if(CheckDekopin()) {
					#region DekoAnime再生
					JSONObject writeJo;
					if(ADVCmds.jsonCmd.TryGetObject("dekoAnime", out writeJo)) {
						writeJo.Add("name", (JSONValue)touch_cid);

						// プリアニメ
						JSONObject preAniJo;
						if(ADVCmds.jsonCmd.TryGetObject("preAnime", out preAniJo)) {
							if(preAniJo.ContainsKey("param") || preAniJo.ContainsKey("faceShape") || preAniJo.ContainsKey("faceCol")) {
								preAniJo.Add("name", (JSONValue)touch_cid);
								CmdFunc_CharAnimeCore(preAniJo);

								this.nadecoAnime = new JSONObject(writeJo);
								this.nadecoAnimeWait = 0.033333f;
								this.nadecoFrame = Time.frameCount;
							}
							else {
								preAniJo = null;
							}
						}

						if(preAniJo == null) {
							CmdFunc_CharAnimeCore(writeJo);
						}
					}
					#endregion
					DispTouchEffect(touch_org, dekopinEF);
					SEADMan.Play("com_dekopin");
					nadedekoResult = 1;
				}
				// Any release ends the touch. If nothing was decided, the handler stays registered
				// for the next press.
				b_touch = false;

				if(nadedekoResult != 0) {
					// Unregisters after a flick or after a stroke that was decided while the
					// finger was down.
					ADVCore.additionalUpdateFunc.Remove(llnNadedeko);
					llnNadedeko = null;
					return;
				}
			}
			else {
				touch_time += Time.deltaTime;

				#region エフェクト表示予約
				// まだ決まってなければここで決める。なでなでは移動イベントなのでここじゃなくてDispATouchEffectDragに入れるのもありだけど
				if(string.IsNullOrEmpty(touch_cid)) {
					string cid = null;
					GameObject go = GetTouchChara(curCam, ref cid);
					if(go != null) {
						string goName = go.name;
						if(castDic.ContainsKey(goName)) touch_cid = goName;
					}
				}
				#endregion

				// なでなで矩形の更新
				Vector3 _pos = Input.mousePosition;
				if(_pos.x < touch_rect.xMin) touch_rect.xMin = Input.mousePosition.x;
				else if(Input.mousePosition.x > touch_rect.xMax) touch_rect.xMax = Input.mousePosition.x;
				if(Input.mousePosition.y < touch_rect.yMin) touch_rect.yMin = Input.mousePosition.y;
				else if(Input.mousePosition.y > touch_rect.yMax) touch_rect.yMax = Input.mousePosition.y;

				nadeef_tc -= Time.deltaTime;
				// An effect fires when a stroke is valid, the cooldown is over and the pointer
				// moved more than nade_dx on either axis since the last effect.
				if(CheckNadenade() && nadeef_tc < 0) {
					Vector3 p = Input.mousePosition - nade_org;
					if(Mathf.Abs(p.x) > nade_dx || Mathf.Abs(p.y) > nade_dx) {
						DispTouchEffect(Input.mousePosition, nadeEF);
						SEADMan.Play("com_nadenade");
						nadeef_tc = nadeef_interval;
						nade_org = Input.mousePosition;
					}
				}
			}
		}
	}

	bool CheckDekopin() {
		bool act;
		// An explicit "dekopin": false disables flicks.
		if(ADVCmds.jsonCmd.TryGetBoolean("dekopin", out act) && !act) return false;			// 今は使わない

		if(touch_time > dekopin_timeLim) return false;												// タップ時間的にでこぴんアクションとして使えない
		if(string.IsNullOrEmpty(touch_cid)) return false;											// タップした場所に操作可能なキャラがいない
		return true;
	}

	bool CheckNadenade() {
		// Once a stroke has been decided, it stays valid, so effects keep firing until release
		// even though the command may already have finished.
		if(nadedekoResult == 2) return true;

		bool act;
		if(ADVCmds.jsonCmd.TryGetBoolean("nadenade", out act) && !act) return false;			// 今は使わない

		if(string.IsNullOrEmpty(touch_cid)) return false;											// タップした場所に操作可能なキャラがいない

		if(touch_time < dekopin_timeLim) return false;												// でこぴんできるくらいの時間触ってたらなでなでとして使わない

		// The pointer's bounding box must reach nade_dx in width or height.
		if(touch_rect.width < nade_dx && touch_rect.height < nade_dx) return false;					// 移動矩形がスクロールができるくらい取れてたら無理


#region NadeAnime再生
		// Plays "nadeAnime" once, using the same preAnime-then-queue scheme as the flick.
		if(!nade_aniFl) {
			JSONObject writeJo;
			if(ADVCmds.jsonCmd.TryGetObject("nadeAnime", out writeJo)) {
				writeJo.Add("name", (JSONValue)touch_cid);

				// プリアニメ
				JSONObject preAniJo;
				if(ADVCmds.jsonCmd.TryGetObject("preAnime", out preAniJo)) {
					if(preAniJo.ContainsKey("param") || preAniJo.ContainsKey("faceShape") || preAniJo.ContainsKey("faceCol")) {
						preAniJo.Add("name", (JSONValue)touch_cid);
						CmdFunc_CharAnimeCore(preAniJo);

						this.nadecoAnime = new JSONObject(writeJo);
						this.nadecoAnimeWait = 0.033333f;
						this.nadecoFrame = Time.frameCount;
					}
					else {
						preAniJo = null;
					}
				}

				if(preAniJo == null) {
					CmdFunc_CharAnimeCore(writeJo);
				}
			}
			nade_aniFl = true;
		}
#endregion

		// Setting 2 lets the waitFunc end the command while Exec_NadeDeko keeps running until the
		// finger is lifted.
		nadedekoResult = 2;

		return true;
	}

	/// <summary>
	/// Needs "answer" and shows an optional question. The speaker name comes from "icon", otherwise
	/// "nameStr", otherwise name_str0. The chosen index is written to "select" and ends the wait.
	/// </summary>
	bool CmdFunc_Sel2() {
		JSONValue ansJv;

		if(!jsonCmd.TryGetValue("answer", out ansJv)) {
			_Log("'answer' is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		List<object> textLst = null;
		JSONValue textJv;
		if(jsonCmd.TryGetValue("question", out textJv)) {
			if(textJv.Type == JSONValueType.String) {
				textLst = new List<object>();
				textLst.Add(textJv.Str);
			}
			else if(textJv.Type == JSONValueType.Array) {
				textLst = new List<object>();
				for(int i=0; i<textJv.Array.Length; i++) {
					textLst.Add(textJv.Array[i].Str);
				}
			}
			else {
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		}
		
		string iconStr;
		jsonCmd.TryGetString("icon", out iconStr);							// skipping のときが無い = iconStr は null だから気にしない

		if(textLst != null) {
			textFuncWin.SetText(textLst);
			textFuncWin.TextOut();
			textDispWin.CreateUILabels(textFuncWin.lineLst);

			backLog.Add(textFuncWin.lineLst);
			
			string iconName = string.Empty;
			string itmp;
			if(jsonCmd.TryGetString("icon", out itmp)) {
				iconName = ParamWatcher.GetShortName(itmp);
			}
			else if(ADVCmds.jsonCmd.ContainsKey("nameStr")) {
				iconName = ADVCmds.jsonCmd.GetString("nameStr");
			}
			else {
				iconName = name_str0;
			}
			labelNameArea.text = iconName;
		}
		
		JSONValue transJv;
		if(!jsonCmd.TryGetValue("trans", out transJv)) transJv = null;

		bool _finishFl = false;

		// When sel2Ctrl rejects the answers, the command logs and finishes without a selection.
		if(!sel2Ctrl.Set(ansJv, transJv, (int no)=>{
			// タップ結果
			textFuncWin.Init();
			textDispWin.Clear();

			select = no;
			ADVCore.writer2.Add("select", new Boomlagoon.JSON.JSONValue((double)select));
			_finishFl = true;
		})) {
			_Log("Set Answer failed");
			return true;
		}


		ADVCore.waitFunc = ()=>{
			if(_finishFl) {
				labelNameArea.text = string.Empty;
				return false;
			}
			return true;
		};
		return false;
	}

	bool CmdFunc_Sel2A() {
		string selectAsset;
		// Each asset name is null when its key is missing; apart from these, the flow is the same
		// as sel2.
		if(!jsonCmd.TryGetString("selectasset", out selectAsset)) selectAsset = null;
		string returnAsset;
		if(!jsonCmd.TryGetString("returnasset", out returnAsset)) returnAsset = null;

		JSONValue ansJv;

		if(!jsonCmd.TryGetValue("answer", out ansJv)) {
			_Log("'answer' is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		List<object> textLst = null;
		JSONValue textJv;
		if(jsonCmd.TryGetValue("question", out textJv)) {
			if(textJv.Type == JSONValueType.String) {
				textLst = new List<object>();
				textLst.Add(textJv.Str);
			}
			else if(textJv.Type == JSONValueType.Array) {
				textLst = new List<object>();
				for(int i=0; i<textJv.Array.Length; i++) {
					textLst.Add(textJv.Array[i].Str);
				}
			}
			else {
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		}

		if(textLst != null) {
			textFuncWin.SetText(textLst);
			textFuncWin.TextOut();
			textDispWin.CreateUILabels(textFuncWin.lineLst);

			backLog.Add(textFuncWin.lineLst);
			
			string iconName = string.Empty;
			string itmp;
			if(jsonCmd.TryGetString("icon", out itmp)) {
				iconName = ParamWatcher.GetShortName(itmp);
			}
			else if(jsonCmd.ContainsKey("nameStr")) {
				iconName = jsonCmd.GetString("nameStr");
			}
			else {
				iconName = name_str0;
			}
			labelNameArea.text = iconName;
		}
		
		JSONValue transJv;
		if(!jsonCmd.TryGetValue("trans", out transJv)) transJv = null;

		bool _finishFl = false;

		// The loaded asset dictionary and both asset names go to SetA, whose callback works like
		// the one in sel2.
		if(!sel2Ctrl.SetA(ansJv, transJv, dicLdAS, selectAsset, returnAsset, (int no)=>{
			// タップ結果
			textFuncWin.Init();
			textDispWin.Clear();

			select = no;
			ADVCore.writer2.Add("select", new Boomlagoon.JSON.JSONValue((double)select));
			_finishFl = true;
		})) {
			_Log("Set Answer failed");
			return true;
		}


		ADVCore.waitFunc = ()=>{
			if(_finishFl) {
				labelNameArea.text = string.Empty;
				return false;
			}
			return true;
		};
		return false;
	}


	bool CmdFunc_MeterUpC() {
		// Without a target character, the command fails through the script callback.
		if(string.IsNullOrEmpty(target)) {
			ADVCmds._Log("target is not setted");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		charaLvMeter.nextBtn = nextBtn;
		charaLvMeter.c3Panel = panel;

		float fr;
		double d;
		// "frame" is in 30ths of a second, and the default is 1/3 s.
		if(ADVCmds.jsonCmd.TryGetNumber("frame", out d)) fr = (float)d/30;
		else fr = 1/3f;

		Boomlagoon.JSON.JSONObject target_jo = ParamWatcher.charas.GetObject(target);
		charaLvMeter.SetJSON(target_jo);
		charaLvMeter.StartCounter(fr);

		bool wait;
		jsonCmd.TryGetBoolean("wait", out wait);
		// With "wait", the script holds until the meter finishes; otherwise the meter runs
		// alongside the script and charaMeterWait can wait for it later.
		if(wait) {
			ADVCore.waitFunc = ()=>{
				return charaLvMeter.IsExec();
			};
		}
		else {
			return true;
		}
		return false;
	}

	/// <summary>
	/// キャラLvメーター演出の終了待ち
	/// </summary>
	bool CmdFunc_WaitCMeter() {
		ADVCore.waitFunc = ()=>{
			return charaLvMeter.IsExec();
		};
		return false;
	}

	/// <summary>
	/// プレイヤーLvメーター演出
	/// </summary>
	bool CmdFunc_DispPExp() {
		// Always waits for the player meter; the duration comes from "frame" just as in
		// charaMeterUp.
		playerLvMeter.SetValue();

		float fr;
		double d;
		if(ADVCmds.jsonCmd.TryGetNumber("frame", out d)) fr = (float)d/30;
		else fr = 1/3f;
		playerLvMeter.StartCounter(fr);

		ADVCore.waitFunc = ()=>{
			return playerLvMeter.IsExec();
		};
		return false;
	}

	bool CmdFunc_Damege() {
		// Without a current camera, nothing happens.
		if(curCam == null) return true;

		camShake.m_target = curCam.gameObject;
		camShake.DoShake();
		twRed.Play(1);
		// The wait ends when the shake stops, whatever state the red tween is in.
		ADVCore.waitFunc = ()=>{
			return camShake.IsShaking();
		};
		return false;
	}

	bool CmdFunc_DispCard() {
		string name;
		if(!ADVCmds.jsonCmd.TryGetString("name", out name)) {
			ADVCmds._Log("'name' is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		bool wait = true;
		// card3 is moved to its local origin only after loading completes, and the script waits
		// until then.
		StartCoroutine(CardInit(name, 0, 1, 0, card3, ()=>{
			card3.gameObject.transform.localPosition = Vector3.zero;
			wait = false;
		}));
		ADVCore.waitFunc = ()=>{
			return wait;
		};
		return false;

	}
	bool CmdFunc_UndispCard() {
		// Hidden by moving it far off screen rather than deactivating it, so setCardPos and
		// dispCard can reuse it.
		card3.gameObject.transform.localPosition = new Vector3(0, 10000, 0);
		return true;
	}
	/// <summary>
	/// Starts from card3_top's current transform. "x" and "y" override the position, and a "trans"
	/// object passed to GetTrans may change position, rotation and scale.
	/// </summary>
	bool CmdFunc_SetCardPos() {
		Vector3 pos = card3_top.transform.localPosition;
		Quaternion rot = card3_top.transform.localRotation;
		Vector3 scl = card3_top.transform.localScale;

		double d;
		if(ADVCmds.jsonCmd.TryGetNumber("x", out d)) pos.x = (float)d;
		if(ADVCmds.jsonCmd.TryGetNumber("y", out d)) pos.y = (float)d;

		JSONObject instJo;
		if(ADVCmds.jsonCmd.TryGetObject("trans", out instJo)) {
			GetTrans(instJo, ref pos, ref rot, ref scl);
		}

		card3_top.transform.localPosition = pos;
		card3_top.transform.localRotation = rot;
		card3_top.transform.localScale = scl;

		return true;
	}

	/// <summary>
	/// ストーリー中断
	/// </summary>
	public void CBSkipBtn() {
		// Accepted only while the script runs and no fade or wipe is active.
		if(ph != 10) return;
		if(fadeCtrl.IsExec()) return;
		if(fadeCtrl.curGN != 1) return;
		if(SceneLoader.s_inst.IsFadeExec()) return;
		if(SceneLoader.s_inst.twcWipe.curGN == 3) return;

		skip_btn.GetComponent<BtnOpe>().SetActive(false,0);

		// Phase 90 waits for fade 2 to finish, then ends the scene through phases 100 and 101.
		ph = 90;
		ADVCore.CancelCmdAll();
		ADVCore.StopEntryCmd(true);
		fadeCtrl.Play(2);
	}


	/// <summary>
	/// Loads the telop scene additively and polls for its tagged root. Once it is found, the
	/// loading indicator ends, the fade-in runs for "frame"/30 s (default 0.5), and the telop
	/// starts. When the telop ends, the root is destroyed and the command finishes.
	/// </summary>
	bool CmdFunc_FadeInExCommu() {
		Application.LoadLevelAdditive("CommuExTelop");
		int _ph = 0;

		GameObject[] asroot = null;

		CommuExTelop cet = null;

		ADVCore.waitFunc = ()=>{
			switch(_ph) {
			case 0:
				// ここで生成完了
				asroot = GameObject.FindGameObjectsWithTag("CommuExTelopRoot");
				if(asroot.Length > 0 && asroot[0] != null) {
					_ph++;
					cet = asroot[0].GetComponent<CommuExTelop>();
					LoadingTC.s_inst.EndTC(() => {
						SceneLoader.s_inst.LoadingGUIOff(true);
						float _fr = 0.5f;	// Inspectorの初期値
						double d;
						if(ADVCmds.jsonCmd.TryGetNumber("frame", out d)) _fr = (float)d * 0.033333333f;
						fadeCtrl.Play(1, _fr);
						cet.StartTelop(()=>{
							_ph = 10;
						});
					});
				}
				else break;
				break;
			case 10:
				Destroy(asroot[0]);
				cet = null;
				asroot = null;
				_ph++;
				return false;
			}
			return true;
		};
		return false;
	}

	/// <summary>
	/// Like fadeinExCommu, but for the event result scene: its controller receives this component
	/// and the command ends when StartResult's callback fires.
	/// </summary>
	bool CmdFunc_DispEventResult() {
		Application.LoadLevelAdditive("CommuEventResult");
		int _ph = 0;

		GameObject[] asroot = null;

		CommuEventResult cer = null;

		ADVCore.waitFunc = ()=>{
			switch(_ph) {
			case 0:
				// ここで生成完了
				asroot = GameObject.FindGameObjectsWithTag("CommuEventResultRoot");
				if(asroot.Length > 0 && asroot[0] != null) {
					_ph++;
					cer = asroot[0].GetComponent<CommuEventResult>();
					cer.adv = this;
					cer.StartResult(()=>{
						_ph = 10;
					});
				}
				else break;
				break;
			case 10:
				return false;
			}
			return true;
		};
		return false;
	}

	/// <summary>
	/// A script-driven animation drops any queued flick or stroke animation, so it cannot override
	/// the newer one a frame later.
	/// </summary>
	protected override bool CmdFunc_CharAnime() {
		if(nadecoAnime != null) {
			nadecoAnime.Clear();
			nadecoAnime = null;
		}

		return base.CmdFunc_CharAnime();
	}
	protected override bool CmdFunc_IM_CharAnime() {
		if(nadecoAnime != null) {
			nadecoAnime.Clear();
			nadecoAnime = null;
		}

		return base.CmdFunc_IM_CharAnime();
	}

	bool CmdFunc_SendCommuEventSelData() {
		JSONObject data = null;
		// data stays null when there is no event. Otherwise it is a copy of joEvent, plus
		// "targetPoint" when eventInfo exists.
		if(CommuSelCtrl3.joEvent != null) {
			data = new JSONObject(CommuSelCtrl3.joEvent);
			if(CommuSelCtrl3.eventInfo != null)data.Add("targetPoint", (JSONValue)CommuSelCtrl3.eventInfo.GetNumber("target_point"));
		}
		ADVCore.writer2.Add("data", (JSONValue)data);

		return true;
	}

	/// <summary>
	/// Shows the multiplier as "X" plus boost_scale, so 2 becomes "X2", and plays tween 1. It waits
	/// for the tween only when "wait" is true.
	/// </summary>
	bool CmdFunc_DispBoostScale() {
		UILabel label = boost_root.GetComponentInChildren<UILabel>();
		if(label != null) {
			label.text = "X"+CommuSelCtrl3.boost_scale;
		}
		TweenCtrl tc = boost_root.GetComponentInChildren<TweenCtrl>();
		if(tc != null) {
			tc.Play(1);
		}

		bool wait;
		if(!jsonCmd.TryGetBoolean("wait", out wait)) wait = false;
		if(wait) {
			ADVCore.waitFunc = ()=>{
				bool _wait = false;
				if(tc != null) _wait = tc.IsExec();
				return _wait;
			};
			return false;
		}
		return true;
	}

	/// <summary>
	/// Plays tween 2 to hide the boost scale, with the same optional wait.
	/// </summary>
	bool CmdFunc_UndispBoostScale() {
		TweenCtrl tc = boost_root.GetComponentInChildren<TweenCtrl>();
		if(tc != null) {
			tc.Play(2);
		}

		bool wait;
		if(!jsonCmd.TryGetBoolean("wait", out wait)) wait = false;
		if(wait) {
			ADVCore.waitFunc = ()=>{
				bool _wait = false;
				if(tc != null) _wait = tc.IsExec();
				return _wait;
			};
			return false;
		}
		return true;
	}
}
