/*
 * Formats text into a UILabel area through ADVTextFunc, lays it out with ADVTextWin, and plays a
 * voice file if the text names one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WinText : MonoBehaviour {
	public UILabel labelTextArea;
	ADVTextFunc textFuncWin = new ADVTextFunc();
	ADVTextWin textDispWin = new ADVTextWin();
	public Color textCol = Color.white;
	public string linkstr = null;

	void OnDestroy(){
		textFuncWin = null;
		textDispWin = null;
		labelTextArea = null;
	}

	public void Set(string str){
		List<object> lst = new List<object>();
		lst.Add(str);
		Set(lst);
		lst.Clear();
	}
	
	public void Set(List<object> lst){
		Set(lst, true);
	}
	
	public void Set(List<object> lst, bool fl){
		// With no label, every Set and Clear does nothing; each Set clears the previous layout and
		// copies the label's font size and the text color.
		if(labelTextArea == null) return;
		textDispWin.Clear();
		textFuncWin.area = labelTextArea;
		textFuncWin.textCol = textCol;
		textFuncWin.textSize = labelTextArea.fontSize;
		textDispWin.area = labelTextArea;

		textFuncWin.SetText(lst);
		textFuncWin.TextOut(fl, false);

		// ADVマイページの音声再生
		if(!string.IsNullOrEmpty(textFuncWin.voicefn)){
			// Stops the voice last started under the shared ADVCmds.seidDialog id before starting
			// the new one.
			if (!string.IsNullOrEmpty (ADVCmds.seidDialog)) {
				SEADMan.Stop(ADVCmds.seidDialog);
			}
			ADVCmds.seidDialog = SEADMan.Play(textFuncWin.voicefn,SEADMan.PlayOpt.Streaming, SEADMan.soundType.ETC);
		}
		linkstr = textFuncWin.linkstr;

		textDispWin.CreateUILabelsShrink(textFuncWin.lineLst);
		
		ADVTextFunc.ClearLineLst(textFuncWin.lineLst);
	}

	public void Clear(){
		if(labelTextArea == null) return;
		textDispWin.Clear();
	}
}
