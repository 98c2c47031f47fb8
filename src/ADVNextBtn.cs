/*
 * Arms a clickable button with a one-shot callback. On stores the action, plays the show tweens
 * when bDisp is set, and enables the collider. Off plays the hide tweens, disables the collider
 * and drops the action.
 */
using System;
using UnityEngine;
[Serializable]
public class ADVNextBtn : MonoBehaviour
{
	[HideInInspector]
	public bool bDisp = true;
	public Collider hit;
	public TweenCtrl ctrl0;
	public TweenCtrl ctrl1;
	private Action<UnityEngine.Object> act;
	private void OnDestroy()
	{
		this.act = null;
		this.hit = null;
		this.ctrl0 = null;
		this.ctrl1 = null;
	}
	public void On(Action<UnityEngine.Object> _act)
	{
		this.act = _act;
		if (this.bDisp)
		{
			if (this.ctrl0 != null)
			{
				this.ctrl0.gameObject.SetActive(true);
				this.ctrl0.Play(1);
			}
			if (this.ctrl1 != null)
			{
				this.ctrl1.gameObject.SetActive(true);
				this.ctrl1.Play(2);
			}
		}
		this.hit.enabled = true;
	}
	public void Off()
	{
		if (this.bDisp)
		{
			if (this.ctrl0 != null)
			{
				this.ctrl0.Play(3);
			}
			if (this.ctrl1 != null)
			{
				this.ctrl1.Play(0);
			}
		}
		this.hit.enabled = false;
		this.act = null;
	}
	public void CBNxtBtn()
	{
		// Only a left-button release triggers it.
		if (!Input.GetMouseButtonUp(0))
		{
			return;
		}
		if (this.act != null)
		{
			// The action is cleared before being called, so it fires at most once per On, even if
			// it calls On again.
			Action<UnityEngine.Object> action = this.act;
			this.act = null;
			action(base.gameObject);
		}
	}
	public void Click()
	{
		if (this.act != null)
		{
			Action<UnityEngine.Object> action = this.act;
			this.act = null;
			action(base.gameObject);
		}
	}
}
