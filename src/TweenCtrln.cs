using UnityEngine;

/// <summary>
/// TweenCtrl that works with the TWCSoundCtrln / TWCSoundCtrlIDsn pair instead of TWCSoundCtrl /
/// TWCSoundCtrlIDs. Playing and ending groups are the same.
/// </summary>
public class TweenCtrln : TweenCtrl
{
	private TWCSoundCtrln m_sndn;

	protected override void LinkSound()
	{
		m_sndn = GetComponent<TWCSoundCtrln>();
		if (m_sndn != null) {
			m_sndn.twc = this;
		}
		TWCSoundCtrlIDsn ids = GetComponent<TWCSoundCtrlIDsn>();
		if (ids != null) {
			ids.twc = this;
		}
	}

	protected override void PlaySound(int gn)
	{
		if (m_sndn != null) {
			m_sndn.PlaySound(gn);
		}
	}
}
