/*
 * Displays a time given in seconds as minute, second and hundredths labels, and turns on an alert
 * when ten seconds or less remain. Show, In and Out control the root object and its tweens.
 */
using UnityEngine;

/// <summary>
/// タイムカウンター
/// </summary>
public class TimeCounter : MonoBehaviour
{
	public GameObject m_root;
	
	
	//分
	public UILabel		m_minuteLabel;
	//秒
	public UILabel		m_secLabel;
	//ミリ秒
	public UILabel		m_msecLabel;
	
	//アラート
	public GameObject		m_alert;
	
	public GameObject		m_statusRoot;

	
	//--------------------------------
	void OnDestroy()
	{
		m_root = null;
		m_minuteLabel = null;
		m_secLabel = null;
		m_msecLabel = null;
		//アラート
		m_alert = null;
		
		m_statusRoot = null;
	}

	// Use this for initialization
	void Awake()
	{

	}
	
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{	
		
	}
	
	//--------------------------------
	/// フェード
	public void Show(bool flg)
	{		
		m_root.SetActive(flg);
	}
	
	public void In()
	{
		BUtil.PlayTween(m_root, (int)TweenCtrl.Step.IN);
	}
	public void Out()
	{
		BUtil.PlayTween(m_root, (int)TweenCtrl.Step.OUT);
	}
	
	public void SetTime(float t)
	{		
		int min;			//分
		float time;			//秒
		int msec;			//ミリ秒
		
		min = (int)(t / 60);
		// Example: t = 75.456 gives min 1, time 15.456, hundredths 46, and the labels read 01, 15,
		// 46.
		time = t - (min*60);
		
		//ミリ秒を出す
		msec = Mathf.RoundToInt((time - Mathf.Floor(time)) * 100);
		//clamp
		msec = Mathf.Clamp(msec, 0, 99);
				
		m_minuteLabel.text = min.ToString("00");
		m_secLabel.text = ((int)time).ToString("00");
		m_msecLabel.text = msec.ToString("00");


		//残り10秒
		if( t <= 10.0f && !m_alert.activeSelf )
		{
			// The activeSelf check makes the alert tween start only once instead of every time
			// SetTime is called.
			m_alert.SetActive(true);
			BUtil.PlayTween(m_alert, (int)TweenCtrl.Step.EXEC);
		}
	}

	public void Alert(bool flg)
	{
		if(m_alert.activeSelf == false)
		{
			m_alert.SetActive(true);
		}
	}

}
