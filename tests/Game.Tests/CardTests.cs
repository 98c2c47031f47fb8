using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The cards: the deck and its card lists, details, filters, boosters, power-ups, traits, sale and
// exchange, collection and depot.
public class CardTests
{
	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	static System.Text.Json.Nodes.JsonNode Persona(string id)
	{
		return GameServer.State["personas"].AsArray().FirstOrDefault(p => (string)p["persona_id"] == id);
	}

	static long Num(System.Text.Json.Nodes.JsonNode n, string key)
	{
		return long.Parse(n[key].ToJsonString());
	}

	// My page → the deck top → the deck screen → deck 2 by its arrow → slot 1's card area: the card list of Kaito, 9008 on it.
	static void OpenDeck2Cards()
	{
		World.Start();
		World.Taps("button_deck", "button_member", "arrowR", "card_empty_01_000");
		Assert.True(World.Until(() => GameObject.Find("m_ListGrid/9008") != null), "Kaito's cards");
	}

	// 9008 picked for deck 2's slot 1, OK, return: the deck save holds it, deck 2 stays selected, and the next start opens it.
	[Fact]
	public void DeckEditPutsACardIntoASlot()
	{
		OpenDeck2Cards();
		World.Taps("9008", "Character_CardSelect/m_execut", "Mission_SupportSelectSub/button_return");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Character_Top"), "back to the deck top");
		var deck = GameServer.State["decks"].AsArray().First(d => Num(d, "deck_num") == 2);
		Assert.Equal("9008", (string)deck["charas"][0]["persona_id"]);
		Assert.Equal("2", GameServer.State["selected_deck"].ToString());
		World.Restart();
		World.Type("m_titleBG\n\n\n\n");
		World.Taps("button_deck", "button_member");
		Assert.True(World.Until(() => GameObject.Find("m_decknumber/m_deckNo") is GameObject n && n.GetComponent<UILabel>().text == "2"), "deck 2 at the next start");
	}

	// On the deck screen a long press on a character's picture opens the character detail, and again after going back;
	// back, and in Kaito's card list, a long press on a card opens its detail (its level cap as the server holds it).
	[Fact]
	public void LongPressOpensCharacterAndCardDetails()
	{
		World.Start();
		World.Taps("button_deck", "button_member", "hold:texture_chara_00_001");
		Assert.True(World.Until(() => GameObject.Find("m_lvmax") != null && Label("m_lvmax") == "50"), "the character detail");
		Assert.Equal("Kaito", Label("Character_CharaDetail2/m_name"));
		World.Taps("Character_CharaDetail2/button_return");
		Assert.True(World.Until(() => GameObject.Find("Character_CharaDetail2/m_name") == null), "the detail closed");
		World.Taps("hold:texture_chara_00_001");
		Assert.True(World.Until(() => GameObject.Find("Character_CharaDetail2/m_name") != null), "the character detail again");
		World.Taps("Character_CharaDetail2/button_return", "card_empty_00_001", "hold:9008");
		Assert.True(World.Until(() => GameObject.Find("m_cardLvMax") != null && Label("m_cardLvMax") == "40"), "the card detail");
		Assert.Equal("1", Label("m_cardLv"));
	}

	// Akane's detail by a long press shows the power of the 9004 she holds; her second HP slot tapped,
	// 9006 picked: back on the deck screen and saved, she holds it beside the 9004.
	[Fact]
	public void BoosterSlotIsSetAndSaved()
	{
		World.Start();
		World.Taps("button_deck", "button_member", "hold:texture_chara_00_000");
		Assert.True(World.Until(() => GameObject.Find("m_boosterPowerLabel") != null && Label("m_boosterPowerLabel") == "100"), "9004's power");
		World.Taps("booster_hp2");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_BOOSTERDECK && GameObject.Find("m_ListGrid/9006") != null), "the booster's card list");
		World.Taps("9006", "Character_CardSelect/m_execut", "Character_CharaDetail2/button_return", "Mission_SupportSelectSub/button_return");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Character_Top"), "saved, back to the deck top");
		var boosters = GameServer.State["charas"][0]["boosters"].AsArray().Select(b => (string)b["persona_id"] + ":" + (string)b["position"]);
		Assert.Equal(new[] { "9004:hp1", "9006:hp2" }, boosters.OrderBy(b => b));
	}

	// In the power-up list, the filter's rarity tab keeps R cards only; reset, its character tab keeps
	// Kaito's only.
	[Fact]
	public void FilterByRarityTabAndByCharacter()
	{
		World.Start();
		World.Taps("button_deck", "button_powerup", "m_refinementBottun", "tab_rarity");
		Assert.Equal("R", GameObject.Find("CardFilter/m_ListGrid/010").GetComponentInChildren<UILabel>().text);
		World.Taps("CardFilter/m_ListGrid/010", "button_filterok");
		Assert.True(World.Until(() => GameObject.Find("m_ListGrid/9003") == null && GameObject.Find("m_ListGrid/9006") != null), "R cards only");
		World.Taps("m_refinementBottun", "button_filterreset", "tab_chara");
		Assert.Equal("Kaito", GameObject.Find("CardFilter/m_ListGrid/006").GetComponentInChildren<UILabel>().text);
		World.Taps("CardFilter/m_ListGrid/006", "button_filterok");
		Assert.True(World.Until(() => GameObject.Find("m_ListGrid/9006") == null && GameObject.Find("m_ListGrid/9002") != null), "Kaito's cards only");
	}

	// Base 9004, materials 9008 and 9006, execute, the trait warning's yes: the base's level rises as the server
	// answers, the materials are gone, and the result and the detail lead back to the list.
	[Fact]
	public void PowerUpWithTwoMaterialsRaisesTheCard()
	{
		World.Start();
		long exp = Num(Persona("9004"), "persona_exp");
		World.Taps("button_deck", "button_powerup", "9004", "m_masterset");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL && GameObject.Find("m_ListGrid/9008") != null), "the materials");
		World.Taps("9008", "9006", "CharacterCardPowUpGUI/m_execut", "m_windowCationTokusei/button_yes");
		Assert.True(World.Until(() => Num(Persona("9004"), "persona_exp") > exp, 600), "cardcombine");
		Assert.Null(Persona("9006"));
		Assert.Null(Persona("9008"));
		World.Taps("m_hitBG", "m_hitBG");
		var gui = UnityEngine.Object.FindObjectOfType<CharacterCardPowUpGUI>();
		Assert.True(World.Until(() => GameObject.Find("m_retrun") != null && gui.ph == 53, 600), "the card detail up, the result waiting on it");
		Assert.Equal(Label("m_cardLv"), gui.m_level.m_valNew.text);
		World.Taps("m_retrun");
		Assert.True(World.Until(() => gui.ph == 0, 600), "back to the list");
	}

	// The point combine: base 9005, the point card 9009 as its material: the point window's level raised three times
	// by its up button, yes: pointcombine raises 9005 and takes the points.
	[Fact]
	public void PointCombineRaisesTheCardByTheLevelChosen()
	{
		World.Start();
		World.Taps("button_deck", "button_powerup", "9005", "m_masterset");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL && GameObject.Find("m_ListGrid/9009") != null), "the materials");
		World.Taps("9009", "CharacterCardPowUpGUI/m_execut", "m_up", "m_up", "m_up");
		Assert.Equal("4", Label("m_afterlevel"));
		long gold = World.Count("gold") - long.Parse(Label("m_needsion"));
		World.Taps("m_windowPowupPoint/button_yes");
		Assert.True(World.Until(() => Num(Persona("9005"), "persona_exp") > 0, 600), "pointcombine");
		Assert.Equal(gold, World.Count("gold"));		// the gold the window asked
		Assert.Equal(4, ParamWatcher.mst_lvup_persona_array.GetLvInExp((int)Num(Persona("9005"), "persona_exp"), 1));
		Assert.True(Num(Persona("9009"), "point") < 2000);
	}

	// The point exchange: the list sorted by level (point cards first), the point card 9009 as the base, 9008 (material
	// only) into it: pointexchange adds 9008's card exp to its points and takes 9008.
	[Fact]
	public void PointExchangeTakesACardIntoThePointCard()
	{
		World.Start();
		World.Taps("button_deck", "button_powerup", "m_sortItemBottun", "sort_1", "9009", "m_masterset");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL && GameObject.Find("m_ListGrid/9008") != null), "the materials");
		World.Taps("9008", "CharacterCardPowUpGUI/m_execut", "m_windowCationTokusei/button_yes");
		Assert.True(World.Until(() => Persona("9008") == null, 600), "pointexchange");
		Assert.Equal(2300, Num(Persona("9009"), "point"));
	}

	// The trait power-up of 9006 by its button: its trait level rises and the relics are paid; the next level asks
	// more relics than are left, and its button takes no tap.
	[Fact]
	public void TraitPowerUpThenTooFewRelics()
	{
		World.Start();
		World.Taps("button_deck", "button_tokusei", "9006", "m_masterset", "m_execPropertyUp");
		Assert.True(World.Until(() => Num(Persona("9006"), "tokusei_lv") == 2, 600), "tokuseigrow");
		Assert.Equal(new long[] { 4, 2, 1 }, new[] { "tokusei_reric01", "tokusei_reric02", "tokusei_reric03" }.Select(World.Count));
		Assert.True(World.Until(() => Label("m_nowLv") == "2"), "the window shows the new level");
		World.Type("m_execPropertyUp\n");
		Engine.Run(300);
		Assert.Equal(2, Num(Persona("9006"), "tokusei_lv"));
		Assert.False(GameObject.Find("m_execPropertyUp").GetComponent<UIButton>().isEnabled);
		Assert.Equal(4, World.Count("tokusei_reric01"));
	}

	// The sale screen sells 9006; toggled to exchange, 9008 is exchanged for the relics of its trait step (is_sel1:
	// one of each rank).
	[Fact]
	public void SaleAndExchangeTakeTheCards()
	{
		World.Start();
		long gold = World.Count("gold");
		World.Taps("button_deck", "button_sale", "9006", "CharacterCardSale/m_execut", "button_yes");
		Assert.True(World.Until(() => Persona("9006") == null, 600), "cardsell");
		Assert.True(World.Count("gold") > gold);
		World.Taps("button_toggle", "9008");
		long medals = World.Count("flt_medal") + long.Parse(Label("m_needmedal"));
		World.Taps("CharacterCardSale/m_exchage", "button_yes");
		Assert.True(World.Until(() => Persona("9008") == null, 600), "cardexchange");
		Assert.Equal(medals, World.Count("flt_medal"));		// the medals the screen showed
		Assert.Equal(new long[] { 11, 7, 4 }, new[] { "tokusei_reric01", "tokusei_reric02", "tokusei_reric03" }.Select(World.Count));
		Assert.NotNull(Persona("9005"));
	}

	// The menu's collection asks the server which cards the player has met and lists them at their full level.
	[Fact]
	public void CollectionListsTheCardsMet()
	{
		World.Start();
		GameServer.State["collection"].AsArray().Add("103");
		World.Taps("button_menu", "button_cardcollection");
		Card_Collection cc = null;
		Assert.True(World.Until(() => (cc = UnityEngine.Object.FindObjectOfType<Card_Collection>()) != null
			&& Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION), "the collection");
		Assert.Contains("103", cc.hsOwnPersonas);
		var mc = cc.lstHavePersonas.Find(c => c.name == "103");
		Assert.Equal(mc.m_pi.m_limitbreak * 10 + mc.m_pi.m_lvMax, mc.Level);
		Assert.DoesNotContain(cc.lstHavePersonas, c => c.name == "104");
	}

	// The depot top's extension adds a depot; depot-in: 9008 and 9006 into depot 1; to the depot: depot 1's 9007 out.
	[Fact]
	public void DepotTakesCardsInAndOut()
	{
		World.Start();
		World.Taps("button_depot");
		Assert.True(World.Until(() => GameObject.Find("m_depotIn") is GameObject b && b.GetComponent<UIButton>().isEnabled), "the depot top");
		World.Taps("button_depotcount", "m_Coution/m_yes");
		Assert.True(World.Until(() => GameServer.State["player"]["depot_count"].ToString() == "3", 600), "item_use");
		World.Taps("m_Done/m_yes", "m_depotIn");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_DEPOTIN && GameObject.Find("m_ListGrid/9008") != null), "depot-in list");
		World.Taps("9008", "9006", "Character_CardSelect/m_execut", "m_cationDepotIn/button_yes", "000");
		Assert.True(World.Until(() => Depot("9006") == 1 && World.Dialog() != null, 600), "depotsave in");
		Assert.Equal(1, Depot("9008"));
		World.Answer(1);
		World.Taps("button_todepot", "000");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_DEPOTOUT && GameObject.Find("m_ListGrid/9007") != null), "depot 1's list");
		World.Taps("9007", "Character_CardSelect/m_execut", "m_cationDepotOut/button_yes");
		Assert.True(World.Until(() => Depot("9007") == 0, 600), "depotsave out");
		Assert.Equal(1, Depot("9008"));
	}

	// Depot 1 holding one card of one allowed: 9008 refused with the room message; the filter's "held once" still lists
	// it, as it is still held.
	[Fact]
	public void DepotInRefusedForRoomKeepsTheCardHeld()
	{
		World.Start(() => GameServer.State["settings"]["depot_card_count"] = 1);
		World.Taps("button_depot", "m_depotIn");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_DEPOTIN && GameObject.Find("m_ListGrid/9008") != null), "depot-in list");
		World.Taps("9008", "Character_CardSelect/m_execut", "m_cationDepotIn/button_yes", "000");
		Assert.True(World.Until(() => World.Dialog() != null && World.Dialog().m_message.text == "倉庫の空きが不足しています。", 600), "no room");
		World.Answer(1);
		World.Taps("m_refinementBottun", "tab_other", "CardFilter/m_ListGrid/018", "button_filterok");
		Assert.True(World.Until(() => GameObject.Find("m_ListGrid/9006") != null && GameObject.Find("m_ListGrid/9008") != null), "9008 held once");
		Assert.Equal(0, Depot("9008"));
	}

	static long Depot(string id)
	{
		return Num(Persona(id), "depot_no");
	}
}
