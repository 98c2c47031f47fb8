using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The screens of my page and its menu: friends, ranking and exchange, shop, menu, settings and web pages.
public class MenuTests
{
	static string Relation(string userId)
	{
		return GameServer.State["users"].AsArray().First(u => u["user_id"].ToString() == userId)["relation"].ToString();
	}

	static string Label(string name)
	{
		var go = GameObject.Find(name);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static bool On(string scene)
	{
		return World.Until(() => SceneManager.GetActiveScene().name == scene);
	}

	// Opens a profile from the friend or request list's first cell and answers yes to what the button asks.
	static void Decide(string list, string button)
	{
		World.Taps(list, "000/texture_chara", button);
		Assert.True(World.Until(() => World.Dialog() != null), "asks first");
		World.Answer(2);
		Assert.True(On("Mission_SupportSelect"), "back to the list");
		World.Taps("button_return");
		Assert.True(On("FriendTop"));
	}

	[Fact]
	public void FriendsListSearchRequestWithdrawRefuseAcceptRemove()
	{
		World.Start();
		World.Type("button_friend\n");
		Assert.True(World.Until(() => Label("m_count1") == "2"), "friend count from friendlist");
		Assert.Equal("30", Label("m_count2"));

		World.Taps("button_friendsearch");
		Assert.True(World.Until(() => Label("m_invitationCount") == "1 / 10"), "invite status");
		Assert.Equal("PLAYER01", Label("m_code"));
		World.Type("m_searchID=999999999\nm_search\n");
		Assert.True(World.Until(() => GameObject.Find("m_findError") != null), "an unknown code is not found");
		World.Type("button_return\nm_searchID=111111111\nm_search\n");
		Assert.True(World.Until(() => Label("m_friendname") == "Aoi" && GameObject.Find("button_remove") != null), "a friend found is a friend");
		World.Type("m_return\n\nm_searchID=444444444\nm_search\n");
		Assert.True(World.Until(() => Label("m_friendname") == "Sora"), "the profile found");
		World.Taps("button_request");
		Assert.True(World.Until(() => World.Dialog() != null), "the sent notice");
		Assert.Equal("sent", Relation("200004"));
		World.Answer(1);
		World.Taps("button_requestcancel");
		Assert.True(World.Until(() => World.Dialog() != null), "withdrawing asks first");
		World.Answer(2);
		Assert.True(On("FriendSearch"), "back to the search");
		Assert.Equal("none", Relation("200004"));
		World.Taps("button_return");
		Assert.True(On("FriendTop"));

		// A received request refused, another accepted, a friend removed: each from the profile its list opens.
		GameServer.State["users"][3]["relation"] = "recv";
		GameServer.State["users"][2]["relation"] = "recv";
		Decide("button_friendrequest", "button_refuse");
		Assert.Equal("none", Relation("200003"));
		Decide("button_friendrequest", "button_agree");
		Assert.Equal("friend", Relation("200004"));
		Decide("button_friendlist", "button_remove");
		Assert.Equal("none", Relation("200001"));
	}

	// The exchange cell whose privilege has that title.
	static string Cell(string title)
	{
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectsOfType<exchange_button>().Any(e => e.m_name.text == title)), title + " is listed");
		return UnityEngine.Object.FindObjectsOfType<exchange_button>().First(e => e.m_name.text == title).name;
	}

	// The count window's yes: the exchange asks first, then tells it is done.
	static void Exchange()
	{
		World.Type("m_yes\n");
		Assert.True(World.Until(() => World.Dialog() != null), "asks first");
		World.Answer(2);
		Assert.True(World.Until(() => World.Dialog() != null), "exchanged");
		World.Answer(1);
	}

	// An item exchange for two from the shortcut menu, an FLT medal exchange from the shop menu, and one more that the medals
	// left can't pay: its button takes no tap.
	[Fact]
	public void ExchangesAreMadeByTheirWindowAndRefusedForTooFew()
	{
		World.Start();
		World.Type("button_cp\n\n012\n");
		World.Taps(Cell("Jewel pack") + "/m_button");
		Assert.True(World.Until(() => Label("m_afterlevel") == "1"), "the count window opens at one");
		World.Type("m_up\n");
		Assert.Equal("2", Label("m_afterlevel"));
		Exchange();
		Assert.Equal(3000, World.Count("gold"));
		Assert.Equal(130, World.Count("jewel"));

		// back to the shop menu it belongs to, and on to the medal exchange
		World.Type("\nbutton_return\n");
		World.Taps("button004");
		Assert.True(World.Until(() => Label("m_ExchangePoint") == "30"), "the medals held");
		World.Taps(Cell("Gacha ticket") + "/m_button");
		Exchange();
		Assert.Equal(10, World.Count("flt_medal"));
		Assert.Equal(3, World.Count("gacha_ticket"));

		Assert.True(World.Until(() => Label("m_ExchangePoint") == "10"), "the medals left");
		World.Type("\n" + Cell("Gacha ticket") + "/m_button\n");
		Assert.Null(GameObject.Find("m_windowExchange"));
		Assert.Equal(10, World.Count("flt_medal"));
	}

	static string Page()
	{
		return string.Join(",", UnityEngine.Object.FindObjectsOfType<article_button>().OrderBy(a => a.name).Select(a => a.m_name.text + ":" + a.m_point.text));
	}

	// The menu's ranking: a page of three rows around the player, with each row's points; the top; the page below the top
	// page. The owned items and the achievements the menu lists.
	[Fact]
	public void RankingItemsAchievementsFromTheMenu()
	{
		World.Start();
		World.Type("button_menu\n");
		World.Taps("button_ranking");
		Assert.True(World.Until(() => Page() == "Aoi:1500,Tester:1200,Mio:1100", 600), "the player's page");
		World.Taps("button_top");
		Assert.True(World.Until(() => Page() == "Sora:2600,Aoi:1500,Tester:1200", 600), "the top");
		World.Taps("999999999999");
		Assert.True(World.Until(() => Page() == "Mio:1100,Ren:900,Yui:700", 600), "the next page");
		Assert.Equal("4", UnityEngine.Object.FindObjectsOfType<article_button>().OrderBy(a => a.name).First().m_number.text);

		World.Taps("button_return", "button_presentitem");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectsOfType<giftbase>().Length == 2), "the owned items from playerdetail that the item list shows");
		Assert.Equal(Ranking.ItemListTabType.ILT_Item, UnityEngine.Object.FindObjectOfType<Ranking>().m_type);	// Flower and Cake, the player's items
		World.Taps("button_return", "button_reward");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectsOfType<achievement_button>().Length == 10), "the first page of the 18 achievements the code builds");
	}

	[Fact]
	public void MenuPlayerJewelNameSerialVersionInquiry()
	{
		World.Start();
		World.Type("button_menu\n");
		World.Taps("button_playerinformation");
		Assert.True(World.Until(() => Label("m_winnumber") == "15 回"), "playerdetail");
		Assert.Equal("Tester", Label("m_playername"));
		World.Type("m_playerinformation/button_close\nbutton_stoneinformation\n");
		Assert.True(World.Until(() => Label("m_totalstonenumber") == "120"), "get_jewel_info");
		World.Type("m_stoneinformatiocn/button_close\n");

		World.Type("button_changename\nm_changename/m_searchID=[FF00AA]\nm_changename/m_search\n");
		Assert.True(World.Until(() => World.Dialog() != null), "a colour code is refused");
		World.Answer(1);
		World.Type("m_changename/m_searchID=NewNameLong\nm_changename/m_search\n");
		Assert.Equal("Tester", GameServer.State["player"]["nickname"].ToString());
		World.Type("m_changename/m_searchID=Hanako\nm_changename/m_search\n");
		Assert.True(World.Until(() => GameServer.State["player"]["nickname"].ToString() == "Hanako"), "updatenickname");
		World.Type("button_changename\nm_changename/m_searchID=Kenta\nm_changename/m_search\n");
		Assert.True(World.Until(() => GameServer.State["player"]["nickname"].ToString() == "Kenta"), "a second name in the same visit");

		World.Taps("button_input");
		World.Type("m_inputcode/m_searchID=WRONG\nm_inputcode/m_search\n");
		Assert.True(World.Until(() => World.Dialog() != null), "a wrong code gets the server's error");
		Assert.Contains("9502", World.Dialog().m_title.text);
		World.Answer(1);
		World.Type("m_inputcode/m_searchID=HELLO2024\nm_inputcode/m_search\n");
		Assert.True(World.Until(() => World.Dialog() != null), "the serial code's reward");
		World.Answer(1);
		Assert.Equal(4, GameServer.State["presents"].AsArray().Count);		// the reward is in the present box
		World.Taps("button_input");
		World.Type("m_inputcode/m_searchID=HELLO2024\nm_inputcode/m_search\n");
		Assert.True(World.Until(() => World.Dialog() != null), "used: refused");
		Assert.Equal(MsgDlg.Find("sa_error_9504").m_message, World.Dialog().m_message.text);
		World.Answer(1);
		Assert.Equal(4, GameServer.State["presents"].AsArray().Count);
		World.Type("m_inputcode/button_close\n");

		World.Taps("button_version");
		Assert.NotNull(GameObject.Find("m_version"));
		Assert.True(World.Until(() => Label("m_info") == "Ver.1.0.0\nBuild.2026.12.14"), "the build line read from the app's builddate.txt");
		World.Type("m_version/button_close\n");
		// the inquiry page opens outside: the app comes back to the menu, whose return works again
		World.Taps("button_inquiry");
		World.Type("m_return\n");
		Assert.True(World.OnMyPage(), "back on my page");
	}

	// The shop menu's box expansion; a pack bought with no birth month yet: the request, the year and month picked by taps,
	// the registration; then the purchase, unpaid and paid; the CP button then leads to the commu select.
	[Fact]
	public void ShopBoxExpansionBirthPickedByTapsUnpaidAndPaidPurchase()
	{
		World.Start();
		World.Type("button_shop\n");
		Assert.True(World.Until(() => Label("m_stone") == "120"), "the shop menu is up");
		World.Taps("button003", "button_yes");
		Assert.True(World.Until(() => GameServer.State["player"]["max_personas"].ToString() == "105"), "pool_extension");
		Assert.Equal(119, World.Count("jewel"));
		World.Taps("button_ok");
		long jewels = World.Count("jewel");

		World.Taps("button001", "1000120", "button_yes");
		Assert.True(World.Until(() => Label("m_selectedYear") == "1990"));
		World.Type("m_downYear\nm_downYear\nm_upMonth\nm_downMonth\nm_downMonth\n");
		Assert.Equal("1988", Label("m_selectedYear"));
		string month = Label("m_selectedMonth");
		World.Taps("button_yes", "button_yes");
		Assert.True(World.Until(() => GameServer.State["player"]["birth_year"].ToString() == "1988"), "setup_birthday");
		Assert.Equal(month, GameServer.State["player"]["birth_month"].ToString());
		Assert.True(World.Until(() => GameObject.Find("m_buying") == null), "the registration ends");

		// The purchase itself is billing: unpaid it is refused with the purchase error and grants nothing.
		World.Taps("1000120");
		Assert.True(World.Until(() => World.Dialog() != null), "the purchase error");
		Assert.Contains("9202", World.Dialog().m_title.text);
		World.Answer(1);
		Assert.Equal(jewels, World.Count("jewel"));

		GameServer.Paid = true;
		World.Taps("1000120");
		Assert.True(World.Until(() => World.Count("jewel") == jewels + 10), "paid: buy_item grants the jewels");
		World.Taps("button_ok", "button_cp");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != null), "the CP button's tap: the commu select");
	}

	// A young player near the monthly cap: the spent and cap labels show, the pack over the cap takes no tap, the one under it
	// goes on to the purchase.
	[Fact]
	public void PackOverTheMonthlyCapIsRefusedByItsButton()
	{
		World.Start();
		GameServer.State["player"]["birth_year"] = DateTime.UtcNow.Year - 12;
		GameServer.State["player"]["birth_month"] = 1;
		GameServer.State["player"]["charge_money_this_month"] = 4800;
		World.Type("button_shop\n");
		World.Taps("button001");
		Assert.True(World.Until(() => Label("m_moneyMax") == "5000"), "the cap");
		Assert.Equal("4800", Label("m_moneyNow"));
		World.Type("1000600\n");
		Assert.Null(GameObject.Find("m_agecheck"));
		Assert.Null(World.Dialog());
		World.Type("1000120\n");
		Assert.NotNull(GameObject.Find("m_agecheck"));
	}

	// No capsules and no jewels: my page's BP offer can only lead to the shop; declined, the offer again and BP as it was;
	// taken, the shop opens on its own.
	[Fact]
	public void BPOfferLeadsToTheShop()
	{
		World.Start(() => {
			World.SetItem("bp_repair_item", 0);
			World.SetItem("jewel", 0);
		});
		World.Tap("button_bp");
		Assert.True(World.Until(() => World.Dialog() != null));
		Assert.Contains("所持感応石：0 個", World.Dialog().m_message.text);
		World.Answer(2);
		Assert.True(World.Until(() => World.Dialog() != null && World.Dialog().m_message.text == MsgDlg.Find("shop_induce_0").m_message));
		World.Answer(1);		// not to the shop: the offer again
		Assert.True(World.Until(() => World.Dialog() != null));
		Assert.Equal(5, (long)GameServer.State["player"]["bp"]);
		World.Answer(2);
		Assert.True(World.Until(() => World.Dialog() != null && World.Dialog().m_message.text == MsgDlg.Find("shop_induce_0").m_message));
		World.Answer(2);
		Assert.True(World.Until(() => Label("m_itemname2") == "10 jewels"), "the shop's packs");
		Assert.Equal("0", Label("m_stone"));
	}

	[Fact]
	public void HelpPageFromTheMenu()
	{
		World.Start();
		World.Type("button_menu\n");
		World.Taps("button_help");
		Assert.True(On("Webbase"));
		Engine.Run(30);
		Assert.Equal("head_help", UnityEngine.Object.FindObjectOfType<Webbase>().m_title.spriteName);
		Assert.Null(World.Dialog());	// the page loaded: a failed load opens the network error
	}
}
