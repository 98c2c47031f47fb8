/*
 * Runs a battle HUD panel. SetMode chooses which widgets show for story, PVP or raid play and
 * which timer is current. In and Out slide the panel on and off screen. The other methods pass SP,
 * timer, kill and raid HP values to child components and keep the present, card and sion counts.
 * AddSion raises a target that Update steps the shown number toward each frame while a count-up
 * sound plays. Awake hooks the pause button to OnClickPause, which forwards the click to
 * BattleCtrl2.s_inst.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleUserPanel2 : MonoBehaviour {

	public GameObject m_dropCountRoot;
	public GameObject m_presentObj;
	public UILabel m_presentLabel;
	public GameObject m_presentMoveTarget;
	public GameObject m_cardObj;
	public UILabel m_cardLabel;
	public GameObject m_cardMoveTarget;
	public SPGauge m_spR;
	public SPGauge m_spL;
	public GameObject m_pauseButtonObj;
	public GameObject m_sionCountRoot;
	public UILabel m_sionLabel;
	public GameObject m_sionMoveTarget;
	public TimeCounter m_timeCounter;	// timer表示部
	public TimeCounter m_timeCounterB;
	/// <summary>
	/// The timer that receives SetTimer, TimerAlert and time telops. SetMode assigns it and sets it
	/// to null when the mode has no timer, so those calls then do nothing.
	/// </summary>
	public TimeCounter m_currentTimeCounter;
	public GameObject m_timePlusTelopPrefab;
	public GameObject m_timeMinusTelopPrefab;
	public GameObject m_killCountRoot;
	public UILabel m_killCountLabel;
	public GameObject m_usernameRootL;	// こっち側
	public GameObject m_usernameRootR;	// あっち側
	public UILabel m_usernameLabelL;
	public UILabel m_usernameLabelR;
	public EffectAttach m_spEffect;

	public enum Mode {
		Normal = 0,
		PVP,
		Raid,
	}
	private Mode m_mode;

	private int m_presentNum;
	private int m_cpNum;

	/// <summary>
	/// Index 0 is the target sion count and index 1 is the value on screen; Update moves index 1
	/// toward index 0.
	/// </summary>
	private int[] m_sionNum = new int[2];
	/// <summary>
	/// Step per frame for that movement, set by AddSion. Update treats zero or less as 1.
	/// </summary>
	private int m_sionCountSpd = 1;

	/// <summary>
	/// Id returned by SEADMan.Play for the count-up sound, kept so only one instance plays and it
	/// can be stopped when counting ends.
	/// </summary>
	private string m_sionSePlayId = string.Empty;

	public RaidGauge m_raidHP;	// レイドモードで使用するHPバー
	public UILabel m_raidBossName;	// レイドモードで使用するボスの名前

	/// <summary>
	/// Starts true, so a first call to In returns at once; Out must run before In has any effect.
	/// </summary>
	private bool	m_in = true;

	void OnDestroy() {
		m_dropCountRoot = null;
		m_presentObj = null;
		m_presentLabel = null;
		m_presentMoveTarget = null;
		m_cardObj = null;
		m_cardLabel = null;
		m_cardMoveTarget = null;
		m_spR = null;
		m_spL = null;
		m_pauseButtonObj = null;
		m_sionCountRoot = null;
		m_sionLabel = null;
		m_sionMoveTarget = null;
		m_timeCounter = null;
		m_timeCounterB = null;
		m_currentTimeCounter = null;
		m_timePlusTelopPrefab = null;
		m_timeMinusTelopPrefab = null;
		m_killCountRoot = null;
		m_killCountLabel = null;
		m_usernameRootL = null;
		m_usernameRootR = null;
		m_usernameLabelL = null;
		m_usernameLabelR = null;
		m_spEffect = null;
		m_sionNum = null;
		m_raidHP = null;
		m_raidBossName = null;
	}

	void Awake() {
		m_presentNum = m_cpNum = 0;
		m_sionNum[0] = m_sionNum[1] = 0;

		// ポーズボタン
		UIButton btn = m_pauseButtonObj.GetComponent<UIButton>();
		if ( null != btn ) {
			EventDelegate ev = new EventDelegate( this, "OnClickPause" );
			btn.onClick.Add( ev );
		}

		// SPゲージ取得
		SPGauge[]	sp = gameObject.GetComponents<SPGauge> ();
		if ( sp != null ) {
			foreach ( SPGauge s in sp ) {
				if ( s.m_alias == "sp_gauge_r" ) {	// こっち側
					m_spR = s;
					m_spR.playerSide = true;
				}
				else if ( s.m_alias == "sp_gauge_l" ) {	// あっち側
					m_spL = s;
					m_spL.playerSide = false;
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Example: shown 10, target 25, step 4 gives 14, 18, 22, then 25, because the clamp stops
		// it from overshooting the target.
		if ( m_sionNum[0] != m_sionNum[1] ) {
			int n = m_sionNum[1];
			int d = ( m_sionCountSpd <= 0 ) ? 1 : m_sionCountSpd;
			if ( m_sionNum[0] > n ) {
				n += d;
				if ( n > m_sionNum[0] ) {
					n = m_sionNum[0];
				}
			}
			else {
				n -= d;
				if ( n < m_sionNum[0] ) {
					n = m_sionNum[0];
				}
			}

			// Starts the sound only after the previous instance has ended, so rapid counting does
			// not stack sounds.
			if ( ! SEADMan.IsExist( m_sionSePlayId ) ) {
				m_sionSePlayId = SEADMan.Play( "bt_countup" );
			}

			SetSion( n );

			m_sionNum[1] = n;
		}
		else if ( ! string.IsNullOrEmpty( m_sionSePlayId ) && SEADMan.IsExist( m_sionSePlayId ) ) {
			SEADMan.Stop( m_sionSePlayId, 1000 );
		}
		else {
			m_sionSePlayId = string.Empty;
		}

	}

	// 表示モード設定
	public void SetMode( Mode mode, bool withTimer ) {
		m_mode = mode;
		
		// The default branch covers Normal (story) mode. There, withTimer only ever turns on the B
		// timer.
		switch ( m_mode ) {
		default: 	// ストーリーモード
			m_dropCountRoot.SetActive( true );
			m_sionCountRoot.SetActive( true );
			m_killCountRoot.SetActive( false );
			m_spL.ShowRoot( false );
			m_usernameRootL.SetActive( false );
			m_usernameRootR.SetActive( false );
			m_raidHP.Show( false );
			if ( withTimer ) {
				m_timeCounter.Show( false );
				m_timeCounterB.Show( true );
				m_currentTimeCounter = m_timeCounterB;
			}
			else {	// 一時しのぎのダミー
				m_timeCounter.Show( false );
				m_timeCounterB.Show( false );
				m_currentTimeCounter = null;
			}
			break;

		// PVP always uses m_timeCounter whatever withTimer says, and it shows the opponent's SP
		// gauge.
		case Mode.PVP:	// PVP or 麻雀
			m_dropCountRoot.SetActive( false );
			m_sionCountRoot.SetActive( false );
			m_killCountRoot.SetActive( false );
			m_timeCounter.Show( true );
			m_timeCounterB.Show( false );
			m_currentTimeCounter = m_timeCounter;
			m_spL.ShowRoot( true );
			m_usernameRootL.SetActive( false );
			m_usernameRootR.SetActive( false );
			m_raidHP.Show( false );
			break;

		case Mode.Raid:	// レイドモード
			m_dropCountRoot.SetActive( true );
			m_sionCountRoot.SetActive( false );
			m_killCountRoot.SetActive( false );
			m_spL.ShowRoot( false );
			m_usernameRootL.SetActive( false );
			m_usernameRootR.SetActive( false );
			ShowRaidHP( true );
			if ( withTimer ) {
				m_timeCounter.Show( false );
				m_timeCounterB.Show( true );
				m_currentTimeCounter = m_timeCounterB;
			}
			else {	// 一時しのぎのダミー
				m_timeCounter.Show( false );
				m_timeCounterB.Show( false );
				m_currentTimeCounter = null;
			}
			break;
		}
	}

	//////////////////////////////////////////////////////////////
	//  バトル本編で
	//////////////////////////////////////////////////////////////
	// 画面内にスライドイン
	public void In() {
		// The m_in guard makes repeated In or Out calls do nothing, so tweens are not replayed.
		if ( m_in ) {
			return;
		}

		gameObject.SetActive( true );
		BUtil.PlayTween( gameObject, TweenCtrl.Mode.IN );

		// Only the B timer slides with the panel; the other timer stays where it is.
		if ( m_currentTimeCounter == m_timeCounterB ) {	// B(超過ロード)の方だけタイマーがスライドする
			m_currentTimeCounter.In();
		}

		if ( m_mode == Mode.Raid ) {
			ShowRaidHP( true );
		}

		m_in = true;
	}

	// 画面外にスライドアウト
	public void Out() {
		if ( ! m_in ) {
			return;
		}
		
		BUtil.PlayTween( gameObject, TweenCtrl.Mode.OUT );

		if ( m_currentTimeCounter == m_timeCounterB ) {	// B(超過ロード)の方だけタイマーが外にスライドする
			m_currentTimeCounter.Out();
		}

		if ( m_mode == Mode.Raid ) {
			ShowRaidHP( false );
		}

		m_in = false;
	}


	/// <summary>
	/// Resets the chosen side's SP gauge to value v out of max.
	/// </summary>
	public void ResetSp( bool playerSide, int v, int max ) {
		if ( playerSide ) {
			m_spR.Init( v, max, 1 );
		}
		else {
			m_spL.Init( v, max, 1 );
		}
	}

	public void SetSp( bool playerSide, int v, bool effect ) {
		SPGauge sp = null;
		if ( playerSide ) {
			sp = m_spR;
		}
		else {
			sp = m_spL;
		}

		sp.Set( v );
		if ( effect ) {
			sp.ShowEffect( true );
		}
	}

	// SP不足を演出
	public void SpNotEnough( bool playerSide, int cnt ) {
		if ( cnt == 0 ) {
			return;
		}

		SPGauge sp = null;
		if ( playerSide ) {
			sp = m_spR;
		}
		else {
			sp = m_spL;
		}

		if ( sp.m_sp_miss == null ) {
			return;
		}

		// Plays at most as many miss markers as the gauge has. For example, cnt 5 with 3 markers
		// plays 3, and null entries are skipped.
		int leng = ( cnt < sp.m_sp_miss.Length ) ? cnt : sp.m_sp_miss.Length;
		for ( int i = 0; i < leng; i++ ) {
			GameObject go = sp.m_sp_miss[ i ];
			if ( null == go ) {
				continue;
			}

			BUtil.PlayTween( go, TweenCtrl.Mode.IN );
		}
	}

	public void SetSpGaugeColor( bool playerSide, Color color ) {
		SPGauge sp = null;
		if ( playerSide ) {
			sp = m_spR;
		}
		else {
			sp = m_spL;
		}

		sp.SetGaugeColor( color );
	}

	/// <summary>
	/// Replays the IN tween on every child tween of the present icon, then adds n to the count and
	/// updates its label.
	/// </summary>
	public void AddPresent( int n ) {
		TweenCtrl[] twc = m_presentObj.GetComponentsInChildren<TweenCtrl>();
		if ( m_presentNum == 0 ) {
			foreach ( TweenCtrl tw in twc ) {
				tw.Play( TweenCtrl.Mode.IN );
			}
		}
		else {
			foreach ( TweenCtrl tw in twc ) {
				tw.Play( TweenCtrl.Mode.IN );
			}
		}
		SetPresentNum( m_presentNum + n );
	}

	/// <summary>
	/// Same as AddPresent, but for the card count.
	/// </summary>
	public void AddCard( int n ) {
		TweenCtrl[] twc = m_cardObj.GetComponentsInChildren<TweenCtrl>();
		if ( m_cpNum == 0 ) {
			foreach ( TweenCtrl tw in twc ) {
				tw.Play( TweenCtrl.Mode.IN );
			}
		}
		else {
			foreach ( TweenCtrl tw in twc ) {
				tw.Play( TweenCtrl.Mode.IN );
			}
		}
		SetCpNum( m_cpNum + n );
	}

	public void SetCpNum( int n ) {
		string s = n.ToString();
		m_cardLabel.text = s;
		m_cpNum = n;
	}

	public void SetPresentNum( int n ) {
		string s = n.ToString();
		m_presentLabel.text = s;
		m_presentNum = n;
	}

	private void SetSion( int n ) {
		string s = n.ToString();
		m_sionLabel.text = s;
	}

	public void AddSion( int v ) {
		m_sionNum[ 0 ] += v;

		// 表示値との差に合わせてカウントスピードが変わる
		float f = Mathf.Abs( m_sionNum[ 0 ] - m_sionNum[ 1 ] ) * Time.deltaTime * 3f;
		int ii = (int)f;
		if ( ii == 0 ) {
			ii = 1;
		}
		m_sionCountSpd = ii;
	}

	/// <summary>
	/// Sets target and shown value together, so no count-up animation or sound follows.
	/// </summary>
	public void InitSion( int n ) {
		string s = n.ToString();
		m_sionLabel.text = s;
		m_sionNum[ 0 ]	 = m_sionNum[ 1 ]	= n;
	}

	public void SetUsername( bool playerSide, string str ) {
		// Defaults to the left (opponent) side. An empty or null name hides that side's root
		// instead of setting text.
		GameObject go = m_usernameRootL;
		UILabel lb = m_usernameLabelL;
		if ( playerSide ) {						// こっち側
			go = m_usernameRootR;
			lb = m_usernameLabelR;
		}

		if ( string.IsNullOrEmpty( str ) ) {	// 空文字列
			if ( null != go ) {
				go.SetActive( false );
			}
		}
		else {									// set
			if ( null != go ) {
				go.SetActive( true );

				if ( null != lb ) {
					lb.text = str;
				}
			}
		}
	}
	
	public void SetPauseEnable( bool flg ) {
		BtnElem_UIButton	btn = m_pauseButtonObj.GetComponent< BtnElem_UIButton >();
		if ( null != btn ) {
			btn.SetActive( flg );
		}
	}

	public bool IsPauseEnable() {
		BtnElem_UIButton	btn = m_pauseButtonObj.GetComponent< BtnElem_UIButton >();
		if ( null != btn ) {
			return( btn.isEnable );
		}

		return( false );
	}

	/// <summary>
	/// EventDelegate in Awake finds this method by its name string, so renaming it breaks the pause
	/// button.
	/// </summary>
	private void OnClickPause() {
		Battle.Log( ELogCat.System, "OnClickPause" );
		BattleCtrl2.s_inst.SendPauseButtonClicked();
	}

	public void SpEffectOn( bool on ) {
		if ( null == m_spEffect ) {
			return;
		}

		if ( on ) {
			m_spEffect.Play( false, null );
		}
		else {
			m_spEffect.Stop();
		}
	}

	public void SetTimer( float t ) {
		if ( null != m_currentTimeCounter ) {
			m_currentTimeCounter.SetTime( t );
		}
	}

	public void TimerAlert( bool flg ) {
		if ( null != m_currentTimeCounter ) {
			m_currentTimeCounter.Alert( flg );
		}
	}

	/// <summary>
	/// Runs as a coroutine on this component, so it stops if this GameObject is deactivated or
	/// destroyed.
	/// </summary>
	public void AddTimerTelop( float add ) {
		StartCoroutine( AddTimerTelopCor( add ) );
	}

	private IEnumerator AddTimerTelopCor( float add ) {
		if ( null == m_currentTimeCounter ) {
			yield break;
		}

		GameObject go = null;
		GameObject prefab = null;

		// An add of zero picks no prefab, so nothing is shown.
		if ( add > 0 ) {
			prefab = m_timePlusTelopPrefab;
		}
		else if ( add < 0 ) {
			prefab = m_timeMinusTelopPrefab;
		}

		if ( prefab != null ) {
			go = (GameObject)UnityEngine.Object.Instantiate( prefab );
			// Parents the telop under the current timer's status root, waits for its tween to
			// finish plus one frame, then destroys it.
			BUtil.Nest( m_currentTimeCounter.m_statusRoot, go, false );

			TweenCtrl2 tw = go.GetComponent< TweenCtrl2 >();
			if ( null != tw ) {
				tw.Play( TweenCtrl.Mode.IN );
				do {
					yield return( null );
				} while ( tw.IsExec() );
			}
			yield return( null );

			UnityEngine.Object.Destroy( go );
			go = null;
		}
	}

	public void SetKillCount( int n ) {
		m_killCountLabel.text = n.ToString();
	}

	//////////////////////////////////////////////////////////////
	//  レイドモードで
	//////////////////////////////////////////////////////////////
	// Raid用のHPを初期化する
	public void InitRaidHP( int hp, int hpmax ) {
		m_raidHP.Init( hp, hpmax, 1 );
	}

	// HP設定
	public void SetRaidHP( int hp ) {
		m_raidHP.Set( hp );
	}

	// HPゲージ表示切り替え
	private void ShowRaidHP( bool on ) {
		if ( on ) {
			m_raidHP.In();
		}
		else {
			m_raidHP.Out();
		}
	}

	// ボスの名前を設定する
	public void SetRaidEnemyName ( string str ) {
		m_raidHP.SetName( str );
	}

	/// <summary>
	/// Calls Vanish only while the gauge is active in the hierarchy.
	/// </summary>
	public void VanishRaidHP() {
		if ( m_raidHP.gameObject.activeInHierarchy ) {
			m_raidHP.Vanish ();
		}
	}


}
