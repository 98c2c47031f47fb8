/*
 * Holds the label and tween references of a ten-play premium gacha dialog as inspector fields;
 * nothing here fills them, and OnDestroy only clears them.
 */
using UnityEngine;

public class window_premiumgacha10play_title : MonoBehaviour {

	public UILabel		m_title;
	public UILabel		m_gachamaxtime;
	public UILabel		m_gachatimenumber;
	public UILabel		m_needstonenumber;
	public UILabel		m_stonenumber;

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
		m_gachamaxtime = null;
		m_gachatimenumber = null;
		m_needstonenumber = null;
		m_stonenumber = null;

		m_rootTween = null;
		m_dialogTween = null;
	}
}
