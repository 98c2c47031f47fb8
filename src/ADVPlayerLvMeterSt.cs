/*
 * Shows the current experience without counting up. After DispOn it waits for the show tween, then
 * for a tap or an Escape press and release. It then hides, runs the stored callback once and
 * destroys its own GameObject.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;

[System.Serializable]
public class ADVPlayerLvMeterSt : ADVPlayerLvMeter {

	public void SetValue(JSONObject jo) {
		// exp0 equals exp1, so nothing is counted, and the gained-exp label is turned off.
		exp0 = exp1 = ParamWatcher.player.GetNumber("exp");
		lv = 0;
		SetExp(exp0);
		lv0 = lv;
		labGetExp.enabled = false;
		labPayerName.text = ParamWatcher.player.GetString("nickname");
	}

	Action act;

	public void DispOn(Action _act) {
		act = _act;
		twCtrl.Play(1);
		ph = 1;
	}

	override protected void Awake() {
		Camera[] cams = Camera.allCameras;
		foreach (Camera c in cams) {
			// Reparents under the UIAnchor of the first camera on layer 30, keeping the local
			// position and resetting rotation and scale.
			if (c.gameObject.layer == 30) {
				Vector3 pos = transform.localPosition;
				UIAnchor ua = c.gameObject.GetComponentInChildren<UIAnchor>();
				transform.parent = ua.transform;
				transform.localPosition = pos;
				transform.localRotation = Quaternion.identity;
				transform.localScale = Vector3.one;

				break;
			}
		}
	}

	override protected void Update () {
		switch (ph) {
		case 1:	// アニメ終了待ち
			if (!twCtrl.IsExec()) {
				twcTouch.Play(2);
				bTouch = false;
				ph = 21;
			}
			break;
		case 21:	// タッチ待ち
			if (bTouch) {
				if (Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.Escape)) {
					twcTouch.Play(0);
					twCtrl.Play(3);
					Disp(false);
					ph = 50;
				}
			} else if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape)) {
				bTouch = true;
			}
			break;
		case 50:	// エンド
			if (!twCtrl.IsExec())
			{
				// The callback is cleared before it runs, so it fires only once.
				if (act != null) {
					Action x = act;
					act = null;
					x();
				}
				Destroy(this.gameObject);
			}
			break;
		}
	}


	override protected void OnDestroy() {
		act = null;
		base.OnDestroy();
	}

}
