/*
 * Keeps the player's data and the master tables as static fields shared by every scene, and
 * answers lookups on them. A server body passed to SetData first refreshes any master tables it
 * carries, through Table or TableLv, then merges or replaces the player sections it names. Player
 * sections are merged key by key, while rewards, story, deck and friends are replaced whole.
 * Lookups for personas, costumes, models, levels, items and friends read those fields and return
 * null, zero, an empty value or the given id while a table has not arrived yet. Persona and
 * costume lookups try the player persona table before the enemy persona table. Server times are
 * read as UTC, and items and charas are checked against UTC now.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Boomlagoon.JSON;
using EvnoVo;

/// <summary>
/// The player's data and the master data as the server last sent them. Every successful server
/// body goes through SetData, which keeps what it knows (player, settings, friend status, charas,
/// rewards, story, login bonus, friends, master tables) and leaves the rest alone.
/// Master tables come as "mst_*" keys holding {"masterJson":[records]}.
/// </summary>
public class ParamWatcher : MonoBehaviour
{
	/// <summary>
	/// The one live instance. Awake keeps the first one created and destroys the game object of any
	/// later copy.
	/// </summary>
	public static ParamWatcher s_inst = null;

	// The persona table as one object keyed by id; it also passes as its JSON text.
	public class PersonaList : JSONObject
	{
		/// <summary>
		/// Lets a PersonaList go where a string is expected. Each conversion serializes the whole
		/// table again, and a null list stays null.
		/// </summary>
		public static implicit operator string(PersonaList pl)
		{
			return pl != null ? pl.ToString() : null;
		}
	}

	// Named by the battle code's using alias only.
	public class ApplyTokuseiParam
	{
	}

	// The four stamina numbers the status bar watches.
	public class Player2
	{
		/// <summary>
		/// Copied from player by SetPlayer2 whenever player data arrives, so these numbers follow
		/// the last merged player object.
		/// </summary>
		public int bp;
		public int max_bp;
		public int cp;
		public int max_cp;
	}

	/// <summary>
	/// Set only by _SetUpCor, and nothing here clears it again; IsOK reports it.
	/// </summary>
	public static bool isSetUp = false;
	public static bool requireClearCharacterInfo = false;
	public static bool shopJewelsaleStop = false;
	/// <summary>
	/// The base for both the unix-seconds and unix-milliseconds conversions below; it is UTC, so
	/// their results are UTC too.
	/// </summary>
	public static readonly DateTime unix_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	// player data
	public static JSONObject player = new JSONObject();
	/// <summary>
	/// Refers to the same object as player. SetData and UpdatePlayer merge into that object rather
	/// than replace it, so updates show through both names.
	/// </summary>
	public static JSONObject playerInfo = player;
	public static Player2 player2 = new Player2();
	public static JSONObject settings = new JSONObject();
	public static JSONObject friendStatus = null;
	/// <summary>
	/// Keyed by mst_chara_id, one record per chara.
	/// </summary>
	public static JSONObject charas = new JSONObject();
	/// <summary>
	/// Replaced whole whenever a body carries "rewards"; ClearReward empties it.
	/// </summary>
	public static JSONArray rewards = new JSONArray();
	public static JSONObject story = null;
	/// <summary>
	/// The body's "login_bonus" is stored under the same key, so readers look up
	/// loginBonus["login_bonus"], as HasLoginBonus in the hub does.
	/// </summary>
	public static JSONObject loginBonus = new JSONObject();
	/// <summary>
	/// Replaced whole whenever a body carries "friends"; only the friend lookups below read it.
	/// </summary>
	private static JSONArray m_friends = new JSONArray();

	// persona and magic tables as one JSON object each, keyed by id (for Card.Init and friends)
	public static string personalitylist = "{}";
	/// <summary>
	/// Rebuilt together with personalitylist in SetMasters whenever a body carries mst_persona.
	/// </summary>
	public static PersonaList personalitylist_jo = new PersonaList();
	public static string magiclist = "{}";

	// master data
	public static Master<MstChara, string> mst_chara_array;
	public static Master<MstPersona, string> mst_persona_array;
	public static Master<MstEnemy, string> mst_enemy_array;
	public static Master<MstEnemyPersona, string> mst_enemy_persona_array;
	public static Master<MstCostume, string> mst_costume_array;
	public static Master<MstMagic, string> mst_magic_array;
	public static Master<MstSkill, string> mst_skill_array;
	public static Master<MstTokusei, string> mst_tokusei_array;
	public static Master<MstTokuseiGrow, string> mst_tokusei_grow_array;
	public static Master<MstItem, string> mst_item_array;
	public static Master<MstItemSet, string> mst_item_set_array;
	public static MasterLv<MstLvupChara> mst_lvup_chara_array;
	public static MasterLv<MstLvupPersona> mst_lvup_persona_array;
	public static MasterLv<MstLvupPersonaSkill> mst_lvup_persona_skill_array;
	public static MasterLv<MstLvupPersonaSpd> mst_lvup_persona_spd_array;
	/// <summary>
	/// Private; it is reached only through CulcFillAmountPlayer.
	/// </summary>
	private static MasterLv<MstLvupPlayer> mst_lvup_player_array;
	public static Master<MstLvupUrank, string> mst_lvup_urank_array;
	public static Master<MstDeckRule, string> mst_deck_rule_array;
	public static Master<MstGrowCharacters, string> mst_grow_characters_array;
	public static Master<MstElementReinforce, string> mst_element_reinforce_array;
	public static Master<MstMetamor, string> mst_metamor_array;
	public static Master<MstInformation, string> mst_information_array;
	public static Master<MstCommunityArea, string> mst_community_area_array;
	public static Master<MstTactics, string> mst_tactics_array;

	void Awake()
	{
		// A second ParamWatcher, for example one in a scene loaded again, removes itself so the
		// statics keep one owner.
		if (s_inst != null && s_inst != this) {
			Destroy(gameObject);
			return;
		}
		s_inst = this;
		// DontDestroyOnLoad applies only to root objects, so an instance placed under a parent
		// lives as long as that parent.
		if (transform.parent == null) {
			DontDestroyOnLoad(gameObject);
		}
	}

	void OnDestroy()
	{
		if (s_inst == this) {
			s_inst = null;
		}
	}

	// Fetches the master data when none is held yet (the boot normally has it), then marks the
	// data ready.
	public IEnumerator _SetUpCor(bool useServer)
	{
		// Once set up, later calls end at once.
		if (isSetUp) {
			yield break;
		}
		// With useServer false, or with the chara table already held, only the ready flag is set
		// and no call is made.
		if (useServer && mst_chara_array == null && EndPoints.s_inst != null) {
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.masterdata2(), null, true));
		}
		isSetUp = true;
	}

	public static bool IsOK()
	{
		return isSetUp;
	}

	// ---------------------------------------------------------------
	// SetData
	// ---------------------------------------------------------------

	public static void SetData(string text)
	{
		// Null or empty text is ignored.
		if (string.IsNullOrEmpty(text)) {
			return;
		}
		SetData(JSONObject.Parse(text));
	}

	public static void SetData(JSONObject jo)
	{
		if (jo == null) {
			return;
		}
		JSONObject o;
		JSONArray a;

		SetMasters(jo);

		// Merge overwrites only the keys the body sends, so player keys the body leaves out keep
		// their old values; player2 is then recomputed from the merged object.
		if (jo.TryGetObject("player", out o)) {
			Merge(player, o);
			SetPlayer2(player);
		}
		// The deck is replaced whole, not merged, so charas missing from the new deck do not
		// linger.
		if (jo.TryGetObject("deck", out o)) {
			player["deck"] = new JSONObject(o);
		}
		if (jo.TryGetObject("settings", out o)) {
			Merge(settings, o);
		}
		// Both spellings are accepted. The || stops at the first that exists, so when a body sends
		// both, "friend_status" wins.
		if (jo.TryGetObject("friend_status", out o) || jo.TryGetObject("friendStatus", out o)) {
			if (friendStatus == null) {
				friendStatus = new JSONObject();
			}
			Merge(friendStatus, o);
		}
		// Array form: each object entry replaces that chara's whole record under its mst_chara_id,
		// non-object entries are skipped, and charas absent from the body stay. Object form:
		// merged key by key.
		if (jo.TryGetArray("charas", out a)) {
			foreach (JSONValue v in a) {
				if (v.Type == JSONValueType.Object) {
					charas[v.Obj.GetString("mst_chara_id")] = new JSONObject(v.Obj);
				}
			}
		} else if (jo.TryGetObject("charas", out o)) {
			Merge(charas, o);
		}
		if (jo.TryGetArray("rewards", out a)) {
			rewards = new JSONArray(a);
		}
		if (jo.TryGetObject("story", out o)) {
			story = new JSONObject(o);
		}
		// Wrapped back under "login_bonus", replacing only that key of loginBonus.
		if (jo.TryGetObject("login_bonus", out o)) {
			loginBonus["login_bonus"] = new JSONObject(o);
		}
		if (jo.TryGetArray("friends", out a)) {
			m_friends = new JSONArray(a);
		}
	}

	/// <summary>
	/// The player part of SetData alone, leaving every other section untouched.
	/// </summary>
	public static void UpdatePlayer(JSONObject p)
	{
		if (p == null) {
			return;
		}
		Merge(player, p);
		SetPlayer2(player);
	}

	public static void ClearReward()
	{
		rewards = new JSONArray();
	}

	/// <summary>
	/// Shallow: a nested object or array in src replaces the one in dst whole. Example: dst
	/// {"bp":3,"items":[...]} with src {"bp":5} becomes {"bp":5,"items":[...]}.
	/// </summary>
	private static void Merge(JSONObject dst, JSONObject src)
	{
		foreach (KeyValuePair<string, JSONValue> kv in src) {
			dst[kv.Key] = kv.Value;
		}
	}

	private static void SetPlayer2(JSONObject p)
	{
		// Example: player {"bp":12,"max_bp":20,"cp":3,"max_cp":10} gives player2 bp 12, max_bp 20,
		// cp 3, max_cp 10.
		player2.bp = (int)p.GetNumber("bp");
		player2.max_bp = (int)p.GetNumber("max_bp");
		player2.cp = (int)p.GetNumber("cp");
		player2.max_cp = (int)p.GetNumber("max_cp");
	}

	// Reads one master table; a table already held is updated in place.
	private static string TableText(JSONObject jo, string key)
	{
		// A table may come as JSON text or as an object, which is turned back into text. A missing
		// key or any other type gives null, and the callers then keep the table they hold.
		JSONValue v;
		if (!jo.TryGetValue(key, out v) || v == null) {
			return null;
		}
		if (v.Type == JSONValueType.String) return v.Str;
		if (v.Type == JSONValueType.Object) return v.Obj.ToString();
		return null;
	}

	/// <summary>
	/// idName is handed to the Master constructor only when the table is first built; later bodies
	/// go through updateMaster on the held instance.
	/// </summary>
	private static Master<T, string> Table<T>(JSONObject jo, string key, string idName, Master<T, string> cur) where T : class
	{
		string json = TableText(jo, key);
		if (json == null) return cur;
		if (cur == null) return new Master<T, string>(json, idName);
		cur.updateMaster(json);
		return cur;
	}

	/// <summary>
	/// Level tables take no id field name; otherwise they follow the same rule as Table.
	/// </summary>
	private static MasterLv<T> TableLv<T>(JSONObject jo, string key, MasterLv<T> cur) where T : MstLvup
	{
		string json = TableText(jo, key);
		if (json == null) return cur;
		if (cur == null) return new MasterLv<T>(json);
		cur.updateMaster(json);
		return cur;
	}

	private static void SetMasters(JSONObject jo)
	{
		mst_chara_array = Table(jo, "mst_chara", "mst_chara_id", mst_chara_array);
		mst_persona_array = Table(jo, "mst_persona", "mst_persona_id", mst_persona_array);
		mst_enemy_array = Table(jo, "mst_enemy", "mst_enemy_id", mst_enemy_array);
		mst_enemy_persona_array = Table(jo, "mst_enemy_persona", "mst_enemy_persona_id", mst_enemy_persona_array);
		mst_costume_array = Table(jo, "mst_costume", "mst_costume_id", mst_costume_array);
		mst_magic_array = Table(jo, "mst_magic", "mst_magic_id", mst_magic_array);
		mst_skill_array = Table(jo, "mst_skill", "mst_skill_id", mst_skill_array);
		mst_tokusei_array = Table(jo, "mst_tokusei", "mst_tokusei_id", mst_tokusei_array);
		mst_tokusei_grow_array = Table(jo, "mst_tokusei_grow", "mst_tokusei_grow_id", mst_tokusei_grow_array);
		mst_item_array = Table(jo, "mst_item", "mst_item_id", mst_item_array);
		mst_item_set_array = Table(jo, "mst_item_set", "mst_item_set_id", mst_item_set_array);
		mst_lvup_chara_array = TableLv(jo, "mst_lvup_chara", mst_lvup_chara_array);
		mst_lvup_persona_array = TableLv(jo, "mst_lvup_persona", mst_lvup_persona_array);
		mst_lvup_persona_skill_array = TableLv(jo, "mst_lvup_persona_skill", mst_lvup_persona_skill_array);
		mst_lvup_persona_spd_array = TableLv(jo, "mst_lvup_persona_spd", mst_lvup_persona_spd_array);
		mst_lvup_player_array = TableLv(jo, "mst_lvup_player", mst_lvup_player_array);
		// The rank level-up table is an id-keyed Master, not a MasterLv like the other lvup
		// tables.
		mst_lvup_urank_array = Table(jo, "mst_lvup_urank", "mst_lvup_urank_id", mst_lvup_urank_array);
		mst_deck_rule_array = Table(jo, "mst_deck_rule", "mst_deck_rule_id", mst_deck_rule_array);
		// Its id field is "mst_grow_id", not a name built from the table key.
		mst_grow_characters_array = Table(jo, "mst_grow_characters", "mst_grow_id", mst_grow_characters_array);
		mst_element_reinforce_array = Table(jo, "mst_element_reinforce", "mst_element_reinforce_id", mst_element_reinforce_array);
		mst_metamor_array = Table(jo, "mst_metamor", "mst_metamor_id", mst_metamor_array);
		mst_information_array = Table(jo, "mst_information", "mst_information_id", mst_information_array);
		mst_community_area_array = Table(jo, "mst_community_area", "mst_community_area_id", mst_community_area_array);
		mst_tactics_array = Table(jo, "mst_tactics", "mst_tactics_id", mst_tactics_array);

		// Rebuilt only when this body carried mst_persona, but from the whole updated index, so
		// the JSON covers every persona held and not only those just sent.
		if (jo.ContainsKey("mst_persona") && mst_persona_array != null) {
			personalitylist_jo = new PersonaList();
			foreach (KeyValuePair<string, MstPersona> kv in mst_persona_array.index) {
				personalitylist_jo[kv.Key] = mst_persona_array.GetJsonObject(kv.Key);
			}
			personalitylist = personalitylist_jo.ToString();
		}
		// Same rule as the persona JSON: rebuilt from the full magic index, and only when the body
		// carried mst_magic.
		if (jo.ContainsKey("mst_magic") && mst_magic_array != null) {
			JSONObject ml = new JSONObject();
			foreach (KeyValuePair<string, MstMagic> kv in mst_magic_array.index) {
				ml[kv.Key] = mst_magic_array.GetJsonObject(kv.Key);
			}
			magiclist = ml.ToString();
		}
	}

	// ---------------------------------------------------------------
	// time
	// ---------------------------------------------------------------

	public static DateTime GetDateTimeNow()
	{
		return DateTime.Now;
	}

	public static DateTime GetDateTimeUtcNow()
	{
		return DateTime.UtcNow;
	}

	// Server time strings ("yyyy-MM-dd HH:mm:ss") are UTC.
	public static bool CnvStrToUTC(string str, out DateTime dt)
	{
		// AssumeUniversal reads a string without a zone as UTC, and AdjustToUniversal returns it
		// with Kind Utc. On failure dt is set to UTC now and false is returned, so callers that
		// ignore the result get the present time.
		if (!string.IsNullOrEmpty(str) && DateTime.TryParse(str, CultureInfo.InvariantCulture,
			DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dt)) {
			return true;
		}
		dt = DateTime.UtcNow;
		return false;
	}

	public static DateTime CnvUnixTimeMillis(double ms)
	{
		// ms counts milliseconds since the epoch, as sendlike_date does in IsSendGoodYet.
		return unix_epoch.AddMilliseconds(ms);
	}

	public static DateTime UnixTimeToDateTime(int sec)
	{
		return unix_epoch.AddSeconds(sec);
	}

	// True when now lies between the two fields (unix seconds or time strings); a missing or zero
	// field leaves that side open.
	public static bool CheckUtcDateTimeRange(JSONObject jo, string startKey, string endKey)
	{
		DateTime now = GetDateTimeUtcNow();
		DateTime dt;
		// A start in the future fails. Example: start 0 and an end already past gives an open
		// start, then false at the end check; start 0 and end 0 gives true.
		if (FieldTime(jo, startKey, out dt) && now < dt) return false;
		if (FieldTime(jo, endKey, out dt) && dt < now) return false;
		return true;
	}

	private static bool FieldTime(JSONObject jo, string key, out DateTime dt)
	{
		dt = DateTime.MinValue;
		JSONValue v;
		if (jo == null || !jo.TryGetValue(key, out v) || v == null) return false;
		if (v.Type == JSONValueType.Number) {
			// Zero or negative seconds mean no limit on that side, matching the "missing or zero"
			// rule.
			if (v.Number <= 0) return false;
			dt = UnixTimeToDateTime((int)v.Number);
			return true;
		}
		if (v.Type == JSONValueType.String) {
			return CnvStrToUTC(v.Str, out dt);
		}
		return false;
	}

	// ---------------------------------------------------------------
	// items
	// ---------------------------------------------------------------

	public static int GetItemCount(string id)
	{
		// Sums every entry with the id, so duplicate entries add up; no "items" array gives 0.
		int n = 0;
		JSONArray items;
		if (player.TryGetArray("items", out items)) {
			foreach (JSONValue v in items) {
				if (v.Obj.GetString("mst_item_id") == id) {
					n += (int)v.Obj.GetNumber("count");
				}
			}
		}
		return n;
	}

	public static int GetJewelCount()
	{
		return GetItemCount("jewel");
	}

	public static string GetItemNameStr(string id)
	{
		MstItem mi = mst_item_array != null ? mst_item_array.GetMaster(id) : null;
		// Falls back to the id itself when the item or its name is missing.
		return mi != null && !string.IsNullOrEmpty(mi.name) ? mi.name : id;
	}

	public static string GetItemAssetName(string id)
	{
		MstItem mi = mst_item_array != null ? mst_item_array.GetMaster(id) : null;
		return mi != null && !string.IsNullOrEmpty(mi.assetname) ? mi.assetname : id;
	}

	// Items with no end date never expire.
	public static bool IsItemInTheTimeLimit(string id)
	{
		MstItem mi = mst_item_array != null ? mst_item_array.GetMaster(id) : null;
		if (mi == null) return true;
		DateTime now = GetDateTimeUtcNow();
		// startdate and enddate are unix seconds, and 0 means no limit on that side. An item
		// missing from the table counts as in its limit.
		if (mi.startdate > 0 && now < UnixTimeToDateTime(mi.startdate)) return false;
		if (mi.enddate > 0 && UnixTimeToDateTime(mi.enddate) < now) return false;
		return true;
	}

	// Gacha tickets are the items named "gacha_..._ticket..." still in their time limit.
	public static double CountGachaTicket()
	{
		double n = 0;
		JSONArray items;
		if (player.TryGetArray("items", out items)) {
			foreach (JSONValue v in items) {
				string id = v.Obj.GetString("mst_item_id");
				// Counts are summed as doubles without rounding. Expired tickets and ids that do
				// not match both parts of the pattern are not counted.
				if (id.StartsWith("gacha_") && id.Contains("_ticket") && IsItemInTheTimeLimit(id)) {
					n += v.Obj.GetNumber("count");
				}
			}
		}
		return n;
	}

	// A use type ("continue", "bp_repair", "depot_extension", ...) is paid with the item that the
	// settings' "use_items" name for it ("mst_item_id"), "number" of them a use.
	private static JSONObject UseItem(string type)
	{
		JSONObject uses = settings != null ? settings.GetObject("use_items") : null;
		return uses != null ? uses.GetObject(type) : null;
	}

	public static string GetUseItemMstID(string type)
	{
		JSONObject u = UseItem(type);
		// With no settings entry for the type, the type string itself is used as the item id.
		return u != null ? u.GetString("mst_item_id") : type;
	}

	public static string GetUseItemName(string type)
	{
		return GetUseItemMstID(type);
	}

	public static int GetUseItemCount(string type)
	{
		JSONObject u = UseItem(type);
		// A missing, zero or negative "number" counts as one per use.
		return u != null && u.GetNumber("number") > 0 ? (int)u.GetNumber("number") : 1;
	}

	// "cp" is the player's communication points, anything else an item.
	public static int GetUseItemCountOwn(string id)
	{
		if (id == "cp") return player2.cp;
		return GetItemCount(id);
	}

	public static bool IsUseItemSuffice(string type)
	{
		// Example: if use_items names "cp" with number 3 for a type, this is true once player2.cp
		// is 3 or more; with no entry it needs one item whose id is the type.
		return GetUseItemCountOwn(GetUseItemMstID(type)) >= GetUseItemCount(type);
	}

	// The owned BP-recovery item that expires first; item is its master record, the result its count.
	public static int GetBPRecoverItem(ref JSONObject item)
	{
		item = null;
		if (mst_item_array == null || mst_item_array.masterJson == null) return 0;
		MstItem best = null;
		// Candidates are owned bp_repair_item items still in their time limit.
		foreach (MstItem mi in mst_item_array.masterJson) {
			if (mi.type != "bp_repair_item" || GetItemCount(mi.mst_item_id) <= 0 || !IsItemInTheTimeLimit(mi.mst_item_id)) continue;
			// A dated item beats an undated one, and among dated items the earliest enddate wins.
			// Example: undated A, then B ending at 500, then C at 300 gives C. Among undated items
			// the first in table order stays.
			if (best == null || (mi.enddate > 0 && (best.enddate == 0 || mi.enddate < best.enddate))) best = mi;
		}
		if (best == null) return 0;
		item = mst_item_array.GetJsonObject(best.mst_item_id);
		// The count is of the chosen item only, not of all recovery items.
		return GetItemCount(best.mst_item_id);
	}

	// Present items (disp_presentlist) the player owns that suit the chara, each with its "count".
	public static JSONArray GetPresent(string cid, bool dontPresent)
	{
		JSONArray ja = new JSONArray();
		// dontPresent, or no item table, yields an empty array rather than null.
		if (dontPresent || mst_item_array == null || mst_item_array.masterJson == null) return ja;
		foreach (MstItem mi in mst_item_array.masterJson) {
			if (mi.disp_presentlist == 0) continue;
			// An item with no chara id is offered to every chara; one tied to another chara is
			// skipped.
			if (!string.IsNullOrEmpty(mi.mst_chara_id) && mi.mst_chara_id != cid) continue;
			AddOwned(ja, mi.mst_item_id);
		}
		return ja;
	}

	public static JSONArray GetEventPresent(string id)
	{
		JSONArray ja = new JSONArray();
		if (!string.IsNullOrEmpty(id)) AddOwned(ja, id);
		return ja;
	}

	private static void AddOwned(JSONArray ja, string id)
	{
		int n = GetItemCount(id);
		if (n <= 0 || mst_item_array == null) return;
		JSONObject o = mst_item_array.GetJsonObject(id);
		if (o == null) return;
		// The owned count is written into the record before it is added; items not owned are left
		// out by the check above.
		o["count"] = n;
		ja.Add(o);
	}

	// ---------------------------------------------------------------
	// friends
	// ---------------------------------------------------------------

	public static JSONObject GetFriendWithCode(string code)
	{
		foreach (JSONValue v in m_friends) {
			if (v.Type == JSONValueType.Object && JsonUtil.GetStringForce(v.Obj, "user_code", string.Empty) == code) {
				return v.Obj;
			}
		}
		return null;
	}

	// A random friend whose user code is not excluded.
	public static JSONObject GetFriend(HashSet<string> exclude)
	{
		List<JSONObject> list = new List<JSONObject>();
		foreach (JSONValue v in m_friends) {
			if (v.Type != JSONValueType.Object) continue;
			if (exclude != null && exclude.Contains(JsonUtil.GetStringForce(v.Obj, "user_code", string.Empty))) continue;
			list.Add(v.Obj);
		}
		// Null when every friend is excluded or none is held. Random.Range's int form excludes its
		// upper bound, so each index from 0 to Count-1 can be picked.
		if (list.Count == 0) return null;
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	// True when a "good" has already been sent to that friend today.
	public static bool IsSendGoodYet(string code)
	{
		JSONObject jo = GetFriendWithCode(code);
		if (jo == null) return false;
		double ms = jo.GetNumber("sendlike_date");
		if (ms <= 0) return false;
		// sendlike_date is unix milliseconds and is compared as a local calendar date, so "today"
		// turns over at local midnight. A zero or missing date counts as not sent.
		return CnvUnixTimeMillis(ms).ToLocalTime().Date == GetDateTimeNow().Date;
	}

	// ---------------------------------------------------------------
	// charas and personas
	// ---------------------------------------------------------------

	public static bool CheckCID(string cid)
	{
		// Checks only the player chara table, unlike GetMstChara, which also accepts enemy ids.
		return mst_chara_array != null && cid != null && mst_chara_array.ContainsKey(cid);
	}

	public static MstChara GetMstChara(string cid)
	{
		if (cid == null) return null;
		MstChara mc = mst_chara_array != null ? mst_chara_array.GetMaster(cid) : null;
		// Enemy ids fall through to the enemy table, so callers get one record type for both.
		if (mc == null && mst_enemy_array != null) mc = mst_enemy_array.GetMaster(cid);
		return mc;
	}

	public static string GetName(string cid)
	{
		MstChara mc = GetMstChara(cid);
		return mc != null && !string.IsNullOrEmpty(mc.name) ? mc.name : cid;
	}

	public static string GetShortName(string cid)
	{
		MstChara mc = GetMstChara(cid);
		if (mc == null) return cid;
		return !string.IsNullOrEmpty(mc.shortName) ? mc.shortName : mc.name;
	}

	// A chara with an apply date is valid from that date on.
	public static bool IsCharaValid(string cid)
	{
		return IsCharaValid(cid, GetDateTimeUtcNow());
	}

	public static bool IsCharaValid(string cid, DateTime at)
	{
		MstChara mc = GetMstChara(cid);
		if (mc == null) return false;
		DateTime dt;
		// A missing or unparseable apply_date leaves the chara valid; an unknown chara is never
		// valid.
		if (CnvStrToUTC(mc.apply_date, out dt)) {
			return dt <= at.ToUniversalTime();
		}
		return true;
	}

	public static CharaInfo CulcCharaParam(string cid, int lv)
	{
		return CulcCharaParam(cid, lv, string.Empty);
	}

	public static CharaInfo CulcCharaParam(string cid, int lv, string growType)
	{
		MstChara mc = GetMstChara(cid);
		if (mc == null) return null;
		return CharaInfo.ApplyLevel(CharaInfo.ReadMaster(mc), lv, growType);
	}

	public static JSONObject GetPersonality(string pid)
	{
		if (pid == null || mst_persona_array == null) return null;
		// Enemies' personas are in their own table.
		return mst_persona_array.GetJsonObject(pid) ?? (mst_enemy_persona_array != null ? mst_enemy_persona_array.GetJsonObject(pid) : null);
	}

	private static MstPersona Persona(string pid)
	{
		return pid != null && mst_persona_array != null ? mst_persona_array.GetMaster(pid) : null;
	}

	// Card power: the persona's boost plus its growth per level above 1.
	public static int GetPersonaBoost(string pid, int lv)
	{
		MstPersona mp = Persona(pid);
		if (mp == null) return 0;
		// Example: boost 100, grow_boost 5, lv 10 gives 100 + 5 × 9 = 145. A level of 1 or below
		// gives the bare boost, and the sum is truncated to int.
		return (int)(mp.boost + mp.grow_boost * Math.Max(0, lv - 1));
	}

	public static int GetPersonaBoostHp(string pid, int lv)
	{
		// HP boost uses the same figure as card power.
		return GetPersonaBoost(pid, lv);
	}

	public static int GetPersonaBoostHpInExp(string pid, int exp)
	{
		return GetPersonaBoostHp(pid, GetPersonaLvInExp(exp, 1));
	}

	// Each limit break raises the max level by 10.
	public static int GetPersonaLimitbreakCount(int baseMaxLv, int maxLv)
	{
		// Integer division: base 50 and max 75 gives 2, and a max below the base gives 0.
		return Math.Max(0, (maxLv - baseMaxLv) / 10);
	}

	public static bool haveSpecialMagic(string pid)
	{
		MstPersona mp = Persona(pid);
		// A persona found in the player table decides alone, even with an empty special_id; only
		// ids missing there are checked among enemy personas.
		if (mp != null) return !string.IsNullOrEmpty(mp.special_id);
		MstEnemyPersona ep = pid != null && mst_enemy_persona_array != null ? mst_enemy_persona_array.GetMaster(pid) : null;
		return ep != null && !string.IsNullOrEmpty(ep.special_id);
	}

	// The metamorphosis a persona's special magic starts, or null.
	public static JSONObject GetMetamor(string pid)
	{
		string mid = MetamorId(pid);
		// MetamorId returns an id only when mst_metamor_array is held and contains it, so this
		// lookup has its table.
		return mid != null ? mst_metamor_array.GetJsonObject(mid) : null;
	}

	private static string MetamorId(string pid)
	{
		if (mst_magic_array == null || mst_metamor_array == null) return null;
		string special = null;
		MstPersona mp = Persona(pid);
		if (mp != null) {
			special = mp.special_id;
		} else if (pid != null && mst_enemy_persona_array != null) {
			MstEnemyPersona ep = mst_enemy_persona_array.GetMaster(pid);
			if (ep != null) special = ep.special_id;
		}
		if (string.IsNullOrEmpty(special)) return null;
		MstMagic mm = mst_magic_array.GetMaster(special);
		// Null at any failed step: no special magic, magic not found, no metamorphosis id, or that
		// id missing from the metamorphosis table.
		if (mm == null || string.IsNullOrEmpty(mm.mst_metamor_id) || !mst_metamor_array.ContainsKey(mm.mst_metamor_id)) return null;
		return mm.mst_metamor_id;
	}

	public static MstCostume GetMetamorCostumeSetFromPersonalID(string pid)
	{
		string mid = MetamorId(pid);
		if (mid == null) return null;
		// The costume of the persona that the metamorphosis turns into, not of pid.
		return GetCostumeSetFromPersonalID(mst_metamor_array.GetMaster(mid).mst_persona_id);
	}

	public static MstCostume GetCostumeSetFromPersonalID(string pid)
	{
		if (mst_costume_array == null || pid == null) return null;
		string cos = null;
		MstPersona mp = Persona(pid);
		if (mp != null) {
			cos = mp.mst_costume_id;
		} else if (mst_enemy_persona_array != null) {
			MstEnemyPersona ep = mst_enemy_persona_array.GetMaster(pid);
			if (ep != null) cos = ep.mst_costume_id;
		}
		// Null when the persona has no costume id, the id is absent from the costume table, or pid
		// is in neither persona table.
		return cos != null ? mst_costume_array.GetMaster(cos) : null;
	}

	// ---------------------------------------------------------------
	// model names (model id, animator, talk animator, blend shape, modulate colour)
	// ---------------------------------------------------------------

	private static void CostumeNames(MstCostume mc, string cid, out string modelId, out string animatorCtrl, out string talkAnimatorCtrl, out string blendShape, out string modulateCol)
	{
		// Always left empty; no costume field feeds it.
		modulateCol = string.Empty;
		if (mc == null) {
			// Without a costume, the chara id stands as the model id and the other names are
			// empty.
			modelId = cid;
			animatorCtrl = string.Empty;
			talkAnimatorCtrl = string.Empty;
			blendShape = string.Empty;
			return;
		}
		modelId = mc.model_id;
		animatorCtrl = mc.anime_ctrl.ToString();
		talkAnimatorCtrl = mc.anime_talk_ctrl;
		blendShape = mc.anime_shape_ctrl;
	}

	// The chara's own costume: the one of its default persona, else its first costume.
	private static MstCostume DefaultCostume(string cid)
	{
		if (mst_costume_array == null) return null;
		MstChara ch = GetMstChara(cid);
		if (ch != null) {
			MstCostume mc = GetCostumeSetFromPersonalID(ch.mst_persona_id);
			if (mc != null) return mc;
		}
		if (mst_costume_array.masterJson != null) {
			foreach (MstCostume mc in mst_costume_array.masterJson) {
				// First costume of the chara in table order.
				if (mc.mst_chara_id == cid) return mc;
			}
		}
		return null;
	}

	public static void GetDefaultModelName(string cid, out string modelId, out string animatorCtrl, out string talkAnimatorCtrl, out string blendShape, out string modulateCol)
	{
		CostumeNames(DefaultCostume(cid), cid, out modelId, out animatorCtrl, out talkAnimatorCtrl, out blendShape, out modulateCol);
	}

	public static void GetCosModelName(string cid, string cosType, out string modelId, out string animatorCtrl, out string talkAnimatorCtrl, out string blendShape, out string modulateCol)
	{
		MstCostume found = null;
		if (mst_costume_array != null && mst_costume_array.masterJson != null) {
			foreach (MstCostume mc in mst_costume_array.masterJson) {
				// The first costume matching both chara and cos_type; with none, the chara's
				// default costume is used.
				if (mc.mst_chara_id == cid && mc.cos_type == cosType) {
					found = mc;
					break;
				}
			}
		}
		CostumeNames(found ?? DefaultCostume(cid), cid, out modelId, out animatorCtrl, out talkAnimatorCtrl, out blendShape, out modulateCol);
	}

	public static void GetModelNameFromPersonalID(string pid, out string modelId, out string animatorCtrl, out string talkAnimatorCtrl, out string blendShape, out string modulateCol)
	{
		MstPersona mp = Persona(pid);
		MstCostume mc = GetCostumeSetFromPersonalID(pid);
		// An id missing from the player persona table is taken as the chara id for the default
		// costume.
		string cid = mp != null ? mp.mst_chara_id : pid;
		CostumeNames(mc ?? DefaultCostume(cid), cid, out modelId, out animatorCtrl, out talkAnimatorCtrl, out blendShape, out modulateCol);
	}

	// The costume the chara wears in the player's deck, else its own.
	public static void GetModelName(string cid, out string modelId, out string animatorCtrl, out string talkAnimatorCtrl, out string blendShape, out string modulateCol)
	{
		JSONObject deck = player.GetObject("deck");
		JSONArray ja;
		if (deck != null && deck.TryGetArray("charas", out ja)) {
			foreach (JSONValue v in ja) {
				// The first deck entry for the chara decides, and only if its costume persona has
				// a costume record; otherwise the chara's own costume is used.
				if (v.Obj.GetString("mst_chara_id") == cid) {
					string pid = BoosterDeck.GetCostumePersonaIDFromCharaData(v.Obj);
					if (GetCostumeSetFromPersonalID(pid) != null) {
						GetModelNameFromPersonalID(pid, out modelId, out animatorCtrl, out talkAnimatorCtrl, out blendShape, out modulateCol);
						return;
					}
				}
			}
		}
		GetDefaultModelName(cid, out modelId, out animatorCtrl, out talkAnimatorCtrl, out blendShape, out modulateCol);
	}

	// ---------------------------------------------------------------
	// levels
	// ---------------------------------------------------------------

	public static int GetCharaLvInExp(int exp, int defaultLv)
	{
		// defaultLv is returned as is while the level table has not arrived.
		return mst_lvup_chara_array != null ? mst_lvup_chara_array.GetLvInExp(exp, defaultLv) : defaultLv;
	}

	public static int GetPersonaLvInExp(int exp, int defaultLv)
	{
		return mst_lvup_persona_array != null ? mst_lvup_persona_array.GetLvInExp(exp, defaultLv) : defaultLv;
	}

	public static int GetPersonaSkillLvInExp(int exp, int defaultLv)
	{
		return mst_lvup_persona_skill_array != null ? mst_lvup_persona_skill_array.GetLvInExp(exp, defaultLv) : defaultLv;
	}

	public static int GetPersonaSpeedLvInExp(int exp, int defaultLv)
	{
		return mst_lvup_persona_spd_array != null ? mst_lvup_persona_spd_array.GetLvInExp(exp, defaultLv) : defaultLv;
	}

	public static double CulcFillAmountChar(ref int lv, double exp)
	{
		double rest;
		return CulcFillAmountChar(ref lv, exp, out rest);
	}

	public static double CulcFillAmountChar(ref int lv, double exp, out double rest)
	{
		rest = 0.0;
		// With no table, rest is 0 and the fill amount is 0.
		return mst_lvup_chara_array != null ? mst_lvup_chara_array.CulcFillAmount(ref lv, exp, out rest) : 0.0;
	}

	public static double CulcFillAmountPlayer(ref int lv, double exp)
	{
		double rest;
		return CulcFillAmountPlayer(ref lv, exp, out rest);
	}

	public static double CulcFillAmountPlayer(ref int lv, double exp, out double rest)
	{
		rest = 0.0;
		return mst_lvup_player_array != null ? mst_lvup_player_array.CulcFillAmount(ref lv, exp, out rest) : 0.0;
	}

	// The player rank window: rank, experience and what the next rank needs.
	public void DispPlayerLvInfo()
	{
		int lv = (int)player.GetNumber("level");
		double exp = player.GetNumber("exp");
		double rest;
		// The table is given at least level 1; the window shows the raw level, and lv2 is not read
		// after the call.
		int lv2 = Math.Max(1, lv);
		CulcFillAmountPlayer(ref lv2, exp, out rest);
		string msg = string.Format("プレイヤーランク {0}\n経験値 {1}\n次のランクまで {2}", lv, (int)exp, (int)rest);
		MsgDlg.Open(MsgDlgCore.WindowSize.S, msg, "OK", (int ret) => {
			MsgDlg.Close();
		});
	}

	// Drops a label's font glyph cache so its text is laid out again.
	public static void ClearCharacterInfoOfUILabel(UILabel label)
	{
		if (label == null) return;
		if (label.trueTypeFont != null) {
			label.trueTypeFont.characterInfo = null;
		}
		label.MarkAsChanged();
	}
}
