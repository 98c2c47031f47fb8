/*
 * Forwards only the press event of list items to the event target through SendMessage; the other
 * item events are accepted and ignored.
 */
using UnityEngine;

using Boomlagoon.JSON;

public class storyline : MonoBehaviour
{
	public GameObject	m_Lgo;
	public GameObject	m_Rgo;

	private GameObject m_EventTerget = null;

	void OnDestroy()
	{
		m_Lgo = null;
		m_Rgo = null;
	}

	void Start ()
	{}

	void Update ()
	{}

	public GameObject EventTerget{
		set{
			m_EventTerget = value;
		}
		get{
			return m_EventTerget;
		}
	}

	void OnPrePressItem(GameObject go)
	{}
	void OnPressItem(GameObject go)
	{
		// Without a target, the press is dropped.
		if(m_EventTerget != null){
			m_EventTerget.SendMessage("OnPressItem", go);
		}
	}
	void OnReleaseItem(GameObject go)
	{}
	void OnLongPressItem(GameObject go)
	{}
	void OnLongReleaseItem(GameObject go)
	{}
	void OnDragPressItem(GameObject go)
	{
	}
}
