// Stand-in for NGUI's UIButtonColor: the colours of a button's target widget (default, hover, pressed, disabled).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	/// <summary>
	/// Never applied here; NGUI tweens the target to these on hover and press.
	/// </summary>
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	bool m_initDone;
	Color m_defaultColor = Color.white;

	public Color defaultColor
	{
		get
		{
			Init();
			return m_defaultColor;
		}
		set
		{
			Init();
			m_defaultColor = value;
		}
	}

	protected UIWidget TargetWidget
	{
		get
		{
			GameObject go = tweenTarget != null ? tweenTarget : gameObject;
			return go.GetComponent<UIWidget>();
		}
	}

	void Init()
	{
		if (m_initDone) return;
		m_initDone = true;
		UIWidget w = TargetWidget;
		if (w != null) m_defaultColor = w.color;
	}
}
