using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// The test's world: a fresh engine, player data folder and game server stand-in, with the start program's scene table.
public static class World
{
	// The tutorial's lines, typed at the start by a new player (README).
	public const string TutorialLines = "\nm_titleBG\n\nbutton_new\n\n\nCH00 [sd_1]\nCH01 [sd_2]\nCH02 [sd_3]\nCH00 [sd_1]\n\n\nhit\n\n\nbutton_member\n001/texture_chara_001\n001/texture_chara_001\n001/card_empty_001\n00000000000000001\nCharacter_CardSelect/m_execut\nMission_SupportSelectSub/button_return\nbutton_return\n\nchapter1\nquest1\n001/texture_chara\n\nm_GoBottan\n\n\nCH00 [sd_1]\nCH01 [sd_2]\nCH02 [sd_3]\nCH00 [sd_1]\nCH01 [sd_2]\n\n\nhit\n\n\nakane_move/akane\nbutton_commu\n\nhit\n\n\n\n";

	// This test's data folder, and one in which the tutorial was played by its lines, made once a run: both are removed
	// when the run ends (the test's also when the next test starts).
	static string s_dir;
	static string s_played;

	static World()
	{
		AppDomain.CurrentDomain.ProcessExit += (s, e) => {
			Remove(s_dir);
			Remove(s_played);
		};
	}

	static void Remove(string dir)
	{
		if (dir != null && Directory.Exists(dir)) {
			try {
				Directory.Delete(dir, true);
			} catch (IOException) {
				// a request of the last test's still being answered wrote into it: once more when it has been
				System.Threading.Thread.Sleep(200);
				Directory.Delete(dir, true);
			}
		}
	}

	// A returning player's start: the data folder of a player who has played the tutorial, the boot, the title tapped, to
	// my page. The server's data may be set first for the case (as a server's data would be).
	public static void Start(Action data = null)
	{
		if (s_played == null) {
			Fresh();
			Boot();
			Type(TutorialLines, true);
			if (Tutorial.GetProgress() != null) {
				throw new InvalidOperationException("the tutorial's lines stopped at step " + Tutorial.GetProgress().m_no);
			}
			GameServer.Stop();
			s_played = s_dir;
			s_dir = null;
		}
		Fresh(s_played);
		data?.Invoke();
		Boot();
		Type("\nm_titleBG\n\n\n\n");
	}

	// Lines typed as at the start: each line is done, then the start's frames run. A line that names nothing active throws,
	// unless the start's own way is asked (it only reports it and goes on: the tutorial's last tap on a character is left
	// over when the battle's rolls win it a tap sooner).
	public static void Type(string lines, bool goOn = false)
	{
		foreach (string line in lines.Split('\n')) {
			if (line.Length > 0 && !goOn) Tap(line);
			else if (line.Length > 0) TypedLine.Do(line);
			Engine.Run(120);
		}
	}

	// A new world; its data folder a copy of the one given, or empty.
	public static void Fresh(string from = null)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		foreach (string f in from != null ? Directory.GetFiles(from) : new string[0]) {
			File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
		}
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Engine.Reset();
		GameServer.Stop();
		Remove(s_dir);
		s_dir = dir;
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start());
		Scenes.Register();
		// the statics a new start of the program has: an earlier test's boot filled them
		Mission_Top2.s_selectChapter = -1;
		ParamWatcher.player.Clear();
		ParamWatcher.isSetUp = false;
		ADVCmds.posDic.Clear();
		TeamInfo.jsontext = TeamInfo.missionjsontext = TeamInfo.s_supportjsontext = null;
		typeof(Tutorial).GetField("s_unsavedNo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
	}

	// The program ended where it is and started again on the same data folder: a new engine, server stand-in and statics.
	public static void Restart()
	{
		SceneManager.LoadScene("UseScriptsInAssetBundle");
		Engine.Run(2);
		GameServer.Stop();
		Fresh(s_dir);
		Boot();
	}

	// Loads the boot scene and runs until its title is up.
	public static void Boot()
	{
		SceneManager.LoadScene(0);
		Engine.Run(120);
	}

	// A line typed as at the start: a tap on the object ("Name"), a hold ("hold:Name"), text typed into a field and
	// submitted ("Name=text"), or a link followed ("link:<href>").
	public static void Tap(string line)
	{
		string wrong = TypedLine.Do(line);
		if (wrong != null) {
			throw new InvalidOperationException(wrong);
		}
	}

	// Taps each line (as Tap) once its object is up and, a button, on; then lets what it opens start.
	public static void Taps(params string[] lines)
	{
		foreach (string line in lines) {
			string name = line.Substring(line.StartsWith("hold:") ? 5 : 0).Split('=')[0];
			if (!Until(() => GameObject.Find(name) is GameObject go && (go.GetComponent<UIButton>()?.isEnabled ?? true))) {
				throw new InvalidOperationException(name + " is not up");
			}
			Engine.Run(60);
			Type(line);
		}
	}

	// My page is up when it takes taps (MyPageV2.ph 30: mainmenu read, the guide's script started, the fade in done).
	public static bool OnMyPage()
	{
		return Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30);
	}

	// The server's count of one of the player's items (0 when it has none), and a count set.
	public static long Count(string id)
	{
		var it = GameServer.State["player"]["items"].AsArray().FirstOrDefault(x => x["mst_item_id"].ToString() == id);
		return it == null ? 0 : long.Parse(it["count"].ToJsonString());
	}

	public static void SetItem(string id, long count)
	{
		foreach (var it in GameServer.State["player"]["items"].AsArray()) {
			if (it["mst_item_id"].ToString() == id) it["count"] = count;
		}
	}

	// Taps each ready character of the party by its name, as typed at the start ("CH00 [sd_1]": the holder the battle
	// names, over its model), and swipes it ("swipe:" + name) for its special once the SP gauge holds one bar, until done.
	public static bool Fight(Func<bool> done, int frames = 9000)
	{
		for (int i = 0; i < frames && !done(); i++) {
			if (BattleCtrl2.s_inst != null && BattleCtrl2.s_inst.IsWaveBattleRunning()) {
				foreach (var cc in BattleCtrl2.GetPlayers(true)) {
					if (cc == null || !cc.IsActionEnable() || cc.IsTouched()) continue;
					if (BattleCtrl2.s_inst.GetSpGaugeCount(true) >= 1 && cc.IsSpecialMagicUsable()) {
						Tap("swipe:" + cc.name);
					} else {
						Tap(cc.name);
					}
				}
			}
			Engine.Frame();
		}
		return done();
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
		UICamera.Tap(new[] { w.m_button1Base, w.m_button2Base, w.m_button3Base }[n - 1].gameObject);
		Until(() => Dialog() != w, 60);
	}

	public static bool Until(Func<bool> done, int frames = 3000)
	{
		return Engine.RunUntil(done, frames);
	}

	// ---- the talk screens (story tests) ----

	// Runs the story as the player would: each line's next button is tapped.
	public static bool Play(Func<bool> done, int frames = 900)
	{
		return Until(() => {
			string cmd = Cmd();
			if (ADVCore.ph == 30 && (cmd == "text" || cmd == "dispEventResult") && GameObject.Find("hit") != null) Tap("hit");
			return done();
		}, frames);
	}

	// The command the story player is on.
	public static string Cmd()
	{
		return ADVCmds.jsonCmd != null ? ADVCmds.jsonCmd.GetString("command") : "";
	}
}
