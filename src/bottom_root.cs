/*
 * Forwards a press to the event target by sending "OnclickUpperLowerRanking" with this GameObject
 * as the argument. Nothing happens if no target has been assigned.
 */
using UnityEngine;

public class bottom_root : MonoBehaviour
{
	public UILabel m_text;

	private GameObject m_EventTerget;

	public bottom_root()
	{
	}

	private void OnDestroy()
	{
		this.m_text = null;
		this.m_EventTerget = null;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public GameObject EventTerget
	{
		get
		{
			return this.m_EventTerget;
		}
		set
		{
			this.m_EventTerget = value;
		}
	}

	public void OnPressItem()
	{
		if (this.m_EventTerget != null)
		{
			this.m_EventTerget.SendMessage("OnclickUpperLowerRanking", base.gameObject);
		}
	}
}
