using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;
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

	// A quest battle up and running (as BattleTests reaches it), for the battle's popups, banners and skill plates.
	static void Battle()
	{
		World.Fresh();
		World.Login();
		Mission_Top2.s_selectQuest = "1001";
		Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Chapters1);
		Mission_FinalCheck.s_FinalCheckMode = Mission_FinalCheck.FinalCheckMode.FCM_NORMAL;
		World.Run(EndPoints.s_inst.support_select("1001"));
		TeamInfo.jsontext = EndPoints.s_inst.text;
		TeamInfo.s_selectSupport = 0;
		SceneManager.LoadScene("Mission_FinalCheck");
		Assert.True(World.Until(() => Mission_FinalCheck.s_inst != null && Mission_FinalCheck.s_inst.m_GoBottan.isEnabled));
		World.Tap("Mission_FinalCheck.OnClickGo");
		Assert.True(World.Until(() => BattleUI2.s_inst != null));
		Assert.True(World.Until(() => BattleCtrl2.s_inst.IsWaveBattleRunning()));
	}

	// Frames (in seconds) until done, at most 10 s.
	static float Seconds(Func<bool> done)
	{
		int frames = 0;
		while (!done() && frames < 300) {
			Engine.Frame();
			frames++;
		}
		return frames * Engine.FrameStep;
	}

	[Fact]
	public void RecoverPopupShowsForItsTimeAfterItsInAndGoesAfterItsOut()
	{
		Battle();
		PopupRoot root = BattleUI2.s_inst.CreateRecoverUI("120", BattleCtrl2.GetPlayers(true)[0], Vector3.zero);
		var tweens = root.GetComponentsInChildren<TweenColor>(true);
		var inTw = tweens.Single(t => t.tweenGroup == (int)InOut.IN);
		var outTw = tweens.Single(t => t.tweenGroup == (int)InOut.OUT);
		Assert.True(inTw.enabled);
		Assert.Equal(BattleUI2.s_inst.m_damageRoot.transform, root.transform.parent);
		// in 1 s, then the display time (2 s), then the out
		Assert.InRange(Seconds(() => outTw.enabled), 2.9f, 3.2f);
		Assert.Equal("120", root.GetComponentInChildren<PopupRecover>().m_valueLabel.text);
		Assert.InRange(Seconds(() => root == null), 0.4f, 0.7f);
	}

	[Fact]
	public void ClearBannerEndsWhenItsTweensHaveRun()
	{
		Battle();
		BattleUI2.s_inst.StartQuestFinishTelop(0);
		// the banner's tween (1 s) restarted by In, then the 0.2 s wait
		Assert.InRange(Seconds(() => BattleUI2.s_inst.GetQuestFinishTelopResult()), 1.1f, 1.4f);
	}

	[Fact]
	public void SkillPlateHoldsTheScriptUntilItsTweensEnd()
	{
		Battle();
		var label = ADVBattle.s_inst.skillLabel;
		Assert.False(ADVCmds.ExecCmd(JSONObject.Parse("{\"command\":\"dispSkillName\",\"side\":\"R\",\"name\":\"Fire\",\"info\":\"All foes\",\"wait\":true}")));
		Assert.Equal("Fire", label.labNameR.text);
		Assert.Equal("All foes", label.labInfoR.text);
		Assert.InRange(Seconds(() => !ADVCore.waitFunc()), 0.9f, 1.2f);
		Assert.Equal(1, label.twcR.curGN);
		Assert.False(ADVCmds.ExecCmd(JSONObject.Parse("{\"command\":\"undispSkillName\",\"side\":\"R\",\"wait\":true}")));
		Assert.InRange(Seconds(() => !ADVCore.waitFunc()), 0.4f, 0.7f);
		Assert.Equal(3, label.twcR.curGN);
	}

	[Fact]
	public void LevelUpNoticeHoldsTheResultUntilItHidesItself()
	{
		Battle();
		var man = ADVBattle.s_inst.expResultMan;
		var notice = man.lvups[0];
		Assert.False(notice.gameObject.activeSelf);

		man.DispLevelUp(0, true);		// as a panel's counter does when the level changes
		Assert.True(notice.gameObject.activeSelf);
		Assert.False(ADVCmds.ExecCmd(JSONObject.Parse("{\"command\":\"waitExp\"}")));
		// in 0.5 s, held 1 s, out 0.5 s
		Assert.InRange(Seconds(() => !ADVCore.waitFunc()), 1.9f, 2.2f);
		Assert.False(notice.gameObject.activeSelf);
		Assert.Equal(0, notice.m_base.curGN);
	}
}
