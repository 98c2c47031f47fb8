/*
 * A single choice button. It turns its text into labels and plays its opening tween on start. When
 * closed, it waits for the closing tween before destroying itself. A click reports its index to
 * the owning ADVSel2Ctrl.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable]
public class ADVSel2 : UnityEngine.MonoBehaviour {

	public UILabel label;
	public TweenCtrl tw;
	[UnityEngine.HideInInspector] public ADVSel2Ctrl ctrl;

	private bool closeFl = false;

	ADVTextFunc textFunc = new ADVTextFunc();
	ADVTextWin textDisp = new ADVTextWin();	

	void OnDestroy() {
		label = null;
		tw = null;
		ctrl = null;
		textFunc = null;
		textDisp = null;
	}

	// Use this for initialization
	void Start () {
		tw.Play(1);
	}

	public void SetText(JSONValue jv) {
		//窓と行の設定
		textFunc.area = label;
		textFunc.Init();

		//ウィンドウ描画クラスの初期設定
		textDisp.area = textFunc.area;

		// A string is laid out as given; an array gives one entry per line and uses the shrinking
		// label builder.
		if (jv.Type == JSONValueType.String) {
			//テキストを分解する
			textFunc.SetText(jv.Str);
			//表示文言準備
			textFunc.TextOut(false,false);
			//UILabelを作成
			textDisp.CreateUILabels(textFunc.lineLst);

		} else {
			List<object> strlst = new List<object>();
			for(int i = 0; i < jv.Array.Length; ++i) {
				string ss = jv.Array[i].Str;
				strlst.Add(ss);
			}

			textFunc.SetText(strlst);
			textFunc.TextOut(true,false);
			textDisp.CreateUILabelsShrink(textFunc.lineLst);
		}

		// Both working lists are cleared once the labels have been created.
		ADVTextFunc.ClearLineLst(textFunc.lineLst);
		textDisp.labelList.Clear();
	}

	// Update is called once per frame
	void Update () {
		if (closeFl) {
			if (!tw.IsExec()) {
                UnityEngine.Object.Destroy(this.gameObject);
			}
		}
	}

	public void Close() {
		closeFl = true;
		tw.Play(2);
	}

	public void OnClick() {
		// ADVSel2Ctrl names each instance by its index, so the name must stay numeric for
		// int.Parse.
		ctrl.OnClick(int.Parse(this.gameObject.name));
	}
}
