using UnityEngine;

/// <summary>
/// Swaps the widget's colour for m_disabledColor, and restores the one captured at Init.
/// </summary>
public class UIWidgetDisabledColor : MonoBehaviour
{
	public Color m_disabledColor = Color.gray;

	private UIWidget m_w;
	private Color m_originalColor;

	void Awake()
	{
		Init();
	}

	public virtual void OnDestroy()
	{
		m_w = null;
	}

	public virtual void Init()
	{
		m_w = gameObject.GetComponent<UIWidget>();
		if (m_w != null) {
			m_originalColor = m_w.color;
		}
	}

	public virtual void SetDisabledColor()
	{
		if (m_w != null) {
			m_w.color = m_disabledColor;
		}
	}

	public virtual void ResetColor()
	{
		if (m_w != null) {
			m_w.color = m_originalColor;
		}
	}
}
