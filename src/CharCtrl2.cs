/*
 * Holds one battle character's state as a Unity component and sets it up: stats taken from a
 * BattleInfo2.Character record, status-effect timers and multipliers, action-time counters,
 * position and movement fields, drop rewards and per-battle record counters. Awake creates the
 * collections, Start resets the record counters and looks up the "SDCH_move" child, and Init fills
 * element, base stats, HP, drops, animator flags, magics, deck and UI from the record. Init
 * dereferences m_model.m_meca without a check, so m_model must be assigned before it runs. Term
 * forwards to the model, and OnDestroy empties and drops every collection and reference.
 */
using System.Collections.Generic;
using UnityEngine;

//=============================================================================
/**
 *	キャラクター制御
 *	・２軸（行動順・位置）の制御
 *	・ターゲットを指定して特技を撃てる
 *	・キャラクターアクションに関してはSDモデルに委譲している
 *	・[Command] Deckの行動順コマンドリストを取得、実行
 *	・[Evolve] 各スキル・ステータス状態を設定・変更
 *	・[Display] 状態にあわせて表示物を変更
 */
//=============================================================================
public partial class CharCtrl2 : MonoBehaviour
{
	//=========================================================================
	// 定数・構造体
	//=========================================================================


	//=========================================================================
	// メンバー変数
	//=========================================================================
	//-------------------------------------------------------------------------
	// AI用
	//-------------------------------------------------------------------------
	public bool aiActionInit { get; set; }
	public float aiActionWait { get; set; }
	public int aiSortVal { get; set; }	// AI用ターゲットソート値
 
	//-------------------------------------------------------------------------
	// キャラクターパラメータ
	//-------------------------------------------------------------------------
	public string m_cid = null;
	public bool m_vanished = false;				// WAVE移動させるのではなく、単純に消したい（ポッド特攻使用時などに必要）
	/// <summary>
	/// Init calls Init on each non-null entry and skips null slots; OnDestroy sets the array to
	/// null.
	/// </summary>
	public MagicData[] m_magics;
	[SerializeField]							private MagicData	m_magicN        = null;
	[SerializeField]							private MagicData	m_magicSp       = null;
	[SerializeField]							private MagicData	m_magicSynchro  = null;
	[SerializeField]							private MagicData	m_magicPartner  = null;
	/// <summary>
	/// Created empty in Awake and emptied and set to null in OnDestroy, so it is only usable
	/// between those two callbacks.
	/// </summary>
	private Dictionary<string, MagicInfo>	m_magicInfoDic = null;
	public int m_uid;
	public int m_tid;							// テーブルＩＤ
	public bool m_playerSide = false;			// プレイヤー側か
	public bool m_leader = false;				// リーダーユニットか
	public GuestType m_guest = GuestType.None;// ゲスト（自分のパーティに入っている、他人の手持ちキャラか）
	/// <summary>
	/// Source record for most derived values; dispName and dere allow it to be null, but
	/// voiceDataName, escapeType, deadAtkType and enemyId (for enemies) read it unchecked.
	/// </summary>
	private BattleInfo2.Character m_param = null;
	public string dispName {
		get {
			if (m_param != null)
			{
				return m_param.m_dispName;
			}
			return string.Empty;
		}
	}
	public int hpmax {							// HP最大値
		get { return m_hpmax; } }
	public int hp {	get { return m_hp; } }
	public int agi {
		get {return m_agi;}
	}
	public int offense {
		get {return m_offense;}
	}
	public int defense {
		get {return m_defense;}
	}
	/// <summary>
	/// Stays -1 until Init calls SetMaxHP with the base HP plus m_tokuseiAddHp.
	/// </summary>
	[SerializeField]							private int m_hpmax = -1;	// HP最大値 ※boost値が入っているので注意
			/// <summary>
			/// Stays -1 until Init calls SetHP, which receives m_hpmax or a kept HP value in Multi
			/// decks.
			/// </summary>
			public int m_hp = -1;								// 現在HP
	[SerializeField]							private int m_baseHP;		// 基本HP
	[SerializeField]							private int m_baseOffense;	// 基本オフェンス
	[SerializeField]							private int m_baseDefense;	// 基本ディフェンス
	[SerializeField]							private int m_baseAgi;		// 基本AGI
	[SerializeField]							private int m_boostHP;		// ブーストHP
	[SerializeField]							private int m_offense;		// オフェンス
	[SerializeField]							private int m_defense;		// ディフェンス
	[SerializeField]							private int m_agi;			// AGI
	[SerializeField]							private PersonalityInfo.Element		m_element;
	public PersonalityInfo.Element element {	get {return m_element;} }
	[SerializeField]							private float						m_elementUp  = 1.0f;
	public float elementUp {					get {return m_elementUp;} }
	[SerializeField]							private float						m_elementDown= 1.0f;
	public float elementDown {					get {return m_elementDown;} }
	/// <summary>
	/// Init resets this to 0 before any element change can happen.
	/// </summary>
	[SerializeField]							private int		m_elementChangeNo = 0;//属性値が変更されたかどうかを記憶する変数
	public BattleInfo2.Character param {
		get { return m_param; }
		set { m_param = value; }
	}
	public SDModel m_model = null;
	public DeadAtkType m_deadAtk = DeadAtkType.None;
	/// <summary>
	/// Init sets this back to -1 each time it runs.
	/// </summary>
	[SerializeField]							private int m_deadActionNo = -1;
	public int deadActionNo {					get { return m_deadActionNo; } }
	public string m_deadEffectName = null;
	/// <summary>
	/// The monolith check comes first, so a monolith reports false even when its record says true;
	/// with no record the result is also false.
	/// </summary>
	public bool dere {
		get {
			if( IsMonolith())
			{
				// モノリスはデレまない
				return false;
			}
			if (param != null)
			{
				return param.dere;
			}
			return false;
		}
	}

	private int m_deadNameHash;
	public GameObject m_captain_mark = null;
	//-------------------------------------------------------------------------
	// ターゲット指定
	//-------------------------------------------------------------------------
	public  List<CharCtrl2> m_targets = null;

	//-------------------------------------------------------------------------
	// 行動順参照
	//-------------------------------------------------------------------------
	public float m_activeTime = 0;
	private float m_activeTime_0 = 0;
	private float m_activeTimeFull = 100.0f;
	/// <summary>
	/// Init resets the UI time gauge with this as its upper bound, so the gauge runs from 0 to
	/// 10000 at first.
	/// </summary>
	private int m_atmax = 10000;
	private int m_actionDelay = 0;		// 次のAT回復までの優先順位遅延カウンタ
	private float m_atRemainCnt = 0;	// AT計算の余り
	/// <summary>
	/// Cleared in Awake, so every new instance starts with uninitialised action time.
	/// </summary>
	private bool m_activeTimeInitialized = false;

	/// <summary>
	/// Holding the LinkedListNode rather than the ActionData gives direct access to neighbouring
	/// entries and lets the list remove this entry without searching.
	/// </summary>
	public System.Collections.Generic.LinkedListNode<BattleCtrl2_Main.ActionData> actionDataNode
	{
		get { return m_actionDataNode; }
		set { m_actionDataNode = value; }
	}
	private System.Collections.Generic.LinkedListNode<BattleCtrl2_Main.ActionData> m_actionDataNode;

	//-------------------------------------------------------------------------
	// 行動コマンド
	//-------------------------------------------------------------------------
	[SerializeField]							private ActionType	m_tutorialActionWait;
	public ActionType   tutorialActionWait {	get {return m_tutorialActionWait;}	set{m_tutorialActionWait = value;}}
	private System.Action		m_tutorialActionEndCB;
	public System.Action  tutorialActionEndCB {	get {return m_tutorialActionEndCB;} set{m_tutorialActionEndCB = value;} }

	// 現状のチュートリアルで使用しているが必ずACTION_SP_WAITにさせる
	public bool SetTutorialActionWait(ActionType type, System.Action endCB)
	{
		bool ret = true;
		if( type == ActionType.Special &&
			GetSpecialMagicSeq() == null)
		{
			// 必殺シーケンスが空なら
			m_tutorialActionEndCB = endCB;	// 味方が必殺を撃てるようになるまで待ってからイベントを通知
			ret = false;
		}
		else
		{
			m_tutorialActionEndCB = null;
		}
		m_tutorialActionWait = type;
		return ret;
	}

	private bool m_useSpNext = false;		// 次の攻撃で必殺技を使います
	public bool useSpNext {
		get { return m_useSpNext; }
		set { m_useSpNext = value; }
	}
	/// <summary>
	/// Copied from m_param.useSp in Init, so any value set earlier is overwritten there.
	/// </summary>
	[SerializeField]							private int		m_useSpRate	= 0;
	public int useSpRate {					get {return m_useSpRate;}	set {m_useSpRate = value;} }

	//-------------------------------------------------------------------------
	// 画面上の位置
	//-------------------------------------------------------------------------
	private Dictionary<int, RecvActionResult> m_recvActionResults = null;
	private float m_activeTimeEffectSec;
	private int m_posNo = 0;	// 位置
	public string m_posIdStr = null;

	//-------------------------------------------------------------------------
	// ロケーション管理
	//-------------------------------------------------------------------------
	private Vector3                 m_position;

	//-------------------------------------------------------------------------
	// ロケーション管理：位置補正
	//-------------------------------------------------------------------------
	private Vector3                 m_offsetPos = Vector3.zero;
	private EventFunc               m_offsetMoveEndFunc = null;

	//-------------------------------------------------------------------------
	// ロケーション管理：行動移動
	//-------------------------------------------------------------------------
	private Vector3                 m_actionPos;
	private Vector3                 m_actionPosStart;
	private Vector3                 m_actionPosEnd;
	private float                   m_actionMoveSin;
	private EventFunc               m_actionMoveEndFunc = null;

	//-------------------------------------------------------------------------
	// ロケーション管理：移動
	//-------------------------------------------------------------------------
	private bool		m_moveIn = false;
	private BattleInfo2.MoveInOutType	m_moveType;
	private int			m_movePhase   = 0;
	private float		m_moveSinDeg  = 0.0f;
	private float		m_moveWait    = 0.0f;
	private int			m_moveDispDelay = 0;
	private int			m_warpNameHash = 0;
	private bool		m_isMultiDeckWaveDelay = false;
	public string posId {					get { return m_posIdStr; } }
	/// <summary>
	/// The setter calls _SetPosID after storing the number, so m_posIdStr is refreshed on every
	/// assignment.
	/// </summary>
	public int posNo {						get {return m_posNo;} set { m_posNo = value; _SetPosID();} }

	//-------------------------------------------------------------------------
	// バトルステータス
	//-------------------------------------------------------------------------
	[SerializeField]							private bool		m_doAction	= false;	// ターン時間になったとき立つフラグ
	[SerializeField]							private bool		m_pause		= false;	// 制御の一時停止フラグ
	[SerializeField]							private bool		m_die		= false;	// 死亡時に立つフラグ（演出時間の関係で死亡時には立たないやつ）
	[SerializeField]							private bool		m_dieForAdv	= false;	// 死亡時に立つフラグ（アドベンチャー用）
	[SerializeField]							private bool		m_down		= false;	// 瀕死（戦闘不能）時に立つフラグ（ストーリー用）
	[SerializeField]							private bool		m_overkilled= false;	// おびただしい損害を受けた時に立つフラグ（ストーリー用）
	/// <summary>
	/// Reads m_param without a null check, so it throws when no record is set.
	/// </summary>
	public string voiceDataName {		get { return m_param.voiceName; } }
	public bool dieForAdv {				get {return m_dieForAdv;}	set {m_dieForAdv = value;}}
	public bool overkilled {			get {return m_overkilled;}	set {m_overkilled = value;}}

	//-------------------------------------------------------------------------
	// ステータス異常の情報処理用
	//-------------------------------------------------------------------------
	[SerializeField]							private bool		m_escaped;
	[SerializeField]							private bool		m_escapeSign;
	[SerializeField]							private bool		m_diedByStatus;
	public int actionDelay {	get { return m_actionDelay; } set { m_actionDelay = value; } }
	/// <summary>
	/// Counts special attacks used; Start resets the counter to 0.
	/// </summary>
	public int mvpScore {	get { return m_cntSpecial; } }
	public string enemyId {
		get {
			// Player characters return an empty string without touching m_param, so only enemies
			// need a record here.
			if (m_playerSide) { return string.Empty; }
			return m_param.enemyId;
		}
	}
	/// <summary>
	/// Matching ignores case because the text is upper-cased first, e.g. "spAtk" becomes "SPATK"
	/// and maps to Special. Null, empty or unknown text returns None.
	/// </summary>
	public EscapeType escapeType
	{
		get {
			EscapeType type = EscapeType.None;
			if (!string.IsNullOrEmpty(m_param.escape))
			{
				
				string str = m_param.escape.ToUpper();
				switch (str)
				{
					case "NORMAL": type = EscapeType.Immediate; break;			// 即座に帰る
					case "ATK": type = EscapeType.Attack; break;				// 特攻で攻撃相手を倒して帰る
					case "SPATK": type = EscapeType.Special; break;				// 必殺技で仕掛けてに逃げ帰る
					case "ACTION": type = EscapeType.Action; break;				// 相手の行動順に一度反応して帰る
				}

			}
			return type;
		}
	}
	/// <summary>
	/// The text is lower-cased, so "ATK" and "atk" both give Attack and "Sp" gives Special;
	/// anything else gives None. Init copies the result into m_deadAtk.
	/// </summary>
	public DeadAtkType deadAtkType
	{
		get
		{
			DeadAtkType type = DeadAtkType.None;
			if (!string.IsNullOrEmpty(m_param.dead_atk))
			{
				string str = m_param.dead_atk.ToLower();
				if (str.CompareTo("atk") == 0) { type = DeadAtkType.Attack; }
				else if (str.CompareTo("sp") == 0) { type = DeadAtkType.Special; }
			}
			return type;
		}
	}
	public bool escaped { get { return m_escaped; } }					// 「逃げる」状態にセットしたとき
	public bool escapeSign { get { return m_escapeSign; } }				// 演出と処理がずれていたときのために「逃げる」演出開始時に立てたフラグ
	public bool diedByStatus { get { return m_diedByStatus; } }							// ステータス異常で死亡した場合にSetしているフラグ

	/// <summary>
	/// Maps all five anti-damage kinds to a status, including DownReflect and Counter.
	/// </summary>
	public CharaInfo.Status antiDamageStatus
	{
		get
		{
			CharaInfo.Status type = CharaInfo.Status.None;
			if (m_antiDamageStatus == AntiDamageStatus.Reflect) { type = CharaInfo.Status.Reflect; }
			else if (m_antiDamageStatus == AntiDamageStatus.AbsorbHp) { type = CharaInfo.Status.AbsorbHp; }
			else if (m_antiDamageStatus == AntiDamageStatus.AbsorbSp) { type = CharaInfo.Status.AbsorbSp; }
			else if (m_antiDamageStatus == AntiDamageStatus.DownReflect) { type = CharaInfo.Status.DownReflect; }
			else if (m_antiDamageStatus == AntiDamageStatus.Counter) { type = CharaInfo.Status.Counter; }
			return type;
		}
	}
	/// <summary>
	/// Only Reflect, AbsorbHp and AbsorbSp map here; DownReflect and Counter return None, unlike
	/// antiDamageStatus.
	/// </summary>
	public CharaInfo.Status antiDamageZeroStatus
	{
		get
		{
			CharaInfo.Status type = CharaInfo.Status.None;
			if (m_antiDamageStatus == AntiDamageStatus.Reflect) { type = CharaInfo.Status.Reflect; }
			else if (m_antiDamageStatus == AntiDamageStatus.AbsorbHp) { type = CharaInfo.Status.AbsorbHp; }
			else if (m_antiDamageStatus == AntiDamageStatus.AbsorbSp) { type = CharaInfo.Status.AbsorbSp; }
			return type;
		}
	}
	public float antiDamagePercent { get { return m_antiDamagePercent; } }
	public bool antiDamageFromSkill { get { return m_antiDamageFromSkill; } }
	public bool specialMagicForbidden { get { return m_specialMagicForbidden; } }
	public bool paradeStatus { get { return m_paradeStatus; } }
	/// <summary>
	/// Only Regene and Poison map to a status; every other value returns None.
	/// </summary>
	public CharaInfo.Status vitalStatus
	{
		get
		{
			CharaInfo.Status type = CharaInfo.Status.None;
			if (m_vitalStatus == VitalStatus.Regene) { type = CharaInfo.Status.Regene; }
			else if (m_vitalStatus == VitalStatus.Poison) { type = CharaInfo.Status.Poison; }
			return type;
		}
	}
	public float vitalStatusAdd { get { return m_vitalStatusAdd; } }
	public int vitalStatusActionNo { get { return m_vitalStatusActionNo; } }
	public int reraiseStatus { get { return m_reraiseStatus; } }
	public float reraisePercent { get { return m_reraisePercent; } }

	//-------------------------------------------------------------------------
	// 制御（移動）用
	//-------------------------------------------------------------------------
	private const float WAVE_MOVE_DIS = 16.0f;


	//-------------------------------------------------------------------------
	// 状態異常追加ステータス
	//-------------------------------------------------------------------------
	[SerializeField][Header("【通常ステータス】")]	private CharaInfo.Status	m_status;
	public CharaInfo.Status status { get { return m_status; } set { m_status = value; } }
	[SerializeField]							private float				m_statusPercent;
	public float statusPercent { get { return m_statusPercent; } set { m_statusPercent = value; } }
	[SerializeField]							private float				m_statusKeepTime	= 0.0f;
	[SerializeField]							private int					m_statusKeepWave	= 0;
	private float m_stunTime = 0.0f;

	[SerializeField]
	private float m_tokuseiStateStun = 1.0f;
	[SerializeField]
	private float m_tokuseiStateAtkDown = 1.0f;
	[SerializeField]
	private float m_tokuseiStateDefDown = 1.0f;
	[SerializeField]
	private float m_tokuseiStateAgiDown = 1.0f;
	[SerializeField]
	private float m_tokuseiStateAtkUp = 1.0f;
	[SerializeField]
	private float m_tokuseiStateDefUp = 1.0f;
	[SerializeField]
	private float m_tokuseiStateAgiUp = 1.0f;

	[SerializeField]
	[Header("【反射ステータス】")]
	private AntiDamageStatus	m_antiDamageStatus;		// 反射タイプ
	[SerializeField]							private float				m_antiDamagePercent	= 0.0f;				// ダメージに対する倍率
	[SerializeField]							private float				m_antiDamageKeepTime= 0.0f;				// ステータス維持カウンター
	[SerializeField]							private bool				m_antiDamageFromSkill= false;			// 反射効果が、スキルから得たものか
	/// <summary>
	/// Same wave-count rule as the other KeepWave fields below.
	/// </summary>
	[SerializeField]							private int					m_antiDamageKeepWave= 0;				// 維持できる残りウェーブ数（0で即削除 1で次の開始で削除）
	[SerializeField]
	private float m_tokuseiBarrierStun = 1.0f;
	[SerializeField]
	private float m_tokuseiBarrierAtkDown = 1.0f;
	[SerializeField]
	private float m_tokuseiBarrierDefDown = 1.0f;
	[SerializeField]
	private float m_tokuseiBarrierAgiDown = 1.0f;
	[SerializeField]
	private float m_tokuseiBarrierAtkUp = 1.0f;
	[SerializeField]
	private float m_tokuseiBarrierDefUp = 1.0f;
	[SerializeField]
	private float m_tokuseiBarrierAgiUp = 1.0f;

	[SerializeField][Header("【必殺技禁止ステータス】")]	private bool				m_specialMagicForbidden = false;		// 必殺技使用の可否
	[SerializeField]							private float				m_specialMagicForbiddenKeepTime= 0.0f;	// ステータス維持カウンター
	[SerializeField]							private bool				m_specialMagicForbiddenFromSkill= false;// 必殺技禁止フラグが、スキルから得たものか
	[SerializeField]							private int					m_specialMagicForbiddenKeepWave= 0;		// 維持できる残りウェーブ数（0で即削除 1で次の開始で削除）

	[SerializeField][Header("【仮装行列ステータス】")]
	private bool m_paradeStatus = false; // 行動順ＡＴ通常化のステータス
	[SerializeField]
	private float m_paradeKeepTime = 0.0f; // ステータス維持カウンター
	[SerializeField]
	private float m_tokuseiDefDown = 1.0f;

	// リジェネ
	// 毒
	[SerializeField][Header("【リジェネ・毒ステータス】")]
	private VitalStatus			m_vitalStatus;
	[SerializeField]							private float				m_vitalStatusAdd		= 0.0f;			// 加算ダメージ
	[SerializeField]							private float				m_vitalStatusKeepTime	= 0.0f;			// ステータス維持カウンター
	[SerializeField]							private float				m_vitalStatusInterval	= 0.0f;			// ステータスインターバル（最大）
	[SerializeField]							private float				m_vitalStatusIntervalCount= 0.0f;		// ステータスインターバルカウンター（０以下でダメージ）
	[SerializeField]							private int		m_vitalStatusKeepWave	= 0;					// 維持できる残りウェーブ数（0で即削除 1で次の開始で削除）
	[SerializeField]							private int		m_vitalStatusActionNo	= -1;					// 毒消滅時に反撃

	// リレイズ
	[SerializeField] [Header("【リレイズステータス】")]
	private int m_reraiseStatus = 0;
	[SerializeField]							private float				m_reraisePercent= 0.0f;					// 継続ターン数（主に表示で使用）
	[SerializeField]							private float				m_reraiseKeepTime= 0.0f;				// ステータス維持カウンター
	[SerializeField]							private bool				m_reraiseFromSkill= false;				// スキルから得たリレイズか
	[SerializeField]							private int		m_reraiseKeepWave= 0;					// 維持できる残りウェーブ数（0で即削除 1で次の開始で削除）

	// 行動順増減
	// 被バフ率増減ものは汎用化
	private float m_js_atk = 1.0f;
	private float m_js_def = 1.0f;
	private float m_js_spd = 1.0f;
	public float js_atk { get { return m_js_atk; } set { m_js_atk = value; } }
	public float js_def { get { return m_js_def; } set { m_js_def = value; } }
	public float js_spd { get { return m_js_spd; } set { m_js_spd = value; } }

	//
	public float tokuseiDefDown { get { return m_tokuseiDefDown; } }

	[SerializeField]						[Header("【ステータス変化無効ステータス】")]
	private AntiStatusParam		 m_antiStatus;
	public AntiStatusParam antiStatus { get { return m_antiStatus; } }
	public AntiStatusParam tokuseiAntiStatus { get { return m_tokuseiAntiStatus; } }
	/// <summary>
	/// Reads m_antiStatus, which Awake creates and OnDestroy sets to null, so reading it after
	/// destruction throws. Values other than Status and Debuff give None.
	/// </summary>
	public CharaInfo.Status antiInfo
	{
		get
		{
			CharaInfo.Status type = CharaInfo.Status.None;
			if (m_antiStatus.m_antiStatus == AntiStatus.Status) { type = CharaInfo.Status.AntiStatus; }
			else if (m_antiStatus.m_antiStatus == AntiStatus.Debuff) { type = CharaInfo.Status.AntiDebuff; }
			return type;
		}
	}
	/// <summary>
	/// Same mapping as antiInfo but read from the trait-derived anti-status object.
	/// </summary>
	public CharaInfo.Status tokuseiAntiInfo
	{
		get
		{
			CharaInfo.Status type = CharaInfo.Status.None;
			if (m_tokuseiAntiStatus.m_antiStatus == AntiStatus.Status) { type = CharaInfo.Status.AntiStatus; }
			else if (m_tokuseiAntiStatus.m_antiStatus == AntiStatus.Debuff) { type = CharaInfo.Status.AntiDebuff; }
			return type;
		}
	}

	//--かけたスキル-----
	public List<AppliedSkill> m_appliedSkills;
	/// <summary>
	/// Awake creates this list only for Multi decks; in any other deck type it may not exist, which
	/// is why OnDestroy checks it for null.
	/// </summary>
	public List<AppliedSkill> m_appliedSkillsForSpecial;
	[SerializeField]
	public List<AppliedTokusei> m_appliedTokuseis;

	//-------------------------------------------------------------------------
	// 特性ステータス
	//-------------------------------------------------------------------------
	[SerializeField][Header("【特性ステータス】")]
	private int m_tokuseiAddHp = 0;
	[SerializeField]
	private int m_tokuseiAddLv = 0;
	[SerializeField]
	private AntiStatusParam m_tokuseiAntiStatus;

	//-------------------------------------------------------------------------
	// 絨毯爆撃用
	//-------------------------------------------------------------------------
	[SerializeField][Space(10)]
	private DamageFilter		m_damageFilter;
	public DamageFilter damageFilter { get { return m_damageFilter; } }

	//-------------------------------------------------------------------------
	// HP UI
	//-------------------------------------------------------------------------
	public CharaUIBase2 m_ui = null;
	[SerializeField]							private bool		m_touchOk = true;	// 触れるかどうか

	//-------------------------------------------------------------------------
	// ドロップアイテム
	//-------------------------------------------------------------------------
	[SerializeField]							private DropParam m_havePresent;
	[SerializeField]							private DropParam m_haveCard;
	[SerializeField]							private DropParam m_haveSion;
	[SerializeField]							private DropParam m_haveMedal;
	[SerializeField]							private DropParam m_haveRelic;
	[SerializeField]							private DropParam m_haveCoin;
	[SerializeField]							private DropParam m_haveEtc;
	/// <summary>
	/// Init sets this back to false.
	/// </summary>
	private bool m_noDrop = false;// クエストに設定されたドロップがない（エネミーからドロップしない）場合、アイテムを設定しない
	private Vector3 m_dropItemPos01;
	private Vector3 m_dropItemPos02;
	private float m_dropItemWaitSec = 0.0f;		// ドロップアイテムを出すまでの時間

	//-------------------------------------------------------------------------
	// 各パラメータ
	//-------------------------------------------------------------------------
	private float touchActSc = 0.0f;
	/// <summary>
	/// touchActSc starts at 0 and touchActTime at 0; this field has no initial value assigned here.
	/// </summary>
	private float touchActTc;
	private float touchActTime = 0;
	private bool b_attack;

	private int damagecount_d_ofs;
	GameObject damagecount_go;

	private bool b_touch;

	private float m_idleEffectSec = 0.0f;		// 演出開始時間をあらかじめずらしておくため

	// 記録用変数
	public int 		m_cntSpecial;		// 必殺技の使用回数
	public float 	m_damageTotal;		// 与えたダメージの総量
	public int 		m_cntTouch;
	public int 		m_cntSoloTouch;
	public int 		m_cntLinkTouch;

	/// <summary>
	/// Start sets this to the child found by FindChildForSDCHMove, and it stays null when no such
	/// child exists.
	/// </summary>
	private GameObject m_SDCH_move;
	/// <summary>
	/// Start sets this to (1, 1, 1).
	/// </summary>
	private Vector3 m_SDCH_old;



	/// <summary>
	/// The captain mark that Init creates through ShowEffect is destroyed here. Collections are
	/// emptied before they are set to null, and the component is disabled last.
	/// </summary>
	void OnDestroy()
	{
		Battle.Log(1, "CharCtrl2:OnDestroy() "+ gameObject.name);

		if(m_captain_mark != null)
		{
			Destroy(m_captain_mark);
		}

		m_model = null;
		m_magics = null;
		m_targets = null;
		m_magicN	  = null;
		m_magicSp	  = null;
		if( m_magicInfoDic != null){
			m_magicInfoDic.Clear();
			m_magicInfoDic = null;
		}
		if( m_recvActionResults != null ){
			m_recvActionResults.Clear();
			m_recvActionResults = null;
		}
		m_ui = null;

		m_param = null;

		m_haveCard = null;
		m_havePresent = null;
		m_haveSion = null;
		m_haveMedal = null;
		m_haveRelic = null;
		m_haveCoin = null;
		m_haveEtc = null;

		if( m_appliedSkills != null){
			m_appliedSkills.Clear();
			m_appliedSkills = null;
		}
		if( m_appliedSkillsForSpecial != null){
			m_appliedSkillsForSpecial.Clear();
			m_appliedSkillsForSpecial = null;
		}
		if( m_appliedTokuseis != null ){
			m_appliedTokuseis.Clear();
			m_appliedTokuseis = null;
		}
		// Both anti-status objects are allocated in Awake, so the null checks only matter if
		// OnDestroy runs more than once or Awake did not finish.
		if( m_antiStatus != null)
		{
			m_antiStatus.m_antiList.Clear();
			m_antiStatus.m_antiList = null;
			m_antiStatus = null;
		}
		if (m_tokuseiAntiStatus != null)
		{
			m_tokuseiAntiStatus.m_antiList.Clear();
			m_tokuseiAntiStatus.m_antiList = null;
			m_tokuseiAntiStatus = null;
		}

		m_deadEffectName = null;


		enabled = false;
	}

	/// <summary>
	/// Runs before Start and before any Init call, so every collection Init and the status code use
	/// exists by then. It reads BattleInfo2.s_inst.deckType, so that instance must already exist
	/// when the component wakes.
	/// </summary>
	void Awake()
	{
		m_captain_mark = null;
		m_activeTimeInitialized = false;
		m_deadAtk = DeadAtkType.None;
		m_vanished = false;

		m_targets = new List<CharCtrl2>();

		// 魔法追加情報辞書の初期化
		m_magicInfoDic = new Dictionary<string, MagicInfo>();

		// 結果を返す行動のListの初期化
		m_recvActionResults = new Dictionary<int, RecvActionResult>();

		m_appliedSkills = new List<AppliedSkill>();
		// The special-skill list is created only for Multi decks.
		if(BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi)
		{
			m_appliedSkillsForSpecial = new List<AppliedSkill>();
		}
		m_appliedTokuseis = new List<AppliedTokusei>();

		m_antiStatus = new AntiStatusParam();
		m_tokuseiAntiStatus = new AntiStatusParam();
	}

	/// <summary>
	/// Virtual so a subclass can extend it. It resets the record counters that mvpScore and the
	/// damage and touch totals report, and looks up the SDCH_move child.
	/// </summary>
	public virtual void Start()
	{
		m_actionMoveSin = -1.0f;
		m_offsetPos = Vector3.zero;
		// 記録用変数初期化
		m_cntSpecial		= 0;
		m_damageTotal		= 0.0f;
		m_cntTouch			= 0;
		m_cntSoloTouch		= 0;
		m_cntLinkTouch		= 0;
		//----
		
		m_SDCH_move = FindChildForSDCHMove();
		m_SDCH_old = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// GetComponentsInChildren also returns this object's own Transform and, with includeInactive,
	/// disabled children. The first Transform in Unity's returned order whose name equals
	/// "SDCH_move" wins; with no match the result is null.
	/// </summary>
	public GameObject FindChildForSDCHMove()
	{
		var objs = gameObject.transform.GetComponentsInChildren<Transform>(includeInactive: true);
		if (objs == null || objs.Length == 0) { return null; }
		foreach (var obj in objs)
		{
			if (obj.gameObject.name.CompareTo("SDCH_move") == 0)
			{ return obj.gameObject; }
		}
		return null;
	}

	//-------------------------------------------------------------------------
	/**
	 *	★状態初期化
	 */
	//-------------------------------------------------------------------------
	private bool CheckChangeElementsIsValid(PersonalityInfo pinfo)
	{
		// Needs at least two entries, so a null array or one with 0 or 1 elements does not count
		// as an element change.
		return pinfo.m_changeElements != null && pinfo.m_changeElements.Length >= 2;
	}
	/// <summary>
	/// True only when a special magic is set, MagicInfo.Find returns an entry for its id, and that
	/// entry's status is Trance; every other case gives false.
	/// </summary>
	private bool CheckSpecialMagicIsStatusTrance(PersonalityInfo pinfo)
	{
		if(pinfo.m_specialMagic != null)
		{
			MagicInfo minfo = MagicInfo.Find(pinfo.m_specialMagic.m_id);
			if( minfo != null )
			{
				if( minfo.m_status == CharaInfo.Status.Trance)
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Resets the character from m_param for a new battle. With no record it skips stats and drops,
	/// and SetHP still receives m_hpmax, which may be -1. With a record it reads the personality,
	/// metamorph info, base stats and reward. It then always restores HP, resets the animator,
	/// inits the magics and deck, sets up the UI and clears the death, drop and damage-filter
	/// flags.
	/// </summary>
	public void Init()
	{
		// デレるかどうか
		bool dereable = false;
		// ハートUやシェンハクＵなど属性変化があるかどうか
		bool elemntChange = false;
		bool trance = false;
		
		if (m_param != null)
		{
			PersonalityInfo pi = m_param.GetPersonality("");
			if( pi != null) {
				CADSetlist cadSetlist;
				// 属性と必殺技の初期設定
				m_element      = pi.m_element;
				m_elementChangeNo = 0;

				// メタモルキャラの情報を取得
				MetamorInfo metamorInfo = m_param.GetMetamorInfo();
				PersonalityInfo metamorPInfo = null;
				if( metamorInfo != null)
				{
					metamorPInfo = BattleInfo2.GetPersonalityInfo(metamorInfo.m_cardId);
				}
				// 属性変化Ｕ持ちか
				if( CheckChangeElementsIsValid(pi) )
				{
					elemntChange = true;
				}
				else if( metamorPInfo != null && CheckChangeElementsIsValid(metamorPInfo) )
				{
					elemntChange = true;
				}
				// 能力発動付き必殺を持っているか
				if(CheckSpecialMagicIsStatusTrance(pi))
				{
					trance = true;
				}
				else if( metamorPInfo != null && CheckSpecialMagicIsStatusTrance(metamorPInfo) )
				{
					trance = true;
				}
				
				cadSetlist = base.gameObject.GetComponent<CADSetlist>();

				if(cadSetlist != null)
				{
					Battle.Log(1, string.Format("{0}:  set CAD ({1})", gameObject.name, pi.m_cadId));
					cadSetlist.Set(pi.m_cadId);
				}

				// The mark is shown only when both this unit and the battle have captain mode;
				// OnDestroy uses the stored object to remove it.
				if (IsCaptain() && BattleInfo2.s_inst.isCaptain)
				{
					m_captain_mark = BattleCtrl2.s_inst.ShowEffect(pi.captain_asset, gameObject, false);
				}
			} else
			{
				// Without a personality the element and CAD are not set, but base stats, HP and
				// drops are still processed below.
				Battle.Log(1, "!!!! ["+gameObject.name +"]  Personality is not exist?");
			}


			// インデックスになるベースパラメータを保持
			m_boostHP	= m_param.GetBoostHP();
			m_baseHP	= m_param.GetMaxHP();
			m_baseOffense = m_param.info.m_offense;
			m_baseDefense = m_param.info.m_defense;
			// Monoliths always get 0 base AGI regardless of the record.
			m_baseAgi     = IsMonolith() ? 0 : m_param.info.m_spd;

			ApplyAppliedTokuseiPriority(null);

			SetMaxHP(m_baseHP + m_tokuseiAddHp);
			m_offense     = m_baseOffense;
			m_defense     = m_baseDefense;
			m_agi         = m_baseAgi;
			m_useSpRate   = m_param.useSp;				// >必殺発動率（０で発動しない、１００で常時

			// デレるか
			if( m_guest == GuestType.None && !IsMonolith() )
			{
				dereable = m_param.dere;
			}
			m_deadAtk	  = deadAtkType;

			// DropInfo
			if (!m_playerSide && BattleInfo2.s_inst.questInfo.rewards != null && 0 < BattleInfo2.s_inst.questInfo.rewards.Length && 0 <= param.rewardIndex && param.rewardIndex  < BattleInfo2.s_inst.questInfo.rewards.Length)
			{
				RewardInfo r = BattleInfo2.s_inst.questInfo.rewards[param.rewardIndex];
				if (r != null)
				{
					if (r.IsCard())
					{
						PersonalityInfo card = BattleInfo2.GetPersonalityInfo(r.m_name);
						if (card != null)
						{
							// カードはレアリティでドロップアニメが変わる
							// ノーマル~ハードで変更する
							var rarityForDropAnim = (int)card.m_rarity / 2;
							m_haveCard = new DropParam(r.m_name, rarityForDropAnim);
						}
					}
					else if (r.IsCp())
					{
						DropParam drop = new DropParam(r.m_name, r.m_count);
						m_haveEtc = drop;
					}
					else
					{
						ItemInfo item = ItemInfo.Find(r.m_name);
						if (item != null)
						{
							// The order of checks decides the slot. A medal goes to medal even if
							// it is shown in the present list, and any other item shown in that
							// list becomes a present before its Gold, Relic or Coin type is looked
							// at. EventPoint items create no drop at all.
							if (item.m_type == ItemInfo.Type.FLTMedal) { m_haveMedal = new DropParam(r.m_name, r.m_count); }
							else if (item.m_dispPresentList != 0) { m_havePresent = new DropParam(r.m_name, r.m_count); }
							else if (item.m_type == ItemInfo.Type.Gold) { m_haveSion = new DropParam(r.m_name, r.m_count); }
							else if (item.m_type == ItemInfo.Type.Relic) { m_haveRelic = new DropParam(r.m_name, r.m_count, item.m_tokuseiRank); }
							else if (item.m_type == ItemInfo.Type.Coin) { m_haveCoin = new DropParam(r.m_name, r.m_count); }
							else if (item.m_type == ItemInfo.Type.EventPoint) { }
							else { m_haveEtc = new DropParam(r.m_name, r.m_count); }
						}
						else
						{
							// 不明
							m_haveEtc = new DropParam(r.m_name, r.m_count);
						}
					}
				}
			}
		}

		// Starts from the max HP. In Multi decks a kept HP of 0 or more replaces it, e.g. max 1200
		// with 350 kept gives 350, while a negative keep value leaves 1200.
		int hp = m_hpmax;
		if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi)
		{
			int keep = BattleCtrl2.s_inst.GetKeptCharaHP(this);
			if (keep >= 0) { hp = keep; }
		}
		SetHP(hp);

		// Clears the death flag and fires the standby trigger, so a reused character leaves any
		// death pose.
		m_model.m_meca.animator.SetBool("dead_fl", false);
		m_model.m_meca.animator.SetTrigger("standby");

		b_attack = false;
		if( m_magics != null && m_magics.Length > 0 )
		{
			foreach( MagicData magic in m_magics )
			{
				if( magic == null )
				{
					continue;
				}
				magic.Init();
			}
		}

		// Runs after every magic is initialised.
		InitDeck();

		// UI
		if(m_ui != null)
		{
			// UI setup is skipped when no UI is attached. The HP bar gets the values just set, and
			// the time gauge starts at 0.
			m_ui.ResetHP(m_hp, m_hpmax);
			m_ui.ResetTime(0, m_atmax);
			if(dereable) {
				m_ui.InitHeart();
				m_ui.ShowHeart(true);
			}
			m_ui.SetElementIcon(m_element);
			if( elemntChange) {
				m_ui.InitElementChangeFx();
			}
			if( trance ) {
				m_ui.InitTranceFailureFx();
			}
			// Only enemies get the special-attack effect and the raid-boss mode setting.
			if(!m_playerSide)
			{
				// 敵の場合、エネミービジュアル必殺エフェクトをCasterUIに積んでおく
				if (GetSpecialMagic() != null)
				{
					m_ui.InitEnemySpFx();
				}
				m_ui.SetRaidBossMode(IsRaidBoss());
			}
		}

		// 死亡時に立つフラグ
		m_deadActionNo = -1;
		m_die = false;
		m_dieForAdv = false;
		m_down = false;
		m_overkilled = false;
		m_noDrop = false;

		m_damageFilter = DamageFilter.None;

		b_touch = false;
	}

	/// <summary>
	/// Only the model is released here; UI, collections and references are left for OnDestroy.
	/// </summary>
	public void Term()
	{
		if(m_model != null)
		{
			m_model.Term();
		}
	}

}
