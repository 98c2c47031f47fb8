using UnityEngine;

/// <summary>
/// Holds two count labels and releases them when it is destroyed.
/// </summary>
public class friend_topbar1 : MonoBehaviour
{
	public UILabel m_count;
	public UILabel m_max;

	private void OnDestroy()
	{
		m_count = null;
		m_max = null;
	}

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}
}
