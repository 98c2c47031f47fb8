/*
 * Player profile dialog. init blanks the labels, marks loading and starts a coroutine that calls
 * the playerdetail endpoint. It passes the parsed reply to ParamWatcher and fills the labels from
 * ParamWatcher and the player_detail object. OnClickReturn is ignored while loading and otherwise
 * asks EventTerget to close the dialog.
 */
using UnityEngine;
using System.Collections;
using System;
using Boomlagoon.JSON;

public class window_playerinformation : MonoBehaviour
{
	public UILabel m_battlenumber;
	public UILabel m_cardallnumber;
	public UILabel m_cardnumber;
	public UILabel m_communication;
	public UILabel m_derenumber;
	public UILabel m_friendallnumber;
	public UILabel m_friendnumber;
	public UILabel m_playerID;
	public UILabel m_playername;
	public UILabel m_playingdays;
	public UILabel m_startday;
	public UILabel m_startmonth;
	public UILabel m_startyear;
	public UILabel m_supportpoint;
	public UILabel m_winningaverage;
	public UILabel m_winnumber;


	private GameObject m_EventTerget;
	/// <summary>
	/// Starts true so Return works before init is ever called.
	/// </summary>
	private bool isInitDone = true;

	void OnDestroy()
	{
		m_battlenumber = null;
		m_cardallnumber = null;
		m_cardnumber = null;
		m_communication = null;
		m_derenumber = null;
		m_friendallnumber = null;
		m_friendnumber = null;
		m_playerID = null;
		m_playername = null;
		m_playingdays = null;
		m_startday = null;
		m_startmonth = null;
		m_startyear = null;
		m_supportpoint = null;
		m_winningaverage = null;
		m_winnumber = null;

		m_EventTerget = null;
	}

	
	IEnumerator _init_EndPoints()
	{
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.playerdetail(),
		                                        (int st, string _txt) => { txt = _txt; }, true));
		// The status code is ignored, so a failed request still reaches SetData whenever the text
		// that came back parses as JSON.
		JSONObject jo = JSONObject.Parse(txt);
		// An unparsable reply leaves the labels blank, but _init still marks loading as done.
		if (jo == null)
		{
			yield break;
		}
		ParamWatcher.SetData(jo);
		
		m_playerID.text = ParamWatcher.player.GetString("user_code");
		m_playername.text = ParamWatcher.player.GetString("nickname");
		m_supportpoint.text = ParamWatcher.GetItemCount("support_point").ToString();
		// Shown as current friends over the friend limit, for example "12 / 50 人".
		m_friendnumber.text = ParamWatcher.friendStatus.GetNumber("friends_count").ToString() + " / " + ParamWatcher.friendStatus.GetNumber("max_friends").ToString() + " 人";
		
		JSONObject ret = JSONObject.Parse(txt);
		JSONObject detail;
		if (ret.TryGetObject("player_detail", out detail))
		{
			double battle_num;
			detail.TryGetNumber("battle_num", out battle_num);
			double win_num;
			detail.TryGetNumber("win_num", out win_num);
			m_winnumber.text = (win_num).ToString() + " 回";
			
			// battle_num and win_num are reused here for the maximum and current persona counts,
			// so the label reads current over maximum.
			detail.TryGetNumber("max_persona_num", out battle_num);
			detail.TryGetNumber("curr_persona_num", out win_num);
			m_cardnumber.text = (win_num).ToString() + " / " + (battle_num).ToString() + " 枚";

			detail.TryGetNumber("commu_num", out battle_num);
			m_communication.text = (battle_num).ToString() + " 回";
			detail.TryGetNumber("dere_num", out battle_num);
			m_derenumber.text = (battle_num).ToString() + " 回";

			double start_date;
			detail.TryGetNumber("play_start_date", out start_date);
			// play_start_date is taken as milliseconds since the Unix epoch. Multiplying by 10000
			// gives ticks, and 621355968000000000 is the tick count of 1970-01-01 UTC.
			DateTime startdate = new DateTime((long)(start_date * 10000d) + 621355968000000000L, DateTimeKind.Utc).ToLocalTime();
			DateTime startdateajast = startdate;
			// Local times from 00:00 to before 05:00 count as the previous day. For example, 03:00
			// on the 10th becomes the 9th.
			if (startdateajast.Hour >= 0 && startdateajast.Hour < 5)
			{
				TimeSpan ts = new TimeSpan(1, 0, 0, 0);
				startdateajast = startdateajast - ts;
			}
			startdateajast = new DateTime(startdateajast.Year, startdateajast.Month, startdateajast.Day, 5, 0, 0); // 月日基準は日本時間5時から24時まで
			// Ticks divided by 10000 give milliseconds, and dividing by 1000 gives seconds since
			// the adjusted 05:00 start.
			long progressDate = (ParamWatcher.GetDateTimeUtcNow().ToLocalTime().Ticks - startdateajast.Ticks) / 10000 / 1000; // 経過日数（秒）
			DateTime startdate_local = startdate.ToLocalTime();
			// The date shown is the unadjusted start. The day number is whole elapsed days plus
			// one. For example, 129600 seconds is 1 day, so it shows "2 日目".
			m_playingdays.text = "" + startdate_local.Year + " 年 " + startdate_local.Month + " 月 " + startdate_local.Day + " 日 " + "( " + ((int)Mathf.Floor((float)(progressDate / 60 / 60 / 24)) + 1) + " 日目" + " )";
		}
		yield return true;
	}
	IEnumerator _init()
	{
		yield return StartCoroutine(_init_EndPoints());
		// This runs even when the request coroutine stops early, so Return is never left blocked.
		isInitDone = true;
	}
	public void init()
	{
		isInitDone = false;
		
		m_playerID.text = string.Empty;
		m_playername.text = string.Empty;
		m_supportpoint.text = string.Empty;
		m_friendnumber.text = string.Empty;
		m_winnumber.text = string.Empty;
		m_cardnumber.text = string.Empty;
		m_communication.text = string.Empty;
		m_derenumber.text = string.Empty;
		m_playingdays.text = string.Empty;
		
		StartCoroutine(_init());
	}
	
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	/// <summary>
	/// Target object that receives OnClickCloseDialg.
	/// </summary>
	public GameObject EventTerget { get { return m_EventTerget; } set { m_EventTerget = value; } }
	
	public void OnClickReturn()
	{
		if (!isInitDone) {
			return;
		}

		if (m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnClickCloseDialg", this.gameObject);
		}
	}
}
