/*
 * Drives one list screen that runs in seven modes, picked through the static s_RankingMode before
 * the scene loads: player rankings, PVP opponent selection, two point-exchange lists, an
 * owned-item list with tabs, and an achievement list. Awake picks the mode's widgets and list
 * view, and Start waits for ADVStd and runs _init, which loads an asset and calls _resetSub.
 * _resetSub fetches JSON through _init_EndPoints into TeamInfo.jsontext, fills accountsArray and
 * the paging flags, and then initSub rebuilds the grid cells from accountsArray. Buttons change
 * the paging fields and call _resetSub again, guarded by the isLoading, isReturnOK, isInfoWebView,
 * isExchangeItem and isItemSelect flags. Leaving sets sname and isReturnOK, and Update switches
 * scene once the fade has ended.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using Boomlagoon.JSON;

// ランキング
public class Ranking : MonoBehaviour
{
	private bool isSLoading;

	/// <summary>
	/// When true, most click handlers and CheckSC return early; _init_EndPoints sets it when a PVP
	/// screen is re-entered with a deck, and the close handlers for panels and the web view clear
	/// it.
	/// </summary>
	public bool isItemSelect = false;

	public enum RankingMode
	{
		RM_RANKING = 0,
		RM_PVP,
		RM_PVP_SELECTED,
		RM_FLTEXCHANGE,
		RM_ITEMEXCHANGE,
		RM_ACHIEVEMENT,
		RM_ITEMLIST,
	};
	/// <summary>
	/// Static, so it survives scene loads; other screens, OnClickGoItemList and OnClickReturn set
	/// it before the Ranking scene loads, and Awake reads it to choose the layout. initSub turns
	/// RM_PVP_SELECTED into RM_PVP once the enemy-select scene has taken over.
	/// </summary>
	public static RankingMode s_RankingMode = RankingMode.RM_RANKING;
	/// <summary>
	/// Ranking id that RM_RANKING mode requests first; the current_mst_ranking_id in the reply then
	/// replaces it.
	/// </summary>
	public static string		s_RankingID = null;
	/// <summary>
	/// Scene name that OnClickReturn goes back to; the value "Ranking" means the item list was
	/// opened from this screen's item-exchange mode.
	/// </summary>
	public static string		s_RankingFrom = null;

	public enum ItemListTabType
	{
		ILT_All  = -1,
		ILT_None =  0,
		ILT_Item,     // アイテム
		ILT_Exp,      // 経験値
		ILT_Gift,    // プレゼント
		ILT_Other = 100,
	};
	/// <summary>
	/// Current item-list tab; _resetSub may switch it to the first non-empty tab among Item, Exp
	/// and Gift after a fetch, and the item filter in _resetSub reads it.
	/// </summary>
	public ItemListTabType m_type = ItemListTabType.ILT_All;

	/// <summary>
	/// Request parameters for the ranking endpoint; setSelectRankingsGUI overwrites mst_ranking_id
	/// from the displayed ranking before each fetch, and arrange is empty, "top" or "bottom" for
	/// paging.
	/// </summary>
	private string mst_ranking_id = string.Empty;
	private string arrange = string.Empty;
	/// <summary>
	/// Index into rankingsArray; it stays -1 until _init finds current_mst_ranking_id there, and
	/// while it is -1 both ranking arrows stay disabled.
	/// </summary>
	private int dsplayRankingIndex = -1;
	/// <summary>
	/// Rank of the player's own row on the current page, or -1 when that row is not on it; initSub
	/// sets it, and _resetSub skips centring when it is 1.
	/// </summary>
	private int mineRank = -1;
	/// <summary>
	/// user_id of the rows with the smallest and largest rank on the page, sent as target_user_id
	/// when the upper or lower paging cell is pressed.
	/// </summary>
	private int accountsHigherUserID = -1;
	private int accountsLowerUserID = -1;

	public string m_BGMDataStr;
	public string m_PVPBGMDataStr;

	[System.Serializable]
	public class TabGO
	{
		public GameObject root;
		public UISprite button;
		public int typecount = 0;
		public ItemListTabType tabtype;

		private TabGO() { }

		~TabGO()
		{
			root = null;
			button = null;
		}
	}
	public TabGO[] m_Tabs;

	public GameObject m_ListCellPrefab;

	public UILabel m_SelectCaracter1;
	public UILabel m_SelectCaracter2;
	

	private bool jump_top = false;
	private	int target_user_id = 0;
	/// <summary>
	/// Status of the last endpoint call, 0 on success; _init_EndPoints and exchangeItem set it, and
	/// each caller branches on it right after the call.
	/// </summary>
	private int endPointError = 0;

	// 表示オブジェクト
	public GameObject m_rankingObjs;
	public GameObject m_pvpObjs;
	public GameObject m_exchangeObjs;
	public GameObject m_exchangeExObjs;
	public GameObject m_achievementObjs;
	public GameObject m_rankingRootObjs;
	public GameObject m_itemexchangeRootObjs;
	public GameObject m_itemexchangeObj;
	public GameObject m_itemlistRootObjs;
	public GameObject m_itemlistObj;
	public UISprite m_title;

	// リストアイテムPrefab用
	public GameObject m_ListCellPrefabArticleT;
	public GameObject m_ListCellPrefabArticleN;
	public GameObject m_ListCellPrefabArticleP;
	public GameObject m_ListCellPrefabArticleE;
	public GameObject m_ListCellPrefabArticleIE;
	public GameObject m_ListCellPrefabArticleAchievement;
	public GameObject m_ListCellPrefabArticleAchievementDaily;
	public GameObject m_ListCellPrefabCaption;
	public GameObject m_ListCellPrefabUpper;
	public GameObject m_ListCellPrefabLower;

	// オブジェクト/リストは次の3つで動的生成（リストは特殊なので個別に用意）
	public UIScrollView m_ListView;
	public GameObject m_ListGrid;
	public UICenterOnChild m_UICenterOn;

	public UIScrollView m_ListView_IE;
	public GameObject m_ListGrid_IE;
	public UICenterOnChild m_UICenterOn_IE;
	public UIScrollView m_ListView_IL;
	public GameObject m_ListGrid_IL;
	public UICenterOnChild m_UICenterOn_IL;

	public UIScrollView m_ListView_AC;
	public GameObject m_ListGrid_AC;
	public UICenterOnChild m_UICenterOn_AC;

	// ランキング一覧
	public UILabel m_RankingTitle;
	// TOPトレナーへ戻る
	public UILabel m_GoTop;
	// 自分へ戻る
	public UILabel m_GoMine;
	/// <summary>
	/// True while the view follows the player's own area and the button offers a jump to the top;
	/// OnClickTop flips it, and while it is false initSub drops mineGO so no centring happens.
	/// </summary>
	private bool isTopOrMine = true;
	// ランキング前
	public UIButton m_SelectRankingsN;
	// ランキング次
	public UIButton m_SelectRankingsB;
	public UILabel m_DeckLevel;
	/// <summary>
	/// Parsed from the deck_lv text shown in PVP mode.
	/// </summary>
	public static int		s_DeckLevelNum;

	// ポイント交換
	public UILabel m_ExchangePoint;
	public UILabel m_ExchangeNameEx;
	public UILabel m_ExchangePointEx;
	public UILabel m_ExchangeScrispt;
	public GameObject m_windowMask;
	public GameObject m_windowExchange;
	public GameObject m_windowMaskTop;
	
	// 取得データ
	JSONArray rankingsArray = null;
	/// <summary>
	/// Whether to add the upper and lower paging cells; ranking mode reads them from the server,
	/// and the other paged modes derive them from m_ExchangeDispTopIndex.
	/// </summary>
	private bool isExistHigher;
	private bool isExistLower;

	GameObject mineGO = null;
	/// <summary>
	/// Rows that initSub turns into cells in every mode: ranking accounts, PVP opponents,
	/// privileges, filtered items, or the achievement rows built in Awake.
	/// </summary>
	JSONArray accountsArray = new JSONArray();

	private string myUserCode;

	/// <summary>
	/// BtnOpe handles bound in Start or by initSub; SetBtnActive toggles each non-null one while a
	/// rebuild runs.
	/// </summary>
	private BtnOpe boTop;
	private BtnOpe boN;
	private BtnOpe boB;
	private BtnOpe boUpper;
	private BtnOpe boLower;
	private BtnOpe boSort;

	/// <summary>
	/// Static so the PVP list's scroll offset survives leaving and re-entering the scene: scrPosOrg
	/// is the list position after a fresh load, SaveScrPos stores the current offset from it, and
	/// initSub moves the list back by that offset.
	/// </summary>
	public static Vector3 scrPosOrg;
	public static Vector3 scrPos;

	/// <summary>
	/// Page size of the paged modes; with 10 and 25 rows, pages start at 0, 10 and 20, and the last
	/// page shows rows 20 to 24.
	/// </summary>
	public int	m_ExchangeDispMax = 10;
	/// <summary>
	/// Index of the first row on the page; the paging cells move it by m_ExchangeDispMax.
	/// </summary>
	private int m_ExchangeDispTopIndex = 0;
	/// <summary>
	/// Achievement rows with an index below this use the daily prefab; Awake sets it to 1.
	/// </summary>
	private int m_DailyCnt = 0;

	public class excNeedItemInfo
	{
		public int count;
		public ItemInfo.Type type;

		public excNeedItemInfo() { }
	}
	/// <summary>
	/// Keyed by mst_item_id and built by _resetSub in the exchange modes from the privileges list.
	/// count is the player's stock, or 0 when the item is outside its time limit, and the exchange
	/// dialog reads it. Being static, it outlives the scene and is cleared in OnDestroy.
	/// </summary>
	public static Dictionary<string,excNeedItemInfo> excNeedItem = new Dictionary<string, excNeedItemInfo>();

	/// <summary>
	/// Cells waiting for a texture; Update walks the list with m_loadIdx, one entry at a time.
	/// </summary>
	private List<GameObject> lstItem = new List<GameObject>();
	private	int m_loadIdx = 0;
	public TexHolder texhdr = null;
	/// <summary>
	/// Prefab loaded from an asset bundle in _init and passed to each ranking cell's Init.
	/// </summary>
	public GameObject playerrank;
	private string ldReqId = null;

	public bool isLoading = false;
	private int instantiateCount = 0;
	private bool isFltMedal = false;
	/// <summary>
	/// Raw items from the last successful player-detail fetch, kept so tab switches and paging can
	/// rebuild without a new request.
	/// </summary>
	private JSONArray itemssArray = null;
	/// <summary>
	/// True until the first _resetSub; in ranking mode that first pass fades in instead of showing
	/// the loading icon, and in the paged modes it resets the page to 0.
	/// </summary>
	private bool is1st = true;
	/// <summary>
	/// Scratch list used to filter and sort items before they are copied into accountsArray.
	/// </summary>
	private List<JSONValue> _itemArray = new List<JSONValue>();

	/// <summary>
	/// Puts every tab into the disabled look with its collider off and its count at 0; Awake calls
	/// it for the item list before any counts exist.
	/// </summary>
	private void initTab()
	{
		for(int i = 0; i < m_Tabs.Length; ++i)
		{
			string tabname = m_Tabs[i].button.gameObject.name;
			m_Tabs[i].button.spriteName = tabname + "_disable";
			m_Tabs[i].button.GetComponent<Collider>().enabled = false;
			m_Tabs[i].typecount = 0;
		}
	}

	/// <summary>
	/// Returns false without change when the type is already selected, unless must is set.
	/// Otherwise the matching tab gets "_on" and becomes m_type. Each other tab shows "_off" and
	/// stays clickable if its typecount is positive, or "_disable" with its collider off if not. A
	/// type with no tab leaves m_type unchanged but still refreshes the other tabs.
	/// </summary>
	private bool SwitchTab(ItemListTabType type, bool must = false)
	{
		if(!must && m_type == type)
		{
			return false;
		}

		for(int i = 0; i < m_Tabs.Length; ++i)
		{
			string tabname = m_Tabs[i].button.gameObject.name;
			if(type == m_Tabs[i].tabtype)
			{
				m_Tabs[i].button.spriteName = tabname + "_on";
				m_Tabs[i].button.GetComponent<Collider>().enabled = true;
				m_type = m_Tabs[i].tabtype;
			}
			else
			{
				if(m_Tabs[i].typecount <= 0)
				{
					m_Tabs[i].button.spriteName = tabname + "_disable";
					m_Tabs[i].button.GetComponent<Collider>().enabled = false;
				}
				else
				{
					m_Tabs[i].button.spriteName = tabname + "_off";
					m_Tabs[i].button.GetComponent<Collider>().enabled = true;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Maps the pressed object to its tab by comparing it with root; an unknown object or an
	/// already selected tab returns false, so no rebuild follows.
	/// </summary>
	private bool SwitchTabByClick(GameObject go)
	{
		for(int i = 0; i < m_Tabs.Length; ++i)
		{
			if(m_Tabs[i].root == go)
			{
				return SwitchTab(m_Tabs[i].tabtype);
			}
		}
		return false;
	}

	/// <summary>
	/// Returns 0 when no tab has the type, so counts for a missing type land on the first tab.
	/// </summary>
	public int GetTabIndex(ItemListTabType tabNo)
	{
		for(int i = 0; i < m_Tabs.Length; i++)
		{
			if(m_Tabs[i].tabtype == tabNo)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// On a real tab change this goes back to the first page and rebuilds from cached items with
	/// isUpdate false, so no request is made.
	/// </summary>
	public void OnPressTab(GameObject go)
	{
		if (isReturnOK)
		{
			return;
		}

		if (isLoading)
		{
			return;
		}

        if (isLoading)
        {
            return;
        }

		if(SwitchTabByClick(go))
		{
			m_ExchangeDispTopIndex = 0;
			StartCoroutine(_resetSub(false));
		}
    }

	/// <summary>
	/// Runs the request for the current mode through EndPoints.ExCall as a nested coroutine, and
	/// the callback captures the status and the body. On success the body goes to
	/// TeamInfo.jsontext, and most modes also pass it to ParamWatcher.SetData; on failure jsontext
	/// becomes null. Callers must check endPointError before parsing jsontext.
	/// </summary>
	private IEnumerator _init_EndPoints()
	{
		switch(s_RankingMode)
		{
		case RankingMode.RM_RANKING:
			{
				int st = 0;
				string txt = string.Empty;
				System.Action<int, string> epact = (int _st, string _txt) =>
				{
					st = _st;
					txt = _txt;
				};
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.ranking(mst_ranking_id, jump_top, target_user_id, arrange), epact, true));
				endPointError = st;

				if (endPointError == 0)
				{
					TeamInfo.jsontext = txt;
					// target_user_id is cleared after a successful page request, so the next plain
					// refresh does not page again.
					target_user_id = 0;
				}
				else
				{
					TeamInfo.jsontext = null;
				}
			}
			break;

		case RankingMode.RM_PVP:
			// Clears the stored enemy deck before the opponents are listed again.
			Mission_SupportSelect2.s_EnemyDeckJson = null;
			// A null s_supportjsontext means a fresh visit, so the opponent list for
			// Mission_Top2.s_selectQuest is fetched. Otherwise the list saved before leaving (by
			// OnClickCP or NotifySC) is reused and only the deck is reloaded.
			if (TeamInfo.s_supportjsontext == null)
			{
				int st = 0;
				string txt = string.Empty;
				System.Action<int, string> epact = (int _st, string _txt) =>
				{
					st = _st;
					txt = _txt;
				};
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.opponent_list(Mission_Top2.s_selectQuest), epact, true));
				endPointError = st;

				if (endPointError == 0)
				{
					TeamInfo.jsontext = txt;
					ParamWatcher.SetData(TeamInfo.jsontext);
				}
				else
				{
					TeamInfo.jsontext = null;
				}
			}
			else
			{
				int st = 0;
				string txt = string.Empty;
				System.Action<int, string> epact = (int _st, string _txt) =>
				{
					st = _st;
					txt = _txt;
				};
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(), epact, true));
				endPointError = st;
				if (endPointError == 0)
				{
					// deck, decks and player from the deck reply replace the same keys in the
					// saved list; removing before adding keeps each key once.
					JSONObject djsonObj = JSONObject.Parse(txt);

					JSONObject sjsonObj = JSONObject.Parse(TeamInfo.s_supportjsontext);
					sjsonObj.Remove("deck");
					sjsonObj.Remove("decks");
					sjsonObj.Remove("player");
					sjsonObj.Add("deck",djsonObj["deck"]);
					sjsonObj.Add("decks",djsonObj["decks"]);
					sjsonObj.Add("player",djsonObj["player"]);

					TeamInfo.jsontext = sjsonObj.ToString();
					// In the second opponent-selection phase, isItemSelect blocks input while that
					// flow continues.
					if(ShortCutCtrl.missionPh == ShortCutCtrl.MissionPh.OpponentSel2)
					{
						isItemSelect = true;
					}
				}
				else
				{
					TeamInfo.jsontext = null;
				}
			}
            break;
		case RankingMode.RM_PVP_SELECTED:
			// Same merge as above; when no list is saved, no request is made, endPointError keeps
			// its previous value and only isItemSelect is set.
			if (TeamInfo.s_supportjsontext != null)
			{
				int st = 0;
				string txt = string.Empty;
				System.Action<int, string> epact = (int _st, string _txt) =>
				{
					st = _st;
					txt = _txt;
				};
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(), epact, true));
				endPointError = st;
				if (endPointError == 0)
				{
					JSONObject djsonObj = JSONObject.Parse(txt);

					JSONObject sjsonObj = JSONObject.Parse(TeamInfo.s_supportjsontext);
					sjsonObj.Remove("deck");
					sjsonObj.Remove("decks");
					sjsonObj.Remove("player");
					sjsonObj.Add("deck",djsonObj["deck"]);
					sjsonObj.Add("decks",djsonObj["decks"]);
					sjsonObj.Add("player",djsonObj["player"]);

					TeamInfo.jsontext = sjsonObj.ToString();
					isItemSelect = true;
				}
				else
				{
					TeamInfo.jsontext = null;
				}
			}
			else
			{
				isItemSelect = true;
			}
			break;
		case RankingMode.RM_FLTEXCHANGE:
			{
				int st = 0;
				string txt = string.Empty;
				System.Action<int, string> epact = (int _st, string _txt) =>
				{
					st = _st;
					txt = _txt;
				};
				// privilegelist with null lists the FLT exchange, and with "item" it lists the
				// item exchange.
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.privilegelist(null), epact, true));
				endPointError = st;

				if (endPointError == 0)
				{
					TeamInfo.jsontext = txt;
					ParamWatcher.SetData(TeamInfo.jsontext);
				}
				else
				{
					TeamInfo.jsontext = null;
				}
			}
			break;
		case RankingMode.RM_ITEMEXCHANGE:
			{
				int st = 0;
				string txt = string.Empty;
				System.Action<int, string> epact = (int _st, string _txt) =>
				{
					st = _st;
					txt = _txt;
				};
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.privilegelist("item"), epact, true));
				endPointError = st;

				if (endPointError == 0)
				{
					TeamInfo.jsontext = txt;
					ParamWatcher.SetData(TeamInfo.jsontext);
				}
				else
				{
					TeamInfo.jsontext = null;
				}
			}
			break;
		case RankingMode.RM_ITEMLIST:
			{
				int st = 0;
				string txt = string.Empty;
				// This callback sets the status and the text, so the error check below sees the
				// result of the call.
				System.Action<int, string> epact = (int _st, string _txt) =>
				{
					st = _st;
					txt = _txt;
				};
				// The items are later read from ParamWatcher.playerInfo rather than from this
				// text.
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.playerdetail(), epact, true));
				endPointError = st;
				if(endPointError == 0)
				{
					TeamInfo.jsontext = txt;
					ParamWatcher.SetData(TeamInfo.jsontext);
				}
				else
				{
					TeamInfo.jsontext = null;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Releases the web view, drops its references and clears the arrays and the static
	/// excNeedItem, then frees inactive draw calls and unused assets.
	/// </summary>
	void OnDestroy()
	{
		InfoWebView.release();

		m_ListCellPrefabArticleT = null;
		m_ListCellPrefabArticleN = null;
		m_ListCellPrefabArticleP = null;
		m_ListCellPrefabArticleE = null;
		m_ListCellPrefabArticleIE = null;
		m_ListCellPrefabArticleAchievement = null;
		m_ListCellPrefabArticleAchievementDaily = null;
		m_ListCellPrefabCaption = null;
		m_ListCellPrefabUpper = null;
		m_ListCellPrefabLower = null;

		m_ListView = null;
		m_ListGrid = null;
		m_UICenterOn = null;
		m_ListView_AC = null;
		m_ListGrid_AC = null;
		m_UICenterOn_AC = null;

		m_RankingTitle = null;
		m_GoTop = null;
		m_GoMine = null;
		m_SelectRankingsN = null;
		m_SelectRankingsB = null;
		m_DeckLevel = null;
		m_ExchangePoint = null;
		m_ExchangeNameEx = null;
		m_ExchangePointEx = null;
		m_ExchangeScrispt = null;
		m_windowMask = null;
		m_windowExchange = null;
		m_windowMaskTop = null;

		if (rankingsArray != null)
		{
			rankingsArray.Clear();
		}
		rankingsArray = null;

		if (accountsArray != null)
		{
			accountsArray.Clear();
		}
		accountsArray = null;

		mineGO = null;

		boTop = null;
		boN = null;
		boB = null;
		boUpper = null;
		boLower = null;
		boSort = null;

		m_title = null;

		m_rankingObjs = null;
		m_pvpObjs = null;
		m_exchangeObjs = null;
		m_exchangeExObjs = null;
		m_achievementObjs = null;
		m_rankingRootObjs = null;
		m_itemexchangeRootObjs = null;
		m_itemexchangeObj = null;
		m_itemlistRootObjs = null;
		lstItem.Clear();
		lstItem = null;
		excNeedItem.Clear();

		m_SelectCaracter1 = null;
		m_SelectCaracter2 = null;
		
		m_ListCellPrefab = null;
		if(itemssArray != null)
		{
			itemssArray.Clear();
		}
		itemssArray = null;
		playerrank = null;
		
		UIDrawCall.ReleaseInactive();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Rebuilds the grid: it removes the old cells, then adds an upper paging cell, a caption in
	/// ranking mode, one cell per row within the page and a lower paging cell, yielding after each
	/// cell. It then resets the scroll, finishes the loading screen for the mode, hands over to the
	/// enemy-select scene in the PVP modes, and clears isLoading. When _go is given, it is
	/// destroyed once the item list is shown.
	/// </summary>
	private System.Collections.IEnumerator initSub(GameObject _go = null)
	{
		mineGO = null;
		mineRank = -1;
		int rt = -1;
		int rb = -1;

		// Grid内のリストアイテムをすべて削除
		UIGridEx g = (UIGridEx)m_ListGrid.GetComponent(typeof(UIGridEx));
		// Destroy only takes effect at the end of the frame, so the yield below lets the old cells
		// go before new ones are parented.
		for(int i = 0, imax = g.gameObject.transform.childCount; i < imax; i++)
		{
			Destroy(g.gameObject.transform.GetChild(i).gameObject) ;
		}

		boUpper = null;
		boLower = null;
		yield return false;

		// 「前行き」オブジェクト挿入
		GameObject ItemCell = null;
		if(isExistHigher)
		{
			ItemCell = (GameObject)Instantiate(m_ListCellPrefabUpper, Vector3.zero, Quaternion.identity);
			// Cell names are 12 characters long and order as strings: "000000000000" comes before
			// the caption "000000000001", then the rows that start with 1, then the lower cell
			// "999999999999". OnclickUpperLowerRanking looks for runs of zeros or nines in the
			// pressed cell's name.
			ItemCell.name = "000000000000";
			ItemCell.transform.parent = m_ListGrid.transform;
			ItemCell.transform.localScale = Vector3.one;
			ItemCell.transform.localPosition = Vector3.zero;
			bottom_root bcomp = (bottom_root)ItemCell.GetComponent(typeof(bottom_root));
			if( bcomp != null)
			{
				bcomp.EventTerget = base.gameObject;
				if(s_RankingMode == RankingMode.RM_FLTEXCHANGE ||
				   s_RankingMode == RankingMode.RM_ITEMLIST  ||
				   s_RankingMode == RankingMode.RM_ITEMEXCHANGE  ||
				   s_RankingMode == RankingMode.RM_ACHIEVEMENT)
				{
					bcomp.m_text.text = "前へ";
				}
			}

			if(g != null)
			{
				g.repositionNow = true;
			}

			// Stored so SetBtnActive can lock this paging button during the next rebuild.
			boUpper = ItemCell.GetComponentInChildren<BtnOpe>();
		}

		// 管理情報アイテム挿入
		caption_root ccomp = null;
		switch(s_RankingMode)
		{
		case RankingMode.RM_RANKING:
			if(accountsArray.Length > 0)
			{
				ItemCell = (GameObject)Instantiate(m_ListCellPrefabCaption, Vector3.zero, Quaternion.identity);
				ItemCell.name = "000000000001";						// ★★★ ダミー -1になるとランキングのソートが合わない ★★★
				ItemCell.transform.parent = m_ListGrid.transform;
				ItemCell.transform.localScale = Vector3.one;
				ItemCell.transform.localPosition = Vector3.zero;
				ccomp = (caption_root)ItemCell.GetComponent(typeof(caption_root));

				if(g != null)
				{
					g.repositionNow = true;
				}
			}
			break;
		case RankingMode.RM_PVP:
			break;
		case RankingMode.RM_PVP_SELECTED:
			break;
		case RankingMode.RM_FLTEXCHANGE:
		case RankingMode.RM_ITEMEXCHANGE:
		case RankingMode.RM_ACHIEVEMENT:
		case RankingMode.RM_ITEMLIST:
			// The paged modes start a fresh texture queue for Update.
			lstItem.Clear();
			m_loadIdx = 0;
			break;
		}
		
		int rank = 0;
		instantiateCount = 0;
		for(int i = 0; i < accountsArray.Length; i++)
		{
			ItemCell = null;
			switch(s_RankingMode)
			{
			case RankingMode.RM_RANKING:
				// Ranks 1 to 3 use the T prefab and the others use N. A row with rank 42 at index
				// 3 is named "1" + "000000042" + "03" = "100000004203".
				rank = (int)accountsArray[i].Obj.GetNumber("rank");
				if(rank < 4)
				{
					ItemCell = (GameObject)Instantiate(m_ListCellPrefabArticleT, Vector3.zero, Quaternion.identity);
				}
				else
				{
					ItemCell = (GameObject)Instantiate(m_ListCellPrefabArticleN, Vector3.zero, Quaternion.identity);
				}
				ItemCell.name = "1" + rank.ToString("000000000") + "" + i.ToString("00");
				article_button acomp = (article_button)ItemCell.GetComponent(typeof(article_button));
				if( acomp != null)
				{
					acomp.m_root = this;
					acomp.Init(accountsArray[i].Obj, playerrank);
					// The row whose usercode matches the player's becomes mineGO, the centring
					// target.
					if(myUserCode == acomp.usercode)
					{
						mineGO = ItemCell;
						mineRank = rank;
					}
				}
				// rt and rb track the smallest and largest rank on the page, with the user at
				// each. For ranks 11 to 20 the caption shows 11 and 20, and accountsHigherUserID
				// is the rank-11 user. On ties rt keeps the first row and rb the last.
				if(rt == -1 || rt > rank)
				{
					accountsHigherUserID = (int)accountsArray[i].Obj.GetNumber("user_id");
					rt = rank;
				}
				if(rb == -1 || rb <= rank)
				{
					accountsLowerUserID = (int)accountsArray[i].Obj.GetNumber("user_id");
					rb = rank;
				}
				break;
			case RankingMode.RM_PVP:
			case RankingMode.RM_PVP_SELECTED:
				ItemCell = (GameObject)Instantiate(m_ListCellPrefabArticleP, Vector3.zero, Quaternion.identity);
				ItemCell.name = "1" + i.ToString("00000000000");
				article_button_pvp apcomp = (article_button_pvp)ItemCell.GetComponent(typeof(article_button_pvp));
				if( apcomp != null)
				{
					apcomp.m_root = this;
					apcomp.Init(accountsArray[i].Obj, null);
				}
				break;
			case RankingMode.RM_FLTEXCHANGE:
				// Only rows from m_ExchangeDispTopIndex up to one page get cells; the break inside
				// leaves only the switch, not the loop.
				if(i >= m_ExchangeDispTopIndex && i < m_ExchangeDispTopIndex + m_ExchangeDispMax)
				{
					if(instantiateCount < m_ExchangeDispMax)
					{
						ItemCell = (GameObject)Instantiate(m_ListCellPrefabArticleE, Vector3.zero, Quaternion.identity);
						ItemCell.name = "1" + i.ToString("00000000000");
						exchange_button ecomp = (exchange_button)ItemCell.GetComponent(typeof(exchange_button));
						if(ecomp != null)
						{
							ecomp.m_root = this;
							ecomp.Init(accountsArray[i].Obj);
							lstItem.Add(ItemCell);
						}
						instantiateCount += 1;
					}
					else
					{
						break;
					}
				}
				break;
			case RankingMode.RM_ITEMEXCHANGE:
				if(i >= m_ExchangeDispTopIndex && i < m_ExchangeDispTopIndex + m_ExchangeDispMax)
				{
					if(instantiateCount < m_ExchangeDispMax)
					{
						ItemCell = (GameObject)Instantiate(m_ListCellPrefabArticleIE, Vector3.zero, Quaternion.identity);
						ItemCell.name = "1" + i.ToString("00000000000");
						exchange_button ecomp = (exchange_button)ItemCell.GetComponent(typeof(exchange_button));
						if(ecomp != null)
						{
							ecomp.m_root = this;
							ecomp.Init(accountsArray[i].Obj);
							lstItem.Add(ItemCell);
						}
						instantiateCount += 1;
					}
					else
					{
						break;
					}
				}
				break;
			case RankingMode.RM_ITEMLIST:
				if(i >= m_ExchangeDispTopIndex && i < m_ExchangeDispTopIndex + m_ExchangeDispMax)
				{
					if(instantiateCount < m_ExchangeDispMax)
					{
						ItemCell = (GameObject)Instantiate(m_ListCellPrefab, Vector3.zero, Quaternion.identity);
						// Item cells are named by their sortnumber, so the cell names follow the
						// order set by _resetSub.
						ItemCell.name = "" + JsonUtil.GetInt(accountsArray[i].Obj, "sortnumber", 0).ToString("000000000000");
						giftbase ecomp = (giftbase)ItemCell.GetComponent(typeof(giftbase));
						if(ecomp != null)
						{
							ecomp.EventTerget = base.gameObject;
							ecomp.Init(accountsArray[i].Obj, i);
							string iconType = ecomp.GetItemIconType();
							// Items whose cell reports no icon type are destroyed, and they are
							// neither counted nor queued for textures.
							if(string.IsNullOrEmpty(iconType))
							{
								Destroy(ItemCell);
							}
							else
							{
								ecomp.m_root = this;
								lstItem.Add(ItemCell);
								instantiateCount += 1;
							}
						}
					}
					else
					{
						break;
					}
				}
				break;
			case RankingMode.RM_ACHIEVEMENT:
				if(i >= m_ExchangeDispTopIndex && i < m_ExchangeDispTopIndex + m_ExchangeDispMax)
				{
					// Rows before m_DailyCnt use the daily prefab; rank stays 0 here, so names are
					// "1000000000" followed by the two-digit index.
					if(i < m_DailyCnt)
					{
						ItemCell = (GameObject)Instantiate(m_ListCellPrefabArticleAchievementDaily, Vector3.zero, Quaternion.identity);
					}
					else
					{
						ItemCell = (GameObject)Instantiate(m_ListCellPrefabArticleAchievement, Vector3.zero, Quaternion.identity);
					}
					ItemCell.name = "1" + rank.ToString("000000000") + "" + i.ToString("00");
					achievement_button ecomp = ItemCell.GetComponent<achievement_button>();
					if(ecomp != null)
					{
						ecomp.m_root = this;
						ecomp.Init(accountsArray[i].Obj);
						lstItem.Add(ItemCell);
					}
				}
				break;
			}
			// Rows outside the page leave ItemCell null, so they are skipped here and cost no
			// frame.
			if(ItemCell != null)
			{
				ItemCell.transform.parent = m_ListGrid.transform;
				ItemCell.transform.localScale = Vector3.one;
				ItemCell.transform.localPosition = Vector3.zero;

				if(g != null)
				{
					g.repositionNow = true;
				}
				yield return false;
			}
		}

		// 「後行き」オブジェクト挿入
		if(isExistLower)
		{
			ItemCell = (GameObject)Instantiate(m_ListCellPrefabLower, Vector3.zero, Quaternion.identity);
			ItemCell.name = "999999999999";
			ItemCell.transform.parent = m_ListGrid.transform;
			ItemCell.transform.localScale = Vector3.one;
			ItemCell.transform.localPosition = Vector3.zero;
			bottom_root bcomp = (bottom_root)ItemCell.GetComponent(typeof(bottom_root));
			if( bcomp != null)
			{
				bcomp.EventTerget = base.gameObject;
				if(s_RankingMode == RankingMode.RM_FLTEXCHANGE ||
				   s_RankingMode == RankingMode.RM_ITEMEXCHANGE ||
				   s_RankingMode == RankingMode.RM_ITEMLIST ||
				   s_RankingMode == RankingMode.RM_ACHIEVEMENT)
				{
					bcomp.m_text.text = "後へ";
				}
			}

			if(g != null)
			{
				g.repositionNow = true;
			}
			boLower = ItemCell.GetComponentInChildren<BtnOpe>();
		}
		yield return false;
		// The caption texts are set only after all cells exist and the final yield has passed.
		if(ccomp != null)
		{
			ccomp.m_front.text = "" + rt + "位";
			ccomp.m_back.text = "" + rb + "位";
		}

		// After a jump to the top, the player's own row is not centred even when it is on the
		// page.
		if(isTopOrMine == false)
		{
			mineGO = null;
			mineRank = -1;
		}

		// リストの表示先頭部へ
		m_ListView.ResetPosition();
		bool fl;
		switch(s_RankingMode)
		{
		// Exchange and achievement modes end the loading transition, wait for its callback, then
		// hide the loading GUI and fade in.
		case RankingMode.RM_FLTEXCHANGE:
		case RankingMode.RM_ITEMEXCHANGE:
		case RankingMode.RM_ACHIEVEMENT:
			SceneLoader.s_inst.UpdateProgress(100);
			fl = true;
			LoadingTC.s_inst.EndTC(()=>
			{
				fl = false;
			});
			while(fl)
			{
				yield return null;
			}
			SceneLoader.s_inst.LoadingGUIOff(true);
			SceneLoader.s_inst.FadeIn(0.2f);
			break;
		case RankingMode.RM_ITEMLIST:
			SceneLoader.s_inst.UpdateProgress(100);
			fl = true;
			LoadingTC.s_inst.EndTC(()=>
			{
				fl = false;
			});
			while(fl)
			{
				yield return null;
			}
			SceneLoader.s_inst.LoadingGUIOff(true);
			SceneLoader.s_inst.FadeIn(0.2f);
			if(_go != null)
			{
				Destroy(_go);
			}
			break;
		case RankingMode.RM_PVP:
		case RankingMode.RM_PVP_SELECTED:
			// Each opponent cell loads its image in turn, and progress grows by 80/l per child
			// using integer division, so 3 cells add 26 each. With no children the loop and the
			// division are skipped.
			int l = m_ListGrid.transform.childCount;
			int li = 0;
			bool isEnd;
			while(li < l)
			{
				GameObject go = m_ListGrid.transform.GetChild(li).gameObject ;
				article_button_pvp cp = go.GetComponent<article_button_pvp>();
				if(cp != null)
				{
					isEnd = false;
					cp.LoadImage(()=>
					{
						isEnd = true;
					});
					while(!isEnd)
					{
						yield return null;
					}
				}
				SceneLoader.s_inst.UpdateProgressPlus(80/l);
				li++;
			}

			Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_PVPLOAD;
			// Loads the enemy-select scene on top and advances the bar one step per frame up to
			// 90, until the Mission_enemySelect object exists and reports isPVPLOADInitDone.
			SceneManager.LoadSceneAsync("Pvp_EnemySelect", LoadSceneMode.Additive);
			int si = (int)SceneLoader.s_inst.loadProgress;
			GameObject pvpgo;
			while(true)
			{
				SceneLoader.s_inst.UpdateProgress(si);
				yield return null;
				if(si < 90)
				{
					si++;
				}
				pvpgo = GameObject.Find("Mission_enemySelect");
				if(pvpgo == null)
				{
					yield return null;
					continue;
				}
				Mission_SupportSelect2 mss = pvpgo.GetComponent<Mission_SupportSelect2>();
				if(!mss.isPVPLOADInitDone)
				{
					yield return null;
					continue;
				}
				break;
			}
			SceneLoader.s_inst.UpdateProgress(90);
			yield return null;

			// On a fresh RM_PVP visit the list's start position is recorded as scrPosOrg. On a
			// return, the saved list is dropped and the list moves back by the offset that
			// SaveScrPos stored.
			if(TeamInfo.s_supportjsontext == null && s_RankingMode == RankingMode.RM_PVP)
			{
				scrPosOrg = m_ListView.transform.localPosition;
			}
			else
			{
				TeamInfo.s_supportjsontext = null;
				m_ListView.MoveRelative(scrPos);
			}

			// RM_PVP_SELECTED becomes RM_PVP, and the enemy-select scene is told to show the deck
			// view. The same happens when the shortcut event phase is the second opponent step;
			// otherwise the phase becomes OpponentSel and the loading screen is closed here.
			if(s_RankingMode == RankingMode.RM_PVP_SELECTED)
			{
				s_RankingMode = RankingMode.RM_PVP;
				Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_PVPDECK;
				pvpgo.SendMessage("OnCallFromRankingDisp");
			}
			else
			{
				if(ShortCutCtrl.eventPh == ShortCutCtrl.MissionPh.OpponentSel2)
				{
					Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_PVPDECK;
					pvpgo.SendMessage("OnCallFromRankingDisp");
				}
				else
				{
					ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.OpponentSel);
					SceneLoader.s_inst.UpdateProgress(100);
					fl = true;
					LoadingTC.s_inst.EndTC(()=>
					{
						fl = false;
					});
					while(fl)
					{
						yield return null;
					}
					SceneLoader.s_inst.LoadingGUIOff(true);
					SceneLoader.s_inst.FadeIn(0.2f);
				}
			}
			break;
		}

		// Runs in every mode, including ranking mode, which uses no loading transition.
		SceneLoader.s_inst.LoadingIconOff();
		isLoading = false;
		yield return true;
	}

	/// <summary>
	/// Orders items by numbertype, then by number, through one key of numbertype × 10^10 + number.
	/// For example, numbertype 3 with number 12 gives 30000000012, which sorts before numbertype 4
	/// with number 1. Equal keys fall back to enddate, smaller first, as an int difference.
	/// </summary>
	private int itemArraySort(JSONValue a, JSONValue b)
	{
		long at = JsonUtil.GetInt(a.Obj, "numbertype", 0);
		long an = JsonUtil.GetInt(a.Obj, "number", 0);
		long bt = JsonUtil.GetInt(b.Obj, "numbertype", 0);
		long bn = JsonUtil.GetInt(b.Obj, "number", 0);

		at = at * 10000000000;
		at = at + an;
		bt = bt * 10000000000;
		bt = bt + bn;
		if(at > bt) return 1;
		if(at < bt) return -1;

		at = JsonUtil.GetInt(a.Obj, "enddate", 0);
		bt = JsonUtil.GetInt(b.Obj, "enddate", 0);
		return (int)at - (int)bt;
	}

	/// <summary>
	/// The single entry point for rebuilding the list. It locks the buttons and sets isLoading,
	/// then prepares accountsArray and the paging flags for the mode, fetching when the mode needs
	/// it and isUpdate is true. It then runs initSub, centres the player's row and unlocks the
	/// buttons. isUpdate false reuses the data already held, and _go is passed on to initSub.
	/// </summary>
	private IEnumerator _resetSub(bool isUpdate = true, GameObject _go = null)
	{
		SetBtnActive(false);
		isLoading = true;
		JSONObject jsonObj = null;
		switch(s_RankingMode)
		{
		case RankingMode.RM_RANKING:
			{
				if(is1st)
				{
					is1st = false;
					SceneLoader.s_inst.FadeIn(0.2f);
				}
				else
				{
					SceneLoader.s_inst.LoadingIconOn();
				}

				// Must come before the fetch, because it sets the mst_ranking_id that
				// _init_EndPoints sends.
				setSelectRankingsGUI();

				yield return StartCoroutine(_init_EndPoints());

				if (endPointError == 0)
				{
					jsonObj = JSONObject.Parse(TeamInfo.jsontext);

					accountsArray = jsonObj["accounts"].Array;

					// An empty page disables the button that switches between the top and the
					// player's own row.
					if (accountsArray.Length <= 0)
					{
						UIButton b = m_GoTop.transform.parent.gameObject.GetComponent<UIButton>();
						b.isEnabled = false;
					}

					// exist_higher and exist_lower from the server become the paging flags; any
					// nonzero value counts as true.
					int isE = (int)jsonObj.GetNumber("exist_higher");
					if(isE != 0)
					{
						isExistHigher = true;
					}
					else
					{
						isExistHigher = false;
					}

					isE = (int)jsonObj.GetNumber("exist_lower");
					if(isE != 0)
					{
						isExistLower = true;
					}
					else
					{
						isExistLower = false;
					}
				}
			}
			break;
		case RankingMode.RM_PVP:
		case RankingMode.RM_PVP_SELECTED:
			yield return StartCoroutine(_init_EndPoints());

			if (endPointError == 0)
			{
				jsonObj = JSONObject.Parse(TeamInfo.jsontext);
				accountsArray = jsonObj["accounts"].Array;
				m_DeckLevel.text = "" + jsonObj["deck"].Obj["deck_lv"];
				s_DeckLevelNum = int.Parse(m_DeckLevel.text);
				
				ParamWatcher.SetData(jsonObj);
			}
			// PVP lists have no paging cells.
			isExistHigher = false;
			isExistLower = false;
			break;
		case RankingMode.RM_ITEMLIST:
			if(is1st)
			{
				is1st = false;
				m_ExchangeDispTopIndex = 0;
			}
			if(isUpdate)
			{
				yield return StartCoroutine(_init_EndPoints());
				if (endPointError == 0)
				{
					// Counts items per tab. A counted item needs a count of at least 1, a nonzero
					// dispPresentList and an asset name. Player-targeted items count for Item, ids
					// containing expup or expvalue count for Exp, items for another chara count
					// for Gift, and every counted item counts for All, so one item can count in
					// several tabs.
					itemssArray = ParamWatcher.playerInfo.GetArray("items");
					foreach(JSONValue item in itemssArray)
					{
						int icnt = JsonUtil.GetInt(item.Obj, "count", -1);
						if(icnt < 1)
						{
							continue;
						}
						string iid = JsonUtil.GetString(item.Obj, "mst_item_id", string.Empty);
						ItemInfo iinfo = ItemInfo.Find(iid);
						if(iinfo.m_dispPresentList == 0 || iinfo.m_assetName == null)
						{
							continue;
						}
						if(iinfo.m_targetChara == ((CardSort.RefinementKeyNames)CardSort.RefinementKeyNames.player).ToString())
						{
							m_Tabs[GetTabIndex(ItemListTabType.ILT_Item)].typecount++;
						}
						if(iid.IndexOf("expup") != -1 || iid.IndexOf("expvalue") != -1)
						{
							m_Tabs[GetTabIndex(ItemListTabType.ILT_Exp)].typecount++;
						}
						if(!string.IsNullOrEmpty(iinfo.m_targetChara) && iinfo.m_targetChara != ((CardSort.RefinementKeyNames)CardSort.RefinementKeyNames.player).ToString())
						{
							m_Tabs[GetTabIndex(ItemListTabType.ILT_Gift)].typecount++;
						}

						m_Tabs[GetTabIndex(ItemListTabType.ILT_All)].typecount++;
					}
					// Picks the first non-empty tab among Item, Exp and Gift; if all are empty,
					// m_type stays as it was. SwitchTab with must set refreshes every tab's look
					// even when m_type is unchanged.
					if(m_Tabs[GetTabIndex(ItemListTabType.ILT_Item)].typecount > 0)
					{
						m_type = ItemListTabType.ILT_Item;
					}
					else if(m_Tabs[GetTabIndex(ItemListTabType.ILT_Exp)].typecount > 0)
					{
						m_type = ItemListTabType.ILT_Exp;
					}
					else if(m_Tabs[GetTabIndex(ItemListTabType.ILT_Gift)].typecount > 0)
					{
						m_type = ItemListTabType.ILT_Gift;
					}
					
					SwitchTab(m_type, true);
				}
				else if(itemssArray == null)
				{
					// A fetch error before any list was read shows the list empty.
					itemssArray = new JSONArray();
				}
			}
			else
			{
				yield return null;
			}
			// Rebuilds the shown rows from itemssArray with the same validity checks plus the
			// m_type filter; Item takes the non-Exp items that are unbound or bound to the player.
			_itemArray.Clear();
			accountsArray.Clear();
			foreach(JSONValue item in itemssArray)
			{
				int icnt = JsonUtil.GetInt(item.Obj, "count", -1);
				if(icnt < 1)
				{
					continue;
				}
				string iid = JsonUtil.GetString(item.Obj, "mst_item_id", string.Empty);
				ItemInfo iinfo = ItemInfo.Find(iid);
				if(iinfo.m_dispPresentList == 0 || iinfo.m_assetName == null)
				{
					continue;
				}
				bool isAdd = false;
				switch(m_type)
				{
				case ItemListTabType.ILT_All:
					isAdd = true;
					break;
				case ItemListTabType.ILT_Exp:
					isAdd = (iid.IndexOf("expup") != -1 || iid.IndexOf("expvalue") != -1);
					break;
				case ItemListTabType.ILT_Gift:
					isAdd = !string.IsNullOrEmpty(iinfo.m_targetChara) && iinfo.m_targetChara != ((CardSort.RefinementKeyNames)CardSort.RefinementKeyNames.player).ToString();
					break;
				case ItemListTabType.ILT_Item:
					isAdd = (iid.IndexOf("expup") == -1 && iid.IndexOf("expvalue") == -1);
					isAdd &= (string.IsNullOrEmpty(iinfo.m_targetChara) || iinfo.m_targetChara == ((CardSort.RefinementKeyNames)CardSort.RefinementKeyNames.player).ToString());
					break;
				default:
					isAdd = false;
					break;
				}
				if(isAdd)
				{
					// Rows must also pass CardSort.refinementItem, and each gets numbertype (the
					// chara number, or 98 without a master chara), number and enddate as sort
					// keys.
					if(CardSort.refinementItem(iinfo.m_targetChara, null))
					{
						MstChara chara = ParamWatcher.GetMstChara(iinfo.m_targetChara);
						if(chara != null)
						{
							item.Obj.Add("numbertype", chara.number);
						}
						else
						{
							item.Obj.Add("numbertype", 98);
						}
						item.Obj.Add("number", iinfo.m_no);
						item.Obj.Add("enddate", iinfo.m_endDate);
						_itemArray.Add(item);
					}
				}
			}
			// After sorting, each row gets its position as sortnumber, which initSub uses as the
			// cell name.
			_itemArray.Sort(itemArraySort);
			int cnt = 0;
			foreach(JSONValue item in _itemArray)
			{
				item.Obj.Add("sortnumber", cnt);
				accountsArray.Add(item);
				cnt++;
			}
			// A page that starts above 0 has an upper cell, and a lower cell exists while more
			// rows follow; 25 rows with top 10 give both cells, and top 20 gives only the upper
			// one.
			if(m_ExchangeDispTopIndex != 0)
			{
				isExistHigher = true;
			}
			else
			{
				isExistHigher = false;
			}
			if(m_ExchangeDispTopIndex + m_ExchangeDispMax < accountsArray.Length)
			{
				isExistLower = true;
			}
			else
			{
				isExistLower = false;
			}
			break;
		case RankingMode.RM_FLTEXCHANGE:
		case RankingMode.RM_ITEMEXCHANGE:
			if(is1st)
			{
				is1st = false;
				m_ExchangeDispTopIndex = 0;
			}
			if(isUpdate)
			{
				yield return StartCoroutine(_init_EndPoints());

				if (endPointError == 0)
				{
					jsonObj = JSONObject.Parse(TeamInfo.jsontext);

					accountsArray = jsonObj["privileges"].Array;

					if(s_RankingMode == RankingMode.RM_FLTEXCHANGE)
					{
						// FLT exchange only: switches the ADV mode and asks for the
						// privilegeSelect guide text, with the player's items added to the reply
						// JSON.
						ADVCore.ChangeMode(ADVCore.Mode.TOP, ()=>
						{
							JSONArray itemArray;
							if(ParamWatcher.player.TryGetArray("items", out itemArray))
							{
								jsonObj.Add("items", itemArray);
							}
							ADVStd.s_inst.GetGuideText("privilegeSelect", jsonObj);
						});
					}
				}
				else
				{
					// On a fetch error the coroutine ends early, after clearing isLoading and
					// enabling the buttons again.
					isLoading = false;
					SetBtnActive(true);
					yield break;
				}
			}
			if(m_ExchangeDispTopIndex != 0)
			{
				isExistHigher = true;
			}
			else
			{
				isExistHigher = false;
			}
			if(m_ExchangeDispTopIndex + m_ExchangeDispMax < accountsArray.Length)
			{
				isExistLower = true;
			}
			else
			{
				isExistLower = false;
			}
			
			// One excNeedItem entry per distinct mst_item_id in the privileges; ContainsKey skips
			// repeats.
			excNeedItem.Clear();
			for(int i = 0; i < accountsArray.Length; i++)
			{
				string itemID = accountsArray[i].Obj.GetString("mst_item_id");
				if(!excNeedItem.ContainsKey(itemID))
				{
					int cpt = 0;
					if(ParamWatcher.IsItemInTheTimeLimit(itemID))
					{
						cpt = ParamWatcher.GetItemCount(itemID);
					}
					excNeedItemInfo ei = new excNeedItemInfo();
					ItemInfo iinfo = ItemInfo.Find(itemID);
					ei.count = cpt;
					ei.type = iinfo.m_type;
					excNeedItem.Add(itemID, ei);
					if(itemID == "flt_medal")
						isFltMedal = true;
				}
			}

			if(s_RankingMode == RankingMode.RM_FLTEXCHANGE)
			{
				int exchangePointExNum = 0;
				int exchangePointExCount = 0;
				m_exchangeExObjs.SetActive(false);
				// The extra display is filled only when some item other than flt_medal is needed.
				// Stock of FLTMedal-type items other than flt_medal is summed, and with exactly
				// one such item its master name labels the sum; otherwise the generic label stays.
				if(excNeedItem.Count > ((isFltMedal) ? 1 : 0))
				{
					foreach(KeyValuePair<string,excNeedItemInfo> en in excNeedItem)
					{
						if(en.Key != "flt_medal" && en.Value.type == ItemInfo.Type.FLTMedal)
						{
							exchangePointExNum += en.Value.count;
							exchangePointExCount++;
						}
					}
					
					if(exchangePointExNum > 0)
					{
						m_ExchangePointEx.text = "" + exchangePointExNum;
						m_ExchangeNameEx.text = "交換アイテム";
						if(exchangePointExCount == 1)
						{
							foreach(KeyValuePair<string,excNeedItemInfo> en in excNeedItem)
							{
								JSONObject mo;
								if(en.Key != "flt_medal" && en.Value.type == ItemInfo.Type.FLTMedal &&
								   ParamWatcher.mst_item_array.TryGetObject(en.Key, out mo))
								{
									m_ExchangeNameEx.text = "" + mo.GetString("name");
								}
							}
						}
					}
				}
				// flt_medal's own stock goes to the main point label, or 0 when no privilege needs
				// it.
				if(isFltMedal)
				{
					m_ExchangePoint.text = "" + excNeedItem["flt_medal"].count;
				}
				else
				{
					m_ExchangePoint.text = "" + 0;
				}
			}
			break;
		case RankingMode.RM_ACHIEVEMENT:
			if(is1st)
			{
				is1st = false;
				m_ExchangeDispTopIndex = 0;
			}
			else
			{
				SceneLoader.s_inst.LoadingIconOn();
			}

			// Achievement rows come from Awake, so only the paging flags are recomputed here.
			if(m_ExchangeDispTopIndex != 0)
			{
				isExistHigher = true;
			}
			else
			{
				isExistHigher = false;
			}
			if(m_ExchangeDispTopIndex + m_ExchangeDispMax < accountsArray.Length)
			{
				isExistLower = true;
			}
			else
			{
				isExistLower = false;
			}
			break;
		}
		
		yield return StartCoroutine(initSub(_go));

		// Centres on the player's row unless its rank is 1; UICenterOn is switched off right
		// after, so later scrolling is not pulled back.
		if(mineGO != null)
		{
			if(mineRank != 1)
			{
				if(m_UICenterOn != null)
				{
					m_UICenterOn.enabled = true;
					m_UICenterOn.CenterOn(mineGO.transform);
					m_UICenterOn.enabled = false;
				}
			}
		}
		SetBtnActive(true);
		yield break;
	}

	/// <summary>
	/// Enables the two ranking arrows by position. With 3 rankings, index 0 enables only N, index 2
	/// only B and index 1 both, while a single ranking or index -1 disables both. It then takes
	/// mst_ranking_id and the title from the displayed ranking.
	/// </summary>
	private void setSelectRankingsGUI()
	{
		if(dsplayRankingIndex < 0)
		{
			m_SelectRankingsN.isEnabled = false;
			m_SelectRankingsB.isEnabled = false;
			boN.SetActive(false, 0);
			boB.SetActive(false, 0);
		}
		else
		{
			// 前、次の選択ランキング表示
			if(rankingsArray.Length > 1)
			{
				if(rankingsArray.Length-1 == dsplayRankingIndex)
				{
					m_SelectRankingsN.isEnabled = false;
					m_SelectRankingsB.isEnabled = true;
					boN.SetActive(false, 0);
					boB.SetActive(true, 0);
				}
				else if(dsplayRankingIndex == 0)
				{
					m_SelectRankingsN.isEnabled = true;
					m_SelectRankingsB.isEnabled = false;
					boN.SetActive(true, 0);
					boB.SetActive(false, 0);
				}
				else
				{
			    	m_SelectRankingsN.isEnabled = true;
			    	m_SelectRankingsB.isEnabled = true;
					boN.SetActive(true, 0);
					boB.SetActive(true, 0);
				}
			}
			else
			{
				m_SelectRankingsN.isEnabled = false;
				m_SelectRankingsB.isEnabled = false;
				boN.SetActive(false, 0);
				boB.SetActive(false, 0);
			}

			// 現行ランキングのタイトル表示
			JSONObject ranking = rankingsArray[dsplayRankingIndex].Obj;
			mst_ranking_id = ranking.GetString("mst_ranking_id");
			m_RankingTitle.text = ranking.GetString("label");
		}
	}

	/// <summary>
	/// Runs the entry coroutine of a SoundPRIDELORTypeSet on this object when one is present.
	/// </summary>
	public IEnumerator InitSound()
	{
		SoundPRIDELORTypeSet sndSet = this.gameObject.GetComponent<SoundPRIDELORTypeSet>();
		if(sndSet != null)
		{
			yield return	StartCoroutine( sndSet.EntryCor(null) );
		}
	}
	
	/// <summary>
	/// First loads the player-rank prefab: it instantiates a cell prefab only to read the name of
	/// its m_playerRank object, destroys it, loads the asset bundle of that name and keeps the
	/// asset in playerrank. It then sets the BGM and mode state and runs _resetSub; ranking mode
	/// first fetches the ranking list to find the current ranking's index. Item-list mode returns
	/// right after its reset, so it skips the web view frame and the sound setup.
	/// </summary>
	private IEnumerator _init()
	{
		GameObject ItemCell = null;
		string aname = null;
		switch(s_RankingMode)
		{
		case RankingMode.RM_RANKING:
			ItemCell = (GameObject)Instantiate(m_ListCellPrefabArticleP, Vector3.zero, Quaternion.identity);
			article_button_pvp pcomp = (article_button_pvp)ItemCell.GetComponent(typeof(article_button_pvp));
			aname = pcomp.m_playerRank.gameObject.name;
			break;
		case RankingMode.RM_PVP:
		case RankingMode.RM_PVP_SELECTED:
			ItemCell = (GameObject)Instantiate(m_ListCellPrefabArticleN, Vector3.zero, Quaternion.identity);
			article_button ccomp = (article_button)ItemCell.GetComponent(typeof(article_button));
			aname = ccomp.m_playerRank.gameObject.name;
			break;
		}
		if(ItemCell != null)
		{
			Destroy(ItemCell);
		}
		if(aname != null)
		{
			AssetBundleContainer ac = null;
			bool end = false;
			ldReqId = AssetBundleMan.s_inst.Load(aname, (AssetBundleContainer p)=>
			{
				ac = p;
				end = true;
			}, 0);
			while(!end)
			{
				yield return null;
			}
			if(ac != null)
			{
				yield return ac.LoadAsset<GameObject>(aname);
				playerrank = (GameObject)(ac.AssetObj);
			}
			// The bundle request is unloaded once the asset reference is stored in playerrank.
			AssetBundleMan.s_inst.Unload(ldReqId);
			ldReqId = null;
        }
		
		switch(s_RankingMode)
		{
		case RankingMode.RM_RANKING:
			isTopOrMine = true;
			m_GoTop.enabled = true;
			m_GoMine.enabled = false;

			mst_ranking_id = s_RankingID;
			jump_top = false;
			target_user_id = 0;
			arrange = string.Empty;


			if(!string.IsNullOrEmpty(m_BGMDataStr))
			{
				SEADMan.PlayBGMDirect("sounds/bgm/" + m_BGMDataStr);
			}
			
			yield return StartCoroutine(_init_EndPoints());

			if (endPointError == 0)
			{
				JSONObject jsonObj = JSONObject.Parse(TeamInfo.jsontext);

				mst_ranking_id = jsonObj.GetString("current_mst_ranking_id");

				JSONValue rankingsJson = jsonObj["rankings"];
				rankingsArray = rankingsJson.Array;
				// If current_mst_ranking_id is not in rankings, dsplayRankingIndex stays -1.
				for(int i = 0; i < rankingsArray.Length; i++)
				{
					JSONObject rankingjsonObj = rankingsArray[i].Obj;
					string rmid = rankingjsonObj.GetString("mst_ranking_id");
					if(rmid == mst_ranking_id)
					{
						dsplayRankingIndex = i;
						break;
					}
				}
			}

			yield return StartCoroutine(_resetSub());
			break;

		case RankingMode.RM_PVP:
		case RankingMode.RM_PVP_SELECTED:
			if(!string.IsNullOrEmpty(m_PVPBGMDataStr))
			{
				SEADMan.PlayBGMDirect("sounds/bgm/" + m_PVPBGMDataStr);
			}
			yield return StartCoroutine(_resetSub());
			break;

		case RankingMode.RM_FLTEXCHANGE:
		case RankingMode.RM_ITEMEXCHANGE:
			if(!string.IsNullOrEmpty(m_BGMDataStr))
			{
				SEADMan.PlayBGMDirect("sounds/bgm/" + m_BGMDataStr);
			}
			yield return StartCoroutine(_resetSub());
			break;

		case RankingMode.RM_ITEMLIST:
			yield return StartCoroutine(_resetSub());
			yield break;

		case RankingMode.RM_ACHIEVEMENT:
			if(!string.IsNullOrEmpty(m_BGMDataStr))
			{
				SEADMan.PlayBGMDirect("sounds/bgm/" + m_BGMDataStr);
			}
			yield return StartCoroutine(_resetSub());
			break;
		}

		InfoWebView.setFrame(0f,   76f, 1136f, 564f);

		yield return StartCoroutine( InitSound() );
	}
  
	/// <summary>
	/// Public entry point; Start calls it once ADVStd is ready.
	/// </summary>
	public void init()
	{
		StartCoroutine(_init());
	}

	/// <summary>
	/// Hides the exchange windows, resets accountsArray and configures the mode: it registers the
	/// shortcut-menu location with CheckSC and NotifySC, starts the loading transition, sets the
	/// title sprite and shows the mode's root objects. Item-exchange, item-list and achievement
	/// modes repoint m_ListView, m_ListGrid and m_UICenterOn at their own copies, so the rest of
	/// the class works through one set of fields.
	/// </summary>
	void Awake()
	{
		m_windowMask.SetActive(false);
		m_windowMaskTop.SetActive(false);
		m_windowExchange.SetActive(false);

		window_powuppoint.s_PowupPointMode = window_powuppoint.PowupPointMode.PPM_ITEM;
		
		accountsArray = new JSONArray();
		switch(s_RankingMode)
		{
		case RankingMode.RM_RANKING:
			ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
			m_title.spriteName = "head";
			m_rankingRootObjs.SetActive(true);
			m_rankingObjs.SetActive(true);
			m_RankingTitle.text = string.Empty;
			myUserCode = ParamWatcher.playerInfo.GetString("user_code");
			break;
		case RankingMode.RM_PVP:
		case RankingMode.RM_PVP_SELECTED:
			ShortCutCtrl.isMission = false;
			ShortCutCtrl.SetUp(ShortCutCtrl.Location.Event, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
			LoadingTC.s_inst.BeginTC(()=>
			{});
			m_title.spriteName = "enemyselect";
			m_rankingRootObjs.SetActive(true);
			m_pvpObjs.SetActive(true);
			break;
		case RankingMode.RM_FLTEXCHANGE:
			ShortCutCtrl.SetUp(ShortCutCtrl.Location.FLTExchange, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
			LoadingTC.s_inst.BeginTC(()=>
			{});
			m_title.spriteName = "head_exchange";
			m_rankingRootObjs.SetActive(true);
			m_exchangeObjs.SetActive(true);
			break;
		case RankingMode.RM_ITEMEXCHANGE:
			ShortCutCtrl.SetUp(ShortCutCtrl.Location.ItemExchange, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
			LoadingTC.s_inst.BeginTC(()=>
			{});
			m_title.spriteName = "head_itemexchange";
			m_itemexchangeRootObjs.SetActive(true);
			m_ListView = m_ListView_IE;
			m_ListGrid = m_ListGrid_IE;
			m_UICenterOn = m_UICenterOn_IE;
			break;
		case RankingMode.RM_ITEMLIST:
			CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_GIFT;
			m_SelectCaracter2.text = CardSort.refinementNameReset();
			// The shortcut location depends on whether the list was opened from this screen's item
			// exchange.
			if(s_RankingFrom == "Ranking")
			{
				ShortCutCtrl.SetUp(ShortCutCtrl.Location.MenuItemExchange, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
			}
			else
			{
				ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
			}
			LoadingTC.s_inst.BeginTC(()=>
			{});
			m_title.spriteName = "title_gift";
			m_itemlistRootObjs.SetActive(true);
			m_ListView = m_ListView_IL;
			m_ListGrid = m_ListGrid_IL;
			m_UICenterOn = m_UICenterOn_IL;
			initTab();
			break;
		case RankingMode.RM_ACHIEVEMENT:
			LoadingTC.s_inst.BeginTC(()=>
			{});
			m_title.spriteName = "head_reward";
			m_achievementObjs.SetActive(true);
			m_ListView = m_ListView_AC;
			m_ListGrid = m_ListGrid_AC;
			m_UICenterOn = m_UICenterOn_AC;
			m_DailyCnt = 1;

			// Builds 18 achievement rows locally. Rows 0, 5, 10 and 15 are marked achieved, rows
			// whose index is a multiple of 3 get a texture name, and the others get a persona id.
			for(int i = 0; i < 18; i++)
			{
				JSONObject tmp = new JSONObject();
				tmp.Add("list_title",new JSONValue("タイトル" + (i+1)));
				tmp.Add("list_reward",new JSONValue("報酬" + (i+1)));
				tmp.Add("achieve",new JSONValue(((i%5)==0)));
				if((i%3)==0)
				{
					tmp.Add("list_texture_name",new JSONValue("present_azusa0001"));
				}
				else
				{
					tmp.Add("list_persona_id",new JSONValue("tatsuya" + (i+1).ToString("0000")));
				}
				accountsArray.Add(new JSONValue(tmp));
			}
			break;
		}
	}
	
	/// <summary>
	/// Opens the web view bridge under this object's name, shows the loading GUI in the PVP modes,
	/// binds the BtnOpe handles that SetBtnActive toggles, and defers init until ADVStd is ready.
	/// </summary>
	void Start () 
	{
		InfoWebView.init(this.gameObject.name, EndPoints.SessionKey);
		if(s_RankingMode == RankingMode.RM_PVP || s_RankingMode == RankingMode.RM_PVP_SELECTED)
		{
			SceneLoader.s_inst.LoadingGUIOn(true);
		}
		isSCMenuOn = false;
		boTop = m_GoTop.transform.parent.gameObject.GetComponent<BtnOpe>();
		boN = m_SelectRankingsN.gameObject.GetComponent<BtnOpe>();
		boB = m_SelectRankingsB.gameObject.GetComponent<BtnOpe>();
		boSort = m_itemlistObj.GetComponent<BtnOpe>();
		StartCoroutine(ADVStd.InitWhenReady(()=>
		{
			isSLoading = true;
			init();
		}));

	}

	/// <summary>
	/// Target of the pending exit; "shortcut" means ShortCutCtrl.Jump instead of a scene load.
	/// </summary>
	string sname = null;
    /// <summary>
    /// Performs the pending exit once the fade-out ends, clears isSLoading once fades stop, and
    /// while idle loads one list texture at a time. It also shows the web view again after the
    /// shortcut menu closes.
    /// </summary>
    void Update() 
	{
		if(isReturnOK)
		{
			if(!SceneLoader.s_inst.IsFadeExec())
			{
				isReturnOK = false;
				if(sname == "shortcut")
				{
					isSCMenuOn = false;
					ShortCutCtrl.Jump();
				}
				else
				{
					SceneManager.LoadScene(sname);
				}
			}
		}
		if(isSLoading)
		{
			if(!SceneLoader.s_inst.IsFadeExec())
			{
				isSLoading = false;
			}
		}

		if(!isLoading)
		{
			if(s_RankingMode == RankingMode.RM_FLTEXCHANGE ||
			   s_RankingMode == RankingMode.RM_ITEMEXCHANGE ||
			   s_RankingMode == RankingMode.RM_ACHIEVEMENT)
			{
				// The texture queue waits while texhdr is downloading. An empty texname is
				// skipped, an unknown one is requested and checked again on later frames, and a
				// texture that is already held is set before the queue moves on.
				if(m_loadIdx < lstItem.Count && !texhdr.IsDL())
				{
					ranking_button_texelem sc = lstItem[m_loadIdx].GetComponent<ranking_button_texelem>();
					string texname = sc.texname;
					if(string.IsNullOrEmpty(texname))
					{
						m_loadIdx++;
					}
					else
					{
						if(!(texhdr.Contains(texname)))
						{
							// DLリクエスト
							texhdr.DL(texname, (Texture2D tex)=>{});
							// DLリクエストでAddされた要素の有効期限。無上限。
							texhdr.Dest(texname);
						}
						else
						{
							Texture2D tex = texhdr.Get(texname);
				    		sc.SetTex(tex);
							m_loadIdx++;
						}
					}
				}
			}
			// The same queue, for the item list.
			if(s_RankingMode == RankingMode.RM_ITEMLIST)
			{
				if(m_loadIdx < lstItem.Count && !texhdr.IsDL())
				{
					ranking_button_texelem sc = lstItem[m_loadIdx].GetComponent<ranking_button_texelem>();
					string texname = sc.texname;
					if(string.IsNullOrEmpty(texname))
					{
						m_loadIdx++;
					}
					else
					{
						if(!(texhdr.Contains(texname)))
						{
							// DLリクエスト
							texhdr.DL(texname, (Texture2D tex)=>{});
							// DLリクエストでAddされた要素の有効期限。無上限。
							texhdr.Dest(texname);
						}
						else
						{
							Texture2D tex = texhdr.Get(texname);
				    		sc.SetTex(tex);
							m_loadIdx++;
						}
					}
				}
			}
		}

		// Counterpart of CheckSC, which hid the web view and set isSCMenuOn when the menu opened.
		if(!isReturnOK && isInfoWebView)
		{
			if(isSCMenuOn && !ShortCutCtrl.IsMenuDispOn())
			{
				// ショートカットメニュー戻り後のInfoWebViewの表示切り替えはここで行う
				InfoWebView.hidden(false);
				isSCMenuOn = false;
			}
		}
	}
	
    /// <summary>
    /// Switches between the top of the ranking and the player's own area, swaps which of the two
    /// labels is enabled, then fetches again.
    /// </summary>
    public void OnClickTop()
	{
		if (isReturnOK)
		{
			return;
		}

		if (isInfoWebView)
		{
			return;
		}

		if (isLoading)
		{
			return;
		}

		if (isExchangeItem)
		{
			return;
		}

		if (isItemSelect)
		{
			return;
		}
		

		if(isTopOrMine == true)
		{
			jump_top = true;
			target_user_id = 0;
			arrange = string.Empty;
			m_GoTop.enabled = false;
			m_GoMine.enabled = true;
			isTopOrMine = false;
		}
		else
		{
			jump_top = false;
			target_user_id = 0;
			arrange = string.Empty;
			m_GoTop.enabled = true;
			m_GoMine.enabled = false;
			isTopOrMine = true;
		}

		StartCoroutine(_resetSub());
	}

    /// <summary>
    /// Handles the paging cells. In ranking mode it requests the page next to the first or last
    /// user, with arrange "bottom" or "top". The paged modes move m_ExchangeDispTopIndex by one
    /// page, and the exchange and item-list modes rebuild without a new request. Achievement mode
    /// keeps UpdateFlag true, but its branch in _resetSub makes no request.
    /// </summary>
    public void OnclickUpperLowerRanking(GameObject go)
	{
		if (isReturnOK)
		{
			return;
		}

		if (isInfoWebView)
		{
			return;
		}

		if (isLoading)
		{
			return;
		}

		if (isExchangeItem)
		{
			return;
		}

		if (isItemSelect)
		{
			return;
		}

		bool UpdateFlag = true;
		
		// 前行き処理
		if(go.name.IndexOf("00000000") != -1){
			switch(s_RankingMode)
			{
			case RankingMode.RM_RANKING:
				jump_top = false;
				target_user_id = accountsHigherUserID;
				arrange = "bottom";
				break;
			case RankingMode.RM_FLTEXCHANGE:
			case RankingMode.RM_ITEMEXCHANGE:
				m_ExchangeDispTopIndex -= m_ExchangeDispMax;
				UpdateFlag = false;
				break;
			case RankingMode.RM_ITEMLIST:
				m_ExchangeDispTopIndex -= m_ExchangeDispMax;
				UpdateFlag = false;
				break;
			case RankingMode.RM_ACHIEVEMENT:
				m_ExchangeDispTopIndex -= m_ExchangeDispMax;
				break;
			}
		}
		// 後行き処理
		if(go.name.IndexOf("99999999") != -1){
			switch(s_RankingMode)
			{
			case RankingMode.RM_RANKING:
				jump_top = false;
				target_user_id = accountsLowerUserID;
				arrange = "top";
				break;
			case RankingMode.RM_FLTEXCHANGE:
			case RankingMode.RM_ITEMEXCHANGE:
				m_ExchangeDispTopIndex += m_ExchangeDispMax;
				UpdateFlag = false;
				break;
			case RankingMode.RM_ITEMLIST:
				m_ExchangeDispTopIndex += m_ExchangeDispMax;
				UpdateFlag = false;
				break;
			case RankingMode.RM_ACHIEVEMENT:
				m_ExchangeDispTopIndex += m_ExchangeDispMax;
				break;
			}
		}

		StartCoroutine(_resetSub(UpdateFlag));
	
	}

	
	/// <summary>
	/// Moves to the next ranking index, which setSelectRankingsGUI reads during _resetSub; jump_top
	/// follows isTopOrMine, so the new ranking keeps the current choice of top or own area.
	/// </summary>
	public void OnclickNextRanking() 
	{
		if (isReturnOK)
		{
			return;
		}

		if (isInfoWebView)
		{
			return;
		}

		if (isLoading)
		{
			return;
		}

		if (isExchangeItem)
		{
			return;
		}

		if (isItemSelect)
		{
			return;
		}

		++dsplayRankingIndex;
		if(isTopOrMine == true){
			jump_top = false;
			target_user_id = 0;
			arrange = string.Empty;
		}else{
			jump_top = true;
			target_user_id = 0;
			arrange = string.Empty;
		}
		StartCoroutine(_resetSub());
	}
	
	/// <summary>
	/// Mirrors OnclickNextRanking with the index decreased.
	/// </summary>
	public void OnclickPrevRanking() 
	{
		if (isReturnOK)
		{
			return;
		}
		
		if (isInfoWebView)
		{
			return;
		}

		if (isLoading)
		{
			return;
		}

		if (isExchangeItem)
		{
			return;
		}

		if (isItemSelect)
		{
			return;
		}

		--dsplayRankingIndex;
		if(isTopOrMine == true){
			jump_top = false;
			target_user_id = 0;
			arrange = string.Empty;
		}else{
			jump_top = true;
			target_user_id = 0;
			arrange = string.Empty;
		}
		StartCoroutine(_resetSub());
	}

    /// <summary>
    /// Called when an opened panel closes: restores the shortcut location for the mode, destroys
    /// the panel and re-enables input.
    /// </summary>
    public void OnCloseFriendData(GameObject go)
    {
		if(s_RankingMode == RankingMode.RM_PVP || s_RankingMode == RankingMode.RM_PVP_SELECTED)
		{
			ShortCutCtrl.SetUp(ShortCutCtrl.Location.Event, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
		}
		else
		{
			ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
		}
		Destroy(go);
		isItemSelect = false;
	}

	/// <summary>
	/// Restores the shortcut location when the enemy-select view closes; PVP modes also reset the
	/// mission phase to OpponentSel before the fade-in.
	/// </summary>
	public void OnClosePvpEnemySelect()
	{
		if(s_RankingMode == RankingMode.RM_PVP || s_RankingMode == RankingMode.RM_PVP_SELECTED)
		{
			ShortCutCtrl.SetUp(ShortCutCtrl.Location.Event, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
			ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.OpponentSel);
		}
		else
		{
			ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
		}
		SceneLoader.s_inst.FadeIn(0.2f);
		isItemSelect = false;
	}
	
	/// <summary>
	/// Confirms, then exchanges count units of eb's privilege. The dialog text gets the item name,
	/// the cost (point × count), the current stock and the stock left; with point 10, count 2 and
	/// stock 25 that is 20, 25 and 5. A dialog result of 0 cancels and clears isExchangeItemGo.
	/// Success and failure both end by fading out and fetching again through _resetSub.
	/// </summary>
	private IEnumerator exchangeItem(exchange_button eb, int count = 1)
	{
		int ret = 0;
		bool dlgClose = false;
		MsgDlgCore.TextData param = MsgDlg.Find("approve_privilegeopen");
		string mes = string.Format(param.m_message, eb.m_itemName.text, eb.point * count, 
				excNeedItem[eb.itemID].count, excNeedItem[eb.itemID].count - (eb.point * count));
		param.m_message = mes;
		MsgDlg.Open(param, (int res) =>
		{
			ret = res;
			dlgClose = true;
		});
		while(!dlgClose)
		{
			yield return null;
		}
		if(ret == 0)
		{
			isExchangeItemGo = false;
			yield break;
		}
		isExchangeItemGo = true;

		int st = 0;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.privilegeopen(eb.privilegeID, count), (int _st, string _txt) => {st = _st; txt = _txt;}, true));
		endPointError = st;
		if (endPointError == 0)
		{
			// 成功！
			string sid = SEADMan.Play("team_card_kyoukasuccess02", 0, SEADMan.soundType.ETC);
			SEADMan.SetVolume(sid, 1.0f);

			excNeedItem[eb.itemID].count -= eb.point;

			ParamWatcher.SetData(txt);
			dlgClose = false;
			MsgDlg.Open("exchange_end", (int res) =>
			{
				dlgClose = true;
			});
			while(!dlgClose)
			{
				yield return null;
			}

			JSONObject jsonObj = JSONObject.Parse(txt);
			JSONArray privilegesArray = jsonObj["privileges"].Array;
			// For each chara reward, the persona reward whose master chara id equals the chara's
			// name is looked up; only when one is found is the CharaGet scene loaded on top and
			// shown until its callback runs.
			for(int i = 0; i < privilegesArray.Length; i++)
			{
				JSONArray rewardsArray = privilegesArray[i].Obj["rewards"].Array;
				for(int j = 0; j < rewardsArray.Length; j++)
				{
					JSONObject dropObj = rewardsArray[j].Obj;
					if(dropObj.GetString("reward_type") == "chara")
					{
						string cdropname = JsonUtil.GetString(dropObj, "name", string.Empty);
						string droppid = null;
						for(int k = 0; k < rewardsArray.Length; k++)
						{
							JSONObject drop2Obj = rewardsArray[k].Obj;
							if(drop2Obj.GetString("reward_type") == "persona")
							{
								string pdropname = JsonUtil.GetString(drop2Obj, "name", string.Empty);
								string cid = ParamWatcher.mst_persona_array.GetMaster(pdropname).mst_chara_id;
								if(cdropname == cid)
								{
									droppid = pdropname;
									break;
								}
							}
						}
						if(droppid != null)
						{
							// キャラGET演出かける
							MsgDlg.OpenBg();
							SceneLoader.s_inst.LoadingIconOn();
							SceneManager.LoadScene("CharaGet", LoadSceneMode.Additive);
							GameObject charaGetGO = null;
							// Waits one frame at a time until the root object of the additively
							// loaded scene exists.
							while(charaGetGO == null)
							{
								charaGetGO = GameObject.Find(CharaGetCtrl.GetRootName());
								yield return null;
							}
							CharaGetCtrl charaGet = charaGetGO.GetComponent<CharaGetCtrl>();
							bool isCharaGetEnd = false;
							charaGet.Show(droppid, eb.cardAdditionalInfo, ()=>
							{
								isCharaGetEnd = true;
							},
							true);
							MsgDlg.CloseBg();
							while(!isCharaGetEnd)
							{
								yield return null;
							}
						}
					}
				}
			}
		}
		else
		{
			yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
		}

		SceneLoader.s_inst.FadeOut(0.2f);
		LoadingTC.s_inst.BeginTC(()=>
		{});
		isSLoading = true;
		StartCoroutine(_resetSub());

		yield return null;
	}

	/// <summary>
	/// Runs the exchange with the amount chosen in the power-up window, s_powerUpAbsoluteLv. On
	/// cancel only the top mask is removed and the window stays open; on confirm the window's
	/// tweens play, the window closes a frame later and input unlocks.
	/// </summary>
	private IEnumerator StartExchange()
	{
		m_windowMaskTop.SetActive(true);
		yield return StartCoroutine(exchangeItem(_eb, window_powuppoint.s_powerUpAbsoluteLv));
		if(!isExchangeItemGo)
		{
			m_windowMaskTop.SetActive(false);
			yield break;
		}
		m_windowMaskTop.SetActive(false);
		// 閉じる演出・処理
		TweenCtrl[] tws = null;
		tws = this.m_windowExchange.GetComponentsInChildren<TweenCtrl>();
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(0);
		}
		yield return null;		// 同期のため
		m_windowExchange.SetActive(false);
		isExchangeItem = false;
		m_windowMask.SetActive(false);
	}

	public void OnClickExchangeOK()
	{
		StartCoroutine(StartExchange());
	}

	/// <summary>
	/// The same closing steps as StartExchange, without exchanging anything.
	/// </summary>
	private IEnumerator _cancelDisplay()
	{
		// 閉じる演出・処理
		TweenCtrl[] tws = null;
		tws = this.m_windowExchange.GetComponentsInChildren<TweenCtrl>();
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(0);
		}
		yield return null;		// 同期のため
		m_windowExchange.SetActive(false);
		yield return true;

		isExchangeItem = false;
		m_windowMask.SetActive(false);
	}
	
	public void OnClickExchangeNO()
	{
		StartCoroutine(_cancelDisplay());
	}
	

    /// <summary>
    /// Result of the last confirmation dialog, read by StartExchange.
    /// </summary>
    private bool isExchangeItemGo = false;
    /// <summary>
    /// True while the exchange window is open; it blocks the other handlers.
    /// </summary>
    private bool isExchangeItem = false;
    private exchange_button _eb;




	/// <summary>
	/// Opens the exchange window for eb when the screen is idle. Both masks are raised at once, and
	/// _selectedDisplay drops the top mask when the opening tweens finish.
	/// </summary>
	public void OnCallExchangeButton(exchange_button eb)
	{
		if (isReturnOK)
		{
			return;
		}

		if (isInfoWebView)
		{
			return;
		}

		if (isLoading)
		{
			return;
		}

		if (isExchangeItem)
		{
			return;
		}

		isExchangeItem = true;
		m_windowMaskTop.SetActive(true);
		m_windowMask.SetActive(true);

		_eb = eb;
		StartCoroutine(_selectedDisplay());
	}

	/// <summary>
	/// Passes the stock, the maximum amount and the exchange item to the power-up window before
	/// opening it. The maximum is stock / point, capped at limit minus eb.count when limit is
	/// nonzero; stock 25 and point 10 give 2, and limit 5 with count 4 lowers it to 1. The tweens
	/// are reset with Play(0), started with Play(1) a frame later, and polled until none is
	/// running.
	/// </summary>
	private IEnumerator _selectedDisplay()
	{
		window_powuppoint.s_nowSion				= excNeedItem[_eb.itemID].count;
		window_powuppoint.s_maxLv				= excNeedItem[_eb.itemID].count / _eb.point;
		if(_eb.limit != 0 && window_powuppoint.s_maxLv > _eb.limit - _eb.count)
		{
			window_powuppoint.s_maxLv			= _eb.limit - _eb.count;
		}
		window_powuppoint.s_exchangeItem		= _eb;

		// 演出
		
		TweenCtrl[] tws = null;
		m_windowExchange.SetActive(true);
		tws = m_windowExchange.GetComponentsInChildren<TweenCtrl>();
		yield return null;
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(0);
		}
		yield return null;		// 同期のため
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(1);
		}
		while (true)
		{
			bool ret = false;
			if (tws != null)
			{
				foreach (TweenCtrl tw in tws)
				{
					ret |= tw.IsExec();
				}
			}
			if (ret == false)
			{
				m_windowMaskTop.SetActive(false);
				break;
			}
			yield return null;
		}
		
		yield return true;
	}

    /// <summary>
    /// Reloads this scene in item-list mode and marks s_RankingFrom so that returning goes back to
    /// the item exchange.
    /// </summary>
    public void OnClickGoItemList()
    {
		s_RankingMode = RankingMode.RM_ITEMLIST;
		s_RankingFrom = "Ranking";
		SceneLoader.s_inst.FadeOut(0.2f);
		TeamInfo.jsontext = null;
		sname = "Ranking";
		isReturnOK = true;
    }


    public bool isInfoWebView		= false;		// 表示しているかどうか
    bool isInfoWebViewDone	= false;		// WebViewの準備が完了したかどうか
    /// <summary>
    /// Loads the page relative to NetworkConfig.WebURL; the view is shown only when
    /// OnInfoWebViewFinishLoad runs.
    /// </summary>
    public void ShowInfoWeb(string webURL) 
	{
		isInfoWebView = true;
		InfoWebView.loadURL(NetworkConfig.WebURL + webURL);
    }

    bool is1stLoad = false;
    /// <summary>
    /// Moves the fade overlay and fades it out at once before showing the view, then marks the view
    /// ready so Return and the shortcut menu can close or hide it.
    /// </summary>
    public void OnInfoWebViewFinishLoad(string callbackdata)
    {
        /* 読み込みEND */
        // 2回来たらどうするか決めかねるから防ぎたい
        if (is1stLoad)
        {
            return;
        }
        is1stLoad = true;

		SceneLoader.s_inst.FadePostionSet(0f, -76f);
		SceneLoader.s_inst.FadeOut(0f);
        InfoWebView.hidden(false);

		isInfoWebViewDone = true;

    }

    /// <summary>
    /// Any callback containing "_cmd_close" closes the view. It restores the fade and the title
    /// sprite, and in item-exchange mode also the list object that OnCallInfoButton hid, then
    /// clears isInfoWebView and is1stLoad.
    /// </summary>
    public void CallFromInfoWebView(string callbackdata)
    {
        /* 終わり */
        if (callbackdata.IndexOf("_cmd_close") != -1)
        {
            InfoWebView.hidden(true);
			SceneLoader.s_inst.FadeIn(0f);
			SceneLoader.s_inst.FadePostionSet(0f,0f);
			switch(s_RankingMode)
			{
			case RankingMode.RM_FLTEXCHANGE:
				m_title.spriteName = "head_exchange";
				break;
			case RankingMode.RM_ITEMEXCHANGE:
				m_itemexchangeObj.SetActive(true);
				m_title.spriteName = "head_itemexchange";
				break;
			}
			isInfoWebView = false;
            is1stLoad = false;
		isItemSelect = false;
            
        }
    }

	/// <summary>
	/// Shows the network error dialog when its text is found, then resets the web view flags so a
	/// new page can be opened.
	/// </summary>
	private IEnumerator _NetError()
	{
		ErrDlg.OpenBg();
		MsgDlgCore.TextData data = MsgDlg.Find("infowebview_neterror");

		if (data != null)
		{
			bool waitDlg = true;
            ErrDlg.Open(data, (int ret) =>
			{
                waitDlg = false;
            });
			while(waitDlg)
			{
				yield return null;
			}
		}
		ErrDlg.CloseBg();

		isInfoWebView = false;
        is1stLoad = false;
		isItemSelect = false;
        yield return null;
	}

    public void OnInfoWebViewError(string callbackdata)
    {
        InfoWebView.hidden(true);
		StartCoroutine(_NetError());
    }

	/// <summary>
	/// Opens the privilege's page only when eb.url is set; in item-exchange mode the list object is
	/// hidden under the view.
	/// </summary>
	public void OnCallInfoButton(exchange_button eb)
	{
		if (isReturnOK)
		{
			return;
		}

		if (isInfoWebView)
		{
			return;
		}

		if (isLoading)
		{
			return;
		}

		if (isExchangeItem)
		{
			return;
		}
		
		if(!string.IsNullOrEmpty(eb.url))
		{
			switch(s_RankingMode)
			{
			case RankingMode.RM_FLTEXCHANGE:
				break;
			case RankingMode.RM_ITEMEXCHANGE:
				m_itemexchangeObj.SetActive(false);
				break;
			}
			SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
			ShowInfoWeb(eb.url);
		}
	}

    /** CharaSelectMode **/
    public void OnReturnCardSort(GameObject go)
    {
		// Card sort closed without a change: only the shortcut location and the flag are restored,
		// and the list is not rebuilt.
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
        isOpenCardSort = false;
    }

    /// <summary>
    /// After the card-sort filter closes, goes to the first page and rebuilds from cached items; go
    /// is passed to initSub, which destroys it after the item list is shown.
    /// </summary>
    public void OnCloseCardSort(GameObject go)
    {
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
        isOpenCardSort = false;
		m_ExchangeDispTopIndex = 0;
		StartCoroutine(_resetSub(false, go));
    }

    bool isOpenCardSort = false;
    bool isSCMenuOn = false;
    /// <summary>
    /// Unloads any loaded CardSort scene, sets its gift mode and loads it again additively.
    /// </summary>
    public void OnClickOpenSelect()
    {
	    isOpenCardSort = true;
		SceneManager.UnloadScene("CardSort");
		CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_GIFT;
		SceneManager.LoadScene("CardSort", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Set when an exit is pending; Update performs it after the fade, and most handlers ignore
    /// input in the meantime.
    /// </summary>
    public bool isReturnOK = false;
	/// <summary>
	/// With the web view open, this closes the view once it has loaded and ignores the press while
	/// it is still loading. Otherwise it fades out toward s_RankingFrom. An item list opened from
	/// the item exchange goes back to the Ranking scene in RM_ITEMEXCHANGE and sets s_RankingFrom
	/// to "ShopLoader" for the next return; any other origin is used as the scene name and then
	/// cleared.
	/// </summary>
	public void OnClickReturn()
	{
		if (MsgDlg.IsBgOpening())
        {
            return;
        }

		if (isReturnOK)
		{
			return;
		}
		
		if (isLoading)
		{
			return;
		}
		
		if (isInfoWebView)
		{
            if (isInfoWebViewDone)
            {
                InfoWebView.hidden(true);
				SceneLoader.s_inst.FadeIn(0f);
				SceneLoader.s_inst.FadePostionSet(0f,0f);
				switch(s_RankingMode)
				{
				case RankingMode.RM_FLTEXCHANGE:
					m_title.spriteName = "head_exchange";
					break;
				case RankingMode.RM_ITEMEXCHANGE:
					m_itemexchangeObj.SetActive(true);
					m_title.spriteName = "head_itemexchange";
					break;
				}
				isInfoWebView = false;
                is1stLoad = false;
                isInfoWebViewDone = false;
		isItemSelect = false;
            }
            
        }
		else
		{
			if (isExchangeItem)
			{
				return;
			}

			if (isItemSelect)
			{
				return;
			}

			SceneLoader.s_inst.FadeOut(0.2f);
			TeamInfo.jsontext = null;
			if(s_RankingFrom == "Ranking")
			{
				s_RankingMode = RankingMode.RM_ITEMEXCHANGE;
				sname = s_RankingFrom;
				s_RankingFrom = "ShopLoader";
			}
			else
			{
				sname = s_RankingFrom;
				s_RankingFrom = null;
			}
			isReturnOK = true;
		}
    }

    /// <summary>
    /// Passes fl with argument 1 to each bound BtnOpe; _resetSub disables them for a rebuild and
    /// enables them again afterwards.
    /// </summary>
    private void SetBtnActive(bool fl)
    {
        if(boTop != null)
        {
            boTop.SetActive(fl, 1);
        }
	    
        if(boN != null)
        {
            boN.SetActive(fl, 1);
        }
        
        if(boB != null)
        {
            boB.SetActive(fl, 1);
        }

        if(boUpper != null)
        {
            boUpper.SetActive(fl, 1);
        }
        
        if(boLower != null)
        {
            boLower.SetActive(fl, 1);
        }
	    
        if(boSort != null)
        {
            boSort.SetActive(fl, 1);
        }
    }

    /// <summary>
    /// Starts the BP recovery sequence; the PVP modes set the web view's additive parent to "Shop"
    /// while it runs. If the callback reports true, the screen leaves through the shortcut path;
    /// otherwise the shortcut location is registered again.
    /// </summary>
    public void OnClickBPRecover()
    {
		if(isReturnOK)
		{
			return;
		}

		if(isInfoWebView)
		{
			return;
		}

		if(isLoading)
		{
			return;
		}
		
		if(isExchangeItem)
		{
			return;
		}

		if(isItemSelect)
		{
			return;
		}

		if(s_RankingMode == RankingMode.RM_PVP_SELECTED || s_RankingMode == RankingMode.RM_PVP)
		{
			InfoWebView.AdditiveParentName = "Shop";
		}
		BPRecoverSeq.StartSeq((b1)=>
		{
			if(s_RankingMode == RankingMode.RM_PVP_SELECTED || s_RankingMode == RankingMode.RM_PVP)
			{
				InfoWebView.AdditiveParentName = null;
			}
			if(b1)
			{
				NotifySC();
			}
			else
			{
				if(s_RankingMode == RankingMode.RM_PVP || s_RankingMode == RankingMode.RM_PVP_SELECTED)
				{
					ShortCutCtrl.SetUp(ShortCutCtrl.Location.Event, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
				}
				else
				{
					ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, new ShortCutCtrl.CheckFunc(CheckSC), NotifySC);
				}
			}
		}, 0);
	}

    /// <summary>
    /// Leaves through MyPageV2Kicker, with PlayerPrefs keys naming the next and back scenes. The
    /// scroll position and the current list JSON are saved first, so a later PVP visit restores
    /// them in _init_EndPoints and initSub.
    /// </summary>
    public void OnClickCP()
	{
		if (isReturnOK)
		{
			return;
		}

		if (isInfoWebView)
		{
			return;
		}

		if (isLoading)
		{
			return;
		}

		if (isExchangeItem)
		{
			return;
		}

		if (isItemSelect)
		{
			return;
		}

		SaveScrPos();
		TeamInfo.s_supportjsontext = TeamInfo.jsontext;
		TeamInfo.jsontext = null;
		PlayerPrefs.SetString("mv2kNext", "CommuSelect");
		PlayerPrefs.SetString("mv2kBack", "Ranking");
		sname = "MyPageV2Kicker";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
		BtnHolder.SetActiveLate("button_cp", false);
	}

	/// <summary>
	/// Shows the player-level info when no other state blocks input.
	/// </summary>
	public void OnClickLV()
	{
		if (isReturnOK)
		{
			return;
		}

		if (isInfoWebView)
		{
			return;
		}

		if (isLoading)
		{
			return;
		}

		if (isExchangeItem)
		{
			return;
		}

		if (isItemSelect)
		{
			return;
		}

		ParamWatcher.s_inst.DispPlayerLvInfo();
	}

	// ゲームアプリ内ショートカットメニューチェック関数
	private bool CheckSC()
	{
		// Shortcut-menu check: it refuses while a dialog, an exit, a load, an exchange or a
		// selection is active, or while the web view is still loading. A loaded web view is hidden
		// and isSCMenuOn is set, so Update can show it again.
		if(MsgDlg.IsBgOpening())
        {
            return false;
        }

		if (isReturnOK)
		{
			return false;
		}

		if (isLoading)
		{
			return false;
		}

		if (isExchangeItem)
		{
			return false;
		}

		if (isItemSelect)
		{
			return false;
		}

		if (isInfoWebView)
		{
			if(!isInfoWebViewDone)
			{
				return false;
			}
			// メニュー表示時は白い画面用Webのクロスが見えないようにWebView自体を非表示に
			InfoWebView.hidden(true);
			isSCMenuOn = true;
		}

		return true;
    }

	/// <summary>
	/// Called when a shortcut is chosen. PVP modes save the scroll position and the list JSON for
	/// the return, as OnClickCP does, and the exit then goes through ShortCutCtrl.Jump in Update.
	/// When the menu has hidden a web view, the fade overlay is only repositioned instead of fading
	/// out.
	/// </summary>
	private void NotifySC()
	{
		s_RankingFrom = null;
		if(s_RankingMode == RankingMode.RM_PVP || s_RankingMode == RankingMode.RM_PVP_SELECTED)
		{
			SaveScrPos();
			TeamInfo.s_supportjsontext = TeamInfo.jsontext;
		}
		TeamInfo.jsontext = null;
		sname = "shortcut";
		isReturnOK = true;
		if(isSCMenuOn)
		{
			SceneLoader.s_inst.FadePostionSet(0f, 0f);
		}
		else
		{
			SceneLoader.s_inst.FadeOut(0.2f);
		}
	}

	/// <summary>
	/// Clears the selection lock before taking the shortcut exit from the card-sort flow.
	/// </summary>
	private void OnReturnCardSortSC()
	{
		isItemSelect = false;
		NotifySC();
	}

	public void OnCloseFriendDataSC()
	{
		isItemSelect = false;
		NotifySC();
	}

	/// <summary>
	/// Stores the offset from scrPosOrg; an origin of (0,100,0) and a current position of (0,340,0)
	/// give (0,240,0), which initSub adds back with MoveRelative.
	/// </summary>
	public void SaveScrPos()
	{
		scrPos = m_ListView.transform.localPosition - scrPosOrg;
	}
}
