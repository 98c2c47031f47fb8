using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The battle of issue 6: quest battle, PvP, relay, and the formulas and turn order beneath them.
public class BattleTests
{
	static string Phase()
	{
		if (BattleCtrl2.s_inst == null) return "-";
		return typeof(BattleCtrl2).GetField("m_procPhase", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BattleCtrl2.s_inst).ToString();
	}

	static void Log(string s) { System.IO.File.AppendAllText("/tmp/t3/log.txt", s + "\n"); }

	static BattleCtrl2_Main Main() { return UnityEngine.Object.FindObjectOfType<BattleCtrl2_Main>(); }

	static string Side(bool p)
	{
		var cs = BattleCtrl2.GetPlayers(p);
		if (cs == null) return "null";
		return string.Join(",", cs.Select(c => c == null ? "x" : c.hp + "/" + c.hpmax));
	}

	[Fact]
	public void QuestBattleIsWonAndRewarded()
	{
		World.Fresh();
		World.Login();
		Mission_Top2.s_selectQuest = "1001";
		Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Chapters1);
		World.Run(EndPoints.s_inst.support_select("1001"));
		TeamInfo.jsontext = EndPoints.s_inst.text;
		TeamInfo.s_selectSupport = 0;
		SceneManager.LoadScene("Mission_FinalCheck");
		bool up = World.Until(() => Mission_FinalCheck.s_inst != null && Mission_FinalCheck.s_inst.m_GoBottan.isEnabled, 600);
		Log("fc up " + up + " scene " + SceneManager.GetActiveScene().name);
		World.Tap("Mission_FinalCheck.OnClickGo");
		bool bt = World.Until(() => BattleCtrl2.s_inst != null, 1200);
		Log("battle " + bt + " scene " + SceneManager.GetActiveScene().name + " bp " + GameServer.State["player"]["bp"]);
		for (int i = 0; i < 60; i++) {
			Engine.Run(100);
			Log("STATE f" + Time.frameCount + " scene " + SceneManager.GetActiveScene().name + " phase " + Phase() + " P " + Side(true) + " E " + Side(false)
				+ " sp " + (Main() == null ? -1 : Main().GetSpGaugeCountF(true)) + " no " + (Main() == null ? -1 : Main().GetActionNo()));
		}
		Log("server " + GameServer.State["player"].ToJsonString());
	}
}
