using UnityEngine;

/// <summary>
/// Count labels filled by FriendSearch; they are released when it is destroyed.
/// </summary>
public class friend_topbar2 : MonoBehaviour
{
	public UILabel m_count1;
	public UILabel m_count2;

	private void OnDestroy()
	{
		m_count1 = null;
		m_count2 = null;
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
