/*
 * Relays the completion of a window_changename dialog to the static act callback and then destroys
 * this object; with no callback set, nothing happens.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class Changename : MonoBehaviour
{
	public window_changename	m_dlg;

	private static	System.Action	m_act = null;
	public static System.Action act {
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
		m_dlg.act = () => {
			if ( m_act != null ) {
				m_act();
				UnityEngine.Object.Destroy(this.gameObject);
			}
		};

	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
