/*
 * Runs one screen that either shows a web page in the native InfoWebView or, in the option and
 * auto-join modes, shows a local settings panel, chosen by the static displayMode set before the
 * scene loads. Start picks the header sprite and either starts the web view through initSub or
 * activates a panel, and the view is unhidden by its first finish-load callback. The screen is
 * left through OnClickReturn or the shortcut menu callbacks CheckSC and NotifySC. These either
 * call the static exitFunc once and clear both static callbacks, or fade and change scene. Loads
 * that wait on a fade are carried out by Update.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class Webbase : MonoBehaviour
{
	//処理用変数
	public GameObject m_Status; //ステータス生成用


	//表示モード指定用
	public enum WebDisplayMode
	{
		STARTINFO = 0,  //起動後
		STARTLOGIN,		//起動前
		MENUINFO,		//お知らせ
		MENUHELP,		//ゲーム内ヘルプ
		MENUPOLICY,		//利用規約
		MENUCREGIT,		//クレジット
		MENUOPTION,		//情報表示ON/OFF
		MENUOPTION2,	//ローディング表示ON/OFF
		MENUAUTOJION,	//自動ジョイン
		TITLEINFO,      //タイトルの時のお知らせ
	}

	/// <summary>
	/// Static, so whoever opens this screen sets it beforehand and it stays in effect until
	/// changed.
	/// </summary>
	static public Webbase.WebDisplayMode displayMode = Webbase.WebDisplayMode.STARTINFO;


	public UISprite m_return;
	public UISprite m_title;

	public Transform m_webArea;

	//オプション（情報表示ON/OFF）用
	public GameObject m_optionRoot;

	//オプション2（ローディング表示ON/OFF）用
	public GameObject m_optionRoot2;

	//自動ジョイン用
	public GameObject m_autojoinRoot;

	/// <summary>
	/// True from Awake until the first finish-load callback; while set, CheckSC refuses the
	/// shortcut menu in the web page modes.
	/// </summary>
	private bool isWebOpening = false;
	/// <summary>
	/// Set together with sname to request a scene load, which Update performs once the running fade
	/// has ended.
	/// </summary>
	private bool isReturnOK = false;
	private string sname;

	/// <summary>
	/// Polls once per frame until the native view reports alive (nonzero), then sets its fixed
	/// frame and loads the URL.
	/// </summary>
	IEnumerator initSub(string url)
	{
		while (InfoWebView.isAliveWebView() == 0)
		{
			yield return null;
		}
		InfoWebView.setFrame(0, 76, 1136, 564);
		InfoWebView.loadURL(url);
		yield return true;
	}

	//終了時
	void OnDestroy()
	{
		InfoWebView.release();

		m_title = null;

		m_webArea = null;

		m_optionRoot = null;
		m_optionRoot2 = null;
		m_autojoinRoot = null;

		m_FPSSettingGos = null;
	}

	//終了
	public delegate void _exitfunc(UnityEngine.GameObject obj);
	/// <summary>
	/// When set, leaving this screen calls it instead of changing scene, and every caller then
	/// clears both it and callFunc, so it fires at most once per assignment.
	/// </summary>
	public static _exitfunc exitFunc = null;

	// 通知用
	public delegate void _callfunc(UnityEngine.GameObject obj, string message);
	/// <summary>
	/// Receives every message the web page sends through CallFromInfoWebView, together with this
	/// screen's GameObject.
	/// </summary>
	public static _callfunc callFunc = null;

	public UnityEngine.GameObject[] m_FPSSettingGos;

	void Awake()
	{
		UIButton[] buttons = null;

		// The panel is switched on briefly because GetComponentsInChildren skips inactive
		// children; its buttons are disabled, then it is hidden again.
		m_optionRoot.SetActive(true);
		buttons = m_optionRoot.GetComponentsInChildren<UIButton>();
		foreach (UIButton b in buttons)
		{
			b.isEnabled = false;
		}
		m_optionRoot.SetActive(false);


		m_optionRoot2.SetActive(true);
		buttons = m_optionRoot2.GetComponentsInChildren<UIButton>();
		foreach (UIButton b in buttons)
		{
			b.isEnabled = false;
		}
		m_optionRoot2.SetActive(false);



		// 初期化開始。
		isWebOpening = true;
	}

	//! 初期化
	void Start()
	{
		isSCMenuOn = false;
		isShortCut = false;

		// Only the in-menu notice page registers as the Notice location; every other mode uses the
		// last location.
		if (displayMode == Webbase.WebDisplayMode.MENUINFO)
		{
			ShortCutCtrl.SetUp(ShortCutCtrl.Location.Notice, CheckSC, NotifySC);
		}
		else
		{
			ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
		}

		// head_news covers STARTINFO and any mode not listed; in the default branch this name is
		// both the title sprite and the page passed to WebPageURL.
		string pageName = "head_news";
		switch (displayMode)
		{
			case Webbase.WebDisplayMode.STARTLOGIN:
				pageName = "head_login";
				break;
			case Webbase.WebDisplayMode.MENUINFO:
				pageName = "head_news";
				break;
			case Webbase.WebDisplayMode.TITLEINFO:
				pageName = "head_news";
				break;
			case Webbase.WebDisplayMode.MENUHELP:
				pageName = "head_help";
				break;
			case Webbase.WebDisplayMode.MENUPOLICY:
				pageName = "head_terms";
				break;
			case Webbase.WebDisplayMode.MENUCREGIT:
				pageName = "head_credit";
				break;
		}

		switch (displayMode)
		{
			// Login loads the continue URL instead of a named page and skips the FadeIn done in
			// the default branch.
			case Webbase.WebDisplayMode.STARTLOGIN:
				m_Status.SetActive(false);
				m_title.spriteName = pageName;

				{
					InfoWebView.init(this.name, EndPoints.SessionKey);
					StartCoroutine(initSub(NetworkConfig.DALTALORContinueURL));
				}
				break;
			case Webbase.WebDisplayMode.MENUOPTION:

				m_title.spriteName = "head_option";
				m_optionRoot.SetActive(true);

				// Every object in m_FPSSettingGos is hidden while the option panel shows.
				foreach (GameObject fpsgo in m_FPSSettingGos)
				{
					fpsgo.SetActive(false);
				}


				break;
			case Webbase.WebDisplayMode.MENUOPTION2:

				m_title.spriteName = "head_option2";
				m_optionRoot2.SetActive(true);
				break;
			case Webbase.WebDisplayMode.MENUAUTOJION:
				m_title.spriteName = "head_autojoin";
				m_autojoinRoot.SetActive(true);
				break;

			// Reached by STARTINFO, MENUINFO, TITLEINFO, MENUHELP, MENUPOLICY and MENUCREGIT, all
			// of which show a web page.
			default:
				m_Status.SetActive(false);
				m_title.spriteName = pageName;
				SceneLoader.s_inst.FadeIn(0.0f);
				{
					InfoWebView.init(this.name, EndPoints.SessionKey);
					StartCoroutine(initSub(NetworkConfig.WebPageURL(pageName)));
				}
				break;

		}

		if (displayMode == Webbase.WebDisplayMode.MENUINFO)
		{
			SEADMan.PlayBGMDirect("sounds/bgm/mypage");
		}

	}





	//更新
	void Update()
	{

		// After the shortcut menu closes, the web view hidden by CheckSC is shown again; this runs
		// once per opening of the menu.
		if (isSCMenuOn)
		{
			if (!ShortCutCtrl.IsMenuDispOn())
			{
				InfoWebView.hidden(false);
				isSCMenuOn = false;
			}
		}

		// Deferred load: the scene changes only on the first frame after the fade stops running.
		if (isReturnOK)
		{
			if (!SceneLoader.s_inst.IsFadeExec())
			{
				isReturnOK = false;
				SceneManager.LoadScene(sname);
			}
		}
	}






	//---------------------------------------------
	public void FromInfoWebView()
	{

	}

	public void CallFromInfoWebView(string callbackdata)
	{

		if (callFunc != null)
		{
			callFunc(this.gameObject, callbackdata);
		}
	}

	/// <summary>
	/// Only the first completed load unhides the view; later page loads leave its visibility alone.
	/// </summary>
	public void OnInfoWebViewFinishLoad(string callbackdata)
	{
		if (isWebOpening)
		{
			InfoWebView.hidden(false);
			isWebOpening = false;
		}
	}

	/// <summary>
	/// Shows the network error dialog and, once it closes, acts as if BACK was pressed; if the text
	/// entry is missing, nothing further happens.
	/// </summary>
	IEnumerator _NetError()
	{
		MsgDlgCore.TextData textData = MsgDlg.Find("infowebview_neterror");
		if (textData != null)
		{
			bool waitDlg = true;

            ErrDlg.Open(textData,
                (int ret) =>
                {
                    waitDlg = false;
                }, true,null);


			while (waitDlg)
			{
				yield return null;
			}

			OnClickReturn();
		}
		yield return null;
	}

	/// <summary>
	/// The BACK sprite is made active so the user can still leave when the dialog text is missing.
	/// </summary>
	public void OnInfoWebViewError(string callbackdata)
	{

		InfoWebView.hidden(true);
		m_return.gameObject.SetActive(true);

		StartCoroutine(_NetError());
	}

	/* ---- EndPoints ---- */
	IEnumerator _gamesetting()
	{
		// Sends the auto-join setting from autojoin_root3.s_states and, without checking the
		// status, queues a return to MenuTop2 for Update.
		int st = 0;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.gamesetting(autojoin_root3.s_states),
			(int _st, string _txt) =>
			{
				st = _st;
			}, true));
		sname = "MenuTop2";
		isReturnOK = true;
		yield return true;
	}



	/* ---- EndPoints ---- */
	IEnumerator _gamesetting_SC()
	{
		// Same request as _gamesetting, but afterwards leaves through exitFunc or the shortcut
		// jump instead of MenuTop2.
		int st = 0;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.gamesetting(autojoin_root3.s_states),
			(int _st, string _txt) =>
			{
				st = _st;
			}, true));

		isShortCut = true;
		if (exitFunc != null)
		{
			exitFunc(this.gameObject);
			exitFunc = null;
			callFunc = null;
		}
		else
		{
			SceneLoader.s_inst.FadeOut(0.0f);
			ShortCutCtrl.Jump();
		}
		yield return true;
	}

	//「BACK」ボタン押下
	public void OnClickReturn()
	{
		// Ignored while a message dialog background is open, so BACK cannot act underneath a
		// dialog.
		if (MsgDlg.IsBgOpening())
		{
			return;
		}
		// Auto-join saves its setting before leaving; the scene change happens in _gamesetting.
		if (displayMode == Webbase.WebDisplayMode.MENUAUTOJION)
		{
			SceneLoader.s_inst.FadeOut(0.2f);
			StartCoroutine(_gamesetting());
		}
		else if (displayMode == Webbase.WebDisplayMode.MENUINFO || displayMode == Webbase.WebDisplayMode.MENUHELP
			|| displayMode == Webbase.WebDisplayMode.MENUPOLICY || displayMode == Webbase.WebDisplayMode.MENUCREGIT
			|| displayMode == Webbase.WebDisplayMode.MENUOPTION || displayMode == Webbase.WebDisplayMode.MENUOPTION2)
		{
			// Menu web and option modes hide the view, fade for 0.2 seconds and let Update load
			// MenuTop2.
			InfoWebView.hidden(true);
			SceneLoader.s_inst.FadeOut(0.2f);
			sname = "MenuTop2";
			isReturnOK = true;
		}
		else
		{
			//戻る
			if (exitFunc != null)
			{
				exitFunc(this.gameObject);
				exitFunc = null;
				callFunc = null;
			}
			else
			{
				InfoWebView.hidden(true);
				SceneManager.LoadScene("MenuTop2");
			}
		}
	}

	/// <summary>
	/// True while the shortcut menu covers a hidden web view; Update clears it and shows the view
	/// again.
	/// </summary>
	bool isSCMenuOn = false;

	/// <summary>
	/// Set when the screen is left through the shortcut menu rather than BACK.
	/// </summary>
	public bool isShortCut = false;

	/// <summary>
	/// Allows the shortcut menu except on title or login screens, with a dialog open, or in web
	/// modes before the page has loaded; in web modes it also hides the view so the menu shows.
	/// </summary>
	bool CheckSC()
	{
		if (displayMode == WebDisplayMode.TITLEINFO)
			return false;

		if (displayMode == Webbase.WebDisplayMode.STARTLOGIN)
		{
			return false;
		}
		else if (MsgDlg.IsBgOpening())
		{
			return false;
		}
		else if (displayMode != WebDisplayMode.MENUOPTION
			&& displayMode != WebDisplayMode.MENUOPTION2
			&& displayMode != WebDisplayMode.MENUAUTOJION)
		{
			if (isWebOpening)
			{
				return false;
			}
			InfoWebView.hidden(true);
			isSCMenuOn = true;
		}
		return true;
	}

	/// <summary>
	/// Shortcut chosen: auto-join saves first through _gamesetting_SC, other modes leave at once
	/// through exitFunc or the shortcut jump.
	/// </summary>
	void NotifySC()
	{
		if (displayMode == Webbase.WebDisplayMode.MENUAUTOJION)
		{
			SceneLoader.s_inst.FadeOut(0.2f);
			StartCoroutine(_gamesetting_SC());
		}
		else
		{
			isShortCut = true;

			if (exitFunc != null)
			{
				exitFunc(this.gameObject);
				exitFunc = null;
				callFunc = null;
			}
			else
			{
				SceneLoader.s_inst.FadeOut(0.0f);
				ShortCutCtrl.Jump();
			}
		}
	}


	public void CallBackFPSSettingOn(GameObject go)
	{
	}
	public void CallBackFPSSettingOff(GameObject go)
	{
	}
}
