/*
 * Fetches shop data from the server and derives the player's monthly spending cap by age.
 * init_EndPoints requests shop_items, caches the reply in m_jsontext and calls UpdateParam.
 * UpdateParam reads the age segments and birth data, then sets m_age, m_remainderMax and
 * m_remainder. LoadShopTop and Return pass a result back to whichever object opened the shop
 * scene.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;
using System.Collections.Generic;

public class ShopInfo : MonoBehaviour
{

	[SerializeField]
	public string m_text_iPhone;

	[SerializeField]
	public string m_text_Android;

	[SerializeField]
	public int m_chargeMonth;

	[SerializeField]
	public int m_remainderMax;

	public int m_ageLowMaxRemainder = 4;

	public int m_ageHIGMaxRemainder = 6;

	public int m_ageFREEMaxRemainder = -1;

	public int m_remainder = -1;


	public string m_jsontext;
	
	public GameObject m_ReturnCallGameObject;
	public string m_ReturnCallMethodName;

	public int m_shopStatus;

	public enum ageLevel
	{
		NONE = -1,
		LOW,
		HIGH,
		FREE,
	}

	public ageLevel m_age = ageLevel.NONE;

	public static ShopInfo s_inst = null;

	void OnDestroy()
	{
		m_ReturnCallGameObject = null;
	}
	
	// Use this for initialization
	void Awake ()
	{
		// The first instance becomes s_inst, and later instances leave it pointing at the first.
		if (s_inst == null) 
		{
			s_inst = this;
		}
	}
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// With force false, a cached m_jsontext is reused and no request is sent. Statuses 0 and 2209
	/// count as success. Any other status shows its error dialog if one exists, waits frame by
	/// frame until it closes, then goes home without updating the cache.
	/// </summary>
	public IEnumerator init_EndPoints(bool force = true)
	{

		if(force == true)
		{
			m_jsontext = null;
		}
		if(string.IsNullOrEmpty(m_jsontext) == true)
		{
			string txt = string.Empty;
			yield return StartCoroutine (EndPoints.s_inst.ExCall(
			EndPoints.s_inst.shop_items(),
			(int _st, string _txt) =>
			{
				m_shopStatus = _st ;
				txt = _txt;
			}, true));
			if (m_shopStatus != 0 && m_shopStatus != 2209 )
			{
				MsgDlgCore.TextData textData = ErrDlg.FindSAErr(m_shopStatus);
				if (textData != null)
				{
					bool dlgClose = false;
					ErrDlg.Open(textData, (result) => {
						dlgClose = true;
					});
					while(dlgClose == false)
					{
						yield return null;
					}
				}
				SceneLoader.GoHomeWithLogin();
			}else
			{
				m_jsontext = txt;

				UpdateParam();
			}
		}
		yield return true;
	}

	public void LoadShopTop(GameObject go ,string method)
	{
		m_ReturnCallGameObject = go;
		m_ReturnCallMethodName = method;
		// Return sends its message to the target and method stored here, so they must be set
		// before the loaded scene calls Return.
		Application.LoadLevelAdditive ("ShopTop");
	}
	public void Return(GameObject go)
	{
		if(m_ReturnCallGameObject != null && m_ReturnCallMethodName != null)
		{	
			m_ReturnCallGameObject.SendMessage(m_ReturnCallMethodName, go);
		}
	}












	private class Segment
	{
		public int m_max_age = 0;
		public int m_max_charge = 0;
	}



	/// <summary>
	/// Segments are sorted by max_charge_money in ascending order. Each max_age is an upper bound
	/// and the previous one is the lower bound. Example: segments (15, 5000) and (19, 10000) with
	/// age 17 skip the first because 17 &gt; 15 and match the second, giving HIGH and 10000. With
	/// 3000 charged this month, m_remainder is 7000. An age above every segment leaves FREE with
	/// m_remainderMax -1.
	/// </summary>
	public void UpdateParam()
	{
		JSONObject jsonObj = JSONObject.Parse(m_jsontext);
		JSONArray segments;
		if(jsonObj.TryGetArray("segments",out segments))
		{
			List<Segment> seg_array = new List<Segment>();
			for (int i = 0; i < segments.Length; i++)
			{
				Segment seg = new Segment ();
				seg.m_max_age = JsonUtil.GetInt (segments [i].Obj, "max_age", 0);
				seg.m_max_charge = JsonUtil.GetInt (segments [i].Obj, "max_charge_money", 0);
				seg_array.Add (seg);
			}
			seg_array.Sort(delegate(Segment a, Segment b)
			{
				return(a.m_max_charge - b.m_max_charge);
			});

			if(seg_array.Count > 0)
			{

				m_ageLowMaxRemainder = seg_array[0].m_max_charge;
				if(seg_array.Count > 1)
				{

					m_ageHIGMaxRemainder = seg_array[1].m_max_charge;
				}
			}
			double birth_year;
			if(jsonObj.TryGetNumber("birth_year",out birth_year))
			{
				int birth_year_inc = (int)birth_year;
				if(birth_year_inc == 0)
				{
					m_age = ageLevel.NONE;
				}else
				{
					// An age of 0 is worked out from the current year minus birth_year, minus one
					// more when the current month comes before birth_month, which defaults to 12.
					int age = JsonUtil.GetInt (jsonObj, "age", -1);
					if(age == 0)
					{
						int birth_month = JsonUtil.GetInt (jsonObj, "birth_month", 12);
						age = System.DateTime.Now.Year - birth_year_inc;
						if(System.DateTime.Now.Month < birth_month)
						{
							age --;
						}
					}
					if (age >= 0 && seg_array.Count > 0)
					{
						m_age = ageLevel.FREE;
						m_remainder = -1;
						m_remainderMax = -1;
						int ageLow = -1;
						for (int i = 0; i < seg_array.Count; i++)
						{
							if (ageLow < age && age <= seg_array [i].m_max_age)
							{
								m_age = (ageLevel)i;
								m_remainderMax = seg_array [i].m_max_charge;
								break;
							}
							ageLow = seg_array [i].m_max_age;
						}
					}
				}
			}

		}
		m_chargeMonth = JsonUtil.GetInt(jsonObj, "charge_money_this_month", m_chargeMonth);
		
		m_remainder = m_remainderMax - m_chargeMonth;
	}
}
