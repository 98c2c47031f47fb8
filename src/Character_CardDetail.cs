/*
 * Shows the detail screen for one character card, using the static SelectIDInfo fields that the
 * caller sets before this component starts. The screen covers level and experience, special and
 * normal magic, skill and speed progress, trait level, credits and extra icons. Start runs only
 * outside the two load modes. It may pick up the "carddetail" solo tutorial and lock input, then
 * calls init, which runs the initSub coroutine. initSub fills the labels, waits for the card
 * thumbnail to load, hands control to the tutorial ADV if one is active, and then fades in. The
 * flags isLoading, isOpenProperty, isTweeningCard and isCardZoom gate the click handlers and the
 * shortcut check. OnClickReturn and NotifySC send a SendMessage to the screen that opened the
 * detail, chosen by s_CardDetailMode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Character_CardDetail : MonoBehaviour
{
    /// <summary>
    /// When true, Start never queries the solo tutorial, so tutoProg stays null and the screen
    /// behaves as if no tutorial exists.
    /// </summary>
    public static bool s_DisableTutorial;
    /// <summary>
    /// Non-null only while the tutorial runs. Start sets it and the tutorial end callback in
    /// initSub clears it. While it is set, card clicks and the shortcut check are refused.
    /// </summary>
    Tutorial.Progress tutoProg;
    /// <summary>
    /// Tells which screen opened the detail. It decides where initSub reads experience data, how
    /// the property window opens, and which object OnClickReturn and NotifySC notify.
    /// </summary>
    public  enum CardDetailMode
    {
        CM_LOAD = 0,
        CM_PROPERTYONLYLOAD,
        CM_COLLECTION,
        CM_BASE,
        CM_LVUP,
        CM_CARDSELECT,
        CM_SUPPORTSELECT,
        CM_DECKEDIT,
        CM_DEPOTOUT,
        CM_PROPERTYONLY
    };
    /// <summary>
    /// Static and shared by every instance. Awake and Start both read it, so callers must set it
    /// before the object is created or before DispCardDetail is called.
    /// </summary>
    public static CardDetailMode s_CardDetailMode = CardDetailMode.CM_LOAD;
    /// <summary>
    /// Holds only static fields, so it works as one global parameter block rather than a value
    /// type. initSub matches cID, when it is non-empty, against "persona_id" in the team JSON, and
    /// otherwise matches cname against "mst_persona_id".
    /// </summary>
    public struct SelectIDInfo
    {
        public static string cname;
        public static int    clv;
        public static int    cexp;
        public static int    spexp;
        public static int    skexp;
        public static string cID;
        public static int    power;
        public static int    speed;
        public static int    skill;
        public static int    MaxLevel;
        public static int    tlv;
        /// <summary>
        /// Chooses which ADV system initSub initialises; CTM_NONE initialises none.
        /// </summary>
        public static CardDetailTutorialMode tutoOther;
        /// <summary>
        /// Awake clears this and sets it again only in CM_LOAD and CM_PROPERTYONLYLOAD.
        /// </summary>
        public static Character_CardDetail inst;
    };
    public enum CardDetailTutorialMode
    {
        CTM_NONE = 0,
        CTM_NORMAL,
        CTM_POWERUP,
        CTM_ALREADY
    }
    public GameObject m_CardDetaiRoot;
    public GameObject m_CardPropertyRoot;
    public property_window m_Property;

    //    サムネジャー関連
    public GameObject m_Card;

    //    テキスト関連
    public UILabel m_CardName;
    public UISprite m_CardVoiceTextBase;
    public UILabel m_CardVoiceText;
    public UIButton m_CardVoiceButton;
    public GameObject m_CardPanel;

    //    キャラレベル
    public UILabel m_cardLv;
    public UILabel m_cardLvMax;
    public UISprite m_exp_bar;

    //    ステータス　特殊
    public UILabel m_Smagicname;
    public UILabel m_Smagicrubi;
    public UILabel m_Stext;
    public UILabel m_Stext2;
    public UILabel m_Sattack;

    //    ステータス　通常
    public UILabel m_Nmagicname;
    public UILabel m_Nmagicrubi;
    public UILabel m_Ntext;
    public UILabel m_Ntext2;
    public UILabel m_Nattack;

    //    スキル
    public UILabel m_skilLv;
    public UILabel m_skilname;
    public UILabel m_skilrubi;
    public UILabel m_skiltext;
    public UILabel m_skiltext2;
    public UISprite m_skill_bar;

    //    すばやさ
    public UILabel m_speed_lv;
    public UISprite m_speed_bar;

    //    クレジット
    public GameObject m_creditsRoot;
    public UILabel m_creditsN;
    public UILabel m_creditsZ;

    public Camera m_camera;
    public UICamera m_NGUIcamera;

    public GameObject m_commonAppendIconPrefab;
    public GameObject m_elementAppendIconPrefab;
    public GameObject m_comboRatioAppendIconPrefab;
    /// <summary>
    /// Slots are filled in order by initSub through posIndexN and posIndexS. OnClickReturn empties
    /// them when the object is kept, so icons don't pile up across cards.
    /// </summary>
    public GameObject[] m_normalAppendIconPos;
    public GameObject[] m_specialAppendIconPos;

    public GameObject m_propertyRoot;

    public UIButton m_property;
    public UILabel m_nowTokuseiLv;
    public UILabel m_maxTokuseiLv;

    public skillfx_root m_skillfxRoot;

    /// <summary>
    /// Destroyed together with this object, but only when OnClickReturn takes its destroying path.
    /// </summary>
    public GameObject[] m_DestroyObjects;
    public UIButton m_retrun;

    public GameObject m_mask;

    /// <summary>
    /// Drops the inspector references, then releases inactive NGUI draw calls and unloads assets
    /// that are no longer referenced.
    /// </summary>
    void OnDestroy()
    {
        m_CardDetaiRoot = null;
        m_CardPropertyRoot = null;
        m_Property = null;
        m_Card = null;
        m_CardName = null;
        m_CardVoiceTextBase = null;
        m_CardVoiceText = null;
        m_CardVoiceButton = null;
        m_CardPanel = null;
        m_cardLv = null;
        m_cardLvMax = null;
        m_exp_bar = null;
        m_Smagicname = null;
        m_Smagicrubi = null;
        m_Stext = null;
        m_Sattack = null;
        m_Nmagicname = null;
        m_Nmagicrubi = null;
        m_Ntext = null;
        m_Nattack = null;
        m_skilLv = null;
        m_skilname = null;
        m_skilrubi = null;
        m_skiltext = null;
        m_skill_bar = null;
        m_speed_lv = null;
        m_speed_bar = null;
        m_creditsRoot = null;
        m_creditsN = null;
        m_creditsZ = null;
        m_camera = null;
        m_NGUIcamera = null;
        m_commonAppendIconPrefab = null;
        m_elementAppendIconPrefab = null;
        m_comboRatioAppendIconPrefab = null;
        m_normalAppendIconPos = null;
        m_specialAppendIconPos = null;
        m_propertyRoot = null;
        m_property = null;
        m_nowTokuseiLv = null;
        m_maxTokuseiLv = null;
        m_skillfxRoot = null;
        m_DestroyObjects = null;
        m_retrun = null;
        m_mask = null;
		bcs	= null;
        UIDrawCall.ReleaseInactive();
        Resources.UnloadUnusedAssets();        
    }
    /// <summary>
    /// Set by the ADV init callbacks, or at once for CTM_ALREADY. The tutorial step in initSub
    /// polls it every frame before switching ADV into tutorial mode.
    /// </summary>
    bool isADVInitDone = false;
	//	最高レベル
	int maxclv;
    /// <summary>
    /// Cached so that, in CM_LVUP, the power-up GUI gets the fill value once loading is done.
    /// </summary>
    float expfillAmount;
    /// <summary>
    /// Child colliders disabled while the tutorial runs; the tutorial end callback turns them back
    /// on.
    /// </summary>
    BoxCollider[] bcs;
    System.Collections.IEnumerator initSub()
    {
		// Blanks every child label whose name lacks "_lock", so values from a previously shown
		// card never appear while this one loads.
		UILabel[] uils = gameObject.GetComponentsInChildren<UILabel>();
		foreach( UILabel uil in uils ) {
			if( uil.name.IndexOf("_lock") == -1 ) {
				uil.text = "";
			}
		}

		// When pi is null the coroutine yields one frame and goes on. The braces that follow are a
		// plain block, not an else, so they run in every case.
		PersonalityInfo pi = PersonalityInfo.Find(SelectIDInfo.cname);
        if (pi == null)
            { yield return null; }
        {
            if (SelectIDInfo.tutoOther == CardDetailTutorialMode.CTM_NORMAL)
            {
                ADVStd.s_inst.Init(() =>
                {
                    if (tutoProg != null)
                    {
                        ADVStd.s_inst.camDepth = 53;
                        TutorialADV.AddCmds();
                    }
                    isADVInitDone = true;
                    return;
                });
            }
            else if (SelectIDInfo.tutoOther == CardDetailTutorialMode.CTM_POWERUP)
            {
                ADVGacha.s_inst.Init("imoto", "CAS_cardstrengthen", () =>
                {
                    if (tutoProg != null)
                    {
                        TutorialADV.AddCmds();
                    }
                    isADVInitDone = true;
                    return;
                });
            }
            else if (SelectIDInfo.tutoOther == CardDetailTutorialMode.CTM_ALREADY)
            {
                if (ADVStd.s_inst != null)
                {
                    ADVStd.s_inst.camDepth = 53;
                }
                isADVInitDone = true;
            }
        }
		
		// The experience values stay 0 when no JSON entry matches.
		float cexp			= 0f;
		int skillExp		= 0;
		int spdExp		= 0;

		// Team JSON is used when present, except in the collection and depot-out modes. Those
		// modes, or a missing JSON, fall through to SelectIDInfo.
		if( TeamInfo.jsontext != null && s_CardDetailMode != CardDetailMode.CM_COLLECTION && s_CardDetailMode != CardDetailMode.CM_DEPOTOUT ) {
			Boomlagoon.JSON.JSONObject jsonObj = Boomlagoon.JSON.JSONObject.Parse(TeamInfo.jsontext);


			// The search loops don't break, so if several entries match, the last one's values are
			// kept.
			Boomlagoon.JSON.JSONValue personasjsonVal = jsonObj["personas"];
			if( personasjsonVal != null ) 
			{
				Boomlagoon.JSON.JSONArray personasArray = personasjsonVal.Array;

				if( !string.IsNullOrEmpty(SelectIDInfo.cID) ) {
					for (int i = 0; i < personasArray.Length; ++i) 
					{
						if( SelectIDInfo.cID == JsonUtil.GetString( personasArray[i].Obj, "persona_id", "" ) ) {
							cexp		= JsonUtil.GetInt( personasArray[i].Obj, "persona_exp", 0);
							skillExp	= JsonUtil.GetInt( personasArray[i].Obj, "persona_skill_exp", 0);
							spdExp		= JsonUtil.GetInt( personasArray[i].Obj, "persona_spd_exp", 0);
							maxclv      = JsonUtil.GetInt(personasArray[i].Obj, "persona_max_level", 0);							
						}
					}
				}
				else {
					for (int i = 0; i < personasArray.Length; ++i) 
					{
						if( SelectIDInfo.cname == JsonUtil.GetString( personasArray[i].Obj, "mst_persona_id", "" ) ) {
							cexp		= JsonUtil.GetInt( personasArray[i].Obj, "persona_exp", 0);
							skillExp	= JsonUtil.GetInt( personasArray[i].Obj, "persona_skill_exp", 0);
							spdExp		= JsonUtil.GetInt( personasArray[i].Obj, "persona_spd_exp", 0);
							maxclv      = JsonUtil.GetInt(personasArray[i].Obj, "persona_max_level", 0);

						}
					}
				}
				// The cap colour compares maxclv with m_limitbreak*10 + m_lvMax. With m_lvMax 50
				// and m_limitbreak 2 the limit is 70: maxclv 70 gives red, 60 gives green, and 50
				// gives white. If nothing matched, maxclv is 0 and the colour is green.
				if (pi.m_limitbreak * 10 + pi.m_lvMax <= maxclv)
				{
					m_cardLvMax.color = Color.red;
				}
				else
				{
					if (pi.m_lvMax != maxclv)
					{
						m_cardLvMax.color = Color.green;
					}
					else
					{
						m_cardLvMax.color = Color.white;
					}
				}
			} 
			else {
				// With no "personas" array, a given cID is searched in "support", or in "friends"
				// when "support" is absent.
				if( !string.IsNullOrEmpty(SelectIDInfo.cID) ) {
					personasjsonVal		= jsonObj["support"];
					if( personasjsonVal == null ) {
						personasjsonVal	= jsonObj["friends"];
					}
					Boomlagoon.JSON.JSONArray personasArray = personasjsonVal.Array;
					for (int i = 0; i < personasArray.Length; ++i) 
					{
						string pid = JsonUtil.GetString( personasArray[i].Obj, "persona_id", "" );
						if( SelectIDInfo.cID == pid ) {
							cexp		= JsonUtil.GetInt( personasArray[i].Obj, "persona_exp", 0);
							skillExp	= JsonUtil.GetInt( personasArray[i].Obj, "persona_skill_exp", 0);
							spdExp		= JsonUtil.GetInt( personasArray[i].Obj, "persona_spd_exp", 0);
							maxclv      = JsonUtil.GetInt(personasArray[i].Obj, "persona_max_level", 0);							
						}
					}					
					if (pi.m_limitbreak * 10 + pi.m_lvMax <= maxclv)
					{
						m_cardLvMax.color = Color.red;
					}
					else
					{
						if (pi.m_lvMax != maxclv)
						{
							m_cardLvMax.color = Color.green;
						}
						else
						{
							m_cardLvMax.color = Color.white;
						}
					}				}
				else {
					// Deck characters carry no max level in the JSON, so the cap is derived from
					// clv in steps of 10. With m_lvMax 50, clv 67 gives loc 1 and a cap of 60. clv
					// 45 gives (-5)/10, which integer division truncates to 0, so the cap stays
					// 50.
					Boomlagoon.JSON.JSONValue deckJson	= jsonObj["deck"];
					personasjsonVal		= deckJson.Obj["charas"];
					Boomlagoon.JSON.JSONArray personasArray = personasjsonVal.Array;
					for (int i = 0; i < personasArray.Length; ++i) 
					{
						if( SelectIDInfo.cname == JsonUtil.GetString( personasArray[i].Obj, "mst_persona_id", "" ) ) {
							cexp		= JsonUtil.GetInt( personasArray[i].Obj, "persona_exp", 0);
							skillExp	= JsonUtil.GetInt( personasArray[i].Obj, "persona_skill_exp", 0);
							spdExp		= JsonUtil.GetInt( personasArray[i].Obj, "persona_spd_exp", 0);

						}
					}
					int maxexpf = ParamWatcher.mst_lvup_persona_array.GetExpInLv (pi.m_limitbreak * 10 + pi.m_lvMax);
					int loc = (SelectIDInfo.clv - pi.m_lvMax) / 10;
					
					if (loc > 0)
					{
						maxclv = pi.m_lvMax + loc * 10;
					}
					else
					{
						maxclv = pi.m_lvMax;
					}
					// Here red means the experience has reached the amount needed for the fully
					// limit-broken level, instead of comparing levels.
					if (maxexpf <= (int)cexp)
					{
						m_cardLvMax.color = Color.red;
					}
					else
					{
						if (pi.m_lvMax != maxclv)
						{
							m_cardLvMax.color = Color.green;
						}
						else
						{
							m_cardLvMax.color = Color.white;
						}
					}
				}
			}
		}
		else if( s_CardDetailMode != CardDetailMode.CM_DEPOTOUT && s_CardDetailMode != CardDetailMode.CM_BASE ) {
			cexp		= SelectIDInfo.cexp;
			skillExp	= SelectIDInfo.skexp;
			spdExp		= SelectIDInfo.spexp;
			maxclv      = SelectIDInfo.MaxLevel;

			if (pi.m_limitbreak * 10 + pi.m_lvMax <= maxclv)
			{
				m_cardLvMax.color = Color.red;
				//lv突破
			}
			else
			{
				if (pi.m_lvMax != maxclv)
				{
					m_cardLvMax.color = Color.green;
				}
				else
				{
					m_cardLvMax.color = Color.white;
					//最大レベル
				}
			}
		}
		else {
			cexp		= SelectIDInfo.cexp;
			skillExp	= SelectIDInfo.skexp;
			spdExp		= SelectIDInfo.spexp;
			maxclv = SelectIDInfo.MaxLevel;

			if (pi.m_limitbreak * 10 + pi.m_lvMax <= maxclv)
			{
				m_cardLvMax.color = Color.red;
				//lv突破
			}
			else
			{

				if (pi.m_lvMax != maxclv)
				{
					m_cardLvMax.color = Color.green;
				}
				else
				{
					m_cardLvMax.color = Color.white;
					//最大レベル
				}
			}
		}
		
        m_cardLv.text	= ""+SelectIDInfo.clv;
        m_cardLvMax.text = "" + maxclv;

        // The trait cap starts at the last m_growLv entry. The loop walks back to index 1 (index 0
        // is never checked) and keeps the smallest threshold at or above the current trait level.
        // Example: with [1,5,10,20] and tlv 7, index 2 gives 10 and index 1 (5) doesn't qualify,
        // so the cap shown is 10.
        if (pi.IsHaseProperty())
        {
            var tokuseiInfo = TokuseiInfo.Find(pi.m_tokuseiId);
            if (tokuseiInfo != null)
            {

                int tlv = tokuseiInfo.m_growLv[tokuseiInfo.m_growLv.Count - 1];
                for (int tLvIndex = tokuseiInfo.m_growLv.Count - 2; tLvIndex > 0; tLvIndex--)
                {
                    if (SelectIDInfo.tlv <= tokuseiInfo.m_growLv[tLvIndex])
                    {
                        tlv = tokuseiInfo.m_growLv[tLvIndex];
                    }
                }
                m_nowTokuseiLv.text = "" + SelectIDInfo.tlv;
                m_maxTokuseiLv.text = "" + tlv;
            }
        }

        //	スキル
        int skilllv = 0;
        int skillmax = PersonalityInfo.SkillLvMax;
        {

            float expamount = 0.0f;
            // The skill level comes from skill experience through the table. The bar shows
            // progress inside that level. Example: with exp1 100, exp2 200 and skillExp 150, the
            // fill is 0.5. Equal thresholds leave the bar at 0.
            skilllv = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp(skillExp, 1);
            int exp1 = ParamWatcher.mst_lvup_persona_skill_array.GetExpInLv(skilllv);
            int exp2 = ParamWatcher.mst_lvup_persona_skill_array.GetExpInLv(skilllv + 1);
            if (exp1 != exp2)
            {
                expamount = (float)(skillExp - exp1) / (exp2 - exp1);
            }
            m_skill_bar.fillAmount = expamount;

        }
        m_skilLv.text = "" +skilllv + "/" + skillmax;

        {
            float expamount = 0.0f;
            // Speed uses SelectIDInfo.speed as its level and spdExp only for the fraction within
            // that level.
            int exp1 = ParamWatcher.mst_lvup_persona_spd_array.GetExpInLv(SelectIDInfo.speed);
            int exp2 = ParamWatcher.mst_lvup_persona_spd_array.GetExpInLv(SelectIDInfo.speed +1);
            if (exp1 != exp2)
            {
                expamount = (float)(spdExp - exp1) / (exp2 - exp1);
            }
            m_speed_bar.fillAmount = expamount;
        }


        m_speed_lv.text = "" + SelectIDInfo.speed + "/" + pi.m_spdMax;

        int minexp = ParamWatcher.mst_lvup_persona_array.GetExpInLv(SelectIDInfo.clv);
        int maxexp = ParamWatcher.mst_lvup_persona_array.GetExpInLv(SelectIDInfo.clv + 1);
        // Multiplying by 100 and dividing by 100 leaves the plain fraction. Example: with minexp
        // 1000, maxexp 1500 and cexp 1250, the fill is 0.5.
        m_exp_bar.fillAmount = (float)(cexp - minexp) * 100 / (maxexp - minexp) / 100;
        expfillAmount = m_exp_bar.fillAmount;
        string szTmp = null;

        MagicInfo mi = null;

        // The attack value is m_pow times the level-based ratio, truncated to int. That text is
        // then passed into GetMagicText so the description can include it.
        mi = MagicInfo.Find(pi.m_specialMagic.m_id);
        if (mi != null)
        {
            m_Smagicname.text = mi.m_name.Replace( PersonalityInfo.s_replaceMetaString , "\n" );
            m_Smagicrubi.text = mi.m_reading.Replace( PersonalityInfo.s_replaceMetaString , "\n" );

	        float sfv = ((float)mi.m_pow * pi.m_specialMagic.CalcAttackRatio(SelectIDInfo.clv));
	        m_Sattack.text = "" + ((int)sfv);


            szTmp = PersonalityInfo.GetMagicText(mi, m_Sattack.text, pi.m_specialMagic, SelectIDInfo.clv);
            // Text containing the meta string goes into the second label with line breaks and the
            // first label is cleared; otherwise the reverse. The normal magic and the skill follow
            // the same pattern.
            if (szTmp.IndexOf(PersonalityInfo.s_replaceMetaString) != -1)
            {
                m_Stext.text = "";
                m_Stext2.text = szTmp.Replace(PersonalityInfo.s_replaceMetaString, "\n");
            }
            else
            {
                m_Stext.text = szTmp;
                m_Stext2.text = "";
            }
        }

        mi = MagicInfo.Find(pi.m_normalMagic.m_id);
        if (mi != null)
        {
            m_Nmagicname.text = mi.m_name.Replace( PersonalityInfo.s_replaceMetaString , "\n" );
            m_Nmagicrubi.text = mi.m_reading.Replace( PersonalityInfo.s_replaceMetaString , "\n" );
	        float nfv = ((float)mi.m_pow * pi.m_normalMagic.CalcAttackRatio(SelectIDInfo.clv));
	        m_Nattack.text = "" + ((int)nfv);

            szTmp = PersonalityInfo.GetMagicText(mi, m_Nattack.text, pi.m_normalMagic, SelectIDInfo.clv);
            if (szTmp.IndexOf(PersonalityInfo.s_replaceMetaString) != -1)
            {
                m_Ntext.text = "";
                m_Ntext2.text = szTmp.Replace(PersonalityInfo.s_replaceMetaString, "\n");
            }
            else
            {
                m_Ntext.text = szTmp;
                m_Ntext2.text = "";
            }
        }

        SkillInfo si = null;
        si = SkillInfo.Find(pi.m_skillId);
        if (si != null)
        {
            m_skilname.text = si.m_name.Replace(PersonalityInfo.s_replaceMetaString, "\n");
	        m_skilrubi.text = si.m_reading.Replace( PersonalityInfo.s_replaceMetaString , "\n" );
            szTmp = PersonalityInfo.GetCardSkilFomatedText(pi.m_skillId, skilllv);
            if (szTmp.IndexOf(PersonalityInfo.s_replaceMetaString) != -1)
            {
                m_skiltext.text = "";
                m_skiltext2.text = szTmp.Replace(PersonalityInfo.s_replaceMetaString, "\n");
            }
            else
            {
                m_skiltext.text = szTmp;
                m_skiltext2.text = "";
            }

            // The skill effect root is shown only when the skill's m_is_all_wave is non-zero, and
            // is hidden when no skill is found.
            if (m_skillfxRoot != null)
            m_skillfxRoot.gameObject.SetActive(si.m_is_all_wave != 0);

        }
        else
        {
            if (m_skillfxRoot != null)
                m_skillfxRoot.gameObject.SetActive(false);

        }

        // Both credit labels get the same text, with <BR> and <br> turned into line breaks. Awake
        // and HideCardDetail hide the root again.
        if (!string.IsNullOrEmpty(pi.m_credits))
        {
            m_creditsRoot.SetActive(true);
	        m_creditsZ.text = m_creditsN.text = pi.m_credits.Replace("<BR>","\n").Replace("<br>","\n");
        }

        int posIndexN = 0;
        int posIndexS = 0;
        // Needs at least two change elements, and only the first two are used. The "left" sprite
        // gets element 0 and "right" gets element 1, and every "base" sprite is set to the magic
        // frame.
        if (pi.m_changeElements != null && pi.m_changeElements.Length >= 2)
        {
            GameObject ngo = (GameObject)Instantiate(m_elementAppendIconPrefab);
            UISprite[] sprites = ngo.GetComponentsInChildren<UISprite>();
            if (sprites != null && sprites.Length > 0)
            {
                for (int i = 0; i < 2; i++)
                {
                    var objName = (i == 0 ? "left" : "right");

                    for (int ii = 0; ii < sprites.Length; ii++)
                    {
                        if (sprites[ii].gameObject.name == "base")
                        {
                            sprites[ii].spriteName = "attributebase_magic";
                        }
                        if (objName == sprites[ii].gameObject.name) sprites[ii].spriteName = PersonalityInfo.GetCardElementSpriteName(pi.m_changeElements[i]);
                    }
                }
            }
            BUtil.Nest(m_normalAppendIconPos[posIndexN], ngo, false);
            posIndexN++;

            // Cloned after the sprites are set, so the special-slot copy keeps both element
            // sprites and only its base frame is swapped.
            GameObject sgo = (GameObject)Instantiate(ngo);
            var tr = sgo.transform.FindChild("base");
            if (tr != null)
            {
                var spr = tr.gameObject.GetComponent<UISprite>();
                if (spr != null) spr.spriteName = "attributebase_sp";
            }
            BUtil.Nest(m_specialAppendIconPos[posIndexS], sgo, false);
            posIndexS++;
        }
		// A combo-ratio icon appears only when the ratio at the current level differs from exactly
		// 1.0. The value goes into the child label named "Label_value".
		if (pi.m_normalMagic != null && 1.0f != pi.m_normalMagic.CalcComboRatio( SelectIDInfo.clv ) )
        {
            GameObject icongo = (GameObject)Instantiate(m_comboRatioAppendIconPrefab);
            UILabel[] labels = icongo.GetComponentsInChildren<UILabel>();
            if (labels != null && labels.Length > 0)
            {
                foreach(var label in labels){
                    if (label.gameObject.name == "Label_value")
                    {
                        float comboRatio = pi.m_normalMagic.CalcComboRatio(SelectIDInfo.clv);
                        label.text = comboRatio.ToString();
                        break;
                    }
                }
            }
            BUtil.Nest(m_normalAppendIconPos[posIndexN], icongo, false);
            posIndexN++;
        }
        // Puts the "sp_linkok" icon in the next special slot when the card has a combo SP gauge
        // count.
        if (pi.m_comboSpGaugeCount > 0)
        {
            GameObject icongo = (GameObject)Instantiate(m_commonAppendIconPrefab);
            UISprite sprite = icongo.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = "sp_linkok";
            }
            BUtil.Nest(m_specialAppendIconPos[posIndexS], icongo, false);
            posIndexS++;
        }



        // Shows the loading indicator and waits for the full-size thumbnail coroutine to finish
        // before hiding the indicator.
        Card ccomp = (Card)m_Card.GetComponent(typeof(Card));
        if (ccomp != null)
        {
            ccomp.m_loadingRoot.SetActive(true);
            ccomp.m_loading.enabled = true;
            ccomp.SetElementType(SelectIDInfo.cname, false);
            yield return StartCoroutine(ccomp.InitSync2(SelectIDInfo.cname, SelectIDInfo.speed, SelectIDInfo.clv, SelectIDInfo.power, -1, Card.ThumbTypeClass.ThumbType.FULL));
            ccomp.m_loading.enabled = false;            
        }
        // Polls each frame until the ADV init has finished, then enters tutorial mode. The end
        // callback saves progress, clears tutoProg and returns ADV to TOP. Only then does it
        // restore colliders, the BtnHolder buttons, the return button and the property button, and
        // delete the "SupportSelectScroll" preference.
        if (tutoProg != null)
        {
            while (isADVInitDone == false)
            {
                yield return null;
            }
            ADVCore.ChangeMode(ADVCore.Mode.TUTORIAL, () =>
            {
                TutorialADV.s_endAct = () =>
                {
                    Tutorial.SaveSoloProgress(tutoProg.m_no, 1, null);
                    tutoProg = null;
                    ADVCore.ChangeMode(ADVCore.Mode.TOP, () =>
                    {
                        if (bcs != null)
                        {
                            foreach (BoxCollider bc in bcs)
                            {
                                bc.enabled = true;
                            }
                        }
                        BtnHolder.SetActiveAll(true);

						if( m_retrun != null ) {
							m_retrun.isEnabled = true;
						}
						m_property.isEnabled = pi.IsHaseProperty();

                        PlayerPrefs.DeleteKey("SupportSelectScroll");
                        return;
                    }
                    );
                    return;
                };
                TutorialADV.Step(tutoProg.m_no);
                return;
            });
        }
        // Start left the camera off in CM_LVUP. It is switched on only now, and the power-up GUI
        // receives the cached experience fill.
        if (s_CardDetailMode == CardDetailMode.CM_LVUP)
        {
            m_camera.enabled = true;

            GameObject pugo = GameObject.Find("CharacterCardPowUpGUI");
            if (pugo != null)
            {
                pugo.SendMessage("OnLodeEndCardDetail", expfillAmount);
            }
        }
	    
		// Clearing isLoading lets the click handlers through. Buttons are enabled here only
		// without a tutorial; the tutorial end callback enables them otherwise.
		isLoading = false;
		if( tutoProg == null ) {
			if( m_retrun != null ) {
				m_retrun.isEnabled = true;
			}
			m_property.isEnabled = pi.IsHaseProperty();
		}

		SceneLoader.s_inst.FadeIn(0.1f);
        yield return true;
    }

    /// <summary>
    /// Called from Start after isLoading is set; it only launches initSub.
    /// </summary>
    public void init()
    {
        StartCoroutine(initSub());

    }

	/// <summary>
	/// Starts every instance with its buttons disabled, its trait labels blank, and its credits and
	/// skill effect hidden.
	/// </summary>
	void Awake()
	{
		if( m_retrun != null ) {
			m_retrun.isEnabled = false;
		}
		m_property.isEnabled = false;
        m_nowTokuseiLv.text = "";
        m_maxTokuseiLv.text = "";
		if( m_creditsRoot != null ) {
			m_creditsRoot.SetActive(false);
		}

        if (null != m_skillfxRoot)
	{
		m_skillfxRoot.gameObject.SetActive(false);
	}
        SelectIDInfo.inst   = null;
        // The two load modes are handled the same way. The object registers itself in
        // SelectIDInfo.inst, hides its detail root, moves under DontDestroyOnLoadObjects and turns
        // off its camera, waiting for a later DispCardDetail or DispCardProperty.
        if (s_CardDetailMode == CardDetailMode.CM_LOAD)
        {
            SelectIDInfo.inst   = this;
            m_CardDetaiRoot.SetActive(false);
            GameObject obj = GameObject.Find("DontDestroyOnLoadObjects");
            transform.parent = obj.transform;
            m_camera.enabled = false;
        }
        if (s_CardDetailMode == CardDetailMode.CM_PROPERTYONLYLOAD)
        {
            SelectIDInfo.inst   = this;
            m_CardDetaiRoot.SetActive(false);
            GameObject obj = GameObject.Find("DontDestroyOnLoadObjects");
            transform.parent = obj.transform;
            m_camera.enabled = false;
        }

        // Runs in every mode, so the property window has its grow items before any Open call.
        m_Property.makeTokuseiGrowItemSets();	
	}
	// Use this for initialization
	void Start () {
        // Start does nothing in the load modes. For DispCardDetail to load a card, the mode must
        // be changed first.
        if (s_CardDetailMode != CardDetailMode.CM_LOAD
             && s_CardDetailMode != CardDetailMode.CM_PROPERTYONLYLOAD)
        {

            var pi = PersonalityInfo.Find(SelectIDInfo.cname);
            if (pi != null)
            {
                m_propertyRoot.SetActive(pi.IsHaseProperty());
            }
            else
            {
                m_propertyRoot.SetActive(false);
            }

            // Registers CheckSC as the gate and NotifySC as the action for the shortcut.
            ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation,
                                new ShortCutCtrl.CheckFunc(CheckSC),
                               new System.Action(NotifySC));
            if (false == s_DisableTutorial)
            {
                tutoProg = Tutorial.GetSoloProgress("carddetail");
            }
            // While the tutorial runs, all BtnHolder buttons and every child collider are
            // disabled. The colliders are remembered in bcs so the tutorial end callback can
            // restore them.
            if (tutoProg != null)
            {
                BtnHolder.SetActiveAll(false);
                bcs = gameObject.GetComponentsInChildren<BoxCollider>();
                if (bcs != null)
                {
                    foreach (BoxCollider bc in bcs)
                    {
                        bc.enabled = false;
                    }
                }
            }
            else
            {
                // Without a tutorial the camera depth is raised to 90.
                m_camera.depth = 90;

                // レベルアップ演出中は表示しない
                if (s_CardDetailMode == CardDetailMode.CM_LVUP)
                {
                    m_camera.enabled = false;
                }
            }
            // Set before init so that clicks and shortcuts are ignored until initSub finishes.
            isLoading = true;
            init();
        }
	}

    /// <summary>
    /// Shows the root, enables the camera and runs Start again, which reloads the card from the
    /// current SelectIDInfo values.
    /// </summary>
    public void DispCardDetail()
    {
        m_CardDetaiRoot.SetActive(true);
        m_camera.enabled = true;
        Start();
    }

    /// <summary>
    /// Enables the camera but keeps the card detail root hidden, leaving only the property part
    /// visible.
    /// </summary>
    public void DispCardProperty()
    {
        m_CardDetaiRoot.SetActive(false);
        m_camera.enabled = true;
    }

    /// <summary>
    /// Destroys the thumbnail texture and brings the buttons, trait labels, credits, skill effect,
    /// root and camera back to their Awake state. Icons placed in the append slots are not removed
    /// here.
    /// </summary>
    public void HideCardDetail()
    {
        Card ccomp = (Card)m_Card.GetComponent(typeof(Card));
        if (ccomp != null)
        {
            ccomp.destroyTexture();       // テクスチャを破棄する
        }
        
		if( m_retrun != null ) {
			m_retrun.isEnabled = false;
		}
		m_property.isEnabled = false;
        m_nowTokuseiLv.text = "";
        m_maxTokuseiLv.text = "";
		if( m_creditsRoot != null ) {
			m_creditsRoot.SetActive(false);
		}

        if (null != m_skillfxRoot)
	{
		m_skillfxRoot.gameObject.SetActive(false);
	}
        m_CardDetaiRoot.SetActive(false);
        m_camera.enabled = false;
    }

	// Update is called once per frame
	void Update () {
	
	}


	bool isLoading = false;
	bool isOpenProperty = false;
    /// <summary>
    /// Ignored while a dialog, a load, an open property window or a tween is active. If the card is
    /// zoomed, the click zooms out instead.
    /// </summary>
    public void OnClickDispProperty()
    {
        if (MsgDlg.IsBgOpening()) return;
        if (isLoading) return;
		if( isOpenProperty ) {
			return;
		}
        if (isTweeningCard) return;
        if (isCardZoom)
        {
            OnClickCard();
            return;
        }
		
		// Stays true until the Open close callback clears it, which blocks every handler that
		// checks it.
		isOpenProperty = true;
        if (s_CardDetailMode != CardDetailMode.CM_PROPERTYONLY)
        {
            switch (s_CardDetailMode)
            {
                case CardDetailMode.CM_COLLECTION:
                case CardDetailMode.CM_SUPPORTSELECT:
                    // Collection and support-select open the window with the bool set to false,
                    // matching DispPropertyWithoutRelic. Other modes pass true.
                    m_Property.Open(100, false, () => { isOpenProperty = false; });
                    break;
                default:
                    m_Property.Open(100, true, () => { isOpenProperty = false; });
                    break;
            }
        }
    }

    /// <summary>
    /// These Disp methods differ only in the int and bool they pass to m_Property.Open; the close
    /// callback is passed through unchanged.
    /// </summary>
    public void DispProperty(Object o,  System.Action closeCB = null)
    {
            m_Property.Open(100, true, closeCB);
    }
    public void DispPropertyWithoutRelic(Object o, System.Action closeCB = null)
    {
        m_Property.Open(100, false, closeCB);
    }
    public void DispPropertyWithoutBGRelic(Object o = null, System.Action closeCB = null)
    {
        m_Property.Open(0, false, closeCB);
    }

    public void HideProperty(Object o = null)
    {
		m_Property.Close();
	}

	/// <summary>
	/// Forwards the trait and level to the property window.
	/// </summary>
	public void UpdateNowTokuseiLv(Object o, TokuseiInfo tokuseiInfo, int tlv){
		m_Property.UpdateNowTokuseiLv( tokuseiInfo, tlv );
	}
	
	public void StepUp(Object o, TokuseiInfo tokuseiInfo, int tlv){
		m_Property.StepUp( tokuseiInfo, tlv );
	}

    public void PlayTGProperty(Object o, int tg)
    {
		m_Property.PlayTG( tg );
    }

    public void mask(bool sw)
    {
        m_mask.SetActive(sw);
    }

    //    カード関連

    public void OnEndTweenCard()
    {
        // Toggles the zoom state when a card tween finishes and clears isTweeningCard. Until this
        // runs, OnClickCard and the other handlers stay locked.
        if (isCardZoom)
        {
            Card ccomp = (Card)m_Card.GetComponent(typeof(Card));
            if (ccomp != null)
            {
            }
            isCardZoom = false;
        }
        else
        {
            isCardZoom = true;
         }
        isTweeningCard = false;
    }

    /// <summary>
    /// Stream id of the voice currently playing, or empty when none is. It is stopped before a new
    /// playback and when zooming out.
    /// </summary>
    string m_voicePlayId = "";
    public void OnClickPlaySound()
    {
        if (!string.IsNullOrEmpty(m_voicePlayId))
        {
            SEADMan.Stop(m_voicePlayId);
            m_voicePlayId = "";
        }

        // The clip path is "sounds/card_voice/" plus the card's voice file. Nothing plays when
        // that file name is empty.
        if ((ParamWatcher.mst_persona_array != null) && (PersonalityInfo.Find(SelectIDInfo.cname) != null))
        {
            var pi = PersonalityInfo.Find(SelectIDInfo.cname);
            if (!string.IsNullOrEmpty(pi.m_voiceFile))
            {
                m_voicePlayId = SEADMan.PlayStreamDirect("sounds/card_voice/" + pi.m_voiceFile, SEADMan.soundType.VOICE);
            }
        }
    }
	
	bool isTweeningCard = false;
	bool isCardZoom		= false;
    /// <summary>
    /// isCardZoom only changes in OnEndTweenCard. This method starts tween group 1 to zoom in or
    /// group 2 to zoom out, and disables every other tweener so the two don't fight.
    /// </summary>
    public void OnClickCard()
    {
        if (isLoading) return;
		if( isOpenProperty ) {
			return;
		}
		if( isTweeningCard ) {
			return;
		}
        if (tutoProg != null) return;
        isTweeningCard = true;
    
    
        UITweener[] ts = m_CardPanel.GetComponentsInChildren<UITweener>();
        if (!isCardZoom)
        {
            Card ccomp = (Card)m_Card.GetComponent(typeof(Card));
            if (ccomp != null)
            {
            }

            foreach (UITweener t in ts)
            {
                if (t.tweenGroup == 1)
                {
                    t.ResetToBeginning();
                    t.enabled = true;
                }
                else
                {
                    t.enabled = false;
                }
            }

            // When zooming in, the name is filled, and the voice button, text base and text are
            // shown only if the card has a voice file.
            if (ParamWatcher.mst_persona_array != null)
            {
                var pi = PersonalityInfo.Find(SelectIDInfo.cname);
                if (pi != null)
                {
                    m_CardName.text = pi.m_name;
                    bool sw = !string.IsNullOrEmpty(pi.m_voiceFile);
                    m_CardVoiceButton.gameObject.SetActive(sw);
                    m_CardVoiceTextBase.gameObject.SetActive(sw);
                    m_CardVoiceText.gameObject.SetActive(sw);
                    if (sw)
                    {
                        m_CardVoiceText.text = pi.m_voiceText;
                    }
                }
            }
        }
        else
        {
            foreach (UITweener t in ts)
            {
                if (t.tweenGroup == 2)
                {
                    t.ResetToBeginning();
                    t.enabled = true;
                }
                else
                {
                    t.enabled = false;
                }
            }
            if (!string.IsNullOrEmpty(m_voicePlayId))
            {
                SEADMan.Stop(m_voicePlayId);
                m_voicePlayId = "";
            }
        }
    }

    public void OnClickReturn()
    {
        if (MsgDlg.IsBgOpening()) return;
		if( isOpenProperty ) {
			return;
		}
        if (isLoading) return;
		if( isTweeningCard ) {
			return;
		}
        if (isCardZoom)
        {
            OnClickCard();
            return;
		}

        // isDestroy starts true, so support-select, base and any unlisted mode destroy the object.
        // The other modes keep it for reuse.
        GameObject go = null;
		bool isDestroy = true;
        switch (s_CardDetailMode)
        {
            case CardDetailMode.CM_SUPPORTSELECT:
                go = (GameObject)GameObject.Find("Mission_SupportSelectSub");
                break;
            case CardDetailMode.CM_DECKEDIT:
				go = (GameObject)GameObject.Find("Mission_SupportSelectSub");
				isDestroy = false;
                break;
			case CardDetailMode.CM_COLLECTION:
			case CardDetailMode.CM_CARDSELECT:
			case CardDetailMode.CM_DEPOTOUT:
				go = (GameObject)GameObject.Find("Character_CardSelect");
				isDestroy = false;
                break;
            case CardDetailMode.CM_LVUP:
                go = (GameObject)GameObject.Find("CharacterCardPowUpGUI");
                isDestroy = false;
                break;
            case CardDetailMode.CM_BASE:
                go = (GameObject)GameObject.Find("GachaTopGUI");
                break;
            default:
                break;
        }
        if (go != null)
        {
            // The opener receives this object through OnCloseCardDetail.
            go.SendMessage("OnCloseCardDetail", gameObject);
        }

		if( isDestroy ) {
			Object.Destroy(gameObject);
			foreach( GameObject go2 in m_DestroyObjects ) {
				Object.Destroy(go2);
			}
		}
		else {
			// The object is kept, so the icons added by initSub are destroyed. Otherwise the next
			// card would add more into the same slots.
			if( m_normalAppendIconPos != null ) {
				foreach( GameObject nObj in m_normalAppendIconPos ) {
					if( nObj != null ) {
						Transform[] transs = nObj.GetComponentsInChildren<Transform>();
						foreach( Transform trans in transs ) {
							// GetComponentsInChildren includes the slot's own Transform, so the
							// slot itself is skipped and stays in place.
							if( trans.gameObject != nObj && trans != null ) {
								Object.Destroy(trans.gameObject);
							}
						}
					}
				}
			}

			if( m_specialAppendIconPos != null ) {
				foreach( GameObject sObj in m_specialAppendIconPos ) {
					if( sObj != null ) {
						Transform[] transs = sObj.GetComponentsInChildren<Transform>();
						foreach( Transform trans in transs ) {
							if( trans.gameObject != sObj && trans != null ) {
								Object.Destroy(trans.gameObject);
							}
						}
					}
				}
			}
		}
        m_camera.depth = 49;
	}

    /// <summary>
    /// Allows the shortcut only when no dialog, tutorial, load, property window, tween or zoom is
    /// active.
    /// </summary>
    bool CheckSC()
    {
        if (MsgDlg.IsBgOpening()) return false;
        if (tutoProg != null) return false;
        if (isLoading) return false;
        if (isOpenProperty) return false;
        if (isTweeningCard) return false;
        if (isCardZoom) return false;
        return true;
    }


    /// <summary>
    /// Notifies the same opener as OnClickReturn, except that CM_LVUP notifies no one. It neither
    /// destroys this object nor clears the icon slots.
    /// </summary>
    void NotifySC()
    {
        GameObject go = null;
        switch (s_CardDetailMode)
        {
            case CardDetailMode.CM_SUPPORTSELECT:
                go = (GameObject)GameObject.Find("Mission_SupportSelectSub");
                break;
            case CardDetailMode.CM_DECKEDIT:
                go = (GameObject)GameObject.Find("Mission_SupportSelectSub");
                break;
            case CardDetailMode.CM_COLLECTION:
            case CardDetailMode.CM_CARDSELECT:
            case CardDetailMode.CM_DEPOTOUT:
                go = (GameObject)GameObject.Find("Character_CardSelect");
                break;
            case CardDetailMode.CM_LVUP:
                break;
            case CardDetailMode.CM_BASE:
                go = (GameObject)GameObject.Find("GachaTopGUI");
                break;
            default:
                break;
        }
        if (go != null)
        {
            go.SendMessage("OnCloseCardDetailSC", gameObject);
            return;
        }

    }
}
