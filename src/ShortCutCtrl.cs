/*
 * Runs a shortcut menu panel through a phase state machine. Open shows a background, plays an
 * opening tween and moves to phase 10. Update waits for that tween, then watches for Escape or a
 * mouse release, calls Close, waits for the closing tween, hides the panel and calls notifyFunc if
 * a button was chosen. Pages call SetUp or SetLocation to hide the shortcut for the current page,
 * and SetMissionPh to relabel the mission and event buttons. Jump turns the chosen button into
 * PlayerPrefs keys and static fields, then loads a fixed scene. Most public entry points do
 * nothing until SetActive(true) has been called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShortCutCtrl: MonoBehaviour {
	public delegate bool CheckFunc();
public enum Location {
		MyPage,
		Gacha,
		Mission,
		Event,
		Commu,
		DeckTop,
		DeckMember,
		DeckCADEdit,
		DeckPowUp,
		DeckTokuseiUp,
		DeckSale,
		FLTExchange,
		ItemExchange,
		Friend,
		DepotTop,
		Depot,
		ShopTop,
		Notice,
		Menu,
		MenuItemExchange,
		Others,
		LastLocation
	};

public enum MissionPh {
		Top,
		MissionSel,
		SupportSel,
		FinalCheck,
		Training,
		Comment,
		CommuEvent,
		OpponentSel,
		OpponentSel2
	};

/// <summary>
/// Set by the first instance to run Awake and cleared only when that instance is destroyed; the
/// static methods reach all instance state through it without a null check.
/// </summary>
public static ShortCutCtrl s_inst = null;
	public TweenCtrl twc;
	public ShortCutBtn[] btns;
	/// <summary>
	/// Phase of the panel: 0 closed, 10 opening tween running, 20 open and taking input, 30 closing
	/// tween running.
	/// </summary>
	int ph;
	/// <summary>
	/// Set by Update on a mouse release in phase 20 and read at the top of phase 20 on the
	/// following frame, so Close runs one frame after the release.
	/// </summary>
	bool closeFl;
	/// <summary>
	/// The shortcut chosen by OnBtnClick. Close uses it to pick the choice or cancel sound, Update
	/// uses it to decide whether to notify, and Jump reads its GameObject name.
	/// </summary>
	ShortCutBtn btn;
	bool pressFl;
	/// <summary>
	/// Cleared when phase 20 starts, so a mouse release only counts after a mouse press has been
	/// seen while the panel is open.
	/// </summary>
	bool btnDownFl;
	CheckFunc checkFunc;
	System.Action notifyFunc;
	public static ShortCutCtrl.Location location;
	public static ShortCutCtrl.MissionPh missionPh;
	public static bool isMission = true;
	public static ShortCutCtrl.MissionPh eventPh;
	/// <summary>
	/// The button that opened the panel; Open disables it and Close re-enables it.
	/// </summary>
	UIButton kickbtn;
	static bool bActive = false;
	public string m_MissionBGMStr;
	public string m_DeckBGMStr;
	public SndIDs	m_SEOpen;
	public SndIDs	m_SEChoice;
	public SndIDs	m_SECancel;


	/// <summary>
	/// Only the registered instance clears the shared state; a duplicate instance being destroyed
	/// leaves the singleton in place.
	/// </summary>
	void OnDestroy ()
	{
		if(s_inst != this){
			return;
		}
		s_inst = null;
		twc = null;
		btn = null;
		for(int i = 0; i < btns.Length; i++){
			btns[i] = null;
		}
		btns = null;
		checkFunc = null;
		notifyFunc = null;
		kickbtn = null;
		return;
	}

	/// <summary>
	/// A second instance returns at once and stays active but unregistered. The first instance
	/// hides its own GameObject so the panel starts closed, and resets the static location and
	/// phases, so a fresh registered instance always starts at MyPage with both phases at Top.
	/// </summary>
	void Awake () {
		if (s_inst != null) {
			return;
		}
		s_inst = this;
		gameObject.SetActive(false);
		ph = 0;
		closeFl = false;
		pressFl = false;
		btn = null;
		checkFunc = null;
		notifyFunc = null;
		ShortCutCtrl.location = ShortCutCtrl.Location.MyPage;
		ShortCutCtrl.missionPh = ShortCutCtrl.MissionPh.Top;
		ShortCutCtrl.eventPh = ShortCutCtrl.MissionPh.Top;
		bActive = false;
		return;
	}
	
	/// <summary>
	/// Update only runs while the GameObject is active, which is from Open until phase 30 finishes,
	/// so phase 0 never needs a case here.
	/// </summary>
	void Update () {
		switch(ph){
		case 10:
			if(twc.IsExec() == false){
				btnDownFl = false;
				ph = 20;
			}
			break;
		case 20:
			// Close acts only in phase 20, so it runs at most once per opening even if Escape and
			// closeFl fire on the same frame.
			if(Input.GetKeyUp (KeyCode.Escape) || closeFl){
				Close();
			}
			if(btnDownFl){
				if(Input.GetMouseButtonUp(0)){
					// If a shortcut was pressed but no click was registered, for example when the
					// pointer was dragged off it, the release only clears pressFl and the panel
					// stays open. A release after a click, or a tap on the background with no
					// press, sets closeFl, which closes with the choice or cancel sound.
					if(pressFl && btn == null){
						pressFl = false;
					} else {
						closeFl = true;
					}
				}
			} else {
				if(Input.GetMouseButtonDown(0)){
					btnDownFl = true;
				}
			}
			break;
		case 30:
			// Notification comes only after the closing tween ends and the panel is hidden, and
			// only when a button was chosen; a cancel closes silently.
			if(twc.IsExec() == false){
				ph = 0;
				gameObject.SetActive(false);
				MsgDlg.CloseBg();
				if(btn != null && notifyFunc != null){
					notifyFunc();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Stores the callbacks used by checkStart and by the close in Update, then refreshes the
	/// buttons for the given location.
	/// </summary>
	public static void SetUp(ShortCutCtrl.Location _location, ShortCutCtrl.CheckFunc _checkFunc, System.Action _notifyFunc){
		if (bActive == false) {
			return;
		}
		s_inst.checkFunc = _checkFunc;
		s_inst.notifyFunc = _notifyFunc;
		SetLocation(_location);
		return;
	}

	/// <summary>
	/// LastLocation keeps the stored location and only refreshes visibility. Buttons are matched by
	/// GameObject name, buttons without a BtnOpe are skipped, and names not listed keep their
	/// current state. Each button is hidden when it would lead to the current page or its top page;
	/// for example, at DeckTop, buttons 006 through 010 are all hidden.
	/// </summary>
	public static void SetLocation(ShortCutCtrl.Location _location){
		if (bActive == false) {
			return;
		}
		if (_location != ShortCutCtrl.Location.LastLocation) {
			ShortCutCtrl.location = _location;
		}

		foreach (ShortCutBtn w in s_inst.btns) {
			BtnOpe ope = w.gameObject.GetComponent<BtnOpe>();
			if(ope == null){
				continue;
			}
			switch(w.name){
				case "001":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.MyPage);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.MyPage);
					break;
				case "002":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Gacha);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Gacha);
					break;
				case "003":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Event);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Event);
					break;
				case "004":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Mission);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Mission);
					break;
				case "005":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Commu);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Commu);
					break;
				case "006":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.DeckMember && ShortCutCtrl.location != ShortCutCtrl.Location.DeckTop);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.DeckMember && ShortCutCtrl.location != ShortCutCtrl.Location.DeckTop);
					break;
				case "007":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.DeckCADEdit && ShortCutCtrl.location != ShortCutCtrl.Location.DeckTop);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.DeckCADEdit && ShortCutCtrl.location != ShortCutCtrl.Location.DeckTop);
					break;
				case "008":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.DeckPowUp && ShortCutCtrl.location != ShortCutCtrl.Location.DeckTop);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.DeckPowUp && ShortCutCtrl.location != ShortCutCtrl.Location.DeckTop);
					break;
				case "010":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.DeckTokuseiUp && ShortCutCtrl.location != ShortCutCtrl.Location.DeckTop);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.DeckTokuseiUp && ShortCutCtrl.location != ShortCutCtrl.Location.DeckTop);
					break;
				case "009":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.DeckSale && ShortCutCtrl.location != ShortCutCtrl.Location.DeckTop);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.DeckSale && ShortCutCtrl.location != ShortCutCtrl.Location.DeckTop);
					break;
				case "011":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.FLTExchange && ShortCutCtrl.location != ShortCutCtrl.Location.ShopTop);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.FLTExchange && ShortCutCtrl.location != ShortCutCtrl.Location.ShopTop);
					break;
				case "015":
				case "016":
					// The depot buttons also need the player's depot_count to be above zero; a
					// missing value counts as 0 and hides both.
					double d = 0;
					if(ParamWatcher.player.TryGetNumber("depot_count", out d) == false){
						d = 0;
					}
					ope.SetActive(d > 0 ? ShortCutCtrl.location != ShortCutCtrl.Location.Depot && ShortCutCtrl.location != ShortCutCtrl.Location.DepotTop : false);
					w.SetActive(d > 0 ? ShortCutCtrl.location != ShortCutCtrl.Location.Depot && ShortCutCtrl.location != ShortCutCtrl.Location.DepotTop : false);
					break;
				case "012":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.ItemExchange &&
					              ShortCutCtrl.location != ShortCutCtrl.Location.ShopTop &&
					              ShortCutCtrl.location != ShortCutCtrl.Location.MenuItemExchange);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.ItemExchange &&
					            ShortCutCtrl.location != ShortCutCtrl.Location.ShopTop &&
					            ShortCutCtrl.location != ShortCutCtrl.Location.MenuItemExchange);
					break;
				case "013":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Notice &&
					              ShortCutCtrl.location != ShortCutCtrl.Location.MyPage &&
					              ShortCutCtrl.location != ShortCutCtrl.Location.Menu);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Notice &&
					            ShortCutCtrl.location != ShortCutCtrl.Location.MyPage &&
					            ShortCutCtrl.location != ShortCutCtrl.Location.Menu);
					break;
				case "014":
					ope.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Menu &&
					              ShortCutCtrl.location != ShortCutCtrl.Location.Depot &&
					              ShortCutCtrl.location != ShortCutCtrl.Location.DepotTop &&
					              ShortCutCtrl.location != ShortCutCtrl.Location.Notice);
					w.SetActive(ShortCutCtrl.location != ShortCutCtrl.Location.Menu &&
					            ShortCutCtrl.location != ShortCutCtrl.Location.Depot &&
					            ShortCutCtrl.location != ShortCutCtrl.Location.DepotTop &&
					            ShortCutCtrl.location != ShortCutCtrl.Location.Notice);
					break;
			}
		}
		return;
	}

	/// <summary>
	/// isMission decides whether btns[3] (mission phase) or btns[2] (event phase) carries the phase
	/// label. The other button's phase goes back to Top and its default label is restored. For
	/// example, with isMission false and SupportSel, missionPh becomes Top, eventPh becomes
	/// SupportSel, btns[3] is reset and btns[2] gets the support label. The array needs at least
	/// four entries in that order.
	/// </summary>
	public static void SetMissionPh(ShortCutCtrl.MissionPh _missionPh){
		int index = 0;
		if (bActive == false) {
			return;
		}
		if (ShortCutCtrl.isMission) {
			ShortCutCtrl.missionPh = _missionPh;
			ShortCutCtrl.eventPh = ShortCutCtrl.MissionPh.Top;
			s_inst.btns[2].SetText("イベント");
			index = 3;
		} else {
			ShortCutCtrl.missionPh = ShortCutCtrl.MissionPh.Top;
			ShortCutCtrl.eventPh = _missionPh;
			s_inst.btns[3].SetText("任務");
			index = 2;
		}
		switch(_missionPh){
		// At Top, the active button's default label is written back, because an earlier call may
		// have replaced it with a phase label.
		case ShortCutCtrl.MissionPh.Top:
			if(ShortCutCtrl.isMission){
				s_inst.btns[3].SetText("任務");
			} else {
				s_inst.btns[2].SetText("イベント");
			}
			break;
		case ShortCutCtrl.MissionPh.MissionSel:
			s_inst.btns[index].SetText("任務選択");
			break;
		case ShortCutCtrl.MissionPh.SupportSel:
			s_inst.btns[index].SetText("サポート選択");
			break;
		case ShortCutCtrl.MissionPh.FinalCheck:
			s_inst.btns[index].SetText("最終確認");
			break;
		case ShortCutCtrl.MissionPh.Training:
			s_inst.btns[index].SetText("曜日別演習");
			break;
		case ShortCutCtrl.MissionPh.Comment:
			s_inst.btns[index].SetText("情報交換");
			break;
		case ShortCutCtrl.MissionPh.CommuEvent:
			s_inst.btns[index].SetText("コミュイベント");
			break;
		case ShortCutCtrl.MissionPh.OpponentSel:
		case ShortCutCtrl.MissionPh.OpponentSel2:
			s_inst.btns[index].SetText("対戦者選択");
			break;
		}
		return;
	}

	/// <summary>
	/// Needs btn to have been set by OnBtnClick, and does not check bActive. It clears the choice
	/// and both callbacks, deletes mv2kBack, records the destination in mv2kNext and sometimes
	/// mv2kBGM, and then always loads the MyPageV2Kicker scene. Buttons 002, 005 and 013 to 016
	/// leave location unchanged.
	/// </summary>
	public static void Jump(){
		string str = s_inst.btn.name;
		s_inst.btn = null;
		s_inst.checkFunc = null;
		s_inst.notifyFunc = null;
		PlayerPrefs.DeleteKey("mv2kBack");
		switch(str){
		case "001":
			ShortCutCtrl.location = ShortCutCtrl.Location.MyPage;
			// MyPage is shown by removing mv2kNext rather than by naming a destination.
			PlayerPrefs.DeleteKey("mv2kNext");
			break;
		case "002":
			PlayerPrefs.SetString("mv2kNext", "GachaTop");
			break;
		case "003":
			ShortCutCtrl.location = ShortCutCtrl.Location.Event;
			// The event and mission branches mirror each other. They differ only in the phase
			// read, the location set, the list mode passed to Mission_Top2 and the top page used
			// when the phase is Top.
			if(ShortCutCtrl.eventPh != ShortCutCtrl.MissionPh.Top){
				PlayerPrefs.SetString("mv2kBGM", s_inst.m_MissionBGMStr);
			}
			switch(ShortCutCtrl.eventPh){
			case ShortCutCtrl.MissionPh.MissionSel:
				PlayerPrefs.SetString("mv2kNext", "MissionSel");
				break;
			case ShortCutCtrl.MissionPh.SupportSel:
				PlayerPrefs.SetString("mv2kNext", "SupportSel");
				break;
			case ShortCutCtrl.MissionPh.FinalCheck:
				PlayerPrefs.SetString("mv2kNext", "FinalCheck");
				break;
			case ShortCutCtrl.MissionPh.Training:
				PlayerPrefs.SetString("mv2kNext", "TrainingSelect");
				break;
			case ShortCutCtrl.MissionPh.Comment:
				PlayerPrefs.SetString("mv2kNext", "CommentInpSelect");
				break;
			case ShortCutCtrl.MissionPh.CommuEvent:
				CommuSelCtrl3.eventNew = true;
				PlayerPrefs.SetString("mv2kNext", "CommuEventSelect");
				break;
			case ShortCutCtrl.MissionPh.OpponentSel:
			case ShortCutCtrl.MissionPh.OpponentSel2:
				Ranking.s_RankingID = "pvp";
				Ranking.s_RankingFrom = "Mission_Top3";
				Ranking.s_RankingMode = Ranking.RankingMode.RM_PVP;
				PlayerPrefs.SetString("mv2kNext", "Ranking");
				break;
			default:
				// Phase Top falls here: the tab number loaded for the event list is saved back
				// before going to the event top.
				Mission_Top2.saveTabNo(Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_EVENT));
				PlayerPrefs.SetString("mv2kNext", "EventTop");
				break;
			}
			break;
		case "004":
			ShortCutCtrl.location = ShortCutCtrl.Location.Mission;
			if(ShortCutCtrl.missionPh != ShortCutCtrl.MissionPh.Top){
				PlayerPrefs.SetString("mv2kBGM", s_inst.m_MissionBGMStr);
			}
			switch(ShortCutCtrl.missionPh){
			case ShortCutCtrl.MissionPh.MissionSel:
				PlayerPrefs.SetString("mv2kNext", "MissionSel");
				break;
			case ShortCutCtrl.MissionPh.SupportSel:
				PlayerPrefs.SetString("mv2kNext", "SupportSel");
				break;
			case ShortCutCtrl.MissionPh.FinalCheck:
				PlayerPrefs.SetString("mv2kNext", "FinalCheck");
				break;
			case ShortCutCtrl.MissionPh.Training:
				PlayerPrefs.SetString("mv2kNext", "TrainingSelect");
				break;
			case ShortCutCtrl.MissionPh.Comment:
				PlayerPrefs.SetString("mv2kNext", "CommentInpSelect");
				break;
			case ShortCutCtrl.MissionPh.CommuEvent:
				CommuSelCtrl3.eventNew = true;
				PlayerPrefs.SetString("mv2kNext", "CommuEventSelect");
				break;
			case ShortCutCtrl.MissionPh.OpponentSel:
			case ShortCutCtrl.MissionPh.OpponentSel2:
				Ranking.s_RankingID = "pvp";
				Ranking.s_RankingFrom = "Mission_Top3";
				Ranking.s_RankingMode = Ranking.RankingMode.RM_PVP;
				PlayerPrefs.SetString("mv2kNext", "Ranking");
				break;
			default:
				Mission_Top2.saveTabNo(Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_STORY));
				PlayerPrefs.SetString("mv2kNext", "MissionTop");
				break;
			}
			break;
		case "005":
			PlayerPrefs.SetString("mv2kNext", "CommuSelect");
			break;
		case "006":
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_DECKEDIT;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", s_inst.m_DeckBGMStr);
			break;
		case "007":
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_CADEDIT;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", s_inst.m_DeckBGMStr);
			break;
		case "008":
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_POWERUP;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", s_inst.m_DeckBGMStr);
			break;
		case "010":
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_TOKUSEIUP;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", s_inst.m_DeckBGMStr);
			break;
		case "009":
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_SALE;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", s_inst.m_DeckBGMStr);
			break;
		case "011":
			// Unlike the other cases, this one goes through SetLocation, so the location and
			// button visibility change only when bActive is true.
			SetLocation(ShortCutCtrl.Location.FLTExchange);			// メニュー設定
			ShopLoader.s_ShopLoaderFrom = "MyPageV2Kicker";
			Ranking.s_RankingID=string.Empty;
			Ranking.s_RankingFrom = "ShopLoader";
			Ranking.s_RankingMode = Ranking.RankingMode.RM_FLTEXCHANGE;
			PlayerPrefs.SetString("mv2kNext", "Ranking");
			break;
		case "015":
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_DEPOTIN;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", s_inst.m_DeckBGMStr);
			break;
		case "016":
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_DEPOTOUT;
			PlayerPrefs.SetString("mv2kNext", "Character_TopDumy");
			PlayerPrefs.SetString("mv2kBGM", s_inst.m_DeckBGMStr);
			break;
		case "012":
			SetLocation(ShortCutCtrl.Location.ItemExchange);			// メニュー設定
			ShopLoader.s_ShopLoaderFrom = "MyPageV2Kicker";
			Ranking.s_RankingID=string.Empty;
			Ranking.s_RankingFrom = "ShopLoader";
			Ranking.s_RankingMode = Ranking.RankingMode.RM_ITEMEXCHANGE;
			PlayerPrefs.SetString("mv2kNext", "Ranking");
			break;
		case "013":
			Webbase.displayMode = Webbase.WebDisplayMode.MENUINFO;
			PlayerPrefs.SetString("mv2kNext", "Notice");
			break;
		case "014":
			PlayerPrefs.SetString("mv2kNext", "MenuTop");
			break;
		}
		SceneManager.LoadScene("MyPageV2Kicker");
		return;
	}

	/// <summary>
	/// Only acts from phase 0, so calls made while the panel is opening, open or closing are
	/// ignored. The kicking button stays disabled until Close, which stops it from opening the
	/// panel again.
	/// </summary>
	public static void Open(UIButton _btn = null){
		if (bActive == false) {
			return;
		}
		if(s_inst.ph == 0){
			if(_btn != null){
				_btn.enabled = false;
			}
			MsgDlg.OpenBg();
			s_inst.gameObject.SetActive(true);
			s_inst.twc.PlayGroup(1);
			s_inst.ph = 10;
			s_inst.closeFl = false;
			s_inst.pressFl = false;
			s_inst.kickbtn = _btn;
			// The sound IDs are passed to SEADMan.PlayID as their ToString names.
			SEADMan.PlayID(s_inst.m_SEOpen.ToString());
		}
		return;
	}

	/// <summary>
	/// Only acts in phase 20. It starts tween group 3, which Update's phase 30 waits on, and picks
	/// the choice or cancel sound from whether btn is set.
	/// </summary>
	void Close(){
		if (bActive == false) {
			return;
		}
		if(ph == 20){
			twc.PlayGroup(3);
			ph = 30;
			if(kickbtn != null){
				kickbtn.enabled = true;
				kickbtn = null;
			}
			if(btn != null){
				SEADMan.PlayID(m_SEChoice.ToString());
			}else{
				SEADMan.PlayID(m_SECancel.ToString());
			}
		}
		return;
	}

	/// <summary>
	/// Records only that some shortcut was pressed; Update uses this to keep the panel open when
	/// the release brings no click.
	/// </summary>
	public static void OnBtnPress(ShortCutBtn _btn){
		if (bActive == false) {
			return;
		}
		s_inst.pressFl = true;
		return;
	}

	/// <summary>
	/// The first click wins; later clicks are ignored until Jump clears btn. Open does not reset
	/// btn.
	/// </summary>
	public static void OnBtnClick(ShortCutBtn _btn){
		if (bActive == false) {
			return;
		}
		if(s_inst.btn != null){
			return;
		}
		s_inst.btn = _btn;
		return;
	}
	
	/// <summary>
	/// Returns false while inactive, while an earlier choice is still pending, or when no checkFunc
	/// is set; otherwise the page's checkFunc decides.
	/// </summary>
	public static bool checkStart(){
		if (bActive == false) {
			return false;
		}
		if(s_inst.btn != null){
			return false;
		}
		if(s_inst.checkFunc == null){
			return false;
		}
		bool result = s_inst.checkFunc();
		return result;
	}

	public static void SetActive(bool fl){
		bActive = fl;
		return;
	}
	
	/// <summary>
	/// Stays true from Open until phase 30 hides the panel.
	/// </summary>
	public static bool IsMenuDispOn(){
		return s_inst.gameObject.activeInHierarchy;
	}
}
