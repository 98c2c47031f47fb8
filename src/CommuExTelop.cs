/*
 * Plays a telop object under a panel and reports when it is gone. Start creates it; StartTelop
 * stores the callback and starts group 1, so it needs Start to have run.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CommuExTelop : MonoBehaviour {
	public UIPanel panel;		//表示対象のパネル
	public GameObject telop;	//テロップオブジェ

	private Action cbact;		//完了通知関数
	private GameObject go;		//現在シーンで表示中のゲームオブジェクト

	//終了時解放指示
	void OnDestroy() {
		panel = null;
		telop = null;
		cbact = null;

		Resources.UnloadUnusedAssets();
	}

	void Start(){
		go = (GameObject)Instantiate(telop);
		Vector3 v1 = go.transform.localPosition;
		Quaternion q1 = go.transform.localRotation;
		Vector3 s1 = go.transform.localScale;
		go.transform.parent = panel.transform;
		go.transform.localScale = s1;
		go.transform.localRotation = q1;
		go.transform.localPosition = v1;
	}

	void Update () {
		//テロップオブジェが終了したら完了通知
		if ((go == null) && (cbact != null)) {
			Action act1 = cbact;
			cbact = null;
			act1 ();
		}
	}

	//テロップ表示開始
	public void StartTelop(Action act){
		cbact = act;
		go.SendMessage("PlayGroup",1,SendMessageOptions.DontRequireReceiver);
	}
}
