/*
 * Shows wave progress as "current/max" and slides in and out using its own TweenCtrl.
 */
using UnityEngine;

/// <summary>
/// ウエーブ経過UI
/// </summary>
public class WaveProgressUI : MonoBehaviour
{
	//ウエーブUI
	public	UILabel		m_progressLabel;
	//最大表示
	int m_max;
	
	TweenCtrl	m_inout;
	
	void OnDestroy()
	{
		m_progressLabel = null;
		m_inout = null;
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
	
	//--------
	public void Init(int current, int max)
	{
		// Init must run before In or Out use the tween; without it, Out simply deactivates the
		// object.
		m_inout = GetComponent<TweenCtrl>();
		m_inout.Init();
			
		m_max = max;
		
		SetText(current);
	}
	
	public void In()
	{
		this.gameObject.SetActive(true);
		
		if(m_inout != null)
		{
			m_inout.Play(TweenCtrl.Step.IN);
		}
	}
	
	public void Out()
	{
		if(m_inout != null)
		{
			m_inout.Play(TweenCtrl.Step.OUT);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	public void Set(int v)
	{
		SetText(v);
	}
	
	//----
	void SetText(int v)
	{
		// For example, v = 3 with m_max = 5 shows "3/5".
		string text =  v.ToString() + "/" + m_max;
		m_progressLabel.text = text;
	}
	
}
