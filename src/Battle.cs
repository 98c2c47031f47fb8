/*
 * Holds battle debug and tuning switches as inspector fields, reachable through the static s_inst
 * that Awake sets and OnDestroy clears. The HP display and damage-randomness switches also live in
 * static fields, so Awake restores them into each new instance and HpDebugOn and DamageRandomOff
 * update both copies. Start then forces several other switches back to their defaults, and both
 * Log overloads have empty bodies.
 */
using UnityEngine;

public class Battle : MonoBehaviour {
    public bool 	m_useDebug = false;
	[Header("自動戦闘")]
	public bool 	m_autoMode = false;
    public bool     m_autoModeUsePvpRoutine = false;
	[Header("プレイヤー")]
	public bool 	m_spGaugeMax = false;
	public bool 	m_playerWin = false;
	public bool 	m_playerNoDamage = false;
	public bool 	m_playerNeverDie = false;
	[Header("敵")]
	public bool 	m_enemyWin = false;
	public bool 	m_enemyNoDamage = false;
	public bool 	m_enemyNeverDie = false;
	public bool 	m_enemySpUse = false;
	[Space(10)]
	public bool 	m_hpDispOn = false;
	/// <summary>
	/// Outlives the component, carrying the last HpDebugOn value into the next Battle's Awake.
	/// </summary>
	private static bool s_hpDispOn = false;
	public bool 	m_damageRandomOff = false;
	private static bool s_damageRandomOff = false;

	public bool 	m_cameraShakeTest = false;
	public bool 	m_dropPresentTest = false;
	public int		m_dropCardTest = 0;
	public int		m_dropCpTest = 0;
	public int		m_dropSionTest = 0;
	public int		m_dropMedalTest = 0;
	public int		m_dropRelicTest = 0;
	public int		m_dropCoinTest = 0;
	public int		m_dropEtcTest = 0;
    public int      m_logLevel = 0;

    public bool     m_playerDispel = false;
    public bool     m_enemyDispel = false;

    public bool     m_stopTime = false;
    public bool     m_playerStop = false;
    public bool     m_enemyStop = false;

    public float    m_autoModeWaitSec = 2f;
    public int      m_autoModeSpUseRatio = 50;
    public int      m_autoModeComboUseRatio = 50;

    public float    m_playerAttackRatio = 1.0f;
    public float    m_playerSpeedRatio = 1.0f;
    public float    m_enemyAttackRatio = 1.0f;
    public float    m_enemySpeedRatio = 1.0f;

    public string   m_enemyTarget = string.Empty;

    public static Battle s_inst = null;
    void OnDestroy() {
        s_inst = null;
    }

    void Awake() {
		s_inst = this;
		m_hpDispOn = s_hpDispOn;
		m_damageRandomOff = s_damageRandomOff;
	}

	// Use this for initialization
	void Start () {
		// Start runs after Awake and after inspector values load, so these switches always begin
		// off or at ratio 1 whatever the inspector holds; the two static-backed switches are left
		// alone.
		m_useDebug = false;
		m_autoMode = false;

		m_playerWin = false;
		m_playerNoDamage = false;
		m_playerAttackRatio = 1.0f;

		m_enemyWin = false;
		m_enemyNoDamage = false;
		m_enemyAttackRatio = 1.0f;

        m_playerDispel = false;
        m_enemyDispel = false;

        m_stopTime = false;
    }
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Empty body: the level and message are discarded.
    /// </summary>
    public static void Log(int level, string str) {
    }

	// The categories and levels that the battle code names; they have no effect either.
	public enum LogCategory { Adv, Loader }
	public enum LogFlag { Skill }
	public enum LogType { Quest }
	public enum LogLevel { INFO }
	public enum LogLv { WARN }
	public enum LV { WARNING }
	public static void Log(System.Enum category, string str) {
	}

	public void HpDebugOn(bool flg) {
		m_hpDispOn = flg;
		s_hpDispOn = m_hpDispOn;
	}

	/// <summary>
	/// Writing the static as well lets the choice survive when this Battle is destroyed and another
	/// is created.
	/// </summary>
	public void DamageRandomOff(bool flg) {
		m_damageRandomOff = flg;
		s_damageRandomOff = m_damageRandomOff;
	}
}
