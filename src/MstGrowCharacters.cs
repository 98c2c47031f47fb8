using System;

/// <summary>
/// Serializable growth row. It holds base hp, atk, def and spd, followed by three stages, grow2 to
/// grow4, that each pair a float level with four stat values.
/// </summary>
[Serializable]
public class MstGrowCharacters
{
    public string mst_grow_id;
    public float hp;
    public float atk;
    public float def;
    public float spd; // 元々はなかった
    /// <summary>
    /// Each growN_lv field is stored next to that stage's stat values.
    /// </summary>
    public float grow2_lv;
    public float grow2_hp;
    public float grow2_atk;
    public float grow2_def;
    public float grow2_spd; // 元々はなかった
    public float grow3_lv;
    public float grow3_hp;
    public float grow3_atk;
    public float grow3_def;
    public float grow3_spd; // 元々はなかった
    public float grow4_lv;
    public float grow4_hp;
    public float grow4_atk;
    public float grow4_def;
    public float grow4_spd; // 元々はなかった
}
