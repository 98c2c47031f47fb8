using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The selects' other modes: commu events with their point talks and chance time, trainings, comments.
public class StoryEventTests
{
	static string Label(string path) { return StoryTests.Label(path); }

	// The select screen (the talk before it tapped through) waiting for a tap on a character of its stage.
	static void Select(string chara)
	{
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != null && World.Cmd() == "selChara" && GameObject.Find(chara) != null, 3000), "the select's stage");
		Engine.Run(60);
	}

	static bool Shown(string text)
	{
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.text == text);
	}

	static long Points()
	{
		return GameServer.State["player"]["items"].AsArray().Where(i => (string)i["mst_item_id"] == "event_point").Sum(i => (long)i["count"]);
	}

	// The event tab's first event, in its chance time, by a player holding 10 of its points: its 10-point talk plays first,
	// with the extra talk's telop; a tap on Akane on the select's stage → her event talk pays its cost and gives its points
	// times the chance-time bonus, which the result shows and the select's points count up to (the return reaching the
	// 20-point talk, which is kept as read); a new visit from the quest
	// list opens with the chance-time notice, which ends itself, and the timer runs.
	[Fact]
	public void ChanceTimeEventTalkMultipliesItsPoints()
	{
		World.Start(() => {
			GameServer.State["event_communities"]["chance_hours"] = JsonNode.Parse("[0, 48]");	// a window open now
			GameServer.State["player"]["items"].AsArray().First(i => (string)i["mst_item_id"] == "event_point")["count"] = 10L;
		});
		World.Type("button_event\n\n");
		World.Tap("button_sub");
		bool telop = false;
		Assert.True(World.Until(() => (telop |= GameObject.Find("CommuExTelop") != null) && World.Cmd() == "text"), "the point talk with its telop");
		Assert.Equal("You have gathered 10 points! Thank you for helping out.", Label("labelTextArea(Clone)"));
		World.Tap("hit");
		Select("akane_move/akane");
		Assert.Equal("10", Label("eventpoint_point"));
		World.Tap("akane_move/akane");
		Assert.True(World.Play(() => World.Cmd() == "sel2" && GameObject.Find("0") != null), "the event talk's choice");
		World.Tap("0");
		// the result's row: the talk's points and the chance-time bonus
		Assert.True(World.Play(() => World.Cmd() == "dispEventResult" && Shown("X1.5") && Shown("15")), "the result");
		Assert.Equal(25, Points());
		Assert.Equal(27, (long)GameServer.State["player"]["cp"]);
		Select("akane_move/akane");
		Assert.True(World.Until(() => Label("eventpoint_point") == "25"), "the select's points count up");
		World.Tap("button_back");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Mission_Top3" && GameObject.Find("button_sub") != null), "the quest list");
		Engine.Run(60);
		World.Tap("button_sub");
		bool notice = false;
		Assert.True(World.Until(() => (notice |= GameObject.Find("telop_chance(Clone)") != null) && World.Cmd() == "selChara" && GameObject.Find("telop_chance(Clone)") == null), "the chance-time notice ends");
		Assert.Equal("29", Label("labMin"));
	}

	// The event's battle, won by taps: the result's window of the points it gives, then the point talk that they reach.
	[Fact]
	public void EventBattleGivesPointsForThePointTalk()
	{
		World.Start();
		World.Type("button_event\n\nchapter1\nquest1\n001/texture_chara\n\nm_GoBottan\n");
		Assert.True(World.Fight(() => UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.name == "m_totalCountLabel" && l.text == "10")), "the points window");
		Assert.Equal(10, Points());
		int f = 0;
		Assert.True(World.Until(() => {
			if (++f % 30 == 0) foreach (string n in new[] { "m_screenTapObj", "playerLvMeter" }) if (GameObject.Find(n) != null) World.Tap(n);
			return World.Cmd() == "text" && Label("labelTextArea(Clone)") == "You have gathered 10 points! Thank you for helping out.";
		}), "the point talk after the window and the level meter");
	}

	// Quest list → training tab → training select, which shows the training's BP and level → a tap on the trainer on the
	// stage → support select → final check → go: the training battle, won by taps, is reported with trainingwin.
	[Fact]
	public void TrainingLeadsToItsBattle()
	{
		World.Start();
		long exp = (long)GameServer.State["player"]["exp"];
		World.Type("button_duty\n\nm_tabTraining\n\nchapter1\n");
		Select("kaito_move/kaito");
		Assert.Equal("1", Label("charStat0/0/enemy_status_root/labBP"));
		Assert.Equal("5", Label("charStat0/0/enemy_status_root/labStage"));
		World.Tap("kaito_move/kaito");
		Assert.True(World.Until(() => GameObject.Find("001/texture_chara") != null && !SceneLoader.s_inst.IsFadeExec()), "the support select");
		World.Type("001/texture_chara\n\nm_GoBottan\n");
		Assert.True(World.Until(() => BattleCtrl2.s_inst != null && BattleCtrl2.s_inst.IsWaveBattleRunning()), "the training battle");
		Assert.Equal("t01", GameServer.State["battle"]["quest_id"].ToString());
		Assert.True(World.Fight(() => GameServer.State["battle"] == null), "the battle is won");
		Assert.Equal(exp + 50, (long)GameServer.State["player"]["exp"]);
	}

	// The quest list's training tab → its comment entry → a tap on a character on the select's stage → the topic's talk.
	static void Comment()
	{
		World.Start(() => {		// the player's characters, whom the stage shows, Sora first
			var cs = GameServer.State["charas"].AsArray();
			var sora = cs[3];
			cs.RemoveAt(3);
			cs.Insert(0, sora);
		});
		World.Type("button_duty\n\nm_tabTraining\n\nchapter2\n");
		Select("sora_move/sora");
		World.Tap("akane_move/akane");
		Assert.True(World.Play(() => World.Cmd() == "sel2" && GameObject.Find("0") != null), "the topic's choice");
		World.Tap("0");
		Assert.True(World.Play(() => GameObject.Find("m_searchID") != null), "the comment field");
	}

	// A comment over the field's limit is not sent; one within it is sent with the day's topic (topicwrite) and its cost.
	[Fact]
	public void CommentIsWritten()
	{
		Comment();
		int sent = GameServer.State["topics"].AsArray().Count;
		World.Type("m_searchID=Autumn, for the long evenings and the food\nm_search\n");
		Assert.Equal(sent, GameServer.State["topics"].AsArray().Count);
		World.Tap("m_searchID=Autumn evenings");
		World.Tap("m_search");
		Assert.True(World.Until(() => World.Cmd() == "text" && Label("labelTextArea(Clone)") == "Thanks for your comment!"), "thanked");
		Assert.Null(GameObject.Find("m_caption"));	// the comment window is gone with its input
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<Mission_Top2>() != null), "back to the quest list");
		var topics = GameServer.State["topics"].AsArray();
		Assert.Equal(sent + 1, topics.Count);
		Assert.Equal("Autumn evenings", (string)topics[sent]["comment"]);
		var theme = GameServer.State["topic_themes"].AsArray().First(t => (string)t["title"] == (string)topics[sent]["title"]);
		Assert.Equal(30 - (long)theme["require_cp"], (long)GameServer.State["player"]["cp"]);
	}

	// A comment with a colour code ("[" six hex digits "]") is refused before it is sent: its error shows, the talk goes
	// on without it.
	[Fact]
	public void RefusedCommentIsNotSent()
	{
		Comment();
		int sent = GameServer.State["topics"].AsArray().Count;
		World.Tap("m_searchID=[FF0000]red");
		World.Tap("m_search");
		Assert.True(World.Until(() => World.Dialog() != null, 120), "the error");
		World.Answer(1);
		Assert.True(World.Until(() => World.Cmd() == "text" && Label("labelTextArea(Clone)") == "Never mind."), "the talk goes on");
		Assert.Equal(sent, GameServer.State["topics"].AsArray().Count);
		Assert.Equal(30, (long)GameServer.State["player"]["cp"]);
	}
}
