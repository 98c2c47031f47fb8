/*
 * Serializable transformation row linking a persona id and a growth id to two float times.
 */
using System;

// 変身
[Serializable]
public class MstMetamor
{
    public string mst_metamor_id;
    public string mst_persona_id;
    public string mst_grow_id;
    public float metamor_time;
    public float metamor_grow_time;
}
