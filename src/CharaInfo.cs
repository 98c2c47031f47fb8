/*
 * Turns master-data character rows into CharaInfo records, scales their stats by level, and
 * converts between the strings used in master data and the sex, type, status and status-scope
 * enums. ReadMaster copies one MstChara row through ReadBaseJson into a new object. Find looks a
 * row up by id in ParamWatcher.mst_chara_array; Find(id, lv) then hands it to ApplyLevel, which
 * reads growth rates through FindGrowData and adds them to the stats in place. GetList reads every
 * master row and orders the result by m_no, and ReadStatusScope parses a comma-separated scope
 * string. The string-to-enum and enum-to-string tables come in pairs, so a new value has to be
 * added to both to round-trip.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

[Serializable]
public class CharaInfo
{
	[Serializable]
	public class StatusScope
	{
		/// <summary>
		/// GetStatusScopeType maps every unrecognised token to CharaId, so a token that is not one
		/// of the listed keywords ends up here with its raw text kept in m_typeStr.
		/// </summary>
		public enum Type
		{
			CharaId,
			Sex_Male,
			Sex_Female,
			Sex_None,
			Element_None,
			Element_Magic,
			Element_Military,
			Element_Spirit,
			Element_Light,
			Element_Darkness,
			Chara_Human,
			Chara_UAV,
			Chara_VTank,
			Chara_Spirit,
			Chara_NoMove,
			Chara_Monolith,
			Chara_Captain
		}

		/// <summary>
		/// Raw token as it appeared in the scope string; for CharaId entries this is the only place
		/// the token text is kept.
		/// </summary>
		public string m_typeStr;

		public Type m_type;
	}

	public class GrowData
	{
		/// <summary>
		/// Per-level stat increments; m_lv is the first level at which this band's rates apply, and
		/// it defaults to 1.
		/// </summary>
		public class AddParam
		{
			public float m_hp;

			public float m_atk;

			public float m_def;

			public float m_spd;

			public int m_lv = 1;
		}

		public string m_type;

		public AddParam m_base;

		/// <summary>
		/// Bands read from the grow2_, grow3_, … keys in key order; left null when the row defines
		/// no such band.
		/// </summary>
		public AddParam[] m_extra;

		~GrowData()
		{
			m_base = null;
			m_extra = null;
		}
	}

	public enum Sex
	{
		None,
		Male,
		Female,
		Count
	}

	public enum Status
	{
		None,
		AgiUp,
		AgiDown,
		Stun,
		DefenseUp,
		DefenseDown,
		OffenseUp,
		OffenseDown,
		Death,
		Dispel,
		Reflect,
		Revival,
		Reraise,
		SpecialMagicForbidden,
		HpSet,
		Poison,
		Regene,
		AbsorbHp,
		AbsorbSp,
		Trance,
		Stop,
		DrainAtk,
		Sleep,
		Awake,
		DownReflect,
		Counter,
		NowHpSet,
		AntiStatus,
		AntiDebuff,
		Count
	}

	public enum Type
	{
		Human,
		VTank,
		UAV,
		Spirit,
		NoMove,
		Monolith,
		Etc,
		Count
	}

	public string m_id;

	public string m_name;

	public string m_reading;

	public string m_shortName;

	public Sex m_sex;

	public string m_sexStr;

	public int m_hp;

	public int m_offense;

	public int m_defense;

	public int m_spd;

	public string m_defaultPersonality;

	public string m_growType;

	public string m_alias;

	public string m_scopeKey;

	public int m_no;

	public string m_applyDate;

	public CharaInfo()
	{
	}

	public void Init()
	{
	}

	~CharaInfo()
	{
	}

	/// <summary>
	/// Comparison is exact and case-sensitive; null, "Male" or any other text gives Sex.None.
	/// </summary>
	public static Sex GetSex(string str)
	{
		if (str == "male")
		{
			return Sex.Male;
		}
		if (str == "female")
		{
			return Sex.Female;
		}
		return Sex.None;
	}

	/// <summary>
	/// Returns the index in E..S, so "E" is 0 and "S" is 5; an unknown string also gives 0, the
	/// same as "E".
	/// </summary>
	private static int _GetGrade(string str)
	{
		string[] array = new string[6] { "E", "D", "C", "B", "A", "S" };
		for (int i = 0; i < array.Length; i++)
		{
			if (str == array[i])
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Clamps to the same 0..5 range that _GetGrade produces, e.g. 7 becomes 5 and -2 becomes 0.
	/// </summary>
	public static int TrimGrade(int v)
	{
		if (v < 0)
		{
			return 0;
		}
		if (v > 5)
		{
			return 5;
		}
		return v;
	}

	/// <summary>
	/// Unknown strings and "etc" both give Type.Etc, so the string cannot be recovered from an Etc
	/// result.
	/// </summary>
	public static Type GetType(string str)
	{
		Type result = Type.Etc;
		switch (str)
		{
		case "normal":
			result = Type.Human;
			break;
		case "uav":
			result = Type.UAV;
			break;
		case "tank":
			result = Type.VTank;
			break;
		case "spirit":
			result = Type.Spirit;
			break;
		case "no_move":
			result = Type.NoMove;
			break;
		case "monolith":
			result = Type.Monolith;
			break;
		case "etc":
			result = Type.Etc;
			break;
		}
		return result;
	}

	/// <summary>
	/// Inverse of GetType; Type.Count has no case and returns an empty string.
	/// </summary>
	public static string GetTypeStr(Type type)
	{
		string result = string.Empty;
		switch (type)
		{
		case Type.Human:
			result = "normal";
			break;
		case Type.VTank:
			result = "tank";
			break;
		case Type.UAV:
			result = "uav";
			break;
		case Type.Spirit:
			result = "spirit";
			break;
		case Type.NoMove:
			result = "no_move";
			break;
		case Type.Monolith:
			result = "monolith";
			break;
		case Type.Etc:
			result = "etc";
			break;
		}
		return result;
	}

	/// <summary>
	/// Unknown strings give Status.None; GetStatusTypeStr is the reverse table and returns an empty
	/// string for None and Count.
	/// </summary>
	public static Status GetStatusType(string str)
	{
		Status result = Status.None;
		switch (str)
		{
		case "spdup":
			result = Status.AgiUp;
			break;
		case "spddown":
			result = Status.AgiDown;
			break;
		case "defup":
			result = Status.DefenseUp;
			break;
		case "defdown":
			result = Status.DefenseDown;
			break;
		case "atkup":
			result = Status.OffenseUp;
			break;
		case "atkdown":
			result = Status.OffenseDown;
			break;
		case "stun":
			result = Status.Stun;
			break;
		case "death":
			result = Status.Death;
			break;
		case "reflect":
			result = Status.Reflect;
			break;
		case "dispel":
			result = Status.Dispel;
			break;
		case "revival":
			result = Status.Revival;
			break;
		case "reraise":
			result = Status.Reraise;
			break;
		case "nospecial":
			result = Status.SpecialMagicForbidden;
			break;
		case "hpset":
			result = Status.HpSet;
			break;
		case "poison":
			result = Status.Poison;
			break;
		case "regene":
			result = Status.Regene;
			break;
		case "drainhp":
			result = Status.AbsorbHp;
			break;
		case "drainsp":
			result = Status.AbsorbSp;
			break;
		case "trance":
			result = Status.Trance;
			break;
		case "stop":
			result = Status.Stop;
			break;
		case "drainatk":
			result = Status.DrainAtk;
			break;
		case "sleep":
			result = Status.Sleep;
			break;
		case "awake":
			result = Status.Awake;
			break;
		case "downreflect":
			result = Status.DownReflect;
			break;
		case "counter":
			result = Status.Counter;
			break;
		case "nowhpset":
			result = Status.NowHpSet;
			break;
		case "antistatus":
			result = Status.AntiStatus;
			break;
		case "antidebuff":
			result = Status.AntiDebuff;
			break;
		}
		return result;
	}

	public static string GetStatusTypeStr(Status status)
	{
		string result = string.Empty;
		switch (status)
		{
		case Status.AgiUp:
			result = "spdup";
			break;
		case Status.AgiDown:
			result = "spddown";
			break;
		case Status.DefenseUp:
			result = "defup";
			break;
		case Status.DefenseDown:
			result = "defdown";
			break;
		case Status.OffenseUp:
			result = "atkup";
			break;
		case Status.OffenseDown:
			result = "atkdown";
			break;
		case Status.Stun:
			result = "stun";
			break;
		case Status.Death:
			result = "death";
			break;
		case Status.Reflect:
			result = "reflect";
			break;
		case Status.Dispel:
			result = "dispel";
			break;
		case Status.Revival:
			result = "revival";
			break;
		case Status.Reraise:
			result = "reraise";
			break;
		case Status.SpecialMagicForbidden:
			result = "nospecial";
			break;
		case Status.HpSet:
			result = "hpset";
			break;
		case Status.Poison:
			result = "poison";
			break;
		case Status.Regene:
			result = "regene";
			break;
		case Status.AbsorbHp:
			result = "drainhp";
			break;
		case Status.AbsorbSp:
			result = "drainsp";
			break;
		case Status.Trance:
			result = "trance";
			break;
		case Status.Stop:
			result = "stop";
			break;
		case Status.DrainAtk:
			result = "drainatk";
			break;
		case Status.Sleep:
			result = "sleep";
			break;
		case Status.Awake:
			result = "awake";
			break;
		case Status.DownReflect:
			result = "downreflect";
			break;
		case Status.Counter:
			result = "counter";
			break;
		case Status.NowHpSet:
			result = "nowhpset";
			break;
		case Status.AntiStatus:
			result = "antistatus";
			break;
		case Status.AntiDebuff:
			result = "antidebuff";
			break;
		}
		return result;
	}

	/// <summary>
	/// The default is CharaId, so any token other than the sex_, element_ and chara_ keywords below
	/// is treated as a character id.
	/// </summary>
	public static StatusScope.Type GetStatusScopeType(string str)
	{
		StatusScope.Type result = StatusScope.Type.CharaId;
		switch (str)
		{
		case "sex_male":
			result = StatusScope.Type.Sex_Male;
			break;
		case "sex_female":
			result = StatusScope.Type.Sex_Female;
			break;
		case "sex_none":
			result = StatusScope.Type.Sex_None;
			break;
		case "element_none":
			result = StatusScope.Type.Element_None;
			break;
		case "element_magic":
			result = StatusScope.Type.Element_Magic;
			break;
		case "element_military":
			result = StatusScope.Type.Element_Military;
			break;
		case "element_spirit":
			result = StatusScope.Type.Element_Spirit;
			break;
		case "element_light":
			result = StatusScope.Type.Element_Light;
			break;
		case "element_darkness":
			result = StatusScope.Type.Element_Darkness;
			break;
		case "chara_normal":
			result = StatusScope.Type.Chara_Human;
			break;
		case "chara_uav":
			result = StatusScope.Type.Chara_UAV;
			break;
		case "chara_tank":
			result = StatusScope.Type.Chara_VTank;
			break;
		case "chara_spirit":
			result = StatusScope.Type.Chara_Spirit;
			break;
		case "chara_no_move":
			result = StatusScope.Type.Chara_NoMove;
			break;
		case "chara_monolith":
			result = StatusScope.Type.Chara_Monolith;
			break;
		case "chara_captain":
			result = StatusScope.Type.Chara_Captain;
			break;
		}
		return result;
	}

	/// <summary>
	/// When mst_chara_id or mst_persona_id is empty the enemy fields are used instead; the cast
	/// through object succeeds only if the row object really is an MstEnemy and otherwise throws
	/// InvalidCastException. Stats are stored with (int) casts, and alias and scope key are always
	/// reset to empty.
	/// </summary>
	private void ReadBaseJson(MstChara chara)
	{
		m_id = chara.mst_chara_id;
		if (string.IsNullOrEmpty(m_id))
		{
			m_id = ((MstEnemy)(object)chara).mst_enemy_id;
		}
		m_name = chara.name;
		m_reading = chara.reading;
		m_shortName = chara.shortName;
		m_sexStr = chara.sex;
		m_sex = GetSex(m_sexStr);
		m_hp = (int)chara.hp;
		m_offense = (int)chara.atk;
		m_defense = (int)chara.def;
		m_spd = (int)chara.spd;
		m_defaultPersonality = chara.mst_persona_id;
		if (string.IsNullOrEmpty(m_defaultPersonality))
		{
			m_defaultPersonality = ((MstEnemy)(object)chara).mst_enemy_persona_id;
		}
		m_growType = chara.mst_grow_id;
		m_alias = string.Empty;
		m_scopeKey = string.Empty;
		m_applyDate = chara.apply_date;
		m_no = (int)chara.number;
	}

	/// <summary>
	/// m_id and m_defaultPersonality are each written under both the chara and the enemy key names,
	/// matching the two fallbacks in ReadBaseJson; sex is written from the raw m_sexStr, not from
	/// m_sex.
	/// </summary>
	public JSONObject ToJson()
	{
		return new JSONObject
		{
			{ "mst_chara_id", m_id },
			{ "mst_enemy_id", m_id },
			{ "name", m_name },
			{ "reading", m_reading },
			{ "shortName", m_shortName },
			{ "sex", m_sexStr },
			{ "hp", m_hp },
			{ "atk", m_offense },
			{ "def", m_defense },
			{ "spd", m_spd },
			{ "mst_persona_id", m_defaultPersonality },
			{ "mst_enemy_persona_id", m_defaultPersonality },
			{ "mst_grow_id", m_growType },
			{ "number", m_no },
			{ "alias", m_alias },
			{ "scope_key", m_scopeKey },
			{ "apply_date", m_applyDate }
		};
	}

	/// <summary>
	/// Always builds a fresh object, so changes to the result, such as ApplyLevel's, never reach
	/// the master row.
	/// </summary>
	public static CharaInfo ReadMaster(MstChara chara)
	{
		CharaInfo charaInfo = new CharaInfo();
		charaInfo.ReadBaseJson(chara);
		return charaInfo;
	}

	/// <summary>
	/// Fetches the master row for id and copies it through ReadMaster.
	/// </summary>
	public static CharaInfo Find(string id)
	{
		CharaInfo charaInfo = ReadMaster(ParamWatcher.mst_chara_array.GetMaster(id));
		if (charaInfo == null)
		{
			return null;
		}
		return charaInfo;
	}

	/// <summary>
	/// Returns null when typeId is not in the growth table; missing base rates read as 0.
	/// </summary>
	public static GrowData FindGrowData(string typeId)
	{
		if (!ParamWatcher.mst_grow_characters_array.ContainsKey(typeId))
		{
			return null;
		}
		JSONObject jsonObject = ParamWatcher.mst_grow_characters_array.GetJsonObject(typeId);
		GrowData growData = new GrowData();
		growData.m_type = typeId;
		growData.m_base = new GrowData.AddParam();
		growData.m_base.m_hp = JsonUtil.GetFloat(jsonObject, "hp", 0f);
		growData.m_base.m_atk = JsonUtil.GetFloat(jsonObject, "atk", 0f);
		growData.m_base.m_def = JsonUtil.GetFloat(jsonObject, "def", 0f);
		growData.m_base.m_spd = JsonUtil.GetFloat(jsonObject, "spd", 0f);
		List<GrowData.AddParam> list = new List<GrowData.AddParam>();
		// Bands are read from grow2 upward until the first growN_lv that is missing or not
		// positive, so a gap ends the list. Example: grow2_lv=20 and grow3_lv=50 with no grow4_lv
		// give two extra bands.
		for (int i = 2; JsonUtil.GetInt(jsonObject, "grow" + i + "_lv", 0) > 0; i++)
		{
			GrowData.AddParam addParam = new GrowData.AddParam();
			addParam.m_lv = JsonUtil.GetInt(jsonObject, "grow" + i + "_lv", 0);
			addParam.m_hp = JsonUtil.GetFloat(jsonObject, "grow" + i + "_hp", 0f);
			addParam.m_atk = JsonUtil.GetFloat(jsonObject, "grow" + i + "_atk", 0f);
			addParam.m_def = JsonUtil.GetFloat(jsonObject, "grow" + i + "_def", 0f);
			addParam.m_spd = JsonUtil.GetFloat(jsonObject, "grow" + i + "_spd", 0f);
			list.Add(addParam);
		}
		if (list.Count > 0)
		{
			growData.m_extra = list.ToArray();
		}
		return growData;
	}

	/// <summary>
	/// Adds growth for levels above 1 straight onto cinfo and returns that same object; lv of 1 or
	/// less, or an unknown grow type, leaves it unchanged. An empty growType falls back to the
	/// character's own m_growType. Sums stay in float and are truncated to int only when added to
	/// the stats.
	/// </summary>
	public static CharaInfo ApplyLevel(CharaInfo cinfo, int lv, string growType = "")
	{
		if (lv > 1)
		{
			if (string.IsNullOrEmpty(growType))
			{
				growType = cinfo.m_growType;
			}
			GrowData growData = FindGrowData(growType);
			if (growData != null)
			{
				float num = 0f;
				float num2 = 0f;
				float num3 = 0f;
				float num4 = 0f;
				// Without reached bands, the base rate is applied for lv-1 steps.
				float num5 = lv - 1;
				// Bands are used only if the first one has a positive level that lv has reached;
				// the loop below assumes band levels ascend, because it stops at the first band
				// above lv.
				if (growData.m_extra != null && growData.m_extra.Length >= 1 && growData.m_extra[0].m_lv > 0 && lv >= growData.m_extra[0].m_lv)
				{
					for (int i = 0; i < growData.m_extra.Length && lv >= growData.m_extra[i].m_lv; i++)
					{
						// Steps counted for the last reached band: lv - m_lv + 1. A band that is
						// followed by another reached band instead counts the gap to that band's
						// level. Example: bands at 20 (hp 20) and 50 (hp 30), base hp 10, lv 60:
						// base gives 19×10=190, band 20 gives 30×20=600, band 50 gives 11×30=330,
						// so m_hp grows by 1120.
						int num6 = lv - (growData.m_extra[i].m_lv - 1);
						if (growData.m_extra.Length > i + 1 && lv >= growData.m_extra[i + 1].m_lv)
						{
							num6 = growData.m_extra[i + 1].m_lv - growData.m_extra[i].m_lv;
						}
						num += growData.m_extra[i].m_hp * (float)num6;
						num2 += growData.m_extra[i].m_atk * (float)num6;
						num3 += growData.m_extra[i].m_def * (float)num6;
						num4 += growData.m_extra[i].m_spd * (float)num6;
					}
					// Once bands apply, the base rate covers only the levels below the first band.
					num5 = growData.m_extra[0].m_lv - 1;
				}
				num += growData.m_base.m_hp * num5;
				num2 += growData.m_base.m_atk * num5;
				num3 += growData.m_base.m_def * num5;
				num4 += growData.m_base.m_spd * num5;
				cinfo.m_hp += (int)num;
				cinfo.m_offense += (int)num2;
				cinfo.m_defense += (int)num3;
				cinfo.m_spd += (int)num4;
			}
		}
		return cinfo;
	}

	/// <summary>
	/// Each call starts from a fresh copy of the master row, so growth never stacks across calls.
	/// </summary>
	public static CharaInfo Find(string id, int lv)
	{
		CharaInfo charaInfo = Find(id);
		if (charaInfo == null)
		{
			return null;
		}
		charaInfo = ApplyLevel(charaInfo, lv);
		return charaInfo;
	}

	/// <summary>
	/// Copies every master row and sorts them ascending by m_no using a subtraction comparer.
	/// </summary>
	public static List<CharaInfo> GetList()
	{
		List<CharaInfo> list = new List<CharaInfo>();
		for (int i = 0; i < ParamWatcher.mst_chara_array.masterJson.Length; i++)
		{
			CharaInfo charaInfo = ReadMaster(ParamWatcher.mst_chara_array.masterJson[i]);
			if (charaInfo != null)
			{
				list.Add(charaInfo);
			}
		}
		list.Sort((CharaInfo a, CharaInfo b) => a.m_no - b.m_no);
		return list;
	}

	/// <summary>
	/// Strips tabs, ideographic (full-width) spaces and ASCII spaces, then splits on commas and
	/// skips empty tokens. Example: "sex_male, chara_tank,," gives two entries. Null input, or
	/// input with no tokens, returns null rather than an empty array.
	/// </summary>
	public static StatusScope[] ReadStatusScope(string scopeStr)
	{
		if (scopeStr == null)
		{
			scopeStr = string.Empty;
		}
		scopeStr = scopeStr.Replace("\t", " ");
		scopeStr = scopeStr.Replace("　", " ");
		scopeStr = scopeStr.Replace(" ", string.Empty);
		string[] array = scopeStr.Split(',');
		List<StatusScope> list = new List<StatusScope>();
		string[] array3 = array;
		foreach (string text2 in array3)
		{
			if (!string.IsNullOrEmpty(text2))
			{
				StatusScope statusScope = new StatusScope();
				statusScope.m_type = GetStatusScopeType(text2);
				statusScope.m_typeStr = text2;
				list.Add(statusScope);
			}
		}
		StatusScope[] result = null;
		if (list.Count > 0)
		{
			result = list.ToArray();
		}
		return result;
	}
}
