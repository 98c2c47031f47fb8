using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The screens of issue 5: quest list, gacha, present box, BP recovery, auto-join setting, tutorial.
public class ScreenTests
{
	// A new player on my page; before changes the server's player first.
	static MyPageV2 MyPage(Action before = null)
	{
		World.Fresh();
		World.Login();
		before?.Invoke();
		SceneLoader.s_inst.GoMyPage();
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30 && p.isGo), "my page is up");
		return UnityEngine.Object.FindObjectOfType<MyPageV2>();
	}

	// The server's count of one of the player's items.
	static void SetItem(string id, int count)
	{
		foreach (var it in GameServer.State["player"]["items"].AsArray()) {
			if (it["mst_item_id"].ToString() == id) it["count"] = count;
		}
	}

	// My page's buttons, read by name: each opens its screen (menu_ranking is no plain "menu", button_friend no "freind" item).
	[Fact]
	public void MyPageButtonsOpenTheirScreens()
	{
		foreach (var (button, scene) in new[] { ("button_deck", "Character_Top"), ("button_friend", "FriendTop"), ("button_shop", "ShopLoader"), ("menu_ranking", "Ranking") }) {
			MyPage();
			World.Tap(button);
			Assert.True(World.Until(() => SceneManager.GetActiveScene().name == scene), button + " opens " + scene);
		}
	}

	// The status bar's CP button opens the shortcut menu; my page's own button (001) is off there and leaves it open, the
	// quest button (004) jumps through the hub to the quest list.
	[Fact]
	public void ShortCutMenuJumpsToItsScreen()
	{
		MyPage();
		World.Tap("button_cp");
		Assert.True(World.Until(() => ShortCutCtrl.IsMenuDispOn()), "shortcut menu is up");
		Engine.Run(5);
		World.Tap("001");
		Engine.Run(30);
		Assert.True(ShortCutCtrl.IsMenuDispOn());
		World.Tap("004");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Mission_Top3"), "quest list");
	}

	// My page → quests → the first chapter → its first quest → support select, with that quest chosen.
	[Fact]
	public void QuestListLeadsToSupportSelect()
	{
		MyPage();
		World.Tap("button_duty");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Mission_Top2>() is Mission_Top2 m && m.m_isLoadEnd), "quest list is up");
		World.Tap("chapter1");
		Assert.NotNull(GameObject.Find("quest1"));
		World.Tap("quest1");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Mission_SupportSelect2>() != null), "support select is up");
		Assert.Equal("Mission_SupportSelect", SceneManager.GetActiveScene().name);
		Assert.Equal(GameServer.State["quest_list"]["normal"][0]["quests"][0]["mst_stage_id"].ToString(), Mission_Top2.s_selectQuest);
	}

	// The event tab's Arena (the PvP chapter) → the PvP ranking → an opponent → the final check, on the tactics chosen there
	// (CardSort) → go: the PvP battle against that opponent's deck.
	[Fact]
	public void PvpChapterLeadsToItsBattle()
	{
		MyPage();
		World.Tap("button_event");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Mission_Top2>() is Mission_Top2 m && m.m_isLoadEnd), "quest list is up");
		World.Tap("chapter4");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Ranking>() is Ranking r && !r.isLoading && GameObject.Find("100000000000") != null), "PvP ranking is up");
		World.Tap("100000000000");
		var rival = UnityEngine.Object.FindObjectOfType<Mission_SupportSelect2>();
		Assert.True(World.Until(() => rival.enemyName.text == "Aoi"), "the opponent's deck");
		World.Tap("button_next");
		Assert.True(World.Until(() => Mission_FinalCheck.s_inst != null && Mission_FinalCheck.s_inst.m_GoBottan.isEnabled), "final check is up");
		World.Tap("m_Tactics");
		Assert.True(World.Until(() => GameObject.Find("sort_1") != null), "tactics list");
		World.Tap("sort_1");
		Assert.True(World.Until(() => Mission_FinalCheck.s_inst.m_tacticsName.text == "オート"));
		World.Tap("m_GoBottan");
		Assert.True(World.Until(() => BattleUI2.s_inst != null), "battle scene");
		Assert.True(BattleInfo2.s_inst.isPVP && BattleInfo2.s_inst.autoPlayMode, "a PvP battle on its tactics");
		Assert.Equal("p001", GameServer.State["battle"]["quest_id"].ToString());
	}

	// My page → gacha → draw once: the drawn card is shown and the server holds it; a draw the player can't pay gets the error dialog.
	[Fact]
	public void GachaDrawsACard()
	{
		MyPage();
		World.Tap("button_gacha");
		Assert.True(World.Until(() => GameObject.Find("gacha_2") != null), "premium gacha listed");
		var gui = UnityEngine.Object.FindObjectOfType<GachaTopGUI>();
		int cards = GameServer.State["personas"].AsArray().Count;
		World.Tap("gacha_2");
		Assert.True(World.Until(() => World.Dialog() != null));
		Engine.Run(2);
		World.Tap("m_button2Base");		// ガチャを引く
		Assert.True(World.Until(() => gui.m_resultButton.gameObject.activeSelf), "drawn card shown");
		var drawn = GameServer.State["personas"].AsArray();
		Assert.Equal(cards + 1, drawn.Count);
		Assert.Equal(PersonalityInfo.Find(drawn[cards]["mst_persona_id"].ToString()).m_name, gui.m_resultName.text);
		Assert.Equal(95, ParamWatcher.GetItemCount("jewel"));
		Engine.Run(60);		// the card's art loads
		World.Tap("m_resultButton");
		Engine.Run(3);
		Assert.False(gui.m_resultButton.gameObject.activeSelf);

		// Not enough jewels: the server refuses and its error dialog names what is short.
		SetItem("jewel", 0);
		World.Tap("gacha_2");
		Assert.True(World.Until(() => World.Dialog() != null));
		World.Answer(2);
		Assert.True(World.Until(() => ErrDlg.IsOpening()), "error dialog");
		Assert.Equal(MsgDlg.Find("sa_error_4028_gacha_jewel").m_message, ErrDlg.s_inst.m_core.m_current.m_message.text);
		Assert.Equal(cards + 1, GameServer.State["personas"].AsArray().Count);
	}

	// My page's guide carries a link: its button follows it.
	[Fact]
	public void GuideLinkLeadsToItsScreen()
	{
		MyPage();
		Assert.True(World.Until(() => GuideWin.s_inst.winText.linkstr != null), "the guide's line");
		World.Tap("guideBtn");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<GachaTopGUI>() != null), "the gacha");
	}

	// The news page that opens over my page after the boot: a tap on its gacha link leads to the gacha.
	[Fact]
	public void NewsLinkLeadsToItsScreen()
	{
		World.Fresh();
		World.Login();
		PlayerPrefs.SetInt("fromboot", 1);
		SceneLoader.s_inst.GoMyPage();
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Webbase>() != null && InfoWebView.isAliveWebView() == 1), "the news page");
		Engine.Run(30);
		World.Tap("link:_menubutton_gacha");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<GachaTopGUI>() != null), "the gacha");
	}

	// The ticket tab's draw is paid with a ticket, not the gacha list's other currencies.
	[Fact]
	public void TicketGachaDrawTakesATicket()
	{
		MyPage();
		World.Tap("button_gacha");
		Assert.True(World.Until(() => GameObject.Find("gacha_2") != null));
		World.Tap("m_tabTicket");
		Assert.True(World.Until(() => GameObject.Find("gacha_3") != null), "ticket gacha listed");
		World.Tap("gacha_3");
		Assert.True(World.Until(() => World.Dialog() != null));
		World.Answer(2);
		Assert.True(World.Until(() => ParamWatcher.GetItemCount("gacha_ticket") == 1), "one ticket taken");
		Assert.Equal(120, ParamWatcher.GetItemCount("jewel"));
	}

	// My page → present box: one present received, then the rest; the server's box empties and my page's count drops.
	[Fact]
	public void PresentBoxReceivesOneThenAll()
	{
		var page = MyPage();
		var count = page.presentIcon.GetComponentInChildren<UILabel>();
		Assert.Equal("3", count.text);
		World.Tap("presentIcon");
		Assert.True(World.Until(() => PresentBox.s_inst != null && GameObject.Find("present002") != null), "presents listed");
		Engine.Run(30);		// the loading screen closes
		World.Tap("present000");
		World.Tap("button_receive");
		Assert.True(World.Until(() => GameServer.State["presents"].AsArray().Count == 2 && GameObject.Find("present002") == null), "one received");
		Assert.Equal(170, ParamWatcher.GetItemCount("jewel"));
		Engine.Run(30);
		World.Tap("button_return");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30), "back on my page");
		page = UnityEngine.Object.FindObjectOfType<MyPageV2>();
		Assert.Equal("2", page.presentIcon.GetComponentInChildren<UILabel>().text);

		World.Tap("presentIcon");
		Assert.True(World.Until(() => PresentBox.s_inst != null && GameObject.Find("present001") != null), "presents listed");
		Engine.Run(30);
		World.Tap("button_receiveall");
		Assert.True(World.Until(() => GameServer.State["presents"].AsArray().Count == 0 && GameObject.Find("present000") == null), "all received");
		Engine.Run(30);
		World.Tap("button_return");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30), "back on my page");
		Assert.False(UnityEngine.Object.FindObjectOfType<MyPageV2>().presentIcon.activeSelf);
	}

	// My page's BP button with a recovery item: the item is used and BP is full. Without item or jewels the
	// offer can only lead to the shop, and declining leaves BP as it was.
	[Fact]
	public void BPRecoversWithAnItemOnly()
	{
		var page = MyPage();
		World.Tap("button_bp");
		Assert.True(World.Until(() => World.Dialog() != null));
		Assert.Contains("3", ((MsgDlgWindowBPRecover)World.Dialog()).messageBPRecoverE2);		// the items held
		World.Answer(2);		// 使う
		Assert.True(World.Until(() => World.Dialog() != null && World.Dialog().m_message.text == MsgDlg.Find("bp_recover_1").m_message));
		World.Answer(1);
		Assert.True(World.Until(() => page.ph == 30));
		Assert.Equal("15", GameServer.State["player"]["bp"].ToString());		// the max added
		Assert.Equal(2, ParamWatcher.GetItemCount("bp_repair_item"));

		page = MyPage(() => {
			SetItem("bp_repair_item", 0);
			SetItem("jewel", 0);
		});
		World.Tap("button_bp");
		Assert.True(World.Until(() => World.Dialog() != null));
		Assert.Contains("所持感応石：0 個", World.Dialog().m_message.text);
		World.Answer(2);
		Assert.True(World.Until(() => World.Dialog() != null && World.Dialog().m_message.text == MsgDlg.Find("shop_induce_0").m_message));
		World.Answer(1);		// not to the shop: the offer again
		Assert.True(World.Until(() => World.Dialog() != null));
		World.Answer(1);
		Assert.True(World.Until(() => page.ph == 30));
		Assert.Equal("5", GameServer.State["player"]["bp"].ToString());
	}

	// Menu → auto-join: a changed check is sent with gamesetting when the page is left, and the next login reads it back.
	[Fact]
	public void AutoJoinSettingIsSavedAndReadBack()
	{
		MyPage();
		autojoin_root3.s_states = null;
		World.Tap("button_menu");
		Assert.True(World.Until(() => GameObject.Find("MenuTop") != null && !SceneLoader.s_inst.IsFadeExec()), "menu is up");
		Engine.Run(30);
		World.Tap("button_autojoin");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<autojoin_root3>() is autojoin_root3 a && a.isActiveAndEnabled), "auto-join page is up");
		Assert.Equal(new[] { 0, 0, 0 }, autojoin_root3.s_states);
		World.Tap("autojoin1");
		World.Tap("m_return");
		Assert.True(World.Until(() => GameObject.Find("MenuTop") != null), "back on the menu");
		Assert.Equal("[0,1,0]", GameServer.State["player"]["autojoin"].ToString());

		autojoin_root3.s_states = null;		// a new start
		World.Run(EndPoints.s_inst.login());
		World.Tap("button_autojoin");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<autojoin_root3>() is autojoin_root3 a && a.isActiveAndEnabled), "auto-join page is up");
		Assert.Equal(new[] { 0, 1, 0 }, autojoin_root3.s_states);
	}

	// The quest list opens on the tab seen last: once overall, and once per way in (story or event).
	[Fact]
	public void QuestTabIsRememberedPerListMode()
	{
		World.Fresh();
		Assert.Equal(Mission_Top2.selectTabNo.Chapters1, Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_STORY));
		Assert.Equal(Mission_Top2.selectTabNo.Events, Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_EVENT));
		Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Chapters2);
		Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Training);
		Assert.Equal(Mission_Top2.selectTabNo.Training, Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_NONE));
		Assert.Equal(Mission_Top2.selectTabNo.Chapters2, Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_STORY));
		Assert.Equal(Mission_Top2.selectTabNo.Training, Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_EVENT));
	}

}
