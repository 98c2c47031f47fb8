/*
 * Counts the N, R and SR relic items used to grow a tokusei, in three groups: the number needed
 * for the next level, the number gained by exchange, and the number held. The counts are static so
 * isCanUp and isExchageOver can compare them without an instance; each group is current only after
 * its matching disp method has run.
 */
using System.Collections.Generic;

public class relic_root : UnityEngine.MonoBehaviour
{
    public UILabel m_sr;
    public UILabel m_r;
    public UILabel m_n;

    public static int s_needN = 0;
    public static int s_needR = 0;
    public static int s_needSR = 0;
    public static int s_getN = 0;
    public static int s_getR = 0;
    public static int s_getSR = 0;
    public static int s_hasN = 0;
    public static int s_hasR = 0;
    public static int s_hasSR = 0;
    
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void dispNextCounts(TokuseiInfo ti, int tokuseiLv, Dictionary<string, List<string>> tokuseiGrowItemSets)
    {
        m_sr.text = string.Empty;
        m_r.text = string.Empty;
        m_n.text = string.Empty;

        // -1 means "not known"; a rank missing from the next level's item set stays at -1, which
        // makes isCanUp return false.
        s_needN = -1;
        s_needR = -1;
        s_needSR = -1;

        if (ti == null)
        {
            return;
        }

        if (tokuseiGrowItemSets == null)
        {
            return;
        }

        // The next level number is used directly as the index into m_growLvArray; a next level
        // above Count leaves the labels blank.
        int nextLv = tokuseiLv + 1;
        if (nextLv > ti.m_growLvArray.Count)
        {
            return;
        }
        MstTokuseiGrow mtg = ti.m_growLvArray[nextLv];
        
        string item_set_id = mtg.com_item_set_id;
        List<string> list = tokuseiGrowItemSets[item_set_id];

        foreach (var a in list)
        {
            MstItemSet mis = ParamWatcher.mst_item_set_array.index[a];
            string mst_item_id = mis.mst_item_id;
            int tokusei_rank = ParamWatcher.mst_item_array.index[mst_item_id].tokusei_rank;
            // tokusei_rank values 1, 2 and 3 map to N, R and SR; other ranks are ignored.
            switch(tokusei_rank){
                case 1:
                    s_needN = mis.item_count;
                    m_n.text = string.Empty + mis.item_count;
                    break;
                case 2:
                    s_needR = mis.item_count;
                    m_r.text = string.Empty + mis.item_count;
                    break;
                case 3:
                    s_needSR = mis.item_count;
                    m_sr.text = string.Empty + mis.item_count;
                    break;
            }
        }

    }

    public void dispGetCounts(Dictionary<string, List<string>> tokuseiGrow, Dictionary<string, List<string>> tokuseiGrowItemSets)
    {
        TeamInfo.s_inst.GetRelicExchage(tokuseiGrow, tokuseiGrowItemSets, out s_getSR, out s_getR, out s_getN);

        m_sr.text = string.Empty + s_getSR;
        m_r.text = string.Empty + s_getR;
        m_n.text = string.Empty + s_getN;
    }

    public void dispHasCounts()
    {
        s_hasN = ParamWatcher.GetItemCount("tokusei_reric01");
        s_hasR = ParamWatcher.GetItemCount("tokusei_reric02");
        s_hasSR = ParamWatcher.GetItemCount("tokusei_reric03");
        m_n.text = string.Empty + s_hasN;
        m_r.text = string.Empty + s_hasR;
        m_sr.text = string.Empty + s_hasSR;
    }

    /// <summary>
    /// Call dispNextCounts and dispHasCounts first. Returns true only when all three needs are
    /// known and each is covered by the held count.
    /// </summary>
    public static bool isCanUp()
    {
        if (s_needN == -1 || s_needR == -1 || s_needSR == -1)
        {
            return false;
        }

        if (s_needN <= s_hasN && s_needR <= s_hasR && s_needSR <= s_hasSR)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when held plus exchange-gained would exceed any rank's m_maxNum, e.g. max 99 with 95
    /// held and 5 gained gives 100.
    /// </summary>
    public static bool isExchageOver()
    {
        ItemInfo ii = null;
        ii = ItemInfo.Find("tokusei_reric01");
        int maxN = ii.m_maxNum;
        ii = ItemInfo.Find("tokusei_reric02");
        int maxR = ii.m_maxNum;
        ii = ItemInfo.Find("tokusei_reric03");
        int maxSR = ii.m_maxNum;
        
        if(maxN < (s_hasN + s_getN) || maxR < (s_hasR + s_getR) || maxSR < (s_hasSR + s_getSR))
        {
            return true;
        }
        return false;
    }
}
