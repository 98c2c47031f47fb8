/*
 * Lists relay stages and tracks which one is chosen. In and Out run tweens and set a mode, and
 * while idle, Update polls each BattleRelaySelect's isPress flag to move the choice and the check
 * marks.
 */
using UnityEngine;

public class BattleRelayStage : MonoBehaviour
{
	public GameObject[] m_select;

	private int m_mode;
	/// <summary>
	/// Stays 0 until a button is pressed, so the first stage counts as chosen by default.
	/// </summary>
	private int m_selected;
	public int selected
	{
		get { return m_selected; }
	}

	private TweenCtrl[] m_tweens;

	void Awake()
	{
		m_mode = 0;
		m_selected = 0;
	}

	void Start()
	{
		m_tweens = gameObject.GetComponentsInChildren<TweenCtrl>();
	}

	void Update()
	{
		if (m_mode != 0) {

			if (IsPlaying() == false) {
				if (m_mode == 1) {
					m_mode = 0;
				}
				else if (m_mode == 2) {
					m_mode = 0;
					Destroy(gameObject);
				}
			}

			// No button is polled while a tween plays; isPress stays raised, so a press made then
			// is handled once it ends.
			return;
		}

		// ステージごとのセレクトボタンをチェック
		for (int i = 0; i < m_select.Length; i++) {
			GameObject obj = m_select[i];
			BattleRelaySelect ctrl = obj.GetComponentInChildren<BattleRelaySelect>();
			// If several flags are set in one frame, the loop visits them all and the highest
			// index ends up selected.
			if ((ctrl != null)
				&& (ctrl.isPress == true))
			{
				//　選択されたステージを
				m_selected = i;

				ctrl.isPress = false;

				// ステージのチェックをON
				ctrl.m_check.SetActive(true);


				for (int j = 0; j < m_select.Length; j++) {
					if (j == i) {
						continue;
					}

					GameObject obj2 = m_select[j];
					BattleRelaySelect ctrl2 = obj2.GetComponentInChildren<BattleRelaySelect>();
					if (ctrl2 != null) {
						ctrl2.m_check.SetActive(false);
					}
				}
			}
		}

	}

	public void In()
	{
		m_mode = 1;
		gameObject.SetActive(true);
		BUtil.PlayTweensInChildren(gameObject, 1);
	}

	public void Out()
	{
		m_mode = 2;
		BUtil.PlayTweensInChildren(gameObject, 3);
	}

	public bool IsPlaying()
	{
		if (m_tweens != null) {

			foreach (TweenCtrl tw in m_tweens) {
				if (tw.IsExec() == true) {
					return true;
				}
			}
		}

		return false;
	}
}
