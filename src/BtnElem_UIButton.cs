using UnityEngine;

/// <summary>
/// Button element backed by an NGUI button; the flag switches the button through isEnabled, which
/// also shows its disabled colour.
/// </summary>
public class BtnElem_UIButton : BtnElem {
	public override void SetActive(bool fl) {
		isEnable = fl;
		UIButton b = gameObject.GetComponent<UIButton>();
		if (b != null) {
			b.isEnabled = fl;
		}
	}
}
