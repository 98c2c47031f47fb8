using UnityEngine;

/// <summary>
/// Plays one named sound for this object, the sound counterpart of EffectAttach; objects play the
/// ones in their children through PlayInChildren.
/// </summary>
public class SoundAttach : MonoBehaviour {
	[SerializeField]
	private string m_soundName;
	[SerializeField]
	private int m_playGroup;

	public void Play() {
		if (string.IsNullOrEmpty(m_soundName)) {
			return;
		}
		SEADMan.Play(m_soundName);
	}

	/// <summary>
	/// A negative group plays every component; a group of zero or more plays only those whose
	/// m_playGroup matches.
	/// </summary>
	static public void PlayInChildren(GameObject go, int group = -1) {
		SoundAttach[] snds = go.GetComponentsInChildren<SoundAttach>();
		foreach (SoundAttach s in snds) {
			if (group < 0 || s.m_playGroup == group) {
				s.Play();
			}
		}
	}
}
