using UnityEngine;

/// <summary>
/// Turns a button on and off. Two switches (mode 0: the screen's own, mode 1: BtnElem / BtnHolder)
/// must both be on for the button to take taps. With m_autoDisable the button also switches itself
/// off when clicked, so a second tap cannot send the request again, until ReleaseAutoDisable or
/// until the button is shown again (its window opened anew).
/// </summary>
public class BtnOpe : MonoBehaviour
{
	public bool m_autoDisable = false;

	private bool[] m_active = { true, true };
	private bool m_autoDisabled;
	private bool m_clicked;

	protected virtual void Awake()
	{
		_SetActive(IsActive_d());
	}

	protected virtual void OnDestroy()
	{
	}

	void OnEnable()
	{
		if (m_autoDisabled) ReleaseAutoDisable();
	}

	void OnClick()
	{
		if (m_autoDisable && IsActive_d()) {
			m_autoDisabled = true;
			m_clicked = true;
		}
	}

	void LateUpdate()
	{
		// Switched off after the frame's click handlers have all run, so this click still counts.
		if (m_clicked) {
			m_clicked = false;
			_SetActive(IsActive_d());
		}
	}

	public void SetActive(bool fl)
	{
		SetActive(fl, 0);
	}

	public void SetActive(bool fl, int mode)
	{
		m_active[mode] = fl;
		_SetActive(IsActive_d());
	}

	/// <summary>
	/// Shows the button in its normal or its disabled colour; whether it takes taps is SetActive's.
	/// </summary>
	public void SetActiveColor(bool fl)
	{
		_SetActiveColor(fl);
	}

	/// <summary>
	/// Takes back the switch-off of the last click, so the button works again (e.g. after a failed
	/// request).
	/// </summary>
	public void ReleaseAutoDisable()
	{
		m_autoDisabled = false;
		m_clicked = false;
		_SetActive(IsActive_d());
	}

	public bool IsActive_d()
	{
		return m_active[0] && m_active[1] && !m_autoDisabled;
	}

	protected virtual void _SetActive(bool fl)
	{
		Collider col = GetComponent<Collider>();
		if (col != null) {
			col.enabled = fl;
		}
		UIButton btn = GetComponent<UIButton>();
		if (btn != null) {
			btn.enabled = fl;
		}
	}

	protected virtual void _SetActiveColor(bool fl)
	{
		UIButton btn = GetComponent<UIButton>();
		if (btn != null) {
			btn.UpdateColor(fl, true);
		}
	}
}
