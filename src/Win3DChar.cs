/*
 * Renders a 3D character into a screen rectangle that follows a UI icon: Update converts the
 * icon's corners to viewport coordinates each frame and sets the character camera's rect from
 * them. SetUp loads the model through CModelHolder, parents it under winCharPos, moves it to layer
 * 10 and adjusts its materials, then enables the camera and calls the callback. DestChara moves
 * the model back to layer 8 and hands it to CModelHolder for destruction. ChangeChara switches the
 * character id and costume, reloading only when a model is already present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Win3DChar : MonoBehaviour {
	public Camera winCharCam;
	public Transform winCharPos;
	public UISprite winCharIcon;
	public Camera nguiCam;

	[HideInInspector]
	public GameObject winChar;		// キャラのゲームオブジェクト
	private Transform ticon;
	
	// キャラのモデル生成情報
	private CModelHolder.CharModelInfo cmi;
	
	// モデルIDを記録
	private string win_cid = "imoto";
	private string win_costype = string.Empty;

	void Awake(){
		winCharCam.transform.position = new Vector3 (0, 300.0f, 0);
	}

	void OnDestroy(){
		winCharCam = null;
		winCharPos = null;
		winCharIcon = null;
		nguiCam = null;
		winChar = null;
		ticon = null;
	}
	
	void Update(){
		if (winCharIcon == null || nguiCam == null) return;
		
		// Runs once, when both references first exist, scaling the icon transform by its pixel
		// width and height so the local points (±0.5, ±0.5) used below mark its corners.
		if(ticon == null){
			ticon = winCharIcon.transform;
			ticon.localScale = new Vector3(ticon.localScale.x * winCharIcon.width, ticon.localScale.y * winCharIcon.height, 1);
		}
		
		Vector3 pos = nguiCam.WorldToViewportPoint(ticon.localToWorldMatrix * new Vector4(-0.5f, -0.5f, 0, 1));
		Vector3 size = nguiCam.WorldToViewportPoint(ticon.localToWorldMatrix * new Vector4(0.5f, 0.5f, 0, 1));
		// Example: corners at viewport (0.2, 0.3) and (0.5, 0.7) give a rect at x 0.2, y 0.3 with
		// width 0.3 and height 0.4.
		winCharCam.rect = new Rect(pos.x, pos.y, size.x - pos.x, size.y - pos.y);
	}
	
	// キャラをセットアップ
	public void SetUp(Action act){
		StartCoroutine(_SetUp(act));
	}
	public IEnumerator _SetUp(Action act){
		
		// 呼び出しコンポーネントがない場合 キャラなし
		if (winCharIcon == null || nguiCam == null) {
			winCharCam.enabled = false;

			act();

			yield break;
		}
		
		// An existing model is reused, so a repeated SetUp only re-enables the camera.
		if(winChar != null){
			winCharCam.enabled = true;

			act();
			yield break;
		}
		
		string modelId, animatorCtrl, talkAnimatorCtrl, blendShape, modulateCol;
		ParamWatcher.GetCosModelName(win_cid, win_costype, out modelId, out animatorCtrl, out talkAnimatorCtrl, out blendShape, out modulateCol);
		cmi = new CModelHolder.CharModelInfo();
		cmi.model = modelId;
		cmi.talkAnim = talkAnimatorCtrl;
		cmi.blendShape = blendShape;
		
	    CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.LoadWin, cmi);
	    while (!cmdtag.fin) yield return 0;

		winChar = cmi.go;
		winChar.name = "winChar";
		winChar.transform.parent = winCharPos;
		winChar.transform.localPosition = Vector3.zero;
		winChar.transform.localRotation = Quaternion.identity;
		winChar.transform.localScale = Vector3.one;
		
		Transform[] ts = winChar.GetComponentsInChildren<Transform>();
		foreach(Transform t in ts){
			t.gameObject.layer = 10;
		}
		
		Renderer[] renderers = winChar.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers) {
			foreach (Material mat in r.materials) {
				// A shader whose name ends in "_F" is replaced by the shader without that suffix
				// when one exists; alpha is then forced to 1 on materials that have _Color.
				if (mat.shader.name.EndsWith ("_F")) {
					Shader sdr = Shader.Find (mat.shader.name.Substring (0, mat.shader.name.Length - 2));
					if (sdr != null) {
						mat.shader = sdr;
					}
				}
				if (!mat.HasProperty ("_Color"))
					continue;
				Color c = mat.color;
				c.a = 1.0f;
				mat.color = c;
			}
		}
		
		// 表示する
		winCharCam.enabled = true;

		act();
	}
	
	public void DestChara(bool sisterfl){
		if(winChar != null){
			Transform[] ts = winChar.GetComponentsInChildren<Transform>();
			foreach(Transform t in ts){
				t.gameObject.layer = 8;
			}
			
			// キャラの非表示
			CModelHolder.s_inst.SetActive(cmi.go, false);

			CModelHolder.s_inst.CmdEntry (CModelHolder.Cmd.Dest, cmi);
			
			cmi = null;
			
			winChar = null;
		}
		
		winCharCam.enabled = false;
	}
	
    public void ChangeChara(Action act, string _cid, string _costype=""){
		// ID変わってなければ処理を無視する
		if(win_cid == _cid && win_costype == _costype){
			act();
			return;
		}
	
		string modelId, animatorCtrl, talkAnimatorCtrl, blendShape, modulateCol;
		ParamWatcher.GetCosModelName(_cid, _costype, out modelId, out animatorCtrl, out talkAnimatorCtrl, out blendShape, out modulateCol);
		if (modelId == null) {
			act();
			return;
		}

		win_cid = _cid;
		win_costype = _costype;
		CModelHolder.s_inst.SetWinCharID(win_cid, win_costype);

		if(winChar != null){
			winChar.name = "_winChar";
			DestChara(true);
			StartCoroutine(_SetUp(act));
		} else act();
		
	}
}
