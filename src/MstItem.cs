/*
 * Serializable item row with a name, maximum count, type, asset name, related character id,
 * descriptive text and numeric modifiers. It has two date pairs: startdate and enddate, and a
 * separate view_startdate and view_enddate.
 */
using System;
 
[Serializable]
public class MstItem
{
    public string mst_item_id;
    public string name;
    public int max_num;
    public string type_name;
    public string type;
    public string assetname;
    public float number;
    public string mst_chara_id;
    public string text;
    public float dere_up;
    public float exp_scale;
    public float present_rank;
    public float disp_presentlist;
    public int startdate;
    public int enddate;
    public int lastupdate;
    public int createtime;
    public string unit ;
    public int tokusei_rank;
    /// <summary>
    /// The view date pair is held separately from startdate and enddate.
    /// </summary>
    public int view_startdate;
    public int view_enddate;
}
