using System;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;

/// <summary>
/// Runs the tutorial scripts in the ADV script page (mode "tutorial").
/// To the page: {"com":"tutorial_step","no":N} starts the script of step N,
/// {"com":"tutorial_tag","script":S,"tag":T} goes on at tag T of script S.
/// From the page (added by AddCmds): "ttEnd" {script?, tag?} ends the running part: it keeps where the
/// next part starts in s_nextScript and calls s_endAct; "ttNext" finishes the step (Tutorial.SaveAndCheckNext)
/// and loads the scene of the step that follows; "ttGo" loads the scene of the current step.
/// </summary>
public static class TutorialADV
{
	// Where the next part of the tutorial script starts.
	public class NextScript
	{
		public string m_script;
		public string m_tag;

		public bool IsValid()
		{
			return !string.IsNullOrEmpty(m_tag);
		}
	}

	public static Action s_endAct = null;
	public static NextScript s_nextScript = null;

	public static void AddCmds()
	{
		ADVCmds.cmdDic["ttEnd"] = CmdFunc_ttEnd;
		ADVCmds.cmdDic["ttNext"] = CmdFunc_ttNext;
		ADVCmds.cmdDic["ttGo"] = CmdFunc_ttGo;
	}

	public static void Step(int no)
	{
		s_nextScript = null;
		ADVCore.JsCall(new JSONObject { { "com", "tutorial_step" }, { "no", no } });
	}

	public static void ChangeTag(NextScript next)
	{
		if (next != null) {
			ChangeTag(next.m_script, next.m_tag);
		}
	}

	public static void ChangeTag(string script, string tag)
	{
		s_nextScript = null;
		ADVCore.JsCall(new JSONObject { { "com", "tutorial_tag" }, { "script", script ?? string.Empty }, { "tag", tag ?? string.Empty } });
	}

	private static bool CmdFunc_ttEnd()
	{
		NextScript next = new NextScript();
		ADVCmds.jsonCmd.TryGetString("script", out next.m_script);
		ADVCmds.jsonCmd.TryGetString("tag", out next.m_tag);
		s_nextScript = next;

		// Each end action runs once.
		Action act = s_endAct;
		s_endAct = null;
		if (act != null) {
			act();
		}
		return true;
	}

	private static bool CmdFunc_ttNext()
	{
		Tutorial.SaveAndCheckNext(() => {
			GoScene(Tutorial.GetProgress());
		});
		return true;
	}

	private static bool CmdFunc_ttGo()
	{
		GoScene(Tutorial.GetProgress());
		return true;
	}

	public static void GoScene(Tutorial.Progress prog)
	{
		SceneLoader sl = SceneLoader.s_inst;
		string scene = prog != null ? prog.m_scene : "MyPageV2Kicker";
		switch (scene) {
		case "BattleLoad":		sl.GoBattleLoad();						break;
		case "MyPageV2Kicker":	sl.GoMyPageKicker();					break;
		case "Character_Top":	sl.GoCharacter_Top("MyPageV2Kicker");	break;
		case "Mission_Top3":	sl.GoMission_Top();						break;
		case "CommuSelect3":	sl.GoCommuSelect();						break;
		case "CommuMain":		SceneManager.LoadScene("CommuMain");	break;
		default:
			sl.SceneName = null;
			sl.AssetBundleNames = null;
			sl.AdditionBuiltinScene = null;
			sl.KickoffBuiltinScene = scene;
			sl.Go();
			break;
		}
	}
}
