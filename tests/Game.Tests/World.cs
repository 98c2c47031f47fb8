using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The test's world: a fresh engine, player data folder and game server stand-in, with the start program's scene table.
public static class World
{
	public static void Fresh()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
		Engine.Reset();
		GameServer.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start());
		Scenes.Register();
		// the statics a new start of the program has: an earlier test's boot filled them
		Mission_Top2.s_selectChapter = -1;
		ParamWatcher.player.Clear();
		ParamWatcher.isSetUp = false;
		ADVCmds.posDic.Clear();
	}

	// Loads the boot scene and runs until its title is up.
	public static void Boot()
	{
		SceneManager.LoadScene(0);
		Engine.Run(120);
	}

	// A new player's account past the tutorial, logged in with the master data, as the boot leaves it (the boot itself
	// has its own test).
	public static void Login()
	{
		Boot();
		Run(EndPoints.s_inst.create_user(""));
		GameServer.State["player"]["tutorialend"] = 1;
		Run(EndPoints.s_inst.login());
		Run(EndPoints.s_inst.masterdata2());
	}

	// A line typed as at the start: a tap on the object ("Name"), what a button wired to that handler would send
	// ("Name.Method"), or text typed into a field and submitted ("Name=text").
	public static void Tap(string line)
	{
		string wrong = TypedLine.Do(line);
		if (wrong != null) {
			throw new InvalidOperationException(wrong);
		}
	}

	// The open dialog (the error dialog before the message dialog), or null.
	public static MsgDlgWindow Dialog()
	{
		return ErrDlg.s_inst.m_core.m_current ?? MsgDlg.s_inst.m_core.m_current;
	}

	// Presses button n (1–3) of the open dialog and runs until it has closed.
	public static void Answer(int n)
	{
		var w = Dialog();
		if (w == null) {
			throw new InvalidOperationException("no dialog is open");
		}
		w.SendMessage("OnClickButton" + n);
		Until(() => Dialog() != w, 60);
	}

	public static bool Until(Func<bool> done, int frames = 3000)
	{
		return Engine.RunUntil(done, frames);
	}

	// Runs a coroutine of the game's (an API call, a loader) to its end on a host object of its own.
	public static void Run(IEnumerator routine, int frames = 3000)
	{
		var host = new GameObject("test-host").AddComponent<Host>();
		UnityEngine.Object.DontDestroyOnLoad(host.gameObject);
		bool done = false;
		host.StartCoroutine(Wrap(routine, () => done = true));
		if (!Engine.RunUntil(() => done, frames)) {
			throw new TimeoutException("the coroutine did not end");
		}
	}

	static IEnumerator Wrap(IEnumerator routine, Action end)
	{
		yield return routine;
		end();
	}

	public class Host : MonoBehaviour
	{
	}

	// ---- the talk screens (story tests) ----

	// Runs the story as the player would: each line's next button is tapped.
	public static bool Play(Func<bool> done, int frames = 900)
	{
		return Until(() => {
			string cmd = Cmd();
			if (ADVCore.ph == 30 && (cmd == "text" || cmd == "dispEventResult") && GameObject.Find("nextBtn") != null) Tap("nextBtn.Click");
			return done();
		}, frames);
	}

	// The command the story player is on.
	public static string Cmd()
	{
		return ADVCmds.jsonCmd != null ? ADVCmds.jsonCmd.GetString("command") : "";
	}

	// A screen's phase (its private ph field).
	public static int Ph(object o)
	{
		return (int)o.GetType().GetField("ph", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(o);
	}
}
