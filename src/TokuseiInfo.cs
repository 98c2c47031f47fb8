/*
 * Holds one tokusei's master data and computes its effect strength. ReadJson builds an instance
 * from a JSON row. It collects the levels of the row's tokusei_grow_id from
 * ParamWatcher.mst_tokusei_grow_array and splits them into ranges with CalcTokuseiGrow. It then
 * reads numbered fields into AddParam entries. Find looks up an id in
 * ParamWatcher.mst_tokusei_array and hands its JSON to ReadJson. CalcTokuseiPower and
 * CalcTokuseiPowerForBattle scale an effect by the levels gained past its release level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Boomlagoon.JSON;

[System.Serializable]
public class TokuseiInfo
{
	// 特性番号
	public string m_id; // 特性マスターID

	// 読み方
	public string m_reading;

	// 特性強化レベル
	public List<int> m_growLv = null;
	/// <summary>
	/// Highest level found for the grow id; ReadJson starts it at -1, so it stays -1 when no grow
	/// rows match.
	/// </summary>
	public int m_growLvMax = 0;
	/// <summary>
	/// Grow rows keyed by level; ReadJson fills it with Dictionary.Add, so two rows with the same
	/// level for one grow id throw.
	/// </summary>
	public Dictionary<int, MstTokuseiGrow> m_growLvArray = null;

	// 特性一覧
	public AddParam[] m_param = null;

	// 特性強化レベルの区切り
	public List<TokuseiGrowInfo> m_grow = null;

	[System.Serializable]
	public class AddParam
	{
		public ParamType.Type m_type;
		public float m_value; // 特性効果量
		public float m_percent; // 特性効果量（%）
		public float m_growRate; // 強化
		public float m_interval; // 連続付与間隔
		public ScopeType[] m_scope;
		public ScopeType[] m_rateup;
		public float m_scope_value;
		public float m_rateup_value;
		public string m_asset; // エフェクト
		public string m_text;
		/// <summary>
		/// Matches the numeric suffix of the JSON fields this entry was read from, starting at 1.
		/// </summary>
		public int m_no; // 何番目の特性か

		~AddParam()
		{
			if ( m_scope != null )
			{
				for ( int i = 0; i < m_scope.Length; i++ )
				{
					m_scope[i] = null;
				}
				m_scope = null;
			}
			if ( m_rateup != null )
			{
				for ( int i = 0; i < m_rateup.Length; i++ )
				{
					m_rateup[i] = null;
				}
				m_rateup = null;
			}
		}
	};

	/// <summary>
	/// Inclusive level range from m_min to m_max, built by CalcTokuseiGrow.
	/// </summary>
	public class TokuseiGrowInfo
	{
		public TokuseiGrowInfo(int min, int max)
		{
			m_min = min;
			m_max = max;
		}
		public int m_min;
		public int m_max;
	};

	~TokuseiInfo()
	{
		m_param = null;
		m_grow = null;
	}

	// 特性の効果を計算（戦闘で使われる）
	public static float CalcTokuseiPower( int tokuseiLv, float growRate, float addValue, float percent, float count, int releaseLv)
	{
		float v = 0;

		// Counts levels past the release level, never negative: level 7 with release 3 gives 4,
		// and level 2 gives 0.
		float c = Mathf.Max( 0, tokuseiLv - releaseLv );
		// Uses addValue when it is nonzero, otherwise percent: addValue 10, growRate 5, c 4 and
		// count 1 give 10 * (1 + 0.05 * 4) = 12.
		if ( addValue == 0 )
		{
			// 効果量が0ならパーセントを使う
			v = (float)(percent * ( 1 + ( growRate / 100.0 ) * c) * count);
		} else {
			v = (float)(addValue * ( 1 + ( growRate / 100.0 ) * c) * count);
		}
		return v;
	}
	// 特性の効果を計算（戦闘で使われる）
	public static float CalcTokuseiPowerForBattle( int tokuseiLv, float growRate, float baseValue, float addValue, float percent, float count, int releaseLv)
	{
		float v = CalcTokuseiPower( tokuseiLv, growRate, addValue, percent, count, releaseLv );
		// In the percent case the scaled percent becomes a share of baseValue, so 24 with
		// baseValue 500 gives 120; flat values pass through unchanged.
		if ( addValue == 0 )
		{
			// 効果量が0ならパーセントを使う
			v = (float)(baseValue * v / 100.0);
		}
		return v;
	}

	public static string FindGrowID(string id)
	{
		if ( ParamWatcher.mst_tokusei_array.ContainsKey(id) == false )
		{
			return null;
		}
		// Gives empty rather than null when the master has no grow id, so null only means the id
		// is unknown.
		return ParamWatcher.mst_tokusei_array.GetMaster(id).tokusei_grow_id ?? string.Empty;
	}

	// tokuseiidから取検索
	public static TokuseiInfo Find(string id)
	{
		if ( ParamWatcher.mst_tokusei_array.ContainsKey(id) == false )
		{
			return null;
		}
		JSONObject jsonObj = ParamWatcher.mst_tokusei_array.GetJsonObject(id);
		return ReadJson( jsonObj );
	}

	public static TokuseiInfo ReadJson(JSONObject jsonObj)
	{
		string id = JsonUtil.GetString(jsonObj, "mst_tokusei_id", string.Empty);
		// A row without a mst_tokusei_id yields null.
		if (id.Length == 0) return null;
		TokuseiInfo work = new TokuseiInfo();
		
		work.m_id = id;
		work.m_reading = JsonUtil.GetString(jsonObj, "reading", string.Empty);
		work.m_growLv = new List<int>();
		// m_growLv becomes 1, then each released level in the order index yields them, then the
		// maximum: released levels 5 and 10 with maximum 10 give 1, 5, 10, 10.
		work.m_growLv.Add( 1 ); // 先頭に1を入れておく	
		work.m_growLvArray = new Dictionary<int, MstTokuseiGrow>();
		work.m_growLvMax = -1;

		string gId = JsonUtil.GetString(jsonObj, "tokusei_grow_id", string.Empty);

		// グロースレベル
		string gIdWork;
		foreach( KeyValuePair<string, MstTokuseiGrow> item in ParamWatcher.mst_tokusei_grow_array.index) 
		{
			gIdWork = item.Value.tokusei_grow_id ?? string.Empty;
			if ( gIdWork.CompareTo( gId ) == 0 )
			{
				int isRelease = (int)item.Value.is_release;
				int level = (int)item.Value.level;
				if ( isRelease != 0 ) {
					work.m_growLv.Add( level );
				}
				work.m_growLvArray.Add( level, item.Value );
				if ( level > work.m_growLvMax )
				{
					work.m_growLvMax = level;
				}
			}
		}
		// With no matching rows this appends -1, leaving 1, -1.
		work.m_growLv.Add( work.m_growLvMax ); // 最大レベルを末尾に入れておく

		// グロース変更区切り
		work.m_grow = CalcTokuseiGrow( gId );

		// 特性
		ArrayList paramWork = new ArrayList();
		int index = 1;

		// Reads suffixes 1, 2, 3 and so on, and stops at the first missing or empty tokusei_typeN,
		// so a gap ends the list.
		while (true)
		{
			
			string type = JsonUtil.GetString(jsonObj, "tokusei_type" + index, string.Empty);
			if ( string.IsNullOrEmpty(type) ) break;
			AddParam data = new AddParam();

			data.m_type = ParamType.GetParamType(type);
			data.m_value = JsonUtil.GetFloat(jsonObj, "tokusei_value" + index, 0.0f);
			data.m_percent = JsonUtil.GetFloat(jsonObj, "tokusei_percent" + index, 0.0f);
			data.m_growRate = JsonUtil.GetFloat(jsonObj, "grow_rate" + index, 0.0f);
			data.m_interval = JsonUtil.GetFloat(jsonObj, "interval" + index, 0.0f);
			string scope = JsonUtil.GetString(jsonObj, "tokusei_scope" + index, string.Empty);
			ArrayList es = ScopeType.MakeList( scope );
			// m_scope stays null, not an empty array, when the scope string yields no entries;
			// m_rateup below follows the same rule.
			if ( es.Count > 0 )
			{	
				data.m_scope = new ScopeType[es.Count];
				es.CopyTo( data.m_scope, 0 );
			}
			
			string rateup = JsonUtil.GetString(jsonObj, "tokusei_rateup" + index, string.Empty);
			ArrayList pwRateUp = ScopeType.MakeList( rateup );
			if ( pwRateUp.Count > 0 )
			{	
				data.m_rateup = new ScopeType[pwRateUp.Count];
				pwRateUp.CopyTo( data.m_rateup, 0 );
			}
			data.m_scope_value = JsonUtil.GetFloat(jsonObj, "tokusei_scope_value" + index, 0.0f);
			data.m_rateup_value = JsonUtil.GetFloat(jsonObj, "tokusei_rateup_value" + index, 0.0f);
			data.m_asset = JsonUtil.GetString(jsonObj, "asset" + index, string.Empty);
			data.m_text = JsonUtil.GetString(jsonObj, "tokusei_text" + index, string.Empty);

			data.m_no = index;

			paramWork.Add(data);
			index++;
		}
		
		// m_param stays null when the row has no effect entries.
		if (paramWork.Count > 0)
		{
			work.m_param = new AddParam[paramWork.Count];
			paramWork.CopyTo(work.m_param, 0);
		}
	
		return work;
	}

	public static List<TokuseiGrowInfo> CalcTokuseiGrow(string id)
	{
		// Closes a range at each released level as rows arrive: levels 1 to 10 in ascending order
		// with 5 and 10 released give 1–5, 6–10, then a final 11–11.
		int min = 1;
		int lMax = 1;
		List<TokuseiGrowInfo> ret = new List<TokuseiGrowInfo>();
		string gIdWork;
		foreach( KeyValuePair<string, MstTokuseiGrow> item in ParamWatcher.mst_tokusei_grow_array.index) 
		{
			gIdWork = item.Value.tokusei_grow_id ?? string.Empty;
			if ( gIdWork.CompareTo( id ) == 0 )
			{
				int isRelease = (int)item.Value.is_release;
				int lv = (int)item.Value.level;
				if ( lv > lMax )
				{
					lMax = lv;
				}
				if ( isRelease != 0 ) {
					TokuseiGrowInfo grow = new TokuseiGrowInfo(min, lMax);
					ret.Add( grow );
					min = lMax+1;
					lMax = min;
				}
			}
		}

		// The trailing range is always added, so a grow id with no rows gives the single range
		// 1–1.
		ret.Add( new TokuseiGrowInfo(min, lMax) );
		return ret;
	}
}
