using UnityEngine;

/// <summary>
/// A banner that plays every tween under it once: In starts them, IsPlaying is true until they
/// have all finished.
/// </summary>
public class SimpleTelop : MonoBehaviour
{
	private UITweener[] m_tweens;

	void OnDestroy()
	{
		m_tweens = null;
	}

	public void In()
	{
		m_tweens = GetComponentsInChildren<UITweener>(true);
		foreach (UITweener tw in m_tweens) {
			tw.PlayForward();
			tw.ResetToBeginning();
		}
	}

	/// <summary>
	/// Looping tweens and tweens on inactive objects are not waited for.
	/// </summary>
	public bool IsPlaying()
	{
		if (m_tweens == null) {
			return false;
		}
		foreach (UITweener tw in m_tweens) {
			if (tw != null && tw.enabled && tw.style == UITweener.Style.Once && tw.gameObject.activeInHierarchy) {
				return true;
			}
		}
		return false;
	}
}
