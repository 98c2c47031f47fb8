/*
 * Drives the my-page screen as a per-frame phase machine in Update, with the current phase held in
 * ph. It waits for parameters, then runs StartSA to fetch the main-menu data (or tutorial JSON)
 * and fill the button badges. It then waits for the ADV layer while advancing the loading bar,
 * fades in, and idles in phase 30. In phase 30 it handles touches, rotates the notice banners and
 * runs the gacha fever display. Button clicks, web-view links, guide and banner buttons and
 * shortcuts write a destination into btnName, drop m_isGo and move ph to 40 (or 60). Those phases
 * fade out, end the page, and NextScene turns btnName into a scene load by substring match. Awake
 * must build the banner list before StartSA reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;

/// <summary>
/// マイページ
/// </summary>
[Serializable]
public class MyPageV2 : MonoBehaviour {
	/// <summary>
	/// Current phase of the Update state machine. Phases without a case (1, 5, 31, 43) are waiting
	/// states left only by a callback that assigns ph.
	/// </summary>
	public int		ph;
	/// <summary>
	/// Destination key that NextScene matches by substring. It is set by OnClick, OnClickPresent,
	/// CallFromInfoWebView, NotifySC, the BP sequence and the tutorial end in phase 30.
	/// </summary>
	private string		btnName = string.Empty;
	/// <summary>
	/// Response of the main-menu endpoint, filled by StartSA and passed to ParamWatcher.SetData.
	/// </summary>
	public JSONObject	jobj;

	private CharaAnimeSet	charaAnimeSet;

	public UISprite			winCharIcon;

	public Camera			nguiCam;
	public UILabel			textArea;
	public Renderer			bgRenderer;
	public ADVMPS2			advmps;
	private Camera			curCam;
	private float			fieldOfView0;
	public StatusBar		stBar;
	public TweenCtrl		fadeCtrl;
	public UIWidget			maskCtrl;
	public MainMenuMain		m_MainMenuMain;
	public GameObject	presentIcon;

	/// <summary>
	/// Percent already shown by SceneLoader when Start ran.
	/// </summary>
	private int				progOrg;
	/// <summary>
	/// Percent currently reported. UpdateLoadProgress only moves it toward 100.
	/// </summary>
	private int				progCur;
	/// <summary>
	/// Loading steps: progTS_t is the expected total, progTS_c0 the steps already turned into
	/// progress, and progTS_c the steps completed so far.
	/// </summary>
	private int				progTS_t = 7,
							progTS_c0,
							progTS_c;
	private Tutorial.Progress	tutorialProg;
	private bool		tutoEnd;

	public GameObject		touch_good;

	/// <summary>
	/// Banners whose time window contains the current time, kept in the order the master table
	/// yielded them.
	/// </summary>
	private List<MstInformation>	jaBanners = new List<MstInformation>();
	/// <summary>
	/// Indices into jaBanners sorted for display order. BannerSetUp and the rotation in phase 30
	/// index through this list.
	/// </summary>
	private List<int>	jaBannerIdx = new List<int>();
	private	Texture2D	bannerTex;
	/// <summary>
	/// Banner now on screen. CBBannerBtn reads its cmd.
	/// </summary>
	private MstInformation	joBanner;
	/// <summary>
	/// Position in jaBannerIdx of the last banner BannerSetUp handled, whether or not its image
	/// loaded.
	/// </summary>
	private int			curBannerIdx;
	/// <summary>
	/// Seconds between banner rotations in phase 30.
	/// </summary>
	public float		bannerInterval = 30;
	/// <summary>
	/// Seconds accumulated since the last BannerSetUp finished.
	/// </summary>
	private float		bannerTC;
	/// <summary>
	/// True while a BannerSetUp coroutine runs. It pauses rotation and holds phases 41 and 61 until
	/// the download ends.
	/// </summary>
	private bool		isBannerLoading;
	public GameObject	goBanner;
	public UITexture	goBannerUITex;
	public UISprite		sprGachaButton;
	public TweenCtrl	twcFever;
	public GameObject	feverFx;
	/// <summary>
	/// Local time at which the fever display ends, computed in StartSA from fever_remain.
	/// </summary>
	private DateTime	feverLimit;
	/// <summary>
	/// Steps of the gacha fever display that phase 30 advances once per frame.
	/// </summary>
	public enum FeverStep {
		NoAct,
		Start,
		Disp,
		OutWait,
	};
	private FeverStep	feverStep;

	// マイページメインメニュー
	public GameObject		m_playerrank_position;
	public playerrank_root	m_playerRank;

	public GameObject[]		m_torophy_position;
	public GameObject[]		m_torophy_text;

	/// <summary>
	/// True while the quit confirmation from the escape key is open. Phase 40 then cancels the
	/// leave.
	/// </summary>
	private bool		isQuitDialog;
	private string ldReqId;
	/// <summary>
	/// True while the start-info web view is open, so TouchAction ignores taps.
	/// </summary>
	private bool isInfoWebViewOpened;
	/// <summary>
	/// Input gate: clicks, guide and banner buttons and shortcuts act only while it is true. Every
	/// leave request clears it.
	/// </summary>
	private bool	m_isGo;
	private static Action	awf;

	/// <summary>
	/// Fades out and drops references to scene objects and banner data. The banner UITexture's
	/// mainTexture is cleared before its own reference is dropped.
	/// </summary>
	private void	OnDestroy() {
		SceneLoader.s_inst.FadeOut(0);
		winCharIcon = null;
		nguiCam = null;
		textArea = null;
		bgRenderer = null;
		advmps = null;
		curCam = null;
		stBar = null;
		btnName = null;
		fadeCtrl = null;
		maskCtrl = null;
		m_MainMenuMain = null;
		touch_good = null;
		jaBannerIdx.Clear();
		jaBannerIdx = null;
		jaBanners.Clear();
		jaBanners = null;
		joBanner = null;
		bannerTex = null;
		goBanner = null;
		goBannerUITex.mainTexture = null;
		goBannerUITex = null;
		sprGachaButton = null;
		twcFever = null;
		feverFx = null;
		m_playerrank_position = null;
		m_playerRank = null;
		m_torophy_position = null;
		m_torophy_text = null;
		if (jobj != null)
		{
			jobj = null;
		}

	}
	void Awake()
	{
		// Mask stays hidden until phase 20 starts the fade-in tween.
		maskCtrl.gameObject.SetActive(false);
		SceneLoader.s_inst.FadeIn(0);
		// The callback handed to the loading timer turns the loading GUI on.
		LoadingTC.s_inst.BeginTC(() => {
			SceneLoader.s_inst.LoadingGUIOn(true);
		});

		joBanner = null;
		jaBannerIdx.Clear();
		jaBanners.Clear();
		// Collects only entries of type "banner" whose start and end bracket the current UTC time.
		// Both comparisons are strict, so a banner is excluded at the exact instant its start or
		// end equals now.
		foreach (var s in ParamWatcher.mst_information_array.index) {
			if (s.Value.type != "banner")		continue;
			DateTime	dts = ParamWatcher.UnixTimeToDateTime(s.Value.startdate);
			DateTime	dte = ParamWatcher.UnixTimeToDateTime(s.Value.enddate);
			if (dts < ParamWatcher.GetDateTimeUtcNow() && ParamWatcher.GetDateTimeUtcNow() < dte) {
				// The index is taken before Add, so it equals the new element's position in
				// jaBanners.
				jaBannerIdx.Add(jaBanners.Count);
				jaBanners.Add(s.Value);
			}
		}
		// The comparator subtracts a from b, which orders by priority descending, then by
		// startdate descending. Example: priorities 5 and 3 put the 5 first. With equal
		// priorities, startdates 200 and 100 put 200 first.
		jaBannerIdx.Sort(( a, b ) => {
			if (jaBanners[b].priority != jaBanners[a].priority) {
				return (int)(jaBanners[b].priority - jaBanners[a].priority);
			}
			return jaBanners[b].startdate - jaBanners[a].startdate;
		});
		// No download is running yet. StartSA launches the first one.
		isBannerLoading = false;
	}

	// Use this for initialization
	void Start ()
	{
		ShortCutCtrl.SetActive(true);
		// Registers CheckSC to decide whether the shortcut panel may act now, and NotifySC to
		// start leaving when a shortcut is chosen.
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.MyPage, CheckSC, NotifySC);

		ADVCore.SetUp();

		// MainMenuMain sends its button events to this object, which reach OnClick.
		m_MainMenuMain.m_EventTarget = gameObject;
		// The first UpdateLoadProgress counts one of seven steps, because progTS_c0 starts at 0.
		// Example: with progOrg 30, st is 1 and the gain is (100-30)*(1/7)*0.9 = 9, so the bar
		// shows 39.
		progOrg = SceneLoader.s_inst.GetProgressPersent();
		progCur = progOrg;
		progTS_c = 1;
		progTS_t = 7;
		UpdateLoadProgress();

		tutorialProg = Tutorial.GetProgress();
		// A tutorial in progress disables every registered button. Below step 900 it also hides
		// the event button, and repositionNow makes the parent UIGrid close the gap.
		if (tutorialProg != null) {
			BtnHolder.SetActiveAll(false);
			if (tutorialProg.m_no < 900) {
				GameObject	go = GameObject.Find("02_button_event_root");
				if (go != null) {
					UIGrid	grid = go.transform.parent.gameObject.GetComponent<UIGrid>();
					go.SetActive(false);
					grid.repositionNow = true;
				}
			}
		}
	}

	/// <summary>
	/// Coroutine started once from phase 0. Outside the tutorial it loads the main-menu data and
	/// sets up badges, the present box, fever and the first banner. In the tutorial it only loads
	/// the step's JSON. It then counts a progress step and initialises advmps with act, which
	/// Update uses to move to phase 3.
	/// </summary>
	IEnumerator	StartSA(Action act)
	{
		if (tutorialProg == null) {
			int			st = 0;
			jobj = null;
			// st and jobj are written by the callback. The yield waits for ExCall2 to finish
			// before they are read.
			yield return StartCoroutine(EndPoints.s_inst.ExCall2(EndPoints.s_inst.mainmenu(), (_st, _res) => {
				st = _st;
				jobj = _res;
			}));
			// A non-zero status shows the matching error dialog. Closing it resets progress and
			// reloads the page through the my-page kicker. The coroutine stops here, so act never
			// runs and ph stays at 1.
			if (st != 0) {
				MsgDlgCore.TextData	msgData = ErrDlg.FindSAErr(st);
				ErrDlg.Open(msgData, (ret) => {
					SceneLoader.s_inst.UpdateProgress(0);
					SceneLoader.s_inst.GoMyPageKicker();
				});
				yield break;
			}

			// プレイヤーデータ取得
			ParamWatcher.SetData(jobj);
			// ParamWatcher.playerInfo is read only after SetData has stored this response.
			PlayerPrefs.SetString("UCID", ParamWatcher.playerInfo.GetString("user_code"));

			{
				double	frn;
				// The friend request count in friendStatus is overwritten only when the response
				// carries the field.
				if (jobj.TryGetNumber("friendrequest_num", out frn))
				{
					ParamWatcher.friendStatus["recv_request_count"] = frn;
				}
			}


			/*-- 01:ボタン：ガチャ --*/
			double	pbnum = 0;
			bool	work;
			if (jobj.TryGetBoolean("isnew_gacha", out work)) {
				if (work)
				{
					m_MainMenuMain.EnableNewIcon("01_button_gacha_root", true);
				}
			}
			// The ticket count comes from ParamWatcher, so it depends on the SetData call above.
			pbnum = ParamWatcher.CountGachaTicket();
			m_MainMenuMain.SetButtonNumber("01_button_gacha_root", (int)pbnum);

			/*-- 02:ボタン：試練 --*/
			if (jobj.TryGetBoolean("isnew_battle", out work))
			{
				if (work)
				{
					m_MainMenuMain.EnableNewIcon("02_button_event_root", true);
					Mission_Top2.s_hasNewEvent = true;
				}
			}
			/*-- 03:ボタン：試験 --*/
			if (jobj.TryGetBoolean("isnew_duty", out work))
			{
				if (work)
				{
					m_MainMenuMain.EnableNewIcon("03_button_duty_root", true);
					Mission_Top2.s_hasNewStrory = true;
				}
			}
			/*-- 04:ボタン：交流 --*/
			if (jobj.TryGetBoolean("isnew_commu", out work))
			{
				if (work)
				{
					m_MainMenuMain.EnableNewIcon("04_button_commu_root", true);
				}
			}
			/*-- 09:ボタン：交換 --*/
			if (jobj.TryGetBoolean("isnew_shop", out work))
			{
				if (work)
				{
					m_MainMenuMain.EnableNewIcon("09_button_shop_root", true);
				}
			}

			/*-- 10:ボタン：フレンド --*/
			if (!jobj.TryGetNumber("friendrequest_num", out pbnum)) {
				pbnum = 0;
			}
			m_MainMenuMain.SetButtonNumber("10_button_freind_root", (int)pbnum);

			/*-- 11:プレゼントBOX --*/
			if (jobj.TryGetNumber("giftbox_num", out pbnum)) {
				if (pbnum > 0) {
					if (jobj.TryGetBoolean("isnew_giftbox", out work)) {
						presentIcon.transform.Find("newicon").gameObject.SetActive(work);
					}
					else {
						presentIcon.transform.Find("newicon").gameObject.SetActive(false);
					}

					UILabel	nbl = presentIcon.GetComponentInChildren<UILabel>();
					if (nbl != null) {
						// The count is truncated to an integer and turned into text.
						nbl.text = string.Empty + (int)pbnum;
					}
				}
				else {
					presentIcon.SetActive(false);
				}
			}
			else {
				presentIcon.SetActive(false);
			}

			/*-- fever --*/
			if (!jobj.TryGetNumber("fever_remain", out pbnum)) {
				pbnum = 0;
			}
			feverLimit = DateTime.Now.AddMilliseconds(pbnum);
			// The fever panel is only activated here. Its animation begins when phase 20 or the
			// web-view exit sets FeverStep.Start.
			if (pbnum > 0) {
				twcFever.gameObject.SetActive(true);
			}

			// Loads position 0 of the sorted list, the highest-priority banner. Tutorial runs
			// never load banners.
			if (jaBanners.Count != 0) {
				StartCoroutine(BannerSetUp(0));
			}
		}
		else {
			// In the tutorial, parameters come from the step's JSON file when one is given,
			// instead of the server call.
			if (!string.IsNullOrEmpty(tutorialProg.m_json1Path)) {
				yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(tutorialProg.m_json1Path));
				ParamWatcher.SetData(SceneLoader.s_inst.m_loadedJson);
			}
			presentIcon.SetActive(false);
		}

		// Counts the data-loading step toward the seven expected by Start.
		progTS_c++;
		UpdateLoadProgress();

		stBar.Reset();
		string	findEventTag = null;
		if (tutorialProg == null) {
			// The mode decides whether the ADV layer runs the normal page or the tutorial. act
			// runs once advmps is set up.
			advmps.Init(findEventTag, ADVCore.Mode.TOP, act);
		} else {
			advmps.Init(findEventTag, ADVCore.Mode.TUTORIAL, act);
		}
	}

	/// <summary>
	/// Loads the banner at position idx of jaBannerIdx. The texture is shown only when the download
	/// succeeds and the image is wide enough. curBannerIdx and the rotation timer are updated in
	/// every case, so a failed or empty entry is skipped at the next rotation.
	/// </summary>
	IEnumerator	BannerSetUp(int idx)
	{
		// Set before the first yield. StartCoroutine runs up to that point at once, so phase 30
		// sees the flag on the next frame and does not start a second load.
		isBannerLoading = true;
		string	bnfile = jaBanners[jaBannerIdx[idx]].data;
		if (!string.IsNullOrEmpty(bnfile)) {
			// The request URL joins NetworkConfig.WebURL, the literal "v22" and the banner's data
			// path.
			WWW	www = new WWW(NetworkConfig.WebURL + "v22" + bnfile);
			yield return	www;
			if (string.IsNullOrEmpty(www.error))
			{
				Texture2D	tex = www.textureNonReadable;
				if (tex.width > 256 && tex.width > 64)
				{	// リソースのボタンが無いとダミー画像なので
					if (!goBanner.activeSelf) {
						goBanner.SetActive(true);
					}
					goBannerUITex.mainTexture = tex;
					joBanner = jaBanners[jaBannerIdx[idx]];
					// The previous texture reference is dropped and unused assets are released
					// before the new one is kept.
					if (bannerTex != null)
					{
						bannerTex = null;
						Resources.UnloadUnusedAssets();
					}
					bannerTex = tex;
					// Restarts every tween under the banner from factor 0.1 so the new image
					// animates in.
					UITweener[]	tws = goBanner.GetComponentsInChildren<UITweener>();
					foreach (UITweener tw in tws)
					{
						tw.ResetToBeginning();
						tw.tweenFactor= 0.1f;
					}
				}
				else
				{
					tex = null;
					Resources.UnloadUnusedAssets();
				}
			}
			// Disposes the request whether or not it succeeded.
			www.Dispose();
		}
		curBannerIdx = idx;
		bannerTC = 0;
		isBannerLoading = false;
	}

	/// <summary>
	/// Sends a good-job to the friend with user_code. act runs in every case: at once when the
	/// friend is not in ParamWatcher, otherwise after the request returns. The returned status is
	/// not checked.
	/// </summary>
	IEnumerator	SendGoodSA(string user_code, Action act)
	{
		JSONObject	jo = ParamWatcher.GetFriendWithCode(user_code);
		if (jo == null)
		{
			if (act != null)
			{
				act();
			}
			yield break;
		}
		// user_id is read as a double and cast to int for the endpoint.
		double	d = jo.GetNumber("user_id");
		int	st = 0;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.send_goodjob((int)d), (_st, _txt) => {
			st = _st;
		}));
		if (act != null)
		{
			act();
		}
	}

	// Update is called once per frame
	void Update ()
	{	// ADVコールバック機能セット
		switch (ph) {
		case  0:
			// Phase 0 waits until ParamWatcher reports ready.
			if (!ParamWatcher.IsOK()) {
				break;
			}
			// ph becomes 1 before StartSA starts, so the coroutine is launched once. Its act
			// callback adds the tutorial ADV commands when needed and jumps to phase 3.
			++ph; StartCoroutine(StartSA(() => {
				if (tutorialProg != null) {
					TutorialADV.AddCmds();
				}
				ph = 3;
			}));
			break;
		// Phase 3 starts ADV load tracking once advmps is ready and counts one more step. It then
		// starts either the page guide or the tutorial step.
		case  3:	// ADV準備OKまち
			if (advmps.IsReady()) {
				ADVCore.LoadWatchOn();
				progTS_c++;
				UpdateLoadProgress();

				if (tutorialProg == null) {
					advmps.GetGuideText("mypage");
					advmps.StartMyPage();
					ph = 4;
				}
				else {	// チュートリアルADV
					// The tutorial signals its end through tutoEnd, which phase 30 reads.
					TutorialADV.s_endAct = () => {
						tutoEnd = true;
					};
					TutorialADV.Step(tutorialProg.m_no);
					ph = 4;
				}
			}
			break;
		// Phase 4 maps ADV asset loading onto the bar. Three steps are already used, so done =
		// loadCnt+3. Total = loadMax+3 when bLoadCount is false. Otherwise the total is raised to
		// loadMax+4 only when loadMax+3 exceeds 7. Example: loadMax 10 with bLoadCount true gives
		// total 14.
		case  4:
			if (advmps.isSetUpOk == false) {
				progTS_c = ADVCore.s_inst.loadCnt + 3;
				if (ADVCore.s_inst.bLoadCount == false) {
					progTS_t = ADVCore.s_inst.loadMax + 3;
				}
				else {
					if (ADVCore.s_inst.loadMax + 3 > 7) {
						progTS_t = ADVCore.s_inst.loadMax + 4;
					}
				}
				// With bLoadCount false the full share is added, not 90% of it.
				UpdateLoadProgress(!ADVCore.s_inst.bLoadCount);
			}
			else {
				// Setup is done, so the bar is forced to 100. Phase 5 waits until the loading
				// timer's end callback sets phase 20.
				++ph;
				SceneLoader.s_inst.UpdateProgress(100);
				LoadingTC.s_inst.EndTC(() => {
					ph = 20;
				});
			}
			break;
		case 20: {
				bool	flw = false;
				// fromboot == 1 outside the tutorial opens the start-info web view. Otherwise the
				// fever starts at once if its time is still running.
				int	Count = PlayerPrefs.GetInt("fromboot");
				if (Count == 1)
				{
					if (tutorialProg == null)
					{
						SceneLoader.s_inst.FadeOut(0);
						SceneLoader.s_inst.FadePostionSet(0, -76);
						// The fade is cleared and moved while the web view is shown, and taps are
						// blocked through isInfoWebViewOpened.
						isInfoWebViewOpened = true;

						Webbase.displayMode = Webbase.WebDisplayMode.STARTINFO; 
						Webbase.callFunc = (GameObject obj, string link) => CallFromInfoWebView(link);
						// On exit the fade position is restored. If the view was left by a
						// shortcut, NotifySC starts leaving. Otherwise the page fades back in and
						// the fever may start. fromboot is deleted so the view opens only once,
						// and the web view object is destroyed.
						Webbase.exitFunc = (GameObject obj) => {
							SceneLoader.s_inst.FadePostionSet(0, 0);
							isInfoWebViewOpened = false;
							if (obj.GetComponent<Webbase>().isShortCut) {
								NotifySC();
							} else {
								SceneLoader.s_inst.FadeIn(0);
								if (DateTime.Compare(DateTime.Now, feverLimit) < 0) {
									feverStep = FeverStep.Start;
								}
							}
							PlayerPrefs.DeleteKey("fromboot");
							Destroy(obj);
						};
						Application.LoadLevelAdditive("Webbase"); 
						flw = true;
					}
				}
				if (!flw) {
					if (DateTime.Compare(DateTime.Now, feverLimit) < 0) {
						feverStep = FeverStep.Start;
					}
				}
				// Tells the scene loader object that this page is ready, if it exists.
				GameObject	goScLd = GameObject.Find("SceneLoader");
				if (goScLd != null) {
					goScLd.SendMessage("ForceKickoffCallback", gameObject);
				}
				SEADMan.PlayBGMDirect("sounds/bgm/mypage");
			}
			// Fade-in for phase 20, which runs whether or not the web view opened.
			maskCtrl.gameObject.SetActive(true);
			fadeCtrl.Play(1);
			++ph; break;
		case 21:
			// Phase 21 waits for the fade tween, then hides the mask, resets the guide button and
			// enters the idle phase 30.
			if (fadeCtrl.IsExec()) {
			}
			else {
				maskCtrl.gameObject.SetActive(false);
				advmps.ResetGuideBtn();
				ph = 30;
			}
			break;

		case 30:
			// Tracks the camera the ADV layer uses. When it changes, the old camera gets back its
			// saved field of view and the new camera's value is saved.
			if (curCam != ADVCmds.curCam) {
				if (curCam != null) {
					curCam.fieldOfView = fieldOfView0;
				}
				curCam = ADVCmds.curCam;
				fieldOfView0 = curCam.fieldOfView;
			}
			// タッチ系
			if (tutorialProg == null) {
				TouchAction();
			}
			else {	// 遷移はTutorialADV側から
				// In the tutorial, leaving is driven by TutorialADV. Only step 900 leaves here,
				// through the my-page kicker. Any other step just clears the flag.
				if (tutoEnd) {
					if (tutorialProg.m_no == 900) {
						btnName = "mypageKicker";
						m_isGo = false;
						ph = 40;
					}
					tutoEnd = false;
				}
			}
			// お知らせバナー
			if (tutorialProg == null && jaBanners.Count > 1 && !isBannerLoading) {
				bannerTC += Time.deltaTime;
				if (bannerTC > bannerInterval) {
					int	newidx = curBannerIdx + 1;
					if (newidx >= jaBanners.Count) {
						newidx = 0;
					}
					StartCoroutine(BannerSetUp(newidx));
				}
			}

			// ガチャフィーバー
			switch (feverStep) {
			// Start swaps the gacha button sprite, plays tween 1 and shows the effect. Disp waits
			// until feverLimit passes, then plays tween 3. OutWait waits for that tween, then
			// hides everything and restores the sprite.
			case FeverStep.Start:
				sprGachaButton.spriteName = "button_gacha2";
				twcFever.Play(1);
				feverFx.SetActive(true);
				feverStep= FeverStep.Disp;
				break;
			case FeverStep.Disp:
				if (DateTime.Compare(DateTime.Now, feverLimit) > 0) {
					twcFever.Play(3);
					feverStep= FeverStep.OutWait;
				}
				break;
			case FeverStep.OutWait:
				if (!twcFever.IsExec()) {
					twcFever.gameObject.SetActive(false);
					sprGachaButton.spriteName = "button_gacha";
					feverFx.SetActive(false);
					feverStep= FeverStep.NoAct;
				}
				break;
			}
			break;

		case 40:
			// An open quit dialog cancels the leave request: back to idle with input allowed
			// again.
			if (isQuitDialog) {
				ph= 30;
				m_isGo= true;
				break;
			}
			maskCtrl.gameObject.SetActive(true);
			fadeCtrl.Play(2);
			++ph; break;
		// Phase 41 waits for the fade-out and for any banner download before ending the page.
		case 41:
			if (fadeCtrl.IsExec()) {
			}
			else {
				maskCtrl.gameObject.SetActive(false);
				if (isBannerLoading) {
					break;
				}
				GuideWin.Clear();
				advmps.EndMyPage();
				++ph; break;
			}
			break;

		case 42:
			// Phase 42 waits until advmps has finished ending the page. The tutorial saves first
			// and moves on to phase 44 from its callback. ++ph leaves phase 43 waiting in between.
			if (advmps.isEndMyPage == false) {
				break;
			}
			if (tutorialProg == null) {
				NextScene();
			} else {
				Tutorial.SaveAndCheckNext(() => {
					ph = 44;
				});
			}
			++ph; break;

		// Reached only from the tutorial save callback.
		case 44:	// チュートリアルシーンへ
			NextScene();
			break;
		// Idle while SendGoodSA runs. Its callback returns to phase 30.
		case 50:	// いいね・深化ＯＫ
			break;

		// Phases 60 and 61 fade out like 40 and 41, but stay on this page. They set fromboot so
		// phase 20 reopens the info web view, and they re-allow input.
		case 60:
			maskCtrl.gameObject.SetActive(true);
			fadeCtrl.Play(2);
			++ph; break;
		case 61:
			if (fadeCtrl.IsExec()) {
			}
			else {
				maskCtrl.gameObject.SetActive(false);
				if (isBannerLoading) {
					break;
				}
				PlayerPrefs.SetInt("fromboot", 1);
				ph = 20;
				m_isGo = true;
				break;
			}
			break;
		}
		// The back key is handled on Android and in the editors. It only opens the quit
		// confirmation in idle phase 30, with no web view object present and no modal background
		// open.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
			if (Input.GetKeyUp ("escape")) {
				if (ph == 30 && GameObject.Find("Webbase") == null && !MsgDlg.IsBgOpening()) {
					StartCoroutine (_AndroidEscapeKey ());
				}
			}
		}
	}

	/// <summary>
	/// Moves progCur by the share of the remaining percent that the new steps represent:
	/// st/(progTS_t - progTS_c0). That share is multiplied by 0.9 unless fl is set. Example:
	/// progCur 39, progTS_c0 1, progTS_c 2, progTS_t 7 gives 61*(1/6)*0.9 = 9.15, cast to 9, so the
	/// bar shows 48. With fl set and all remaining steps reported, the share is 1 and the bar
	/// reaches 100.
	/// </summary>
	private void UpdateLoadProgress(bool fl = false)
	{
		int			st = progTS_c - progTS_c0;
		// With no new steps since the last report, the bar does not move.
		if (st == 0) {
			return;
		}
		// 残り９９％を７ターン
		if (fl) {	// ADV表示直前フラグ
			progCur += (int)((100 - progCur) * ((st * 1.0f) / (progTS_t - progTS_c0)));
		}
		else {
			progCur += (int)((100 - progCur) * ((st * 1.0f) / (progTS_t - progTS_c0)) * 0.9f);
		}
		SceneLoader.s_inst.UpdateProgress(progCur);
		// Marks these steps as reported so the next call counts only newer ones.
		progTS_c0 = progTS_c;
	}

	/// <summary>
	/// Sends a touch_chara command to the ADV layer when a press hits a character through the
	/// current camera. Presses are ignored while a modal background or the info web view is open.
	/// </summary>
	private void TouchAction()
	{
		if (MsgDlg.IsBgOpening()) {
			return;
		}
		if (isInfoWebViewOpened) {
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			if (curCam != null) {
				string		findEventTag = null;
				GameObject	go = ADVCmds.GetTouchChara(curCam, ref findEventTag);
				if (go != null) {
					JSONObject	jobj = new JSONObject();
					jobj.Add("com", "touch_chara");
					jobj.Add("cid", go.name);
					jobj.Add("scene", "mymenu");
					// The event tag found on the hit object goes in "part". Without one, part is
					// sent as JSON null.
					if (!string.IsNullOrEmpty(findEventTag)) {
						jobj.Add("part", findEventTag);
					}
					else {
						jobj.Add("part", new JSONValue(JSONValueType.Null));
					}
					ADVCore.JsCall(jobj);
				}
			}
		}
	}

	/// <summary>
	/// Parses a link string by its first marker, checked in this order: "_http", "_menu", "_scene",
	/// "_send_good". "_http" opens the text after the underscore, so the URL begins with "http".
	/// "_menu" leaves through the phase machine. "_scene" jumps straight to a built-in scene.
	/// "_send_good" must start the string.
	/// </summary>
	public void	CallFromInfoWebView(string callbackdata)
	{
		int	end;
		if ((end = callbackdata.IndexOf("_http")) != -1)
		{
			Application.OpenURL(callbackdata.Substring(end + 1));
		}
		else if ((end = callbackdata.IndexOf("_menu")) != -1)
		{
			// Everything after the five-character "_menu" marker becomes btnName. Example:
			// "x_menugacha" gives "gacha".
			btnName = callbackdata.Substring(end + 5);
			// Training destinations are refused while a solo tutorial named "trainings" is in
			// progress. A present destination is refused while the present icon is hidden.
			if (btnName.IndexOf("btltraining") != -1) {
				if (Tutorial.GetSoloProgress("trainings") != null) {
					return;
				}
			} else if (btnName.IndexOf("comtraining") != -1) {
				if (Tutorial.GetSoloProgress("trainings") != null) {
					return;
				}
			} else if (btnName.IndexOf("present") != -1) {
				if (presentIcon.activeInHierarchy == false) {
					return;
				}
			}
			// A notification destination takes the 60 path, which reopens the info web view.
			// Everything else leaves through phase 40.
			if (btnName.IndexOf("notification") != -1) {
				ph= 60;
			}
			else {
				ph= 40;
			}
			m_isGo= false;
		}
		else if ((end = callbackdata.IndexOf("_scene")) != -1)
		{	// kicker経由で目的のシーンへ
			// Everything after the six-character "_scene" marker becomes the kickoff scene,
			// bypassing the phase machine.
			SceneLoader.s_inst.SceneName			= null;
			SceneLoader.s_inst.AssetBundleNames		= null;
			SceneLoader.s_inst.AdditionBuiltinScene	= null;
			SceneLoader.s_inst.KickoffBuiltinScene	= callbackdata.Substring(end + 6);
			SceneLoader.s_inst.Go();
		}
		else if (callbackdata.IndexOf("_send_good") == 0)
		{
			// Shows the page's guide text for the sendGood action and hides the good-job prompt.
			// Phase 50 then holds input until the request ends.
			JSONObject jsonObject = new JSONObject();
			jsonObject.Add("act", "sendGood");
			advmps.GetGuideText("mypage", jsonObject);
			touch_good.SetActive(false);
			ph= 50;
			// The friend code starts one character past the ten-character "_send_good" marker.
			string	code = callbackdata.Substring(11);
			JSONObject	jfr = ParamWatcher.GetFriendWithCode(code);
			if (jfr != null) {
				// Stores the send time locally, as floored Unix milliseconds in UTC, so the friend
				// data shows the like before the server answers.
				jfr["sendlike_date"] = System.Math.Floor((ParamWatcher.GetDateTimeUtcNow() - ParamWatcher.unix_epoch).TotalMilliseconds);
			}
			StartCoroutine(SendGoodSA(code, () => {
				ph= 30;
			}));
		}
	}

	/// <summary>
	/// Shows the infowebview_neterror dialog when it exists and waits until it closes. It then
	/// yields one more frame.
	/// </summary>
	private	IEnumerator _NetError()
	{
		MsgDlgCore.TextData	data = MsgDlg.Find("infowebview_neterror");
		if (data != null)
		{
			bool	waitDlg = true;
			ErrDlg.Open(data, (ret) => {
				waitDlg = false;
			});
			while (waitDlg) {
				yield return null;
			}
		}
		yield return null;
	}

	//---------------------------------------------------		
	// エスケープキーによるアプリケーションの終了
	//---------------------------------------------------
	IEnumerator _AndroidEscapeKey()
	{
		// A dialog already on screen means the key is ignored.
		if (MsgDlg.IsOpening()) {
			yield break;
		}
		// Holds phase 40 back while the confirmation is open.
		isQuitDialog = true;
		MsgDlg.OpenBg ();
		bool			dlg_close = false;
		// Result 1 quits the application. Any other result closes the background, clears the flag
		// and lets the loop below end the coroutine.
		MsgDlg.Open ("home_quit_confirm", (int res) => {
			if (res == 1) { // OK
				Application.Quit ();
			} else { // CANCEL
				MsgDlg.CloseBg ();
				isQuitDialog = false;
				dlg_close = true;
			}
		}, false);
		while (!dlg_close) {
			yield return null;
		}
	}

	// クリック許可
	public bool isGo {
		get { return m_isGo; }
	}
	/// <summary>
	/// Allows input again.
	/// </summary>
	public void Go()
	{
		m_isGo = true;
	}
	// ボタンのクリックを受け取る
	private void OnClick(GameObject go)
	{
		// Names are matched by substring in this order, and the first match sets a leave through
		// phase 40. The exact names button_bp, button_cp and button_level match none of the
		// earlier substrings, so they reach their own branches.
		if (m_isGo) {
			if (ph == 30) {
				if (go.name.IndexOf("gacha") != -1) {
					ph= 40;
					m_isGo= false;
					btnName= go.name;
				}
				else if (go.name.IndexOf("commu") != -1) {
					ph= 40;
					m_isGo= false;
					btnName= go.name;
				}
				else if (go.name.IndexOf("duty") != -1) {
					ph= 40;
					m_isGo= false;
					btnName= go.name;
				}
				else if (go.name.IndexOf("event") != -1) {
					ph= 40;
					m_isGo= false;
					btnName= go.name;
				}
				else if (go.name.IndexOf("deck") != -1) {
					ph= 40;
					m_isGo= false;
					btnName= go.name;
				}
				else if (go.name.IndexOf("shop") != -1) {
					ph= 40;
					m_isGo= false;
					btnName= go.name;
				}
				else if (go.name.IndexOf("friend") != -1) {
					ph = 40;
					m_isGo = false;
					btnName = go.name;
				}
				else if (go.name.IndexOf("menu") != -1 ) {
					ph = 40;
					m_isGo = false;
					btnName = go.name;
				}
				else if (go.name.IndexOf("depot") != -1 ) {
					ph = 40;
					m_isGo = false;
					btnName = go.name;
				}
				else if (go.name == "button_bp") {
					// Phase 31 holds the page while the BP recovery sequence runs. Success leaves
					// through a shortcut. Failure re-registers the shortcut callbacks and returns
					// to idle.
					ph = 31;
					BPRecoverSeq.StartSeq((bool sc) => {
						if (sc) {
							ph = 40;
							m_isGo = false;
							btnName = "shortcut";	// 戻ってこない
						}
						else {
							ShortCutCtrl.SetUp(ShortCutCtrl.Location.MyPage, CheckSC, NotifySC);
							ph = 30;
						}
					}, 0);
				}
				else if (go.name == "button_cp") {
					ShortCutCtrl.Open();
				}
				else if (go.name == "button_level" && !MsgDlg.IsBgOpening())
				{
					// プレイヤーランク情報No.7301
					ParamWatcher.s_inst.DispPlayerLvInfo();
				}
			}
		}
	}
	// プレゼントボタンのクリックを受け取る
	public void OnClickPresent()
	{
		// Same gate as OnClick. The present destination is resolved by the "present" branch of
		// NextScene.
		if (m_isGo) {
			if (ph == 30) {
				ph= 40;
				m_isGo = false;
				btnName= "present";	// 戻ってこない
			}
		}
	}
	/// <summary>
	/// Maps btnName to a scene by the first matching substring. More specific keys come before the
	/// general ones: gacha tabs before gacha, duty tabs before duty, deck sub-modes before deck,
	/// shop_* before shop, friend_* before friend, and menu_* before menu. Most branches clear the
	/// SceneLoader fields, set KickoffBuiltinScene and call Go. The deck sub-modes load
	/// MyPageV2Kicker with the next scene and BGM passed through PlayerPrefs.
	/// </summary>
	private void NextScene()
	{
		// A link of the news page leaves with it open: its exit, which returns to this page, goes with the page.
		Webbase.exitFunc = null;
		ShortCutCtrl.SetActive(true);
		if (btnName.IndexOf("gacha_eventtab") != -1)
		{
			// Text after "@" names a banner to jump to. Example: "gacha_eventtab@12" sets
			// s_JumpBaner to "12". The tab is set even when there is no "@".
			int	end = btnName.IndexOf("@");
			if (end != -1)
			{
				GachaTopGUI.s_JumpBaner	= btnName.Substring(end + 1);
			}
			GachaTopGUI.selectTab			= GachaTopGUI.selectTabNo.Event;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "GachaTop3";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("gacha_normaltab") != -1)
		{
			GachaTopGUI.selectTab			= GachaTopGUI.selectTabNo.Normal;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "GachaTop3";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("gacha_freetab") != -1)
		{
			GachaTopGUI.selectTab			= GachaTopGUI.selectTabNo.Ticket;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "GachaTop3";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("gacha") != -1)
		{
			int	end = btnName.IndexOf("@");
			if (end != -1)
			{
				GachaTopGUI.s_JumpBaner	= btnName.Substring(end + 1);
			}
			GachaTopGUI.selectTab			= GachaTopGUI.selectTabNo.Special;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "GachaTop3";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("duty_eventtab") != -1)
		{
			int	end = btnName.IndexOf("@");
			if (end != -1)
			{
				Mission_Top2.s_JumpBaner= btnName.Substring(end + 1);
			}
			Mission_Top2.s_ListMode		= Mission_Top2.ListMode.LM_EVENT;
			Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Events);
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Mission_Top3";
			SceneLoader.s_inst.Go();
			SEADMan.StopBGM();
		}
		else if (btnName.IndexOf("duty_campaigntab") != -1)
		{
			int	end = btnName.IndexOf("@");
			if (end != -1)
			{
				Mission_Top2.s_JumpBaner= btnName.Substring(end + 1);
			}
			Mission_Top2.s_ListMode		= Mission_Top2.ListMode.LM_EVENT;
			Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Campaign);
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Mission_Top3";
			SceneLoader.s_inst.Go();
			SEADMan.StopBGM();
		}
		else if (btnName.IndexOf("duty_trainingtab") != -1)
		{
			Mission_Top2.s_ListMode		= Mission_Top2.ListMode.LM_EVENT;
			Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Training);
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Mission_Top3";
			SceneLoader.s_inst.Go();
			SEADMan.StopBGM();
		}
		else if (btnName.IndexOf("duty_storyviewtab") != -1)
		{
			Mission_Top2.s_ListMode		= Mission_Top2.ListMode.LM_STORY;
			Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Chapters2);
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Mission_Top3";
			SceneLoader.s_inst.Go();
			SEADMan.StopBGM();
		}
		else if (btnName.IndexOf("duty_storytab") != -1)
		{
			Mission_Top2.s_ListMode		= Mission_Top2.ListMode.LM_STORY;
			Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Chapters1);
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Mission_Top3";
			SceneLoader.s_inst.Go();
			SEADMan.StopBGM();
		}
		else if (btnName.IndexOf("duty") != -1)
		{
			Mission_Top2.s_ListMode		= Mission_Top2.ListMode.LM_STORY;
			// A plain duty button keeps the tab last saved for the list, as returned by loadTabNo.
			Mission_Top2.saveTabNo(Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_NONE));
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Mission_Top3";
			SceneLoader.s_inst.Go();
			SEADMan.StopBGM();
		}
		else if (btnName.IndexOf("event") != -1) // shortcut2
		{
			Mission_Top2.s_ListMode		= Mission_Top2.ListMode.LM_EVENT;
			Mission_Top2.saveTabNo(Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_NONE));
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Mission_Top3";
			SceneLoader.s_inst.Go();
			SEADMan.StopBGM();
		}
		else if (btnName.IndexOf("commu") != -1) // shortcut3
		{
			// Communication uses SceneLoader's own route and stops the BGM.
			SceneLoader.s_inst.GoCommuSelect();
			SEADMan.StopBGM();
		}
		else if (btnName.IndexOf("deck_member_select") != -1) // shortcut4
		{
			// Each deck sub-mode sets the Character_TopDumy mode and routes through
			// MyPageV2Kicker, which reads mv2kNext and mv2kBGM.
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_DECKEDIT;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", ShortCutCtrl.s_inst.m_DeckBGMStr);
			SEADMan.StopBGM();
			SceneManager.LoadScene("MyPageV2Kicker");
		}
		else if (btnName.IndexOf("deck_card_powerup") != -1) // shortcut5
		{
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_POWERUP;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", ShortCutCtrl.s_inst.m_DeckBGMStr);
			SEADMan.StopBGM();
			SceneManager.LoadScene("MyPageV2Kicker");
		}
		else if (btnName.IndexOf("deck_card_tokusei") != -1)
		{
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_TOKUSEIUP;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", ShortCutCtrl.s_inst.m_DeckBGMStr);
			SEADMan.StopBGM();
			SceneManager.LoadScene("MyPageV2Kicker");
		}
		else if (btnName.IndexOf("deck_card_sell") != -1) // shortcut6
		{
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_SALE;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", ShortCutCtrl.s_inst.m_DeckBGMStr);
			SEADMan.StopBGM();
			SceneManager.LoadScene("MyPageV2Kicker");
		}
		else if (btnName.IndexOf("deck_cad_edit") != -1) // shortcut7
		{
			ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Others);
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_CADEDIT;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", ShortCutCtrl.s_inst.m_DeckBGMStr);
			SEADMan.StopBGM();
			SceneManager.LoadScene("MyPageV2Kicker");
		}
		else if (btnName.IndexOf("deck") != -1) // shortcut8
		{
			// The character screen is told to return through MyPageV2Kicker.
			Character_Top.s_returnSceneName					= "MyPageV2Kicker";
			Character_Top.s_CharacterTopMode			= Character_Top.CharacterTopMode.CTM_DECK;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Character_Top";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("depot") != -1) // shortcut8
		{
			Character_Top.s_returnSceneName					= "MyPageV2Kicker";
			Character_Top.s_CharacterTopMode			= Character_Top.CharacterTopMode.CTM_DEPOT;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Character_Top";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("shop_exchange") != -1) // shortcut9
		{
			ShortCutCtrl.SetLocation(ShortCutCtrl.Location.FLTExchange);
			// Exchange shops open the Ranking scene in exchange mode, with ShopLoader recorded as
			// where Ranking came from.
			ShopLoader.s_ShopLoaderFrom = "MyPageV2Kicker";
			Ranking.s_RankingID			= string.Empty;
			Ranking.s_RankingFrom		= "ShopLoader";
			Ranking.s_RankingMode		= Ranking.RankingMode.RM_FLTEXCHANGE;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Ranking";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("shop_itemexchange") != -1) // shortcut10
		{
			ShortCutCtrl.SetLocation(ShortCutCtrl.Location.ItemExchange);
			ShopLoader.s_ShopLoaderFrom = "MyPageV2Kicker";
			Ranking.s_RankingID			= string.Empty;
			Ranking.s_RankingFrom		= "ShopLoader";
			Ranking.s_RankingMode		= Ranking.RankingMode.RM_ITEMEXCHANGE;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Ranking";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("shop") != -1) // shortcut11
		{
			ShopLoader.s_ShopLoaderFrom = "MyPageV2Kicker";
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "ShopLoader";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("friend_manage") != -1) // shortcut13
		{
			ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Friend);
			// Friend screens start the deck BGM before loading.
			SEADMan.PlayBGMDirect("sounds/bgm/" + ShortCutCtrl.s_inst.m_DeckBGMStr);
			Mission_SupportSelect2.s_ListMode	= Mission_SupportSelect2.ListMode.LM_FRIENDLIST;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Mission_SupportSelect";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("friendrequest") != -1 || btnName.IndexOf("friend_request") != -1) // shortcut14
		{
			ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Friend);
			SEADMan.PlayBGMDirect("sounds/bgm/" + ShortCutCtrl.s_inst.m_DeckBGMStr);
			Mission_SupportSelect2.s_ListMode	= Mission_SupportSelect2.ListMode.LM_FRIENDREQUEST;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Mission_SupportSelect";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("friend_search") != -1) // shortcut19
		{
			ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Friend);
			SEADMan.PlayBGMDirect("sounds/bgm/" + ShortCutCtrl.s_inst.m_DeckBGMStr);
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "FriendSearch";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("friend") != -1) // shortcut20
		{
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "FriendTop";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_cardcollection") != -1) // shortcut22
		{
            ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Others);
            SceneLoader.s_inst.SceneName                = null;
            SceneLoader.s_inst.AssetBundleNames         = null;
            SceneLoader.s_inst.AdditionBuiltinScene     = null;
            SceneLoader.s_inst.KickoffBuiltinScene      = "Card_Collection";
            SceneLoader.s_inst.Go();
            GuideWin.DestWinChara(true);
        }
        else if (btnName.IndexOf("menu_presentitem") != -1) // shortcut21
		{
			ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Others);
			Ranking.s_RankingID			= string.Empty;
			Ranking.s_RankingFrom		= "MenuTop2";
			Ranking.s_RankingMode		= Ranking.RankingMode.RM_ITEMLIST;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Ranking";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_playerinformation") != -1) // shortcut23
		{
			// Menu items pass the button to open through PlayerPrefs MenuToGo. The plain menu
			// branch deletes it so MenuTop2 opens at its top.
			PlayerPrefs.SetString("MenuToGo", "button_playerinformation");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_stoneinformation") != -1) // shortcut24
		{
			PlayerPrefs.SetString("MenuToGo", "button_stoneinformation");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_ranking") != -1) // shortcut25
		{
			ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Others);
			Ranking.s_RankingID			= string.Empty;
			Ranking.s_RankingFrom		= "MenuTop2";
			Ranking.s_RankingMode		= Ranking.RankingMode.RM_RANKING;
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "Ranking";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_changename") != -1) // shortcut26
		{
			PlayerPrefs.SetString("MenuToGo", "button_changename");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_changephone") != -1) // shortcut27
		{
			PlayerPrefs.SetString("MenuToGo", "button_changephone");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_help") != -1) // shortcut28
		{
			PlayerPrefs.SetString("MenuToGo", "button_help");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_policy") != -1) // shortcut29
		{
			PlayerPrefs.SetString("MenuToGo", "button_policy");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_credit") != -1) // shortcut30
		{
			PlayerPrefs.SetString("MenuToGo", "button_credit");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_inquiry") != -1) // shortcut31
		{
			PlayerPrefs.SetString("MenuToGo", "button_inquiry");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_input") != -1) // shortcut32
		{
			PlayerPrefs.SetString("MenuToGo", "button_input");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_version") != -1) // shortcut33
		{
			PlayerPrefs.SetString("MenuToGo", "button_version");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_option") != -1) // shortcut34
		{
			PlayerPrefs.SetString("MenuToGo", "button_option");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_autojoin") != -1) // shortcut35
		{
			PlayerPrefs.SetString("MenuToGo", "button_autojoin");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_twitter") != -1) // shortcut36
		{
			PlayerPrefs.SetString("MenuToGo", "button_twitter");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_every") != -1) // shortcut37
		{
			PlayerPrefs.SetString("MenuToGo", "button_every");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu_google") != -1) // shortcut38
		{
			PlayerPrefs.SetString("MenuToGo", "button_google");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("menu") != -1) // shortcut39
		{
			PlayerPrefs.DeleteKey("MenuToGo");
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "MenuTop2";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else if (btnName.IndexOf("present") != -1) // shortcut40
		{
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= "PresentBox";
			SceneLoader.s_inst.Go();
			GuideWin.DestWinChara(true);
		}
		else
		{
			// Keys that match none of the branches above: the my-page kicker, training selections,
			// ranking, and "shortcut", which hands over to ShortCutCtrl.Jump.
			if (btnName.IndexOf("mypageKicker") != -1) // shortcut3
			{
				SceneLoader.s_inst.GoMyPageKicker();
			}
			if (btnName.IndexOf("btltraining") != -1) // shortcut3
			{
				SceneLoader.s_inst.GoTrainingSelect();
				SEADMan.StopBGM();
			}
			else if (btnName.IndexOf("comtraining") != -1) // shortcut3
			{
				SceneLoader.s_inst.GoCommentInpSelect();
				SEADMan.StopBGM();
			}
			else if (btnName.IndexOf("ranking") != -1) // shortcut3
			{
				ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Others);
				Ranking.s_RankingID			= string.Empty;
				Ranking.s_RankingFrom		= "MenuTop2";
				Ranking.s_RankingMode		= Ranking.RankingMode.RM_RANKING;
				SceneLoader.s_inst.SceneName				= null;
				SceneLoader.s_inst.AssetBundleNames			= null;
				SceneLoader.s_inst.AdditionBuiltinScene		= null;
				SceneLoader.s_inst.KickoffBuiltinScene		= "Ranking";
				SceneLoader.s_inst.Go();
				GuideWin.DestWinChara(true);
			}
			else if (btnName.IndexOf("shortcut") != -1) // shortcut3
			{
				ShortCutCtrl.Jump();
				SEADMan.StopBGM();
			}
		}
	}
	/// <summary>
	/// Treats the guide window's link string like a web-view callback, only while input is allowed
	/// in idle phase 30.
	/// </summary>
	public void CBGuideBtn()
	{
		if (m_isGo) {
			if (ph == 30) {
				WinText	winText = GuideWin.s_inst.winText;
				CallFromInfoWebView(winText.linkstr);
			}
		}
	}
	/// <summary>
	/// Sends the cmd of the banner that BannerSetUp last showed through the same parser. A banner
	/// without cmd does nothing.
	/// </summary>
	public void CBBannerBtn()
	{
		if (m_isGo) {
			if (ph == 30) {
				string	tag = joBanner.cmd;
				if (!string.IsNullOrEmpty(tag)) {
					CallFromInfoWebView(tag);
				}
			}
		}
	}
		
	/// <summary>
	/// Tells the shortcut panel whether it may act now. It refuses during a modal background,
	/// during the tutorial, while input is gated, or outside phase 30.
	/// </summary>
	private bool CheckSC() {
		if (MsgDlg.IsBgOpening()) {
			return false;
		}
		if (tutorialProg != null) {
			return false;
		}
		if (m_isGo == false || ph != 30) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// A chosen shortcut leaves through phase 40. NextScene's "shortcut" branch then calls
	/// ShortCutCtrl.Jump.
	/// </summary>
	private void NotifySC() {
		ph = 40;
		m_isGo = false;
		btnName = "shortcut";
	}
}
