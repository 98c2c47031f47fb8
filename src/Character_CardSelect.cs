/*
 * Runs the card list screen: a horizontal strip of card cells whose contents, filters and tap
 * rules depend on the static s_ListMode. The modes cover deck assignment, booster slots, power-up
 * master and material choice, sale, exchange, depot in and out, and the collection view. Start and
 * init load deck data through TeamInfo. initSubSelect and reinitSubSelect then fill lstCards from
 * TeamInfo.s_inst.m_MemberCardList, the depot list or Card_Collection, sort it and call Reposition
 * to centre the view. Each frame Update calls cardPostionCheck, which keeps cells only for the
 * visible window and applies at most one texture per pass. Taps go to OnPressItem, which changes
 * PowerUpIndex, the check indices and selectCount for the mode. OnClickOK, OnClickReturn and
 * NotifySC hand results back inside fade callbacks, while isProc, isOpenCardSort and
 * isCardUpdateOK block input and per-frame work during dialogs, sorts and server calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class Character_CardSelect : MonoBehaviour
{
	/// <summary>
	/// Chooses which cards initSubSelect and reinitSubSelect collect, how OnPressItem treats a tap,
	/// which panels initGUI shows and which CardFilter and CardSort modes are used. The value is
	/// read from the public static s_ListMode, which the depot flows in this class also switch at
	/// run time, for example from LM_DEPOTIN to LM_DEPOTINSELECTEDONLY for the confirmation step
	/// and back again.
	/// </summary>
	public enum ListMode
	{
		LM_NORMAL = 0,
		LM_FROMCHARALIST = 1,
		LM_MASTER = 2,
		LM_MATERIAL = 3,
		LM_SALE = 4,
		LM_EXCHANGE = 5,
		LM_BOOSTERDECK = 6,
		LM_SELECTEDONLY = 7,
		LM_RESET = 8,
		LM_COLLECTION = 9,
		LM_DEPOTIN = 10,
		LM_DEPOTINSELECTEDONLY = 11,
		LM_DEPOTOUT = 12,
		LM_DEPOTOUTSELECTEDONLY = 13,
		LM_PROPERTYSELECT = 14,
		LM_NOSELECT = 15,
		LM_COLLECTIONLOAD = 16
	}

	/// <summary>
	/// Pairs an index with a local offset. itemLocalOffsetSort orders a list of these by local,
	/// smallest first.
	/// </summary>
	public class itemLocalOffset
	{
		public int index;

		public float local;
	}

	/// <summary>
	/// Booster-slot request used by the LM_BOOSTERDECK branches. m_teamMemberIndex indexes
	/// TeamInfo.s_inst.m_TeamMembers, m_position is compared with BoosterDeck.POS_COSTUME and with
	/// CheckEquipedPosition results, and m_mst_chara_id is matched against
	/// BoosterDeck.Chara.m_mst_chara_id when deciding whether an in-use card belongs to this very
	/// slot.
	/// </summary>
	public class BoosterParam
	{
		public string m_mst_chara_id;

		public int m_teamMemberIndex;

		public string m_position;
	}

	/// <summary>
	/// Set in Awake by the first instance only; a later instance leaves it as it is and does not
	/// fetch its own CardDepotManager there, so mCardDepotManager stays null on that instance.
	/// </summary>
	public static Character_CardSelect s_inst;

	/// <summary>
	/// Non-null while a tutorial step is running, taken from Tutorial.GetProgress in Start. It
	/// hides touchBox in initSubSelect, blocks long presses and shortcuts, gives cells zero-padded
	/// names, and makes initSubSelect hand over to TutorialADV instead of loading the card detail
	/// scene.
	/// </summary>
	private Tutorial.Progress tutoProg;

	public Camera tutoCam;

	public UICamera NGUICam;

	public GameObject m_ADVStd;

	public GameObject m_GUIRoot;

	public GameObject m_ListCellPrefab;

	public GameObject m_ListCellPrefabDumy;

	public GameObject m_ListGrid;

	public GameObject m_arrowLeft;

	public GameObject m_arrowRight;

	public GameObject m_deckObjectRoot;

	public GameObject m_depotInObjectRoot;

	public GameObject m_depotOutObjectRoot;

	public GameObject m_execut;

	public GameObject m_reset;

	public UILabel m_reseetText;

	public UILabel m_totalcard;

	public UILabel m_hascard;

	public UILabel m_hastext;

	public UILabel m_depotNo;

	public GameObject m_cationDepotIn;

	public GameObject m_cationDepotOut;

	public window_list_title m_windowListTitle;

	public UICenterOnChildEx mCenter;

	public UIScrollView m_ListView;

	private UIScrollBar m_ScrollBar;

	public UILabel m_refinementTitleText;

	public UILabel m_refinementNameText;

	public GameObject m_refinementRoot;

	public UIButton m_refinementBottun;

	public UILabel m_sortItemText;

	public GameObject m_sortItemRoot;

	public UIButton m_sortItemBottun;

	public Transform m_top;

	public TexHolder texhdr;

	/// <summary>
	/// While true, taps toggle MemberCards.isLock instead of choosing cards. OnClickLockMode flips
	/// it, and both return paths set it back to false after starting the lock upload.
	/// </summary>
	public bool m_isLockMode;

	public UISprite m_lockButton;

	public GameObject m_lockModeGUI;

	public GameObject touchBox;

	public GameObject targetPoint;

	public GameObject scrollRoot;

	public Texture2D cardPowerUpMasterTex;

	public GameObject m_hideStatus;

	public GameObject[] m_hideGameObjects;

	public GameObject m_cardcollection;

	public CharacterCardPowUpGUI m_cardPowUpGUI;

	public CharacterCardSale m_cardSale;

	public Character_CardDetail m_CharacterCardDetail;

	public cardcounter_root m_cardcounter;

	public TweenCtrl m_fadeBlack;

	public TweenCtrl m_fadeWhite;

	public GameObject m_fadeMask;

	public UISprite m_sprTitle;

	public GameObject m_cardTotalRoot;

	public UILabel m_labFilterTitle;

	public UILabel m_labFilterCardCnt;

	public UILabel m_labCollectionCnt;

	[NonSerialized]
	public Card_Collection mCardCollectionScr;

	public UIButton m_property;

	public GameObject m_skillRootGO;

	public skill_root m_skillRoot;

	/// <summary>
	/// PersonaType of a point card chosen as master, or None when the master is a normal card; code
	/// compares it against 0 for that test. In material mode a non-None value hides the refinement
	/// panel, hides point cards and keeps only cards that pass IsExpPintCardMatch for this type.
	/// </summary>
	public PersonalityInfo.PersonaType m_isSelectMasterPointCard;

	/// <summary>
	/// PersonaType of the point card picked as material, or None. While it is set, normal cards
	/// cannot be added, and while any normal card is selected a point card cannot be picked; see
	/// the LM_MATERIAL branch of OnPressItem and SetCardDeco.
	/// </summary>
	public PersonalityInfo.PersonaType m_isSelectMaterialPointCard;

	public int m_isSelectMaterialCardsCount;

	[NonSerialized]
	public CardDepotManager mCardDepotManager;

	private Character_CardSelect.BoosterParam m_boosterParam;

	public int m_pointpersonaCount;

	/// <summary>
	/// Set in Start when a tutorial is active. Inside this class it is cleared only by the
	/// TutorialADV end action that initSubSelect installs.
	/// </summary>
	public static bool isTutoMode;

	/// <summary>
	/// Visible window of lstCards positions: pageIdxL and pageIdxR bound the cells kept alive and
	/// pageIdxC is the position nearest the centre. Negative values mean no window yet; Reposition
	/// sets -2, -2 and -10 so the next cardPostionCheck builds its window from scratch.
	/// </summary>
	private int pageIdxC = -100;

	private int pageIdxL = -100;

	private int pageIdxR = -100;

	/// <summary>
	/// Cards shown in the strip, in display order after CardSort.SortProc2. reinitSubSelect
	/// rebuilds it on every refresh and ClearDispCard empties it. Positions in this list, not
	/// MemberCards.No, are the keys of dicDispCards.
	/// </summary>
	private List<TeamInfo.MemberCards> lstCards = new List<TeamInfo.MemberCards>();

	/// <summary>
	/// Maps MemberCards.No to its position in lstCards. It is built right after sorting and used to
	/// find the cell of a previously checked card and to centre on newSelectIdx. Add throws on a
	/// repeated No, so it must be cleared before each rebuild, which ClearDispCard does.
	/// </summary>
	private Dictionary<int, int> dicMCIdx2LCIdx = new Dictionary<int, int>();

	/// <summary>
	/// Live cell objects keyed by lstCards position; SetDispCard and DelDispCard keep it in step
	/// with the visible window, and ClearDispCard destroys them all.
	/// </summary>
	private Dictionary<int, GameObject> dicDispCards = new Dictionary<int, GameObject>();

	/// <summary>
	/// Spacing between cells. A card at list position i sits at x = i * cellWidth + touchBoxMargin,
	/// so position 3 is at 3 * 162 + 532 = 1018, and OnRecenterFinished inverts the same formula.
	/// </summary>
	private int cellWidth = 162;

	/// <summary>
	/// Offset of position 0 from the strip origin; Reposition adds it on both sides of the touch
	/// box width.
	/// </summary>
	private int touchBoxMargin = 532;

	/// <summary>
	/// Textures held for selected material cards, keyed by MemberCards.No. CheckedCashAdd stops
	/// adding at 10 entries and parks further cards in hsCheckedReserve; CheckedCashDel promotes a
	/// reserved card when an entry is freed.
	/// </summary>
	public Dictionary<int, Texture2D> dicCheckedTex = new Dictionary<int, Texture2D>();

	public HashSet<int> hsCheckedReserve = new HashSet<int>();

	/// <summary>
	/// Rarity of the card tapped in master mode. reinitSubSelect uses it in material mode to hide
	/// limit-break cards whose GetCompositeLimitBreakRarity is lower.
	/// </summary>
	private PersonalityInfo.Rarity checkRarity;

	/// <summary>
	/// Set at the end of initSubSelect. reinitSubSelect waits on it so a refresh never runs before
	/// the first fill has finished.
	/// </summary>
	private bool isInitSubSelectEnd;

	/// <summary>
	/// Upper bound for selectCount when adding cards in material, sale, exchange, depot-in and
	/// depot-out taps. initGUI overwrites it with the depot_select_count setting in the depot modes
	/// when that key exists.
	/// </summary>
	public int m_selectMaxCount = 10;

	public int m_selectMaxCountPoint = 10;

	/// <summary>
	/// checkIndex is the card just tapped or carried in as the current choice, checkIndex1st a card
	/// left out of the list (the master while choosing materials), oldCheckIdx the card whose check
	/// mark is drawn, currSelectIdx the card the view is centred on, and newSelectIdx the card
	/// Reposition centres on next. All hold card numbers used to index m_MemberCardList, with -1
	/// for none.
	/// </summary>
	private int checkIndex = -1;

	private int checkIndex1st = -1;

	private int oldCheckIdx = -1;

	private int currSelectIdx = -1;

	private int newSelectIdx = -1;

	public List<Character_CardSelect.itemLocalOffset> itemLocalOffsetList = new List<Character_CardSelect.itemLocalOffset>();

	/// <summary>
	/// Set when initSubSelect fills a deck-mode list; the first centring callback then turns
	/// per-frame updates on and clears it.
	/// </summary>
	private bool isLoadStart;

	/// <summary>
	/// True while the LM_RESET branch of initSubSelect copies cards; returnDestroyProc waits for it
	/// to drop before leaving.
	/// </summary>
	private bool isPreLoadStart;

	/// <summary>
	/// Set by returnDestroy; the LM_RESET copy loop stops as soon as it sees it.
	/// </summary>
	private bool isPreLoadStop;

	/// <summary>
	/// Number of selected normal cards in the multi-select and depot-out modes. SetGUIAtSelected
	/// writes it to the counter label, and many enable states follow selectCount &gt; 0, so it must
	/// be updated before that call.
	/// </summary>
	private int selectCount;

	/// <summary>
	/// Centre position saved by ListViewPositionPush; Reposition returns to it once when
	/// _isListViewPosition is set.
	/// </summary>
	private int _pageIdxC = -1;

	/// <summary>
	/// Progress of the depot chooser: -1 while its rows are being built, 0 once shown, 3 when there
	/// are no depots, otherwise the value DisplayOn reports. reinitSubSelect and _SendDepotInData
	/// poll it before reading the chosen row.
	/// </summary>
	private int windowListTitleOpenStatus;

	/// <summary>
	/// True when initGUI reloaded the CardFilter scene for the current mode; reinitSubSelect then
	/// checks CardFilter.s_isOK before listing.
	/// </summary>
	private bool isMakeCardFilter;

	/// <summary>
	/// Count of non-point cards that passed the multi-select filters; Reposition uses it to decide
	/// whether to skip past point cards sorted to the front.
	/// </summary>
	private int displayNormalCardsCount;

	/// <summary>
	/// Tutorial mode passed to NGUCameraON and forwarded to the detail screen on a long press.
	/// </summary>
	private Character_CardDetail.CardDetailTutorialMode advtype;

	public int maxProcItemCount = 20;

	/// <summary>
	/// Update uses stayPageIdxC and stayPageIdxCTime to detect that the list has rested on one card
	/// for more than 0.5 seconds before showing the property button.
	/// </summary>
	private int stayPageIdxC = -1;

	/// <summary>
	/// Snapshot of every PowerUpIndex other than -1 and 0, that is chosen, in-use and excluded
	/// cards, keyed by card ID. SaveSelectedCards fills it and RestoreSelectedCards writes it back
	/// when the screen is left without confirming.
	/// </summary>
	private Dictionary<string, int> PowerUpIndexOld;

	/// <summary>
	/// Depot flows clear it before NGUCameraON and wait until deleteMemberImageDownloadKick or
	/// _OnReturnCardSort sets it again before fading back in.
	/// </summary>
	public bool isCenterFinished = true;

	/// <summary>
	/// When true, the next Reposition without a newSelectIdx centres on _pageIdxC instead of the
	/// start and then clears the flag. The depot flows set it to keep the scroll position after a
	/// cancel or a failed transfer.
	/// </summary>
	public bool _isListViewPosition;

	/// <summary>
	/// Gates the per-frame cell work in Update. It is cleared when a scene change, sort, filter or
	/// transfer starts and set again once the list has been centred.
	/// </summary>
	public static bool isCardUpdateOK;

	public static Character_CardSelect.ListMode s_ListMode = Character_CardSelect.ListMode.LM_RESET;

	private float stayPageIdxCTime;

	/// <summary>
	/// Last seen x of the list view; any change restarts the 0.5 second rest timer in Update and
	/// hides the property button.
	/// </summary>
	private float listScrollPostion;

	private int selectIndex = -1;

	/// <summary>
	/// Set by NGUCameraON and the sort returns so the following centring callback moves the GUI
	/// on-screen and re-enables the cameras.
	/// </summary>
	private bool isFromNGUCameraON;

	/// <summary>
	/// True from OnPrePressItem until release or the end of tap centring; while set, Update keeps
	/// the property button hidden.
	/// </summary>
	private bool isPressItem;

	/// <summary>
	/// True while a depot confirmation or transfer runs; most handlers return at once while it is
	/// set, and it is cleared only by the cancel coroutines or the result dialog.
	/// </summary>
	private bool isProc;

	/// <summary>
	/// Sort and refinement keys from before a dialog opened; OnReturnCardSort rebuilds the list
	/// only when one of them changed. OnClickSelect stores the refinement name plus "_CardFilter",
	/// so after the filter dialog the comparison differs unless m_refinementName then ends in that
	/// suffix, and the list is rebuilt.
	/// </summary>
	private string oldSortKey;

	private string oldRefinementKey;

	/// <summary>
	/// Whether the power-up master panel was active before a sort or filter dialog hid it, so the
	/// return handlers can put it back as it was.
	/// </summary>
	private bool isCardPowUpSelectedMaster;

	/// <summary>
	/// Set while the sort, filter or property dialog is open; it blocks taps on most buttons,
	/// shortcuts and the back button.
	/// </summary>
	public bool isOpenCardSort;

	/// <summary>
	/// Optional extra test that CheckSC consults last, after all of its own checks pass.
	/// </summary>
	public ShortCutCtrl.CheckFunc checkSC_ex;

	/// <summary>
	/// Fetches the deck JSON only when TeamInfo.jsontext is still null. A non-zero status shows an
	/// error dialog, returns home with login and stops every coroutine on this object, so _init
	/// never reaches the persona and character loads in that case.
	/// </summary>
	private IEnumerator _init_EndPoints()
	{
		if (TeamInfo.jsontext == null)
		{
			int st = 0;
			string txt = string.Empty;
			// ExCall reports status and body through the callback; the captured locals carry them
			// past the yield.
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(), delegate(int _st, string _txt)
			{
				st = _st;
				txt = _txt;
			}));
			if (st != 0)
			{
				yield return StartCoroutine(ErrDlg.OpenSAErr(st));
				SceneLoader.GoHomeWithLogin();
				StopAllCoroutines();
				yield break;
			}
			TeamInfo.jsontext = txt;
		}
	}

	/// <summary>
	/// Plays tween 1 to fade in or tween 0 to fade out, waits until the tween stops, then runs the
	/// callback. Callers wait on a flag that this callback sets.
	/// </summary>
	private IEnumerator _fade(TweenCtrl m_fade, bool OnOff, Action _act)
	{
		if (OnOff)
		{
			m_fade.Play(1);
		}
		else
		{
			m_fade.Play(0);
		}
		while (m_fade.IsExec())
		{
			yield return null;
		}
		if (_act != null)
		{
			_act();
		}
		yield return true;
	}

	public void fadeBrack(bool OnOff, Action _act)
	{
		StartCoroutine(_fade(m_fadeBlack, OnOff, _act));
	}

	public void fadeWhite(bool OnOff, Action _act)
	{
		StartCoroutine(_fade(m_fadeWhite, OnOff, _act));
	}

	private void SetBoosterParam(Character_CardSelect.BoosterParam param)
	{
		m_boosterParam = param;
	}

	/// <summary>
	/// Collection modes skip deck loading because their cards come from Card_Collection. Other
	/// modes reset TeamInfo and load deck JSON, personas and characters in that order, each awaited
	/// before the next, and then start initSubSelect without waiting for it.
	/// </summary>
	private IEnumerator _init()
	{
		if (s_ListMode != Character_CardSelect.ListMode.LM_COLLECTION && s_ListMode != Character_CardSelect.ListMode.LM_COLLECTIONLOAD)
		{
			TeamInfo.s_inst.TeamInfoInit();
			yield return StartCoroutine(_init_EndPoints());
			yield return StartCoroutine(TeamInfo.s_inst._init_personas());
			yield return StartCoroutine(TeamInfo.s_inst._init_charas());
		}
		StartCoroutine(initSubSelect());
	}

	/// <summary>
	/// Drops every reference held by the screen, then asks NGUI to release inactive draw calls and
	/// Unity to unload unused assets.
	/// </summary>
	private void OnDestroy()
	{
		tutoProg = null;
		tutoCam = null;
		NGUICam = null;
		m_ADVStd = null;
		m_GUIRoot = null;
		m_ListCellPrefab = null;
		m_ListCellPrefabDumy = null;
		m_ListGrid = null;
		m_arrowLeft = null;
		m_arrowRight = null;
		m_deckObjectRoot = null;
		m_depotInObjectRoot = null;
		m_depotOutObjectRoot = null;
		m_execut = null;
		m_reset = null;
		m_reseetText = null;
		m_totalcard = null;
		m_hascard = null;
		m_hastext = null;
		m_depotNo = null;
		m_cationDepotIn = null;
		m_cationDepotOut = null;
		m_windowListTitle = null;
		mCenter = null;
		m_ListView = null;
		m_ScrollBar = null;
		m_refinementNameText = null;
		m_refinementRoot = null;
		m_refinementBottun = null;
		m_sortItemText = null;
		m_sortItemRoot = null;
		m_sortItemBottun = null;
		m_top = null;
		oldCheckIdx = -1;
		itemLocalOffsetList.Clear();
		itemLocalOffsetList = null;
		PowerUpIndexOld = null;
		m_lockButton = null;
		m_lockModeGUI = null;
		// Runs before lstCards, dicMCIdx2LCIdx and dicDispCards are set to null below, since it
		// destroys the cells and clears all three collections.
		ClearDispCard();
		lstCards = null;
		dicMCIdx2LCIdx = null;
		touchBox = null;
		targetPoint = null;
		scrollRoot = null;
		dicDispCards = null;
		// Runs while texhdr and the cache collections still exist, so cached material textures are
		// released through texhdr before those references are dropped.
		CheckedCashClear();
		dicCheckedTex = null;
		hsCheckedReserve = null;
		m_CharacterCardDetail = null;
		m_hideStatus = null;
		m_hideGameObjects = null;
		m_cardcollection = null;
		m_cardPowUpGUI = null;
		m_cardSale = null;
		m_fadeBlack = null;
		m_fadeWhite = null;
		m_fadeMask = null;
		m_cardcounter = null;
		m_cardTotalRoot = null;
		m_sprTitle = null;
		m_labFilterTitle = null;
		m_labFilterCardCnt = null;
		m_labCollectionCnt = null;
		mCardCollectionScr = null;
		mCardDepotManager = null;
		texhdr = null;
		m_property = null;
		m_skillRootGO = null;
		m_skillRoot = null;
		UIDrawCall.ReleaseInactive();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// First fill after loading. Deck modes keep the target character's cards, mark the equipped
	/// card with PowerUpIndex -2 and the rest with -1, then sort, index and centre. LM_RESET only
	/// copies cards above -3. Other modes leave the list empty here and are filled by
	/// reinitSubSelect.
	/// </summary>
	private IEnumerator initSubSelect()
	{
		// The first centring completion runs deleteMemberImageDownloadKick, which brings the
		// screen up and ends the loading overlay.
		mCenter.onFinished = new SpringPanel.OnFinished(OnFinishedMemberImageDownloadKick);
		// Snapshot taken before PowerUpIndex is rewritten below, so leaving without confirming can
		// restore the previous marks.
		SaveSelectedCards();
		// Starts at the full held count in non-collection modes and is lowered for each card at -3
		// or below; the result fills the held-count label.
		int cardNum = ((s_ListMode != Character_CardSelect.ListMode.LM_COLLECTION && s_ListMode != Character_CardSelect.ListMode.LM_COLLECTIONLOAD) ? TeamInfo.s_inst.m_MemberCardList.Count : 0);
		ClearDispCard();
		switch (s_ListMode)
		{
		case Character_CardSelect.ListMode.LM_NORMAL:
		case Character_CardSelect.ListMode.LM_FROMCHARALIST:
		{
			if (tutoProg != null)
			{
				touchBox.SetActive(false);
			}
			int tmi = -1;
			// The team slot index comes from PlayerPrefs; LM_FROMCHARALIST reads the
			// SelectCharaIndex2 key instead of SelectCharaIndex, matching what OnClickOK writes
			// back to.
			tmi = ((s_ListMode != Character_CardSelect.ListMode.LM_FROMCHARALIST) ? PlayerPrefs.GetInt("SelectCharaIndex") : PlayerPrefs.GetInt("SelectCharaIndex2"));
			TeamInfo.TeamMembers teamCharacter = TeamInfo.s_inst.m_TeamMembers[tmi];
			string cID = teamCharacter.ID;
			for (int j = 0; j < TeamInfo.s_inst.m_MemberCardList.Count; j++)
			{
				TeamInfo.MemberCards mc = TeamInfo.s_inst.m_MemberCardList[j];
				if (mc.PowerUpIndex <= -3)
				{
					cardNum--;
					continue;
				}
				if (mc.charaname != cID)
				{
					continue;
				}
				// The team member's MemberCards[0] is the equipped card; when its ID is null the
				// member's defID is used. The equipped card gets -2, which greys it and makes
				// OnPressItem refuse it.
				if (teamCharacter.MemberCards[0].ID != null)
				{
					if (teamCharacter.MemberCards[0].ID == mc.ID)
					{
						mc.PowerUpIndex = -2;
					}
					else
					{
						mc.PowerUpIndex = -1;
					}
				}
				else if (teamCharacter.defID == mc.ID)
				{
					mc.PowerUpIndex = -2;
				}
				else
				{
					mc.PowerUpIndex = -1;
				}
				lstCards.Add(mc);
			}
			lstCards.Sort(CardSort.SortProc2);
			for (int k = 0; k < lstCards.Count; k++)
			{
				dicMCIdx2LCIdx.Add(lstCards[k].No, k);
			}
			Reposition();
			isLoadStart = true;
			// The capacity label comes from the player's max_personas value; the held label from
			// cardNum.
			m_totalcard.text = string.Empty + (int)ParamWatcher.playerInfo.GetNumber("max_personas");
			m_hascard.text = string.Empty + cardNum;
			break;
		}
		case Character_CardSelect.ListMode.LM_RESET:
		{
			// Marks the copy as running so returnDestroyProc waits; isPreLoadStop ends the loop
			// early.
			isPreLoadStart = true;
			for (int l = 0; l < TeamInfo.s_inst.m_MemberCardList.Count; l++)
			{
				if (isPreLoadStop)
				{
					break;
				}
				TeamInfo.MemberCards item = TeamInfo.s_inst.m_MemberCardList[l];
				if (item.PowerUpIndex > -3)
				{
					lstCards.Add(item);
				}
			}
			break;
		}
		}
		isInitSubSelectEnd = true;
		isPreLoadStart = false;
		// In a tutorial TutorialADV runs the step and its end action clears isTutoMode; otherwise
		// the card detail scene is loaded additively in CM_LOAD mode alongside this screen.
		if (tutoProg != null)
		{
			ADVCore.ChangeMode(ADVCore.Mode.TUTORIAL, delegate
			{
				TutorialADV.s_endAct = delegate
				{
					isTutoMode = false;
				};
				TutorialADV.Step(tutoProg.m_no);
			});
		}
		else
		{
			Character_CardDetail.s_CardDetailMode = Character_CardDetail.CardDetailMode.CM_LOAD;
			SceneManager.LoadScene("Character_CardDetail", LoadSceneMode.Additive);
		}
		yield return true;
	}

	/// <summary>
	/// Rebuilds the strip for the current s_ListMode. isSaveSelect takes a PowerUpIndex snapshot
	/// first and isRenew is passed only to Card_Collection.resetSub. Each mode branch filters
	/// cards, sets PowerUpIndex marks, selectCount and the button states; the shared tail then
	/// fills the count labels, sorts, indexes and calls Reposition.
	/// </summary>
	private IEnumerator reinitSubSelect(bool isSaveSelect, bool isRenew = true)
	{
		while (!isInitSubSelectEnd)
		{
			yield return null;
		}
		// If the CardFilter scene was reloaded and has not reported ready yet, this waits a single
		// frame before going on.
		if (isMakeCardFilter && !CardFilter.s_isOK)
		{
			yield return null;
		}
		m_ListView.ResetPosition();
		mCenter.onFinished = new SpringPanel.OnFinished(OnFinishedMemberImageDownloadKick);
		// Collection modes rebuild from Card_Collection and use Reposition_CC; the rest of this
		// method does not run for them.
		if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION || s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD)
		{
			yield return StartCoroutine(mCardCollectionScr.resetSub(isRenew));
			ClearDispCard();
			Reposition_CC();
			m_labFilterCardCnt.text = string.Empty + mCardCollectionScr.OwnSelCnt();
			yield break;
		}
		// Depot-out with the chooser open waits for the user to pick a depot before any cards are
		// listed.
		if (s_ListMode == Character_CardSelect.ListMode.LM_DEPOTOUT && m_windowListTitle.gameObject.activeSelf)
		{
			while (windowListTitleOpenStatus == -1)
			{
				yield return null;
			}
			depotbase_root itemc = null;
			// Status 3 means InitDepotListDialog found no depots.
			if (windowListTitleOpenStatus != 3)
			{
				// The strip is hidden and the GUI moved on-screen with both cameras on, so the
				// chooser is visible while a depot is picked.
				scrollRoot.SetActive(false);
				m_GUIRoot.transform.localPosition = new Vector3(0f, 0f, 0f);
				tutoCam.enabled = true;
				NGUICam.enabled = true;
				while (windowListTitleOpenStatus == 0)
				{
					yield return null;
				}
				SceneLoader.s_inst.FadeIn();
				while (!m_windowListTitle.m_isSelectted)
				{
					yield return null;
				}
				// A dismissed chooser leaves m_selectItem null.
				if (m_windowListTitle.m_selectItem == null)
				{
					OnClickReturn();
					yield break;
				}
				itemc = m_windowListTitle.m_selectItem.GetComponent<depotbase_root>();
			}
			else
			{
				// With no depots to choose from, the screen closes as when the choice is dismissed.
				OnClickReturn();
				yield break;
			}
			// The chosen row's index leads to its depot_no, which is shown and used to load that
			// depot's cards.
			int depotSelectNo = (int)mCardDepotManager.depotListjsonArray[itemc.m_index].Obj.GetNumber("depot_no");
			m_depotNo.text = string.Empty + depotSelectNo;
			yield return StartCoroutine(mCardDepotManager.InitDepotList(depotSelectNo));
		}
		if (isSaveSelect)
		{
			SaveSelectedCards();
		}
		newSelectIdx = -1;
		// Depot-out counts the selected depot's stored cards instead of held cards; entries with
		// m_select -4 are subtracted below.
		int cardNum = ((s_ListMode != Character_CardSelect.ListMode.LM_DEPOTOUT && s_ListMode != Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY) ? TeamInfo.s_inst.m_MemberCardList.Count : mCardDepotManager.m_selectDepotCardCount);
		ClearDispCard();
		m_pointpersonaCount = 0;
		displayNormalCardsCount = 0;
		switch (s_ListMode)
		{
		case Character_CardSelect.ListMode.LM_NORMAL:
		case Character_CardSelect.ListMode.LM_FROMCHARALIST:
		{
			int tmi = -1;
			tmi = ((s_ListMode != Character_CardSelect.ListMode.LM_FROMCHARALIST) ? PlayerPrefs.GetInt("SelectCharaIndex") : PlayerPrefs.GetInt("SelectCharaIndex2"));
			TeamInfo.TeamMembers teamCharacter = TeamInfo.s_inst.m_TeamMembers[tmi];
			string cID = teamCharacter.ID;
			// Reset before CardFilter.refinementItem runs over the cards; Reposition later reads
			// CardFilter.s_refinementUpCount at this index.
			CardFilter.s_refinementUpTypes = 0;
			for (int j = 0; j < TeamInfo.s_inst.m_MemberCardList.Count; j++)
			{
				TeamInfo.MemberCards mc = TeamInfo.s_inst.m_MemberCardList[j];
				// reinitSubSelect leaves point cards out of deck modes, and they do not count
				// toward the held label.
				if (mc.m_pi.IsPointCard)
				{
					cardNum--;
				}
				else
				{
					if (mc.PowerUpIndex <= -3)
					{
						cardNum--;
						continue;
					}
					if (mc.charaname != cID)
					{
						continue;
					}
					bool flag = false;
					if (teamCharacter.MemberCards[0].ID != null)
					{
						if (teamCharacter.MemberCards[0].ID == mc.ID)
						{
							mc.PowerUpIndex = -2;
							newSelectIdx = j;
						}
						else
						{
							// A card in a booster slot is also shown as in use; flag records this
							// so its skill text is not shown as if it were the deck card.
							BoosterDeck.Chara chara = BoosterDeck.CheckEquiped(mc.ID);
							if (chara != null)
							{
								mc.PowerUpIndex = -2;
								flag = true;
							}
							else
							{
								mc.PowerUpIndex = -1;
							}
						}
					}
					else if (teamCharacter.defID == mc.ID)
					{
						mc.PowerUpIndex = -2;
						newSelectIdx = j;
					}
					else
					{
						BoosterDeck.Chara chara2 = BoosterDeck.CheckEquiped(mc.ID);
						if (chara2 != null)
						{
							mc.PowerUpIndex = -2;
							flag = true;
						}
						else
						{
							mc.PowerUpIndex = -1;
						}
					}
					bool flag2 = CardFilter.refinementItem(mc);
					if (!flag2)
					{
						continue;
					}
					lstCards.Add(mc);
					// The skill panel shows the deck's equipped card, or the previously checked
					// card when one is carried over in oldCheckIdx.
					if (mc.PowerUpIndex == -2)
					{
						if (oldCheckIdx == -1)
						{
							if (!flag)
							{
								SkilInfoSet(mc);
							}
						}
						else
						{
							SkilInfoSet(TeamInfo.s_inst.m_MemberCardList[oldCheckIdx]);
						}
					}
				}
			}
			// A carried-over check wins over the equipped card as the card to centre on.
			if (oldCheckIdx != -1)
			{
				newSelectIdx = oldCheckIdx;
			}
			break;
		}
		case Character_CardSelect.ListMode.LM_MASTER:
		case Character_CardSelect.ListMode.LM_MATERIAL:
		case Character_CardSelect.ListMode.LM_SALE:
		case Character_CardSelect.ListMode.LM_EXCHANGE:
		case Character_CardSelect.ListMode.LM_DEPOTIN:
		case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
		{
			selectCount = 0;
			CardFilter.s_refinementUpTypes = 0;
			for (int j = 0; j < TeamInfo.s_inst.m_MemberCardList.Count; j++)
			{
				TeamInfo.MemberCards mc = TeamInfo.s_inst.m_MemberCardList[j];
				if (mc.PowerUpIndex <= -3)
				{
					cardNum--;
				}
				else
				{
					// checkIndex1st, set in material mode to the chosen master, is left out so the
					// master cannot also be picked as its own material.
					if (checkIndex1st == j)
					{
						continue;
					}
					PersonalityInfo pi = mc.m_pi;
					if (pi == null)
					{
						continue;
					}
					// Chosen normal cards are counted over all held cards before the mode and
					// refinement filters, so the counter still matches after a filter hides some
					// of them.
					if (mc.PowerUpIndex > 0 && !mc.m_pi.IsPointCard)
					{
						selectCount++;
					}
					switch (s_ListMode)
					{
					case Character_CardSelect.ListMode.LM_MASTER:
						if (!pi.IsCompositeMasterOK)
						{
							continue;
						}
						if (pi.IsPointCard)
						{
							cardNum--;
						}
						break;
					case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
						if (!pi.IsCompositeMasterOK)
						{
							continue;
						}
						if (!pi.IsHaseProperty())
						{
							continue;
						}
						break;
					case Character_CardSelect.ListMode.LM_MATERIAL:
						if (!pi.IsCompositeMaterialOk)
						{
							continue;
						}
						// A limit-break card is hidden when checkRarity exceeds its
						// GetCompositeLimitBreakRarity; with checkRarity 4, a card whose limit is
						// 3 is hidden and one whose limit is 4 stays.
						if (pi.IsCompositeLimitBreak && (int)checkRarity > (int)pi.GetCompositeLimitBreakRarity)
						{
							continue;
						}
						// With a point-card master, point cards are hidden as materials and the
						// remaining cards must pass IsExpPintCardMatch for the master's type.
						if (pi.IsPointCard)
						{
							cardNum--;
							if (m_isSelectMasterPointCard != 0)
							{
								continue;
							}
						}
						if (m_isSelectMasterPointCard != 0 && !pi.IsExpPintCardMatch(m_isSelectMasterPointCard))
						{
							continue;
						}
						break;
					case Character_CardSelect.ListMode.LM_SALE:
						// Cards with m_sellOk 0 are not listed for sale; point cards are not
						// listed for sale, exchange or deposit and do not count as held.
						if (pi.m_sellOk == 0)
						{
							continue;
						}
						if (pi.IsPointCard)
						{
							cardNum--;
							continue;
						}
						break;
					case Character_CardSelect.ListMode.LM_EXCHANGE:
						if (pi.m_exchangeOk == 0)
						{
							continue;
						}
						if (pi.IsPointCard)
						{
							cardNum--;
							continue;
						}
						break;
					case Character_CardSelect.ListMode.LM_DEPOTIN:
						if (pi.IsPointCard)
						{
							cardNum--;
							continue;
						}
						break;
					}
					// Refinement applies only while its panel is shown; initGUI hides it in
					// material mode with a point-card master, so all cards that passed the mode
					// rules are listed then.
					bool flag3 = true;
					if (m_refinementRoot.activeSelf)
					{
						flag3 = CardFilter.refinementItem(mc);
					}
					if (!flag3)
					{
						continue;
					}
					if (!mc.m_pi.IsPointCard)
					{
						displayNormalCardsCount++;
					}
					lstCards.Add(mc);
				}
			}
			// Master and property modes restore the check from
			// m_cardPowUpGUI.selectPersonaIDIndex, so coming back shows the same master checked
			// and centred.
			if (s_ListMode == Character_CardSelect.ListMode.LM_MASTER || s_ListMode == Character_CardSelect.ListMode.LM_PROPERTYSELECT)
			{
				oldCheckIdx = m_cardPowUpGUI.selectPersonaIDIndex;
				newSelectIdx = oldCheckIdx;
				SetGUIAtSelected(oldCheckIdx != -1);
			}
			else if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL)
			{
				// A point-card material is a single pick held in checkIndex; its presence alone
				// enables the buttons, since it does not add to selectCount.
				if (m_isSelectMaterialPointCard != 0)
				{
					newSelectIdx = checkIndex;
					SetGUIAtSelected(true);
				}
				else
				{
					SetGUIAtSelected(selectCount > 0);
				}
			}
			else
			{
				SetGUIAtSelected(selectCount > 0);
			}
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_SALE:
			case Character_CardSelect.ListMode.LM_EXCHANGE:
				// Sale and exchange prices are recomputed from TeamInfo after the selection is
				// rebuilt, and the sale GUI gets the current count.
				m_cardSale.m_needpoint.text = string.Empty + TeamInfo.s_inst.GetPriceSell();
				m_cardSale.m_needmedal.text = string.Empty + TeamInfo.s_inst.GetPriceExchage();
				m_cardSale.m_relicGet.dispGetCounts(CharacterCardSale.s_tokuseiGrow, property_window.s_tokuseiGrowItemSets);
				m_cardSale.selectCount = selectCount;
				break;
			case Character_CardSelect.ListMode.LM_MATERIAL:
			{
				// The composite price label is refreshed only when neither the master nor the
				// material is a point card.
				if (m_isSelectMasterPointCard == PersonalityInfo.PersonaType.None && m_isSelectMaterialPointCard == PersonalityInfo.PersonaType.None)
				{
					m_cardPowUpGUI.m_needpoint.text = string.Empty + TeamInfo.s_inst.GetPriceCompoiste();
				}
				m_cardPowUpGUI.selectCount = selectCount;
				TeamInfo.MemberCards selectmc = null;
				// selectPersonaIDIndex below 0 means no master, and the result panel then receives
				// null.
				if (m_cardPowUpGUI.selectPersonaIDIndex >= 0)
				{
					selectmc = TeamInfo.s_inst.m_MemberCardList[m_cardPowUpGUI.selectPersonaIDIndex];
				}
				m_cardPowUpGUI.m_powupResultRoot.SetPointMode(m_isSelectMasterPointCard, m_isSelectMaterialPointCard, selectmc);
				m_cardPowUpGUI.m_powupResultRoot.SetPointVal(m_isSelectMasterPointCard, m_isSelectMaterialPointCard, selectmc);
				break;
			}
			}
			break;
		}
		case Character_CardSelect.ListMode.LM_DEPOTOUT:
		{
			// deckCardCount is computed once per depot session, -1 meaning not yet known: all held
			// cards minus 3, minus each card at -3 or below. With 50 held cards and 2 excluded
			// that gives 45. reconfigTeamInfo sets it back to -1.
			if (mCardDepotManager.deckCardCount == -1)
			{
				mCardDepotManager.deckCardCount = TeamInfo.s_inst.m_MemberCardList.Count - 3;
				for (int j = 0; j < TeamInfo.s_inst.m_MemberCardList.Count; j++)
				{
					TeamInfo.MemberCards mc = TeamInfo.s_inst.m_MemberCardList[j];
					if (mc.PowerUpIndex <= -3)
					{
						mCardDepotManager.deckCardCount--;
					}
				}
			}
			selectCount = 0;
			CardFilter.s_refinementUpTypes = 0;
			for (int j = 0; j < mCardDepotManager.m_selectDepotCardCount; j++)
			{
				// Entries with m_select -4 are left out and subtracted from the stored count; a
				// positive m_select counts as selected for withdrawal.
				if (mCardDepotManager.lstAllDepotPersonas[j].m_select != -4)
				{
					if (mCardDepotManager.lstAllDepotPersonas[j].m_select > 0)
					{
						selectCount++;
					}
					TeamInfo.MemberCards mc = mCardDepotManager.MakeTeamInfoMemberCards(mCardDepotManager.lstAllDepotPersonas[j].m_index);
					if (mc != null)
					{
						bool flag4 = CardFilter.refinementItem(mc);
						if (flag4)
						{
							lstCards.Add(mc);
						}
					}
				}
				else
				{
					cardNum--;
				}
			}
			SetGUIAtSelected(selectCount > 0);
			// Once a depot's cards are listed the chooser is closed.
			if (m_windowListTitle.gameObject.activeSelf)
			{
				m_windowListTitle.DisplayOff();
			}
			break;
		}
		case Character_CardSelect.ListMode.LM_BOOSTERDECK:
		{
			if (m_boosterParam == null)
			{
				break;
			}
			// The costume slot lists only the slot character's own cards and applies no refinement
			// filter.
			if (m_boosterParam.m_position == BoosterDeck.POS_COSTUME)
			{
				int memberIndex2 = m_boosterParam.m_teamMemberIndex;
				TeamInfo.TeamMembers selectMember = TeamInfo.s_inst.m_TeamMembers[memberIndex2];
				for (int j = 0; j < TeamInfo.s_inst.m_MemberCardList.Count; j++)
				{
					TeamInfo.MemberCards mc = TeamInfo.s_inst.m_MemberCardList[j];
					if (mc.m_pi.IsPointCard)
					{
						cardNum--;
						continue;
					}
					if (mc.charaname != selectMember.ID)
					{
						continue;
					}
					if (mc.PowerUpIndex <= -3)
					{
						cardNum--;
						continue;
					}
					bool skip = true;
					string charaId = string.Empty;
					int equipDeckIndex = -1;
					string equipDefCardId = string.Empty;
					// Looks for a team member owning this character; cards of characters not in
					// the team are skipped. equipDeckIndex is set only when the card is that
					// member's MemberCards[0], and the last matching member supplies charaId and
					// equipDefCardId.
					for (int n = 0; n < TeamInfo.s_inst.m_TeamMembers.Count; n++)
					{
						TeamInfo.TeamMembers teamCharacter = TeamInfo.s_inst.m_TeamMembers[n];
						if (mc.charaname == teamCharacter.ID)
						{
							if (!string.IsNullOrEmpty(teamCharacter.MemberCards[0].ID) && teamCharacter.MemberCards[0].ID == mc.ID)
							{
								equipDeckIndex = teamCharacter.DeckNo;
							}
							charaId = teamCharacter.ID;
							equipDefCardId = teamCharacter.defID;
							skip = false;
						}
					}
					if (skip)
					{
						continue;
					}
					// Deck cards, booster-slot cards and the default card are marked -2; the card
					// already in this exact slot of this character becomes the card to centre on.
					if (equipDeckIndex >= 0)
					{
						mc.PowerUpIndex = -2;
					}
					else
					{
						BoosterDeck.Chara chara3 = BoosterDeck.CheckEquiped(mc.ID);
						if (chara3 != null)
						{
							mc.PowerUpIndex = -2;
							if (chara3.m_mst_chara_id == charaId && chara3.CheckEquipedPosition(mc.ID) == m_boosterParam.m_position)
							{
								newSelectIdx = j;
							}
						}
						else if (equipDefCardId == mc.ID)
						{
							mc.PowerUpIndex = -2;
						}
						else
						{
							mc.PowerUpIndex = -1;
						}
					}
					lstCards.Add(mc);
				}
				// A card tapped before a sort or filter, kept in checkIndex, overrides the slot's
				// current card and is copied into oldCheckIdx so its check mark is drawn again.
				if (checkIndex != -1)
				{
					newSelectIdx = checkIndex;
				}
				if (newSelectIdx != -1)
				{
					oldCheckIdx = newSelectIdx;
					checkIndex = oldCheckIdx;
				}
				// Outside lock mode the buttons stay enabled even with nothing checked, so OK can
				// be pressed and write an empty persona to the slot.
				SetGUIAtSelected(!m_isLockMode);
			}
			else
			{
				int memberIndex = m_boosterParam.m_teamMemberIndex;
				TeamInfo.TeamMembers selectMember = TeamInfo.s_inst.m_TeamMembers[memberIndex];
				selectCount = 0;
				CardFilter.s_refinementUpTypes = 0;
				for (int j = 0; j < TeamInfo.s_inst.m_MemberCardList.Count; j++)
				{
					TeamInfo.MemberCards mc = TeamInfo.s_inst.m_MemberCardList[j];
					if (mc.m_pi.IsPointCard)
					{
						cardNum--;
					}
					else
					{
						if (mc.PowerUpIndex <= -3)
						{
							cardNum--;
							continue;
						}
						PersonalityInfo pi2 = mc.m_pi;
						if (pi2 == null)
						{
							continue;
						}
						if (mc.PowerUpIndex > 0)
						{
							selectCount++;
						}
						// Only cards with IsCompositeMasterOK are offered for the non-costume
						// slots.
						if (!pi2.IsCompositeMasterOK)
						{
							continue;
						}
						// Cards that any team member references are marked -2 before the booster
						// and default checks.
						List<TeamInfo.TeamMembers> list = TeamInfo.s_inst.GetTeamMembersItemByCardInstanceId(mc.ID);
						if (list != null && list.Count > 0)
						{
							mc.PowerUpIndex = -2;
						}
						else
						{
							BoosterDeck.Chara chara4 = BoosterDeck.CheckEquiped(mc.ID);
							if (chara4 != null)
							{
								mc.PowerUpIndex = -2;
								if (chara4.m_mst_chara_id == selectMember.ID && chara4.CheckEquipedPosition(mc.ID) == m_boosterParam.m_position)
								{
									newSelectIdx = j;
								}
							}
							else if (selectMember.defID == mc.ID)
							{
								mc.PowerUpIndex = -2;
							}
							else
							{
								mc.PowerUpIndex = -1;
							}
						}
						list.Clear();
						list = null;
						bool flag5 = CardFilter.refinementItem(mc);
						if (flag5)
						{
							lstCards.Add(mc);
						}
					}
				}
				if (checkIndex != -1)
				{
					newSelectIdx = checkIndex;
				}
				if (newSelectIdx != -1)
				{
					oldCheckIdx = newSelectIdx;
					checkIndex = oldCheckIdx;
				}
				SetGUIAtSelected(!m_isLockMode);
			}
			// The skill panel shows the card chosen for the slot, or is emptied when there is
			// none.
			if (newSelectIdx != -1)
			{
				SkilInfoSet(TeamInfo.s_inst.m_MemberCardList[newSelectIdx]);
			}
			else
			{
				SkilInfoSet(null);
			}
			break;
		}
		case Character_CardSelect.ListMode.LM_NOSELECT:
			cardNum--;
			break;
		// Confirmation lists show only cards with PowerUpIndex above 0, the ones picked in the
		// preceding mode; point cards and checkIndex1st are left out.
		case Character_CardSelect.ListMode.LM_SELECTEDONLY:
		case Character_CardSelect.ListMode.LM_DEPOTINSELECTEDONLY:
		{
			for (int j = 0; j < TeamInfo.s_inst.m_MemberCardList.Count; j++)
			{
				TeamInfo.MemberCards mc = TeamInfo.s_inst.m_MemberCardList[j];
				if (mc.m_pi.IsPointCard)
				{
					cardNum--;
				}
				else
				{
					if (mc.PowerUpIndex <= -3)
					{
						cardNum--;
						continue;
					}
					if (checkIndex1st == j)
					{
						continue;
					}
					PersonalityInfo pi3 = mc.m_pi;
					if (pi3 == null)
					{
						continue;
					}
					if (mc.PowerUpIndex <= 0)
					{
						continue;
					}
					lstCards.Add(mc);
				}
			}
			break;
		}
		// The depot-out confirmation lists only entries with m_select above 0, rebuilt from the
		// depot data.
		case Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY:
		{
			for (int j = 0; j < mCardDepotManager.m_selectDepotCardCount; j++)
			{
				if (mCardDepotManager.lstAllDepotPersonas[j].m_select != -4)
				{
					if (mCardDepotManager.lstAllDepotPersonas[j].m_select > 0)
					{
						TeamInfo.MemberCards mc = mCardDepotManager.MakeTeamInfoMemberCards(mCardDepotManager.lstAllDepotPersonas[j].m_index);
						if (mc != null)
						{
							lstCards.Add(mc);
						}
					}
				}
				else
				{
					cardNum--;
				}
			}
			break;
		}
		}
		// Depot-out modes show the depot capacity instead of the player's card capacity.
		if (s_ListMode != Character_CardSelect.ListMode.LM_DEPOTOUT && s_ListMode != Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY)
		{
			m_totalcard.text = string.Empty + (int)ParamWatcher.playerInfo.GetNumber("max_personas");
		}
		else
		{
			m_totalcard.text = string.Empty + mCardDepotManager.depotCardMax;
		}
		m_hascard.text = string.Empty + cardNum;
		// An empty list skips sorting and indexing; Reposition then hides the strip and finishes
		// loading at once.
		if (lstCards.Count == 0)
		{
			Reposition();
		}
		else
		{
			lstCards.Sort(CardSort.SortProc2);
			for (int i = 0; i < lstCards.Count; i++)
			{
				dicMCIdx2LCIdx.Add(lstCards[i].No, i);
			}
			Reposition();
		}
		yield return true;
	}

	public void init()
	{
		StartCoroutine(_init());
	}

	/// <summary>
	/// Resets counters and buttons and shows the panels for s_ListMode, then for modes that filter
	/// picks the CardFilter and CardSort modes and reloads the CardFilter scene. It runs before a
	/// list fill, from Start and from NGUCameraON, and in depot-in it also recomputes which cards
	/// are in use.
	/// </summary>
	private void initGUI()
	{
		selectCount = 0;
		m_property.gameObject.SetActive(false);
		m_arrowLeft.SetActive(false);
		m_arrowRight.SetActive(false);
		SetGUIAtSelected(false);
		UISprite executSprite = (UISprite)m_execut.GetComponent(typeof(UISprite));
		m_reseetText.color = Color.gray;
		m_totalcard.text = string.Empty;
		m_hascard.text = string.Empty;
		m_skillRootGO.SetActive(false);
		switch (s_ListMode)
		{
		case Character_CardSelect.ListMode.LM_NORMAL:
		case Character_CardSelect.ListMode.LM_FROMCHARALIST:
			m_sprTitle.spriteName = "card_select";
			m_hastext.text = "カード所持数";
			executSprite.spriteName = "button_ok";
			m_deckObjectRoot.SetActive(true);
			m_depotInObjectRoot.SetActive(false);
			m_depotOutObjectRoot.SetActive(false);
			m_cardcollection.SetActive(false);
			m_refinementRoot.SetActive(true);
			m_sortItemRoot.SetActive(true);
			m_cardTotalRoot.SetActive(true);
			m_cardcounter.gameObject.SetActive(false);
			m_lockModeGUI.SetActive(true);
			m_lockButton.gameObject.SetActive(true);
			m_refinementBottun.isEnabled = true;
			m_sortItemBottun.isEnabled = true;
			m_skillRootGO.SetActive(true);
			break;
		case Character_CardSelect.ListMode.LM_MATERIAL:
		{
			// In material mode the master from the power-up GUI is kept in checkIndex1st so
			// reinitSubSelect leaves it out of the list.
			checkIndex1st = m_cardPowUpGUI.selectPersonaIDIndex;
			m_sprTitle.spriteName = "card_select";
			m_hastext.text = "カード所持数";
			m_cardcollection.SetActive(false);
			// With a point-card master the refinement panel is hidden, which also makes
			// reinitSubSelect skip the refinement filter.
			if (m_isSelectMasterPointCard != 0)
			{
				m_refinementRoot.SetActive(false);
			}
			else
			{
				m_refinementRoot.SetActive(true);
			}
			m_sortItemRoot.SetActive(true);
			m_cardTotalRoot.SetActive(true);
			m_cardcounter.gameObject.SetActive(true);
			m_lockModeGUI.SetActive(false);
			m_lockButton.gameObject.SetActive(false);
			m_hideStatus.SetActive(false);
			GameObject[] hideGameObjects = m_hideGameObjects;
			foreach (GameObject hideGameObject in hideGameObjects)
			{
				hideGameObject.SetActive(false);
			}
			m_refinementBottun.isEnabled = true;
			m_sortItemBottun.isEnabled = true;
			break;
		}
		case Character_CardSelect.ListMode.LM_MASTER:
		case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
		{
			// Master and property modes start from the master already chosen in the power-up GUI.
			checkIndex = (checkIndex1st = -1);
			checkIndex = m_cardPowUpGUI.selectPersonaIDIndex;
			m_sprTitle.spriteName = "card_select";
			m_hastext.text = "カード所持数";
			m_cardcollection.SetActive(false);
			m_refinementRoot.SetActive(true);
			m_sortItemRoot.SetActive(true);
			m_cardTotalRoot.SetActive(true);
			m_cardcounter.gameObject.SetActive(false);
			m_lockModeGUI.SetActive(true);
			m_lockButton.gameObject.SetActive(true);
			m_hideStatus.SetActive(false);
			GameObject[] hideGameObjects = m_hideGameObjects;
			foreach (GameObject hideGameObject2 in hideGameObjects)
			{
				hideGameObject2.SetActive(false);
			}
			m_refinementBottun.isEnabled = true;
			m_sortItemBottun.isEnabled = true;
			break;
		}
		case Character_CardSelect.ListMode.LM_SALE:
		case Character_CardSelect.ListMode.LM_EXCHANGE:
		{
			checkIndex1st = (checkIndex = -1);
			m_sprTitle.spriteName = "card_select";
			m_hastext.text = "カード所持数";
			m_cardcollection.SetActive(false);
			m_refinementRoot.SetActive(true);
			m_sortItemRoot.SetActive(true);
			m_cardTotalRoot.SetActive(true);
			m_cardcounter.gameObject.SetActive(true);
			m_lockModeGUI.SetActive(true);
			m_lockButton.gameObject.SetActive(true);
			m_hideStatus.SetActive(false);
			GameObject[] hideGameObjects = m_hideGameObjects;
			foreach (GameObject hideGameObject3 in hideGameObjects)
			{
				hideGameObject3.SetActive(false);
			}
			m_refinementBottun.isEnabled = true;
			m_sortItemBottun.isEnabled = true;
			break;
		}
		case Character_CardSelect.ListMode.LM_BOOSTERDECK:
			m_sprTitle.spriteName = "card_select";
			m_hastext.text = "カード所持数";
			executSprite.spriteName = "button_ok";
			m_deckObjectRoot.SetActive(true);
			m_depotInObjectRoot.SetActive(false);
			m_depotOutObjectRoot.SetActive(false);
			m_cardcollection.SetActive(false);
			// The costume slot shows neither the refinement panel nor the skill panel.
			if (m_boosterParam.m_position == BoosterDeck.POS_COSTUME)
			{
				m_refinementRoot.SetActive(false);
			}
			else
			{
				m_refinementRoot.SetActive(true);
				m_skillRootGO.SetActive(true);
			}
			m_sortItemRoot.SetActive(true);
			m_cardTotalRoot.SetActive(true);
			m_cardcounter.gameObject.SetActive(false);
			m_lockModeGUI.SetActive(true);
			m_lockButton.gameObject.SetActive(true);
			m_refinementBottun.isEnabled = true;
			m_sortItemBottun.isEnabled = true;
			break;
		case Character_CardSelect.ListMode.LM_NOSELECT:
			m_hastext.text = string.Empty;
			m_refinementRoot.SetActive(false);
			m_sortItemRoot.SetActive(false);
			m_cardcounter.gameObject.SetActive(false);
			m_lockModeGUI.SetActive(false);
			m_lockButton.gameObject.SetActive(false);
			break;
		case Character_CardSelect.ListMode.LM_SELECTEDONLY:
		case Character_CardSelect.ListMode.LM_DEPOTINSELECTEDONLY:
			m_hastext.text = "カード所持数";
			m_refinementRoot.SetActive(true);
			m_cardcounter.gameObject.SetActive(false);
			m_lockModeGUI.SetActive(false);
			m_lockButton.gameObject.SetActive(false);
			m_refinementBottun.isEnabled = false;
			m_sortItemBottun.isEnabled = false;
			break;
		case Character_CardSelect.ListMode.LM_COLLECTION:
			m_sprTitle.spriteName = "card_collection";
			m_cardcollection.SetActive(true);
			m_refinementRoot.SetActive(true);
			m_sortItemRoot.SetActive(true);
			m_cardTotalRoot.SetActive(false);
			m_cardcounter.gameObject.SetActive(false);
			m_lockModeGUI.SetActive(false);
			m_lockButton.gameObject.SetActive(false);
			m_hideStatus.SetActive(false);
			m_refinementBottun.isEnabled = true;
			m_sortItemBottun.isEnabled = true;
			m_labCollectionCnt.text = string.Empty + mCardCollectionScr.OwnAllCnt();
			m_labFilterCardCnt.text = string.Empty + mCardCollectionScr.OwnSelCnt();
			break;
		case Character_CardSelect.ListMode.LM_DEPOTIN:
		{
			// When the depot_select_count setting exists it replaces m_selectMaxCount as the
			// per-transfer limit.
			double depotSelectCount = 0.0;
			if (ParamWatcher.settings.TryGetNumber("depot_select_count", out depotSelectCount))
			{
				m_selectMaxCount = (int)depotSelectCount;
			}
			m_sprTitle.spriteName = "card_select";
			m_hastext.text = "カード所持数";
			executSprite.spriteName = "button_in";
			m_deckObjectRoot.SetActive(false);
			m_depotInObjectRoot.SetActive(true);
			m_depotOutObjectRoot.SetActive(false);
			m_cardcollection.SetActive(false);
			m_refinementRoot.SetActive(true);
			m_sortItemRoot.SetActive(true);
			m_cardTotalRoot.SetActive(true);
			m_cardcounter.gameObject.SetActive(true);
			m_lockModeGUI.SetActive(false);
			m_lockButton.gameObject.SetActive(false);
			m_refinementBottun.isEnabled = true;
			m_sortItemBottun.isEnabled = true;
			TweenCtrl tw2 = m_cardcounter.gameObject.GetComponent<TweenCtrl>();
			tw2.Play(4);
			// Recomputes in-use marks for depot-in. Cards at -2 or -1 are set to -1, then marked
			// -2 if any member uses them as deck or default card or a booster slot holds them.
			// Chosen cards (above -1) and excluded ones (-3 or below) are left as they are.
			for (int j2 = 0; j2 < TeamInfo.s_inst.m_MemberCardList.Count; j2++)
			{
				TeamInfo.MemberCards item = TeamInfo.s_inst.m_MemberCardList[j2];
				if (item.PowerUpIndex <= -3 || item.PowerUpIndex > -1)
				{
					continue;
				}
				item.PowerUpIndex = -1;
				for (int i = 0; i < TeamInfo.s_inst.m_TeamMembers.Count; i++)
				{
					if (TeamInfo.s_inst.m_TeamMembers[i].MemberCards[0].ID == item.ID || TeamInfo.s_inst.m_TeamMembers[i].defID == item.ID)
					{
						item.PowerUpIndex = -2;
						break;
					}
				}
				BoosterDeck.Chara chara = BoosterDeck.CheckEquiped(item.ID);
				if (chara != null)
				{
					item.PowerUpIndex = -2;
				}
			}
			m_skillRootGO.SetActive(true);
			break;
		}
		case Character_CardSelect.ListMode.LM_DEPOTOUT:
		{
			double depotSelectCount2 = 0.0;
			if (ParamWatcher.settings.TryGetNumber("depot_select_count", out depotSelectCount2))
			{
				m_selectMaxCount = (int)depotSelectCount2;
			}
			m_sprTitle.spriteName = "card_depot";
			m_hastext.text = "カード保管数";
			executSprite.spriteName = "button_out";
			m_deckObjectRoot.SetActive(false);
			m_depotInObjectRoot.SetActive(false);
			m_depotOutObjectRoot.SetActive(true);
			m_cardcollection.SetActive(false);
			m_refinementRoot.SetActive(true);
			m_sortItemRoot.SetActive(true);
			m_cardTotalRoot.SetActive(true);
			m_cardcounter.gameObject.SetActive(true);
			m_lockModeGUI.SetActive(false);
			m_lockButton.gameObject.SetActive(false);
			m_refinementBottun.isEnabled = true;
			m_sortItemBottun.isEnabled = true;
			TweenCtrl tw = m_cardcounter.gameObject.GetComponent<TweenCtrl>();
			tw.Play(4);
			// With no depot chosen (-1) the chooser is built and opened; reinitSubSelect waits on
			// windowListTitleOpenStatus before listing.
			if (mCardDepotManager.m_selectDepotNo == -1)
			{
				windowListTitleOpenStatus = -1;
				m_windowListTitle.gameObject.SetActive(true);
				InitDepotListDialog(delegate(int depotCount)
				{
					if (depotCount > 0)
					{
						windowListTitleOpenStatus = 0;
						m_windowListTitle.m_selectItem = null;
						m_windowListTitle.m_isSelectted = false;
						m_windowListTitle.DisplayOn(delegate(int m)
						{
							windowListTitleOpenStatus = m;
						});
					}
					else
					{
						windowListTitleOpenStatus = 3;
					}
				});
			}
			m_skillRootGO.SetActive(true);
			break;
		}
		case Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY:
			m_hastext.text = "カード保管数";
			m_refinementRoot.SetActive(true);
			m_sortItemRoot.SetActive(true);
			m_cardcounter.gameObject.SetActive(false);
			m_refinementBottun.isEnabled = false;
			m_sortItemBottun.isEnabled = false;
			break;
		}
		isMakeCardFilter = false;
		switch (s_ListMode)
		{
		case Character_CardSelect.ListMode.LM_BOOSTERDECK:
			if (m_boosterParam.m_position == BoosterDeck.POS_COSTUME)
			{
				CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_MODELDECK;
			}
			else
			{
				CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_BOOSTERDECK;
			}
			isMakeCardFilter = true;
			break;
		case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
			CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_PROPERTYSELECT;
			isMakeCardFilter = true;
			break;
		case Character_CardSelect.ListMode.LM_MASTER:
			CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_MASTER;
			isMakeCardFilter = true;
			break;
		case Character_CardSelect.ListMode.LM_MATERIAL:
			CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_MATERIAL;
			isMakeCardFilter = true;
			break;
		case Character_CardSelect.ListMode.LM_SALE:
			CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_SALE;
			isMakeCardFilter = true;
			break;
		case Character_CardSelect.ListMode.LM_EXCHANGE:
			CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_EXCHANGE;
			isMakeCardFilter = true;
			break;
		case Character_CardSelect.ListMode.LM_COLLECTIONLOAD:
			CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_COLLECTION;
			isMakeCardFilter = true;
			break;
		case Character_CardSelect.ListMode.LM_DEPOTIN:
			CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_DEPOTIN;
			isMakeCardFilter = true;
			break;
		case Character_CardSelect.ListMode.LM_DEPOTOUT:
			CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_DEPOTOUT;
			isMakeCardFilter = true;
			break;
		case Character_CardSelect.ListMode.LM_NORMAL:
		case Character_CardSelect.ListMode.LM_FROMCHARALIST:
			CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_NORMAL;
			isMakeCardFilter = true;
			break;
		}
		// Modes with no case above (reset, plain collection, no-select and the selected-only
		// confirmations) return here without touching CardFilter or CardSort.
		if (!isMakeCardFilter)
		{
			return;
		}
		// A point-card master in material mode uses the point ordering; collection loads use the
		// collection ordering; the rest use the default ordering.
		if (m_isSelectMasterPointCard != 0)
		{
			if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL)
			{
				CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_ORDERPOINT;
			}
			else
			{
				CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_ORDER;
			}
		}
		else if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD)
		{
			CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_ORDERCOLLECTION;
		}
		else
		{
			CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_ORDER;
		}
		m_sortItemText.text = CardSort.loadSortItem();
		// A loaded CardFilter scene is unloaded before a fresh one is loaded, and s_isOK is
		// cleared so reinitSubSelect can tell the new one is not ready yet.
		GameObject cfgo = GameObject.Find("CardFilter");
		if (cfgo != null)
		{
			SceneManager.UnloadScene("CardFilter");
		}
		CardFilter.s_isOK = false;
		SceneManager.LoadScene("CardFilter", LoadSceneMode.Additive);
	}

	/// <summary>
	/// Sets depotCardMax from max_personas, replaced by depot_card_count when that setting exists,
	/// and reports the number of depots through _act. If the chooser has not been built, rows are
	/// created first and _act runs from the Init callback; otherwise _act runs at once. A null
	/// depot array reports 0.
	/// </summary>
	private void InitDepotListDialog(Action<int> _act)
	{
		mCardDepotManager.depotCardMax = (int)ParamWatcher.playerInfo.GetNumber("max_personas");
		double depotCardMax2 = 0.0;
		if (ParamWatcher.settings.TryGetNumber("depot_card_count", out depotCardMax2))
		{
			mCardDepotManager.depotCardMax = (int)depotCardMax2;
		}
		int depotCount = 0;
		if (mCardDepotManager.depotListjsonArray != null)
		{
			depotCount = mCardDepotManager.depotListjsonArray.Length;
			if (depotCount > 0 && !m_windowListTitle.isInit())
			{
				m_windowListTitle.Init(depotCount, delegate
				{
					for (int i = 0; i < depotCount; i++)
					{
						GameObject listItem = m_windowListTitle.GetListItem(i);
						if (listItem != null)
						{
							// Rows are named by zero-padded index, so row 7 is named 007, and each
							// row is wired to call OnClickItem on the chooser.
							listItem.name = string.Empty + i.ToString("000");
							depotbase_root component = listItem.GetComponent<depotbase_root>();
							if (component != null)
							{
								component.m_index = i;
								component.m_depotNo.text = string.Empty + (int)mCardDepotManager.depotListjsonArray[i].Obj.GetNumber("depot_no");
								component.m_cardCount.text = string.Empty + (int)mCardDepotManager.depotListjsonArray[i].Obj.GetNumber("depot_count");
								component.m_cardMax.text = string.Empty + mCardDepotManager.depotCardMax;
								component.m_MessageTarget = m_windowListTitle.gameObject;
								component.m_MessageTargetMethod = "OnClickItem";
							}
						}
					}
					if (_act != null)
					{
						_act(depotCount);
					}
				});
				return;
			}
		}
		if (_act != null)
		{
			_act(depotCount);
		}
	}

	/// <summary>
	/// Enables or disables execute and reset together, each only while its object is active, and
	/// greys the reset text when off. It always writes selectCount to the counter, so callers
	/// update selectCount first.
	/// </summary>
	private void SetGUIAtSelected(bool isSwitch)
	{
		if (m_execut.activeSelf)
		{
			UIButton button = (UIButton)m_execut.GetComponent(typeof(UIButton));
			button.isEnabled = isSwitch;
		}
		if (m_reset.activeSelf)
		{
			UIButton button2 = (UIButton)m_reset.GetComponent(typeof(UIButton));
			button2.isEnabled = isSwitch;
			if (isSwitch)
			{
				m_reseetText.color = Color.white;
			}
			else
			{
				m_reseetText.color = Color.gray;
			}
		}
		m_cardcounter.m_card.text = string.Empty + selectCount;
	}

	/// <summary>
	/// Refresh entry point after a mode change: registers this screen's shortcut handlers,
	/// reapplies the GUI for s_ListMode and rebuilds the list with a selection snapshot.
	/// isFromNGUCameraON makes the next centring callback bring the GUI and cameras back.
	/// </summary>
	public void NGUCameraON(Character_CardDetail.CardDetailTutorialMode _advtype)
	{
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
		advtype = _advtype;
		initGUI();
		isFromNGUCameraON = true;
		StartCoroutine(reinitSubSelect(true));
	}

	/// <summary>
	/// Orders by local, smallest first; equal values return 1.
	/// </summary>
	public int itemLocalOffsetSortProc(Character_CardSelect.itemLocalOffset a, Character_CardSelect.itemLocalOffset b)
	{
		if (b.local > a.local)
		{
			return -1;
		}
		return 1;
	}

	private void itemLocalOffsetSort(List<Character_CardSelect.itemLocalOffset> list)
	{
		list.Sort(itemLocalOffsetSortProc);
	}

	/// <summary>
	/// Only the first instance claims s_inst and its CardDepotManager. Awake also starts the
	/// loading overlay, which deleteMemberImageDownloadKick or _OnReturnCardSort later ends.
	/// </summary>
	private void Awake()
	{
		if (s_inst == null)
		{
			s_inst = this;
			mCardDepotManager = base.gameObject.GetComponent<CardDepotManager>();
		}
		LoadingTC.s_inst.BeginTC(delegate
		{
			SceneLoader.s_inst.LoadingGUIOn();
		});
		pageIdxC = -100;
		pageIdxL = -100;
		// pageIdxR starts below pageIdxL, so the first cleanup loop in cardPostionCheck runs no
		// iterations.
		pageIdxR = -1000;
		// Reset stays hidden; SetGUIAtSelected changes it only while it is active.
		m_reset.SetActive(false);
		m_fadeMask.SetActive(false);
	}

	/// <summary>
	/// Only deck and booster modes take a snapshot; every mode listed in the checks below returns
	/// first.
	/// </summary>
	private void SaveSelectedCards()
	{
		if (s_ListMode == Character_CardSelect.ListMode.LM_RESET)
		{
			return;
		}
		if (s_ListMode == Character_CardSelect.ListMode.LM_SALE || s_ListMode == Character_CardSelect.ListMode.LM_EXCHANGE || s_ListMode == Character_CardSelect.ListMode.LM_MASTER || s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL || s_ListMode == Character_CardSelect.ListMode.LM_PROPERTYSELECT)
		{
			return;
		}
		if (s_ListMode == Character_CardSelect.ListMode.LM_SELECTEDONLY || s_ListMode == Character_CardSelect.ListMode.LM_DEPOTINSELECTEDONLY || s_ListMode == Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY || s_ListMode == Character_CardSelect.ListMode.LM_NOSELECT)
		{
			return;
		}
		if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION || s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD || s_ListMode == Character_CardSelect.ListMode.LM_DEPOTOUT || s_ListMode == Character_CardSelect.ListMode.LM_DEPOTIN)
		{
			return;
		}
		PowerUpIndexOld = new Dictionary<string, int>();
		foreach (TeamInfo.MemberCards memberCard in TeamInfo.s_inst.m_MemberCardList)
		{
			if (memberCard.PowerUpIndex > 0 || memberCard.PowerUpIndex < -1)
			{
				PowerUpIndexOld.Add(memberCard.ID, memberCard.PowerUpIndex);
			}
		}
	}

	/// <summary>
	/// Undoes unconfirmed choices when leaving. Deck and booster modes rewrite each card's
	/// PowerUpIndex from the snapshot and set cards missing from it to -1; depot-in only turns
	/// chosen cards (above 0) back to -1.
	/// </summary>
	private bool RestoreSelectedCards()
	{
		if (s_ListMode == Character_CardSelect.ListMode.LM_RESET)
		{
			return false;
		}
		if (s_ListMode == Character_CardSelect.ListMode.LM_SALE || s_ListMode == Character_CardSelect.ListMode.LM_EXCHANGE || s_ListMode == Character_CardSelect.ListMode.LM_MASTER || s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL || s_ListMode == Character_CardSelect.ListMode.LM_PROPERTYSELECT)
		{
			return false;
		}
		if (s_ListMode == Character_CardSelect.ListMode.LM_SELECTEDONLY || s_ListMode == Character_CardSelect.ListMode.LM_DEPOTINSELECTEDONLY || s_ListMode == Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY || s_ListMode == Character_CardSelect.ListMode.LM_NOSELECT)
		{
			return false;
		}
		if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION || s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD || s_ListMode == Character_CardSelect.ListMode.LM_DEPOTOUT)
		{
			return false;
		}
		bool swi = false;
		foreach (TeamInfo.MemberCards memberCard in TeamInfo.s_inst.m_MemberCardList)
		{
			if (s_ListMode != Character_CardSelect.ListMode.LM_DEPOTIN)
			{
				if (PowerUpIndexOld.ContainsKey(memberCard.ID))
				{
					memberCard.PowerUpIndex = PowerUpIndexOld[memberCard.ID];
				}
				else
				{
					memberCard.PowerUpIndex = -1;
				}
			}
			else if (memberCard.PowerUpIndex > 0)
			{
				memberCard.PowerUpIndex = -1;
			}
		}
		return swi;
	}

	/// <summary>
	/// Sets sort defaults, collection ones for collection modes, records the current sort and
	/// refinement keys, then either enters tutorial mode or reparents this object under
	/// DontDestroyOnLoadObjects, parks the GUI off-screen and calls init.
	/// </summary>
	private void Start()
	{
		CardSort.initDef(s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION || s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD);
		oldSortKey = CardSort.m_sortItem;
		oldRefinementKey = CardSort.m_refinementName;
		if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD)
		{
			// LM_COLLECTIONLOAD reads its card source from the Card_Collection object found in the
			// scene.
			GameObject ccGo = GameObject.Find("Card_Collection");
			mCardCollectionScr = ccGo.GetComponent<Card_Collection>();
		}
		m_skillRoot = m_skillRootGO.GetComponent<skill_root>();
		initGUI();
		tutoProg = Tutorial.GetProgress();
		if (tutoProg != null)
		{
			isTutoMode = true;
			m_ADVStd.SetActive(true);
			BtnHolder.SetActiveAll(false);
			StartCoroutine(ADVStd.InitWhenReady(delegate
			{
				if (tutoProg != null)
				{
					TutorialADV.AddCmds();
				}
				init();
			}));
			// The SupportSelectScroll key is set here and deleted by the tutorial branch of
			// OnClickOK.
			PlayerPrefs.SetInt("SupportSelectScroll", 1);
			return;
		}
		GameObject go = GameObject.Find("DontDestroyOnLoadObjects");
		base.transform.parent = go.transform;
		tutoCam.depth = -1f;
		// x = 2000 keeps the GUI off-screen; OnClickReturn and CheckSC treat any x other than 0 as
		// not shown and ignore input.
		m_GUIRoot.transform.localPosition = new Vector3(2000f, 0f, 0f);
		init();
	}

	/// <summary>
	/// Saves the centre position and clears the flag, so a later _isListViewPosition = true can
	/// return to this spot.
	/// </summary>
	public void ListViewPositionPush()
	{
		_isListViewPosition = false;
		_pageIdxC = pageIdxC;
	}

	/// <summary>
	/// Keeps cells only around the visible part of the strip and feeds textures to them, nearest
	/// the centre first.
	/// </summary>
	public void cardPostionCheck()
	{
		Vector3 localPos = m_ListView.transform.localPosition;
		// Window from the scroll offset x: startIdx = ceil((-(x + 532) - 613) / 162) and endIdx =
		// floor((-(x + 532) + 613) / 162). For x = -2152 that is ceil(1007 / 162) = 7 to
		// floor(2233 / 162) = 13.
		int startIdx = Mathf.CeilToInt((0f - (localPos.x + (float)touchBoxMargin) - (float)(touchBoxMargin + 81)) / (float)cellWidth);
		int endIdx = Mathf.FloorToInt((0f - (localPos.x + (float)touchBoxMargin) + (float)(touchBoxMargin + 81)) / (float)cellWidth);
		int tgtIdx = startIdx;
		int tgtx = startIdx * cellWidth + touchBoxMargin;
		// The centre position is the one with the smallest |i * 162 + 532 + x|; at x = -2152
		// position 10 gives 0 and becomes pageIdxC.
		float tgtdist = Mathf.Abs((float)tgtx + localPos.x);
		// Cells of the previous window now outside the new one are destroyed; DelDispCard keeps
		// the first and last positions.
		for (int i = pageIdxL; i <= pageIdxR; i++)
		{
			if (i >= 0)
			{
				if (i >= lstCards.Count)
				{
					break;
				}
				if (startIdx > i || i > endIdx)
				{
					DelDispCard(i);
				}
			}
		}
		// Creates missing cells inside the window, clamped to the list, and tracks the one nearest
		// the centre.
		for (int j = startIdx; j <= endIdx; j++, tgtx += cellWidth)
		{
			if (j >= 0)
			{
				if (j >= lstCards.Count)
				{
					break;
				}
				SetDispCard(j);
				float dist = Mathf.Abs((float)tgtx + localPos.x);
				if (tgtdist > dist)
				{
					tgtIdx = j;
					tgtdist = dist;
				}
			}
		}
		pageIdxL = startIdx;
		pageIdxR = endIdx;
		if (pageIdxC != tgtIdx)
		{
			pageIdxC = tgtIdx;
		}
		// While texhdr is downloading nothing more happens this frame.
		if (texhdr.IsDL())
		{
			return;
		}
		// Walks up to 19 positions outward from the centre (see CnvLdIdx). The first uncached
		// image starts a download and ends the pass, and the first visible cell still lacking a
		// texture gets it and ends the pass, so at most one texture is started or applied per
		// frame.
		for (int l = 0; l < 19; l++)
		{
			int n = CnvLdIdx(l);
			if (0 > n || n >= lstCards.Count)
			{
				continue;
			}
			TeamInfo.MemberCards mc = lstCards[n];
			PersonalityInfo pi = mc.m_pi;
			string name = string.Empty + pi.m_cardImageName + "_m";
			if (!texhdr.Contains(name))
			{
				texhdr.DL(name, delegate
				{
				});
				texhdr.Dest(name);
				break;
			}
			// Only cells in the window are textured; positions outside it only have their images
			// requested ahead.
			if (pageIdxL <= n && n <= pageIdxR)
			{
				GameObject dispGO = null;
				if (!dicDispCards.TryGetValue(n, out dispGO))
				{
					break;
				}
				card_setting cs = dispGO.GetComponentInChildren<card_setting>();
				if (cs == null)
				{
					break;
				}
				// A cell whose base has not started yet ends the pass so it is tried again next
				// frame.
				if (cs.m_cardBase.m_base.mainTexture == null)
				{
					if (!cs.m_cardBase.started)
					{
						break;
					}
					Texture2D texData = texhdr.Get(name);
					cs.SetTex(texData);
					SetCardDeco(cs);
					switch (s_ListMode)
					{
					// In material mode a chosen card's texture is also cached as soon as its cell
					// is textured.
					case Character_CardSelect.ListMode.LM_MATERIAL:
						if (mc.PowerUpIndex > 0)
						{
							CheckedCashAdd(mc);
						}
						break;
					}
					break;
				}
				// Cells that already have a texture only get their marks redrawn.
				SetCardDeco(cs);
			}
		}
	}

	/// <summary>
	/// Runs the cell window while allowed, shows the property button once the list has rested on a
	/// card with properties for more than 0.5 seconds, and marks every widget under the grid as
	/// changed each frame.
	/// </summary>
	private void Update()
	{
		if (isCardUpdateOK)
		{
			if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION || s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD)
			{
				cardPostionCheck_CC();
			}
			else
			{
				cardPostionCheck();
			}
		}
		// The scroll bar is looked up each frame; a press on it counts like a press on a card and
		// hides the property button.
		m_ScrollBar = m_ListView.horizontalScrollBar as UIScrollBar;
		if (lstCards.Count > 0)
		{
			if (!isPressItem && !m_ScrollBar.isPress)
			{
				if (listScrollPostion != m_ListView.transform.localPosition.x)
				{
					listScrollPostion = m_ListView.transform.localPosition.x;
					stayPageIdxCTime = Time.time;
					m_property.gameObject.SetActive(false);
				}
				else if (pageIdxC >= 0)
				{
					if (stayPageIdxC != pageIdxC)
					{
						stayPageIdxC = pageIdxC;
						stayPageIdxCTime = Time.time;
					}
					if ((double)(Time.time - stayPageIdxCTime) > 0.5)
					{
						TeamInfo.MemberCards mc = null;
						// A pageIdxC beyond the list falls back to the first card.
						mc = ((pageIdxC >= lstCards.Count) ? lstCards[0] : lstCards[pageIdxC]);
						if (mc.m_pi.IsHaseProperty())
						{
							m_property.gameObject.SetActive(true);
						}
						else
						{
							m_property.gameObject.SetActive(false);
						}
					}
				}
			}
			else
			{
				stayPageIdxCTime = Time.time;
				m_property.gameObject.SetActive(false);
			}
		}
		else
		{
			stayPageIdxCTime = Time.time;
			m_property.gameObject.SetActive(false);
		}
		UIWidget[] uiwa = m_ListGrid.GetComponentsInChildren<UIWidget>();
		UIWidget[] array = uiwa;
		foreach (UIWidget wg in array)
		{
			wg.MarkAsChanged();
		}
	}

	private void OnPanelChange()
	{
	}

	private void OnClickArrow(GameObject go)
	{
	}

	/// <summary>
	/// Converts the centred cell's x back to a list position: (x - 532) / 162, truncated, so x =
	/// 856 gives 2. Out-of-range positions set currSelectIdx to -1; otherwise it takes that card's
	/// No.
	/// </summary>
	public void OnRecenterFinished(GameObject go)
	{
		int idx = (int)((go.transform.localPosition.x - (float)touchBoxMargin) / (float)cellWidth);
		if (idx >= 0 && idx < lstCards.Count)
		{
			currSelectIdx = lstCards[idx].No;
		}
		else
		{
			currSelectIdx = -1;
		}
	}

	/// <summary>
	/// Runs when centring finishes after a fill. After NGUCameraON or a sort return it moves the
	/// GUI on-screen and turns cameras and per-frame updates on. It then either ends the loading
	/// overlay and fades in, or, while isOpenCardSort is still set, fades the black curtain out.
	/// Finally it unhooks itself and sets isCenterFinished for waiting depot flows.
	/// </summary>
	public IEnumerator deleteMemberImageDownloadKick()
	{
		if (isFromNGUCameraON)
		{
			isFromNGUCameraON = false;
			m_GUIRoot.transform.localPosition = new Vector3(0f, 0f, 0f);
			tutoCam.depth = -1f;
			tutoCam.enabled = true;
			NGUICam.enabled = true;
			isCardUpdateOK = true;
		}
		if (isLoadStart)
		{
			isLoadStart = false;
			isCardUpdateOK = true;
		}
		if (!isOpenCardSort)
		{
			SceneLoader.s_inst.UpdateProgress(100);
			bool flag = true;
			// EndTC reports completion through the callback; the loop waits for it before hiding
			// the loading GUI.
			LoadingTC.s_inst.EndTC(delegate
			{
				flag = false;
			});
			while (flag)
			{
				yield return null;
			}
			SceneLoader.s_inst.LoadingGUIOff();
			SceneLoader.s_inst.FadeIn();
		}
		else
		{
			isOpenCardSort = false;
			bool isDoen = false;
			fadeBrack(false, delegate
			{
				isDoen = true;
			});
			while (!isDoen)
			{
				yield return null;
			}
		}
		m_fadeMask.SetActive(false);
		// Cleared so later centring does not run this again.
		mCenter.onFinished = null;
		isCenterFinished = true;
		yield return true;
	}

	public void OnFinishedMemberImageDownloadKick()
	{
		StartCoroutine(deleteMemberImageDownloadKick());
	}

	/// <summary>
	/// End of the centring started by a tap: releases the press flag and unhooks itself.
	/// </summary>
	public void OnFinishedCenterByPressItem()
	{
		isPressItem = false;
		mCenter.onFinished = null;
	}

	private void OnPrePressItem(GameObject go)
	{
		isPressItem = true;
	}

	/// <summary>
	/// Tap handler. It ignores taps during a transfer, on objects without card_setting and on cells
	/// whose image is not loaded. It centres the cell, refreshes the skill panel where shown, then
	/// applies the mode rule: single choice with toggle-off for deck, master and booster, multiple
	/// choice up to m_selectMaxCount for material, sale, exchange and depot-in, or a per-entry flag
	/// for depot-out. Lock mode toggles isLock instead.
	/// </summary>
	private void OnPressItem(GameObject go)
	{
		if (isProc)
		{
			return;
		}
		card_setting others = (card_setting)go.GetComponent(typeof(card_setting));
		if (!(others != null))
		{
			return;
		}
		// Collection cells are only centred; nothing is selected.
		if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION || s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD)
		{
			mCenter.onFinished = new SpringPanel.OnFinished(OnFinishedCenterByPressItem);
			mCenter.CenterOn(go.transform);
			currSelectIdx = others.m_dataIndex_cc;
		}
		else
		{
			if (!others.m_isLoadDone)
			{
				return;
			}
			TeamInfo.MemberCards thisMC = null;
			// Depot-out cells carry depot indices, so the card is rebuilt from the depot list
			// instead of read from held cards.
			thisMC = ((s_ListMode != Character_CardSelect.ListMode.LM_DEPOTOUT && s_ListMode != Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY) ? TeamInfo.s_inst.m_MemberCardList[others.m_dataIndex] : mCardDepotManager.MakeTeamInfoMemberCards(others.m_dataIndex));
			mCenter.onFinished = new SpringPanel.OnFinished(OnFinishedCenterByPressItem);
			mCenter.CenterOn(go.transform);
			currSelectIdx = others.m_dataIndex;
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_NORMAL:
			case Character_CardSelect.ListMode.LM_FROMCHARALIST:
			case Character_CardSelect.ListMode.LM_MASTER:
			case Character_CardSelect.ListMode.LM_BOOSTERDECK:
			case Character_CardSelect.ListMode.LM_DEPOTIN:
			case Character_CardSelect.ListMode.LM_DEPOTOUT:
			case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
				SkilInfoSet(thisMC, others.m_dataIndex);
				break;
			}
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_NORMAL:
			case Character_CardSelect.ListMode.LM_FROMCHARALIST:
				if (m_isLockMode)
				{
					thisMC.isLock = !thisMC.isLock;
					if (thisMC.isLock)
					{
						others.m_lockoff.enabled = false;
						others.m_lockon.enabled = true;
					}
					else
					{
						others.m_lockoff.enabled = true;
						others.m_lockon.enabled = false;
					}
				}
				else
				{
					// A card already in use (-2) cannot be chosen; a cancel sound plays instead.
					if (thisMC.PowerUpIndex == -2)
					{
						SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
						break;
					}
					// The previous check mark is cleared if its cell exists; tapping the checked
					// card again clears the choice and disables the buttons.
					checkIndex = others.m_dataIndex;
					if (oldCheckIdx != -1)
					{
						int cardNum;
						GameObject oldgo;
						if (dicMCIdx2LCIdx.TryGetValue(oldCheckIdx, out cardNum) && dicDispCards.TryGetValue(cardNum, out oldgo))
						{
							card_setting oldOthers = oldgo.GetComponent<card_setting>();
							oldOthers.m_checkbase.enabled = false;
							oldOthers.m_check.enabled = false;
						}
						if (oldCheckIdx != checkIndex)
						{
							oldCheckIdx = checkIndex;
							others.m_checkbase.enabled = true;
							others.m_check.enabled = true;
							SetGUIAtSelected(true);
						}
						else
						{
							checkIndex = -1;
							oldCheckIdx = -1;
							SetGUIAtSelected(false);
						}
					}
					else
					{
						oldCheckIdx = checkIndex;
						others.m_checkbase.enabled = true;
						others.m_check.enabled = true;
						SetGUIAtSelected(true);
					}
					SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
				}
				break;
			case Character_CardSelect.ListMode.LM_MASTER:
			case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
				// Point cards cannot be locked. Locking a chosen card also deselects it, drops its
				// cached texture and updates the buttons.
				if (m_isLockMode)
				{
					if (thisMC.m_pi.IsPointCard)
					{
						break;
					}
					thisMC.isLock = !thisMC.isLock;
					if (thisMC.isLock)
					{
						others.m_lockoff.enabled = false;
						others.m_lockon.enabled = true;
						if (thisMC.PowerUpIndex > 0)
						{
							others.m_checkbase.enabled = false;
							others.m_check.enabled = false;
							thisMC.PowerUpIndex = -1;
							selectCount--;
							CheckedCashDel(thisMC);
							SetGUIAtSelected(selectCount > 0);
						}
					}
					else
					{
						others.m_lockoff.enabled = true;
						others.m_lockon.enabled = false;
					}
					break;
				}
				// A card already chosen as a material (above 0) cannot become the master.
				if (thisMC.PowerUpIndex > 0)
				{
					SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
					break;
				}
				checkIndex = others.m_dataIndex;
				// Remembered for the material list's limit-break rarity filter.
				checkRarity = thisMC.m_pi.m_rarity;
				if (oldCheckIdx != -1)
				{
					int cardNum2;
					GameObject oldgo2;
					if (dicMCIdx2LCIdx.TryGetValue(oldCheckIdx, out cardNum2) && dicDispCards.TryGetValue(cardNum2, out oldgo2))
					{
						card_setting oldOthers2 = oldgo2.GetComponent<card_setting>();
						oldOthers2.m_checkbase.enabled = false;
						oldOthers2.m_check.enabled = false;
					}
					if (oldCheckIdx != checkIndex)
					{
						oldCheckIdx = checkIndex;
						others.m_checkbase.enabled = true;
						others.m_check.enabled = true;
						// PowerUpMasterSet swaps in this card's texture, and the point-card type
						// is recorded so material mode can filter by it.
						PowerUpMasterSet(thisMC);
						m_isSelectMasterPointCard = PersonalityInfo.PersonaType.None;
						if (thisMC.m_pi.IsPointCard)
						{
							m_isSelectMasterPointCard = thisMC.m_pi.m_personaType;
						}
					}
					else
					{
						checkIndex = -1;
						oldCheckIdx = -1;
						PowerUpMasterDel();
						if (thisMC.m_pi.IsPointCard)
						{
							m_isSelectMasterPointCard = PersonalityInfo.PersonaType.None;
						}
					}
				}
				else
				{
					oldCheckIdx = checkIndex;
					others.m_checkbase.enabled = true;
					others.m_check.enabled = true;
					PowerUpMasterSet(thisMC);
					if (thisMC.m_pi.IsPointCard)
					{
						m_isSelectMasterPointCard = thisMC.m_pi.m_personaType;
					}
				}
				// The power-up GUI keeps the choice, -1 after toggling off.
				m_cardPowUpGUI.selectPersonaIDIndex = checkIndex;
				SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
				break;
			case Character_CardSelect.ListMode.LM_MATERIAL:
			case Character_CardSelect.ListMode.LM_SALE:
			case Character_CardSelect.ListMode.LM_EXCHANGE:
			case Character_CardSelect.ListMode.LM_DEPOTIN:
				if (m_isLockMode)
				{
					if (thisMC.m_pi.IsPointCard)
					{
						break;
					}
					thisMC.isLock = !thisMC.isLock;
					// Unlocking ends the tap. Locking a card at -1 or -2 ends it too, while
					// locking a chosen card falls through and deselects it below.
					if (thisMC.isLock)
					{
						others.m_lockoff.enabled = false;
						others.m_lockon.enabled = true;
					}
					else
					{
						others.m_lockoff.enabled = true;
						others.m_lockon.enabled = false;
						break;
					}
					if (thisMC.PowerUpIndex < 0)
					{
						break;
					}
				}
				else if (s_ListMode != Character_CardSelect.ListMode.LM_DEPOTIN)
				{
					// Outside depot-in, in-use and locked cards cannot be chosen; depot-in refuses
					// only in-use cards.
					if (thisMC.PowerUpIndex == -2 || thisMC.isLock)
					{
						SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
						break;
					}
				}
				else if (thisMC.PowerUpIndex == -2)
				{
					SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
					break;
				}
				if (thisMC.PowerUpIndex > 0)
				{
					if (thisMC.m_pi.IsPointCard)
					{
						// Deselecting a point card is refused unless it matches the current point
						// type; otherwise the type is cleared and live cells near the centre lose
						// their greying. Cells created later get their marks from SetCardDeco.
						if (m_isSelectMaterialPointCard != thisMC.m_pi.m_personaType)
						{
							SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
							break;
						}
						m_isSelectMaterialPointCard = PersonalityInfo.PersonaType.None;
						for (int j = 0; j < 19; j++)
						{
							int cardNum3 = CnvLdIdx(j);
							if (0 <= cardNum3 && cardNum3 < lstCards.Count)
							{
								TeamInfo.MemberCards tmc = lstCards[cardNum3];
								if (tmc.PowerUpIndex != -2)
								{
									GameObject fgo;
									if (dicDispCards.TryGetValue(cardNum3, out fgo))
									{
										card_setting fcs = fgo.GetComponentInChildren<card_setting>();
										fcs.m_used.enabled = false;
									}
								}
							}
						}
					}
					else if (selectCount > 0)
					{
						selectCount--;
						if (selectCount <= 0)
						{
							for (int i = 0; i < 19; i++)
							{
								int cardNum4 = CnvLdIdx(i);
								if (0 <= cardNum4 && cardNum4 < lstCards.Count)
								{
									TeamInfo.MemberCards tmc2 = lstCards[cardNum4];
									if (tmc2.m_pi.IsPointCard)
									{
										GameObject fgo2;
										if (dicDispCards.TryGetValue(cardNum4, out fgo2))
										{
											card_setting fcs2 = fgo2.GetComponentInChildren<card_setting>();
											fcs2.m_used.enabled = false;
										}
									}
								}
							}
						}
					}
					others.m_checkbase.enabled = false;
					others.m_check.enabled = false;
					thisMC.PowerUpIndex = -1;
					SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
					if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL)
					{
						CheckedCashDel(thisMC);
					}
				}
				else
				{
					// A point card can be chosen only when no normal card is chosen and no point
					// type is set. It then greys every nearby card that is not a point card of the
					// same type and becomes checkIndex; point cards do not change selectCount.
					if (thisMC.m_pi.IsPointCard)
					{
						if (selectCount <= 0)
						{
							if (m_isSelectMaterialPointCard == PersonalityInfo.PersonaType.None)
							{
								m_isSelectMaterialPointCard = thisMC.m_pi.m_personaType;
								for (int i = 0; i < 19; i++)
								{
									int cardNum5 = CnvLdIdx(i);
									GameObject others2;
									if (0 > cardNum5 || cardNum5 >= lstCards.Count || !dicDispCards.TryGetValue(cardNum5, out others2))
									{
										continue;
									}
									TeamInfo.MemberCards tmc3 = lstCards[cardNum5];
									if (tmc3.PowerUpIndex != -2 && (tmc3.m_pi.m_personaType != m_isSelectMaterialPointCard || !tmc3.m_pi.IsPointCard))
									{
										card_setting fcs3 = others2.GetComponentInChildren<card_setting>();
										fcs3.m_used.enabled = true;
									}
								}
								checkIndex = others.m_dataIndex;
							}
							else
							{
								SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
								break;
							}
						}
						else
						{
							SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
							break;
						}
					}
					else if (m_isSelectMaterialPointCard == PersonalityInfo.PersonaType.None)
					{
						if (selectCount < m_selectMaxCount)
						{
							selectCount++;
							for (int i = 0; i < 19; i++)
							{
								int cardNum6 = CnvLdIdx(i);
								GameObject others2;
								if (0 > cardNum6 || cardNum6 >= lstCards.Count || !dicDispCards.TryGetValue(cardNum6, out others2))
								{
									continue;
								}
								TeamInfo.MemberCards tmc4 = lstCards[cardNum6];
								if (tmc4.PowerUpIndex != -2 && tmc4.m_pi.IsPointCard)
								{
									card_setting fcs4 = others2.GetComponentInChildren<card_setting>();
									fcs4.m_used.enabled = true;
								}
							}
						}
						else
						{
							SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
							break;
						}
					}
					else
					{
						SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
						break;
					}
					others.m_checkbase.enabled = true;
					others.m_check.enabled = true;
					// A chosen card is stored as PowerUpIndex 1.
					thisMC.PowerUpIndex = 1;
					SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
					if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL)
					{
						CheckedCashAdd(thisMC);
					}
				}
				if (s_ListMode == Character_CardSelect.ListMode.LM_SALE || s_ListMode == Character_CardSelect.ListMode.LM_EXCHANGE)
				{
					m_cardSale.m_needpoint.text = string.Empty + TeamInfo.s_inst.GetPriceSell();
					m_cardSale.m_needmedal.text = string.Empty + TeamInfo.s_inst.GetPriceExchage();
					m_cardSale.m_relicGet.dispGetCounts(CharacterCardSale.s_tokuseiGrow, property_window.s_tokuseiGrowItemSets);
					m_cardSale.selectCount = selectCount;
				}
				else if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL)
				{
					if (m_isSelectMasterPointCard == PersonalityInfo.PersonaType.None && m_isSelectMaterialPointCard == PersonalityInfo.PersonaType.None)
					{
						m_cardPowUpGUI.m_needpoint.text = string.Empty + TeamInfo.s_inst.GetPriceCompoiste();
					}
					// The result panel gets the master from selectPersonaIDIndex together with the
					// tapped card, so its values follow every change.
					TeamInfo.MemberCards selectmc = TeamInfo.s_inst.m_MemberCardList[m_cardPowUpGUI.selectPersonaIDIndex];
					m_cardPowUpGUI.m_powupResultRoot.SetPointMode(m_isSelectMasterPointCard, m_isSelectMaterialPointCard, selectmc);
					m_cardPowUpGUI.m_powupResultRoot.SetPointVal(m_isSelectMasterPointCard, m_isSelectMaterialPointCard, selectmc, thisMC);
					m_cardPowUpGUI.selectCount = selectCount;
				}
				// In lock mode the buttons stay as changeLockModeGUI left them.
				if (!m_isLockMode)
				{
					SetGUIAtSelected(selectCount > 0);
				}
				break;
			case Character_CardSelect.ListMode.LM_BOOSTERDECK:
				if (m_isLockMode)
				{
					thisMC.isLock = !thisMC.isLock;
					if (thisMC.isLock)
					{
						others.m_lockoff.enabled = false;
						others.m_lockon.enabled = true;
					}
					else
					{
						others.m_lockoff.enabled = true;
						others.m_lockon.enabled = false;
					}
					break;
				}
				// An in-use card is accepted only when it already sits in this character's target
				// slot, so tapping it toggles the slot's own card.
				if (thisMC.PowerUpIndex == -2)
				{
					bool cancel = true;
					BoosterDeck.Chara chara = BoosterDeck.CheckEquiped(thisMC.ID);
					if (chara != null && m_boosterParam != null && m_boosterParam.m_mst_chara_id == chara.m_mst_chara_id && chara.CheckEquipedPosition(thisMC.ID) == m_boosterParam.m_position)
					{
						cancel = false;
					}
					if (cancel)
					{
						SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
						break;
					}
				}
				checkIndex = others.m_dataIndex;
				if (oldCheckIdx != -1)
				{
					int cardNum7;
					GameObject oldgo3;
					if (dicMCIdx2LCIdx.TryGetValue(oldCheckIdx, out cardNum7) && dicDispCards.TryGetValue(cardNum7, out oldgo3))
					{
						card_setting oldOthers3 = oldgo3.GetComponent<card_setting>();
						oldOthers3.m_checkbase.enabled = false;
						oldOthers3.m_check.enabled = false;
					}
					if (oldCheckIdx != checkIndex)
					{
						oldCheckIdx = checkIndex;
						others.m_checkbase.enabled = true;
						others.m_check.enabled = true;
					}
					else
					{
						checkIndex = -1;
						oldCheckIdx = -1;
					}
				}
				else
				{
					oldCheckIdx = checkIndex;
					others.m_checkbase.enabled = true;
					others.m_check.enabled = true;
				}
				SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
				break;
			// Depot-out toggles an entry's m_select between 1 and -1; adding is refused once
			// selectCount reaches m_selectMaxCount.
			case Character_CardSelect.ListMode.LM_DEPOTOUT:
				if (mCardDepotManager.lstAllDepotPersonas[others.m_dataIndex].m_select > 0)
				{
					others.m_checkbase.enabled = false;
					others.m_check.enabled = false;
					mCardDepotManager.lstAllDepotPersonas[others.m_dataIndex].m_select = -1;
					selectCount--;
					SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
				}
				else
				{
					if (selectCount >= m_selectMaxCount)
					{
						SEADMan.Play("sys_cancel", 0, SEADMan.soundType.ETC);
						break;
					}
					others.m_checkbase.enabled = true;
					others.m_check.enabled = true;
					mCardDepotManager.lstAllDepotPersonas[others.m_dataIndex].m_select = 1;
					selectCount++;
					SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
				}
				if (!m_isLockMode)
				{
					SetGUIAtSelected(selectCount > 0);
				}
				break;
			}
		}
	}

	private void OnReleaseItem(GameObject go)
	{
		isPressItem = false;
	}

	/// <summary>
	/// Fills the static Character_CardDetail.SelectIDInfo for the held-down card and opens the
	/// detail panel; tutorials skip this. Depot cards are rebuilt from the depot list and other
	/// modes read held cards, filling fewer fields.
	/// </summary>
	private void OnLongPressItem(GameObject go)
	{
		if (tutoProg != null)
		{
			return;
		}
		card_setting others = (card_setting)go.GetComponent(typeof(card_setting));
		if (others != null)
		{
			others.resetLong();
			TeamInfo.MemberCards selectCard = null;
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_COLLECTION:
			{
				// Collection cards have no instance, so levels and experience use the master
				// maximums: level = limitbreak * 10 + lvMax, so 2 and 40 give 60.
				if (others.m_picc == null)
				{
					return;
				}
				PersonalityInfo ccPI = others.m_picc;
				TokuseiInfo ccTI = TokuseiInfo.Find(ccPI.m_tokuseiId);
				Character_CardDetail.SelectIDInfo.cname = ccPI.m_id;
				Character_CardDetail.SelectIDInfo.cexp = ParamWatcher.mst_lvup_persona_array.GetExpInLv(ccPI.m_limitbreak * 10 + ccPI.m_lvMax);
				Character_CardDetail.SelectIDInfo.spexp = ParamWatcher.mst_lvup_persona_spd_array.GetExpInLv(ccPI.m_spdMax);
				Character_CardDetail.SelectIDInfo.skexp = ParamWatcher.mst_lvup_persona_skill_array.GetExpInLv(PersonalityInfo.SkillLvMax);
				Character_CardDetail.SelectIDInfo.clv = ccPI.m_limitbreak * 10 + ccPI.m_lvMax;
				// tlv falls back to 1 when TokuseiInfo.Find returns null.
				Character_CardDetail.SelectIDInfo.tlv = ((ccTI != null) ? ccTI.m_growLvMax : 1);
				Character_CardDetail.SelectIDInfo.MaxLevel = ccPI.m_limitbreak * 10 + ccPI.m_lvMax;
				Character_CardDetail.SelectIDInfo.power = (int)TeamInfo.GetCardPower(ccPI.m_id, ccPI.m_limitbreak * 10 + ccPI.m_lvMax);
				Character_CardDetail.SelectIDInfo.speed = ccPI.m_spdMax;
				Character_CardDetail.s_DisableTutorial = false;
				Character_CardDetail.SelectIDInfo.tutoOther = Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL;
				Character_CardDetail.s_CardDetailMode = Character_CardDetail.CardDetailMode.CM_COLLECTION;
				break;
			}
			case Character_CardSelect.ListMode.LM_DEPOTOUT:
			case Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY:
				selectCard = mCardDepotManager.MakeTeamInfoMemberCards(others.m_dataIndex);
				Character_CardDetail.SelectIDInfo.cID = selectCard.ID;
				Character_CardDetail.SelectIDInfo.cname = selectCard.name;
				Character_CardDetail.SelectIDInfo.cexp = selectCard.Exp;
				Character_CardDetail.SelectIDInfo.spexp = selectCard.SpedExp;
				Character_CardDetail.SelectIDInfo.skexp = selectCard.SkilExp;
				Character_CardDetail.SelectIDInfo.clv = selectCard.Level;
				Character_CardDetail.SelectIDInfo.tlv = selectCard.TokuseiLevel;
				Character_CardDetail.SelectIDInfo.MaxLevel = selectCard.MaxLevel;
				Character_CardDetail.SelectIDInfo.power = selectCard.Power;
				Character_CardDetail.SelectIDInfo.speed = selectCard.Speed;
				Character_CardDetail.s_DisableTutorial = false;
				Character_CardDetail.SelectIDInfo.tutoOther = advtype;
				Character_CardDetail.s_CardDetailMode = Character_CardDetail.CardDetailMode.CM_DEPOTOUT;
				break;
			default:
				selectCard = TeamInfo.s_inst.m_MemberCardList[others.m_dataIndex];
				Character_CardDetail.SelectIDInfo.cID = selectCard.ID;
				Character_CardDetail.SelectIDInfo.cname = selectCard.name;
				Character_CardDetail.SelectIDInfo.clv = selectCard.Level;
				Character_CardDetail.SelectIDInfo.tlv = selectCard.TokuseiLevel;
				Character_CardDetail.SelectIDInfo.power = selectCard.Power;
				Character_CardDetail.SelectIDInfo.speed = selectCard.Speed;
				Character_CardDetail.s_DisableTutorial = false;
				Character_CardDetail.SelectIDInfo.tutoOther = advtype;
				Character_CardDetail.s_CardDetailMode = Character_CardDetail.CardDetailMode.CM_CARDSELECT;
				break;
			}
			Character_CardDetail.SelectIDInfo.inst.DispCardDetail();
		}
	}

	private void OnLongReleaseItem(GameObject go)
	{
		card_setting others = (card_setting)go.GetComponent(typeof(card_setting));
		if (others != null)
		{
			others.resetLong();
		}
	}

	private void OnDragPressItem(GameObject go)
	{
	}

	/// <summary>
	/// Hides the detail panel and registers this screen's shortcut handlers again.
	/// </summary>
	public void OnCloseCardDetail(GameObject go)
	{
		Character_CardDetail.SelectIDInfo.inst.HideCardDetail();
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
	}

	/// <summary>
	/// Opens the property panel, waits a frame, sets the card name and tokusei level, then shows
	/// it; the DispProperty callback removes the mask and clears isOpenCardSort.
	/// </summary>
	private IEnumerator _dispProperty(string cID, int tLv)
	{
		Character_CardDetail.SelectIDInfo.inst.DispCardProperty();
		yield return null;
		Character_CardDetail.SelectIDInfo.cname = cID;
		Character_CardDetail.SelectIDInfo.tlv = tLv;
		Character_CardDetail.SelectIDInfo.inst.DispProperty(null, delegate
		{
			Character_CardDetail.SelectIDInfo.inst.mask(false);
			isOpenCardSort = false;
		});
		yield return null;
	}

	/// <summary>
	/// Uses the centred card, falling back to the first when pageIdxC is 0 or less; Update shows
	/// this button only while lstCards has cards.
	/// </summary>
	public void OnClickDispProperty()
	{
		if (!isOpenCardSort)
		{
			isOpenCardSort = true;
			TeamInfo.MemberCards mc = null;
			mc = ((pageIdxC <= 0) ? lstCards[0] : lstCards[pageIdxC]);
			Character_CardDetail.SelectIDInfo.inst.mask(true);
			StartCoroutine(_dispProperty(mc.name, mc.TokuseiLevel));
		}
	}

	/// <summary>
	/// Stops per-frame updates, hides the master panel in material and no-select modes, keeps the
	/// centred card as the one to return to in deck and booster modes, records the sort key, sets
	/// the sort mode and reloads the CardSort scene. OnReturnCardSort or OnCloseCardSort finish the
	/// round trip.
	/// </summary>
	public void OnClickSort()
	{
		if (!isProc && !isOpenCardSort)
		{
			isCardUpdateOK = false;
			isOpenCardSort = true;
			if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL || s_ListMode == Character_CardSelect.ListMode.LM_NOSELECT)
			{
				isCardPowUpSelectedMaster = m_cardPowUpGUI.m_CardMastorTransformL.gameObject.activeSelf;
				m_cardPowUpGUI.m_CardMastorTransformL.gameObject.SetActive(false);
			}
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_NORMAL:
			case Character_CardSelect.ListMode.LM_FROMCHARALIST:
			case Character_CardSelect.ListMode.LM_BOOSTERDECK:
				newSelectIdx = currSelectIdx;
				break;
			}
			oldSortKey = CardSort.m_sortItem;
			if (m_isSelectMasterPointCard != 0)
			{
				if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL)
				{
					CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_ORDERPOINT;
				}
				else
				{
					CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_ORDER;
				}
			}
			else if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION)
			{
				CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_ORDERCOLLECTION;
			}
			else
			{
				CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_ORDER;
			}
			SceneManager.UnloadScene("CardSort");
			SceneManager.LoadScene("CardSort", LoadSceneMode.Additive);
		}
	}

	/// <summary>
	/// Opens the CardFilter scene that initGUI loaded by sending it Disp; the refinement key is
	/// recorded first for the comparison on return.
	/// </summary>
	public void OnClickSelect()
	{
		if (isProc)
		{
			return;
		}
		if (isOpenCardSort)
		{
			return;
		}
		isCardUpdateOK = false;
		isOpenCardSort = true;
		if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL || s_ListMode == Character_CardSelect.ListMode.LM_NOSELECT)
		{
			isCardPowUpSelectedMaster = m_cardPowUpGUI.m_CardMastorTransformL.gameObject.activeSelf;
			m_cardPowUpGUI.m_CardMastorTransformL.gameObject.SetActive(false);
		}
		oldRefinementKey = CardSort.m_refinementName + "_CardFilter";
		GameObject cfgo = GameObject.Find("CardFilter");
		if (cfgo != null)
		{
			cfgo.SendMessage("Disp");
		}
	}

	/// <summary>
	/// Return path when sort and refinement are unchanged: resumes updates and ends the loading
	/// overlay without rebuilding the list.
	/// </summary>
	private IEnumerator _OnReturnCardSort()
	{
		isCardUpdateOK = true;
		SceneLoader.s_inst.UpdateProgress(100);
		bool flag = true;
		LoadingTC.s_inst.EndTC(delegate
		{
			flag = false;
		});
		while (flag)
		{
			yield return null;
		}
		SceneLoader.s_inst.LoadingGUIOff();
		SceneLoader.s_inst.FadeIn();
		m_fadeMask.SetActive(false);
		isCenterFinished = true;
	}

	/// <summary>
	/// Starts the loading overlay, restores shortcuts and the master panel, then rebuilds the list
	/// only when the sort or refinement key changed, passing swi as isRenew.
	/// </summary>
	public void OnReturnCardSort(bool swi)
	{
		LoadingTC.s_inst.BeginTC(delegate
		{
			SceneLoader.s_inst.LoadingGUIOn();
		});
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
		isFromNGUCameraON = true;
		_isListViewPosition = false;
		m_fadeMask.SetActive(true);
		if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL || s_ListMode == Character_CardSelect.ListMode.LM_NOSELECT)
		{
			m_cardPowUpGUI.m_CardMastorTransformL.gameObject.SetActive(isCardPowUpSelectedMaster);
		}
		isOpenCardSort = false;
		if (oldRefinementKey != CardSort.m_refinementName || oldSortKey != CardSort.m_sortItem)
		{
			StartCoroutine(reinitSubSelect(false, swi));
		}
		else
		{
			StartCoroutine(_OnReturnCardSort());
		}
	}

	/// <summary>
	/// Always rebuilds, without a selection snapshot and without renewing collection data.
	/// </summary>
	public void OnCloseCardSort(bool swi)
	{
		LoadingTC.s_inst.BeginTC(delegate
		{
			SceneLoader.s_inst.LoadingGUIOn();
		});
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
		isFromNGUCameraON = true;
		_isListViewPosition = false;
		if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL || s_ListMode == Character_CardSelect.ListMode.LM_NOSELECT)
		{
			m_cardPowUpGUI.m_CardMastorTransformL.gameObject.SetActive(isCardPowUpSelectedMaster);
		}
		isOpenCardSort = false;
		StartCoroutine(reinitSubSelect(false, false));
	}

	/// <summary>
	/// Clears check marks on cells that are not greyed, has TeamInfo clear normal selections, and
	/// zeroes the price labels and counters of the mode; material mode also drops cached textures.
	/// </summary>
	public void resetMaterial()
	{
		foreach (KeyValuePair<int, GameObject> item in dicDispCards)
		{
			card_setting cs = item.Value.GetComponent<card_setting>();
			if (cs != null && !cs.m_used.enabled)
			{
				cs.m_checkbase.enabled = false;
				cs.m_check.enabled = false;
			}
		}
		TeamInfo.s_inst.ClearNormalSelect();
		if (s_ListMode == Character_CardSelect.ListMode.LM_SALE || s_ListMode == Character_CardSelect.ListMode.LM_EXCHANGE)
		{
			m_cardSale.m_needpoint.text = string.Empty + 0;
			m_cardSale.m_needmedal.text = string.Empty + 0;
			m_cardSale.selectCount = 0;
		}
		else if (s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL)
		{
			m_cardPowUpGUI.m_needpoint.text = string.Empty + 0;
			m_cardPowUpGUI.m_powupResultRoot.SetPointMode(m_isSelectMasterPointCard, m_isSelectMaterialPointCard, null);
			m_cardPowUpGUI.m_powupResultRoot.SetPointVal(m_isSelectMasterPointCard, m_isSelectMaterialPointCard, null);
			m_cardPowUpGUI.selectCount = 0;
			CheckedCashClear();
		}
	}

	/// <summary>
	/// Single-choice modes drop the check on oldCheckIdx, material, sale and exchange call
	/// resetMaterial, and depot modes ignore the press. Afterwards selectCount is zeroed and the
	/// buttons are disabled.
	/// </summary>
	public void OnClickReset()
	{
		if (isProc || isOpenCardSort)
		{
			return;
		}
		switch (s_ListMode)
		{
		case Character_CardSelect.ListMode.LM_NORMAL:
		case Character_CardSelect.ListMode.LM_FROMCHARALIST:
		case Character_CardSelect.ListMode.LM_MASTER:
		case Character_CardSelect.ListMode.LM_BOOSTERDECK:
		case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
			if (oldCheckIdx == -1)
			{
				return;
			}
			TeamInfo.MemberCards oldSelectItem = TeamInfo.s_inst.m_MemberCardList[oldCheckIdx];
			// Outside master and property modes, an in-use card's check cannot be reset.
			if (s_ListMode != Character_CardSelect.ListMode.LM_MASTER && s_ListMode != Character_CardSelect.ListMode.LM_PROPERTYSELECT && oldSelectItem.PowerUpIndex == -2)
			{
				return;
			}
			int cardNum;
			if (dicMCIdx2LCIdx.TryGetValue(oldCheckIdx, out cardNum))
			{
				GameObject oldgo;
				if (dicDispCards.TryGetValue(cardNum, out oldgo))
				{
					card_setting oldOthers = oldgo.GetComponent<card_setting>();
					oldOthers.m_checkbase.enabled = false;
					oldOthers.m_check.enabled = false;
				}
				// oldCheckIdx is cleared only when that card is in the current list.
				oldCheckIdx = -1;
			}
			break;
		case Character_CardSelect.ListMode.LM_MATERIAL:
		case Character_CardSelect.ListMode.LM_SALE:
		case Character_CardSelect.ListMode.LM_EXCHANGE:
			resetMaterial();
			break;
		case Character_CardSelect.ListMode.LM_DEPOTIN:
		case Character_CardSelect.ListMode.LM_DEPOTINSELECTEDONLY:
		case Character_CardSelect.ListMode.LM_DEPOTOUT:
		case Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY:
			return;
		}
		selectCount = 0;
		SetGUIAtSelected(false);
	}

	/// <summary>
	/// sw true enters lock mode: plays tween 1 on the lock GUI and disables the mode's action
	/// buttons. sw false leaves it with tween 3, or tween 0 when isReturn, and re-enables buttons
	/// from the current selection; master and property modes return after their own lock icon
	/// tweens.
	/// </summary>
	private void changeLockModeGUI(bool sw, bool isReturn = false)
	{
		TweenCtrl[] tgrps = m_lockModeGUI.GetComponentsInChildren<TweenCtrl>();
		TweenCtrl[] tgrps2 = null;
		if (sw)
		{
			m_lockButton.spriteName = "normal_mode";
			TweenCtrl[] array = tgrps;
			foreach (TweenCtrl tgrp in array)
			{
				tgrp.Play(1);
			}
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_NORMAL:
			case Character_CardSelect.ListMode.LM_FROMCHARALIST:
				SetGUIAtSelected(false);
				break;
			case Character_CardSelect.ListMode.LM_MASTER:
			case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
				SetGUIAtSelected(false);
				m_cardPowUpGUI.m_masterset.isEnabled = false;
				tgrps2 = m_cardPowUpGUI.m_lockIcon.GetComponentsInChildren<TweenCtrl>();
				for (int n = 0; n < tgrps2.Length; n++)
				{
					tgrps2[n].Play(1);
				}
				break;
			case Character_CardSelect.ListMode.LM_MATERIAL:
				SetGUIAtSelected(false);
				m_cardcounter.gameObject.SetActive(false);
				m_cardPowUpGUI.m_execut.isEnabled = false;
				break;
			case Character_CardSelect.ListMode.LM_SALE:
			case Character_CardSelect.ListMode.LM_EXCHANGE:
				SetGUIAtSelected(false);
				m_cardcounter.gameObject.SetActive(false);
				m_cardSale.m_execut.isEnabled = false;
				m_cardSale.m_exchage.isEnabled = false;
				tgrps2 = m_cardSale.m_lockIcon.GetComponentsInChildren<TweenCtrl>();
				for (int n = 0; n < tgrps2.Length; n++)
				{
					tgrps2[n].Play(1);
				}
				break;
			case Character_CardSelect.ListMode.LM_BOOSTERDECK:
				SetGUIAtSelected(false);
				break;
			case Character_CardSelect.ListMode.LM_DEPOTIN:
				SetGUIAtSelected(false);
				break;
			}
			return;
		}
		m_lockButton.spriteName = "lock_mode";
		if (!isReturn)
		{
			TweenCtrl[] array = tgrps;
			foreach (TweenCtrl tgrp2 in array)
			{
				tgrp2.Play(3);
			}
		}
		else
		{
			TweenCtrl[] array = tgrps;
			foreach (TweenCtrl tgrp in array)
			{
				tgrp.Play(0);
			}
		}
		switch (s_ListMode)
		{
		case Character_CardSelect.ListMode.LM_NORMAL:
		case Character_CardSelect.ListMode.LM_FROMCHARALIST:
			SetGUIAtSelected(checkIndex != -1);
			break;
		case Character_CardSelect.ListMode.LM_MASTER:
		case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
			SetGUIAtSelected(checkIndex != -1);
			m_cardPowUpGUI.m_masterset.isEnabled = m_cardPowUpGUI.selectPersonaIDIndex != -1;
			tgrps2 = m_cardPowUpGUI.m_lockIcon.GetComponentsInChildren<TweenCtrl>();
			if (!isReturn)
			{
				TweenCtrl[] array = tgrps2;
				foreach (TweenCtrl tgrp3 in array)
				{
					tgrp3.Play(3);
				}
			}
			else
			{
				TweenCtrl[] array = tgrps2;
				foreach (TweenCtrl tgrp in array)
				{
					tgrp.Play(0);
				}
			}
			return;
		case Character_CardSelect.ListMode.LM_MATERIAL:
			SetGUIAtSelected(selectCount > 0);
			m_cardcounter.gameObject.SetActive(true);
			if (selectCount > 0 || m_isSelectMaterialPointCard != 0)
			{
				m_cardPowUpGUI.m_execut.isEnabled = true;
			}
			break;
		case Character_CardSelect.ListMode.LM_SALE:
		case Character_CardSelect.ListMode.LM_EXCHANGE:
			SetGUIAtSelected(selectCount > 0);
			m_cardcounter.gameObject.SetActive(true);
			if (m_cardSale.selectCount > 0)
			{
				m_cardSale.m_execut.isEnabled = true;
				m_cardSale.m_exchage.isEnabled = true;
			}
			tgrps2 = m_cardSale.m_lockIcon.GetComponentsInChildren<TweenCtrl>();
			if (!isReturn)
			{
				TweenCtrl[] array = tgrps2;
				foreach (TweenCtrl tgrp4 in array)
				{
					tgrp4.Play(3);
				}
			}
			else
			{
				TweenCtrl[] array = tgrps2;
				foreach (TweenCtrl tgrp in array)
				{
					tgrp.Play(0);
				}
			}
			break;
		case Character_CardSelect.ListMode.LM_BOOSTERDECK:
			SetGUIAtSelected(true);
			break;
		case Character_CardSelect.ListMode.LM_DEPOTIN:
			SetGUIAtSelected(selectCount > 0);
			break;
		}
	}

	/// <summary>
	/// Leaving lock mode in master, sale, exchange, depot-in and property modes first uploads the
	/// locks and switches the GUI in the upload callback; every other case switches at once.
	/// </summary>
	public void OnClickLockMode()
	{
		if (isProc || isOpenCardSort)
		{
			return;
		}
		m_isLockMode = !m_isLockMode;
		if (!m_isLockMode)
		{
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_MASTER:
			case Character_CardSelect.ListMode.LM_SALE:
			case Character_CardSelect.ListMode.LM_EXCHANGE:
			case Character_CardSelect.ListMode.LM_DEPOTIN:
			case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
				TeamInfo.s_inst.TeamInfoLockUpload(!m_isLockMode, delegate
				{
					changeLockModeGUI(m_isLockMode);
				});
				return;
			}
		}
		changeLockModeGUI(m_isLockMode);
	}

	public void returnPowUp()
	{
		m_skillRoot = m_skillRootGO.GetComponent<skill_root>();
	}

	/// <summary>
	/// Leaves the screen. Collection modes hand over to Card_Collection through returnDestroy.
	/// Otherwise locks are uploaded, and the callback turns cameras off, parks the GUI, shows the
	/// hidden objects again and notifies the caller by mode. m_isLockMode is cleared after the
	/// upload starts, and the upload receives the value from before that.
	/// </summary>
	public void returnFromCardSelect(bool isOK)
	{
		checkIndex = -1;
		checkIndex1st = -1;
		oldCheckIdx = -1;
		if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION || s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD)
		{
			returnDestroy(mCardCollectionScr.gameObject);
			return;
		}
		changeLockModeGUI(false, true);
		TeamInfo.s_inst.TeamInfoLockUpload(!m_isLockMode, delegate
		{
			NGUICam.enabled = false;
			tutoCam.enabled = false;
			tutoCam.depth = -1f;
			m_GUIRoot.transform.localPosition = new Vector3(2000f, 0f, 0f);
			m_hideStatus.SetActive(true);
			GameObject[] hideGameObjects = m_hideGameObjects;
			foreach (GameObject hideGameObject in hideGameObjects)
			{
				hideGameObject.SetActive(true);
			}
			GameObject missonObject = null;
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_NORMAL:
			case Character_CardSelect.ListMode.LM_FROMCHARALIST:
				missonObject = GameObject.Find("Mission_SupportSelectSub");
				if (missonObject != null)
				{
					if (isOK)
					{
						missonObject.SendMessage("ReturnFromCardSelectOK");
					}
					else
					{
						missonObject.SendMessage("ReturnFromCardSelectNO");
					}
				}
				break;
			case Character_CardSelect.ListMode.LM_BOOSTERDECK:
				// A confirmed booster choice is reported by OnClickOK, so only a cancel result is
				// sent from here.
				if (!isOK)
				{
					missonObject = GameObject.Find("Character_CharaDetail2");
					if (missonObject != null)
					{
						Character_CharaDetail2.BoosterCardSelectResult cd2result = new Character_CharaDetail2.BoosterCardSelectResult();
						cd2result.m_cancel = true;
						missonObject.SendMessage("ReturnFromBoosterCardSelect", cd2result);
					}
				}
				break;
			case Character_CardSelect.ListMode.LM_DEPOTIN:
			case Character_CardSelect.ListMode.LM_DEPOTOUT:
				SceneLoader.s_inst.GoCharacterDepot_Top(Character_Top.s_returnSceneName);
				break;
			}
		});
		m_isLockMode = false;
	}

	/// <summary>
	/// Shortcut version of returnFromCardSelect: depot modes reload the Character_TopDumy scene in
	/// return-by-shortcut mode, and other modes send ReturnFromCardSelectSC to whichever known
	/// caller objects exist.
	/// </summary>
	public void returnFromCardSelectSC()
	{
		if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION || s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD)
		{
			mCardCollectionScr.bShortCut = true;
			returnDestroy(mCardCollectionScr.gameObject);
			return;
		}
		changeLockModeGUI(false, true);
		TeamInfo.s_inst.TeamInfoLockUpload(!m_isLockMode, delegate
		{
			NGUICam.enabled = false;
			tutoCam.enabled = false;
			tutoCam.depth = -1f;
			m_GUIRoot.transform.localPosition = new Vector3(2000f, 0f, 0f);
			GameObject missonObject = null;
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_DEPOTIN:
			case Character_CardSelect.ListMode.LM_DEPOTINSELECTEDONLY:
			case Character_CardSelect.ListMode.LM_DEPOTOUT:
			case Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY:
				Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_RETURN_SC;
				SceneManager.LoadScene("Character_TopDumy");
				break;
			default:
				missonObject = GameObject.Find("CharacterCardPowUpGUI");
				if (missonObject != null)
				{
					missonObject.SendMessage("ReturnFromCardSelectSC");
				}
				missonObject = GameObject.Find("CharacterCardSale");
				if (missonObject != null)
				{
					missonObject.SendMessage("ReturnFromCardSelectSC");
				}
				missonObject = GameObject.Find("Character_CharaDetail2");
				if (missonObject != null)
				{
					missonObject.SendMessage("ReturnFromCardSelectSC");
				}
				else
				{
					missonObject = GameObject.Find("Mission_SupportSelectSub");
					if (missonObject != null)
					{
						missonObject.SendMessage("ReturnFromCardSelectSC");
					}
				}
				break;
			}
		});
		m_isLockMode = false;
	}

	/// <summary>
	/// Depot modes start their confirmation coroutines with isProc set. Other modes write the
	/// result inside the fade-out callback: deck modes put the checked card into the member's
	/// MemberCards[0] and move the default card, and booster mode builds a BoosterDeck.Persona,
	/// empty when nothing is checked, and reports it to Character_CharaDetail2.
	/// </summary>
	public void OnClickOK()
	{
		if (isProc || isOpenCardSort)
		{
			return;
		}
		isCardUpdateOK = false;
		switch (s_ListMode)
		{
		case Character_CardSelect.ListMode.LM_DEPOTIN:
			isProc = true;
			m_fadeMask.SetActive(true);
			StartCoroutine(_selectedDepotInDisplay());
			break;
		case Character_CardSelect.ListMode.LM_DEPOTOUT:
			isProc = true;
			m_fadeMask.SetActive(true);
			StartCoroutine(_selectedDepotOutDisplay());
			break;
		default:
			SceneLoader.s_inst.SetFadeCallBack(delegate
			{
				switch (s_ListMode)
				{
				case Character_CardSelect.ListMode.LM_NORMAL:
					if (checkIndex > -1)
					{
						int teamMNo2 = PlayerPrefs.GetInt("SelectCharaIndex");
						TeamInfo.MemberCards MemberCard = TeamInfo.s_inst.m_MemberCardList[checkIndex];
						TeamInfo.TeamMembers TeamMember = TeamInfo.s_inst.m_TeamMembers[teamMNo2];
						TeamMember.MemberCards[0].ID = MemberCard.ID;
						TeamMember.MemberCards[0].index = MemberCard.No;
						// Every member whose defID equals the old default is switched to the new
						// card, so two members sharing card A both move to card B.
						string defID = TeamMember.defID;
						for (int i = 0; i < TeamInfo.s_inst.m_TeamMembers.Count; i++)
						{
							if (TeamInfo.s_inst.m_TeamMembers[i].defID == defID)
							{
								TeamInfo.s_inst.m_TeamMembers[i].defID = MemberCard.ID;
								TeamInfo.s_inst.m_TeamMembers[i].defIndex = MemberCard.No;
							}
						}
					}
					Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_DECK_LATER;
					// In a tutorial the step is saved and Mission_SupportSelect is loaded directly
					// instead of returning.
					if (tutoProg == null)
					{
						returnFromCardSelect(true);
						break;
					}
					Tutorial.SaveAndCheckNext(delegate
					{
						PlayerPrefs.DeleteKey("SupportSelectScroll");
						SceneManager.LoadScene("Mission_SupportSelect");
					});
					break;
				case Character_CardSelect.ListMode.LM_FROMCHARALIST:
					if (checkIndex > -1)
					{
						int teamMNo = PlayerPrefs.GetInt("SelectCharaIndex2");
						TeamInfo.MemberCards MemberCard2 = TeamInfo.s_inst.m_MemberCardList[checkIndex];
						TeamInfo.TeamMembers TeamMember2 = TeamInfo.s_inst.m_TeamMembers[teamMNo];
						TeamMember2.MemberCards[0].ID = MemberCard2.ID;
						TeamMember2.MemberCards[0].index = MemberCard2.No;
						string defID2 = TeamMember2.defID;
						for (int j = 0; j < TeamInfo.s_inst.m_TeamMembers.Count; j++)
						{
							if (TeamInfo.s_inst.m_TeamMembers[j].defID == defID2)
							{
								TeamInfo.s_inst.m_TeamMembers[j].defID = MemberCard2.ID;
								TeamInfo.s_inst.m_TeamMembers[j].defIndex = MemberCard2.No;
							}
						}
					}
					Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_CHARALIST;
					returnFromCardSelect(true);
					break;
				case Character_CardSelect.ListMode.LM_BOOSTERDECK:
				{
					GameObject gameObject = GameObject.Find("Character_CharaDetail2");
					if (gameObject != null && m_boosterParam != null)
					{
						Character_CharaDetail2.BoosterCardSelectResult boosterCardSelectResult = new Character_CharaDetail2.BoosterCardSelectResult();
						if (checkIndex > -1)
						{
							int teamMemberIndex = m_boosterParam.m_teamMemberIndex;
							TeamInfo.MemberCards MemberCard3 = TeamInfo.s_inst.m_MemberCardList[checkIndex];
							TeamInfo.TeamMembers TeamMember3 = TeamInfo.s_inst.m_TeamMembers[teamMemberIndex];
							BoosterDeck.Persona param = new BoosterDeck.Persona();
							param.m_persona_id = MemberCard3.ID;
							param.m_mst_persona_id = MemberCard3.m_pi.m_id;
							param.m_exp = MemberCard3.Exp;
							param.m_spd_exp = MemberCard3.SpedExp;
							param.m_skill_exp = MemberCard3.SkilExp;
							param.m_max_lv = MemberCard3.MaxLevel;
							param.m_position = m_boosterParam.m_position;
							BoosterDeck.SetPersona(TeamMember3.ID, param);
							boosterCardSelectResult.m_mst_chara_id = TeamMember3.ID;
							boosterCardSelectResult.m_position = m_boosterParam.m_position;
							boosterCardSelectResult.m_persona_id = MemberCard3.ID;
						}
						else
						{
							int teamMemberIndex2 = m_boosterParam.m_teamMemberIndex;
							TeamInfo.TeamMembers TeamMember4 = TeamInfo.s_inst.m_TeamMembers[teamMemberIndex2];
							BoosterDeck.Persona param2 = new BoosterDeck.Persona();
							param2.m_persona_id = string.Empty;
							param2.m_mst_persona_id = string.Empty;
							param2.m_exp = 0;
							param2.m_spd_exp = 0;
							param2.m_skill_exp = 0;
							param2.m_max_lv = 0;
							param2.m_position = m_boosterParam.m_position;
							BoosterDeck.SetPersona(TeamMember4.ID, param2);
							boosterCardSelectResult.m_mst_chara_id = TeamMember4.ID;
							boosterCardSelectResult.m_position = m_boosterParam.m_position;
							boosterCardSelectResult.m_persona_id = string.Empty;
						}
						gameObject.SendMessage("ReturnFromBoosterCardSelect", boosterCardSelectResult);
					}
					returnFromCardSelect(true);
					break;
				}
				}
				// The choice indices are cleared after the result is written, whatever the mode.
				checkIndex = -1;
				checkIndex1st = -1;
				oldCheckIdx = -1;
			});
			SceneLoader.s_inst.FadeOut();
			break;
		}
	}

	/// <summary>
	/// Switches to depot-out with no depot chosen, so initGUI opens the chooser.
	/// </summary>
	public void OnClickToDepot()
	{
		if (isProc || isOpenCardSort)
		{
			return;
		}
		isCardUpdateOK = false;
		SceneLoader.s_inst.SetFadeCallBack(delegate
		{
			mCardDepotManager.m_selectDepotNo = -1;
			s_ListMode = Character_CardSelect.ListMode.LM_DEPOTOUT;
			NGUCameraON(Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
		});
		SceneLoader.s_inst.FadeOut();
	}

	/// <summary>
	/// Runs only when a depot-out moved cards into the deck: resets deckCardCount and reloads deck
	/// JSON, booster data, personas and characters, with the same fatal error path as
	/// _init_EndPoints.
	/// </summary>
	private IEnumerator reconfigTeamInfo()
	{
		if (!mCardDepotManager.isDepotOutToDeck)
		{
			yield break;
		}
		mCardDepotManager.deckCardCount = -1;
		TeamInfo.s_inst.TeamInfoDelete();
		int st = 0;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(), delegate(int _st, string _txt)
		{
			st = _st;
			txt = _txt;
		}));
		if (st != 0)
		{
			yield return StartCoroutine(ErrDlg.OpenSAErr(st));
			SceneLoader.GoHomeWithLogin();
			StopAllCoroutines();
			yield break;
		}
		TeamInfo.jsontext = txt;
		BoosterDeck.SetData(TeamInfo.jsontext);
		TeamInfo.s_inst.TeamInfoInit();
		yield return StartCoroutine(TeamInfo.s_inst._init_personas());
		yield return StartCoroutine(TeamInfo.s_inst._init_charas());
		yield return true;
	}

	private IEnumerator _OnClickToDeck()
	{
		yield return StartCoroutine(reconfigTeamInfo());
		s_ListMode = Character_CardSelect.ListMode.LM_DEPOTIN;
		NGUCameraON(Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
		yield return true;
	}

	/// <summary>
	/// Clears the chooser rows, reloads team data if needed, then switches to depot-in.
	/// </summary>
	public void OnClickToDeck()
	{
		if (isProc || isOpenCardSort)
		{
			return;
		}
		isCardUpdateOK = false;
		SceneLoader.s_inst.SetFadeCallBack(delegate
		{
			m_windowListTitle.DestroyItems();
			StartCoroutine(_OnClickToDeck());
		});
		SceneLoader.s_inst.FadeOut();
	}

	/// <summary>
	/// Depot-in confirmation: white fade, saves the scroll position, switches to the selected-only
	/// list, waits for centring, fades back, shows the confirm panel and restarts its group-1
	/// tweens, leaving button tweens alone. isProc stays set until cancel or send finishes.
	/// </summary>
	private IEnumerator _selectedDepotInDisplay()
	{
		bool isDoen = false;
		fadeWhite(true, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		ListViewPositionPush();
		s_ListMode = Character_CardSelect.ListMode.LM_DEPOTINSELECTEDONLY;
		isCenterFinished = false;
		NGUCameraON(Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
		while (!isCenterFinished)
		{
			yield return null;
		}
		isDoen = false;
		fadeWhite(false, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		m_cationDepotIn.SetActive(true);
		// Waits a frame after activating the panel before touching its tweens.
		yield return false;
		m_fadeMask.SetActive(false);
		UITweener[] tws = null;
		tws = m_cationDepotIn.GetComponentsInChildren<UITweener>();
		UITweener[] array = tws;
		foreach (UITweener tw in array)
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
	/// Returns from confirmation to the depot-in list at the saved position under a black fade,
	/// then clears isProc.
	/// </summary>
	private IEnumerator _cancelDepotInDisplay()
	{
		bool isDoen = false;
		fadeBrack(true, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		_isListViewPosition = true;
		s_ListMode = Character_CardSelect.ListMode.LM_DEPOTIN;
		isCenterFinished = false;
		NGUCameraON(Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
		while (!isCenterFinished)
		{
			yield return null;
		}
		isDoen = false;
		fadeBrack(false, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		isProc = false;
		m_fadeMask.SetActive(false);
		yield return true;
	}

	public void OnClickDepotInCancel()
	{
		isCardUpdateOK = false;
		m_fadeMask.SetActive(true);
		m_cationDepotIn.SetActive(false);
		StartCoroutine(_cancelDepotInDisplay());
	}

	/// <summary>
	/// Asks for a target depot through the chooser, returning to the list on cancel or when none
	/// exist, moves the chosen cards with DepotIn, rebuilds depot-in and shows the result. On
	/// success the list starts from the beginning, on failure it keeps the saved position, and
	/// isProc stays set until the dialog is closed.
	/// </summary>
	private IEnumerator _SendDepotInData()
	{
		bool isDoen = false;
		fadeBrack(true, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		depotbase_root itemc = null;
		windowListTitleOpenStatus = -1;
		m_windowListTitle.gameObject.SetActive(true);
		InitDepotListDialog(delegate(int depotCount)
		{
			if (depotCount > 0)
			{
				windowListTitleOpenStatus = 0;
				m_windowListTitle.m_selectItem = null;
				m_windowListTitle.m_isSelectted = false;
				m_windowListTitle.DisplayOn(delegate(int m)
				{
					windowListTitleOpenStatus = m;
				});
			}
			else
			{
				windowListTitleOpenStatus = 3;
			}
		});
		while (windowListTitleOpenStatus == -1)
		{
			yield return null;
		}
		if (windowListTitleOpenStatus != 3)
		{
			while (!m_windowListTitle.m_isSelectted)
			{
				yield return null;
			}
			if (m_windowListTitle.m_selectItem == null)
			{
				m_windowListTitle.DisplayOff(delegate
				{
					m_windowListTitle.DestroyItems();
				});
				StartCoroutine(_cancelDepotInDisplay());
				yield break;
			}
			itemc = m_windowListTitle.m_selectItem.GetComponent<depotbase_root>();
		}
		else
		{
			StartCoroutine(_cancelDepotInDisplay());
			yield break;
		}
		m_windowListTitle.DisplayOff(delegate
		{
			m_windowListTitle.DestroyItems();
		});
		yield return StartCoroutine(mCardDepotManager.DepotIn(itemc.m_index, m_skillRoot.m_id));
		// After a successful DepotIn that reports a checkIDIndex, the skill panel is emptied.
		if (mCardDepotManager.depotEndPointsStaturs == 0 && mCardDepotManager.checkIDIndex != -1)
		{
			SkilInfoSet(null);
		}
		_isListViewPosition = mCardDepotManager.depotEndPointsStaturs != 0;
		s_ListMode = Character_CardSelect.ListMode.LM_DEPOTIN;
		isCenterFinished = false;
		NGUCameraON(Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
		while (!isCenterFinished)
		{
			yield return null;
		}
		isDoen = false;
		fadeBrack(false, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		m_fadeMask.SetActive(false);
		string dlgstring = null;
		// Status 0 builds the message from depotMoveNo and depotMoveCount, -1 uses a fixed
		// message, and any other status leaves dlgstring null.
		if (mCardDepotManager.depotEndPointsStaturs == 0)
		{
			dlgstring = "倉庫" + mCardDepotManager.depotMoveNo + "にカードを\n" + mCardDepotManager.depotMoveCount + "枚入庫しました。";
		}
		else if (mCardDepotManager.depotEndPointsStaturs == -1)
		{
			dlgstring = "倉庫の空きが不足しています。";
		}
		MsgDlg.Open(MsgDlgCore.WindowSize.M, dlgstring, "ＯＫ", delegate
		{
			MsgDlg.CloseBg();
			isProc = false;
		}, false, false);
		MsgDlg.OpenBg();
		yield return true;
	}

	public void OnClickDepotIn()
	{
		isCardUpdateOK = false;
		m_fadeMask.SetActive(true);
		m_cationDepotIn.SetActive(false);
		StartCoroutine(_SendDepotInData());
	}

	/// <summary>
	/// Depot-out confirmation, the same sequence as _selectedDepotInDisplay but with the
	/// selected-only depot list and the depot-out panel.
	/// </summary>
	private IEnumerator _selectedDepotOutDisplay()
	{
		bool isDoen = false;
		fadeWhite(true, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		ListViewPositionPush();
		s_ListMode = Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY;
		isCenterFinished = false;
		NGUCameraON(Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
		while (!isCenterFinished)
		{
			yield return null;
		}
		isDoen = false;
		fadeWhite(false, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		m_cationDepotOut.SetActive(true);
		yield return false;
		UITweener[] tws = null;
		m_fadeMask.SetActive(false);
		tws = m_cationDepotOut.GetComponentsInChildren<UITweener>();
		UITweener[] array = tws;
		foreach (UITweener tw in array)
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
	/// Returns from confirmation to the depot-out list at the saved position, then clears isProc.
	/// </summary>
	private IEnumerator _cancelDepotOutDisplay()
	{
		bool isDoen = false;
		fadeBrack(true, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		_isListViewPosition = true;
		s_ListMode = Character_CardSelect.ListMode.LM_DEPOTOUT;
		isCenterFinished = false;
		NGUCameraON(Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
		while (!isCenterFinished)
		{
			yield return null;
		}
		isDoen = false;
		fadeBrack(false, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		isProc = false;
		m_fadeMask.SetActive(false);
		yield return true;
	}

	public void OnClickDepotOutCancel()
	{
		isCardUpdateOK = false;
		m_fadeMask.SetActive(true);
		m_cationDepotOut.SetActive(false);
		StartCoroutine(_cancelDepotOutDisplay());
	}

	/// <summary>
	/// Withdraws the chosen cards from the current depot with DepotOut, passing the skill panel's
	/// index, rebuilds depot-out and shows the result dialog; isProc is cleared when the dialog
	/// closes.
	/// </summary>
	private IEnumerator _SendDepotOutData()
	{
		bool isDoen = false;
		fadeBrack(true, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		m_windowListTitle.DestroyItems();
		yield return StartCoroutine(mCardDepotManager.DepotOut(m_skillRoot.m_index));
		if (mCardDepotManager.depotEndPointsStaturs == 0 && mCardDepotManager.checkIDIndex != -1)
		{
			SkilInfoSet(null);
		}
		_isListViewPosition = mCardDepotManager.depotEndPointsStaturs != 0;
		s_ListMode = Character_CardSelect.ListMode.LM_DEPOTOUT;
		isCenterFinished = false;
		NGUCameraON(Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
		while (!isCenterFinished)
		{
			yield return null;
		}
		isDoen = false;
		fadeBrack(false, delegate
		{
			isDoen = true;
		});
		while (!isDoen)
		{
			yield return null;
		}
		m_fadeMask.SetActive(false);
		string dlgstring = null;
		if (mCardDepotManager.depotEndPointsStaturs == 0)
		{
			dlgstring = "倉庫" + mCardDepotManager.depotMoveNo + "からカードを\n" + mCardDepotManager.depotMoveCount + "枚出庫しました。";
		}
		else if (mCardDepotManager.depotEndPointsStaturs == -1)
		{
			dlgstring = "カード所持枠の空きが不足しています。";
		}
		MsgDlg.Open(MsgDlgCore.WindowSize.M, dlgstring, "ＯＫ", delegate
		{
			MsgDlg.CloseBg();
			isProc = false;
		}, false, false);
		MsgDlg.OpenBg();
		yield return true;
	}

	public void OnClickDepotOut()
	{
		isCardUpdateOK = false;
		m_fadeMask.SetActive(true);
		m_cationDepotOut.SetActive(false);
		StartCoroutine(_SendDepotOutData());
	}

	/// <summary>
	/// Waits for the chooser to tear down, clears the depot choice and refreshes, which makes
	/// initGUI reopen the chooser.
	/// </summary>
	private IEnumerator _ReturnDepotOutSelect()
	{
		m_windowListTitle.DestroyItems();
		while (m_windowListTitle.isInit())
		{
			yield return false;
		}
		mCardDepotManager.m_selectDepotNo = -1;
		NGUCameraON(Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
		yield return true;
	}

	/// <summary>
	/// Closes the chooser, waits for teardown, reloads team data when cards went into the deck,
	/// then leaves with isOK.
	/// </summary>
	private IEnumerator _ReturnDepotOut(bool isOK)
	{
		m_windowListTitle.gameObject.SetActive(true);
		m_windowListTitle.DisplayOff(delegate
		{
			m_windowListTitle.DestroyItems();
		});
		while (m_windowListTitle.isInit())
		{
			yield return false;
		}
		yield return StartCoroutine(reconfigTeamInfo());
		mCardDepotManager.m_selectDepotNo = -1;
		returnFromCardSelect(isOK);
		yield return true;
	}

	/// <summary>
	/// Waits for the LM_RESET copy to finish, destroys the card detail object if present, then
	/// sends returnPage with this object to go.
	/// </summary>
	public IEnumerator returnDestroyProc(GameObject go)
	{
		while (isPreLoadStart)
		{
			yield return null;
		}
		if (Character_CardDetail.SelectIDInfo.inst != null)
		{
			Object.Destroy(Character_CardDetail.SelectIDInfo.inst.gameObject);
		}
		go.SendMessage("returnPage", base.gameObject);
	}

	public void returnDestroy(GameObject go)
	{
		isPreLoadStop = true;
		StartCoroutine(returnDestroyProc(go));
	}

	/// <summary>
	/// Back button. It is ignored while the GUI is off-screen and while the card detail, a message
	/// dialog, a sort or a transfer is open. In the fade callback it unloads CardFilter, clears the
	/// skill panel, restores unconfirmed choices and returns by mode; depot-out reloads team data
	/// first, and the selected-only depot lists do nothing more.
	/// </summary>
	public void OnClickReturn()
	{
		if (m_GUIRoot.transform.localPosition.x != 0f)
		{
			return;
		}
		if (Character_CardDetail.SelectIDInfo.inst.m_CardDetaiRoot.activeSelf)
		{
			return;
		}
		if (MsgDlg.IsBgOpening())
		{
			return;
		}
		if (isOpenCardSort)
		{
			return;
		}
		if (isProc)
		{
			return;
		}
		isCardUpdateOK = false;
		SceneLoader.s_inst.SetFadeCallBack(delegate
		{
			GameObject cfgo = GameObject.Find("CardFilter");
			if (cfgo != null)
			{
				SceneManager.UnloadScene("CardFilter");
			}
			SkilInfoSet(null);
			bool isOK = RestoreSelectedCards();
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_NORMAL:
				Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_DECK_LATER;
				break;
			case Character_CardSelect.ListMode.LM_FROMCHARALIST:
				Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_CHARALIST;
				break;
			case Character_CardSelect.ListMode.LM_DEPOTIN:
				m_windowListTitle.DestroyItems();
				mCardDepotManager.m_selectDepotNo = -1;
				break;
			case Character_CardSelect.ListMode.LM_DEPOTOUT:
				StartCoroutine(_ReturnDepotOut(isOK));
				return;
			case Character_CardSelect.ListMode.LM_DEPOTINSELECTEDONLY:
			case Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY:
				return;
			}
			returnFromCardSelect(isOK);
		});
		SceneLoader.s_inst.FadeOut();
	}

	/// <summary>
	/// Clears the skill panel, then fills it for mc. The level comes from SkilExp through
	/// GetLvInExp and shows as level, a slash and SkillLvMax. Text containing s_replaceMetaString
	/// goes to m_skil2 with it replaced by a line break, otherwise to m_skil. m_id and m_index are
	/// what DepotIn and DepotOut receive; a null mc or unknown skill leaves the panel empty.
	/// </summary>
	public void SkilInfoSet(TeamInfo.MemberCards mc, int index = -1)
	{
		m_skillRoot.m_lv.text = string.Empty;
		m_skillRoot.m_skil.text = string.Empty;
		m_skillRoot.m_icon.enabled = false;
		m_skillRoot.m_id = null;
		m_skillRoot.m_index = -1;
		if (mc != null)
		{
			SkillInfo s = null;
			s = SkillInfo.Find(mc.m_pi.m_skillId);
			if (s != null)
			{
				int iv = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp(mc.SkilExp, 1);
				m_skillRoot.m_lv.text = string.Empty + iv + "/" + PersonalityInfo.SkillLvMax;
				string str = PersonalityInfo.GetCardSkilFomatedText(mc.m_pi.m_skillId, iv);
				if (str.IndexOf(PersonalityInfo.s_replaceMetaString) != -1)
				{
					m_skillRoot.m_skil2.text = PersonalityInfo.GetCardSkilFomatedText(mc.m_pi.m_skillId, iv).Replace(PersonalityInfo.s_replaceMetaString, "\n");
					m_skillRoot.m_skil.text = string.Empty;
				}
				else
				{
					m_skillRoot.m_skil.text = PersonalityInfo.GetCardSkilFomatedText(mc.m_pi.m_skillId, iv);
					m_skillRoot.m_skil2.text = string.Empty;
				}
				m_skillRoot.m_icon.enabled = SkillInfo.Find(mc.m_pi.m_skillId).m_is_all_wave != 0;
				m_skillRoot.m_id = mc.ID;
				m_skillRoot.m_index = index;
			}
		}
	}

	/// <summary>
	/// Maps step n to a position spreading out from pageIdxC: after n++, even values go right by n
	/// / 2 and odd values left. With pageIdxC = 10, steps 0 to 4 give 10, 11, 9, 12, 8, and the 19
	/// steps used by callers cover 1 to 19.
	/// </summary>
	private int CnvLdIdx(int n)
	{
		n++;
		if ((n & 1) == 0)
		{
			return pageIdxC + (n >> 1);
		}
		return pageIdxC - (n >> 1);
	}

	/// <summary>
	/// Releases the texhdr entry only when a texture was applied, then has the cell drop its image.
	/// </summary>
	private void DestCardImageByGO(GameObject go)
	{
		if (!(go == null))
		{
			card_setting cs = go.GetComponentInChildren<card_setting>();
			if (cs != null)
			{
				if (cs.m_cardBase.m_base.mainTexture != null)
				{
					texhdr.Dest(cs.GetCardTexName());
				}
				cs.DestImage();
			}
		}
	}

	/// <summary>
	/// Redraws a cell's marks from the card's state for the current mode: greying, equip label and
	/// check mark, then lock icons, which point cards keep as they are. Collection cells get
	/// nothing here.
	/// </summary>
	private void SetCardDeco(card_setting cs)
	{
		if (!(cs != null))
		{
			return;
		}
		TeamInfo.MemberCards mc = null;
		if (s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION || s_ListMode == Character_CardSelect.ListMode.LM_COLLECTIONLOAD)
		{
			return;
		}
		mc = ((s_ListMode != Character_CardSelect.ListMode.LM_DEPOTOUT && s_ListMode != Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY) ? TeamInfo.s_inst.m_MemberCardList[cs.m_dataIndex] : mCardDepotManager.MakeTeamInfoMemberCards(cs.m_dataIndex));
		switch (s_ListMode)
		{
		case Character_CardSelect.ListMode.LM_NORMAL:
		case Character_CardSelect.ListMode.LM_FROMCHARALIST:
			if (mc.PowerUpIndex == -2)
			{
				cs.m_used.enabled = true;
				cs.m_cardBase.SetEquip(true, GetCardEquipPositionStr(mc));
			}
			else
			{
				cs.m_used.enabled = false;
				cs.m_cardBase.SetEquip(false, string.Empty);
			}
			if (oldCheckIdx == cs.m_dataIndex)
			{
				cs.m_checkbase.enabled = true;
				cs.m_check.enabled = true;
			}
			else
			{
				cs.m_checkbase.enabled = false;
				cs.m_check.enabled = false;
			}
			break;
		case Character_CardSelect.ListMode.LM_MASTER:
		case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
			cs.m_used.enabled = false;
			if (mc.PowerUpIndex == -2)
			{
				cs.m_cardBase.SetEquip(true, GetCardEquipPositionStr(mc));
			}
			else
			{
				cs.m_cardBase.SetEquip(false, string.Empty);
			}
			// Master and property modes match oldCheckIdx against mc.No; other single-choice modes
			// match cs.m_dataIndex.
			if (oldCheckIdx == mc.No)
			{
				cs.m_checkbase.enabled = true;
				cs.m_check.enabled = true;
			}
			else if (mc.PowerUpIndex > 0)
			{
				cs.m_used.enabled = true;
				cs.m_checkbase.enabled = true;
				cs.m_check.enabled = true;
			}
			else
			{
				cs.m_used.enabled = false;
				cs.m_checkbase.enabled = false;
				cs.m_check.enabled = false;
			}
			break;
		case Character_CardSelect.ListMode.LM_MATERIAL:
		case Character_CardSelect.ListMode.LM_SALE:
		case Character_CardSelect.ListMode.LM_EXCHANGE:
		case Character_CardSelect.ListMode.LM_DEPOTIN:
			if (mc.PowerUpIndex == -2)
			{
				cs.m_used.enabled = true;
				cs.m_cardBase.SetEquip(true, GetCardEquipPositionStr(mc));
			}
			else
			{
				// Greying follows the tap rules: with a point material only same-type point cards
				// stay active, and with normal cards chosen every point card is greyed.
				if (m_isSelectMaterialPointCard != 0)
				{
					if (mc.m_pi.m_personaType == m_isSelectMaterialPointCard && mc.m_pi.IsPointCard)
					{
						cs.m_used.enabled = false;
					}
					else
					{
						cs.m_used.enabled = true;
					}
				}
				else if (mc.m_pi.IsPointCard)
				{
					if (selectCount > 0)
					{
						cs.m_used.enabled = true;
					}
					else
					{
						cs.m_used.enabled = false;
					}
				}
				else
				{
					cs.m_used.enabled = false;
				}
				cs.m_cardBase.SetEquip(false, string.Empty);
			}
			if (mc.PowerUpIndex > 0)
			{
				cs.m_checkbase.enabled = true;
				cs.m_check.enabled = true;
			}
			else
			{
				cs.m_checkbase.enabled = false;
				cs.m_check.enabled = false;
			}
			break;
		case Character_CardSelect.ListMode.LM_BOOSTERDECK:
			if (m_boosterParam != null)
			{
				// In booster mode an in-use card is greyed unless it is in this exact slot of this
				// character; cards not in use keep the marks they already had.
				if (mc.PowerUpIndex == -2)
				{
					BoosterDeck.Chara chara = BoosterDeck.CheckEquiped(mc.ID);
					if (chara == null)
					{
						cs.m_used.enabled = true;
					}
					else if (m_boosterParam.m_mst_chara_id == chara.m_mst_chara_id)
					{
						if (chara.CheckEquipedPosition(mc.ID) == m_boosterParam.m_position)
						{
							cs.m_used.enabled = false;
						}
						else
						{
							cs.m_used.enabled = true;
						}
					}
					else
					{
						cs.m_used.enabled = true;
					}
					cs.m_cardBase.SetEquip(true, GetCardEquipPositionStr(mc));
				}
				if (oldCheckIdx == cs.m_dataIndex)
				{
					cs.m_checkbase.enabled = true;
					cs.m_check.enabled = true;
				}
				else
				{
					cs.m_checkbase.enabled = false;
					cs.m_check.enabled = false;
				}
			}
			break;
		case Character_CardSelect.ListMode.LM_DEPOTOUT:
			if (mCardDepotManager.lstAllDepotPersonas[cs.m_dataIndex].m_select > 0)
			{
				cs.m_checkbase.enabled = true;
				cs.m_check.enabled = true;
			}
			else
			{
				cs.m_checkbase.enabled = false;
				cs.m_check.enabled = false;
			}
			break;
		}
		// Lock icons follow isLock for normal cards in every mode that reaches this point.
		if (!mc.m_pi.IsPointCard)
		{
			if (mc.isLock)
			{
				cs.m_lockoff.enabled = false;
				cs.m_lockon.enabled = true;
			}
			else
			{
				cs.m_lockoff.enabled = true;
				cs.m_lockon.enabled = false;
			}
		}
	}

	/// <summary>
	/// Shortcuts are allowed only while the GUI is on-screen, outside tutorials, with no message
	/// dialog, sort or transfer open, and when checkSC_ex agrees if it is set.
	/// </summary>
	private bool CheckSC()
	{
		if (m_GUIRoot.transform.localPosition.x != 0f)
		{
			return false;
		}
		if (tutoProg != null)
		{
			return false;
		}
		if (MsgDlg.IsBgOpening())
		{
			return false;
		}
		if (isOpenCardSort)
		{
			return false;
		}
		if (isProc)
		{
			return false;
		}
		if (checkSC_ex == null)
		{
			return true;
		}
		return checkSC_ex();
	}

	/// <summary>
	/// Shortcut exit: the same unwinding as OnClickReturn, except that every depot mode clears the
	/// chooser and the exit goes through returnFromCardSelectSC.
	/// </summary>
	private void NotifySC()
	{
		isCardUpdateOK = false;
		SceneLoader.s_inst.SetFadeCallBack(delegate
		{
			SkilInfoSet(null);
			RestoreSelectedCards();
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_NORMAL:
				Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_DECK_LATER;
				break;
			case Character_CardSelect.ListMode.LM_FROMCHARALIST:
				Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_CHARALIST;
				break;
			case Character_CardSelect.ListMode.LM_DEPOTIN:
			case Character_CardSelect.ListMode.LM_DEPOTINSELECTEDONLY:
			case Character_CardSelect.ListMode.LM_DEPOTOUT:
			case Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY:
				m_windowListTitle.DestroyItems();
				mCardDepotManager.m_selectDepotNo = -1;
				break;
			}
			returnFromCardSelectSC();
			checkIndex = -1;
			checkIndex1st = -1;
			oldCheckIdx = -1;
		});
		SceneLoader.s_inst.FadeOut();
	}

	public void OnCloseCardDetailSC(GameObject go)
	{
		NotifySC();
	}

	public void OnReturnCardSortSC()
	{
		NotifySC();
	}

	/// <summary>
	/// Destroys every cell and releases its texture, then empties the cell map, the list and the
	/// No-to-position map; callers refill all three before Reposition.
	/// </summary>
	private void ClearDispCard()
	{
		foreach (KeyValuePair<int, GameObject> item in dicDispCards)
		{
			DestCardImageByGO(item.Value);
			Object.Destroy(item.Value);
		}
		dicDispCards.Clear();
		lstCards.Clear();
		dicMCIdx2LCIdx.Clear();
	}

	/// <summary>
	/// Builds the equip label: deck numbers (DeckNo + 1, without repeats, sorted) after the
	/// deck_str text, so DeckNo 2 and 0 give deck_str followed by " 1, 3". Otherwise it tries a
	/// booster slot label of short character name and position text, and otherwise falls back to
	/// the card's own character short name.
	/// </summary>
	private string GetCardEquipPositionStr(TeamInfo.MemberCards mc)
	{
		if (mc == null)
		{
			return string.Empty;
		}
		List<int> deckNumbers = new List<int>();
		for (int i = 0; i < TeamInfo.s_inst.m_TeamMembers.Count; i++)
		{
			TeamInfo.TeamMembers team = TeamInfo.s_inst.m_TeamMembers[i];
			if (team.MemberCards == null || team.MemberCards[0] == null)
			{
				continue;
			}
			TeamInfo.MemberCardsIndex teamMc = team.MemberCards[0];
			if (mc.ID == teamMc.ID)
			{
				int deckIndex = team.DeckNo + 1;
				if (!deckNumbers.Contains(deckIndex))
				{
					deckNumbers.Add(deckIndex);
				}
			}
		}
		deckNumbers.Sort();
		string r = string.Empty;
		if (deckNumbers.Count > 0)
		{
			r = LocalizationText.GetString("deck_str");
			for (int j = 0; j < deckNumbers.Count; j++)
			{
				if (j > 0)
				{
					r += ",";
				}
				r = r + " " + deckNumbers[j];
			}
		}
		else
		{
			BoosterDeck.Chara chara = BoosterDeck.CheckEquiped(mc.ID);
			if (chara != null)
			{
				string charaName = ParamWatcher.GetShortName(chara.m_mst_chara_id);
				string position = chara.CheckEquipedPosition(mc.ID);
				if (position == BoosterDeck.POS_COSTUME)
				{
					r = charaName + " " + LocalizationText.GetString("boost_deck_pos_costume");
				}
				else if (position == BoosterDeck.POS_HP1)
				{
					r = charaName + " " + LocalizationText.GetString("boost_deck_pos_hp1");
				}
				else if (position == BoosterDeck.POS_HP2)
				{
					r = charaName + " " + LocalizationText.GetString("boost_deck_pos_hp2");
				}
			}
		}
		if (string.IsNullOrEmpty(r))
		{
			r = ParamWatcher.GetShortName(mc.charaname);
		}
		return r;
	}

	/// <summary>
	/// Creates the cell for list position idx if it is missing, placed at idx * 162 + 532 and named
	/// after the card ID, or after the zero-padded position in a tutorial. It starts in the loading
	/// state; texture and marks arrive later from cardPostionCheck.
	/// </summary>
	private void SetDispCard(int idx)
	{
		if (dicDispCards.ContainsKey(idx))
		{
			return;
		}
		TeamInfo.MemberCards mc = lstCards[idx];
		GameObject go = (GameObject)Object.Instantiate(m_ListCellPrefab, Vector3.zero, Quaternion.identity);
		switch (s_ListMode)
		{
		case Character_CardSelect.ListMode.LM_NORMAL:
		case Character_CardSelect.ListMode.LM_FROMCHARALIST:
			if (tutoProg != null)
			{
				// Seventeen-digit name, so position 3 becomes 00000000000000003; RenameObject
				// below is given the same name.
				go.name = string.Empty + idx.ToString("00000000000000000");
			}
			else
			{
				go.name = mc.ID;
			}
			break;
		default:
			go.name = mc.ID;
			break;
		}
		go.transform.parent = m_ListGrid.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = new Vector3(cellWidth * idx + touchBoxMargin, 0f, 0f);
		card_setting others = (card_setting)go.GetComponent(typeof(card_setting));
		if (others != null)
		{
			others.Init(mc.No);
			others.m_top = m_top;
			others.EventTerget = base.gameObject;
			others.m_root.SetActive(false);
			switch (s_ListMode)
			{
			case Character_CardSelect.ListMode.LM_NORMAL:
			case Character_CardSelect.ListMode.LM_FROMCHARALIST:
				if (tutoProg != null)
				{
					others.isOn = true;
					others.RenameObject(go.name);
				}
				break;
			case Character_CardSelect.ListMode.LM_BOOSTERDECK:
				if (m_boosterParam != null)
				{
					// A booster cell starts checked only when it is oldCheckIdx and BoosterDeck
					// places it in the requested slot.
					if (oldCheckIdx == others.m_dataIndex && BoosterDeck.CheckEquipedPosition(m_boosterParam.m_mst_chara_id, mc.ID) == m_boosterParam.m_position)
					{
						others.m_checkbase.enabled = true;
						others.m_check.enabled = true;
					}
					else
					{
						others.m_checkbase.enabled = false;
						others.m_check.enabled = false;
					}
				}
				break;
			}
			others.SetLoading();
		}
		dicDispCards.Add(idx, go);
	}

	/// <summary>
	/// Window cleanup never destroys the first or last position, so the ends of the strip keep
	/// their cells until ClearDispCard.
	/// </summary>
	private void DelDispCard(int idx)
	{
		if (idx == 0 || idx == lstCards.Count - 1)
		{
			return;
		}
		GameObject go;
		if (dicDispCards.TryGetValue(idx, out go))
		{
			DestCardImageByGO(go);
			Object.Destroy(go);
			dicDispCards.Remove(idx);
		}
	}

	/// <summary>
	/// Sizes the touch box to the list and centres the view: on newSelectIdx when set, on the saved
	/// _pageIdxC once when requested, or on the start, past leading point cards in master and
	/// material. Resetting the page indices makes the next cardPostionCheck rebuild its window.
	/// </summary>
	private void Reposition()
	{
		UIWidget uiw = touchBox.GetComponent<UIWidget>();
		if (lstCards.Count == 0)
		{
			scrollRoot.SetActive(false);
			// With nothing to centre on, the centring callback is called directly so loading still
			// finishes.
			OnFinishedMemberImageDownloadKick();
		}
		else
		{
			scrollRoot.SetActive(true);
			// Width = (count - 1) * 162 + 2 * 532, so 5 cards give 648 + 1064 = 1712.
			uiw.width = (lstCards.Count - 1) * cellWidth + (touchBoxMargin << 1);
			if (newSelectIdx != -1)
			{
				if (currSelectIdx != newSelectIdx)
				{
					currSelectIdx = newSelectIdx;
				}
				targetPoint.transform.localPosition = new Vector3(touchBoxMargin, 0f, 0f);
				int index;
				// newSelectIdx is a card number; when it is not in the filtered list the view
				// centres on the start.
				if (dicMCIdx2LCIdx.TryGetValue(currSelectIdx, out index))
				{
					targetPoint.transform.localPosition = new Vector3(index * cellWidth + touchBoxMargin, 0f, 0f);
				}
				mCenter.CenterOn(targetPoint.transform);
			}
			else if (!_isListViewPosition)
			{
				switch (s_ListMode)
				{
				case Character_CardSelect.ListMode.LM_MASTER:
				case Character_CardSelect.ListMode.LM_MATERIAL:
					if (CardSort.isPointCardTop() && m_isSelectMasterPointCard == PersonalityInfo.PersonaType.None)
					{
						if (displayNormalCardsCount > 0)
						{
							// Skips past CardFilter.s_refinementUpCount[s_refinementUpTypes]
							// cells, so a count of 4 centres on x = 4 * 162 + 532 = 1180.
							int cardnum2 = CardFilter.s_refinementUpCount[CardFilter.s_refinementUpTypes];
							targetPoint.transform.localPosition = new Vector3(cardnum2 * cellWidth + touchBoxMargin, 0f, 0f);
						}
						else
						{
							targetPoint.transform.localPosition = new Vector3(touchBoxMargin, 0f, 0f);
						}
					}
					else
					{
						targetPoint.transform.localPosition = new Vector3(touchBoxMargin, 0f, 0f);
					}
					break;
				case Character_CardSelect.ListMode.LM_PROPERTYSELECT:
					targetPoint.transform.localPosition = new Vector3(touchBoxMargin, 0f, 0f);
					break;
				default:
					targetPoint.transform.localPosition = new Vector3(touchBoxMargin, 0f, 0f);
					break;
				}
				mCenter.CenterOn(targetPoint.transform);
			}
			else
			{
				_isListViewPosition = false;
				targetPoint.transform.localPosition = new Vector3(_pageIdxC * cellWidth + touchBoxMargin, 0f, 0f);
				mCenter.CenterOn(targetPoint.transform);
			}
		}
		pageIdxL = -2;
		pageIdxR = -2;
		pageIdxC = -10;
	}

	/// <summary>
	/// Collection version of Reposition: sizes the touch box from Card_Collection's selected count
	/// and always centres on the first position.
	/// </summary>
	private void Reposition_CC()
	{
		UIWidget uiw = touchBox.GetComponent<UIWidget>();
		int num = mCardCollectionScr.SelCnt();
		if (num == 0)
		{
			scrollRoot.SetActive(false);
			OnFinishedMemberImageDownloadKick();
		}
		else
		{
			scrollRoot.SetActive(true);
			uiw.width = (num - 1) * cellWidth + (touchBoxMargin << 1);
			targetPoint.transform.localPosition = new Vector3(touchBoxMargin, 0f, 0f);
			mCenter.CenterOn(targetPoint.transform);
		}
		pageIdxL = -2;
		pageIdxR = -2;
		pageIdxC = -10;
	}

	/// <summary>
	/// Caches a chosen material's texture under its No. Repeated cards are ignored, and once 10
	/// textures are held further cards go to hsCheckedReserve without a texture, so the 11th pick
	/// is reserved.
	/// </summary>
	private void CheckedCashAdd(TeamInfo.MemberCards mc)
	{
		if (dicCheckedTex.ContainsKey(mc.No) || hsCheckedReserve.Contains(mc.No))
		{
			return;
		}
		if (dicCheckedTex.Count >= 10)
		{
			hsCheckedReserve.Add(mc.No);
			return;
		}
		PersonalityInfo pi = mc.m_pi;
		string fn = string.Empty + pi.m_cardImageName + "_m";
		Texture2D t = texhdr.Get(fn);
		dicCheckedTex.Add(mc.No, t);
	}

	/// <summary>
	/// A reserved card is just dropped. A cached one releases its texture and promotes one reserved
	/// card: the first whose image texhdr already holds, or else the first reserved card with a
	/// null texture. Each loop breaks right after removing from hsCheckedReserve, so the enumerator
	/// is not advanced after the change.
	/// </summary>
	private void CheckedCashDel(TeamInfo.MemberCards mc)
	{
		if (hsCheckedReserve.Contains(mc.No))
		{
			hsCheckedReserve.Remove(mc.No);
			return;
		}
		Texture2D t;
		if (dicCheckedTex.TryGetValue(mc.No, out t))
		{
			if (texhdr != null && t != null)
			{
				texhdr.Dest(t.name);
			}
			dicCheckedTex.Remove(mc.No);
			if (hsCheckedReserve.Count != 0)
			{
				t = null;
				foreach (int j in hsCheckedReserve)
				{
					TeamInfo.MemberCards mmc = TeamInfo.s_inst.m_MemberCardList[j];
					PersonalityInfo pi = mmc.m_pi;
					string fn = string.Empty + pi.m_cardImageName + "_m";
					if (texhdr.Contains(fn))
					{
						t = texhdr.Get(fn);
						dicCheckedTex.Add(j, t);
						hsCheckedReserve.Remove(j);
						break;
					}
				}
				if (t == null)
				{
					foreach (int k in hsCheckedReserve)
					{
						dicCheckedTex.Add(k, t);
						hsCheckedReserve.Remove(k);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Releases every cached texture through texhdr and empties both the cache and the reserve.
	/// </summary>
	public void CheckedCashClear()
	{
		foreach (KeyValuePair<int, Texture2D> item in dicCheckedTex)
		{
			if (texhdr != null && item.Value != null)
			{
				texhdr.Dest(item.Value.name);
			}
		}
		dicCheckedTex.Clear();
		hsCheckedReserve.Clear();
	}

	/// <summary>
	/// Holds one master texture at a time: the previous one is released before the new one is taken
	/// from texhdr.
	/// </summary>
	private void PowerUpMasterSet(TeamInfo.MemberCards mc)
	{
		PowerUpMasterDel();
		PersonalityInfo pi = mc.m_pi;
		string fn = string.Empty + pi.m_cardImageName + "_m";
		Texture2D t = texhdr.Get(fn);
		cardPowerUpMasterTex = t;
	}

	private void PowerUpMasterDel()
	{
		if (cardPowerUpMasterTex != null)
		{
			texhdr.Dest(cardPowerUpMasterTex.name);
			cardPowerUpMasterTex = null;
		}
	}

	public void PowerUpMasterClear()
	{
		PowerUpMasterDel();
	}

	/// <summary>
	/// Hands a cached texture to act at once; otherwise waits for any running download, downloads
	/// fn, waits for its callback, reads the texture and calls Dest on fn before handing it to act.
	/// </summary>
	public IEnumerator LoadTex(string fn, Action<Texture2D> act)
	{
		Texture2D t = null;
		if (texhdr.Contains(fn))
		{
			t = texhdr.Get(fn);
		}
		else
		{
			while (texhdr.IsDL())
			{
				yield return 0;
			}
			bool flg = true;
			texhdr.DL(fn, delegate
			{
				flg = false;
			});
			while (flg)
			{
				yield return 0;
			}
			t = texhdr.Get(fn);
			texhdr.Dest(fn);
			texhdr.Dest(fn);
		}
		act(t);
	}

	/// <summary>
	/// Collection counterpart of cardPostionCheck: the same window arithmetic over
	/// Card_Collection's selected count, SetDispCard_CC for new cells and at most one texture per
	/// pass.
	/// </summary>
	public void cardPostionCheck_CC()
	{
		int numCard = mCardCollectionScr.SelCnt();
		Vector3 localPos = m_ListView.transform.localPosition;
		int startIdx = Mathf.CeilToInt((0f - (localPos.x + (float)touchBoxMargin) - (float)(touchBoxMargin + 81)) / (float)cellWidth);
		int endIdx = Mathf.FloorToInt((0f - (localPos.x + (float)touchBoxMargin) + (float)(touchBoxMargin + 81)) / (float)cellWidth);
		int tgtIdx = startIdx;
		int tgtx = startIdx * cellWidth + touchBoxMargin;
		float tgtdist = Mathf.Abs((float)tgtx + localPos.x);
		for (int i = pageIdxL; i <= pageIdxR; i++)
		{
			if (i >= 0)
			{
				if (i >= numCard)
				{
					break;
				}
				if (startIdx > i || i > endIdx)
				{
					DelDispCard(i);
				}
			}
		}
		for (int j = startIdx; j <= endIdx; j++, tgtx += cellWidth)
		{
			if (j >= 0)
			{
				if (j >= numCard)
				{
					break;
				}
				SetDispCard_CC(j);
				float dist = Mathf.Abs((float)tgtx + localPos.x);
				if (tgtdist > dist)
				{
					tgtIdx = j;
					tgtdist = dist;
				}
			}
		}
		pageIdxL = startIdx;
		pageIdxR = endIdx;
		if (pageIdxC != tgtIdx)
		{
			pageIdxC = tgtIdx;
		}
		if (texhdr.IsDL())
		{
			return;
		}
		for (int i = 0; i < 19; i++)
		{
			int cardNum = CnvLdIdx(i);
			if (0 > cardNum || cardNum >= mCardCollectionScr.SelCnt())
			{
				continue;
			}
			PersonalityInfo pi = mCardCollectionScr.GetPersonaInfo(cardNum);
			if (pi != null)
			{
				string fn = string.Empty + pi.m_cardImageName + "_m";
				if (!texhdr.Contains(fn))
				{
					texhdr.DL(fn, delegate
					{
					});
					texhdr.Dest(fn);
					break;
				}
				if (pageIdxL <= cardNum && cardNum <= pageIdxR)
				{
					GameObject go;
					if (!dicDispCards.TryGetValue(cardNum, out go))
					{
						break;
					}
					card_setting cs = go.GetComponentInChildren<card_setting>();
					if (cs.m_cardBase.m_base.mainTexture == null)
					{
						if (!cs.m_cardBase.started)
						{
							break;
						}
						Texture2D texData = texhdr.Get(fn);
						cs.SetTex(texData);
						SetCardDeco(cs);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates a collection cell at idx * 162 + 532, always named by its seventeen-digit position,
	/// and initialises it from Card_Collection's PersonalityInfo for that position.
	/// </summary>
	private void SetDispCard_CC(int idx)
	{
		if (dicDispCards.ContainsKey(idx))
		{
			return;
		}
		GameObject go = (GameObject)Object.Instantiate(m_ListCellPrefab, Vector3.zero, Quaternion.identity);
		go.name = string.Empty + idx.ToString("00000000000000000");
		go.transform.parent = m_ListGrid.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = new Vector3(cellWidth * idx + touchBoxMargin, 0f, 0f);
		card_setting others = (card_setting)go.GetComponent(typeof(card_setting));
		PersonalityInfo pi = mCardCollectionScr.GetPersonaInfo(idx);
		others.Init_CC(idx, pi);
		others.m_top = m_top;
		others.EventTerget = base.gameObject;
		others.m_root.SetActive(false);
		others.SetLoading();
		dicDispCards.Add(idx, go);
	}
}
