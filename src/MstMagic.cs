/*
 * Serializable magic row with damage range, scope, state effect settings, damage timing frames and
 * an optional mst_metamor_id.
 */
using System;

// 魔法データです
[Serializable]
public class MstMagic
{
    public string mst_magic_id;
    public string name;
    public string reading;
    public string type;
    public string scope;
    public float pow;
    public float dmgMin;
    public float dmgMax;
    public string dead_effect;
    public string rank;

    /// <summary>
    /// This is an int array, so JsonUtility fills it from a JSON array of numbers.
    /// </summary>
    public int[] damage_frame;		// ダメージを与えるタイミング
    public int combo_damage_frame;	// コンボで使用する場合のダメージを与えるタイミング
    /// <summary>
    /// Held as a separate field; it is not calculated from damage_frame in this class.
    /// </summary>
    public int damage_frame_total;	// ダメージを与えるタイミングの総和
    public int percent;
    public string state;
    public string js_extend;
    public string state_scope;
    public string target_script;
    public string text;
    public float state_time;
    public float state_interval;
    public int no_trance;
    public int damage_se;
    public string mst_metamor_id;
    public float add_timer;
}
