/*
 * A yes/no confirmation window: In opens it and clears the answer, the first Yes or No click fixes
 * it, and callers poll GetResult for 1, -1, or 0 while still unanswered.
 */
using UnityEngine;

public class BattlePauseDlg_Confirm : MonoBehaviour
{
	private int m_result;

	void Start()
	{

	}

	void Update()
	{

	}


	public void In()
	{
		gameObject.SetActive(true);

		gameObject.GetComponentInChildren<BtnOpe>().ReleaseAutoDisable();
		BUtil.PlayTweensInChildren(gameObject, 1);
		SEADMan.Play("sys_window_open");
		// Resetting here lets a reopened window take a fresh answer.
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
