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
	}

	// Loads the boot scene and runs until its title is up.
	public static void Boot()
	{
		SceneManager.LoadScene(0);
		Engine.Run(120);
	}

	// A new player's account, logged in with the master data, as the boot leaves it (the boot itself has its own test).
	public static void Login()
	{
		Boot();
		Run(EndPoints.s_inst.create_user(""));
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

	// Runs the story as the player and the scene would: each line's next button is tapped, the fade tweens end, and the
	// event result screen's root carries its scene's tag.
	public static bool Play(Func<bool> done, int frames = 900)
	{
		return Until(() => {
			string cmd = ADVCore.ph == 30 && ADVCmds.jsonCmd != null ? ADVCmds.jsonCmd.GetString("command") : "";
			foreach (var a in UnityEngine.Object.FindObjectsOfType<ADVCmds>()) {
				if (cmd.StartsWith("fade")) a.CBTweenFinish();
				if (cmd == "text" || cmd == "dispEventResult") a.nextBtn.Click();
			}
			foreach (var r in UnityEngine.Object.FindObjectsOfType<CommuEventResult>()) r.gameObject.tag = "CommuEventResultRoot";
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

	// The talk's answer buttons, as its scene holds them: the button prefab, and places for one, two and three answers.
	public static void AnswerSlots(ADVSel2Ctrl c)
	{
		var btn = new GameObject("answer").AddComponent<ADVSel2>();
		btn.label = btn.gameObject.AddComponent<UILabel>();
		btn.tw = btn.gameObject.AddComponent<TweenCtrl>();
		c.selprefab = btn.gameObject;
		var pos = new Transform[3][];
		for (int n = 0; n < 3; n++) {
			pos[n] = new Transform[n + 1];
			for (int i = 0; i <= n; i++) {
				pos[n][i] = new GameObject("pos" + n + i).transform;
			}
		}
		c.pos1 = pos[0];
		c.pos2 = pos[1];
		c.pos3 = pos[2];
		typeof(ADVSel2Ctrl).GetField("positions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(c, pos);
	}

	// The select screen's character slots, as its scene holds them: a layout for one, two and three characters, each with
	// its character, enemy (training) and event parts.
	public static void CharaSlots(CommuSelCtrl3 sel)
	{
		var rows = new CommuSel_CS[3][];
		for (int n = 0; n < 3; n++) {
			rows[n] = new CommuSel_CS[n + 1];
			for (int i = 0; i <= n; i++) {
				var cs = new GameObject("slot" + n + i).AddComponent<CommuSel_CS>();
				cs.chara_status_root = new CommuSel_CS.CharaStatus { root = new GameObject("root"), fxPos = new GameObject("fx"), top = new GameObject("top"),
					sprHeart = new GameObject("heart").AddComponent<UISprite>(), sprBar = new GameObject("bar").AddComponent<UISprite>(),
					labLv = new GameObject("lv").AddComponent<UILabel>(), labCP = new GameObject("cp").AddComponent<UILabel>(), twcHeartFx = new GameObject("tw").AddComponent<TweenCtrl>() };
				cs.enemy_status_root = new CommuSel_CS.EnemyStatus { root = new GameObject("root"), fxPos = new GameObject("fx"),
					sprElement = new GameObject("element").AddComponent<UISprite>(), labBP = new GameObject("bp").AddComponent<UILabel>(), labStage = new GameObject("stage").AddComponent<UILabel>() };
				cs.event_status_root = new CommuSel_CS.EventStatus { root = new GameObject("root"), fxPos = new GameObject("fx"), labCP = new GameObject("cp").AddComponent<UILabel>() };
				rows[n][i] = cs;
			}
		}
		sel.charStat0 = rows[0];
		sel.charStat1 = rows[1];
		sel.charStat2 = rows[2];
		typeof(CommuSelCtrl3).GetField("charStats", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(sel, rows);
	}
}
