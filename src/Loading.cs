/*
 * Shows or hides the assigned loading object, and does nothing when none is assigned.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
	public GameObject	m_Loading;

	void Start()
	{
	}

	void Update()
	{
	}

	public void LoadingOff()
	{
		if (m_Loading != null)
		{
			m_Loading.SetActive(false);
		}
	}

	public void LoadingOn()
	{
		if (m_Loading != null)
		{
			m_Loading.SetActive(true);
		}
	}

}
