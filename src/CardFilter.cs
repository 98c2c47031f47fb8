/*
 * Builds and runs the card filter panel for the card selection screen. Start creates one button
 * cell per filter key in a UI grid: elements, any leading keys, every master character sorted by
 * number, then the key list for the current s_CardFilterMode. It groups those cells into tabs, and
 * only the current tab's cells are shown. OnClickReturn collects the selected cells into andKeys,
 * fades out and messages the Character_CardSelect object. That screen can then call the static
 * refinementItem for each card. A card passes when, for every tab with a selection, at least one
 * selected key of that tab matches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardFilter : MonoBehaviour
{
	// カードフィルタリング処理のモード
	public static CharaSelectMode s_CardFilterMode = CharaSelectMode.CM_NORMAL;

	public static int s_SelectState = 0;	// 絞込みした種類数
	public CharaSelectMode m_CharaSelectMode;

	/// <summary>
	/// One button entry: name is the displayed text, and key is the string later given to
	/// subRefinementItem for matching. tab decides which tab shows the cell.
	/// </summary>
	[Serializable]
	public class keyname
	{
		public string name;
		public string key;
		public CardFilterTabType tab;
		public GameObject go;
	}

	/// <summary>
	/// Entry set up in the inspector. AddCharaKeyName turns key into the enum member's name, so the
	/// stored key string is, for example, "Lockon".
	/// </summary>
	[Serializable]
	public class keyenum
	{
		public string name;
		public RefinementKeyNames key;
		public CardFilterTabType tab;
	}

	public GameObject m_GUIRoot;
	public GameObject m_GUICamra;
	public GameObject m_ListCellPrefab;
	public GameObject m_ListOfUIRoot;
	public UIScrollView m_ListView;
	public UIGrid m_ListGrid;
	public UISprite m_title;

	/// <summary>
	/// Set only by the first instance to reach Awake. The static matching code and
	/// MakeFilterDictionary read the grid and andKeys through it.
	/// </summary>
	public static CardFilter s_inst = null;
	public static Action<GameObject, string> s_retAct;

	/// <summary>
	/// Start picks exactly one of these seven arrays by mode and passes it as the trailing list of
	/// AddCharaKeyName, so its entries come after the character entries.
	/// </summary>
	public keyenum[] m_selectKey1Names;     // キャラ
	public keyenum[] m_selectKey2Names;		// 素材
	public keyenum[] m_selectKey3Names;		// マスター
	public keyenum[] m_selectKey4Names;		// ブースター
	public keyenum[] m_selectKey5Names;		// プロパティ
	public keyenum[] m_selectKey6Names;		// 転生先
	public keyenum[] m_selectKey7Names;		// 図鑑
	
	public TabGO[] m_Tabs;
	public CardFilterTabType m_type;

	/// <summary>
	/// Button count per tab, indexed by (int)CardFilterTabType. Start sizes it to CFT_Count and
	/// initList fills it, so it must be filled before initTab reads it.
	/// </summary>
	public int[] m_TabsItems;
	/// <summary>
	/// Maps each tab to the values of the cells selected on it. It stays null until the first
	/// MakeFilterDictionary, and after that it is cleared and refilled rather than replaced.
	/// </summary>
	private Dictionary<CardFilterTabType, List<string>> andKeys = null;

	/// <summary>
	/// True from the start of a return until Disp reopens the panel. While it is set, tab presses,
	/// reset and shortcuts are ignored.
	/// </summary>
	public bool isReturnOK = false;
	public static bool s_isOK = false;

	// 引き上げアイコン検索
	public static int[] s_refinementUpCount = new int[4*4]{
		3, 1, 1, 2, 1, 2, 2,
		3, 0, 1, 1, 2, 1, 2, 2,
		3,
	};
	/// <summary>
	/// Bit flags ORed in by the matching code: 1, 2 and 4 when isRefinementUps is asked about
	/// Expup, Speedup or Skilup, whatever the result, and 8 when a character ID matches.
	/// </summary>
	public static int s_refinementUpTypes = 0;

	/// <summary>
	/// One tab button. initTab sets typecount from the per-tab button count, and SwitchTab uses it
	/// to disable tabs that have no buttons.
	/// </summary>
	[Serializable]
	public class TabGO
	{
		public GameObject root;
		public UISprite button;
		public int typecount;
		public CardFilterTabType tabtype;
		private TabGO() {}
		~TabGO() { root=null; button=null; }
	}

	// フィルタ対象かどうかをチェック
	public static bool IsCardFilterProc(Transform a)
	{
		return true;
	}

	/// <summary>
	/// Drops the scene references and the static callback before releasing inactive draw calls and
	/// unloading unreferenced assets. The nulling comes first so those objects are no longer held
	/// by this component when the unload runs.
	/// </summary>
	void OnDestroy()
	{
		m_Tabs = null;
		m_GUIRoot = null;
		m_GUICamra = null;
		m_ListCellPrefab = null;
		m_ListView = null;
		m_ListGrid=null;
		m_title = null;
		s_retAct = null;
		m_selectKey1Names = null;
		m_selectKey2Names = null;
		m_selectKey3Names = null;
		m_selectKey4Names = null;
		m_selectKey5Names = null;
		m_selectKey6Names = null;
		m_selectKey7Names = null;

	    UIDrawCall.ReleaseInactive();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Puts every tab in the disabled state with its collider off, then takes typecount from the
	/// count initList gathered for that tab type. A tab with no cells gets 0 and stays disabled in
	/// SwitchTab.
	/// </summary>
	private void initTab()
	{
		for (int i = 0; i < m_Tabs.Length; i++)
		{
			string spName = m_Tabs[i].button.gameObject.name;
			m_Tabs[i].button.spriteName = spName + "_disable";
			m_Tabs[i].button.GetComponent<Collider>().enabled = false;

			// 配下の要素を集計する
			m_Tabs[i].typecount = m_TabsItems[(int)m_Tabs[i].tabtype]++;
		}
	}

	/// <summary>
	/// Makes type the current tab and returns true. It returns false without change when the tab is
	/// already current, unless must forces a redraw. Sprite names are the button object's name plus
	/// a suffix, so a button named "tabA" uses "tabA_on", "tabA_off" or "tabA_disable".
	/// </summary>
	private bool SwitchTab(CardFilterTabType type, bool must = false)
	{
		if (!must && m_type == type)
		{
			return false;
		}

		for (int i = 0; i < m_Tabs.Length; i++)
		{
			string spName = m_Tabs[i].button.gameObject.name;
			if (type == m_Tabs[i].tabtype)
			{
				// 選択中
				m_Tabs[i].button.spriteName = spName + "_on";
				m_Tabs[i].button.GetComponent<Collider>().enabled = true;
				m_type = m_Tabs[i].tabtype;

				// 最後のを覚えている
				PlayerPrefs.SetInt("CF" + Enum.GetName(typeof(CharaSelectMode), s_CardFilterMode), (int)m_type);
			}
			else
			{
				// 未選択
				bool enableFlg = true;
				switch (s_CardFilterMode)
				{
					// キャラのみ
					case CharaSelectMode.CM_NORMAL:
						switch(m_Tabs[i].tabtype)
						{
							case CardFilterTabType.CFT_Chara:
								enableFlg = false;
								break;
							default:
								break;
						}
						break;
					default:
						break;
				}

				// A tab is selectable only if it has cells and the mode allows it. In CM_NORMAL
				// the character tab is always disabled.
				if (m_Tabs[i].typecount <= 0 || enableFlg == false)
				{
					m_Tabs[i].button.spriteName = spName + "_disable";
					m_Tabs[i].button.GetComponent<Collider>().enabled = false;
				}
				else
				{
					m_Tabs[i].button.spriteName = spName + "_off";
					m_Tabs[i].button.GetComponent<Collider>().enabled = true;
				}
			}
		}

		// 表示調整
		for (int i = 0; i < m_ListGrid.transform.childCount; i++)
		{
			Transform child = m_ListGrid.transform.GetChild(i);
			filterbutton_root da_filter_root = (filterbutton_root)child.gameObject.GetComponentInChildren(typeof(filterbutton_root));
			child.gameObject.SetActive(da_filter_root.m_tab == m_type);
		}

		m_ListGrid.repositionNow = true;

		return true;
	}

	/// <summary>
	/// Maps a clicked tab root object to its tab type. It returns false for an unknown object or
	/// for the tab already shown, and OnPressTab then skips the scroll reset.
	/// </summary>
	private bool SwitchTabByClick(GameObject go)
	{
		for (int i = 0; i < m_Tabs.Length; i++)
		{
			if (m_Tabs[i].root == go)
			{
				return SwitchTab(m_Tabs[i].tabtype);
			}
		}

		return false;
	}

	/// <summary>
	/// A tab type with no entry yields 0, the same as the first tab.
	/// </summary>
	public int GetTabIndex(CardFilterTabType tabNo)
	{
		for (int i = 0; i < m_Tabs.Length; i++)
		{
			if (m_Tabs[i].tabtype == tabNo)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Groups the values of selected cells by their tab, reading the grid through s_inst. For
	/// example, with cells Rarity_N and Rarity_R selected on CFT_Rarity and Lockon selected on
	/// CFT_Other, the result is {CFT_Rarity: [Rarity_N, Rarity_R], CFT_Other: [Lockon]}.
	/// </summary>
	private void MakeFilterDictionary()
	{
		if (andKeys != null)
		{
			andKeys.Clear();
		}
		else
		{
			andKeys = new Dictionary<CardFilterTabType, List<string>>();
		}

		for (int i = 0; i < s_inst.m_ListGrid.transform.childCount; i ++)
		{
			Transform child = s_inst.m_ListGrid.transform.GetChild(i);
			filterbutton_root fr = (filterbutton_root)child.gameObject.GetComponent(typeof(filterbutton_root));

			if (fr.isSelected)
			{
				if (andKeys.ContainsKey(fr.m_tab))
				{
					List<string> dicValues = andKeys[fr.m_tab];
  					dicValues.Add(fr.m_value);
				}
				else
				{
					List<string> valueList = new List<string>();
					valueList.Add(fr.m_value);
					andKeys.Add(fr.m_tab, valueList);
				}
			}
		}
	}

	/// <summary>
	/// Starts initSub as its own coroutine and yields one frame.
	/// </summary>
	private IEnumerator _init()
	{
		StartCoroutine(initSub());
		yield return null;

	}

	/// <summary>
	/// Restores the saved tab with must set, so the tab is redrawn even if m_type already holds
	/// that value. The default is the element tab in CM_NORMAL, where the character tab is
	/// unusable, and the character tab otherwise. It then hides the panel camera until Disp.
	/// </summary>
	private IEnumerator initSub()
	{
		string szCardFilterModeStr = Enum.GetName(typeof(CharaSelectMode), s_CardFilterMode);

		// カードフィルタ条件のモードは保存するようにしてあるので状態復帰を行いましょう
		switch (s_CardFilterMode)
		{
			case CharaSelectMode.CM_NORMAL:
				SwitchTab((CardFilterTabType)PlayerPrefs.GetInt("CF"+szCardFilterModeStr, (int)CardFilterTabType.CFT_Element), true);
				break;
			default:
				SwitchTab((CardFilterTabType)PlayerPrefs.GetInt("CF"+szCardFilterModeStr, (int)CardFilterTabType.CFT_Chara), true);
				break;
		}

		SetCardSelectTitleText();

		m_GUICamra.SetActive(false);
		yield return true;
	}

	/// <summary>
	/// Waits a frame so cell activation changes take effect before the scroll position and grid
	/// layout are reset, then waits one more frame.
	/// </summary>
	private IEnumerator resetSub()
	{
		yield return null;
		m_ListView.ResetPosition();
		m_ListGrid.repositionNow = true;
		yield return null;
	}

	public void init()
	{
		StartCoroutine(_init());
	}

	/// <summary>
	/// A later instance never replaces an existing s_inst.
	/// </summary>
	void Awake()
	{
		if (s_inst == null)
		{
			s_inst = this;
		}
	}

	/// <summary>
	/// Order matters: initList fills m_TabsItems, MakeFilterDictionary reads the new cells'
	/// selection state, initTab turns the counts into typecount, and init restores the tab. CM_GIFT
	/// and any mode without a case build no cells.
	/// </summary>
	void Start()
	{
		// ちらつきとめ対応
		// 先に移動
		m_GUIRoot.transform.localPosition = new Vector3(2000, -500, 0);
		// Sized to CFT_Count (6) so every tab value from CFT_None to CFT_Other is a valid index.
		m_TabsItems = new int[(int)CardFilterTabType.CFT_Count];

		// ボタン作成
		switch(s_CardFilterMode)
		{
			case CharaSelectMode.CM_NORMAL:
				initList(AddCharaKeyName(true, null, m_selectKey1Names));
				break;
			case CharaSelectMode.CM_MATERIAL:
			case CharaSelectMode.CM_SALE:
			case CharaSelectMode.CM_DEPOTIN:
			case CharaSelectMode.CM_DEPOTOUT:
				initList(AddCharaKeyName(true, null, m_selectKey2Names));
				break;
			case CharaSelectMode.CM_EXCHANGE:
				// 転生なので引返しと特殊を設定している
				initList(AddCharaKeyName(true, null, m_selectKey6Names));
				break;
			case CharaSelectMode.CM_MASTER:
				initList(AddCharaKeyName(true, null, m_selectKey3Names));
				break;
			case CharaSelectMode.CM_BOOSTERDECK:
			case CharaSelectMode.CM_MODELDECK:
				initList(AddCharaKeyName(true, null, m_selectKey4Names));
				break;
			case CharaSelectMode.CM_PROPERTYSELECT:
				initList(AddCharaKeyName(true, null, m_selectKey5Names));
				break;
			case CharaSelectMode.CM_COLLECTION:
				initList(AddCharaKeyName(true, null, m_selectKey7Names));
				break;
		}

		MakeFilterDictionary();

		initTab();
		init();
	}
	
	void Update()
	{
	}

	// フィルターの中に含まれる処理なので不要
	private void OnPrePressItem(GameObject go)
	{
	}
	private void OnPressItem(GameObject go)
	{
	}
	private void OnReleaseItem(GameObject go)
	{
	}

	private void OnLongPressItem(GameObject go)
	{
	}

	private void OnLongReleaseItem(GameObject go)
	{
	}

	private void OnDragPressItem(GameObject go)
	{
	}

	/// <summary>
	/// Ignored once a return has started. The list scroll is reset only when the press actually
	/// changed the tab.
	/// </summary>
	public void OnPressTab(GameObject go)
	{
		if (isReturnOK)
		{
			return;
		}
		if (SwitchTabByClick(go))
		{
			StartCoroutine(resetSub());
		}
	}

	/// <summary>
	/// Clears each cell's own selection only. andKeys is rebuilt from the cells later, in
	/// OnClickReturn.
	/// </summary>
	public void OnClickReset()
	{
		if (isReturnOK)
		{
			return;
		}

		for (int i=0; i<m_ListGrid.transform.childCount; i++)
		{
			Transform child = m_ListGrid.transform.GetChild(i);
			filterbutton_root fr = (filterbutton_root)child.gameObject.GetComponent(typeof(filterbutton_root));
			fr.Reset();
		}
	}

	/// <summary>
	/// Finds the card select screen by object name and sets its label to ON when any cell is
	/// selected, otherwise OFF. If the object or component is missing, or the mode is CM_GIFT, the
	/// label is left unchanged.
	/// </summary>
	private void SetCardSelectTitleText()
	{
		GameObject cardSelectGO = GameObject.Find("Character_CardSelect");
		if (cardSelectGO != null)
		{
			Character_CardSelect character_CardSelectGO = null;
			character_CardSelectGO = (Character_CardSelect)cardSelectGO.GetComponent(typeof(Character_CardSelect));
			if (character_CardSelectGO != null)
			{
				switch (s_CardFilterMode)
				{
					case CharaSelectMode.CM_NORMAL:
					case CharaSelectMode.CM_BOOSTERDECK:
					case CharaSelectMode.CM_MASTER:
					case CharaSelectMode.CM_MATERIAL:
					case CharaSelectMode.CM_SALE:
					case CharaSelectMode.CM_EXCHANGE:
					case CharaSelectMode.CM_DEPOTIN:
					case CharaSelectMode.CM_DEPOTOUT:
					case CharaSelectMode.CM_MODELDECK:
					case CharaSelectMode.CM_PROPERTYSELECT:
					case CharaSelectMode.CM_COLLECTION:
						if (isRefinementNames())
						{
							character_CardSelectGO.m_refinementNameText.text = "フィルタ指定ON";
						}
						else
						{
							character_CardSelectGO.m_refinementNameText.text = "フィルタ指定OFF";
						}
						break;
					default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// Reopens the panel. It clears the return guard, registers CheckSC and NotifySC as the
	/// shortcut handlers, moves the root back to the origin, turns the camera on and resets the
	/// scroll.
	/// </summary>
	public void Disp()
	{
		isReturnOK = false;

		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation,
							new ShortCutCtrl.CheckFunc(CheckSC),
							new Action(NotifySC));

		m_GUIRoot.transform.localPosition = new Vector3(0, 0, 0);
		m_GUICamra.SetActive(true);

		StartCoroutine(resetSub());
	}

	/// <summary>
	/// Runs after the fade callback has hidden the panel, waits one frame, then tells the card
	/// select screen to re-sort with true.
	/// </summary>
	private IEnumerator _OnClickReturn(GameObject cardSelectGO)
	{
		yield return null;
		// 呼び出し先のチラつき対応
		cardSelectGO.SendMessage("OnReturnCardSort", true);
	}

	/// <summary>
	/// Sequence: guard, then rebuild andKeys from the cells, update the label, and fade out. The
	/// panel is moved away and hidden only inside the fade callback. If Character_CardSelect is not
	/// found, no fade starts and isReturnOK stays set until Disp.
	/// </summary>
	public void OnClickReturn()
	{
		// このままだと検索処理を連続で呼び出してしまうのでここで回数をしらって１回のみにする
		if (isReturnOK)
		{
			return;
		}

		// ローディング中は強制遷移しません
		if (MsgDlg.IsBgOpening())
		{
			return;
		}
		isReturnOK = true;

		// ページ移行時にデータを利用
		MakeFilterDictionary();

		SetCardSelectTitleText();
		GameObject cardSelectGO = GameObject.Find("Character_CardSelect");
		if (cardSelectGO != null)
		{
			// 先に移動
			Character_CardSelect cardSelect = cardSelectGO.GetComponent<Character_CardSelect>();
			SceneLoader.s_inst.SetFadeCallBack(() => {
				m_GUIRoot.transform.localPosition = new Vector3(2000, -500, 0);
				m_GUICamra.SetActive(false);
				StartCoroutine(_OnClickReturn(cardSelectGO));
			});
			SceneLoader.s_inst.FadeOut(0.2f);
		}
	}

	/// <summary>
	/// Lets a shortcut through only when no return is in progress and MsgDlg reports no background
	/// opening.
	/// </summary>
	bool CheckSC()
	{
		if (isReturnOK) { return false; }
		if (MsgDlg.IsBgOpening()) { return false; }

		return true;
	}

	/// <summary>
	/// Shortcut path: it updates the label and sends OnReturnCardSortSC, without rebuilding andKeys
	/// or moving the panel.
	/// </summary>
	void NotifySC()
	{
		SetCardSelectTitleText();

		GameObject cardSelectGO = GameObject.Find("Character_CardSelect");
		if (cardSelectGO != null)
		{
			cardSelectGO.SendMessage("OnReturnCardSortSC");
		}
	}

	/// <summary>
	/// Instantiates one cell per entry under the grid, names it by the entry index in three digits
	/// (index 7 becomes "007"), wires it back to this component, and counts it toward its tab. In
	/// CM_DEPOTOUT the equipment keys are skipped, and the skipped indexes leave gaps in the names.
	/// </summary>
	private void initList(keyname[] valList)
	{
		GameObject cellObject = null;
		for (int i = 0; i < valList.Length; i++)
		{
			if (s_CardFilterMode == CharaSelectMode.CM_DEPOTOUT)
			{
				// 強化一次素材、未装備は非表示
				switch(valList[i].key)
				{
					case "EquipmentIn":
					case "Unequipped":
						continue;
				}
			}

			cellObject = (GameObject)GameObject.Instantiate(m_ListCellPrefab, Vector3.zero, Quaternion.identity);
			cellObject.name = string.Empty + i.ToString("000");
			cellObject.transform.localScale = m_ListOfUIRoot.transform.localScale;
			cellObject.transform.parent = m_ListGrid.transform;
			cellObject.transform.localPosition = Vector3.zero;
			filterbutton_root fr = (filterbutton_root)cellObject.GetComponent(typeof(filterbutton_root));
			fr.AddButton(valList[i].name, valList[i].key, valList[i].tab);
			fr.EventTerget = this.gameObject;
			fr.m_root = this;

			// 条件ボタンタイプごとに何個ボタンがあるか(引っ掛けているか)
			m_TabsItems[(int)valList[i].tab]++;
		}

		s_isOK = true;
	}

	/// <summary>
	/// True when at least one cell in the grid reports isSelected. With no cells it is false.
	/// </summary>
	public bool isRefinementNames()
	{
		bool isItem = false;

		for (int i=0; i<m_ListGrid.transform.childCount; i++)
		{
			Transform child = m_ListGrid.transform.GetChild(i);
			filterbutton_root fr = (filterbutton_root)child.gameObject.GetComponent(typeof(filterbutton_root));
			isItem |= fr.isSelected;
		}

		return isItem;
	}

	public static void refinementNameReset()
	{
	}

	/// <summary>
	/// For Expup, Speedup and Skilup, a point-persona card matches on its persona type. Any other
	/// card needs the matching composite experience to be above 0 and m_compositeOk to be at least
	/// 2. LimitBreak never matches point-persona cards. The three Point keys match only
	/// point-persona cards of that type.
	/// </summary>
	public static bool isRefinementUps(TeamInfo.MemberCards mc, RefinementKeyNames refinementEnum)
	{
		switch (refinementEnum)
		{
		case RefinementKeyNames.Expup:
			s_refinementUpTypes |= 1;		// 経験値
			if (mc.m_pi.m_isPointpersona)
			{
				return mc.m_pi.m_personaType == PersonalityInfo.PersonaType.Expup;
			}
			else
			{
				return mc.m_pi.m_compositeCardExp > 0 && mc.m_pi.m_compositeOk >= 2;
			}
		case RefinementKeyNames.Speedup:
			s_refinementUpTypes |= 2;       // スピード
			if (mc.m_pi.m_isPointpersona)
			{
				return mc.m_pi.m_personaType == PersonalityInfo.PersonaType.Speedup;
			}
			else
			{
				return mc.m_pi.m_compositeSpdExp > 0 && mc.m_pi.m_compositeOk >= 2;
			}
		case RefinementKeyNames.Skilup:
			s_refinementUpTypes |= 4;       // スキル
			if (mc.m_pi.m_isPointpersona)
			{
				return mc.m_pi.m_personaType == PersonalityInfo.PersonaType.Skilup;
			}
			else
			{
				return mc.m_pi.m_compositeSkillExp > 0 && mc.m_pi.m_compositeOk >= 2;
			}
		case RefinementKeyNames.LimitBreak:
			// リミットブレイクは現状でスピード/スキル共用で試す
			if (mc.m_pi.m_isPointpersona)
			{
				return false;
			}
			else
			{
				return mc.m_pi.IsCompositeLimitBreak;
			}
		case RefinementKeyNames.ExpPoint:
			return mc.m_pi.m_isPointpersona && (mc.m_pi.m_personaType == PersonalityInfo.PersonaType.Expup);		// ポイント経験値上昇
		case RefinementKeyNames.SpeedPoint:
			return mc.m_pi.m_isPointpersona && (mc.m_pi.m_personaType == PersonalityInfo.PersonaType.Speedup);		// ポイントスピード上昇
		case RefinementKeyNames.SkiluPoint:
			return mc.m_pi.m_isPointpersona && (mc.m_pi.m_personaType == PersonalityInfo.PersonaType.Skilup);		// ポイントスキル経験値上昇
		default:
			return false;
		}
	}

	/// <summary>
	/// False when the card's skill is not found or has no parameters. For ATBGauge_Up and Offense,
	/// the larger of m_value and m_percent must be positive: value 0 and percent 10 takes the
	/// percent branch and matches. ATBGauge_Down first needs a scope whose type string contains
	/// "enemy" or whose type is All, and then the smaller of the two must be negative.
	/// </summary>
	public static bool isRefinementSkil(TeamInfo.MemberCards mc, RefinementKeyNames refinementEnum)
	{
		SkillInfo si = SkillInfo.Find(mc.m_pi.m_skillId);
		if (si == null)
		{
			return false;
		}
		if (si.m_param == null || si.m_param.Length == 0)
		{
			return false;
		}

		switch (refinementEnum)
		{
			case RefinementKeyNames.Timer:        // オーバードライブタイム
				foreach (SkillInfo.AddParam check_ap in si.m_param)
				{
					if (check_ap.m_type == ParamType.Type.Timer)
					{
						return true;
					}
				}
				break;
			case RefinementKeyNames.SpGauge:        // ストライカージゲージ
				foreach (SkillInfo.AddParam check_ap in si.m_param)
				{
					if (check_ap.m_type == ParamType.Type.SpGauge || check_ap.m_type == ParamType.Type.SpRegene)
					{
						return true;
					}
				}
				break;
			case RefinementKeyNames.Reflect:        // リフレクト
				foreach (SkillInfo.AddParam check_ap in si.m_param)
				{
					if (check_ap.m_type == ParamType.Type.Reflect)
					{
						return true;
					}
				}
				break;
			case RefinementKeyNames.ATBGauge_Up:        // ATBゲージ増加
				foreach (SkillInfo.AddParam check_ap in si.m_param)
				{
					if (check_ap.m_type == ParamType.Type.ATBGauge)
					{
						// パーセントがよくわからない
						if (check_ap.m_value > check_ap.m_percent)
						{
							if (check_ap.m_value > 0)
							{
								return true;
							}
						}
						else if (check_ap.m_percent > 0)
						{
							return true;
						}
					}
				}
				break;
			case RefinementKeyNames.ATBGauge_Down:        // ATBゲージ減少
				foreach (SkillInfo.AddParam check_ap in si.m_param)
				{
					if (check_ap.m_type == ParamType.Type.ATBGauge)
					{
						bool chkflg = false;
						foreach (ScopeType ret_st in check_ap.m_scope)
						{
							if (ret_st.m_typeStr.Contains("enemy"))
							{
								chkflg = true;
								break;
							}
							else if (ret_st.m_type == ScopeType.Type.All)
							{
								chkflg = true;
								break;
							}
						}
						if (chkflg)
						{
							// パーセントがよくわからない
							if (check_ap.m_value < check_ap.m_percent)
							{
								if (check_ap.m_value < 0)
								{
									return true;
								}

							}
							else if (check_ap.m_percent < 0)
							{
								return true;
							}
						}
					}
				}
				break;
			case RefinementKeyNames.Offense:        // AP加算
				foreach (SkillInfo.AddParam check_ap in si.m_param)
				{
					if (check_ap.m_type == ParamType.Type.Offense)
					{
						// パーセントがよくわからない
						if (check_ap.m_value > check_ap.m_percent)
						{
							if (check_ap.m_value > 0)
							{
								return true;
							}
						}
						else if (check_ap.m_percent > 0)
						{
							return true;
						}
					}
				}
				break;
			default:
				//RefinementKeyNamesをそのままstringにして使う
				string typeStr = Enum.GetName(typeof(RefinementKeyNames), refinementEnum);
				try
				{
					ParamType.Type type = (ParamType.Type)(int)Enum.Parse(typeof(ParamType.Type), (String)typeStr);
					foreach (SkillInfo.AddParam check_ap in si.m_param)
					{
						if (check_ap.m_type == type)
						{
							return true;
						}
					}
				}
				catch
				{
				}
				break;
		}

		return false;
	}

	/// <summary>
	/// Relies on Rarity_N being 11, so the key minus 11 is the rarity value: Rarity_R (13) matches
	/// a card with rarity 2.
	/// </summary>
	public static bool isRefinementRarity(TeamInfo.MemberCards mc, RefinementKeyNames refinementEnum)
	{
		int num = (int)mc.m_pi.m_rarity;
		int enm = (int)refinementEnum;
		enm -= 11;
		return num == enm;
	}

	/// <summary>
	/// In the depot take-out list, copies are counted by card name through the depot manager, and
	/// everywhere else through TeamInfo. A count of 1 is Unique, above 1 is Multiple, and 0 matches
	/// neither.
	/// </summary>
	public static bool isRefinementMultiple(TeamInfo.MemberCards mc, RefinementKeyNames refinementEnum)
	{
		switch (Character_CardSelect.s_ListMode)
		{
			case Character_CardSelect.ListMode.LM_DEPOTOUT:
				switch (refinementEnum)
				{
					case RefinementKeyNames.Multiple:     // 複数枚所持
						return CardDepotManager.s_inst.getCardCounter(mc.name) > 1;
					case RefinementKeyNames.Unique:        // 単独所持
						return CardDepotManager.s_inst.getCardCounter(mc.name) == 1;
					default:
						break;
						
				}
				break;
			default:
				switch (refinementEnum)
				{
				case RefinementKeyNames.Multiple:     // 複数枚所持
					return TeamInfo.s_inst.getCardCounter(mc) > 1;
				case RefinementKeyNames.Unique:        // 単独所持
					return TeamInfo.s_inst.getCardCounter(mc) == 1;
				default:
					break;
				}
				break;
		}

		return false;
	}

	/// <summary>
	/// Only m_haveCutin values 1 and 0 match, so any other value fails both keys.
	/// </summary>
	public static bool isRefinementModel(TeamInfo.MemberCards mc, RefinementKeyNames refinementEnum)
	{
		switch (refinementEnum)
		{
			case RefinementKeyNames.ModelOn:     // モデル表示　－　肩の上ありｕ
				return mc.m_pi.m_haveCutin == 1;
			case RefinementKeyNames.ModelOff:        // モデル表示　－　肩の上なし
				return mc.m_pi.m_haveCutin == 0;
			default:
				return false;

		}
	}

	/// <summary>
	/// Parses the key as a PersonaType member name and compares it to the card's type. A key that
	/// is not such a name is caught and gives false.
	/// </summary>
	public static bool isRefinementType(TeamInfo.MemberCards mc, string refinementKey)
	{
		try
		{
			PersonalityInfo.PersonaType persona = (PersonalityInfo.PersonaType)(int)Enum.Parse(typeof(PersonalityInfo.PersonaType), (String)refinementKey);
			return mc.m_pi.m_personaType == persona;
		}
		catch
		{
		}

		return false;
	}

	/// <summary>
	/// A card counts as equipped when the booster deck reports it or its PowerUpIndex is -2.
	/// Unequipped is exactly the opposite, so each card matches one of the two.
	/// </summary>
	public static bool isRefinementEquipment(TeamInfo.MemberCards mc, RefinementKeyNames refinementEnum)
	{
		BoosterDeck.Chara findChara = BoosterDeck.CheckEquiped(mc.ID);
		switch (refinementEnum)
		{
			case RefinementKeyNames.EquipmentIn:
				if (findChara != null)
				{
					return true;
				}
				if (mc.PowerUpIndex == -2)
				{
					return true;
				}
				return false;
			case RefinementKeyNames.Unequipped:
				if (findChara == null)
				{
					return !(mc.PowerUpIndex == -2);
				}
				return false;
			default:
				return false;

		}
	}

	public static bool isRefinementVoice(TeamInfo.MemberCards mc)
	{
		return !String.IsNullOrEmpty(mc.m_pi.m_voiceFile);
	}

	/// <summary>
	/// Point cards match neither lock key.
	/// </summary>
	public static bool isRefinementLock(TeamInfo.MemberCards mc, RefinementKeyNames refinementEnum)
	{
		// ポイントカードは気にしない
		if (mc.m_pi.IsPointCard)
		{
			return false;
		}
		switch (refinementEnum)
		{
			case RefinementKeyNames.Lockon:     // ロックあり
				return mc.isLock;
			case RefinementKeyNames.Lockoff:      // ロックなし
				return !mc.isLock;
			default:
				return false;
		}
	}

	/// <summary>
	/// A key that parses as an Element compares elements and never falls back to the ID comparison.
	/// Any other key is treated as a character ID and, on a match, also sets bit 8.
	/// </summary>
	public static bool isRefinementCharacOrElement(TeamInfo.MemberCards mc, string refinementKey)
	{
		try
		{
			PersonalityInfo.Element element = (PersonalityInfo.Element)(int)Enum.Parse(typeof(PersonalityInfo.Element), (String)refinementKey);
			return mc.m_pi.m_element == element;
		}
		catch
		{
			if (mc.m_pi.m_cid == refinementKey)
			{
				s_refinementUpTypes |= 8;		// キャラID
				return true;
			}
		}
		
		return false;
	}

	public static bool isRefinementProperty(TeamInfo.MemberCards mc, RefinementKeyNames refinementEnum)
	{
		switch (refinementEnum)
		{
			case RefinementKeyNames.Propertyon:
				return mc.m_pi.IsHaseProperty();
			case RefinementKeyNames.Propertyoff:
				return !mc.m_pi.IsHaseProperty();
			default:
				return false;
		}
	}

	public static bool isRefinementDumy(TeamInfo.MemberCards mc)
	{
		return true;
	}

	/// <summary>
	/// Turns the key string back into the enum. A string that is not a member name, such as a
	/// character ID or element name, leaves None and goes to the character/element check. "Lockon",
	/// for example, goes to isRefinementLock.
	/// </summary>
	public static bool subRefinementItem(TeamInfo.MemberCards mc, string refinementKey)
	{

		RefinementKeyNames rKeyEnum = RefinementKeyNames.None;
		try
		{
			rKeyEnum = (RefinementKeyNames)(int)Enum.Parse(typeof(RefinementKeyNames), (String)refinementKey);
		}
		catch
		{
		}


		switch (rKeyEnum)
		{
			case RefinementKeyNames.Expup:		        // 経験値
			case RefinementKeyNames.Speedup:              // スピード
			case RefinementKeyNames.Skilup:        // スキル
			case RefinementKeyNames.LimitBreak:        // リミットブレイク
			case RefinementKeyNames.ExpPoint:        // ポイント経験値取得
			case RefinementKeyNames.SpeedPoint:        // ポイントスピード上昇
			case RefinementKeyNames.SkiluPoint:     // ポイントスキル経験値上昇
				return isRefinementUps(mc, rKeyEnum);
			case RefinementKeyNames.Timer:        // オーバードライブタイム
			case RefinementKeyNames.SpGauge:        // ストライカージゲージ
			case RefinementKeyNames.ATBGauge_Up:        // ATBゲージ増加
			case RefinementKeyNames.ATBGauge_Down:        // ATBゲージ減少
			case RefinementKeyNames.Reflect:        // リフレクト
			case RefinementKeyNames.Offense:        // AP加算
				return isRefinementSkil(mc, rKeyEnum);
			case RefinementKeyNames.Rarity_N:        // Nカード
			case RefinementKeyNames.Rarity_N2:        // Nカード
			case RefinementKeyNames.Rarity_R:        // Rカード
			case RefinementKeyNames.Rarity_R2:        // Rカード
			case RefinementKeyNames.Rarity_SR:        // SRカード
			case RefinementKeyNames.Rarity_SR2:        // SRカード
			case RefinementKeyNames.Rarity_UR:        // URカード
			case RefinementKeyNames.Rarity_UR2:        // URカード
				return isRefinementRarity(mc, rKeyEnum);

			case RefinementKeyNames.Multiple:     // 複数枚所持
			case RefinementKeyNames.Unique:        // 単独所持
				return isRefinementMultiple(mc, rKeyEnum);

			case RefinementKeyNames.ModelOn:     // モデル表示　－　肩の上ありｕ
			case RefinementKeyNames.ModelOff:        // モデル表示　－　肩の上なし
				return isRefinementModel(mc, rKeyEnum);

			case RefinementKeyNames.CAD:       // CAタイプ
				return isRefinementType(mc, refinementKey);

			case RefinementKeyNames.EquipmentIn:       // 装備中
			case RefinementKeyNames.Unequipped:      // 未装備
				return isRefinementEquipment(mc, rKeyEnum);

			case RefinementKeyNames.Voice:      // ボイスあり
				return isRefinementVoice(mc);

			case RefinementKeyNames.Lockon:     // ロックあり
			case RefinementKeyNames.Lockoff:      // ロックなし
				return isRefinementLock(mc, rKeyEnum);

			case RefinementKeyNames.Propertyon:     // プロパティ付き
			case RefinementKeyNames.Propertyoff:      // プロパティ無し
				return isRefinementProperty(mc, rKeyEnum);

			default:
				return isRefinementCharacOrElement(mc, refinementKey);
		}
	}

	/// <summary>
	/// ANDs across tabs and ORs within a tab. With the example from MakeFilterDictionary, a card
	/// passes only if its rarity is N or R and it is locked. With no instance, or with andKeys
	/// still null, every card passes.
	/// </summary>
	public static bool refinementItem(TeamInfo.MemberCards mc)
	{
		if (s_inst == null)
		{
			return true;
		}

		if (s_inst.andKeys != null)
		{
			foreach (var item in s_inst.andKeys)
			{
				// A tab with an empty value list would fail every card, but MakeFilterDictionary
				// only adds a tab together with a value.
				bool orItem = false; ;
				foreach (var item2 in item.Value)
				{
					orItem |= subRefinementItem(mc, item2);
				}

				if (orItem == false)
				{
					return false;
				}
			}
		}

		return true;
	}

    /// <summary>
    /// Sizes the array first, then fills it in this order: elements, fkns, characters sorted by
    /// number, then bkns. The count loop and the fill loop use the same element test, so the slots
    /// line up.
    /// </summary>
    private keyname[] AddCharaKeyName(bool isAddElement, keyenum[] fkns, keyenum[] bkns)
	{
		int count = ParamWatcher.mst_chara_array.Count;
		if (fkns != null)
		{
			count += fkns.Length;
		}
		if (bkns != null)
		{
			count += bkns.Length;
		}
		if (isAddElement)
		{
			foreach (PersonalityInfo.Element s in Enum.GetValues(typeof(PersonalityInfo.Element)))
			{
				// Only element values below 6 that have a non-empty display name get a button.
				if ((int)s < 6 && PersonalityInfo.GetElementNameText(s) != string.Empty)
				{
					++count;
				}
			}
		}

		keyname[] al = new keyname[count];
		int number_by_random_ordering = 0;

		if (isAddElement)
		{
			foreach(PersonalityInfo.Element s in Enum.GetValues(typeof(PersonalityInfo.Element)))
			{
				if ((int)s < 6 && PersonalityInfo.GetElementNameText(s) != string.Empty)
				{
					al[number_by_random_ordering] = new keyname();
					al[number_by_random_ordering].key = Enum.GetName(typeof(PersonalityInfo.Element), s);
					al[number_by_random_ordering].name = PersonalityInfo.GetElementNameText(s);
					al[number_by_random_ordering].tab = CardFilterTabType.CFT_Element;
					++number_by_random_ordering;
				}
			}
		}

		if (fkns != null)
		{
			foreach (keyenum keynum in fkns)
			{
				al[number_by_random_ordering] = new keyname();
				al[number_by_random_ordering].key = Enum.GetName(typeof(RefinementKeyNames), keynum.key);
				al[number_by_random_ordering].name = keynum.name;
				al[number_by_random_ordering].tab = keynum.tab;
				++number_by_random_ordering;
			}
		}

		// ソートして追加する
		int loopLen = 0;
		// Sorts a copy of the master array, so the master order is untouched. Each pass moves the
		// largest number among the first loopLen entries to the end of that range: [5,2,9] stays
		// as is after pass one, then 5 and 2 swap, giving [2,5,9] in ascending order.
		var chara_count = ((MstChara[])ParamWatcher.mst_chara_array.masterJson.Clone());

		loopLen = chara_count.Length;
		for (; loopLen > 0; loopLen--)
		{
			int idx = 0;
			int num = (int)chara_count[0].number;
			for (int i = 1; i < loopLen; i++)
			{
				int num2 = (int)chara_count[i].number;
				if (num < num2)
				{
					idx = i;
					num = num2;
				}
			}
			if (idx != loopLen - 1)
			{
				MstChara temp = chara_count[idx];
				chara_count[idx] = chara_count[loopLen - 1];
				chara_count[loopLen - 1] = temp;
			}
		}

		loopLen = 0;
		for (; loopLen < chara_count.Length; loopLen++)
		{
			al[number_by_random_ordering] = new keyname();
			al[number_by_random_ordering].key = chara_count[loopLen].mst_chara_id;
			al[number_by_random_ordering].name = chara_count[loopLen].name;
			al[number_by_random_ordering].tab = CardFilterTabType.CFT_Chara;
			++number_by_random_ordering;
		}


		if (bkns != null)
		{
			foreach (keyenum keynum in bkns)
			{
				al[number_by_random_ordering] = new keyname();
				al[number_by_random_ordering].key = Enum.GetName(typeof(RefinementKeyNames), keynum.key);
				al[number_by_random_ordering].name = keynum.name;
				al[number_by_random_ordering].tab = keynum.tab;
				++number_by_random_ordering;
			}
		}

		return al;
	}

	/// <summary>
	/// CFT_Count is not a tab. It sizes m_TabsItems, so new tabs must be added before it.
	/// </summary>
	public enum CardFilterTabType
	{
		CFT_None = 0,
		CFT_Chara = 1,
		CFT_Element = 2,
		CFT_Skill = 3,
		CFT_Rarity = 4,
		CFT_Other = 5,
		CFT_Count = 6,
	}

	/// <summary>
	/// Member names form the PlayerPrefs key in SwitchTab and initSub, so renaming a member loses
	/// that mode's saved tab.
	/// </summary>
	public enum CharaSelectMode
	{
		CM_NORMAL = 0,
		CM_BOOSTERDECK = 1,
		CM_MASTER = 2,
		CM_MATERIAL = 3,
		CM_SALE = 4,
		CM_EXCHANGE = 5,
		CM_DEPOTIN = 6,     // 適正＆売却持ち込み
		CM_DEPOTOUT = 7,    // 適性＆売却持ち出し
		CM_MODELDECK = 8,
		CM_PROPERTYSELECT = 9,
		CM_COLLECTION = 10,
		CM_GIFT = 11,
	};

	/// <summary>
	/// Member names are the key strings stored in cells and parsed back in subRefinementItem, and
	/// isRefinementRarity depends on the rarity values starting at 11.
	/// </summary>
	public enum RefinementKeyNames
	{
		None = 0,
		Expup = 1,		// 経験値
		Speedup = 2,        // スピード
		Skilup = 3,        // スキル
		LimitBreak = 4,		// リミットブレイク
		Timer = 5,        // オーバードライブタイム
		SpGauge = 6,        // ストライカージゲージ
		ATBGauge_Up = 7,        // ATBゲージ増加
		ATBGauge_Down = 8,        // ATBゲージ減少
		Reflect = 9,        // リフレクト
		Offense = 10,        // AP加算
		Rarity_N = 11,        // Nカード
		Rarity_N2 = 12,        // Nカード
		Rarity_R = 13,        // Rカード
		Rarity_R2 = 14,        // Rカード
		Rarity_SR = 15,        // SRカード
		Rarity_SR2 = 16,        // SRカード
		Rarity_UR = 17,       //URカード
		Rarity_UR2 = 18,       //URカード
		Multiple = 19,     // 複数枚所持
		Unique = 20,       // 単独所持
		ModelOn = 21,		// モデル表示　－　肩の上ありｕ
		ModelOff = 22,       // モデル表示　－　肩の上なし
		CAD = 23,       // calssType
		EquipmentIn = 24,       // 装備中
		Unequipped = 25,      // 未装備
		Voice = 26,      // ボイスあり
		Lockon = 27,      // ロックあり
		Lockoff = 28,      // ロックなし
		ExpPoint = 29,		// ポイント経験値取得
		SpeedPoint = 30,        // ポイントスピード上昇
		SkiluPoint = 31,     // ポイントスキル経験値上昇
		Propertyon = 32,        // プロパティ付き
		Propertyoff = 33,    // プロパティ無し
	};
};
