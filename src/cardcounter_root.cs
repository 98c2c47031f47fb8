using UnityEngine;

/// <summary>
/// Holds the label that displays the card count.
/// </summary>
public class cardcounter_root : MonoBehaviour
{
	public UILabel	m_card;

	void OnDestroy()
	{
		m_card = null;
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}
}
