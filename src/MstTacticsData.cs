/*
 * Serializable tactics row that holds a display string, number, enable value and an array of
 * TargetSearch. JsonUtility fills the nested array because TargetSearch is also marked
 * Serializable.
 */
using System;
 
// 作戦データです
[Serializable]
public class MstTactics
{
    public string mst_tactics_id;
    public TargetSearch[] target_search;
    public string viewstr;
    public float number;
    public float enable;
    public int lastupdate;
    public int createtime;
}

/// <summary>
/// Integer fields for stats, element, enemy counts and a random range, as used within a tactic.
/// </summary>
[Serializable]
public class TargetSearch
{
    public int hp;
    public int atk;
    public int spd;
    public int combo_rate;
    public int rarity;
    public int element;
    public int enemy_all_n;
    public int enemy_all_s;
    public int rand_min;
    public int rand_max;
}
