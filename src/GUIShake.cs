/*
 * Shakes a UI object's local position on a sine/cosine path in LateUpdate. Each full cycle of the
 * path scales the strength down by a decay factor, and when the cycles run out the object returns
 * to its rest position.
 */
using UnityEngine;

public class GUIShake : MonoBehaviour {

	private bool m_shaking;
	private float m_startTime;
	private Vector3 m_seed;
	private int m_shakeCount;
	private float m_shakePower;
	private float m_shakeScale;
	
	private float m_decay;
	private float m_speed;
	
	private Vector3 m_startPosition = Vector3.zero;

	private Vector3 m_shakeAmount = Vector3.one;
	
	// Use this for initialization
	void Awake () {
		m_shaking = false;
	}
	
	void Start () {
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if( m_shaking == false ){
			return;
		}
		
		float time  = ( Time.time - m_startTime ) * m_speed;
		
		float tx = m_startPosition.x + m_seed.x * Mathf.Sin( time ) * ( m_shakePower * m_shakeAmount.x * m_shakeScale ); 
		float ty = m_startPosition.y + m_seed.y * Mathf.Cos( time ) * ( m_shakePower * m_shakeAmount.y * m_shakeScale );
		
		gameObject.transform.localPosition = new Vector3( tx, ty, gameObject.transform.localPosition.z );
		
		// One cycle is 2π in scaled time, which is about 0.126 s at speed 50. With DoShake's
		// values (3 cycles, power 10, decay 0.2), the amplitudes are 10, 8 and 6.4, and then the
		// shake stops.
		if( time > 2.0f * Mathf.PI )
		{
			m_startTime = Time.time;
			m_shakePower *= (1.0f - Mathf.Clamp01( m_decay ));
			--m_shakeCount;
			if ( m_shakeCount <= 0 ) {
				gameObject.transform.localPosition = m_startPosition;
				m_shaking = false;
			}
		}
	}
	
	private float _seed_mod(float seed){
		// This turns each seed component into a direction sign: below 0.5 gives -1, anything else
		// gives +1.
		if( seed < 0.5f ){
			return -1.0f;
		}
		return 1.0f;
	}
	
	//----------
	
	public void _DoShake( Vector3 seed, int shakeCount, float shakePower )
	{
		m_startTime = Time.time;
		
		// The rest position is captured only when no shake is running. A shake started during
		// another one therefore still returns to the original spot.
		if( m_shaking == false ){
			m_startPosition = BUtil.Clone( gameObject.transform.localPosition );
		}
		
		//  震え方の設定
		m_shakeAmount = Vector3.one;
		
		m_shakeCount = shakeCount;
		m_shakePower = shakePower;
		// The amplitude is multiplied by the time scale at the moment the shake starts.
		m_shakeScale = Time.timeScale;
		m_decay = 0.2f;				// 震えの減衰率
		m_speed = 50.0f;			// 震える速さ
		
		// 変えるとゆれの方向が変わります|.|.|.|.|.|.|.|.|.|.|.|.|.|.|.|.|.|.|.|.|.|//
		m_seed = new Vector3( _seed_mod(seed.x), _seed_mod(seed.y), _seed_mod(seed.z) ); 
		
		m_shaking = true;
	}

	// ランダム振動
	public void DoShake(){

		Vector3 v = Random.insideUnitSphere;
		// [P0929_ボスラッシュ商品]
		_DoShake( v, 3, 10.0f );
	}
	
}
