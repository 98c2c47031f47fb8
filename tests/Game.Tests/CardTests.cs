using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CardTests
{
	// Job 1: deck top → deck screen → slot 2's card area → card select picks 9008 (a card of chara 2) → OK → return saves;
	// the next deckload holds 9008 in slot 2.
	[Fact]
	public void DeckEditPutsACardIntoASlot()
	{
		OpenSlot2Cards();
		World.Tap("9008");
		World.Tap("Character_CardSelect/m_execut");
		Engine.Run(100);
		World.Tap("Mission_SupportSelectSub/button_return");
		Engine.Run(200);
		World.Run(EndPoints.s_inst.deckload());
		var slot2 = Boomlagoon.JSON.JSONObject.Parse(EndPoints.s_inst.text).GetArray("decks")[0].Obj.GetArray("charas")[1].Obj;
		Assert.Equal("9008", slot2.GetString("persona_id"));
	}

	// Deck top → deck screen → slot 2's card area: the card list of chara 2, 9008 on it.
	static void OpenSlot2Cards()
	{
		OpenCardTop(Character_Top.CharacterTopMode.CTM_DECK);
		World.Tap("button_member");
		Assert.True(World.Until(() => GameObject.Find("card_empty_00_001") != null));
		Engine.Run(100);
		World.Tap("card_empty_00_001");
		Assert.True(World.Until(() => GameObject.Find("Character_CardSelect/m_ListView/m_ListGrid/9008") != null));
		Engine.Run(100);
	}

	// The sort keys' order (descending "_h", mirrored "_l", point cards first only under "_h", newest first, element by
	// its order) and the filter predicates (element, rarity, point type, lock; the card sort screen's element
	// narrowing).
	[Fact]
	public void SortAndFilterRules()
	{
		World.Fresh();
		World.Login();
		var n = Card("1", "101", 5, "2024-01-10");	// N, magic, chara 1
		var sr = Card("2", "203", 9, "2024-01-16");	// SR, light, chara 2
		var pt = Card("3", "901", 1, "2024-01-20");	// an exp point card
		string Order(string key)
		{
			CardSort.m_sortItem = key;
			var l = new System.Collections.Generic.List<TeamInfo.MemberCards> { n, sr, pt };
			l.Sort(CardSort.SortProc2);
			return string.Concat(l.Select(c => c.ID));
		}
		Character_CardSelect.isTutoMode = false;
		Assert.Equal("321", Order("level_h"));
		Assert.Equal("123", Order("level_l"));
		Assert.Equal("321", Order("rare_h"));
		Assert.Equal("123", Order("rare_l"));
		Assert.Equal("213", Order("create_date"));
		Assert.Equal("123", Order("element"));
		Assert.True(CardSort.isPointCardTop() == false);

		Assert.True(CardFilter.subRefinementItem(n, "Magic") && !CardFilter.subRefinementItem(sr, "Magic"));
		Assert.True(CardFilter.subRefinementItem(sr, "Rarity_SR") && !CardFilter.subRefinementItem(n, "Rarity_SR"));
		Assert.True(CardFilter.subRefinementItem(n, "Rarity_N") && !CardFilter.subRefinementItem(n, "Rarity_N2"));
		Assert.True(CardFilter.subRefinementItem(pt, "ExpPoint") && !CardFilter.subRefinementItem(n, "ExpPoint"));
		n.isLock = true;
		Assert.True(CardFilter.subRefinementItem(n, "Lockon") && !CardFilter.subRefinementItem(sr, "Lockon") && !CardFilter.subRefinementItem(pt, "Lockoff"));

		CardSort.m_refinementName = "Light";
		Assert.True(CardSort.refinementItem(sr) && !CardSort.refinementItem(n));
		CardSort.m_refinementName = "All";
		Assert.True(CardSort.refinementItem(n) && CardSort.refinementItem(sr));
	}

	// Job 2: a long press on 9008's cell in a slot's card list shows that card (persona 203): its level and the level cap
	// the server holds for it.
	[Fact]
	public void CardDetailShowsTheCard()
	{
		OpenSlot2Cards();
		var cell = GameObject.Find("9008").GetComponent<card_setting>();
		cell.SendMessage("OnLongPressItem", cell.gameObject);	// a long press, which a tap can't give
		var detail = Character_CardDetail.SelectIDInfo.inst;
		Assert.True(World.Until(() => detail.m_cardLvMax.text == "40", 300));
		Assert.Equal("" + TeamInfo.s_inst.m_MemberCardList[cell.m_dataIndex].Level, detail.m_cardLv.text);
		Assert.Equal("203", Character_CardDetail.SelectIDInfo.cname);
	}

	static TeamInfo.MemberCards Card(string id, string mst, int level, string date)
	{
		return new TeamInfo.MemberCards { ID = id, name = mst, m_pi = PersonalityInfo.Find(mst), Level = level, create_date = DateTime.Parse(date) };
	}

	// The card top's sale button → the sale screen in that mode lists the cards → 9006 and 9008 tapped → sell or exchange →
	// OK; the list marks them gone and the server no longer holds them.
	static void PickAndConfirm(int exchange, Character_CardSelect.ListMode mode, string go)
	{
		OpenCardTop(Character_Top.CharacterTopMode.CTM_NONE);
		PlayerPrefs.SetInt("isSaleOrExchage", exchange);
		World.Tap("Character_Top.OnClickCardSale");
		Assert.True(World.Until(() => GameObject.Find("CharacterCardSale") != null && Character_CardSelect.s_ListMode == mode));
		Engine.Run(100);
		World.Tap("9006");
		Engine.Run(120);
		World.Tap("9008");
		Engine.Run(120);
		Assert.Equal(2, GameObject.Find("CharacterCardSale").GetComponent<CharacterCardSale>().selectCount);
		World.Tap("CharacterCardSale/" + go);
		Engine.Run(60);
		World.Tap("button_yes");
		var mc = TeamInfo.s_inst.m_MemberCardList.Find(c => c.ID == "9006");
		Assert.True(World.Until(() => mc.PowerUpIndex == -3, 600));
		Assert.DoesNotContain("9006", Personas());
		Assert.DoesNotContain("9008", Personas());
	}

	// Job 5 (sale): the other cards stay.
	[Fact]
	public void SoldCardLeavesTheList()
	{
		PickAndConfirm(0, Character_CardSelect.ListMode.LM_SALE, "m_execut");
		Assert.Contains("9005", Personas());
	}

	// Job 5 (exchange): a fresh visit in exchange mode; for the two cards the player holds the relics of their trait step
	// (is_sel1: one of each rank a card) as the screen reads them.
	[Fact]
	public void ExchangedCardLeavesTheList()
	{
		PickAndConfirm(1, Character_CardSelect.ListMode.LM_EXCHANGE, "m_exchage");
		Assert.Equal(new long[] { 12, 8, 5 }, new[] { "tokusei_reric01", "tokusei_reric02", "tokusei_reric03" }.Select(i => (long)ParamWatcher.GetItemCount(i)));
	}

	// Job 4: the deck top's power-up button → base 9004 (N) set → materials 9008 and 9006 tapped → execute → the trait
	// warning's yes; the merge (cardcombine) raises the base's level as the server answers and takes the two; taps on the
	// result and the card detail's return bring back the list.
	[Fact]
	public void PowerUpWithTwoMaterialsRaisesTheCard()
	{
		OpenCardTop(Character_Top.CharacterTopMode.CTM_DECK);
		World.Tap("button_powerup");
		Assert.True(World.Until(() => GameObject.Find("CharacterCardPowUpGUI") != null && GameObject.Find("9004") != null));
		Engine.Run(120);
		var gui = GameObject.Find("CharacterCardPowUpGUI").GetComponent<CharacterCardPowUpGUI>();
		TeamInfo.MemberCards Base() => TeamInfo.s_inst.m_MemberCardList.Find(c => c.ID == "9004");
		int level = Base().Level;
		World.Tap("9004");
		Engine.Run(120);
		World.Tap("m_masterset");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL && GameObject.Find("9008") != null));
		Engine.Run(120);
		World.Tap("9008");
		Engine.Run(120);
		World.Tap("9006");
		Engine.Run(120);
		Assert.Equal(2, gui.selectCount);
		World.Tap("CharacterCardPowUpGUI/m_execut");
		Engine.Run(240);
		World.Tap("m_windowCationTokusei/button_yes");
		Assert.True(World.Until(() => Base().Level > level, 600));
		Assert.DoesNotContain("9006", Personas());
		Assert.DoesNotContain("9008", Personas());
		for (int i = 0; i < 2; i++) {
			Engine.Run(120);
			World.Tap("m_hitBG");
		}
		Assert.True(World.Until(() => GameObject.Find("m_retrun") != null && gui.ph == 53, 600));	// the card detail up, the result waiting on it
		Assert.Equal(Base().Level.ToString(), gui.m_level.m_valNew.text);
		Assert.Equal(Base().Level.ToString(), Character_CardDetail.SelectIDInfo.inst.m_cardLv.text);
		Engine.Run(60);
		World.Tap("m_retrun");
		Assert.True(World.Until(() => gui.ph == 0, 600));
	}

	// The trait window's upgrade (tokuseigrow) raises the card's trait level; the point card 9009 as the material
	// (pointcombine) and as the base (pointexchange), through the screen's own send.
	[Fact]
	public void TraitAndPointCardsRaiseTheCard()
	{
		OpenCardTop(Character_Top.CharacterTopMode.CTM_NONE);
		World.Tap("Character_Top.OnClickCardCat");
		Assert.True(World.Until(() => GameObject.Find("CharacterCardPowUpGUI") != null));
		Engine.Run(300);
		var gui = GameObject.Find("CharacterCardPowUpGUI").GetComponent<CharacterCardPowUpGUI>();
		var list = TeamInfo.s_inst.m_MemberCardList;
		gui.selectPersonaIDIndex = list.FindIndex(c => c.ID == "9002");
		bool done = false;
		var send = typeof(CharacterCardPowUpGUI).GetMethod("_SendData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

		Character_CardDetail.SelectIDInfo.cname = "201";
		gui.m_property.SetLelicInfo("9002", 1);
		gui.m_property.OnClickPropertyUp();
		Assert.True(World.Until(() => list.Find(c => c.ID == "9002").TokuseiLevel == 2, 300));
		Assert.Equal("2", GameServer.State["personas"].AsArray().First(p => (string)p["persona_id"] == "9002")["tokusei_lv"].ToString());

		// The point card 9009 (master 901) as the material (pointcombine): 9002 reaches the level chosen, paid from its points;
		// 9009 as the base (pointexchange): 9008 given, the answer raises its points by 9008's card exp.
		var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
		var material = typeof(CharacterCardPowUpGUI).GetField("isSelectMaterialPointCard", flags);
		list.Find(c => c.ID == "9009").PowerUpIndex = 1;
		material.SetValue(gui, true);
		window_powuppoint.s_powerUpAbsoluteLv = 10;
		done = false;
		gui.StartCoroutine((System.Collections.IEnumerator)send.Invoke(gui, new object[] { (Action)(() => done = true) }));
		Assert.True(World.Until(() => done, 600));
		Assert.Equal(10, list.Find(c => c.ID == "9002").Level);
		int point = list.Find(c => c.ID == "9009").Point;
		Assert.True(point < 2000);

		list.Find(c => c.ID == "9009").PowerUpIndex = -1;
		material.SetValue(gui, false);
		typeof(CharacterCardPowUpGUI).GetField("isSelectMasterPointCard", flags).SetValue(gui, true);
		gui.selectPersonaIDIndex = list.FindIndex(c => c.ID == "9009");
		list.Find(c => c.ID == "9008").PowerUpIndex = 1;
		gui.selectCount = 1;
		done = false;
		gui.StartCoroutine((System.Collections.IEnumerator)send.Invoke(gui, new object[] { (Action)(() => done = true) }));
		Assert.True(World.Until(() => done, 600));
		Assert.Equal(point + 300, list.Find(c => c.ID == "9009").Point);
		Assert.DoesNotContain("9008", Personas());
	}

	// Job 3: the collection screen asks the server (persona_collection) which cards the player has met, builds its list
	// of those at their full level, and brings up the card list in collection mode; the filtered list holds them.
	[Fact]
	public void CollectionListsTheCardsMet()
	{
		World.Fresh();
		World.Login();
		var col = GameServer.State["collection"].AsArray();
		col.Add("103");
		SceneManager.LoadScene("Card_Collection");
		Card_Collection cc = null;
		Assert.True(World.Until(() => (cc = GameObject.Find("Card_Collection")?.GetComponent<Card_Collection>()) != null
			&& Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION));
		Assert.Contains("103", cc.hsOwnPersonas);
		var mc = cc.lstHavePersonas.Find(c => c.name == "103");
		Assert.Equal(mc.m_pi.m_limitbreak * 10 + mc.m_pi.m_lvMax, mc.Level);
		Assert.DoesNotContain(cc.lstHavePersonas, c => c.name == "104");
		Engine.Run(100);
		Assert.Equal(cc.lstHavePersonas.Count, cc.lstSelPersonas.Count);
	}

	// Job 6: the depot top's extension (item_use "depot_extension") adds a depot; depot-in: 9008 and 9006 tapped → in →
	// yes → depot 1 (depotsave 0→1); to the depot: depot 1 picked (depotload), its 9007 tapped → out → yes (1→0).
	[Fact]
	public void DepotTakesCardsInAndOut()
	{
		OpenCardTop(Character_Top.CharacterTopMode.CTM_DEPOT);
		Assert.True(World.Until(() => GameObject.Find("m_depotIn").GetComponent<UIButton>().isEnabled));
		World.Tap("button_depotcount");
		Engine.Run(60);
		World.Tap("m_Coution/m_yes");
		Assert.True(World.Until(() => GameServer.State["player"]["depot_count"].ToString() == "3", 600));
		Assert.True(World.Until(() => GameObject.Find("m_Done/m_yes") != null, 300));
		World.Tap("m_Done/m_yes");
		Engine.Run(60);

		World.Tap("m_depotIn");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_DEPOTIN && GameObject.Find("9008") != null));
		Engine.Run(120);
		World.Tap("9008");
		Engine.Run(120);
		World.Tap("9006");
		Engine.Run(120);
		World.Tap("Character_CardSelect/m_execut");
		Assert.True(World.Until(() => GameObject.Find("m_cationDepotIn/button_yes") != null, 300));
		World.Tap("m_cationDepotIn/button_yes");
		Assert.True(World.Until(() => GameObject.Find("000") != null, 300));
		Engine.Run(60);
		World.Tap("000");
		Assert.True(World.Until(() => Depot("9006") == 1 && World.Dialog() != null, 600));
		Assert.Equal(1, Depot("9008"));
		World.Tap("m_button1Base");
		Engine.Run(120);

		World.Tap("button_todepot");
		Assert.True(World.Until(() => GameObject.Find("000") != null, 300));
		Engine.Run(60);
		World.Tap("000");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_DEPOTOUT && GameObject.Find("9007") != null));
		Engine.Run(120);
		World.Tap("9007");
		Engine.Run(120);
		World.Tap("Character_CardSelect/m_execut");
		Assert.True(World.Until(() => GameObject.Find("m_cationDepotOut/button_yes") != null, 300));
		World.Tap("m_cationDepotOut/button_yes");
		Assert.True(World.Until(() => Depot("9007") == 0, 600));
		Assert.Equal(1, Depot("9008"));
		Assert.Equal(1, Depot("9006"));
	}

	static int Depot(string id)
	{
		return int.Parse(GameServer.State["personas"].AsArray().First(p => (string)p["persona_id"] == id)["depot_no"].ToString());
	}

	// A new player's card top in that mode, its card list loaded beside it.
	static void OpenCardTop(Character_Top.CharacterTopMode mode)
	{
		World.Fresh();
		World.Login();
		Character_Top.s_CharacterTopMode = mode;
		TeamInfo.jsontext = null;	// a static an earlier test's card list may have left
		Character_Top.s_returnSceneName = "MyPageV2Kicker";
		SceneManager.LoadScene("Character_Top");
		Assert.True(World.Until(() => GameObject.Find("Character_CardSelect") != null && TeamInfo.s_inst.m_MemberCardList.Count > 0));
		Engine.Run(60);
	}

	static string[] Personas()
	{
		return GameServer.State["personas"].AsArray().Select(p => (string)p["persona_id"]).ToArray();
	}
}
