/*
 * Sends the game's requests to its server and keeps the last answer on the one surviving instance.
 * Callers run an API coroutine through ExCall or ExCall2, which hand statusCode and the body text
 * or parsed JSON to a callback. Each API method lists name/value pairs that Post joins to the host
 * and Send turns into a form, converting values through FieldText and ToJson. Because statusCode,
 * text and m_json are shared fields, each call's results must be read before the next call on this
 * instance replaces them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// The game server's API. Each API method is a coroutine that posts a form to
/// NetworkConfig.APIHost + "/api/" + name, whose fields are the method's parameter names
/// (arrays and objects as JSON text), with the session key after login. When it ends,
/// statusCode holds the body's status_code (-1 when no answer came) and text the body.
/// </summary>
public class EndPoints : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later instance destroys itself.
	/// </summary>
	public static EndPoints s_inst = null;

	/// <summary>
	/// Empty until a login succeeds; Send adds it to every form while it is not empty.
	/// </summary>
	public static string SessionKey = string.Empty;
	/// <summary>
	/// Set only by a successful login and cleared again whenever a new instance starts.
	/// </summary>
	public static bool LoginState = false;

	// The account made by create_user; login sends it.
	private const string KEY_USER_ID = "ep_user_id";
	/// <summary>
	/// True once create_user has stored a user id in PlayerPrefs; that id outlasts restarts, unlike
	/// the session key.
	/// </summary>
	public static bool AccountState { get { return !string.IsNullOrEmpty(PlayerPrefs.GetString(KEY_USER_ID, string.Empty)); } }

	/// <summary>
	/// Results of the last Send on this instance, shared by every call, so one answer is
	/// overwritten by the next.
	/// </summary>
	public int statusCode = 0;
	public string text = string.Empty;
	/// <summary>
	/// Parsed body of the last answer; null after a network error or a body that is not JSON.
	/// </summary>
	private JSONObject m_json = null;

	/// <summary>
	/// Cache file in the app's persistent folder, read by CachedMasterVersion and written by
	/// masterdata2.
	/// </summary>
	private static string MasterCachePath { get { return Path.Combine(Application.persistentDataPath, "master_cache.json"); } }

	/// <summary>
	/// Arguments of the four win APIs; PostWin sends each field as a form field of the same name.
	/// </summary>
	public class battlewin_arg
	{
		public string battle_id;
		public int overkill;
		public bool special_end;
		public string[] skill;
		public string[] killenemies;
		public string[] alive;
		public string mvp;
		public int result;
		public int raid_hp;
		public long hiscore;
		public bool is_monolith_destroyed;
		public int monolith_hp;
		public float limittime;
	}

	/// <summary>
	/// Arguments of decksave; charas goes through ToJson as a JSON array of Member objects, each
	/// with its boosters as a nested array.
	/// </summary>
	public class decksave_arg
	{
		public class BoostCard
		{
			public string persona_id;
			public string position;
		}
		public class Member
		{
			public string mst_chara_id;
			public string persona_id;
			public BoostCard[] boosters;
		}
		public int deck_no;
		public string leader;
		public string tactics;
		public string tokusei;
		public Member[] charas;
		public string[] lock_personas;	// null leaves the locks as they are
		public bool is_selected;		// the deck the player is on
	}

	void Awake()
	{
		// A second instance, such as one in a reloaded scene, removes itself so that only s_inst
		// answers.
		if (s_inst != null && s_inst != this) {
			Destroy(gameObject);
			return;
		}
		// A new instance is a new start (the boot scene loaded again): the next login makes a new session.
		s_inst = this;
		SessionKey = string.Empty;
		LoginState = false;
		// Unity keeps only root objects across scenes with DontDestroyOnLoad, so an instance
		// placed as a child stays in its scene.
		if (transform.parent == null) {
			DontDestroyOnLoad(gameObject);
		}
	}

	// ---- running a call ----

	public IEnumerator ExCall(IEnumerator api, Action<int, string> cb, bool noDialog = false)
	{
		// Every caller checks the status itself and opens its own dialog, so the flag changes nothing here.
		yield return api;
		// The callback runs after the API coroutine has finished, with its status and body; a null
		// callback means the caller only waits.
		if (cb != null) {
			cb(statusCode, text);
		}
	}

	/// <summary>
	/// Like ExCall, but hands on the parsed JSON, which is null when the body could not be parsed.
	/// </summary>
	public IEnumerator ExCall2(IEnumerator api, Action<int, JSONObject> cb, bool noDialog = false)
	{
		yield return api;
		if (cb != null) {
			cb(statusCode, m_json);
		}
	}

	// Builds the form from name/value pairs (null values are left out), posts it and keeps the answer.
	private IEnumerator Post(string api, params object[] fields)
	{
		yield return Send(NetworkConfig.APIHost + "/api/" + api, fields);
	}

	private IEnumerator Send(string url, object[] fields)
	{
		WWWForm form = new WWWForm();
		// Fields come in pairs, and a trailing name without a value is ignored; for example,
		// ("deck_no", 2, "leader", null) adds only deck_no=2.
		for (int i = 0; i + 1 < fields.Length; i += 2) {
			if (fields[i + 1] != null) {
				form.AddField((string)fields[i], FieldText(fields[i + 1]));
			}
		}
		// Added after the listed fields, so every call after login carries the key without naming
		// it.
		if (!string.IsNullOrEmpty(SessionKey)) {
			form.AddField("session_key", SessionKey);
		}
		// Given a form, WWW sends a POST; the yield waits until an answer or an error arrives.
		WWW www = new WWW(url, form);
		yield return www;

		// Cleared first, so a failed call never leaves the previous answer's JSON for ExCall2 or
		// for the code after Post.
		m_json = null;
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogWarning("EndPoints " + url + ": " + www.error);
			// A status of -1 marks a transport failure; text is emptied, so callbacks never see a
			// stale body.
			statusCode = -1;
			text = string.Empty;
			yield break;
		}
		text = www.text;
		m_json = JSONObject.Parse(text);
		double st;
		// A body that parses but lacks a numeric status_code also counts as failed; otherwise the
		// value is cast to int, so 0.0 becomes 0, the success code callers test.
		if (m_json == null || !m_json.TryGetNumber("status_code", out st)) {
			statusCode = -1;
		} else {
			statusCode = (int)st;
		}
	}

	private static string FieldText(object v)
	{
		// Plain values go as text: strings unchanged, bools as lower-case true or false, numbers
		// in the invariant culture so 1.5 never becomes 1,5.
		if (v is string) return (string)v;
		if (v is bool) return (bool)v ? "true" : "false";
		if (v is JSONObject || v is JSONArray) return v.ToString();
		// Enums are kept out here and fall through to ToJson, which sends their underlying number;
		// arrays and argument objects also fall through and go as JSON text.
		if (v is IFormattable && !(v is Enum)) return ((IFormattable)v).ToString(null, CultureInfo.InvariantCulture);
		return ToJson(v).ToString();
	}

	// An argument object, array or list as JSON: its public fields by name, numbers as numbers.
	private static JSONValue ToJson(object v)
	{
		if (v == null) return new JSONValue(JSONValueType.Null);
		if (v is string) return (string)v;
		if (v is bool) return (bool)v;
		if (v is JSONObject) return (JSONObject)v;
		if (v is JSONArray) return (JSONArray)v;
		// Numbers and enums become JSON numbers; strings must be handled above, because string is
		// IConvertible too.
		if (v is Enum || v is IConvertible) return Convert.ToDouble(v, CultureInfo.InvariantCulture);
		// Dictionaries are tested before IEnumerable because a dictionary is enumerable and would
		// otherwise become an array of entries.
		if (v is IDictionary) {
			JSONObject d = new JSONObject();
			foreach (DictionaryEntry e in (IDictionary)v) d.Add(e.Key.ToString(), ToJson(e.Value));
			return d;
		}
		// Arrays and lists, such as string[] cards, become JSON arrays, with each element
		// converted the same way.
		if (v is IEnumerable) {
			JSONArray a = new JSONArray();
			foreach (object e in (IEnumerable)v) a.Add(ToJson(e));
			return a;
		}
		// Any other object, such as decksave_arg.Member, becomes a JSON object of its public
		// instance fields; properties are not read.
		JSONObject o = new JSONObject();
		foreach (var f in v.GetType().GetFields()) {
			if (!f.IsStatic) o.Add(f.Name, ToJson(f.GetValue(v)));
		}
		return o;
	}

	/// <summary>
	/// Passes the answer to ParamWatcher only on status 0, so a failed call leaves the watched data
	/// unchanged.
	/// </summary>
	private void SetDataIfOK()
	{
		if (statusCode == 0) {
			ParamWatcher.SetData(m_json);
		}
	}

	public void PostLog(string tag, string msg)
	{
		// The log request bypasses Send: it carries no session key, and it leaves statusCode, text
		// and m_json untouched.
		StartCoroutine(PostLogCor(tag, msg));
	}

	private IEnumerator PostLogCor(string tag, string msg)
	{
		WWWForm form = new WWWForm();
		form.AddField("tag", tag);
		form.AddField("text", msg ?? string.Empty);
		WWW www = new WWW(NetworkConfig.APIHost + "/api/postlog", form);
		yield return www;
	}

	public static void delete_master_cache()
	{
		// Once the file is gone, CachedMasterVersion returns empty, so the next masterdata2 sends
		// an empty version.
		if (File.Exists(MasterCachePath)) {
			File.Delete(MasterCachePath);
		}
	}

	private static string CachedMasterVersion()
	{
		// A missing file gives an empty version, and so does one that cannot be parsed.
		if (!File.Exists(MasterCachePath)) {
			return string.Empty;
		}
		JSONObject jo = JSONObject.Parse(File.ReadAllText(MasterCachePath));
		return jo == null ? string.Empty : jo.GetString("master_version");
	}

	// ---- boot ----

	public IEnumerator check_server() { return Post("check_server", "app_version", NetworkConfig.AppVersion, "api_version", NetworkConfig.APIVersion, "device_type", NetworkConfig.device_type); }
	public IEnumerator assetversions2() { return Post("assetversions2", "device_type", NetworkConfig.device_type); }

	public IEnumerator create_user(string invite_code)
	{
		// A missing invite code is sent as an empty string, so the field is always present rather
		// than dropped as null.
		yield return Post("create_user", "uuid", UIID.create(), "invite_code", invite_code ?? string.Empty);
		// On success the new user id is stored and saved at once, which makes AccountState true
		// and gives login its id.
		if (statusCode == 0) {
			PlayerPrefs.SetString(KEY_USER_ID, m_json.GetString("user_id"));
			PlayerPrefs.Save();
		}
	}

	public IEnumerator login()
	{
		// Cleared before posting, so the login form goes out without a session key.
		SessionKey = string.Empty;
		yield return Post("login", "user_id", PlayerPrefs.GetString(KEY_USER_ID, string.Empty), "uuid", UIID.create());
		if (statusCode == 0) {
			// Only a successful answer sets the key and LoginState; after a failure the player has
			// no session.
			SessionKey = m_json.GetString("session_key");
			LoginState = true;
			ParamWatcher.SetData(m_json);
		}
	}

	public IEnumerator repair_buy(bool is_login, bool is_shop, bool with_items)
	{
		yield return Post("repair_buy", "is_login", is_login, "is_shop", is_shop, "with_items", with_items);
		SetDataIfOK();
	}

	// The master data is kept in a cache file; the server sends the tables only when its version differs.
	public IEnumerator masterdata2()
	{
		// Sends the cached version so the server can answer not_modified instead of sending the
		// tables.
		yield return Post("masterdata2", "version", CachedMasterVersion());
		if (statusCode != 0) {
			yield break;
		}
		bool notModified;
		// On not_modified, the cached file replaces text and m_json, so callers see the full
		// master data either way.
		if (m_json.TryGetBoolean("not_modified", out notModified) && notModified) {
			text = File.ReadAllText(MasterCachePath);
			m_json = JSONObject.Parse(text);
		} else {
			// Otherwise the new body becomes the cache, and its master_version is what the next
			// call will send.
			File.WriteAllText(MasterCachePath, text);
		}
		ParamWatcher.SetData(m_json);
	}

	public IEnumerator check_masterdata()
	{
		yield return Post("check_masterdata", "version", CachedMasterVersion());
		// Downloads through masterdata2 only when the server's version differs from the cached
		// one; statusCode and m_json are then those of masterdata2.
		if (statusCode == 0 && m_json.GetString("master_version") != CachedMasterVersion()) {
			yield return masterdata2();
		}
	}

	// With a step, keeps the tutorial step a save point reached (-1: the end); without, reads the tutorial state.
	public IEnumerator SetTutorialAdd(object step = null)
	{
		// step is an object so that null can drop the field; a number is written in the invariant
		// culture through FieldText.
		yield return Post("SetTutorialAdd", "step", step);
		SetDataIfOK();
	}

	// ---- client storage ----

	public IEnumerator load_client_data(JSONArray keys) { return Post("load_client_data", "keys", keys); }
	/// <summary>
	/// The whole object goes as one JSON text field.
	/// </summary>
	public IEnumerator save_client_data(JSONObject data) { return Post("save_client_data", "data", data); }

	// ---- home / user ----

	public IEnumerator mainmenu() { return Post("mainmenu"); }
	public IEnumerator send_goodjob(int user_id) { return Post("send_goodjob", "user_id", user_id); }
	public IEnumerator playerdetail() { return Post("playerdetail"); }
	public IEnumerator get_jewel_info() { return Post("get_jewel_info"); }
	public IEnumerator updatenickname(string nickname) { return Post("updatenickname", "nickname", nickname); }
	public IEnumerator use_serialcode(string code) { return Post("use_serialcode", "code", code); }
	/// <summary>
	/// autojoin is an object so that null leaves the setting out of the form.
	/// </summary>
	public IEnumerator gamesetting(object autojoin) { return Post("gamesetting", "autojoin", autojoin); }

	// ---- gacha / shop ----

	public IEnumerator gachas(int gacha_type) { return Post("gachas", "gacha_type", gacha_type); }
	/// <summary>
	/// is_free goes as "true" or "false"; a null mst_item_id drops that field.
	/// </summary>
	public IEnumerator gacha(string gacha_id, bool is_free, string mst_item_id, int count) { return Post("gacha", "gacha_id", gacha_id, "is_free", is_free, "mst_item_id", mst_item_id, "count", count); }
	public IEnumerator shop_items() { return Post("shop_items"); }
	public IEnumerator buy_item(string product_id) { return Post("buy_item", "product_id", product_id); }
	public IEnumerator setup_birthday(int year, int month) { return Post("setup_birthday", "year", year, "month", month); }
	public IEnumerator item_use(string type) { return Post("item_use", "type", type); }
	/// <summary>
	/// A null mst_item_id or battle_id is simply not sent, so both overloads reach the same API
	/// with different field sets.
	/// </summary>
	public IEnumerator item_use(string type, string mst_item_id, string battle_id) { return Post("item_use", "type", type, "mst_item_id", mst_item_id, "battle_id", battle_id); }

	// ---- cards / deck ----

	public IEnumerator deckload() { return Post("deckload"); }
	/// <summary>
	/// Each argument goes as its own field; charas and lock_personas become JSON arrays, and a null
	/// lock_personas is left out.
	/// </summary>
	public IEnumerator decksave(decksave_arg arg) { return Post("decksave", "deck_no", arg.deck_no, "leader", arg.leader, "tactics", arg.tactics, "tokusei", arg.tokusei, "charas", arg.charas, "lock_personas", arg.lock_personas, "is_selected", arg.is_selected); }
	public IEnumerator depotlist() { return Post("depotlist"); }
	public IEnumerator depotload(int depot_no) { return Post("depotload", "depot_no", depot_no); }
	public IEnumerator depotsave(int depot_no, int move_no, string[] personas) { return Post("depotsave", "depot_no", depot_no, "move_no", move_no, "personas", personas); }
	public IEnumerator cardcombine(string base_id, string[] cards) { return Post("cardcombine", "base_id", base_id, "cards", cards); }
	public IEnumerator pointcombine(string point_card, string base_id, int lv) { return Post("pointcombine", "point_card", point_card, "base_id", base_id, "lv", lv); }
	public IEnumerator pointexchange(string base_name, string[] cards) { return Post("pointexchange", "base_name", base_name, "cards", cards); }
	public IEnumerator cardsell(string[] cards) { return Post("cardsell", "cards", cards); }
	public IEnumerator cardexchange(string[] cards) { return Post("cardexchange", "cards", cards); }
	public IEnumerator tokuseigrow(string chara_id) { return Post("tokuseigrow", "chara_id", chara_id); }
	public IEnumerator persona_collection() { return Post("persona_collection"); }

	// ---- quest / battle ----

	public IEnumerator quests() { return Post("quests"); }
	public IEnumerator support_select(string quest) { return Post("support_select", "quest", quest); }
	public IEnumerator training_support_select(string quest) { return Post("training_support_select", "quest", quest); }
	public IEnumerator battle(string quest_id, int support_user_id, string tokusei_select_id, int deck_no) { return Post("battle", "quest_id", quest_id, "support_user_id", support_user_id, "tokusei_select_id", tokusei_select_id, "deck_no", deck_no); }
	public IEnumerator event_battle(string quest_id, int support_user_id, string tokusei_select_id, int deck_no) { return Post("event_battle", "quest_id", quest_id, "support_user_id", support_user_id, "tokusei_select_id", tokusei_select_id, "deck_no", deck_no); }
	public IEnumerator training(string quest_id, int support_user_id, string tokusei_select_id, int deck_no) { return Post("training", "quest_id", quest_id, "support_user_id", support_user_id, "tokusei_select_id", tokusei_select_id, "deck_no", deck_no); }
	public IEnumerator battlepvp(string quest_id, int opponent_id, string tactics, string tokusei_id, int deck_no) { return Post("battlepvp", "quest_id", quest_id, "opponent_id", opponent_id, "tactics", tactics, "tokusei_id", tokusei_id, "deck_no", deck_no); }
	/// <summary>
	/// The four win APIs send the same fields through PostWin and differ only in the API name.
	/// </summary>
	public IEnumerator battlewin(battlewin_arg arg) { return PostWin("battlewin", arg); }
	public IEnumerator event_battlewin(battlewin_arg arg) { return PostWin("event_battlewin", arg); }
	public IEnumerator trainingwin(battlewin_arg arg) { return PostWin("trainingwin", arg); }
	public IEnumerator battlepvpwin(battlewin_arg arg) { return PostWin("battlepvpwin", arg); }
	public IEnumerator battlelose(string battle_id, int result) { return Post("battlelose", "battle_id", battle_id, "result", result); }
	public IEnumerator relaycheck(string battle_id, string[] killenemies, int overkill) { return Post("relaycheck", "battle_id", battle_id, "killenemies", killenemies, "overkill", overkill); }

	private IEnumerator PostWin(string api, battlewin_arg a)
	{
		// hiscore is a long and limittime a float; FieldText writes both in the invariant culture,
		// so 12.5 is sent as "12.5".
		return Post(api, "battle_id", a.battle_id, "overkill", a.overkill, "special_end", a.special_end, "skill", a.skill,
			"killenemies", a.killenemies, "alive", a.alive, "mvp", a.mvp, "result", a.result, "raid_hp", a.raid_hp,
			"hiscore", a.hiscore, "is_monolith_destroyed", a.is_monolith_destroyed, "monolith_hp", a.monolith_hp, "limittime", a.limittime);
	}

	// ---- pvp ----

	public IEnumerator opponent_list(string quest) { return Post("opponent_list", "quest", quest); }
	public IEnumerator opponent_confirm(string quest, int uid) { return Post("opponent_confirm", "quest", quest, "uid", uid); }
	public IEnumerator opponent_info(string quest, int uid) { return Post("opponent_info", "quest", quest, "uid", uid); }

	// ---- commu ----

	public IEnumerator communities() { return Post("communities"); }
	public IEnumerator community(string cid, string area, string item_id, int item_num, string call_item_type, bool nomination, int boost_scale) { return Post("community", "cid", cid, "area", area, "item_id", item_id, "item_num", item_num, "call_item_type", call_item_type, "nomination", nomination, "boost_scale", boost_scale); }
	public IEnumerator communityend(string talk_id, string result) { return Post("communityend", "talk_id", talk_id, "result", result); }
	public IEnumerator event_communities(string event_id) { return Post("event_communities", "event_id", event_id); }
	public IEnumerator event_community(string cid) { return Post("event_community", "cid", cid); }
	public IEnumerator trainings() { return Post("trainings"); }
	public IEnumerator topic() { return Post("topic"); }
	public IEnumerator topicwrite(string title, string comment, int require_cp) { return Post("topicwrite", "title", title, "comment", comment, "require_cp", require_cp); }

	// Any API a server script names: the args object's keys become the form fields. A dev_url
	// (a development JSON file) is read instead of the API when it is given.
	public IEnumerator request_from_js(string api, JSONObject args, string dev_url)
	{
		// Builds the flat name/value list that Send expects from the args object's entries.
		List<object> fields = new List<object>();
		foreach (var kv in args) {
			fields.Add(kv.Key);
			// String values go without JSON quotes; any other value goes as its ToString text.
			fields.Add(kv.Value.Type == JSONValueType.String ? kv.Value.Str : kv.Value.ToString());
		}
		// A dev_url replaces the whole address, leaving the API name unused; Send still adds the
		// session key.
		string url = string.IsNullOrEmpty(dev_url) ? NetworkConfig.APIHost + "/api/" + api : dev_url;
		yield return Send(url, fields.ToArray());
	}

	// ---- friends ----

	public IEnumerator friendlist() { return Post("friendlist"); }
	public IEnumerator friendrequestlist() { return Post("friendrequestlist"); }
	public IEnumerator friendsearch(string code) { return Post("friendsearch", "code", code); }
	/// <summary>
	/// A null msg is left out of the form.
	/// </summary>
	public IEnumerator friendrequest(int uid, string msg) { return Post("friendrequest", "uid", uid, "msg", msg); }
	public IEnumerator friendrequestallow(int uid) { return Post("friendrequestallow", "uid", uid); }
	public IEnumerator friendrequestcancel(int uid) { return Post("friendrequestcancel", "uid", uid); }
	public IEnumerator friendrequestsendcancel(int uid) { return Post("friendrequestsendcancel", "uid", uid); }
	public IEnumerator frienderase(int uid) { return Post("frienderase", "uid", uid); }
	public IEnumerator get_invite_code() { return Post("get_invite_code"); }
	public IEnumerator get_invite_status() { return Post("get_invite_status"); }

	// ---- ranking / exchange ----

	public IEnumerator ranking(string mst_ranking_id, bool jump_top, int target_user_id, string arrange) { return Post("ranking", "mst_ranking_id", mst_ranking_id, "jump_top", jump_top, "target_user_id", target_user_id, "arrange", arrange); }
	public IEnumerator privilegelist(string type) { return Post("privilegelist", "type", type); }
	public IEnumerator privilegeopen(string id, int count) { return Post("privilegeopen", "id", id, "count", count); }

	// ---- present box ----

	public IEnumerator presentlist() { return Post("presentlist"); }
	public IEnumerator presentreceive(int present_id) { return Post("presentreceive", "present_id", present_id); }
	public IEnumerator presentreceiveall(int tab) { return Post("presentreceiveall", "tab", tab); }
}
