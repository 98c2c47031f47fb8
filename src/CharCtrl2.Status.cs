/*
 * Manages one battle character's status effects across several independent slots. These are a main
 * status slot (one status with a strength, keep time and keep wave), an anti-damage slot (reflect,
 * absorb, counter), a special-magic ban flag, a vital slot (poison or regene), reraise charges,
 * and anti-status resistance lists. SetStatus is the entry point: it first rejects statuses found
 * in either resistance list, then routes each status kind to its slot's setter. Dispel and debuff
 * removal clear groups of slots, and each Reset method clears its slot only when the slot's keep
 * wave is zero unless forced. Coefficient getters expose slot values as multipliers or fractions,
 * and CheckStatusScope tests a character against a list of targeting scopes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class CharCtrl2 : MonoBehaviour
{
    /// <summary>
    /// Applies one status and returns true when it took effect. percent is in hundredths and
    /// becomes a fraction (50 becomes 0.5). Where a branch uses a default, a keepTime or interval
    /// of zero or less is replaced by the BattleCtrlParam2 defaults.
    /// </summary>
    public bool SetStatus(CharaInfo.Status status, float percent, float keepTime, float interval, int keepWave, string magicId = "")
    {
        float value = percent / 100f;

        //ステータス耐性の確認
        if(CheckStatusAntiStatus( m_antiStatus, status))
        {
            return false;
        }
        if(CheckStatusAntiStatus( m_tokuseiAntiStatus, status))
        {
            return false;
        }

        // Death, Trance and DrainAtk change no slot here; Death only sets m_diedByStatus and
        // reports success.
        if(status == CharaInfo.Status.Death)
        {
            m_diedByStatus = true;
            return true;
        }
        else if(status == CharaInfo.Status.Trance)
        {
            return true;
        }
        else if(status == CharaInfo.Status.DrainAtk)
        {
            return true;
        }
        else if(status == CharaInfo.Status.Awake)
        {
            // Awake only clears an active Sleep by forcing ResetStatus, ignoring keep wave. It
            // always returns false, so callers cannot tell whether anything was woken.
            if(m_status == CharaInfo.Status.Sleep)
            {
                ResetStatus(true);
            }
            return false;
        }
        else if(status == CharaInfo.Status.Sleep || status == CharaInfo.Status.Stop)
        {
            // Hides the full active-time effect; AwakeFromSleep shows it again on waking. Sleep
            // and Stop then continue to the general main-slot branch at the end.
            m_ui.m_at.ShowEffect(false);
        }

        if(status == CharaInfo.Status.AntiStatus || status == CharaInfo.Status.AntiDebuff)
        {
            // The current remaining time is captured before the dispel or debuff removal below
            // clears the slot, so a same-kind refresh keeps its old time.
            float time = m_antiStatus.m_antiKeepTime;
            if(status == CharaInfo.Status.AntiStatus && m_antiStatus.m_antiStatus == CharCtrl2.AntiStatus.Status ||
               status == CharaInfo.Status.AntiDebuff && m_antiStatus.m_antiStatus == CharCtrl2.AntiStatus.Debuff)
            {
                // A resistance granted by a skill is never replaced. A special one is replaced
                // only by a strictly higher value: an existing 0.5 against a new 50 percent (0.5)
                // is refused.
                if( m_antiStatus.m_antiFromType == CharCtrl2.FromType.Skill)
                {
                    return false;
                }
                else if( m_antiStatus.m_antiPercent >= value)
                {
                    return false;
                }
            }
            else
            {
                // A different or absent resistance kind starts a fresh keep time.
                time = keepTime > 0 ? keepTime : BattleCtrlParam2.GetStatusKeepTime();
            }
            //状態異常を付ける場合は強解除を掛ける
            if(status == CharaInfo.Status.AntiStatus)
            {
                // The removal must run before SetAntiStatus. Both removal methods also reset
                // m_antiStatus, so setting it first would immediately wipe the new resistance.
                RemoveStatusByDispel();
            }
            //デバフ耐性つける場合はデバフ解除を掛ける
            else if(status == CharaInfo.Status.AntiDebuff)
            {
                RemoveStatusByDebuff();
            }
            
            // Resistance set through this path is always marked Special with keep wave 0, so later
            // comparisons treat it as replaceable.
            SetAntiStatus( m_antiStatus, status, value, time, CharCtrl2.FromType.Special );
            return (m_antiStatus.m_antiStatus != CharCtrl2.AntiStatus.None);
        }
        else if(status == CharaInfo.Status.HpSet)
        {
            // HpSet moves HP to a fixed fraction of max, only in one direction. With max 1000 and
            // HP 300, percent 50 gives target 500, damage -200, and a 200 heal. With percent -30
            // the target is 0.7; at HP 900 that is 700, so 200 damage is dealt.
            bool ret = false;
            if(value > 0)
            {
                //今のHP割合よりもセットするHP割合のほうが大きい時だけHP回復する
                if( GetHPf() < value)
                {
                    // The target HP is truncated toward zero, so a 1001 max at 0.5 targets 500.
                    int hp = (int)(m_hpmax * value);
                    int damage = m_hp - hp;
                    if(damage <= 0)
                    {
                        SkillRecovery(Mathf.Abs(damage),false);
                        ret = true;
                    }
                }
            }
            else if(value <= 0)
            {
                // A negative percent is read as the fraction removed from full: -30 keeps 70
                // percent. A value of exactly 0 becomes a target of 1.0, which no current HP
                // fraction exceeds, so nothing happens.
                float valuef = 1f - Mathf.Abs(value);
                //今のHPの割合よりもセットするHP割合のほうが少ない時だけダメージを受ける
                if(GetHPf() > valuef)
                {
                    int hp = (int)(m_hpmax * valuef);
                    int damage = m_hp - hp;
                    if(damage >= 0)
                    {
                        // Damage from HpSet wakes a sleeping character before the damage is
                        // applied.
                        AwakeFromSleep();
                        SkillDamage(damage);
                        ret = true;
                    }
                }
            }
            return ret;
        }
        else if(status == CharaInfo.Status.NowHpSet)
        {
            // NowHpSet scales by current HP, not max. With HP 800, percent 25 floors 200 as
            // damage, while -25 ceils 200 as healing. Because of Mathf.Abs, both non-negative
            // checks always pass and the result is true.
            bool ret = false;
            if(value > 0)
            {
                float hpFloat = Mathf.Abs(m_hp * value);
                int damage = Mathf.FloorToInt(hpFloat);
                if(damage >= 0)
                {
                    AwakeFromSleep();
                    SkillDamage(damage);
                    ret = true;
                }
            }
            else
            {
                float hpFloat = Mathf.Abs(m_hp * value);
                int hp = Mathf.CeilToInt(hpFloat);
                if(hp >= 0)
                {
                    SkillRecovery(hp,false);
                    ret = true;
                }
            }
            return ret;
        }
        else if(status == CharaInfo.Status.Revival)
        {
            Battle.Log(1,"************************* Revival:"+value);
            // Revival restores the fraction of max HP, truncated: 1000 max at 0.3 revives with
            // 300, then brings the UI back in.
            int hp = (int)(m_hpmax * value);
            Revive(hp);
            m_ui.In();
            return true;
        }
        else if(status == CharaInfo.Status.Reraise)
        {
            // Monolith characters never receive reraise.
            if(IsMonolith())
            {
                return false;
            }

            // A skill-granted reraise is never replaced. A special one is kept only when its
            // percent is strictly greater, so an equal value overwrites it, unlike the anti-damage
            // and resistance branches, which refuse equal values.
            if(m_reraiseStatus != 0)
            {
                if(m_reraiseFromSkill)
                {
                    return false;
                }
                else if(m_reraisePercent > value)
                {
                    return false;
                }
            }
            // Always sets a single charge and a fresh keep time; any remaining time of the
            // previous reraise is not carried over.
            SetReraiseStatus(1,value, keepTime > 0 ? keepTime : BattleCtrlParam2.GetStatusKeepTime() , false, keepWave);

            return true;
        }
        else if(status == CharaInfo.Status.Reflect  || status == CharaInfo.Status.AbsorbHp  || 
                status == CharaInfo.Status.AbsorbSp || status == CharaInfo.Status.DownReflect||
                status == CharaInfo.Status.Counter)
        {
            // The anti-damage slot holds only one of the five kinds. A different kind overwrites
            // the current one whatever its source and starts a fresh time. The same kind keeps the
            // remaining time when upgraded.
            float time = m_antiDamageKeepTime;
            if(status == CharaInfo.Status.Reflect  && m_antiDamageStatus == CharCtrl2.AntiDamageStatus.Reflect ||
               status == CharaInfo.Status.AbsorbHp && m_antiDamageStatus == CharCtrl2.AntiDamageStatus.AbsorbHp||
               status == CharaInfo.Status.AbsorbSp && m_antiDamageStatus == CharCtrl2.AntiDamageStatus.AbsorbSp||
               status == CharaInfo.Status.DownReflect && m_antiDamageStatus == CharCtrl2.AntiDamageStatus.DownReflect||
               status == CharaInfo.Status.Counter  && m_antiDamageStatus == CharCtrl2.AntiDamageStatus.Counter)
            {
                //技で付けた状態異常は効果をなくさない
                if(m_antiDamageFromSkill)
                {
                    // Refuses when the existing same-kind effect came from a skill.
                    return false;
                }
                else if(m_antiDamagePercent >= value)
                {
                    // Refuses unless the new value is strictly higher, for example existing 0.4
                    // against new 40 percent.
                    return false;
                }
            }
            else
            {
                time = keepTime > 0 ? keepTime : BattleCtrlParam2.GetStatusKeepTime();
            }
            // Passing fromSkill false marks this effect as replaceable by a later, stronger
            // application.
            SetAntiDamageStatus(status, value, time, false, 0);

            return (m_antiDamageStatus != CharCtrl2.AntiDamageStatus.None);
        }
        else if(status == CharaInfo.Status.SpecialMagicForbidden)
        {
            // The special-magic ban has no strength value. Reapplying it while active keeps the
            // remaining time, and is refused only when the existing ban came from a skill.
            float time = m_specialMagicForbiddenKeepTime;
            if(m_specialMagicForbidden)
            {
                //技で付けた状態異常は効果をなくさない
                if(m_specialMagicForbiddenFromSkill)
                {
                    return false;
                }
            }
            else
            {
                time = keepTime > 0 ? keepTime : BattleCtrlParam2.GetStatusKeepTime();
            }
            SetNoSpStatus( true, time, false, 0 );
            // Reports whether the ban is now set, which is true after the SetNoSpStatus call
            // above.
            return m_specialMagicForbidden;
        }
        else if(status == CharaInfo.Status.Dispel)
        {
            // Dispel as a status clears all slots; see RemoveStatusByDispel for what survives a
            // keep wave.
            RemoveStatusByDispel();
            return true;
        }
        else if(status == CharaInfo.Status.Stun)
        {
            //スタック分加算
            _add_at(-value * m_activeTimeFull);
            m_stunTime = 0.5f;
            ResetStatus();
            return true;
        }
        else if(status == CharaInfo.Status.Poison || status == CharaInfo.Status.Regene)
        {
            // Poison and Regene pass the raw percent, not the fraction, as the per-tick amount,
            // and always use keep wave 0.
            SetVitalStatus(status, percent, keepTime > 0 ? keepTime : BattleCtrlParam2.GetStatusKeepTime(), interval > 0 ? interval : BattleCtrlParam2.GetStatusInterval(), 0);
            return (m_vitalStatus != CharCtrl2.VitalStatus.None);
        }
        else
        {
            // General main slot: a repeat of the same status only strengthens it with a strictly
            // higher value, otherwise it is refused. Any different status overwrites the current
            // one. ResetStatus also lands here with None, which clears the slot and returns false.
            if( m_status == status )
            {
                if(m_statusPercent < value)
                {
                    m_statusPercent = value;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                m_status = status;
                m_statusPercent = value;
            }
            // The keep time is restarted on every accepted application, including upgrades of the
            // same status.
            m_statusKeepTime = keepTime > 0 ? keepTime : BattleCtrlParam2.GetStatusKeepTime();
            m_statusKeepWave = keepWave;

            SetStatusIcon();
            // Returns false only when the slot was just set to None.
            return (m_status != CharaInfo.Status.None);
        }
    }

    //行動時、被ダメージ時に目覚める
    public void AwakeFromSleep()
    {
        if(status == CharaInfo.Status.Sleep)
        {
            SetStatus(CharaInfo.Status.Awake,0,0,0,0);
            // Restores the effect hidden when Sleep or Stop was applied, but only if the gauge is
            // already full.
            if(IsActiveTimeFull())
            {
                m_ui.m_at.ShowEffect(true);
            }
        }
    }

    /// <summary>
    /// ステータスを強値状態にする
    /// </summary>
    public void RemoveStatusByDispel()
    {
        //SP待機中です演出を解除
        ResetEnemySpWaiting();

        //Reflect,AbsorbHp,AbsorbSp,DownReflect,None
        SetAntiDamageStatus(CharaInfo.Status.None,0f,          0, false, 0);
        SetNoSpStatus(false);
        SetVitalStatus(CharaInfo.Status.None);
        SetReraiseStatus(0);
        SetAntiStatus(m_antiStatus, CharaInfo.Status.None );
        ResetStatus(false);
    }

    /// <summary>
    /// ステータスをデバフ状態にする
    /// </summary>
    public void RemoveStatusByDebuff()
    {
        //SP待機中です演出を解除
        ResetEnemySpWaiting();
        
        SetNoSpStatus(false);
        if(m_vitalStatus == CharCtrl2.VitalStatus.Poison)
        {
            SetVitalStatus(CharaInfo.Status.None);
        }
        SetAntiStatus(m_antiStatus, CharaInfo.Status.None );
        if(m_status == CharaInfo.Status.OffenseDown  || m_status == CharaInfo.Status.DefenseDown ||
           m_status == CharaInfo.Status.AgiDown    || m_status == CharaInfo.Status.Stop ||
           m_status == CharaInfo.Status.Sleep)
        {
            ResetStatus(false);
        }
    }

    /// <summary>
    /// Refreshes the main-status icon; a missing UI is skipped.
    /// </summary>
    public void SetStatusIcon()
    {
        if(m_ui != null)
        {
            m_ui.SetStatusIcon(m_status);
        }
    }

    /// <summary>
    /// Statuses bound to a wave count (m_statusKeepWave not 0) survive a normal reset and go only
    /// when forced.
    /// </summary>
    public void ResetStatus(bool forceReset=false)
    {
        
        if( m_statusKeepWave == 0 || forceReset)
        {
            SetStatus(CharaInfo.Status.None,0,0, 0, 0);
        }
    }

    /// <summary>
    /// OffenseUp at 0.3 gives 1.3 and OffenseDown at 0.3 gives 0.7. The result is clamped at 0, so
    /// a down above 100 percent gives 0.
    /// </summary>
    public float GetOffenseStatusCoef()
    {
        float value = 1;
        if( m_status == CharaInfo.Status.OffenseUp){
            value = 1 + m_statusPercent;
        }
        else if( m_status == CharaInfo.Status.OffenseDown){
            value = 1 - m_statusPercent;
        }
        
        if(value < 0){
            value = 0;
        }
        return value;
    }

    /// <summary>
    /// Same pattern as the offense coefficient, but with no lower clamp, so DefenseDown above 1.0
    /// yields a negative value.
    /// </summary>
    public float GetDefenseStatusCoef()
    {
        float value = 1;
        if( m_status == CharaInfo.Status.DefenseUp){
            value = 1 + m_statusPercent;
        }
        else if( m_status == CharaInfo.Status.DefenseDown){
            value = 1 - m_statusPercent;
        }

        return value;
    }

    /// <summary>
    /// AgiUp and AgiDown, clamped at 0 like the offense coefficient.
    /// </summary>
    public float GetAgiStatusCoef()
    {
        float value = 1;
        if( m_status == CharaInfo.Status.AgiUp){
            value = 1 + m_statusPercent;
        }
        else if( m_status == CharaInfo.Status.AgiDown){
            value = 1 - m_statusPercent;
        }
        
        if(value < 0){
            value = 0;
        }
        return value;
    }

    //デ行動不能のステータスタイプ
    public float GetStopStatusCoef()
    {
        // Returns 1 while stopped and 0 otherwise, usable as a flag.
        float value = 0;
        if( m_status == CharaInfo.Status.Stop){
            value = 1;
        }
        return value;
    }

    //デ行動不能のステータスタイプ
    public float GetSleepStatusCoef()
    {
        float value = 0;
        if( m_status == CharaInfo.Status.Sleep){
            value = 1;
        }
        return value;
    }

    /// <summary>
    /// Each known kind overwrites all five anti-damage fields. A negative keepTime leaves the
    /// current time in place. Any other status, including None, clears the slot and ends skills
    /// applied for all five types. The icon receives the status exactly as passed.
    /// </summary>
    public void SetAntiDamageStatus(CharaInfo.Status status, float percent =0, float keepTime =0, bool fromSkill=false, int keepWave =0)
    {
        if(status == CharaInfo.Status.Reflect)
        {
            m_antiDamageStatus = CharCtrl2.AntiDamageStatus.Reflect;
            m_antiDamagePercent = percent;
            if(keepTime >= 0)
                m_antiDamageKeepTime = keepTime;
            m_antiDamageFromSkill = fromSkill;
            m_antiDamageKeepWave = keepWave;
        }
        else if(status == CharaInfo.Status.AbsorbHp)
        {
            m_antiDamageStatus = CharCtrl2.AntiDamageStatus.AbsorbHp;
            m_antiDamagePercent = percent;
            if(keepTime >= 0)
                m_antiDamageKeepTime = keepTime;
            m_antiDamageFromSkill = fromSkill;
            m_antiDamageKeepWave = keepWave;
        }
        else if(status == CharaInfo.Status.AbsorbSp)
        {
            m_antiDamageStatus = CharCtrl2.AntiDamageStatus.AbsorbSp;
            m_antiDamagePercent = percent;
            if(keepTime >= 0)
                m_antiDamageKeepTime = keepTime;
            m_antiDamageFromSkill = fromSkill;
            m_antiDamageKeepWave = keepWave;
        }
        else if(status == CharaInfo.Status.DownReflect)
        {
            m_antiDamageStatus = CharCtrl2.AntiDamageStatus.DownReflect;
            m_antiDamagePercent = percent;
            if(keepTime >= 0)
                m_antiDamageKeepTime = keepTime;
            m_antiDamageFromSkill = fromSkill;
            m_antiDamageKeepWave = keepWave;
        }
        else if(status == CharaInfo.Status.Counter)
        {
            m_antiDamageStatus = CharCtrl2.AntiDamageStatus.Counter;
            m_antiDamagePercent = percent;
            if(keepTime >= 0)
                m_antiDamageKeepTime = keepTime;
            m_antiDamageFromSkill = fromSkill;
            m_antiDamageKeepWave = keepWave;
        }
        else
        {
            m_antiDamageStatus = CharCtrl2.AntiDamageStatus.None;
            m_antiDamagePercent = 0;
            m_antiDamageKeepTime = 0;
            m_antiDamageFromSkill = false;
            m_antiDamageKeepWave = 0;

            //削除時に状態異常を強解除で発動しているスキルを終了
            RemoveAppliedSkillForSpecial(ParamType.Type.Reflect);
            RemoveAppliedSkillForSpecial(ParamType.Type.AbsorbHp);
            RemoveAppliedSkillForSpecial(ParamType.Type.AbsorbSp);
            RemoveAppliedSkillForSpecial(ParamType.Type.DownReflect);
            RemoveAppliedSkillForSpecial(ParamType.Type.Counter);
        }

        if(m_ui != null)
        {
            m_ui.SetAntiDamageStatusIcon( status, m_playerSide );
        }
    }

    /// <summary>
    /// Anti-damage effects with a nonzero keep wave survive a normal reset.
    /// </summary>
    public void ResetAntiDamageStatus(bool forceReset=false)
    {
        
        if( m_antiDamageKeepWave == 0 || forceReset)
        {
            SetAntiDamageStatus(CharaInfo.Status.None);
        }
    }

    /// <summary>
    /// Each of these getters returns the shared percent only while its own kind occupies the
    /// anti-damage slot, and 0 otherwise.
    /// </summary>
    private float GetReflectStatusCoef()
    {
        float value = 0;
        if(m_antiDamageStatus == CharCtrl2.AntiDamageStatus.Reflect)
        {
            value = m_antiDamagePercent;
        }
        return value;
    }

    private float GetAbosrbHpStatusCoef()
    {
        float value = 0;
        if(m_antiDamageStatus == CharCtrl2.AntiDamageStatus.AbsorbHp)
        {
            value = m_antiDamagePercent;
        }
        return value;
    }

    private float GetAbosrbSpStatusCoef()
    {
        float value = 0;
        if(m_antiDamageStatus == CharCtrl2.AntiDamageStatus.AbsorbSp)
        {
            value = m_antiDamagePercent;
        }
        return value;
    }

    private float GetDownReflectStatusCoef()
    {
        float value = 0;
        if(m_antiDamageStatus == CharCtrl2.AntiDamageStatus.DownReflect)
        {
            value = m_antiDamagePercent;
        }
        return value;
    }

    private float GetCounterStatusCoef()
    {
        float value = 0;
        if(m_antiDamageStatus == CharCtrl2.AntiDamageStatus.Counter)
        {
            value = m_antiDamagePercent;
        }
        return value;
    }

    /// <summary>
    /// A negative keepTime keeps the current ban time. Turning the ban off also ends skills applied
    /// for SpecialMagicForbidden.
    /// </summary>
    public void SetNoSpStatus(bool on, float keepTime =0, bool fromSkill =false, int keepWave =0)
    {
        m_specialMagicForbidden = on;
        if(keepTime >= 0)
            m_specialMagicForbiddenKeepTime = keepTime;
        m_specialMagicForbiddenFromSkill = fromSkill;
        m_specialMagicForbiddenKeepWave = keepWave;

        m_ui.SetNoSpIcon(on, m_playerSide);

        //SP待機中です演出を解除
        ResetEnemySpWaiting();
        
        Battle.Log(1, "["+m_uid+"]["+m_cid+"] SetNoSpStatus (" + on + ")");

        //削除時に状態異常を強解除で発動しているスキルを終了
        if(!on)
        {
            RemoveAppliedSkillForSpecial(ParamType.Type.SpecialMagicForbidden);
        }
    }

    /// <summary>
    /// A ban with a nonzero keep wave survives a normal reset.
    /// </summary>
    public void ResetNoSpStatus(bool forceReset=false)
    {
        if( m_specialMagicForbiddenKeepWave == 0 || forceReset)
        {
            SetNoSpStatus(false);
        }
    }

    public void PlayNoSpIconAnim()
    {
        // Plays the ban icon animation only while the ban is active and a UI exists.
        if(m_specialMagicForbidden && m_ui != null)
        {
            m_ui.PlayNpSpIconAnim();
        }
    }

    /// <summary>
    /// Regene scales its per-tick amount by the side's HP rate when that rate is positive, then
    /// truncates: 10 at 1.5 gives 15, and 10 at 1.25 gives 12. Poison is stored unscaled. None
    /// clears every field and marks no action pending (-1).
    /// </summary>
    private void SetVitalStatus(CharaInfo.Status status, float add=0, float keepTime=0, float interval=0, int keepWave=0 )
    {
        if(status == CharaInfo.Status.Regene)
        {
            m_vitalStatus = CharCtrl2.VitalStatus.Regene;
            m_vitalStatusKeepTime = keepTime;
            
            //hp増減時の変動処理を適用
            if(m_playerSide)
            {
                if(BattleInfo2.s_inst.hpRateP > 0)
                {
                    add = (int)(add * BattleInfo2.s_inst.hpRateP);
                }
            }
            else
            {
                if(BattleInfo2.s_inst.hpRateE > 0)
                {
                    add = (int)(add * BattleInfo2.s_inst.hpRateE);
                }
            }

            m_vitalStatusAdd = add;
            m_vitalStatusInterval = interval;
            m_vitalStatusKeepWave = keepWave;
        }
        else if(status == CharaInfo.Status.Poison)
        {
            m_vitalStatus = CharCtrl2.VitalStatus.Poison;
            m_vitalStatusKeepTime = keepTime;
            m_vitalStatusAdd = add;
            m_vitalStatusInterval = interval;
            m_vitalStatusKeepWave = keepWave;
        }
        else
        {
            m_vitalStatus = CharCtrl2.VitalStatus.None;
            m_vitalStatusAdd = 0;
            m_vitalStatusKeepTime = 0;
            m_vitalStatusInterval = 0;
            m_vitalStatusKeepWave = 0;
            m_vitalStatusActionNo = -1;
            RemoveAppliedSkillForSpecial(ParamType.Type.Regene);
            RemoveAppliedSkillForSpecial(ParamType.Type.Poison);
        }
        // The interval countdown restarts on every call, so reapplying a vital effect delays its
        // next tick.
        m_vitalStatusIntervalCount = m_vitalStatusInterval;
        
        if(m_ui != null)
        {
            m_ui.SetVitalStatusIcon( (int)m_vitalStatus, m_playerSide );
        }
    }

    public void ResetVitalStatus(bool forceReset=false)
    {
        
        if( m_vitalStatusKeepWave == 0 || forceReset)
        {
            SetVitalStatus(CharaInfo.Status.None);
        }
    }

    /// <summary>
    /// A tick is due only when an effect is active, no action is pending (action number below 0),
    /// and the countdown has reached zero or below.
    /// </summary>
    public bool CheckVitalStatusAction()
    {
        if(m_vitalStatus != CharCtrl2.VitalStatus.None )
        {
            if(m_vitalStatusActionNo < 0 && m_vitalStatusIntervalCount <= 0)
            {
                return true;
            }
        }
        return false;
    }

    public void ResetVitalStatusInterval()
    {
        // Restarts the countdown from the full interval, for example after a tick has run.
        if(m_vitalStatus != CharCtrl2.VitalStatus.None )
        {
            m_vitalStatusIntervalCount = m_vitalStatusInterval;
        }
    }

    public void SetVitalStatusActionNo(int no)
    {
        // A value of 0 or more marks a pending vital action; -1 means none.
        m_vitalStatusActionNo = no;
    }

    public void ResetVitalStatusActionNo()
    {
        SetVitalStatusActionNo(-1);
    }

    /// <summary>
    /// Regene and poison share one amount field, so each getter returns it only for its own kind.
    /// </summary>
    private float GetRegeneStatusAdd()
    {
        float value = 0;
        if(m_vitalStatus == CharCtrl2.VitalStatus.Regene)
        {
            value = m_vitalStatusAdd;
        }
        return value;
    }

    private float GetPoisonStatusAdd()
    {
        float value = 0;
        if(m_vitalStatus == CharCtrl2.VitalStatus.Poison)
        {
            value = m_vitalStatusAdd;
        }
        return value;
    }

    /// <summary>
    /// Unlike the other setters, keepTime is stored as given, with no guard against negative
    /// values. A count of 0 or less hides the icon and ends skills applied for Reraise.
    /// </summary>
    public void SetReraiseStatus(int count, float percent =0, float keepTime =0,  bool fromSkill =false, int keepWave =0)
    {
        m_reraiseStatus = count;
        m_reraisePercent= percent;
        m_reraiseKeepTime = keepTime;
        m_reraiseFromSkill = fromSkill;
        m_reraiseKeepWave = keepWave;
        if(m_ui != null)
        {
            m_ui.SetReraiseIcon(count > 0);
        }

        if(count <= 0)
        {
            RemoveAppliedSkillForSpecial(ParamType.Type.Reraise);
        }
    }

    /// <summary>
    /// Reraise with a nonzero keep wave survives a normal reset.
    /// </summary>
    public void ResetReraiseStatus(bool forceReset=false)
    {
        
        if( m_reraiseKeepWave == 0 || forceReset)
        {
            SetReraiseStatus(0);
        }
    }

    /// <summary>
    /// Revives at the stored fraction of max HP, truncated: 1000 max at 0.25 gives 250, and one
    /// charge is consumed. If truncation gives 0 HP, all charges are dropped without reviving. Once
    /// no charges remain, the slot is fully cleared.
    /// </summary>
    public bool TryReraise()
    {
        bool ret = false;
        if(m_reraiseStatus > 0)
        {
            int hp = (int)(m_hpmax * m_reraisePercent);
            if(hp > 0)
            {
                Revive(hp);
                if(m_ui != null)
                {
                    m_ui.In();
                }
                BattleCtrl2.s_inst.ShowEffect( BattleCtrl2.s_inst.m_specialChargeEffectName, this.gameObject, true );
                m_reraiseStatus--;
                ret = true;
            }
            else
            {
                m_reraiseStatus = 0;
            }

            if(m_reraiseStatus == 0)
            {
                SetReraiseStatus(0);
            }
        }
        return ret;
    }

    /// <summary>
    /// 状態異常耐性を設定
    /// </summary>
    /// <param name="param">設定先の耐性パラメータ</param>
    /// <param name="status">状態異常に応じて耐性を設定するかの種別</param>
    /// <param name="percent">確率</param>
    /// <param name="keepTime">持続時間</param>
    /// <param name="fromType">付与元の種別</param>
    /// <param name="keepWave">持続WAVE。強制解除を喰らうか</param>
    public void SetAntiStatus(CharCtrl2.AntiStatusParam param, CharaInfo.Status status, float percent =0, float keepTime =0, CharCtrl2.FromType fromType = CharCtrl2.FromType.None, int keepWave =0)
    {
        if(status == CharaInfo.Status.AntiStatus)
        {
            param.m_antiStatus = CharCtrl2.AntiStatus.Status;
            param.m_antiPercent = percent;
            if(keepTime >= 0)
                param.m_antiKeepTime = keepTime;
            param.m_antiFromType = fromType;
            param.m_antiKeepWave = keepWave;

            string[] scopes = GetAntiStatusType(fromType);
            RefreshAntiStatus( param, scopes );
        }
        else if(status == CharaInfo.Status.AntiDebuff)
        {
            param.m_antiStatus = CharCtrl2.AntiStatus.Debuff;
            param.m_antiPercent = percent;
            if(keepTime >= 0)
                param.m_antiKeepTime = keepTime;
            param.m_antiFromType = fromType;
            param.m_antiKeepWave = keepWave;

            string[] scopes = GetAntiDebuffType(fromType);
            RefreshAntiStatus( param, scopes );
        }
        else 
        {
            param.m_antiStatus = CharCtrl2.AntiStatus.None;
            param.m_antiPercent = 0;
            param.m_antiKeepTime = 0;
            param.m_antiFromType= CharCtrl2.FromType.None;
            param.m_antiKeepWave = 0;

            //リストクリア
            param.m_antiList.Clear();

            //削除時に状態異常を強解除で発動しているスキルを終了
            RemoveAppliedSkillForSpecial(ParamType.Type.AntiStatus);
            RemoveAppliedSkillForSpecial(ParamType.Type.AntiDebuff);
        }
        // The icon reflects only non-tokusei resistance. A clear uses the default source None, so
        // it refreshes the icon even when clearing the tokusei param.
        if(fromType != CharCtrl2.FromType.Tokusei && m_ui != null)
        {
            m_ui.SetAntiStatusIcon(status);
        }
    }

    /// <summary>
    /// Resistance with a nonzero keep wave survives a normal reset.
    /// </summary>
    public void ResetAntiStatus( CharCtrl2.AntiStatusParam param, bool forceReset=false)
    {
        
        if( param.m_antiKeepWave == 0 || forceReset)
        {
            SetAntiStatus( param, CharaInfo.Status.None);
        }
    }

    /// <summary>
    /// Builds the names blocked by status resistance. They are matched against
    /// CharaInfo.GetStatusTypeStr and ParamType.GetParamTypeStr output. Tokusei adds dispel,
    /// state-down and barrier names, and a repeated "defdown" is dropped by RefreshAntiStatus.
    /// </summary>
    public static string[] GetAntiStatusType(CharCtrl2.FromType fromType)
    {
        List<string> list = new List<string>
        {
            "atkup",
            "atkdown",
            "defup",
            "defdown",
            "spdup",
            "spddown",
            "stun",
            "nospecial",
            "reflect",
            "regene",
            "poison",
            "drainhp",
            "drainsp",
            "reraise",
            "stop",
            "sleep",
            "awake",
            "downreflect",
            "counter",
            "death",
            "hpset",
            "nowhpset",
            "atb_gauge"
        };

        //特性からステータス付与耐性時は"デバフ耐性"、バフ強化系も含むようにする
        if(fromType == CharCtrl2.FromType.Tokusei)
        {
            var additionalList = new List<string>
            {

                "dispel",
                "statedown_stun",
                "statedown_atkdown",
                "statedown_defdown",
                "statedown_spddown",
                "statedown_atkup",
                "statedown_defup",
                "statedown_spdup",
                "barrier_stun",
                "barrier_atkdown",
                "barrier_defdown",
                "barrier_spddown",
                "barrier_atkup",
                "barrier_defup",
                "barrier_spdup",
                "defdown"
            };

            list.AddRange(additionalList);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Builds the harmful subset blocked by debuff resistance. For a tokusei source it also blocks
    /// state-down of buffs and the up-type barrier names.
    /// </summary>
    public static string[] GetAntiDebuffType(CharCtrl2.FromType fromType)
    {
        List<string> list = new List<string>
        {
            "atkdown",
            "defdown",
            "spddown",
            "stun",
            "nospecial",
            "poison",
            "stop",
            "sleep",
            "death",
            "hpset",
            "nowhpset",
            "atb_gauge"
        };

        //特性からステータス付与耐性時は"デバフ耐性"、バフ強化系も含むようにする
        if(fromType == CharCtrl2.FromType.Tokusei)
        {
            var additionalList = new List<string>
            {
                "dispel",
                "statedown_stun",
                "statedown_atkup",
                "statedown_defup",
                "statedown_spdup",
                "statedown_atkdown",
                "statedown_defdown",
                "statedown_spddown",
                "barrier_atkup",
                "barrier_defup",
                "barrier_spdup",
                "defdown"
            };

            list.AddRange(additionalList);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Replaces the list with the given names, skipping duplicates; null scopes leave the list
    /// empty.
    /// </summary>
    private void RefreshAntiStatus(CharCtrl2.AntiStatusParam param, string[] scopes)
    {
        //リストクリア
        param.m_antiList.Clear();
        
        if(scopes != null)
        {
            foreach(var scope in scopes)
            {
                if(!param.m_antiList.Contains(scope))
                {
                    param.m_antiList.Add(scope);
                }
            }
        }
    }

    //ステータス確認
    public bool CheckStatusAntiStatus(CharCtrl2.AntiStatusParam param, CharaInfo.Status status)
    {
        // An inactive resistance or a None status is never blocked.
        if(param.m_antiStatus != CharCtrl2.AntiStatus.None && status != CharaInfo.Status.None)
        {
            string str = CharaInfo.GetStatusTypeStr( status );
            if(param.m_antiList.Contains(str) )
            {
                return true;
            }
        }
        return false;
    }

    //デバフ確認
    public bool CheckTypeAntiStatus(CharCtrl2.AntiStatusParam param, ParamType.Type type ,float value, float percent)
    {
        if(param.m_antiStatus != CharCtrl2.AntiStatus.None && type != ParamType.Type.Unknown)
        {
            string str = ParamType.GetParamTypeStr( type );
            if(param.m_antiList.Contains(str) )
            {
                //デバフの場合はもうひとつ確認
                if(param.m_antiStatus == CharCtrl2.AntiStatus.Debuff && str.CompareTo("atb_gauge") == 0)
                {
                    if(value >= 0 && percent >= 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        return false;
    }

    //ステータス耐性はステータスを付けた時に相殺される
    private float GetAntiStatusStatusCoef()
    {
        float value = 0;
        if(m_antiStatus.m_antiStatus == CharCtrl2.AntiStatus.Status)
        {
            value = 1;
        }
        return value;
    }

    //デバフ耐性はHPとスタック以外のデバフを受けなくする
    private float GetAntiDebuffStatusCoef()
    {
        float value = 0;
        if(m_antiStatus.m_antiStatus == CharCtrl2.AntiStatus.Debuff)
        {
            value = 1;
        }
        return value;
    }

    public CharCtrl2.StatusScopeCheckParam GetStatusScopeCheckParam()
    {
        // Snapshots the fields scope checks need. With no m_param, sex is left at the default and
        // the captain flag is false.
        CharCtrl2.StatusScopeCheckParam param = new CharCtrl2.StatusScopeCheckParam();
        param.m_charaId = m_cid;
        param.m_posId = posId;
        param.m_playerSide = m_playerSide;
        param.m_element = m_element;
        if(m_param != null)
        {
            param.m_sex = m_param.GetSex();
        }
        param.m_alias = GetAlias();
        param.m_scopeKey = GetScopeKey();
        param.m_charaType = GetCharaType();
        param.m_isDead = IsDead();
        param.m_isCaptain = m_param != null && m_param.isCaptain == 1;
        return param;
    }

    /// <summary>
    /// Instance form of the static check, built from this character's snapshot.
    /// </summary>
    public bool CheckStatusScope(CharaInfo.Status status, CharaInfo.StatusScope[] scopes, bool exePlayerSide, bool noDeadCheck=false, bool noScopesResult=true)
    {
        CharCtrl2.StatusScopeCheckParam param = GetStatusScopeCheckParam();
        return CheckStatusScope(param, status, scopes, exePlayerSide, noDeadCheck, noScopesResult);
    }

    /// <summary>
    /// Returns true when any scope matches, with scopes combined by OR: a male Magic character
    /// matches [Element_Magic, Sex_Female]. A null param passes, and an empty scope list returns
    /// noScopesResult. Dead characters fail unless noDeadCheck is set or the status is Revival.
    /// </summary>
    public static bool CheckStatusScope(CharCtrl2.StatusScopeCheckParam checkParam, CharaInfo.Status status, CharaInfo.StatusScope[] scopes, bool exePlayerSide, bool noDeadCheck=false, bool noScopesResult=true)
    {
        if(checkParam == null)
        {
            return true;
        }

        //指定がない場合はnoScopesResultを返す
        if(scopes == null || scopes.Length == 0)
        {
            return noScopesResult;
        }

        //死亡確認
        if(!noDeadCheck && status != CharaInfo.Status.Revival && checkParam.m_isDead)
        {
            return false;
        }

        foreach(var scope in scopes)
        {
            Battle.Log(1, "     "+scope.m_type+" "+scope.m_typeStr);
            switch(scope.m_type)
            {
            case CharaInfo.StatusScope.Type.CharaId:
                // In PVP, an id scope matches only characters on the executing side, and monoliths
                // never match by id.
                if(BattleInfo2.s_inst.isPVP && exePlayerSide != checkParam.m_playerSide)
                {
                    break;
                }
                if(checkParam.m_charaType == CharaInfo.Type.Monolith)
                {
                    break;
                }
                // An id scope accepts the character id, alias or scope key.
                if(checkParam.m_charaId == scope.m_typeStr)
                {
                    return true;
                }
                else if(checkParam.m_alias == scope.m_typeStr)
                {
                    return true;
                }
                else if(checkParam.m_scopeKey == scope.m_typeStr)
                {
                    return true;
                }
                break;

            //属性
            case CharaInfo.StatusScope.Type.Element_None:
                if(checkParam.m_element == PersonalityInfo.Element.None)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Element_Magic:
                if( checkParam.m_element == PersonalityInfo.Element.Magic)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Element_Military:
                if( checkParam.m_element == PersonalityInfo.Element.Military)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Element_Spirit:
                if( checkParam.m_element == PersonalityInfo.Element.Spirit)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Element_Light:
                if( checkParam.m_element == PersonalityInfo.Element.Light)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Element_Darkness:
                if( checkParam.m_element == PersonalityInfo.Element.Darkness)
                {
                    return true;
                }
                break;

            //性別
            case CharaInfo.StatusScope.Type.Sex_Male:
                if( checkParam.m_sex == CharaInfo.Sex.Male)
                {
                    return true;
                }
                break;
            case CharaInfo.StatusScope.Type.Sex_Female:
                if( checkParam.m_sex == CharaInfo.Sex.Female)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Sex_None:
                if( checkParam.m_sex == CharaInfo.Sex.None)
                {
                    return true;
                }
                break;
                
            //種族
            case CharaInfo.StatusScope.Type.Chara_Human:
                if( checkParam.m_charaType == CharaInfo.Type.Human)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Chara_VTank:
                if( checkParam.m_charaType == CharaInfo.Type.VTank)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Chara_UAV:
                if( checkParam.m_charaType == CharaInfo.Type.UAV)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Chara_Spirit:
                if( checkParam.m_charaType == CharaInfo.Type.Spirit)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Chara_NoMove:
                if( checkParam.m_charaType == CharaInfo.Type.NoMove)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Chara_Monolith:
                if( checkParam.m_charaType == CharaInfo.Type.Monolith)
                {
                    return true;
                }
                break;

            case CharaInfo.StatusScope.Type.Chara_Captain:
                if(checkParam.m_isCaptain)
                {
                    return true;
                }
                break;
            }
        }
        // No scope matched.
        return false;
    }
}
