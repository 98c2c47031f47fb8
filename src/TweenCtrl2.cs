using UnityEngine;

/// <summary>
/// Plays a group on every TweenCtrl on this object and its children at once; the group ends when
/// all of them have ended. The controllers are gathered on each play (and by GetCtrls).
/// </summary>
public class TweenCtrl2 : MonoBehaviour
{
	/// <summary>
	/// Group numbers under their playing names: reset, play in, stand at the end of in, play out.
	/// </summary>
	public enum Ctrl
	{
		Re = 0,
		Forward = 1,
		ForwardEnd = 2,
		Backward = 3,
	}

	/// <summary>
	/// The group played last (read by TWCSoundCtrlIDs, which follows it).
	/// </summary>
	public int curGN;

	private TweenCtrl[] m_ctrls;
	private TWCSoundCtrl m_snd;

	void OnDestroy()
	{
		m_ctrls = null;
		m_snd = null;
	}

	/// <summary>
	/// Gathers the TweenCtrls on this object and its children.
	/// </summary>
	public void GetCtrls()
	{
		m_ctrls = GetComponentsInChildren<TweenCtrl>(true);
	}

	public void Play(int gn)
	{
		GetCtrls();
		LinkSound();
		curGN = gn;
		foreach (TweenCtrl c in m_ctrls) {
			if (c != null) {
				c.PlayGroup(gn);
			}
		}
		PlaySound(gn);
	}

	public void PlayGroup(int gn)
	{
		Play(gn);
	}

	public bool IsExec()
	{
		if (m_ctrls == null) {
			return false;
		}
		foreach (TweenCtrl c in m_ctrls) {
			if (c != null && c.IsExec()) {
				return true;
			}
		}
		return false;
	}

	protected virtual void LinkSound()
	{
		m_snd = GetComponent<TWCSoundCtrl>();
		if (m_snd != null) {
			m_snd.twc2 = this;
		}
		TWCSoundCtrlIDs ids = GetComponent<TWCSoundCtrlIDs>();
		if (ids != null) {
			ids.twc2 = this;
		}
	}

	protected virtual void PlaySound(int gn)
	{
		// A TweenCtrl on the same object already starts the sounds of the group.
		if (m_snd != null && m_snd.twc == null) {
			m_snd.PlaySound(gn);
		}
	}
}
