/*
 * Command set for the adventure runner that keeps its latest instance in s_inst. Awake binds the
 * text windows to labelTextArea. Init prepares the guide window; once the guide character is set
 * up, it installs this command set, waits one frame, sets isInitOk and then runs the caller's
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable] public class ADVStd : ADVCmds
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only when it still refers to this instance.
	/// </summary>
	static public ADVStd s_inst = null;
	/// <summary>
	/// Numeric order (0 to 3) is matched against the JSON "active" values in ADVSelCtrl.SetA.
	/// </summary>
	public enum AssetBoolProp { False, True, Dislabed, SelectAbled }
	public bool isInitOk;

	[HideInInspector]
	public Action endAct;

	/// <summary>
	/// Applied to the camera only when at most 100, and reset to 1000 after every camera command,
	/// so a value set beforehand affects just the next one.
	/// </summary>
	public int camDepth = 1000;

	protected override void OnDestroy()
	{
		if(s_inst == this)
		{
			s_inst = null;
		}

		DelCharAll();
		DelStage();

		endAct = null;

		textWinTwCtrl = null;

		guideLabel = null;
		guideIcon = null;
		guideIconCam = null;
		guideWinTwCtrl = null;

		base.OnDestroy();
	}

	public override void Awake()
	{
		base.Awake();

		s_inst = this;

		textFuncWin.area = labelTextArea;
		textFuncWin.textCol = labelTextArea.color;
		textFuncWin.textSize = labelTextArea.fontSize;
		textDispWin.area = labelTextArea;
	}

	public void SetCmdSet()
	{
		string cmdSet = GetType().Name;
		// Returns early when this set is already current, so the Add calls below never run twice.
		if(cmdSet == curSet)
		{
			return;
		}
		curSet = GetType().Name;

		SetDefaultCmdSet();

		// Existing entries are removed first so the Add calls don't throw; fadein and fadeout stay
		// unregistered.
		cmdDic.Remove("fadein");
		cmdDic.Remove("fadeout");
		cmdDic.Remove("fadeinTop");
		cmdDic.Remove("camera");

		cmdDic.Add("fadeinTop", new CmdFunc(CmdFunc_FadeInTop2));
		cmdDic.Add("end", new CmdFunc(CmdFunc_End));
		cmdDic.Add("camera", new CmdFunc(CmdFunc_Camera2));
	}

	public void Init(Action act)
	{
		GuideWin.SetTextArea(guideLabel);
		GuideWin.SetIconParam(guideIcon, guideIconCam);

		GuideWin.SetUpChara(() =>
		{
			SetCmdSet();

			StartCoroutine(InitCor0(act));
		});
		GuideWin.s_inst.winCharCam.depth = 51;
	}

	// Waits, frame by frame, until an instance exists, then runs its Init with act.
	public static IEnumerator InitWhenReady(Action act)
	{
		while (s_inst == null) {
			yield return null;
		}
		s_inst.Init(act);
	}

	IEnumerator InitCor0(Action func)
	{
		// One frame passes after the command set is installed before isInitOk is set.
		yield return 0;

		isInitOk = true;

		if(func != null)
		{
			func();
		}
	}

	bool CmdFunc_End()
	{
		ADVCore.TOWatch(false);
		if(endAct != null)
		{
			endAct();
			// Cleared after running so a later end command doesn't call it again.
			endAct = null;
		}
		return(true);
	}

	public void GetGuideText(string str)
	{
		ADVCore.ChangeMode(ADVCore.Mode.TOP, ()=>
		{
			ADVCore.JsCall(new JSONObject{
				{"com", "guide"},
				{"place", str}
			});
		});
	}

	public void GetGuideText(string place, JSONObject param)
	{
		ADVCore.ChangeMode(ADVCore.Mode.TOP, ()=>
		{
			ADVCore.JsCall(new JSONObject{
				{"com", "guide"},
				{"place", place},
				{"param", param},
			});
		});
	}

	bool CmdFunc_FadeInTop2()
	{
		// Returns false and installs a wait function; that function returns true until the loading
		// transition reports its end. After that it turns the loading GUI off and returns the
		// negation of CmdFunc_FadeInTop's result.
		bool spCorComp = false;
		LoadingTC.s_inst.EndTC(()=>{
			spCorComp = true;
		});

		ADVCore.waitFunc = new ADVCore.WaitFunc(()=>{
			if(spCorComp)
			{
				SceneLoader.s_inst.LoadingGUIOff(true);
				return !CmdFunc_FadeInTop();
			}
			return true;
		});

		return false;
	}

	protected bool CmdFunc_Camera2()
	{
		CmdFunc_Camera();
		if(curCam != null && camDepth <= 100)
		{
			curCam.depth = camDepth;
		}
		camDepth = 1000;
		return(true);
	}
}
