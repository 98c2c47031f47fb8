using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The gacha: its tabs, ticket cells, stamp sheet, free daily and ten draws, a banner's fever, step and info page.
public class GachaTests
{
	// From the start to the gacha's list (its premium tab, as my page's button opens it).
	static GachaTopGUI Gacha()
	{
		World.Start();
		World.Type("button_gacha\n\n");
		Assert.True(World.Until(() => GameObject.Find("gacha_2") != null), "the gacha's list");
		return UnityEngine.Object.FindObjectOfType<GachaTopGUI>();
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	static int Cards()
	{
		return GameServer.State["personas"].AsArray().Count;
	}

	static System.Text.Json.Nodes.JsonNode Row(string id)
	{
		return GameServer.State["gachas"].AsArray().First(g => g["gacha_id"].ToString() == id);
	}

	// A draw button tapped and its dialog's "ガチャを引く" (button 2) answered.
	static void Draw(string button)
	{
		World.Tap(button);
		Assert.True(World.Until(() => World.Dialog() != null), button + " asks first");
		World.Answer(2);
	}

	// Each drawn card shown and tapped on; their names.
	static string[] TakeCards(GachaTopGUI gui, int n)
	{
		return Enumerable.Range(0, n).Select(i => {
			Assert.True(World.Until(() => gui.m_resultButton.gameObject.activeSelf), "card " + (i + 1) + " shown");
			string name = gui.m_resultName.text;
			Engine.Run(30);		// the card's art loads
			World.Tap("m_resultButton");
			Engine.Run(3);
			return name;
		}).ToArray();
	}

	// The tabs, each by its tap: the premium tab's gacha, the point tab's two, the event tab's none.
	[Fact]
	public void TabsSwitchByTaps()
	{
		Gacha();
		World.Type("m_tabNormal\n");
		Assert.NotNull(GameObject.Find("banner_1/m_buttonsRoot/gacha_1"));
		Assert.NotNull(GameObject.Find("banner_4/m_buttonsRoot/gacha_4"));
		Assert.Null(GameObject.Find("gacha_2"));
		World.Type("m_tabEvent\n");
		Assert.Null(GameObject.Find("gacha_1"));
		World.Type("m_tabSpecial\n");
		Assert.NotNull(GameObject.Find("gacha_2"));
	}

	// The ticket tab lists the tickets held; a cell tapped draws its gacha with one of them, and the cell shows one less.
	[Fact]
	public void TicketCellIsDrawn()
	{
		var gui = Gacha();
		World.Type("m_tabTicket\n");
		Assert.Equal("Gacha Ticket", Text("ticket_gacha_ticket/m_ItemName"));
		Assert.Equal("2", Text("ticket_gacha_ticket/m_Count"));
		int cards = Cards();
		Draw("ticket_gacha_ticket");
		Assert.Equal("Akane R", TakeCards(gui, 1)[0]);
		Assert.Equal(1, World.Count("gacha_ticket"));
		Assert.Equal(120, World.Count("jewel"));
		Assert.Equal(cards + 1, Cards());
		Assert.True(World.Until(() => GameObject.Find("ticket_gacha_ticket/m_Count")?.GetComponent<UILabel>().text == "1"), "the cell's count");
	}

	// The premium gacha: a card drawn for jewels; its ten-draw, over what the player holds, refused with what is short. The
	// card drawn, powered up, gains levels (its cap is its master's); sold, it stays in the album.
	[Fact]
	public void GachaDrawsACard()
	{
		var gui = Gacha();
		int cards = Cards();
		Draw("gacha_2");
		var drawn = TakeCards(gui, 1);
		Assert.Equal(cards + 1, Cards());
		Assert.Equal(PersonalityInfo.Find(GameServer.State["personas"].AsArray()[cards]["mst_persona_id"].ToString()).m_name, drawn[0]);
		Assert.Equal(95, World.Count("jewel"));
		Assert.False(gui.m_resultButton.gameObject.activeSelf);

		World.Type("gacha_2_10\n");
		Assert.Equal("250", Text("m_premium10/m_needstonenumber"));
		Assert.Equal("95", Text("m_premium10/m_stonenumber"));
		World.Tap("m_premium10/button_ok");
		Assert.True(World.Until(() => ErrDlg.IsOpening()), "error dialog");
		Assert.Equal(MsgDlg.Find("sa_error_4028_gacha_jewel").m_message, ErrDlg.s_inst.m_core.m_current.m_message.text);
		Assert.Equal(cards + 1, Cards());

		World.Answer(1);
		var card = GameServer.State["personas"].AsArray()[cards];
		string id = card["persona_id"].ToString();
		World.Type("hold:button_cp\n008\n");
		World.Taps(id, "m_masterset", "9008", "CharacterCardPowUpGUI/m_execut", "m_windowCationTokusei/button_yes", "m_hitBG", "m_hitBG");
		var pow = UnityEngine.Object.FindObjectOfType<CharacterCardPowUpGUI>();
		Assert.True(World.Until(() => pow.ph == 53 && Text("m_cardLv") == "5"), "its detail at its new level");
		World.Taps("m_retrun");
		Assert.True(World.Until(() => pow.ph == 0), "back to the list");
		World.Taps("CharacterCardPowUpGUI/button_return", "button_sale", id, "CharacterCardSale/m_execut", "button_yes");
		Assert.True(World.Until(() => card.Parent == null), "cardsell");
		World.Taps("CharacterCardSale/button_return", "Character_Top/button_return", "button_menu", "button_cardcollection");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<Card_Collection>() is Card_Collection cc && cc.hsOwnPersonas.Contains(card["mst_persona_id"].ToString())), "the album");
	}

	// The point tab's ten-draw: its window with the price and the points held, then ten cards.
	[Fact]
	public void TenDrawShowsTenCards()
	{
		var gui = Gacha();
		World.Type("m_tabNormal\ngacha_4_10\n");
		Assert.Equal("50", Text("m_point10/m_needpointnumber"));
		Assert.Equal("150", Text("m_point10/m_stonenumber"));
		int cards = Cards();
		World.Tap("m_point10/button_ok");
		Assert.Equal(10, TakeCards(gui, 10).Length);
		Assert.Equal(cards + 10, Cards());
		Assert.Equal(100, World.Count("support_point"));
	}

	// The stamp gacha, new (its mark on), drawn: after the card its sheet is shown with its count and the draw's stamp
	// set, until a tap; its banner's button shows the sheet as it stands.
	[Fact]
	public void SheetGachaStampsItsSheet()
	{
		var gui = Gacha();
		World.Type("m_tabNormal\n");
		Assert.True(GameObject.Find("banner_4/m_newIcon").GetComponent<UISprite>().enabled);
		var sheet = UnityEngine.Object.FindObjectOfType<ADVGacha>().gscom;
		Draw("gacha_4");
		TakeCards(gui, 1);
		Assert.True(World.Until(() => GameObject.Find("gscom") != null && sheet.m_label.text == "1/6"), "the sheet shown");
		Assert.True(World.Until(() => sheet.twc2Item[0].curGN == 4), "the stamp set");
		Engine.Run(300);
		Assert.Equal("1/6", GameObject.Find("gscom/m_label").GetComponent<UILabel>().text);		// still shown
		World.Type("hit\n");
		Assert.True(World.Until(() => GameObject.Find("gscom") == null), "the sheet put away");
		Assert.Equal("1 0 0 0 0 0", string.Join(" ", Row("4")["sheet"]["sheet_items"].AsArray().Select(it => it["is_stamped"].ToString())));

		World.Tap("banner_4/m_sheetButton");
		Assert.True(World.Until(() => GameObject.Find("gscom") != null), "the sheet shown by its button");
		Assert.Equal("1/6", sheet.m_label.text);
		Engine.Run(300);
		World.Type("hit\n");
		Assert.True(World.Until(() => GameObject.Find("gscom") == null && !GachaTopGUI.isSheetOn), "the sheet put away");
	}

	// The normal gacha's free draw: taken once today without points, refused the second time.
	[Fact]
	public void FreeDailyDrawOnceADay()
	{
		var gui = Gacha();
		World.Type("m_tabNormal\n");
		int cards = Cards();
		Draw("gacha_1_free");
		TakeCards(gui, 1);
		Assert.Equal(cards + 1, Cards());
		Assert.Equal(150, World.Count("support_point"));
		Assert.Equal(DateTime.UtcNow.ToString("yyyy-MM-dd"), Row("1")["free_date"].ToString());

		Draw("gacha_1_free");
		Assert.True(World.Until(() => ErrDlg.IsOpening()), "refused");
		Assert.Equal(MsgDlg.Find("sa_error_4102").m_message, ErrDlg.s_inst.m_core.m_current.m_message.text);
		Assert.Equal(cards + 1, Cards());
	}

	// The premium banner's fever counts down to its end; its step count goes on with a draw, as its extra points.
	[Fact]
	public void FeverAndStepOfABanner()
	{
		var gui = Gacha();
		Assert.NotNull(GameObject.Find("banner_2/m_goFever"));
		TimeSpan left = DateTime.Today.AddDays(1) - DateTime.Now;
		Assert.Equal(((int)left.TotalHours).ToString(), Text("banner_2/m_goFever/m_labFeverHour"));
		Assert.Equal("1", Text("banner_2/m_stepRoot/m_stepLabel"));
		Draw("gacha_2");
		TakeCards(gui, 1);
		Assert.Equal("2", Text("banner_2/m_stepRoot/m_stepLabel"));
		Assert.Equal("1", Text("banner_2/m_extraPointRoot/m_extraPointLabel"));
	}

	// A banner's info button opens its page over the list, until it is closed.
	[Fact]
	public void BannerInfoPage()
	{
		Gacha();
		World.Type("banner_2/m_infoButton\n");
		Assert.NotNull(GameObject.Find("m_infoPage"));
		Assert.Equal(1, InfoWebView.isAliveWebView());
		World.Type("m_infoPage/button_close\n");
		Assert.Null(GameObject.Find("m_infoPage"));
		Assert.Equal(0, InfoWebView.isAliveWebView());
	}
}
