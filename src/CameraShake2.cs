/*
 * Shakes the target's local position in x and y after DoShake, restoring it when the shake ends.
 * LateUpdate moves the target on a sine and cosine path around the saved start position, and each
 * 2π cycle of scaled time shrinks the power by the decay factor and uses up one shake count. The
 * target defaults to this object.
 */
using UnityEngine;

public class CameraShake2 : MonoBehaviour
{
	[HideInInspector]
	public GameObject m_target=null;
	private bool m_shaking;
	private Vector3 m_startPosition=Vector3.zero;
	[SerializeField]
	private Vector3 m_shakeAmount=Vector3.one;
	[SerializeField]
	private int m_shakeCount=2;
	[SerializeField]
	private float m_shakePower=0.1f;
	[SerializeField]
	private float m_shakeScale=1.0f;
	[SerializeField]
	private bool m_shakeScaleMultiplyByTimeScale=true;
	[SerializeField]
	private float m_decay=0.2f;
	[SerializeField]
	private float m_speed=50.0F;

	private float m_startTime;
	private Vector3 m_seed;
	private Vector3 m_shakeAmountInternal;
	private int m_shakeCountInternal;
	private float m_shakePowerInternal;
	private float m_shakeScaleInternal;
	private float m_decayInternal;
	private float m_speedInternal;

	/**
	 * OnDestroy
	 */
	void OnDestroy()
	{
		m_target=null;
	}
	
	/**
	 * Awake
	 */
	void Awake()
	{
		m_shaking=false;
		m_target=this.gameObject;
	}

	/**
	 * Start
	 */
	void Start()
	{
	}

	/**
	 * LateUpdate
	 */
	void LateUpdate ()
	{
		if(m_shaking==false)return;
		
		// Calculate the ellapsed time
		float ellapsedTime=((Time.time-m_startTime)*m_speedInternal);
		// Calculate the offset value
		float x=m_startPosition.x+m_seed.x*Mathf.Sin(ellapsedTime)*(m_shakePowerInternal*m_shakeAmountInternal.x*m_shakeScaleInternal);
		float y=m_startPosition.y+m_seed.y*Mathf.Cos(ellapsedTime)*(m_shakePowerInternal*m_shakeAmountInternal.y*m_shakeScaleInternal);
		m_target.transform.localPosition=new Vector3(x,y,m_target.transform.localPosition.z);

		// Check the ellapsed time
		if(ellapsedTime>(2.0f*Mathf.PI)){
			// Reset the start time
			m_startTime=Time.time;

			// Calculate the Power value
			m_shakePowerInternal*=(1.0f-Mathf.Clamp01(m_decayInternal));

			// Update the shake count
			m_shakeCountInternal--;
			// With power 0.1 and decay 0.2, power is 0.08 after one cycle; count 2 ends after the
			// second cycle, and at speed 50 a cycle lasts about 0.126 seconds.
			if(m_shakeCountInternal<=0){
				// Restore the positon
				m_target.transform.localPosition=m_startPosition;

				// Reset the flag
				m_shaking=false;
			}
		}
	}

	/// <summary>
	/// Reduces a seed component to a sign: 0.3 and -0.8 give -1, 0.7 gives 1.
	/// </summary>
	float _seed_mod(float seed)
	{
		if(seed<0.5f)return -1f;
		return 1f;
	}

	public void DoShake()
	{
		Vector3 seed=Random.insideUnitSphere;
		
		this.DoShake(seed,m_shakeCount,m_shakeAmount,m_shakePower,m_shakeScale,m_decay,m_speed);
	}

	public void DoShake(Vector3 seed,int shakeCount,Vector3 shakeAmount,float shakePower,float shakeScale,float decay,float speed)
	{
		// Reset the start time
		m_startTime=Time.time;
		// Saved only when idle, so restarting mid-shake still returns to the original rest
		// position.
		if(m_shaking==false)
		{
			// Save the start position
			m_startPosition=BUtil.Clone(m_target.transform.localPosition);
		}
		
		// Update the values
		m_shakeAmountInternal=shakeAmount;
		m_shakeCountInternal=shakeCount;
		m_shakePowerInternal=shakePower;
		// With the multiply flag set, the passed shakeScale is ignored and Time.timeScale is used.
		m_shakeScaleInternal=m_shakeScaleMultiplyByTimeScale?Time.timeScale:shakeScale;
		m_decayInternal=decay;
		m_speedInternal=speed;
		
		// Update the seed value
		m_seed=new Vector3(_seed_mod(seed.x),_seed_mod(seed.y),_seed_mod(seed.z));
		
		// Set the flag
		m_shaking=true;
	}

	public bool IsShaking()
	{
		return m_shaking;
	}
}
