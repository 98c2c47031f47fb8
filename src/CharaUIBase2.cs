/*
 * Drives one character's battle HUD: it builds an HP gauge from a side-specific prefab, finds the
 * gauge's time bar, and then adds optional pieces under anchor objects that the gauge exposes.
 * These pieces are a heart, effect objects and a set of status icons. InitHP has to run before the
 * other Init methods and before any icon setter, because all of them read anchors from m_hp. Each
 * icon setter keeps the last value it was given, so repeating the same value is a no-op. A changed
 * value destroys the old icon and may create a new one.
 */
using UnityEngine;

public class CharaUIBase2 : MonoBehaviour
{
	public GameObject m_objRoot;
	public HPGauge m_hp;
	public BattleGauge m_at;
	public GameObject m_heart;

	// P9929_モブ＋ボスシンク:Start
	public bool m_visible;
	public Vector3 m_pos;
	// P9929_モブ＋ボスシンク:End

	private CharaInfo.Status m_status;
	private GameObject m_statusIcon;

	private CharaInfo.Status m_antiDamage;
	private GameObject m_antiDamageIcon;

	private bool m_noSp;
	private GameObject m_noSpIcon;

	private int m_vitalStatus = 0;
	private GameObject m_vitalStatusIcon;

	private bool m_reraise = false;
	private GameObject m_reraiseIcon;

	private CharaInfo.Status m_antiStatus;
	private GameObject m_antiStatusIcon;

	private GameObject m_enemySpFx;

	private GameObject m_elementChangeFxRoot;
	private TweenCtrl2 m_elementChangeFx;

	private TweenCtrl2 m_tranceFailureFx;

	/// <summary>
	/// Tracks whether the HUD is shown. In and Out use it so that repeated calls do nothing.
	/// </summary>
	private bool m_in = false;

	//--------------------------

	public virtual void OnDestroy()
	{
		// unref
		m_objRoot = null;
		m_hp = null;
		m_at = null;
		m_heart = null;
		m_statusIcon = null;
		m_antiDamageIcon = null;
		m_antiStatusIcon = null;
		m_noSpIcon = null;
		m_vitalStatusIcon = null;
		m_reraiseIcon = null;
		m_enemySpFx = null;
		m_elementChangeFxRoot = null;
		m_elementChangeFx = null;
		m_tranceFailureFx = null;
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		// Start reads m_hp and m_at directly, so both must already be assigned when Unity calls
		// it.
		m_in = false;

		// [P0930_サバイバルモード追加]
		m_hp.SetSpeedScale(10);
		m_at.SetSpeedScale(1);
	}

	public virtual void Update()
	{
	}

	//--------------------------

	public void DestroyObjects()
	{
		if( m_heart != null )
		{
			// Only runs while a heart exists. Clearing m_heart afterwards makes a second call do
			// nothing.
			m_hp.gameObject.transform.parent = null;	// heartRoot切り離し
			Destroy( m_heart );
			m_heart = null;
		}
	}

	//--------------------------

	public void SetElementIcon( PersonalityInfo.Element elem )
	{
		// Any element not named in the switch keeps these defaults. For example, Light gives
		// attribute004 and hpbar04.
		string at = "attribute001";
		string hp = "hpbar01";
		switch( elem )
		{
		case PersonalityInfo.Element.Military:		at = "attribute003"; hp = "hpbar03"; break;
		case PersonalityInfo.Element.Spirit:		at = "attribute002"; hp = "hpbar02"; break;
		case PersonalityInfo.Element.Light:			at = "attribute004"; hp = "hpbar04"; break;
		case PersonalityInfo.Element.Darkness:		at = "attribute005"; hp = "hpbar05"; break;
		case PersonalityInfo.Element.None:			at = "attribute000"; hp = "hpbar00"; break;
		}
		m_hp.m_gauge.spriteName = hp;
		m_at.m_gauge.spriteName = at;
		// The time bar's fill and its background both get the same attribute sprite.
		m_at.m_back.spriteName = at;
	}

	public void InitElementChangeFx()
	{
		if( m_hp == null ){
			return;
		}
		// The effect is only created if the gauge has a child with this name. Otherwise
		// m_elementChangeFx stays null and PlayElementChangeFx does nothing.
		Transform t = m_hp.gameObject.transform.FindChild( "fx_position1" );
		
		if (t != null)
		{
			m_elementChangeFxRoot = t.gameObject;
			GameObject go = GameObject.Instantiate( BattleUI2.s_inst.m_elementChangeFxPrefab ) as GameObject;
			BUtil.Nest( m_elementChangeFxRoot, go, false );
			m_elementChangeFx = go.GetComponent<TweenCtrl2>();
		}
	}

	public void PlayElementChangeFx()
	{
		if( m_elementChangeFx != null ){
			m_elementChangeFx.Play(1);
		}
	}// PlayElementChangeFx()

	public void InitTranceFailureFx()
	{
		if( m_hp == null ){
			return;
		}
		
		// Unlike the element effect, this one is nested directly on the HP gauge object and does
		// not need a named anchor.
		GameObject go = GameObject.Instantiate( BattleUI2.s_inst.m_tranceFailureFxPrefab ) as GameObject;
		BUtil.Nest( m_hp.gameObject, go, false );
		m_tranceFailureFx = go.GetComponent<TweenCtrl2>();
	}

	public void PlayTranceFailureFx()
	{
		if( m_tranceFailureFx != null ){
			m_tranceFailureFx.Play(1);
		}
	}// PlayTranceFailureFx()

	//--------------------------

	public void InitHP( bool playerSide )
	{

		// The gauge prefab is parented under m_objRoot and starts hidden, with its effect off,
		// until In shows it.
		GameObject go = GameObject.Instantiate( playerSide ? BattleUI2.s_inst.m_playerGaugePrefab : BattleUI2.s_inst.m_enemyGaugePrefab ) as GameObject;
		BUtil.Nest( m_objRoot, go, false );
		m_hp = go.GetComponent<HPGauge>();
		m_hp.ShowEffect( false );
		m_hp.Show( false );
		m_hp.SetDispMin( 5.0f / 100.0f );
		// HPGauge is itself a BattleGauge, so this array also contains the HP gauge. The time bar
		// is picked out by its alias. If no component has the alias "time", m_at keeps its
		// previous value.
		BattleGauge[] gs = go.GetComponents<BattleGauge>();
		if (gs != null) 
		{
			foreach (BattleGauge g in gs) {
				if (g.m_alias == "time") {
					m_at = g;
					break;
				}
			}
		}
	}

	public void ResetHP( int v, int max )
	{
		m_hp.Init( v, max );
	}

	public void SetHP( int v )
	{
		int r = m_hp.Set( v ); 
		// A negative return value from Set turns on the gauge effect. Nothing in this file turns
		// it off again.
		if( r < 0 ){
			m_hp.ShowEffect( true );
		}
	}

	public void ResetTime( int v, int max ){
		m_at.Init( v, max );
	}

	public void SetTime( int v )
	{
		m_at.Set( v );
	}

	public void InitHeart()
	{
		GameObject go = GameObject.Instantiate( BattleUI2.s_inst.m_heartPrefab ) as GameObject;
		// The heart hangs under the gauge's heartRoot, so it moves with the gauge.
		BUtil.Nest( m_hp.m_heartRoot, go, false );
		m_heart = go;
	}

	public void ShowHeart( bool show )
	{
		// m_heart must exist, so InitHeart has to run first. Tween group 2 replays each time the
		// heart is shown.
		m_heart.SetActive( show );
		if( show ){
			BUtil.PlayTween( m_heart, 2 );
		}
	}

	//--------------------------

	public void SetStatusIcon( CharaInfo.Status status ){
		// m_status starts at the enum's default value. A first call with that value therefore
		// creates no icon.
		if( m_status == status ){
			return;
		}
		m_status = status;
		if( m_statusIcon != null ){
			Destroy( m_statusIcon );
			m_statusIcon = null;
		}
		GameObject pre = null;
		GameObject nest = m_hp.m_statusRoot2;
		string iconName = string.Empty;
		// Statuses not listed leave pre null. The old icon is still removed and the new value is
		// still stored, but no icon is shown.
		switch( status )
		{
		case CharaInfo.Status.DefenseUp:	pre = BattleUI2.s_inst.m_statusUpTypePrefab;	iconName = "def_up";	break;
		case CharaInfo.Status.AgiDown:		pre = BattleUI2.s_inst.m_statusDownTypePrefab;	iconName = "agl_down";	break;
		case CharaInfo.Status.DefenseDown:	pre = BattleUI2.s_inst.m_statusDownTypePrefab;	iconName = "def_down";	break;
		case CharaInfo.Status.AgiUp:		pre = BattleUI2.s_inst.m_statusUpTypePrefab;	iconName = "agl_up";	break;
		case CharaInfo.Status.OffenseUp:	pre = BattleUI2.s_inst.m_statusUpTypePrefab;	iconName = "atk_up";	break;
		case CharaInfo.Status.OffenseDown:	pre = BattleUI2.s_inst.m_statusDownTypePrefab;	iconName = "atk_down";	break;

		case CharaInfo.Status.Stop:			pre = BattleUI2.s_inst.m_statusDownTypePrefab;	iconName = "pause";		break;
		case CharaInfo.Status.Sleep:		pre = BattleUI2.s_inst.m_statusDownTypePrefab;	iconName = "sleep";		break;
		}

		if( pre != null ){
			GameObject go = GameObject.Instantiate( pre ) as GameObject;
			BUtil.Nest( nest, go, false );
			BUtil.PlayTweensInChildren( go, 1 );
			SetStatusIconSprite( go, iconName );
			m_statusIcon = go;
		}
	}

	public void SetAntiDamageStatusIcon( CharaInfo.Status status, bool playerSide )
	{
		if( m_antiDamage == status ){
			return;
		}
		m_antiDamage = status;
		if( m_antiDamageIcon != null ){
			Destroy( m_antiDamageIcon );
			m_antiDamageIcon = null;
		}
		if( status != CharaInfo.Status.None ){
			GameObject pre = BattleUI2.s_inst.m_statusUpTypePrefab;
			GameObject nest;
			// Player and enemy gauges place this icon on different anchors and, for the first
			// three statuses, use different sprite names. AbsorbHp and AbsorbSp share one name on
			// both sides. Any other status leaves the name empty, so the prefab's own sprite is
			// kept.
			if( playerSide ){
				nest = m_hp.m_statusRoot1;
			} else {
				nest = m_hp.m_statusRoot3;
			}
			if( pre != null ){
				GameObject go = GameObject.Instantiate( pre ) as GameObject;
				BUtil.Nest( nest, go, false );
				BUtil.PlayTweensInChildren( go, 1 );
				string iconName = string.Empty;
				switch( status )
				{
				case CharaInfo.Status.Reflect:		iconName = playerSide ? "ref_party"		: "ref_enemy";		break;
				case CharaInfo.Status.DownReflect:	iconName = playerSide ? "spref_party"	: "spref_enemy";	break;
				case CharaInfo.Status.Counter:		iconName = playerSide ? "dmgref_party"	: "dmgref_enemy";	break;
				case CharaInfo.Status.AbsorbHp:		iconName = "dra_hp";		break;
				case CharaInfo.Status.AbsorbSp:		iconName = "dra_sp";		break;
				}
				SetStatusIconSprite( go, iconName );
				m_antiDamageIcon = go;
			}
		}
	}

	public void SetNoSpIcon( bool on, bool playerSide )
	{
		if( m_noSp == on ){
			return;
		}
		m_noSp = on;
		if( m_noSpIcon != null ){
			Destroy( m_noSpIcon );
			m_noSpIcon = null;
		}
		// This icon plays no tween when it is created. PlayNpSpIconAnim triggers its animation
		// later.
		if( on ){
			GameObject pre = BattleUI2.s_inst.m_statusNoSpIconPrefab;
			GameObject nest = m_hp.m_statusRoot4;
			if( pre != null ){
				GameObject go = GameObject.Instantiate( pre ) as GameObject;
				BUtil.Nest( nest, go, false );
				m_noSpIcon = go;
			}
		}
	}

	// NPの最大値になったとき、NPが出せないアイコンのアニメ再生
	public void PlayNpSpIconAnim()
	{
		// アイコンがなかったら何もしない
		if(m_noSpIcon == null){
			return;
		}
		// Replays tween group 1 on the existing icon without recreating it.
		BUtil.PlayTweensInChildren(m_noSpIcon, 1);
	}// PlayNpSpIconAnim()

	public void SetVitalStatusIcon( int vitalStatus, bool playerSide )
	{
		if( m_vitalStatus == vitalStatus ){
			return;
		}
		m_vitalStatus = vitalStatus;
		if( m_vitalStatusIcon != null ){
			Destroy( m_vitalStatusIcon );
			m_vitalStatusIcon = null;
		}
		// The anchors here are the reverse of SetAntiDamageStatusIcon: root 3 on the player side
		// and root 1 on the enemy side.
		GameObject nest = playerSide ? m_hp.m_statusRoot3 : m_hp.m_statusRoot1;

		// Only the sign matters. A positive value shows the regeneration icon with the up-type
		// prefab, a negative value shows the poison icon with the down-type prefab, and zero just
		// clears the icon.
		if( vitalStatus > 0 ){
			GameObject pre = BattleUI2.s_inst.m_statusUpTypePrefab;
			if( pre != null && nest != null ){
				GameObject go = GameObject.Instantiate( pre ) as GameObject;
				BUtil.Nest( nest, go, false );
				BUtil.PlayTweensInChildren( go, 1 );
				string iconName = "regeneration";
				SetStatusIconSprite( go, iconName );
				m_vitalStatusIcon = go;
			}
		}
		else if( vitalStatus < 0 ){
			GameObject pre = BattleUI2.s_inst.m_statusDownTypePrefab;
			if( pre != null && nest != null ){
				GameObject go = GameObject.Instantiate( pre ) as GameObject;
				BUtil.Nest( nest, go, false );
				BUtil.PlayTweensInChildren( go, 1 );
				string iconName = "poison";
				SetStatusIconSprite( go, iconName );
				m_vitalStatusIcon = go;
			}
		}
	}

	public void SetReraiseIcon( bool on )
	{
		if( m_reraise == on ){
			return;
		}
		m_reraise = on;
		if( m_reraiseIcon != null ){
			Destroy( m_reraiseIcon );
			m_reraiseIcon = null;
		}
		if( on ){
			GameObject nest = m_hp.m_statusRoot5;
			GameObject pre = BattleUI2.s_inst.m_statusUpTypePrefab;
			if( pre != null && nest != null ){
				GameObject go = GameObject.Instantiate( pre ) as GameObject;
				BUtil.Nest( nest, go, false );
				BUtil.PlayTweensInChildren( go, 1 );
				string iconName = "reraise";
				SetStatusIconSprite( go, iconName );
				m_reraiseIcon = go;
			}
		}
	}

	public void SetAntiStatusIcon( CharaInfo.Status status )
	{
		if( m_antiStatus == status ){
			return;
		}
		m_antiStatus = status;
		if( m_antiStatusIcon != null ){
			Destroy( m_antiStatusIcon );
			m_antiStatusIcon = null;
		}
		if( status != CharaInfo.Status.None ){
			GameObject pre = BattleUI2.s_inst.m_statusUpTypePrefab;
			GameObject nest = m_hp.m_statusRoot6;
			if( pre != null && nest != null ){
				GameObject go = GameObject.Instantiate( pre ) as GameObject;
				BUtil.Nest( nest, go, false );
				BUtil.PlayTweensInChildren( go, 1 );
				string iconName = "anti";
				// Every non-None status shows "anti", except AntiDebuff, which shows "anti_down".
				if( status == CharaInfo.Status.AntiDebuff ){
					iconName = "anti_down";
				}
				SetStatusIconSprite( go, iconName );
				m_antiStatusIcon = go;
			}
		}
	}

	private void SetStatusIconSprite( GameObject go, string iconName )
	{
		if( string.IsNullOrEmpty( iconName ) ){
			return;
		}
		// Sets the name on the first UISprite found anywhere under the icon. An empty name leaves
		// the prefab's sprite as it is.
		UISprite sp = go.GetComponentInChildren<UISprite>();
		if( sp != null ){
			sp.spriteName = iconName;
		}
	}

	public void InitEnemySpFx()
	{
		GameObject go = GameObject.Instantiate( BattleUI2.s_inst.m_enemySpFxPrefab ) as GameObject;
		BUtil.Nest( m_hp.m_enemySpFxRoot, go, false );
		// Created inactive. ShowEnemySpFx turns it on and starts tween group 2.
		go.SetActive( false );
		m_enemySpFx = go;
	}

	public void ShowEnemySpFx( bool show )
	{
		if( m_enemySpFx == null ){
			return;
		}
		m_enemySpFx.SetActive( show );
		if( show ){
			BUtil.PlayTweensInChildren( m_enemySpFx, 2 );
		}
	}

	//--------------------------

	protected void Show( bool show )
	{
		// This also sets m_in, so it is not enough to call Show and then rely on In, because In
		// returns early once m_in is true.
		m_objRoot.SetActive( show );
		m_in = show;
	}

	public void In()
	{
		if( m_in ){
			return;
		}
		Show( true );
		// The HP gauge's own In activates it and restarts its entry tween.
		m_hp.In();
		m_in = true;
	}

	public void Out()
	{
		if( ! m_in ){
			return;
		}
		// Out only plays the gauge's exit tween and does not deactivate m_objRoot. The root
		// therefore stays active after Out.
		m_hp.Out();
		m_in = false;
	}
	
	//--------------------------

	//ボス用の変更
	public void SetRaidBossMode(bool on)
	{
		m_hp.SetRaidBossMode(on);
	}
}
