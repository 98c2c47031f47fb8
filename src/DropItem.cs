/*
 * A dropped reward that flies from a start point to a target point and then waits until no
 * TweenCtrl under its item is still running. After that it fires an end callback, unregisters from
 * BattleUI2 and destroys itself. Set starts the whole sequence, and Update drives it frame by
 * frame.
 */
using UnityEngine;

public class DropItem : MonoBehaviour
{
	public enum Type
	{
		Card,
		Present,
		Sp,		// SSロールなどの専用報酬
		Sion,	// トロ箱紫
		Relic,	// P1603_遺物（孫箱遺物）:追加
		Coin,
		Etc
	}
	public Type m_type;

	public GameObject m_spriteRoot;
	private GameObject m_itemGo;
	private TweenCtrl[] m_tws;

	// 終了時コールバック
	public delegate void EndEvent( Type type, int option1, int option2, int option3 );
	private EndEvent m_endCB;
	private int m_endCBOption1, m_endCBOption2, m_endCBOption3;

	[SerializeField]
	private Vector3 m_position;
	[SerializeField]
	private Vector3 m_targetPos;
	[SerializeField]
	private Vector3 m_startPos;

	[SerializeField]
	private float m_moveDistance;
	[SerializeField]
	private float m_movePos;
	[SerializeField]
	private float m_moveSpeed;
	// [P2721] ラン2.0_ホームボタン化：：速度調整
	[SerializeField]
	private float m_moveSpeedDef = 0.25f;
	[SerializeField]
	private float m_moveSpeedX = 1.05f;
	[SerializeField]
	private float m_moveSpeedMax = 4.0f;

	//--------------------------

	protected void OnDestroy()
	{
		m_spriteRoot	= null;
		m_itemGo		= null;
		m_endCB			= null;
	}

	//--------------------------

	private void Update()
	{
		// m_movePos counts down from the full distance. rate is the fraction still to travel,
		// which goes from 1 towards 0.
		if( m_movePos > 0.0f )
		{
			m_movePos -= m_moveSpeed * Time.deltaTime;

			float rate		= m_movePos / m_moveDistance;
			m_position		= BUtil.SmoothVector( m_targetPos, m_startPos, rate );
			{
				gameObject.transform.position = m_position;				
			}
			// 加速
			m_moveSpeed		*= m_moveSpeedX;
			if( m_moveSpeed > m_moveSpeedMax ){	m_moveSpeed = m_moveSpeedMax;	}
		}
		else
		{
			bool wait = true;

			// アイテムからの演出待ち
			if( m_tws != null ){
				for( int n=0; n<m_tws.Length; ++n ){
					TweenCtrl tw = m_tws[n];
					// Arrival is held back while any item tween is still executing. The end step
					// runs only when none is.
					if( tw.IsExec() ){
						wait = false;
						break;
					}
				}
			}

			if( wait ){
				// 到着
				if( m_endCB != null ){
					m_endCB( m_type, m_endCBOption1, m_endCBOption2, m_endCBOption3 );
				}
				// This matches the AddDropItem call in Set.
				BattleUI2.s_inst.RemoveDropItem( this );

				gameObject.transform.parent = null;
				Destroy( gameObject );
			}
		}
	}

	public void Set( Type type, Vector3 startPos, Vector3 targetPos, EndEvent endCallback, int cbOption1, int cbOption2, int cbOption3 )
	{
		// This array is indexed by (int)type, so it must stay in the same order as the Type enum.
		GameObject[] pres = new GameObject[]
		{
			BattleUI2.s_inst.m_dropCardPrefab,
			BattleUI2.s_inst.m_dropPresentPrefab,
			BattleUI2.s_inst.m_dropSpPrefab,
			BattleUI2.s_inst.m_dropSionPrefab,
			BattleUI2.s_inst.m_dropRelicPrefab,
			BattleUI2.s_inst.m_dropCoinPrefab,
			BattleUI2.s_inst.m_dropEtcPrefab,
		};
		GameObject pre = pres[(int)type];

		int[] vsp = new int[]	// 再生するスプライトアニメ番号のテーブル
		{
			0,		// Card
			1,		// Present
			2,		// Sp
			2,		// Sion
			1,		// Relic
			1,		// Coin
			1,		// Etc
		};
		// Zero means no tween group is played, which is the case for Card.
		int sp = vsp[(int)type];

		GameObject go = GameObject.Instantiate( pre ) as GameObject;

		BUtil.Nest( m_spriteRoot, go, false );
		m_itemGo = go;
		m_type = type;

		// A zero distance sets m_movePos to 0, so Update goes straight to the arrival check.
		m_moveDistance = m_movePos = (float)Vector3.Distance( startPos, targetPos );
		m_moveSpeed = m_moveSpeedDef;
		m_startPos = startPos;
		m_targetPos = targetPos;

		m_endCB = endCallback;
		m_endCBOption1 = cbOption1;
		m_endCBOption2 = cbOption2;
		m_endCBOption3 = cbOption3;

		gameObject.transform.position = startPos;
		gameObject.SetActive( true );

		if( sp > 0 ){
			BUtil.PlayTweensInChildren( m_itemGo, sp );
		}
		m_tws = m_itemGo.GetComponentsInChildren<TweenCtrl>();
		
		SetRelicSprite( m_tws, type, cbOption1 );

		EffectAttach.PlayInChildren( gameObject, -1, true, BattleUI2.s_inst.m_uiCam.gameObject );

		BattleUI2.s_inst.AddDropItem( this );
	}

	// P1603_遺物（孫箱遺物）:追加
	private void SetRelicSprite( TweenCtrl[] tws, Type type, int cbOption1 )
	{
	
		if( Type.Relic == type ) {
			string[] sprite_name = new string[]
			{
				string.Empty,
				"relic_n",
				"relic_r",
				"relic_sr"
			};

			
			foreach( TweenCtrl tw in tws ){
				if( tw.name.CompareTo( "base" ) == 0 ){
					UISprite img = tw.GetComponent<UISprite>();
					// For relics, cbOption1 chooses the sprite name on the child called "base": 1
					// gives relic_n, 2 gives relic_r and 3 gives relic_sr. 0 maps to an empty
					// name.
					img.spriteName = sprite_name[ cbOption1 ];
				}
			}
		}
	}
}
