using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The small helper classes, each read through a screen that uses it.
public class HelperClassTests
{
	static BootLoader2 Loader { get { return UnityEngine.Object.FindObjectOfType<BootLoader2>(); } }

	static int Ph(BootLoader2 b)
	{
		return (int)typeof(BootLoader2).GetField("ph", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b);
	}

	static TweenColor Tween(GameObject go, int group, float duration)
	{
		var tw = go.AddComponent<TweenColor>();
		tw.tweenGroup = group;
		tw.duration = duration;
		return tw;
	}

	[Fact]
	public void TweenCtrlGroupHoldsTheTitleUntilItsTweensEnd()
	{
		World.Fresh();
		SceneManager.LoadScene(0);
		Engine.Run(1);
		var boot = Loader;
		// the title's in (group 1, 2 s) and out (group 3); a child with a TweenCtrl of its own is left to it
		Tween(boot.m_title.gameObject, 1, 2f);
		var outTw = Tween(boot.m_title.gameObject, 3, 0.5f);
		var own = new GameObject("touch");
		own.transform.SetParent(boot.m_title.transform, false);
		own.AddComponent<TweenCtrl>();
		Tween(own, 1, 100f);

		Assert.True(World.Until(() => Ph(boot) == 10, 300));
		int frames = 0;
		while (Ph(boot) == 10 && frames < 300) {
			Engine.Frame();
			frames++;
		}
		Assert.InRange(frames * Engine.FrameStep, 1.9f, 2.2f);
		Assert.Equal(1, boot.m_title.curGN);
		Assert.False(outTw.enabled);
	}

	[Fact]
	public void BtnOpeKeepsTheSearchButtonOffUntilTheCodeIsRefused()
	{
		World.Fresh();
		GameServer.RequireInviteCode = true;
		try {
			World.Boot();
			World.Dialogs();
			var boot = Loader;
			World.Tap("BootLoader2.OnClickBG");
			Assert.True(World.Until(() => Ph(boot) == 18, 600));
			World.Tap("BootLoader2.OnClickNew");
			Assert.True(World.Until(() => World.Dialog() != null, 600));
			World.Answer(1);
			Assert.True(World.Until(() => Ph(boot) == 24, 600));

			var win = boot.m_firstDlg.GetComponent<window_invitationcode>();
			var ope = win.m_search.GetComponent<BtnOpe>();
			ope.m_autoDisable = true;
			win.m_searchID.value = "WRONG1";
			UICamera.Tap(win.m_search.gameObject);
			win.OnClickCreateUser();
			Engine.Frame();
			Assert.False(win.m_search.enabled);
			Assert.True(World.Until(() => World.Dialog() != null, 600));
			Assert.False(win.m_search.enabled);
			World.Answer(1);
			Assert.True(World.Until(() => Ph(boot) == 24, 600));
			Assert.True(win.m_search.enabled);

			// the holder's switch (mode 1) stays apart from the screen's own and from the click's
			ope.SetActive(false, 1);
			ope.ReleaseAutoDisable();
			Assert.False(win.m_search.enabled);
			ope.SetActive(true, 1);
			Assert.True(win.m_search.enabled);
		} finally {
			GameServer.RequireInviteCode = false;
		}
	}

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
}
