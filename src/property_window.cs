/*
 * Shows a card's tokusei in up to two stage rows, each with current and max level, and places a
 * relic_root counter under the row that can still be grown. makeTokuseiGrowItemSets must run
 * first: it builds a static map from item set id to its entry ids. _Open waits each frame until
 * that map is flagged ready. Open plays tween state 0 and starts _Open, which picks openMode from
 * the mode argument and from whether the selected card's level has passed the first stage. Close
 * plays openMode + 2 and fires the optional close callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public class property_window : MonoBehaviour
{
    [System.SerializableAttribute]
    public struct property
    {
        public GameObject m_rootObject;
        public GameObject m_subObject;
        public UILabel m_text;
        public UILabel m_nowLv;
        public UILabel m_maxLv;
        public GameObject m_relicPosition;
        public GameObject m_lock;
    }

    public GameObject m_bgRoot = null;
    public GameObject m_propertysRoot = null;
    /// <summary>
    /// Index 0 is the first stage and index 1 the second; _Open writes to both, so the array needs
    /// at least two entries.
    /// </summary>
    public property[] m_propertys = null;
    public GameObject m_relicPositionDumy = null;
    public relic_root m_relicRoot = null;

    public TweenCtrl2 m_tc2 = null;

    public int m_debugTG = 111;

    /// <summary>
    /// 0 when closed; otherwise 1 or 11 plus the mode passed to Open, e.g. mode 100 gives 101 or
    /// 111. Close acts only when the last digit is 1, and OnClickBG only at 100 or above.
    /// </summary>
    private int openMode = 0;

    public bool m_isMakedTokuseiGrowItemSets = false;
    /// <summary>
    /// Static and shared by every instance: maps each item_set_id to the list of mst_item_set_id
    /// entries in that set.
    /// </summary>
    public static Dictionary<string, List<string>> s_tokuseiGrowItemSets = null;

    void OnDestroy()
    {
        m_bgRoot = null;
        m_propertysRoot = null;
        m_propertys = null;
        m_relicPositionDumy = null;
        m_relicRoot = null;
        m_tc2 = null;
        m_propertys = null;
        destroyTokuseiGrowItemSets();
    }

    /// <summary>
    /// The whole map is built before the first yield, so the ready flag is already true when
    /// StartCoroutine returns.
    /// </summary>
    private System.Collections.IEnumerator _makeTokuseiGrowItemSets()
    {
        s_tokuseiGrowItemSets = new Dictionary<string, List<string>>();
        foreach (var a in ParamWatcher.mst_item_set_array.index)
        {
            string item_set_id = a.Value.item_set_id;
            List<string> l = null;

            if (s_tokuseiGrowItemSets.ContainsKey(item_set_id))
            {
                l = s_tokuseiGrowItemSets[item_set_id];
            }
            else
            {
                l = new List<string>();
                s_tokuseiGrowItemSets.Add(item_set_id, l);
            }
            l.Add(a.Value.mst_item_set_id);
        }
        m_isMakedTokuseiGrowItemSets = true;
        yield return null;
    }

    public void makeTokuseiGrowItemSets()
    {
        m_isMakedTokuseiGrowItemSets = false;

        StartCoroutine(_makeTokuseiGrowItemSets());
    }

    /// <summary>
    /// Clears only if this instance flagged the map as built; because the map is static, destroying
    /// one window empties it for all others.
    /// </summary>
    public void destroyTokuseiGrowItemSets()
    {
        if (m_isMakedTokuseiGrowItemSets && s_tokuseiGrowItemSets != null)
        {
            foreach (var l in s_tokuseiGrowItemSets)
            {
                l.Value.Clear();
            }
            s_tokuseiGrowItemSets.Clear();
            s_tokuseiGrowItemSets = null;
        }
    }
    
    void Start()
    {
    }

    
    void Update()
    {
    }

    /// <summary>
    /// The first yield delays the work by a frame. If the selected card has no tokusei, openMode is
    /// reset and the callback fires at once, with no opening tween.
    /// </summary>
    IEnumerator _Open(int mode, bool relicOn)
    {
        yield return null;

		PersonalityInfo pi = PersonalityInfo.Find(Character_CardDetail.SelectIDInfo.cname);	// personalityInfo_name
        TokuseiInfo ti = null;
        if (pi != null)
        {
            ti = TokuseiInfo.Find(pi.m_tokuseiId);
        }
        if(ti == null)
        {
            openMode = 0;
            if (_closeCB != null)
            {
                _closeCB();
                _closeCB = null;
            }
            yield break;
        }

        while (m_isMakedTokuseiGrowItemSets != true)
        {
            yield return null;
        }

        JSONObject mst = ParamWatcher.mst_tokusei_array.GetJsonObject(pi.m_tokuseiId);

        int lv1, lv2;
        // Past the first-stage cap m_growLv[1], the first row is held at that cap and the second
        // row shows the actual level. Otherwise the first row shows the level and the second row
        // shows m_growLv[1]+1. Example with cap 5 and mode 100: level 7 gives 111 with rows 5 and
        // 7, while level 3 gives 101 with rows 3 and 6.
        if (Character_CardDetail.SelectIDInfo.tlv > ti.m_growLv[1])
        {
            openMode = 11 + mode;
            lv1 = ti.m_growLv[1];
            lv2 = Character_CardDetail.SelectIDInfo.tlv;
        }
        else
        {
			openMode = 1 + mode;
            lv1 = Character_CardDetail.SelectIDInfo.tlv;
            lv2 = ti.m_growLv[1] + 1;
        }
        m_propertys[0].m_text.text = PersonalityInfo.GetCardTokuseiFomatedText(mst, 1, lv1, ti.m_growLv[0]);       // lv.m_strカード特性フォーマット文字列
        m_propertys[0].m_nowLv.text = string.Empty + lv1;
        m_propertys[0].m_maxLv.text = string.Empty + ti.m_growLv[1];

        // The second row is shown only when the tokusei has more than one parameter.
        if (ti.m_param.Length > 1)
        {
            m_propertys[1].m_text.text = PersonalityInfo.GetCardTokuseiFomatedText(mst, 2, lv2, ti.m_growLv[1] + 1);       // lv.m_strカード特性フォーマット文字列
            m_propertys[1].m_nowLv.text = string.Empty + lv2;
            m_propertys[1].m_maxLv.text = string.Empty + ti.m_growLv[2];
            m_propertys[1].m_subObject.SetActive(true);
        }
        else
        {
            m_propertys[1].m_subObject.SetActive(false);
        }

        // In each listed state, relic_root is placed only while the level is below m_growLvMax and
        // relicOn is set. States 111 and 11 use the second row, and 101 and 1 use the first row.
        switch (openMode)
        {
            case 111:   // tokusei_1_open
                if (Character_CardDetail.SelectIDInfo.tlv < ti.m_growLvMax)
                {
                    if (relicOn == true)
                    {
                        m_relicRoot.dispNextCounts(ti, Character_CardDetail.SelectIDInfo.tlv, s_tokuseiGrowItemSets);
                        m_relicRoot.transform.parent = m_propertys[1].m_relicPosition.transform;
                        m_relicRoot.transform.localPosition = Vector3.zero;
                    }
                }
                break;
            case 101:   // tokusei_1_open
                if (Character_CardDetail.SelectIDInfo.tlv < ti.m_growLvMax)
                {
                    if (relicOn == true)
                    {
                        m_relicRoot.dispNextCounts(ti, Character_CardDetail.SelectIDInfo.tlv, s_tokuseiGrowItemSets);
                        m_relicRoot.transform.parent = m_propertys[0].m_relicPosition.transform;
                        m_relicRoot.transform.localPosition = Vector3.zero;
                    }
                }
                break;
            case 11:    // tokusei_2_open
                if (Character_CardDetail.SelectIDInfo.tlv < ti.m_growLvMax)
                {
                    if (relicOn == true)
                    {
                        m_relicRoot.dispNextCounts(ti, Character_CardDetail.SelectIDInfo.tlv, s_tokuseiGrowItemSets);
                        m_relicRoot.transform.parent = m_propertys[1].m_relicPosition.transform;
                        m_relicRoot.transform.localPosition = Vector3.zero;
                    }
                }
                break;
            case 1:     // tokusei_1_open(step)
                if (Character_CardDetail.SelectIDInfo.tlv < ti.m_growLvMax)
                {
                    if (relicOn == true)
                    {
                        m_relicRoot.dispNextCounts(ti, Character_CardDetail.SelectIDInfo.tlv, s_tokuseiGrowItemSets);
                        m_relicRoot.transform.parent = m_propertys[0].m_relicPosition.transform;
                        m_relicRoot.transform.localPosition = Vector3.zero;
                    }
                }
                break;
            default:
                break;
        
        }
        
        // The tween index is the openMode value itself.
        m_tc2.Play(openMode);
        yield return null;
    }

    /// <summary>
    /// Redraws the row texts and current levels with the same stage split as _Open, without
    /// touching openMode, the max labels or the relic placement.
    /// </summary>
    public void UpdateNowTokuseiLv(TokuseiInfo ti, int tlv)
    {
        int lv1, lv2;
        if (tlv > ti.m_growLv[1])
        {
            lv1 = ti.m_growLv[1];
            lv2 = tlv;
        }
        else
        {
            lv1 = tlv;
            lv2 = ti.m_growLv[1] + 1;
        }
        JSONObject mst = ParamWatcher.mst_tokusei_array.GetJsonObject(ti.m_id);

        m_propertys[0].m_text.text = PersonalityInfo.GetCardTokuseiFomatedText(mst, 1, lv1, ti.m_growLv[0]);       // lv.m_strカード特性フォーマット文字列
        m_propertys[0].m_nowLv.text = string.Empty + lv1;

        if (ti.m_param.Length > 1)
        {
            m_propertys[1].m_text.text = PersonalityInfo.GetCardTokuseiFomatedText(mst, 2, lv2, ti.m_growLv[1] + 1);       // lv.m_strカード特性フォーマット文字列
            m_propertys[1].m_nowLv.text = string.Empty + lv2;
        }
    }

    /// <summary>
    /// Recomputes the relic counts for tlv and always anchors them under the first row.
    /// </summary>
    public void StepUp(TokuseiInfo ti, int tlv)
    {
        m_relicRoot.dispNextCounts(ti, tlv, s_tokuseiGrowItemSets);
        m_relicRoot.transform.parent = m_propertys[0].m_relicPosition.transform; 
        m_relicRoot.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Cleared after its single call, so it fires at most once per Open.
    /// </summary>
    System.Action _closeCB = null;
    public void Open(int mode, bool relicOn, System.Action closeCB = null)
    {
        PlayTG(0);
        _closeCB = closeCB;
        StartCoroutine(_Open(mode, relicOn));
    }

    /// <summary>
    /// Acts only in states ending in 1 (1, 11, 101, 111). relic_root is parked back under the dummy
    /// anchor and the closing tween openMode + 2 is played, e.g. 103 after 101.
    /// </summary>
    public void Close()
    {
        if (openMode % 10 == 1)
        {
            m_relicRoot.transform.parent = m_relicPositionDumy.transform;
            m_relicRoot.transform.localPosition = Vector3.zero;
            m_tc2.Play(openMode + 2);
            openMode = 0;
            if (_closeCB != null)
            {
                _closeCB();
                _closeCB = null;
            }
        }
    }

    public void PlayTG(int tg)
    {
        m_tc2.Play(tg);
    }

    /// <summary>
    /// Backdrop taps close the window only in states 100 and above; lower states need an explicit
    /// Close.
    /// </summary>
    public void OnClickBG()
    {
        if (openMode < 100)
        {
            return;
        }
        Close();
    }
}
