/*
 * Holds one skill's battle parameters as a component, fills them from a MagicInfo record, and
 * registers and releases the sound bank, effects and sequence the skill uses. SetInfo copies the
 * record's values, and the static GetType, GetScope and GetRank turn data strings into the enums,
 * falling back to attack, enemy and E on unknown text. Init registers the hit SE bank from
 * m_damageSe_PRIDELOR, enters both damage effects with BishamonMan and registers seq. Term undoes
 * those registrations, and OnDestroy again unregisters the SE bank and seq. m_damageSe_ID tells
 * Term and OnDestroy whether a bank is still registered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//--
//--	魔法のデータ
//--

[Serializable]
public class MagicData : MonoBehaviour {

    //--

    //--
    //--	型
    //--

    // 種類ID
    public enum typeID {
        attack,		// 攻撃
        recover,	// 回復
        statusOnly	// ステータスのみ
    };

    // 範囲ID
    public enum scopeID {
        enemy,		// 敵単体
        enemyAll,	// 敵全体
        friend,		// 味方単体
        friendAll,	// 味方全体
        friendOther,	// 自分以外の味方単体
        friendOtherAll,	// 自分以外の味方全体
        myself,		// 自分
        all,		// 全体
        enemyElement, // 属性ごとの敵
        friendElement, // 属性ごとの味方
        element,	// 属性
    };

    // ランクID
    public enum rankID
    {
        /// <summary>
        /// E is pinned to 0 and the rest follow in order, so D..S are 1..5 and rank order matches
        /// numeric order.
        /// </summary>
        E = 0,
        D,
        C,
        B,
        A,
        S,
    };


    //--

    //--
    //--	パブリック
    //--

    // ID
    public string m_id;
    // 名前
    public string m_name;
    // 種類
    public typeID m_type;
    // 対象範囲
    public scopeID m_scope;
    // ランク
    public rankID m_rank;
	public CharaInfo.Status m_status;
    // 威力
    public float m_power;
	// 確率
	public int m_percent;
    // ダメージ最小値
    public float m_damageMin;
    // ダメージ最大値
    public float m_damageMax;
    // 性格補正倍率
    public float m_personalityAttackRatio;
    // 必殺技か
    private bool m_isSpecial = false;
    public bool IsSpecial
    {
        set
        {
            m_isSpecial = value;
        }
        get
        {
            return m_isSpecial;
        }
    }

    // シンクロ技か
    private bool m_isSynchro = false;
    public bool IsSynchro
    {
        set
        {
            m_isSynchro = value;
        }
        get
        {
            return m_isSynchro;
        }
    }
    // パートナーの技か
    private bool m_isPartner = false;
    public bool IsPartner
    {
        set
        {
            m_isPartner = value;
        }
        get
        {
            return m_isPartner;
        }
    }

    public CASequence seq;

    // ヒット音
    public AudioClip m_damageSe;
    // ヒット音
    public TextAsset m_damageSe_PRIDELOR;
    /// <summary>
    /// Filled at runtime by Init with the ID that SEADMan.RegisterBank returns. An empty value
    /// means no bank is registered, and Term and OnDestroy check that before unregistering.
    /// </summary>
    [HideInInspector]
    public string m_damageSe_ID = string.Empty;
    // エフェクト
    public GameObject m_damageEffect;
    // エフェクトL
    public GameObject m_damageEffectL;

	public int m_damageSubEffectFrame = -1;

    // ヒットフレーム
    public int m_damageFrameTotal;
    // ヒットタイミング
    public int[] m_damageFrame;
	// 次のリンクに行くまでのフレーム数
	public int m_damageFrameNextLink;
    // ヒットチェック
    [HideInInspector]
    public bool[] m_damageFlag;

    // 死亡演出エフェクト名
    public string m_deadEffectName;

    //--

    private void OnDestroy()
    {
        // Besides clearing references and disabling the component, this unregisters the SE bank
        // and seq. A skill destroyed without Term still releases those two. Term resets the ID to
        // empty, so the check keeps a bank it already released from being unregistered a second
        // time.
        m_damageFrame = null;
        m_damageFlag = null;
        enabled = false;
        m_damageSe = null;
        m_damageSe_PRIDELOR = null;
        if(string.IsNullOrEmpty(m_damageSe_ID) == false) {
            SEADMan.UnregisterBank(m_damageSe_ID);
            m_damageSe_ID = string.Empty;
        }
        m_damageEffect = null;
        m_damageEffectL = null;
        if (seq != null) {
            CASequence.UnregisterPRIDELOR(seq);
        }
        seq = null;
    }
    
    public void Awake () {}

	public void Start () {}

	public void Init() {
        // The TextAsset is handed to SEADMan once and then set to null, so a second Init skips
        // registration. The returned ID is what Term and OnDestroy later unregister.
        if(m_damageSe_PRIDELOR != null) {
            m_damageSe_ID = SEADMan.RegisterBank(m_damageSe_PRIDELOR, SEADMan.soundType.SE);
            m_damageSe_PRIDELOR = null;
        }
        if ((m_damageEffect != null))
        {
			// Term removes this entry by the prefab's name, not by the object passed here.
			BishamonMan.Entry(m_damageEffect);
        }
        if ((m_damageEffectL != null))
        {
			BishamonMan.Entry(m_damageEffectL);
        }
        if (seq != null) {
            CASequence.RegisterPRIDELOR(seq, false);
            CASequence.EntryEffect(seq, false);
        }
	}

	public void Term() {
        if(string.IsNullOrEmpty(m_damageSe_ID) == false) {
            SEADMan.UnregisterBank(m_damageSe_ID);
            m_damageSe_ID = string.Empty;
        }
        if ((m_damageEffect != null))
        {
			BishamonMan.Remove(m_damageEffect.name);
        }
        if ((m_damageEffectL != null))
        {
			BishamonMan.Remove(m_damageEffectL.name);
        }
        if (seq != null) {
            CASequence.UnregisterPRIDELOR(seq);
            CASequence.RemoveEffect(seq);
        }
	}

    /// <summary>
    /// Copies a MagicInfo record field by field into this component. The hit-frame array is copied
    /// into a new array, so later edits to info's array do not reach it. If info has no frames,
    /// m_damageFrame keeps its previous value rather than being cleared. Audio, effects, seq and
    /// the special, synchro and partner flags are left untouched.
    /// </summary>
    public void SetInfo(MagicInfo info)
    {

		m_id = info.m_id;
		m_name = info.m_name;

		m_type = info.m_type;
		m_scope = info.m_scope;

		m_status = info.m_status;
		m_rank = info.m_rank;

        m_power = info.m_pow;
		m_percent = info.m_percent;
        m_damageMin = info.m_damageMin;
        m_damageMax = info.m_damageMax;

        m_damageFrameTotal = info.m_damageFrameTotal;

        if (info.m_damageFrame != null && info.m_damageFrame.Length > 0)
        {
            m_damageFrame = new int[info.m_damageFrame.Length];
            info.m_damageFrame.CopyTo(m_damageFrame, 0);
        }

        m_damageFrameNextLink = info.m_damageFrameNextLink;

        m_deadEffectName = info.m_deadEffectName;

	}

	public bool IsSeqExist()
	{
		return seq != null;
    }

    /// <summary>
    /// skill_only and state_only both give statusOnly. Any other unmatched string gives attack; for
    /// example "heal" returns attack.
    /// </summary>
    public static typeID GetType(string str) {
        typeID type = typeID.attack;
        switch (str) {
            case "attack": type = typeID.attack; break;
            case "recover": type = typeID.recover; break;
            case "skill_only": type = typeID.statusOnly; break;
            case "state_only": type = typeID.statusOnly; break;
        }
        return type;
    }
    /// <summary>
    /// The large-effect string is tested first and forced to enemyAll. Any other unrecognised text
    /// returns enemy; for example "friend_other" gives friendOther and "party" gives enemy.
    /// </summary>
    public static scopeID GetScope(string str) {
        if (IsLargeEffect(str) == true) {
            return scopeID.enemyAll;
        }
        scopeID scope = scopeID.enemy;
        switch (str) {
            case "enemy": scope = scopeID.enemy; break;
            case "enemy_all": scope = scopeID.enemyAll; break;
            case "friend": scope = scopeID.friend; break;
            case "friend_all": scope = scopeID.friendAll; break;
            case "myself": scope = scopeID.myself; break;
            case "all": scope = scopeID.all; break;
            case "friend_other": scope = scopeID.friendOther; break;
            case "friend_other_all": scope = scopeID.friendOtherAll; break;
            case "enemy_element": scope = scopeID.enemyElement; break;
            case "friend_element": scope = scopeID.friendElement; break;
            case "element": scope = scopeID.element; break;
        }
        return scope;
    }
    /// <summary>
    /// Only the exact upper-case letters match, so "a" or an unknown string falls through to E.
    /// </summary>
    public static rankID GetRank(string str) {
        rankID rank = rankID.E;
        switch (str) {
            case "E": rank = rankID.E; break;
            case "D": rank = rankID.D; break;
            case "C": rank = rankID.C; break;
            case "B": rank = rankID.B; break;
            case "A": rank = rankID.A; break;
            case "S": rank = rankID.S; break;
        }
        return rank;
    }

    /// <summary>
    /// True only for this one exact string, which GetScope uses to force enemyAll.
    /// </summary>
    public static bool IsLargeEffect(string str) {
        return str == "敵巨大";
    }
}
