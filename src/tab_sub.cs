/*
 * Switches a tab between its on and off look by setting the background sprite one depth above or
 * below the frame and enabling or disabling the frame. A click sends OnClickTab with the tab's
 * GameObject to m_Target, if one is set.
 */
using UnityEngine;

public class tab_sub : MonoBehaviour {
	public UISprite		m_frame;
	public GameObject	m_Background;
	public UILabel		m_Label;
	public GameObject	m_Target;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void OnDestroy()
	{
		m_frame = null;
		m_Background = null;
		m_Label = null;
		m_Target = null;
	}
	
	
	public void SetOff()
	{
		UISprite back = m_Background.GetComponent<UISprite>();
		back.depth = m_frame.depth - 1;	

		m_frame.enabled = false;
	}

	public void SetOn()
	{
		UISprite back = m_Background.GetComponent<UISprite>();
		back.depth = m_frame.depth + 1;	
		
		m_frame.enabled = true;
	}

	public void OnClickTab()
	{
		if(m_Target != null){
			m_Target.SendMessage("OnClickTab",gameObject);
		}
	}
}
