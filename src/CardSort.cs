/*
 * Holds the card list's sort and filter state as static fields, with the comparers and predicates
 * that read it, and is also the popup that lets the player pick a sort key, a character or element
 * filter, or a PvP tactic. The choice is stored in PlayerPrefs under keys built from "CS" or "CST"
 * plus the name of CardFilter.s_CardFilterMode. s_CardSortMode must be set before the popup
 * starts: Start uses it to build one list, and initList splits that list into pages in m_ListGrid.
 * Update centers the page with the current choice, and the arrows and OnUpdateCenterPage move
 * between pages. OnPressItem or OnClickReturn then sends the result to whichever screen object is
 * present, to s_retAct, or to a new scene. SortProc and SortProc2 order cards by m_sortItem, so
 * loadSortItem or initDef should run before sorting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

public class CardSort : MonoBehaviour
{
    /// <summary>
    /// Template for one page; initList clones it each time the current page has no room left.
    /// </summary>
    [SerializeField] public GameObject m_ListCellPrefab = null;
    /// <summary>
    /// Only its localScale is read, and initList copies it onto each new page.
    /// </summary>
    [SerializeField] public GameObject m_ListOfUIRoot = null;
    /// <summary>
    /// Parent of every page; Start and OnClickArw also take its UICenterOnChild and UIGrid from it.
    /// </summary>
    [SerializeField] public GameObject m_ListGrid = null;
    [SerializeField] public UISprite m_title = null;

    /// <summary>
    /// Receives the result in CM_COMMUCALL mode: the chosen value on a press, null on return,
    /// "shortcut" from the shortcut path. OnDestroy clears it, so the caller must assign it again
    /// before each opening.
    /// </summary>
    public static Action<GameObject, string> s_retAct = null;

    /// <summary>
    /// Chooses which list Start builds and where OnPressItem, OnClickReturn and NotifySC deliver
    /// the result.
    /// </summary>
    public enum CharaSelectMode
    {
        CM_NORMAL,
        CM_ORDER,
        CM_ORDERPOINT,
        CM_ORDERCOLLECTION,
        CM_BOOSTERDECK,
        CM_MASTER,
        CM_MATERIAL,
        CM_SALE,
        CM_GIFT,
        CM_COLLECTION,
        CM_DEPOTIN,
        CM_DEPOTOUT,
        CM_TACTICS,
        CM_CADEDIT,
        CM_COMMUCALL,
    }

    public static CharaSelectMode s_CardSortMode = CharaSelectMode.CM_NORMAL;

    /// <summary>
    /// Filter keys that Enum.Parse reads out of m_refinementName; the member names themselves are
    /// the stored string values.
    /// </summary>
    public enum RefinementKeyNames
    {
        None,
        Expup,
        Speedup,
        Skilup,
        Allup,
        Voice,
        Lockon,
        Lockoff,
        player,
        Exp,
        All,
    }
    [Serializable]
    public class keyenum
    {
        public string name;
        public RefinementKeyNames key;
    }
    [Serializable]
    public class keyname
    {
        public string name;
        public string key;
    }

    /// <summary>
    /// Current sort key, such as "level_h". An "_h" suffix puts the higher value first and an "_l"
    /// suffix reverses it; null makes both comparers fall back to plain name or ID order.
    /// </summary>
    public static string m_sortItem = null;
    public static string m_sortItemText = null;
    /// <summary>
    /// Sets the default key and its display text in memory only; true picks rarity and false picks
    /// acquisition date. PlayerPrefs is not touched.
    /// </summary>
    public static void initDef(bool isc)
    {
        if (isc)
        {
            m_sortItem = "rare_l";
            m_sortItemText = "レアリティが低い";
        }
        else
        {
            m_sortItem = "create_date";
            m_sortItemText = "入手順";
        }
    }
    /// <summary>
    /// Reads the stored key and its display text for the current CardFilter mode. For a mode named
    /// X the keys are "CSX" and "CSTX". The fallback values depend on s_CardSortMode, and the
    /// return value is the display text.
    /// </summary>
    public static string loadSortItem()
    {
        if (CardSort.s_CardSortMode == CharaSelectMode.CM_ORDERCOLLECTION)
        {
            m_sortItem = PlayerPrefs.GetString("CS" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), "rare_l");
            m_sortItemText = PlayerPrefs.GetString("CST" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), "レアリティが低い");
        }
        else
        {
            m_sortItem = PlayerPrefs.GetString("CS" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), "create_date");
            m_sortItemText = PlayerPrefs.GetString("CST" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), "入手順");
        }
        // The point mode offers only the rarity and date keys (initList filters the buttons the
        // same way), so any other stored key is replaced by the date key and written back.
        if (CardSort.s_CardSortMode == CharaSelectMode.CM_ORDERPOINT)
        {
            switch (m_sortItem)
            {
                case "rare_h":
                case "rare_l":
                case "create_date": break;
                default:
                    m_sortItem = "create_date";
                    m_sortItemText = "入手順";
                    PlayerPrefs.SetString("CS" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), m_sortItem);
                    PlayerPrefs.SetString("CST" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), m_sortItemText);
                    break;
            }
        }
        return m_sortItemText;
    }

    /// <summary>
    /// Comparer for list entries whose Transform names are card IDs. It builds one integer per card
    /// for the key and puts the higher integer first, then breaks ties by card number and then by
    /// ID. The last switch reverses every "_l" key.
    /// </summary>
    public static int SortProc(Transform a, Transform b)
    {
        int ret = 0;
        // In tutorial mode, or with no key, entries are ordered only by object name, using the
        // culture-aware String.Compare.
        if (m_sortItem == null || Character_CardSelect.isTutoMode)
        {
            return String.Compare(a.name, b.name);
        }

        // Looks up both cards by Transform name; all later steps read these two records.
        TeamInfo.MemberCards ca = TeamInfo.s_inst.GetCardItem(a.name);
        TeamInfo.MemberCards cb = TeamInfo.s_inst.GetCardItem(b.name);

        int pa = 0;
        int pb = 0;
        MagicInfo mi = null;
        switch (m_sortItem)
        {
            case "level_h":
            case "level_l":
                pa = ca.Level;
                pb = cb.Level;
                break;
            case "rare_h":
            case "rare_l":
                pa = (int)ca.m_pi.m_rarity;
                pb = (int)cb.m_pi.m_rarity;
                break;
            case "spd_h":
            case "spd_l":
                pa = ca.Speed;
                pb = cb.Speed;
                break;
            case "pow_h":
            case "pow_l":
                pa = ca.Power;
                pb = cb.Power;
                break;
            case "magics_h":
            case "magics_l":
                // Special-magic power is the magic's base power times the card's attack ratio at
                // its current level. The cast to int truncates, so a product of 12.7 counts as 12
                // and ties with 12.2.
                mi = MagicInfo.Find(ca.m_pi.m_specialMagic.m_id);
                pa = (int)(mi.m_pow * ca.m_pi.m_specialMagic.CalcAttackRatio(ca.Level));
                mi = MagicInfo.Find(cb.m_pi.m_specialMagic.m_id);
                pb = (int)(mi.m_pow * cb.m_pi.m_specialMagic.CalcAttackRatio(cb.Level));
                break;
            case "magicn_h":
            case "magicn_l":
                mi = MagicInfo.Find(ca.m_pi.m_normalMagic.m_id);
                pa = (int)(mi.m_pow * ca.m_pi.m_normalMagic.CalcAttackRatio(ca.Level));
                mi = MagicInfo.Find(cb.m_pi.m_normalMagic.m_id);
                pb = (int)(mi.m_pow * cb.m_pi.m_normalMagic.CalcAttackRatio(cb.Level));
                break;
            case "skil_h":
            case "skil_l":
                pa = ca.SkilExp;
                pb = cb.SkilExp;
                break;
            case "element":
                // Cards with an element score 100 minus the element value, and cards without one
                // score 0. For element values below 100, a lower value sorts first and elementless
                // cards sort last. For example, value 1 scores 99 and comes before value 3, which
                // scores 97.
                pa = (ca.m_pi.m_element != PersonalityInfo.Element.None) ? (100 - (int)ca.m_pi.m_element) : 0;
                pb = (cb.m_pi.m_element != PersonalityInfo.Element.None) ? (100 - (int)cb.m_pi.m_element) : 0;
                break;
            case "create_date":
                // Seconds since ParamWatcher.unix_epoch, so newer cards sort first. This key is
                // not reversed below. When the seconds match, ret takes the ID comparison at once,
                // which skips the card-number tie-break.
                pa = (int)((ca.create_date - ParamWatcher.unix_epoch).Ticks / TimeSpan.TicksPerSecond);
                pb = (int)((cb.create_date - ParamWatcher.unix_epoch).Ticks / TimeSpan.TicksPerSecond);
                if (pa == pb)
                {
                    ret = String.Compare(ca.ID, cb.ID);
                }
                break;
        }
        // A key that matches no case leaves both values 0, so the order comes only from the
        // tie-breaks below. Example with level_h: levels 30 and 50 give ret 1, which puts the
        // level 50 card first.
        if (pa != pb)
        {
            ret = (pa < pb) ? 1 : -1;
        }

        // 同じ値の場合はＮｏ，表記キャラの後ろ
        if (ret == 0)
        {
            // Entries of the same character with different card numbers put the larger number
            // first.
            if ((ca.m_pi.m_number != cb.m_pi.m_number) && (ca.m_pi.m_cid == cb.m_pi.m_cid))
            {
                ret = (ca.m_pi.m_number > cb.m_pi.m_number) ? -1 : 1;
            }
        }

        // ソート項目が同じ場合は、IDの順
        if (ret == 0)
        {
            ret = String.Compare(ca.ID, cb.ID);
        }

        // The reversal comes after all tie-breaks, so for "_l" keys the card-number and ID order
        // is reversed too. "create_date" and "element" keep one direction.
        switch (m_sortItem)
        {
            case "level_l":
            case "rare_l":
            case "spd_l":
            case "pow_l":
            case "magics_l":
            case "magicn_l":
            case "skil_l":
                ret *= -1;
                break;
            default:
                break;
        }

        return ret;
    }

    /// <summary>
    /// Comparer for card records. Point cards (m_isPointpersona with type Expup, Speedup or Skilup)
    /// are kept apart from normal cards and compared only by their persona type. Normal cards are
    /// then ordered by the key value, by the master character number, by the card number and by ID.
    /// </summary>
    public static int SortProc2(TeamInfo.MemberCards mc_a, TeamInfo.MemberCards mc_b)
    {
        int ret = 0;
        if (m_sortItem == null || Character_CardSelect.isTutoMode)
        {
            return String.Compare(mc_a.ID, mc_b.ID);
        }

        // None marks a normal card, and so does a point card whose type is not one of the three
        // handled below.
        PersonalityInfo.PersonaType a = PersonalityInfo.PersonaType.None;
        PersonalityInfo.PersonaType b = PersonalityInfo.PersonaType.None;
        if (mc_a.m_pi.m_isPointpersona) { a = mc_a.m_pi.m_personaType; }
        if (mc_b.m_pi.m_isPointpersona) { b = mc_b.m_pi.m_personaType; }

        switch (a)
        {
            case PersonalityInfo.PersonaType.Expup:
            case PersonalityInfo.PersonaType.Speedup:
            case PersonalityInfo.PersonaType.Skilup:
                switch (b)
                {
                    case PersonalityInfo.PersonaType.Expup:
                    case PersonalityInfo.PersonaType.Speedup:
                    case PersonalityInfo.PersonaType.Skilup:
                        // Two point cards: for the date and element keys, the lower PersonaType
                        // value comes first and the method returns at once. For other keys, the
                        // higher value comes first and may be reversed below.
                        switch (m_sortItem)
                        {
                            case "create_date":
                            case "element":
                                return ((int)a - (int)b);
                            default:
                                ret = ((int)b - (int)a);
                                break;
                        }
                        break;
                    default: 
                        // A point card against a normal card starts at -1, which puts the point
                        // card first.
                        ret = -1;
                        break;
                }
                // With an "_h" key, or a key not listed here, point cards stay in front. With
                // "_l", date or element keys, they move behind normal cards, which matches
                // isPointCardTop.
                switch (m_sortItem)
                {
                    case "level_l":
                    case "rare_l":
                    case "spd_l":
                    case "pow_l":
                    case "magics_l":
                    case "magicn_l":
                    case "skil_l":
                        ret *= -1;
                        break;
                    case "create_date":
                    case "element":
                        ret = 1;
                        break;
                }
                return ret;
            default: 
                switch (b)
                {
                    case PersonalityInfo.PersonaType.Expup:
                    case PersonalityInfo.PersonaType.Speedup:
                    case PersonalityInfo.PersonaType.Skilup:
                        // Mirror of the case above for a normal card against a point card: 1 puts
                        // the point card first, and "_l", date and element keys turn that into -1.
                        ret = 1;
                        switch (m_sortItem)
                        {
                            case "level_l":
                            case "rare_l":
                            case "spd_l":
                            case "pow_l":
                            case "magics_l":
                            case "magicn_l":
                            case "skil_l":
                                ret *= -1;
                                break;
                            case "create_date":
                            case "element":
                                ret = -1;
                                break;
                        }
                        return ret;
                    default: break;
                }
                break;
        }

        int pa = 0;
        int pb = 0;
        MagicInfo mi = null;
        switch (m_sortItem)
        {
            case "level_h":
            case "level_l":
                pa = mc_a.Level;
                pb = mc_b.Level;
                break;
            case "rare_h":
            case "rare_l":
                pa = (int)mc_a.m_pi.m_rarity;
                pb = (int)mc_b.m_pi.m_rarity;
                break;
            case "spd_h":
            case "spd_l":
                pa = mc_a.Speed;
                pb = mc_b.Speed;
                break;
            case "pow_h":
            case "pow_l":
                pa = mc_a.Power;
                pb = mc_b.Power;
                break;
            case "magics_h":
            case "magics_l":
                mi = MagicInfo.Find(mc_a.m_pi.m_specialMagic.m_id);
                // Magic power is scaled by 100 before truncation, unlike SortProc, so two decimal
                // places count. A product of 12.345 becomes 1234 here but 12 in SortProc.
                pa = (int)((mi.m_pow * mc_a.m_pi.m_specialMagic.CalcAttackRatio(mc_a.Level)) * 100d);
                mi = MagicInfo.Find(mc_b.m_pi.m_specialMagic.m_id);
                pb = (int)((mi.m_pow * mc_b.m_pi.m_specialMagic.CalcAttackRatio(mc_b.Level)) * 100d);
                break;
            case "magicn_h":
            case "magicn_l":
                mi = MagicInfo.Find(mc_a.m_pi.m_normalMagic.m_id);
                pa = (int)((mi.m_pow * mc_a.m_pi.m_normalMagic.CalcAttackRatio(mc_a.Level)) * 100d);
                mi = MagicInfo.Find(mc_b.m_pi.m_normalMagic.m_id);
                pb = (int)((mi.m_pow * mc_b.m_pi.m_normalMagic.CalcAttackRatio(mc_b.Level)) * 100d);
                break;
            case "skil_h":
            case "skil_l":
                pa = mc_a.SkilExp;
                pb = mc_b.SkilExp;
                break;
            case "element":
                pa = (mc_a.m_pi.m_element != PersonalityInfo.Element.None) ? (100 - (int)mc_a.m_pi.m_element) : 0;
                pb = (mc_b.m_pi.m_element != PersonalityInfo.Element.None) ? (100 - (int)mc_b.m_pi.m_element) : 0;
                break;
            case "create_date":
                pa = (int)((mc_a.create_date - ParamWatcher.unix_epoch).Ticks / TimeSpan.TicksPerSecond);
                pb = (int)((mc_b.create_date - ParamWatcher.unix_epoch).Ticks / TimeSpan.TicksPerSecond);
                if (pa == pb)
                {
                    ret = String.Compare(mc_a.ID, mc_b.ID);
                }
                break;
        }
        if (pa != pb)
        {
            ret = (pa < pb) ? 1 : -1;
        }

        // 同じ値の場合がCHIDでの結果
        if (ret == 0)
        {
            // Cards of different characters are ordered by the master character number, lowest
            // first. If a has no master entry it goes after b, and if only b lacks one, b goes
            // after a.
            if (mc_a.m_pi.m_cid != mc_b.m_pi.m_cid)
            {
                MstChara mcA = ParamWatcher.GetMstChara(mc_a.m_pi.m_cid);
                MstChara mcB = ParamWatcher.GetMstChara(mc_b.m_pi.m_cid);
                if (mcA == null)
                {
                    ret = 1;
                }
                else if (mcB == null)
                {
                    ret = -1;
                }
                else
                {
                    ret = (mcA.number > mcB.number) ? 1 : -1;
                }
            }
        }

        // 同じ値の場合はＮｏ，
        if (ret == 0)
        {
            // Cards of the same character put the lower card number first. This is the opposite of
            // SortProc's card-number tie-break.
            if (mc_a.m_pi.m_number != mc_b.m_pi.m_number)
            {
                ret = (mc_a.m_pi.m_number < mc_b.m_pi.m_number) ? -1 : 1;
            }
        }

        // ソート項目が同じ場合は、IDの順
        if (ret == 0)
        {
            ret = String.Compare(mc_a.ID, mc_b.ID);
        }

        switch (m_sortItem)
        {
            case "level_l":
            case "rare_l":
            case "spd_l":
            case "pow_l":
            case "magics_l":
            case "magicn_l":
            case "skil_l":
                ret *= -1;
                break;
            default:
                break;
        }

        return ret;
    }

    /// <summary>
    /// Compares two persona IDs as if both were fully grown. Level is limit breaks times 10 plus
    /// the level cap, so 2 breaks with a cap of 50 give 70. Speed is the speed cap, and Power is
    /// the boost at that level. Only m_pi, Level, Speed and Power are set, so keys that read other
    /// members see what a newly built MemberCards holds.
    /// </summary>
    public static int SortProc2byID(string a, string b)
    {
        TeamInfo.MemberCards ca = new TeamInfo.MemberCards();
        TeamInfo.MemberCards cb = new TeamInfo.MemberCards();

        ca.m_pi = PersonalityInfo.Find(a);
        cb.m_pi = PersonalityInfo.Find(b);
        ca.Level = ca.m_pi.m_limitbreak * 10 + ca.m_pi.m_lvMax;
        cb.Level = cb.m_pi.m_limitbreak * 10 + cb.m_pi.m_lvMax;
        ca.Speed = ca.m_pi.m_spdMax;
        cb.Speed = cb.m_pi.m_spdMax;
        ca.Power = ParamWatcher.GetPersonaBoost(a, ca.Level);
        cb.Power = ParamWatcher.GetPersonaBoost(b, cb.Level);

        return CardSort.SortProc2(ca, cb);
    }

    /// <summary>
    /// Tells callers whether SortProc2 puts point cards at the top: true only for the "_h" keys.
    /// </summary>
    public static bool isPointCardTop()
    {
        switch (m_sortItem)
        {
            case "level_h":
            case "rare_h":
            case "spd_h":
            case "pow_h":
            case "magics_h":
            case "magicn_h":
            case "skil_h":
                return true;
            case "level_l":
            case "rare_l":
            case "spd_l":
            case "pow_l":
            case "magics_l":
            case "magicn_l":
            case "skil_l":
                return false;
            case "create_date":
            case "element":
            default:
                return false;
        }
    }

    /// <summary>
    /// True only for the four up filters. When m_refinementName is a character ID, an element name
    /// or null, Enum.Parse throws; the exception is swallowed and the result is false.
    /// </summary>
    public static bool isRefinementNameUps()
    {
        try
        {
            RefinementKeyNames rkn = (RefinementKeyNames)Enum.Parse(typeof(RefinementKeyNames), m_refinementName);
            switch (rkn)
            {
                case CardSort.RefinementKeyNames.Expup:
                case CardSort.RefinementKeyNames.Speedup:
                case CardSort.RefinementKeyNames.Skilup:
                case CardSort.RefinementKeyNames.Allup:
                    return true;
            }
        }
        catch { }
        return false;
    }

    /// <summary>
    /// Current filter value: "All", another RefinementKeyNames name, an element name, or a master
    /// character ID. It starts at "All".
    /// </summary>
    public static string m_refinementName = Enum.GetName(typeof(RefinementKeyNames), RefinementKeyNames.All);
    public static string m_refinementNameText = string.Empty;
    /// <summary>
    /// Loads the stored filter into m_refinementName and returns its stored display text. It does
    /// not set m_refinementNameText. These are the same CS/CST keys that loadSortItem and the sort
    /// branch of OnPressItem use for the sort key.
    /// </summary>
    public static string refinementNameReset()
    {
        m_refinementName = PlayerPrefs.GetString("CS" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), Enum.GetName(typeof(RefinementKeyNames), RefinementKeyNames.All));
        return PlayerPrefs.GetString("CST" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), "全部");
    }
    /// <summary>
    /// Passes when the filter is "All" or equals the card's character ID. A card whose ID is
    /// "player", null or empty passes any filter.
    /// </summary>
    public static bool refinementItem(string cid, string iid = null)
    {
        if (m_refinementName == Enum.GetName(typeof(RefinementKeyNames), RefinementKeyNames.All))
        {
            return true;
        }
        if (cid == m_refinementName)
        {
            return true;
        }
        if (cid == Enum.GetName(typeof(RefinementKeyNames), RefinementKeyNames.player))
        {
            return true;
        }
        if (string.IsNullOrEmpty(cid))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// A filter that does not parse becomes None and falls through to the character ID check in the
    /// default case. Lockon, Lockoff, All and the other unlisted members go the same way.
    /// </summary>
    public static bool refinementItem(PersonalityInfo pi)
    {
        RefinementKeyNames rkn = RefinementKeyNames.None;
        try
        {
            rkn = (RefinementKeyNames)Enum.Parse(typeof(RefinementKeyNames), m_refinementName);
        }
        catch { }

        switch (rkn)
        {
            case RefinementKeyNames.Expup:
                // The up filters drop point cards. They keep only cards that give the matching
                // composite experience and whose m_compositeOk is at least CanCompositGroup.Both.
                if (pi.m_isPointpersona) { return false; }
                if (pi.m_compositeCardExp > 0 && pi.m_compositeOk >= (int)PersonalityInfo.CanCompositGroup.Both) { }
                else
                { return false; }
                break;
            case RefinementKeyNames.Speedup:
                if (pi.m_isPointpersona) { return false; }
                if (pi.m_compositeSpdExp > 0 && pi.m_compositeOk >= (int)PersonalityInfo.CanCompositGroup.Both) { }
                else
                { return false; }
                break;
            case RefinementKeyNames.Skilup:
                if (pi.m_isPointpersona) { return false; }
                if (pi.m_compositeSkillExp > 0 && pi.m_compositeOk >= (int)PersonalityInfo.CanCompositGroup.Both) { }
                else
                { return false; }
                break;
            case RefinementKeyNames.Allup:
                if (pi.m_isPointpersona) { return false; }
                // Allup keeps a card that gives any of the three experience kinds, or whose
                // limit-break rarity is above -1, provided its composite group also reaches Both.
                if ((pi.m_compositeCardExp > 0 || pi.m_compositeSpdExp > 0 || pi.m_compositeSkillExp > 0 || (int)pi.GetCompositeLimitBreakRarity > -1) && pi.m_compositeOk >= (int)PersonalityInfo.CanCompositGroup.Both) { }
                else
                { return false; }
                break;
            case RefinementKeyNames.Voice:
                if (string.IsNullOrEmpty(pi.m_voiceFile)) { return false; }
                break;
            default:
                return refinementItem(pi.m_cid, null);
        }
        return true;
    }
    /// <summary>
    /// If the filter names an element that is not also a RefinementKeyNames name, a card of that
    /// element passes. Any other card falls to refinementItem(pi), which parses the name as None
    /// and then passes only cards whose character ID is "player", null or empty.
    /// </summary>
    public static bool refinementItemByElement(PersonalityInfo pi)
    {
        foreach (string ename in Enum.GetNames(typeof(PersonalityInfo.Element)))
        {
            if (ename == m_refinementName)
            {
                if ((int)Enum.Parse(typeof(PersonalityInfo.Element), ename) == (int)pi.m_element)
                {
                    return true;
                }
            }
        }
        return refinementItem(pi);
    }
    /// <summary>
    /// Filter for owned cards: Lockon keeps locked cards and Lockoff keeps unlocked ones. Every
    /// other value goes through the element and persona checks.
    /// </summary>
    public static bool refinementItem(TeamInfo.MemberCards mc)
    {
        RefinementKeyNames rkn = RefinementKeyNames.None;
        try
        {
            rkn = (RefinementKeyNames)Enum.Parse(typeof(RefinementKeyNames), m_refinementName);
        }
        catch { }

        switch (rkn)
        {
            case RefinementKeyNames.Lockon:
                if (!mc.isLock) { return false; }
                break;
            case RefinementKeyNames.Lockoff:
                if (mc.isLock) { return false; }
                break;
            default:
                if (refinementItemByElement(mc.m_pi)) { }
                else { return false; }
                break;
        }

        return true;
    }

    /// <summary>
    /// The list most recently passed to initList; it is kept static and cleared in OnDestroy.
    /// </summary>
    public static keyname[] selectList = null;

    /// <summary>
    /// Drops all references, including the static callback and list, then releases inactive NGUI
    /// draw calls and starts unloading unused assets.
    /// </summary>
    private void OnDestroy()
    {
        m_ListCellPrefab = null;
        m_ListOfUIRoot = null;
        m_ListGrid = null;
        m_title = null;
        s_retAct = null;
        m_selectKeyNames = null;
        m_selectKey1Names = null;
        m_selectKey2Names = null;
        m_selectKey3Names = null;
        m_selectKeyCCNames = null;
        m_sortKeyNames = null;
        m_sortKeyCCNames = null;
        m_tacticsKeyNames = null;
        arw_l = null;
        arw_r = null;
        uiCOC = null;
        if (dicPageGO != null)
        {
            dicPageGO.Clear();
            dicPageGO = null;
        }
        firstPage = null;
        centerGO = null;
        selectList = null;

        UIDrawCall.ReleaseInactive();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Fixed entries that AddCharaKeyName places before the character entries. Each array is used
    /// by a different group of modes in Start; m_selectKey3Names is instead added after the
    /// characters in CM_CADEDIT.
    /// </summary>
    public CardSort.keyenum[] m_selectKeyNames = null;
    public CardSort.keyenum[] m_selectKey1Names = null;
    public CardSort.keyenum[] m_selectKey2Names = null;
    public CardSort.keyenum[] m_selectKey3Names = null;
    public CardSort.keyenum[] m_selectKeyCCNames = null;
    [SerializeField] public CardSort.keyname[] m_sortKeyNames;
    [SerializeField] public CardSort.keyname[] m_sortKeyCCNames;
    [SerializeField] public KeyNamePrefab m_tacticsKeyNames = null;
    /// <summary>
    /// Key of the item that is currently chosen; initList marks its button as selected and records
    /// its page.
    /// </summary>
    string m_selectValue = null;

    public GameObject arw_l;
    public GameObject arw_r;
    /// <summary>
    /// Taken from m_ListGrid in Start; it drives page centering for Update, OnUpdateCenterPage and
    /// OnClickArw.
    /// </summary>
    UICenterOnChild uiCOC = null;
    /// <summary>
    /// Maps each page object to its zero-based page index, in the order the pages were created.
    /// </summary>
    Dictionary<GameObject, int> dicPageGO = null;
    /// <summary>
    /// Update phase: 0 until the first centering is done, then 1.
    /// </summary>
    int ph = 0;
    /// <summary>
    /// Page holding the selected item; if the key appears more than once, the last match wins.
    /// </summary>
    Transform firstPage;

    /// <summary>
    /// Places buttons in page cells in list order and starts a new cell when the current one
    /// reports no room left. remain starts at 0, so the first kept item always creates the first
    /// page.
    /// </summary>
    private void initList( keyname[] valList )
    {
        selectList = valList;
        dicPageGO = new Dictionary<GameObject, int>();
        GameObject celGO = null;
        int remain = 0;
        firstPage = null;

        for ( int i = 0; i < valList.Length; i++ )
        {
            if (CardSort.s_CardSortMode == CharaSelectMode.CM_ORDERPOINT)
            {
                switch (valList[i].key)
                {
                    case "rare_h":
                    case "rare_l":
                    case "create_date": break;
                    default:
                        continue;
                }
            }

            if (remain == 0)
            {
                // リストセル生成
                celGO = (GameObject)GameObject.Instantiate(m_ListCellPrefab, Vector3.zero, Quaternion.identity);
                // The page is named after the index of its first item, not the page number. Items
                // skipped in point mode still advance i, so a page starting at item 12 is named
                // "012".
                celGO.name = string.Empty + i.ToString("000");
                // Setting transform.parent keeps world scale and position. That is why the cell
                // gets the root's scale before parenting and has its position reset after.
                celGO.transform.localScale = m_ListOfUIRoot.transform.localScale;
                celGO.transform.parent = m_ListGrid.transform;
                celGO.transform.localPosition = Vector3.zero;
                dicPageGO.Add(celGO, dicPageGO.Count);
            }
            // リストセルを指定して、アイテムを生成（自動生成）
            postionsCell posCell = (postionsCell)celGO.GetComponent(typeof(postionsCell));
            posCell.AddButton(valList[i].name, valList[i].key, m_selectValue == valList[i].key);
            posCell.EventTerget=this.gameObject;
            // The cell's remaining count decides whether the next kept item needs a new cell.
            remain = posCell.GetRemainCount();
            // 選択中のアイテムがあるページを最初に表示する
            if (m_selectValue == valList[i].key)
            {
                firstPage = celGO.transform;
            }
        }
    }

    /// <summary>
    /// Registers the shortcut handlers, then builds the list for s_CardSortMode. The filter modes
    /// mark the current filter as selected only when the screen that will receive it exists.
    /// </summary>
    private void Start()
    {
        ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);

        uiCOC = m_ListGrid.GetComponent<UICenterOnChild>();
        UIGrid uiGr = (UIGrid)m_ListGrid.GetComponent(typeof(UIGrid));
        // Elements are listed first only in the modes that pass true to AddCharaKeyName. CM_GIFT,
        // CM_COMMUCALL and CM_CADEDIT list only fixed keys and characters.
        switch (s_CardSortMode)
        {
            case CharaSelectMode.CM_NORMAL:
            case CharaSelectMode.CM_MATERIAL:
            case CharaSelectMode.CM_SALE:
            case CharaSelectMode.CM_DEPOTIN:
            case CharaSelectMode.CM_DEPOTOUT:
                m_title.spriteName = "chara_select";
                if (GameObject.Find("Character_CardSelect") != null) { m_selectValue = m_refinementName; }
                initList(AddCharaKeyName(true, m_selectKeyNames));
                break;
            case CharaSelectMode.CM_BOOSTERDECK:
            case CharaSelectMode.CM_MASTER:
                m_title.spriteName = "chara_select";
                if (GameObject.Find("Character_CardSelect") != null) { m_selectValue = m_refinementName; }
                initList(AddCharaKeyName(true, m_selectKey1Names));
                break;
            case CharaSelectMode.CM_COLLECTION:
                m_title.spriteName = "chara_select";
                if (GameObject.Find("Card_Collection") != null) { m_selectValue = m_refinementName; }
                initList(AddCharaKeyName(true, m_selectKeyCCNames));
                break;
            case CharaSelectMode.CM_GIFT:
                m_title.spriteName = "chara_select";
                if (GameObject.Find("Ranking") != null) { m_selectValue = m_refinementName; }
                initList(AddCharaKeyName(false, m_selectKey2Names));
                break;
            case CharaSelectMode.CM_TACTICS:
                m_title.spriteName = "tactics_select";
                // Tactic buttons use the enum names of BattleInfo2.NPCCmd, so the current tactic's
                // name marks its button.
                m_selectValue = Mission_FinalCheck.pvpTactics.ToString();
                initList(m_tacticsKeyNames.m_KeyNames);
                break;
            case CharaSelectMode.CM_COMMUCALL:
                m_title.spriteName = "chara_select";
                m_selectValue = CommuSelCtrl3.strNomination;
                initList(AddCharaKeyName(false));
                // Disables every sortbutton_root in the scene whose value is in
                // CommuSelCtrl3.hsDisables.
                sortbutton_root[] swList = GameObject.FindObjectsOfType<sortbutton_root>();
                foreach (var sw in swList)
                {
                    if (CommuSelCtrl3.hsDisables.Contains(sw.m_value))
                    {
                        sw.SetDisable();
                    }
                }
                break;
            case CharaSelectMode.CM_ORDER:
            case CharaSelectMode.CM_ORDERPOINT:
                m_title.spriteName = "sort_select";
                m_selectValue = m_sortItem;
                initList(m_sortKeyNames);
                break;
            case CharaSelectMode.CM_ORDERCOLLECTION:
                m_title.spriteName = "sort_select";
                m_selectValue = m_sortItem;
                initList(m_sortKeyCCNames);
                break;
            case CharaSelectMode.CM_CADEDIT:
                ShortCutCtrl.SetLocation(ShortCutCtrl.Location.DeckCADEdit);
                m_title.spriteName = "chara_select";
                initList(AddCharaKeyName(false, null, m_selectKey3Names));
                // Keeps a button enabled only if its value equals the mst_chara_id of some entry
                // in the stored team JSON's "charas" array. The flag named deleted is set on a
                // match. The check covers every such button, including those added from
                // m_selectKey3Names.
                if (TeamInfo.jsontext != null)
                {
                    Boomlagoon.JSON.JSONObject jsonResult = Boomlagoon.JSON.JSONObject.Parse(TeamInfo.jsontext);
                    Boomlagoon.JSON.JSONValue jsonValue3 = jsonResult["charas"];
                    Boomlagoon.JSON.JSONArray jsonCharaTeams = jsonValue3.Array;
                    sortbutton_root[] btnList = GameObject.FindObjectsOfType<sortbutton_root>();
                    foreach (var sw in btnList)
                    {
                        bool deleted = false;
                        foreach (Boomlagoon.JSON.JSONValue jsonValue4 in jsonCharaTeams)
                        {
                            if (sw.m_value == JsonUtil.GetString(jsonValue4.Obj, "mst_chara_id", string.Empty))
                            {
                                deleted = true;
                            }
                        }
                        if (!deleted)
                        {
                            sw.SetDisable();
                        }
                    }
                }
                // Of all the modes, only this one fades the screen in from here.
                SceneLoader.s_inst.FadeIn(0.2f);
                break;
        }
        if (uiGr != null)
        {
            // The grid lays out the new pages on its next update.
            uiGr.repositionNow = true;
        }
        // The left arrow starts hidden and the right arrow is shown when more than one page
        // exists. OnUpdateCenterPage corrects both once a page is centered.
        arw_l.SetActive(false);
        arw_r.SetActive((dicPageGO.Count - 1) == 0 ? false : true);
    }

    /// <summary>
    /// On the first frame, centers the page holding the selected item. After that, it refreshes the
    /// arrows every frame.
    /// </summary>
    private void Update(){
        switch(ph){
            case 0:
                if(firstPage!= null){
                    uiCOC.CenterOn(firstPage);
                }
                ph = 1;
                break;
        }
        OnUpdateCenterPage();
    }
    
    private void OnPrePressItem(GameObject go)
    {
    }
    /// <summary>
    /// Shared by press, return and the shortcut check, so once one of them starts, the others are
    /// ignored for the rest of this popup's life.
    /// </summary>
    private bool isReturnOK=false;
    private void OnPressItem(GameObject go)
    {
        //１回のみ有効
        if (isReturnOK) { return; }
        isReturnOK = true;

        SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);

        // The callback receives this object along with the value, and this method does not destroy
        // the popup in this mode. A pressed object without sortbutton_root sends null.
        if (s_CardSortMode == CharaSelectMode.CM_COMMUCALL)
        {
            sortbutton_root sw_root = go.GetComponent<sortbutton_root>();
            string rets = null;
            if (sw_root != null)
            {
                rets = sw_root.m_value;
            }
            s_retAct(this.gameObject, rets);
        }
        else if (s_CardSortMode == CharaSelectMode.CM_CADEDIT)
        {
            sortbutton_root sw_root = go.GetComponent<sortbutton_root>();
            if (sw_root != null)
            {
                int memberindex = 0;
                TeamInfo.TeamMembers members = null;
                // Finds the team member whose ID equals the button value. If none matches, the
                // loop ends with memberindex equal to Count and members holding the last entry.
                for (memberindex = 0; memberindex < TeamInfo.s_inst.m_TeamMembers.Count; memberindex++)
                {
                    members = TeamInfo.s_inst.m_TeamMembers[memberindex];
                    if (members.ID == sw_root.m_value)
                    {
                        break;
                    }
                }
                TeamInfo.MemberCards card;
                // Uses the member's first card if it has an ID, and otherwise the member's default
                // card.
                if(members.MemberCards[0].ID!=null)
                {
                    card = TeamInfo.s_inst.GetCardItem(members.MemberCards[0].index);
                }
                else
                {
                    card = TeamInfo.s_inst.GetCardItem(members.defIndex);
                }
                // These static fields are read by the Character_CADEdit scene loaded below.
                Character_CharaDetail2.SelectIDInfo.pID=-1;
                Character_CharaDetail2.SelectIDInfo.pname = members.ID;
                Character_CharaDetail2.SelectIDInfo.cname = card.name;
                Character_CharaDetail2.SelectIDInfo.plv = members.Level;
                Character_CharaDetail2.SelectIDInfo.clv = card.Level;
                Character_CharaDetail2.SelectIDInfo.speed = card.Speed;
                Character_CharaDetail2.SelectIDInfo.teamMemberIndex = memberindex;
                Character_CharaDetail2.SelectIDInfo.mode = Character_CharaDetail2.Mode.Direct;
                Character_CharaDetail2.SelectIDInfo.tutoOther = 1;
                StartCoroutine(GotoSceneWhthFade("Character_CADEdit"));
            }
            return;
        }
        else
        {
            sortbutton_root sw_root = (sortbutton_root)go.GetComponent(typeof(sortbutton_root));

            // When a card select screen is present it takes priority. Filter choices only update
            // its label and m_refinementName. Sort choices also store the key and text under the
            // CS/CST keys.
            GameObject objCS = GameObject.Find("Character_CardSelect");
            if (objCS != null)
            {
                Character_CardSelect obj = null;
                obj = (Character_CardSelect)objCS.GetComponent(typeof(Character_CardSelect));
                switch (s_CardSortMode)
                {
                    case CharaSelectMode.CM_NORMAL:
                    case CharaSelectMode.CM_BOOSTERDECK:
                    case CharaSelectMode.CM_MASTER:
                    case CharaSelectMode.CM_MATERIAL:
                    case CharaSelectMode.CM_SALE:
                    case CharaSelectMode.CM_COLLECTION:
                    case CharaSelectMode.CM_DEPOTIN:
                    case CharaSelectMode.CM_DEPOTOUT:
                        if (obj != null)
                        {
                            // string.Clone returns the same instance, so these lines are plain
                            // assignments.
                            obj.m_refinementNameText.text = (string)sw_root.m_text.text.Clone();
                            m_refinementName = (string)sw_root.m_value.Clone();
                        }
                        break;
                    case CharaSelectMode.CM_ORDER:
                    case CharaSelectMode.CM_ORDERPOINT:
                    case CharaSelectMode.CM_ORDERCOLLECTION:
                        if (obj != null)
                        {
                            obj.m_sortItemText.text = (string)sw_root.m_text.text.Clone();
                            m_sortItem = (string)sw_root.m_value.Clone();
                            PlayerPrefs.SetString("CST" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), obj.m_sortItemText.text);
                            PlayerPrefs.SetString("CS" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), m_sortItem);
                        }
                        break;
                }

                // The screen hears of the choice only after the fade out ends. _OnClickReturn then
                // waits one frame, sends OnCloseCardSort with false and destroys this popup.
                SceneLoader.s_inst.SetFadeCallBack(() =>
                {
                    StartCoroutine(_OnClickReturn(objCS, "OnCloseCardSort"));
                });
                SceneLoader.s_inst.FadeOut(0.2f);
                return;
            }
            GameObject objRK = GameObject.Find("Ranking");
            if (objRK != null)
            {
                Ranking obj = null;
                obj = (Ranking)objRK.GetComponent(typeof(Ranking));
                if (obj != null)
                {
                    // Ranking gets the new filter and its text stored, then is told with this
                    // object as the argument. This popup is not destroyed here.
                    obj.m_SelectCaracter2.text = (string)sw_root.m_text.text.Clone();
                    m_refinementName = (string)sw_root.m_value.Clone();
                    PlayerPrefs.SetString("CST" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), obj.m_SelectCaracter2.text);
                    PlayerPrefs.SetString("CS" + Enum.GetName(typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode), m_refinementName);
                }
                objRK.SendMessage("OnCloseCardSort", this.gameObject);
                return;
            }
            GameObject objPT = GameObject.Find("Mission_FinalCheck");
            if (objPT != null)
            {
                Mission_FinalCheck obj = null;
                obj = (Mission_FinalCheck)objPT.GetComponent(typeof(Mission_FinalCheck));
                if (obj != null)
                {
                    obj.m_tacticsName.text = (string)sw_root.m_text.text.Clone();
                    // The button value must be an NPCCmd member name; the choice is stored as text
                    // under "PVPMyTactics".
                    Mission_FinalCheck.pvpTactics = (BattleInfo2.NPCCmd)Enum.Parse(Mission_FinalCheck.pvpTactics.GetType(), sw_root.m_value);
                    PlayerPrefs.SetString("PVPMyTactics", BattleInfo2.GetNpcCmdTypeStr(Mission_FinalCheck.pvpTactics));
                }
                objPT.SendMessage("OnCloseCardSort", this.gameObject);
                Destroy(this.gameObject);
                return;
            }
        }
    }
    private void OnReleaseItem(GameObject go)
    {
    }
    private void OnLongPressItem(GameObject go)
    {
    }
    private void OnLongReleaseItem(GameObject go)
    {
    }
    private void OnDragPressItem(GameObject go)
    {
    }

    /// <summary>
    /// Fades out and waits for the fade to end. For the character top scenes it also uploads team
    /// info and waits for the upload's callback before loading the scene.
    /// </summary>
    IEnumerator GotoSceneWhthFade(string name)
    {
        SceneLoader.s_inst.FadeOut(0.2f);
        while (SceneLoader.s_inst.IsFadeExec())
        {
            yield return null;
        }
        if (name == "Character_Top" || name == "Character_TopDumy")
        {
            bool isEnd = false;
            TeamInfo.s_inst.TeamInfoUpload(() =>
            {
                isEnd = true;
            });
            while (!isEnd)
            {
                yield return null;
            }
        }
        SceneManager.LoadScene(name);
    }

    /// <summary>
    /// Runs from the fade callback; it waits one frame, then sends the message with false and
    /// destroys the popup.
    /// </summary>
    IEnumerator _OnClickReturn(GameObject cardSelectGO, string funcname)
    {
        yield return null;
        cardSelectGO.SendMessage(funcname, false);
        Destroy(this.gameObject);
    }
    /// <summary>
    /// Leaves without a choice. It uses the same recipient order as OnPressItem but sends
    /// OnReturnCardSort, and in CM_CADEDIT it returns to Character_Top through the team upload.
    /// </summary>
    public void OnClickReturn()
    {
        if (isReturnOK) { return; }
        // While a message dialog is opening this returns, and a later press tries again.
        if (MsgDlg.IsBgOpening()) { return; }
        isReturnOK = true;

        if (s_CardSortMode == CharaSelectMode.CM_COMMUCALL)
        {
            s_retAct(this.gameObject, null);
        }
        else if (s_CardSortMode == CharaSelectMode.CM_CADEDIT)
        {
            StartCoroutine(GotoSceneWhthFade("Character_Top"));
        }
        else
        {
            GameObject objCS = GameObject.Find("Character_CardSelect");
            if (objCS != null)
            {
                SceneLoader.s_inst.SetFadeCallBack(() =>
                {
                    StartCoroutine(_OnClickReturn(objCS, "OnReturnCardSort"));
                });
                SceneLoader.s_inst.FadeOut(0.2f);
                return;
            }

            GameObject objRK = GameObject.Find("Ranking");
            if (objRK != null)
            {
                objRK.SendMessage("OnReturnCardSort", this.gameObject);
                Destroy(this.gameObject);
                return;
            }
            GameObject objPT = GameObject.Find("Mission_FinalCheck");
            if (objPT != null)
            {
                objPT.SendMessage("OnReturnCardSort", this.gameObject);
                Destroy(this.gameObject);
                return;
            }
        }
    }

    /// <summary>
    /// Last page whose arrows were set, so the arrows change only when the centered page changes.
    /// </summary>
    GameObject centerGO = null;
    /// <summary>
    /// Shows the left arrow except on page 0 and the right arrow except on the last page; with 3
    /// pages, index 1 shows both and index 2 shows only the left. Arrows are hidden for an object
    /// that is not a known page.
    /// </summary>
    private void OnUpdateCenterPage()
    {
        if (uiCOC == null) { return; }
        if (uiCOC.centeredObject == null) { return; }
        if (centerGO == uiCOC.centeredObject) { return; }
        centerGO = uiCOC.centeredObject;
        int outno;
        if (dicPageGO.TryGetValue(uiCOC.centeredObject, out outno))
        {
            arw_l.SetActive(outno == 0 ? false : true);
            arw_r.SetActive(outno == dicPageGO.Count - 1 ? false : true);
        }
        else
        {
            arw_l.SetActive(false);
            arw_r.SetActive(false);
        }

    }

    public void OnClickArwL()
    {
        OnClickArw(-1);
    }
    public void OnClickArwR()
    {
        OnClickArw(1);
    }
    /// <summary>
    /// Recenter first updates centeredObject to match the current drag. The target index is then
    /// used as a child index of the grid, which relies on the pages being its children in creation
    /// order, as initList parents them.
    /// </summary>
    public void OnClickArw(int dir)
    {
        if (uiCOC == null) { return; }
        uiCOC.Recenter();
        if (uiCOC.centeredObject == null) { return; }
        int outno;
        if (dicPageGO.TryGetValue(uiCOC.centeredObject, out outno))
        {
            outno += dir;
            if (outno >= 0 && outno < uiCOC.transform.childCount)
            {
                uiCOC.CenterOn(uiCOC.transform.GetChild(outno));
            }
        }
    }

    /// <summary>
    /// Builds elements, then the fixed keys in fkns, then every master character, then bkns. The
    /// first pass counts entries so the array is filled exactly. The array is sized from
    /// mst_chara_array.Count, so masterJson must hold that many entries.
    /// </summary>
    private keyname[] AddCharaKeyName(bool isAddElement, keyenum[] fkns = null, keyenum[] bkns=null)
    {
        int val_num = ParamWatcher.mst_chara_array.Count;
        if (fkns != null)
        {
            val_num += fkns.Length;
        }
        if (bkns != null)
        {
            val_num += bkns.Length;
        }

        // Elements at or beyond Element.Count, or with empty name text, are skipped. The same test
        // is used in both passes so the count matches the entries written.
        if (isAddElement)
        {
            foreach (PersonalityInfo.Element en in Enum.GetValues(typeof(PersonalityInfo.Element)))
            {
                if ((int)en >= (int)PersonalityInfo.Element.Count)
                {
                    continue;
                }
                if (PersonalityInfo.GetElementNameText(en) == string.Empty)
                {
                    continue;
                }
                val_num++;
            }
        }

        keyname[] selList = new keyname[val_num];
        int selNo = 0;

        if (isAddElement)
        {
            foreach (PersonalityInfo.Element en in Enum.GetValues(typeof(PersonalityInfo.Element)))
            {
                if ((int)en >= (int)PersonalityInfo.Element.Count)
                {
                    continue;
                }
                if (PersonalityInfo.GetElementNameText(en) == string.Empty)
                {
                    continue;
                }
                selList[selNo] = new keyname();
                selList[selNo].key = Enum.GetName(typeof(PersonalityInfo.Element), en);
                selList[selNo].name = PersonalityInfo.GetElementNameText(en);
                selNo++;
            }
        }

        if (fkns != null)
        {
            foreach (keyenum kn in fkns)
            {
                selList[selNo] = new keyname();
                selList[selNo].key = Enum.GetName(typeof(RefinementKeyNames), kn.key);
                selList[selNo].name = kn.name;
                selNo++;
                m_refinementNameText = string.Empty;
                if (kn.key == CardSort.RefinementKeyNames.All)
                {
                    m_refinementNameText = kn.name;
                }
            }
        }

        int cycle = 0;
        // Sorts a shallow copy so the master array keeps its order. Each pass moves the largest
        // number among the first cycle entries to position cycle-1, which gives ascending order.
        // [5,2,9] stays the same on the first pass and becomes [2,5,9] on the second. For equal
        // numbers, the first one seen counts as the largest.
        MstChara[] cjA = (MstChara[])ParamWatcher.mst_chara_array.masterJson.Clone();
        for (cycle = cjA.Length; cycle > 0; cycle--)
        {
            int ind = 0;
            int max = (int)(cjA[0].number);
            for (int lp = 1; lp < cycle; lp++)
            {
                int no = (int)(cjA[lp].number);
                if (max < no)
                {
                    ind = lp; max = no;
                }
            }
            if (ind != (cycle - 1))
            {
                MstChara tmp = cjA[ind];
                cjA[ind] = cjA[cycle - 1];
                cjA[cycle - 1] = tmp;
            }
        }
        for (cycle = 0; cycle < cjA.Length; cycle++)
        {
            selList[selNo] = new keyname();
            selList[selNo].key = cjA[cycle].mst_chara_id;
            selList[selNo].name = cjA[cycle].name;
            selNo++;
        }

        if (bkns != null)
        {
            foreach (keyenum kn in bkns)
            {
                selList[selNo] = new keyname();
                selList[selNo].key = Enum.GetName(typeof(RefinementKeyNames), kn.key);
                selList[selNo].name = kn.name;
                selNo++;
                m_refinementNameText = string.Empty;
                if (kn.key == CardSort.RefinementKeyNames.All)
                {
                    m_refinementNameText = kn.name;
                }
            }
        }

        return selList;
    }

    /// <summary>
    /// Allows the shortcut only while no press or return has started and no message dialog is
    /// opening.
    /// </summary>
    private bool CheckSC()
    {
        if (isReturnOK) { return false; }
        if (MsgDlg.IsBgOpening()) { return false; }

        return true;
    }
    /// <summary>
    /// Leaves through the shortcut. It does not set isReturnOK or destroy the popup. In the last
    /// branch, each present screen object gets the message, not only the first one found.
    /// </summary>
    private void NotifySC()
    {
        if (s_CardSortMode == CharaSelectMode.CM_COMMUCALL)
        {
            s_retAct(this.gameObject, "shortcut");
        }
        else if (s_CardSortMode == CharaSelectMode.CM_CADEDIT)
        {
            // Tells the character top dummy scene that it was reached through the shortcut, then
            // loads it through the team upload path.
            Character_TopDumy.s_characterTopDumyMode = global::Character_TopDumy.CharacterTopDumyMode.CTD_RETURN_SC;
            StartCoroutine(GotoSceneWhthFade("Character_TopDumy"));
        }
        else
        {
            GameObject objCS = GameObject.Find("Character_CardSelect");
            if (objCS != null)
            {
                objCS.SendMessage("OnReturnCardSortSC");
            }
            GameObject objRK = GameObject.Find("Ranking");
            if (objRK != null)
            {
                objRK.SendMessage("OnReturnCardSortSC");
            }
            GameObject objPT = GameObject.Find("Mission_FinalCheck");
            if (objPT != null)
            {
                objPT.SendMessage("OnReturnCardSortSC");
            }
        }
    }
}
