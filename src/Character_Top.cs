/*
 * Runs a top menu screen in one of two layouts, deck or depot, chosen by the static
 * s_CharacterTopMode before the scene loads. Start waits for ADVStd, registers shortcuts and runs
 * _init, which loads deck data or tutorial JSON, loads Character_CardSelect additively and, in
 * depot mode, reads the depot list to enable the depot buttons. Click handlers check the state
 * flags, store a target in sname, set isReturnOK and start a fade. Update waits for the fade to
 * end before loading the scene or handing the return to Character_CardSelect. Depot expansion
 * moves through two dialogs, m_Coution and m_Done, and isDepotUp and isDepotExtension block
 * repeated clicks until a dialog is closed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;

public class Character_Top : MonoBehaviour
{
	Tutorial.Progress		tutoProg;

	public GameObject		m_Status;
	/// <summary>
	/// Set true in Start and cleared only when _init_EndPointsCard finishes; while it is set, most
	/// click handlers and CheckSC refuse input.
	/// </summary>
	private bool			isLoad			= false;

	public enum CharacterTopMode
	{
		CTM_NONE,
		CTM_DECK,
		CTM_DEPOT,
	}
	/// <summary>
	/// Static, so it must be set before this scene loads; CTM_NONE leaves both object groups as
	/// authored in Awake and is treated like deck mode when shortcuts are registered.
	/// </summary>
	public static CharacterTopMode s_CharacterTopMode = CharacterTopMode.CTM_NONE;

	/// <summary>
	/// Destination used by OnClickReturn and OnCallReturn.
	/// </summary>
	public static string	s_returnSceneName;

	public GameObject		m_deckGameObjects;
	public GameObject		m_depotGameObjects;
	public GameObject		m_ScrCtrl;

	public UIButton			m_depotIn;
	public UIButton			m_depotOut;

	public window_normal	m_Coution;
	public window_normal	m_Done;

	public static Character_Top s_inst;

	//=========================
	// private
	private bool			isDepotUp			= false;
	/// <summary>
	/// Length of the depot list array, refreshed on depot init and after a successful expansion,
	/// and compared against the "depot_no_max" setting.
	/// </summary>
	private int				depotCount			= 0;

	/// <summary>
	/// Marks a pending transition; Update acts on it once the fade has finished, and every handler
	/// that checks it ignores input while it is set.
	/// </summary>
	private bool			isReturnOK			= false;
	/// <summary>
	/// Either a scene name or one of the keys "DepotIn", "DepotOut", "MyPageV2Kicker" or
	/// "shortcut", which Update and returnPage interpret.
	/// </summary>
	private string			sname				= null;

	/// <summary>
	/// Sends Update down the return path (Character_CardSelect's returnDestroy, or returnPage)
	/// instead of the scene-name switch.
	/// </summary>
	private bool			isReturn			= false;
	/// <summary>
	/// Shared latch for OnClickMenberSelset and OnClickReturn; nothing here clears it, so only the
	/// first of those clicks goes through.
	/// </summary>
	private bool			isReturnTutorial	= false;

	/// <summary>
	/// Stops a second OnClickCoutionOK from starting another expansion request until OnClickDONE
	/// clears it.
	/// </summary>
	private	bool			isDepotExtension	= false;

	/// <summary>
	/// Leaves isReturn false, so Update loads s_returnSceneName through the switch's default branch
	/// instead of going through returnPage; s_inst must already be assigned.
	/// </summary>
	public static	void OnCallReturn()
	{
		s_inst.sname = s_returnSceneName;
		s_inst.isReturnOK = true;

		SceneLoader.s_inst.FadeOut(0.2f);
	}

	private void Awake()
	{
		// Only the first instance registers itself.
		if (s_inst == null) {
			s_inst = this;
		}

		switch(s_CharacterTopMode) {
		case CharacterTopMode.CTM_DECK:
			m_deckGameObjects.SetActive(true);
			m_depotGameObjects.SetActive(false);
			break;

		case CharacterTopMode.CTM_DEPOT:
			m_deckGameObjects.SetActive(false);
			m_depotGameObjects.SetActive(true);
			break;
		}
	}

	void OnDestroy()
	{
		tutoProg			= null;
		m_Status			= null;
		
		m_deckGameObjects	= null;
		m_depotGameObjects	= null;
		m_ScrCtrl			= null;
		
		m_depotIn			= null;
		m_depotOut			= null;
		
		m_Coution			= null;
		m_Done				= null;
		
		// Frees inactive UI draw calls and unloaded assets once the screen's references are
		// dropped.
		UIDrawCall.ReleaseInactive();
		Resources.UnloadUnusedAssets();
	}
	
	IEnumerator _init_EndPointsCard()
	{
		// The tutorial path only downloads the step's JSON and updates the player, and skips deck
		// loading, card-select loading and depot setup.
		if (tutoProg != null)
		{
			if (!string.IsNullOrEmpty(tutoProg.m_json1Path))
			{
				yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(tutoProg.m_json1Path));
				ParamWatcher.UpdatePlayer(SceneLoader.s_inst.m_loadedJson.GetObject("player"));
			}
		}
		else
		{
			TeamInfo.s_inst.TeamInfoInit();

			// TeamInfo.jsontext caches the deck JSON, so the server is called only when nothing is
			// cached yet.
			if (TeamInfo.jsontext == null) {
				int st = 0;
				string txt = string.Empty;
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(), (_st, _txt) => { st = _st; txt = _txt; }));
				// Any non-zero status from the deck load shows the error and then sends the player
				// home, and the screen's loading stops there.
				if (st != 0) {
					yield return StartCoroutine(ErrDlg.OpenSAErr(st));

					SceneLoader.GoHomeWithLogin();
					StopAllCoroutines();
					yield break;
				}

				TeamInfo.jsontext = txt;
				BoosterDeck.SetData(TeamInfo.jsontext);
			}

			yield return StartCoroutine(TeamInfo.s_inst._init_personas());
			yield return StartCoroutine(TeamInfo.s_inst._init_charas());

			// デッキ編成内容をカードリストに表示する事態はないので、デッキ編成を使い回すのは難しそう
			// カード詳細画面を出してデッキ編成、そこから離脱する半は NOT_DECKを使用して不整合が起きない様にする
			Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_RESET;
			GameObject go = GameObject.Find("Character_CardSelect");
			if (go == null) {
				// Additive loading finishes on a later frame, which is why depot mode below polls
				// until the object exists.
				SceneManager.LoadScene("Character_CardSelect", LoadSceneMode.Additive);
			}
			
			// デポ時はここで先行で取る
			if (s_CharacterTopMode == CharacterTopMode.CTM_DEPOT) {
				GameObject csgo = null;
				// Checks again every frame until the additively loaded object appears.
				while (csgo == null) {
					csgo = GameObject.Find("Character_CardSelect");
					yield return false;
				}
				CardDepotManager dm = csgo.GetComponent<CardDepotManager>();
				dm.deckCardCount = -1;
				yield return StartCoroutine(dm._InitDepotList());
				// Both buttons start disabled and are enabled only for a non-empty list; a null
				// list or 0 depots leaves them off.
				m_depotIn.isEnabled = false;
				m_depotOut.isEnabled = false;
				if (dm.depotListjsonArray != null) {
					depotCount = dm.depotListjsonArray.Length;
					if (depotCount > 0) {
						m_depotIn.isEnabled = true;
						m_depotOut.isEnabled = true;
					}
				}
			}		
		}
		
		// Unlocks input only on normal completion; the error branch above exits before this line
		// and leaves isLoad set.
		isLoad = false;
		yield return true;
	}
	
	/// <summary>
	/// Runs after the data load: resets the status bar, switches ADV mode with the guide text for
	/// the current mode or the tutorial step, then starts the BGM.
	/// </summary>
	IEnumerator _init()
	{
		yield return StartCoroutine(_init_EndPointsCard());


		if (m_Status != null)
		{
			StatusBar comp = (StatusBar)m_Status.GetComponent(typeof(StatusBar));
			if (comp != null)
			{
				comp.Reset();
			}
		}

		if (tutoProg == null)
		{
			ADVCore.ChangeMode(ADVCore.Mode.TOP, () =>
			{
				switch (s_CharacterTopMode)
				{
				case CharacterTopMode.CTM_DECK:
					ADVStd.s_inst.GetGuideText("teamTop");
					break;
					
				case CharacterTopMode.CTM_DEPOT:
					ADVStd.s_inst.GetGuideText("depotTop");
					break;
				}
			});
		}
		else
		{
			ADVCore.ChangeMode(ADVCore.Mode.TUTORIAL, () =>
			{
				TutorialADV.s_endAct = () => { };
				TutorialADV.Step(tutoProg.m_no);
			});
		}

		if (!string.IsNullOrEmpty(ShortCutCtrl.s_inst.m_MissionBGMStr))
		{
			SEADMan.PlayBGMDirect("sounds/bgm/" + ShortCutCtrl.s_inst.m_DeckBGMStr);
		}
	}

	public void init()
	{
		StartCoroutine(_init());
	}

	void Start()
	{
		isLoad = true;

		// Clears the saved scroll position for the support-select list.
		PlayerPrefs.DeleteKey("SupportSelectScroll");

		m_Coution.gameObject.SetActive(false);
		m_Done.gameObject.SetActive(false);

		// Tutorial progress is looked up only in deck mode; when progress exists, every BtnHolder
		// button is disabled.
		if (s_CharacterTopMode == CharacterTopMode.CTM_DECK) {
			// チュートリアル
			tutoProg = Tutorial.GetProgress();
			if (tutoProg != null) {
				BtnHolder.SetActiveAll(false);
			}
		}

		// When ADVStd.s_inst is missing, the init waits frame by frame for that instance.
		StartCoroutine(ADVStd.InitWhenReady(() =>
		{
			if (tutoProg != null)
			{
				TutorialADV.AddCmds();
			}

			// Any mode other than depot registers at the deck-top location.
			if (s_CharacterTopMode != CharacterTopMode.CTM_DEPOT) {
				ShortCutCtrl.SetUp(ShortCutCtrl.Location.DeckTop, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
			} else {
				ShortCutCtrl.SetUp(ShortCutCtrl.Location.DepotTop, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
			}

			init();
		}));

	}

	void Update()
	{
		if (isReturnOK == true) {
			if (SceneLoader.s_inst.IsFadeExec() == false) {
				// Cleared before acting, so the transition runs once per request.
				isReturnOK = false;

				if (isReturn == true) {
					isReturn = false;
					// 戻りはわざと他のシーンを挟む、通常はこの処理はいらないが、何かの時の為で
					GameObject go = GameObject.Find("Character_CardSelect");
					// When the card-select object exists, it receives returnDestroy with this
					// GameObject; otherwise returnPage is called directly with null.
					if (go != null) {
						go.SendMessage("returnDestroy", gameObject);
					} else {
						// Character_TopをKillするのは返却時の余計な配慮が必要になるのでやらない

						returnPage(null);
					}
				} else {
					switch (sname) {
					case "DepotIn":
					case "DepotOut":
						{
							GameObject go = GameObject.Find("Character_CardSelect");
							// If card-select is missing, nothing happens, and because isReturnOK
							// is already cleared this request is dropped.
							if (go != null) {
								ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Depot);

								Character_CardSelect tScr = go.GetComponent<Character_CardSelect>();
								tScr.gameObject.SendMessage("NGUCameraON", Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);

								// Destroys this screen and its scroll control before the depot
								// editor is loaded additively on top of card-select.
								Destroy(m_ScrCtrl);
								Destroy(gameObject);

								SceneManager.LoadScene("Character_DepotEdit", LoadSceneMode.Additive);
							}
						}
						break;

					default:
						SceneManager.LoadScene(sname);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Destroys the given object, drops team info, then dispatches on sname: the kicker page, a
	/// shortcut jump, or sname loaded as a scene name.
	/// </summary>
	public void returnPage(GameObject go)
	{
		if (go != null) {
			Destroy(go);
		}

		TeamInfo.s_inst.TeamInfoDelete();

		if (sname == "MyPageV2Kicker") {
			SceneLoader.s_inst.GoMyPageKicker();
		} else if (sname == "shortcut") {
			ShortCutCtrl.Jump();
		} else {
			SceneManager.LoadScene(sname);
		}
	}

	public void		OnClickMenberSelset()
	{
		if (isLoad == true) { return; }
		if (isReturnOK == true) { return; }
		if (isReturnTutorial == true) { return; }
		isReturnTutorial = true;

		// カードリストからのみの使用にする
		Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_DECK_FIRST;

		// During the tutorial the transition waits for Tutorial.SaveAndCheckNext to invoke its
		// callback.
		if (tutoProg == null)
		{
			Mission_SupportSelect2.s_returnSceneName = SceneManager.GetActiveScene().name;

			sname = "Mission_SupportSelect";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
		}
		else
		{
			Tutorial.SaveAndCheckNext(() =>
			{
				sname = "Mission_SupportSelect";
				isReturnOK = true;
				SceneLoader.s_inst.FadeOut(0.2f);
			});
		}
	}
	
	public void		OnClickCardCat()
	{
		if (isLoad == true) { return; }
		if (isReturnOK == true) { return; }

		// The target screen's static return name and mode are set before the fade so that screen
		// reads them when it loads.
		CharacterCardPowUpGUI.s_returnSceneName = SceneManager.GetActiveScene().name;
		CharacterCardPowUpGUI.s_CardPowUpMode = CharacterCardPowUpGUI.CardPowUpMode.CPM_POWERUP;

		sname = "CharacterCardPowUp";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}
	
	public void		OnClickCardSale()
	{
		if (isLoad == true) { return; }
		if (isReturnOK == true) { return; }
		
		CharacterCardSale.s_returnSceneName = SceneManager.GetActiveScene().name;
		
		sname = "CharacterCardSale";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}

	public void		OnClickCADEdit()
	{
		if (isLoad == true) { return; }
		if (isReturnOK == true) { return; }

		CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_CADEDIT;

		sname = "CardSort";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}

	public void		OnClickCardPropertyUp()
	{
		if (isLoad == true) { return; }
		if (isReturnOK == true) { return; }

		CharacterCardPowUpGUI.s_returnSceneName = SceneManager.GetActiveScene().name;
		CharacterCardPowUpGUI.s_CardPowUpMode = CharacterCardPowUpGUI.CardPowUpMode.CPM_TOKUSEIUP;

		sname = "CharacterCardPowUp";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}

	public void		OnClickCardDepotIn()
	{
		if (isLoad == true) { return; }
		if (isReturnOK == true) { return; }
		// Depot transitions are also blocked while the expansion dialog flow is open.
		if (isDepotUp == true) { return; }

		Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_DEPOTIN;

		sname = "DepotIn";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}

	public void		OnClickCardDepotOut()
	{
		if (isLoad == true) { return; }
		if (isReturnOK == true) { return; }
		if (isDepotUp == true) { return; }

		Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_DEPOTOUT;

		sname = "DepotOut";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}

	/// <summary>
	/// Yielding false waits one frame after the close tweens start, then runs the callback that
	/// hides the dialog and resets flags.
	/// </summary>
	IEnumerator _activeWaiteTween(System.Action cb)
	{
		yield return false;

		if (cb != null){ cb(); }

		yield return true;
	}

	public void		OnClickCardDepotCountUp()
	{
		if (isLoad == true)						{ return; }
		if (isReturnOK == true)					{ return; }
		if (isDepotUp == true) 					{ return; }
		// Stays true until OnClickCoutionNO or OnClickDONE clears it, which locks out the other
		// handlers for the whole dialog flow.
		isDepotUp = true;

		// ddcount is the number of items one expansion needs, and hcount is the number the player
		// owns.
		int ddcount = (int)ParamWatcher.GetUseItemCount("depot_extension");
		int hcount = ParamWatcher.GetUseItemCountOwn(ParamWatcher.GetUseItemMstID("depot_extension"));
		if (depotCount >= (int)ParamWatcher.settings.GetNumber("depot_no_max")) {
			// これ以上デポ数を増やせないメッセージ
			MsgDlgCore.TextData td = MsgDlg.Find("depot_expand_err_2");
			m_Done.gameObject.SetActive(true);
			m_Done.m_text.text = string.Format(td.m_message, depotCount);
			m_Done.m_yes.text = td.m_button1;
			m_Done.m_rootTween.Play(1);
			m_Done.m_dialogTween.Play(1);
		} else if (hcount >= ddcount) {
			// お手持ちの使用可能数
			// 現在の使用数
			// 使用数
			// 拡張後の数

			MsgDlgCore.TextData td = MsgDlg.Find("depot_expand_1");
			m_Coution.gameObject.SetActive(true);
			// Message arguments are owned, remaining after use, current, current plus one and
			// cost; for example, hcount 3, ddcount 1 and depotCount 5 give 3, 2, 5, 6, 1.
			m_Coution.m_text.text = string.Format(td.m_message, hcount, hcount - ddcount, depotCount, (depotCount + 1), ddcount);
			m_Coution.m_no.text = td.m_button1;
			m_Coution.m_yes.text = td.m_button2;
			m_Coution.m_rootTween.Play(1);
			m_Coution.m_dialogTween.Play(1);
		} else {
			// 課金アイテム数不足
			MsgDlgCore.TextData td = MsgDlg.Find("depot_expand_err_1");
			m_Done.gameObject.SetActive(true);
			m_Done.m_text.text = string.Format(td.m_message, hcount, depotCount, ddcount);
			m_Done.m_yes.text = td.m_button1;
			m_Done.m_rootTween.Play(1);
			m_Done.m_dialogTween.Play(1);
		}
	}

	public void		OnClickCoutionNO()
	{
		m_Coution.m_rootTween.Play(0);
		m_Coution.m_dialogTween.Play(0);
		StartCoroutine(_activeWaiteTween(()=>{ m_Coution.gameObject.SetActive(false); isDepotUp = false; }));
	}

	public void		OnClickCoutionOK()
	{
		if (isDepotExtension == true) {
			return;
		}

		isDepotExtension = true;

		// isDepotUp stays set, so the rest of the screen remains locked while the request runs.
		StartCoroutine(_DepotExtension());
	}

	IEnumerator _DepotExtension()
	{
		int	depotCountOld = depotCount;

		int st = 0;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.item_use("depot_extension"), (_st, _txt) => { st = _st; txt = _txt; }));

		// The response is parsed before the status check, so an error response is parsed too.
		JSONObject result = JSONObject.Parse(txt);

		if (st == 0) {
			ParamWatcher.SetData(result);

			// 上限数を再設定
			GameObject csgo = GameObject.Find("Character_CardSelect");
			CardDepotManager dm = csgo.GetComponent<CardDepotManager>();
			// Reloads the depot list so depotCount reflects the server's new total.
			yield return StartCoroutine(dm._InitDepotList());
			if (dm.depotListjsonArray != null) {
				depotCount = dm.depotListjsonArray.Length;

				ShortCutCtrl.SetLocation(ShortCutCtrl.Location.DepotTop);

				m_depotIn.isEnabled = true;
				m_depotOut.isEnabled = true;

				// デポが拡張された
				MsgDlgCore.TextData td = MsgDlg.Find("depot_expand_2");
				// Shows old and new counts, for example 5 and 6 after one expansion.
				m_Done.m_text.text = string.Format(td.m_message, depotCountOld, depotCount);
				m_Done.m_yes.text = td.m_button1;
			}
		} else {
			MsgDlgCore.TextData td = ErrDlg.FindSAErr(st);

			m_Done.m_text.text = td.m_message;
			m_Done.m_yes.text = "OK";
		}

		// Swaps dialogs whatever the outcome; m_Done keeps the text of an earlier run if the
		// refreshed list came back null.
		m_Coution.gameObject.SetActive(false);
		m_Done.gameObject.SetActive(true);

		m_Done.m_rootTween.Play(1);
		m_Done.m_dialogTween.Play(1);
	}

	public void		OnClickDONE()
	{
		m_Done.m_rootTween.Play(0);
		m_Done.m_dialogTween.Play(0);
		// Clears both depot flags only after the close tween has had a frame, so the screen
		// reopens for input after the dialog hides.
		StartCoroutine(_activeWaiteTween(()=>{ m_Done.gameObject.SetActive(false); isDepotUp = false; isDepotExtension = false;}));
	}

	public void OnClickReturn()
	{
		// Also refuses while either depot dialog is visible or a message dialog is opening.
		if (MsgDlg.IsBgOpening()) {		// 開いてる、または動いてる最中
			return;
		}

		if(m_Done.gameObject.activeSelf || m_Coution.gameObject.activeSelf) {
			return;
		}

		if(isLoad == true) { return; }
		if(isReturnOK == true) { return; }
		if(isDepotUp ==true ) { return; }
		if (isReturnTutorial == true) { return; }
		isReturnTutorial = true;

		isReturn = true;
		if (tutoProg == null)
		{
			sname = s_returnSceneName;
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
		}
		else
		{
			Tutorial.SaveAndCheckNext(() =>
			{
				sname = s_returnSceneName;
				isReturnOK = true;
				SceneLoader.s_inst.FadeOut(0.2f);
			});
		}
	}

	public void OnClickBPRecover()
	{
		if(m_Done.gameObject.activeSelf || m_Coution.gameObject.activeSelf) {
			return;
		}

		if(isLoad == true) { return; }
		if(isReturnOK == true) { return; }
		if(isDepotUp ==true ) { return; }

		// On success the callback leaves through the shortcut path; otherwise it registers the
		// shortcuts again for the current mode.
		BPRecoverSeq.StartSeq((b) => {
			if (b) {
				NotifySC();
			} else {
				if (s_CharacterTopMode != CharacterTopMode.CTM_DEPOT) {
					ShortCutCtrl.SetUp(ShortCutCtrl.Location.DeckTop, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
				} else {
					ShortCutCtrl.SetUp(ShortCutCtrl.Location.DepotTop, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
				}
			}
		});
	}

	public void OnClickCP()
	{
		if (MsgDlg.IsBgOpening()) {		// 開いてる、または動いてる最中
			return;
		}
		
		if(m_Done.gameObject.activeSelf || m_Coution.gameObject.activeSelf) {
			return;
		}

		if(isLoad == true) { return; }
		if(isReturnOK == true) { return; }
		if(isDepotUp ==true ) { return; }

		// The kicker page reads these PlayerPrefs keys; in CTM_NONE the next key is written but
		// the method returns before any transition.
		PlayerPrefs.SetString("mv2kNext", "CommuSelect");

		if (s_CharacterTopMode == CharacterTopMode.CTM_DECK) {
			PlayerPrefs.SetString("mv2kBack", "DeckTop");
		} else if (s_CharacterTopMode == CharacterTopMode.CTM_DEPOT) {
			PlayerPrefs.SetString("mv2kBack", "DepotTop");
		} else {
			return;
		}

		sname = "MyPageV2Kicker";
		isReturnOK = true;
		// isReturn routes the fade end through card-select or returnPage, which sends
		// "MyPageV2Kicker" to GoMyPageKicker.
		isReturn = true;
		SceneLoader.s_inst.FadeOut(0.2f);

		BtnHolder.SetActiveLate("button_cp", false);
	}

	public void OnClickLV()
	{
		if(isLoad == true) { return; }
		if(isReturnOK == true) { return; }
		if(isDepotUp ==true ) { return; }
		ParamWatcher.s_inst.DispPlayerLvInfo();
	}

	/// <summary>
	/// Predicate given to ShortCutCtrl; it denies shortcuts during the tutorial, while a dialog is
	/// opening, during loading, during a pending transition, or while the depot dialog is open.
	/// </summary>
	private bool CheckSC()
	{
		if (MsgDlg.IsBgOpening()) {		// 開いてる、または動いてる最中
			return false;
		}

		// チュートリアル中はだめ
		if (tutoProg != null) {
			return false;
		}

		if(isLoad == true) { return false; }
		if(isReturnOK == true) { return false; }
		if(isDepotUp == true) { return false; }

		return true;
	}

	/// <summary>
	/// The "shortcut" key ends in returnPage, which calls ShortCutCtrl.Jump once the fade has
	/// finished.
	/// </summary>
	private void NotifySC()
	{
		sname = "shortcut";
		isReturnOK = true;
		isReturn = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}
}
