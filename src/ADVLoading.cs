/*
 * Runs a script-driven loading screen on top of ADVCmds. Init swaps in this class's command set,
 * puts a fixed character model under a mover at hidePos, and registers it in castDic as
 * "loadChar". The mover and both anchor transforms are also added to posDic. Commands return true
 * to go straight on. The selection commands install ADVCore.waitFunc, which holds the script until
 * the selection callback sets a flag. LoadEnd cancels pending commands, stores endAct and sends
 * "loading_end" to the JS side; a later "end" command runs endAct once. OnDestroy hands the
 * character back to CModelHolder for destruction.
 */
using Boomlagoon.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class ADVLoading : ADVCmds
{
	public bool isInitOk;
	[HideInInspector]
	public Action endAct;
	public Transform dispPos;
	public Transform hidePos;
	public Camera charCam;
	public ADVSel2Ctrl sel2Ctrl;
	/// <summary>
	/// Latest instance set in Awake; OnDestroy clears it only if it still points at this object, so
	/// a newer instance isn't wiped.
	/// </summary>
	public static ADVLoading s_inst = null;
	protected override void OnDestroy()
	{
		if (ADVLoading.s_inst == this)
		{
			ADVLoading.s_inst = null;
		}
		this.endAct = null;
		CModelHolder.CharModelInfo charModelInfo;
		// The model is detached from the mover before the destroy request, so it no longer belongs
		// to this scene's hierarchy.
		if (ADVCmds.castDic.TryGetValue("loadChar", out charModelInfo))
		{
			ADVCmds.castDic.Remove("loadChar");
			charModelInfo.go.transform.parent = null;
			CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, charModelInfo);
		}
		this.sel2Ctrl = null;
	}
	public override void Awake()
	{
		// The window text takes its colour and font size from the label in the inspector.
		this.textFuncWin.area = this.labelTextArea;
		this.textFuncWin.textCol = this.labelTextArea.color;
		this.textFuncWin.textSize = this.labelTextArea.fontSize;
		this.textDispWin.area = this.labelTextArea;
		base.Awake();
		ADVLoading.s_inst = this;
	}
	public void SetCmdSet()
	{
		string name = base.GetType().Name;
		// Skips rebuilding when this set is already current, so the Add calls below don't register
		// the same keys twice.
		if (ADVCmds.curSet == name)
		{
			return;
		}
		ADVCmds.curSet = base.GetType().Name;
		base.SetDefaultCmdSet();
		// The default text handlers are removed and replaced by versions that first strip "icon"
		// when ParamWatcher isn't ready.
		ADVCmds.cmdDic.Remove("text");
		ADVCmds.cmdDic.Remove("text2");
		ADVCmds.cmdDic.Add("setLoadingText", new ADVCmds.CmdFunc(this.CmdFunc_SetLoadingText));
		ADVCmds.cmdDic.Add("sel2", new ADVCmds.CmdFunc(this.CmdFunc_Sel2));
		ADVCmds.cmdDic.Add("sel2A", new ADVCmds.CmdFunc(this.CmdFunc_Sel2A));
		ADVCmds.cmdDic.Add("end", new ADVCmds.CmdFunc(this.CmdFunc_End));
		ADVCmds.cmdDic.Add("text", new ADVCmds.CmdFunc(this.CmdFunc_Text_2));
		ADVCmds.cmdDic.Add("text2", new ADVCmds.CmdFunc(this.CmdFunc_Text2_2));
	}
	public void Init(Action act)
	{
		base.StartCoroutine(this.Init_Cor(act));
	}
	private IEnumerator Init_Cor(Action act)
	{
		// Reports phase 10 to ADVCore before the model load begins.
		ADVCore.ph = 10;
		this.SetCmdSet();
		this.isInitOk = true;
		ADVCmds.posDic.Add("dispPos", this.dispPos);
		ADVCmds.posDic.Add("hidePos", this.hidePos);
		ADVCmds.curCam = this.charCam;
		CModelHolder.CharModelInfo cmi = new CModelHolder.CharModelInfo();
		cmi.model = "CH_miyuki01";
		cmi.talkAnim = "ACT_FemaleAnimatorController";
		cmi.blendShape = "ShapeFemaleAnimatorController";
		CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Load, cmi);
		// Yields one frame at a time until CModelHolder marks the load command finished.
		while (!cmdtag.fin)
		{
			yield return 0;
		}
		// The mover starts at hidePos with zero local offset and rotation, and SetChara then
		// places the model at the mover's origin.
		ADVMovePos2 aDVMovePos = new GameObject("loadChar_move")
		{
			transform = 
			{
				parent = ADVCmds.posDic["hidePos"],
				localPosition = Vector3.zero,
				localRotation = Quaternion.identity
			}
		}.AddComponent<ADVMovePos2>();
		cmi.go.name = "loadChar";
		aDVMovePos.SetChara(cmi.go);
		ADVCmds.castDic.Add("loadChar", cmi);
		// The completion action is optional and runs only after the character is registered.
		if (act != null)
		{
			act();
		}
		yield break;
	}
	private bool CmdFunc_SetLoadingText()
	{
		double idx;
		// Without an "idx" number the JS side gets a failure callback and the script goes on.
		if (!ADVCmds.jsonCmd.TryGetNumber("idx", out idx))
		{
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		// The index is truncated to int, e.g. 2.7 becomes 2; no error if nothing receives the
		// message.
		base.gameObject.SendMessage("RcvLoadingTextReq", (int)idx, SendMessageOptions.DontRequireReceiver);
		return true;
	}
	public void EndProc()
	{
		CModelHolder.CharModelInfo charModelInfo;
		if (!ADVCmds.castDic.TryGetValue("loadChar", out charModelInfo))
		{
			return;
		}
		// The mover is found as the model's parent, set by SetChara. The move to hidePos lasts 3
		// frames (0.1 s at 30 per second), and ignore 0 moves position, rotation and scale.
		ADVMovePos2 component = charModelInfo.go.transform.parent.gameObject.GetComponent<ADVMovePos2>();
		component.Set("hidePos", 3, 0);
	}
	private bool CmdFunc_Sel2()
	{
		JSONValue jSONValue;
		// "answer" is required; without it the failure callback runs and the script goes on.
		if (!ADVCmds.jsonCmd.TryGetValue("answer", out jSONValue))
		{
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		List<object> list = null;
		JSONValue jSONValue2;
		// "question" is optional and may be one string or an array of strings; any other type
		// fails like a missing answer.
		if (ADVCmds.jsonCmd.TryGetValue("question", out jSONValue2))
		{
			if (jSONValue2.Type == JSONValueType.String)
			{
				list = new List<object>();
				list.Add(jSONValue2.Str);
			}
			else
			{
				if (jSONValue2.Type != JSONValueType.Array)
				{
					ADVCore.ExecJSCallBackFalse();
					return true;
				}
				list = new List<object>();
				for (int i = 0; i < jSONValue2.Array.Length; i++)
				{
					list.Add(jSONValue2.Array[i].Str);
				}
			}
		}
		string icon;
		ADVCmds.jsonCmd.TryGetString("icon", out icon);
		// Question text and the speaker name are shown only when a question was given.
		if (list != null)
		{
			this.textFuncWin.SetText(list);
			this.textFuncWin.TextOut(false, false);
			this.textDispWin.CreateUILabels(this.textFuncWin.lineLst);
			this.backLog.Add(this.textFuncWin.lineLst);
			string text = string.Empty;
			string icon2;
			// Name order: an icon's short name from ParamWatcher, else "nameStr", else name_str0.
			if (ADVCmds.jsonCmd.TryGetString("icon", out icon2))
			{
				text = ParamWatcher.GetShortName(icon2);
			}
			else if (ADVCmds.jsonCmd.ContainsKey("nameStr"))
			{
				text = ADVCmds.jsonCmd.GetString("nameStr");
			}
			else
			{
				text = this.name_str0;
			}
			this.labelNameArea.text = text;
		}
		JSONValue jSONValue3 = null;
		// "trans" is optional and passed as null when absent.
		if (!ADVCmds.jsonCmd.TryGetValue("trans", out jSONValue3))
		{
			jSONValue3 = null;
		}
		bool _finishFl = false;
		// If the selection control can't be set up, the command finishes at once without waiting.
		if (!this.sel2Ctrl.Set(jSONValue, jSONValue3, delegate(int no)
		{
			// On selection the text window is cleared and the choice is stored and written to
			// writer2 under "select".
			this.textFuncWin.Init();
			this.textDispWin.Clear();
			this.select = no;
			ADVCore.writer2.Add("select", new JSONValue((double)this.select));
			_finishFl = true;
		}))
		{
			return true;
		}
		// The wait returns true until the selection callback sets the flag, then clears the name
		// label and returns false.
		ADVCore.waitFunc = delegate
		{
			if (_finishFl)
			{
				this.labelNameArea.text = string.Empty;
				return false;
			}
			return true;
		};
		// Returns false after installing waitFunc, while each failure path returns true.
		return false;
	}
	private bool CmdFunc_Sel2A()
	{
		string selectasset;
		// Optional asset names for the selection and return; absent ones are passed to SetA as
		// null along with dicLdAS.
		if (!ADVCmds.jsonCmd.TryGetString("selectasset", out selectasset))
		{
			selectasset = null;
		}
		string returnasset;
		if (!ADVCmds.jsonCmd.TryGetString("returnasset", out returnasset))
		{
			returnasset = null;
		}
		JSONValue jSONValue;
		if (!ADVCmds.jsonCmd.TryGetValue("answer", out jSONValue))
		{
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		List<object> list = null;
		JSONValue jSONValue2;
		if (ADVCmds.jsonCmd.TryGetValue("question", out jSONValue2))
		{
			if (jSONValue2.Type == JSONValueType.String)
			{
				list = new List<object>();
				list.Add(jSONValue2.Str);
			}
			else
			{
				if (jSONValue2.Type != JSONValueType.Array)
				{
					ADVCore.ExecJSCallBackFalse();
					return true;
				}
				list = new List<object>();
				for (int i = 0; i < jSONValue2.Array.Length; i++)
				{
					list.Add(jSONValue2.Array[i].Str);
				}
			}
		}
		if (list != null)
		{
			this.textFuncWin.SetText(list);
			this.textFuncWin.TextOut(false, false);
			this.textDispWin.CreateUILabels(this.textFuncWin.lineLst);
			this.backLog.Add(this.textFuncWin.lineLst);
			string text = string.Empty;
			string icon;
			if (ADVCmds.jsonCmd.TryGetString("icon", out icon))
			{
				text = ParamWatcher.GetShortName(icon);
			}
			else if (ADVCmds.jsonCmd.ContainsKey("nameStr"))
			{
				text = ADVCmds.jsonCmd.GetString("nameStr");
			}
			else
			{
				text = this.name_str0;
			}
			this.labelNameArea.text = text;
		}
		JSONValue jSONValue3 = null;
		if (!ADVCmds.jsonCmd.TryGetValue("trans", out jSONValue3))
		{
			jSONValue3 = null;
		}
		bool _finishFl = false;
		if (!this.sel2Ctrl.SetA(jSONValue, jSONValue3, this.dicLdAS, selectasset, returnasset, delegate(int no)
		{
			this.textFuncWin.Init();
			this.textDispWin.Clear();
			this.select = no;
			ADVCore.writer2.Add("select", new JSONValue((double)this.select));
			_finishFl = true;
		}))
		{
			return true;
		}
		ADVCore.waitFunc = delegate
		{
			if (_finishFl)
			{
				this.labelNameArea.text = string.Empty;
				return false;
			}
			return true;
		};
		return false;
	}
	private bool CmdFunc_End()
	{
		// endAct is nulled after it runs, so a second "end" does nothing.
		if (this.endAct != null)
		{
			this.endAct();
			this.endAct = null;
		}
		return true;
	}
	private bool CmdFunc_Text_2()
	{
		// When ParamWatcher isn't ready, "icon" is taken out of the command before the default
		// text handler runs.
		if (!ParamWatcher.IsOK() && ADVCmds.jsonCmd.ContainsKey("icon"))
		{
			ADVCmds.jsonCmd.Remove("icon");
		}
		return base.CmdFunc_Text();
	}
	private bool CmdFunc_Text2_2()
	{
		if (!ParamWatcher.IsOK() && ADVCmds.jsonCmd.ContainsKey("icon"))
		{
			ADVCmds.jsonCmd.Remove("icon");
		}
		return base.CmdFunc_Text2();
	}
	public void LoadEnd(Action act)
	{
		// Pending commands are cancelled before endAct is stored, so the "end" command sent after
		// "loading_end" can run it.
		ADVCore.CancelCmdAll();
		this.endAct = act;
		ADVCore.JsCall(new JSONObject
		{
			{
				"com",
				"loading_end"
			}
		}, true);
	}
}
