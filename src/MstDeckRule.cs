/*
 * Serializable deck rule row with string arrays of allowed and required character ids and an
 * integer unique_mst_chara_id.
 */
using System;
 
[Serializable]
public class MstDeckRule
{
    public int unique_mst_chara_id;
    public string mst_deck_rule_id;
    public string name;
    public string[] allow_mst_chara_id;
    public string[] require_mst_chara_id;
    public int lastupdate;
    public int createtime;
}
