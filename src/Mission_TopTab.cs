using UnityEngine;

/// <summary>
/// Tab button that forwards its press to m_target, passing its own GameObject so the receiver can
/// tell which tab was pressed.
/// </summary>
public class Mission_TopTab : MonoBehaviour
{
	public GameObject m_target = null;
	
	void OnDestroy()
	{
		m_target = null;
	}
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnPressTab()
	{
		if( m_target != null )
		{
			m_target.SendMessage("OnPressTab",this.gameObject);
		}
	}
}
