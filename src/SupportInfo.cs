/*
 * Holds one support player's profile, character and persona experience values and booster
 * personas, and converts them to and from Boomlagoon JSON objects. Find takes the "support" child
 * of a response and hands it to ReadJson, which fills every field with a default for any missing
 * key. ConvJson writes the same keys back, plus a "boosters" array.
 */
using System.Collections.Generic;

using Boomlagoon.JSON;

public class SupportInfo
{
	public int m_user_id;			// ユーザーID
	public string m_nickname;		// ニックネーム
	public int m_user_exp;			// ユーザー累計経験値
	public string m_last_login;		// 最終ログイン

	public string m_mst_chara_id;	// キャラID
	public int m_chara_exp;			// キャラ累計経験値

	public int m_persona_id;		// ペルソナＩＤ(nullはサポート扱い)
	public string m_mst_persona_id;	// ペルソナＩＤ(nullはサポート扱い)
	public int m_persona_exp;		// ペルソナ累計経験値
	public int m_persona_skill_exp;	// ペルソナスキル累計経験値
	public int m_persona_spd_exp;	// ペルソナスピード累計経験値

	public bool m_is_friend;		// フレンドサポートか
	/// <summary>
	/// Left at -1 by ReadJson when the key is absent; ConvJson writes it out even when it is -1.
	/// </summary>
	public int m_rank_point;

	/// <summary>
	/// -1 means the key was absent. ConvJson skips "send_request" when this is negative, so a
	/// missing key stays missing after a round trip: absent, read as -1, not written, read back as
	/// -1.
	/// </summary>
	public int m_send_request;		// 大を贈ったか否か

	/// <summary>
	/// Null rather than an empty array when no boosters were read, so callers need only a null
	/// check.
	/// </summary>
	public BoosterDeck.Persona[] m_boosters;

	/// <summary>
	/// False after construction; ReadJson sets it true only once every field has been filled.
	/// </summary>
	public bool m_initialized;

	public SupportInfo()
	{
		m_initialized = false;
	}

	~SupportInfo()
	{
		m_boosters = null;
	}

	public static SupportInfo Find(JSONObject jsonObj)
	{
		JSONValue obj = jsonObj["support"];
		// Any value under "support" that is not a JSON object gives null instead of a partly
		// filled instance.
		if (obj != null && obj.Type == JSONValueType.Object)
		{
			SupportInfo info = ReadJson( obj.Obj );
			return info;
		}
		return null;
	}

	//-------------------------------------------------------------
	// Jsonから復元
	public static SupportInfo ReadJson(JSONObject jsonObj)
	{
		// A null object gives null rather than an instance left with m_initialized false.
		if (jsonObj == null)
		{
			return null;
		}

		const string user_id =				"user_id";
		const string nickname =				"nickname";
		const string user_exp =				"user_exp";
		const string last_login =			"last_login";

		const string mst_chara_id =			"mst_chara_id";
		const string chara_exp =			"chara_exp";

		const string persona_id =			"persona_id";
		const string persona_exp =			"persona_exp";
		const string persona_skill_exp =	"persona_skill_exp";
		const string persona_spd_exp =		"persona_spd_exp";

		const string mst_persona_id =		"mst_persona_id";

		const string is_friend =			"is_friend";
		const string rank_point =			"rank_point";

		SupportInfo info = new SupportInfo();
		info.m_user_id = JsonUtil.GetInt(jsonObj, user_id, 0);
		info.m_nickname = JsonUtil.GetString(jsonObj, nickname, string.Empty);
		info.m_user_exp = JsonUtil.GetInt(jsonObj, user_exp, 0);
		info.m_last_login = JsonUtil.GetString(jsonObj, last_login, string.Empty);

		info.m_mst_chara_id = JsonUtil.GetString(jsonObj, mst_chara_id, string.Empty);
		info.m_chara_exp = JsonUtil.GetInt(jsonObj, chara_exp, 0);

		info.m_persona_id = JsonUtil.GetInt(jsonObj, persona_id, 0);
		info.m_persona_exp = JsonUtil.GetInt(jsonObj, persona_exp, 0);
		info.m_persona_skill_exp = JsonUtil.GetInt(jsonObj, persona_skill_exp, 0);
		info.m_persona_spd_exp = JsonUtil.GetInt(jsonObj, persona_spd_exp, 0);

		info.m_mst_persona_id = JsonUtil.GetString(jsonObj, mst_persona_id, string.Empty);

		info.m_is_friend = JsonUtil.GetBoolean(jsonObj, is_friend, false);
		// Unlike the other ints, this defaults to -1, so a missing rank can be told apart from a
		// rank of zero.
		info.m_rank_point = JsonUtil.GetInt(jsonObj, rank_point, -1);
		info.m_send_request = JsonUtil.GetInt(jsonObj, "send_request", -1);

		// Boosters are read from the same object that holds the scalar fields, not from a separate
		// child.
		List< BoosterDeck.Persona > bsts = BoosterDeck.ReadBoosters(jsonObj);
		// A null list and an empty list are both stored as null.
		if (bsts != null && bsts.Count > 0)
		{
			info.m_boosters = bsts.ToArray();
		}
		else
		{
			info.m_boosters = null;
		}

		info.m_initialized = true;

		return info;
	}

	//-------------------------------------------------------------
	// Jsonに変換
	public static JSONObject ConvJson(SupportInfo info)
	{
		// info is used without a null check, so it must not be null.
		const string user_id =				"user_id";
		const string nickname =				"nickname";
		const string user_exp =				"user_exp";
		const string last_login =			"last_login";

		const string mst_chara_id =			"mst_chara_id";
		const string chara_exp =			"chara_exp";

		const string persona_id =			"persona_id";
		const string persona_exp =			"persona_exp";
		const string persona_skill_exp =	"persona_skill_exp";
		const string persona_spd_exp =		"persona_spd_exp";

		const string mst_persona_id =		"mst_persona_id";

		const string is_friend =			"is_friend";
		const string rank_point =			"rank_point";

		const string boosters =				"boosters";

		JSONObject jsonObj = new JSONObject();
		jsonObj.Add(user_id,				info.m_user_id);
		jsonObj.Add(nickname,				info.m_nickname);
		jsonObj.Add(user_exp,				info.m_user_exp);
		jsonObj.Add(last_login,				info.m_last_login);

		jsonObj.Add(mst_chara_id,			info.m_mst_chara_id);
		jsonObj.Add(chara_exp,				info.m_chara_exp);

		jsonObj.Add(persona_id,				info.m_persona_id);
		jsonObj.Add(persona_exp,			info.m_persona_exp);
		jsonObj.Add(persona_skill_exp,		info.m_persona_skill_exp);
		jsonObj.Add(persona_spd_exp,		info.m_persona_spd_exp);

		jsonObj.Add(mst_persona_id,			info.m_mst_persona_id);

		jsonObj.Add(is_friend,				info.m_is_friend);
		jsonObj.Add(rank_point,				info.m_rank_point);
		if (info.m_send_request >= 0) {
			jsonObj.Add("send_request",		info.m_send_request);
		}

		// The array is always added, and is empty when m_boosters is null or has no entries.
		// ReadJson stores such a result as null again.
		JSONArray bstJsonArr = new JSONArray();
		if (info.m_boosters != null && info.m_boosters.Length > 0)
		{
			foreach (BoosterDeck.Persona bp in info.m_boosters)
			{
				JSONObject bstJson = bp.ToJson();
				bstJsonArr.Add(bstJson);
			}
		}
		jsonObj.Add(boosters, bstJsonArr);

		return jsonObj;
	}
}
