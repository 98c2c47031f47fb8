using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The screens from my page, each reached from the start by typed lines: the menu's screens, the shortcut menu, supports,
// a quest's win, a raid, PvP, the pause, exchange, BP recovery, presents, auto-join, the news page.
public class ScreenTests
{
	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	// Taps to a quest's battle: the lines to the quest and its support, go.
	static void ToBattle(params string[] lines)
	{
		World.Taps(lines.Append("m_GoBottan").ToArray());
		Assert.True(World.Until(() => BattleCtrl2.s_inst != null && BattleCtrl2.s_inst.IsWaveBattleRunning()), "the battle runs");
	}

	static bool Scene(string name)
	{
		return World.Until(() => SceneManager.GetActiveScene().name == name);
	}

	// My page's buttons open their screens, one a screen kind (menu_ranking is no plain "menu", button_friend no "freind" item),
	// each left by its return.
	[Fact]
	public void MyPageButtonsOpenTheirScreens()
	{
		World.Start();
		foreach (var (button, scene) in new[] { ("button_deck", "Character_Top"), ("button_friend", "FriendTop"), ("button_shop", "ShopLoader"), ("menu_ranking", "Ranking") }) {
			Assert.True(World.OnMyPage(), "my page before " + button);
			World.Taps(button);
			Assert.True(Scene(scene), button + " opens " + scene);
			World.Taps("button_return");
		}
	}

	// The status bar's CP button opens the shortcut menu; my page's own button (001) is off there and leaves it open, the
	// quest button (004) jumps through the hub to the quest list. There a hold on the CP button opens it; the quest
	// list's own entry is off, and my page's goes home.
	[Fact]
	public void ShortCutMenuJumpsToItsScreen()
	{
		World.Start();
		World.Tap("button_cp");
		Assert.True(World.Until(() => ShortCutCtrl.IsMenuDispOn()), "shortcut menu is up");
		Engine.Run(5);
		World.Tap("001");
		Engine.Run(30);
		Assert.True(ShortCutCtrl.IsMenuDispOn());
		World.Tap("004");
		Assert.True(Scene("Mission_Top3"), "quest list");
		World.Taps("hold:button_cp");
		Assert.True(World.Until(() => ShortCutCtrl.IsMenuDispOn()), "the shortcut menu on the quest list");
		World.Type("004\n");
		Assert.True(ShortCutCtrl.IsMenuDispOn());
		Assert.Equal("Mission_Top3", SceneManager.GetActiveScene().name);
		World.Type("001\n");
		Assert.True(World.OnMyPage(), "home");
	}

	// The support list shows each user's level from their chara_exp, and a friend's mark.
	[Fact]
	public void SupportsShowTheirLevelAndFriendMark()
	{
		World.Start();
		World.Taps("button_duty", "chapter1", "quest1");
		Assert.True(World.Until(() => GameObject.Find("004") != null), "the supports");
		chararoot aoi = GameObject.Find("000").GetComponent<chararoot>(), sora = GameObject.Find("003").GetComponent<chararoot>();
		Assert.Equal(("Aoi", "13"), (aoi.m_name.text, aoi.m_level.text));
		Assert.Equal(("Sora", "18"), (sora.m_name.text, sora.m_level.text));
		Assert.True(World.Until(() => aoi.m_friend.enabled && !sora.m_friend.enabled), "a friend's mark, and none on another");
	}

	// A quest won by taps: the first wave's enemy drops a present (the panel's count, then the result's list of what goes to
	// the present box), and the exp gained levels the player up: the meter's effect ends itself, and my page shows the level.
	[Fact]
	public void QuestWinDropsAPresentAndLevelsUp()
	{
		World.Start(() => GameServer.State["player"]["exp"] = 4040);
		long flowers = World.Count("present_flower");
		ToBattle("button_duty", "chapter1", "quest1", "001/texture_chara");
		Assert.True(World.Fight(() => GameObject.Find("playerLvMeter") != null), "won: the level meter");
		Assert.Equal("1", Text("m_presentLabel"));
		Assert.True(World.Until(() => Text("labTotalExp") == "4090"), "the count-up");
		Assert.Equal("10", Text("labLevel"));
		Assert.True(World.Until(() => GameObject.Find("prefLvUp(Clone)") == null), "the level-up effect ends itself");
		Engine.Run(10);
		World.Tap("playerLvMeter");
		Assert.True(World.Until(() => GameObject.Find("000m_scrollItemPresentPrefab") is GameObject row
			&& row.GetComponent<BattleRewardUI3_Item>().m_nameLabel.text == "Flower" && row.GetComponent<BattleRewardUI3_Item>().m_countLabel.text == "1"), "the drop in the result");
		World.Taps("000m_scrollItemPresentPrefab");
		Assert.True(Scene("Mission_Top3"), "back to the quest list");
		World.Taps("m_returnButton", "m_returnButton");
		Assert.True(World.Until(() => GameObject.Find("lvLabel") is GameObject lv && lv.GetComponent<UILabel>().text == "10"), "my page shows level 10");
		Assert.Equal(flowers + 1, World.Count("present_flower"));
		Assert.Equal(10, (long)GameServer.State["player"]["level"]);
	}

	// A win with a support who is not a friend: the result offers a friend request, which is sent.
	[Fact]
	public void NonFriendSupportIsOfferedAFriendRequest()
	{
		World.Start();
		ToBattle("button_duty", "chapter1", "quest1", "003/texture_chara");
		Assert.True(World.Fight(() => GameObject.Find("playerLvMeter") != null), "won");
		World.Taps("playerLvMeter", "000m_scrollItemPresentPrefab", "m_requestButton");
		Assert.True(World.Until(() => World.Dialog() != null), "the request's dialog");
		Assert.Equal(MsgDlg.Find("send_friendrequest_0").m_message, World.Dialog().m_message.text);
		Assert.Equal("sent", GameServer.State["users"][3]["relation"].ToString());
	}

	// The pause button is on in each battle of a visit: paused and resumed in the first, won, and paused in the second.
	[Fact]
	public void EachBattleOfAVisitCanBePaused()
	{
		World.Start();
		ToBattle("button_duty", "chapter1", "quest1", "001/texture_chara");
		World.Taps("button_pause", "button_resume");
		Assert.True(World.Fight(() => GameObject.Find("playerLvMeter") != null), "the first battle is won");
		World.Taps("playerLvMeter", "000m_scrollItemPresentPrefab");
		Assert.True(Scene("Mission_Top3"), "back to the quest list");
		ToBattle("quest1", "001/texture_chara");
		World.Taps("button_pause");
		Assert.True(World.Until(() => GameObject.Find("button_giveup") != null, 60), "the second battle's pause dialog");
	}

	// A raid fought twice: the second starts at the boss HP that the first left.
	[Fact]
	public void RaidKeepsItsHPBetweenBattles()
	{
		World.Start();
		ToBattle("button_event", "chapter3", "quest1", "001/texture_chara");
		Assert.True(World.Fight(() => GameObject.Find("playerLvMeter") != null), "the first raid ends");
		long hp = (long)GameServer.State["quests"].AsArray().First(q => q["quest_id"].ToString() == "x001")["stage"]["raid_hp"];
		Assert.InRange(hp, 1, 4999);
		World.Taps("playerLvMeter");
		Assert.True(Scene("Mission_Top3"), "back to the quest list");
		ToBattle("quest1", "001/texture_chara");
		Assert.Equal(hp.ToString(), UnityEngine.Object.FindObjectOfType<RaidGauge>().m_hpNowLabel.text.Trim());
	}

	// The event tab's Arena (the PvP chapter) → the PvP ranking, its rows with the opponents' points, places and deck levels
	// → an opponent → the final check, on the tactics chosen there (CardSort) → go: the PvP battle against that opponent's
	// deck, won by taps, counts on the Arena.
	[Fact]
	public void PvpRankingLeadsToABattleWhoseWinCounts()
	{
		World.Start();
		World.Taps("button_event", "chapter4");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Ranking>() is Ranking r && !r.isLoading && GameObject.Find("100000000000") != null), "PvP ranking is up");
		var yui = GameObject.Find("100000000004").GetComponent<article_button_pvp>();
		Assert.Equal(("Yui", "700", "6位", "8"), (yui.m_name.text, yui.m_point.text, yui.m_ranking.text, yui.m_number.text));
		World.Tap("100000000004");
		var rival = UnityEngine.Object.FindObjectOfType<Mission_SupportSelect2>();
		Assert.True(World.Until(() => rival.enemyName.text == "Yui"), "the opponent's deck");
		Assert.Equal("8", rival.enemyLv.text);
		World.Taps("button_next");
		Assert.True(World.Until(() => Mission_FinalCheck.s_inst != null && Mission_FinalCheck.s_inst.m_GoBottan.isEnabled), "final check is up");
		World.Taps("m_Tactics", "sort_0");
		Assert.True(World.Until(() => Mission_FinalCheck.s_inst.m_tacticsName.text == "手動"));
		World.Tap("m_GoBottan");
		Assert.True(World.Until(() => BattleUI2.s_inst != null), "battle scene");
		Assert.True(BattleInfo2.s_inst.isPVP && !BattleInfo2.s_inst.autoPlayMode, "a PvP battle on its tactics");
		Assert.True(World.Fight(() => GameObject.Find("playerLvMeter") != null), "won");
		World.Taps("playerLvMeter");
		Assert.True(Scene("Ranking"), "back to the ranking");
		World.Taps("button_return");
		Assert.True(World.Until(() => GameObject.Find("chapter4") is GameObject c && c.GetComponentInChildren<MissionSelect_chapterPVPCell>().m_win_count.text == "1"), "the Arena's win count");
	}

	// The shortcut menu's exchanges, each by the cells it shows: the FLT medal one (011) lists the medal privileges, the
	// item one (012) the item privileges.
	[Fact]
	public void ExchangeListsFollowTheirType()
	{
		Func<string> names = () => string.Join(", ", UnityEngine.Object.FindObjectsOfType<exchange_button>().Select(e => e.m_name.text).OrderBy(t => t));
		World.Start();
		World.Tap("button_cp");
		World.Taps("011");
		Assert.True(World.Until(() => names() == "Gacha ticket, Relic"), "the FLT exchange lists " + names());
		World.Start();
		World.Tap("button_cp");
		World.Taps("012");
		Assert.True(World.Until(() => names() == "BP Candy, Jewel pack"), "the item exchange lists " + names());
	}

	// My page's BP button with a recovery item: BP is 5 of 10, and the item adds the max, over it.
	[Fact]
	public void BPRecoveryAddsTheMax()
	{
		World.Start();
		World.Tap("button_bp");
		Assert.True(World.Until(() => World.Dialog() != null));
		Assert.Contains("3", ((MsgDlgWindowBPRecover)World.Dialog()).messageBPRecoverE2);		// the items held
		World.Answer(2);		// 使う
		Assert.True(World.Until(() => World.Dialog() != null && World.Dialog().m_message.text == MsgDlg.Find("bp_recover_1").m_message));
		World.Answer(1);
		Assert.True(World.Until(() => Text("bpLabel") == "15"), "BP over the max");
		Assert.Equal(15, (long)GameServer.State["player"]["bp"]);
		Assert.Equal(2, World.Count("bp_repair_item"));
	}

	// The news page that opens over my page after the boot: a tap on its gacha link leads to the gacha; from there the
	// shortcut menu's notices, and from those its my page.
	[Fact]
	public void NewsLinkLeadsToItsScreen()
	{
		World.Start();
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Webbase>() != null && InfoWebView.isAliveWebView() == 1), "the news page");
		World.Tap("link:_menubutton_gacha");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<GachaTopGUI>() != null), "the gacha");
		World.Type("\nhold:button_cp\n\n013\n\n\nhold:button_cp\n\n001\n");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30), "my page");
	}

	// The news page's trait-up link opens the power-up screen on traits, not the deck top.
	[Fact]
	public void NewsTraitLinkOpensTraitPowerUp()
	{
		World.Start();
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Webbase>() != null && InfoWebView.isAliveWebView() == 1), "the news page");
		World.Tap("link:_menudeck_card_tokusei");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<CharacterCardPowUpGUI>() is CharacterCardPowUpGUI g && g.m_title.spriteName == "card_property"), "trait power-up");
	}

	// My page → present box: one present received, then the rest; the server's box empties and my page's count drops.
	[Fact]
	public void PresentBoxReceivesOneThenAll()
	{
		World.Start();
		Assert.Equal("3", Text("MyPageV2/presentIcon/num"));
		World.Taps("presentIcon", "present000", "button_receive");
		Assert.True(World.Until(() => GameServer.State["presents"].AsArray().Count == 2 && GameObject.Find("present002") == null), "one received");
		Assert.Equal(170, World.Count("jewel"));
		World.Taps("button_return");
		Assert.True(World.Until(() => GameObject.Find("MyPageV2/presentIcon/num") is GameObject n && n.GetComponent<UILabel>().text == "2"), "back on my page");

		World.Taps("presentIcon");
		Assert.True(World.Until(() => GameObject.Find("present001") != null), "presents listed");
		World.Taps("button_receiveall");
		Assert.True(World.Until(() => GameServer.State["presents"].AsArray().Count == 0 && GameObject.Find("present000") == null), "all received");
		World.Taps("button_return");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30 && !p.presentIcon.activeSelf), "back on my page, no presents");
	}

	// Menu → auto-join: the page shows the server's setting of the start, and a changed check is sent with gamesetting when
	// the page is left.
	[Fact]
	public void AutoJoinSettingIsReadAndSaved()
	{
		World.Start(() => GameServer.State["player"]["autojoin"] = "[0,1,0]");
		World.Taps("button_menu", "button_autojoin");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<autojoin_root3>() is autojoin_root3 a && a.isActiveAndEnabled), "auto-join page is up");
		Assert.Equal(new[] { false, true, false }, UnityEngine.Object.FindObjectOfType<autojoin_root3>().m_checks.Select(c => c.enabled));
		World.Taps("autojoin2", "m_return");
		Assert.True(World.Until(() => GameServer.State["player"]["autojoin"].ToString() == "[0,1,1]"), "sent as the page is left");
	}
}
