using UnityEngine;

/// <summary>
/// Only holds a topbar reference and releases it when destroyed.
/// </summary>
public class frined_remove : MonoBehaviour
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
