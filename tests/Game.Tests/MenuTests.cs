using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The screens of issue 8, jobs 7–12: friends, ranking and exchange, shop, menu, settings and web pages, support select.
public class MenuTests
{
	static T Screen<T>(string scene) where T : MonoBehaviour
	{
		var before = UnityEngine.Object.FindObjectOfType<T>();
		SceneManager.LoadScene(scene);
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<T>() != null && UnityEngine.Object.FindObjectOfType<T>() != before), scene + " is up");
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	static string Relation(string userId)
	{
		return GameServer.State["users"].AsArray().First(u => u["user_id"].ToString() == userId)["relation"].ToString();
	}

	static FriendData Profile()
	{
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<FriendData>() != null), "the profile opens");
		return UnityEngine.Object.FindObjectOfType<FriendData>();
	}

	// Opens the profile from the friend or request list and answers yes to what the pressed button asks.
	static void Decide(string uid, FriendData.DialogMode mode, Action<FriendData> press)
	{
		World.Run(mode == FriendData.DialogMode.DM_FRIEND ? EndPoints.s_inst.friendlist() : EndPoints.s_inst.friendrequestlist());
		TeamInfo.jsontext = EndPoints.s_inst.text;
		FriendData.s_friendUID = int.Parse(uid);
		FriendData.s_DialogMode = mode;
		SceneManager.LoadScene("FriendData");
		press(Profile());
		Assert.True(World.Until(() => World.Dialog() != null), "asks first");
		World.Answer(2);
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Mission_SupportSelect"), "back to the list");
	}

	[Fact]
	public void FriendsListSearchRequestWithdrawRefuseAcceptRemove()
	{
		World.Fresh();
		World.Login();
		var top = Screen<FriendTop>("FriendTop");
		Assert.True(World.Until(() => top.m_count1.text == "2"), "friend count from friendlist");
		Assert.Equal("30", top.m_count2.text);

		var search = Screen<FriendSearch>("FriendSearch");
		Assert.True(World.Until(() => search.m_invitationCount.text == "1 / 10"), "invite status");
		Assert.Equal("PLAYER01", search.m_code.text);
		World.Tap("m_searchID=999999999");
		search.OnClickSearch();
		Assert.True(World.Until(() => search.m_findError.activeSelf), "an unknown code is not found");
		search.OnClickReturn();
		World.Tap("m_searchID=444444444");
		search.OnClickSearch();
		var data = Profile();
		Assert.Equal(FriendData.DialogMode.DM_SEARCH_ANYONE, FriendData.s_DialogMode);
		Assert.True(World.Until(() => data.m_friendname.text == "Sora"));
		data.OnClickRequest();
		Assert.True(World.Until(() => World.Dialog() != null), "the sent notice");
		Assert.Equal("sent", Relation("200004"));
		World.Answer(1);
		Assert.Equal(FriendData.DialogMode.DM_SENDREQUEST, FriendData.s_DialogMode);
		Profile().OnClickRequestCancel();
		Assert.True(World.Until(() => World.Dialog() != null), "withdrawing asks first");
		World.Answer(2);
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<FriendSearch>() != null), "back to the search");
		Assert.Equal("none", Relation("200004"));

		// A received request refused, another accepted, a friend removed: each from the profile its list opens.
		GameServer.State["users"][3]["relation"] = "recv";
		Decide("200003", FriendData.DialogMode.DM_REQUEST, d => d.OnClickDontAgreement());
		Assert.Equal("none", Relation("200003"));
		Decide("200004", FriendData.DialogMode.DM_REQUEST, d => d.OnClickAgreement());
		Assert.Equal("friend", Relation("200004"));
		Decide("200001", FriendData.DialogMode.DM_FRIEND, d => d.OnClickRemove());
		Assert.Equal("none", Relation("200001"));
	}

	static long Count(string item)
	{
		var it = GameServer.State["player"]["items"].AsArray().FirstOrDefault(x => x["mst_item_id"].ToString() == item);
		return it == null ? 0 : long.Parse(it["count"].ToJsonString());
	}

	static Ranking RankingIn(Ranking.RankingMode mode)
	{
		Ranking.s_RankingMode = mode;
		Ranking.s_RankingID = string.Empty;
		return Screen<Ranking>("Ranking");
	}

	static string[] Cells(Ranking ranking)
	{
		return ranking.m_ListGrid.GetComponentsInChildren<Transform>(true).Where(t => t.parent == ranking.m_ListGrid.transform).Select(t => t.name).ToArray();
	}

	[Fact]
	public void RankingExchangeItemsAchievements()
	{
		World.Fresh();
		World.Login();
		var ranking = RankingIn(Ranking.RankingMode.RM_ITEMEXCHANGE);
		Assert.True(World.Until(() => Cells(ranking).Length == 2), "one cell per privilege");
		var eb = ranking.m_ListGrid.GetComponentsInChildren<exchange_button>()[0];
		Assert.Equal("1", eb.privilegeID);
		window_powuppoint.s_powerUpAbsoluteLv = 1;
		Assert.True(World.Until(() => { ranking.OnCallExchangeButton(eb); return ranking.m_windowExchange.activeSelf; }), "the exchange window opens once the list is loaded");
		Engine.Run(30);
		ranking.OnClickExchangeOK();
		Assert.True(World.Until(() => World.Dialog() != null), "asks first");
		World.Answer(2);
		Assert.True(World.Until(() => World.Dialog() != null), "exchanged");
		World.Answer(1);
		Assert.Equal(4000, Count("gold"));
		Assert.Equal(125, Count("jewel"));

		ranking = RankingIn(Ranking.RankingMode.RM_ITEMLIST);
		Assert.True(World.Until(() => Cells(ranking).Length == 1), "the owned items from playerdetail that the item list shows");

		ranking = RankingIn(Ranking.RankingMode.RM_ACHIEVEMENT);
		Assert.True(World.Until(() => Cells(ranking).Length == 10), "the first page of the 18 achievements the code builds");

		ranking = RankingIn(Ranking.RankingMode.RM_RANKING);
		// A page of three rows around the player, with each row's points; the top; the page below the top page.
		Func<string> page = () => string.Join(",", ranking.m_ListGrid.GetComponentsInChildren<article_button>().OrderBy(a => a.name).Select(a => a.m_name.text + ":" + a.m_point.text));
		Assert.True(World.Until(() => page() == "Aoi:1500,Tester:1200,Mio:1100" && !ranking.isLoading, 600), "the player's page");
		ranking.OnClickTop();
		Assert.True(World.Until(() => page() == "Sora:2600,Aoi:1500,Tester:1200" && !ranking.isLoading, 600), "the top");
		ranking.OnclickUpperLowerRanking(new GameObject("999999999999"));
		Assert.True(World.Until(() => page() == "Mio:1100,Ren:900,Yui:700", 600), "the next page");
		Assert.Equal("4", ranking.m_ListGrid.GetComponentsInChildren<article_button>().OrderBy(a => a.name).First().m_number.text);
	}

	[Fact]
	public void MenuPlayerJewelNameSerialVersionInquiry()
	{
		World.Fresh();
		World.Login();
		var menu = Screen<MenuTop>("MenuTop2");
		Action<string> press = TapWhen;
		press("button_playerinformation");
		Assert.True(World.Until(() => menu.m_playerinformation.m_winnumber.text == "15 回"), "playerdetail");
		Assert.Equal("Tester", menu.m_playerinformation.m_playername.text);
		TapWhen("button_close");
		press("button_stoneinformation");
		Assert.True(World.Until(() => menu.m_stoneinformatiocn.m_totalstonenumber.text == "120"), "get_jewel_info");
		TapWhen("button_close");

		press("button_changename");
		var rename = menu.m_changename;
		World.Tap("m_changename/m_searchID=[FF00AA]");
		rename.OnClickSearch();
		Assert.True(World.Until(() => World.Dialog() != null), "a colour code is refused");
		World.Answer(1);
		Assert.Equal("Tester", GameServer.State["player"]["nickname"].ToString());
		World.Tap("m_changename/m_searchID=NewNameLong");
		rename.OnClickSearch();
		Engine.Run(30);
		Assert.Equal("Tester", GameServer.State["player"]["nickname"].ToString());
		World.Tap("m_changename/m_searchID=Hanako");
		rename.OnClickSearch();
		Assert.True(World.Until(() => ParamWatcher.player.GetString("nickname") == "Hanako"), "updatenickname's answer");
		Assert.Equal("Hanako", GameServer.State["player"]["nickname"].ToString());

		press("button_input");
		var code = menu.m_inputcode;
		World.Tap("m_inputcode/m_searchID=WRONG");
		code.OnClickSearch();
		Assert.True(World.Until(() => World.Dialog() != null), "a wrong code gets the server's error");
		Assert.Contains("9502", World.Dialog().m_title.text);
		World.Answer(1);
		World.Tap("m_inputcode/m_searchID=HELLO2024");
		code.OnClickSearch();
		Assert.True(World.Until(() => World.Dialog() != null), "the serial code's reward");
		World.Answer(1);
		Assert.Equal(4, GameServer.State["presents"].AsArray().Count);		// the reward is in the present box

		press("button_version");
		Assert.True(menu.m_version.gameObject.activeSelf);
		TapWhen("button_close");
		press("button_inquiry");
		Assert.True(MsgDlg.IsBgOpening(), "the inquiry page is open outside the game");
	}

	// Taps the object once it is up, and lets what it opens start.
	static void TapWhen(string name)
	{
		Assert.True(World.Until(() => GameObject.Find(name) != null, 600), name + " is up");
		World.Tap(name);
		Engine.Run(2);
	}

	[Fact]
	public void ShopProductsBirthRegistrationUnpaidPurchaseBoxExpansion()
	{
		World.Fresh();
		// A returning player's boot: its download screen holds the camera that the shop menu's buttons lock while they leave.
		World.Boot();
		World.Run(EndPoints.s_inst.create_user(""));
		GameServer.State["player"]["tutorialend"] = 1;
		World.Tap("m_titleBG");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30), "my page is up");
		ShopLoader.s_ShopLoaderFrom = "MyPageV2Kicker";
		var top = Screen<ShopTop>("ShopLoader");
		Assert.True(World.Until(() => top.m_stone.text == "120"), "the shop menu is up");
		TapWhen("button003");
		TapWhen("button_yes");
		Assert.True(World.Until(() => GameServer.State["player"]["max_personas"].ToString() == "105"), "pool_extension");
		Assert.Equal(119, Count("jewel"));
		TapWhen("button_ok");
		Assert.True(World.Until(() => !top.m_Done.gameObject.activeSelf), "the notice closes");
		long jewels = Count("jewel");

		// No birth month yet: the request, the year/month pick (as it opens) and the registration come first.
		TapWhen("button001");
		TapWhen("1000120");
		TapWhen("button_yes");
		TapWhen("button_yes");
		TapWhen("button_yes");
		Assert.True(World.Until(() => GameServer.State["player"]["birth_year"].ToString() == "1990"), "setup_birthday");
		Assert.True(World.Until(() => !UnityEngine.Object.FindObjectOfType<Shop>().m_buying.activeSelf), "the registration ends");

		// The purchase itself is billing: unpaid it is refused with the purchase error and grants nothing.
		TapWhen("1000120");
		Assert.True(World.Until(() => World.Dialog() != null), "the purchase error");
		Assert.Contains("9202", World.Dialog().m_title.text);
		World.Answer(1);
		Assert.Equal(jewels, Count("jewel"));

		GameServer.Paid = true;
		TapWhen("1000120");
		Assert.True(World.Until(() => Count("jewel") == jewels + 10), "paid: buy_item grants the jewels");
	}

	[Fact]
	public void SettingsAndWebPages()
	{
		World.Fresh();
		World.Login();
		foreach (var (mode, title) in new[] { (Webbase.WebDisplayMode.MENUINFO, "head_news"), (Webbase.WebDisplayMode.MENUHELP, "head_help"),
				(Webbase.WebDisplayMode.MENUPOLICY, "head_terms"), (Webbase.WebDisplayMode.MENUCREGIT, "head_credit") }) {
			Webbase.displayMode = mode;
			var web = Screen<Webbase>("Webbase");
			Engine.Run(30);
			Assert.Equal(title, web.m_title.spriteName);
			Assert.Null(World.Dialog());	// the page loaded: a failed load opens the network error
		}
		Webbase.displayMode = Webbase.WebDisplayMode.MENUOPTION;
		var options = Screen<Webbase>("Webbase");
		Assert.True(options.m_optionRoot.activeSelf);
		Assert.Equal("head_option", options.m_title.spriteName);
	}
}
