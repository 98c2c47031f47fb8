/*
 * Holds the labels and tweens of a single-play premium gacha dialog; SetTextData fills the labels
 * from message dialog text data, and OnDestroy clears every reference.
 */
using UnityEngine;

public class window_premiumgacha1play_title : MonoBehaviour {
	
	public UILabel		m_title;
	public UILabel		m_text;
	public UILabel		m_needstonenumber;
	public UILabel		m_stonenumber;
	public UILabel		m_buttonYesStr;
	public UILabel		m_buttonNoStr;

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
		m_text = null;
		m_needstonenumber = null;
		m_stonenumber = null;
		m_buttonYesStr = null;
		m_buttonNoStr = null;

		m_rootTween = null;
		m_dialogTween = null;
	}

	/// <summary>
	/// Copies title and message; m_button1 goes to the No label and m_button2 to the Yes label, and
	/// the two stone labels are emptied.
	/// </summary>
	public void SetTextData(MsgDlgCore.TextData data)
	{
		m_title.text = data.m_title;
		m_text.text = data.m_message;
		m_needstonenumber.text = string.Empty; // 使用しない
		m_stonenumber.text = string.Empty; // 使用しない
		m_buttonNoStr.text = data.m_button1;
		m_buttonYesStr.text = data.m_button2;
	}
}
