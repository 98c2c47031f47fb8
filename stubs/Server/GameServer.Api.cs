// Stand-in for the game server's API: one handler per API name, answering from and changing the one player's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

public static partial class GameServer
{
	// A handler gets the form and returns the body; the envelope's status_code is added by Call.
	delegate JsonObject Handler(Dictionary<string, string> f);

	// Thrown by a handler to answer with a non-zero status_code.
	class ApiError : Exception
	{
		public int Code;
		public ApiError(int code) { Code = code; }
	}

	static readonly Dictionary<string, Handler> s_api = new Dictionary<string, Handler> {
		{ "check_server", CheckServer }, { "assetversions2", AssetVersions }, { "create_user", CreateUser }, { "login", Login },
		{ "repair_buy", f => new JsonObject() }, { "masterdata2", MasterData }, { "check_masterdata", CheckMasterData },
		{ "SetTutorialAdd", SetTutorialAdd }, { "postlog", PostLog },
		{ "load_client_data", LoadClientData }, { "save_client_data", SaveClientData },
		{ "mainmenu", MainMenu }, { "send_goodjob", SendGoodJob }, { "playerdetail", PlayerDetail }, { "get_jewel_info", JewelInfo },
		{ "updatenickname", UpdateNickname }, { "use_serialcode", UseSerialCode }, { "gamesetting", GameSetting },
		{ "gachas", Gachas }, { "gacha", Gacha }, { "shop_items", ShopItems }, { "buy_item", BuyItem }, { "setup_birthday", SetupBirthday },
		{ "item_use", ItemUse },
		{ "deckload", f => DeckBundle() }, { "decksave", DeckSave }, { "depotlist", DepotList }, { "depotload", DepotLoad }, { "depotsave", DepotSave },
		{ "cardcombine", CardCombine }, { "pointcombine", PointCombine }, { "pointexchange", PointExchange }, { "cardsell", CardSell },
		{ "cardexchange", CardExchange }, { "tokuseigrow", TokuseiGrow }, { "persona_collection", PersonaCollection },
		{ "quests", f => State["quest_list"].DeepClone().AsObject() },
		{ "support_select", SupportSelect }, { "training_support_select", SupportSelect },
		{ "battle", BattleStart }, { "event_battle", BattleStart }, { "training", BattleStart }, { "battlepvp", BattleStart },
		{ "battlewin", BattleWin }, { "event_battlewin", BattleWin }, { "trainingwin", BattleWin }, { "battlepvpwin", BattleWin },
		{ "battlelose", BattleLose }, { "relaycheck", RelayCheck },
		{ "opponent_list", OpponentList }, { "opponent_confirm", OpponentConfirm }, { "opponent_info", OpponentConfirm },
		{ "communities", CommuList }, { "community", f => Community(f, "commu") }, { "communityend", CommunityEnd },
		{ "event_communities", EventCommunities }, { "event_community", EventCommunity }, { "trainings", Trainings },
		{ "topic", Topic }, { "topicwrite", TopicWrite },
		{ "friendlist", f => FriendList("friend") }, { "friendrequestlist", f => FriendList("recv") }, { "friendsearch", FriendSearch },
		{ "friendrequest", f => Relation(f, "none", "sent", 6005) }, { "friendrequestallow", f => Relation(f, "recv", "friend", 6008) },
		{ "friendrequestcancel", f => Relation(f, "recv", "none", 6008) }, { "friendrequestsendcancel", f => Relation(f, "sent", "none", 6008) },
		{ "frienderase", f => Relation(f, "friend", "none", 6004) },
		{ "get_invite_code", f => new JsonObject { ["invite_code"] = Str(Player, "invite_code") } },
		{ "get_invite_status", f => new JsonObject { ["invite_count"] = Num(Player, "invite_count"), ["max_invite_count"] = Num(Player, "max_invite_count") } },
		{ "ranking", Ranking }, { "privilegelist", PrivilegeList }, { "privilegeopen", PrivilegeOpen },
		{ "presentlist", f => PresentList() }, { "presentreceive", PresentReceive }, { "presentreceiveall", PresentReceiveAll },
	};

	static JsonObject Call(string api, Dictionary<string, string> f)
	{
		JsonObject res;
		Handler h;
		if (!s_api.TryGetValue(api, out h)) {
			res = new JsonObject { ["status_code"] = 1001 };
			return res;
		}
		string key;
		if (f.TryGetValue("session_key", out key) && key != Str(State, "session_key")) {
			return new JsonObject { ["status_code"] = 2001 };
		}
		try {
			res = h(f);
		} catch (ApiError e) {
			return new JsonObject { ["status_code"] = e.Code };
		}
		JsonObject env = new JsonObject { ["status_code"] = 0 };
		foreach (var kv in res.ToList()) {
			res.Remove(kv.Key);
			env[kv.Key] = kv.Value;
		}
		return env;
	}

	// ---- small helpers ----

	static JsonObject Player { get { return State["player"].AsObject(); } }
	static JsonArray Arr(JsonObject o, string key) { return o[key].AsArray(); }
	static string Str(JsonNode o, string key) { JsonNode n = o[key]; return n == null ? string.Empty : n.ToString(); }
	static long Num(JsonNode o, string key) { return (long)Dbl(o, key); }
	static double Dbl(JsonNode o, string key)
	{
		JsonNode n = o[key];
		string s;
		double d;
		if (n == null) return 0;
		if (!(n is JsonValue && ((JsonValue)n).TryGetValue<string>(out s))) s = n.ToJsonString();
		return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
	}

	static string Need(Dictionary<string, string> f, string key)
	{
		string v;
		if (!f.TryGetValue(key, out v) || v.Length == 0) {
			throw new ApiError(1001);
		}
		return v;
	}

	static int NeedInt(Dictionary<string, string> f, string key)
	{
		int v;
		if (!int.TryParse(Need(f, key), out v)) {
			throw new ApiError(1001);
		}
		return v;
	}

	static string[] NeedList(Dictionary<string, string> f, string key)
	{
		JsonNode n = JsonNode.Parse(Need(f, key));
		if (!(n is JsonArray)) {
			throw new ApiError(1001);
		}
		return n.AsArray().Select(x => x.ToString()).ToArray();
	}

	static JsonObject Find(JsonArray a, string key, string value)
	{
		return a.Select(x => x.AsObject()).FirstOrDefault(x => Str(x, key) == value);
	}

	static JsonObject NeedFind(JsonArray a, string key, string value, int code)
	{
		JsonObject o = Find(a, key, value);
		if (o == null) {
			throw new ApiError(code);
		}
		return o;
	}

	static JsonObject Item(string id)
	{
		JsonArray items = Arr(Player, "items");
		JsonObject it = Find(items, "mst_item_id", id);
		if (it == null) {
			it = new JsonObject { ["mst_item_id"] = id, ["count"] = 0 };
			items.Add(it);
		}
		return it;
	}

	static void AddItem(string id, long count)
	{
		JsonObject it = Item(id);
		if (Num(it, "count") + count < 0) {
			throw new ApiError(4028);
		}
		it["count"] = Num(it, "count") + count;
	}

	static void Set(JsonObject o, string key, long value) { o[key] = value; }

	static string Today() { return DateTime.UtcNow.ToString("yyyy-MM-dd"); }
	static long UnixMs(DateTime t) { return (long)(t.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds; }

	// A daily window of the data, [from, to) hours local time: whether it is open now, and the end of the window open
	// now or last closed.
	static bool InWindow(JsonNode hours, out DateTime end)
	{
		DateTime now = DateTime.Now;
		DateTime start = now.Date.AddHours((int)hours[0]);
		end = now.Date.AddHours((int)hours[1]);
		if (now < start) end = end.AddDays(-1);
		return start <= now && now < end;
	}

	// What the player has seen of a list (gachas, shop products), by id.
	static bool Seen(string kind, string id) { return Arr(State["seen"].AsObject(), kind).Any(x => x.ToString() == id); }
	static void MarkSeen(string kind, IEnumerable<string> ids)
	{
		foreach (string id in ids.Where(id => !Seen(kind, id)).ToList()) Arr(State["seen"].AsObject(), kind).Add(id);
	}

	// The entries of a quest in the quest list (every tab), which count its battles and clears.
	static IEnumerable<JsonObject> ListedQuests(string questId)
	{
		return State["quest_list"].AsObject().SelectMany(tab => tab.Value.AsArray()).Where(ch => ch["quests"] is JsonArray)
			.SelectMany(ch => ch["quests"].AsArray()).Select(q => q.AsObject()).Where(q => Str(q, "mst_stage_id") == questId).ToList();
	}

	// A chapter list with a quest not yet fought.
	static bool Unplayed(JsonArray chapters)
	{
		return chapters.Any(ch => ch["quests"] is JsonArray && ch["quests"].AsArray().Any(q => Num(q, "battle_num") == 0));
	}

	static JsonObject MstPersona(JsonObject card)
	{
		return NeedFind(Mst("mst_persona"), "mst_persona_id", Str(card, "mst_persona_id"), 1001);
	}

	static long s_nextId = 0;
	static string NewId(string prefix) { return prefix + DateTime.UtcNow.Ticks + "_" + (++s_nextId); }
	static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"); }

	// What most answers carry: the player, the settings and the friend counts.
	static JsonObject PlayerBundle()
	{
		JsonObject r = new JsonObject {
			["player"] = Player.DeepClone(),
			["settings"] = State["settings"].DeepClone(),
			["friend_status"] = FriendStatus(),
		};
		// when BP is full (unix s), at bp_minutes a point; 0 when it is
		long missing = Num(Player, "max_bp") - Num(Player, "bp");
		r["player"]["bp_time"] = missing > 0 ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() + missing * Num(State, "bp_minutes") * 60 : 0;
		return r;
	}

	static JsonObject FriendStatus()
	{
		JsonArray users = Arr(State, "users");
		return new JsonObject {
			["friends_count"] = users.Count(u => Str(u, "relation") == "friend"),
			["max_friends"] = Num(Player, "max_friends"),
			["recv_request_count"] = users.Count(u => Str(u, "relation") == "recv"),
			["max_recv_request"] = Num(Player, "max_recv_request"),
		};
	}

	// Cards in the box (not in a depot).
	static JsonArray BoxPersonas()
	{
		return new JsonArray(Arr(State, "personas").Where(p => Num(p, "depot_no") == 0).Select(p => p.DeepClone()).ToArray());
	}

	// A deck as the client reads it: each member with its chara's and card's figures.
	static JsonObject DeckView(JsonObject deck)
	{
		JsonObject d = deck.DeepClone().AsObject();
		foreach (JsonObject m in Arr(d, "charas").Select(x => x.AsObject())) {
			JsonObject chara = Find(Arr(State, "charas"), "mst_chara_id", Str(m, "mst_chara_id"));
			JsonObject card = Find(Arr(State, "personas"), "persona_id", Str(m, "persona_id"));
			if (chara != null) {
				foreach (string k in new[] { "chara_exp", "dp", "max_dp", "tokusei_lv", "is_tokusei" }) m[k] = chara[k]?.DeepClone();
				m["boosters"] = Boosters(chara);
			}
			if (card != null) {
				foreach (string k in CardKeys) m[k] = card[k]?.DeepClone();
			}
			m["is_support"] = false;
		}
		d["is_selected"] = Num(deck, "deck_num") == Num(State, "selected_deck");
		d["deck_lv"] = Arr(d, "charas").Sum(m => Num(m, "persona_exp") / 100 + 1);
		return d;
	}

	static readonly string[] CardKeys = { "mst_persona_id", "persona_exp", "persona_spd_exp", "persona_skill_exp", "persona_max_level" };

	// A character's boosters as the client reads them: each slot with its card's master id and experience.
	static JsonArray Boosters(JsonObject chara)
	{
		JsonArray r = new JsonArray();
		foreach (JsonObject b in (chara["boosters"] as JsonArray ?? new JsonArray()).Select(x => x.AsObject())) {
			JsonObject v = b.DeepClone().AsObject();
			JsonObject card = Find(Arr(State, "personas"), "persona_id", Str(b, "persona_id"));
			if (card != null) {
				foreach (string k in CardKeys) v[k] = card[k]?.DeepClone();
			}
			r.Add(v);
		}
		return r;
	}

	static JsonObject SelectedDeck(int deckNo)
	{
		JsonArray decks = Arr(State, "decks");
		JsonObject deck = Find(decks, "deck_num", (deckNo > 0 ? deckNo : Num(State, "selected_deck")).ToString());
		if (deck == null) {
			throw new ApiError(4029);
		}
		return deck;
	}

	static JsonObject DeckBundle()
	{
		JsonObject r = PlayerBundle();
		r["deck"] = DeckView(SelectedDeck(0));
		r["decks"] = new JsonArray(Arr(State, "decks").Select(d => (JsonNode)DeckView(d.AsObject())).ToArray());
		r["charas"] = new JsonArray(Arr(State, "charas").Select(c => {		// each with the boosters it holds, in a deck or not
			JsonObject v = c.DeepClone().AsObject();
			v["boosters"] = Boosters(c.AsObject());
			return (JsonNode)v;
		}).ToArray());
		r["personas"] = BoxPersonas();
		return r;
	}

	static bool InAnyDeck(string personaId)
	{
		return Arr(State, "decks").Any(d => Arr(d.AsObject(), "charas").Any(m => Str(m, "persona_id") == personaId)) ||
			Arr(State, "charas").Any(c => c["boosters"] is JsonArray && c["boosters"].AsArray().Any(b => Str(b, "persona_id") == personaId));
	}

	// Takes cards out of the box for sale, exchange or combining: each must exist, be unlocked and be in no deck.
	static int RemoveCards(string[] ids)
	{
		JsonArray personas = Arr(State, "personas");
		foreach (string id in ids) {
			JsonObject p = NeedFind(personas, "persona_id", id, 1001);
			if (p["locked"]?.GetValue<bool>() == true || InAnyDeck(id)) {
				throw new ApiError(1001);
			}
		}
		foreach (string id in ids) {
			personas.Remove(Find(personas, "persona_id", id));
		}
		return ids.Length;
	}

	// ---- boot ----

	// An app older than the version the data requires is told to update (1201).
	static JsonObject CheckServer(Dictionary<string, string> f)
	{
		string v;
		Version have, need;
		if (f.TryGetValue("app_version", out v) && Version.TryParse(v, out have) && Version.TryParse(Str(State, "required_app_version"), out need) && have < need) {
			throw new ApiError(1201);
		}
		return new JsonObject { ["maintenance"] = false };
	}

	static JsonObject AssetVersions(Dictionary<string, string> f)
	{
		JsonObject files = new JsonObject();
		foreach (var kv in s_files) files[kv.Key] = kv.Value;
		return new JsonObject { ["assets"] = new JsonObject(), ["files"] = files };
	}

	static JsonObject CreateUser(Dictionary<string, string> f)
	{
		string uuid = Need(f, "uuid");
		string code;
		f.TryGetValue("invite_code", out code);
		bool known = Arr(State, "invite_codes").Any(c => c.ToString() == code);
		if (string.IsNullOrEmpty(code) ? State["invite_only"]?.GetValue<bool>() == true : !known) {
			throw new ApiError(6004);
		}
		State["uuid"] = uuid;
		// a new account starts the tutorial from its first step (none saved)
		Set(Player, "tutorialend", 0);
		Set(Player, "tutorial_step", 0);
		// the account's first day counts as its first login
		Player["last_login"] = Now();
		State["player_detail"]["play_start_date"] = UnixMs(DateTime.UtcNow);
		return new JsonObject { ["user_id"] = Str(Player, "user_id"), ["user_code"] = Str(Player, "user_code") };
	}

	// Without a step it only reads the tutorial state (the boot); with one it keeps the step a save point reached, and
	// step -1 ends the tutorial.
	static JsonObject SetTutorialAdd(Dictionary<string, string> f)
	{
		string step;
		if (f.TryGetValue("step", out step)) {
			if (step == "-1") {
				Set(Player, "tutorialend", 1);
			} else {
				Set(Player, "tutorial_step", long.Parse(step));
			}
		}
		return PlayerBundle();
	}

	static JsonObject Login(Dictionary<string, string> f)
	{
		if (Need(f, "user_id") != Str(Player, "user_id")) {
			throw new ApiError(3001);
		}
		State["session_key"] = Guid.NewGuid().ToString("N");
		bool firstToday = !Str(Player, "last_login").StartsWith(Today());
		Player["last_login"] = Now();
		JsonObject bonus = firstToday ? LoginBonus() : null;
		JsonObject r = PlayerBundle();
		r["session_key"] = Str(State, "session_key");
		r["charas"] = State["charas"].DeepClone();
		r["personas"] = BoxPersonas();
		if (bonus != null) r["login_bonus"] = bonus;
		return r;
	}

	// The day's first login: the next day of the week's bonus table, its rewards given to the player.
	static JsonObject LoginBonus()
	{
		JsonArray table = Arr(State, "login_bonus_table");
		Set(Player, "login_count", Num(Player, "login_count") % table.Count + 1);
		Set(Player, "total_login_count", Num(Player, "total_login_count") + 1);
		foreach (JsonNode rw in Arr(table[(int)Num(Player, "login_count") - 1].AsObject(), "rewards")) AddItem(Str(rw, "name"), Num(rw, "count"));
		return new JsonObject {
			["login_count"] = Num(Player, "login_count"), ["total_login_count"] = Num(Player, "total_login_count"),
			["current_rewards"] = table.DeepClone(), ["next_rewards"] = table.DeepClone(),
		};
	}

	static JsonObject MasterData(Dictionary<string, string> f)
	{
		string v;
		if (f.TryGetValue("version", out v) && v == s_masterVersion) {
			return new JsonObject { ["master_version"] = s_masterVersion, ["not_modified"] = true };
		}
		JsonObject r = Master.DeepClone().AsObject();
		r["master_version"] = s_masterVersion;
		return r;
	}

	static JsonObject CheckMasterData(Dictionary<string, string> f)
	{
		return new JsonObject { ["master_version"] = s_masterVersion };
	}

	// The client's reports (crash logs, download errors) are kept in the state's "logs".
	static JsonObject PostLog(Dictionary<string, string> f)
	{
		string text;
		f.TryGetValue("text", out text);
		if (State["logs"] == null) {
			State["logs"] = new JsonArray();
		}
		Arr(State, "logs").Add(new JsonObject { ["tag"] = Need(f, "tag"), ["text"] = text ?? string.Empty });
		return new JsonObject();
	}

	// ---- client storage ----

	static JsonObject LoadClientData(Dictionary<string, string> f)
	{
		JsonObject store = State["client_data"].AsObject();
		JsonObject data = new JsonObject();
		foreach (string k in NeedList(f, "keys")) {
			JsonNode e = store[k];
			data[k] = e != null ? e.DeepClone() : new JsonObject { ["value"] = string.Empty, ["update_date"] = string.Empty };
		}
		return new JsonObject { ["data"] = data };
	}

	static JsonObject SaveClientData(Dictionary<string, string> f)
	{
		JsonNode n = JsonNode.Parse(Need(f, "data"));
		if (!(n is JsonObject)) {
			throw new ApiError(4094);
		}
		JsonObject store = State["client_data"].AsObject();
		JsonObject result = new JsonObject();
		foreach (var kv in n.AsObject()) {
			store[kv.Key] = new JsonObject { ["value"] = kv.Value is JsonValue ? kv.Value.ToString() : kv.Value?.ToJsonString(), ["update_date"] = Now() };
			result[kv.Key] = true;
		}
		return new JsonObject { ["data_result"] = result };
	}

	// ---- home / user ----

	static JsonObject MainMenu(Dictionary<string, string> f)
	{
		JsonObject r = PlayerBundle();
		// my page's models follow the deck (CModelHolder.SearchDeck reads player.deck)
		r["deck"] = DeckView(SelectedDeck(0));
		r["charas"] = State["charas"].DeepClone();
		JsonObject ql = State["quest_list"].AsObject();
		r["isnew_gacha"] = Arr(State, "gachas").Any(g => !Seen("gacha", Str(g, "gacha_id")));
		r["isnew_battle"] = Unplayed(Arr(ql, "event"));
		r["isnew_duty"] = Unplayed(Arr(ql, "normal")) || Unplayed(Arr(ql, "story"));
		r["isnew_commu"] = Arr(State, "communities").Any(c => Num(c, "talk_num") == 0);
		r["isnew_shop"] = Arr(State["shop"].AsObject(), "products").Any(p => !Seen("shop", Str(p, "product_id")));
		r["friends"] = FriendList("friend")["friends"].DeepClone();
		r["friendrequest_num"] = Num(FriendStatus(), "recv_request_count");
		r["giftbox_num"] = Arr(State, "presents").Count;
		r["isnew_giftbox"] = Arr(State, "presents").Count > 0;
		// an event's fever: the time left of its window
		JsonNode ev = Arr(ql, "event").FirstOrDefault(e => e["fever_hours"] != null);
		DateTime end;
		r["fever_remain"] = ev != null && InWindow(ev["fever_hours"], out end) ? (long)(end - DateTime.Now).TotalMilliseconds : 0;
		return r;
	}

	static JsonObject SendGoodJob(Dictionary<string, string> f)
	{
		JsonObject u = NeedFind(Arr(State, "users"), "user_id", Need(f, "user_id"), 6004);
		Set(u, "goodjob", Num(u, "goodjob") + 1);
		return new JsonObject();
	}

	static JsonObject PlayerDetail(Dictionary<string, string> f)
	{
		JsonObject r = PlayerBundle();
		JsonObject d = State["player_detail"].DeepClone().AsObject();
		d["max_persona_num"] = Num(Player, "max_personas");
		d["curr_persona_num"] = Arr(State, "personas").Count;
		r["player_detail"] = d;
		return r;
	}

	static JsonObject JewelInfo(Dictionary<string, string> f)
	{
		long stone = Num(Item("jewel"), "count");
		long paid = Math.Min(stone, Num(Player, "paid_jewel"));
		return new JsonObject { ["jewel"] = stone, ["free_jewel"] = stone - paid, ["paid_jewel"] = paid };
	}

	static JsonObject UpdateNickname(Dictionary<string, string> f)
	{
		string name;
		f.TryGetValue("nickname", out name);
		name = (name ?? string.Empty).Trim();
		if (name.Length == 0) throw new ApiError(4007);
		if (name.Length > 10) throw new ApiError(4006);
		Player["nickname"] = name;
		JsonObject r = PlayerBundle();
		r["nickname"] = name;
		return r;
	}

	static JsonObject UseSerialCode(Dictionary<string, string> f)
	{
		string code = Need(f, "code");
		JsonObject sc = Find(Arr(State, "serial_codes"), "code", code);
		if (sc == null) throw new ApiError(9502);
		if (sc["used"]?.GetValue<bool>() == true) throw new ApiError(9504);
		sc["used"] = true;
		// the reward goes to the present box
		JsonArray box = Arr(State, "presents");
		box.Add(new JsonObject { ["id"] = box.Select(p => Num(p, "id")).DefaultIfEmpty(0).Max() + 1, ["title"] = Str(sc, "title"), ["text"] = Str(sc, "text"), ["viewstr"] = Str(sc, "viewstr"),
			["reward_type"] = "item", ["reward_name"] = Str(sc, "mst_item_id"), ["count"] = Num(sc, "count"), ["assetname"] = Str(sc, "mst_item_id"),
			["end_date"] = "2099-12-31 23:59:59", ["get_date"] = Now(), ["tab"] = 0 });
		JsonObject r = PlayerBundle();
		r["rewards"] = new JsonArray(new JsonObject { ["reward_type"] = "item", ["name"] = Str(sc, "mst_item_id"), ["count"] = Num(sc, "count") });
		return r;
	}

	static JsonObject GameSetting(Dictionary<string, string> f)
	{
		Player["autojoin"] = Need(f, "autojoin");
		return new JsonObject();
	}

	// ---- gacha / shop ----

	static JsonObject Gachas(Dictionary<string, string> f)
	{
		JsonObject r = PlayerBundle();
		JsonArray gachas = new JsonArray();
		foreach (JsonNode g in Arr(State, "gachas")) gachas.Add(GachaRow(g));
		r["gachas"] = gachas;
		// the tickets the player holds that a gacha takes, with their item's master
		JsonArray tickets = new JsonArray();
		foreach (JsonNode it in Arr(Player, "items").Where(it => Num(it, "count") > 0 && Arr(State, "gachas").Any(g => Str(g, "gacha_type") == "2" && Str(g, "mst_item_id") == Str(it, "mst_item_id")))) {
			JsonObject t = Find(Mst("mst_item"), "mst_item_id", Str(it, "mst_item_id")).DeepClone().AsObject();
			t["count"] = Num(it, "count");
			tickets.Add(t);
		}
		r["tickets"] = tickets;
		MarkSeen("gacha", Arr(State, "gachas").Select(g => Str(g, "gacha_id")));
		return r;
	}

	// A gacha as the list sends it: whether its free draw is left today, whether it is new to the player, the time left
	// of its fever window, and its step (the draws so far, round its steps).
	static JsonObject GachaRow(JsonNode g)
	{
		JsonObject row = g.DeepClone().AsObject();
		row["is_free"] = g["free_daily"]?.GetValue<bool>() == true && Str(g, "free_date") != Today();
		row["is_new"] = !Seen("gacha", Str(g, "gacha_id"));
		DateTime end;
		if (g["fever_hours"] != null) row["fever_remain"] = InWindow(g["fever_hours"], out end) ? (long)(end - DateTime.Now).TotalMilliseconds : 0;
		if (g["steps"] != null) row["step"] = Num(g, "drawn") % Num(g, "steps") + 1;
		return row;
	}

	static JsonObject Gacha(Dictionary<string, string> f)
	{
		JsonObject g = NeedFind(Arr(State, "gachas"), "gacha_id", Need(f, "gacha_id"), 1001);
		int count = NeedInt(f, "count");
		if (count < 1) throw new ApiError(1001);
		string item = Need(f, "mst_item_id"), free;
		if (f.TryGetValue("is_free", out free) && free == "true") {
			// the gacha's free draw, once a day
			if (g["free_daily"]?.GetValue<bool>() != true || Str(g, "free_date") == Today()) throw new ApiError(4102);
			g["free_date"] = Today();
		} else if (item == Str(g, "mst_item_id")) {
			AddItem(item, -Num(g, "price") * count);
		} else if (g["tickets"] is JsonArray && Arr(g, "tickets").Any(t => t.ToString() == item)) {
			AddItem(item, -count);		// a ticket a draw
		} else {
			throw new ApiError(1001);
		}
		JsonArray pool = Arr(g, "pool");
		JsonArray rewards = new JsonArray();
		for (int i = 0; i < count; i++) {
			string mst = pool[(int)(Num(g, "drawn") % pool.Count)].ToString();
			Set(g, "drawn", Num(g, "drawn") + 1);
			string id = NewId("n");
			// a new card's level cap is its master's; the collection keeps the card met
			Arr(State, "personas").Add(new JsonObject {
				["persona_id"] = id, ["mst_persona_id"] = mst, ["persona_exp"] = 0, ["persona_spd_exp"] = 0, ["persona_skill_exp"] = 0,
				["persona_max_level"] = Num(NeedFind(Mst("mst_persona"), "mst_persona_id", mst, 1001), "lv_max"), ["tokusei_lv"] = 1, ["locked"] = false, ["depot_no"] = 0, ["create_date"] = Now(),
			});
			if (!Arr(State, "collection").Any(x => x.ToString() == mst)) Arr(State, "collection").Add(mst);
			rewards.Add(new JsonObject { ["reward_type"] = "persona", ["name"] = mst, ["mst_persona_id"] = mst, ["persona_id"] = id, ["count"] = 1 });
		}
		if (g["extra_point"] != null) Set(g, "extra_point", Num(g, "extra_point") + count);
		// a stamp sheet's next item is stamped by each draw; its last one
		JsonObject sheet = g["sheet"] as JsonObject;
		JsonNode stamp = sheet == null ? null : Arr(sheet, "sheet_items").FirstOrDefault(it => Num(it, "is_stamped") == 0);
		if (stamp != null) {
			stamp["is_stamped"] = 1;
			sheet["last_stamp"] = new JsonObject { ["row"] = Num(stamp, "row"), ["col"] = Num(stamp, "col") };
		}
		JsonObject r = PlayerBundle();
		r["rewards"] = rewards;
		r["personas"] = BoxPersonas();
		r["gacha"] = GachaRow(g);
		return r;
	}

	static JsonObject ShopItems(Dictionary<string, string> f)
	{
		JsonObject shop = State["shop"].AsObject();
		JsonObject r = PlayerBundle();
		r["products"] = shop["products"].DeepClone();
		r["segments"] = shop["segments"].DeepClone();
		r["birth_year"] = Num(Player, "birth_year");
		r["birth_month"] = Num(Player, "birth_month");
		r["age"] = Num(Player, "birth_year") == 0 ? 0 : DateTime.UtcNow.Year - Num(Player, "birth_year");
		r["charge_money_this_month"] = Num(Player, "charge_money_this_month");
		MarkSeen("shop", Arr(shop, "products").Select(p => Str(p, "product_id")));
		return r;
	}

	// Billing: a purchase is answered as not paid (9202, purchase stopped) unless a test sets it paid.
	public static bool Paid = false;

	static JsonObject BuyItem(Dictionary<string, string> f)
	{
		JsonObject p = NeedFind(Arr(State["shop"].AsObject(), "products"), "product_id", Need(f, "product_id"), 9201);
		if (State["shop"]["sale_stopped"]?.GetValue<bool>() == true) throw new ApiError(2209);
		if (Num(Player, "birth_year") == 0) throw new ApiError(9202);
		if (!Paid) throw new ApiError(9202);
		AddItem("jewel", Num(p, "coin_free"));
		Set(Player, "paid_jewel", Num(Player, "paid_jewel") + Num(p, "coin_free"));
		Set(Player, "charge_money_this_month", Num(Player, "charge_money_this_month") + Num(p, "price"));
		return PlayerBundle();
	}

	static JsonObject SetupBirthday(Dictionary<string, string> f)
	{
		int y = NeedInt(f, "year"), m = NeedInt(f, "month");
		if (y < 1900 || y > DateTime.UtcNow.Year || m < 1 || m > 12) throw new ApiError(1001);
		Set(Player, "birth_year", y);
		Set(Player, "birth_month", m);
		return new JsonObject();
	}

	// A use takes the item the settings' use_items name for its type, as many as their number (what the client counts).
	static void TakeUseItem(string type)
	{
		JsonObject u = State["settings"]["use_items"]?[type]?.AsObject() ?? throw new ApiError(1001);
		AddItem(Str(u, "mst_item_id"), -Num(u, "number"));
	}

	static JsonObject ItemUse(Dictionary<string, string> f)
	{
		string type = Need(f, "type");
		switch (type) {
		case "bp_repair":
		case "bp_repair_item":
			// a recovery adds the max and may go over it; refused only above the max
			if (Num(Player, "bp") > Num(Player, "max_bp")) throw new ApiError(2203);
			if (type == "bp_repair") TakeUseItem(type);
			else AddItem(Need(f, "mst_item_id"), -1);
			Set(Player, "bp", Num(Player, "bp") + Num(Player, "max_bp"));
			break;
		case "continue":
			TakeUseItem(type);
			break;
		case "commu_shuffle":
			// the characters on show move on by one
			TakeUseItem(type);
			JsonArray cs = Arr(State, "communities");
			JsonNode first = cs[0];
			cs.RemoveAt(0);
			cs.Add(first);
			break;
		case "depot_extension":
			TakeUseItem(type);
			Set(Player, "depot_count", Num(Player, "depot_count") + 1);
			break;
		case "pool_extension":
			TakeUseItem(type);
			Set(Player, "max_personas", Num(Player, "max_personas") + 5);
			break;
		default:
			throw new ApiError(1001);
		}
		return PlayerBundle();
	}

	// ---- cards / deck ----

	static JsonObject DeckSave(Dictionary<string, string> f)
	{
		JsonObject deck = SelectedDeck(NeedInt(f, "deck_no"));
		string text;
		if (f.TryGetValue("charas", out text)) {
			JsonArray members = JsonNode.Parse(text) as JsonArray;
			if (members == null) throw new ApiError(1001);
			JsonArray charas = new JsonArray();
			foreach (JsonObject m in members.Select(x => x.AsObject())) {
				JsonObject chara = NeedFind(Arr(State, "charas"), "mst_chara_id", Str(m, "mst_chara_id"), 1001);
				NeedFind(Arr(State, "personas"), "persona_id", Str(m, "persona_id"), 1001);
				charas.Add(new JsonObject {
					["mst_chara_id"] = Str(m, "mst_chara_id"), ["persona_id"] = Str(m, "persona_id"), ["position"] = charas.Count + 1,
				});
				if (m["boosters"] is JsonArray) chara["boosters"] = m["boosters"].DeepClone();	// a character's boosters go with it to every deck
			}
			deck["charas"] = charas;
		}
		foreach (string k in new[] { "leader", "tactics", "tokusei" }) {
			string v;
			if (f.TryGetValue(k, out v)) deck[k] = v;
		}
		if (f.ContainsKey("lock_personas")) {
			HashSet<string> set = new HashSet<string>(NeedList(f, "lock_personas"));
			foreach (JsonObject p in Arr(State, "personas").Select(x => x.AsObject())) p["locked"] = set.Contains(Str(p, "persona_id"));
		}
		string selected;
		if (f.TryGetValue("is_selected", out selected) && selected == "true") Set(State, "selected_deck", Num(deck, "deck_num"));
		return DeckBundle();
	}

	static JsonObject DepotList(Dictionary<string, string> f)
	{
		JsonArray depots = new JsonArray();
		for (int i = 1; i <= Num(Player, "depot_count"); i++) {
			depots.Add(new JsonObject { ["depot_no"] = i, ["depot_count"] = Arr(State, "personas").Count(p => Num(p, "depot_no") == i) });
		}
		JsonObject r = PlayerBundle();
		r["depots"] = depots;
		return r;
	}

	static JsonObject DepotLoad(Dictionary<string, string> f)
	{
		int no = NeedInt(f, "depot_no");
		if (no < 0 || no > Num(Player, "depot_count")) throw new ApiError(1001);
		JsonObject r = PlayerBundle();
		r["personas"] = new JsonArray(Arr(State, "personas").Where(p => Num(p, "depot_no") == no).Select(p => p.DeepClone()).ToArray());
		r["charas"] = State["charas"].DeepClone();
		return r;
	}

	// Moves cards from depot depot_no (0 = the box) to depot move_no (0 = the box).
	static JsonObject DepotSave(Dictionary<string, string> f)
	{
		int from = NeedInt(f, "depot_no"), to = NeedInt(f, "move_no");
		if (from == to || Math.Max(from, to) > Num(Player, "depot_count") || Math.Min(from, to) < 0) throw new ApiError(1001);
		foreach (string id in NeedList(f, "personas")) {
			JsonObject p = NeedFind(Arr(State, "personas"), "persona_id", id, 1001);
			if (Num(p, "depot_no") != from || InAnyDeck(id)) throw new ApiError(1001);
			Set(p, "depot_no", to);
		}
		JsonObject r = PlayerBundle();
		r["depot_no"] = from;
		r["depot_count"] = Num(Player, "depot_count");
		r["personas"] = BoxPersonas();
		return r;
	}

	static JsonObject CardsResult(JsonObject basePersona)
	{
		JsonObject r = PlayerBundle();
		r["personas"] = BoxPersonas();
		r["charas"] = State["charas"].DeepClone();
		if (basePersona != null) r["persona"] = basePersona.DeepClone();
		return r;
	}

	static JsonObject CardCombine(Dictionary<string, string> f)
	{
		JsonObject b = NeedFind(Arr(State, "personas"), "persona_id", Need(f, "base_id"), 1001);
		string[] cards = NeedList(f, "cards");
		if (cards.Length == 0 || cards.Contains(Str(b, "persona_id"))) throw new ApiError(1001);
		// each material's master gives its price and the exp it gives
		List<JsonObject> ms = cards.Select(id => MstPersona(NeedFind(Arr(State, "personas"), "persona_id", id, 1001))).ToList();
		if (ms.Any(m => Num(m, "is_composite") == 0)) throw new ApiError(1001);
		long gold = ms.Sum(m => Num(m, "composite_price"));
		if (Num(Item("gold"), "count") < gold) throw new ApiError(4028);
		RemoveCards(cards);
		AddItem("gold", -gold);
		Set(b, "persona_exp", Num(b, "persona_exp") + ms.Sum(m => Num(m, "get_card_exp")));
		Set(b, "persona_spd_exp", Num(b, "persona_spd_exp") + ms.Sum(m => Num(m, "get_spd_exp")));
		Set(b, "persona_skill_exp", Num(b, "persona_skill_exp") + ms.Sum(m => Num(m, "get_skill_exp")));
		return CardsResult(b);
	}

	// point_card is the master id of the player's point card, lv the level the base reaches: the exp up to that level is
	// paid from the point card's points.
	static JsonObject PointCombine(Dictionary<string, string> f)
	{
		JsonObject b = NeedFind(Arr(State, "personas"), "persona_id", Need(f, "base_id"), 1001);
		JsonObject pc = NeedFind(Arr(State, "personas"), "mst_persona_id", Need(f, "point_card"), 1001);
		long exp = Num(NeedFind(Mst("mst_lvup_persona"), "lv", Need(f, "lv"), 1001), "exp");
		long need = Math.Max(0, exp - Num(b, "persona_exp"));
		if (Num(pc, "point") < need) throw new ApiError(4028);
		// the gold its level window asks (PersonalityInfo.GetLvDifferenceToNeedSion): 100, and 100 for each whole 8000 points
		AddItem("gold", need > 0 ? -(100 + need / 8000 * 100) : 0);
		Set(pc, "point", Num(pc, "point") - need);
		Set(b, "persona_exp", Num(b, "persona_exp") + need);
		return CardsResult(b);
	}

	// base_name is the master id of the point card credited with the exp the given cards hold.
	static JsonObject PointExchange(Dictionary<string, string> f)
	{
		JsonObject pc = NeedFind(Arr(State, "personas"), "mst_persona_id", Need(f, "base_name"), 1001);
		string[] cards = NeedList(f, "cards");
		long add = cards.Sum(id => Num(Find(Mst("mst_persona"), "mst_persona_id", Str(NeedFind(Arr(State, "personas"), "persona_id", id, 1001), "mst_persona_id")) ?? new JsonObject(), "get_card_exp"));
		RemoveCards(cards);
		Set(pc, "point", Num(pc, "point") + add);
		return CardsResult(pc);
	}

	static JsonObject CardSell(Dictionary<string, string> f)
	{
		string[] cards = NeedList(f, "cards");
		List<JsonObject> ms = cards.Select(id => MstPersona(NeedFind(Arr(State, "personas"), "persona_id", id, 1001))).ToList();
		if (ms.Any(m => Num(m, "is_sell") == 0)) throw new ApiError(1001);
		RemoveCards(cards);
		AddItem("gold", ms.Sum(m => Num(m, "price")));
		return CardsResult(null);
	}

	// Each card gives the relics of its trait's growth step at its trait level (the step's sel_item_set_id), as the client
	// counts them, and its master's exchange_point in FLT medals.
	static JsonObject CardExchange(Dictionary<string, string> f)
	{
		string[] cards = NeedList(f, "cards");
		List<JsonObject> sets = new List<JsonObject>();
		long medals = 0;
		foreach (string id in cards) {
			JsonObject p = NeedFind(Arr(State, "personas"), "persona_id", id, 1001);
			JsonObject mp = MstPersona(p);
			medals += Num(mp, "exchange_point");
			JsonObject t = Find(Mst("mst_tokusei"), "mst_tokusei_id", Str(mp, "mst_tokusei_id"));
			JsonObject g = t == null ? null : Mst("mst_tokusei_grow").Select(x => x.AsObject()).FirstOrDefault(x => Str(x, "tokusei_grow_id") == Str(t, "tokusei_grow_id") && Num(x, "level") == Num(p, "tokusei_lv"));
			if (g != null) sets.AddRange(Mst("mst_item_set").Select(x => x.AsObject()).Where(x => Str(x, "item_set_id") == Str(g, "sel_item_set_id")));
		}
		RemoveCards(cards);
		foreach (JsonObject s in sets) AddItem(Str(s, "mst_item_id"), Num(s, "item_count"));
		AddItem("flt_medal", medals);
		return CardsResult(null);
	}

	static JsonArray Mst(string name) { return Master[name]["masterJson"].AsArray(); }

	static JsonObject TokuseiGrow(Dictionary<string, string> f)
	{
		// The client sends the card's persona id under chara_id (window_property passes the selected card's ID).
		// The next level's step of the trait's grow table asks its items (com_item_set_id); past the last step is the cap.
		JsonObject c = NeedFind(Arr(State, "personas"), "persona_id", Need(f, "chara_id"), 1001);
		JsonObject t = NeedFind(Mst("mst_tokusei"), "mst_tokusei_id", Str(MstPersona(c), "mst_tokusei_id"), 1001);
		JsonObject g = Mst("mst_tokusei_grow").Select(x => x.AsObject()).FirstOrDefault(x => Str(x, "tokusei_grow_id") == Str(t, "tokusei_grow_id") && Num(x, "level") == Num(c, "tokusei_lv") + 1);
		if (g == null) throw new ApiError(1001);
		List<JsonObject> need = Mst("mst_item_set").Select(x => x.AsObject()).Where(x => Str(x, "item_set_id") == Str(g, "com_item_set_id")).ToList();
		if (need.Any(x => Num(Item(Str(x, "mst_item_id")), "count") < Num(x, "item_count"))) throw new ApiError(4028);
		foreach (JsonObject x in need) AddItem(Str(x, "mst_item_id"), -Num(x, "item_count"));
		Set(c, "tokusei_lv", Num(c, "tokusei_lv") + 1);
		return CardsResult(c);
	}

	// The cards met (the seed's and those drawn) and those held.
	static JsonObject PersonaCollection(Dictionary<string, string> f)
	{
		HashSet<string> ids = new HashSet<string>(Arr(State, "collection").Select(x => x.ToString()));
		foreach (JsonNode p in Arr(State, "personas")) ids.Add(Str(p, "mst_persona_id"));
		return new JsonObject { ["collection"] = new JsonArray(ids.Select(x => (JsonNode)x).ToArray()) };
	}

	// ---- quest / battle ----

	static JsonObject UserView(JsonObject u)
	{
		JsonObject v = u.DeepClone().AsObject();
		v["is_friend"] = Str(u, "relation") == "friend" ? 1 : 0;
		return v;
	}

	static JsonObject SupportSelect(Dictionary<string, string> f)
	{
		Need(f, "quest");
		JsonObject r = DeckBundle();
		r["support"] = new JsonArray(Arr(State, "users").Select(u => (JsonNode)UserView(u.AsObject())).ToArray());
		r["friends"] = new JsonArray(Arr(State, "users").Where(u => Str(u, "relation") == "friend").Select(u => (JsonNode)UserView(u.AsObject())).ToArray());
		return r;
	}

	static JsonObject BattleStart(Dictionary<string, string> f)
	{
		JsonObject q = NeedFind(Arr(State, "quests"), "quest_id", Need(f, "quest_id"), 1001);
		int deckNo;
		int.TryParse(f.ContainsKey("deck_no") ? f["deck_no"] : "0", out deckNo);
		JsonObject deck = SelectedDeck(deckNo);
		if (Num(Player, "bp") < Num(q, "bp")) throw new ApiError(4009);
		JsonObject support = null, vs = null;
		string uid;
		if (f.TryGetValue("support_user_id", out uid) && uid != "0") {
			support = NeedFind(Arr(State, "users"), "user_id", uid, 6004);
		}
		if (f.TryGetValue("opponent_id", out uid)) {
			vs = NeedFind(Arr(State, "users"), "user_id", uid, 6004);
		}
		Set(Player, "bp", Num(Player, "bp") - Num(q, "bp"));
		foreach (JsonObject e in ListedQuests(Str(q, "quest_id"))) Set(e, "battle_num", Num(e, "battle_num") + 1);
		string battleId = NewId("b");
		State["battle"] = new JsonObject { ["battle_id"] = battleId, ["quest_id"] = Str(q, "quest_id"), ["support_user_id"] = support != null ? Str(support, "user_id") : "" };
		JsonObject r = DeckBundle();
		r["battle_id"] = battleId;
		r["deck"] = DeckView(deck);
		if (f.TryGetValue("tactics", out uid)) r["deck"]["tactics"] = uid;		// a PvP battle is fought by the tactics sent
		r["stage"] = q["stage"].DeepClone();
		r["mst_wave_id"] = Str(q, "quest_id");
		r["relay_current_waves"] = Num(q, "relay_current_waves");
		r["relay_waves"] = Num(q, "relay_waves");
		r["rewards"] = q["drops"]?.DeepClone() ?? new JsonArray();		// the drops that the waves' enemies' stagereward index
		r["medals"] = new JsonArray();
		if (support != null) r["support"] = UserView(support);
		if (vs != null) {
			r["vs_player"] = UserView(vs);
			r["vs_deck"] = vs["deck"]?.DeepClone();
			r["vs_deck"]["deck_lv"] = Num(vs, "deck_lv");
			// the opponent's deck fights as the one wave
			r["stage"]["wave"] = new JsonArray(new JsonObject { ["id"] = 1, ["enemy"] = new JsonArray(Arr(vs["deck"].AsObject(), "charas").Select(c => (JsonNode)new JsonObject {
				["mst_enemy_id"] = Str(c, "mst_chara_id"), ["persona_id"] = Str(c, "mst_persona_id"), ["lv"] = Num(vs, "level"), ["position"] = Num(c, "position"), ["use_sp_rate"] = 10 }).ToArray()) });
		}
		return r;
	}

	static JsonObject CurrentBattle(Dictionary<string, string> f)
	{
		JsonObject b = State["battle"] as JsonObject;
		if (b == null || Str(b, "battle_id") != Need(f, "battle_id")) throw new ApiError(1001);
		return b;
	}

	static JsonObject BattleWin(Dictionary<string, string> f)
	{
		JsonObject b = CurrentBattle(f);
		JsonObject q = Find(Arr(State, "quests"), "quest_id", Str(b, "quest_id"));
		State.Remove("battle");
		string result;
		f.TryGetValue("result", out result);
		JsonArray rewards = new JsonArray();
		if (result == "1") {
			Set(Player, "exp", Num(Player, "exp") + Num(q, "exp"));
			AddItem("gold", Num(q, "gold"));
			rewards.Add(new JsonObject { ["reward_type"] = "item", ["name"] = "gold", ["mst_item_id"] = "gold", ["count"] = Num(q, "gold") });
			foreach (JsonObject c in Arr(State, "charas").Select(x => x.AsObject())) Set(c, "chara_exp", Num(c, "chara_exp") + Num(q, "exp"));
			State["player_detail"]["win_num"] = Num(State["player_detail"], "win_num") + 1;
			foreach (JsonObject e in ListedQuests(Str(q, "quest_id"))) Set(e, "clear_num", Num(e, "clear_num") + 1);
			foreach (JsonObject d in (q["drops"] as JsonArray ?? new JsonArray()).Select(x => x.AsObject())) {
				AddItem(Str(d, "name"), Num(d, "count"));
				rewards.Add(d.DeepClone());
			}
			// an event's battle gives its quest's event points, in the point item of the event that lists it
			JsonNode evq = Arr(State["quest_list"].AsObject(), "event").FirstOrDefault(ch => ch["point_mst_item_id"] != null && Arr(ch.AsObject(), "quests").Any(x => Str(x, "mst_stage_id") == Str(q, "quest_id")));
			if (evq != null) {
				AddItem(Str(evq, "point_mst_item_id"), Num(q, "event_point"));
				rewards.Add(new JsonObject { ["reward_type"] = "item", ["name"] = Str(evq, "point_mst_item_id"), ["count"] = Num(q, "event_point"), ["extstr"] = "" });
			}
			// a PvP win counts on its chapter
			foreach (JsonObject ch in Arr(State["quest_list"].AsObject(), "event").Select(x => x.AsObject()).Where(ch => Str(ch, "type") == "pvp" && Arr(ch, "quests").Any(x => Str(x, "mst_stage_id") == Str(q, "quest_id")))) {
				Set(ch, "win_count", Num(ch, "win_count") + 1);
			}
		}
		State["player_detail"]["battle_num"] = Num(State["player_detail"], "battle_num") + 1;
		// the level the exp reaches in mst_lvup_player
		long level = Num(Player, "level");
		Set(Player, "level", Mst("mst_lvup_player").Where(l => Num(l, "exp") <= Num(Player, "exp")).Max(l => Num(l, "lv")));
		// a raid keeps the boss's HP that the battle reports; a boss brought down comes back whole
		string hp;
		JsonObject stage = q["stage"].AsObject();
		if (Str(stage, "type") == "raid" && f.TryGetValue("raid_hp", out hp)) {
			Set(stage, "raid_hp", long.Parse(hp) > 0 ? long.Parse(hp) : Num(stage, "raid_hp_max"));
			if (long.Parse(hp) <= 0) Set(stage, "raid_killcount", Num(stage, "raid_killcount") + 1);
		}
		JsonObject r = DeckBundle();
		r["player"]["dExp"] = result == "1" ? Num(q, "exp") : 0;
		r["player"]["dLevel"] = Num(Player, "level") - level;
		r["rewards"] = rewards;
		// the support, whom the result offers a friend request unless a friend
		JsonObject support = Find(Arr(State, "users"), "user_id", Str(b, "support_user_id"));
		if (support != null) {
			r["support"] = UserView(support);
			r["support"]["send_request"] = Str(support, "relation") == "none" ? 1 : 0;
		}
		r["bonus_rewards"] = new JsonObject();
		r["medal_rewards"] = new JsonArray();
		return r;
	}

	static JsonObject BattleLose(Dictionary<string, string> f)
	{
		CurrentBattle(f);
		State.Remove("battle");
		State["player_detail"]["battle_num"] = Num(State["player_detail"], "battle_num") + 1;
		return PlayerBundle();
	}

	// The stage just won keeps its kills; the answer offers the relay's next stages (none after the last).
	static JsonObject RelayCheck(Dictionary<string, string> f)
	{
		JsonObject b = CurrentBattle(f);
		JsonObject q = Find(Arr(State, "quests"), "quest_id", Str(b, "quest_id"));
		b["killenemies"] = new JsonArray(NeedList(f, "killenemies").Select(x => (JsonNode)x).ToArray());
		JsonArray next = new JsonArray((q["relay_next"] as JsonArray ?? new JsonArray()).Select(id => {
			JsonObject n = Find(Arr(State, "quests"), "quest_id", id.ToString());
			return (JsonNode)new JsonObject { ["mst_stage_id"] = Str(n, "quest_id"), ["name"] = Str(n, "name"), ["bp"] = Num(n, "bp"),
				["is_last_wave"] = Num(n, "relay_current_waves") + 1 >= Num(n, "relay_waves") ? 1 : 0 };
		}).ToArray());
		return new JsonObject { ["next_relay"] = new JsonObject { ["relay_id"] = Str(q, "relay_id"), ["wave"] = Num(q, "relay_current_waves") + 1, ["relay_stage_info"] = next } };
	}

	// ---- pvp ----

	static JsonObject OpponentList(Dictionary<string, string> f)
	{
		Need(f, "quest");
		JsonObject r = DeckBundle();
		// each opponent's PvP points (rank points), place among everyone and deck level
		List<long> points = Arr(State, "users").Select(u => Num(u, "rank_point")).Append(Num(Player, "rank_point")).ToList();
		r["accounts"] = new JsonArray(Arr(State, "users").Select(u => {
			JsonObject v = UserView(u.AsObject());
			v["point"] = Num(u, "rank_point");
			v["rank"] = points.Count(x => x > Num(u, "rank_point")) + 1;
			v["deck_level"] = Num(u, "deck_lv");
			return (JsonNode)v;
		}).ToArray());
		return r;
	}

	static JsonObject OpponentConfirm(Dictionary<string, string> f)
	{
		Need(f, "quest");
		JsonObject u = NeedFind(Arr(State, "users"), "user_id", Need(f, "uid"), 6004);
		JsonObject r = PlayerBundle();
		r["vs_player"] = UserView(u);
		r["vs_deck"] = u["deck"]?.DeepClone();
		r["vs_deck"]["deck_lv"] = Num(u, "deck_lv");
		return r;
	}

	// ---- commu ----

	static JsonObject Communities(Dictionary<string, string> f)
	{
		JsonObject r = PlayerBundle();
		r["communities"] = State["communities"].DeepClone();
		r["charas"] = CharaLevels();
		// a character's talk costs what its community asks
		foreach (JsonObject c in Arr(r, "charas").Select(x => x.AsObject())) c["require_cp"] = Num(Find(Arr(State, "communities"), "mst_chara_id", Str(c, "mst_chara_id")) ?? new JsonObject(), "cp");
		return r;
	}

	// The characters, each with the level its exp reaches in mst_lvup_chara.
	static JsonArray CharaLevels()
	{
		JsonArray charas = State["charas"].DeepClone().AsArray();
		foreach (JsonObject c in charas.Select(x => x.AsObject())) c["level"] = CharaLevel(Num(c, "chara_exp"));
		return charas;
	}

	static long CharaLevel(long exp) { return Mst("mst_lvup_chara").Where(x => Num(x, "exp") <= exp).Max(x => Num(x, "lv")); }

	// A character's hp, atk, def and spd at a level: its master's, grown as the client grows them (CharaInfo.ApplyLevel):
	// by the base growth up to the first step of mst_grow_characters reached (grow2_lv, …), from each step's level on by that step's.
	static readonly string[] StatKeys = { "hp", "atk", "def", "spd" };
	static long[] CharaStats(string id, long lv)
	{
		JsonObject c = NeedFind(Mst("mst_chara"), "mst_chara_id", id, 1001);
		JsonObject g = Find(Mst("mst_grow_characters"), "mst_grow_id", Str(c, "mst_grow_id")) ?? new JsonObject();
		List<long> from = new List<long>();
		for (int i = 2; Num(g, "grow" + i + "_lv") > 0 && lv >= Num(g, "grow" + i + "_lv"); i++) from.Add(Num(g, "grow" + i + "_lv"));
		return StatKeys.Select(k => {
			double grown = Dbl(g, k) * ((from.Count > 0 ? from[0] : lv) - 1);
			for (int i = 0; i < from.Count; i++) grown += Dbl(g, "grow" + (i + 2) + "_" + k) * ((i + 1 < from.Count ? from[i + 1] : lv + 1) - from[i]);
			return Num(c, k) + (long)grown;
		}).ToArray();
	}

	// The commu select reads "communities" as the ids of the characters on show, and the area they meet in.
	static JsonObject CommuList(Dictionary<string, string> f)
	{
		JsonObject r = Communities(f);
		JsonArray cs = Arr(State, "communities");
		r["communities"] = new JsonArray(cs.Take((int)Num(State, "commu_show")).Select(c => (JsonNode)Str(c, "mst_chara_id")).ToArray());
		r["mst_community_area_id"] = cs.Count > 0 ? Str(cs[0], "mst_community_area_id") : "";
		return r;
	}

	// The talk plays in the script page (data/pages): script_url holds its changeMode fields, "talk=<name>&chara=<id>".
	static JsonObject Community(Dictionary<string, string> f, string talk)
	{
		JsonObject c = NeedFind(Arr(State, "communities"), talk == "commu" ? "mst_chara_id" : "cid", Need(f, "cid"), 4012);
		if (Num(Player, "cp") < Num(c, "cp")) throw new ApiError(4030);
		Set(Player, "cp", Num(Player, "cp") - Num(c, "cp"));
		State["talk"] = new JsonObject { ["talk_id"] = NewId("t"), ["cid"] = Str(c, "cid") };
		JsonObject r = PlayerBundle();
		r["talk_id"] = Str(State["talk"], "talk_id");
		r["story"] = c["story"]?.DeepClone();
		r["community"] = new JsonObject { ["script_url"] = "talk=" + talk + "&chara=" + Str(c, "mst_chara_id") };
		return r;
	}

	// The training select: the trainers (each a training quest: mst_trainer_id is its quest_id) with their costumes.
	static JsonObject Trainings(Dictionary<string, string> f)
	{
		JsonObject r = PlayerBundle();
		JsonArray trainers = Arr(State, "trainers");
		r["mst_community_area_id"] = trainers.Count > 0 ? Str(trainers[0], "mst_community_area_id") : "";
		r["trainers"] = trainers.DeepClone();
		// a training costs the BP of its quest
		foreach (JsonObject t in Arr(r, "trainers").Select(x => x.AsObject())) t["require_bp"] = Num(Find(Arr(State, "quests"), "quest_id", Str(t, "mst_trainer_id")) ?? new JsonObject(), "bp");
		return r;
	}

	// The event's talks: "communities" with their cost, the characters with how many talks each has, and the chance time (ms).
	static JsonObject EventCommunities(Dictionary<string, string> f)
	{
		JsonObject ev = State["event_communities"].AsObject();
		if (Need(f, "event_id") != Str(ev, "mst_event_id")) throw new ApiError(1001);
		JsonObject r = PlayerBundle();
		foreach (var kv in ev) r[kv.Key] = kv.Value.DeepClone();
		ChanceTime(ev, r);
		r["charas"] = State["charas"].DeepClone();
		foreach (JsonObject c in Arr(r, "charas").Select(x => x.AsObject())) c["commu_count"] = Arr(ev, "communities").Count(x => Str(x, "mst_chara_id") == Str(c, "mst_chara_id"));
		return r;
	}

	// An event talk: its cost paid, its event points given (the rewards that the result screen counts), its page.
	static JsonObject EventCommunity(Dictionary<string, string> f)
	{
		JsonObject ev = State["event_communities"].AsObject();
		JsonObject c = NeedFind(Arr(ev, "communities"), "mst_event_community_id", Need(f, "cid"), 4012);
		if (Num(Player, "cp") < Num(c, "require_cp")) throw new ApiError(4030);
		Set(Player, "cp", Num(Player, "cp") - Num(c, "require_cp"));
		// in chance time the points are multiplied by the settings' bonus (percent)
		DateTime end;
		long point = Num(c, "point") * (InWindow(ev["chance_hours"], out end) ? Num(State["settings"], "chancetime_bonus") : 100) / 100;
		AddItem(Str(ev, "point_mst_item_id"), point);
		JsonObject r = PlayerBundle();
		ChanceTime(ev, r);
		r["charas"] = State["charas"].DeepClone();
		r["rewards"] = new JsonArray(new JsonObject { ["reward_type"] = "item", ["name"] = Str(ev, "point_mst_item_id"), ["count"] = point, ["extstr"] = "" });
		r["community"] = new JsonObject { ["script_url"] = "talk=event&chara=" + Str(c, "mst_chara_id") };
		return r;
	}

	// The event's chance time by its daily window: the end (ms) of the window open now or last closed, and whether it is open.
	static void ChanceTime(JsonObject ev, JsonObject r)
	{
		DateTime end;
		r["is_chancetime"] = InWindow(ev["chance_hours"], out end) ? 1 : 0;
		r["chancetime"] = UnixMs(end);
	}

	static JsonObject CommunityEnd(Dictionary<string, string> f)
	{
		JsonObject t = State["talk"] as JsonObject;
		if (t == null || Str(t, "talk_id") != Need(f, "talk_id")) throw new ApiError(4012);
		State.Remove("talk");
		JsonObject c = Find(Arr(State, "communities"), "cid", Str(t, "cid"));
		JsonObject chara = Find(Arr(State, "charas"), "mst_chara_id", Str(c, "mst_chara_id"));
		// the talk's result (the answer chosen) picks its dp from the talk's data
		string res;
		int n;
		JsonArray up = c["dp_up"] as JsonArray;
		long dp = f.TryGetValue("result", out res) && int.TryParse(res, out n) && up != null && n >= 0 && n < up.Count ? (long)up[n] : 0;
		long dp0 = chara != null ? Num(chara, "dp") : 0;
		if (chara != null) {
			Set(chara, "dp", Math.Min(Num(chara, "max_dp"), dp0 + dp));
			Set(chara, "chara_exp", Num(chara, "chara_exp") + Num(State, "commu_exp"));
		}
		Set(c, "talk_num", Num(c, "talk_num") + 1);
		State["player_detail"]["commu_num"] = Num(State["player_detail"], "commu_num") + 1;
		JsonObject r = PlayerBundle();
		r["charas"] = CharaLevels();
		r["rewards"] = new JsonArray();
		// what the talk gave, for its meters
		JsonObject got = Find(Arr(r, "charas"), "mst_chara_id", Str(c, "mst_chara_id"));
		if (got != null) {
			got["dDp"] = Num(got, "dp") - dp0;
			got["dChara_exp"] = Num(State, "commu_exp");
			// its stats at its level, and what the talk's level-up added to them
			long[] now = CharaStats(Str(got, "mst_chara_id"), Num(got, "level")), was = CharaStats(Str(got, "mst_chara_id"), CharaLevel(Num(got, "chara_exp") - Num(State, "commu_exp")));
			for (int i = 0; i < StatKeys.Length; i++) {
				got[StatKeys[i]] = now[i];
				got["d" + char.ToUpper(StatKeys[i][0]) + StatKeys[i].Substring(1)] = now[i] - was[i];
			}
		}
		return r;
	}

	static JsonObject Topic(Dictionary<string, string> f)
	{
		JsonObject r = PlayerBundle();
		r["topics"] = State["topics"].DeepClone();
		// the day's theme of the data
		JsonArray themes = Arr(State, "topic_themes");
		JsonObject th = themes[DateTime.UtcNow.DayOfYear % themes.Count].AsObject();
		r["topic"] = new JsonObject { ["title"] = Str(th, "title"), ["require_cp"] = Num(th, "require_cp"), ["script_url"] = "talk=topic&chara=" + Str(th, "mst_chara_id") };
		r["charas"] = State["charas"].DeepClone();		// the player's, whom the comment select puts on its stage
		return r;
	}

	static JsonObject TopicWrite(Dictionary<string, string> f)
	{
		string title = Need(f, "title"), comment = Need(f, "comment");
		int cp = NeedInt(f, "require_cp");
		if (Num(Player, "cp") < cp) throw new ApiError(4030);
		Set(Player, "cp", Num(Player, "cp") - cp);
		Arr(State, "topics").Add(new JsonObject { ["title"] = title, ["comment"] = comment, ["nickname"] = Str(Player, "nickname"), ["date"] = Now() });
		return Topic(f);
	}

	// ---- friends ----

	static JsonObject FriendList(string relation)
	{
		JsonObject r = PlayerBundle();
		JsonObject fs = FriendStatus();
		r["friends"] = new JsonArray(Arr(State, "users").Where(u => Str(u, "relation") == relation).Select(u => (JsonNode)UserView(u.AsObject())).ToArray());
		foreach (var kv in fs.ToList()) r[kv.Key] = kv.Value.DeepClone();
		return r;
	}

	static JsonObject FriendSearch(Dictionary<string, string> f)
	{
		JsonObject u = NeedFind(Arr(State, "users"), "user_code", Need(f, "code"), 6004);
		JsonObject r = PlayerBundle();
		r["friends"] = new JsonArray(UserView(u));
		r["friends"][0]["is_friend"] = Str(u, "relation") == "friend";	// the search reads it as true/false, the lists as a number
		return r;
	}

	// Moves a user from one relation to another (friend, recv = request received, sent = request sent, none).
	static JsonObject Relation(Dictionary<string, string> f, string from, string to, int code)
	{
		JsonObject u = NeedFind(Arr(State, "users"), "user_id", Need(f, "uid"), 6004);
		if (Str(u, "relation") != from) throw new ApiError(code);
		if (to == "friend" && Num(FriendStatus(), "friends_count") >= Num(Player, "max_friends")) throw new ApiError(6002);
		u["relation"] = to;
		return FriendList("friend");
	}

	// ---- ranking / exchange ----

	static JsonObject Ranking(Dictionary<string, string> f)
	{
		// The ranking kind asked (else the first) orders everyone by its point; a page of ranking_page rows: the top
		// (jump_top), the page above (arrange "bottom") or below (arrange "top") the anchor target_user_id, else the
		// player's own place.
		string id, v;
		JsonArray kinds = Arr(State, "rankings");
		JsonObject kind = f.TryGetValue("mst_ranking_id", out id) ? Find(kinds, "mst_ranking_id", id) : null;
		kind = kind ?? kinds[0].AsObject();
		JsonObject me = new JsonObject { ["user_id"] = Num(Player, "user_id"), ["user_code"] = Str(Player, "user_code"), ["nickname"] = Str(Player, "nickname"),
			["level"] = Num(Player, "level"), ["rank_point"] = Num(Player, "rank_point") };
		JsonArray lead = Arr(DeckView(SelectedDeck(0)), "charas");	// the player's row shows the deck's first card
		if (lead.Count > 0) foreach (string k in new[] { "mst_chara_id", "mst_persona_id", "persona_exp" }) me[k] = lead[0][k]?.DeepClone();
		List<JsonObject> all = Arr(State, "users").Select(u => UserView(u.AsObject())).Append(me).OrderByDescending(u => Num(u, Str(kind, "point"))).ToList();
		for (int i = 0; i < all.Count; i++) {
			all[i]["rank"] = i + 1;
			all[i]["point"] = Num(all[i], Str(kind, "point"));
		}
		int size = (int)Num(State, "ranking_page");
		string target = f.TryGetValue("target_user_id", out v) ? v : "", arrange = f.TryGetValue("arrange", out v) ? v : "";
		int at = all.FindIndex(u => Str(u, "user_id") == target);
		int start = all.IndexOf(me) - size / 2;
		if (f.TryGetValue("jump_top", out v) && v == "true") start = 0;
		else if (at >= 0 && arrange == "bottom") start = at - size;
		else if (at >= 0 && arrange == "top") start = at + 1;
		start = Math.Max(0, Math.Min(start, all.Count - size));
		int end = Math.Min(all.Count, start + size);
		JsonObject r = PlayerBundle();
		r["accounts"] = new JsonArray(all.Skip(start).Take(end - start).Select(x => (JsonNode)x).ToArray());
		r["exist_higher"] = start > 0 ? 1 : 0;
		r["exist_lower"] = end < all.Count ? 1 : 0;
		r["current_mst_ranking_id"] = Str(kind, "mst_ranking_id");
		r["rankings"] = new JsonArray(kinds.Select(k => (JsonNode)new JsonObject { ["mst_ranking_id"] = Str(k, "mst_ranking_id"), ["label"] = Str(k, "label") }).ToArray());
		return r;
	}

	static JsonObject PrivilegeList(Dictionary<string, string> f)
	{
		JsonObject r = PlayerBundle();
		// the type the client sends: "item" for the item exchange, none for the FLT medals
		string type;
		if (!f.TryGetValue("type", out type) || type.Length == 0) type = "medal";
		r["privileges"] = new JsonArray(Arr(State, "privileges").Where(p => Str(p, "type") == type).Select(p => p.DeepClone()).ToArray());
		return r;
	}

	static JsonObject PrivilegeOpen(Dictionary<string, string> f)
	{
		JsonObject p = NeedFind(Arr(State, "privileges"), "mst_privilege_id", Need(f, "id"), 1001);
		int count = NeedInt(f, "count");
		if (count < 1) throw new ApiError(4032);
		AddItem(Str(p, "mst_item_id"), -Num(p, "need_point") * count);
		JsonArray rewards = new JsonArray();
		foreach (JsonObject rw in Arr(p, "rewards").Select(x => x.AsObject())) {
			AddItem(Str(rw, "name"), Num(rw, "count") * count);
			JsonObject got = rw.DeepClone().AsObject();
			got["count"] = Num(rw, "count") * count;
			rewards.Add(got);
		}
		JsonObject r = PrivilegeList(new Dictionary<string, string> { ["type"] = Str(p, "type") });
		r["rewards"] = rewards;
		return r;
	}

	// ---- present box ----

	static JsonObject PresentList()
	{
		JsonObject r = PlayerBundle();
		r["presents"] = Arr(State, "presents").DeepClone();
		return r;
	}

	// Takes the presents out of the box and gives their rewards to the player.
	static JsonObject Receive(List<JsonObject> got)
	{
		JsonArray rewards = new JsonArray();
		foreach (JsonObject p in got) {
			Arr(State, "presents").Remove(p);
			AddItem(Str(p, "reward_name"), Num(p, "count"));
			rewards.Add(new JsonObject { ["reward_type"] = Str(p, "reward_type"), ["name"] = Str(p, "reward_name"), ["count"] = Num(p, "count") });
		}
		JsonObject r = PresentList();
		r["rewards"] = rewards;
		return r;
	}

	static JsonObject PresentReceive(Dictionary<string, string> f)
	{
		return Receive(new List<JsonObject> { NeedFind(Arr(State, "presents"), "id", Need(f, "present_id"), 1001) });
	}

	// Every present of one tab; tab -1 is every present.
	static JsonObject PresentReceiveAll(Dictionary<string, string> f)
	{
		int tab = NeedInt(f, "tab");
		return Receive(Arr(State, "presents").Select(x => x.AsObject()).Where(p => tab == -1 || Num(p, "tab") == tab).ToList());
	}
}
