/*
 * Keeps a master table that is loaded from JSON and can be looked up by key or by position.
 * updateMaster has Unity's JsonUtility overwrite the masterJson array, then adds each row to a
 * dictionary. The dictionary key is the field whose name was given to the constructor, read from
 * the row by reflection. GetMaster, the indexer, ContainsKey and TryGetObject go through that
 * dictionary, while GetMasterByIndex, Count and enumeration read masterJson directly. MasterLv
 * reads masterJson as a level table in which row lv-1 holds level lv, and walks it to turn
 * experience into a level and a fill ratio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvnoVo
{

	[Serializable]
	public class Master<T, S> : IEnumerable where T:class
	{
		private string indexName;
		public Dictionary<S, T> index;
		public T[] masterJson;

		public Master(string json, string idname)
		{
			this.index = new Dictionary<S, T>();
			this.indexName = idname;
			this.updateMaster(json);
		}

		public Master(string idname)
		{
			this.index = new Dictionary<S, T>();
			this.indexName = idname;
		}

		public IEnumerator GetEnumerator()
		{
			return masterJson.GetEnumerator();
		}

		//マスター更新
		public void updateMaster(string json)
		{
			Type t = typeof(T);
			try
			{
				// FromJsonOverwrite writes only this object's serializable fields, so the JSON has
				// to carry its rows under a "masterJson" key. When the call throws
				// ArgumentException, the exception is swallowed and the rows already loaded stay
				// in place.
				JsonUtility.FromJsonOverwrite(json, this);
			}
			catch (ArgumentException)
			{
				//マスター更新なし
			}

			if (masterJson == null)
			{
				return;
			}
			for (int i = 0; i < masterJson.Length; i++)
			{
				// The cast unboxes the reflected value, so the field named by indexName must be
				// exactly of type S. If two rows have the same key, the later row replaces the
				// earlier one.
				index[(S)t.GetField(indexName).GetValue(masterJson[i])] = masterJson[i];
			}
		}

		//JsonObjectを返す
		public Boomlagoon.JSON.JSONObject GetJsonObject(S id)
		{
			Boomlagoon.JSON.JSONObject jsonobject;

			try
			{
				// Converts the row to JSON with JsonUtility and parses that text into a Boomlagoon
				// JSONObject. Any exception, including a missing key, makes the method return
				// null.
				jsonobject = Boomlagoon.JSON.JSONObject.Parse(JsonUtility.ToJson(index[id]));
			}
			catch (Exception)
			{
				jsonobject = null;
			}
			return jsonobject;
		}

		//指定オブジェクトの取得
		public bool TryGetObject(S key, out Boomlagoon.JSON.JSONObject o)
		{
            
			// The key is checked first so that a missing key returns false with o set to null.
			// mjDeb.Log compiles away unless MJDEB_ON is defined.
			bool fl = ContainsKey(key);
			if (fl == false)
			{
				o = null;
                mjDeb.Log("no have key = " + key);
				return false;
			}

			o = GetJsonObject(key);
			return true;
		}

        //伝統的な取得
        public T GetMaster(S id)
        {
            T ret;
            try
            {
                // A missing key throws KeyNotFoundException and a null key throws
                // ArgumentNullException; both are caught here, so the caller gets null.
                ret = index[id];
            }
            catch (Exception)
            {
                ret = null;
            }
            return ret;
        }

        //[key]で配列アクセス1
        public T this[S id]
		{
			get
			{
                return GetMaster(id);
			}
		}

		//[1]でも配列アクセスしたい
		public T GetMasterByIndex(int index)
		{
			// Any position outside 0 to Length-1 returns null instead of throwing.
			if (index < 0 || this.masterJson.Length <= index)
			{
				return null;
			}
			if (index > this.masterJson.Length)
			{
				return null;
			}
			return this.masterJson[index];
		}

		//指定の要素が存在するのか調べる
		public bool ContainsKey(S key)
		{
			return this.index.ContainsKey(key);
		}

		//数を取得
		public int Count
		{
			get { return this.masterJson.Length; }
		}
	}

	//主に経験値に対して、テーブルを引いたりするように使いたい！
	[Serializable]
	public class MasterLv<T> : Master<T,int> where T:MstLvup
	{
		/// <summary>
		/// The key field is fixed to the int field "lv".
		/// </summary>
		public MasterLv(string json)
			: base(json, "lv")
		{
		}

		/// <summary>
		/// A level maps to row lv-1, so lv 3 reads masterJson[2]; a level of 0 or less, or one past
		/// the last row, gives null.
		/// </summary>
		public T GetLvData(int lv)
		{
			if (0 < lv && lv <= masterJson.Length)
			{
				return masterJson[lv - 1];
			}
			return null;
		}

		//現在Lvでの必要経験値を返す
		public int GetExpInLv(int lv)
		{
			// A level of 0 or less gives 0, and a level above the table is clamped to the last
			// row. For example, lv 9 on a 5-row table returns row 5's exp.
			if (lv <= 0)
			{
				return 0;
			}

			if (masterJson.Length < lv)
			{
				lv = masterJson.Length;
			}

			return masterJson[lv - 1].exp;
		}

		//経験値からLvを導き出す処理、該当が無い場合はdefaultLvが返ってくる
		//newbieの魔法科キャラクリ用
		public int GetLvInExp (int exp, int defaultLv=1)
		{
			int lv = 1;
			   
			T lvup = GetLvDataInExp (ref lv, exp);

			if (lvup != null) {
				return lvup.lv;
			} else {
				return defaultLv;			
			}

		}
			
		/// <summary>
		/// Starting from the lv passed in, this raises lv while the next row's exp is no more than
		/// exp, and leaves lv at the reached level. For example, with thresholds 0, 10 and 30 and
		/// exp 15, lv goes from 1 to 2 and stops because 30 is more than 15.
		/// </summary>
		public T GetLvDataInExp(ref int lv, int exp)
		{
			if (masterJson == null) {
				return null;
			}
			while (lv <= masterJson.Length)
			{
				// レベルの突破を確認する
				T next = GetLvData(lv + 1);
				if (next == null)
				{
					break; // 次が無い状態
				}
				if (next.exp <= exp)
				{
					lv++; // 経験値達成
				}
				else
				{
					break; // 経験値未達
				}
			}
			return GetLvData(lv);
		}


		/// <summary>
		/// Returns the fraction of the way from the current level's exp to the next level's exp,
		/// capped at 1.0, and sets rest to the experience still missing. For example, from 10 to 30
		/// with exp 15 the result is 0.25 and rest is 15. At the last level, or when no row is
		/// found, both are 0.
		/// </summary>
		public double CulcFillAmount(ref int lv, double exp,out double rest)
		{

			T lvup = GetLvDataInExp(ref lv, (int)exp);
			if(lvup == null)
			{
				rest = 0.0;
				return 0.0;
			}
			
			T lvNext = GetLvData(lv + 1);
			if(lvNext == null)
			{
				rest = 0.0;
				return 0.0;
			}
			double from = lvup.exp;
			double to = lvNext.exp;
			double rate = (exp - from) / (to - from);
			if (rate > 1.0) 
			{
				rate = 1.0;
			}
			rest = to - exp;
			return rate;
		}
	}
}
