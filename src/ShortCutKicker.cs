/*
 * Opens the shortcut menu from a button when the press is held past half a second, or when the
 * pointer is dragged over the button and then out. The menu opens only if ShortCutCtrl.checkStart
 * allows it.
 */
using UnityEngine;

public class ShortCutKicker: MonoBehaviour {
	bool onDragOver;
	bool pressFl;
	int frame0;
	float tc;
	UIButton uib;
	
	void OnDestroy () {
		return;
	}
	
	void Awake () {
		onDragOver = false;
		pressFl = false;
		uib = gameObject.GetComponent<UIButton>();
		return;
	}

	void OnEnable () {
		onDragOver = false;
		pressFl = false;
		return;
	}
	
	void Update () {
		if(pressFl){
			tc += Time.deltaTime;
			if(tc > 0.5f){
				// Does not fire on the frame right after the press, even if a long frame time has
				// already pushed tc past 0.5.
				if(Time.frameCount - frame0 != 1){
					pressFl = false;
					Kick();
				}
			}
		}
		return;
	}

	void OnPress(bool isDown) {
		if(uib.enabled == false){
			return;
		}
		pressFl = isDown;
		if(isDown){
			frame0 = Time.frameCount;
			tc = 0f;
		}
		return;
	}

	void OnDragOver(GameObject _go){
		if(uib.enabled == false){
			return;
		}
		if(_go == gameObject){
			onDragOver = true;
		}
		return;
	}

	void OnDragOut(GameObject _go){
		if(uib.enabled == false){
			return;
		}
		if(_go == gameObject){
			if(onDragOver){
				onDragOver = false;
				Kick();
			}
		}
		return;
	}

	void Kick(){
		if(ShortCutCtrl.checkStart()){
			ShortCutCtrl.Open(uib);
		}
		return;
	}
}
