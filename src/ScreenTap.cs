/*
 * Reports a screen tap only after the tap object has been visibly active for 0.3 s. SetActive
 * resets both the delay and the tap flag.
 */
using UnityEngine;

//画面タップクラス
public class ScreenTap : MonoBehaviour
{
	// タップ可視化オブジェクト
	public GameObject m_screenTapObj;
	// 画面タップ
	bool m_screenTap;
	// 画面タップまで待つ時間
	float m_screenTapWaitSec;

	void OnDestroy()
	{
		m_screenTapObj = null;
	}

	void Start()
	{

	}

	void Update()
	{
		// 画面タップ待ち
		if (m_screenTapObj != null && m_screenTapObj.activeInHierarchy && m_screenTapWaitSec > 0f)
		{
			// The delay counts down only while the tap object is active in the hierarchy.
			m_screenTapWaitSec -= Time.deltaTime;
		}
	}

	public void SetActive(bool flg)
	{
		if (m_screenTapObj != null)
		{
			m_screenTapObj.SetActive(flg);
		}

		m_screenTapWaitSec = 0.3f;

		m_screenTap = false;
	}

	public bool IsTap()
	{
		return m_screenTap;
	}

	// OnClickイベント
	public void OnScreenTap()
	{
		// Taps that arrive during the delay are dropped, not queued.
		if (m_screenTapWaitSec > 0f)
		{
			return;
		}
		m_screenTap = true;
	}
}
