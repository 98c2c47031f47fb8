/*
 * Serializable trait-growth row with a level, an is_release int, and two item set ids keyed by
 * tokusei_grow_id.
 */
using System;

[Serializable]
public class MstTokuseiGrow
{
    public string mst_tokusei_grow_id;
    public string tokusei_grow_id;
    public int level;
    public int is_release;
    public string com_item_set_id;
    public string sel_item_set_id;
    public int lastupdate;
    public int createtime;
}
