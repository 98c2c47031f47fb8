using UnityEngine;

/// <summary>
/// Holds the labels and tweens of the not-enough-points dialog. OnDestroy only drops the
/// references.
/// </summary>
public class window_pointless_title : MonoBehaviour {
	
	public UILabel		m_title;
	public UILabel		m_pointnumber;
	
	public TweenCtrl	m_rootTween;
	public TweenCtrl	m_dialogTween;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void OnDestroy()
	{
		m_title = null;
		m_pointnumber = null;

		m_rootTween = null;
		m_dialogTween = null;
	}
}
