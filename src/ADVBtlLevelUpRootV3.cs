using UnityEngine;

/// <summary>
/// The level-up notice over one experience panel of the battle result. Disp(true) shows it (group
/// 1) and it hides itself (group 3) after a short hold; isExec stays true until it is hidden again.
/// </summary>
public class ADVBtlLevelUpRootV3 : MonoBehaviour {
	public TweenCtrl m_base;
	public float m_holdTime = 1.0f;

	[HideInInspector]
	public bool isExec;

	private float tc;

	void OnDestroy() {
		m_base = null;
	}

	void Awake() {
		isExec = false;
		gameObject.SetActive(false);
	}

	public void Disp(bool on) {
		if (on) {
			isExec = true;
			tc = 0;
			gameObject.SetActive(true);
			m_base.Play(1);
		} else if (m_base.curGN != 0) {
			m_base.Play(3);
		}
	}

	void Update() {
		if (m_base.IsExec()) {
			return;
		}
		if (m_base.curGN == 1) {
			// Shown: held for m_holdTime, then hidden.
			tc += Time.deltaTime;
			if (tc >= m_holdTime) {
				Disp(false);
			}
		} else if (m_base.curGN == 3) {
			m_base.Play(0);
			isExec = false;
			gameObject.SetActive(false);
		}
	}
}
