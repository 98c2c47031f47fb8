using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The card jobs of issue 8 and 17: the deck and its card lists, details, filters, boosters, power-ups, traits, sale and
// exchange, collection and depot. Each starts at my page (World.Start) and goes on by typed lines.
public class CardTests
{
	// Runs until the object is up, then types its line and lets what it opens start.
	static void TapWhen(string line)
	{
		string name = line.StartsWith("hold:") ? line.Substring(5) : line;
		Assert.True(World.Until(() => GameObject.Find(name) != null, 900), name + " is up");
		World.Type(line + "\n");
	}

	static void Taps(params string[] lines)
	{
		foreach (string line in lines) TapWhen(line);
	}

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

	static long Item(string id)
	{
		return Num(GameServer.State["player"]["items"].AsArray().First(x => (string)x["mst_item_id"] == id), "count");
	}

	// My page → the deck top → the deck screen → slot 2's card area: the card list of Kaito, 9008 on it.
	static void OpenSlot2Cards()
	{
		World.Start();
		Taps("button_deck", "button_member", "card_empty_00_001");
		Assert.True(World.Until(() => GameObject.Find("m_ListGrid/9008") != null), "Kaito's cards");
	}

	// Job 12: 9008 picked for slot 2, OK, return: the deck save holds it, and the deck the player is on stays selected.
	[Fact]
	public void DeckEditPutsACardIntoASlot()
	{
		OpenSlot2Cards();
		Taps("9008", "Character_CardSelect/m_execut", "Mission_SupportSelectSub/button_return");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Character_Top"), "back to the deck top");
		var deck = GameServer.State["decks"].AsArray().First(d => Num(d, "deck_num") == 1);
		Assert.Equal("9008", (string)deck["charas"][1]["persona_id"]);
		Assert.Equal("1", GameServer.State["selected_deck"].ToString());
	}

	// Job 13: on the deck screen a long press on a character's picture opens the character detail; back, and in Kaito's
	// card list, a long press on a card opens its detail (its level cap as the server holds it).
	[Fact]
	public void LongPressOpensCharacterAndCardDetails()
	{
		World.Start();
		Taps("button_deck", "button_member", "hold:texture_chara_00_001");
		Assert.True(World.Until(() => GameObject.Find("m_lvmax") != null && Label("m_lvmax") == "50"), "the character detail");
		Assert.Equal("Kaito", Label("Character_CharaDetail2/m_name"));
		Taps("Character_CharaDetail2/button_return", "card_empty_00_001", "hold:9008");
		Assert.True(World.Until(() => GameObject.Find("m_cardLvMax") != null && Label("m_cardLvMax") == "40"), "the card detail");
		Assert.Equal("1", Label("m_cardLv"));
	}

	// Job 12 (boosters): Akane's detail by a long press shows the power of the 9004 she holds; her second HP slot tapped,
	// 9006 picked: back on the deck screen and saved, she holds it beside the 9004.
	[Fact]
	public void BoosterSlotIsSetAndSaved()
	{
		World.Start();
		Taps("button_deck", "button_member", "hold:texture_chara_00_000");
		Assert.True(World.Until(() => GameObject.Find("m_boosterPowerLabel") != null && Label("m_boosterPowerLabel") == "100"), "9004's power");
		TapWhen("booster_hp2");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_BOOSTERDECK && GameObject.Find("m_ListGrid/9006") != null), "the booster's card list");
		Taps("9006", "Character_CardSelect/m_execut", "Character_CharaDetail2/button_return", "Mission_SupportSelectSub/button_return");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Character_Top"), "saved, back to the deck top");
		var boosters = GameServer.State["charas"][0]["boosters"].AsArray().Select(b => (string)b["persona_id"] + ":" + (string)b["position"]);
		Assert.Equal(new[] { "9004:hp1", "9006:hp2" }, boosters.OrderBy(b => b));
	}

	// Job 13 (filter): in the power-up list, the filter's rarity tab keeps R cards only; reset, its character tab keeps
	// Kaito's only.
	[Fact]
	public void FilterByRarityTabAndByCharacter()
	{
		World.Start();
		Taps("button_deck", "button_powerup", "m_refinementBottun", "tab_rarity");
		Assert.Equal("R", GameObject.Find("CardFilter/m_ListGrid/010").GetComponentInChildren<UILabel>().text);
		Taps("CardFilter/m_ListGrid/010", "button_filterok");
		Assert.True(World.Until(() => GameObject.Find("m_ListGrid/9003") == null && GameObject.Find("m_ListGrid/9006") != null), "R cards only");
		Taps("m_refinementBottun", "button_filterreset", "tab_chara");
		Assert.Equal("Kaito", GameObject.Find("CardFilter/m_ListGrid/006").GetComponentInChildren<UILabel>().text);
		Taps("CardFilter/m_ListGrid/006", "button_filterok");
		Assert.True(World.Until(() => GameObject.Find("m_ListGrid/9006") == null && GameObject.Find("m_ListGrid/9002") != null), "Kaito's cards only");
	}

	// Job 15: base 9004, materials 9008 and 9006, execute, the trait warning's yes: the base's level rises as the server
	// answers, the materials are gone, and the result and the detail lead back to the list.
	[Fact]
	public void PowerUpWithTwoMaterialsRaisesTheCard()
	{
		World.Start();
		long exp = Num(Persona("9004"), "persona_exp");
		Taps("button_deck", "button_powerup", "9004", "m_masterset");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL && GameObject.Find("m_ListGrid/9008") != null), "the materials");
		Taps("9008", "9006", "CharacterCardPowUpGUI/m_execut", "m_windowCationTokusei/button_yes");
		Assert.True(World.Until(() => Num(Persona("9004"), "persona_exp") > exp, 600), "cardcombine");
		Assert.Null(Persona("9006"));
		Assert.Null(Persona("9008"));
		Taps("m_hitBG", "m_hitBG");
		var gui = UnityEngine.Object.FindObjectOfType<CharacterCardPowUpGUI>();
		Assert.True(World.Until(() => GameObject.Find("m_retrun") != null && gui.ph == 53, 600), "the card detail up, the result waiting on it");
		Assert.Equal(Label("m_cardLv"), gui.m_level.m_valNew.text);
		TapWhen("m_retrun");
		Assert.True(World.Until(() => gui.ph == 0, 600), "back to the list");
	}

	// Job 15 (points): base 9005, the point card 9009 as its material: the point window's level raised three times by its
	// up button, yes: pointcombine raises 9005 and takes the points.
	[Fact]
	public void PointCombineRaisesTheCardByTheLevelChosen()
	{
		World.Start();
		Taps("button_deck", "button_powerup", "9005", "m_masterset");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL && GameObject.Find("m_ListGrid/9009") != null), "the materials");
		Taps("9009", "CharacterCardPowUpGUI/m_execut", "m_up", "m_up", "m_up");
		Assert.Equal("4", Label("m_afterlevel"));
		long gold = Item("gold") - long.Parse(Label("m_needsion"));
		TapWhen("m_windowPowupPoint/button_yes");
		Assert.True(World.Until(() => Num(Persona("9005"), "persona_exp") > 0, 600), "pointcombine");
		Assert.Equal(gold, Item("gold"));		// the gold the window asked
		Assert.Equal(4, ParamWatcher.mst_lvup_persona_array.GetLvInExp((int)Num(Persona("9005"), "persona_exp"), 1));
		Assert.True(Num(Persona("9009"), "point") < 2000);
	}

	// Job 15 (point exchange): the list sorted by level (point cards first), the point card 9009 as the base, 9008 (material
	// only) into it: pointexchange adds 9008's card exp to its points and takes 9008.
	[Fact]
	public void PointExchangeTakesACardIntoThePointCard()
	{
		World.Start();
		Taps("button_deck", "button_powerup", "m_sortItemBottun", "sort_1", "9009", "m_masterset");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_MATERIAL && GameObject.Find("m_ListGrid/9008") != null), "the materials");
		Taps("9008", "CharacterCardPowUpGUI/m_execut", "m_windowCationTokusei/button_yes");
		Assert.True(World.Until(() => Persona("9008") == null, 600), "pointexchange");
		Assert.Equal(2300, Num(Persona("9009"), "point"));
	}

	// Job 16: the trait power-up of 9006 by its button: its trait level rises and the relics are paid; the next level asks
	// more relics than are left, and its button takes no tap.
	[Fact]
	public void TraitPowerUpThenTooFewRelics()
	{
		World.Start();
		Taps("button_deck", "button_tokusei", "9006", "m_masterset", "m_execPropertyUp");
		Assert.True(World.Until(() => Num(Persona("9006"), "tokusei_lv") == 2, 600), "tokuseigrow");
		Assert.Equal(new long[] { 4, 2, 1 }, new[] { "tokusei_reric01", "tokusei_reric02", "tokusei_reric03" }.Select(Item));
		Assert.True(World.Until(() => Label("m_nowLv") == "2"), "the window shows the new level");
		TapWhen("m_execPropertyUp");
		Engine.Run(300);
		Assert.Equal(2, Num(Persona("9006"), "tokusei_lv"));
		Assert.False(GameObject.Find("m_execPropertyUp").GetComponent<UIButton>().isEnabled);
		Assert.Equal(4, Item("tokusei_reric01"));
	}

	// Job 17: the sale screen sells 9006; toggled to exchange, 9008 is exchanged for the relics of its trait step (is_sel1:
	// one of each rank).
	[Fact]
	public void SaleAndExchangeTakeTheCards()
	{
		World.Start();
		long gold = Item("gold");
		Taps("button_deck", "button_sale", "9006", "CharacterCardSale/m_execut", "button_yes");
		Assert.True(World.Until(() => Persona("9006") == null, 600), "cardsell");
		Assert.True(Item("gold") > gold);
		Taps("button_toggle", "9008");
		long medals = Item("flt_medal") + long.Parse(Label("m_needmedal"));
		Taps("CharacterCardSale/m_exchage", "button_yes");
		Assert.True(World.Until(() => Persona("9008") == null, 600), "cardexchange");
		Assert.Equal(medals, Item("flt_medal"));		// the medals the screen showed
		Assert.Equal(new long[] { 11, 7, 4 }, new[] { "tokusei_reric01", "tokusei_reric02", "tokusei_reric03" }.Select(Item));
		Assert.NotNull(Persona("9005"));
	}

	// Job 14: the menu's collection asks the server which cards the player has met and lists them at their full level.
	[Fact]
	public void CollectionListsTheCardsMet()
	{
		World.Start();
		GameServer.State["collection"].AsArray().Add("103");
		Taps("button_menu", "button_cardcollection");
		Card_Collection cc = null;
		Assert.True(World.Until(() => (cc = UnityEngine.Object.FindObjectOfType<Card_Collection>()) != null
			&& Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_COLLECTION), "the collection");
		Assert.Contains("103", cc.hsOwnPersonas);
		var mc = cc.lstHavePersonas.Find(c => c.name == "103");
		Assert.Equal(mc.m_pi.m_limitbreak * 10 + mc.m_pi.m_lvMax, mc.Level);
		Assert.DoesNotContain(cc.lstHavePersonas, c => c.name == "104");
	}

	// Job 18: the depot top's extension adds a depot; depot-in: 9008 and 9006 into depot 1; to the depot: depot 1's 9007 out.
	[Fact]
	public void DepotTakesCardsInAndOut()
	{
		World.Start();
		Taps("button_depot");
		Assert.True(World.Until(() => GameObject.Find("m_depotIn") is GameObject b && b.GetComponent<UIButton>().isEnabled), "the depot top");
		Taps("button_depotcount", "m_Coution/m_yes");
		Assert.True(World.Until(() => GameServer.State["player"]["depot_count"].ToString() == "3", 600), "item_use");
		Taps("m_Done/m_yes", "m_depotIn");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_DEPOTIN && GameObject.Find("m_ListGrid/9008") != null), "depot-in list");
		Taps("9008", "9006", "Character_CardSelect/m_execut", "m_cationDepotIn/button_yes", "000");
		Assert.True(World.Until(() => Depot("9006") == 1 && World.Dialog() != null, 600), "depotsave in");
		Assert.Equal(1, Depot("9008"));
		World.Answer(1);
		Taps("button_todepot", "000");
		Assert.True(World.Until(() => Character_CardSelect.s_ListMode == Character_CardSelect.ListMode.LM_DEPOTOUT && GameObject.Find("m_ListGrid/9007") != null), "depot 1's list");
		Taps("9007", "Character_CardSelect/m_execut", "m_cationDepotOut/button_yes");
		Assert.True(World.Until(() => Depot("9007") == 0, 600), "depotsave out");
		Assert.Equal(1, Depot("9008"));
	}

	static long Depot(string id)
	{
		return Num(Persona(id), "depot_no");
	}
}
