using System;
using System.IO;
using System.Reflection;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
	public BootTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
		Engine.Reset();
	}

	static JSONObject Master { get { return JSONObject.Parse(GameServer.Master.ToJsonString()); } }

	static BootLoader2 Loader { get { return UnityEngine.Object.FindObjectOfType<BootLoader2>(); } }

	// The boot's phase (BootLoader2.ph): 13 title up, 18 new/continue buttons shown, 24 invitation dialog open.
	static int Ph(BootLoader2 b)
	{
		return (int)typeof(BootLoader2).GetField("ph", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b);
	}

	// My page is up when it takes taps (MyPageV2.ph 30: mainmenu read, the guide's script started, the fade in done).
	static MyPageV2 UntilMyPage()
	{
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() != null && UnityEngine.Object.FindObjectOfType<MyPageV2>().ph == 30));
		return UnityEngine.Object.FindObjectOfType<MyPageV2>();
	}

	// What Application.OpenURL was handed while act ran (the stand-in logs each URL it would open).
	static string OpenedUrls(Action act)
	{
		var was = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try {
			act();
		} finally {
			Console.SetOut(was);
		}
		return log.ToString();
	}

	[Fact]
	public void NewPlayerGetsPastAWrongInvitationCodeToTheTutorial()
	{
		World.Fresh();
		GameServer.State["invite_only"] = true;
		try {
			World.Boot();
			var boot = Loader;
			World.Tap("m_titleBG");
			Assert.True(World.Until(() => Ph(boot) == 18, 600));
			World.Tap("button_new");

			// no code: the server's refusal in its dialog, then the invitation dialog
			Assert.True(World.Until(() => World.Dialog() != null, 600));
			Assert.Equal("コード：6004", World.Dialog().m_title.text);
			World.Answer(1);
			Assert.True(World.Until(() => Ph(boot) == 24, 600));
			// a wrong code: its search button (BtnOpe) stays off from its tap until the refusal's dialog has closed
			var win = boot.m_firstDlg.GetComponent<window_invitationcode>();
			var ope = win.m_search.GetComponent<BtnOpe>();
			World.Tap("m_searchID=WRONG1");
			World.Tap("m_search");
			Engine.Frame();
			Assert.False(win.m_search.enabled);
			Assert.True(World.Until(() => World.Dialog() != null, 600));
			Assert.False(win.m_search.enabled);
			World.Answer(1);
			Assert.True(World.Until(() => Ph(boot) == 24, 600));
			Assert.True(win.m_search.enabled);
			Assert.False(EndPoints.AccountState);

			// the holder's switch (mode 1) stays apart from the screen's own and from the click's
			ope.SetActive(false, 1);
			ope.ReleaseAutoDisable();
			Assert.False(win.m_search.enabled);
			ope.SetActive(true, 1);
			Assert.True(win.m_search.enabled);

			World.Tap("m_searchID=FRIEND01");
			World.Tap("m_search");
			Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Battle"), "the tutorial's first battle");
		} finally {
			GameServer.State["invite_only"] = false;
		}
		Assert.True(EndPoints.AccountState);
		Assert.Equal(UIID.get(), GameServer.State["uuid"].ToString());
	}

	[Fact]
	public void ReturningPlayerLogsInToMyPageWithTheServersNameAndLevel()
	{
		World.Fresh();
		World.Boot();
		World.Run(EndPoints.s_inst.create_user(""));
		GameServer.State["player"]["tutorialend"] = 1;
		GameServer.State["player"]["nickname"] = "Kaede";
		GameServer.State["player"]["level"] = 27;
		World.Tap("m_titleBG");
		UntilMyPage();
		Assert.Equal(GameServer.State["session_key"].ToString(), EndPoints.SessionKey);
		Assert.Equal("Kaede", ParamWatcher.player.GetString("nickname"));
		Assert.Equal("27", UnityEngine.Object.FindObjectOfType<StatusBar>().lvLabel.text);
		Assert.Equal(Master.GetObject("mst_chara").GetArray("masterJson").Length, ParamWatcher.mst_chara_array.masterJson.Length);
	}

	// A battle started at the final check, and the program ended in it: the next start (the server's state kept in the
	// player data folder) offers to resume it, and the boot's hand-over takes the saved quest, support and deck back into the battle.
	[Fact]
	public void CrashedBattleIsResumedAtBoot()
	{
		SupportTests.FinalCheck(Mission_Top2.selectTabNo.Chapters1, null).OnClickGo();
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "BattleLoad"), "battle loading");
		string hash = GameServer.State["client_data"]["crash_h0"]["value"].ToString();

		// the next start: a new engine and server stand-in, the same player data folder
		Engine.Reset();
		GameServer.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start());
		Mission_Top2.s_selectQuest = string.Empty;
		Scenes.Register();
		World.Boot();
		Assert.True(CrashWatch.IsCrashed());
		World.Tap("m_titleBG");
		Assert.True(World.Until(() => World.Dialog() != null, 600));
		Assert.Equal(MsgDlg.Find("crash_recover_0").m_message, World.Dialog().m_message.text);
		World.Answer(1);
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "BattleLoad"), "back into the battle");
		Assert.Equal("1001", BattleInfo2.s_inst.questId);
		Assert.Equal(200001, BattleInfo2.s_inst.supportUserId);
		Assert.Equal("1001", Mission_Top2.s_selectQuest);
		Assert.Equal(1, (int)CrashWatch.jo0.GetNumber("cnt"));
		Assert.NotEqual(hash, GameServer.State["client_data"]["crash_h0"]["value"].ToString());
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Battle"), "the battle");
	}

	// A returning player's title: the transfer code page, the news page, the cache clear and the continue page.
	[Fact]
	public void TitleButtonsOpenTheTransferPagesAndClearTheCaches()
	{
		World.Fresh();
		World.Login();
		Engine.Reset();
		Scenes.Register();
		World.Boot();
		string uuid = WWW.EscapeURL(UIID.create());
		string log = OpenedUrls(() => {
			World.Tap("button_regist");
			World.Tap("button_codegen");
		});
		Assert.Contains("OpenURL: https://psg.portal.example/ntv/32/reg/top?UUID=" + uuid, log);
		Assert.False(Loader.m_changephone.gameObject.activeSelf);

		World.Tap("button_info");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Webbase>() != null, 60));
		Assert.Equal(Webbase.WebDisplayMode.TITLEINFO, Webbase.displayMode);

		string master = Path.Combine(Application.persistentDataPath, "master_cache.json");
		Assert.True(File.Exists(master));
		World.Tap("button_cache");
		Assert.True(World.Until(() => World.Dialog() != null, 60));
		World.Answer(2);
		Engine.Run(30);
		Assert.False(File.Exists(master));

		log = OpenedUrls(() => World.Tap("button_continue"));
		Assert.Contains("OpenURL: https://psg.portal.example/ntv/32/update/top?UUID=" + uuid, log);
	}

	[Fact]
	public void EncryptedPrefReadsBackOnlyWithItsHash()
	{
		string hash;
		PlayerPrefsEnc.SetString("nkstrings", "battle:42", out hash);
		Assert.NotEqual("battle:42", PlayerPrefs.GetString("nkstrings"));
		Assert.Equal("battle:42", PlayerPrefsEnc.GetString("nkstrings", hash));
		Assert.Equal("none", PlayerPrefsEnc.GetString("nkstrings", PlayerPrefsEnc.Hash("other"), 0, "none"));
	}

	[Fact]
	public void DialogIdGivesItsText()
	{
		var data = MsgDlg.Find("shop_jewelsale_stop");
		Assert.Contains("販売を停止", data.m_message);
		Assert.Null(MsgDlg.Find("no_such_dialog"));
	}
}
