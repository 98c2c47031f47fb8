/*
 * Serializable enemy rows. MstEnemy takes every field of MstChara and adds an enemy id together
 * with mst_enemy_persona_id. That id matches the key field of MstEnemyPersona, which holds the
 * enemy's element, attack rates, speed limits, normal and special attack data, synchro and partner
 * data, and skill, trait, shield and element-reinforce ids.
 */
using System;

[Serializable]
public class MstEnemy : MstChara
{
    /// <summary>
    /// Because MstEnemy extends MstChara, one JSON object fills both the inherited character stats
    /// and these two ids.
    /// </summary>
    public string mst_enemy_id;
    public string mst_enemy_persona_id;
}

[Serializable]
public class MstEnemyPersona
{
    public string mst_enemy_persona_id;
    public string name;
    public string reading;
    public string mst_chara_id;
    public string element;
    public string mst_costume_id;
    public string cad_id;
    public float rare;
    public float n_atk_rate;
    public float n_grow_rate;
    public float s_atk_rate;
    public float s_grow_rate;
    public float spd_default;
    public float spd_max;
    public string normal_id; //NormalType
    public string normal_data; 
    public string special_id;
    public string special_data;
    public string mst_skill_id ;
    public int lastupdate;
    public int createtime;
    /// <summary>
    /// is_flip is stored as a float rather than a bool, as are several other flag-like fields in
    /// these rows.
    /// </summary>
    public float is_flip;
    public string element_change;
    public float synchro_atk_rate;
    public float synchro_grow_rate;
    public string partner_chara_id;
    public string synchro_special_id;
    public string synchro_special_data;
    public string partner_special_id;
    public string partner_special_data;
    public string mst_tokusei_id;

    //↓気休め
    public string mst_shield_id ; //シールド
    public string captain_asset ; //進化演出、データには無いが、przみれば変わる
    public string mst_element_reinforce_id;
}
