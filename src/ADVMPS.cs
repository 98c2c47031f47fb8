/*
 * Drives a web-page menu session on top of the shared ADV command table: SetCmdSet installs
 * handlers so a "fadein" command marks setup complete and an "endMyPage" command removes
 * characters and stage. StartMyPage and EndMyPage send JSON messages through ADVCore.JsCall.
 * EndMyPage also cancels pending commands and queues an "endMyPage" command, which later runs
 * CmdFunc_EndMyPage and sets isEndMyPage.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ADVMPS : ADVCmds {
	public bool isEndMyPage = false;	// MyPageの処理を終了
	[HideInInspector]
	public bool isSetUpOk = false;		// セットアップ完了確認
	
	public ADVMPS(){
	}
	
	// コマンドハンドラーの追加
	public void SetCmdSet() {
		// cmdDic and curSet are static, so this guard skips rebuilding while this class's set is
		// already installed; the defaults are reloaded before being overridden.
		if (ADVCmds.curSet == this.GetType().Name) return;
		ADVCmds.curSet = this.GetType().Name;
		
		SetDefaultCmdSet();
		
		// fadein is removed before its Add because Dictionary.Add throws on an existing key; text
		// and click are dropped with no replacement.
		ADVCmds.cmdDic.Remove("text");
		ADVCmds.cmdDic.Remove("fadein");
		ADVCmds.cmdDic.Remove("fadeout");
		ADVCmds.cmdDic.Remove("click");

		ADVCmds.cmdDic.Add("fadein", new CmdFunc(CmdFunc_FadeIn2));
		ADVCmds.cmdDic.Add("endMyPage", new CmdFunc(CmdFunc_EndMyPage));
		ADVCmds.cmdDic.Add("end", new CmdFunc(CmdFunc_Dummy));
	}

	public override void SetURL(string url) {
		base.SetURL(url);
	}
	
	// 取り急ぎHTML起動
	public void StartMyPage() {
		isEndMyPage = false;
		var cmd = new JSONObject ();
		cmd.Add("com",new JSONValue("myMenu"));
		cmd.Add("state",new JSONValue(true));
		ADVCore.JsCall(cmd);

		ADVCore.TOWatch(true);
	}
	
	// ガイドテキストの表示をリクエスト
	public void GetGuideText(string str) {
		var cmd = new JSONObject ();
		cmd.Add("com",new JSONValue("guide"));
		cmd.Add("place",new JSONValue(str));
		ADVCore.JsCall(cmd);
	}

	public void GetGuideText(string place, JSONObject param) {
		var cmd = new JSONObject ();
		cmd.Add("com",new JSONValue("guide"));
		cmd.Add("place",new JSONValue(place));
		cmd.Add("param", param);
		ADVCore.JsCall(cmd);
	}

	// JSを終了
	public void EndMyPage() {
		var cmd = new JSONObject ();
		cmd.Add("com",new JSONValue("myMenu"));
		cmd.Add("state",new JSONValue(false));

		ADVCore.JsCall (cmd);
		ADVCore.CancelCmdAll ();
		var json = new JSONObject ();
		json.Add("command", new JSONValue("endMyPage"));
		ADVCore.EntryCmdJson (json.ToString());
		json.Clear ();
	}
	
	// fadeinしたらSetUp完了
	bool CmdFunc_FadeIn2(){
		isSetUpOk = true;
		return true;
	}
	
	// まいページ終了処理
	bool CmdFunc_EndMyPage(){
		ADVCore.TOWatch(false);
		DelCharAll();
		DelStage();

		isEndMyPage = true;
		isSetUpOk = false;

		return true;
	}
}
