/*
 * Runs the menu screen. initSub points each button_item under the list grid at this object, plays
 * the menu BGM, fades in and replays a choice stored under MenuToGo. Presses arrive by SendMessage
 * as OnPressItem and are routed by object name in OnPressItemAction: some load a Webbase page at
 * once, some open a child window held in m_displayDialog or a message dialog flagged by
 * m_commonDialog, others start a fade and store the target in sname. Update loads that scene after
 * the fade. isReturn, isReturnOK and both dialog fields block input during transitions and
 * dialogs.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public class MenuTop : MonoBehaviour
{
	/// <summary>
	/// Set in Start and cleared by Update once the first fade has finished.
	/// </summary>
	private	bool		isSLoading;

	public	string		m_BGMDataStr = null;
	/// <summary>
	/// The child window now shown; while set, presses, return, shortcuts and level display are
	/// ignored.
	/// </summary>
	private	GameObject	m_displayDialog = null;
	/// <summary>
	/// True while a MsgDlg opened for the replay setting is up; its callback clears it.
	/// </summary>
	private	bool		m_commonDialog = false;

	public	window_changename		m_changename;
	public	window_changephone		m_changephone;
	public	window_playerinformation	m_playerinformation;
	public	window_stoneinformatiocn	m_stoneinformatiocn;
	public	window_inputcode		m_inputcode;
	public	window_versioninfo		m_version;

	public	GameObject	m_ListCellPrefab;
	public	GameObject	m_ListItemPrefab;
	public	UIScrollView	m_ListView;
	public	GameObject	m_ListGrid;
	public	GameObject	m_return;

	public	GameObject	m_replaySettingButton;
	public	GameObject	m_googlePlaySettingButton;

	/// <summary>
	/// Set when a fade-out to sname has begun; Update acts on it once the fade ends, and it blocks
	/// other input meanwhile.
	/// </summary>
	private	bool		isReturnOK = false;
	/// <summary>
	/// Scene to load after the fade, or "shortcut" to hand over to ShortCutCtrl.Jump instead.
	/// </summary>
	private	string		sname = null;
	/// <summary>
	/// Marks that an external page was opened with the background dialog shown, so resuming the app
	/// closes that background.
	/// </summary>
	private	bool		isWebOpen = false;
	/// <summary>
	/// Set once a return through SceneLoader has begun; nothing here clears it, so later input
	/// stays blocked.
	/// </summary>
	private	bool		isReturn = false;

	void OnDestroy()
	{
		m_displayDialog			= null;
		m_changename			= null;
		m_changephone			= null;
		m_playerinformation		= null;
		m_stoneinformatiocn		= null;
		m_inputcode				= null;
		m_version				= null;
		m_ListCellPrefab		= null;
		m_ListItemPrefab		= null;
		m_ListView				= null;
		m_ListGrid				= null;
		m_return				= null;
		m_replaySettingButton   = null;
		m_googlePlaySettingButton = null;

		UIDrawCall.ReleaseInactive();
		Resources.UnloadUnusedAssets();
	}

	IEnumerator _init()
	{
		// Starts initSub without waiting on it, so _init finishes after one step.
		StartCoroutine(initSub());
		yield return true;
	}

	IEnumerator initSub()
	{
		button_item[]	buttonItems = m_ListGrid.transform.GetComponentsInChildren<button_item>(true);
		// The grid is turned off while the buttons are rewired and hidden, then turned on again.
		m_ListGrid.SetActive(false);
		foreach(button_item item in buttonItems){
			item.EventTerget = this.gameObject;
			if (NetworkConfig.InReview && item.name == "button_input") {
				item.gameObject.SetActive(false);
			}
		}
		m_ListGrid.SetActive(true);

		UIGrid g = (UIGrid)m_ListGrid.GetComponent(typeof(UIGrid));
		if ( g != null ){
			// Asks the grid to lay out again, since hidden buttons leave gaps.
			g.repositionNow = true;
		}

		SEADMan.PlayBGMDirect("sounds/bgm/mypage");
		yield return true;

		SceneLoader.s_inst.FadeIn(0.2f);

		// A stored choice is deleted before use so it is replayed only once.
		string toGo = PlayerPrefs.GetString("MenuToGo", string.Empty);
		if ( !string.IsNullOrEmpty(toGo) ){
			PlayerPrefs.DeleteKey("MenuToGo");
			OnPressItemAction(toGo);
		}

		yield return true;
	}

	public void init()
	{
		StartCoroutine(_init());
	}
	
	void Start()
	{
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.Menu, CheckSC, NotifySC);

		m_replaySettingButton.SetActive(false);
		m_googlePlaySettingButton.SetActive(false);
		isSLoading = true;
		init();
	}

	void Update()
	{
		// Scene changes wait until SceneLoader's fade is no longer running, so the fade-out
		// started with isReturnOK is seen in full.
		if ( isReturnOK && !SceneLoader.s_inst.IsFadeExec() ){
			isReturnOK = false;
			if ( sname == "shortcut" ){
				ShortCutCtrl.Jump();
			}
			else {
				UnityEngine.SceneManagement.SceneManager.LoadScene(sname);
			}
		}

		if ( isSLoading && !SceneLoader.s_inst.IsFadeExec() ){
			isSLoading = false;
		}

	}
	
	void OnPressItem(GameObject go)
	{
		// Ignored while any dialog is open or a transition has started.
		if ( m_displayDialog != null || m_commonDialog ){
			return;
		}
		if ( isReturnOK ){
			return;
		}
		if ( isReturn ){
			return;
		}
		OnPressItemAction(go.name);
	}

	/// <summary>
	/// Waits for the cache_clear dialog; the result starts at -1 so the loop runs until the
	/// callback gives a non-negative answer, and only answer 1 cleans the cache.
	/// </summary>
	private	IEnumerator	_cache()
	{
		int select = -1;
		MsgDlg.Open("cache_clear",(int res)=>{
			select = res;},false);
			while (select < 0){yield return null;}
			yield return null;
			if ( select == 1 ) {
				Caching.CleanCache();
			}
			MsgDlg.CloseBg();
		yield return null;
	}
	
	/// <summary>
	/// Keys are button object names. Scene changes through a fade set sname and isReturnOK and
	/// leave loading to Update; Webbase pages load at once; windows are shown and stored in
	/// m_displayDialog.
	/// </summary>
	private	void	OnPressItemAction(string str)
	{
		switch ( str )
		{
		case "button_depot":
			Character_Top.s_returnSceneName = Application.loadedLevelName;	/* この画面に戻ってくる */
			Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DEPOT;
			sname = "Character_Top";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
			break;
		case "button_cardcollection":
			sname = "Card_Collection";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
			break;
		case "button_presentitem":
			sname = "Ranking";
			Ranking.s_RankingMode = Ranking.RankingMode.RM_ITEMLIST;
			Ranking.s_RankingFrom = Application.loadedLevelName;
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
			break;
		case "button_playerrank":
			FriendData.s_DialogMode = FriendData.DialogMode.DM_USERRANK;
			sname = "FriendData";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
			break;
		case "button_notice":
			Webbase.displayMode = Webbase.WebDisplayMode.MENUINFO;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Webbase");
			break;
		case "button_playerinformation":
			m_playerinformation.EventTerget = this.gameObject;
			m_displayDialog = m_playerinformation.gameObject;
			m_displayDialog.SetActive(true);
			m_playerinformation.init();
			break;
		case "button_stoneinformation":
			m_stoneinformatiocn.EventTerget = this.gameObject;
			m_displayDialog = m_stoneinformatiocn.gameObject;
			m_displayDialog.SetActive(true);
			m_stoneinformatiocn.init();
			break;
		case "button_ranking":
			sname = "Ranking";
			Ranking.s_RankingMode = Ranking.RankingMode.RM_RANKING;
			Ranking.s_RankingID = string.Empty;
			Ranking.s_RankingFrom = Application.loadedLevelName;
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
			break;
		case "button_changename":
			m_changename.EventTerget = this.gameObject;
			m_displayDialog = m_changename.gameObject;
			m_displayDialog.SetActive(true);
			break;
		case "button_changephone":
			m_changephone.EventTerget = this.gameObject;
			m_displayDialog = m_changephone.gameObject;
			m_displayDialog.SetActive(true);
			break;
		case "button_help":
			Webbase.displayMode = Webbase.WebDisplayMode.MENUHELP;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Webbase");
			break;
		case "button_policy":
			Webbase.displayMode = Webbase.WebDisplayMode.MENUPOLICY;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Webbase");
			break;
		case "button_credit":
			Webbase.displayMode = Webbase.WebDisplayMode.MENUCREGIT;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Webbase");
			break;
		case "button_inquiry":
			isWebOpen = true;
			MsgDlg.OpenBg();
			Application.OpenURL(NetworkConfig.DALTALORInquiryURL);
			break;
		case "button_input":
			m_inputcode.EventTerget = this.gameObject;
			m_displayDialog = m_inputcode.gameObject;
			m_displayDialog.SetActive(true);
			break;
		case "button_version":
			m_version.EventTerget = this.gameObject;
			m_displayDialog = m_version.gameObject;
			m_displayDialog.SetActive(true);
			break;
		case "button_option":
			Webbase.displayMode = Webbase.WebDisplayMode.MENUOPTION;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Webbase");
			break;
		case "button_option2":
			Webbase.displayMode = Webbase.WebDisplayMode.MENUOPTION2;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Webbase");
			break;
		case "button_autojoin":
			Webbase.displayMode = Webbase.WebDisplayMode.MENUAUTOJION;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Webbase");
			break;
		// Matches only an object with exactly this name, space included.
		case "button_ cache":
			MsgDlg.OpenBg();
			StartCoroutine(_cache());
			break;
		case "button_twitter":
			isWebOpen = true;
			MsgDlg.OpenBg();
			Application.OpenURL(NetworkConfig.TwitterURL);
			break;
		case "button_reward":
			sname = "Ranking";
			Ranking.s_RankingMode = Ranking.RankingMode.RM_ACHIEVEMENT;
			Ranking.s_RankingID = string.Empty;
			Ranking.s_RankingFrom = Application.loadedLevelName;
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
			break;

		case "button_every":		/* リプレイ記録の設定 */
			if ( ReplayVideo.IsSupported() )
			{
				// The text's m_message is used as a format string with the current state filled in
				// as ON or OFF.
				MsgDlgCore.TextData	ds = MsgDlg.Find("replaysetting_onoff");
				if ( ds != null )
				{
					bool	check = ReplayVideo.IsEnabled();
					ds.m_message = string.Format(ds.m_message, check ? "ON" : "OFF");
					MsgDlg.Open(ds,(int res)=>{
						// Answer 1 turns recording off and answer 2 turns it on, each only when it
						// changes the current state.
						if ( res == 1 && check )
						{
						ReplayVideo.SetEnable(false);
						}
						else if ( res == 2 && !check )
						{
						ReplayVideo.SetEnable(true);
						}
						m_commonDialog = false;
					},true);
					m_commonDialog = true;
				}
			}
			else
			{
				MsgDlg.Open("replaysetting_nosupport",(int res)=>{
					m_commonDialog = false;
				},true);
				m_commonDialog = true;
			}
			break;

		case "button_google":		/* google play game サービスのポップアップ */
			// Recognised but does nothing.
			break;
		}
	}

	/// <summary>
	/// Called by child windows through SendMessage; hides the current window and clears it so menu
	/// input works again.
	/// </summary>
	public void OnClickCloseDialg(GameObject go)
	{
		if ( m_displayDialog == null ){
			return;
		}
		m_displayDialog.SetActive(false);
		m_displayDialog = null;
	}

	public void OnClickOpenURL(GameObject go)
	{
		if ( m_displayDialog == null ){
			return;
		}
		// Hides the window and shows the background dialog before leaving for the browser;
		// OnApplicationPause closes the background on resume.
		isWebOpen = true;
		MsgDlg.OpenBg();
		m_displayDialog.SetActive(false);
		m_displayDialog = null;
		Application.OpenURL(NetworkConfig.DALTALORRegistURL);
	}

	/* 体力を回復する */
	public void OnClickBPRecover()
	{
		if ( isReturn ){
			return;
		}
		if ( isReturnOK ){
			return;
		}
		if ( m_displayDialog != null ){
			return;
		}
		// A true result means the sequence takes over as a shortcut, so the menu fades out for it;
		// otherwise shortcuts are registered again.
		BPRecoverSeq.StartSeq((bool b)=>{
			if ( b ) {
				NotifySC();
			} else {
				ShortCutCtrl.SetUp(ShortCutCtrl.Location.Menu, CheckSC, NotifySC);
			}
		},0);
	}

	public void OnClickReturn()
	{
		// Also refused while the background dialog from an opened web page is showing.
		if ( MsgDlg.IsBgOpening() ){
			return;
		}

		if ( isReturn ){
			return;
		}
		if ( isReturnOK ){
			return;
		}
		
		if ( m_displayDialog != null || m_commonDialog ){
			return;
		}
		
		isReturn = true;

		// If no object named SceneLoader exists, isReturn stays set and the menu stays blocked.
		if ( GameObject.Find("SceneLoader") != null )
		{
	        SceneLoader.s_inst.SceneName = null;
			SceneLoader.s_inst.AssetBundleNames = null;
			SceneLoader.s_inst.AdditionBuiltinScene = null;
			SceneLoader.s_inst.KickoffBuiltinScene = "MyPageV2Kicker";
			SceneLoader.s_inst.Go(true);
		}
	}

	public void OnClickCP()
	{
		if ( isReturn ){
			return;
		}
		if ( isReturnOK ){
			return;
		}
		
		if ( m_displayDialog != null || m_commonDialog ){
			return;
		}
		
		isReturn = true;
		
		if ( GameObject.Find("SceneLoader") != null )
		{
	        SceneLoader.s_inst.SceneName = null;
			SceneLoader.s_inst.AssetBundleNames = null;
			SceneLoader.s_inst.AdditionBuiltinScene = null;
			SceneLoader.s_inst.KickoffBuiltinScene = "MyPageV2Kicker";
			SceneLoader.s_inst.Go(true);
			// Stored for the next screen to read, naming where to go and where to come back to.
			PlayerPrefs.SetString("mv2kNext", "CommuSelect");
			PlayerPrefs.SetString("mv2kBack", "MenuTop");
			BtnHolder.SetActiveLate("button_cp", false);
		}
	}

	/* パーティ平均レベル表示 */
	public void OnClickLV()
	{
		if ( isReturn ){ return; }
		if ( isReturnOK ){ return; }
		if ( m_displayDialog != null || m_commonDialog ){ return; }
		ParamWatcher.s_inst.DispPlayerLvInfo();
	}

	public void OnApplicationPause(bool pause)
	{
		if ( pause ){
		}
		else {
			// Only a resume closes the background dialog, and only when this screen opened a web
			// page.
			if ( isWebOpen ){
				isWebOpen = false;
				MsgDlg.CloseBg();
			}
		}
	}

	/// <summary>
	/// Tells ShortCutCtrl whether a shortcut may run now, using the same conditions that block menu
	/// input.
	/// </summary>
	private	bool	CheckSC()
	{
		if ( MsgDlg.IsBgOpening() ){
			return	false;
		}
		
		if ( isReturn ){
			return	false;
		}
		if ( isReturnOK ){
			return	false;
		}
		
		if ( m_displayDialog != null || m_commonDialog ){
			return false;
		}
		return	true;
	}

	private	void	NotifySC()
	{
		// Reuses the scene-change path: Update sees "shortcut" after the fade and calls
		// ShortCutCtrl.Jump.
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
		sname = "shortcut";
	}
}
