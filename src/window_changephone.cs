/*
 * Forwards this window's button presses by SendMessage to EventTerget: code generation asks it to
 * open a registration URL, and the two return buttons request a close, each under its own message
 * name. Nothing is sent when no target is set.
 */
using UnityEngine;

public class window_changephone : MonoBehaviour
{
	private	GameObject	m_EventTerget;
	public	GameObject	EventTerget {
		get { return m_EventTerget;}
		set { m_EventTerget = value;}
	}

	void OnDestroy()
	{
		m_EventTerget = null;
	}

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	public	void	OnClickCodeGen()
	{
		if ( m_EventTerget != null ){
			m_EventTerget.SendMessage("OnClickOpenURL", this.gameObject);
		}
	}

	public	void	OnClickReturn()
	{
		if ( m_EventTerget != null ){
			m_EventTerget.SendMessage("OnClickCloseDialg", this.gameObject);
		}
	}	

	public	void	OnClickReturn2()
	{
		if ( m_EventTerget != null ){
			m_EventTerget.SendMessage("OnClickCloseDialg2", this.gameObject);
		}
	}
}
