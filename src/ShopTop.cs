/*
 * Runs the shop's top menu screen: it sets up the UI, moves to other scenes, opens dialogs for
 * expanding the persona box and for BP recovery, and handles leaving the shop. Start registers the
 * shortcut callbacks, hides both dialogs and runs the _init coroutine, which waits for ShopInfo's
 * endpoints before it fills the status bar, the jewel label and the guide text. Every handler
 * first checks the shared flags isReturn and isAnyDialog, and some also check whether the ADV
 * camera is enabled. Scene buttons store a scene name and start a fade, and Update loads that
 * scene once the fade ends. The expansion flow goes from OnClickButton003 to OnClickCoutionOK,
 * then _PersonaExtension, then OnClickDONE.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;

public class ShopTop : MonoBehaviour {

	public GameObject		m_Status	 = null;
	public UILabel			m_stone		 = null;
	public window_normal	m_Coution	 = null;
	public window_normal	m_Done		 = null;

  /// <summary>
  /// Set by the scene buttons and polled by Update, which clears it and loads sname once the fade
  /// has finished.
  /// </summary>
  bool isReturnOK = false;
	
	string sname = "";
  /// <summary>
  /// True while a dialog or the BP recovery sequence is open, which blocks every button and
  /// shortcut; the close callbacks clear it.
  /// </summary>
  bool isAnyDialog = false;
  /// <summary>
  /// Stops OnClickCoutionOK from starting a second extension request; only OnClickDONE clears it.
  /// </summary>
  bool isPersonaExtension = false;
	/// <summary>
	/// Set once the screen starts leaving, and nothing in this class clears it, so all later input
	/// is ignored.
	/// </summary>
	bool isReturn = false;

	/**
	 * 初期化
	 */
	private IEnumerator _init()
	{

		// The scene and BP handlers disable this camera and check whether it is disabled to detect
		// a transition in progress, so enabling it here lets input through again.
		if (ADVCmds.curCam != null) ADVCmds.curCam.enabled = true;

		// The endpoints must be ready before the UI is filled and before any API call from this
		// screen.
		yield return StartCoroutine(ShopInfo.s_inst.init_EndPoints(false));
		
		if( m_Status )
		{
			StatusBar statusbar = (StatusBar)m_Status.GetComponent(typeof(StatusBar));
			if (statusbar != null) statusbar.Reset();
		}
		
		m_stone.text = "" + ParamWatcher.GetJewelCount();

		// The guide text is requested only after the ADV init callback and the switch to TOP mode
		// have both finished.
		ADVStd.s_inst.Init(()=>{
			ADVCore.ChangeMode (ADVCore.Mode.TOP, ()=>{
				ADVStd.s_inst.GetGuideText("shopTop");
			});
		});

    }
	
	/**
	 * 初期化
	 */
	public void init()
	{
		StartCoroutine(_init());
	}

	/**
	 * Start
	 */
    void Start()
    {
		// CheckSC decides whether a shortcut may run, and NotifySC carries it out.
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.ShopTop, CheckSC, NotifySC);

		m_Coution.gameObject.SetActive(false);
		m_Done   .gameObject.SetActive(false);

		isAnyDialog = false;
		init();
    }

	
	/**
	 * Update
	 */
    void Update()
    {
        if (isReturnOK)
        {
            // Waiting for the fade means the scene swap happens behind a fully faded screen.
            // Clearing the flag first makes the load run only once.
            if (!SceneLoader.s_inst.IsFadeExec())
            {
                isReturnOK = false;
                SceneManager.LoadScene(sname, LoadSceneMode.Additive);
                Destroy(this.gameObject);
            }
        }
    }

	public void OnClickButton001()
	{
		if (isReturn) return;
    if (isAnyDialog) return;

    // A disabled camera means another transition has already started. Disabling it here makes a
    // second click return early.
    if (ADVCmds.curCam != null)
    {
      if (!ADVCmds.curCam.enabled) return;
      ADVCmds.curCam.enabled = false;
    }

    sname = "Shop";
    isReturnOK = true;
    SceneLoader.s_inst.FadeOut(0.2f);
	}

	public void OnClickButton004()
	{
		if (isReturn) return;
    if (isAnyDialog) return;

    if (ADVCmds.curCam != null)
    {
      if (!ADVCmds.curCam.enabled) return;
      ADVCmds.curCam.enabled = false;
    }

		// The Ranking scene reads these static fields, so they must be set before the scene loads.
		Ranking.s_RankingFrom = "ShopLoader";
		Ranking.s_RankingMode = Ranking.RankingMode.RM_FLTEXCHANGE;

    sname = "Ranking";
    isReturnOK = true;
    SceneLoader.s_inst.FadeOut(0.2f);
	}

	public void OnClickButton005()
	{
		if (isReturn) return;
    if (isAnyDialog) return;

    if (ADVCmds.curCam != null)
    {
      if (!ADVCmds.curCam.enabled) return;
      ADVCmds.curCam.enabled = false;
    }

		Ranking.s_RankingFrom = "ShopLoader";
		Ranking.s_RankingMode = Ranking.RankingMode.RM_ITEMEXCHANGE;

    sname = "Ranking";
    isReturnOK = true;
    SceneLoader.s_inst.FadeOut(0.2f);
	}

	public void OnClickButton002()
	{
		if (isReturn) return;
    if (isAnyDialog) return;
    if (ADVCmds.curCam != null && !ADVCmds.curCam.enabled) return;

    // When bp is above max_bp (for example 12 against 10), an error dialog opens instead of the
    // recovery sequence.
    if (ParamWatcher.player2.bp > ParamWatcher.player2.max_bp)
    {
      isAnyDialog = true;
      MsgDlgCore.TextData data = MsgDlg.Find("bp_recover_err_0");
      m_Done.gameObject.SetActive(true);
      m_Done.m_text.text = data.m_message;
      m_Done.m_yes.text  = data.m_button1;
      m_Done.m_rootTween.Play(1);
      m_Done.m_dialogTween.Play(1);
    }
    else
    {
      OnClickBPRecover();
    }
  }

  /// <summary>
  /// Waits one frame and then runs the callback, so a dialog is deactivated only after its closing
  /// tweens have started.
  /// </summary>
  IEnumerator _activeWaiteTween(System.Action cb)
  {
    yield return false;
    if(cb != null) cb();
    yield return true;
  }

  public void OnClickButton003()
	{
    if (isReturn) return;
    if (isAnyDialog) return;
    if (ADVCmds.curCam != null && !ADVCmds.curCam.enabled) return;

    // Set before the branches because each of them opens a dialog.
    isAnyDialog = true;

    const string pool_extension = "pool_extension";
    int count_to_exp = ParamWatcher.GetUseItemCount(pool_extension);
    int count_own = ParamWatcher.GetUseItemCountOwn(ParamWatcher.GetUseItemMstID(pool_extension));
    int max_personas = (int)ParamWatcher.player.GetNumber("max_personas");
    MsgDlgCore.TextData data;

    // If the box is already at box_count_max, no expansion is offered.
    if (max_personas >= (int)ParamWatcher.settings.GetNumber("box_count_max"))
    {
      data = MsgDlg.Find("card_expand_err_2");
      m_Done.gameObject.SetActive(true);
      m_Done.m_text.text = string.Format(data.m_message, max_personas);
      m_Done.m_yes.text  = data.m_button1;
      m_Done.m_rootTween.Play(1);
      m_Done.m_dialogTween.Play(1);
    }
    else if (count_own >= count_to_exp)
    {
      data = MsgDlg.Find("card_expand_1");
      m_Coution.gameObject.SetActive(true);
      // The format arguments are: owned count, count left after use, current max, new max (always
      // +5) and cost. For example, 3 owned, cost 1 and max 100 give 3, 2, 100, 105, 1.
      m_Coution.m_text.text = string.Format(data.m_message, count_own, count_own - count_to_exp, max_personas, max_personas + 5, count_to_exp);
      m_Coution.m_no.text  = data.m_button1;
      m_Coution.m_yes.text = data.m_button2;
      m_Coution.m_rootTween.Play(1);
      m_Coution.m_dialogTween.Play(1);
    }
    else
    {
      data = MsgDlg.Find("card_expand_err_1");
      m_Done.gameObject.SetActive(true);
      m_Done.m_text.text = string.Format(data.m_message, count_own, max_personas, count_to_exp);
      m_Done.m_yes.text  = data.m_button1;
      m_Done.m_rootTween.Play(1);
      m_Done.m_dialogTween.Play(1);
    }

  }

  /// <summary>
  /// Plays the tweens in reverse, then deactivates the dialog and clears isAnyDialog on the next
  /// frame.
  /// </summary>
  public void OnClickCoutionNO()
	{
    m_Coution.m_rootTween.Play(0);
    m_Coution.m_dialogTween.Play(0);
		StartCoroutine(_activeWaiteTween(()=> {
			m_Coution.gameObject.SetActive(false);
			isAnyDialog = false;			
		}));
	}

	public void OnClickCoutionOK()
	{
    if (isPersonaExtension) return;
    isPersonaExtension = true;

		StartCoroutine(_PersonaExtension());
	}

	private IEnumerator _PersonaExtension()
	{
		// The old maximum is saved before the call so the result dialog can show before and after.
		int c0  = (int)ParamWatcher.player.GetNumber("max_personas");

		int st = 0;
		string txt = "";
		const string pool_extension = "pool_extension";
		var api = EndPoints.s_inst.item_use(pool_extension, null, null);
    // The callback stores the status and the response text; a status of 0 means success.
    yield return StartCoroutine(EndPoints.s_inst.ExCall(api, (_st, _txt)=> { st = _st; txt = _txt; }, true));
		var result = JSONObject.Parse(txt);
		if (st == 0)
		{
			// Applies the response so that max_personas and the jewel count below read the updated
			// values.
			ParamWatcher.SetData(result);

			MsgDlgCore.TextData td = MsgDlg.Find("card_expand_2");
      m_Done.m_text.text = string.Format(td.m_message, c0, (int)ParamWatcher.player.GetNumber("max_personas"));
			m_Done.m_yes.text  = td.m_button1;

			m_stone.text = "" + ParamWatcher.GetJewelCount();
    }	
		else 		
		{
			MsgDlgCore.TextData td = ErrDlg.FindSAErr(st);
			m_Done.m_text.text = td.m_message;
			m_Done.m_yes.text  = "OK";
		}

		// Both paths replace the confirmation with the Done dialog; isAnyDialog stays true until
		// OnClickDONE runs.
		m_Coution.gameObject.SetActive(false);
		m_Done.gameObject.SetActive(true);
    m_Done.m_rootTween.Play(1);
    m_Done.m_dialogTween.Play(1);
  }

	public void OnClickDONE()
	{
    m_Done.m_rootTween.Play(0);
    m_Done.m_dialogTween.Play(0);
    StartCoroutine(_activeWaiteTween(()=> {
			m_Done.gameObject.SetActive(false);
			isAnyDialog = false;
			isPersonaExtension = false;
		}));
	}

	public void OnClickBPRecover()
	{
		if (isReturn) return;

		// For the whole sequence, the camera is disabled and isAnyDialog is set; the completion
		// callback undoes both and refreshes the jewels.
		isAnyDialog = true;

		if (ADVCmds.curCam != null)
			ADVCmds.curCam.enabled = false;

		BPRecoverSeq.StartSeq((b)=> {
			// 後処理
			m_stone.text = "" + ParamWatcher.GetJewelCount();
			if (ADVCmds.curCam != null)
				ADVCmds.curCam.enabled = true;

			isAnyDialog = false;
		}, 0);
	}

	public void OnClickReturn()
	{
		if (MsgDlg.IsBgOpening()) return;
		if (isReturn) return;
		if (isAnyDialog) return;

		isReturn = true;

		// Clears the cached JSON text before handing this object to ShopInfo.Return.
		ShopInfo.s_inst.m_jsontext = null;
		ShopInfo.s_inst.Return(this.gameObject);
	}

	public void OnClickCP()
	{
		if (MsgDlg.IsBgOpening()) return;
		if (isReturn) return;
		if (isAnyDialog) return;
		PlayerPrefs.SetString("mv2kNext", "CommuSelect");
		PlayerPrefs.SetString("mv2kBack", "ShopLoader");
		isReturn = true;

		ShopInfo.s_inst.m_jsontext = null;
		ShopInfo.s_inst.Return(this.gameObject);
		BtnHolder.SetActiveLate("button_cp", false);
  }

	public void OnClickLV()
	{
		if (isReturn) return;
		if (isAnyDialog) return;
	
		ParamWatcher.s_inst.DispPlayerLvInfo();
	}

	/// <summary>
	/// Allows a shortcut only when no message background is opening, the screen isn't leaving and
	/// no dialog is open.
	/// </summary>
	private bool CheckSC()
	{
		if (MsgDlg.IsBgOpening()) return false;
		if (isReturn) return false;
		if (isAnyDialog) return false;
		return true;
	}

	private void NotifySC()
	{
		// Records that the shop was left through a shortcut.
		ShopLoader.s_ShopLoaderFrom = "shortcut";

		isReturn = true;

		ShopInfo.s_inst.m_jsontext = null;
		ShopInfo.s_inst.Return(this.gameObject);
	}

}
