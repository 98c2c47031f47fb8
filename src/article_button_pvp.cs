/*
 * Fills one PvP ranking row from a JSON object. Awake finds the colour tweens on the deck-level
 * label and records which belongs to tween group 0 (normal) and which to group 1 (strong). Init
 * then fills the user data, rank text, name, points, greeting and deck level. It picks the strong
 * or normal look by comparing the row's deck level with Ranking.s_DeckLevelNum. The card image is
 * not loaded by Init; callers start it with LoadImage, which can run a callback when done. A press
 * picks this user as an opponent and a long press opens the profile, both gated by flags on the
 * shared Ranking root.
 */
using Boomlagoon.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class article_button_pvp : MonoBehaviour
{
	public UISprite m_cover;

	public Card m_cardBase;

	public UILabel m_name;

	public UILabel m_point;

	public UILabel m_number;

	public UILabel m_comment;

	public UILabel m_question;

	public UILabel m_comment_only;

	public string usercode;

	public string personaID;

	private int personaExp;

	private int speedExp;

	public Ranking m_root;

	public int m_DeckLevelNum;

	/// <summary>
	/// Colour tweens on the deck-level label, indexed through the two group indices below.
	/// </summary>
	private TweenColor[] deckLevelColors;

	public GameObject m_playerrank_position;

	public playerrank_assets2 m_playerRank;

	public UILabel m_ranking;

	private int userID = -1;

	/// <summary>
	/// These stay -1 until Awake finds a tween in the matching group.
	/// </summary>
	private int deckLevelStrongIndex = -1;

	private int deckLevelNormalIndex = -1;

	public article_button_pvp()
	{
	}

	private void OnDestroy()
	{
		this.m_cover = null;
		this.m_cardBase = null;
		this.m_name = null;
		this.m_point = null;
		this.m_number = null;
		this.m_comment = null;
		this.m_question = null;
		this.m_comment_only = null;
		this.m_root = null;
		this.deckLevelColors = null;
		this.m_playerrank_position = null;
		this.m_playerRank = null;
		this.m_ranking = null;
	}

	private void Awake()
	{
		// Every tween is disabled here so that only the one Init chooses plays. If two tweens
		// share a group, the later index wins.
		this.deckLevelColors = this.m_number.gameObject.GetComponents<TweenColor>();
		if (this.deckLevelColors != null)
		{
			for (int i = 0; i < this.deckLevelColors.Length; i++)
			{
                this.deckLevelColors[i].enabled = false;
				TweenColor tweenColor = this.deckLevelColors[i];
				int tweenGroup = tweenColor.tweenGroup;
				if (tweenGroup != 0)
				{
					if (tweenGroup == 1)
					{
						this.deckLevelStrongIndex = i;
					}
				}
				else
				{
					this.deckLevelNormalIndex = i;
				}
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Same loading steps as the ranking row, but act runs only after the card is ready and the
	/// loading indicator is hidden.
	/// </summary>
	private IEnumerator initSubSelectImageDownload(Action act)
	{
		this.m_cardBase.m_loading.enabled = true;
		int lv = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(this.speedExp, 1);
		int i = ParamWatcher.mst_lvup_persona_array.GetLvInExp(this.personaExp, 1);
		yield return base.StartCoroutine(this.m_cardBase.InitSync2(this.personaID, lv, i, ParamWatcher.GetPersonaBoost(this.personaID, i), -1, Card.ThumbTypeClass.ThumbType.MID));
		this.m_cardBase.SetElementType(this.personaID, false);
		this.m_cardBase.m_loading.enabled = false;
		if (act != null)
		{
			act();
		}
		yield break;
	}

	/// <summary>
	/// Init does not start the image load, so callers must call this method to show the card.
	/// </summary>
	public void LoadImage(Action act)
	{
		base.StartCoroutine(this.initSubSelectImageDownload(act));
	}

	public void Init(JSONObject jo, GameObject rgo = null)
	{
		this.userID = (int)jo.GetNumber("user_id");
		this.usercode = jo.GetString("user_code");
		this.personaID = jo.GetString("mst_persona_id");
		this.personaExp = (int)jo.GetNumber("persona_exp");
		this.speedExp = (int)jo.GetNumber("persona_spd_exp");
		// A missing or non-positive rank gives empty text. Rank 12 shows "12位".
		int intOrDef = JsonUtil.GetInt(jo, "rank", 0);
		if (intOrDef > 0)
		{
			this.m_ranking.text = string.Empty + intOrDef + "位";
		}
		else
		{
			this.m_ranking.text = string.Empty;
		}
		this.m_name.text = JSONObject.DecodeUTF(jo.GetString("nickname"));
		this.m_point.text = string.Empty + (int)jo.GetNumber("point");
		string str;
		if (jo.TryGetString("salutation", out str))
		{
			str = JSONObject.DecodeUTF(str);
			FriendData.dispSalutation(str, this.m_question, this.m_comment, this.m_comment_only);
		}
		this.m_DeckLevelNum = (int)jo.GetNumber("deck_level");
        this.m_number.text = string.Empty + this.m_DeckLevelNum;
        // The row counts as strong only when its deck level is strictly higher than the reference.
        // With a reference of 30, level 31 is strong and level 30 is normal. The indices come from
        // Awake, so Awake must have run.
        if (this.m_DeckLevelNum > Ranking.s_DeckLevelNum)
        {
            this.m_cover.spriteName = "deck_strong";
            this.deckLevelColors[this.deckLevelStrongIndex].enabled = true;
        }
        else
        {
            this.m_cover.spriteName = "deck_normal";
            this.deckLevelColors[this.deckLevelNormalIndex].enabled = true;
        }
    }

	private void OnPrePressItem(GameObject go)
	{
	}

	private void OnPressItem(GameObject go)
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
		// If the player has too little BP for the selected mission, the root opens the BP-recovery
		// flow and nothing is selected.
		if (Mission_Top2.s_selectBP > ParamWatcher.player2.bp)
		{
			this.m_root.SendMessage("OnClickBPRecover");
			return;
		}
		// The flag is set before the search so other rows ignore input meanwhile.
		this.m_root.isItemSelect = true;
		GameObject gameObject = GameObject.Find("Mission_enemySelect");
		if (gameObject != null)
		{
			SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
			SceneLoader.s_inst.FadeOut(0.2f);
			// The statics are set before the message is sent because the handler reads them.
			TeamInfo.s_selectSupport = this.userID;
			Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_PVPDECK;
			gameObject.SendMessage("OnCallFromRankingDisp");
			// The scroll position is saved so the list can be restored on return.
			this.m_root.SaveScrPos();
		}
		else
		{
			// With no enemy-select object, the flag is cleared so the rows stay usable.
			this.m_root.isItemSelect = false;
		}
	}

	private void OnReleaseItem(GameObject go)
	{
	}

	/// <summary>
	/// A long press opens this user's profile in PvP dialog mode instead of selecting an opponent.
	/// </summary>
	private void OnLongPressItem(GameObject go)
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
		this.m_root.isItemSelect = true;
		SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
		FriendData.s_friendUID = this.userID;
		FriendData.s_DialogMode = FriendData.DialogMode.DM_PVP;
		Application.LoadLevelAdditive("FriendData");
	}

	private void OnLongReleaseItem(GameObject go)
	{
	}

	private void OnDragPressItem(GameObject go)
	{
	}
}
