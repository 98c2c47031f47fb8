using UnityEngine;

public class button_item : MonoBehaviour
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

	/// <summary>
	/// Sends the press to the target's OnPressItem, giving this GameObject, whose name picks the
	/// action.
	/// </summary>
	public void OnClick()
	{
		if ( m_EventTerget != null )
		{
			m_EventTerget.SendMessage("OnPressItem", this.gameObject);
		}
	}
}
