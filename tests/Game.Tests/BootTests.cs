using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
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
		World.Boot();
		World.Tap("m_titleBG");
		Assert.True(World.Until(() => GameObject.Find("button_new") != null, 600));
		World.Tap("button_new");

		// no code: the server's refusal in its dialog, then the invitation dialog
		Assert.True(World.Until(() => World.Dialog() != null, 600));
		Assert.Equal("コード：6004", World.Dialog().m_title.text);
		World.Answer(1);
		Assert.True(World.Until(() => GameObject.Find("m_searchID") != null, 600));
		// a wrong code: the refusal's dialog, then the invitation dialog again
		World.Tap("m_searchID=WRONG1");
		World.Tap("m_search");
		Assert.True(World.Until(() => World.Dialog() != null, 600));
		World.Answer(1);
		Assert.True(World.Until(() => GameObject.Find("m_searchID") != null, 600));

		World.Tap("m_searchID=FRIEND01");
		World.Tap("m_search");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Battle"), "the tutorial's first battle");
		Assert.Equal(UIID.get(), GameServer.State["uuid"].ToString());
	}

	[Fact]
	public void ReturningPlayerLogsInToMyPageWithTheServersLevelAndBP()
	{
		World.Start();
		Assert.True(World.OnMyPage());
		var bar = UnityEngine.Object.FindObjectOfType<StatusBar>();
		Assert.Equal(GameServer.State["player"]["level"].ToString(), bar.lvLabel.text);
		Assert.Equal(GameServer.State["player"]["bp"].ToString(), GameObject.Find("bpLabel").GetComponent<UILabel>().text);
	}

	// A battle started at the final check, and the program ended in it: the next start (the server's state kept in the
	// player data folder) offers to resume it, and the boot's hand-over takes the saved quest back into the battle.
	[Fact]
	public void CrashedBattleIsResumedAtBoot()
	{
		World.Start();
		World.Type("button_duty\n\nchapter1\nquest1\n001/texture_chara\n\nm_GoBottan\n");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Battle"), "the battle");
		string hash = GameServer.State["client_data"]["crash_h0"]["value"].ToString();

		World.Restart();
		World.Tap("m_titleBG");
		Assert.True(World.Until(() => World.Dialog() != null, 600));
		Assert.Equal(MsgDlg.Find("crash_recover_0").m_message, World.Dialog().m_message.text);
		World.Answer(1);
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Battle"), "back into the battle");
		Assert.Equal("1001", BattleInfo2.s_inst.questId);
		Assert.NotEqual(hash, GameServer.State["client_data"]["crash_h0"]["value"].ToString());
	}

	// A returning player's title: the bridge and the transfer code page leave for the browser, and the app comes back to a
	// title that takes the tap to my page; the menu's transfer page does the same and its return works again.
	[Fact]
	public void BridgeAndTransferPageLeaveAndComeBack()
	{
		World.Start();
		World.Restart();
		string uuid = WWW.EscapeURL(UIID.get());
		Assert.Contains("OpenURL: http://portal.example/", OpenedUrls(() => World.Type("m_Bridge\n")));
		Assert.Contains("OpenURL: https://psg.portal.example/ntv/32/reg/top?UUID=" + uuid, OpenedUrls(() => World.Type("button_regist\nbutton_codegen\n")));
		Assert.Null(GameObject.Find("m_changephone"));
		Assert.False(MsgDlg.IsBgOpening());
		World.Type("m_titleBG\n");
		Assert.True(World.OnMyPage(), "my page");

		Assert.Contains("reg/top?UUID=" + uuid, OpenedUrls(() => World.Type("button_menu\n\nbutton_changephone\n\nbutton_codegen\n")));
		World.Type("m_return\n");
		Assert.True(World.OnMyPage(), "back from the menu");
	}

	// The title's news page, the cache clear and the continue page.
	[Fact]
	public void TitleNewsPageCacheClearAndContinue()
	{
		World.Start();
		World.Restart();
		World.Tap("button_info");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Webbase>() != null, 60));
		Assert.Equal("head_news", UnityEngine.Object.FindObjectOfType<Webbase>().m_title.spriteName);

		string master = Path.Combine(Application.persistentDataPath, "master_cache.json");
		Assert.True(File.Exists(master));
		World.Tap("button_cache");
		Assert.True(World.Until(() => World.Dialog() != null, 60));
		World.Answer(2);
		Engine.Run(30);
		Assert.False(File.Exists(master));

		string log = OpenedUrls(() => World.Tap("button_continue"));
		Assert.Contains("OpenURL: https://psg.portal.example/ntv/32/update/top?UUID=" + WWW.EscapeURL(UIID.get()), log);
	}

	// The crash report of the last run, read at the boot.
	[Fact]
	public void CrashReportOfTheLastRunIsPostedAtBoot()
	{
		World.Fresh();
		Directory.CreateDirectory(Application.persistentDataPath);
		string report = Path.Combine(Application.persistentDataPath, "crash_report.txt");
		File.WriteAllText(report, "System.NullReferenceException at BattleCtrl2.Update");
		World.Boot();
		Assert.False(File.Exists(report));
		var log = GameServer.State["logs"].AsArray().Single();
		Assert.Equal("crash", log["tag"].ToString());
		Assert.Equal("System.NullReferenceException at BattleCtrl2.Update", log["text"].ToString());
	}

	[Fact]
	public void EncryptedPrefReadsBackOnlyWithItsHash()
	{
		World.Fresh();
		string hash;
		PlayerPrefsEnc.SetString("nkstrings", "battle:42", out hash);
		Assert.NotEqual("battle:42", PlayerPrefs.GetString("nkstrings"));
		Assert.Equal("battle:42", PlayerPrefsEnc.GetString("nkstrings", hash));
		Assert.Equal("none", PlayerPrefsEnc.GetString("nkstrings", PlayerPrefsEnc.Hash("other"), 0, "none"));
	}
}
