using UnityEngine;

/// <summary>
/// TweenCtrl2 that works with the TWCSoundCtrln / TWCSoundCtrlIDsn pair instead of TWCSoundCtrl /
/// TWCSoundCtrlIDs. Playing and ending groups are the same.
/// </summary>
public class TweenCtrl2n : TweenCtrl2
{
	private TWCSoundCtrln m_sndn;

	protected override void LinkSound()
	{
		m_sndn = GetComponent<TWCSoundCtrln>();
		if (m_sndn != null) {
			m_sndn.twc2 = this;
		}
		TWCSoundCtrlIDsn ids = GetComponent<TWCSoundCtrlIDsn>();
		if (ids != null) {
			ids.twc2 = this;
		}
	}

	protected override void PlaySound(int gn)
	{
		// A TweenCtrln on the same object already starts the sounds of the group.
		if (m_sndn != null && m_sndn.twc == null) {
			m_sndn.PlaySound(gn);
		}
	}
}
