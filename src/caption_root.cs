/*
 * Holds a front and a back label and only releases their references on destroy.
 */
using UnityEngine;

public class caption_root : MonoBehaviour
{
	public UILabel m_front;

	public UILabel m_back;

	public caption_root()
	{
	}

	private void OnDestroy()
	{
		this.m_front = null;
		this.m_back = null;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
