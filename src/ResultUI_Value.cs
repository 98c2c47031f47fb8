/*
 * Animates a result-screen number label counting from a start value to an end value. SetCount
 * stores the range and a per-frame step and shows the start value, but sets the current value to
 * the end so Update stays idle. StartCount, which On calls after showing the object and playing
 * its tweens, rewinds to the start and adds a 0.4 s delay. Update then steps toward the end each
 * frame and writes the label. EndCount jumps straight to the end, and callers poll IsCountFinish.
 */
using UnityEngine;
using UnityEngine.UI;

// UIバトルリザルトの数値クラス
public class ResultUI_Value : MonoBehaviour
{
	// 数値が動く
	int m_current;

	// 開始値
	int m_start;
	// 終了値
	int m_end;
	// 一度に増える値
	int m_spd;
	float m_startWait;

	// ミッション数表示用ラベル
	UILabel m_countLabel;

	// 数え上げ再生キューID
	string m_countSePlayId = string.Empty;

	void OnDestroy()
	{
		m_countLabel = null;
	}

	// Use this for initialization
	void Awake()
	{
		// Only the first child label named "Label_count" is used. If none is found, SetText
		// silently does nothing.
		UILabel[] list = gameObject.GetComponentsInChildren<UILabel>();
		if (list != null)
		{
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i].gameObject.name == "Label_count")
				{
					m_countLabel = list[i];
					break;
				}
			}
		}
	}

	// Use this for initialization
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		if (m_current != m_end)
		{
			// ちょっと待つ
			if (m_startWait > 0f)
			{
				m_startWait -= Time.deltaTime;
			}
			else
			{

				// A step of at least 1 keeps the counter moving even if SetCount was never called
				// and m_spd is still 0.
				int spd = m_spd > 0 ? m_spd : 1;
				// This branch counts down when end is below start. The clamp stops overshoot in
				// both directions.
				if (m_current > m_end)
				{
					m_current -= spd;
					if (m_current <= m_end)
					{
						m_current = m_end;
					}
				}
				else
				{
					m_current += spd;
					if (m_current >= m_end)
					{
						m_current = m_end;
					}
				}

				if (m_current == m_end)
				{
					if (!string.IsNullOrEmpty(m_countSePlayId))
					{
						SEADMan.Stop(m_countSePlayId);
						m_countSePlayId = string.Empty;
					}
				}

				SetText(m_current.ToString());
			}
		}
	}

	void SetText(string str)
	{
		if (m_countLabel == null)
		{
			return;
		}

		m_countLabel.text = str;
	}

	public void SetCount(int start, int end)
	{
		m_start = start;
		m_end = end;
		// With current already equal to end, Update does nothing until StartCount rewinds it.
		m_current = m_end;

		// The step aims to finish in about a third of a second at the current frame rate. For
		// example, 0→600 at deltaTime 1/60 gives 600×0.0167×3 = 30 per frame, which takes 20
		// frames.
		int spd = (int)(Mathf.Abs(end - start) * Time.deltaTime * 3f);
		if (spd == 0)
		{
			spd = 1;
		}
		m_spd = spd;

		SetText(m_start.ToString());
	}

	public void Disp(bool flg)
	{
		gameObject.SetActive(flg);
	}

	public void StartCount()
	{
		m_current = m_start;
		m_startWait = 0.4f;
	}

	public void EndCount()
	{
		SetCount(m_end, m_end);
		m_startWait = 0f;
	}

	public void On(int tweenGroup = 1)
	{
		Disp(true);

		BUtil.PlayTweensInChildren(gameObject, tweenGroup);

		StartCount();
	}

	public bool IsCountFinish()
	{
		return (m_current == m_end);
	}
}
