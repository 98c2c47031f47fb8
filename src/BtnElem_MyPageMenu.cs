using UnityEngine;

/// <summary>
/// My-page menu button element; once bLock is set the button stays off, whatever later
/// SetActive calls (such as BtnHolder.SetActiveAll) ask for.
/// </summary>
public class BtnElem_MyPageMenu : BtnElem {
	public bool bLock = false;

	public override void SetActive(bool fl) {
		if (bLock) {
			fl = false;
		}
		base.SetActive(fl);
	}
}
