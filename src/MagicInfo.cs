//==============================================================================
/**
 * @file	MagicInfo.cs
 * @brief	魔法などのスクリプトからアクセスする情報を出力する
 */
//==============================================================================
using UnityEngine;

using Boomlagoon.JSON;

using MagicID = System.String;

//==============================================================================
/**
 * @brief	魔法情報
 */
//==============================================================================
[System.Serializable]
public class MagicInfo
{
    //====================================================================================
    //  変数
    //====================================================================================
    public string m_id;

    public string m_name;           //!< 魔法名
    public string m_reading;        //!< 魔法名(ひらがな)
    public MagicData.typeID m_type;             //!< 種類
    public string m_scopeStr;        //!< 対象範囲
    /// <summary>
    /// ReadMaster parses this from m_scopeStr with MagicData.GetScope, so both fields describe the
    /// same scope.
    /// </summary>
    public MagicData.scopeID m_scope;           //!< 対象範囲
    public CharaInfo.Status m_status;           //!< 使用時のステータス増減
    public string m_statusStr;       //!< 使用時のステータス増減
    public CharaInfo.StatusScope[] m_statusScope;        //!< 指定されたステータスに値が近いほど効果値アップ
    public MagicData.rankID m_rank;             //!< 威力ランク
    public float m_pow;            //!< 威力
    public int m_percent;          //!< 確率
    public float m_damageMin;      //!< 攻撃力の最小値
    public float m_damageMax;      //!< 攻撃力の最大値
    public int m_damageFrameTotal;     //!< 総フレーム数
    public int[] m_damageFrame;             //!< 攻撃力を与えたかどうか

    /// <summary>
    /// After ReadMaster this is never larger than m_damageFrameTotal.
    /// </summary>
    public int m_damageFrameNextLink;   //!< 次の魔法へ連結できるフレーム
    public string m_damageSeName;    //!< ダメージを与えた瞬間のSE
    public string m_deadEffectName;  //!< 戦闘不能エフェクト名
    public float m_addTimer;              //!< バトル画面へ戻るまでの秒数
    /// <summary>
    /// ReadMaster replaces any single quote in the master text with a backslash followed by a
    /// double quote.
    /// </summary>
    public string m_jsExtend;        //!< 固有の振る舞い
    public string m_targetScript;    //!< 敵本体が使用する固有の振る舞い
    public string m_text;			 //!< 魔法の説明文
	public string m_metamorId;		 //!< 変身後のId

    //新規
    public int m_useSpGauge;
    /// <summary>
    /// Copied from the master's state_time; m_statusInterval comes from state_interval the same
    /// way.
    /// </summary>
    public float m_statusKeepTime;
	public float m_statusInterval;

	//特殊魔法かどうか(変身中使用不可)
	public bool m_noTrance;

    //未定
    public int m_value;

    //====================================================================================
    //  static変数
    //====================================================================================
    
    //====================================================================================
    //  static関数
    //====================================================================================

    //========================================
    //  コンストラクタ＆デストラクタ
    //========================================
    public MagicInfo()
    {
    }

    /// <summary>
    /// Only clears the two array references when the garbage collector finalizes the object.
    /// </summary>
    ~MagicInfo()
    {
        m_damageFrame = null;
        m_statusScope = null;
    }

    //----------------------------------------
    //　取得
    //----------------------------------------
    public static MagicInfo Find(string id)
    {
        // Find and ReadMaster(string) do the same lookup in ParamWatcher.mst_magic_array, and both
        // return null for an unknown id.
        MstMagic mst = ParamWatcher.mst_magic_array.GetMaster(id);
        if (mst == null)
        {
            return null;
        }
        MagicInfo info = ReadMaster(mst);
        return info;
    }

    //master
    public static MagicInfo ReadMaster( string magic_id )
    {
        return ReadMaster( ParamWatcher.mst_magic_array.GetMaster( magic_id ) );
    }

    public static MagicInfo ReadMaster(MstMagic magic)
    {
        if (magic == null)
        {
            return null;
        }
        string id = magic.mst_magic_id;
        // A master row with an empty id is rejected the same way as a missing row.
        if (id == string.Empty)
        {
            return null;
        }
        MagicInfo info = new MagicInfo();
        info.m_id = id;
        // Null strings from the master become empty strings, so callers can use these fields
        // without null checks.
        info.m_name = magic.name ?? string.Empty;
        info.m_reading = magic.reading ?? string.Empty;
        info.m_pow = magic.pow;
        info.m_percent = magic.percent;
        info.m_statusStr = magic.state ?? string.Empty;
        // The status enum comes from the normalised string, so a missing state is looked up as an
        // empty string.
        info.m_status = CharaInfo.GetStatusType(info.m_statusStr);
        info.m_statusKeepTime = magic.state_time;
        info.m_statusInterval = magic.state_interval;
        info.m_rank = MagicData.GetRank(magic.rank ?? string.Empty);
        info.m_damageMin = magic.dmgMin;
        info.m_damageMax = magic.dmgMax;
        
        info.m_type = MagicData.GetType(magic.type ?? string.Empty);
        info.m_damageFrameTotal = magic.damage_frame_total;
        info.m_damageFrameNextLink = magic.combo_damage_frame;
        // Clamping: a total of 30 with a combo frame of 45 stores 30, while a combo frame of 20
        // stays 20.
        if( info.m_damageFrameNextLink > info.m_damageFrameTotal ){
            info.m_damageFrameNextLink = info.m_damageFrameTotal;
        }
        info.m_damageSeName = magic.damage_se.ToString();
        info.m_deadEffectName = magic.dead_effect ?? string.Empty;
        info.m_value = 0;
        info.m_targetScript = magic.target_script ?? string.Empty;
        
        if (magic.js_extend != null)
        {
            // Each ' becomes \" (a backslash then a double quote), so 'a' is stored as \"a\"; a
            // null value becomes empty.
            info.m_jsExtend = magic.js_extend.Replace("'", "\\\"");
        }
        else
        {
            info.m_jsExtend = string.Empty;
        }

        info.m_text = magic.text ?? string.Empty;
        info.m_addTimer = magic.add_timer;
        info.m_metamorId = magic.mst_metamor_id ?? string.Empty;

        // Fixed at 1 for every magic; it is not read from the master.
        info.m_useSpGauge = 1; //魔法パネルは使用時にゲージ消費
        // Any nonzero no_trance value sets the flag, not only 1.
        info.m_noTrance = (magic.no_trance != 0) ? true : false;
        info.m_scopeStr = magic.scope ?? string.Empty;
        info.m_scope = MagicData.GetScope(info.m_scopeStr);
        
        //キャラ・装備から渡ってくるので、ここでは無くても良い。
        info.m_statusScope = CharaInfo.ReadStatusScope(magic.state_scope);

        if ( magic.damage_frame != null )
        {
            // A null damage_frame is replaced with a one-element array holding 0, so m_damageFrame
            // is never null after ReadMaster.
            info.m_damageFrame = magic.damage_frame;
        }
        else
        {
            info.m_damageFrame = new int[1];
        }
        
        return info;
    }
}
