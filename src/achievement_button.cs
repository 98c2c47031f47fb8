/*
 * Fills one achievement row from a JSON object: title, reward text and a cleared marker. It also
 * picks how the row's picture is shown: a persona card or a plain texture. The chosen name goes
 * into texname and the mode into dispmode. SetTex later routes a loaded texture by that mode, so
 * Init must run first. If neither a persona nor a texture name is found, the mode stays Default
 * and SetTex only marks the texture as set in the base class.
 */
using Boomlagoon.JSON;
using UnityEngine;

public class achievement_button : ranking_button_texelem
{
	public Card m_cardBase;

	public UITexture m_itemTexture;

	public UILabel m_title;

	public UILabel m_reward;

	public UILabel m_date;

	public GameObject m_clear;

	private achievement_button.DispMode dispmode;

	public achievement_button()
	{
	}

	public override void OnDestroy()
	{
		this.m_cardBase = null;
		this.m_itemTexture = null;
		this.m_title = null;
		this.m_reward = null;
		this.m_date = null;
		this.m_clear = null;
		base.OnDestroy();
	}

	/// <summary>
	/// Both picture holders stay hidden until Init or SetTex decides which one to show.
	/// </summary>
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

	public void Init(JSONObject jo)
	{
		this.m_title.text = JSONObject.DecodeUTF(jo.GetString("list_title"));
		this.m_reward.text = JSONObject.DecodeUTF(jo.GetString("list_reward"));
		// The cleared marker is only ever switched on here, never back off.
		if (jo.GetBoolean("achieve"))
		{
            this.m_clear.SetActive(true);
		}
		this.texname = string.Empty;
		string str;
		if (!jo.TryGetString("list_persona_id", out str))
		{
			str = string.Empty;
		}
		// A persona id takes priority over list_texture_name. If the id is present but
		// PersonalityInfo.Find returns null, texname stays empty and the texture name is not
		// consulted.
		if (!string.IsNullOrEmpty(str))
		{
			PersonalityInfo personalityInfo = PersonalityInfo.Find(str);
			if (personalityInfo != null)
			{
                this.m_itemTexture.gameObject.SetActive(false);
                this.m_cardBase.gameObject.SetActive(true);
                this.m_cardBase.m_loading.enabled = true;
				this.m_cardBase.InitInfo(personalityInfo, personalityInfo.m_spdDefault, 1, ParamWatcher.GetPersonaBoost(personalityInfo.m_id, 1), -1, false);
				this.m_cardBase.SetElementTypeSprite(personalityInfo, false);
				// The medium image name is the card image name plus "_m", so "abc" becomes
				// "abc_m".
				this.texname = string.Empty + personalityInfo.m_cardImageName + "_m";
				this.dispmode = achievement_button.DispMode.Card;
			}
		}
		else
		{
			if (!jo.TryGetString("list_texture_name", out str))
			{
				str = string.Empty;
			}
			if (!string.IsNullOrEmpty(str))
			{
				this.texname = str;
				this.dispmode = achievement_button.DispMode.Tex;
			}
		}
	}

	/// <summary>
	/// In Default mode the texture is not shown, but base.SetTex still records it so it is released
	/// on destroy.
	/// </summary>
	public override void SetTex(Texture2D tex)
	{
		achievement_button.DispMode dispMode = this.dispmode;
		if (dispMode != achievement_button.DispMode.Card)
		{
			if (dispMode == achievement_button.DispMode.Tex)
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
