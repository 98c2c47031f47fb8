using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the NGUI tweens on this object and its children by tween group. Playing a group stops the
/// tweens of the other groups and starts the group's own from the beginning; the group ends when
/// its tweens have finished. Children that hold a TweenCtrl of their own are left to it.
/// Group numbers by custom: 0 reset, 1 in, 2 shown (after in), 3 out.
/// </summary>
public class TweenCtrl : MonoBehaviour
{
	public class Mode
	{
		public const int IN = 1;
		public const int OUT = 3;
	}

	public enum State
	{
		In = 1,
		Idle = 2,
		Out = 3,
	}

	public enum Step
	{
		START,
		IN,
		EXEC,
		OUT,
		TERM,
	}

	public enum Type
	{
		OpenDlgBgAlpha = 1,
		CloseDlgBgAlpha = 3,
		OpenDlgWindow = 1,
		CloseDlgWindow = 3,
	}

	/// <summary>
	/// The group played last (read by TWCSoundCtrlIDs, which follows it).
	/// </summary>
	public int curGN;
	/// <summary>
	/// The group asked for by the last Play; it stays after the group has ended.
	/// </summary>
	public int plyGN;

	private List<UITweener> m_tweens;
	private TWCSoundCtrl m_snd;
	private Action m_cb;

	/// <summary>
	/// Hands this controller to the sound controllers on the same object (done on each play, so
	/// ones added later are found).
	/// </summary>
	protected virtual void LinkSound()
	{
		m_snd = GetComponent<TWCSoundCtrl>();
		if (m_snd != null) {
			m_snd.twc = this;
		}
		TWCSoundCtrlIDs ids = GetComponent<TWCSoundCtrlIDs>();
		if (ids != null) {
			ids.twc = this;
		}
	}

	void OnDestroy()
	{
		m_tweens = null;
		m_snd = null;
		m_cb = null;
	}

	void Update()
	{
		// The finish callback of Play(gn, time, cb) runs once, when the group has ended.
		if (m_cb != null && !IsExec()) {
			Action cb = m_cb;
			m_cb = null;
			cb();
		}
	}

	/// <summary>
	/// Gathers the tweens again and stops them all; curGN and plyGN go back to 0.
	/// </summary>
	public void Init()
	{
		Collect();
		foreach (UITweener tw in m_tweens) {
			tw.enabled = false;
		}
		curGN = 0;
		plyGN = 0;
		m_cb = null;
	}

	/// <summary>
	/// Plays group 1, the in group.
	/// </summary>
	public void Play()
	{
		Play(1);
	}

	/// <summary>
	/// true plays the in group (1), false the out group (3).
	/// </summary>
	public void Play(bool on)
	{
		Play(on ? 1 : 3);
	}

	public void Play(State st)
	{
		Play((int)st);
	}

	public void Play(Step st)
	{
		Play((int)st);
	}

	public void Play(int gn)
	{
		PlayGroup(gn);
	}

	public void Play(int gn, Action cb)
	{
		PlayGroup(gn);
		m_cb = cb;
	}

	/// <summary>
	/// Plays the group with every tween of it lasting time seconds; cb (may be null) runs when it has
	/// ended.
	/// </summary>
	public void Play(int gn, float time, Action cb = null)
	{
		PlayGroup(gn);
		foreach (UITweener tw in m_tweens) {
			if (tw.tweenGroup == gn) {
				tw.duration = time;
			}
		}
		m_cb = cb;
	}

	/// <summary>
	/// The tweens are gathered anew on each play, so children added since count.
	/// </summary>
	public void PlayGroup(int gn)
	{
		Collect();
		LinkSound();
		curGN = gn;
		plyGN = gn;
		m_cb = null;
		foreach (UITweener tw in m_tweens) {
			if (tw == null) {
				continue;
			}
			if (tw.tweenGroup != gn) {
				tw.enabled = false;
				continue;
			}
			tw.PlayForward();
			tw.ResetToBeginning();
		}
		PlaySound(gn);
	}

	/// <summary>
	/// True while a tween of the played group still runs. Looping tweens never end and tweens on
	/// inactive objects do not run, so neither counts.
	/// </summary>
	public bool IsExec()
	{
		if (m_tweens == null) {
			return false;
		}
		foreach (UITweener tw in m_tweens) {
			if (tw == null || tw.tweenGroup != curGN) {
				continue;
			}
			if (tw.enabled && tw.style == UITweener.Style.Once && tw.gameObject.activeInHierarchy) {
				return true;
			}
		}
		return false;
	}

	protected virtual void PlaySound(int gn)
	{
		if (m_snd != null) {
			m_snd.PlaySound(gn);
		}
	}

	private void Collect()
	{
		m_tweens = new List<UITweener>();
		Collect(transform);
	}

	private void Collect(Transform t)
	{
		m_tweens.AddRange(t.GetComponents<UITweener>());
		foreach (Transform c in t) {
			if (c.GetComponent<TweenCtrl>() != null) {
				continue;
			}
			Collect(c);
		}
	}
}
