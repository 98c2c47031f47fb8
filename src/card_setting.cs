/*
 * Drives one slot of a scrolling card list. It binds the slot to a member card by index, or to a
 * collection entry through Init_CC, follows texture loading through request, loading and done
 * flags, and forwards input events to an event target. SetLoading activates the root and raises a
 * load request; Update turns that into the loading state once the card has started, and SetTex or
 * DestImage ends it. While the slot is shown, Update also scales and shifts the effect transform
 * by the slot's horizontal offset from m_top. It redraws the card stats when the member entry is
 * marked renewed.
 */
using UnityEngine;

public class card_setting : MonoBehaviour
{
	public Card							m_cardBase;
	public GameObject					m_root;

	public UISprite						m_used;
	public UISprite						m_check;
	public UISprite						m_checkbase;
	public UISprite						m_lockoff;
	public UISprite						m_lockon;

	/// <summary>
	/// Awake and loadOff reset these flags to idle with nothing loaded; Update, SetTex and
	/// DestImage advance the load flags.
	/// </summary>
	public bool							m_isDestroyDone;
	public bool							m_isLoadDone;

	public bool							m_isDestroing;
	public bool							m_isLoading;

	public bool							m_isDestroyRequest;
	public bool							m_isLoadRequest;

	public bool							m_isIidle;

	public Transform					m_effect;
	public Transform					m_top;
	public UISprite						m_empty;

	/// <summary>
	/// Index into TeamInfo's member card list, or into the depot manager in the depot-out modes; it
	/// is -1 until Init runs.
	/// </summary>
	public int							m_dataIndex = -1;
	/// <summary>
	/// Index given by Init_CC for the card collection view.
	/// </summary>
	public int							m_dataIndex_cc = -1;

	private bool						m_EventEnable = true;
	public TeamInfo.chararootInfo		m_pInfo;
	/// <summary>
	/// Set while SetLoading has shown the root; it enables the effect animation in Update.
	/// </summary>
	public bool							isOn = false;

	private Vector3 orgScale;
	private Vector3 orgPos;
	private float orgSubScale;
	private float orgSubPosy;
	private float orgSubPosx;

	void OnDestroy()
	{
		m_cardBase = null;
		m_root = null;
		m_check = null;
		m_checkbase = null;
		m_lockoff = null;
		m_lockon = null;
		m_effect = null;
		m_top = null;
		m_empty = null;
		m_pInfo = null;
		m_EventTerget = null;
		m_picc = null;
	}

	// 初期化
	void Awake()
	{
		m_pInfo = new TeamInfo.chararootInfo();
	
		m_isDestroyRequest = false;
		m_isLoadRequest = false;

		m_isDestroing = false;
		m_isLoading = false;

		m_isDestroyDone = true;
		m_isLoadDone = false;

		m_isIidle = true;

		// The effect's starting transform is its resting pose. orgSubScale and orgSubPosy are the
		// distances to scale 1 and height 0, which a centred slot reaches at aspect 1.
		orgScale = m_effect.localScale;
		orgPos = m_effect.localPosition;

		orgSubScale = 1 - orgScale.x;
		orgSubPosy = 0 - orgPos.y;

		m_used.enabled = false;
		m_check.enabled = false;
		m_checkbase.enabled = false;
		m_lockon.enabled = false;
		m_lockoff.enabled = false;
	}

	void Start()
	{
	}

	bool isPointCard;

	// 更新
	void Update()
	{
		// Nothing in the slot updates until the card select screen allows it.
		if (!Character_CardSelect.isCardUpdateOK)
		{
			return;
		}

		// A load request waits until the root is active and the card has started, then becomes the
		// loading state.
		if (m_isLoadRequest && m_root.activeSelf && m_cardBase.started)
		{
			m_isLoadRequest = false;
			m_isLoading = true;

			m_cardBase.m_loadingRoot.SetActive(true);
			m_cardBase.m_loading.enabled = true;

		}


		if (isOn && m_top != null)
		{
			// aspect is 1 on a screen with a width-to-height ratio of 1.775, and grows on narrower
			// screens.
			float aspect = 1.775f / ((float)Screen.width / (float)Screen.height);
			Vector2 pSub = (Vector2)(m_top.position - transform.position);
			
			float sin = 0;
			// Example at aspect 1: pSub.x 0.25 gives sin 0.5 and yaw -45, and pSub.x 0 gives sin 1
			// and yaw 0 (full size). Beyond ±0.5, sin is 0 and yaw is held at -90 or +90.
			float yaw = -180 * aspect;
			if (pSub.x > 0.5f)
			{
				yaw *= 0.5f;
			}
			if (pSub.x > 0 && pSub.x <= 0.5f)
			{
				sin = 1 - (pSub.x * 2);
				yaw *= pSub.x;
			}
			if (pSub.x >= -0.5f && pSub.x <= 0)
			{
				sin = 1 + (pSub.x * 2);
				yaw *= pSub.x;
			}
			if (pSub.x < -0.5f)
			{
				yaw *= -0.5f;
			}			

			float scale = sin * orgSubScale / aspect + orgScale.x;
			float posy = sin * orgSubPosy + orgPos.y;
	
			m_effect.localScale = new Vector3(scale, scale, 1f);
			m_effect.localPosition = new Vector3(yaw, posy, 0);
		}

		// Skipped in the depot-out modes, where m_dataIndex refers to the depot manager, and in
		// reset mode. Otherwise a renewed member entry is redrawn once and its flag cleared.
		if (Character_CardSelect.s_ListMode != Character_CardSelect.ListMode.LM_DEPOTOUT &&
			Character_CardSelect.s_ListMode != Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY &&
			Character_CardSelect.s_ListMode != Character_CardSelect.ListMode.LM_RESET)
		{
			if(TeamInfo.s_inst.m_MemberCardList != null && m_dataIndex >= 0 && m_dataIndex < TeamInfo.s_inst.m_MemberCardList.Count && TeamInfo.s_inst.m_MemberCardList[m_dataIndex].isRenew)
			{
				TeamInfo.s_inst.m_MemberCardList[m_dataIndex].isRenew = false;
				m_cardBase.ResetInfo(TeamInfo.s_inst.m_MemberCardList[m_dataIndex].Speed,
										TeamInfo.s_inst.m_MemberCardList[m_dataIndex].Level,
										TeamInfo.s_inst.m_MemberCardList[m_dataIndex].Power,
										TeamInfo.s_inst.m_MemberCardList[m_dataIndex].Point);
			}
		}
	}

	string cname;
	/// <summary>
	/// Resets the load and destroy flags to their Awake state without touching the root or the
	/// texture.
	/// </summary>
	public void loadOff()
	{
		m_isDestroyRequest = false;
		m_isLoadRequest = false;

		m_isDestroing = false;
		m_isLoading = false;

		m_isDestroyDone = true;
		m_isLoadDone = false;

		m_isIidle = true;
	}

	public void Init(int index)
	{
		m_dataIndex = index;
		TeamInfo.MemberCards memCards= null;
		if(Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_DEPOTOUT ||
			Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_DEPOTOUTSELECTEDONLY)
		{
			// Depot-out modes build the entry from the depot manager; other modes read the member
			// list directly, which must contain the index.
			memCards = Character_CardSelect.s_inst.mCardDepotManager.MakeTeamInfoMemberCards(m_dataIndex);
		}
		else
		{
			memCards = TeamInfo.s_inst.m_MemberCardList[m_dataIndex];
		}

		// A Point value other than -1 marks a point card, and point cards ignore long-press
		// events.
		isPointCard = (memCards.Point != -1);

		PersonalityInfo pi = memCards.m_pi;

		// とりあえず
		m_cardBase.InitInfo(pi, memCards.Speed, memCards.Level, memCards.Power, memCards.Point, false);
		m_cardBase.SetElementTypeSprite(pi, false);
		// The texture name is the card image name with an _m suffix; SetLoading raises a load
		// request only when this name is set.
		cname = "" + pi.m_cardImageName + "_m";
	}

	// 名前を変更する
	public void RenameObject(string addname)
	{
		string oldname = m_empty.gameObject.name;
		m_empty.gameObject.name = oldname + "_" + addname;
	}

	// テクスチャの設定を変更
	public void SetLoadTexturEnabl(bool sw)
	{
		m_cardBase.m_base.enabled = sw;
		if (m_cardBase.m_frame != null)
		{
			m_cardBase.m_frame.enabled = sw;
		}
	}

	public void SetDirty()
	{
		m_cardBase.m_base.SetDirty();
		if (m_cardBase.m_frame != null)
		{
			m_cardBase.m_frame.SetDirty();
		}
		SetLoadTexturEnabl(true);
	}

	// ドラック許可設定
	public void scrollViewEnableSwitch(bool sw)
	{
		// Switches both the extended and the stock drag components on every child.
		UIDragScrollViewEx[] scrollViewExs = GetComponentsInChildren<UIDragScrollViewEx>();
		for (int i = 0; i < scrollViewExs.Length; i++)
		{
			scrollViewExs[i].m_scrollViewEnable = sw;
		}

		UIDragScrollView[] scrollViewDefs = GetComponentsInChildren<UIDragScrollView>();
		for (int i = 0; i < scrollViewDefs.Length; i++)
		{
			scrollViewDefs[i].enabled = sw;
		}
	}

	// 長押しキャンセル用
	public void resetLong()
	{
		UIDragScrollViewEx[] scrollViewExs = GetComponentsInChildren<UIDragScrollViewEx>();
		for (int i = 0; i < scrollViewExs.Length; i++)
		{
			scrollViewExs[i].resetLong();
		}
	}

	GameObject m_EventTerget;
	public GameObject EventTerget
	{
		get { return m_EventTerget; }
		set { m_EventTerget = value; } 
	}

	public bool EventEnable
	{
		get { return m_EventEnable; }
		set { m_EventEnable = value; }
	}

	/// <summary>
	/// These handlers forward only when events are enabled and a target is set. Most pass this slot
	/// to the target, while the release handlers pass along the object they received.
	/// </summary>
	void OnPrePressItem(GameObject go)
	{
		if (!m_EventEnable)return;
		if (m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnPrePressItem", gameObject);
		}
	}
	void OnPressItem(GameObject go)
	{
		if (!m_EventEnable)return;
		if (m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnPressItem", gameObject);
		}
	}

	void OnReleaseItem(GameObject go)
	{
		if (!m_EventEnable)return;
		if (m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnReleaseItem", go);
		}
	}

	bool isLongPress;
	void OnLongPressItem(GameObject go)
	{
		if (!m_EventEnable)return;
		// Point cards and a pending long press stop the event from being forwarded.
		if (isPointCard) return;
		if (isLongPress) return;
		if (m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnLongPressItem", gameObject);
		}
	}

	void OnLongReleaseItem(GameObject go)
	{
		if (!m_EventEnable)return;
		if (isPointCard) return;
		isLongPress = false;
		if (m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnLongReleaseItem", go);
		}
	}

	void OnDragPressItem(GameObject go)
	{
		if (!m_EventEnable)return;
		if (m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnDragPressItem", gameObject);
		}
	}
	public PersonalityInfo	m_picc;

	/// <summary>
	/// ロード開始
	/// </summary>
	public void SetLoading()
	{
		// Only an inactive slot starts loading; calling this again while the slot is shown does
		// nothing.
		if (m_root.activeSelf) return;

		m_root.SetActive(true);
		isOn = true;
		m_isLoadRequest = !string.IsNullOrEmpty(cname);
	}

	public string GetCardTexName()
	{
		return cname;
	}

	public void SetTex(Texture2D tex)
	{
		// Ignored until the card has started, which leaves the request and loading flags as they
		// were.
		if (!m_cardBase.started)
		{
			return;
		}
		m_cardBase.SetTex(tex);
		m_cardBase.m_loading.enabled = false;
		m_isLoadDone = true;
		m_isLoading = false;
		m_isLoadRequest = false;
	}

	public void DestImage()
	{
		// Only a shown slot is cleared. Clearing hides the marks and loading icon, frees the card
		// texture and deactivates the root, so a later SetLoading can request the texture again.
		if (!m_root.activeSelf) return;

		m_checkbase.enabled = false;
		m_check.enabled = false;
		m_used.enabled = false;
		m_cardBase.m_loading.enabled = false;
		m_cardBase.destroyTexture();
		m_isLoadDone = false;
		m_isLoading = false;
		m_isLoadRequest = false;
		m_root.SetActive(false);
		isOn = false;
	}

	/// <summary>
	/// カードコレクション用
	/// </summary>
	/// <param name="pi">Pi.</param>
	public void Init_CC(int idx, PersonalityInfo pi)
	{
		m_dataIndex_cc = idx;
		m_picc = pi;
		// A null entry clears the texture name, so SetLoading raises no request. Otherwise the
		// card shows its maximum stats, with level equal to the limit-break count times 10 plus
		// the maximum level (limit break 2 and maximum 50 give 70), and no point value (-1).
		if (pi == null)
		{
			cname = null;
		}
		else
		{
			// とりあえず
			m_cardBase.InitInfo(pi, pi.m_spdMax, pi.m_limitbreak * 10 + pi.m_lvMax, ParamWatcher.GetPersonaBoost( pi.m_id , pi.m_limitbreak * 10 + pi.m_lvMax) , -1, false);
			m_cardBase.SetElementTypeSprite(pi, false);
			cname = "" + pi.m_cardImageName + "_m";
		}
	}
}
