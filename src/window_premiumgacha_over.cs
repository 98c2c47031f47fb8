/*
 * Holds the label and tween references of a premium gacha dialog about card counts as inspector
 * fields; OnDestroy only clears them.
 */
using UnityEngine;

public class window_premiumgacha_over : MonoBehaviour {

	public UILabel		m_title;
	public UILabel		m_maxcardnumber;
	public UILabel		m_overcardnumber;
	public UILabel		m_presentcardnumber;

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
		m_maxcardnumber = null;
		m_overcardnumber = null;
		m_presentcardnumber = null;

		m_rootTween = null;
		m_dialogTween = null;
	}
}
