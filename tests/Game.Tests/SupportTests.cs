using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Support select and final check (issue 8, job 12) up to the battle's start.
public class SupportTests
{
	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	// My page → quests → the first quest → support select: a friend chosen → final check → go: the battle call
	// reaches the server with that friend, and the game goes on to the battle's loading scene.
	[Fact]
	public void SupportChosenAndBattleStarted()
	{
		World.Fresh();
		Mission_Top2.s_selectChapter = -1;		// as a new start has it
		World.Login();
		SceneLoader.s_inst.GoMyPage();
		Assert.True(World.Until(() => Find<MyPageV2>() is MyPageV2 p && p.ph == 30 && p.isGo), "my page is up");
		World.Tap("button_duty");
		Assert.True(World.Until(() => Find<Mission_Top2>() is Mission_Top2 m && m.m_isLoadEnd), "quest list is up");
		World.Tap("chapter1");
		World.Tap("quest1");
		Assert.True(World.Until(() => GameObject.Find("Mission_SupportSelectSub/m_ListGrid/001") != null && !SceneLoader.s_inst.IsFadeExec()), "supports listed");
		Assert.Equal(ShortCutCtrl.MissionPh.SupportSel, ShortCutCtrl.missionPh);

		Assert.Equal("Ren", GameObject.Find("Mission_SupportSelectSub/m_ListGrid/001").GetComponent<chararoot>().m_name.text);
		World.Tap("001/texture_chara");
		Assert.True(World.Until(() => Mission_FinalCheck.s_inst != null && Mission_FinalCheck.s_inst.m_GoBottan.isEnabled), "final check is up");
		Assert.Equal(200002, TeamInfo.s_selectSupport);

		int bp = int.Parse(GameServer.State["player"]["bp"].ToString());
		World.Tap("m_GoBottan");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "BattleLoad"), "battle loading");
		Assert.Equal("1001", GameServer.State["battle"]["quest_id"].ToString());
		Assert.Equal(bp - 1, int.Parse(GameServer.State["player"]["bp"].ToString()));
		Assert.Equal(200002, BattleInfo2.s_inst.supportUserId);
		Mission_Top2.s_selectChapter = -1;		// the next test's quest list opens on its chapters
	}

	// The final check for quest 1001 with the first support, reached as the support list leaves it; tab is the quest list's tab.
	internal static Mission_FinalCheck FinalCheck(Mission_Top2.selectTabNo tab, string condition)
	{
		World.Fresh();
		World.Login();
		Mission_Top2.s_selectQuest = "1001";
		Mission_Top2.s_selectUseDecksCount = 0;
		Mission_Top2.saveTabNo(tab);
		BattleInfo2.s_inst.SetEventData(condition == null ? null : Boomlagoon.JSON.JSONObject.Parse(condition));
		World.Run(EndPoints.s_inst.support_select("1001"));
		TeamInfo.jsontext = EndPoints.s_inst.text;
		TeamInfo.s_selectSupport = 200001;
		Mission_FinalCheck.s_FinalCheckMode = Mission_FinalCheck.FinalCheckMode.FCM_NORMAL;
		SceneManager.LoadScene("Mission_FinalCheck");
		Assert.True(World.Until(() => Mission_FinalCheck.s_inst != null && Mission_FinalCheck.s_inst.m_GoBottan.isEnabled), "final check is up");
		Engine.Run(30);		// the fade in
		return Mission_FinalCheck.s_inst;
	}

	// An event's deck rule the deck breaks (rarity total over the event's limit) keeps Go from starting the battle;
	// the rule's name is shown, and the require list is judged on the deck's characters.
	[Fact]
	public void DeckRuleRefusesTheBattle()
	{
		var fc = FinalCheck(Mission_Top2.selectTabNo.Events, "{\"mst_deck_rule_id\":\"dr_akane\",\"total_rare_max\":1}");
		Assert.Equal("Akane required", fc.m_condition.text);
		World.Tap("m_GoBottan");
		Engine.Run(60);
		Assert.Null(GameServer.State["battle"]);
		Assert.Equal("Mission_FinalCheck", SceneManager.GetActiveScene().name);

		var rule = Boomlagoon.JSON.JSONObject.Parse("{\"mst_deck_rule_id\":\"dr_akane\"}");
		Assert.True(fc.GetConditionDeckNo(rule, Boomlagoon.JSON.JSONObject.Parse("{\"charas\":[{\"mst_chara_id\":\"2\",\"position\":1},{\"mst_chara_id\":\"1\",\"position\":2}]}")));
		Assert.False(fc.GetConditionDeckNo(rule, Boomlagoon.JSON.JSONObject.Parse("{\"charas\":[{\"mst_chara_id\":\"2\",\"position\":1}]}")));
		Assert.False(fc.GetConditionDeckNo(rule, Boomlagoon.JSON.JSONObject.Parse("{\"charas\":[{\"mst_chara_id\":\"1\",\"position\":1},{\"mst_chara_id\":\"1\",\"position\":2}]}")));
	}

	// Too little BP: the server refuses the battle, its error dialog names it, and the game goes back to the quest list.
	[Fact]
	public void ShortBPGetsTheServersError()
	{
		var fc = FinalCheck(Mission_Top2.selectTabNo.Chapters1, null);
		GameServer.State["player"]["bp"] = 0;
		World.Tap("m_GoBottan");
		Assert.True(World.Until(() => ErrDlg.IsOpening()), "error dialog");
		Assert.Equal(MsgDlg.Find("sa_error_4009").m_message, ErrDlg.s_inst.m_core.m_current.m_message.text);
		World.Answer(1);
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Mission_Top3"), "back to the quests");
		Assert.Null(GameServer.State["battle"]);
		Assert.Equal("0", GameServer.State["player"]["bp"].ToString());
	}
}
