/*
 * Serializable row for a community area, with a name, a type, a float weight, integer start and
 * end dates, and four background names bg1 to bg4.
 */
using System;
 
[Serializable]
public class MstCommunityArea
{
    public string mst_community_area_id;
    public string name;
    public string type;
    public float weight;
    public int startdate;
    public int enddate;
    public string bg1;
    public string bg2;
    public string bg3;
    public string bg4;
    public int updated_at;
    public int created_at;
}
