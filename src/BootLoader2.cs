/*
 * Runs the boot and title screen through a per-frame state machine in Update, keyed on ph, while
 * coroutines do the loading and server work and report back by changing ph. Start calls
 * _StartBoot, which sets ph to 1 and runs _FirstLoad alongside the logo and title tweens. Server
 * calls go through EndPoints.ExCall, whose status and text land in the shared epSt and epTxt. New
 * users pass through the account and invitation dialogs. Every path that reaches state 999 starts
 * _StartLogin, which continues to _StartLogin_Part2 or, after a recorded crash, to _RestartBattle;
 * each ends by loading MyPageV2Kicker through SceneLoader.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;
using System;
using UnityEngine.UI;

using System.Text;

//----------------------------------------------------------------------------
// class BootLoader2
//	ロード画面での様々な処理・演出を管理する
//----------------------------------------------------------------------------
public class BootLoader2 : MonoBehaviour
{
	public SoundPRIDELORTypeSet		akbset;				// AKB音声

	public GameObject			m_loadRoot;
	public TweenCtrl			m_logoSE;
	public TweenCtrl			m_logoBX;
	public TweenCtrl			m_logoSG;
	public TweenCtrl			m_logoBG;
	public GameObject			m_logoRoot;
	public TweenCtrl			m_title;
	public TweenCtrl			m_titleBG;
	public TweenCtrl			m_titleTouch;
	public TweenCtrl			m_Bridge;
	public TweenCtrl			m_titleRoot;
	public TweenCtrl			m_firstBG;
	public TweenCtrl			m_firstB1;
	public TweenCtrl			m_firstB2;
	public TweenCtrl			m_firstDlg;
	public GameObject			m_downloadRoot;
	public GameObject			m_downloadPrefab;
	public SceneLoader			m_sceneLoader;
	public UILabel				m_titleVersion;
	public UILabel				m_titleUID;
	public GameObject			m_titleBuckup;
	public window_changephone	m_changephone;

	private bool m_isTitleBgOn;
	
	// Entry point
	private int epSt;
	private string epTxt = string.Empty;
	/// <summary>
	/// Callback handed to every ExCall here; it keeps only the last call's status and text, so each
	/// caller must read epSt right after its own call, where 0 is treated as success.
	/// </summary>
	private void EpAct(int _st, string _txt)
	{
		epSt = _st;
		epTxt = _txt;
	}


	//--------------------------------------------------------
	// vital management
	//--------------------------------------------------------
	private void OnDestroy()
	{
		akbset = null;
	}

	//--------------------------------------------------------
	// Awake
	//--------------------------------------------------------
	private string[] akbs;				// play pridelor names
	//--------------------------------------------------------
	// initialize
	//--------------------------------------------------------
	private void Awake()
	{
		// Screens wider than 1280 are cut to 1280 wide with the same aspect, windowed; for example
		// 1920x1080 gives rw 0.667 and 1280x720.
		if( Screen.width > 1280f ){
			//Adreno505対策
			float sw = 1280f;
			float sh = 720f;
			float rw = sw / Screen.width;
			sh = Screen.height * rw;
			Screen.SetResolution ((int)sw,(int)sh,false);
		}
		string gpuName = SystemInfo.graphicsDeviceName;
		// Matches "adreno" in any case plus "205" anywhere in the name, then scales the current
		// width down to 640 with the same aspect.
		if( gpuName.ToLower().IndexOf( "adreno" ) != -1 && gpuName.IndexOf( "205" ) != -1 ){
			//Adreno205対策
			float sw = 640f;
			float sh = 360f;
			float rw = sw / Screen.width;
			sh = Screen.height * rw;
			Screen.SetResolution ((int)sw,(int)sh,false);
		}
		//ただしAndroid9以上はエラーが表示される為退避する
		string sOs = SystemInfo.operatingSystem;
		// Takes the text after "api-" up to the first space or comma as the API level, e.g.
		// "API-28 (…)" gives 28; without "api-" apino stays 0.
		int pos = sOs.ToLower().IndexOf("api-");
		if(pos != -1){
			sOs = sOs.Substring(pos + 4);
			string[] words = sOs.Split (new char[] { ' ', ',' });
			apino = int.Parse(words [0]);
		}

		SEADMan.InitializePlugin();

		#region init player prefs
		// Defaults are written only when the key is missing, so a value the player already chose
		// is kept.
		if(PlayerPrefs.HasKey("SkipSPMagic") == false) {
			PlayerPrefs.SetInt("SkipSPMagic", 0);
		}
		if(PlayerPrefs.HasKey("SkipBattleResult") == false) {
			PlayerPrefs.SetInt("SkipBattleResult", 0);
		}
		#endregion

		// The backup button is shown only when UIID.get returns a non-empty string.
		m_titleBuckup.SetActive ( !( string.IsNullOrEmpty(UIID.get ()) ) );

	}

	//--------------------------------------------------------
	// _StartBoot
	//	起動時
	//--------------------------------------------------------
	private int apino = 0;
	IEnumerator _StartBoot()
	{
		// API level 17 or higher gets full screen, lower (or unknown, 0) stays windowed; the same
		// choice is applied again one frame later.
		if( apino >= 17 ){
			Screen.fullScreen = true;
		}else{
			Screen.fullScreen = false;
		}
		m_titleVersion.text = "Ver." + GetNativeInfo.getFlurryAgentVersion();
		// ph 1 starts the logo sequence in Update, and clearing isClickOK lets a background tap
		// skip ahead.
		ph = 1;
		isClickOK = false;

		m_isFirstLoadEnd = false;
		StartCoroutine(_FirstLoad());

		yield return null;
		if( apino >= 17 ){
			Screen.fullScreen = true;
		}else{
			Screen.fullScreen = false;
		}
	}
	
	private bool m_isFirstLoadEnd;
	private bool m_isLoadingIconOn;
	private IEnumerator _FirstLoad()
	{
		// Without the sound plugin, the error dialog is shown if its text exists (otherwise a
		// one-second wait) before returning home with login.
		if (SEADMan.m_isInitialized == false)
		{
			MsgDlgCore.TextData data = MsgDlg.Find("SEAD_init_error");
			if (data != null)
			{
				bool dlgClose = false;
				ErrDlg.Open(data, (result) => dlgClose = true);
				while (dlgClose == false)
					yield return null;
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
			}

			SceneLoader.GoHomeWithLogin();
		}

		// SE
		if (akbset != null) {
			while(SEADMan.m_isInitialized == false)
				yield return null; // wait for initialization

			bool fl = true;
			SoundPRIDELORSet ss = gameObject.GetComponent<SoundPRIDELORSet>();
			// Each voice clip name is cut at its first '.', e.g. "voice01.wav" becomes "voice01",
			// for SEADMan.Play in state 11 and _PlaySE2Core.
			akbs = new string[ss.pridelor.Length];
			for (int i=0; i<ss.pridelor.Length; i++)
				akbs[i] = ss.pridelor[i].name.Substring(0, ss.pridelor[i].name.IndexOf('.')); // for SEAD

			// Waits until Entry reports completion through its callback.
			akbset.Entry(()=>{fl = false;});
			while(fl == true)
				yield return null;
		}

		//リプレイのインスタンス
		ReplayVideo.Init();

		// State 11 turns the loading icon on if it reaches the title before this load ends; it is
		// turned off here.
		if(m_isLoadingIconOn){
			SceneLoader.s_inst.LoadingIconOff();
			m_isLoadingIconOn = false;
		}
		
		// Gates the title BGM, the first voice and the state 13 tap until this point.
		m_isFirstLoadEnd = true;
	}

	private IEnumerator _StartReadyAsset(System.Action act = null)
	{
		// check version
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.check_server(), EpAct));
		// A failed server check shows the error and returns home; act is not run, and a login
		// waiting on this check stops too.
		if (epSt != 0) {
			yield return StartCoroutine(ErrDlg.OpenSAErr(epSt, true));
			SceneLoader.GoHomeWithLogin();
			StopAllCoroutines();
			yield break;
		}

		// set AssetBundle informations
		yield return StartCoroutine(SceneLoader.s_inst.SetAssetVersions());

		// act runs only after the server check and asset versions succeed; the new-account path
		// starts account creation from it.
		if( act != null ){
			act();
		}
	}

	//--------------------------------------------------------
	// _StartCreateAccount
	//	アカウント作成
	//--------------------------------------------------------
	IEnumerator _StartCreateAccount(string code)
	{
		// The code is the invitation code, empty when not asked for; the trailing true is passed
		// on to ExCall.
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.create_user(code), EpAct, true));

		// On failure the search button on the invitation dialog is re-enabled and ph 22 shows that
		// dialog again; on success ph 32 waits for it to close and moves on to download. isClickOK
		// true keeps taps from moving the state in either case.
		if (epSt != 0) {
			yield return StartCoroutine(ErrDlg.OpenSAErr(epSt, true));
			isClickOK = true;
			window_invitationcode wincode = m_firstDlg.gameObject.GetComponent<window_invitationcode>();
			BtnOpe bope = wincode.m_search.gameObject.GetComponent<BtnOpe>();
			bope.ReleaseAutoDisable();
			ph = 22;
		} else {
			isClickOK = true;
			ph = 32;
		}
	}

	//--------------------------------------------------------
	// _StartLogin
	//	ログイン処理
	//--------------------------------------------------------
	IEnumerator _StartLogin()
	{
		yield return StartCoroutine(_StartReadyAsset());

		// login
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.login(), EpAct));
		if (epSt != 0)
		{
			yield return StartCoroutine(ErrDlg.OpenSAErr(epSt, true));
			SceneLoader.GoHomeWithLogin();
			yield break;
		}

		// check repair_buy flag
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.repair_buy(true, false, true), EpAct));

		// master data
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.masterdata2(), EpAct));

		// A crash recorded by CrashWatch routes through battle recovery first; otherwise normal
		// login goes on.
		if (CrashWatch.IsCrashed() == true)
			StartCoroutine(_RestartBattle());
		else
			StartCoroutine(_StartLogin_Part2());
	}

	//--------------------------------------------------------
	// _StartLogin_Part2
	//	ログイン処理詳細
	//--------------------------------------------------------
	IEnumerator _StartLogin_Part2()
	{
		/* system set */
		SceneLoader.s_inst.UpdateProgressPlus(1);

		//削除の為の規正
		{
			// Waits one frame before removing these keys.
			yield return true;
			PlayerPrefs.DeleteKey("mv2kNext");
			PlayerPrefs.DeleteKey("mv2kBGM");
		}

		// fromboot is set only on this path, not at the end of _RestartBattle.
		PlayerPrefs.SetInt("fromboot", 1);
		SceneLoader.s_inst.KickoffBuiltinScene = "MyPageV2Kicker";
		SceneLoader.s_inst.AssetBundleNames = new string[] {"CH_shader"};
		SceneLoader.s_inst.Go();
	}

	//--------------------------------------------------------
	// _RestartBattle
	//	戦闘の再開処理
	//--------------------------------------------------------
	IEnumerator _RestartBattle()
	{
		JSONObject jo = null;

		// The saved data is stored without its opening brace, so "{" is put back before parsing;
		// empty data drops the crash record and logs in normally.
		string s = PlayerPrefsEnc.GetString("nkstrings", null, 0, string.Empty);
		if (string.IsNullOrEmpty(s) == true)
		{
			CrashWatch.DelPrefs();
			StartCoroutine(_StartLogin_Part2());
			yield break;
		}

		jo = JSONObject.Parse("{" + s);


		JSONArray ja = new JSONArray();

		bool bRetry = false;

		JSONObject jo0;
		string dataHash;
		string hash;

		//破損
		while (true)
		{
			// Asks the server for the three crash slots; ja is cleared at the loop's end so a
			// retry does not send the keys twice.
			ja.Add("crash_d0");
			ja.Add("crash_h0");
			ja.Add("crash_h1");

			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.load_client_data(ja), EpAct, true));
			if (epSt == 0)
				break;

			yield return StartCoroutine(ErrDlg.OpenSAErr(epSt, true));

			bRetry = true;
			int csel = 0;
			// After the error dialog, choice 0 gives up recovery and logs in normally; any other
			// choice repeats the request.
			MsgDlg.Open("crash_recover_e0", (int res) => { csel = res; bRetry = false; }, false);
			while (bRetry == true)
				yield return null;
			if (csel == 0)
			{
				CrashWatch.DelPrefs();
				StartCoroutine(_StartLogin_Part2());
				yield break;
			}
			ja.Clear();
		}

		jo0 = JSONObject.Parse(epTxt);

		// The server's crash_h0 value must equal the hash of the local data for recovery to go on.
		dataHash = jo0["data"].Obj["crash_h0"].Obj.GetString("value");
		hash = PlayerPrefsEnc.Hash(s);

		//hash違いはクリア
		if (dataHash != hash)
		{
			string dv;
			// On a hash mismatch, data whose "dv" is missing or differs from CrashWatch.dv_str is
			// dropped silently; matching dv shows crash_recover_e1 first. Both cases drop the data
			// and log in normally.
			if (jo.TryGetString("dv", out dv) == false)
				dv = string.Empty;
			if (dv != CrashWatch.dv_str)
			{
				CrashWatch.DelPrefs();
				StartCoroutine(_StartLogin_Part2());
				yield break;
			}
			bRetry = true;
			MsgDlg.Open("crash_recover_e1", (int res) => {  bRetry = false; }, false);
			while (bRetry == true)
				yield return null;
			CrashWatch.DelPrefs();
			StartCoroutine(_StartLogin_Part2());
			yield break;
		}

		//破損データがないかを把握する
		CrashWatch.SetHash(0, dataHash);
		CrashWatch.jo0 = jo;

		int count = (int)jo.GetNumber("cnt");

		// An optional second slot is decoded with the server's crash_h1; a null result deletes the
		// key instead of loading it.
		if (PlayerPrefs.HasKey("nkstrings2"))
		{
			dataHash = jo0["data"].Obj["crash_h1"].Obj.GetString("value");
			s = PlayerPrefsEnc.GetString("nkstrings2", dataHash, 1, string.Empty);
			if (s == null)
			{
				PlayerPrefs.DeleteKey("nkstrings2");
				PlayerPrefs.Save();
			}
			else
			{
				s = "{" + s;
				CrashWatch.jo1 = JSONObject.Parse(s);
				CrashWatch.SetHash(1, dataHash);
			}
		}

		bRetry = true;
		int cmd = 0;
		// cnt counts earlier recovery attempts: 0 shows crash_recover_0, 1 or more shows
		// crash_recover_1; answer 1 drops the data.
		MsgDlg.Open(count >= 1 ? "crash_recover_1" : "crash_recover_0", (int res) => { cmd = res; bRetry = false; }, false);
		while (bRetry == true)
			yield return null;
		if (cmd == 1)
		{
			CrashWatch.DelPrefs();
			StartCoroutine(_StartLogin_Part2());
			yield break;
		}
		// Raising cnt (0 becomes 1) makes the next recovery of this data show crash_recover_1.
		jo["cnt"] = count + 1;

		//データ保存
		CrashWatch.SetData0(jo, out dataHash);

		JSONObject saveParam = new JSONObject();
		saveParam.Add("crash_h0", dataHash);

		//セーブ実行(完了を確認する)
		while (true)
		{
			// Retries until the save succeeds; status 4094 deletes the local data and stops
			// retrying, and any other error shows its dialog and tries again.
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.save_client_data(saveParam), EpAct, true));
			if (epSt == 0)
				break;
			if (epSt == 4094)
			{
				PlayerPrefs.DeleteKey("nkstrings");
				break;
			}

			MsgDlgCore.TextData errData = ErrDlg.FindSAErr(epSt);
			bRetry = true;
			ErrDlg.Open(errData, (int ret) => { bRetry = false; }, true, null);
			while (bRetry == true)
				yield return null;
		}

		UnityEngine.PlayerPrefs.Save();

		// Progress moves 5, then 1 before each of the two following server calls, and 1 more
		// before loading the same scene as _StartLogin_Part2.
		SceneLoader.s_inst.UpdateProgressPlus(5);
		yield return true;

		SceneLoader.s_inst.UpdateProgressPlus(1);
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.check_masterdata(), EpAct, true));

		SceneLoader.s_inst.UpdateProgressPlus(1);
		//教示情報の取得
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.SetTutorialAdd(), EpAct, true));

		SceneLoader.s_inst.UpdateProgressPlus(1);
		SceneLoader.s_inst.KickoffBuiltinScene = "MyPageV2Kicker";
		SceneLoader.s_inst.AssetBundleNames = new string[] { "CH_shader" };
		SceneLoader.s_inst.Go();

	}

	void _PlaySE2()
	{
		StartCoroutine(_PlaySE2Core());
	}
	private IEnumerator _PlaySE2Core()
	{
		yield return new WaitForSeconds(0.4f);
		// Plays the last voice entry 0.4 seconds after state 13 finds the first voice has ended.
		sid = SEADMan.Play(akbs[akbs.Length - 1], 0, SEADMan.soundType.ETC);
	}

	/// <summary>
	/// Stays -1 until _StartBoot sets 1; values with no case below leave Update idle until a
	/// coroutine or callback changes ph.
	/// </summary>
	private int ph = -1;
	/// <summary>
	/// When true, background taps are ignored; each accepted tap sets it back to true.
	/// </summary>
	private bool isClickOK = true;
	//--------------------------------------------------------
	// start()
	//--------------------------------------------------------
	private string      sid;			// sound IDs
	private bool		isSE1;		// SE is played ?
	/// <summary>
	/// isSE1 and isSE2 make each title voice play at most once.
	/// </summary>
	private bool		isSE2;

	void Start()
	{
		SceneLoader.s_inst.m_LoadingGUI2.SetActive(false);
		SceneLoader.s_inst.m_LoadingIcon.SetActive(false);
		SceneLoader.s_inst.m_ConnectingIcon.SetActive(false);
		// Hands the loading root to the scene loader before the boot coroutine starts.
		m_sceneLoader.m_loadTop = m_loadRoot;
		StartCoroutine(_StartBoot());
	}

	/// <summary>
	/// Set by OnClickBG and consumed once in Update after the state switch.
	/// </summary>
	private bool m_IsClickBG;
	void Update()
	{

		{
			switch (ph)
			{
				//ロゴ紋章表示
			case 1:
				if (m_logoSE == null)
				{
					ph = 3;
					break;
				}
				m_logoSE.Play(1);
				ph++;
				break;
			case 2:
				if (m_logoSE.IsExec() == false)
					ph++;
				break;

				//ロゴＢ表示
			case 3:
				if (m_logoBX == null)
				{
					ph = 5;
					break;
				}
				m_logoBX.Play(1);
				ph++;
				break;
			case 4:
				// After logo B the SG logo is skipped; states 5 and 6 run only when logo B is not
				// assigned.
				if (m_logoBX.IsExec() == false)
					ph = 7;
				break;


				//ロゴ表示
			case 5:
				if (m_logoSG == null)
				{
					ph = 7;
					break;
				}
				m_logoSG.Play(1);
				ph++;
				break;
			case 6:
				if (m_logoSG.IsExec() == false)
					ph++;
				break;

			case 7:
				m_logoBG.Play(3);
				ph++;
				break;
			case 8:
				if (m_logoBG.IsExec() == false)
					ph++;
				break;

				//ロゴ待機
			case 9:
				// BGM starts here only if the first load already ended; state 11 starts it again
				// otherwise.
				if (m_isFirstLoadEnd)
				{
					SEADMan.PlayBGM("title");
				}
				m_logoRoot.SetActive(false);
				if (EndPoints.AccountState == true)
				{
					string ucid = PlayerPrefs.GetString("UCID", string.Empty);
					if (string.IsNullOrEmpty(ucid))
						m_titleUID.text = string.Empty;
					else
						m_titleUID.text = "ID:" + ucid;
				}
				else
					m_titleUID.text = string.Empty;
				m_title.Play(1);
				ph++;
				break;
			case 10:
				if (m_title.IsExec() == false)
					ph++;
				break;

			// Reached by a tap during the logos or title: the title jumps straight to its shown
			// state with Play(2).
			case 10000 + 11:
				if (m_isFirstLoadEnd)
				{
					SEADMan.PlayBGM("title");
				}
				m_logoRoot.SetActive(false);
				if (EndPoints.AccountState == true)
				{
					string ucid = PlayerPrefs.GetString("UCID", string.Empty);
					if (string.IsNullOrEmpty(ucid))
						m_titleUID.text = string.Empty;
					else
						m_titleUID.text = "ID:" + ucid;
				}
				else
					m_titleUID.text = string.Empty;
				m_title.Play(2);
				ph = 11;
				break;
			case 11:
				// State 11 repeats every frame until the first load ends; the logo references are
				// dropped and m_isTitleBgOn keeps the background tween to one play.
				m_logoBG = null;
				m_logoSE = null;
				m_logoBX = null;
				m_logoSG = null;
				m_logoRoot = null;

				if (m_isTitleBgOn == false)
				{
					m_isTitleBgOn = true;
					m_titleBG.Play(1);
				}
				if (m_isFirstLoadEnd == false)
				{
					// 読み込みが終わっていない時インジケータ表示
					if (m_isLoadingIconOn == false)
					{
						SceneLoader.s_inst.LoadingIconOn();
						m_isLoadingIconOn = true;
					}
				}
				else
				{
					// SE1 callSE
					if (isSE1 == false)
					{
						isSE1 = true;
						if (akbs.Length > 2)
						{
							// Range's upper bound is exclusive, so the index runs 1 to Length-2,
							// e.g. 5 entries give 1 to 3, leaving out the first and last entries.
							int i = UnityEngine.Random.Range(1, akbs.Length - 1);
							sid = SEADMan.Play(akbs[i], 0, SEADMan.soundType.ETC);
						}
					}
					m_titleTouch.Play(2);
					SEADMan.PlayBGM("title");
					ph++;
				}
				break;
			case 12:
				if (m_titleBG.IsExec() == false)
				{
					ph = 10000 + 12;
					// 10012 idles until the sign-in callback arms taps and moves to 13.
					StartCoroutine(GooglePlaySignIn( () => { isClickOK = false; ph = 13; } ));
				}
				break;
				
			case 10000 + 12:
				break;
				
			case 13:				
				if (isSE2 == false && akbs.Length > 2)
				{
					// The second voice waits until the first sound id no longer exists.
					if (SEADMan.IsExist(sid) == false)
					{
						isSE2 = true;
						_PlaySE2();
					}
				}
				break;
			case 14:
				// An existing account goes straight to login through 200; otherwise the new-game
				// buttons are shown.
				if (EndPoints.AccountState == true)
				{
					m_firstBG.gameObject.SetActive(false);
					SceneLoader.s_inst.LoadingGUIOn(true);

					m_loadRoot.SetActive(true);
					ph = 200;
				}
				else
					ph++;

				m_titleRoot.Play(3);		// タイトル用ドロップシャドウを消す
				break;

			case 15:
				if (m_titleRoot.IsExec() == false)
					ph++;
				break;
			case 16:
				m_firstB1.Play(1);
				m_firstB2.Play(1);
				ph++;
				break;
			case 17:
				if (m_firstB1.IsExec() == false &&
				    m_firstB2.IsExec() == false)
					ph++;
				break;
			// Waits for OnClickNew to set 19.
			case 18:
				break;

			case 19:
				m_firstB1.Play(3);
				m_firstB2.Play(3);
				ph++;
				break;
			case 20:
				if (m_firstB1.IsExec() == false &&
				    m_firstB2.IsExec() == false)
				{
					// After hiding the buttons, account creation starts only once the server check
					// and asset versions succeed; both branches set 31 to wait for the result.
					StartCoroutine(_StartReadyAsset(() =>
						{
							if( NetworkConfig.InReview == true ){
								StartCoroutine(_StartCreateAccount(string.Empty));
								ph = 31;
							}else{
								StartCoroutine(_StartCreateAccount(string.Empty));
								ph = 31;
							}

						}));
					ph++;
				}
				break;

			case 21:
				break;

			case 22:
				{
					// Points the invitation dialog's events back here so OnClickCloseDialg
					// receives its submit.
					window_invitationcode wincode = m_firstDlg.gameObject.GetComponent<window_invitationcode>();
					wincode.EventTarget = gameObject;
					wincode.m_searchID.enabled = true;
					m_firstDlg.Play(1);
					ph++;
					break;
				}
			case 23:
				if (m_firstDlg.IsExec() == false)
					ph++;
				break;

			case 24:
				break;

			case 30:
				m_firstDlg.Play(3);
				ph++;
				break;
			case 31:
				break;
			case 32:
				// Once the dialog tween ends, the first background is hidden and the download step
				// begins.
				if (m_firstDlg.IsExec() == false)
					ph = 100 + 3;
				break;
			case 100 + 3:
				m_firstBG.Play(3);
				ph++;
				break;
			case 100 + 4:
				if (m_firstBG.IsExec() == false)
				{
					// Stays in this state, checking each frame, until the first background has
					// finished and AssetFiles.canUse is true.
					if (AssetFiles.canUse == true)
					{
						GameObject go = (GameObject)Instantiate(m_downloadPrefab, Vector3.zero, Quaternion.identity);
						m_loadRoot.SetActive(true);
						m_sceneLoader.m_LoadingGUI2.gameObject.SetActive(false);

						// Parenting under DontDestroyOnLoadObjects keeps the download UI alive
						// across scene loads; ph 105 has no case, so the state waits for Init's
						// callback to set 999.
						go.transform.parent = GameObject.Find("DontDestroyOnLoadObjects").transform;
						go.transform.localScale = Vector3.one;
						go.transform.localPosition = Vector3.zero;
						m_sceneLoader.m_LoadingGUID = go;
						ph++;

						go.GetComponent<downloading_root>().Init(() => {
							SceneLoader.s_inst.LoadingGUIOn(true);
							ph = 999;
						});
					}
				}
				break;
			case 100 + 11:
				m_titleRoot.Play(0);
				m_titleTouch.Play(2);
				m_titleBG.Play(1);
				ph++;
				break;
			case 100 + 12:
				if (m_titleBG.IsExec() == false)
				{
					isClickOK = false;
					ph++;
				}
				break;
			case 100 + 14:
				m_loadRoot.SetActive(true);
				ph = 200;

				m_titleRoot.Play(3);		// タイトル用ドロップシャドウを消す
				break;

			case 200:
				if (m_titleRoot.IsExec() == false)
					ph = 999;
				break;

			case 300:
				m_firstB1.Play(3);
				m_firstB2.Play(3);
				ph++;
				break;
			case 301:
				if (m_firstB1.IsExec() == false &&
				    m_firstB2.IsExec() == false)
					ph = 999;
				break;
				
			case 998:
				break;

			// ph 0 has no case, so login is started only once.
			case 999:
				{
					StartCoroutine(_StartLogin());
					ph = 0;
					break;
				}
			}
		}
		if (m_IsClickBG)
		{
			m_IsClickBG = false;

			// At 13 a tap continues only after the first load has ended, otherwise taps are
			// re-armed; at 113 it always continues; anywhere else it skips to the title.
			if (isClickOK == false)
			{
				isClickOK = true;
				if (ph == 13 || ph == 100 + 13)
				{
					if (ph == 13)
					{
						if (m_isFirstLoadEnd == false)
							isClickOK = false;
						else
							ph++;
					}
					else
						ph++;
				}
				else
				{
					ph = 10000 + 11;
				}
			}
		}

		// Back on Android quits only in states 11 to 20, the title and new-game buttons.
		if( Application.platform == RuntimePlatform.Android && 
		    Input.GetKeyUp(KeyCode.Escape) == true && 
		    ph >= 11 && ph < 21 )
		{
			Application.Quit();
		}

	}

	private bool isInfoWebViewOpened = false;
	//--------------------------------------------------------
	// OnGUI関数群
	//--------------------------------------------------------
	public void OnClickBG()
	{
		m_IsClickBG = true;
	}
	public void OnClickCloseDialg(GameObject go)
	{
		// Accepts the submit only while the dialog is fully shown (23 or 24), so one code is sent
		// per opening; 30 closes the dialog while the account is created.
		if (ph < 23 || ph > 24)
			return;

		window_invitationcode wincode = go.GetComponent<window_invitationcode>();
		string code = wincode.m_searchID.value;
		StartCoroutine(_StartCreateAccount(code));
		ph = 30;
	}
	public void OnClickNew()
	{
		// Moves from the new-game buttons (state 18) to hiding them and creating the account.
		ph = 19;
	}
	public void OnClickContinue()
	{
		Application.OpenURL(NetworkConfig.DALTALORContinueURL);
		SceneLoader.GoHomeWithLogin();
	}
	public void OnClickBridge()
	{
		Application.OpenURL (NetworkConfig.DALTALORBridgeURL);
	}

	private IEnumerator _cache()
	{
		// select stays -1 until the dialog answers; only answer 1 clears the asset bundle cache
		// and the master data cache.
		int select = -1;
		MsgDlg.Open("cache_clear", (int res) => {select = res;}, false);
		while (select < 0)
			yield return null;

		MsgDlg.Close();
		yield return null;

		if (select == 1)
		{
			Caching.CleanCache();
			EndPoints.delete_master_cache();
		}

		MsgDlg.CloseBg();
		yield return null;
	}

	public void OnClickCache()
	{
		// The background opened here is closed at the end of _cache.
		MsgDlg.OpenBg();
		StartCoroutine(_cache());
	}


	public void OnClickRegist()
	{
		m_changephone.EventTerget = this.gameObject;
		m_changephone.gameObject.SetActive (true);
	}
	private bool isWebOpen;
	public void OnClickOpenURL( GameObject go )
	{
		// Marks the browser as open so OnApplicationPause removes the dim background when the app
		// resumes.
		isWebOpen = true;
		MsgDlg.OpenBg ();
		m_changephone.gameObject.SetActive (false);
		Application.OpenURL (NetworkConfig.DALTALORRegistURL);
	}
	public void OnClickCloseDialg2( GameObject go )
	{
		m_changephone.gameObject.SetActive (false);
	}
	public void OnApplicationPause(bool pause)
	{
		if (pause == false)
		{
			if( isWebOpen == true ){
				isWebOpen = false;
				MsgDlg.CloseBg ();
			}
		}
	}

	//--------------------------------------------------------
	// OnClickOpenURL
	//	お知らせ情報
	//--------------------------------------------------------
	public void OnClickOpenURL ()
	{
		isInfoWebViewOpened = true;
		SceneLoader.s_inst.FadeOut (0.0f);
		SceneLoader.s_inst.FadePostionSet (0.0f, -76.0f);

		Webbase.displayMode = Webbase.WebDisplayMode.TITLEINFO;
		// When the web view exits, the fade position is reset, the screen fades back in and the
		// web view's object is destroyed.
		Webbase.exitFunc = (GameObject obj) => {
			SceneLoader.s_inst.FadePostionSet (0.0f, 0.0f);
			isInfoWebViewOpened = false;
			SceneLoader.s_inst.FadeIn (0.0f);
			GameObject.Destroy (obj);
		};
		UnityEngine.SceneManagement.SceneManager.LoadScene ("Webbase",UnityEngine.SceneManagement.LoadSceneMode.Additive);

	}

	//--------------------------------------------------------
	// DL1st
	//--------------------------------------------------------
	private IEnumerator DL1st()
	{
		TextAsset ta = null;

		{
			bool end = false;
			AssetBundleContainer ac = null;
			string ldReqId = null;
			// Waits for the bundle load callback, reads the dl1st text asset if the bundle came
			// back, then releases the load request in either case.
			ldReqId = AssetBundleMan.s_inst.Load("dl1st", (AssetBundleContainer p) => {end = true; ac = p;}, 0);
			while (end == false)
				yield return null;
			if (ac != null)
			{
				yield return ac.LoadAsset<TextAsset>("dl1st");
				ta = ac.AssetObj as TextAsset;
			}
			AssetBundleMan.s_inst.Unload(ldReqId);
		}
			
		if (ta == null)
			yield break;

		JSONObject jo = JSONObject.Parse(ta.text);
		int count = 0;

		JSONArray ja;
		if (jo.TryGetArray("files", out ja) == true)
		{
			int progOrg = SceneLoader.s_inst.GetProgressPersent();

			foreach (JSONValue jv in ja)
			{
				// Paths starting with "sounds/bgm/" download in the foreground; every other file
				// downloads in the background.
				bool background = (jv.Str.IndexOf("sounds/bgm/") != 0) ? true : false;
				yield return StartCoroutine(SceneLoader.s_inst.DownloadFile(jv.Str, (string str) => {}, background));
				count++;
				// The file list adds up to 10 progress points in integer steps, e.g. 3 files after
				// the first add 10/3 = 3.
				SceneLoader.s_inst.UpdateProgress (progOrg + count * 10 / ja.Length);
			}
		}

		ja = null;
		jo.Clear();
		jo = null;
	}
	private IEnumerator GooglePlaySignIn(System.Action endCB)
	{
		// Waits one frame, then runs the callback.
		yield return null;
		if (endCB != null)
			endCB();
	}

}
