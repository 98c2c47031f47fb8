using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The story player: a quest's story around its battle, a commu talk and its meters, the day's login bonus.
public class StoryTests
{
	internal static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	// Runs until done, tapping the talk's next button (and the result's level meter) now and then, as a player does.
	internal static bool TapOn(Func<bool> done, int frames = 3000)
	{
		int f = 0;
		return World.Until(() => {
			if (++f % 30 == 0) {
				foreach (string n in new[] { "hit", "playerLvMeter" }) {
					if (GameObject.Find(n) != null) World.Tap(n);
				}
			}
			return done();
		}, frames);
	}

	static bool Talk(string text)
	{
		return World.Until(() => World.Cmd() == "text" && GameObject.Find("labelTextArea(Clone)") is GameObject l && l.GetComponent<UILabel>().text == text);
	}

	// The quest list's third quest: its story (a picture over a background, a line, the fade-out) before the battle, the
	// battle won by taps, its story after it, then back to the quests.
	[Fact]
	public void QuestStoryPlaysBeforeAndAfterItsBattle()
	{
		World.Start();
		World.Type("button_duty\n\nchapter1\nquest3\n001/texture_chara\n\nm_GoBottan\n\n");
		Assert.True(Talk("The road is dark tonight. Stay close to me."), "the story before the battle");
		Assert.NotNull(GameObject.Find("scene").GetComponent<UITexture>().mainTexture);		// the picture loaded and shown
		Assert.Null(BattleCtrl2.s_inst);
		World.Tap("hit");
		Assert.True(World.Until(() => BattleCtrl2.s_inst != null && BattleCtrl2.s_inst.IsWaveBattleRunning()), "the battle after the story");
		Assert.True(World.Fight(() => GameObject.Find("playerLvMeter") != null), "the battle is won");
		Assert.True(TapOn(() => World.Cmd() == "text" && SceneManager.GetActiveScene().name == "CommuMain"), "the story after the battle");
		Assert.Equal("We made it through. Let's head home.", Label("labelTextArea(Clone)"));
		World.Tap("hit");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Mission_Top3"), "back to the quests");
		Assert.Null(GameServer.State["battle"]);
	}

	// My page → commu select, which shows each character's level and talk cost → a tap on Akane on the stage → her talk:
	// communityend raises her dp and exp, the talk's meters show them and her new level, and the select shows it.
	[Fact]
	public void CommuTalkRaisesItsCharacter()
	{
		World.Start();
		World.Tap("button_commu");
		Assert.True(World.Until(() => World.Cmd() == "selChara" && GameObject.Find("akane_move/akane") != null), "the select's stage");
		Assert.Equal("8", Label("charStat1/0/chara_status_root/labLv"));
		Assert.Equal("5", Label("charStat1/0/chara_status_root/labCP"));
		Engine.Run(60);
		World.Tap("akane_move/akane");
		Assert.True(World.Until(() => GameObject.Find("select_root/button_commu") != null), "Akane picked");
		World.Tap("button_commu");
		Assert.True(World.Play(() => World.Cmd() == "sel2" && GameObject.Find("0") != null), "the talk's choice");
		World.Tap("0");
		Assert.True(World.Play(() => World.Cmd() == "charaMeterUp"), "the meters");
		Assert.True(World.Until(() => Label("charaLvMeter/labGetExp") == "+100", 60), "the exp gained");
		Assert.Equal("1210 1240 141 144 14 16 53 54", string.Join(" ", new[] { "Hp", "Atk", "Def", "Spd" }.SelectMany(k => new[] { Label("charaLvMeter/lab" + k + "0"), Label("charaLvMeter/lab" + k + "1") })));	// her stats at levels 8 and 9
		Assert.True(TapOn(() => Label("charaLvMeter/labLv") == "9"), "the meter reaches level 9");
		Assert.True(TapOn(() => UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != null && World.Cmd() == "selChara"), "back to the select");
		Assert.Equal("9", Label("charStat1/0/chara_status_root/labLv"));
		var akane = GameServer.State["charas"][0];
		Assert.Equal(1300, (long)akane["chara_exp"]);
		Assert.Equal(50, (long)akane["dp"]);
		Assert.Equal(25, (long)GameServer.State["player"]["cp"]);
		// back on my page the select's characters are put away, and the select shows them again
		World.Taps("button_back");
		Assert.True(World.OnMyPage(), "back on my page");
		Assert.Null(GameObject.Find("akane"));
		World.Taps("button_commu");
		Assert.True(World.Until(() => World.Cmd() == "selChara" && GameObject.Find("akane_move/akane") != null), "the select's stage again");
	}

	// The select's shuffle pays the item the settings name for it, after a confirmation that counts it down; with none left
	// it is refused.
	[Fact]
	public void CommuShuffleIsPaidAndRefusedWithoutItsItem()
	{
		World.Start(() => World.SetItem("shuffle_card", 1));
		World.Tap("button_commu");
		Assert.True(World.Until(() => World.Cmd() == "selChara" && GameObject.Find("akane_move/akane") != null), "the select");
		World.Tap("button_change");
		Assert.True(World.Until(() => World.Dialog() != null), "the confirmation");
		Assert.EndsWith("1 [C84D04]→ 0", World.Dialog().m_message.text);
		World.Answer(2);
		Assert.True(World.Until(() => World.Count("shuffle_card") == 0), "paid");
		World.Type("\n\n");
		Assert.True(World.Until(() => World.Cmd() == "selChara" && !MsgDlg.IsBgOpening()), "the select again");
		string shown = GameServer.State["communities"].ToJsonString();
		World.Tap("button_change");
		Assert.True(World.Until(() => World.Dialog() != null), "the refusal");
		Assert.Contains("足りません", World.Dialog().m_message.text);
		World.Answer(1);
		Assert.Equal(shown, GameServer.State["communities"].ToJsonString());
	}

	// The day's first login (the last one on an earlier day) gets the next day of the week's bonus (day 4, a BP candy): the
	// talk is tapped through to my page.
	[Fact]
	public void LoginBonusPlays()
	{
		long candies = 0;
		World.Start(() => {
			GameServer.State["player"]["last_login"] = "2024-04-01 09:00:00";
			candies = World.Count("bp_repair_item");
		});
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<LIBPanel>() != null), "the login bonus");
		string counts = UnityEngine.Object.FindObjectOfType<LIBPanel>().labText.text;
		Assert.Contains(GameServer.State["player"]["total_login_count"] + "日目", counts);
		Assert.True(TapOn(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() != null), "my page");
		Assert.Equal(candies + 1, World.Count("bp_repair_item"));		// day 4's bonus
	}
}
