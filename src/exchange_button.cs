/*
 * Fills one exchange row from a JSON object: title, text, point cost, item id, exchange count and
 * limit, and URL. It enables or disables the exchange button based on how much of the needed item
 * Ranking.excNeedItem says is held and on the remaining exchanges. It then looks up the item's
 * display name and unit, and picks the row's picture. The picture is the asset name, a persona
 * card, or an item icon found among the rewards. SetTex later shows the loaded texture according
 * to the chosen mode. The two click handlers pass the whole row to the root, which reads its
 * public fields.
 */
using Boomlagoon.JSON;
using System;
using UnityEngine;

public class exchange_button : ranking_button_texelem
{
	public Card m_cardBase;

	public UITexture m_itemTexture;

	public UILabel m_name;

	public UILabel m_itemName;

	public UILabel m_point;

	public UILabel m_comment;

	public UIButton m_button;

	public GameObject m_limitGO;

	public UILabel m_limitText;

	public UILabel m_unit;

	public string privilegeID;

	public string itemID;

	public int point;

	public int count;

	public int limit;

	public string url;

	public RewardInfo.CardAdditionalInfo cardAdditionalInfo;

	private exchange_button.DispMode dispmode;

	public exchange_button()
	{
	}

	public override void OnDestroy()
	{
		this.m_cardBase = null;
		this.m_itemTexture = null;
		this.m_name = null;
		this.m_itemName = null;
		this.m_point = null;
		this.m_comment = null;
		this.m_button = null;
		this.m_limitGO = null;
		this.m_limitText = null;
		this.m_unit = null;
		this.cardAdditionalInfo = null;
		base.OnDestroy();
	}

	private void Awake()
	{
        this.m_itemTexture.gameObject.SetActive(false);
        this.m_cardBase.gameObject.SetActive(false);
    }

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Chooses texname and dispmode. A non-empty assetname is used as is. Otherwise the rewards are
	/// scanned in order and the first one yielding a name wins, with "pack" as the final fallback.
	/// </summary>
	private void initSubSelectImageDownload(JSONObject jo)
	{
		string str = jo.GetString("assetname");
		if (string.IsNullOrEmpty(str))
		{
			// Null marks "nothing chosen yet" for the scan below.
			this.texname = null;
			JSONArray jsonarray;
			if (jo.TryGetArray("rewards", out jsonarray))
			{
				foreach (JSONValue jsonvalue in jsonarray)
				{
					// A non-card reward contributes the asset name of its item if the item is
					// known and nothing has been chosen yet.
					RewardInfo.Type type = RewardInfo.GetType(jsonvalue.Obj.GetString("reward_type"));
					if (type != RewardInfo.Type.Card)
					{
						ItemInfo itemInfo = ItemInfo.Find(jsonvalue.Obj.GetString("name"));
						if (itemInfo != null && this.texname == null)
						{
							this.texname = itemInfo.m_assetName;
						}
					}
					else
					{
						string str2 = jsonvalue.Obj.GetString("name");
						PersonalityInfo personalityInfo = PersonalityInfo.Find(str2);
						// A known persona switches to card mode and returns at once, skipping the
						// Tex assignment at the end.
						if (personalityInfo != null)
						{
							this.cardAdditionalInfo = new RewardInfo.CardAdditionalInfo(jsonvalue.Obj);
                            this.m_itemTexture.gameObject.SetActive(false);
                            this.m_cardBase.gameObject.SetActive(true);
                            this.m_cardBase.m_loading.enabled = true;
							this.m_cardBase.InitInfo(personalityInfo, this.cardAdditionalInfo.m_speed, this.cardAdditionalInfo.m_lv, this.cardAdditionalInfo.m_power, -1, false);
							this.m_cardBase.SetElementTypeSprite(personalityInfo, false);
							this.texname = string.Empty + personalityInfo.m_cardImageName + "_m";
							this.dispmode = exchange_button.DispMode.Card;
							return;
						}
						// An unknown persona still stops the scan, using the generic card icon.
						if (this.texname == null)
						{
							this.texname = "icon_card";
						}
					}
					// Rewards whose item is unknown leave texname null, so the scan moves on to
					// the next reward.
					if (this.texname != null)
					{
						break;
					}
				}
			}
			// No rewards array, or no reward that matched, falls back to "pack".
			if (this.texname == null)
			{
				this.texname = "pack";
			}
		}
		else
		{
			this.texname = str;
		}
		this.dispmode = exchange_button.DispMode.Tex;
	}

	public void Init(JSONObject jo, bool isButtonON = false)
	{
		this.m_name.text = JSONObject.DecodeUTF(jo.GetString("title"));
		this.m_comment.text = JSONObject.DecodeUTF(jo.GetString("text"));
		this.privilegeID = jo.GetString("mst_privilege_id");
		this.point = (int)jo.GetNumber("need_point");
		this.itemID = jo.GetString("mst_item_id");
		double num;
		// A missing ex_count or ex_limit becomes 0. A limit of 0 means no limit and hides the
		// limit display below.
		if (jo.TryGetNumber("ex_count", out num))
		{
			this.count = (int)num;
		}
		else
		{
			this.count = 0;
		}
		if (jo.TryGetNumber("ex_limit", out num))
		{
			this.limit = (int)num;
		}
		else
		{
			this.limit = 0;
		}
		string str;
		if (jo.TryGetString("url", out str))
		{
			this.url = str;
		}
		else
		{
			this.url = null;
		}
		this.m_point.text = string.Empty + this.point;
		if (this.m_button != null)
		{
			// isButtonON forces the button on. Otherwise it is disabled when the held count of
			// itemID in Ranking.excNeedItem is below the point cost.
			if (isButtonON)
			{
				this.m_button.isEnabled = true;
			}
			else if (Ranking.excNeedItem[this.itemID].count < this.point)
			{
				this.m_button.isEnabled = false;
			}
			else
			{
				this.m_button.isEnabled = true;
			}
			// The limit check runs after the cost check and can still disable a forced-on button.
			// With limit 3 and count 1 it shows "あと2回" and stays enabled; with count 3 it shows
			// "あと0回" and is disabled.
			if (this.limit != 0)
			{
				if (this.count >= this.limit)
				{
					this.m_button.isEnabled = false;
				}
                this.m_limitGO.SetActive(true);
				this.m_limitText.text = "あと" + (this.limit - this.count) + "回";
			}
			else
			{
                this.m_limitGO.SetActive(false);
			}
		}
		// This default label stays if itemID is not in mst_item_array, and the unit label is then
		// left unchanged.
		this.m_itemName.text = "交換アイテム";
		JSONObject jsonobject;
		if (ParamWatcher.mst_item_array.TryGetObject(this.itemID, out jsonobject))
		{
			this.m_itemName.text = string.Empty + jsonobject.GetString("name");
			if (this.m_unit != null)
			{
				this.m_unit.text = string.Empty + jsonobject.GetString("unit");
			}
		}
		this.initSubSelectImageDownload(jo);
	}

	/// <summary>
	/// m_root is the field inherited from ranking_button_texelem.
	/// </summary>
	public void OnClickInfo()
	{
		this.m_root.OnCallInfoButton(this);
	}

	public void OnClickExchange()
	{
		this.m_root.OnCallExchangeButton(this);
	}

	public override void SetTex(Texture2D tex)
	{
		exchange_button.DispMode dispMode = this.dispmode;
		if (dispMode != exchange_button.DispMode.Card)
		{
			if (dispMode == exchange_button.DispMode.Tex)
			{
                this.m_itemTexture.gameObject.SetActive(true);
                this.m_itemTexture.mainTexture = tex;
			}
		}
		else
		{
            this.m_cardBase.m_loading.enabled = false;
			this.m_cardBase.SetTex(tex);
		}
		base.SetTex(tex);
	}

	public enum DispMode
	{
		Default,
		Card,
		Tex
	}
}
