/*
 * Keeps the player's cards and per-deck chara entries built from the deckload body, lets the card
 * screens mark picks and sum their master-data values, and saves the decks and card locks back
 * through EndPoints.decksave. _init_personas must run before _init_charas, because MakeMember
 * finds each entry's card index by searching m_MemberCardList. _reinit_persona and TakeAnswer
 * write their changes back into jsontext, so a later _init_* call sees them. Textures are loaded
 * from asset bundles into three dictionaries with a per-key count of requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// The player's cards and decks as the card and deck screens edit them. jsontext holds the last
/// deckload body; _init_personas turns its "personas" into m_MemberCardList and _init_charas its
/// "charas" and "decks" into m_TeamMembers: one entry per chara and deck, SelectNo being the slot
/// (0..3, -1 none) in that deck and defID the card the chara carries in every deck.
/// Decks in the body are 1-based ("deck_num", chara "position"); DeckNo here is 0-based.
/// </summary>
public class TeamInfo : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later instance destroys its own game object, so only one stays
	/// alive.
	/// </summary>
	public static TeamInfo s_inst = null;

	public static string jsontext = null;
	public static string missionjsontext = null;
	public static string s_supportjsontext = null;
	public static int s_selectSupport = 0;
	public static int s_selectSupportRankPoint = 0;

	public class MemberCards
	{
		public string ID;				// card instance id (persona_id)
		public int No;					// index in m_MemberCardList
		public string name;				// mst_persona_id
		public string charaname;		// mst_chara_id of the persona
		public PersonalityInfo m_pi;
		public int Level;
		public int MaxLevel;
		public int Exp;
		public int Speed;
		public int SpedExp;
		public int Skil;
		public int SkilExp;
		public int Power;
		public int Point;
		public int TokuseiLevel;
		public int PowerUpIndex;		// -1 free, >0 picked in order, <=-3 gone
		public bool isLock;
		/// <summary>
		/// isLockOrg is the lock as last saved; LockUploadCor sends locks only when some card's
		/// isLock differs from it.
		/// </summary>
		public bool isLockOrg;
		public bool isRenew;
		public DateTime create_date;
	}

	public class MemberCardsIndex
	{
		public string ID;				// card instance id, null when none
		public int index = -1;			// index in m_MemberCardList
	}

	public class TeamMembers
	{
		public string ID;				// mst_chara_id
		public int DeckIndex;			// the deck this entry belongs to
		public int DeckNo;				// that deck while placed, -2 when not
		public int SelectNo;			// slot in the deck, -1 when not placed
		/// <summary>
		/// MakeMember always adds exactly one entry, and the code reads only MemberCards[0].
		/// </summary>
		public List<MemberCardsIndex> MemberCards = new List<MemberCardsIndex>();
		public string defID;			// the chara's own card
		/// <summary>
		/// Index of defID in m_MemberCardList, or -1 when the chara's card is not in the list.
		/// </summary>
		public int defIndex = -1;
		public int Level;
		public int Dere;
		public int DereMax;
	}

	public class TextureWithReferenceCount
	{
		public Texture m_Texture;
		public int m_count;
	}

	public class chararootInfo
	{
		public int pID = -1;			// user id of another player, -1 for own
		public string pname;			// mst_chara_id
		public string cname;			// mst_persona_id
		public string cID;
		public string nickname;
		public int plv;
		public int clv;
		public int cexp;
		public int pexp;
		public int speed;
		public int skill;
		public int power;
		public int tlv;
		public int rankpoint;
		public bool friend;
	}

	// An auto-set candidate: the m_TeamMembers entry and its best card.
	public class TopMember
	{
		public int index;
		public int cindex;
	}

	public List<MemberCards> m_MemberCardList = new List<MemberCards>();
	public List<TeamMembers> m_TeamMembers = new List<TeamMembers>();
	/// <summary>
	/// Filled by SortTopMembers; at most four entries, strongest first.
	/// </summary>
	public List<TopMember> membersList = new List<TopMember>();
	public Dictionary<string, TextureWithReferenceCount> m_MemberCardTexturesB = new Dictionary<string, TextureWithReferenceCount>();
	public Dictionary<string, TextureWithReferenceCount> m_MemberCardTexturesF = new Dictionary<string, TextureWithReferenceCount>();
	public Dictionary<string, TextureWithReferenceCount> m_TeamMemberTextures = new Dictionary<string, TextureWithReferenceCount>();
	public chararootInfo m_chararootInfo = new chararootInfo();
	/// <summary>
	/// -1 until _init_charas picks a deck; kept across reloads while it stays in range.
	/// </summary>
	public int DeckNo = -1;
	public int DeckCount = 1;

	/// <summary>
	/// Cards held per mst_persona_id, e.g. three copies of one persona count 3.
	/// </summary>
	private Dictionary<string, int> m_cardCounter = new Dictionary<string, int>();

	void Awake()
	{
		if (s_inst != null && s_inst != this) {
			Destroy(gameObject);
			return;
		}
		s_inst = this;
		// DontDestroyOnLoad acts only on root objects, so a nested instance lives and dies with
		// its parent.
		if (transform.parent == null) {
			DontDestroyOnLoad(gameObject);
		}
	}

	void OnDestroy()
	{
		// Only the live instance clears s_inst, so destroying a duplicate leaves it set.
		if (s_inst == this) {
			s_inst = null;
		}
	}

	/// <summary>
	/// Clears the lists and counters but leaves jsontext and the texture dictionaries alone.
	/// </summary>
	public void TeamInfoInit()
	{
		m_MemberCardList.Clear();
		m_TeamMembers.Clear();
		membersList.Clear();
		m_cardCounter.Clear();
	}

	public void TeamInfoDelete()
	{
		TeamInfoInit();
		_DeleteAllCardTextureWithReferenceCount();
		_DeleteAllMemberTextureWithReferenceCount();
	}

	// ---------------------------------------------------------------
	// cards
	// ---------------------------------------------------------------

	public IEnumerator _init_personas()
	{
		// The counter is cleared with the list so the counts always match the rebuilt list.
		m_MemberCardList.Clear();
		m_cardCounter.Clear();
		JSONObject jo = string.IsNullOrEmpty(jsontext) ? null : JSONObject.Parse(jsontext);
		JSONArray ja = jo != null ? jo.GetArray("personas") : null;
		if (ja != null) {
			foreach (JSONValue v in ja) {
				// No is the card's position in the list, which GetCardItem(int) and CardIndex rely
				// on.
				MemberCards mc = MakeCard(v.Obj, m_MemberCardList.Count);
				m_MemberCardList.Add(mc);
				CountUp(mc.name, 1);
			}
		}
		// Yields one frame so callers can wait on it with yield return; an empty jsontext leaves
		// an empty list.
		yield return null;
	}

	// Reads the card with instance id cardId again from a body holding "personas" (after a
	// power-up or trait change); pointName (the power-up's point card, by its master name) is read again too.
	public IEnumerator _reinit_persona(JSONObject jo, string cardId)
	{
		return _reinit_persona(jo, cardId, null);
	}

	public IEnumerator _reinit_persona(JSONObject jo, string cardId, string pointName)
	{
		JSONArray ja = jo != null ? jo.GetArray("personas") : null;
		if (ja != null) {
			for (int i = 0; i < m_MemberCardList.Count; i++) {
				string id = m_MemberCardList[i].ID;
				// A card is read again when its ID is cardId or, when pointName is given, when its
				// master name is pointName, so every copy of the point card is refreshed.
				if (id != cardId && (string.IsNullOrEmpty(pointName) || m_MemberCardList[i].name != pointName)) continue;
				foreach (JSONValue v in ja) {
					if (v.Obj.GetString("persona_id") == id) {
						MemberCards mc = MakeCard(v.Obj, i);
						// MakeCard resets PowerUpIndex to -1, so the pick state is carried over,
						// and isRenew marks the card for the screens.
						mc.PowerUpIndex = m_MemberCardList[i].PowerUpIndex;
						mc.isRenew = true;
						// The count moves from the old persona to the new one; when the persona is
						// unchanged the two calls cancel out.
						CountUp(m_MemberCardList[i].name, -1);
						CountUp(mc.name, 1);
						m_MemberCardList[i] = mc;
						UpdateCardInJson(v.Obj, id);
						break;
					}
				}
			}
		}
		yield return null;
	}

	// Keeps jsontext in step with a card read again.
	private void UpdateCardInJson(JSONObject card, string oldId)
	{
		// Rebuilds the "personas" array, putting the new card in place of the entry whose
		// persona_id is oldId and keeping every other entry.
		if (string.IsNullOrEmpty(jsontext)) return;
		JSONObject jo = JSONObject.Parse(jsontext);
		JSONArray ja = jo.GetArray("personas");
		if (ja == null) return;
		JSONArray na = new JSONArray();
		foreach (JSONValue v in ja) {
			na.Add(v.Obj.GetString("persona_id") == oldId ? new JSONValue(new JSONObject(card)) : v);
		}
		jo["personas"] = na;
		jsontext = jo.ToString();
	}

	private MemberCards MakeCard(JSONObject card, int no)
	{
		MemberCards m = new MemberCards();
		m.ID = JsonUtil.GetString(card, "persona_id", string.Empty);
		m.No = no;
		m.name = JsonUtil.GetString(card, "mst_persona_id", string.Empty);
		m.m_pi = PersonalityInfo.Find(m.name);
		m.charaname = m.m_pi != null ? m.m_pi.m_cid : string.Empty;
		DateTime date;
		// create_date is read as UTC and kept as local time; when it cannot be parsed the card
		// gets the current time.
		m.create_date = ParamWatcher.CnvStrToUTC(JsonUtil.GetString(card, "create_date", string.Empty), out date) ? date.ToLocalTime() : DateTime.Now;
		m.Exp = JsonUtil.GetInt(card, "persona_exp", 0);
		m.SpedExp = JsonUtil.GetInt(card, "persona_spd_exp", 0);
		m.SkilExp = JsonUtil.GetInt(card, "persona_skill_exp", 0);
		m.MaxLevel = JsonUtil.GetInt(card, "persona_max_level", 0);
		// Level, Speed and Skil are derived from their experience values, and Power from the
		// persona and that level.
		m.Level = ParamWatcher.GetPersonaLvInExp(m.Exp, 1);
		m.Speed = ParamWatcher.GetPersonaSpeedLvInExp(m.SpedExp, 1);
		m.Skil = ParamWatcher.GetPersonaSkillLvInExp(m.SkilExp, 1);
		m.Power = (int)GetCardPower(m.name, m.Level);
		// Point is -1 when the body has no "point".
		m.Point = JsonUtil.GetInt(card, "point", -1);
		m.TokuseiLevel = JsonUtil.GetInt(card, "tokusei_lv", 0);
		m.PowerUpIndex = -1;
		// Both start equal, so a freshly read card never counts as a pending lock change.
		m.isLock = m.isLockOrg = JsonUtil.GetBoolean(card, "locked", false);
		m.isRenew = false;
		return m;
	}

	public static int GetCardPower(string personaId, int level)
	{
		return ParamWatcher.GetPersonaBoost(personaId, level);
	}

	// Row objects are named after the card id or its list index.
	public MemberCards GetCardItem(string name)
	{
		foreach (MemberCards mc in m_MemberCardList) {
			if (mc.ID == name) return mc;
		}
		int i;
		return int.TryParse(name, out i) ? GetCardItem(i) : null;
	}

	public MemberCards GetCardItem(int index)
	{
		// An index outside the list gives null.
		return index >= 0 && index < m_MemberCardList.Count ? m_MemberCardList[index] : null;
	}

	// How many cards of the same persona the player holds.
	public int getCardCounter(MemberCards mc)
	{
		int n;
		// A null card or a persona never counted gives 0.
		return mc != null && m_cardCounter.TryGetValue(mc.name, out n) ? n : 0;
	}

	public void cardCounterDown(MemberCards mc)
	{
		if (mc != null) CountUp(mc.name, -1);
	}

	private void CountUp(string name, int d)
	{
		int n;
		// TryGetValue leaves n at 0 for a new name, so the first CountUp(name, 1) stores 1.
		m_cardCounter.TryGetValue(name, out n);
		m_cardCounter[name] = n + d;
	}

	public void ClearNormalSelect()
	{
		foreach (MemberCards mc in m_MemberCardList) {
			// Only values of 0 and above are reset; -1 and below are kept, so cards marked gone
			// stay gone.
			if (mc.PowerUpIndex > -1) mc.PowerUpIndex = -1;
		}
	}

	private IEnumerable<MemberCards> Picked()
	{
		foreach (MemberCards mc in m_MemberCardList) {
			// Only PowerUpIndex above 0 counts as picked; 0 does not.
			if (mc.PowerUpIndex > 0) yield return mc;
		}
	}

	private static MstPersona Persona(string id)
	{
		// Null while the persona master is not loaded; the sums below then add nothing for that
		// card.
		return ParamWatcher.mst_persona_array != null ? ParamWatcher.mst_persona_array.GetMaster(id) : null;
	}

	public int GetPriceSell()
	{
		// Each sum is 0 with no picks; picked cards without a master entry add nothing.
		int n = 0;
		foreach (MemberCards mc in Picked()) {
			MstPersona mp = Persona(mc.name);
			if (mp != null) n += (int)mp.price;
		}
		return n;
	}

	public int GetPriceExchage()
	{
		int n = 0;
		foreach (MemberCards mc in Picked()) {
			MstPersona mp = Persona(mc.name);
			if (mp != null) n += (int)mp.exchange_point;
		}
		return n;
	}

	public int GetPriceCompoiste()
	{
		int n = 0;
		foreach (MemberCards mc in Picked()) {
			MstPersona mp = Persona(mc.name);
			if (mp != null) n += (int)mp.composite_price;
		}
		return n;
	}

	// Experience the picked material cards give; the result is how many of them are copies of the
	// base card, each raising its level cap (at most the persona's limit break count).
	public int GetExpCompoiste(MemberCards baseCard, ref int addExp, ref int addSpd, ref int addSkl)
	{
		int same = 0;
		foreach (MemberCards mc in Picked()) {
			// The base card adds nothing even when it is picked itself.
			if (mc == baseCard) continue;
			MstPersona mp = Persona(mc.name);
			if (mp == null) continue;
			// The values are added to what the caller passes in, not reset first.
			addExp += (int)mp.get_card_exp;
			addSpd += (int)mp.get_spd_exp;
			addSkl += (int)mp.get_skill_exp;
			if (mc.name == baseCard.name) same++;
		}
		MstPersona bp = Persona(baseCard.name);
		int max = bp != null ? (int)bp.limitbreak_num : 0;
		// Example: three picked copies of the base persona with limitbreak_num 2 give 2; no master
		// entry for the base gives 0.
		return Math.Min(same, max);
	}

	// Points the picked point cards of the given kind give.
	public int GetPointCompoiste(PersonalityInfo.PersonaType type)
	{
		int n = 0;
		foreach (MemberCards mc in Picked()) {
			MstPersona mp = Persona(mc.name);
			if (mp == null) continue;
			// Any other persona type adds nothing to the total.
			switch (type) {
			case PersonalityInfo.PersonaType.Expup:		n += (int)mp.get_card_exp; break;
			case PersonalityInfo.PersonaType.Speedup:	n += (int)mp.get_spd_exp; break;
			case PersonalityInfo.PersonaType.Skilup:	n += (int)mp.get_skill_exp; break;
			}
		}
		return n;
	}

	// Trait items the picked cards turn into, by item rank (3 SR, 2 R, 1 N): the "sel" item set of
	// each card's trait growth at the card's trait level.
	public void GetRelicExchage(Dictionary<string, List<string>> tokuseiGrow, Dictionary<string, List<string>> itemSets, out int sr, out int r, out int n)
	{
		sr = r = n = 0;
		// When a dictionary or the trait master is missing, all three counts stay 0.
		if (tokuseiGrow == null || itemSets == null || ParamWatcher.mst_tokusei_array == null) return;
		foreach (MemberCards mc in Picked()) {
			MstPersona mp = Persona(mc.name);
			if (mp == null || string.IsNullOrEmpty(mp.mst_tokusei_id)) continue;
			MstTokusei t = ParamWatcher.mst_tokusei_array.GetMaster(mp.mst_tokusei_id);
			List<string> grows;
			// tokuseiGrow maps a trait growth id to its growth master ids, and itemSets maps an
			// item set id to its set master ids.
			if (t == null || t.tokusei_grow_id == null || !tokuseiGrow.TryGetValue(t.tokusei_grow_id, out grows)) continue;
			foreach (string gid in grows) {
				MstTokuseiGrow g = ParamWatcher.mst_tokusei_grow_array.GetMaster(gid);
				List<string> sets;
				// Only the growth entry whose level equals the card's TokuseiLevel is used.
				if (g == null || g.level != mc.TokuseiLevel || g.sel_item_set_id == null || !itemSets.TryGetValue(g.sel_item_set_id, out sets)) continue;
				foreach (string sid in sets) {
					MstItemSet mis = ParamWatcher.mst_item_set_array.GetMaster(sid);
					MstItem mi = mis != null ? ParamWatcher.mst_item_array.GetMaster(mis.mst_item_id) : null;
					if (mi == null) continue;
					// item_count is added by the item's tokusei_rank; any other rank is left out.
					switch (mi.tokusei_rank) {
					case 1: n += mis.item_count; break;
					case 2: r += mis.item_count; break;
					case 3: sr += mis.item_count; break;
					}
				}
			}
		}
	}

	// ---------------------------------------------------------------
	// charas and decks
	// ---------------------------------------------------------------

	public IEnumerator _init_charas()
	{
		m_TeamMembers.Clear();
		membersList.Clear();
		JSONObject jo = string.IsNullOrEmpty(jsontext) ? null : JSONObject.Parse(jsontext);
		JSONArray charas = jo != null ? jo.GetArray("charas") : null;
		JSONArray decks = jo != null ? jo.GetArray("decks") : null;
		// DeckCount is at least 1, even when the body has no decks.
		DeckCount = decks != null && decks.Length > 0 ? decks.Length : 1;
		// DeckNo is kept while valid; otherwise the 1-based "deck_num" of "deck" is made 0-based
		// and clamped, e.g. deck_num 3 with two decks gives 1, and no "deck" gives 0.
		if (DeckNo < 0 || DeckNo >= DeckCount) {
			JSONObject deck = jo != null ? jo.GetObject("deck") : null;
			DeckNo = deck != null ? Math.Max(0, Math.Min(DeckCount - 1, (int)deck.GetNumber("deck_num") - 1)) : 0;
		}
		if (charas != null) {
			// Every chara gets one entry per deck, deck by deck: ten charas and three decks give
			// 30 entries, chara c of deck d at d * 10 + c.
			for (int d = 0; d < DeckCount; d++) {
				// A missing deck gives null here, so all its entries stay unplaced.
				JSONArray dc = decks != null && d < decks.Length ? decks[d].Obj.GetArray("charas") : null;
				foreach (JSONValue v in charas) {
					m_TeamMembers.Add(MakeMember(v.Obj, d, dc));
				}
			}
		}
		yield return null;
	}

	private TeamMembers MakeMember(JSONObject c, int deck, JSONArray deckCharas)
	{
		TeamMembers tm = new TeamMembers();
		tm.ID = c.GetString("mst_chara_id");
		tm.DeckIndex = deck;
		double lv;
		// "level" is used when present; otherwise the level is derived from "chara_exp".
		tm.Level = c.TryGetNumber("level", out lv) ? (int)lv : ParamWatcher.GetCharaLvInExp(JsonUtil.GetInt(c, "chara_exp", 0), 1);
		tm.Dere = JsonUtil.GetInt(c, "dp", 0);
		// DereMax is 100 when the body has no "max_dp".
		tm.DereMax = JsonUtil.GetInt(c, "max_dp", 100);
		tm.defID = JsonUtil.GetString(c, "persona_id", null);
		tm.defIndex = CardIndex(tm.defID);
		MemberCardsIndex mci = new MemberCardsIndex();
		tm.SelectNo = -1;
		tm.DeckNo = -2;
		if (deckCharas != null) {
			foreach (JSONValue v in deckCharas) {
				// Other charas and support entries (is_support not 0) are skipped, as are
				// positions below 1.
				if (v.Obj.GetString("mst_chara_id") != tm.ID || JsonUtil.GetInt(v.Obj, "is_support", 0) != 0) continue;
				int pos = JsonUtil.GetInt(v.Obj, "position", -1);
				if (pos < 1) continue;
				// Positions are 1-based: position 1 becomes slot 0.
				tm.SelectNo = pos - 1;
				tm.DeckNo = deck;
				// A deck entry without "persona_id" falls back to the chara's own card.
				mci.ID = JsonUtil.GetString(v.Obj, "persona_id", tm.defID);
				mci.index = CardIndex(mci.ID);
				break;
			}
		}
		// An unplaced entry still gets an index with ID null and index -1.
		tm.MemberCards.Add(mci);
		return tm;
	}

	private int CardIndex(string id)
	{
		// Linear search by instance id; null or an unknown id gives -1.
		if (id == null) return -1;
		for (int i = 0; i < m_MemberCardList.Count; i++) {
			if (m_MemberCardList[i].ID == id) return i;
		}
		return -1;
	}

	// Entries whose card (placed or own) is the given card.
	public List<TeamMembers> GetTeamMembersItemByCardInstanceId(string cardId)
	{
		List<TeamMembers> list = new List<TeamMembers>();
		foreach (TeamMembers tm in m_TeamMembers) {
			// Matches entries in every deck, so one card can return several entries.
			if (tm.MemberCards[0].ID == cardId || tm.defID == cardId) list.Add(tm);
		}
		return list;
	}

	// For each chara, the (1-based) numbers of the decks it is placed in, e.g. "1,3".
	public Dictionary<string, string> GetMembersSelectedDeckText()
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		foreach (TeamMembers tm in m_TeamMembers) {
			// Only placed entries are listed.
			if (tm.SelectNo < 0 || tm.DeckNo < 0) continue;
			string s;
			string no = (tm.DeckIndex + 1).ToString();
			// m_TeamMembers is ordered deck by deck, so the numbers come out ascending, e.g.
			// "1,3".
			dic[tm.ID] = dic.TryGetValue(tm.ID, out s) ? s + "," + no : no;
		}
		return dic;
	}

	// The four strongest charas for the shown deck, each with its own card (or its strongest).
	public void SortTopMembers()
	{
		membersList.Clear();
		for (int i = 0; i < m_TeamMembers.Count; i++) {
			TeamMembers tm = m_TeamMembers[i];
			// Only entries of the shown deck take part.
			if (tm.DeckIndex != DeckNo) continue;
			int ci = tm.defIndex;
			// Only when the chara's own card is not in the list is its strongest card searched
			// for, skipping cards marked gone (PowerUpIndex -3 or below); on equal Power the
			// earlier card stays.
			if (ci < 0) {
				for (int j = 0; j < m_MemberCardList.Count; j++) {
					MemberCards mc = m_MemberCardList[j];
					if (mc.charaname == tm.ID && mc.PowerUpIndex > -3 && (ci < 0 || mc.Power > m_MemberCardList[ci].Power)) ci = j;
				}
			}
			// Charas with no usable card are left out.
			if (ci < 0) continue;
			TopMember t = new TopMember();
			t.index = i;
			t.cindex = ci;
			membersList.Add(t);
		}
		// Sorted by card Power, highest first.
		membersList.Sort((a, b) => m_MemberCardList[b.cindex].Power - m_MemberCardList[a.cindex].Power);
		if (membersList.Count > 4) {
			membersList.RemoveRange(4, membersList.Count - 4);
		}
	}

	// ---------------------------------------------------------------
	// saving
	// ---------------------------------------------------------------

	// Saves every deck as the entries now place it, then calls act.
	public void TeamInfoUpload(Action act)
	{
		// Runs on this object, so the upload stops if it is disabled or destroyed.
		StartCoroutine(UploadCor(act));
	}

	private IEnumerator UploadCor(Action act)
	{
		// The decks are parsed once here, so tactics and tokusei come from jsontext as it was when
		// the upload began.
		JSONObject jo = string.IsNullOrEmpty(jsontext) ? null : JSONObject.Parse(jsontext);
		JSONArray decks = jo != null ? jo.GetArray("decks") : null;
		// One decksave per deck, in order, each waiting for the one before.
		for (int d = 0; d < DeckCount; d++) {
			EndPoints.decksave_arg arg = new EndPoints.decksave_arg();
			arg.deck_no = d + 1;
			// Only the current deck is sent as selected; a DeckNo of -1 counts as deck 0.
			arg.is_selected = d == Math.Max(0, DeckNo);
			JSONObject deck = decks != null && d < decks.Length ? decks[d].Obj : null;
			arg.tactics = deck != null ? JsonUtil.GetStringForce(deck, "tactics", string.Empty) : string.Empty;
			arg.tokusei = deck != null ? JsonUtil.GetStringForce(deck, "tokusei", string.Empty) : string.Empty;
			List<TeamMembers> placed = new List<TeamMembers>();
			foreach (TeamMembers tm in m_TeamMembers) {
				if (tm.DeckIndex == d && tm.DeckNo >= 0 && tm.SelectNo >= 0) placed.Add(tm);
			}
			// Sorted by slot, so the entry in the first slot becomes the leader.
			placed.Sort((a, b) => a.SelectNo - b.SelectNo);
			List<EndPoints.decksave_arg.Member> members = new List<EndPoints.decksave_arg.Member>();
			foreach (TeamMembers tm in placed) {
				EndPoints.decksave_arg.Member m = new EndPoints.decksave_arg.Member();
				m.mst_chara_id = tm.ID;
				// The placed card, or the chara's own card when none is set.
				m.persona_id = tm.MemberCards[0].ID ?? tm.defID;
				m.boosters = BoosterDeck.GetDeckSaveArgs(tm.ID);
				members.Add(m);
			}
			arg.charas = members.ToArray();
			arg.leader = placed.Count > 0 ? placed[0].ID : string.Empty;
			int st = 0;
			string txt = null;
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.decksave(arg), (_st, _txt) => { st = _st; txt = _txt; }, true));
			// On an error the dialog is shown and the remaining decks are not sent; act is still
			// called.
			if (st != 0) {
				yield return StartCoroutine(ErrDlg.OpenSAErr(st));
				break;
			}
			// Each successful answer is merged before the next deck is sent.
			TakeAnswer(txt);
		}
		if (act != null) act();
	}

	// Sends the card locks when any changed (upload false: only calls act).
	public void TeamInfoLockUpload(bool upload, Action act)
	{
		StartCoroutine(LockUploadCor(upload, act));
	}

	private IEnumerator LockUploadCor(bool upload, Action act)
	{
		bool changed = false;
		List<string> locked = new List<string>();
		foreach (MemberCards mc in m_MemberCardList) {
			// changed is set by any card whose lock differs from the saved one, but every locked
			// card is sent, not only the changed ones.
			if (mc.isLock != mc.isLockOrg) changed = true;
			if (mc.isLock) locked.Add(mc.ID);
		}
		if (upload && changed) {
			EndPoints.decksave_arg arg = new EndPoints.decksave_arg();
			// Locks are saved with the current deck, 1-based.
			arg.deck_no = Math.Max(0, DeckNo) + 1;
			arg.is_selected = true;
			arg.lock_personas = locked.ToArray();
			int st = 0;
			string txt = null;
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.decksave(arg), (_st, _txt) => { st = _st; txt = _txt; }, true));
			if (st == 0) {
				foreach (MemberCards mc in m_MemberCardList) {
					// Saved locks become the new baseline; after a failure the old baseline stays,
					// so the next call sends the locks again.
					mc.isLockOrg = mc.isLock;
				}
				TakeAnswer(txt);
			} else {
				yield return StartCoroutine(ErrDlg.OpenSAErr(st));
			}
		}
		// act is called in every case, also when nothing was sent.
		if (act != null) act();
	}

	// The save answer carries the decks (and cards) as they now are.
	private void TakeAnswer(string txt)
	{
		// An empty answer changes nothing; otherwise ParamWatcher takes the whole answer first.
		JSONObject res = string.IsNullOrEmpty(txt) ? null : JSONObject.Parse(txt);
		if (res == null) return;
		ParamWatcher.SetData(res);
		if (string.IsNullOrEmpty(jsontext)) return;
		JSONObject jo = JSONObject.Parse(jsontext);
		// Only these four keys are replaced in jsontext and others are kept; the lists are not
		// rebuilt here, so _init_* must run again to show the change.
		foreach (string key in new string[] { "deck", "decks", "charas", "personas" }) {
			JSONValue v;
			if (res.TryGetValue(key, out v) && v != null) jo[key] = v;
		}
		jsontext = jo.ToString();
	}

	// ---------------------------------------------------------------
	// textures
	// ---------------------------------------------------------------

	private IEnumerator LoadTexture(string bundle, string asset, Action<Texture> done)
	{
		AssetBundleContainer ac = null;
		bool end = false;
		// The Load callback sets end; the loop waits one frame at a time until it does.
		string id = AssetBundleMan.s_inst.Load(bundle, (AssetBundleContainer p) => { ac = p; end = true; });
		while (!end) {
			yield return null;
		}
		Texture tex = null;
		if (ac != null) {
			yield return ac.LoadAsset<Texture>(asset);
			tex = ac.AssetObj as Texture;
		}
		// The bundle is unloaded once the asset is read; done always runs, with null when the
		// bundle or asset did not load.
		AssetBundleMan.s_inst.Unload(id);
		done(tex);
	}

	private IEnumerator Hold(Dictionary<string, TextureWithReferenceCount> dic, string key, string bundle, string asset)
	{
		// An empty key loads nothing and counts nothing.
		if (string.IsNullOrEmpty(key)) yield break;
		TextureWithReferenceCount t;
		// The entry is stored before loading, so a second Hold for the same key while the first is
		// loading only counts up, and its m_Texture may still be null at that point.
		if (!dic.TryGetValue(key, out t)) {
			t = new TextureWithReferenceCount();
			dic[key] = t;
			yield return StartCoroutine(LoadTexture(bundle, asset, (Texture tex) => { t.m_Texture = tex; }));
		}
		t.m_count++;
	}

	// The card picture (B, by persona id) and its rarity frame (F, by frame name).
	public IEnumerator _SetCardTextureWithReferenceCount(string personaId, Card.ThumbTypeClass.ThumbType type)
	{
		Card.ThumbTypeClass tc = new Card.ThumbTypeClass();
		tc.m_thumbType = type;
		PersonalityInfo pi = PersonalityInfo.Find(personaId);
		// A persona without PersonalityInfo is passed int.MaxValue as its rarity.
		tc.MakeThumbTypeName(personaId, pi != null ? pi.m_rarity : (PersonalityInfo.Rarity)int.MaxValue);
		// Pictures are keyed by persona id and frames by frame name, so cards sharing a frame
		// share one entry.
		yield return StartCoroutine(Hold(m_MemberCardTexturesB, personaId, tc.m_cardBaseName, tc.m_cardBaseItemName));
		string frame = Card.ThumbTypeClass.MakeCardFrameTypeName(personaId);
		yield return StartCoroutine(Hold(m_MemberCardTexturesF, frame, frame, frame));
	}

	public void _DeleteAllCardTextureWithReferenceCount()
	{
		// The entries are dropped outright, whatever their counts.
		m_MemberCardTexturesB.Clear();
		m_MemberCardTexturesF.Clear();
	}

	private static string CharaIconName(string cid)
	{
		// Bundle and asset share this name, e.g. "abc" gives "abc_icon".
		return cid + "_icon";
	}

	public IEnumerator _SetCharaTextureWithReferenceCount(string cid)
	{
		yield return StartCoroutine(Hold(m_TeamMemberTextures, cid, CharaIconName(cid), CharaIconName(cid)));
	}

	public void _DeleteAllMemberTextureWithReferenceCount()
	{
		m_TeamMemberTextures.Clear();
	}

	public IEnumerator _SetCharaTexture(UITexture target, string cid)
	{
		Texture tex = null;
		// Loads without the dictionary; the target keeps its texture when it is null or nothing
		// loads.
		yield return StartCoroutine(LoadTexture(CharaIconName(cid), CharaIconName(cid), (Texture t) => { tex = t; }));
		if (target != null && tex != null) {
			target.mainTexture = tex;
		}
	}

	// Fills a support chara cell from m_chararootInfo.
	public IEnumerator _SetSupportChararoot(GameObject go)
	{
		chararoot cr = go != null ? go.GetComponent<chararoot>() : null;
		if (cr == null) yield break;
		chararootInfo info = m_chararootInfo;
		// A new info gets only these fields, so cr.m_pInfo does not share the object with
		// m_chararootInfo, and its other fields, such as pID, keep their defaults.
		cr.m_pInfo = new chararootInfo();
		cr.m_pInfo.pname = info.pname;
		cr.m_pInfo.cname = info.cname;
		cr.m_pInfo.nickname = info.nickname;
		cr.m_pInfo.plv = info.plv;
		cr.m_pInfo.clv = info.clv;
		cr.m_pInfo.speed = info.speed;
		cr.m_pInfo.rankpoint = info.rankpoint;
		if (cr.m_name != null) cr.m_name.text = info.nickname;
		if (cr.m_level != null) cr.m_level.text = string.Empty + info.plv;
		if (cr.m_cardBase != null) {
			// The card's power comes from its persona and level, as in MakeCard.
			yield return StartCoroutine(cr.m_cardBase.InitSync2(info.cname, info.speed, info.clv, (int)GetCardPower(info.cname, info.clv), -1, Card.ThumbTypeClass.ThumbType.MID));
			cr.m_cardBase.SetElementType(info.cname, true);
		}
		// The chara icon is loaded after the card is set up.
		yield return StartCoroutine(_SetCharaTexture(cr.icon, info.pname));
	}
}
