/*
 * Swaps a UIButton's default, hover and pressed colors for configurable disabled colors and back
 * again, restoring the originals captured when Init ran.
 */
using UnityEngine;

public class UIButtonDisabledColor : UIWidgetDisabledColor {
	public Color m_disabledDefaultColor = Color.white;
	public Color m_disabledHoverColor = Color.white;
	public Color m_disabledPressedColor = Color.white;
	
	private UIButton m_b;
	private Color m_originalDefaultColor;
	private Color m_originalHoverColor;
	private Color m_originalPressedColor;

	void Awake() {
		Init();
	}
	
	public override void OnDestroy() {
		m_b = null;
		base.OnDestroy();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Runs from Awake, and SetDisabledColor and ResetColor rely on m_b and the colors saved here;
	/// calling Init again while the disabled colors are applied would record those as the
	/// originals.
	/// </summary>
	public override void Init() {
		base.Init();
		m_b = gameObject.GetComponent<UIButton>();
		m_originalDefaultColor = m_b.defaultColor;
		m_originalHoverColor = m_b.hover;
		m_originalPressedColor = m_b.pressed;
	}

	public override void SetDisabledColor() {
		m_b.defaultColor = m_disabledDefaultColor;
		m_b.hover = m_disabledHoverColor;
		m_b.pressed = m_disabledPressedColor;
		m_b.UpdateColor(true, true);
	}

	public override void ResetColor() {
		m_b.defaultColor = m_originalDefaultColor;
		m_b.hover = m_originalHoverColor;
		m_b.pressed = m_originalPressedColor;
		m_b.UpdateColor(true, true);
	}
}
