/*
 * Previews the result of a power-up: either a card panel with level, speed and skill shown before
 * and after, or a point panel where one stat row shows a point value. SetPointMode chooses the
 * panel and the stat row. In the material-point cases it also writes the card's current stat
 * experience, gold count and cap into window_powuppoint's static fields. SetPointVal should then
 * be called with the same two modes to fill in the numbers, reading those statics back through
 * window_powuppoint.getMaxLv and getNowLv. Label colours mark red for reaching the cap, yellow for
 * a gain and white for no change.
 */
using UnityEngine;

public class powup_result_root : MonoBehaviour
{
    /// <summary>
    /// Root of the card panel; SetPointMode shows it only when neither the master nor the material
    /// mode is Expup, Speedup or Skilup.
    /// </summary>
    public GameObject m_useCard;
    public     UILabel m_lvBefore;
    public     UILabel m_spdBefore;
    public     UILabel m_sklBefore;
    public     UILabel m_lvAfterbase;
    public     UILabel m_spdAfterbase;
    public     UILabel m_sklAfterbase;

    /// <summary>
    /// Root of the point panel; SetPointMode shows it when either mode is one of the three point
    /// types.
    /// </summary>
    public GameObject m_usePoint;
    public    UILabel m_lvPointName;
    public    UILabel m_spdPointName;
    public    UILabel m_sklPointName;
    public    UILabel m_lvPoint;
    public    UILabel m_spdPoint;
    public    UILabel m_sklPoint;

    public int m_lvPointVal = 0;
    public int m_spdPointVal = 0;
    public int m_sklPointVal = 0;

    /// <summary>
    /// When true, the card panel's before and after labels show raw experience totals instead of
    /// the levels derived from them.
    /// </summary>
    public bool m_DisplayExp = false;

    /// <summary>
    /// Drops references to the UI objects; the int and bool fields keep their values.
    /// </summary>
    void OnDestroy()
    {
        m_useCard = null;
        m_lvBefore = null;
        m_spdBefore = null;
        m_sklBefore = null;
        m_lvAfterbase = null;
        m_spdAfterbase = null;
        m_sklAfterbase = null;
        m_usePoint = null;
        m_lvPointName = null;
        m_spdPointName = null;
        m_sklPointName = null;
        m_lvPoint = null;
        m_spdPoint = null;
        m_sklPoint = null;

    }

	/// <summary>
	/// Both panels start hidden, so nothing shows until SetPointMode picks one.
	/// </summary>
	void Awake () 
    {
        m_useCard.SetActive(false);
        m_usePoint.SetActive(false);
	}
    
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// The master mode takes priority: if it is a point type, the matching row shows a fixed
    /// caption. Only when the master mode is some other type does the material mode decide, and
    /// then the caption shows the card's current stat.
    /// </summary>
    public void SetPointMode(PersonalityInfo.PersonaType masterPointMard, PersonalityInfo.PersonaType materialPointMard, TeamInfo.MemberCards mmc)
    {
        // All value labels are blanked and both panels hidden first, so a null card leaves the
        // whole result area empty.
        m_lvPoint.text = string.Empty;
        m_spdPoint.text = string.Empty;
        m_sklPoint.text = string.Empty;
        m_lvBefore.text = string.Empty;
        m_spdBefore.text = string.Empty;
        m_sklBefore.text = string.Empty;
        m_lvAfterbase.text = string.Empty;
        m_spdAfterbase.text = string.Empty;
        m_sklAfterbase.text = string.Empty;

        m_useCard.SetActive(false);
        m_usePoint.SetActive(false);

        // Because a null card returns here, the later mmc null checks inside the material branches
        // always pass.
        if (mmc == null)
        {
            return;
        }

        switch (masterPointMard)
        {
            // Master Expup enables only the level row's caption and value label; the other two
            // captions are switched off.
            case PersonalityInfo.PersonaType.Expup:
                m_useCard.SetActive(false);
                m_usePoint.SetActive(true);
                m_lvPointName.text = "ポイント";
                m_lvPointName.enabled = true;
                m_spdPointName.enabled = false;
                m_sklPointName.enabled = false;

                m_lvPoint.enabled = true;

                break;
            // Same as Expup, but for the speed row.
            case PersonalityInfo.PersonaType.Speedup:
                m_useCard.SetActive(false);
                m_usePoint.SetActive(true);
                m_lvPointName.enabled = false;
                m_spdPointName.text = "ポイント";
                m_spdPointName.enabled = true;
                m_sklPointName.enabled = false;

                m_spdPoint.enabled = true;

                break;
            // Same as Expup, but for the skill row.
            case PersonalityInfo.PersonaType.Skilup:
                m_useCard.SetActive(false);
                m_usePoint.SetActive(true);
                m_lvPointName.enabled = false;
                m_spdPointName.enabled = false;
                m_sklPointName.text = "ポイント";
                m_sklPointName.enabled = true;

                m_sklPoint.enabled = true;

                break;
            default:
                // Each material point case shows the card's current stat as the caption and primes
                // window_powuppoint with that stat's experience, the gold count and the stat's
                // cap, which SetPointVal later reads.
                switch (materialPointMard)
                {
                    case PersonalityInfo.PersonaType.Expup:
                        m_useCard.SetActive(false);
                        m_usePoint.SetActive(true);

                        if (mmc != null)
                        {
                            m_lvPointName.text = string.Empty + mmc.Level;
                        }
                        m_lvPointName.enabled = true;
                        m_spdPointName.enabled = false;
                        m_sklPointName.enabled = false;

                        if (mmc != null)
                        {
                            // For level, the cap written to s_maxLv is the card's MaxLevel and the
                            // experience is the plain Exp total.
                            window_powuppoint.s_personaType = materialPointMard;
                            window_powuppoint.s_compositePrice = mmc.m_pi.m_compositePrice;
                            window_powuppoint.s_nowExp = mmc.Exp;
                            window_powuppoint.s_nowSion = ParamWatcher.GetItemCount("gold");
                            window_powuppoint.s_maxLv = mmc.MaxLevel;
                        }

                        m_lvPoint.enabled = true;
                        break;
                    case PersonalityInfo.PersonaType.Speedup:
                        m_useCard.SetActive(false);
                        m_usePoint.SetActive(true);
                        m_lvPointName.enabled = false;

                        if (mmc != null)
                        {
                            m_spdPointName.text = string.Empty + mmc.Speed;
                        }
                        m_spdPointName.enabled = true;
                        m_sklPointName.enabled = false;

                        if (mmc != null)
                        {
                            window_powuppoint.s_personaType = materialPointMard;
                            window_powuppoint.s_compositePrice = mmc.m_pi.m_compositePrice;
                            // Speed uses its own experience total and the per-card speed cap from
                            // m_pi.
                            window_powuppoint.s_nowExp = mmc.SpedExp;
                            window_powuppoint.s_nowSion = ParamWatcher.GetItemCount("gold");
                            window_powuppoint.s_maxLv = mmc.m_pi.m_spdMax;
                        }

                        m_spdPoint.enabled = true;
                        break;
                    case PersonalityInfo.PersonaType.Skilup:
                        m_useCard.SetActive(false);
                        m_usePoint.SetActive(true);
                        m_lvPointName.enabled = false;
                        m_spdPointName.enabled = false;

                        if (mmc != null)
                        {
                            m_sklPointName.text = string.Empty + mmc.Skil;
                        }
                        m_sklPointName.enabled = true;

                        if (mmc != null)
                        {
                            window_powuppoint.s_personaType = materialPointMard;
                            window_powuppoint.s_compositePrice = mmc.m_pi.m_compositePrice;
                            window_powuppoint.s_nowExp = mmc.SkilExp;
                            window_powuppoint.s_nowSion = ParamWatcher.GetItemCount("gold");
                            // Skill is capped by the global PersonalityInfo.SkillLvMax rather than
                            // a per-card value.
                            window_powuppoint.s_maxLv = PersonalityInfo.SkillLvMax;
                        }

                        m_sklPoint.enabled = true;
                        break;
                    default:
                        // Neither mode is a point type, so this is a plain card composite and the
                        // before/after card panel is used.
                        m_useCard.SetActive(true);
                        m_usePoint.SetActive(false);

                        break;

                }

                break;
        }
    }

    /// <summary>
    /// Fills the numbers for the rows SetPointMode enabled, so pass it the same master and material
    /// modes. pmc supplies the Point value in the material-point cases. If pmc is null, those rows
    /// keep the text SetPointMode left.
    /// </summary>
    public void SetPointVal(PersonalityInfo.PersonaType masterPointMard, PersonalityInfo.PersonaType materialPointMard, TeamInfo.MemberCards mmc, TeamInfo.MemberCards pmc = null)
    {
        switch (masterPointMard)
        {
            case PersonalityInfo.PersonaType.Expup:
                // Master point mode shows the composite total from TeamInfo with a leading plus
                // sign, in white.
                m_lvPoint.text = "+" + TeamInfo.s_inst.GetPointCompoiste(masterPointMard);
                m_lvPoint.color = new Color(255, 255, 255);
                break;
            case PersonalityInfo.PersonaType.Speedup:
                m_spdPoint.text = "+" + TeamInfo.s_inst.GetPointCompoiste(masterPointMard);
                m_spdPoint.color = new Color(255, 255, 255);
                break;
            case PersonalityInfo.PersonaType.Skilup:
                m_sklPoint.text = "+" + TeamInfo.s_inst.GetPointCompoiste(masterPointMard);
                m_sklPoint.color = new Color(255, 255, 255);
                break;
            default:
                switch (materialPointMard)
                {
                    case PersonalityInfo.PersonaType.Expup:
                        if (pmc != null)
                        {
                            // s_nowPoint is updated before getMaxLv is called, so that call runs
                            // alongside the statics SetPointMode wrote.
                            window_powuppoint.s_nowPoint = pmc.Point;
                            int compositePoint = window_powuppoint.getMaxLv();
                            m_lvPoint.text = string.Empty + compositePoint;
                            // With a cap of 50 and getNowLv returning 10, a result of 50 or more
                            // is coloured red, 11 to 49 yellow, and 10 or less white.
                            if (compositePoint >= window_powuppoint.s_maxLv)
                            {
                                compositePoint = window_powuppoint.s_maxLv;
                                m_lvPoint.color = new Color(255, 0, 0);
                            }
                            else if (compositePoint > window_powuppoint.getNowLv())
                            {
                                m_lvPoint.color = new Color(255, 255, 0);
                            } else {
                                m_lvPoint.color = new Color(255, 255, 255);
                            }
                        }
                        break;
                    case PersonalityInfo.PersonaType.Speedup:
                        if (pmc != null)
                        {
                            window_powuppoint.s_nowPoint = pmc.Point;
                            int compositePoint = window_powuppoint.getMaxLv();
                            // Same steps as the level case, applied to the speed row.
                            m_spdPoint.text = string.Empty + compositePoint;
                            if (compositePoint >= window_powuppoint.s_maxLv)
                            {
                                compositePoint = window_powuppoint.s_maxLv;
                                m_spdPoint.color = new Color(255, 0, 0);
                            }
                            else if (compositePoint > window_powuppoint.getNowLv())
                            {
                                m_spdPoint.color = new Color(255, 255, 0);
                            }
                            else
                            {
                                m_spdPoint.color = new Color(255, 255, 255);
                            }
                        }
                        break;
                    case PersonalityInfo.PersonaType.Skilup:
                        if (pmc != null)
                        {
                            window_powuppoint.s_nowPoint = pmc.Point;
                            int compositePoint = window_powuppoint.getMaxLv();
                            // Same steps as the level case, applied to the skill row.
                            m_sklPoint.text = string.Empty + compositePoint;
                            if (compositePoint >= window_powuppoint.s_maxLv)
                            {
                                compositePoint = window_powuppoint.s_maxLv;
                                m_sklPoint.color = new Color(255, 0, 0);
                            }
                            else if (compositePoint > window_powuppoint.getNowLv())
                            {
                                m_sklPoint.color = new Color(255, 255, 0);
                            }
                            else
                            {
                                m_sklPoint.color = new Color(255, 255, 255);
                            }
                        }
                        break;
                    default:
                        // Card composite: TeamInfo.GetExpCompoiste fills in the experience each
                        // stat gains from the materials. Its return value raises the level cap by
                        // 10 per unit.
                        if (mmc != null)
                        {
                            int addExp = 0;
                            int addSpd = 0;
                            int addSkl = 0;
                            int updateLv, updateValMax;
                            int overCompositeLv = TeamInfo.s_inst.GetExpCompoiste(mmc, ref addExp, ref addSpd, ref addSkl);

                            // The before labels show either the stored experience or the current
                            // stat, depending on m_DisplayExp.
                            m_lvBefore.text = string.Empty + (m_DisplayExp ? mmc.Exp : mmc.Level);
                            m_spdBefore.text = string.Empty + (m_DisplayExp ? mmc.SpedExp : mmc.Speed);
                            m_sklBefore.text = string.Empty + (m_DisplayExp ? mmc.SkilExp : mmc.Skil);

                            // The new level is looked up in the level table from the summed
                            // experience, not added to the old level.
                            int updateExp = mmc.Exp + addExp;
                            updateLv = ParamWatcher.mst_lvup_persona_array.GetLvInExp(updateExp, 1);
                            // Example: m_lvMax 50 and overCompositeLv 2 give a cap of 70, so a
                            // looked-up level of 75 is clamped to 70 and coloured red.
                            updateValMax = mmc.m_pi.m_lvMax + (overCompositeLv * 10);
                            if (updateLv >= updateValMax)
                            {
                                updateLv = updateValMax;
                                m_lvAfterbase.color = new Color(255, 0, 0);
                            }else if(updateExp > mmc.Exp){
                            	m_lvAfterbase.color = new Color(255, 255, 0);
                            }else{
                                m_lvAfterbase.color = new Color(255, 255, 255);
                            }
                            // When levels are displayed, the clamped level is shown; the
                            // experience figure is never clamped.
                            m_lvAfterbase.text = string.Empty + (m_DisplayExp ? updateExp : updateLv);

                            // Speed repeats the same steps with its own table and m_pi.m_spdMax as
                            // the cap, without the overCompositeLv bonus.
                            updateExp = mmc.SpedExp + addSpd;
                            updateLv = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(updateExp, 1);
                            if (updateLv >= mmc.m_pi.m_spdMax)
                            {
                                updateLv = mmc.m_pi.m_spdMax;
                                m_spdAfterbase.color = new Color(255, 0, 0);
                            }else if(updateExp > mmc.SpedExp){
                            	m_spdAfterbase.color = new Color(255, 255, 0);
                            }else{
                                m_spdAfterbase.color = new Color(255, 255, 255);
                            }
                            m_spdAfterbase.text = string.Empty + (m_DisplayExp ? updateExp : updateLv);

                            // Skill repeats the steps with the skill table and the global
                            // SkillLvMax cap; the colour is set before the clamp here, which gives
                            // the same result.
                            updateExp = mmc.SkilExp + addSkl;
                            updateLv = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp(updateExp, 1);
                            if (updateLv >= PersonalityInfo.SkillLvMax)
                            {
                                m_sklAfterbase.color = new Color(255, 0, 0);
                                updateLv = PersonalityInfo.SkillLvMax;
                            }else if(updateExp > mmc.SkilExp){
                            	m_sklAfterbase.color = new Color(255, 255, 0);
                            }else{
                                m_sklAfterbase.color = new Color(255, 255, 255);
                            }
                            m_sklAfterbase.text = string.Empty + (m_DisplayExp ? updateExp : updateLv);
                        }

                        break;
                }
                break;
        }
    }
}
