/*
 * Reads skill definitions from the mst_skill master table and computes skill strength by level.
 * Find fetches the JSON for an id and ReadJson turns it into a SkillInfo. Each numbered skill_type
 * group becomes an AddParam, with its scopes parsed by ScopeType.MakeList. The two Calc methods
 * scale a parameter's value or percent by level and grow rate.
 */
using System;
using System.Collections;
using Boomlagoon.JSON;

[Serializable]
public class SkillInfo
{
	[Serializable]
	public class AddParam
	{
		public ParamType.Type m_type;
		public float m_value;
		public float m_percent;
		public float m_growRate;
		public float m_interval;
		public ScopeType[] m_scope;
		public float m_scope_value;
		public string[] m_targetsFromScript = null;

		~AddParam()
		{
			if(m_scope != null)
			{
				for(int i = 0; i < m_scope.Length; i++)
				{
					m_scope[i] = null;
				}
				m_scope = null;
			}
			m_targetsFromScript = null;
		}
	};
	
	public string m_id;
	public string m_name;
	public string m_reading;
	public string m_text;
	public int m_is_all_wave;
	public AddParam[] m_param;

	~SkillInfo()
	{
		m_param = null;
	}

	/// <summary>
	/// Example: level 5, growRate 10, addValue 0 and percent 20 give 20 × (1 + 0.10 × 4) = 28. A
	/// nonzero addValue is scaled instead and percent is ignored, and level 1 returns the base
	/// unchanged.
	/// </summary>
	public static float CalcSkillPower(int skillLv, float growRate, float addValue, float percent)
	{
		//growRate is % value (0-100).
		//(方法：Ｓｋｉｌｌ値×ｘｘ倍で計算)
		float skp = 0.0f;
		if(addValue == 0.0f) 
		{
			skp = (float)(percent * (1.0 + ((growRate / 100.0) * (float)(skillLv - 1))));
		}
		else
		{
			skp = (float)(addValue * (1.0 + ((growRate / 100.0) * (float)(skillLv - 1))));
		}
		return skp;
	}

	/// <summary>
	/// Only the percent path is applied to baseValue: with base 500 and the 28 above, 500 × 28 /
	/// 100 = 140. A nonzero addValue comes back as CalcSkillPower returns it.
	/// </summary>
	public static float CalcSkillPowerForBattle(int skillLv, float growRate, float baseValue, float addValue, float percent)
	{
		float skp = CalcSkillPower(skillLv, growRate, addValue, percent);
		if(addValue == 0.0f)
		{
			skp = (float)(baseValue * skp / 100.0);
		}
		return skp;
	}

	public static SkillInfo Find(string id)
	{
		JSONObject wkJsonObj = ParamWatcher.mst_skill_array.GetJsonObject(id);
		if (wkJsonObj == null)
		{
			return null;
		}
		
		SkillInfo skillInfo = ReadJson (wkJsonObj.ToString());
		
		return skillInfo;
	}

	public static SkillInfo ReadJson(string jsonText)
	{
		JSONObject jsonObj = JSONObject.Parse(jsonText);
		
		string id = JsonUtil.GetString(jsonObj, "mst_skill_id", string.Empty);
		
		if (id.Length == 0)
		{
			return null;
		}
		
		SkillInfo data = new SkillInfo();
		
		data.m_id = id;
		data.m_name = JsonUtil.GetString(jsonObj, "name", string.Empty);
		data.m_reading = JsonUtil.GetString(jsonObj, "reading", string.Empty);
		data.m_text = JsonUtil.GetString(jsonObj, "text", string.Empty);
		data.m_is_all_wave = JsonUtil.GetInt (jsonObj, "is_all_wave", 0);

		ArrayList array = new ArrayList ();
		// Reads skill_type1, skill_type2 and so on, and stops at the first missing or empty one,
		// so a gap ends the list.
		for(int i=1; ;i++)
		{
			string skill_type_str = JsonUtil.GetString(jsonObj, "skill_type" + i, string.Empty);
			if(string.IsNullOrEmpty(skill_type_str))
			{
				break;
			}
			
			AddParam add = new AddParam();
			add.m_type = ParamType.GetParamType(skill_type_str);
			add.m_value = JsonUtil.GetFloat(jsonObj, "skill_value" + i);
			add.m_percent = JsonUtil.GetFloat(jsonObj, "skill_percent" + i);
			add.m_growRate = JsonUtil.GetFloat(jsonObj, "grow_rate" + i);
			add.m_interval = JsonUtil.GetFloat(jsonObj, "interval" + i);
			add.m_scope_value = JsonUtil.GetFloat(jsonObj, "skill_scope_value" + i);

			string scopeStr = JsonUtil.GetString(jsonObj, "skill_scope" + i, string.Empty);
			ArrayList list = ScopeType.MakeList(scopeStr);
			if (list.Count > 0)
			{
				add.m_scope = new ScopeType[list.Count];
				list.CopyTo (add.m_scope, 0);
			}
			array.Add(add);
		}
		
		// m_param stays null when there is no group, just as m_scope does when the scope text
		// gives no entries.
		if(array.Count > 0)
		{
			data.m_param = new AddParam[array.Count];
			array.CopyTo(data.m_param,0);
		}
		
		return data;
	}
}
