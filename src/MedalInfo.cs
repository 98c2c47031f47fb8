/*
 * Turns a JSON payload of per-character medal counts into MedalInfo objects. GetList reads the
 * "medals" entry and returns null when the payload or that entry is missing. It accepts the entry
 * as a JSON array or as an object converted by JsonUtil.HashtableToArray, and passes each element
 * to ReadJson. ReadJson yields null for an element without a character id, and that null is still
 * added, so the list can hold nulls.
 */
using System.Collections.Generic;
using System;
using Boomlagoon.JSON;

[Serializable]
public class MedalInfo
{
	// Value
    public bool m_initialized = false;
    public string m_cid;
    public int m_alive;
    public int m_mvp;
    public int m_total;
    public int m_win;

    public static MedalInfo ReadJson(JSONObject jsonObj)
    {
        string cid = JsonUtil.GetString(jsonObj, "mst_chara_id", string.Empty);
        if (string.IsNullOrEmpty(cid))
        {
            return null;
        }

        MedalInfo info = new MedalInfo
        {
            m_cid = cid,
            m_alive = JsonUtil.GetInt(jsonObj, "alive", 0),
            m_mvp = JsonUtil.GetInt(jsonObj, "mvp", 0),
            m_total = JsonUtil.GetInt(jsonObj, "total", 0),
            m_win = JsonUtil.GetInt(jsonObj, "win", 0),
            m_initialized = true
        };

        return info;
    }

    public static List<MedalInfo> GetList(JSONObject listJson)
    {
        if (null == listJson)
        {
            return null;
        }
        JSONValue array = listJson["medals"];
        if (null == array)
        {
            return null;
        }

        List<MedalInfo> infoList = new List<MedalInfo>();

        JSONArray jsonArray = null;
        if (array.Type == JSONValueType.Array)
        {
            jsonArray = array.Array;
        }
        else
        {
            jsonArray = JsonUtil.HashtableToArray(array.Obj);
        }

        if (jsonArray != null)
        {
            for (int i = 0; i < jsonArray.Length; ++i)
            {
                MedalInfo info = MedalInfo.ReadJson(jsonArray[i].Obj);
                infoList.Add(info);
            }
        }

        return infoList;
    }
}
