/*
 * Builds one ranking row from a JSON object. It stores user and persona data and shows the rank: a
 * sprite for the top three, a number otherwise. It can swap the player-rank widget for a fresh
 * instance of a prefab, then fills in name, points and greeting. Finally it starts a coroutine
 * that loads the card thumbnail after Init returns. OnClickInfo opens the FriendData scene
 * additively for this row's user, gated by flags on the shared Ranking root.
 */
using Boomlagoon.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class article_button : MonoBehaviour
{
	public Card m_cardBase;

	public UILabel m_name;

	public UILabel m_point;

	public UILabel m_number;

	public UILabel m_comment;

	public UILabel m_question;

	public UILabel m_comment_only;

	public UISprite[] m_ranks;

	public Transform m_cardPostion;

	public string usercode;

	public string personaID;

	/// <summary>
	/// Raw experience values are kept and turned into levels only when the card loads.
	/// </summary>
	private int personaExp;

	private int speedExp;

	public Ranking m_root;

	public GameObject m_playerrank_position;

	public playerrank_assets2 m_playerRank;

	private int userID = -1;

	public article_button()
	{
	}

	private void OnDestroy()
	{
		this.m_cardBase = null;
		this.m_name = null;
		this.m_point = null;
		this.m_number = null;
		this.m_comment = null;
		this.m_question = null;
		this.m_comment_only = null;
		this.m_ranks = null;
		this.m_cardPostion = null;
		this.m_root = null;
		this.m_playerrank_position = null;
		this.m_playerRank = null;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Turns the stored experience into speed and persona levels through the level-up tables. It
	/// waits for the card to initialise, then sets the element type and hides the loading
	/// indicator.
	/// </summary>
	private IEnumerator initSubSelectImageDownload()
	{
		this.m_cardBase.m_loading.enabled = true;
		int lv = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(this.speedExp, 1);
		int i = ParamWatcher.mst_lvup_persona_array.GetLvInExp(this.personaExp, 1);
		yield return base.StartCoroutine(this.m_cardBase.InitSync2(this.personaID, lv, i, ParamWatcher.GetPersonaBoost(this.personaID, i), -1, Card.ThumbTypeClass.ThumbType.MID));
		this.m_cardBase.SetElementType(this.personaID, false);
		this.m_cardBase.m_loading.enabled = false;
		yield break;
	}

	public void Init(JSONObject jo, GameObject rgo = null)
	{
		this.userID = (int)jo.GetNumber("user_id");
		this.usercode = jo.GetString("user_code");
		this.personaID = jo.GetString("mst_persona_id");
		this.personaExp = (int)jo.GetNumber("persona_exp");
		this.speedExp = (int)jo.GetNumber("persona_spd_exp");
		// Ranks below 4 enable a sprite, so rank 2 enables m_ranks[1]. Rank 4 and above are
		// written as text, for example "7".
		int num = (int)jo.GetNumber("rank");
		if (num < 4)
		{
			if (num <= this.m_ranks.Length)
			{
                this.m_ranks[num - 1].enabled = true;
			}
		}
		else
		{
			this.m_number.text = string.Empty + num;
		}
		// A rank_point of -1 means the field is absent and the player-rank widget is left alone.
		// When the field is present, rgo is instantiated, so callers must pass a prefab.
		int intOrDef = JsonUtil.GetInt(jo, "rank_point", -1);
		if (intOrDef != -1)
		{
			GameObject gameObject = this.m_playerRank.gameObject.transform.parent.gameObject;
			GameObject gameObject2 = UnityEngine.Object.Instantiate(rgo, Vector3.zero, Quaternion.identity) as GameObject;
			playerrank_assets2 component = gameObject2.GetComponent<playerrank_assets2>();
			if (component != null)
			{
				// The new instance takes the old widget's place under the same parent, and the old
				// widget is destroyed.
				gameObject2.transform.parent = gameObject.transform;
				gameObject2.transform.localScale = Vector3.one;
				gameObject2.transform.localPosition = Vector3.zero;
				UnityEngine.Object.Destroy(this.m_playerRank.gameObject);
				this.m_playerRank = component;
			}
			else
			{
				// If the prefab has no playerrank_assets2, the instance is discarded and the
				// existing widget is kept.
				UnityEngine.Object.Destroy(gameObject2);
			}
			if (this.m_playerRank != null)
			{
				this.m_playerRank.SetRank(intOrDef, true, false);
			}
		}
		this.m_name.text = JSONObject.DecodeUTF(jo.GetString("nickname"));
		this.m_point.text = string.Empty + (int)jo.GetNumber("point");
		string str;
		// The greeting is optional; without it the three greeting labels are left as they were.
		if (jo.TryGetString("salutation", out str))
		{
			str = JSONObject.DecodeUTF(str);
			FriendData.dispSalutation(str, this.m_question, this.m_comment, this.m_comment_only);
		}
		base.StartCoroutine(this.initSubSelectImageDownload());
	}

	/// <summary>
	/// Clicks are ignored while the root is returning, loading or already handling a selection.
	/// </summary>
	public void OnClickInfo()
	{
		if (this.m_root.isReturnOK)
		{
			return;
		}
		if (this.m_root.isLoading)
		{
			return;
		}
		if (this.m_root.isItemSelect)
		{
			return;
		}
		// Setting the flag here makes a second tap ignored. It is not cleared in this class.
		this.m_root.isItemSelect = true;
		SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
		// These statics are set before loading the scene so the FriendData scene can read which
		// user to show and in which mode.
		FriendData.s_friendUID = this.userID;
		FriendData.s_DialogMode = FriendData.DialogMode.DM_RANKING;
		Application.LoadLevelAdditive("FriendData");
	}
}
