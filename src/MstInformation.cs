/*
 * Serializable information row with a type, title, data, command string, float priority and
 * integer start and end dates.
 */
using System;
 
[Serializable]
public class MstInformation
{
    public string mst_information_id;
    public string type;
    public string title;
    public string data;
    public string cmd;
    public float priority;
    public int startdate;
    public int enddate;
    public int lastupdate;
    public int createtime;
}
