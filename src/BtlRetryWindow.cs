using UnityEngine;
using System;

/// <summary>
/// The continue window shown when a battle is lost: its buttons call OnClickWithdraw (answer 0,
/// give up) or OnClickContinue (answer 1); the first answer goes to the callback and the window
/// closes itself.
/// </summary>
public class BtlRetryWindow : MonoBehaviour {
	private Action<int> act;

	void OnDestroy() {
		act = null;
	}

	public void Init(Action<int> _act) {
		act = _act;
		SEADMan.Play("sys_window_open");
	}

	public void OnClickWithdraw() {
		Answer(0);
	}

	public void OnClickContinue() {
		Answer(1);
	}

	private void Answer(int ret) {
		if (act == null) {
			return;
		}
		// Cleared before the call so a double tap cannot answer twice.
		Action<int> x = act;
		act = null;
		SEADMan.Play("sys_window_close");
		Destroy(gameObject);
		x(ret);
	}
}
