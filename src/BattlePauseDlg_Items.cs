/*
 * Shows item counts in a pause window and asks a yes/no question. In opens the window and resets
 * the answer, Yes stores 1, No stores -1, and GetResult returns 0 until one of them is clicked.
 */
using UnityEngine;

public class BattlePauseDlg_Items : MonoBehaviour
{
	public GameObject m_numCardN;
	public GameObject m_numCardR;
	public GameObject m_numCardSR;
	public GameObject m_numCardUR;
	public GameObject m_numPresent;
	public GameObject m_numRelicN;
	public GameObject m_numRelicR;
	public GameObject m_numRelicSR;

	private int m_result;

	void OnDestroy()
	{
		m_numCardN		= null;
		m_numCardR		= null;
		m_numCardSR		= null;
		m_numCardUR		= null;
		m_numPresent	= null;
		m_numRelicN		= null;
		m_numRelicR		= null;
		m_numRelicSR	= null;
	}

	void Start()
	{

	}

	void Update()
	{

	}

	/// <summary>
	/// Each count goes to its own label object through _NumSetLabel, so a missing object skips just
	/// that count.
	/// </summary>
	public void Init(
		int						cardN,
		int						cardR,
		int						cardSR,
		int						cardUR,
		int						present,
		int						rainbow,
		int						relicN,
		int						relicR,
		int						relicSR
		)
	{
		_NumSetLabel(m_numCardN,		cardN);
		_NumSetLabel(m_numCardR,		cardR);
		_NumSetLabel(m_numCardSR,		cardSR);
		_NumSetLabel(m_numCardUR,		cardUR);
		_NumSetLabel(m_numPresent,		present);
		_NumSetLabel(m_numRelicN,		relicN);
		_NumSetLabel(m_numRelicR,		relicR);
		_NumSetLabel(m_numRelicSR,		relicSR);
	}

	/// <summary>
	/// A negative count hides the whole object, while zero or more shows it and writes the number,
	/// e.g. 3 becomes "3"; a missing UILabel leaves the object shown with its old text.
	/// </summary>
	private void _NumSetLabel(GameObject go, int n)
	{
		if (go == null) {
			return;
		}

		if (n < 0) {
			// 所持数が見掛け0のアイテムは表示しない
			go.SetActive(false);
			return;
		}
		go.SetActive(true);

		UILabel l	= go.GetComponentInChildren<UILabel>();
		if (l == null) {
			return;
		}
		l.text		= n.ToString();
	}

	public void In()
	{
		gameObject.SetActive(true);

		gameObject.GetComponentInChildren<BtnOpe>().ReleaseAutoDisable();
		BUtil.PlayTweensInChildren(gameObject, 1);
		SEADMan.Play("sys_window_open");
		m_result = 0;
	}

	public void Out()
	{
		BUtil.PlayTweensInChildren(gameObject, 3);
		SEADMan.Play("sys_window_close");
	}

	public void OnClickYes()
	{
		if (m_result == 0) {
			m_result = 1;
		}
	}

	public void OnClickNo()
	{
		if (m_result == 0) {
			m_result = -1;
		}
	}

	public int GetResult()
	{
		return m_result;
	}
}
