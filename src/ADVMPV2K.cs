/*
 * Runs the login bonus check on the script side. StartJSCheck stores a callback and sends the
 * check_login_bonus call with a copy of the data. When the script answers with a returnLoginBonus
 * command, the callback gets its result flag. Init registers that command and, one frame later,
 * switches ADVCore to TOP mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable]
public class ADVMPV2K : ADVCmds{
	public bool		isInitOk;

	[HideInInspector] public System.Action<bool> endAct;

	public static ADVMPV2K s_inst = null;

	protected override void OnDestroy()
	{
		if(s_inst == this)
			s_inst = null;

		endAct = null;
	}

	public override void Awake ()
	{
		base.Awake ();
		s_inst = this;
	}
	public void SetCmdSet(){
		curSet = this.GetType ().Name;
		SetDefaultCmdSet ();

		cmdDic.Add ("returnLoginBonus", CmdFunc_ReturnLoginBonus);
	}

	public void Init(System.Action act){
		SetCmdSet ();
		StartCoroutine (InitCor0 (act));
	}

	IEnumerator InitCor0(System.Action func){
		yield return 0;
		isInitOk = true;
		ADVCore.ChangeMode(ADVCore.Mode.TOP, func);
	}

	bool CmdFunc_ReturnLoginBonus(){
		bool res;
		// A missing or non-boolean result counts as false.
		if (!jsonCmd.TryGetBoolean ("result", out res)) {
			res = false;
		}
		if (endAct != null) {
			endAct (res);
		}
		return true;
	}

	// ログインボーナスなどのシナリオ
	public void StartJSCheck(JSONObject _jo, System.Action<bool> act){
		endAct = act;
		ADVCore.JsCall (new JSONObject() {
			{"com", "check_login_bonus"},
			{"data", new JSONObject(_jo)},
		}
		);
	}
}
