/*
 * MstLvup is the lv and exp pair that MasterLv requires of its row type. The empty subclasses give
 * each experience table its own type, and MstLvupPlayer adds float player limits. MstLvupUrank
 * does not derive from MstLvup.
 */
using System;

// 経験値テーブル
[Serializable]
public class MstLvup
{
    public int lv;
    /// <summary>
    /// MasterLv's level search compares experience against each row's exp, treating it as the total
    /// needed to reach that level.
    /// </summary>
    public int exp;
}

// パーソナリティ経験値
[Serializable]
public class MstLvupChara : MstLvup
{
}

// パーソナリティ経験値
[Serializable]
public class MstLvupPersona : MstLvup
{
}

// パーソナリティラスキル経験値
[Serializable]
public class MstLvupPersonaSkill : MstLvup
{
}

// パーソナリティSPD経験値
[Serializable]
public class MstLvupPersonaSpd : MstLvup
{
}

// プレイヤーLv経験値
[Serializable]
public class MstLvupPlayer : MstLvup
{
    public float bp;
    public float cp;
    public float max_friend;
    public float max_deck;
}

// LvUP
[Serializable]
public class MstLvupUrank
{
    public string mst_lvup_urank_id;
    public string rank_name;
    public float point;
    public int lastupdate;
    public int createtime;
}
