using UnityEngine;

/// <summary>
/// Holds item positions set in the Inspector; there is no logic of its own.
/// </summary>
public class button_group : MonoBehaviour
{
	public	Transform[]	m_itemPostions = null;

	void OnDestroy()
	{
		m_itemPostions = null;
	}

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
