/*
 * Runs the last screen before a battle starts. Start waits for the ADV system, then _init merges
 * fresh deck data into the team JSON, picks the deck, loads assets and calls initSub, which builds
 * the models and stat panels and sets isGOOK to unlock input. The flags isGOOK, isDeck,
 * isOpenCardSort and isReturnOK gate every click handler. Deck-rule checks read the event
 * condition. Pressing Go calls the battle endpoint, fills BattleInfo2 and picks a destination in
 * sname. Update then changes scene once the fade-out ends and any battle preload has stopped.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System.Threading;

public partial class Mission_FinalCheck : MonoBehaviour
{
	/// <summary>
	/// Non-null while a tutorial is running. In that case the card detail scene is not loaded,
	/// shortcuts are refused, Go skips the server call, and Update leaves through
	/// Tutorial.SaveAndCheckNext.
	/// </summary>
	private Tutorial.Progress tutoProg = null;
	
	/// <summary>
	/// Set in Start and cleared by Update once the scene loader's fade has finished.
	/// </summary>
	private bool isSLoading = false;
	
	/// <summary>
	/// resetSub indexes these roots with swapindex[1]. Every model with a CapsuleCollider under
	/// that root is destroyed when the deck changes.
	/// </summary>
	public Transform[] m_SDCHRootPostions;
	public Transform[] m_SDCHPostions;

	public Camera m_SDCamera;

	public GameObject m_guiroot;

	/// <summary>
	/// The panel arrays are grouped five per deck view, and a slot's index is position - 1 + 5 *
	/// group. Positions 1 to 4 are deck members and the fifth slot is the support. For example,
	/// position 3 in group 1 maps to 3 - 1 + 5 = 7, and the support of group 1 maps to 9.
	/// </summary>
	public Transform[] m_GraphsRootPostions;
	public GameObject[] m_Graphs;
	public Transform[] m_GraphsBGRootPostions;
	public GameObject[] m_GraphBGs;

	public Camera m_NGUICamera;

	public UIButton m_GoBottan;

	public UILabel m_deckMax;
	public UILabel m_deckNo;
	public GameObject arrowL;
	public GameObject arrowR;

	public GameObject pvproot;
	public UIButton m_Tactics;

	public UILabel m_deckLv;
	public UILabel m_deckLvEnemy;

	public UILabel m_tacticsName;
	public GameObject m_strongMark;
	public KeyNamePrefab m_tacticsKeyNames;

	public UISprite m_GoImage;
	public UISprite m_conditionBase;
	public UILabel m_condition;

	public UISprite m_deckSelDowne;
	public UISprite m_deckSelUp;

	public TweenCtrl[] m_twee;

	public Transform[] m_pvpPostion;

	/// <summary>
	/// Becomes true only at the end of initSub and is cleared when Go is accepted. While it is
	/// false, most handlers return at once, which stops a second press of Go.
	/// </summary>
	private bool isGOOK = false;

	/// <summary>
	/// deckCount is the number of selectable decks. deckNo is zero-based, and the up/down handlers
	/// clamp it to 0 .. deckCount - 1.
	/// </summary>
	private int deckCount;
	private int deckNo;

	public enum FinalCheckMode
	{
		FCM_NORMAL,
		FCM_PVP,
	};
	/// <summary>
	/// The scene that opens this screen sets this before loading it. Awake and _Go branch on it,
	/// and PvP skips the support list.
	/// </summary>
	public static FinalCheckMode s_FinalCheckMode = FinalCheckMode.FCM_NORMAL;

	/// <summary>
	/// Holds the scene that Return goes back to. The value "Ranking" also switches the ranking
	/// mode, and the field is cleared after use.
	/// </summary>
	public static string s_FinalCheckFrom = null;
	
	/// <summary>
	/// The chosen tokusei card, set by PropertySelect. The PID is sent to the server with the
	/// battle request.
	/// </summary>
	public static string deckTokuseiSelectID;
	public static string deckTokuseiSelectCID;
	public static string deckTokuseiSelectPID;

	public static TokuseiInfo tokuseiInfo = null;

	public static int tokuseiLv = 0;
	
	/// <summary>
	/// Awake loads this from the "PVPMyTactics" pref, defaulting to Manual. It is sent with the PvP
	/// battle request and stored in the quest parameters.
	/// </summary>
	public static BattleInfo2.NPCCmd pvpTactics = BattleInfo2.NPCCmd.Auto;

	public static string s_battleLoadingTipsName = null;

	/// <summary>
	/// Holds the event condition for the Chapters2, Events and Campaign tabs, and null for
	/// Chapters1 and Training. When it is null, the monolithcode check and the title both treat the
	/// deck as unrestricted.
	/// </summary>
	private JSONObject conditionJsonObj = null;
	
	public string[] m_downloadPrefabNames;

	public GameObject playerrank;

	/// <summary>
	/// Filled from the "decks" array of the team JSON. supportsArray is filled only in normal mode
	/// and stays null in PvP.
	/// </summary>
	private JSONArray decksArray;
	private JSONArray supportsArray;

	/// <summary>
	/// Static cache of tokusei icon textures keyed by asset name, so each icon bundle is loaded
	/// once. OnDestroy clears it.
	/// </summary>
	public static Dictionary< string,Texture > TokuseiIconTexture = new Dictionary< string,Texture >();

	public static bool isPointEvent = false; 
	public static string eventPlannningType = null;

	public static int deckMaxLv = -1;
	
	/// <summary>
	/// int.MaxValue means no tokusei slot has been chosen yet. Otherwise it holds the 1-based
	/// position of the chosen card.
	/// </summary>
	public static int deckTokuseiSelectPostion = int.MaxValue;

	public static Mission_FinalCheck s_inst = null;

	/// <summary>
	/// Request id of the asset bundle load in progress. Each loader unloads it and resets it to
	/// null when done.
	/// </summary>
	string ldReqId = null;
	
	private Vector3 orgSDPos;
	private Vector3 orgNGPos;

	private Vector3 orgSDPos0;
	private Vector3 orgNGPos0;
	
	/// <summary>
	/// True while resetSub rebuilds the view after a deck change. It blocks Go, further deck
	/// switches and property selection.
	/// </summary>
	private bool isDeck = false;
	
	private bool isTweenStart;
	
	private bool isConditionOK = true;
	
	/// <summary>
	/// Once true, every click handler returns and Update drives the exit to sname after the
	/// fade-out.
	/// </summary>
	private bool isReturnOK = false;

	private string sname;
	
	/// <summary>
	/// True while the property view or the CardSort scene is open on top of this screen. The
	/// callbacks that close those views reset it.
	/// </summary>
	private bool isOpenCardSort;

	/// <summary>
	/// resetSub reads these per-slot flags. Any slot whose flag is false has its panels reset after
	/// the rebuild.
	/// </summary>
	private bool[] isOn = new bool[5];
	private int[] swapindex = new int[]{0,1,2};


	/// <summary>
	/// Drops the references, releases inactive NGUI draw calls and unloads unused assets. It also
	/// clears the static icon cache so the cached textures can be unloaded.
	/// </summary>
	void OnDestroy()
	{
		tutoProg = null;

		m_SDCHRootPostions	= null;
		m_SDCHPostions		= null;
		
		m_SDCamera			= null;
		
		m_guiroot			= null;
		
		m_GraphsRootPostions= null;
		m_Graphs			= null;
		m_GraphBGs			= null;
		
		m_NGUICamera		= null;
		
		m_GoBottan			= null;
		
		m_deckMax			= null;
		m_deckNo			= null;
		arrowL				= null;
		arrowR				= null;

		pvproot				= null;
		m_Tactics			= null;

		m_deckLv			= null;
		m_deckLvEnemy		= null;

		m_strongMark		= null;
		m_tacticsName		= null;

		m_GoImage			= null;
		m_conditionBase		= null;
		m_condition			= null;

		m_deckSelDowne		= null;
		
		m_deckSelUp			= null;
		
		m_twee				= null;

		m_pvpPostion		= null;
		
		conditionJsonObj	= null;
		
		decksArray			= null;
		supportsArray		= null;

		isOn				= null;
		swapindex			= null;

		playerrank			= null;

		UIDrawCall.ReleaseInactive();
		Resources.UnloadUnusedAssets();
		
		if (TokuseiIconTexture != null)
		{
			TokuseiIconTexture.Clear();
		}
	}
	
	/// <summary>
	/// Runs only after a return from deck edit or a shortcut, when TeamInfo.s_supportjsontext holds
	/// the saved team JSON. It fetches current deck data and replaces the saved "deck" and "decks"
	/// with it, producing TeamInfo.jsontext for _init to parse.
	/// </summary>
	IEnumerator _init_EndPoints()
	{
		int st = 0;
		string txt = string.Empty;
		// The callback copies the status and body into locals that are read after ExCall
		// completes. A status of 0 means success.
		System.Action< int,string > epact = delegate(int _st, string _txt) {
			st = _st;
			txt = _txt;
		};
		if (TeamInfo.s_supportjsontext != null)
		{
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(),epact,true));
		// On failure the player is sent home and the screen's set-up stops there.
		if (st != 0)
		{
			yield return StartCoroutine(ErrDlg.OpenSAErr(st,true));
			SceneLoader.GoHomeWithLogin();
			StopAllCoroutines();
			yield break;
		}
		JSONObject deckJsonObj = JSONObject.Parse(txt);

		JSONObject jsonSObj = JSONObject.Parse(TeamInfo.s_supportjsontext);
		// Cleared so that a later entry does not merge the same saved JSON again.
		TeamInfo.s_supportjsontext = null;

		// The stale keys are removed before the fresh values are added, so each key holds only the
		// server's current data.
		jsonSObj.Remove("deck");
		jsonSObj.Remove("decks");
			
		jsonSObj.Add("deck",deckJsonObj["deck"]);
		jsonSObj.Add("decks",deckJsonObj["decks"]);

		TeamInfo.jsontext = jsonSObj.ToString();
		}
	}
	
	/// <summary>
	/// Depth-first search. It first tries a direct child with that name, then recurses into each
	/// child in order. It returns the first match, or null when nothing matches.
	/// </summary>
	private static Transform FindModelNode(Transform trans, string name)
	{
		Transform t = trans.FindChild(name);
		if(t == null)
		{
			if (trans.childCount > 0)
			{
				foreach (Transform tt in trans)
				{
					t = FindModelNode(tt, name);
					if (t != null)
					{
						break;
					}
				}
			}
		}
		return t;
	}

	/// <summary>
	/// An empty id ends at once. Otherwise the method queues an SD load on CModelHolder and polls
	/// its fin flag once per frame. It then places the model at the local origin of sdpostion and
	/// moves graphGO to the screen point of the model's "SDCH_gauge02" node, or of the model root
	/// if that node is absent.
	/// </summary>
	public IEnumerator _SetCharaOnTransform2(string sdmodelID,Transform sdpostion,GameObject graphGO,int index)
	{
		if (string.IsNullOrEmpty(sdmodelID))
		{
			yield break;
		}
		
		CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
		smi.sdmodel_id = sdmodelID;
		CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDLoad,smi);
		for (;;)
		{
			if (cmdtag.fin)
			{
				break;
			}
			yield return null;
		}

		if (cmdtag.mi.go == null)
		{
			yield break;
		}

		// The loaded object is read from smi, the same info object that was passed to CmdEntry.
		GameObject model = smi.go;

		model.name = smi.sdmodel_id;

		model.transform.parent = sdpostion;
		model.transform.localPosition = Vector3.zero;

		model.transform.localRotation = Quaternion.Euler(0,0,0);
		
		if (graphGO != null)
		{
			Vector2 sdposs = m_SDCamera.WorldToScreenPoint(model.transform.position);
			{
				Transform t = FindModelNode(model.transform,"SDCH_gauge02");
				if (t != null)
				{
					sdposs = m_SDCamera.WorldToScreenPoint(t.gameObject.transform.position);
				}
			}
			Vector3 guiposs = m_NGUICamera.WorldToScreenPoint(graphGO.transform.position);
			// Screen x and y come from the SD camera and depth comes from the NGUI camera, so the
			// conversion back to world space lands on the GUI object's own plane.
			Vector3 guipossw = new Vector3(sdposs.x,sdposs.y,guiposs.z);
			
			graphGO.transform.position = m_NGUICamera.ScreenToWorldPoint(guipossw);
		}

		yield return true;
	}

	/// <summary>
	/// Merges the charas of the first s_selectUseDecksCount decks into one array. Each entry is
	/// tagged with its zero-based deck index in "deck_num". For example, two decks of four charas
	/// give eight entries whose deck_num is 0 or 1.
	/// </summary>
	private JSONValue MakeAllDeckCharas()
	{
		JSONValue va = null;
		
		JSONArray charas = new JSONArray();

		for (int index=0;index<Mission_Top2.s_selectUseDecksCount;index++)
		{
			JSONValue deckJson1 = decksArray[index].Obj["charas"];
			JSONArray deckJsonArray1 = deckJson1.Array;
			foreach (JSONValue v1 in deckJsonArray1)
			{
				v1.Obj.Add("deck_num",index);
				charas.Add(v1);
			}
		}
		
		va = new JSONValue(
			new JSONObject() {
				{"charas",charas}
			});
		
		return va;
	}
	
	/// <summary>
	/// Returns -1 when the rule does not apply (null input, no master rule, or a zero limit), 0
	/// when it is broken and 1 when it holds. unique_mst_chara_id is used as the maximum count per
	/// mst_chara_id. For example, with a limit of 1, two entries of the same id count 2 &gt; 1 and
	/// give 0.
	/// </summary>
	public int Decision_UniqueMstCharaID(string deck_rule_id,JSONValue deck,int deck_no = -1,int postion = -1)
	{
		if (deck_rule_id == null)
		{
			return -1;
		}
		if (deck == null)
		{
			return -1;
		}
		
		if (ParamWatcher.mst_deck_rule_array == null)
		{
			return -1;
		}
		
		MstDeckRule mstDeckRule = ParamWatcher.mst_deck_rule_array.GetMaster(deck_rule_id);
		if (mstDeckRule == null)
		{
			return -1;
		}
		
		if (mstDeckRule.unique_mst_chara_id == 0)
		{
			return -1;
		}
		
		int chartMax = mstDeckRule.unique_mst_chara_id;
		
		int ret = 1;
		
		JSONValue chartsJsonValue = deck.Obj["charas"];
		JSONArray chartsJsonArray = chartsJsonValue.Array;
		Dictionary<string,int> dics = new Dictionary<string, int>();

		foreach (JSONValue v in chartsJsonArray)
		{
			string mstcharaID = v.Obj.GetString("mst_chara_id");
			if(dics.ContainsKey(mstcharaID))
			{
				dics[mstcharaID]++;
			}
			else
			{
				dics.Add(mstcharaID, 1);
			}
		}
		// With no position, every id in the deck is checked against the limit. With a position,
		// only the chara in that slot of deck_no is checked. An entry without "deck_num" takes
		// deck_no, so single-deck data always matches.
		if(postion == -1)
		{
			foreach (string s in dics.Keys)
			{
				if (dics[s] > chartMax)
				{
					ret = 0;
				}
			}
		}
		else
		{
			foreach (JSONValue v in chartsJsonArray)
			{
				int pos = (int)v.Obj.GetNumber("position");
				double chardno;
				if (!v.Obj.TryGetNumber("deck_num", out chardno))
				{
					chardno = deck_no;
				}
				
				if (pos == postion && chardno == deck_no)
				{
					string mstcharaID = v.Obj.GetString("mst_chara_id");
					if (dics[mstcharaID] > chartMax)
					{
						ret = 0;
						break;
					}
				}
			}			
		}
		return ret;
	}
	
	/// <summary>
	/// Hides the condition banner first. It is shown with the rule's name only when the condition
	/// has a rule id that exists in the master table.
	/// </summary>
	private void SetConditionTitle()
	{
		m_conditionBase.enabled = false;
		m_condition.enabled = false;

		if (conditionJsonObj != null)
		{
			string mstDeckRuleID = JsonUtil.GetString(conditionJsonObj,"mst_deck_rule_id",null);
			if (mstDeckRuleID != null)
			{
				if (ParamWatcher.mst_deck_rule_array != null)
				{
					MstDeckRule mi = ParamWatcher.mst_deck_rule_array.GetMaster(mstDeckRuleID);

					if (mi != null)
					{
						m_conditionBase.enabled = true;
						m_condition.enabled = true;

						m_condition.text = mi.name;
					}
				}
			}
		}
	}
	
	public int DecisionSupport_RequireMstCharaID(string deck_rule_id,string cid)
	{
		if (deck_rule_id == null)
		{
			return -1;
		}
		
		if (ParamWatcher.mst_deck_rule_array == null)
		{
			return -1;
		}
		
		MstDeckRule mstDeckRule = ParamWatcher.mst_deck_rule_array.GetMaster(deck_rule_id);
		if (mstDeckRule == null)
		{
			return -1;
		}

		return -1;
	}
	
	/// <summary>
	/// Checks a support id against the rule's allow list: 1 if the id is listed, 0 if not, and -1
	/// when there is no rule or the list is empty.
	/// </summary>
	public int DecisionSupport_AllowMstCharaID(string deck_rule_id,string cid)
	{
		if (deck_rule_id == null)
		{
			return -1;
		}
		
		if (ParamWatcher.mst_deck_rule_array == null)
		{
			return -1;
		}
		
		MstDeckRule mstDeckRule = ParamWatcher.mst_deck_rule_array.GetMaster(deck_rule_id);
		if (mstDeckRule == null)
		{
			return -1;
		}
		
		if (mstDeckRule.allow_mst_chara_id.Length == 0)
		{
			return -1;
		}
		
		int ret = 0;
		
		for (int ti=0;ti<mstDeckRule.allow_mst_chara_id.Length;ti++)
		{
			if (mstDeckRule.allow_mst_chara_id[ti] == cid)
			{
				ret = 1;
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// For the whole deck, each required id must appear at least once, and the results are combined
	/// with AND. For example, if the rule requires {A, B} and the deck holds only A, the result is
	/// 1 &amp; 1 &amp; 0 = 0. For one slot, the chara there must be one of the required ids. An
	/// empty slot leaves the result at 1.
	/// </summary>
	public int Decision_RequireMstCharaID(string deck_rule_id,JSONValue deck,int deck_no = -1,int postion = -1)
	{
		if (deck_rule_id == null)
		{
			return -1;
		}
		if (deck == null)
		{
			return -1;
		}
		
		if (ParamWatcher.mst_deck_rule_array == null)
		{
			return -1;
		}
		
		MstDeckRule mstDeckRule = ParamWatcher.mst_deck_rule_array.GetMaster(deck_rule_id);
		if (mstDeckRule == null)
		{
			return -1;
		}
		
		if (mstDeckRule.require_mst_chara_id.Length == 0)
		{
			return -1;
		}
		
		int ret = 1;
		
		JSONValue chartsJsonValue = deck.Obj["charas"];
		JSONArray chartsJsonArray = chartsJsonValue.Array;
		if(postion == -1)
		{
			for (int ti=0;ti<mstDeckRule.require_mst_chara_id.Length;ti++)
			{
				int ret0 = 0;

				foreach (JSONValue v in chartsJsonArray)
				{
					string mstcharaID = v.Obj.GetString("mst_chara_id");
					
					{
						if (mstDeckRule.require_mst_chara_id[ti] == mstcharaID)
						{
							ret0 = 1;
							break;
						}
					}
				}
				ret &= ret0;
			}
		}
		else
		{
			foreach (JSONValue v in chartsJsonArray)
			{
				int pos = (int)v.Obj.GetNumber("position");
				double chardno;
				if (!v.Obj.TryGetNumber("deck_num", out chardno))
				{
					chardno = deck_no;
				}
				
				if (pos == postion && chardno == deck_no)
				{
					string mstcharaID = v.Obj.GetString("mst_chara_id");
					ret = 0;
					
					for (int ti=0;ti<mstDeckRule.require_mst_chara_id.Length;ti++)
					{
						if (mstDeckRule.require_mst_chara_id[ti] == mstcharaID)
						{
							ret = 1;
							break;
						}
					}
				}
			}			
		}
		
		return ret;
	}
	
	/// <summary>
	/// For the whole deck, every chara must be on the allow list; an empty deck yields 1. For one
	/// slot, only that slot's chara is tested. An empty allow list returns -1, meaning no
	/// restriction.
	/// </summary>
	public int Decision_AllowMstCharaID(string deck_rule_id,JSONValue deck,int deck_no = -1,int postion = -1)
	{
		if (deck_rule_id == null)
		{
			return -1;
		}
		if (deck == null)
		{
			return -1;
		}
		
		if (ParamWatcher.mst_deck_rule_array == null)
		{
			return -1;
		}
		
		MstDeckRule mstDeckRule = ParamWatcher.mst_deck_rule_array.GetMaster(deck_rule_id);
		if (mstDeckRule == null)
		{
			return -1;
		}
		
		if (mstDeckRule.allow_mst_chara_id.Length == 0)
		{
			return -1;
		}
		
		int ret = 1;
		
		JSONValue chartsJsonValue = deck.Obj["charas"];
		JSONArray chartsJsonArray = chartsJsonValue.Array;
		if(postion == -1)
		{
			foreach (JSONValue v in chartsJsonArray)
			{
				string mstcharaID = v.Obj.GetString("mst_chara_id");
				int ret0 = 0;
				for (int ti=0;ti<mstDeckRule.allow_mst_chara_id.Length;ti++)
				{
					if (mstDeckRule.allow_mst_chara_id[ti] == mstcharaID)
					{
						ret0 = 1;
						break;
					}
				}
				ret &= ret0;
			}
		}
		else
		{
			foreach (JSONValue v in chartsJsonArray)
			{
				int pos = (int)v.Obj.GetNumber("position");
				double chardno;
				if (!v.Obj.TryGetNumber("deck_num", out chardno))
				{
					chardno = deck_no;
				}
				if (pos == postion && chardno == deck_no)
				{
					string mstcharaID = v.Obj.GetString("mst_chara_id");
					ret = 0;
					for (int ti=0;ti<mstDeckRule.allow_mst_chara_id.Length;ti++)
					{
						if (mstDeckRule.allow_mst_chara_id[ti] == mstcharaID)
						{
							ret = 1;
							break;
						}
					}
				}
			}			
		}
		
		return ret;
	}
	
	/// <summary>
	/// Adds rarity + 1 for each chara and compares the sum with the cap. For example, rarities 0, 1
	/// and 2 sum to 1 + 2 + 3 = 6, which gives 0 against a cap of 5 and 1 against a cap of 6. A cap
	/// of 0 returns -1, meaning no cap.
	/// </summary>
	public int Decision_TotalRareMax(int totalRare,JSONValue deck)
	{
		if (deck == null)
		{
			return -1;
		}
		if (totalRare == 0)
		{
			return -1;
		}
		
		int rtr = 0;
		
		JSONValue chartsJsonValue = deck.Obj["charas"];
		JSONArray chartsJsonArray = chartsJsonValue.Array;
		foreach (JSONValue v in chartsJsonArray)
		{
			string pid = v.Obj.GetString("mst_persona_id");
			
			PersonalityInfo chinfo = PersonalityInfo.Find(pid);
			rtr += (int)chinfo.m_rarity + 1;
		}
		
		if (rtr > totalRare)
		{
			rtr = 0;
		}
		else
		{
			rtr = 1;
		}
		
		return rtr;
	}
	
	public bool isMonolithcodeMode()
	{
		if (conditionJsonObj == null)
		{
			return false;
		}
		
		switch (JsonUtil.GetString(conditionJsonObj,"type",string.Empty))
		{
		case "monolithcode":
		case "monolithcode_large":
			return true;
		}
		
		return false;
	}
	
	public bool isCaptainMode()
	{
		if (conditionJsonObj == null)
		{
			return false;
		}
		
		switch (JsonUtil.GetString(conditionJsonObj,"type",string.Empty))
		{
		case "captain":
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// In monolithcode or captain mode, the deck passes only if some chara sits at position 4. With
	/// several decks, that chara must also carry deck_num 0. An entry without deck_num counts as -1
	/// and never matches. Every other mode passes.
	/// </summary>
	public bool GetConditionForMonolithcode(JSONValue deckJson)
	{
		if (conditionJsonObj == null)
		{
			return true;
		}
		
		if (isMonolithcodeMode() || isCaptainMode())
		{
			JSONValue chartsJsonValue = deckJson.Obj["charas"];
			JSONArray chartsJsonArray = chartsJsonValue.Array;
			
			bool r = false;
			
			if (Mission_Top2.s_selectUseDecksCount != 0)
			{
				foreach (JSONValue v in chartsJsonArray)
				{
					int pos = (int)v.Obj.GetNumber("position");
					double cdo;
					if (!v.Obj.TryGetNumber("deck_num", out cdo))
					{
						cdo = -1;
					}
					if (pos == 4 && cdo == 0)
					{
						r= true;
					}
				}
			}
			else
			{
				foreach (JSONValue v in chartsJsonArray)
				{
					int pos = (int)v.Obj.GetNumber("position");
					if (pos == 4)
					{
						r= true;
					}
				}
			}
			
			return r;
		}

		return true;
	}
	
	/// <summary>
	/// Starts from the monolithcode result. Any rule check that returns 0 makes the result false,
	/// while -1 and 1 leave it unchanged. Without a rule id, only the monolithcode result counts. A
	/// missing "total_rare_max" becomes 0, so the rarity cap is skipped.
	/// </summary>
	public bool GetConditionDeckNo(JSONObject cJsonObj,JSONValue deckJson)
	{
		if (cJsonObj == null)
		{
			return GetConditionForMonolithcode(deckJson);
		}
		
		bool result = GetConditionForMonolithcode(deckJson); 
		
		string mstDeckRuleID;
		if (!cJsonObj.TryGetString("mst_deck_rule_id", out mstDeckRuleID))
		{
			return GetConditionForMonolithcode(deckJson);
		}
		
		double trm = 0.0;
		int totalRareMax = 0;
		if (cJsonObj.TryGetNumber("total_rare_max", out trm))
		{
			totalRareMax = (int)trm;
		}
		
		switch (Decision_AllowMstCharaID(mstDeckRuleID,deckJson))
		{
		case -1:
			break;
		case 0:
			result = false;
			break;
		case 1:
			break;
		}

		switch (Decision_RequireMstCharaID(mstDeckRuleID,deckJson))
		{
			case -1:
				break;
			case 0:
				result = false;
				break;
			case 1:
				break;
		}
		
		switch (Decision_UniqueMstCharaID(mstDeckRuleID,deckJson))
		{
		case -1:
			break;
		case 0:
			result = false;
			break;
		case 1:
			break;
		}
		
		switch (Decision_TotalRareMax(totalRareMax,deckJson))
		{
		case -1:
			break;
		case 0:
			result = false;
			break;
		case 1:
			break;
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns the master rule's JSON with "total_rare_max" added, or 0 when the condition has
	/// none. It returns null when the rule id or the master entry is missing.
	/// </summary>
	public JSONObject GetDeckRule(JSONObject cJsonObj)
	{
		string mstDeckRuleID;
		if (!cJsonObj.TryGetString("mst_deck_rule_id", out mstDeckRuleID))
		{
			return null;
		}
		
		double trm = 0.0;
		int totalRareMax = 0;
		if (cJsonObj.TryGetNumber("total_rare_max", out trm))
		{
			totalRareMax = (int)trm;
		}

		if (ParamWatcher.mst_deck_rule_array == null)
		{
			return null;
		}
		
		JSONObject mstDeckRule = ParamWatcher.mst_deck_rule_array.GetJsonObject(mstDeckRuleID);
		if (mstDeckRule == null)
		{
			return null;
		}
	
		mstDeckRule.Add("total_rare_max",totalRareMax);
		
		return mstDeckRule;
	}
	
	/// <summary>
	/// Per-slot check. pno 5 is the support slot and is tested against the allow list with pname.
	/// Other positions are tested within the merged multi-deck charas or the current deck at
	/// deckNo. Only the allow and unique checks can turn the result false here.
	/// </summary>
	bool GetConditionDeckNoPostion(JSONObject cJsonObj,int dno,int pno,string pname,string cname)
	{
		if (cJsonObj == null)
		{
			return true;
		}
		
		bool result = true; 

		string mstDeckRuleID;
		if (!cJsonObj.TryGetString("mst_deck_rule_id", out mstDeckRuleID))
		{
			return true;
		}
		
		if (pno != 5)
		{
			JSONValue jsonValue = null;

			if (Mission_Top2.s_selectUseDecksCount != 0)
			{
				jsonValue = MakeAllDeckCharas();
			}
			else
			{
				jsonValue = decksArray[deckNo];
			}

			switch (Decision_AllowMstCharaID(mstDeckRuleID,jsonValue,deckNo,pno))
			{
			case -1:
				break;
			case 0:
				result = false;
				break;
			case 1:
				break;
			}

			switch (Decision_RequireMstCharaID(mstDeckRuleID,jsonValue,deckNo,pno))
			{
			case -1:
				break;
			case 0:
				break;
			case 1:
				break;
			}

			switch (Decision_UniqueMstCharaID(mstDeckRuleID,jsonValue,deckNo,pno))
			{
		    case -1:
				break;
			case 0:
				result = false;
				break;
			case 1:
				break;
			}
		}
		else
		{
			switch (DecisionSupport_AllowMstCharaID(mstDeckRuleID,pname))
			{
			case -1:
				break;
			case 0:
				result = false;
				break;
			case 1:
				break;
			}

			switch (DecisionSupport_RequireMstCharaID(mstDeckRuleID,pname))
			{
			case -1:
				break;
			case 0:
				break;
			case 1:
				break;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Applies only the rarity cap to one deck. A null condition, or no cap, passes.
	/// </summary>
	bool GetConditionTotalRareMaxDeckNo(JSONObject cJsonObj,JSONValue deckJson)
	{
		if (cJsonObj == null)
		{
			return true;
		}
		
		bool result = true; 

		double trm = 0.0;
		int totalRareMax = 0;
		if (cJsonObj.TryGetNumber("total_rare_max", out trm))
		{
			totalRareMax = (int)trm;
		}
		
		switch (Decision_TotalRareMax(totalRareMax,deckJson))
		{
		case -1:
			break;
		case 0:
			result = false;
			break;
		case 1:
			break;
		}
			
		return result;
	}
	
	/// <summary>
	/// For a support, returns the persona id of the first booster in the costume position of the
	/// parsed SupportInfo. For a deck chara, returns BoosterDeck's costume persona. Returns null
	/// when there is none.
	/// </summary>
	string GetChengeCostume(string charaID,bool isSupport,JSONObject supportJson = null)
	{
		if (string.IsNullOrEmpty(charaID))
		{
			return null;
		}
		
		if (isSupport)
		{
			SupportInfo supportInfo = SupportInfo.ReadJson(supportJson);

			if (supportInfo != null)
			{
				if (supportInfo.m_boosters != null && supportInfo.m_boosters.Length > 0)
				{
					foreach (BoosterDeck.Persona boost in supportInfo.m_boosters)
					{
						if (boost.m_position == BoosterDeck.POS_COSTUME)
						{
							return boost.m_mst_persona_id;
						}
					}
				}
			}
		}
		else
		{
			string pid = BoosterDeck.GetCostumePersonaId(charaID);
			if (pid != null)
			{
				return pid;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Loads the player-rank prefab from the bundle named after the child object. It then merges
	/// deck data, parses TeamInfo.jsontext, picks the deck and starts initSub without waiting for
	/// it.
	/// </summary>
	IEnumerator _init(System.Action act)
	{
		string aname = null;
		playerrank_assets2 pac = gameObject.GetComponentInChildren<playerrank_assets2>();
		if (pac != null)
		{
			aname = pac.gameObject.name;
			
			AssetBundleContainer ac = null;
			bool end = false;
			ldReqId = AssetBundleMan.s_inst.Load(aname,delegate(AssetBundleContainer p) {
				ac = p;
				end = true;
			});
			// The load callback sets end. If the load failed, ac stays null and playerrank is left
			// as it was.
			while (!end)
			{
				yield return null;
			}
			if (ac != null)
			{
				yield return ac.LoadAsset< GameObject >(aname);
				playerrank = (GameObject)ac.AssetObj;
			}
			AssetBundleMan.s_inst.Unload(ldReqId);
			ldReqId = null;
		}

		yield return StartCoroutine(_init_EndPoints());
		
		JSONObject jsonObj = JSONObject.Parse(TeamInfo.jsontext);
		
		// DeckNo -1 means no deck was chosen earlier. The server's deck_num is 1-based, so for
		// example deck_num 3 becomes deckNo 2.
		if (TeamInfo.s_inst.DeckNo == -1)
		{
			JSONValue deckJson = jsonObj["deck"];
			deckNo = (int)deckJson.Obj["deck_num"].Number - 1;
		}
		else
		{
			deckNo = TeamInfo.s_inst.DeckNo;
		}
		
		// Multi-deck quests always show the first deck, and deckCount comes from
		// s_selectUseDecksCount instead of the length of "decks".
		if (Mission_Top2.s_selectUseDecksCount != 0)
		{
			deckNo = 0;
		}
		
		JSONValue decksJson = jsonObj["decks"];
		decksArray = decksJson.Array;
		
		if (Mission_Top2.s_selectUseDecksCount != 0)
		{
			deckCount = Mission_Top2.s_selectUseDecksCount;
		}
		else
		{
			deckCount = decksArray.Length;
		}

		if (s_FinalCheckMode == FinalCheckMode.FCM_NORMAL)
			{
			JSONValue suportJson = jsonObj["support"];
			supportsArray = suportJson.Array;
			}

		if (!string.IsNullOrEmpty(ShortCutCtrl.s_inst.m_MissionBGMStr))
		{
			SEADMan.PlayBGMDirect("sounds/bgm/" + ShortCutCtrl.s_inst.m_MissionBGMStr);
		}

		StartCoroutine( initSub() );
	}
	
	/// <summary>
	/// Loads each param asset's icon in turn and skips any asset already cached, so repeated assets
	/// within one TokuseiInfo are loaded once. A failed load adds nothing to the cache.
	/// </summary>
	public IEnumerator _DownloadTokuseiIconTexture(TokuseiInfo ti)
	{
		if (ti == null)
		{
			yield break;
		}
		AssetBundleContainer ac = null;
		bool end = false;
		foreach (TokuseiInfo.AddParam ap in ti.m_param)
		{
			if (!TokuseiIconTexture.ContainsKey(ap.m_asset))
			{
				end = false;
				ldReqId = AssetBundleMan.s_inst.Load(ap.m_asset,delegate(AssetBundleContainer p) {
					ac = p;
					end = true;
				});
				while (!end)
				{
					yield return null;
				}
				if (ac != null)
				{
					yield return ac.LoadAsset< Texture >(ap.m_asset);
					Texture t = (Texture)ac.AssetObj;
					TokuseiIconTexture.Add(ap.m_asset,t);
				}
				AssetBundleMan.s_inst.Unload(ldReqId);
				ldReqId = null;
			}
		}
	}

	/// <summary>
	/// Empty ids end at once. Otherwise the method finds the chosen card's tokusei and downloads
	/// its icons. It then paints property values on the panels of each deck chara at slot pos - 1 +
	/// 5 * index. The support, found by matching "user_id" to TeamInfo.s_selectSupport, is painted
	/// at slot 4 + 5 * index.
	/// </summary>
	private IEnumerator _initSubProperty(int index,string cID,string pID,int tlv)
	{
		if (string.IsNullOrEmpty(cID) || string.IsNullOrEmpty(pID))
		{
			yield break;
		}

		PersonalityInfo ci0 = PersonalityInfo.Find(deckTokuseiSelectCID);

		if (ci0 != null)
		{
			tokuseiInfo = TokuseiInfo.Find(ci0.m_tokuseiId);
			yield return StartCoroutine(_DownloadTokuseiIconTexture(tokuseiInfo));
		}

		JSONValue deckJson = decksArray[deckNo];
		JSONValue deckcharasJson = deckJson.Obj["charas"];
		JSONArray deckcharasArray = deckcharasJson.Array;

		string hcname = null;
		
		if (supportsArray != null)
		{
			for (int i=0;i<supportsArray.Length;i++)
			{
				if (TeamInfo.s_selectSupport == JsonUtil.GetInt(supportsArray[i].Obj,"user_id",0))
				{
					hcname = JsonUtil.GetString(supportsArray[i].Obj,"mst_persona_id",string.Empty);
					break;
				}
			}
		}
			
		for (int i=0;i<deckcharasArray.Length;i++)
		{
			int pos = JsonUtil.GetInt(deckcharasArray[i].Obj,"position",-1);
			int isSupport = JsonUtil.GetInt(deckcharasArray[i].Obj,"is_support",0);
			
			if (pos != -1)
			{
				if (isSupport == 0)
				{
					string cname = JsonUtil.GetString(deckcharasArray[i].Obj,"mst_persona_id",string.Empty);
					PersonalityInfo ci = PersonalityInfo.Find( cname );

					if(ci != null)
					{
						chara_data._SetGraphParaProperty(cID,pID,tlv,m_Graphs[pos - 1 + 5*index],false,false);
						chara_data._SetGraphParaProperty(cID,pID,tlv,m_GraphBGs[pos - 1 + 5*index],false,true);
					}
				}
			}
		}
			
		if (hcname != null)
		{
			PersonalityInfo ci = PersonalityInfo.Find( hcname );

			if(ci != null)
			{
				chara_data._SetGraphParaProperty(cID,pID,tlv,m_Graphs[4 + 5*index],true,false);
				chara_data._SetGraphParaProperty(cID,pID,tlv,m_GraphBGs[4 + 5*index],true,true);
			}
		}

		yield return null;
	}

	/// <summary>
	/// Sets up the deck arrows and swaps in a loading-tips prefab. It builds group 1 with the SD
	/// camera off, loads the card detail scene outside tutorials and enables the buttons for the
	/// mode. It then starts the tutorial script, fades in, starts recording and finally sets
	/// isGOOK.
	/// </summary>
	private IEnumerator initSub()
	{
		deckSelectSwitch();

		if (m_downloadPrefabNames.Length > 0)
		{
			if (SceneLoader.s_inst.m_LoadingGUIB != null)
			{
				Object.Destroy(SceneLoader.s_inst.m_LoadingGUIB);
			}

			// A preset tips name overrides the random pick. The int Random.Range excludes its
			// upper bound, so the index stays in 0 .. Length - 1.
			string abname = s_battleLoadingTipsName;
			if (abname == null)
			{
				abname = m_downloadPrefabNames[Random.Range(0,m_downloadPrefabNames.Length)];
			}

			AssetBundleContainer ac = null;
			bool end = false;
			ldReqId = AssetBundleMan.s_inst.Load(abname,delegate(AssetBundleContainer p) {
				ac = p;
				end = true;
			});
			while (!end)
			{
				yield return null;
			}
			// When the bundle fails to load, no tips object is created.
			if (ac != null)
			{
				yield return ac.LoadAsset< GameObject >(abname);

				GameObject loadingtextBases = (GameObject)Instantiate(ac.AssetObj,Vector3.zero,Quaternion.identity);
				loadingtextBases.transform.parent = SceneLoader.s_inst.m_loadTop.transform;
				loadingtextBases.transform.localScale = Vector3.one;
				loadingtextBases.transform.localPosition = Vector3.zero;
				SceneLoader.s_inst.m_LoadingGUIB = loadingtextBases;
				// The previous tips object was destroyed above, so SceneLoader keeps just this
				// one, created inactive, for the next loading screen.
				SceneLoader.s_inst.m_LoadingGUIB.SetActive(false);
			}

			AssetBundleMan.s_inst.Unload(ldReqId);
			ldReqId = null;
		}

		m_SDCamera.enabled = false;
		yield return StartCoroutine( _initSub(1));
		m_SDCamera.enabled = true;

		if (tutoProg == null)
		{
			Character_CardDetail.s_CardDetailMode = Character_CardDetail.CardDetailMode.CM_LOAD;
			SceneManager.LoadScene("Character_CardDetail",LoadSceneMode.Additive);
		}

		if (s_FinalCheckMode == FinalCheckMode.FCM_NORMAL)
		{
			m_GoBottan.isEnabled = true;
		}
		else if (s_FinalCheckMode == FinalCheckMode.FCM_PVP)
		{
			m_GoBottan.isEnabled = true;
			m_Tactics.isEnabled = true;
		}

		if (tutoProg != null)
		{
			ADVCore.ChangeMode(ADVCore.Mode.TUTORIAL,() => {
				TutorialADV.s_endAct = () => {
				};
				TutorialADV.Step(tutoProg.m_no);
			});
		}

		SceneLoader.s_inst.FadeIn(0.2f);
		ReplayVideo.StartRecording();

		isGOOK = true;

		yield return true;
	}

	/// <summary>
	/// Any unfinished battle preload is stopped before the rebuild, one attempt per frame. The
	/// models under the active root are then handed to CModelHolder for destruction and the five
	/// panels of the group are pre-reset. _initSub rebuilds the group, and slots not flagged in
	/// isOn are reset. Clearing isDeck at the end re-enables input.
	/// </summary>
	private IEnumerator resetSub(int index)
	{
		while (BattleInfo2.s_inst != null && !BattleInfo2.s_inst.IsPreloadFinished())
		{
			BattleInfo2.s_inst.PreloadStop(true);
			yield return null;
		}

		m_SDCamera.enabled = false;

		CapsuleCollider[] cc = m_SDCHRootPostions[swapindex[1]].gameObject.GetComponentsInChildren<CapsuleCollider>();
		for (int i=0;i<cc.Length;i++)
		{
			cc[i].gameObject.transform.parent = null;

			CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
			smi.go = cc[i].gameObject;
			CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDDest,smi);
		}

		for (int i=0;i<5;i++)
		{
			chara_data._PreResetGraphPara(m_Graphs[i + 5*index],false);
			chara_data._PreResetGraphPara(m_GraphBGs[i + 5*index],true);
		}

		yield return StartCoroutine(_initSub(index));

		for (int i=0;i<5;i++)
		{
			if (!isOn[i])
			{
				chara_data._ResetGraphPara(m_Graphs[i + 5*index],false);
				chara_data._ResetGraphPara(m_GraphBGs[i + 5*index],true);
			}
		}

		m_SDCamera.enabled = true;

		isDeck = false;

		yield return true;
	}

	public void init()
	{
		StartCoroutine(_init(() => {
		}));
	}

	/// <summary>
	/// The first instance becomes s_inst. In PvP, the ranking statics point the return path at
	/// ranking and the support slot 9 is hidden. The right arrow tween starts, the PvP widgets move
	/// down 15 units and the saved tactics are loaded. In normal mode the PvP widgets are hidden.
	/// </summary>
	void Awake()
	{
		if (s_inst == null)
		{
			s_inst = this;
		}

		if (s_FinalCheckMode == FinalCheckMode.FCM_PVP)
		{
			Ranking.s_RankingID = "pvp";
			Ranking.s_RankingFrom = "Mission_Top3";
			Ranking.s_RankingMode = Ranking.RankingMode.RM_PVP;

			m_SDCHPostions[9].gameObject.SetActive(false);
			m_Graphs[9].SetActive(false);
			m_GraphBGs[9].SetActive(false);

			UITweener tw = arrowR.GetComponent<UITweener>();
			if (tw != null)
			{
				tw.enabled = true;
			}

			if (m_pvpPostion != null)
			{
				foreach (Transform t in m_pvpPostion)
				{
					Vector3 lp = t.localPosition;
					t.localPosition = new Vector3(lp.x,lp.y - 15f,lp.z);
				}
			}

			pvpTactics = BattleInfo2.GetNpcCmdType(PlayerPrefs.GetString("PVPMyTactics",BattleInfo2.GetNpcCmdTypeStr(BattleInfo2.NPCCmd.Manual)));
		}
		else
		{
			pvproot.SetActive(false);
		}

		tokuseiInfo = null;
	}

	/// <summary>
	/// Registers the shortcut checks and keeps Go and Tactics disabled until initSub finishes. It
	/// picks the deck condition from the current tab. In a tutorial all buttons are hidden.
	/// Initialisation starts only after the ADV system is ready.
	/// </summary>
	void Start()
	{
		ShortCutCtrl.SetUp((ShortCutCtrl.Location)(ShortCutCtrl.isMission ? 2 : 3), CheckSC, NotifySC);
		ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.FinalCheck);

		isSLoading = true;

		m_deckSelDowne.gameObject.SetActive(false);
		m_deckSelUp.gameObject.SetActive(false);

		m_GoBottan.isEnabled = false;
		m_Tactics.isEnabled = false;

		switch (Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_NONE)) {
			case Mission_Top2.selectTabNo.Chapters1:
			case Mission_Top2.selectTabNo.Training:
				conditionJsonObj = null;
				break;
			case Mission_Top2.selectTabNo.Chapters2:
			case Mission_Top2.selectTabNo.Events:
			case Mission_Top2.selectTabNo.Campaign:
				conditionJsonObj = BattleInfo2.s_inst.GetEventCondition();
				break;
		}

		SetConditionTitle();

		tutoProg = Tutorial.GetProgress();
		if (tutoProg != null)
		{
			BtnHolder.SetActiveAll(false);
		}

		// Initialisation waits, frame by frame, until an ADVStd instance exists.
		StartCoroutine(ADVStd.InitWhenReady(() => {
			if (tutoProg != null)
			{
				TutorialADV.AddCmds();
			}
			init();
		}));
	}

	/// <summary>
	/// Ignored while leaving, while an overlay is open, during a deck switch or before set-up ends.
	/// It restores the frame of the previously chosen group-1 slot and marks the new one as
	/// special. It stores the card ids and saves the choice per deck under "MFCTokusei" plus
	/// deckNo.
	/// </summary>
	public void PropertySelect( chara_data co )
	{
		if ( isReturnOK )
			return;

		if( isOpenCardSort )
			return;

		if ( isDeck )
			return;

		if( !isGOOK )
			return;

		isOpenCardSort = true;

		GuideWin.s_inst.winCharCam.enabled = false;
		m_NGUICamera.enabled = false;

		chara_data ccc = null;
		if( deckTokuseiSelectPostion != int.MaxValue )
		{
			ccc = (chara_data)m_GraphBGs[deckTokuseiSelectPostion - 1 + 5].GetComponent(typeof(chara_data));
			ccc.m_BG.spriteName = "baseframe";

            ccc = (chara_data)m_Graphs[deckTokuseiSelectPostion - 1 + 5].GetComponent(typeof(chara_data));

						ccc.m_propertySelect.GetComponent<UISprite>().spriteName = "button_Property2";

		}
		ccc = (chara_data)m_GraphBGs[co.m_postion - 1 + 5].GetComponent(typeof(chara_data));
		ccc.m_BG.spriteName = "baseframe_special";

        ccc = (chara_data)m_Graphs[co.m_postion - 1 + 5].GetComponent(typeof(chara_data));

		ccc.m_propertySelect.GetComponent<UISprite>().spriteName = "button_Property";

		deckTokuseiSelectPostion = co.m_postion;
		deckTokuseiSelectPID = co.m_charaID;
		deckTokuseiSelectCID = co.m_cardID;
		deckTokuseiSelectID = co.m_ID;
		tokuseiLv = co.m_tokuseiLv;

		PlayerPrefs.SetString("MFCTokusei" + deckNo, deckTokuseiSelectID);
		
		Character_CardDetail.SelectIDInfo.inst.mask(true);
		 
		StartCoroutine(_dispProperty());
	}

	/// <summary>
	/// Shows the card's property, waits one frame, clears the five group-1 property panels and
	/// refills them without waiting. The close callback removes the mask, re-enables both cameras
	/// and clears isOpenCardSort.
	/// </summary>
	private IEnumerator _dispProperty()
	{
		Character_CardDetail.SelectIDInfo.inst.DispCardProperty();
			
		yield return null;
		
		for (int i=0;i<5;i++)
		{
			chara_data._PreResetGraphProperty(m_Graphs[i + 5]);
		}
		
		StartCoroutine(_initSubProperty(1,deckTokuseiSelectCID,deckTokuseiSelectPID,tokuseiLv));
			
		Character_CardDetail.SelectIDInfo.cname = deckTokuseiSelectCID;
		Character_CardDetail.SelectIDInfo.tlv = tokuseiLv;
		Character_CardDetail.SelectIDInfo.inst.DispPropertyWithoutRelic(null,delegate() {
			Character_CardDetail.SelectIDInfo.inst.mask(false);
			m_NGUICamera.enabled = true;
			GuideWin.s_inst.winCharCam.enabled = true;	
			isOpenCardSort = false;
		});
		
		yield return null;
	}

	// Update is called once per frame
	void Update ()
	{
	    // Leaving waits until any battle preload has stopped and the fade has finished. It then
	    // runs once, because the flag is cleared first.
	    if (isReturnOK)
		{
			if (BattleInfo2.s_inst != null)
			{
				if (!BattleInfo2.s_inst.IsPreloadFinished())
				{
					BattleInfo2.s_inst.PreloadStop(true);
					return;
				}
			}
		    if (!SceneLoader.s_inst.IsFadeExec())
		    {
				isReturnOK = false;

				FadeOutAndDestroy2();
				
				if (tutoProg == null)
				{
					if (Character_CardDetail.SelectIDInfo.inst != null)
					{
						Destroy(Character_CardDetail.SelectIDInfo.inst.gameObject);
					}
					// "talkalive" and "battle" both reset the team data and kick off BattleLoad;
					// "battle" also switches the loading tips. "pointcommu" plays the commu scene
					// with BattleLoad next, and "shortcut" jumps through ShortCutCtrl.
					if (sname == "talkalive")
					{
						ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.Top);
						TeamInfo.jsontext = null;
						TeamInfo.missionjsontext = null;
						SceneLoader.s_inst.SceneName = null;
						SceneLoader.s_inst.AssetBundleNames = null;
						SceneLoader.s_inst.AdditionBuiltinScene = null;
						SceneLoader.s_inst.KickoffBuiltinScene = "BattleLoad";
						SceneLoader.s_inst.Go(true);
					}
					else if (sname == "battle")
					{
						ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.Top);
						TeamInfo.jsontext = null;
						TeamInfo.missionjsontext = null;
						SceneLoader.s_inst.SceneName = null;
						SceneLoader.s_inst.AssetBundleNames = null;
						SceneLoader.s_inst.AdditionBuiltinScene = null;
						SceneLoader.s_inst.KickoffBuiltinScene = "BattleLoad";
						SceneLoader.s_inst.SwitchBattleTips();
						SceneLoader.s_inst.Go(true);
					}
					else if (sname == "pointcommu")
					{
						ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.Top);
						TeamInfo.jsontext = null;
						TeamInfo.missionjsontext = null;
						PointCommu.SaveData(0);
						PointCommu.Dest();
						ADVCtrl.nextScene = "BattleLoad";
						ADVCtrl.skip_btn_on = false;
						SceneManager.LoadScene("CommuMain");
					}
					else if (sname == "Mission_SupportSelect")
					{
						SceneManager.LoadScene(sname);
					}
					else if (sname == "shortcut")
					{
						ShortCutCtrl.Jump();
					}
					else
					{
						ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.Top);
						SceneManager.LoadScene(sname);
					}
				}
				else
				{
					ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.Top);
					TeamInfo.jsontext = null;
					TeamInfo.missionjsontext = null;
					Tutorial.SaveAndCheckNext(() => {
						SEADMan.StopBGM();
						SceneLoader.s_inst.GoBattleLoad();
					}
					);
				}
			}
		}

	    // Cleared on the first frame after the opening fade ends.
	    if (isSLoading)
	    {
		    if (!SceneLoader.s_inst.IsFadeExec())
		    {
			    isSLoading = false;
		    }
	    }
	}
	
	/// <summary>
	/// A negative support id is sent as 0. Normal mode sends a 1-based deck number to the endpoint
	/// chosen by tab, and PvP sends the enemy id and tactics. On a known error, a dialog is shown
	/// and the screen returns to Mission_Top3. On success, the start time and quest parameters are
	/// recorded and the destination is chosen.
	/// </summary>
	private IEnumerator _Go()
	{
		JSONObject jsonObj = null;
		
		int supportUserId = TeamInfo.s_selectSupport;
		if (supportUserId < 0)
		{
			supportUserId = 0;
		}
		
		string questId = Mission_Top2.s_selectQuest;

		int st = 0;
		string txt = string.Empty;
		System.Action< int,string > epact = delegate(int _st, string _txt) {
			st = _st;
			txt = _txt;
		};

		Mission_Top2.selectTabNo t = Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_NONE);
		
		if (s_FinalCheckMode == FinalCheckMode.FCM_NORMAL)
		{
		// For example, deckNo 2 is sent as 3. Multi-deck quests always send 1.
		int _deckNo = deckNo + 1;
		
		if (Mission_Top2.s_selectUseDecksCount != 0)
		{
			_deckNo = 1;
		}
		switch (t) {
		case Mission_Top2.selectTabNo.Chapters1: 
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.battle(questId,supportUserId,deckTokuseiSelectPID,_deckNo),epact,true));
			break;
		case Mission_Top2.selectTabNo.Chapters2: 
		case Mission_Top2.selectTabNo.Events: 
		case Mission_Top2.selectTabNo.Campaign: 
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.event_battle(questId,supportUserId,deckTokuseiSelectPID,_deckNo),epact,true));
			break;
		case Mission_Top2.selectTabNo.Training: 
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.training(questId,supportUserId,deckTokuseiSelectPID,_deckNo),epact,true));
			break;
		}
		}
		else if (s_FinalCheckMode == FinalCheckMode.FCM_PVP)
		{
			BattleInfo2.s_inst.pvpEnemyUserId = supportUserId;
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.battlepvp(questId,supportUserId,BattleInfo2.GetNpcCmdTypeStr(pvpTactics),deckTokuseiSelectPID,deckNo+1),epact,true));
		}
		else
		{
			yield break;
		}
		if (st != 0)
		{
			MsgDlgCore.TextData data = ErrDlg.FindSAErr(st);
			if (data != null)
			{
				bool waitDlg = true;
				ErrDlg.Open(data,delegate(int ret) {
					waitDlg = false;
				});
				while (waitDlg)
				{
					yield return null;
				}
				TeamInfo.jsontext = null;
				TeamInfo.missionjsontext = null;
				sname = "Mission_Top3";
				
				SceneLoader.s_inst.FadeOut(0.2f);
				isReturnOK = true;
			}
		}
		else
		{
			jsonObj = JSONObject.Parse(txt);

			System.DateTime lastAccessDt = ParamWatcher.GetDateTimeUtcNow();
			BattleInfo2.s_inst.startTime = lastAccessDt;
			
			// Saves a hashed snapshot of the battle start data through save_client_data. After an
			// error dialog the save is retried until status 0. Status 4094 deletes the "nkstrings"
			// pref and stops retrying.
			if (CrashWatch.IsUseOK())
			{
				if (!CrashWatch.IsAndroidUSBDebugOn())
				{
					JSONObject jsonObj1 = new JSONObject();
					
					jsonObj1.Add("data",new JSONObject(jsonObj));
					jsonObj1.Add("lastaccesstime",lastAccessDt.Ticks);
					jsonObj1.Add("questId",questId);
					jsonObj1.Add("supportUserId",supportUserId);
					jsonObj1.Add("tokuseiSelectId",deckTokuseiSelectPID);
					jsonObj1.Add("questType",Mission_Top2.getJSONKeyNameByTabNo(t));
					
					if (t == Mission_Top2.selectTabNo.Events ||
					    t == Mission_Top2.selectTabNo.Campaign) {
						jsonObj1.Add("exItemID",BattleInfo2.s_inst.GetEventCondition());
						jsonObj1.Add("chapterAssetName",BattleInfo2.s_inst.m_assetName);
					}
					
					jsonObj1.Add("deckNo",deckNo+1);
					
					jsonObj1.Add("settings",new JSONObject(ParamWatcher.settings));
					
					jsonObj1.Add("cnt",0);
					jsonObj1.Add("shift",0);

					jsonObj1.Add("support",BattleInfo2.s_inst.supportJson);

					jsonObj1.Add("pvpTactics",pvpTactics.ToString());
					
					jsonObj1.Add("selectQuest",Mission_Top2.s_selectQuest);
					jsonObj1.Add("selectBP",Mission_Top2.s_selectBP);
					jsonObj1.Add("selectUseDecksCount",Mission_Top2.s_selectUseDecksCount);
					
					jsonObj1.Add("recordingBaseText",BattleInfo2.s_inst.recordingBaseText);
					jsonObj1.Add("recordingTextAddNo",BattleInfo2.s_inst.recordingTextAddNo);
					
					// DateTime ticks are 100 ns units, so dividing by 10,000,000 gives whole
					// seconds.
					long nowi = System.DateTime.UtcNow.Ticks/10000000;
					jsonObj1.Add("now",nowi);

					jsonObj1.Add("dv",CrashWatch.dv_str);
		
					string hash;
					CrashWatch.SetData0(jsonObj1,out hash);

					CrashWatch.MakeCrashD();

					JSONObject jot0 = new JSONObject();

					jot0.Add("crash_h0",hash);
					jot0.Add("crash_d0",CrashWatch.GetCrashD());

					for (;;)
					{
						yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.save_client_data(jot0),epact,true));
						if (st == 0)
						{
							break;
						}
						else if (st == 4094)
						{
							PlayerPrefs.DeleteKey("nkstrings");
							break;
						}
						else
						{
							MsgDlgCore.TextData d = ErrDlg.FindSAErr(st);
							bool wd = true;
							ErrDlg.Open(d,delegate(int ret) {
								wd = false;
							});
							while (wd)
							{
								yield return null;
							}
						}
					}
				
					PlayerPrefs.Save();
				}
			}
			
			FadeOutAndDestroy();
			
			SEADMan.StopBGM();
			
			ParamWatcher.SetData(jsonObj);
			
			CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.UpdateDeckChara,null);
			
			string talkalive = null;

			// A non-empty "talk1" in the stage data sends the player to the pre-battle talk;
			// otherwise the destination is the battle.
			JSONValue questJson = jsonObj["stage"];
			if (questJson != null)
			{
				JSONObject o = questJson.Obj;
				
				talkalive   = JsonUtil.GetString(o,"talk1",string.Empty);
			}
			
			BattleInfo2.QuestInitParam param = new BattleInfo2.QuestInitParam();
		param.m_jsonObj			= jsonObj;
		param.m_questId			= questId;
		param.m_supportUserId	= supportUserId;
		param.m_tokuseiSelectId	= deckTokuseiSelectPID;
		param.m_questType		= Mission_Top2.getJSONKeyNameByTabNo(t);
		param.m_deckNo			= deckNo + 1 ;
		// The scene names that the battle returns to, chosen by mode.
		if (s_FinalCheckMode == FinalCheckMode.FCM_NORMAL)
			{
			param.m_backToSceneName	= "Mission_Top3";
			}
		else if (s_FinalCheckMode == FinalCheckMode.FCM_PVP)
			{
			param.m_backToSceneName	= "Ranking";
			param.m_backToSceneNameLose	= "Ranking";
			}
		
		param.m_pvpTactics		= pvpTactics;
		
		BattleInfo2.s_inst.SetQuestIdFromChapter (param);

			if (!string.IsNullOrEmpty(talkalive))
			{
				sname = "talkalive";
			}
			else
			{
				sname = "battle";
			}

			// For events and campaigns, a point commu at point 0 sets its script and makes the
			// commu the destination. Otherwise the point commu data is released.
			if (t == Mission_Top2.selectTabNo.Events ||
				t == Mission_Top2.selectTabNo.Campaign) {
				JSONObject eventJson = BattleInfo2.s_inst.GetEventCondition();
				PointCommu.GetData(eventJson, true);
				JSONObject pc = PointCommu.GetPointCommu(eventJson);
				if (pc != null)
				{
					if ((int)pc.GetNumber("point") == 0)
					{
						
						ADVCtrl.SetUrl(pc.GetString("script"));
						sname = "pointcommu";
					}
					else
					{
						PointCommu.Dest();
					}
				}
			}

			isReturnOK = true;
		}
		
		yield return true;
	}

	/// <summary>
	/// Only starts the fade-out. Update waits for the fade to end.
	/// </summary>
	private void FadeOutAndDestroy()
	{
		SceneLoader.s_inst.FadeOut(0.2f);
	}

	/// <summary>
	/// Called from Update just before the scene change. It clears the guide window and its
	/// character and collects held models.
	/// </summary>
	private void FadeOutAndDestroy2()
	{
		GuideWin.Clear();
		GuideWin.DestWinChara(true);
		CModelHolder.s_inst.Collect();
	}

	/// <summary>
	/// Go is refused during a deck switch or before set-up ends. When the deck condition fails, the
	/// cancel sound plays and nothing else happens. Clearing isGOOK blocks a second press. In a
	/// tutorial the server call is skipped and the tutorial exit runs.
	/// </summary>
	public void OnClickGo()
	{
		if (isReturnOK)
		{
			return;
		}

	    if( isDeck )
			return;
		
		if( !isGOOK )
			return;
		
		if (isConditionOK)
		{
			SEADMan.Play("sys_ok",0,SEADMan.soundType.ETC);
		}
		else
		{
			SEADMan.Play("sys_cancel",0,SEADMan.soundType.ETC);
			return;
		}

		isGOOK = false;
		
		if (GameObject.Find("SceneLoader") != null) {
			if (tutoProg == null) {
				StartCoroutine(_Go());
			} else {
				FadeOutAndDestroy ();
				isReturnOK = true;
			}
		}
	} 

	/// <summary>
	/// Opens CardSort additively in tactics mode. OnReturnCardSort and OnCloseCardSort re-register
	/// the shortcuts and clear isOpenCardSort.
	/// </summary>
	public void OnClickTactics()
	{
		if (isReturnOK)
		{
			return;
		}

	    if( isOpenCardSort )
			return;
		
		if( isDeck )
			return;
		
		if( !isGOOK )
			return;

		isOpenCardSort = true;

		CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_TACTICS;
		UnityEngine.Application.LoadLevelAdditive("CardSort");
	}

	public void OnReturnCardSort(GameObject go)
	{
		ShortCutCtrl.SetUp((ShortCutCtrl.Location)(ShortCutCtrl.isMission ? 2 : 3), CheckSC, NotifySC);
		isOpenCardSort = false;
	}
	
	public void OnCloseCardSort(GameObject go)
	{
		ShortCutCtrl.SetUp((ShortCutCtrl.Location)(ShortCutCtrl.isMission ? 2 : 3), CheckSC, NotifySC);
    	isOpenCardSort = false;
	}
	
	/// <summary>
	/// With one deck or none, both arrows are hidden. The first deck shows only up, the last only
	/// down, and middle decks show both. The label is 1-based, so for example deckCount 3 and
	/// deckNo 2 show only down and "3".
	/// </summary>
	private void deckSelectSwitch()
	{
		if (deckCount <= 1)
		{
			m_deckSelDowne.gameObject.SetActive(false);
			
			m_deckSelUp.gameObject.SetActive(false);
		}
		else
		{
			if (deckNo == 0)
			{
				m_deckSelDowne.gameObject.SetActive(false);
				
				m_deckSelUp.gameObject.SetActive(true);
			}
			else if (deckNo == deckCount - 1)
			{
				m_deckSelDowne.gameObject.SetActive(true);
				
				m_deckSelUp.gameObject.SetActive(false);
			}
			else
			{
				m_deckSelDowne.gameObject.SetActive(true);
				
				m_deckSelUp.gameObject.SetActive(true);
			}
		}
		
		m_deckMax.text = "" + deckCount;
		
		m_deckNo.text = "" + (deckNo + 1);
	}
	
	/// <summary>
	/// Stores the new index in TeamInfo so that coming back to this screen selects it again, then
	/// rebuilds group 1.
	/// </summary>
	public void OnClickDeckUp()
	{
		if (isReturnOK)
		{
			return;
		}
		
		if( isTweenStart )
			return;

	    if( isOpenCardSort )
			return;
		
		if( !isGOOK )
			return;

		if( isDeck )
			return;
		
		isDeck = true;
		deckNo++;
		if( deckNo >= deckCount )
		{
			deckNo = deckCount - 1;
		}

		TeamInfo.s_inst.DeckNo = deckNo;
		
		deckSelectSwitch();

		StartCoroutine(resetSub(1));
	}
	
	public void OnClickDeckDown()
	{
		if (isReturnOK)
		{
			return;
		}
		
		if( isTweenStart )
			return;

	    if( isOpenCardSort )
			return;
		
		if (!isGOOK)
			return;

		if( isDeck )
			return;
		
		isDeck = true;
		deckNo--;
		if( deckNo < 0 )
		{
			deckNo = 0;
		}
		
		TeamInfo.s_inst.DeckNo = deckNo;
		
		deckSelectSwitch();
		
		StartCoroutine(resetSub(1));
	}

	/// <summary>
	/// Stops recording, collects the models, records the destination and starts the fade. Update
	/// performs the actual scene change.
	/// </summary>
	public void OnCallGoScene(string SceneName)
	{
		ReplayVideo.StopRecording();

		CModelHolder.s_inst.Collect();

			sname = SceneName;
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}
	
	/// <summary>
	/// Refused while a dialog background is open. Coming from ranking puts the ranking screen in
	/// its selected PvP mode; any other origin opens the support list.
	/// </summary>
	public void OnClickReturn()
	{
		if ( MsgDlg.IsBgOpening() )
			return;
		
		if (isReturnOK)
		{
			return;
		}
		
	    if( isOpenCardSort )
			return;
		
		if( !isGOOK )
			return;
		
		if (Mission_FinalCheck.s_FinalCheckFrom == "Ranking")
		{
			Ranking.s_RankingMode = Ranking.RankingMode.RM_PVP_SELECTED;
		}
		else
		{
			Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_SUPPORT;
		}
		OnCallGoScene(s_FinalCheckFrom);

		Mission_FinalCheck.s_FinalCheckFrom = null;
	}
	
	/// <summary>
	/// Moves the team JSON into s_supportjsontext so that on return _init_EndPoints merges the
	/// edited decks back in. Deck edit then returns to the currently loaded level.
	/// </summary>
	public void OnClickGoDeck()
	{
		if (isReturnOK)
		{
			return;
		}

	    if( isOpenCardSort )
			return;
		
		if( !isGOOK )
			return;

		TeamInfo.s_supportjsontext = TeamInfo.jsontext;
		TeamInfo.jsontext = null;
		
		Character_TopDumy.s_returnSceneName = Application.loadedLevelName;

		Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_DECKEDIT;
		
		OnCallGoScene("Character_TopDumy");
	}

	/// <summary>
	/// Shortcuts are allowed only with no dialog, no tutorial, no exit in progress, no overlay open
	/// and set-up finished.
	/// </summary>
	private bool CheckSC()
	{
		if ( MsgDlg.IsBgOpening() )
		{
			return false;
		}

		if (tutoProg != null)
        {
            return false;
        }

		if (isReturnOK)
        {
            return false;
        }

		if( isOpenCardSort )
        {
            return false;
        }

		if( !isGOOK )
        {
            return false;
        }

		return true;
	}

	/// <summary>
	/// Closes the guide character, ends any preload and saves the team JSON the same way as deck
	/// edit. It then leaves with "shortcut", which Update turns into ShortCutCtrl.Jump.
	/// </summary>
	private void NotifySC()
	{
		GuideWin.DestWinChara(true);
		
		if (BattleInfo2.s_inst != null)
		{
			BattleInfo2.s_inst.PreloadEnd();
		}
		
		TeamInfo.s_supportjsontext = TeamInfo.jsontext;
        TeamInfo.jsontext = null;

		OnCallGoScene("shortcut");
	}
	
	public void OnReturnCardSortSC()
	{
		NotifySC();
	}
}
