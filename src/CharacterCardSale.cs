/*
 * Drives a screen where the player's cards are sold or exchanged through server calls, and keeps
 * the chosen mode in PlayerPrefs. Start links this screen to the Character_CardSelect list and
 * waits for the ADV system. Its callback calls init, where _init loads team, persona and character
 * data, then initSub sorts every card by its PowerUpIndex and fills the counters. A sale or
 * exchange runs as a chain of coroutines: first the selected-only list with a caution window, then
 * either a cancel that restores the list or _SendData, which posts the chosen IDs. isProc,
 * isPlayEffect and isReturnOK are shared guards, so click handlers ignore input while a step runs
 * or a scene change is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;


public class CharacterCardSale : MonoBehaviour
{
	/// <summary>
	/// Solo tutorial progress for "cardsale". It is non-null while that tutorial runs: CheckSC then
	/// refuses and initSub starts the tutorial. The tutorial's end action sets it back to null.
	/// </summary>
	private Tutorial.Progress prog;
	private Character_CardSelect m_cardSelect;

	/// <summary>
	/// Set in Start's ADV callback just before init(). initSub waits on it before starting the
	/// tutorial or the list, so an init called earlier would block there.
	/// </summary>
	private bool isADVGachaInitDone = false;

	public GameObject m_saleRoot;
	public GameObject m_exchageRoot;
	public GameObject m_windowCationN;
	public GameObject m_windowCationSR;
	public GameObject m_windowCationSRProperty;
	public GameObject m_windowCationExchangeN;
	public GameObject m_windowCationExchangeSR;
	public GameObject m_windowCationExchangeSRProperty;

	public UIButton m_execut;
	public UILabel m_needpoint;
	public UILabel m_haspoint;
	public UIButton m_exchage;
	public UILabel m_needmedal;
	public UILabel m_hasmedal;
	public relic_root m_relicGet;
	public relic_root m_relicNow;
	public GameObject m_cardSelectMask;
	public UILabel m_totalcard;
	public UILabel m_hascard;
	public GameObject m_lockIcon;
	/// <summary>
	/// Upper limit on selected cards. Start replaces the inspector value with the
	/// "sell_select_count" setting when present, then hands it to the card list.
	/// </summary>
	public int m_selectMax = 30;
	
	/// <summary>
	/// Passed to every NGUCameraON call; Start's callback changes it to CTM_ALREADY when the
	/// tutorial is running.
	/// </summary>
	private Character_CardDetail.CardDetailTutorialMode advtype = Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL;	

	private void OnDestroy()
	{
		// Detaches CheckSC from the card list so it is not called on this destroyed component.
		m_cardSelect.checkSC_ex = null;

		m_saleRoot = null;
		m_exchageRoot = null;
		m_windowCationN = null;
		m_windowCationSR = null;
		m_windowCationSRProperty = null;
		m_windowCationExchangeN = null;
		m_windowCationExchangeSR = null;
		m_windowCationExchangeSRProperty = null;

		m_execut = null;
		m_needpoint = null;
		m_haspoint = null;
		m_exchage = null;
		m_needmedal = null;
		m_hasmedal = null;
		m_relicGet = null;
		m_relicNow = null;
		m_cardSelectMask = null;
		m_totalcard = null;
		m_hascard = null;
		m_lockIcon = null;

		m_cardSelect = null;

		// The static grouping is released here, so a later instance builds it again in initSub.
		destroyTokuseiGrow();
	}

	/// <summary>
	/// Asks for the deck data only while TeamInfo.jsontext is null, and stores the reply there so
	/// later loads skip the request. On a non-zero status it shows the error dialog and goes home
	/// with login; StopAllCoroutines also ends the _init waiting on this.
	/// </summary>
	IEnumerator _init_EndPoints()
	{
		if (TeamInfo.jsontext == null)
		{
			int st = 0;
			string txt = string.Empty;
			//*** EndPoints接続 ***
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(), (int _st, string _txt) => { st = _st; txt = _txt; }, true));
			if (st != 0)
			{
				yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
				SceneLoader.GoHomeWithLogin();
				StopAllCoroutines();
				yield break;
			}
			TeamInfo.jsontext = txt;
		}
	}
	static public TeamInfo _TeamInfo()
	{
		return TeamInfo.s_inst;
	}

	/// <summary>
	/// Master keys grouped by tokusei_grow_id; built by _makeTokuseiGrow and passed to
	/// m_relicGet.dispGetCounts.
	/// </summary>
	public static Dictionary<string, List<string>> s_tokuseiGrow = null;

	/// <summary>
	/// Records that this instance built s_tokuseiGrow; destroyTokuseiGrow clears the dictionary
	/// only when this is set.
	/// </summary>
	public bool m_isMakedTokuseiGrow = false;

	/// <summary>
	/// Rebuilds the index from scratch. Example: keys A and B with grow ID "g1" and key C with a
	/// null ID give {"g1": [A, B], "": [C]}, since null IDs share the empty-string bucket. All the
	/// work runs in one frame; the final yield only ends the coroutine for the caller.
	/// </summary>
	IEnumerator _makeTokuseiGrow()
	{
		s_tokuseiGrow = new Dictionary<string, List<string>>();
		foreach (KeyValuePair<string, MstTokuseiGrow> mst in ParamWatcher.mst_tokusei_grow_array.index)
		{
			string grow = mst.Value.tokusei_grow_id ?? string.Empty;

			List<string> l = null;
			if (s_tokuseiGrow.ContainsKey(grow))
			{
				l = s_tokuseiGrow[grow];
			}
			else
			{
				l = new List<string>();
				s_tokuseiGrow.Add(grow, l);
			}
			
			l.Add(mst.Key);
		}
		
		m_isMakedTokuseiGrow = true;
		
		yield return null;
	}
	
	/// <summary>
	/// Clears each list and the dictionary, then nulls the static field; with the flag unset, a
	/// dictionary built elsewhere is left untouched.
	/// </summary>
	public void destroyTokuseiGrow()
	{
		if (m_isMakedTokuseiGrow && s_tokuseiGrow != null)
		{
			foreach (KeyValuePair<string, List<string>> kvp in s_tokuseiGrow)
			{
				kvp.Value.Clear();
			}
			s_tokuseiGrow.Clear();
			s_tokuseiGrow = null;
		}
	}
	
	
	
	/// <summary>
	/// Runs the SoundPRIDELORTypeSet entry coroutine when that component is on this object;
	/// otherwise it finishes at once.
	/// </summary>
	public IEnumerator InitSound()
	{
		SoundPRIDELORTypeSet sndSet = gameObject.GetComponent<SoundPRIDELORTypeSet>();
		if (sndSet != null)
		{
			yield return StartCoroutine(sndSet.EntryCor(null));
		}
	}
	
	/// <summary>
	/// Order matters: TeamInfoInit resets state, the deck JSON must be present before personas and
	/// characters are built, and initSub reads the member card list those steps fill.
	/// </summary>
	IEnumerator _init()
	{
		_TeamInfo().TeamInfoInit();

		// EndPointsがある場合はそちらを使って初期化に必要なデータ領域を取得
		yield return StartCoroutine(_init_EndPoints());

		yield return StartCoroutine(_TeamInfo()._init_personas());
		
		yield return StartCoroutine(_TeamInfo()._init_charas());
		
		yield return StartCoroutine(InitSound());

		// Shows the player's card limit, max_personas cast to int.
		m_totalcard.text = string.Empty + (int)ParamWatcher.playerInfo.GetNumber("max_personas");
		
		// initSub is started, not awaited, so _init ends here while it runs.
		StartCoroutine(initSub());
	}

	/// <summary>
	/// Setting this refreshes the two action buttons unless the card list is in lock mode; writing
	/// _selectCount directly skips that.
	/// </summary>
	public int selectCount
	{
		get { return _selectCount; }
		set 
		{
			_selectCount = value;

			if (!m_cardSelect.m_isLockMode)
			{
				setButtonEnable();
			}
		}
	}
	private int _selectCount = 0;

	/// <summary>
	/// Both action buttons work only while at least one card is selected.
	/// </summary>
	void setButtonEnable()
	{
		m_execut.isEnabled	= (_selectCount > 0);
		m_exchage.isEnabled	= (_selectCount > 0);
	}
	
	/// <summary>
	/// Sorts every member card by PowerUpIndex and counts the listable ones. Point cards and cards
	/// at -3 or below are left out of the count. Cards at 0 or above keep their value. Cards at -1
	/// or -2 are reset to -1, then set to -2 if the card is a team member's first card or default
	/// ID, or is equipped in a booster deck. Example: 10 cards with 2 point cards and 1 at -3 show
	/// 7.
	/// </summary>
	IEnumerator initSub()
	{
		
		int cards = _TeamInfo().m_MemberCardList.Count;
		for (int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
		{
			TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[i];
			if (mc.m_pi.IsPointCard)
			{
				cards--;
				continue;
			}

			if (mc.PowerUpIndex <= -3)
			{
				cards--;
				continue;
			}
			else if (mc.PowerUpIndex > -1)
			{
				continue;
			}
			
			mc.PowerUpIndex = -1;
			for (int j = 0; j < _TeamInfo().m_TeamMembers.Count; j++)
			{
				if (_TeamInfo().m_TeamMembers[j].MemberCards[0].ID == mc.ID || _TeamInfo().m_TeamMembers[j].defID == mc.ID)
				{
					mc.PowerUpIndex = -2;
					break;
				}
			}
			
			BoosterDeck.Chara bdchara = BoosterDeck.CheckEquiped(mc.ID);
			if (bdchara != null)
			{
				mc.PowerUpIndex = -2;
			}
		}

		// Must be built before dispGetCounts below reads it.
		yield return StartCoroutine(_makeTokuseiGrow());

		m_hascard.text = string.Empty + cards;
		
		m_needpoint.text = string.Empty + _TeamInfo().GetPriceSell();
		m_needmedal.text = string.Empty + _TeamInfo().GetPriceExchage();

		m_relicGet.dispGetCounts(s_tokuseiGrow, property_window.s_tokuseiGrowItemSets);
		
		m_haspoint.text = ParamWatcher.GetItemCount("gold").ToString();
		m_hasmedal.text = ParamWatcher.GetItemCount("flt_medal").ToString();
		m_relicNow.dispHasCounts();
		
		// Already true when reached through Start's callback; it blocks only if init ran before
		// ADV was ready.
		while (!isADVGachaInitDone) {
			yield return null;
		}
		
		// In the tutorial, ADV switches to tutorial mode and runs step tutoNo. Its end action
		// saves progress for tutoNo with value 1, clears prog so CheckSC allows shortcuts again,
		// and returns ADV to top mode with all holder buttons re-enabled.
		if (prog != null) {
			ADVCore.ChangeMode(
				ADVCore.Mode.TUTORIAL,
				delegate() {
					TutorialADV.s_endAct = delegate()
					{
						Tutorial.SaveSoloProgress(tutoNo, 1);
						prog = null;
						ADVCore.ChangeMode(
							ADVCore.Mode.TOP,
							delegate () {
								BtnHolder.SetActiveAll(true);
							});
					};
					TutorialADV.Step(tutoNo);
				}
			);
		}
		// Mode 0 lists cards for sale; any other value lists them for exchange.
		Character_CardSelect.s_ListMode = (isSaleOrExchage == 0) ? (Character_CardSelect.ListMode.LM_SALE) : (Character_CardSelect.ListMode.LM_EXCHANGE);
		
		// Sent as a message so the card list builds its view with the chosen mode and tutorial
		// setting.
		m_cardSelect.gameObject.SendMessage("NGUCameraON", advtype);
		yield return true;
	}

	/// <summary>
	/// Start sets this to the progress number or 0, so the initial value is replaced before use.
	/// </summary>
	public int tutoNo = -300;

	public void init()
	{
		StartCoroutine(_init());
	}

	void Awake()
	{
		//LoadingTCアニメ開始
		LoadingTC.s_inst.BeginTC(delegate() { SceneLoader.s_inst.LoadingGUIOn(true); });

		m_cardSelectMask.SetActive(false);
		
		// Read here so Start can play the tween for the saved mode before any data loads.
		isSaleOrExchage = PlayerPrefs.GetInt("isSaleOrExchage", 0);
	}
	
	void Start ()
	{
		ShortCutCtrl.SetLocation(ShortCutCtrl.Location.DeckSale);

		TweenCtrl tcs = m_saleRoot.GetComponent<TweenCtrl>();
		TweenCtrl tce = m_exchageRoot.GetComponent<TweenCtrl>();
		// Play(1) on one root and Play(0) on the other shows the panel for the current mode.
		if (isSaleOrExchage == 0)
		{
			tcs.Play(1);
			tce.Play(0);
		}
		else
		{
			tcs.Play(0);
			tce.Play(1);
		}
		
		double xSelectCount;
		if (ParamWatcher.settings.TryGetNumber("sell_select_count", out xSelectCount))
		{
			m_selectMax = (int)xSelectCount;
		}
		
		// Writes the field, not the property: m_cardSelect is not found yet, and the setter reads
		// its lock mode.
		_selectCount = 0;
		setButtonEnable();
		
		m_windowCationN.SetActive(false);
		m_windowCationSR.SetActive(false);
		m_windowCationSRProperty.SetActive(false);
		m_windowCationExchangeN.SetActive(false);
		m_windowCationExchangeSR.SetActive(false);
		m_windowCationExchangeSRProperty.SetActive(false);

		// The card list is found by object name and receives this screen, the selection limit and
		// CheckSC.
		GameObject go = GameObject.Find("Character_CardSelect");
		if (go != null)
		{
			m_cardSelect = go.GetComponent<Character_CardSelect>();
			m_cardSelect.m_cardSale = this;
			m_cardSelect.m_selectMaxCount = m_selectMax;
			m_cardSelect.checkSC_ex = CheckSC;
		}
		
		prog = Tutorial.GetSoloProgress("cardsale");
		if (prog != null) {
			tutoNo = prog.m_no;
			// Buttons stay disabled during the tutorial until its end action enables them again.
			BtnHolder.SetActiveAll(false);
		}
		else {
			tutoNo = 0;
		}
		
		// Full init runs only from this callback, once an ADV instance exists, so team data and
		// counts load after ADV is ready and tutorial commands are added.
		StartCoroutine(ADVStd.InitWhenReady(delegate() {
			if (prog != null) {
				TutorialADV.AddCmds();
				advtype = Character_CardDetail.CardDetailTutorialMode.CTM_ALREADY;
			}
			isADVGachaInitDone = true;
			init();
		}));
	}

	/// <summary>
	/// Finishes a return started by OnClickReturn or NotifySC: once the fade-out ends, the scene in
	/// sname loads, and clearing the flag makes it load once only.
	/// </summary>
	void Update ()
	{
		if (isReturnOK)
		{
			if (!SceneLoader.s_inst.IsFadeExec())
			{
				isReturnOK = false;
				SceneManager.LoadScene(sname);
			}
		}
	}

	/// <summary>
	/// Current mode: 0 for sale, anything else for exchange; saved under the same PlayerPrefs key.
	/// </summary>
	int isSaleOrExchage = 0;
	/// <summary>
	/// True from the start of a return fade until Update loads the next scene. Meanwhile, the
	/// toggle, sale, exchange and return handlers and CheckSC refuse input.
	/// </summary>
	bool isReturnOK = false;
	string sname = null;
	/// <summary>
	/// True from a sale or exchange click until the cancel, error or success path ends.
	/// </summary>
	bool isProc = false;
	/// <summary>
	/// Chooses sale or exchange for the pending send; set by OnClickGoSale and OnClickGoExchage.
	/// </summary>
	bool isSale = false;
	/// <summary>
	/// Scene that OnClickReturn loads.
	/// </summary>
	public static string s_returnSceneName = null;

	/// <summary>
	/// Ignored while returning, sending, sorting or already toggling. The selection is cleared and
	/// both panels tween out before the coroutine swaps the mode.
	/// </summary>
	public void OnClickToggle()
	{
		if (isReturnOK)
		{
			return;
		}

		if (isProc)
		{
			return;
		}
		
		if (m_cardSelect.isOpenCardSort)
		{
			return;
		}
		
		if (isPlayEffect)
		{
			return;
		}
		isPlayEffect = true;
		
		Character_CardSelect.isCardUpdateOK = false;
		m_cardSelectMask.SetActive(true);

		_TeamInfo().ClearNormalSelect();

		TweenCtrl tcs = m_saleRoot.GetComponent<TweenCtrl>();
		TweenCtrl tce = m_exchageRoot.GetComponent<TweenCtrl>();
		tcs.Play(0);
		tce.Play(0);
		
		StartCoroutine(_saleOrExchageToggle());
	}
	
	/// <summary>
	/// Blocks a second toggle until _saleOrExchageToggle ends.
	/// </summary>
	bool isPlayEffect = false;
	
	IEnumerator _saleOrExchageToggle()
	{
		bool isDoen = false;
		m_cardSelect.fadeWhite(true, delegate() { isDoen = true; });
		while (!isDoen)
		{
			yield return null;
		}
		
		// Picks the list for the mode being switched to; isSaleOrExchage still holds the old mode
		// until after the fade.
		Character_CardSelect.s_ListMode = (isSaleOrExchage != 0) ? Character_CardSelect.ListMode.LM_SALE : Character_CardSelect.ListMode.LM_EXCHANGE;
		
		m_cardSelect.isCenterFinished = false;
		m_cardSelect.NGUCameraON(advtype);
		
		while (!m_cardSelect.isCenterFinished)
		{
			yield return null;
		}
		
		isDoen = false;
		m_cardSelect.fadeWhite(false, delegate() { isDoen = true; });
		while (!isDoen)
		{
			yield return null;
		}
		
		TweenCtrl tcs = m_saleRoot.GetComponent<TweenCtrl>();
		TweenCtrl tce = m_exchageRoot.GetComponent<TweenCtrl>();
		// Flips the mode, plays the panel for the new one and saves it so the next Awake restores
		// it.
		if (isSaleOrExchage == 0)
		{
			isSaleOrExchage = 1;
			tce.Play(1);
		}
		else
		{
			isSaleOrExchage = 0;
			tcs.Play(1);
		}
		PlayerPrefs.SetInt("isSaleOrExchage", isSaleOrExchage);
		m_cardSelectMask.SetActive(false);
		
		isPlayEffect = false;
		
		yield return true;
	}

	/// <summary>
	/// Masks input, disables both buttons and shows only the selected cards with a caution window.
	/// isProc stays set until the cancel or the send finishes.
	/// </summary>
	public void OnClickGoSale()
	{
		if (isReturnOK)
		{
			return;
		}
		
		if (isProc)
		{
			return;
		}
		
		if (m_cardSelect.isOpenCardSort)
		{
			return;
		}
		
		m_cardSelectMask.SetActive(true);
		
		m_cardSelect.m_fadeMask.SetActive(true);
		isProc = true;
		isSale = true;
		m_execut.isEnabled = false;
		m_exchage.isEnabled = false;
		
		StartCoroutine(_selectedDisplay());
	}

	/// <summary>
	/// Same flow as OnClickGoSale, but marks the pending send as an exchange.
	/// </summary>
	public void OnClickGoExchage()
	{
		if (isReturnOK)
		{
			return;
		}
		
		if (isProc)
		{
			return;
		}
		
		if (m_cardSelect.isOpenCardSort)
		{
			return;
		}
		
		m_cardSelectMask.SetActive(true);
		
		m_cardSelect.m_fadeMask.SetActive(true);
		isProc = true;
		isSale = false;
		m_execut.isEnabled = false;
		m_exchage.isEnabled = false;
		
		StartCoroutine(_selectedDisplay());
	}
	
	/// <summary>
	/// Behind a white fade, pushes the list position and switches the list to selected cards only,
	/// then opens the caution window that fits the selection.
	/// </summary>
	IEnumerator _selectedDisplay()
	{
		bool isDoen = false;
		m_cardSelect.fadeWhite(true, delegate() { isDoen = true; });
		while (!isDoen)
		{
			yield return null;
		}
		
		m_cardSelect.ListViewPositionPush();
		
		Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_SELECTEDONLY;
		
		m_cardSelect.isCenterFinished = false;
		m_cardSelect.NGUCameraON(advtype);
		
		while (!m_cardSelect.isCenterFinished)
		{
			yield return null;
		}
		
		isDoen = false;
		m_cardSelect.fadeWhite(false, delegate() { isDoen = true; });
		while (!isDoen)
		{
			yield return null;
		}
		
		m_cardSelect.m_fadeMask.SetActive(false);
		m_cardSelectMask.SetActive(false);
		
		// Among selected cards (PowerUpIndex above 0), counts those with a rarity value of 4 or
		// more and those with a property; the counts choose the caution window.
		int countR = 0;
		int countT = 0;
		for (int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
		{
			TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[i];
			if (mc.PowerUpIndex <= 0)
			{
				continue;
			}
			
			if ((int)mc.m_pi.m_rarity >= 4)
			{
				countR++;
			}
			
			if (mc.m_pi.IsHaseProperty())
			{
				countT++;
			}
		}
		
		// A rarity count above 0 picks an SR window, or its property variant when countT is also
		// above 0; otherwise the N window is used. Each has a sale and an exchange version.
		// Example: an exchange with one rarity-5 card and no property cards opens
		// m_windowCationExchangeSR.
		UITweener[] tws = null;
		if (countR > 0)
		{
			if (countT > 0)
			{
				if (isSale)
				{
					m_windowCationSRProperty.SetActive(true);
					tws = m_windowCationSRProperty.GetComponentsInChildren<UITweener>();
				}
				else
				{
					m_windowCationExchangeSRProperty.SetActive(true);
					tws = m_windowCationExchangeSRProperty.GetComponentsInChildren<UITweener>();
				}
			}
			else
			{
				if (isSale)
				{
					m_windowCationSR.SetActive(true);
					tws = m_windowCationSR.GetComponentsInChildren<UITweener>();
				}
				else
				{
					m_windowCationExchangeSR.SetActive(true);
					tws = m_windowCationExchangeSR.GetComponentsInChildren<UITweener>();
				}
			}
		}
		else
		{
			if (isSale)
			{
				m_windowCationN.SetActive(true);
				tws = m_windowCationN.GetComponentsInChildren<UITweener>();
			}
			else
			{
				m_windowCationExchangeN.SetActive(true);
				tws = m_windowCationExchangeN.GetComponentsInChildren<UITweener>();
			}
		}
		
		// Tweens on buttons are skipped; group 1 tweens replay from the start and all others are
		// turned off.
		foreach (UITweener tw in tws)
		{
			if (tw.gameObject.GetComponent<UIButton>() != null)
			{
				continue;
			}
			
			if (tw.tweenGroup == 1)
			{
				tw.ResetToBeginning();
				tw.enabled = true;
			}
			else
			{
				tw.enabled = false;
			}
		}
		
		yield return true;
	}
	
	/// <summary>
	/// Hides every caution window and masks input before the full list is restored.
	/// </summary>
	public void OnClickPowUpNO()
	{
		Character_CardSelect.isCardUpdateOK = false;
		m_cardSelectMask.SetActive(true);
		m_cardSelect.m_fadeMask.SetActive(true);
		m_windowCationN.SetActive(false);
		m_windowCationSR.SetActive(false);
		m_windowCationSRProperty.SetActive(false);
		m_windowCationExchangeN.SetActive(false);
		m_windowCationExchangeSR.SetActive(false);
		m_windowCationExchangeSRProperty.SetActive(false);
		
		StartCoroutine(_cancelDisplay());
	}
	
	/// <summary>
	/// Behind a black fade, brings back the full sale or exchange list, then releases isProc and
	/// the masks.
	/// </summary>
	IEnumerator _cancelDisplay()
	{
		bool isDoen = false;
		m_cardSelect.fadeBrack(true, delegate() { isDoen = true; });
		while (!isDoen)
		{
			yield return null;
		}
		
		m_cardSelect._isListViewPosition = true;
		
		Character_CardSelect.s_ListMode = (isSaleOrExchage == 0) ? (Character_CardSelect.ListMode.LM_SALE) : (Character_CardSelect.ListMode.LM_EXCHANGE);
		
		m_cardSelect.isCenterFinished = false;
		m_cardSelect.NGUCameraON(advtype);
		
		while (!m_cardSelect.isCenterFinished)
		{
			yield return null;
		}
		
		isDoen = false;
		m_cardSelect.fadeBrack(false, delegate() { isDoen = true; });
		while (!isDoen)
		{
			yield return null;
		}
		
		isProc = false;
		
		m_cardSelect.m_fadeMask.SetActive(false);
		m_cardSelectMask.SetActive(false);
		
		yield return true;
	}
	
	public void OnClickPowUpOK()
	{
		m_cardSelectMask.SetActive(true);
		m_cardSelect.m_fadeMask.SetActive(true);
		m_windowCationN.SetActive(false);
		m_windowCationSR.SetActive(false);
		m_windowCationSRProperty.SetActive(false);
		m_windowCationExchangeN.SetActive(false);
		m_windowCationExchangeSR.SetActive(false);
		m_windowCationExchangeSRProperty.SetActive(false);
		
		StartCoroutine(_SendData());
	}

	/// <summary>
	/// Sends the selected cards to the server and updates the screen from the reply, all behind a
	/// black fade.
	/// </summary>
	IEnumerator _SendData()
	{
		bool isDoen = false;
		m_cardSelect.fadeBrack(true, delegate() { isDoen = true; });
		while (!isDoen)
		{
			yield return null;
		}
		
		// Before an exchange, if relic_root.isExchageOver is true, a dialog asks whether to go on.
		// select starts at -1 so the loop waits for the callback, and any answer other than 1
		// cancels through OnClickPowUpNO.
		if (!this.isSale)
		{
			int select = 1;
			if (relic_root.isExchageOver())
			{
				select = -1;
				MsgDlg.OpenBg();
				MsgDlg.Open("tokusei_item_max", delegate(int res) { select = res; }, false);
				while (select < 0)
				{
					yield return null;
				}
				MsgDlg.CloseBg();
			}
			
			if (select != 1)
			{
				OnClickPowUpNO();
				yield break;
			}
		}

		//***** EndPoints接続 *****
		string[] join_card_array = new string[_selectCount];
		// The array has _selectCount slots. Selected cards whose sellOk (sale) or exchangeOk
		// (exchange) flag is non-zero are written into it in list order.
		int count = 0;
		for (int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
		{
			TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[i];
			if (mc.PowerUpIndex <= 0)
			{
				continue;
			}

			if (isSale)
			{
				if (mc.m_pi.m_sellOk != 0)
				{
					join_card_array[count] = mc.ID.Clone().ToString();
					count++;
				}
			}
			else
			{
				if (mc.m_pi.m_exchangeOk != 0)
				{
					join_card_array[count] = mc.ID.Clone().ToString();
					count++;
				}
			}
		}

		// EndPoints接続
		int st = 0;
		string txt = string.Empty;
		// One callback stores the status and reply for either request.
		System.Action<int,string> epact = delegate(int _st, string _txt) { st = _st; txt = _txt; };
		if (isSale)
		{
			//***** EndPoints接続 *****
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.cardsell(join_card_array), epact, true));
		}
		else
		{
			//***** EndPoints接続 *****
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.cardexchange(join_card_array), epact, true));
		}
		
		if (st != 0)
		{
			Character_CardSelect.s_ListMode = (isSaleOrExchage == 0) ? (Character_CardSelect.ListMode.LM_SALE) : (Character_CardSelect.ListMode.LM_EXCHANGE);
			m_cardSelect.isCenterFinished = false;
			m_cardSelect.NGUCameraON(advtype);
			while (!m_cardSelect.isCenterFinished)
			{
				yield return null;
			}
		
			// On error the fade back from black is waited for, and the masks set before
			// the send are turned off.
			isDoen = false;
			m_cardSelect.fadeBrack(false, delegate() { isDoen = true; });
			while (!isDoen)
			{
				yield return null;
			}
			m_cardSelect.m_fadeMask.SetActive(false);
			m_cardSelectMask.SetActive(false);
			
			MsgDlgCore.TextData data = ErrDlg.FindSAErr(st);
			if (data != null)
			{
				bool waitDlg = true;
				ErrDlg.Open(data, delegate (int ret) {
					waitDlg = false;
				}, true);

				while (waitDlg)
				{
					yield return null;
				}
			}
			
			isProc = false;
			
			yield break;
		}

		// Success path: the same sound plays for both modes, and the reply goes to ParamWatcher
		// before the gold and medal counts below are read.
		string srid;	
		srid = SEADMan.Play("team_card_sell");
		SEADMan.SetVolume(srid, 1f);
		ParamWatcher.SetData(txt);
		string retjsontext = txt;
		
		
		JSONObject retjson = JSONObject.Parse(retjsontext);
		
		JSONValue personasjsonVal = retjson["personas"];

		// When the reply has a personas entry, sent cards get -3 so initSub drops them from the
		// count, and unsent selected cards go back to -1. The shown count drops by the number
		// sent: 7 shown and 3 sent gives 4. Without that entry, the selection is cleared instead.
		if (personasjsonVal != null)
		{
			count = 0;
			for (int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
			{
				TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[i];
				if (mc.PowerUpIndex <= 0)
				{
					continue;
				}
				
				if (isSale)
				{
					if (mc.m_pi.m_sellOk != 0)
					{
						count++;
						mc.PowerUpIndex = -3;
					}
					else
					{
						mc.PowerUpIndex = -1;
					}
				}
				else
				{
					if (mc.m_pi.m_exchangeOk != 0)
					{
						count++;
						mc.PowerUpIndex = -3;
					}
					else
					{
						mc.PowerUpIndex = -1;
					}
				}
			}
			
			m_hascard.text = string.Empty + (int.Parse(m_hascard.text) - count);
			
			m_haspoint.text = ParamWatcher.GetItemCount("gold").ToString();
			m_hasmedal.text = ParamWatcher.GetItemCount("flt_medal").ToString();
			m_relicNow.dispHasCounts();
		}
		else
		{
			_TeamInfo().ClearNormalSelect();
		}
		
		// Prices, obtainable relic counts and the list are refreshed in both cases.
		m_needpoint.text = string.Empty + _TeamInfo().GetPriceSell();
		m_needmedal.text = string.Empty + _TeamInfo().GetPriceExchage();
		
		m_relicGet.dispGetCounts(s_tokuseiGrow, property_window.s_tokuseiGrowItemSets);
		
		Character_CardSelect.s_ListMode = (isSaleOrExchage == 0) ? (Character_CardSelect.ListMode.LM_SALE) : (Character_CardSelect.ListMode.LM_EXCHANGE);
		
		m_cardSelect.isCenterFinished = false;
		m_cardSelect.NGUCameraON(advtype);
		
		while (!m_cardSelect.isCenterFinished)
		{
			yield return null;
		}
		
		isDoen = false;
		m_cardSelect.fadeBrack(false, delegate() { isDoen = true; });
		while (!isDoen)
		{
			yield return null;
		}
		
		// isProc is released only after the fade, so no new click can start during it.
		isProc = false;
		
		m_cardSelect.m_fadeMask.SetActive(false);
		m_cardSelectMask.SetActive(false);
	}

	/// <summary>
	/// Refused while the card detail, a message dialog or the sort panel is open, or while a return
	/// or send is running. It sets Character_TopDumy's return mode and starts the fade; Update then
	/// loads s_returnSceneName.
	/// </summary>
	public void OnClickReturn()
	{
		if (Character_CardDetail.SelectIDInfo.inst.m_CardDetaiRoot.activeSelf)
		{
			return;
		}

		if (MsgDlg.IsBgOpening())
		{
			return;
		}

		if (m_cardSelect.isOpenCardSort)
		{
			return;
		}
		
		if (isReturnOK)
		{
			return;
		}

		if (isProc)
		{
			return;
		}
		
		Character_CardSelect.isCardUpdateOK = false;
		m_cardSelect._isListViewPosition = false;
		m_cardSelect.returnFromCardSelect(false);

		_TeamInfo().ClearNormalSelect();

		Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_RETURN;
		
		sname = s_returnSceneName;
		
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}

	/// <summary>
	/// Given to the card list as checkSC_ex. It allows a shortcut only outside the tutorial, and
	/// only when no dialog, sort panel, return or send is in progress.
	/// </summary>
	bool CheckSC()
	{
		if (prog != null)
		{
			return false;
		}

		if (MsgDlg.IsBgOpening())
		{
			return false;
		}
		
		if (m_cardSelect.isOpenCardSort)
		{
			return false;
		}
		
		if (isReturnOK)
		{
			return false;
		}

		if (isProc)
		{
			return false;
		}

		return true;
	}
	/// <summary>
	/// Shortcut return: clears the selection and leaves for Character_TopDumy in shortcut-return
	/// mode, using the same fade-then-load path as OnClickReturn.
	/// </summary>
	void NotifySC()
	{
		_TeamInfo().ClearNormalSelect();
		
		Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_RETURN_SC;
		sname = "Character_TopDumy";

		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}
	
	void ReturnFromCardSelectSC()
	{
		NotifySC();
	}
}
