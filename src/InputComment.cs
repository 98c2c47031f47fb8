/*
 * Forwards the status and text reported by a window_inputcomment dialog to the static act
 * callback, then destroys this object; without a callback the report is ignored.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class InputComment : MonoBehaviour
{
	public window_inputcomment	m_dlg;

	private static	System.Action<int, string>	m_act = null;
	public static System.Action<int, string> act {
		get { return m_act;}
		set { m_act = value;}
	}

	void OnDestroy()
	{
		m_dlg = null;
		m_act = null;
	}
	
	void Start()
	{
		m_dlg.act = (status, result) => {
			if ( m_act != null ) {
				m_act(status, result);
				UnityEngine.Object.Destroy(this.gameObject);
			}
		};
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
