/*
 * Builds and describes card records read from master JSON. ReadJson turns one JSON object into a
 * PersonalityInfo, filling the nested Magic entries for normal, special and optional synchro and
 * partner attacks, plus an ElementReinforce row. The two Find overloads get that object either
 * from parsed text or from the loaded ParamWatcher tables. Instance methods turn a card level into
 * attack and combo multipliers through Magic. Static helpers map element and rarity codes to
 * labels and icon names, work out point and currency gaps for point cards, and fill "%d"
 * placeholders in skill, trait and magic text with computed values.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;
using System.Collections.Generic;

//--------------------------------------------------------------------------
// ペルソナ情報
//--------------------------------------------------------------------------
[System.Serializable]
public class PersonalityInfo
{
    //--------------------------------------------------------------------------
    // 属性
    //--------------------------------------------------------------------------
    public enum Element
    {
        /// <summary>
        /// These values index the table in GetCardElementSpriteName, so None through Darkness must
        /// stay 0 to 5 in this order. StopChanging (100) is produced only when GetElement parses
        /// "stop", and it has no display name and no string form.
        /// </summary>
        None = 0,
        Magic,			// 魔法
        Military,		// 武装
        Spirit,			// 精神
        Light,	 		// 光
        Darkness,		// 闇
        /// <summary>
        /// Count is 6, one past Darkness, and so it falls outside the sprite table.
        /// </summary>
        Count,		
        StopChanging = 100,
    };

    //--------------------------------------------------------------------------
    // レアリティ
    //--------------------------------------------------------------------------
    public enum Rarity 
    {
        /// <summary>
        /// These are the master's 0-based codes. ReadJson subtracts 1 from the stored "rare" value,
        /// so rare 1 gives N, rare 3 gives R and rare 100 gives SP. NONE is what
        /// GetCompositeLimitBreakRarity returns when no limit break applies.
        /// </summary>
        NONE = -1,
        N    =  0, // N
        /// <summary>
        /// N2 (1) has no case in GetRarityStr, so it displays as "N", the same as N.
        /// </summary>
        N2,
        R,         // R
        R2,        // R'
        SR,        // SR
        SR2,       // SR'
        UR,        // UR
        UR2,       // UR'
        SP = 99,       // SP
    }

    /// <summary>
    /// Matches the m_compositeOk codes 0, 1 and 2 by position. The properties below compare the raw
    /// int, not this enum.
    /// </summary>
    public enum CanCompositGroup { None, Master, Both }   // m_compositeOk の値

    //--------------------------------------------------------------------------
    // ペルソナのタイプ
    //--------------------------------------------------------------------------
    public enum PersonaType
    {
        /// <summary>
        /// ReadJson casts "persona_type" straight to this enum, so a number with no member here is
        /// kept as it is. Expup, Speedup and Skilup are the only types the point-card helpers act
        /// on.
        /// </summary>
        None        = 0,
        Normal      = 1,            // 通常ペルソナ
        CAD         = 2,            // CADペルソナ
        Expup       = 3,            // 経験値強化ペルソナ
        Speedup     = 4,            // スピードアップペルソナ
        Skilup      = 5,            // スキルアップペルソナ
        LimitBreak  = 6,            // 限界突破ペルソナ

        Count,
    }

    //--------------------------------------------------------------------------
    // 変数
    //--------------------------------------------------------------------------
    public string m_name;                   // 名前
    public string m_reading;                // 読み
    /// <summary>
    /// Filled by GetPersonaId, so an enemy record holds its mst_enemy_persona_id here. ReadJson
    /// also copies the value into m_cardImageName.
    /// </summary>
    public string m_id;						// mst_persona用
    public string m_cid;					// mst_chara用
    public string m_cosId;					// mst_costume用
    public int m_haveCutin;               // カットイン保持の有無
    /// <summary>
    /// ReadJson sets this equal to m_id.
    /// </summary>
    public string m_cardImageName;          // カード画像名
    /// <summary>
    /// Defaults to "normal" when the record has no "cad_id".
    /// </summary>
    public string m_cadId;                  //カード用衣装の種類
    public int m_spdDefault;              //素早さ初期値
    public int m_spdMax;                  //素早さ最大値
    public int m_btl_pow;                 //戦闘力
    public string m_skillId;                //カード通常スキルID
    public string m_specialSkillId;         //カード限定スキルID
    public string m_tokuseiId;
    /// <summary>
    /// Defaults to 1 when "lv_max" is missing.
    /// </summary>
    public int m_lvMax;                    //レベル限界
    public int m_limitbreak;                //限界突破回数
    public string m_voiceFile;				// ボイスファイル名
    public string m_voiceText;				// ボイスを再生するときの吹き出し
    public bool m_isFlip;
    public int m_boost;                 // ブースト段階
    public int m_boostGrow;             // Boost Lv1あたりの補正値
    public int m_sellOk;                // 売却可能フラグ
    public int m_sellPrice;             // 売却価格
    public int m_exchangeOk;            // 変換可能フラグ
    public int m_exchangePrice;         // 変換価格
    /// <summary>
    /// Read by IsCompositeMasterOK (== 1), IsCompositeMaterialOk (!= 0) and IsExpPintCardMatch
    /// (&gt;= 2), and each of them uses its own threshold on the same int.
    /// </summary>
    public int m_compositeOk;           // 合成可能フラグ 0：不可 1：マスター可 2：マテリアル可
    public int m_compositePrice;        // 合成価格
    public int m_compositeCardExp;      // 合成 カードExp増加量
    public int m_compositeSpdExp;       // 合成 スピードExp増加量
    public int m_compositeSkillExp;     // 合成 スキルExp増加量
    public int m_compositeLimitBreak;   // 合成 限界突破発生フラグ
    public int m_compositeLimitRare;    // 合成 限界突破後の上位レアリティの失敗時
    public int m_number;                // ペルソナ図鑑番号

    public string m_charaname;
    public string m_credits;

    public Rarity m_rarity; //レアリティ
    /// <summary>
    /// ReadJson derives this once from m_rarity, so assigning m_rarity later leaves this label
    /// unchanged.
    /// </summary>
    public string m_rare;                                 //レアリティ名
    public Element m_element;						//	属性
    /// <summary>
    /// Null, not an empty array, when "element_change" yields no entries.
    /// </summary>
    public Element[] m_changeElements;					// 変更できるペルソナ特殊属性

    public Magic m_normalMagic;             //	攻撃の元になる一般魔法
    public Magic m_specialMagic;            //	攻撃の元になる必殺魔法
    public int	m_comboSpGaugeCount;				//	必殺技発生に必要なコンボ数
    public string m_partnerCharaId;         // パートナーキャラクターID
    /// <summary>
    /// Both m_synchroMagic and m_partnerMagic stay null unless ReadJson found a partner id, and
    /// GetPComboRatio returns 1 in that case.
    /// </summary>
    public Magic m_synchroMagic;            //	攻撃の元になるシンクロ魔法 m_partnerCharaIdがNullなら使わない
    public Magic m_partnerMagic;            // パートナーキャラの必殺技　リーダー側に設定される
    public PersonaType m_personaType;       // ペルソナタイプ
    public bool m_isPointpersona;           // ポイント交換可能フラグ

    /// <summary>
    /// ReadJson always creates this object. All four values stay 0 when no reinforce id is given or
    /// the lookup finds nothing.
    /// </summary>
    public ElementReinforce m_element_reinforce;
    public string captain_asset; // CAPのキャプテンペルソナだと利用される
    /// <summary>
    /// GetMagicText strips this word from every element scope label, joins the stripped labels, and
    /// appends the word once at the end.
    /// </summary>
    private static string Attribute = "属性";

    public static string s_replaceMetaString = "&br;";    //置き換えメタ文字列

    /// <summary>
    /// Used as the value of captain_asset when the record lacks that key.
    /// </summary>
    public static string CaptainBaseAsset = "EF_captain";   // キャプテンペルソナの汎用アセット名
    public static int SkillLvMax = 10;
    /// <summary>
    /// A value of 2 passes the material check below but not this one, because only exactly 1 counts
    /// here.
    /// </summary>
    public bool IsCompositeMasterOK { get { return (m_compositeOk == 1); } }                // 合成可能フラグ-マスター可
    public bool IsCompositeMaterialOk { get { return (m_compositeOk != 0); } }              // 合成可能フラグ-マテリアル可
    public bool IsCompositeLimitBreak { get { return (m_compositeLimitBreak > 0); } }       // 合成時　限界突破発生フラグ
    /// <summary>
    /// Returns the card's own rarity, not a higher tier, whenever m_compositeLimitBreak is
    /// positive.
    /// </summary>
    public Rarity GetCompositeLimitBreakRarity
    {                                                                                       // 合成時　限界突破発生する場合のレアリティ（あれなきゃNONE返却）
        get {
            if (IsCompositeLimitBreak) {
                return m_rarity;
            }
            else {
                return Rarity.NONE;
            }
        }
    }

    //--------------------------------------------------------------------------
    // ポイント交換可能カード判定メソッド
    //--------------------------------------------------------------------------
    public bool IsPointCard { get { return m_isPointpersona; } }
    /// <summary>
    /// True only when the gain for the requested type is positive and m_compositeOk is at least 2.
    /// For example, m_compositeSpdExp 30 with m_compositeOk 1 gives false for Speedup, and any type
    /// other than the three exp types gives false.
    /// </summary>
    public bool IsExpPintCardMatch(PersonaType personaType)
    {   // カードタイプがマッチ & 合成可能
        switch (personaType) {
        case PersonaType.Expup:     if (this.m_compositeCardExp > 0 && m_compositeOk >= 2) return true;    break;
        case PersonaType.Speedup:   if (this.m_compositeSpdExp  > 0 && m_compositeOk >= 2) return true;    break;
        case PersonaType.Skilup:    if (this.m_compositeSkillExp > 0 && m_compositeOk >= 2) return true;   break;
        }
        return false;
    }

    /// <summary>
    /// Scans the array in order, and the first entry whose mst_persona_id matches and whose type is
    /// handled returns its exp field. If the type is not Expup, Speedup or Skilup, matches are
    /// passed over and the result is 0, as it is for a null value or when no entry matches.
    /// </summary>
    public static int GetExpPintCard(Boomlagoon.JSON.JSONValue pointPersonasJsonVal, string mstPersonaID, PersonaType personaType)
    {   // カードタイプ毎のExp取得
        if (pointPersonasJsonVal != null) {
            JSONArray personas = pointPersonasJsonVal.Array;
            foreach (JSONValue p in personas) {
                if(JsonUtil.GetString(p.Obj, "mst_persona_id", string.Empty) == mstPersonaID) {
                    switch (personaType) {
                    case PersonaType.Expup:     return JsonUtil.GetInt(p.Obj, "point_persona_exp", 0);
                    case PersonaType.Speedup:   return JsonUtil.GetInt(p.Obj, "point_persona_spd_exp", 0);
                    case PersonaType.Skilup:    return JsonUtil.GetInt(p.Obj, "point_persona_skill_exp", 0);
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Upper bound for point values.
    /// </summary>
    public static int PointCardMax { get { return 999999990; } }
    /// <summary>
    /// Looks up the total exp needed for reqLv in the table for the type and subtracts nowExp,
    /// flooring at 0. For example, an Expup table value of 2000 and nowExp 1500 give 500, while
    /// nowExp 2500 gives 0. Other types leave both values at 0 and return 0.
    /// </summary>
    public static int GetLvDifferenceToNeedPoint(int nowExp, int reqLv, PersonaType personaType)
    {   // 現在レベルから目標レベルまでのポイント(交換PT)差分見ます
        int nowLevelExp = 0;
        int reqLevelExp = 0;
        switch (personaType) {
        case PersonaType.Expup:     nowLevelExp = nowExp; reqLevelExp = ParamWatcher.mst_lvup_persona_array.GetExpInLv(reqLv);        break;
        case PersonaType.Speedup:   nowLevelExp = nowExp; reqLevelExp = ParamWatcher.mst_lvup_persona_spd_array.GetExpInLv(reqLv);    break;
        case PersonaType.Skilup:    nowLevelExp = nowExp; reqLevelExp = ParamWatcher.mst_lvup_persona_skill_array.GetExpInLv(reqLv);  break;
        }
        int diff = reqLevelExp - nowLevelExp;
        if(diff < 0) {
            diff = 0;   // 足りている
        }
        return diff;
    }
    /// <summary>
    /// Starts at 100 and adds 100 per full block of points, with integer division dropping the
    /// remainder. For Expup, 20000 points give 20000 / 8000 = 2, so 100 + 200 = 300, and 7999
    /// points give 100. For Speedup, 300 points give 2 blocks of 150, so 300. Zero or negative
    /// points, and other types, give 0.
    /// </summary>
    public static int GetLvDifferenceToNeedSion(int reqPoint, PersonaType personaType)
    {   // 目標レベルまでのポイント(交換PT)差分をシオン数に変換(1,000,000P = 100シオン)
        if(reqPoint <= 0) {
            return 0;   // 足りている
        }

        int setSion = 100;
        switch (personaType) {
        case PersonaType.Expup:     setSion += reqPoint / 8000 * 100;   break; // 1,000,000P
        case PersonaType.Speedup:   setSion += reqPoint / 150 * 100;    break; // 30,000P
        case PersonaType.Skilup:    setSion += reqPoint / 50 * 100;     break; // 10,000P
        default:                    return 0;
        }
        return setSion;
    }

    /// <summary>
    /// True when a trait id is set, meaning it is neither null nor empty.
    /// </summary>
    public bool	IsHaseProperty()
    {
        return !string.IsNullOrEmpty(m_tokuseiId);
    }



	//--------------------------------------------------------------------------
	// デストラクタ
	//--------------------------------------------------------------------------
	~PersonalityInfo()
	{
		// Finalizer that runs when the garbage collector reclaims the object. It only clears this
		// object's own references.
		m_normalMagic	= null;
		m_specialMagic	= null;
        m_changeElements    = null;
        m_element_reinforce = null;
	}

	//--------------------------------------------------------------------------
	// string <-> enum 変換
	//--------------------------------------------------------------------------
	public static string GetElementNameText(PersonalityInfo.Element element)
	{
		// Count and StopChanging match no case and return null, while None returns an empty
		// string, so callers may receive either.
		String retName = null;
		switch(element)
		{
		case PersonalityInfo.Element.Magic:     retName = "魔法"; break;
		case PersonalityInfo.Element.Military:  retName = "武装"; break;
		case PersonalityInfo.Element.Spirit:    retName = "精神"; break;
		case PersonalityInfo.Element.Light:     retName = "光";	 break;
		case PersonalityInfo.Element.Darkness:  retName = "闇";	 break;
		case PersonalityInfo.Element.None:      retName = string.Empty; break;
		}

		return retName;
	}

	public static PersonalityInfo.Element GetElement(String str)
	{
		// Unrecognised input falls back to Magic, not None. This includes an empty string and
		// differently cased text such as "Light", because a C# string switch compares
		// case-sensitively. ReadJson relies on this for records with no "element".
		PersonalityInfo.Element element = PersonalityInfo.Element.Magic;
		switch(str)
		{
		case "magic":       element = PersonalityInfo.Element.Magic;	  break;
		case "military":    element = PersonalityInfo.Element.Military; break;
		case "spirit":      element = PersonalityInfo.Element.Spirit;   break;
		case "light":       element = PersonalityInfo.Element.Light;    break;
		case "darkness":    element = PersonalityInfo.Element.Darkness; break;
		case "none":        element = PersonalityInfo.Element.None;		break;
        case "stop":        element = PersonalityInfo.Element.StopChanging;		break;
		}

		return element;
	}


	public static string GetElementStr(PersonalityInfo.Element element)
	{
		// Inverse of GetElement for None and the five elements. StopChanging and Count give an
		// empty string, so "stop" does not survive a round trip.
		String str = string.Empty;
		switch(element)
		{
		case PersonalityInfo.Element.Magic:     str = "magic";    break;
		case PersonalityInfo.Element.Military:  str = "military"; break;
		case PersonalityInfo.Element.Spirit:    str = "spirit";   break;
		case PersonalityInfo.Element.Darkness:  str = "darkness";  break;
		case PersonalityInfo.Element.Light:     str = "light";    break;
		case PersonalityInfo.Element.None:      str = "none";     break;
		}

		return str;
	}


	// カード属性アイコン名を取得する
	public static string GetCardElementSpriteName (Element element)
	{
		// Indexed by the enum value. Magic gives "attribute01", Military "attribute03", Spirit
		// "attribute02", Light "attribute04" and Darkness "attribute05", so the icon numbers do
		// not follow the enum order. None maps to an empty string.
		string[] element_str =  {
									string.Empty,
									"attribute01",
									"attribute03",
									"attribute02",
									"attribute04",
									"attribute05",
								};

		// Count (6) and StopChanging (100) are past the end of the table, so they return an empty
		// string instead of throwing.
		if ((int)element >= element_str.Length) {
			return string.Empty;
		}

		string	image_name = element_str [(int)element];
		return	image_name;
	}


	// レアリティ名を取得する
	public static string GetRarityStr(Rarity rarity)
	{
		// Starts as "N", so N, N2, NONE and any value without a case show "N". Each primed rarity
		// shares its base label, for example SR2 shows "SR".
		String str = "N";
		switch(rarity)
		{
            case Rarity.R:
            case Rarity.R2:
			    str = "R";
			    break;
            case Rarity.SR:
            case Rarity.SR2:
			    str = "SR";
			    break;
            case Rarity.UR:
            case Rarity.UR2:
			    str = "UR";
			    break;
		    case Rarity.SP:
				str = "SP";
			    break;
		}

		return str;
	}

	/**
	 * Nコマンド
	 * ステータス = 攻撃力(持続 or 除外) * 攻撃力上昇率
	 */
	public float	GetNAttack(int lv)
	{
		// Needs m_normalMagic to be non-null, which ReadJson guarantees. An id unknown to
		// MagicInfo gives 0. Otherwise the result is the magic's m_pow times CalcAttackRatio(lv),
		// for example pow 100 × 2.1 = 210.
		MagicInfo magic_data = MagicInfo.Find(m_normalMagic.m_id);
		if (magic_data == null)		return	0;

		float	attack_ratio = m_normalMagic.CalcAttackRatio(lv);

		return	magic_data.m_pow * attack_ratio;
	}

	public float	GetSAttack(int lv)
	{
		// Same calculation as GetNAttack, but using the special magic's id and rates.
		MagicInfo magic_data = MagicInfo.Find(m_specialMagic.m_id);
		if (magic_data == null)		return	0;

		float	attack_ratio = m_specialMagic.CalcAttackRatio(lv);

		return	magic_data.m_pow * attack_ratio;
	}

	//コンボ倍率【通常】
	public float GetNComboRatio(int lv)
	{
		// Returns a neutral multiplier of 1 when there is no magic, so callers can multiply by the
		// result without checking.
		if (m_normalMagic == null)	return 1.0f;
		
		return m_normalMagic.CalcComboRatio(lv);
	}
	//コンボ倍率【必殺】
	public float GetSComboRatio(int lv)
	{
		if (m_specialMagic == null)	return 1.0f;
		
		return m_specialMagic.CalcComboRatio(lv);
	}
	//コンボ倍率【シンクロ】
	public float GetPComboRatio(int lv)
	{
		// m_synchroMagic is null for cards without a partner, so those cards get 1 here.
		if (m_synchroMagic == null)	return 1.0f;
		
		return m_synchroMagic.CalcComboRatio(lv);
	}

	public static PersonalityInfo Find(string listJsonText, String id)
	{

		// Parses the whole text on every call and looks up id as a top-level key. Returns null
		// when the key is absent or when ReadJson rejects the object.
		Boomlagoon.JSON.JSONObject listJsonObj = Boomlagoon.JSON.JSONObject.Parse(listJsonText);
		Boomlagoon.JSON.JSONValue charaData = listJsonObj[id];
		if (charaData == null) return null;

		PersonalityInfo personality = ReadJson(charaData.Obj);

		return personality;
	}

    
	public static PersonalityInfo Find(string id)
	{
		// Reads from the persona table already loaded in ParamWatcher, not from raw text.
		Boomlagoon.JSON.JSONObject personaDataJsonObj = ParamWatcher.mst_persona_array.GetJsonObject(id);
		if (personaDataJsonObj == null) return null;

		PersonalityInfo personality = ReadJson(personaDataJsonObj);
		return personality;
	}

	public static PersonalityInfo ReadJson( Boomlagoon.JSON.JSONObject jsonObj)
	{
		// Maps one master record onto a new instance, with each missing key taking the default
		// shown beside it. The order matters in places: special magic must be read before synchro
		// magic, and synchro before partner.
		string id       = GetPersonaId(jsonObj);
		string name     = JsonUtil.GetString( jsonObj, "name", String.Empty);
		// A record without both an id and a name is rejected with null before any other field is
		// read.
		if(id.Length == 0 || name.Length == 0) return null;

		PersonalityInfo personality = new PersonalityInfo();
		personality.m_id    = id;
		personality.m_name  = name;
        personality.m_reading = JsonUtil.GetString(jsonObj, "reading", String.Empty);	
		personality.m_cid   = ReadCharaId(jsonObj);
        personality.m_cosId = ReadCostumeId(jsonObj);
        personality.m_haveCutin = JsonUtil.GetInt( jsonObj, "have_cutin", 0);

		// A missing "element" becomes an empty string, and GetElement turns that into Magic.
		personality.m_element   = GetElement( ReadElementStr(jsonObj) );

        personality.m_changeElements = ReadElements(JsonUtil.GetString(jsonObj, "element_change", String.Empty));

        personality.m_cardImageName = id;
        personality.m_cadId = JsonUtil.GetString(jsonObj, "cad_id", "normal");

        // Converts the stored 1-based value to the 0-based enum. A stored 3 becomes R (2). A
        // missing key gives default 1, which becomes N (0).
        personality.m_rarity    = (Rarity)JsonUtil.GetInt( jsonObj, "rare", 1) - 1; // マイクロサーバー上では1からスタート。masterは0スタートなの注意
        personality.m_rare      = GetRarityStr(personality.m_rarity);

        personality.m_btl_pow = JsonUtil.GetInt(jsonObj, "btl_pow", 0);            //初期化時に同時に戦闘力計算する
        personality.m_spdDefault = JsonUtil.GetInt(jsonObj, "spd_default", 0);     //初期化時に同時に速度初期値計算する
        personality.m_spdMax = JsonUtil.GetInt(jsonObj, "spd_max", 0);             //初期化時に同時に速度最大値計算する

		personality.m_normalMagic       = new PersonalityInfo.Magic ();
		personality.m_normalMagic.m_id  = JsonUtil.GetString(jsonObj, "normal_id", string.Empty);
        // When "normal_data" is absent, the sequence asset name is "N_" followed by the magic id.
        personality.m_normalMagic.m_seqAssetName = JsonUtil.GetString(jsonObj, "normal_data", "N_" + personality.m_normalMagic.m_id);		
		personality.m_normalMagic.m_attack      = JsonUtil.GetFloat(jsonObj, "n_atk_rate", 0.0f);
		personality.m_normalMagic.m_growRate    = JsonUtil.GetFloat(jsonObj, "n_grow_rate", 0.0f);
		personality.m_normalMagic.m_comboRate  = JsonUtil.GetFloat(jsonObj, "n_combo_rate", 0.0f);
		personality.m_normalMagic.m_comboRateGrow  = JsonUtil.GetFloat(jsonObj, "n_combo_grow", 0.0f);
		// This variable is reused. It holds the special scope text after the reassignment below,
		// and that special text is the fallback for the synchro scope.
		string status_scope_json_text           = JsonUtil.GetString(jsonObj, "n_combo_scope", string.Empty);
		personality.m_normalMagic.m_comboRateScope = CharaInfo.ReadStatusScope(status_scope_json_text);

		personality.m_specialMagic      = new PersonalityInfo.Magic ();
		personality.m_specialMagic.m_id = JsonUtil.GetString(jsonObj, "special_id", string.Empty);
		personality.m_specialMagic.m_seqAssetName          = JsonUtil.GetString(jsonObj, "special_data", "S_" + personality.m_specialMagic.m_id);
		personality.m_specialMagic.m_attack          = JsonUtil.GetFloat(jsonObj, "s_atk_rate", 0.0f);
		personality.m_specialMagic.m_growRate        = JsonUtil.GetFloat(jsonObj, "s_grow_rate", 0.0f);
		personality.m_specialMagic.m_comboRate       = JsonUtil.GetFloat(jsonObj, "s_combo_rate", 0.0f);
		personality.m_specialMagic.m_comboRateGrow   = JsonUtil.GetFloat(jsonObj, "s_combo_grow", 0.0f);
		status_scope_json_text = JsonUtil.GetString(jsonObj, "s_combo_scope", string.Empty);
		personality.m_specialMagic.m_comboRateScope = CharaInfo.ReadStatusScope(status_scope_json_text);

        personality.m_partnerCharaId = JsonUtil.GetString(jsonObj, "partner_chara_id", string.Empty);
        // Synchro and partner magic are built only when a partner character id is present.
        if (!string.IsNullOrEmpty(personality.m_partnerCharaId)) {
            personality.m_synchroMagic = new PersonalityInfo.Magic();
            // Each synchro field falls back to the special magic value read above, so a partner
            // card with no synchro keys repeats its special attack.
            personality.m_synchroMagic.m_id = JsonUtil.GetString(jsonObj, "synchro_special_id", personality.m_specialMagic.m_id); // 崩れるのでデフォルト値を渡す必要あり
            personality.m_synchroMagic.m_seqAssetName = JsonUtil.GetString(jsonObj, "synchro_special_data", personality.m_specialMagic.m_seqAssetName);
            personality.m_synchroMagic.m_attack = JsonUtil.GetFloat(jsonObj, "synchro_atk_rate", personality.m_specialMagic.m_attack);
            personality.m_synchroMagic.m_growRate = JsonUtil.GetFloat(jsonObj, "synchro_grow_rate", personality.m_specialMagic.m_growRate);
            personality.m_synchroMagic.m_comboRate = JsonUtil.GetFloat(jsonObj, "synchro_combo_rate", personality.m_specialMagic.m_comboRate);
            personality.m_synchroMagic.m_comboRateGrow = JsonUtil.GetFloat(jsonObj, "synchro_combo_grow", personality.m_specialMagic.m_comboRateGrow);
            string	synchro_combo_scope = JsonUtil.GetString(jsonObj, "synchro_combo_scope", status_scope_json_text);
            personality.m_synchroMagic.m_comboRateScope = CharaInfo.ReadStatusScope(synchro_combo_scope);

            // Partner magic takes its id and asset name from the partner_* keys, but copies every
            // number from synchro. Its scope is the same array object as the synchro scope, so a
            // change to one array's contents shows in both.
            personality.m_partnerMagic = new PersonalityInfo.Magic();
            personality.m_partnerMagic.m_id = JsonUtil.GetString(jsonObj, "partner_special_id", string.Empty);
            personality.m_partnerMagic.m_seqAssetName = JsonUtil.GetString(jsonObj, "partner_special_data", "S_" + personality.m_partnerMagic.m_id);
            personality.m_partnerMagic.m_attack = personality.m_synchroMagic.m_attack;
            personality.m_partnerMagic.m_growRate = personality.m_synchroMagic.m_growRate;
            personality.m_partnerMagic.m_comboRate = personality.m_synchroMagic.m_comboRate;
            personality.m_partnerMagic.m_comboRateGrow = personality.m_synchroMagic.m_comboRateGrow;
            personality.m_partnerMagic.m_comboRateScope = personality.m_synchroMagic.m_comboRateScope;
        }

        personality.m_comboSpGaugeCount = JsonUtil.GetInt(jsonObj, "combo_sp", 0);

		personality.m_skillId         = JsonUtil.GetString(jsonObj, "mst_skill_id"	,string.Empty);
        personality.m_specialSkillId = JsonUtil.GetString(jsonObj, "mst_spskill_id", string.Empty);     // ドキュメントでは mst_spskill_id
        // A second key name is tried when the first one is missing or empty.
        if (string.IsNullOrEmpty(personality.m_specialSkillId)) {
            personality.m_specialSkillId = JsonUtil.GetString(jsonObj, "sp_mst_skill_id", string.Empty); // マスターでは sp_mst_skill_id ？
        }
		personality.m_tokuseiId       = JsonUtil.GetString(jsonObj, "mst_tokusei_id"	,string.Empty);
		personality.m_limitbreak      = JsonUtil.GetInt   (jsonObj, "limitbreak_num", 0);
        personality.m_lvMax = JsonUtil.GetInt(jsonObj, "lv_max", 1);
        // Any non-zero value counts as flipped.
        personality.m_isFlip = JsonUtil.GetInt(jsonObj, "is_flip", 0) == 0 ? false : true;

        personality.m_boost         = JsonUtil.GetInt   (jsonObj, "boost"       , 0);
        personality.m_boostGrow     = JsonUtil.GetInt   (jsonObj, "grow_boost"  , 0);

        //--------------------------
		personality.m_voiceFile	    = JsonUtil.GetString(jsonObj, "voice_file"	,string.Empty);
		personality.m_voiceText	    = JsonUtil.GetString(jsonObj, "voice_serif"	,string.Empty);

        // 売却
        personality.m_sellOk    = JsonUtil.GetInt(jsonObj, "is_sell" , 0);
        personality.m_sellPrice = JsonUtil.GetInt(jsonObj, "price"   , 0);

        // 変換
        personality.m_exchangeOk    = JsonUtil.GetInt(jsonObj, "is_exchange"      , 0);
        personality.m_exchangePrice = JsonUtil.GetInt(jsonObj, "exchange_point"   , 0);

        // 合成
        personality.m_compositeOk           = JsonUtil.GetInt(jsonObj, "is_composite",              0);
        personality.m_compositePrice        = JsonUtil.GetInt(jsonObj, "composite_price",           0);

        personality.m_compositeCardExp      = JsonUtil.GetInt(jsonObj, "get_card_exp",              0);
        personality.m_compositeSpdExp       = JsonUtil.GetInt(jsonObj, "get_spd_exp",               0);
        personality.m_compositeSkillExp     = JsonUtil.GetInt(jsonObj, "get_skill_exp",             0);
        personality.m_compositeLimitBreak   = JsonUtil.GetInt(jsonObj, "is_limitbreak",             0);   // 成功のみ
        personality.m_compositeLimitRare    = JsonUtil.GetInt(jsonObj, "limitbreak_rare",           0);

        personality.m_number       = JsonUtil.GetInt   (jsonObj, "number"       , 0);

        personality.m_charaname = JsonUtil.GetString(jsonObj, "charaname", string.Empty);
        personality.m_credits   = JsonUtil.GetString(jsonObj, "credits", string.Empty);

        personality.m_personaType = (PersonaType)JsonUtil.GetInt(jsonObj, "persona_type", 0);

        // 交換可能？
        personality.m_isPointpersona = (JsonUtil.GetInt(jsonObj, "is_pointpersona", 0) == 1);

        // 属性補正
        personality.m_element_reinforce = new ElementReinforce();
        // The reinforce values come from a separate table that is looked up by this id.
        string mst_element_reinforce_id = JsonUtil.GetString(jsonObj, "mst_element_reinforce_id", string.Empty);
        if (!string.IsNullOrEmpty(mst_element_reinforce_id)) {
            Boomlagoon.JSON.JSONObject element_reinforce_json = ParamWatcher.mst_element_reinforce_array.GetJsonObject(mst_element_reinforce_id);
            if (element_reinforce_json != null) {
                personality.m_element_reinforce.advantage_atk = JsonUtil.GetFloat(element_reinforce_json, "advantage_atk", 0.0f);
                personality.m_element_reinforce.advantage_def = JsonUtil.GetFloat(element_reinforce_json, "advantage_def", 0.0f);
                personality.m_element_reinforce.disadvantage_atk = JsonUtil.GetFloat(element_reinforce_json, "disadvantage_atk", 0.0f);
                personality.m_element_reinforce.disadvantage_def = JsonUtil.GetFloat(element_reinforce_json, "disadvantage_def", 0.0f);
            }
        }
        // Records without their own captain asset get CaptainBaseAsset.
        personality.captain_asset = JsonUtil.GetString(jsonObj, "captain_asset", CaptainBaseAsset);
        
		return personality;
	}



	/// <summary>
	/// Rates for one attack, stored as percentages; the calculation methods divide them by 100.
	/// </summary>
	[System.Serializable]
	public class Magic
	{	
		/// <summary>
		/// The key that GetNAttack and GetSAttack pass to MagicInfo.Find.
		/// </summary>
		public string	m_id;
		public string	m_seqAssetName;
		public float	m_attack;
		public float	m_growRate;
		public float	m_comboRate;
		public float	m_comboRateGrow;
		public CharaInfo.StatusScope[]	m_comboRateScope;

		/// <summary>
		/// Finalizer that only clears this object's scope reference.
		/// </summary>
		~Magic()
		{
			m_comboRateScope	= null;
		}

		//--------------------------------------------------------------------------
		//★「攻撃力上昇率」の計算式：ペルソナの「•	n_atk_rate」　×　（1 ＋ ペルソナの「•	n_grow_rate」　×　（カードのレベル - 1））
		//カードのレベルがわからない時はレベル１での計算
		//--------------------------------------------------------------------------
		public	float	CalcAttackRatio(int lv){
			// Example: m_attack 150, m_growRate 10 and lv 5 give 1.5 × (1 + 0.1 × 4) = 2.1. At lv
			// 1 the result is m_attack / 100.
			return (float)( m_attack / 100.0 * (1.0 + (m_growRate / 100.0) * (float)(lv - 1)));
		}
		//--------------------------------------------------------------------------
		//  Nコマンド
		//	基礎コンボ倍率＝（icon_comboscopeに設定されているペルソナの「•	n_combo_rate(/100)」
		// 						＋　ペルソナの「•	n_combo_grow」×（カードの通常LV－1）)
		//--------------------------------------------------------------------------
		public float	CalcComboRatio(int lv){
			// A zero base rate means no combo scaling, so the method returns 1. Example: rate 50,
			// grow 1200 and lv 2 give 0.5 × (1 + 12 × 1) = 6.5.
			if (m_comboRate == 0) {
				return 1.0f;
			}
			return m_comboRate / 100f * (1f + (m_comboRateGrow / 100f) * (lv-1));
		}
		
		//--------------------------------------------------------------------------
		//  例）Lv1 50%、Grow1200 の場合
		//  50.0 + 0.12 ×（Lv-1）
		//--------------------------------------------------------------------------
		public int	CalcComboRatioI(int lv){
			// Integer form of CalcComboRatio scaled by 100, with the rates truncated to ints and
			// the multiplication done before the division. With rate 50, grow 1200 and lv 2 it
			// gives 50 × (100 + 1200) / 100 = 650, and with a zero rate it gives 100.
			if (m_comboRate == 0) {
				return 100;
			}
			return (int)m_comboRate *  (100 + (int)m_comboRateGrow * (lv-1)) / 100;
		}

	}

    /// <summary>
    /// Four element reinforce values read from the element reinforce table. The constructor starts
    /// them at 0, so a card with no row keeps zeros.
    /// </summary>
    [System.Serializable]
    public class ElementReinforce {
        public float advantage_atk;
        public float advantage_def;
        public float disadvantage_atk;
        public float disadvantage_def;

        public ElementReinforce() {
            this.advantage_atk = 0.0f;
            this.advantage_def = 0.0f;
            this.disadvantage_atk = 0.0f;
            this.disadvantage_def = 0.0f;
        }
    }

    private static Element[] ReadElements(string elemStr)
    {
        // Tabs and full-width spaces are turned into plain spaces first, so the next step removes
        // every kind of space.
        elemStr = elemStr.Replace("\t", " ");    
        elemStr = elemStr.Replace("　", " ");    // 全角半角
        elemStr = elemStr.Replace(" ", string.Empty);

        // Example: "light, darkness" becomes ["light","darkness"], which gives [Light, Darkness].
        // "stop" gives StopChanging, and unknown tokens give Magic, as in GetElement.
        string[] spiltElemStrs = elemStr.Split(new char[] { ',' });
        List<Element> elements = new List<Element>();
        foreach (string e in spiltElemStrs) {
            if (string.IsNullOrEmpty(e)) {
                continue;
            }
            Element element = GetElement(e);
            elements.Add(element);
        }

        // Empty input, or input made only of commas and spaces, returns null instead of an empty
        // array.
        Element[] ret = null;
        if (elements.Count > 0) {
            ret = elements.ToArray();
        }
        return ret;
    }

    /// <summary>
    /// mst_persona_id がなければ mst_enemy_persona_id を
    /// </summary>
    /// <param name="jsonObj"></param>
    /// <returns></returns>
    public static string GetPersonaId(Boomlagoon.JSON.JSONObject jsonObj)
    {
        // Falls back to the enemy id key, so enemy records can be read by the same code. Returns
        // an empty string when both keys are missing, which makes ReadJson reject the record.
        string id = JsonUtil.GetString(jsonObj, "mst_persona_id", String.Empty);
        if (string.IsNullOrEmpty(id))
        {
            id = JsonUtil.GetString(jsonObj, "mst_enemy_persona_id", String.Empty);
        }
        return id;
    }

    public static string ReadCharaId(Boomlagoon.JSON.JSONObject jsonObj)
    {
        // Returns an empty string when the record has no "mst_chara_id".
        return JsonUtil.GetString(jsonObj, "mst_chara_id", String.Empty);
    }

    public static string ReadCostumeId(Boomlagoon.JSON.JSONObject jsonObj)
    {
        // Returns an empty string when the record has no "mst_costume_id".
        return JsonUtil.GetString(jsonObj, "mst_costume_id", String.Empty);
    }


    public static string ReadElementStr(Boomlagoon.JSON.JSONObject jsonObj)
    {
        // Returns the raw element code, for example "light", or an empty string when the record
        // has none.
        return JsonUtil.GetString(jsonObj, "element", String.Empty);
    }

    public static string GetCardSkilFomatedText(string skillid, int lv)
    {
        int power;
        int percent;
        int grow;

        // Fills each "%d" in the skill's text with the power computed for card level lv, using the
        // skill_value, skill_percent and grow_rate fields that share a numbered suffix.
        JSONObject skillJson = ParamWatcher.mst_skill_array.GetJsonObject(skillid);
        string org = JsonUtil.GetString(skillJson, "text", string.Empty);
        // "%%" is collapsed before counting, and each "%d" is two characters. So for "ATK%d%%UP",
        // collapsing gives "ATK%d%UP", the difference in length is 2, and count is 1.
        org = org.Replace("%%", "%");
        string rep = org.Replace("%d", string.Empty);
        int count = (org.Length - rep.Length) / 2;
        var powers = new float[count];
        int cnt = 0;

        // Walks skill_type1, skill_type2 and so on until a key is missing, so the numbered
        // suffixes must be continuous.
        for (int i = 1; ; i++)
        {
            JSONValue type = skillJson.GetValue("skill_type" + i);
            if (type == null) break;
            string typeStr = JSONObject.DecodeUTF(type.Str);
            // Slots with an empty type are skipped without using up a value, and once count values
            // are filled any further slots are ignored.
            if (!string.IsNullOrEmpty(typeStr) && cnt < count)
            {
                power = JsonUtil.GetInt(skillJson, "skill_value" + i, 0);
                percent = JsonUtil.GetInt(skillJson, "skill_percent" + i, 0);
                grow = JsonUtil.GetInt(skillJson, "grow_rate" + i, 0);

                powers[cnt] = SkillInfo.CalcSkillPower(lv, grow, power, percent);
                cnt++;
            }
        }

        string converted = string.Empty;

        int idx = 0;
        int start = 0;
        while (true)
        {
            // Copies the text between placeholders and writes the next computed power, as default
            // float text, in place of each "%d".
            var p = org.IndexOf("%d", start);
            if (p != -1)
            {
                converted += org.Substring(start, p - start);
                start = p + 2;
                // A placeholder with no value left is removed, and nothing is written in its
                // place.
                if (idx < cnt)
                {
                    converted += "" + powers[idx];
                    idx++;
                }
                else
                {
                    // スキル効果に対してSkillValueが足りない。
                }
            } else {
                converted += org.Substring(start);
                break;
            }
        }

        return converted;
    }
    public static string GetCardTokuseiFomatedText(JSONObject tokusei, int no, int lv, int release)
    {
        int power;
        int percent;
        int grow;

        // Same placeholder filling as the skill text, but it reads only the trait fields with
        // suffix no, so at most one value is available.
        string org = JsonUtil.GetString(tokusei, "tokusei_text" + no, string.Empty);
        org = org.Replace("%%", "%");
        string rep = org.Replace("%d", string.Empty);
        int count = (org.Length - rep.Length) / 2;
        var powers = new float[count];
        
        
        
        int cnt = 0;
        JSONValue type = tokusei.GetValue("tokusei_type" + no);
        if (type != null) {
            string typeStr = JSONObject.DecodeUTF(type.Str);
            if (!string.IsNullOrEmpty(typeStr) && cnt < count) {
                power   = JsonUtil.GetInt(tokusei, "tokusei_value"   + no, 0);
                percent = JsonUtil.GetInt(tokusei, "tokusei_percent" + no, 0);
                grow    = JsonUtil.GetInt(tokusei, "grow_rate"       + no, 0);

                // The factor 1.0 and the release value are passed through to
                // TokuseiInfo.CalcTokuseiPower together with the level.
                powers[cnt] = TokuseiInfo.CalcTokuseiPower(lv, grow, power, percent, 1.0f, release);
                cnt++;
            }
        }
        
        string converted = string.Empty;

        int idx = 0;
        int start = 0;
        while (true)
        {
            var p = org.IndexOf("%d", start);
            if (p != -1)
            {
                converted += org.Substring(start, p - start);
                start = p + 2;
                if (idx < cnt)
                {
                    converted += "" + powers[idx];
                    idx++;
                }
                else
                {
                    // スキル効果に対してSkillValueが足りない。
                }
            }
            else {
                converted += org.Substring(start);
                break;
            }
        }

        return converted;
    }

	//--------------------
	// 計算された値をフォーマットに代入します。
	//--------------------
	public static string GetMagicText( MagicInfo mi, string magicAtk, PersonalityInfo.Magic pimagic, int cardLv )
	{
        // Builds a line in the form "scope:kind" + separator + "targets:effect" from MagicInfo.
        // magicAtk is the pre-computed power shown for buff-type effects, and m_percent is used
        // for debuff-type effects. If mi.m_text is set, that template replaces the whole built
        // line.
        string scopeText = mi.m_scopeStr;

        // A scope of "none" means nothing is shown, so the method returns an empty string right
        // away.
        if (scopeText == "none")
        {    // 何もしない場合は表示しない
            return string.Empty;
        }

        string resultText = string.Empty;

        // 対象＋こうか(+,/)
        string conjunction  = string.Empty;        
        // The full-width space is the default join between the kind and the effect. Attack effects
        // and plain HP recovery use "＋" instead.
        string beforeText = "　";
        // Trance leaves out the scope label, the kind and the join, so its line begins with the
        // effect.
        if (mi.m_status == CharaInfo.Status.Trance) {
            beforeText = string.Empty;
        }
        else {
            // An unknown scope code maps to an empty string, which leaves just ":" as the label.
            string scopeJP = GetMagicScopeToJapanese(scopeText) + ":";            
        	switch( mi.m_type )
            {
            	case MagicData.typeID.attack:
            		conjunction = "攻撃";
            		beforeText = "＋";
            		break;
            	case MagicData.typeID.recover:
                    // Recover counts as HP recovery only when it carries no status. A recover that
                    // carries a status is shown as "特殊".
                    if( mi.m_status == CharaInfo.Status.None  ){
                        conjunction = "HP回復";
            		    beforeText = "＋";
                    }else{
                        conjunction = "特殊";
                    }
            		break;
            	case MagicData.typeID.statusOnly:
                    conjunction = "特殊";
                    break;
            }
            resultText += scopeJP;
        }


        if (!string.IsNullOrEmpty(conjunction)) {
            resultText += conjunction;
        }

        // 属性指定
        string elementText  = string.Empty; // "属性" の文言を切り離して、末尾に付け足す    
        // Element labels are collected apart from the other targets, so they end up after them.
        string  targetText   = string.Empty;
        if(mi.m_statusScope != null) {            
            foreach (CharaInfo.StatusScope stscope in mi.m_statusScope) {
                if (stscope == null) continue;

                string t = GetStatusScopeText(stscope);
                if (!string.IsNullOrEmpty(t) ) {
                    // Example: scopes Sex_Female, Element_Light and Element_Darkness give targets
                    // "女性" and elements "「光」「闇」", and these combine into "女性,「光」「闇」属性".
                    if (t.Contains(Attribute)) {
                        elementText += t.Replace(Attribute, string.Empty);
                    }
                    else {
                        if(!string.IsNullOrEmpty(targetText))
                            targetText +=  "," + t;
                        else
                            targetText += t;
                    }
                }
            }
            if (!string.IsNullOrEmpty(elementText)) {
                elementText += Attribute;
                if (!string.IsNullOrEmpty(targetText)) {
                    targetText = targetText + "," + elementText;
                }
                else {
                    targetText += elementText;
                }
            }
        }

        // 条件
        string addText = string.Empty;
        string nexeNextAddText = string.Empty;
        // The separator placed between the targets and the effect. Trance changes it to "の".
        string and = ":";
        // Sets the effect text, and in nexeNextAddText keeps the number that is substituted later
        // when m_text is used. Statuses without a case here add no effect text.
        switch (mi.m_status) {
            case CharaInfo.Status.None: break;

            case CharaInfo.Status.Stun:             
                nexeNextAddText = mi.m_percent.ToString();
                addText = "魔法ゲージ" + nexeNextAddText + "ダウン";
                break;
            case CharaInfo.Status.AgiUp:
                nexeNextAddText = magicAtk;
                addText = "素早さ" + nexeNextAddText + "アップ";
                break;
            case CharaInfo.Status.AgiDown:
                nexeNextAddText = mi.m_percent.ToString();
                addText = "素早さ" + nexeNextAddText + "ダウン";
                break;
            case CharaInfo.Status.DefenseUp:
                nexeNextAddText = magicAtk;
                addText = "ダメージ" + nexeNextAddText + "%軽減";
                break;
            case CharaInfo.Status.DefenseDown:
                nexeNextAddText = mi.m_percent.ToString();
                addText = "ダメージ" + nexeNextAddText + "%増幅";
                break;
            case CharaInfo.Status.OffenseUp:
                nexeNextAddText = magicAtk;
                addText = "ダメージ" + nexeNextAddText + "%アップ";
                break;
            case CharaInfo.Status.OffenseDown:
                nexeNextAddText = mi.m_percent.ToString();
                addText = "ダメージ" + nexeNextAddText + "%ダウン";
                break;
            case CharaInfo.Status.Death:
                nexeNextAddText = mi.m_percent.ToString();
                addText = "即死" + nexeNextAddText + "%";
                break;
            case CharaInfo.Status.SpecialMagicForbidden:
                addText = "必殺技禁止";
                break;
            case CharaInfo.Status.Reflect:
                nexeNextAddText = magicAtk;
                addText = nexeNextAddText + "%ダメージ反射"; 
                break;
            case CharaInfo.Status.Dispel:
                addText = "特殊効果打ち消し";
                break;
            case CharaInfo.Status.Revival:
                nexeNextAddText = magicAtk;
                addText = "再成+HP回復";
                break;
            case CharaInfo.Status.Regene:
                addText = "一定時間ごとにHP回復";
                break;
            case CharaInfo.Status.Poison:
                addText = "一定時間ごとにHP減少";
                break;
            case CharaInfo.Status.AbsorbHp:
                nexeNextAddText = magicAtk;
                addText = "攻撃を吸収してHPを回復";
                break;
            case CharaInfo.Status.AbsorbSp:
                nexeNextAddText = magicAtk;
                addText = "攻撃を吸収して必殺技ゲージをアップ";
                break;
            case CharaInfo.Status.Trance:
                nexeNextAddText = magicAtk;
                addText = "直前の必殺技を" + nexeNextAddText + "%再現";
                and = "の";
                break;
            case CharaInfo.Status.Reraise:
                nexeNextAddText = magicAtk;
                addText = "戦闘不能時にHP" + nexeNextAddText + "%で復帰";
                break;
            case CharaInfo.Status.Stop:
                // The status's own keep time is used when it is positive. Otherwise the default
                // from BattleCtrlParam2 is used.
                nexeNextAddText = (mi.m_statusKeepTime > 0.0f) ? (mi.m_statusKeepTime.ToString()) : (BattleCtrlParam2.GetStatusKeepTime().ToString());
                addText = nexeNextAddText + "秒停止";
                break;
            case CharaInfo.Status.Sleep:
                nexeNextAddText = (mi.m_statusKeepTime > 0.0f) ? (mi.m_statusKeepTime.ToString()) : (BattleCtrlParam2.GetStatusKeepTime().ToString());
                addText = nexeNextAddText + "秒睡眠";
                break;
            case CharaInfo.Status.Awake:
                addText = "睡眠状態を解除";
                break;
            case CharaInfo.Status.DrainAtk:
                nexeNextAddText = mi.m_percent.ToString();
                addText = "与ダメージの " + nexeNextAddText + " %自身回復";
                break;
            case CharaInfo.Status.DownReflect:
                nexeNextAddText = magicAtk;
                addText = "ダウン系特殊効果 " + nexeNextAddText + " %反射";
                break;
            case CharaInfo.Status.Counter:
                nexeNextAddText = magicAtk;
                addText = "被ダメージの " + nexeNextAddText + " %分 敵にダメージ";
                break;
            case CharaInfo.Status.NowHpSet:
                nexeNextAddText = magicAtk;
                addText = "残りHP " + nexeNextAddText + " %減少";
                // For this status the target list replaces the word "全体" in the scope label, and
                // the list is then cleared so it is not written a second time.
                if (!string.IsNullOrEmpty(targetText) && resultText.Contains("全体")) {   // 属性指定されている場合、全体は抹消する
                    resultText = resultText.Replace("全体", targetText);
                    targetText = string.Empty;
                }
                break;
            case CharaInfo.Status.AntiStatus:
                addText = "全ての特殊効果を無効化";
                break;
            case CharaInfo.Status.AntiDebuff:
                addText = "不利な特殊効果を無効化";
                break;
        }

        // Targets and separator are written only when there is effect text. Example: scope
        // "enemy_all", an attack, OffenseDown and m_percent 20 give "敵全体:攻撃＋ダメージ20%ダウン".
        if (!string.IsNullOrEmpty(addText)) {
            resultText += beforeText;
            if (!string.IsNullOrEmpty(targetText)) {
                resultText += targetText + and;
            }
            resultText += addText;
        }

        // 備考
        if (!string.IsNullOrEmpty(mi.m_text)) {
            // The template replaces everything built above. Its "%d" is filled with the single
            // number kept by the status switch, or the template is returned as it is when there is
            // no number.
            List<string> values = new List<string>();

            if(!string.IsNullOrEmpty(nexeNextAddText))
                values.Add(nexeNextAddText);

            resultText = GetCardMagicFormatedText(mi.m_text, values.ToArray());
        }

        return resultText;
	}

    public static  int CalcMagicPowerForText(MagicInfo mi, PersonalityInfo.Magic pimagic, int cardLv)
	{
        // The float is truncated toward zero, so a power of 100 and a ratio of 2.19 show 219.
        float	value = mi.m_pow * pimagic.CalcAttackRatio(cardLv);
        return (int)value;
    }
    public static float CalcMagicPowerForTextF(MagicInfo mi, PersonalityInfo.Magic pimagic, int cardLv)
    {
        // Same as CalcMagicPowerForText, but keeps the fraction.
        float value = mi.m_pow * pimagic.CalcAttackRatio(cardLv);
        return value;
    }

    public static string GetMagicTextWithCalcPower(MagicInfo mi, PersonalityInfo.Magic pimagic, int cardLv)
	{
        // The power is truncated to an int before it is formatted, so the text never shows
        // decimals.
        int value = CalcMagicPowerForText(mi, pimagic, cardLv);

        string magicAtk = value.ToString();

        return GetMagicText(mi, magicAtk, pimagic, cardLv);
    }

    // スキル（スペジ込み）
    private static string GetCardMagicFormatedText(string org, string[] values)
    {
        // With no values the template is returned unchanged, which means "%%" is not collapsed on
        // that path. Otherwise "%%" is collapsed and each "%d" takes the next value in order, with
        // extra placeholders removed.
        if (values == null || values.Length == 0) return org;

        org = org.Replace("%%", "%");

        string converted = string.Empty;

        int idx = 0;
        int start = 0;
        while (true)
        {
            var p = org.IndexOf("%d", start);
            if (p != -1)
            {
                converted += org.Substring(start, p - start);
                start = p + 2;
                if (idx < values.Length)
                {
                    converted += "" + values[idx];
                    idx++;
                }
                else
                {
                    // 効果に対してバインドの値が足りない
                }
            }
            else {
                converted += org.Substring(start);
                break;
            }
        }

        return converted;
    }
    
    //--------------------------------------------------------------------------
    // NowHpSetなどで属性指定する際の文言です
    //--------------------------------------------------------------------------
    private static string GetStatusScopeText(CharaInfo.StatusScope stscope, JSONObject[] charalists = null) 
    {
        // Maps one status scope to a target label. Types without a case, including Chara_NoMove,
        // give an empty string, and GetMagicText then leaves them out of the target list.
        if (stscope == null) {
            return string.Empty;
        }
        
        string resultText = string.Empty;
        switch (stscope.m_type)
        {
            case CharaInfo.StatusScope.Type.Element_None:     resultText = "「無」属性"; break;
            case CharaInfo.StatusScope.Type.Element_Magic:    resultText = "「魔」属性"; break;
            case CharaInfo.StatusScope.Type.Element_Military: resultText = "「武」属性"; break;
            case CharaInfo.StatusScope.Type.Element_Spirit:   resultText = "「精」属性"; break;
            case CharaInfo.StatusScope.Type.Element_Light:    resultText = "「光」属性"; break;
            case CharaInfo.StatusScope.Type.Element_Darkness: resultText = "「闇」属性"; break;
            case CharaInfo.StatusScope.Type.Sex_Male:         resultText = "男性"; break;
            case CharaInfo.StatusScope.Type.Sex_Female:       resultText = "女性"; break;
            case CharaInfo.StatusScope.Type.Sex_None:         resultText = "無生物"; break;
            case CharaInfo.StatusScope.Type.Chara_Human:      resultText = "生物"; break;
            case CharaInfo.StatusScope.Type.Chara_Spirit:     resultText = "「幽霊系」"; break;
            case CharaInfo.StatusScope.Type.Chara_VTank:      resultText = "「戦車系」"; break;
            case CharaInfo.StatusScope.Type.Chara_UAV:        resultText = "「UAV系」"; break;
            case CharaInfo.StatusScope.Type.Chara_NoMove:     break;
            case CharaInfo.StatusScope.Type.Chara_Monolith:   resultText = "「モノリス系」"; break;
            case CharaInfo.StatusScope.Type.Chara_Captain:    resultText = "キャプテン"; break;
            case CharaInfo.StatusScope.Type.CharaId:
                CharaInfo co = null;
                // Builds the character at level 1 from the id and shows its short name, or its
                // full name when the short name is empty. An empty label results when no character
                // is found.
                co = ParamWatcher.CulcCharaParam(stscope.m_typeStr, 1, string.Empty);
                if (co != null) {
                    if (string.IsNullOrEmpty(co.m_shortName)) {
                        resultText = co.m_name;
                    }
                    else {
                        resultText = co.m_shortName;
                    }
                }
                break;
        }

        return resultText;
    }

    /// <summary>
    /// 効果範囲を文言化する
    /// </summary>
    private static string GetMagicScopeToJapanese(string str)
    {
        // Codes without a mapping give an empty string.
        string scope = string.Empty;
        switch (str) {
        	case "all":              scope = "敵味方全体"; break;
            case "enemy":            scope = "敵単体"; break;
        	case "enemy_all":        scope = "敵全体"; break;
        	case "friend":		     scope = "味方単体"; break;
        	case "friend_all":	     scope = "味方全体"; break;
        	case "myself":	         scope = "自身"; break;
        	case "friend_other":	 scope = "自分以外味方単体"; break;
        	case "friend_other_all": scope = "自分以外味方全体"; break;
        	case "enemy_element":    scope = "敵同属性全体"; break;
        	case "friend_element":   scope = "味方同属性全体"; break;
        	case "element":          scope = "敵味方同属性全体"; break;
        }

        return scope;
    }

    /// <summary>
    /// バトルモノリスが、属性によって詳細が違うのでカードを撮ってくる。
    /// </summary>
    public static string GetMonolithCardId(string mst_chara_id, string mst_persona_id)
    {
        // Combines "monolith_" with the element code of the given persona. The result is an empty
        // string when the persona is not found, and "monolith_" alone when the persona has no
        // element.
        string monolith_id = string.Empty;
        JSONObject charaJson = ParamWatcher.GetPersonality(mst_persona_id);
        if (charaJson != null) {
            string element_text = PersonalityInfo.ReadElementStr(charaJson);
            monolith_id = "monolith_" + element_text;
        }
        return monolith_id;
    }


}
