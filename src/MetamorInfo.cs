/*
 * Builds a MetamorInfo copy of the metamor master entry for an id, returning null when the table
 * has no such entry.
 */
using System;

[Serializable]
public class MetamorInfo
{
    public string m_id;
    public string m_cardId;
    public string m_charaGrowId;
    public float m_keepTimeDefault;
    public float m_keepTimeDelta;

    ~MetamorInfo()
    {
    }

    public static MetamorInfo Find(string id)
    {
        MstMetamor master = ParamWatcher.mst_metamor_array.GetMaster(id);
        if (null == master)
        {
            return null;
        }

        // Null persona and grow ids become empty strings, so these two fields are never null on
        // the result.
        MetamorInfo info = new MetamorInfo
        {
            m_id = master.mst_metamor_id,
            m_cardId = master.mst_persona_id != null ? master.mst_persona_id : string.Empty,
            m_charaGrowId = master.mst_grow_id != null ? master.mst_grow_id : string.Empty,
            m_keepTimeDefault = master.metamor_time,
            m_keepTimeDelta = master.metamor_grow_time
        };
        return info;
    }
}
