/*
 * On Android, turns a release of the Escape (back) key into a click of the UIButton on this same
 * object while it is enabled, running its onClick delegates and then otherCall on a UIButtonAKBIDs
 * if present. Nothing happens while MsgDlg or ErrDlg reports being open, and a release within half
 * a second of the last accepted one is dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class AndroidEscapeKeyToBackForDlg : MonoBehaviour {
	public UIButton backButton;
	public List<EventDelegate> backButtonOnClick;
	public UIButtonAKBIDs backButtonAKBIDs;

	private float pressStartTime;

	public AndroidEscapeKeyToBackForDlg() {
	}

	void Awake() {
		backButton = gameObject.GetComponent<UIButton>();
		if (backButton != null) {
			backButtonOnClick = backButton.onClick;
		}
		backButtonAKBIDs = gameObject.GetComponent<UIButtonAKBIDs>();
	}

	void Start () {
	}
	
	void Update () {
		if (Application.platform == RuntimePlatform.Android) {
			if ( ! MsgDlg.IsOpening() && ! ErrDlg.IsOpening() ) {
				if(Input.GetKeyUp(KeyCode.Escape)) {
					if(Time.time - pressStartTime < .5f) {
						return;
					}
					pressStartTime = Time.time;
					if (backButton != null && backButton.isEnabled) {
						EventDelegate.Execute(backButtonOnClick);
						if (backButtonAKBIDs != null) {
							backButtonAKBIDs.otherCall();
						}
					}
				}
			}
		}
	}
}
