using UnityEngine;

/// <summary>
/// One button of the shortcut menu. Every press is reported to ShortCutCtrl, so a press on a
/// switched-off button keeps the menu open; only a switched-on button reports its click.
/// </summary>
public class ShortCutBtn : MonoBehaviour
{
	private bool m_active = true;

	void OnPress(bool isDown)
	{
		if (isDown) {
			ShortCutCtrl.OnBtnPress(this);
		}
	}

	void OnClick()
	{
		if (m_active) {
			ShortCutCtrl.OnBtnClick(this);
		}
	}

	public void SetActive(bool fl)
	{
		m_active = fl;
	}

	/// <summary>
	/// Sets the text of the button's label (the first UILabel under it).
	/// </summary>
	public void SetText(string str)
	{
		UILabel label = GetComponentInChildren<UILabel>(true);
		if (label != null) {
			label.text = str;
		}
	}
}
