/*
 * Central battle-screen UI controller that other battle code reaches through a static instance,
 * registered in Awake and cleared in OnDestroy. Most calls forward to the user panel (CP, timer,
 * kill count, SP gauges, raid HP); the rest spawn prefabs under fixed roots, such as drop items
 * that fly from a world point to a panel slot, damage and popup numbers, telops and dialogs.
 * Telops and pause dialogs run as coroutines: callers start them with a Start method and then poll
 * a Get or Is method until the coroutine sets its flag or result. SP gauge updates carry an index
 * from GetNewSpIndex, and an update whose index is older than the last one applied to that side is
 * dropped. LoadQuestStartTelop can be called ahead of StartQuestStartTelop so the start telop is
 * already instantiated when it is needed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Only one instance is expected per battle scene; s_inst points at whichever instance ran Awake
/// last.
/// </summary>
public class BattleUI2 : MonoBehaviour
{
	// BattleUI2のインスタンスを入れる
	public static BattleUI2 s_inst;

	// UIのルート
	public UIRoot m_uiRoot;

	// カメラ
	public Camera m_uiCam;

	// キャラクターバーへのアタッチ親
	public GameObject m_charaUIRoot;

	// キャラクターバー プレファブ
	public GameObject m_charaUIPrefab;

	// ゲージ
	public GameObject m_playerGaugePrefab;

	// ゲージ
	public GameObject m_enemyGaugePrefab;

	// ハート
	public GameObject m_heartPrefab;

	// エネミーSPフラッシュエフェクトプレファブ
	public GameObject m_enemySpFxPrefab;

	// 属性切り替わりエフェクトプレファブ
	public GameObject m_elementChangeFxPrefab;

	// TR回路失敗エフェクトプレファブ
	public GameObject m_tranceFailureFxPrefab;

	// ユーザー情報パネル
	public BattleUserPanel2 m_userPanel;

	// 時間カウンタ?
	public TimeCounter m_timeCounterB;

	// レイドゲージ
	public RaidGauge m_raidHP;
	/// <summary>
	/// Handed to the user panel in Awake together with m_timeCounterB and m_raidHP, so the panel
	/// can drive them directly.
	/// </summary>
	public UILabel m_raidBossName;

	// ドロップアイテム プレファブ
	public GameObject m_dropItemPrefab;
	public GameObject m_dropPresentPrefab;
	public GameObject m_dropCardPrefab;
	public GameObject m_dropSpPrefab;
	public GameObject m_dropSionPrefab;
	public GameObject m_dropRelicPrefab;
	public GameObject m_dropCoinPrefab;
	public GameObject m_dropEtcPrefab;
	/// <summary>
	/// Parent for every drop item instantiated in ItemDrop.
	/// </summary>
	public GameObject m_dropItemRoot;

	public float m_dropItemMoveSpeed = 110.0f;
	public float m_dropSpMoveSpeed = 80.0f;
	/// <summary>
	/// Drop items currently on screen; created in Awake, changed only through AddDropItem and
	/// RemoveDropItem, and counted by GetDropItemDispCount.
	/// </summary>
	private List<DropItem> m_dropItems;

	// ターゲットサイト
	public GameObject m_targetSight;
	/// <summary>
	/// Found once by InitTargetSight; while it is null SetTargetSight skips tinting the sight.
	/// </summary>
	private UISprite m_targetSightSprite;
	/// <summary>
	/// Character the sight tracks; Update re-projects the sight onto it every frame, and null stops
	/// the tracking.
	/// </summary>
	private CharCtrl2 m_targetSightChara;

	// ステータス変更テロップ
	public GameObject m_playerStatusChangeTelop;
	public GameObject m_enemyStatusChangeTelop;

	// ポップアップUIプレファブ
	public GameObject m_popupRootPrefab;
	public GameObject m_recoverPrefab;
	public GameObject m_cpDropCountPrefab;
	public GameObject m_cadDropPrefab;
	public GameObject m_medalDropPrefab;
	/// <summary>
	/// Card popups currently shown; created in Awake and kept by AddPopupCard and RemovePopupCard.
	/// </summary>
	private List<PopupCard> m_popupCards;
	public GameObject m_damageRoot;
	/// <summary>
	/// Three damage-number prefab sets, each indexed by chain count minus one; CreateDamageUI2
	/// picks the set from the chain count and comboRatio2.
	/// </summary>
	public GameObject[] m_damagecountRootPrefab;
	public GameObject[] m_damagecountRoot2Prefab;
	public GameObject[] m_damagecountRoot3Prefab;

	// 回復時のUIテロップ時間
	public float m_recoverDispTime = 2.0f;

	// スケーリングパネル
	public UIPanel m_telopPanel;
	public GameObject m_questStartTelopPrefab;
	public GameObject m_questClearTelopPrefab;
	public GameObject m_bossTelopPrefab;
	public GameObject m_loseTelopPrefab;
	public GameObject m_dutyEndTelopPrefab;
	public GameObject m_competitionEndTelopPrefab;
	public GameObject m_intermissionTelopPrefab;
	/// <summary>
	/// Inactive instance made in advance by LoadQuestStartTelop; UpdateQuestStartTelop takes it
	/// over and UnloadQuestStartTelop destroys it, and both set it back to null.
	/// </summary>
	private GameObject m_questStartTelop;

	// 画面タップ
	public ScreenTap m_screenTap;

	// ステータス変更用テキスト
	public GameObject m_statusUpTypePrefab;
	public GameObject m_statusDownTypePrefab;
	public GameObject m_statusNoSpIconPrefab;

	// ユーザーパネルのSPゲージで使うインデックスのシード値
	private int m_userPanelSpIndexSeed;
	/// <summary>
	/// Last SP index applied per side; an update carrying a smaller index is ignored, so a late
	/// update cannot overwrite a newer gauge value.
	/// </summary>
	private int m_userPanelPlayerSpIndex;
	private int m_userPanelEnemySpIndex;

	// ウェーブテロップ
	public GameObject m_waveProgressPrefab;
	public GameObject m_waveObject;
	public UIPanel m_wavePanel;
	public Camera m_waveCam;

	// ポーズダイアログ
	public GameObject m_pauseDlgItemsPrefab;
	public GameObject m_pauseDlgConfirmPrefab;
	public UIPanel m_pauseDlgPanel;
	/// <summary>
	/// 0 while a pause dialog runs; UpdatePauseDialog ends with 1 when the confirm dialog is
	/// accepted, -1 when the items dialog is left another way, and 0 when cancelled.
	/// </summary>
	private int m_pauseResult;
	/// <summary>
	/// True from StartPauseDialog or StartRelayPauseDialog until the dialog objects are destroyed.
	/// </summary>
	private bool m_pauseDialogOpen;
	/// <summary>
	/// Set from outside by PauseDialogCancel; the pause coroutines check it every frame while
	/// waiting for input.
	/// </summary>
	private bool m_pauseDialogCancel;

	// リレーポーズダイアログ
	public GameObject m_pauseDlgRelayPrefab;

	// リレーバトル
	public GameObject m_relayStagePanel;
	public GameObject m_relayStageSelect;
	public GameObject[] m_relayDlgPrefab;

	// ウェーブ用
	private bool m_waveTelopOut;
	/// <summary>
	/// True from the start of a wave telop until EndWaveTelop removes the telop that is still
	/// current.
	/// </summary>
	private bool m_waveTelopResult;

	private bool m_questStartTelopEnd;
	/// <summary>
	/// 0 for the normal start telop; any other value selects the boss telop, and 1 or 2 also pick
	/// the boss or last-boss BGM.
	/// </summary>
	private int m_questStartTelopForBoss;

	/// <summary>
	/// Set when UpdateQuestFinishTelop has destroyed its telop; read through
	/// GetQuestFinishTelopResult.
	/// </summary>
	private bool m_questFinishTelopEnd;

	////////////////////////////////////////////////
	private void OnDestroy()
	{
		// Empties the lists made in Awake and drops the references to scene objects and prefabs.
		Battle.Log(Battle.LV.WARNING, "OnDestroy:" + gameObject.name);
		m_dropItems.Clear();
		m_dropItems = null;

		m_popupCards.Clear();
		m_popupCards = null;

		m_uiRoot = null;
		m_uiCam = null;
		m_charaUIRoot = null;
		m_charaUIPrefab = null;
		m_playerGaugePrefab = null;
		m_enemyGaugePrefab = null;
		m_heartPrefab = null;
		m_enemySpFxPrefab = null;
		m_elementChangeFxPrefab = null;
		m_tranceFailureFxPrefab = null;
		m_userPanel = null;
		m_timeCounterB = null;
		m_raidHP = null;
		m_raidBossName = null;
		m_dropItemPrefab = null;
		m_dropPresentPrefab = null;
		m_dropCardPrefab = null;
		m_dropSpPrefab = null;
		m_dropSionPrefab = null;
		m_dropItemRoot = null;
		m_targetSight = null;
		m_targetSightSprite = null;
		m_targetSightChara = null;
		m_playerStatusChangeTelop = null;
		m_enemyStatusChangeTelop = null;
		m_popupRootPrefab = null;
		m_recoverPrefab = null;
		m_cpDropCountPrefab = null;
		m_cadDropPrefab = null;
		m_medalDropPrefab = null;
		m_damageRoot = null;
		m_damagecountRootPrefab = null;
		m_damagecountRoot2Prefab = null;
		m_telopPanel = null;
		m_questStartTelopPrefab = null;
		m_questClearTelopPrefab = null;
		m_bossTelopPrefab = null;
		m_loseTelopPrefab = null;
		m_dutyEndTelopPrefab = null;
		m_competitionEndTelopPrefab = null;
		m_questStartTelop = null;
		m_screenTap = null;
		m_statusUpTypePrefab = null;
		m_statusDownTypePrefab = null;
		m_statusNoSpIconPrefab = null;
		m_waveProgressPrefab = null;
		m_waveObject = null;
		m_wavePanel = null;
		m_waveCam = null;
		m_pauseDlgItemsPrefab = null;
		m_pauseDlgConfirmPrefab = null;
		m_pauseDlgPanel = null;
		m_pauseDlgRelayPrefab = null;
		m_relayStagePanel = null;
		m_relayStageSelect = null;
		if (m_relayDlgPrefab != null)
		{
			int i;
			for (i=0; i < m_relayDlgPrefab.Length; i++)
			{
				m_relayDlgPrefab[i]=null;
			}
			m_relayDlgPrefab = null;
		}

		// Clears the static reference only if it still points here, so a newer instance that
		// already registered itself keeps its entry.
		if (s_inst == this) {
			s_inst = null;
		}
	}

	// 初期化
	private void Awake()
	{
		// The lists are created here so that Add and Remove calls made by other objects work from
		// the first frame.
		s_inst = this;
		m_dropItems = new List<DropItem>();

		m_popupCards = new List<PopupCard>();

		// ユーザーパネル周りの初期化。毎回行っているのは他から使われているので、そのままにしたが、
		// 子の方へ移した方が良い
		m_userPanel.m_timeCounterB = m_timeCounterB;
		// The panel reads these shared widgets through its own fields, so they are copied before
		// any panel method runs.
		m_userPanel.m_raidHP = m_raidHP;
		m_userPanel.m_raidBossName = m_raidBossName;
	}

	// Use this for initialization
	void Start ()
	{
		// The pause button stays disabled until something enables it again, for example a pause
		// dialog that closes without being cancelled.
		SetPauseButtonEnable(false);
	}

	public void Init()
	{
		// Tap input stays off until SetScreenTapActive(true) is called.
		SetScreenTapActive(false);
	}

	public bool IsInitialized()
	{
		// Setup here is synchronous, so this always reports true.
		return true;
	}

	// Update is called once per frame
	void Update ()
	{
		// Has no effect while no target is set.
		UpdateTargetSight(m_targetSightChara);
	}

	void LateUpdate()
	{
	}

	/// <summary>
	/// Values for InitUserPanel; m_raidHP and m_raidMaxHP are used only in Raid mode.
	/// </summary>
	public class UserPanelInitParam
	{
		// BattleUserPanel2のモード
		public BattleUserPanel2.Mode m_mode;

		// 左上のCPカウンタの初期値
		public int m_cp;

		// 右上の？カウンタのアイニシャル
		public int m_present;

		// 左上の？カウンタのアイニシャル
		public float m_timelimit;

		// 右上のキルカウンタのアイニシャル
		public int m_kill;

		// レイドHP
		public int m_raidHP;
		public int m_raidMaxHP;
	};
	/// <summary>
	/// A time limit above zero turns on time-challenge mode; for example 0.0 keeps the timer in
	/// normal mode and 90.0 sets challenge mode and starts the timer at 90.
	/// </summary>
	public void InitUserPanel(UserPanelInitParam param)
	{
		// 制限時間あり判定
		bool isTimeChallenge = param.m_timelimit > 0.0f;

		// 左上の時刻カウンタの表示設定
		m_userPanel.SetMode(param.m_mode, isTimeChallenge);

		// CP初期値
		m_userPanel.SetCpNum(param.m_cp);

		// 右下の？カウンタ初期値
		m_userPanel.SetPresentNum(param.m_present);

		// 左上の制限時刻カウンタの初期値
		m_userPanel.SetTimer(param.m_timelimit);

		// 右下のキルカウンタ初期値
		m_userPanel.SetKillCount(param.m_kill);

		if (param.m_mode == BattleUserPanel2.Mode.Raid)
		{
			m_userPanel.InitRaidHP(param.m_raidHP, param.m_raidMaxHP);
		}
	}

	// ユーザーパネルを表示(ゲームスタート時に出てくるやつ)
	public void ShowUserPanel(bool show)
	{
		if (show)
		{
			m_userPanel.In();
		} else {
			m_userPanel.Out();
		}
	}

	// SP関連
	////////////////////////////////
	private int _CheckSpIndex(bool playerSide, int index)
	{
		// Returns how far the incoming index is ahead of the stored one; a negative value means
		// the update is stale, and zero (a repeat of the same index) is still accepted.
		int cur = playerSide ? m_userPanelPlayerSpIndex : m_userPanelEnemySpIndex;
		return index - cur;
	}

	private void _SetSpIndex(bool playerSide, int index)
	{
		if ( playerSide )
		{
			m_userPanelPlayerSpIndex = index;
		} else {
			m_userPanelEnemySpIndex = index;
		}
	}

	public void ResetSpGauge(bool playerSide, int n, int max, int index)
	{
		// Example: the stored player index is 5, so a reset with index 4 gives -1 and is skipped,
		// while index 5 or 6 is applied and stored.
		if ( _CheckSpIndex(playerSide, index) < 0 ) {
			return;
		}
		m_userPanel.ResetSp(playerSide, n, max);
		_SetSpIndex(playerSide, index);
	}

	/// <summary>
	/// Reached both from direct calls and from DropItemCB when an SP drop lands; the same
	/// stale-index rule applies in both cases.
	/// </summary>
	public void SetSpGauge(bool playerSide, int sp, int index, bool effect = false)
	{
		if ( _CheckSpIndex(playerSide, index) < 0 ) {
			return;
		}
		m_userPanel.SetSp(playerSide, sp, effect);
		_SetSpIndex(playerSide, index);
	}

	public void ShowSpGaugeEffect(bool on)
	{
		m_userPanel.SpEffectOn(on);
	}

	// SPが足りないことを明示的に通知するメソッド。
	// 0未満を渡すと解除になる。
	public void SpNotEnough(bool playerSide, int cnt)
	{
		m_userPanel.SpNotEnough(playerSide, cnt);
	}

	public int GetNewSpIndex()
	{
		// Pre-increment, so the first index is 1. Both sides draw from one counter, so the indices
		// rise in the order they were issued across both sides.
		return ++m_userPanelSpIndexSeed;
	}

	public void SetSpRegene(bool playerSide, int updown)
	{
		// updown of zero leaves the gauge white; a positive value and a negative value each select
		// their own fixed tint.
		Color color = new Color(1.0f, 1.0f, 1.0f);
		if ( updown > 0 ) {
			color.r = 1.0f;
			color.g = 0.9529412f;
			color.b = 0.3254902f;
		} else
		if ( updown < 0 ) {
			color.r = 0.8980392f;
			color.g = 0.45490196f;
			color.b = 0.654902f;
		}
		
		m_userPanel.SetSpGaugeColor(playerSide, color);
	}

	////////////////////////////////////
	public void SetPauseButtonEnable(bool flg)
	{
		m_userPanel.SetPauseEnable(flg);
	}

	public bool IsPauseButtonEnable()
	{
		return m_userPanel.IsPauseEnable();
	}

	public void SetTimer(float sec)
	{
		m_userPanel.SetTimer(sec);
	}

	public void AddTimerTelop(float addSec)
	{
		m_userPanel.AddTimerTelop(addSec);
	}

	public void SetKillCount(int n)
	{
		m_userPanel.SetKillCount(n);
	}

	public void SetUsername(string nameL, string nameR)
	{
		// The right-hand name goes to the side flagged true and the left-hand name to the side
		// flagged false.
		m_userPanel.SetUsername(true, nameR);
		m_userPanel.SetUsername(false, nameL);
	}

	// レイドHP
	public void SetRaidHP(int hp)
	{
		m_userPanel.SetRaidHP(hp);
	}

	// レイドボス名設定
	public void SetRaidEnemyName(string str)
	{
		m_userPanel.SetRaidEnemyName(str);
	}

	public void VanishRaidHP()
	{
		m_userPanel.VanishRaidHP();
	}

	////////////////////////////////
	public void InitTargetSight()
	{
		// Runs once: the sight is switched on first because GetComponentInChildren skips inactive
		// objects, and it is then hidden again below.
		if (m_targetSightSprite == null)
		{
			m_targetSight.SetActive(true);
			m_targetSightSprite = m_targetSight.GetComponentInChildren<UISprite>();
		}

		m_targetSight.SetActive(false);
		m_targetSightChara = null;
	}

	public void SetTargetSight(CharCtrl2 target, bool fixed_color)
	{
		// On a null target the idle tween plays, but the sight is not hidden here; Update simply
		// stops moving it.
		if (target == null) {
			// ロックオンが外れた
			BUtil.PlayTweensInChildren(m_targetSight, (int)BUtil.TweenType.IDLE);
		} else {
			// ロックオンした or ターゲット更新
			m_targetSight.SetActive(true);
			BUtil.PlayTweensInChildren(m_targetSight, (int)BUtil.TweenType.MOVE);

			if (m_targetSightSprite != null)
			{
				if (fixed_color)
				{
					// fixed_color gives a darker tint; otherwise the sprite is plain white.
					m_targetSightSprite.color = new Color(0.3529412f, 0.3529412f, 0.4705882f, 1.0f);
				} else {
					m_targetSightSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				}
			}

			// Positions the sight right away, so it does not show at its old spot for a frame
			// before Update runs.
			UpdateTargetSight(target);
		}

		m_targetSightChara = target;
	}

	private void UpdateTargetSight(CharCtrl2 target)
	{
		if(target == null){ return; }
		
		Vector3 screenPos = Vector3.zero;

		// Projects the target's face point from the battle camera into UI camera space; false
		// means the point is off screen, and the sight is then hidden.
		bool isOnScreen = BUtil.ConvPosition(out screenPos, target.GetFace02().position, BattleCtrl2.s_inst.m_mainCam, m_uiCam);
		if(isOnScreen)
		{
			// シェーダー使用時のZ値無効化
			screenPos.z = 0;

			// Z was zeroed above so the sight sits on the UI plane.
			m_targetSight.transform.position = screenPos;
			m_targetSight.SetActive(true);
		} else {
			m_targetSight.SetActive(false);
		}
	}

	// ステータス変更
	////////////////////////////////
	public void StatusChangeOn(bool playerSide)
	{
		GameObject obj;

		if (playerSide)
		{
			obj = m_playerStatusChangeTelop;
		} else
		{
			obj = m_enemyStatusChangeTelop;
		}

		// Playing the MOVE tweens is all this does; each side has its own telop object.
		BUtil.PlayTweensInChildren(obj, (int)BUtil.TweenType.MOVE);
	}

	// ドロップアイテム表示
	//////////////////////////////////
	public void ItemDrop(DropItem.Type itemType, Vector3 startPos, int cbOption1, int cbOption2=0, int cbOption3=0)
	{
		// 移動先が別になっているので未初期化の場合の退避位置
		GameObject panic = m_userPanel.m_dropCountRoot;

		// Indexed by the item type's integer value: entries 0 to 3 are the card, present, right SP
		// gauge and sion targets, and entries 4 to 6 all use the drop-count root as a fallback.
		GameObject[] targetTable = new GameObject[]
		{
			m_userPanel.m_cardMoveTarget, m_userPanel.m_presentMoveTarget,
			m_userPanel.m_spR.m_gaugePosition[1], m_userPanel.m_sionMoveTarget,
			panic, panic, panic,
		};

		Vector3 startPosInUI;
		Vector3 targetPos = targetPos = targetTable[(int)itemType].transform.position;

		// スペシャル
		if(itemType == DropItem.Type.Sp && cbOption3 != 0)
		{
			// An SP drop with a nonzero cbOption3 flies to the left gauge; DropItemCB also treats
			// a nonzero option3 as the non-player side.
			targetPos = m_userPanel.m_spL.m_gaugePosition[1].transform.position;
		}

		// When the world point cannot be projected, the reward is applied at once through
		// DropItemCB and no item is shown.
		if(!BUtil.ConvPosition(out startPosInUI, startPos, BattleCtrl2.s_inst.m_mainCam, m_uiCam))
		{
			Battle.Log(Battle.LV.WARNING, "drop item["+itemType+"] cannot get position? "+startPos);
			DropItemCB(itemType, cbOption1, cbOption2, cbOption3);
			return;
		}

		startPosInUI.z = 0;

		// A zero distance means the target is the fallback root; for example a type with index 4
		// then ends at its own start point and does not fly anywhere.
		float dist = Vector3.Distance(targetPos, panic.transform.position);
		if(dist == 0.0f){ targetPos = startPosInUI; }

		GameObject obj = GameObject.Instantiate(m_dropItemPrefab) as GameObject;
		BUtil.Nest(m_dropItemRoot, obj, false);

		DropItem item = obj.GetComponent<DropItem>();
		// DropItemCB is passed as the callback together with the three options, which come back to
		// it unchanged.
		item.Set(itemType, startPosInUI, targetPos, DropItemCB, cbOption1, cbOption2, cbOption3);
	}

	private void DropItemCB(DropItem.Type type, int option1, int option2, int option3)
	{
		// For SP, option1 is the gauge value, option2 the SP index checked by SetSpGauge, and
		// option3 the side (0 means player). Types that are not listed do nothing.
		switch (type)
		{
		case DropItem.Type.Card:
			m_userPanel.AddCard(option1);
			SEADMan.Play("bt_get_card");
			break;
		case DropItem.Type.Present:
			m_userPanel.AddPresent(option1);
			SEADMan.Play("bt_get_okurimono");
			break;
		case DropItem.Type.Sp:
			SetSpGauge((option3 == 0), option1, option2, true);
			SEADMan.Play("bt_get_spmeter");
			break;
		case DropItem.Type.Sion:
			m_userPanel.AddSion(option1);
			break;
		}
	}

	public void AddDropItem(DropItem item)
	{
		if(item == null){ return; }
		// Null is ignored; duplicates are not checked, so the same item added twice is counted
		// twice.
		m_dropItems.Add(item);
	}

	public void RemoveDropItem(DropItem item)
	{
		if(item == null){ return; }
		m_dropItems.Remove(item);
	}

	public int GetDropItemDispCount()
	{
		return m_dropItems.Count;
	}

	// キャラクターバーを作成する
	////////////////////////////////
	public CharaUIBase2 CreateCharaUI(bool playerSide, string headStr)
	{
		GameObject obj = GameObject.Instantiate(m_charaUIPrefab) as GameObject;
		// The name is prefixed with headStr, which makes each instance easy to tell apart in the
		// hierarchy.
		obj.name = "["+headStr+"] " + m_charaUIPrefab.name;
		
		// スケール補正と親
		Vector3 scale = BUtil.Clone(obj.transform.localScale);
		obj.transform.parent = m_charaUIRoot.transform;
		obj.transform.localScale = scale;

		CharaUIBase2 ui = obj.GetComponent<CharaUIBase2>();
		// HP display setup depends on which side the character is on.
		ui.InitHP(playerSide);

		return ui;
	}

	// ポップアップUIを作成する
	////////////////////////////////
	private PopupRoot _CreatePopupUIRoot(string headStr, string footStr)
	{
		GameObject rootObj = GameObject.Instantiate(m_popupRootPrefab) as GameObject;
		BUtil.Nest(m_damageRoot, rootObj, false);
		// The name records the character id and the prefab of the popup placed inside it.
		rootObj.name = "["+headStr+"] " + m_popupRootPrefab.name + " (" + footStr + ")";
		
		PopupRoot popupRoot = rootObj.GetComponent<PopupRoot>();
		return popupRoot;
	}

	public GameObject CreateDamageUI2(CharCtrl2 chara, int damage, int chain, float comboRatio, float comboRatio2, int d_ofs)
	{
		bool is_chain_attack = chain > 0;
		GameObject[] prefabs = m_damagecountRootPrefab;
		// Prefab set: no chain uses the base set; with a chain, comboRatio2 of 0 uses set 3, 1
		// uses the base set, and any other value uses set 2.
		if(is_chain_attack)
		{
			if(comboRatio2 != 1.0f && comboRatio2 != 0.0f)
			{
				prefabs = m_damagecountRoot2Prefab;
			} else if ( comboRatio2 == 0.0f ) {
				prefabs = m_damagecountRoot3Prefab;
			}
		}

		// 配列の要素が0つまり設定忘れ
		if(prefabs == null || prefabs.Length == 0)
		{
			// Returns null when the chosen set is missing or empty, so callers must handle a null
			// result.
			return null;
		}

		// Chain 0 and chain 1 both map to index 0 and chain 3 to index 2; a chain of 10 with 5
		// prefabs is clamped to index 4.
		int n = (chain == 0) ? 0 : chain - 1;
		n = Mathf.Clamp(n, 0, prefabs.Length-1);

		GameObject obj = GameObject.Instantiate(prefabs[n]) as GameObject;
		BUtil.Nest(m_damageRoot, obj, false);

		DamagecountRoot root = obj.GetComponent<DamagecountRoot>();
		// The number starts at the character's center and is also given the HP bar's damage
		// position root.
		root.Set(damage, is_chain_attack, comboRatio, d_ofs, chara.GetCenter02().transform.position, chara.m_ui.m_hp.m_damage_positionRoot);

		return obj;
	}

	// 回復表示を作成する
	public PopupRoot CreateRecoverUI(string str, CharCtrl2 chara, Vector3 startPos)
	{
		PopupRoot root = _CreatePopupUIRoot(chara.m_cid, m_recoverPrefab.name);
		GameObject obj = PopupDamage.Create(m_recoverPrefab, root.gameObject.transform);
		PopupRecover re = obj.GetComponent<PopupRecover>();
		re.Init(str);
		// The recover popup stays up for m_recoverDispTime seconds.
		root.Init(re, startPos, BattleCtrl2.s_inst.m_mainCam, m_uiCam, m_recoverDispTime);
		return root;
	}

	// カードドロップ表示を作成する
	public PopupRoot CreateDropCardUI(CharCtrl2 cc, Vector3 startPos, int type)
	{
		PopupRoot root = _CreatePopupUIRoot(cc.m_cid, m_cadDropPrefab.name);
		GameObject obj = PopupDamage.Create(m_cadDropPrefab, root.gameObject.transform);
		PopupCard card = obj.GetComponent<PopupCard>();
		card.Init(type, startPos);
		// Card drop popups get a fixed duration of 1.0, medal popups below get 0.0.
		root.Init(card, startPos, BattleCtrl2.s_inst.m_mainCam, m_uiCam, 1.0f);
		return root;
	}

	// カード表示を登録する
	public void AddPopupCard(PopupCard card)
	{
		if ( card == null ) { return; }
		m_popupCards.Add(card);
	}

	// カード表示を解除する
	public void RemovePopupCard(PopupCard card)
	{
		if ( card == null ) { return; }
		m_popupCards.Remove(card);
	}

	// カードの表示数を取得する
	public int GetPopupCardDispCount()
	{
		return m_popupCards.Count;
	}

	// メダルドロップ表示を作成する
	public PopupRoot CreateDropMedalUI(CharCtrl2 cc, Vector3 startPos, int count)
	{
		PopupRoot root = _CreatePopupUIRoot(cc.m_cid, m_medalDropPrefab.name);
		GameObject obj = PopupDamage.Create(m_medalDropPrefab, root.gameObject.transform);
		PopupMedal medal = obj.GetComponent<PopupMedal>();
		medal.Init(count.ToString());
		root.Init(medal, startPos, BattleCtrl2.s_inst.m_mainCam, m_uiCam, 0.0f);
		return root;
	}

	// クエスト開始テロップを事前に読み込んでおく
	public void LoadQuestStartTelop(int boss)
	{
		// The boss value is stored here and reused by UpdateQuestStartTelop, which must pick the
		// same prefab.
		m_questStartTelopForBoss = boss;
		GameObject prefab = m_questStartTelopPrefab;
		if(m_questStartTelopForBoss != 0){ prefab = m_bossTelopPrefab; }
		GameObject obj = GameObject.Instantiate(prefab) as GameObject;
		// Kept inactive so it is neither shown nor parented until the telop actually starts.
		obj.SetActive(false);
		m_questStartTelop = obj;
	}

	public void UnloadQuestStartTelop()
	{
		if(m_questStartTelop!=null)
		{
			// Destroyed after a 0.1 second delay; the field is cleared at once so a later start
			// instantiates a fresh copy.
			Destroy(m_questStartTelop, 0.1f);
			m_questStartTelop = null;
		}
	}

	public void StartQuestStartTelop(string bossBgmEx)
	{
		// The flag is cleared before the coroutine starts, so polling GetQuestStartTelopResult
		// right after this call returns false.
		m_questStartTelopEnd = false;
		StartCoroutine(UpdateQuestStartTelop(bossBgmEx));
	}

	public bool GetQuestStartTelopResult()
	{
		return m_questStartTelopEnd;
	}

	private IEnumerator UpdateQuestStartTelop(string bossBgmEx)
	{
		GameObject prefab = m_questStartTelopPrefab;
		float wait = 0.2f;
		float wait2 = 0.0f;
		// Boss telops wait a shorter time before the BGM change and add a second wait before the
		// telop is destroyed.
		if(m_questStartTelopForBoss != 0){ prefab = m_bossTelopPrefab; wait = 0.1f; wait2=0.1f; }

		GameObject go = null;
		// Uses the preloaded instance when there is one; otherwise the prefab is instantiated now.
		if(m_questStartTelop!=null)
		{
			go = m_questStartTelop;
			go.SetActive(true);
			m_questStartTelop = null;
		} else {
			go = GameObject.Instantiate(prefab) as GameObject;
		}

		BUtil.Nest(m_telopPanel.gameObject, go, false);

		SimpleTelop telop = go.GetComponent<SimpleTelop>();
		// Adds a SimpleTelop when the prefab has none, so In and IsPlaying can always be called.
		if(telop == null){ telop = go.AddComponent<SimpleTelop>(); }
		telop.In();

		EffectAttach.PlayInChildren(go, -1, false, null);
		if(m_questStartTelopForBoss!=0)
		{
			SoundAttach.PlayInChildren(go);
		}else{
			SEADMan.Play("bt_battle_start");
		}

		// Waits at least one frame, then checks once per frame until the telop has finished
		// playing.
		while(true)
		{
			yield return null;
			if(!telop.IsPlaying()){ break; }
		}

		yield return new WaitForSeconds(wait);
		// このタイミングでBGMを入れ替える

		if( m_questStartTelopForBoss != 0 && !string.IsNullOrEmpty(bossBgmEx) ) {
			BattleCtrl2.s_inst.PlayMainBGM(bossBgmEx);
		}else
		if( m_questStartTelopForBoss == 1 ) {
			BattleCtrl2.s_inst.PlayMainBGM(BattleCtrl2.s_inst.BGM_BOSS);
		}else
		if( m_questStartTelopForBoss == 2 ) {
			BattleCtrl2.s_inst.PlayMainBGM(BattleCtrl2.s_inst.BGM_LAST_BOSS);
		}
		// wait2 is only positive for boss telops, so only they get the extra delay before the
		// telop is removed.
		if(wait2 > 0){ yield return new WaitForSeconds(wait); } // 遅らせる

		Destroy(go);
		m_questStartTelopEnd = true;
	}

	public void StartQuestFinishTelop(int telopType)
	{
		m_questFinishTelopEnd = false;
		StartCoroutine(UpdateQuestFinishTelop(telopType));
	}

	public bool GetQuestFinishTelopResult()
	{
		return m_questFinishTelopEnd;
	}

	private IEnumerator UpdateQuestFinishTelop(int telopType)
	{
		GameObject prefab = m_questClearTelopPrefab;
		string seName = "bt_battle_win";
		// A negative type shows the lose telop with the lose sound; 1, 2 and 3 pick other end
		// telops with the win sound; 0 and values above 3 show the clear telop.
		if (telopType < 0)
		{
			prefab = m_loseTelopPrefab;
			seName = "bt_battle_lose";
		}else
		if(telopType == 1)
		{
			prefab = m_competitionEndTelopPrefab;
		}else
		if(telopType == 2)
		{
			prefab = m_dutyEndTelopPrefab;
		}else
		if(telopType == 3)
		{
			prefab = m_intermissionTelopPrefab;
		}

		GameObject go = GameObject.Instantiate(prefab) as GameObject;
		BUtil.Nest(m_telopPanel.gameObject, go, false);

		SimpleTelop telop = go.GetComponent<SimpleTelop>();
		if(telop == null){ telop = go.AddComponent<SimpleTelop>(); }
		telop.In();

		EffectAttach.PlayInChildren(go, -1, false, null);
		SEADMan.Play(seName);

		while(true)
		{
			yield return null;
			if(!telop.IsPlaying()){ break; }
		}

		yield return new WaitForSeconds(0.2f);

		Destroy(go);
		m_questFinishTelopEnd = true;
	}

	/////////////////////////////////////////
	public void StartWaveTelop(int current, int next, int max)
	{
		// Results are read through GetWaveTelopResult.
		StartCoroutine(BeginWaveTelop(current, next, max));
	}

	private IEnumerator BeginWaveTelop(int current, int next, int max)
	{
		// Term処理を待つ
		yield return StartCoroutine(EndWaveTelop());

		// Set only after any earlier wave telop has gone through EndWaveTelop.
		m_waveTelopResult = true;
		m_waveTelopOut = false;

		WaveTelopInitParam param = new WaveTelopInitParam();
		param.m_current = current;
		param.m_next = next;
		param.m_max = max;

		yield return StartCoroutine(UpdateWaveTelop(param));
	}

	public void TermWaveTelop()
	{
		StartCoroutine(EndWaveTelop());
	}

	public bool GetWaveTelopResult()
	{
		return m_waveTelopResult;
	}

	public class WaveTelopInitParam
	{
		public int m_current;
		public int m_next;
		public int m_max;
	};
	private IEnumerator UpdateWaveTelop(WaveTelopInitParam param)
	{
		// Overwrites m_waveObject; EndWaveTelop checks this field after its wait to find out
		// whether a newer telop took over.
		m_waveObject = GameObject.Instantiate(m_waveProgressPrefab) as GameObject;
		BUtil.Nest(m_wavePanel.gameObject, m_waveObject, false);

		WaveProgressUI ui = m_waveObject.GetComponent<WaveProgressUI>();

		ui.Init(param.m_current, param.m_max);
		ui.In();
		m_waveCam.enabled = true;

		yield return new WaitForSeconds(0.2f);

		ui.Set(param.m_next);
		yield return new WaitForSeconds(0.5f);

		// Only after this point can EndWaveTelop remove the telop, so a TermWaveTelop call made
		// earlier does nothing.
		m_waveTelopOut = true;
	}

	private IEnumerator EndWaveTelop()
	{
		// The out flag is cleared first, so a second end call started during the wait does not run
		// Out and Destroy again.
		if (m_waveObject != null && m_waveTelopOut)
		{
			m_waveTelopOut = false;
			GameObject waveObject = m_waveObject;
			WaveProgressUI ui = m_waveObject.GetComponent<WaveProgressUI>();
			ui.Out();
			
			yield return new WaitForSeconds(0.5f);

			Destroy(waveObject);
			// If a newer wave telop replaced the field during the wait, its camera and result flag
			// are left alone.
			if (m_waveObject == waveObject)
			{
				m_waveCam.enabled = false;
				m_waveTelopResult = false;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	/////////////////////////////////////////
	public void SetScreenTapActive(bool flg)
	{
		// Turns screen tap input on or off.
		m_screenTap.SetActive(flg);
	}

	public bool IsScreenTap()
	{
		return m_screenTap.IsTap();
	}

	// ポーズ
	public void StartPauseDialog(bool byAndroidBackKey)
	{
		// Result, open flag and cancel flag are reset before the coroutine starts, so polling
		// right away sees 0 and an open dialog.
		m_pauseResult = 0;
		m_pauseDialogOpen = true;
		m_pauseDialogCancel = false;
		StartCoroutine(UpdatePauseDialog(byAndroidBackKey));
	}

	public int GetPauseResult()
	{
		return m_pauseResult;
	}

	public bool IsPauseDialogOpening()
	{
		return m_pauseDialogOpen;
	}

	public void PauseDialogCancel()
	{
		m_pauseDialogCancel = true;
	}

	private IEnumerator UpdatePauseDialog(bool byAndroidBackKey)
	{
		// Stays 0 while the items dialog keeps reopening after the confirm dialog is declined.
		int result = 0;

		// ポーズボタンが二重にクリックされないように
		SetPauseButtonEnable(false);

		//アイテム
		GameObject go_i = GameObject.Instantiate(m_pauseDlgItemsPrefab) as GameObject;
		BUtil.Nest(m_pauseDlgPanel.gameObject, go_i, false);

		//確認
		GameObject go_c = GameObject.Instantiate(m_pauseDlgConfirmPrefab) as GameObject;
		BUtil.Nest(m_pauseDlgPanel.gameObject, go_c, false);

		BattlePauseDlg_Items dlg_i = go_i.GetComponent<BattlePauseDlg_Items>();
		BattlePauseDlg_Confirm dlg_c = go_c.GetComponent<BattlePauseDlg_Confirm>();

		int present = BattleCtrl2.s_inst.m_rewardInterim.m_numPresent;
		int cardN = BattleCtrl2.s_inst.m_rewardInterim.m_numCardN;
		int cardR = BattleCtrl2.s_inst.m_rewardInterim.m_numCardR;
		int cardSR = BattleCtrl2.s_inst.m_rewardInterim.m_numCardSR;
		int cardUR = BattleCtrl2.s_inst.m_rewardInterim.m_numCardUR;
		int rainbow = BattleCtrl2.s_inst.m_rewardInterim.m_numCardRainbow;
		int relicN = BattleCtrl2.s_inst.m_rewardInterim.m_numRelicN;
		int relicR = BattleCtrl2.s_inst.m_rewardInterim.m_numRelicR;
		int relicSR = BattleCtrl2.s_inst.m_rewardInterim.m_numRelicSR;

		dlg_i.Init(cardN, cardR, cardSR, cardUR, present, rainbow, relicN, relicR, relicSR);

		bool cancel = false;
		cancel = false;
		// Each pass shows the items dialog and waits 0.5 seconds before reading input.
		while(result == 0)
		{
			dlg_i.In();
			yield return new WaitForSeconds(0.5f);

			bool backKey = false;
			while(dlg_i.GetResult() == 0)
			{
				// PauseDialogCancel ends the wait and later leaves the loop with result 0.
				if(m_pauseDialogCancel)
				{
					dlg_i.Out();
					cancel = true;
					break;
				}

				// The Escape key is only checked on Android, where it is the back key; it ends the
				// wait without a dialog result.
				if(Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
				{
					backKey = true;
					break;
				}

				yield return null;
			}

			yield return new WaitForSeconds(0.2f);

			if(cancel)
			{
				break;
			}

			// A negative items result opens the confirm dialog; a positive result or the back key
			// gives -1 right away.
			if(dlg_i.GetResult()<0 && !backKey)
			{
				dlg_c.In();
				dlg_i.Out();
				yield return new WaitForSeconds(0.5f);

				backKey = false;
				while(dlg_c.GetResult() == 0)
				{
					if(m_pauseDialogCancel)
					{
						cancel = true;
						break;
					}

					if(Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
					{
						backKey = true;
						break;
					}

					yield return null;
				}
				yield return new WaitForSeconds(0.2f);
				dlg_c.Out();

				if(cancel)
				{
					break;
				}

				// Only a positive confirm without the back key gives 1; otherwise the loop shows
				// the items dialog again.
				if(dlg_c.GetResult()>0 && !backKey)
				{
					result = 1;
					yield return new WaitForSeconds(0.2f);
				}
			}else{
				dlg_i.Out();
				yield return new WaitForSeconds(0.2f);
				result = -1;
			}
		}

		// Published before the 0.1 second wait and cleanup, so pollers may see the result while
		// m_pauseDialogOpen is still true.
		m_pauseResult = result;
		yield return new WaitForSeconds(0.1f);

		dlg_c = null;
		dlg_i = null;

		if(go_c!=null)
		{
			Destroy(go_c);
		}
		if(go_i!=null)
		{
			Destroy(go_i);
		}

		go_c = null;
		go_i = null;

		m_pauseDialogOpen = false;

		// After a cancel the pause button stays disabled.
		if(!cancel)
		{
			SetPauseButtonEnable(true);
		}
	}

	public void StartRelayPauseDialog(bool byAndroidBackKey)
	{
		m_pauseResult = 0;
		m_pauseDialogOpen = true;
		m_pauseDialogCancel = false;
		StartCoroutine(UpdateRelayPauseDialog(byAndroidBackKey));
	}

	/// <summary>
	/// Battle time is paused under its own key for the whole dialog and released as the last step.
	/// </summary>
	private IEnumerator UpdateRelayPauseDialog(bool byAndroidBackKey)
	{
		// 時間を止める
		BattleCtrl2.SetPauseKey(true, "RelayPauseButton");

		// ポーズボタンが二重にクリックされないように
		SetPauseButtonEnable(false);

		//アイテム
		GameObject go_i = GameObject.Instantiate(m_pauseDlgRelayPrefab) as GameObject;
		// This dialog is placed under the wave panel, not the pause panel.
		BUtil.Nest(m_wavePanel.gameObject, go_i, false);

		BattlePauseDlg_Items dlg_i = go_i.GetComponent<BattlePauseDlg_Items>();

		int present = BattleCtrl2.s_inst.m_rewardInterim.m_numPresent;
		int cardN = BattleCtrl2.s_inst.m_rewardInterim.m_numCardN;
		int cardR = BattleCtrl2.s_inst.m_rewardInterim.m_numCardR;
		int cardSR = BattleCtrl2.s_inst.m_rewardInterim.m_numCardSR;
		int cardUR = BattleCtrl2.s_inst.m_rewardInterim.m_numCardUR;
		int rainbow = BattleCtrl2.s_inst.m_rewardInterim.m_numCardRainbow;
		int relicN = BattleCtrl2.s_inst.m_rewardInterim.m_numRelicN;
		int relicR = BattleCtrl2.s_inst.m_rewardInterim.m_numRelicR;
		int relicSR = BattleCtrl2.s_inst.m_rewardInterim.m_numRelicSR;

		dlg_i.Init(cardN, cardR, cardSR, cardUR, present, rainbow, relicN, relicR, relicSR);

		bool cancel = false;
		dlg_i.In();
		yield return new WaitForSeconds(0.5f);

		while(dlg_i.GetResult() == 0)
		{
			if(m_pauseDialogCancel)
			{
				dlg_i.Out();
				cancel = true;
				break;
			}

			// The back key only closes the dialog, with the same outcome as a normal result.
			if(Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
			{
				break;
			}

			yield return null;
		}

		dlg_i.Out();
		yield return new WaitForSeconds(0.2f);
		// The relay dialog always reports 0, whatever was chosen in it.
		m_pauseResult = 0;
		yield return new WaitForSeconds(0.2f);

		if(dlg_i!=null)
		{
			Destroy(dlg_i);
		}
		dlg_i = null;

		if(go_i!=null)
		{
			Destroy(go_i);
		}
		go_i = null;

		m_pauseDialogOpen = false;

		if(!cancel)
		{
			SetPauseButtonEnable(true);
		}
		BattleCtrl2.SetPauseKey(false, "RelayPauseButton");
	}

	/////////////////////////////////////////
	// ダイアログを開く
	public GameObject BattleRelayDialogOpen(int type, int bp, int bpmax, BattleRelayDlg.OpenMode mode, int bpneed = 0)
	{
		// A negative type opens nothing and returns null; any other value indexes
		// m_relayDlgPrefab.
		if (type < 0) {
			return null;
		}
		GameObject obj = GameObject.Instantiate(m_relayDlgPrefab[type]) as GameObject;
		BUtil.Nest(m_pauseDlgPanel.gameObject, obj, false);

		// パラメータを設定する
		BattleRelayDlg dlg = obj.GetComponent<BattleRelayDlg>();
		dlg.set_bp_status(bp, bpmax, bpneed);
		// The mode decides whether the dialog animates in, appears at once, or plays its out
		// animation.
		switch (mode) {
			case BattleRelayDlg.OpenMode.OpenIn:	dlg.In();		break;
			case BattleRelayDlg.OpenMode.OpenDisp:	dlg.Disp();		break;
			case BattleRelayDlg.OpenMode.OpenOut:	dlg.Out();		break;
		}
		return obj;
	}

	public void BattleRelayDialogClose(GameObject obj)
	{
		if (obj != null)
		{
			BattleRelayDlg dlg = obj.GetComponent<BattleRelayDlg>();
			if (dlg != null)
			{
				// Only plays the out animation; the object itself is not destroyed here.
				dlg.Out();
			}
		}
	}

	public void BattleRelayDialogReset(GameObject obj)
	{
		if (obj != null)
		{
			BattleRelayDlg dlg = obj.GetComponent<BattleRelayDlg>();
			if (dlg != null)
			{
				dlg.OnClickReset();
			}
		}
	}

	public void BattleRelayPriority(GameObject obj)
	{
		if (obj != null)
		{
			UIWidget[] widgets = obj.GetComponentsInChildren<UIWidget>();
			foreach (UIWidget w in widgets)
			{
				// Lowers every child widget's depth by 100 so it draws behind others; each call
				// lowers it another 100.
				w.depth -= 100;
			}
		}
	}

	public GameObject BattleRelayStageOpen(BattleCtrl2.RelayCheck.RelayStageInfo[] stages)
	{
		GameObject obj = GameObject.Instantiate(m_relayStagePanel) as GameObject;
		BUtil.Nest(m_pauseDlgPanel.gameObject, obj, false);

		// パラメータを設定する
		BattleRelayStage dlg = obj.GetComponentInChildren<BattleRelayStage>();
		bool first = true;
		// Stage i is placed into slot dlg.m_select[i], so the panel needs at least as many slots
		// as there are stages.
		for( int i = 0; i < stages.Length; i++ ) {
			BattleCtrl2.RelayCheck.RelayStageInfo stage = stages[ i ];
			// そのまま使うとインスタンスが全部組む初期化されてしまう。バグ？	
			GameObject child = GameObject.Instantiate(m_relayStageSelect) as GameObject;
			BUtil.Nest(dlg.m_select[i].gameObject, child, false);
			BattleRelaySelect sel = child.GetComponentInChildren<BattleRelaySelect>();
			// Only the first stage gets true as the last argument.
			sel.set_select_status(stage.name, stage.bp, first);
			first = false;
		}
		dlg.In();
		return obj;
	}

	public void BattleRelayStageClose(GameObject obj)
	{
		if (obj != null)
		{
			BattleRelayStage dlg = obj.GetComponentInChildren<BattleRelayStage>();
			if (dlg != null)
			{
				// Only plays the out animation; the panel object stays in the scene.
				dlg.Out();
			}
		}
	}
}
