/*
 * A stage choice button: Awake blanks its labels and hides its check mark, set_select_status fills
 * them, and OnClick raises isPress for the stage list to read and clear.
 */
using UnityEngine;

public class BattleRelaySelect : MonoBehaviour
{
	public UILabel m_stage;
	public UILabel m_bp;
	public GameObject m_check;
	private bool m_isPress;
	public bool isPress
	{
		get { return m_isPress; }
		set { m_isPress = value; }
	}

	void Awake()
	{
		m_isPress = false;

		if (m_stage != null) {
			m_stage.text = string.Empty;
		}

		if (m_bp != null) {
			m_bp.text = string.Empty;
		}

		if (m_check != null) {
			m_check.SetActive(false);
		}

	}

	public void set_select_status(
		string		stage,
		int			bp,
		bool		active
	)
	{
		if (m_stage) {
			m_stage.text = stage;
		}

		if (m_bp != null) {
			m_bp.text = bp.ToString();
		}

		if (m_check != null) {
			m_check.SetActive(active);
		}
	}

	// Delegates
	public void OnClick()
	{
		isPress = true;
	}
}
