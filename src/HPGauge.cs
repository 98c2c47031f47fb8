/*
 * The HP gauge. It adds anchor objects for status icons, the heart and effects, plus a set of
 * debug stat labels. Show hides the gauge either by panel alpha or by deactivating it. In and Out
 * play the gauge's entry and exit tweens, and raid boss mode switches the background tween and the
 * boss frame.
 */
using UnityEngine;

public class HPGauge : BattleGauge
{
	public GameObject m_dereRoot;

	public GameObject m_statusRoot1;
	public GameObject m_statusRoot2;
	public GameObject m_statusRoot3;
	public GameObject m_statusRoot4;
	public GameObject m_statusRoot5;
	public GameObject m_statusRoot6;

	public GameObject m_heartRoot;

	public GameObject m_link_positionRoot;
	public GameObject m_damage_positionRoot;

	public GameObject m_enemySpFxRoot;

// P9911_Mantis4667:Start
	public GameObject m_raidBossFrameRoot;
// P9911_Mantis4667:End

	public GameObject m_dbgObjectsRoot;
	public UILabel    m_dbgHpNowLabel;
	public UILabel    m_dbgHpMaxLabel;
	public UILabel    m_dbgAtkLabel;
	public UILabel    m_dbgDefLabel;
	public UILabel    m_dbgSpdLabel;
	[System.NonSerialized]
	public float      m_dbgAtk;
	[System.NonSerialized]
	public float      m_dbgDef;
	[System.NonSerialized]
	public float      m_dbgSpd;

	//--------------------------

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// unref
		m_dereRoot = null;
		m_statusRoot1 = null;
		m_statusRoot2 = null;
		m_statusRoot3 = null;
		m_statusRoot4 = null;
		m_statusRoot5 = null;
		m_statusRoot6 = null;
		m_heartRoot = null;
		m_link_positionRoot = null;
		m_enemySpFxRoot = null;

		m_dbgObjectsRoot = null;
		m_dbgHpNowLabel = null;
		m_dbgHpMaxLabel = null;
		m_dbgAtkLabel = null;
		m_dbgDefLabel = null;
		m_dbgSpdLabel = null;
	}

	protected override void Awake()
	{
		base.Awake();
		// The debug objects start hidden, so m_dbgObjectsRoot must be assigned.
		m_dbgObjectsRoot.SetActive( false );
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	// 総数、最大値を設定する（演出なし）
	public override void Init( int val, int max, int cycle = 1 )
	{
		base.Init( val, max, cycle );
	}

	//--------------------------

	public override void Show( bool show )
	{
		UIPanel panel = GetComponent<UIPanel>();
		// When a UIPanel is present, the gauge is hidden by setting alpha to zero and the object
		// stays active. Without a panel, the object itself is toggled.
		if( panel != null ) {
			if( show ) {
				panel.alpha = 1.0f;
			} else {
				panel.alpha = 0.0f;
			}
		} else {
			gameObject.SetActive( show );
		}
	}

	public void In()
	{
		// 刺客登場
		gameObject.SetActive( true );
		// Stopping the tween first makes group 1 restart from its beginning, even if it was
		// already playing.
		BUtil.StopTween( gameObject, 1 );
		BUtil.PlayTween( gameObject, 1 );
	}

	public void Out()
	{
		// 刺客退場
		BUtil.StopTween( gameObject, 3 );
		BUtil.PlayTween( gameObject, 3 );
	}

	// ボス用の変更
	public void SetRaidBossMode( bool on )
	{
		if( m_back != null ) {
			// The background plays tween group 2 in boss mode and group 0 otherwise.
			int gn = 0;
			if( on ) {
				gn = 2;
			}
			BUtil.PlayTween( m_back.gameObject, gn );
		}

// P9911_Mantis4667:Start
		// ボス以外でこの枠が出ないように（MG4に移行作業の読み込み時に失われた）
		if( m_raidBossFrameRoot != null ) {
			m_raidBossFrameRoot.SetActive( on );
		}
// P9911_Mantis4667:End
	}
}
