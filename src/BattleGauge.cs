using UnityEngine;

/// <summary>
/// Base of the battle's bar gauges (HP, SP, active time, raid HP, the heart and the quest
/// progress). The bar shows a value out of m_max: Set moves the shown value towards the new one
/// frame by frame, Init places it at once. Several gauges on one object are told apart by m_alias.
/// </summary>
public class BattleGauge : MonoBehaviour
{
	public string m_alias;			// e.g. "time", "sp_gauge_r", "sp_gauge_l"
	public UISprite m_gauge;		// the fill of the bar
	public UISprite m_back;			// the back of the bar
	public GameObject m_effect;		// turned on and off by ShowEffect

	protected int m_max = 1;
	protected int m_cycle = 1;		// times the bar fills up over m_max
	protected float m_now;			// value on screen
	protected int m_to;				// value the bar moves to
	protected int m_speedScale = 1;	// bars per second the shown value moves
	protected float m_dispMin;		// least fill shown while the value is above zero

	protected virtual void OnDestroy()
	{
		m_gauge = null;
		m_back = null;
		m_effect = null;
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		UpdateFill();
	}

	protected virtual void Update()
	{
		if (m_now != m_to) {
			float step = (float)m_max * m_speedScale * Time.deltaTime;
			if (m_now < m_to) {
				m_now = (m_now + step < m_to) ? m_now + step : m_to;
			}
			else {
				m_now = (m_now - step > m_to) ? m_now - step : m_to;
			}
		}
		UpdateFill();
	}

	/// <summary>
	/// Sets the value and the maximum at once, without moving.
	/// </summary>
	public virtual void Init(int val, int max, int cycle = 1)
	{
		m_max = (max > 0) ? max : 1;
		m_cycle = (cycle > 0) ? cycle : 1;
		m_now = val;
		m_to = val;
		UpdateFill();
	}

	/// <summary>
	/// Moves from the value from to the value to; returns the change (negative for a drop, 0 for none).
	/// </summary>
	public virtual int Set(int from, int to)
	{
		m_now = from;
		m_to = to;
		return to - from;
	}

	/// <summary>
	/// Moves from the value on screen to v; returns the change.
	/// </summary>
	public virtual int Set(int v)
	{
		return Set(GetFrom(), v);
	}

	/// <summary>
	/// The value on screen, which reaches the set value after the move.
	/// </summary>
	public int GetFrom()
	{
		return Mathf.RoundToInt(m_now);
	}

	public int GetMax()
	{
		return m_max;
	}

	public void SetDispMin(float min)
	{
		m_dispMin = min;
	}

	public void SetSpeedScale(int scale)
	{
		m_speedScale = scale;
	}

	public void SetGaugeColor(Color color)
	{
		m_gauge.color = color;
	}

	public virtual void Show(bool show)
	{
		gameObject.SetActive(show);
	}

	public void ShowEffect(bool on)
	{
		if (m_effect != null) {
			m_effect.SetActive(on);
		}
	}

	// With cycle 2 and max 200 the bar is full at 100 and at 200, and half full at 150.
	protected void UpdateFill()
	{
		if (m_gauge == null) {
			return;
		}
		float fill = m_now * m_cycle / m_max;
		if (fill > 1f) {
			fill -= Mathf.Ceil(fill) - 1f;
		}
		if (m_now > 0f && fill < m_dispMin) {
			fill = m_dispMin;
		}
		m_gauge.fillAmount = fill;
	}
}
