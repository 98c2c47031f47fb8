/*
 * Runs the guide character on the My Page screen through ADVCore script commands. SetCmdSet
 * replaces a few default commands with page-specific handlers. Init binds the guide window and,
 * once the character is set up and one more frame passes, switches ADVCore to the requested mode.
 * StartMyPage and EndMyPage open and close the menu on the script side, and EndMyPage queues an
 * endMyPage command whose handler clears the characters and the stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable]
public class ADVMPS2 : ADVCmds{
	[HideInInspector] public bool		isSetUpOk;
	public bool		isEndMyPage;
	public bool		isInitOk;
	string	seq_name;
	string	chara_id;
	/// <summary>
	/// Wait commands return at once until a fadein or fadeinTop command clears this flag.
	/// </summary>
	bool	waitskip = true;

	public MyPageV2		ctrl;
	[HideInInspector] public	UIButton	guideBtn;
	[HideInInspector] public	Collider	guideBtnHit;
	[HideInInspector] public	BtnOpe		guideBtnOpe;

	public static ADVMPS2 s_inst = null;

	protected override void OnDestroy()
	{
		// The static is cleared only if it still points here, so a newer instance keeps its
		// reference.
		if(s_inst == this)
			s_inst = null;

		DelCharAll ();
		DelStage();

		textWinTwCtrl = null;
		guideLabel = null;
		guideIcon = null;
		guideIconCam = null;
		guideWinTwCtrl = null;
		guideBtn = null;
		guideBtnHit = null;
		guideBtnOpe = null;
		ctrl = null;
		base.OnDestroy();
	}

	public override void Awake ()
	{
		s_inst = this;
		textFuncWin.area = labelTextArea;
		textFuncWin.textCol = labelTextArea.color;
		textFuncWin.textSize = labelTextArea.fontSize;
		textDispWin.area = labelTextArea;

		base.Awake ();
	}
	public void SetCmdSet(){
		string name = this.GetType ().Name;
		// Rebuilding is skipped when curSet already names this class. Replaced keys are removed
		// before being added again; fadeout and fadeoutTop are removed and not added back.
		if (curSet == name)
			return;
		curSet = this.GetType ().Name;
		SetDefaultCmdSet ();
		cmdDic.Remove ("fadein");
		cmdDic.Remove ("fadeout");
		cmdDic.Remove ("fadeinTop");
		cmdDic.Remove ("fadeoutTop");
		cmdDic.Remove ("wait");
		cmdDic.Remove ("setGuide");

		cmdDic.Add ("setGuide", CmdFunc_SetGuide2);
		cmdDic.Add ("wait", CmdFunc_Wait2);

		cmdDic.Add ("fadein", CmdFunc_FadeIn2);
		cmdDic.Add ("fadeinTop", CmdFunc_FadeIn2);
		cmdDic.Add ("endMyPage", CmdFunc_EndMyPage);

		cmdDic.Add ("end", CmdFunc_Dummy);
		cmdDic.Add ("getMyPageData", CmdFunc_SendMyPageData);

		cmdDicIm.Remove ("imSetGuide");
		cmdDicIm.Add ("imSetGuide", CmdFunc_IM_SetGuide2);
	}

	public void Init(string text, ADVCore.Mode scrmode, System.Action act){
		SetCmdSet ();

		GuideWin.SetTextArea (guideLabel);
		GuideWin.SetIconParam (guideIcon, guideIconCam);
		GuideWin.s_inst.winCharCam.enabled = true;
		// The text is set and the mode change started only inside the character setup callback.
		GuideWin.SetUpChara (delegate {
			GuideWin.SetJSONText (text);
			StartCoroutine (InitCor0 (scrmode, act));
		});
		GuideWin.s_inst.winCharCam.depth = 12;

		if(guideWinTwCtrl != null){
			guideBtn = guideWinTwCtrl.gameObject.GetComponentInChildren<UIButton>();
			guideBtnHit = guideBtn.gameObject.GetComponent<Collider>();
			guideBtnOpe = guideBtn.gameObject.GetComponent<BtnOpe>();
		}
	}

	IEnumerator InitCor0(ADVCore.Mode scrmode, System.Action func){
		yield return 0;
		isInitOk = true;
		ADVCore.ChangeMode(scrmode, func);
	}

	public override void SetURL (string url){
		base.SetURL (url);
	}

	/////
	public void StartMyPage(){
		isEndMyPage = false;
		ADVCore.JsCall (new JSONObject() {
			{"com", "myMenu"},
			{"state", true},
		}
		);
		ADVCore.TOWatch (true);
	}
	public void GetGuideText(string str){
		ADVCore.JsCall (new JSONObject() {
			{"com", "guide"},
			{"place", str},
		}
		);
	}
	public void GetGuideText(string place, JSONObject param){
		ADVCore.JsCall (new JSONObject() {
			{"com", "guide"},
			{"place", place},
			{"param", param},
		}
		);
	}
	public void EndMyPage(){
		ADVCore.JsCall (new JSONObject() {
			{"com", "myMenu"},
			{"state", false},
		}
		);
		// Pending commands are cancelled, then endMyPage is queued so CmdFunc_EndMyPage does the
		// teardown.
		ADVCore.CancelCmdAll ();
		JSONObject job = new JSONObject ();
		job.Add ("command", "endMyPage");
		ADVCore.EntryCmdJson (job.ToString ());
		job.Clear ();
	}
	/// <summary>
	/// No fade happens here; it only enables waits and marks setup as done.
	/// </summary>
	bool CmdFunc_FadeIn2(){
		waitskip = false;
		isSetUpOk = true;
		return true;
	}
	bool CmdFunc_EndMyPage(){
		ADVCore.TOWatch (false);
		DelCharAll ();
		DelStage();
		isEndMyPage = true;
		isSetUpOk = false;
		return true;
	}
	bool CmdFunc_Wait2(){
		if(waitskip) return true;
		return CmdFunc_Wait();
	}
	protected bool CmdFunc_SetGuide2(){
		return CmdFunc_SetGuide2Core (jsonCmd);
	}
	protected bool CmdFunc_IM_SetGuide2(){
		return CmdFunc_SetGuide2Core (jsonCmdIm);
	}
	protected bool CmdFunc_SetGuide2Core(JSONObject cmd){
		bool isEnd = CmdFunc_SetGuideCore (cmd);
		ResetGuideBtn ();
		return isEnd;
	}
	/// <summary>
	/// A null or empty link disables the button. A link containing _send_good takes the text after
	/// its first 11 characters as a talk id; it enables the button and shows touch_good only while
	/// good has not yet been sent for that id. Any other link enables the button.
	/// </summary>
	public void ResetGuideBtn(){
		if(guideBtn != null){
			ctrl.touch_good.SetActive(false);
			WinText wt = GuideWin.s_inst.winText;
			if(wt != null){
				bool state = false;
				if(!string.IsNullOrEmpty(wt.linkstr)){
					if(wt.linkstr.IndexOf ("_send_good") != -1){
						string talkId = wt.linkstr.Substring (11);
						state = !ParamWatcher.IsSendGoodYet (talkId);
						if(state){
							ctrl.touch_good.SetActive(true);
						}
					}
					else{
						state = true;
					}
				}
				// BtnOpe handles activation when it is present; otherwise the button and its
				// collider are toggled directly.
				if(guideBtnOpe != null){
					guideBtnOpe.ReleaseAutoDisable();
					guideBtnOpe.SetActive(state, 0);
				}
				else{
					guideBtn.enabled = state;
					guideBtnHit.enabled = state;
				}
			}
		}
	}

	bool CmdFunc_SendMyPageData(){
		JSONObject playerdata = new JSONObject ();
		// Every top-level entry of ctrl.jobj except the five keys below goes into the data field
		// of ADVCore.writer2.
		foreach(KeyValuePair <string, JSONValue> it in ctrl.jobj){
			if(it.Key == "player"){							// なんか重いので除去
				continue;
			}
			else if (it.Key == "charas"){					// なんか重いので除去
				continue;
			}
			else if (it.Key == "deck"){						// なんか重いので除去
				continue;
			}
			else if (it.Key == "friend_status"){			// なんか重いので除去
				continue;
			}
			else if (it.Key == "friends"){					// なんか重いので除去
				continue;
			}
			playerdata.Add(it.Key, it.Value);
		}
		ADVCore.writer2.Add ("data", playerdata);
		return true;
	}
}
