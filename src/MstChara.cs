/*
 * Serializable row of character master data: name fields, float base stats (hp, atk, def, spd),
 * and the ids mst_persona_id and mst_grow_id.
 */
using System;

// パーソナリティです
[Serializable]
public class MstChara
{
    public string mst_chara_id;
    public string name;
    public string reading;
    public string shortName;
    public float number;
    public string sex;
    public float hp;
    public float atk;
    public float def;
    public float spd;
    public string mst_persona_id;
    public string mst_grow_id;
    public string apply_date;
    public int lastupdate;
    public int createtime;
}
