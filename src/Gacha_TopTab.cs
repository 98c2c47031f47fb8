using UnityEngine;

/// <summary>
/// Tab button that forwards its press to m_target as OnClickTab2, passing this tab's object.
/// </summary>
public class Gacha_TopTab : MonoBehaviour {

	public GameObject	m_target;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void OnDestroy()
	{
		m_target = null;
	}

	/// <summary>
	/// Does nothing when no target is set.
	/// </summary>
	public void OnPressTab()
	{
		if(m_target != null){
			m_target.SendMessage("OnClickTab2",gameObject);
		}
	}
}
