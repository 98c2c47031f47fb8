using UnityEngine;

/// <summary>
/// Holds a topbar reference only; it is released in OnDestroy.
/// </summary>
public class friend_requestcancel : MonoBehaviour
{
	public friend_topbar2 m_friendTopbar;

	private void OnDestroy()
	{
		m_friendTopbar = null;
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
