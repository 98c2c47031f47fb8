/*
 * Turns reward entries from a server JSON response into RewardInfo objects. GetList finds the
 * "rewards" value, makes it an array and passes each element to ReadJson. ReadJson maps the
 * reward_type string to Type through GetType and copies the plain fields. Only for card rewards
 * ("persona") does it build a CardAdditionalInfo, which gets card levels from experience through
 * the ParamWatcher tables and flags which stats exceed their starting values.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class RewardInfo
{
	/// <summary>
	/// GetType fills this from server strings: "persona" gives Card and "persona_exp" gives
	/// CardExp. Any unmatched string gives Unknown, which is set to 100 so it sits apart from the
	/// listed members.
	/// </summary>
	public enum Type
	{
		Item,
		Chara,
		Card,
		UserExp,
		CharaExp,
		CardExp,
		DereP,

		CP,

		Unknown = 100,
	}

	public enum DropStatus
	{
		Get,
		ToPresentBox,
		CannotGetFromPresentBox
	}

	public enum AutoActioin
	{
		None,
		Composite,
		Sale,
		PointExchange,
		ItemExchange,
	}

	public Type m_type;
	public string m_typeStr;

	public string m_name;
	public string m_viewStr;
	public int m_count;
	public int m_dropStatus;
	public string m_dropType;
	public int m_isNew;
	public bool m_autoComposite;
	public AutoActioin m_autoAction;
	public string m_extStr;
	public string m_pointRewardId;
	public string m_pointRewardItemId;

	public CardAdditionalInfo m_cardAdditionalInfo;

	public RewardInfo()
	{
	}

	public bool IsCard()
	{
		return (m_type == Type.Card);
	}

	public bool IsCp()
	{
		return (m_type == Type.CP);
	}

	public bool IsItem()
	{
		return (m_type == Type.Item);
	}

	/// <summary>
	/// True only for the exact drop_type "point_reward"; a missing drop_type is read as an empty
	/// string and gives false.
	/// </summary>
	public bool IsTypePointReward()
	{
		if (m_dropType == "point_reward")
		{
			return true;
		}
		return false;
	}

	static Dictionary<string, int> hash = null;

	public static Type GetType(string str)
	{
		Type ret = Type.Unknown;     

		switch (str)
		{
		case "item":
			ret = Type.Item;
			break;
		case "chara":
			ret = Type.Chara;
			break;
		case "persona":
			ret = Type.Card;
			break;
		case "user_exp":
			ret = Type.UserExp;
			break;
		case "chara_exp":
			ret = Type.CharaExp;
			break;
		case "persona_exp":
			ret = Type.CardExp;
			break;
		case "dp":
			ret = Type.DereP;
			break;
		
		case "cp":
			ret = Type.CP;
			break;
			
		}
		
		return ret;
	}

	/// <summary>
	/// Returns null when reward_type is missing or empty, so callers must allow for null.
	/// auto_action is cast from whatever integer arrives, so values outside AutoActioin stay as
	/// bare numbers.
	/// </summary>
	public static RewardInfo ReadJson(JSONObject jsonObj)
	{
		string name = JsonUtil.GetString(jsonObj, "reward_type", string.Empty);
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}

		RewardInfo data = new RewardInfo();

		data.m_typeStr = name;
		data.m_type = GetType(data.m_typeStr);

		data.m_name = JsonUtil.GetString(jsonObj, "name", string.Empty);
		data.m_count = JsonUtil.GetInt(jsonObj, "count", 0);
		data.m_viewStr = JsonUtil.GetString(jsonObj, "viewstr", string.Empty);
		data.m_dropStatus = JsonUtil.GetInt(jsonObj, "drop_status", 0);
		data.m_dropType = JsonUtil.GetString(jsonObj, "drop_type", string.Empty);
		data.m_isNew = JsonUtil.GetInt(jsonObj, "is_new", 0);
		data.m_autoComposite = JsonUtil.GetBoolean(jsonObj, "auto_composite", false);
		data.m_autoAction = (AutoActioin)JsonUtil.GetInt(jsonObj, "auto_action", 0);
		data.m_extStr = JsonUtil.GetString(jsonObj, "extstr", string.Empty);
		data.m_pointRewardId = JsonUtil.GetString(jsonObj, "mst_point_reward_id", string.Empty);
		data.m_pointRewardItemId = JsonUtil.GetString(jsonObj, "point_mst_item_id", string.Empty);

		if (data.m_type == Type.Card)
		{
			data.m_cardAdditionalInfo = new CardAdditionalInfo(jsonObj);
		}
		else
		{
			data.m_cardAdditionalInfo = null;
		}

		return data;
	}

	/// <summary>
	/// Returns null when the object or its rewards key is absent, and an empty list when there is
	/// nothing to read. Entries without a reward_type still take a slot, as null, so list indices
	/// match the source array.
	/// </summary>
	public static List<RewardInfo> GetList(JSONObject listJson)
	{
		if(listJson == null)
		{
			return null;
		}
		JSONValue rewards = listJson["rewards"];
		if (rewards == null)
		{
			return null;
		}
		List<RewardInfo> list = new List<RewardInfo>();
		JSONArray array = null;
		if(rewards.Type == JSONValueType.Array)
		{
			array = rewards.Array;
		}else
		{
			// A rewards value that is not an array goes through JsonUtil.HashtableToArray; if that
			// gives null, the empty list is returned.
			array = JsonUtil.HashtableToArray(rewards.Obj);
		}
		if (array != null)
		{
			for (int i=0; i<array.Length; i++)
			{
				RewardInfo data = ReadJson(array[i].Obj);
				list.Add(data);
			}
		}
		
		return list;
	}

	public class CardAdditionalInfo
	{
		[System.Flags]
		public enum UpItem
		{
			None		= 0,
			Exp			= (1 << 0),
			SpeedExp	= (1 << 1),
			SkilExp		= (1 << 2),
			LimitBreak	= (1 << 3),
		};

		public int m_exp;
		public int m_spdExp;
		public int m_skillExp;
		public int m_maxLevel;
		public int m_limitbreakNum;
		public int m_spdDefault;

		// 下記は入っていない可能性がある値でデフォルト値を0にできないのでパーソナリティー毎のデフォルト値で計算。
		public int m_lv;
		public int m_speed;
		public int m_skil;
		public int m_power;
		public int m_tokusei;

		public UpItem m_uped;

		/// <summary>
		/// A null input, or an entry with neither a name nor a persona reward_type, keeps these
		/// zero values with level 1. For a persona found in PersonalityInfo, its default speed and
		/// max level seed the fields, and the JSON keys below can override them.
		/// </summary>
		public CardAdditionalInfo(JSONObject jsonObj)
		{
			m_exp = 0;
			m_spdExp = 0;
			m_skillExp = 0;
			m_maxLevel = 0;
			m_limitbreakNum = 0;
			m_spdDefault = 0;

			m_lv = 1;
			m_speed = 0;
			m_skil = 0;
			m_power = 0;
			m_tokusei = 0;
			m_uped = UpItem.None;

			if(jsonObj == null)
			{
				return;
			}
			string name = JsonUtil.GetString(jsonObj, "name", string.Empty);
			if (string.IsNullOrEmpty(name))
			{
				// Some entries carry the card name under reward_name instead of name. Only persona
				// rewards take that path.
				string reward_type = JsonUtil.GetString(jsonObj, "reward_type", string.Empty);
				if (reward_type == "persona")
				{
					name = JsonUtil.GetString(jsonObj, "reward_name", string.Empty);
				}
				else
				{
					return;
				}
			}

			if(!string.IsNullOrEmpty(name))
			{
				PersonalityInfo personInfo = PersonalityInfo.Find(name);
				if(personInfo != null)
				{
					m_spdDefault = personInfo.m_spdDefault;

					m_exp = 0;
					// Seeds speed exp with the exp for the default speed level. Without
					// persona_spd_exp, the speed level computed below then comes back to
					// m_spdDefault and SpeedExp is not set.
					m_spdExp = ParamWatcher.mst_lvup_persona_spd_array.GetExpInLv(m_spdDefault);
					m_skillExp = 0;
					m_maxLevel = personInfo.m_lvMax;
					m_limitbreakNum = 0;
				}
			}

			// Each key passes the value seeded above as its default, so a missing key keeps the
			// personality-based value.
			m_exp = JsonUtil.GetInt(jsonObj, "persona_exp", m_exp);
			m_spdExp = JsonUtil.GetInt(jsonObj, "persona_spd_exp", m_spdExp);
			m_skillExp = JsonUtil.GetInt(jsonObj, "persona_skill_exp", m_skillExp);
			m_maxLevel = JsonUtil.GetInt(jsonObj, "persona_max_level", m_maxLevel);
			m_tokusei = JsonUtil.GetInt(jsonObj, "tokusei_lv", m_tokusei);
			m_limitbreakNum = JsonUtil.GetInt(jsonObj, "limitbreak_num", m_limitbreakNum);

			m_lv = ParamWatcher.mst_lvup_persona_array.GetLvInExp(m_exp, 1);
			m_speed = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(m_spdExp, 1);
			m_skil = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp(m_skillExp, 1);
			if(!string.IsNullOrEmpty(name))
			{
				m_power = ParamWatcher.GetPersonaBoost(name, m_lv);
			}

			// Example: exp 0, speed level 3 over a default of 2, skill exp 0 and limitbreak 1 give
			// SpeedExp | LimitBreak, value 10. Speed compares levels, while exp and skill compare
			// raw exp with zero.
			if(m_exp > 0)
			{
				m_uped |= UpItem.Exp;
			}
			if(m_speed > m_spdDefault)
			{
				m_uped |= UpItem.SpeedExp;
			}
			if(m_skillExp > 0)
			{
				m_uped |= UpItem.SkilExp;
			}
			if(m_limitbreakNum > 0)
			{
				m_uped |= UpItem.LimitBreak;
			}
			
		}

		~CardAdditionalInfo()
		{
		}
	}
}
