using System;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The talk screens' other modes: commu events with their point talks and chance time, and comments.
public class StoryEventTests
{
	// Past my page (which sets up the story player's data), as the player comes.
	static void ToMyPage()
	{
		World.Fresh();
		World.Login();
		SceneLoader.s_inst.GoMyPage();
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30));
	}

	static CommuSelCtrl3 Select()
	{
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != null));
		return UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>();
	}

	// The talk in CommuMain: its lines, and the first answer of its choice.
	static void Talk()
	{
		Assert.True(World.Play(() => World.Cmd() == "sel2" && GameObject.Find("0") != null));
		World.Tap("0");
	}

	// An event from the quest list (the event tab, the first event's talk button): its point talk plays first and is marked
	// read; a character's event talk pays its cost and gives its points (event_communities, event_community); a new visit
	// turns the server's chance time on.
	[Fact]
	public void CommuEventPlays()
	{
		ToMyPage();
		GameServer.State["event_communities"]["chance_hours"] = System.Text.Json.Nodes.JsonNode.Parse("[0, 48]");	// a window open now
		World.Tap("button_event");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Mission_Top2>() is Mission_Top2 m && m.m_isLoadEnd), "event tab is up");
		World.Tap("button_sub");
		Talk();
		Assert.Equal("talk=event&chara=2", ADVCtrl.s_htmlUrl);
		var sel = Select();
		Assert.True(World.Play(() => World.Ph(sel) == 3010 && World.Cmd() == "selChara"));
		Assert.Contains("\"point\":0", PlayerPrefs.GetString("commuevent"));
		// a tap on the first character's slot
		World.Tap("charStat1/0/touch");
		Talk();
		sel = Select();
		Assert.True(World.Play(() => World.Ph(sel) == 3010));
		Assert.Equal(27, (long)GameServer.State["player"]["cp"]);
		Assert.Equal(10, ParamWatcher.GetItemCount("event_point"));
		// a new visit: the chance telop plays with the fade-in and ends; the timer runs 30 minutes at most
		CommuSelCtrl3.eventNew = true;
		SceneLoader.s_inst.GoCommuEventSelect(CommuSelCtrl3.eventInfo, null);
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != sel && UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != null));
		sel = Select();
		var telop = UnityEngine.Object.FindObjectOfType<ADVComuSel>().telop_panel.transform;
		Assert.True(World.Play(() => telop.childCount > 0));
		UnityEngine.Object.Destroy(telop.GetChild(0).gameObject);
		Assert.True(World.Play(() => World.Ph(sel) == 3010));
		Assert.True(sel.twcTimerRoot.gameObject.activeSelf);
		Assert.InRange((sel.commuselTimer.endTime - ParamWatcher.GetDateTimeUtcNow()).TotalMinutes, 29, 30);
	}

	// Quest list → training tab → training select (trainings) → a trainer → support select (training_support_select) →
	// final check → go: the training battle starts with the trainer's quest.
	[Fact]
	public void TrainingLeadsToItsBattle()
	{
		ToMyPage();
		Mission_Top2.s_selectChapter = -1;		// as a new start has them
		TeamInfo.jsontext = null;
		TeamInfo.s_supportjsontext = null;
		World.Tap("button_duty");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Mission_Top2>() is Mission_Top2 m && m.m_isLoadEnd));
		var top = UnityEngine.Object.FindObjectOfType<Mission_Top2>();
		top.SendMessage("OnPressTab", top.m_tabTraining.gameObject);
		Engine.Frame();		// the old list's rows go
		World.Tap("chapter1");
		var sel = Select();
		Assert.True(World.Play(() => World.Ph(sel) == 1010 && World.Cmd() == "selChara"));
		World.Tap("charStat0/0/touch");
		Assert.True(World.Play(() => GameObject.Find("m_ListGrid/001") != null && !SceneLoader.s_inst.IsFadeExec()));
		Assert.Equal("t01", Mission_Top2.s_selectQuest);
		GameObject.Find("Mission_SupportSelectSub").SendMessage("OnPressItem", GameObject.Find("m_ListGrid/001"));
		Assert.True(World.Until(() => Mission_FinalCheck.s_inst != null && Mission_FinalCheck.s_inst.m_GoBottan.isEnabled));
		World.Tap("Mission_FinalCheck.OnClickGo");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "BattleLoad"));
		Assert.Equal("t01", GameServer.State["battle"]["quest_id"].ToString());
		Assert.True(BattleInfo2.s_inst.isTraining);
		// the battle won (its play belongs to the battle's tests): the result reports it with trainingwin
		long exp = (long)GameServer.State["player"]["exp"];
		Assert.True(World.Until(() => BattleCtrl2.s_inst != null && BattleUI2.s_inst != null));
		Assert.True(World.Until(() => BattleCtrl2.s_inst.IsWaveBattleRunning()));
		BattleCtrl2.s_inst.BattleEnd(BattleCtrl2.Result.ForceWin);
		Assert.True(World.Until(() => GameServer.State["battle"] == null));
		Assert.Equal(exp + 50, (long)GameServer.State["player"]["exp"]);
	}

	// The quest list's training tab → its comment entry → a tap on a character on the select's stage → the topic's talk →
	// a comment over the length limit is cut to it and sent (topicwrite).
	[Fact]
	public void CommentIsWritten()
	{
		ToMyPage();
		World.Tap("button_duty");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Mission_Top2>() is Mission_Top2 m && m.m_isLoadEnd));
		World.Tap("m_tabTraining");
		Engine.Frame();		// the old list's rows go
		World.Tap("chapter2");
		var sel = Select();
		Assert.True(World.Play(() => World.Ph(sel) == 2010 && World.Cmd() == "selChara"));
		World.Tap("akane_move/akane");
		Talk();
		string title = ADVCtrl.topic_title;		// the day's topic, which the talk is about
		int cp = ADVCtrl.require_cp;
		Assert.True(World.Play(() => GameObject.Find("m_searchID") != null));
		// over the field's limit the send button is off
		int sent = GameServer.State["topics"].AsArray().Count;
		World.Tap("m_searchID=Autumn, for the long evenings and the food");
		World.Tap("m_search");
		Engine.Run(30);
		Assert.Equal(sent, GameServer.State["topics"].AsArray().Count);
		World.Tap("m_searchID=Autumn evenings");
		World.Tap("m_search");
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<Mission_Top2>() != null));
		var topics = GameServer.State["topics"].AsArray();
		Assert.Equal("Autumn evenings", (string)topics[topics.Count - 1]["comment"]);
		Assert.Equal(title, (string)topics[topics.Count - 1]["title"]);
		Assert.Equal(30 - cp, (long)GameServer.State["player"]["cp"]);
	}

	// The point talk is the highest one the held event points unlock that was not read yet; a read one is kept in the prefs.
	[Fact]
	public void PointTalkIsTheHighestUnlockedUnread()
	{
		World.Fresh();
		GameServer.State["player"]["items"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("{\"mst_item_id\":\"ev2_point\",\"count\":25}"));
		World.Login();
		var ev = JSONObject.Parse("{\"point_mst_item_id\":\"ev2_point\",\"enddate\":\"2099-12-31 23:59:59\",\"point_community\":[{\"point\":10,\"script\":\"a\"},{\"point\":20,\"script\":\"b\"},{\"point\":30,\"script\":\"c\"}]}");
		Assert.True(PointCommu.GetData(ev));
		Assert.Equal("b", PointCommu.GetPointCommu(ev).GetString("script"));
		PointCommu.SaveData(20);
		Assert.False(PointCommu.GetData(ev));
		Assert.Null(PointCommu.GetPointCommu(ev));
		Assert.False(PointCommu.GetData(JSONObject.Parse("{\"point_mst_item_id\":\"ev2_point\",\"point_community\":[]}")));
	}

	// The word check refuses a colour code ("[" six hex digits "]"), and a refused comment is not sent: its error shows.
	[Fact]
	public void RefusedCommentIsNotSent()
	{
		Assert.True(window_changename.CheckInputWord("Hello"));
		Assert.False(window_changename.CheckInputWord("hi [ff0000]red"));
		Assert.True(window_changename.CheckInputWord("[ffzz00]"));
		Assert.True(window_changename.CheckInputWord("[ff00]"));
		World.Fresh();
		World.Login();
		SceneManager.LoadScene("InputComment");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<window_inputcomment>() != null));
		var win = UnityEngine.Object.FindObjectOfType<window_inputcomment>();
		int status = -1;
		InputComment.act = (st, s) => status = st;
		World.Tap("m_searchID=[FF0000]red");
		World.Tap("m_search");
		Assert.True(World.Until(() => World.Dialog() != null, 60));
		World.Answer(1);
		Assert.True(World.Until(() => status >= 0, 60));
		Assert.Equal(4072, status);
		Assert.Single(GameServer.State["topics"].AsArray());
	}
}
