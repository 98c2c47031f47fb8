using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The battle: a quest battle won, lost (withdrawn by the retry window's button) and given up, the relay, and the
// formulas and turn order beneath them; PvP is ScreenTests'.
public class BattleTests
{
	static long Num(string path)
	{
		System.Text.Json.Nodes.JsonNode n = GameServer.State;
		foreach (string k in path.Split('.')) n = n is System.Text.Json.Nodes.JsonArray a ? a[int.Parse(k)] : n[k];
		return (long)n;
	}

	// From my page to a quest's battle, tapped as at the start: the quest list, the lines given (tab, chapter, quest), the
	// first support, go.
	static void StartBattle(params string[] taps)
	{
		World.Start();
		World.Taps(taps.Prepend("button_duty").Append("001/texture_chara").Append("m_GoBottan").ToArray());
		Assert.True(World.Until(() => BattleCtrl2.s_inst != null && BattleCtrl2.s_inst.IsWaveBattleRunning()), "the battle runs");
	}

	// A quest won by taps: the result's level meter shows the experience gained and waits for a tap; back to the quest list.
	[Fact]
	public void QuestBattleIsWonAndRewarded()
	{
		StartBattle("chapter1", "quest1");
		long exp = Num("player.exp"), wins = Num("player_detail.win_num"), charaExp = Num("charas.0.chara_exp");
		var main = UnityEngine.Object.FindObjectOfType<BattleCtrl2_Main>();
		CharCtrl2 slime = BattleCtrl2.GetPlayers(false)[0];
		Assert.True(World.Fight(() => slime.IsDead()), "the first wave's enemy falls");
		Assert.True(main.GetActionNo() >= 2);
		Assert.True(World.Fight(() => GameObject.Find("playerLvMeter") != null), "the level meter shows");
		Assert.NotNull(main.GetSpHistory(true));		// a special fired from a full gauge
		JSONObject result = ADVBattle.s_inst.btlresultdat;
		Assert.Equal(100, (int)result.GetArray("rewards")[0].Obj.GetNumber("count"));
		Assert.Equal(exp + 50, (long)result.GetObject("player").GetNumber("exp"));
		Assert.Equal("50", ADVBattle.s_inst.playerLvMeter.labGetExp.text);
		Engine.Run(120);		// the count-up
		Assert.Equal((exp + 50).ToString(), ADVBattle.s_inst.playerLvMeter.labTotalExp.text);
		World.Tap("playerLvMeter");
		Assert.True(World.Until(() => GameObject.Find("000m_scrollItemPresentPrefab") != null), "the drop in the rewards sent to the present box");
		World.Tap("000m_scrollItemPresentPrefab");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Mission_Top3"), "back to the quest list");
		Assert.Equal(exp + 50, Num("player.exp"));
		Assert.Equal(charaExp + 50, Num("charas.0.chara_exp"));
		Assert.Equal(wins + 1, Num("player_detail.win_num"));
		Assert.Null(GameServer.State["battle"]);
	}

	[Fact]
	public void QuestBattleLostEndsInBattlelose()
	{
		StartBattle("chapter1", "quest2");
		long battles = Num("player_detail.battle_num"), wins = Num("player_detail.win_num"), exp = Num("player.exp");
		Assert.True(World.Until(() => GameObject.Find("retryWin(Clone)") != null, 9000), "the party falls and the continue window opens");
		World.Type("button_withdraw\n");
		Assert.True(World.Until(() => World.Dialog() != null, 300));
		World.Answer(2);
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Mission_Top3"), "back to the quest list");
		Assert.Equal(battles + 1, Num("player_detail.battle_num"));
		Assert.Equal(wins, Num("player_detail.win_num"));
		Assert.Equal(exp, Num("player.exp"));
		Assert.Null(GameServer.State["battle"]);
	}

	// The pause button's dialog: give up, confirmed; the battle ends as given up and goes back to the quest list.
	[Fact]
	public void QuestBattleGivenUpFromPause()
	{
		StartBattle("chapter1", "quest1");
		long battles = Num("player_detail.battle_num"), exp = Num("player.exp");
		World.Tap("button_pause");
		Assert.True(World.Until(() => GameObject.Find("button_giveup") != null, 60), "the pause dialog opens");
		Engine.Run(20);
		World.Tap("button_giveup");
		Engine.Run(30);
		World.Tap("button_yes");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Mission_Top3"), "back to the quest list");
		Assert.Equal(battles + 1, Num("player_detail.battle_num"));
		Assert.Equal(exp, Num("player.exp"));
		Assert.Null(GameServer.State["battle"]);
	}

	// The damage formula with and against elements, at a fixed roll: (attack + power × 100 − defense / 2) × element, at least 1.
	[Fact]
	public void DamageFollowsAttackDefenseAndElements()
	{
		StartBattle("chapter1", "quest1");
		CharCtrl2[] p = BattleCtrl2.GetPlayers(true);		// magic, military, spirit
		CharCtrl2 slime = BattleCtrl2.GetPlayers(false)[0];	// magic
		MagicData magic = p[0].GetNormalMagic();	// at a fixed roll
		magic.m_power = 1f;
		magic.m_damageMin = magic.m_damageMax = 1f;
		Func<CharCtrl2, float> plain = cc => cc.offense + 100f - slime.defense / 2f;
		Assert.Equal((int)plain(p[0]), BattleCtrlParam2.CalcDamage(magic, p[0], slime, false, -1f));
		Assert.Equal((int)(plain(p[2]) * 1.5f), BattleCtrlParam2.CalcDamage(magic, p[2], slime, false, -1f));	// spirit beats magic
		Assert.Equal((int)(plain(p[1]) * 0.75f), BattleCtrlParam2.CalcDamage(magic, p[1], slime, false, -1f));	// magic beats military
		Assert.Equal(1.5f, BattleCtrlParam2.GetElementMerits((int)PersonalityInfo.Element.Light, (int)PersonalityInfo.Element.Darkness, 1f, 1f, null, null));
		Assert.Equal(1.5f, BattleCtrlParam2.GetElementMerits((int)PersonalityInfo.Element.Darkness, (int)PersonalityInfo.Element.Light, 1f, 1f, null, null));
		BattleCtrlParam2.SetElementDamageUpRatio(2f);		// a quest's own ratio
		Assert.Equal((int)(plain(p[2]) * 2f), BattleCtrlParam2.CalcDamage(magic, p[2], slime, false, -1f));
		BattleCtrlParam2.SetElementDamageUpRatio(0f);
		Assert.Equal((int)(500f + 100f - slime.defense / 2f), BattleCtrlParam2.CalcDamage(magic, p[0], slime, false, 500f));	// metamorphosis's attack
		slime.js_def = 1000f;
		Assert.Equal(1, BattleCtrlParam2.CalcDamage(magic, p[0], slime, false, -1f));
		magic.m_power = 1.5f;
		Assert.Equal((int)(p[0].offense * 1.5f), BattleCtrlParam2.CalcRecovery(magic, p[0], p[1]));
		Assert.Equal(0.25f, BattleCtrlParam2.CalcSpGaugePoint(200, 800, 1));
		Assert.Equal(0.3f, BattleCtrlParam2.CalcSpGaugePoint(200, 800, 3), 3);	// +10% a link after the first
		Assert.Equal(1f, BattleCtrlParam2.CalcSpGaugePoint(5000, 800, 1));		// no more than the target's HP
	}

	// A status given without its own time keeps the default time (10 s), one with a time keeps that.
	[Fact]
	public void StatusesKeepTheirTime()
	{
		StartBattle("chapter1", "quest1");
		CharCtrl2 slime = BattleCtrl2.GetPlayers(false)[0];
		CharCtrl2 p0 = BattleCtrl2.GetPlayers(true)[0];
		Assert.True(slime.SetStatus(CharaInfo.Status.Stop, 100f, 0f, 0f, 0));
		Assert.True(p0.SetStatus(CharaInfo.Status.Stop, 100f, 3f, 0f, 0));
		Engine.Run(80);
		Assert.Equal(CharaInfo.Status.Stop, p0.status);
		Engine.Run(20);
		Assert.Equal(CharaInfo.Status.None, p0.status);		// 3 s
		Engine.Run(180);
		Assert.Equal(CharaInfo.Status.Stop, slime.status);
		Assert.False(slime.IsActionEnable());
		Engine.Run(30);
		Assert.Equal(CharaInfo.Status.None, slime.status);	// 10 s
	}

	// A wave starts each gauge at half, scaled by agility against the fastest; the faster ones are ready first.
	[Fact]
	public void TurnOrderFollowsAgility()
	{
		StartBattle("chapter1", "quest1");
		var all = BattleCtrl2.GetPlayers(true).Concat(BattleCtrl2.GetPlayers(false)).ToList();
		int fastest = all.Max(c => c.agi);
		Assert.Equal(fastest, BattleCtrl2.s_inst.fastestAgi);
		Engine.Frame();
		foreach (var cc in all) {
			Assert.InRange(cc.GetActiveTime(), 50f * cc.agi / fastest, 50f * cc.agi / fastest + 3f);	// two frames of filling at most
		}
		var party = BattleCtrl2.GetPlayers(true).ToList();
		var ready = new List<CharCtrl2>();
		for (int i = 0; i < 600 && ready.Count < party.Count; i++) {
			ready.AddRange(party.Where(c => c.IsActiveTimeFull() && !ready.Contains(c)));
			Engine.Frame();
		}
		Assert.Equal(party.OrderByDescending(c => c.agi).Select(c => c.posId), ready.Select(c => c.posId));
	}

	// A relay quest's first stage won: relaycheck gets its kills and offers the next stage, which the dialog's continue starts.
	[Fact]
	public void RelayBattleGoesOnToItsNextStage()
	{
		StartBattle("m_tabEvents", "chapter2", "quest1");
		Assert.True(BattleInfo2.s_inst.isRelay);
		string first = BattleInfo2.s_inst.questInfo.battle_id;
		long bp = Num("player.bp");
		Assert.True(World.Fight(() => GameObject.Find("relayDlg2(Clone)") != null), "the stage is won and the relay dialog offers the next stage");
		Assert.Equal("5", GameServer.State["battle"]["killenemies"][0].ToString());
		World.Tap("button_continue");
		Assert.True(World.Until(() => BattleInfo2.s_inst.questInfo.battle_id != first && BattleCtrl2.s_inst.IsWaveBattleRunning()), "the next stage starts");
		Assert.Equal("r002", GameServer.State["battle"]["quest_id"].ToString());
		Assert.Equal(bp - 1, Num("player.bp"));
		Assert.Equal(1, BattleInfo2.s_inst.questInfo.wave);
		Assert.Equal(0, BattleInfo2.s_inst.stageIndex);
		CharCtrl2 boss = BattleCtrl2.GetPlayers(false)[0];
		Assert.Equal("6", boss.enemyId);
		Assert.False(boss.IsDead());
	}
}
