/*
 * Holds one static instance that wires its sibling Win3DChar, WinText and ADVMPS components to a
 * UI label, an icon and cameras, and exposes static helpers that forward to them. Awake registers
 * only the first instance, and OnDestroy clears state only for that instance. Besides the main
 * WinText, extra WinText objects are kept in a dictionary keyed "labelName@bannerName" and looked
 * up by GetWinText. The static helpers dereference s_inst, so they need a live instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GuideWin : MonoBehaviour {
	public Camera winCharCam;
	public UISprite winCharIcon;
	public Camera nguiCam;
	public UILabel textArea;

	[HideInInspector]
	public Win3DChar winChar;
	[HideInInspector]
	public WinText winText;
	[HideInInspector]
	public ADVMPS adv;
	private Dictionary<string, WinText> m_tintextDic = new Dictionary<string, WinText>();

	public static GuideWin s_inst = null;

	void OnDestroy(){
		if(s_inst != this) return;
		s_inst = null;

		winCharCam = null;
		winCharIcon = null;
		nguiCam = null;
		textArea = null;
		winChar = null;
		winText = null;
		adv = null;
		if (m_tintextDic != null) {
			m_tintextDic.Clear ();
			m_tintextDic = null;
		}
	}

	void Awake(){
		// A later instance does no wiring and leaves s_inst pointing at the first one.
		if (s_inst == null) {
			winChar = this.GetComponent<Win3DChar>();
			winChar.winCharIcon = winCharIcon;
			winChar.nguiCam = nguiCam;
			winCharCam = winChar.winCharCam;

			winText = this.GetComponent<WinText>();
			winText.labelTextArea = textArea;

			adv = this.GetComponent<ADVMPS>();
			
			s_inst = this;
		}
	}
	
	IEnumerator SetUp(){
		ADVCore.CreateWebView();

		yield return null;
	}
	
	public void Start(){
		StartCoroutine(SetUp());
	}
	
	public static void Clear(){
		SetTextArea (null);
		SetIconParam (null, null);
	}
	
	public static void SetIconParam(UISprite sprite, Camera cam){
		s_inst.winCharIcon = sprite;
		s_inst.winChar.winCharIcon = sprite;
		s_inst.nguiCam = cam;
		s_inst.winChar.nguiCam = cam;
	}

	public static void SetTextArea(UILabel label){
		s_inst.textArea = label;
		s_inst.winText.labelTextArea = label;
		if (label != null) {
			label.text = string.Empty;
		}
	}

	public static void SetTextAreaEx(UILabel label, WinText winTextEx, string bannername) {
		// ラベル名とバナー名の組ごとに辞書で管理する
		if (!s_inst.m_tintextDic.ContainsKey(label.gameObject.name + "@" + bannername)) {
			winTextEx.labelTextArea = label;
			
			if (label != null) {
				label.text = string.Empty;
			}

			s_inst.m_tintextDic.Add (label.gameObject.name + "@" + bannername, winTextEx);
		}
	}

	public static WinText[] GetWinText(string name, string bannername) {
		WinText[] list = null;
		// A null name returns only the main WinText; otherwise one pass counts the matches and a
		// second fills the array, and with no match the result is null.
		if (name == null) {
			list = new WinText [1];
			list [0] = s_inst.winText;
		} else {
			int ncnt = 0;
			foreach (string key in s_inst.m_tintextDic.Keys) {
				// Matching is by substring: name "btn" also matches key "okbtn@top", and
				// bannername "a" matches any key containing "@a".
				if (key.IndexOf (name + "@") != -1) {
					if (bannername == null) {
						ncnt++;
					} else if (key.IndexOf("@" + bannername) != -1) {
						ncnt++;
					}
				}
			}

			if (ncnt > 0) {
				list = new WinText[ncnt];
				ncnt = 0;

				foreach (KeyValuePair<string, WinText> kvp in s_inst.m_tintextDic) {
					if (kvp.Key.IndexOf (name + "@") != -1) {
						if (bannername == null) {
							list [ncnt++] = kvp.Value;
						} else if (kvp.Key.IndexOf("@" + bannername) != -1) {
							list [ncnt++] = kvp.Value;
						}
					}
				}
			}
		}
		return list;
	}

	public static void ResetWinText()
	{
		if (s_inst.m_tintextDic != null) {
			s_inst.m_tintextDic.Clear();
		}
	}
	
	public static void SetUpChara(Action act){
		s_inst.winChar.SetUp(act);
	}
	
	public static void DestWinChara(bool sister_fl){
		s_inst.winChar.DestChara(sister_fl);
	}
	
	public static void SetText(string str){
		s_inst.winText.Set(str);
	}

	public static void SetText(List<object> lst){
		s_inst.winText.Set(lst);
	}
	
	public static void SetHtmlUrl(string url){
		s_inst.adv.SetURL(url);
	}
	
	public static void SetJSONText(string text){
		ADVCore.SetJSONText(text);
	}
	
	public static void StopWebView(){
		ADVCore.Stop();
	}
}
