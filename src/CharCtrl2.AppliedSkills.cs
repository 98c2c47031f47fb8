/*
 * Applies skill and trait effects to a battle character. _ApplySkillParam turns one skill
 * parameter and a skill level into a change of stats, HP, ATB gauge or status. It returns a signed
 * value that picks the up or down sound. Applied skills are held in m_appliedSkills, and in Multi
 * deck battles also in m_appliedSkillsForSpecial. The Reset methods drop entries whose m_keep is
 * 0, and the Reapply methods replay the rest silently with paramOnly true. Traits are queued by
 * ApplyTokusei, with LevelUp entries grouped at the front, and are then pushed into parameters by
 * ApplyAppliedTokusei or its Priority variant after ResetTokuseiParam restores neutral values.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;

// キャラクタークラス.
public partial class CharCtrl2 : MonoBehaviour
{
  // スキルによるパラメータ変更.
  int _ApplySkillParam(SkillInfo.AddParam param, int skillLv, int keepWave, bool paramOnly = false, bool force = false)
  {
    // A missing parameter has no effect: nothing changes, no sound is queued and 0 is returned.
    if (param == null)
    {
      return 0;
    }
    // Revival is exempt so that it can reach a dead character; force lets a replay bypass the
    // death check for every other type.
    if (param.m_type != ParamType.Type.Revival && IsDead() == true && force == false)
    {
      return 0; // 死亡時は適用しない.
    }

    // The sign of val is returned to the caller and also chooses the sound at the end: only a
    // positive val plays the up sound, so 0 or a negative value plays the down sound whenever se
    // is set.
    int val = 0;
    float growRate = param.m_growRate;  // 成長率設定.
    bool se = false;
    switch (param.m_type)
    {
      case ParamType.Type.Offense:
        // 攻撃力変動.
        val = (int)SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, m_baseOffense, param.m_value, param.m_percent);
        // The change is added to the current offense, not to the base, and the result is floored
        // at 0; for example m_offense 50 with val -80 ends at 0. The base value only feeds the
        // power calculation.
        m_offense += val;
        if (m_offense < 0)
        {
          m_offense = 0;
        }
        se = true;
        Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  offense:" + m_offense + " add:" + val
          + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_baseOffense + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        break;
      case ParamType.Type.Defense:
        // 防御力変動.
        val = (int)SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, m_baseDefense, param.m_value, param.m_percent);
        m_defense += val;
        if (m_defense < 0)
        {
          m_defense = 0;
        }
        se = true;
        Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  defense:" + m_defense + " add:" + val
          + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_baseDefense + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        break;
      case ParamType.Type.Agi:
        // 敏捷変動.
        val = (int)SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, m_baseAgi, param.m_value, param.m_percent);
        m_agi += val;
        if (m_agi < 0)
        {
          m_agi = 0;
        }
        se = true;
        Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  agi:" + m_agi + " add:" + val
          + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_baseAgi + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        break;
      case ParamType.Type.ATBGauge:
        // ATBゲージ変動.
        val = (int)SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, m_activeTimeFull, param.m_value, param.m_percent);
        // The power is computed against m_activeTimeFull, so a percent value here is a share of
        // the full gauge rather than of the current gauge.
        _add_at(val);
        se = true;
        Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  atb:" + m_activeTime + " add:" + val
          + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_activeTimeFull + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        break;
      case ParamType.Type.Damage:
        // ダメージ.
        val = (int)SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, m_hpmax, param.m_value, param.m_percent);
        // Damage leaves se false and queues its own sound, so the sound block below is skipped;
        // val is cleared afterwards so the caller receives 0.
        SkillDamage(val);
        BattleCtrl2.s_inst.AddSkillSe("bt_skill_damage");
        Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  damage:" + val
          + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_hpmax + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        val = 0;

        // ダメージエフェクト.
        BattleCtrl2.s_inst.ShowEffect("skl_hpdown_01", gameObject);
        break;
      case ParamType.Type.Recover:
        // 回復.
        val = (int)SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, m_hpmax, param.m_value, param.m_percent);
        // The second argument is true only when m_value is nonzero.
        SkillRecovery(val, param.m_value == 0 ? false : true);
        BattleCtrl2.s_inst.AddSkillSe("bt_skill_hpup");
        Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  recover:" + val
          + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_hpmax + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        break;
      case ParamType.Type.Revival:
        // 蘇生.
        int revivalPower = (int)SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, m_hpmax, param.m_value, param.m_percent);
        // Revival neither sets se nor changes val, so it returns 0 and only the sounds queued
        // elsewhere play.
        Revive(revivalPower);
        Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  revival:" + revivalPower
          + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_hpmax + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        break;
      case ParamType.Type.SpecialMagicForbidden:
        // 魔法禁止.
        SetNoSpStatus(true, 0.0f, true, keepWave);
        se = true;
        val = -1; // 矢印演出は下に向ける.
        break;
      case ParamType.Type.Reflect:
        // 魔反.
        {
          // The base of 100 makes the result a percentage, which is divided by 100 into a ratio; a
          // computed 30 becomes 0.3 for the status, while val carries the truncated 30.
          float reflectPower = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 100f, param.m_value, param.m_percent);
          val = (int)reflectPower;
          SetAntiDamageStatus(CharaInfo.Status.Reflect, reflectPower / 100f, 0f, true, keepWave);
          se = true;
        }
        break;
      case ParamType.Type.AbsorbHp:
        // HP吸収.
        {
          float absorbPower = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 100f, param.m_value, param.m_percent);
          val = (int)absorbPower;
          SetAntiDamageStatus(CharaInfo.Status.AbsorbHp, absorbPower / 100f, 0f, true, keepWave);
          se = true;
        }
        break;
      case ParamType.Type.AbsorbSp:
        // SP吸収.
        {
          float absorbPower = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 100f, param.m_value, param.m_percent);
          val = (int)absorbPower;
          SetAntiDamageStatus(CharaInfo.Status.AbsorbSp, absorbPower / 100f, 0f, true, keepWave);
          se = true;
        }
        break;
      case ParamType.Type.Dispel:
        // ディスペル.
        RemoveSkillByDispel();
        se = true;
        val = 1;
        break;
      case ParamType.Type.Regene:
        // リジェネ
        {
          float power = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, m_hpmax, param.m_value, param.m_percent);
          val = (int)power;
          se = true;
          // A per-parameter interval wins only when it is positive; otherwise the shared status
          // interval from BattleCtrlParam2 is used.
          SetVitalStatus(CharaInfo.Status.Regene, power, -1f,
            param.m_interval > 0f ? param.m_interval : BattleCtrlParam2.GetStatusInterval(), keepWave);
          Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  regene:" + val
            + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_hpmax + " value:" + param.m_value + " percent:" + param.m_percent + " interval:" + param.m_interval + ")");
        }
        break;
      case ParamType.Type.Poison:
        // 毒
        {
          float power = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, m_hpmax, param.m_value, param.m_percent);
          // The power passed to the status stays positive, while val is negated only so that the
          // down sound plays and the caller sees a debuff.
          val = -(int)power;
          se = true;
          SetVitalStatus(CharaInfo.Status.Poison, power, -1f,
            param.m_interval > 0f ? param.m_interval : BattleCtrlParam2.GetStatusInterval(), keepWave);
          Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  poison:" + val
            + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_hpmax + " value:" + param.m_value + " percent:" + param.m_percent + " interval:" + param.m_interval + ")");
        }
        break;
      case ParamType.Type.ElementUp:
        // 属性アップ.
        {
          float power = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 1f, param.m_value, param.m_percent);
          // The factor overwrites any earlier element-up value rather than stacking with it.
          m_elementUp = power;
          val = 1;
          se = true;
          Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  elementUp:" + m_elementUp
            + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_hpmax + " value:" + param.m_value + " percent:" + param.m_percent + " interval:" + param.m_interval + ")");
        }
        break;
      case ParamType.Type.ElementDown:
        // 属性ダウン.
        {
          float power = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 1f, param.m_value, param.m_percent);
          m_elementDown = power;
          val = -1;
          se = true;
          Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  elementDown:" + m_elementDown
            + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_hpmax + " value:" + param.m_value + " percent:" + param.m_percent + " interval:" + param.m_interval + ")");
        }
        break;
      case ParamType.Type.Reraise:
        // 不死鳥.
        if (IsMonolith() == false)
        {
          float power = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 1f, param.m_value, param.m_percent);
          val = 1;
          se = true;
          SetReraiseStatus(1, power, -1f, true, keepWave);
          Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  reraise:" + power
            + " (lv:" + skillLv + " grow:" + growRate + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        }
        break;
      case ParamType.Type.Stop:
        // 停止.
        {
          float power = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 1f, param.m_value, param.m_percent);
          // The computed power is passed as the third argument of SetStatus, with a fixed 100 as
          // the second.
          SetStatus(CharaInfo.Status.Stop, 100f, power, 0f, keepWave);
          val = -1;
          se = true;
          Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  stop:"
            + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_baseAgi + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        }
        break;
      case ParamType.Type.Sleep:
        // 睡眠.
        {
          float power = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 1f, param.m_value, param.m_percent);
          SetStatus(CharaInfo.Status.Sleep, 100f, power, 0f, keepWave);
          val = -1;
          se = true;
          Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  sleep:" + power
            + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_baseAgi + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        }
        break;
      case ParamType.Type.Awake:
        // 覚醒.
        if (m_status == CharaInfo.Status.Sleep)
        {
          SetStatus(CharaInfo.Status.Awake, 100f, 0f, 0f, keepWave);
          val = 1;
          se = true;
          Battle.Log(Battle.LogFlag.Skill, "[" + gameObject.name + "] ApplySkill  awake:"
            + " (lv:" + skillLv + " grow:" + growRate + " base:" + m_baseAgi + " value:" + param.m_value + " percent:" + param.m_percent + ")");
        }
        break;

      // ステータス変化系.
      case ParamType.Type.DownReflect:
        // 魔防ダウン反射.
        {
          float reflectPower = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 100f, param.m_value, param.m_percent);
          val = (int)reflectPower;
          SetAntiDamageStatus(CharaInfo.Status.DownReflect, reflectPower / 100f, 0f, true, keepWave);
          se = true;
        }
        break;
      case ParamType.Type.Counter:
        // 反撃.
        {
          float reflectPower = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 100f, param.m_value, param.m_percent);
          val = (int)reflectPower;
          SetAntiDamageStatus(CharaInfo.Status.Counter, reflectPower / 100f, 0f, true, keepWave);
          se = true;
        }
        break;
      case ParamType.Type.AntiStatus:
        // 状態異常無効.
        {
          float antiPower = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 1f, param.m_value, param.m_percent);
          val = (int)antiPower;
          // Existing abnormal statuses are cleared before the immunity is set, so the character
          // starts the immunity clean.
          RemoveStatusByDispel();
          SetAntiStatus(m_antiStatus, CharaInfo.Status.AntiStatus, 100, antiPower, FromType.Skill, keepWave);
          se = true;
        }
        break;
      case ParamType.Type.AntiDebuff:
        // 弱体無効.
        {
          float antiPower = SkillInfo.CalcSkillPowerForBattle(skillLv, growRate, 1f, param.m_value, param.m_percent);
          val = (int)antiPower;
          // Debuffs are cleared before the debuff immunity is stored in the same m_antiStatus
          // holder that AntiStatus uses.
          RemoveStatusByDebuff();
          SetAntiStatus(m_antiStatus, CharaInfo.Status.AntiDebuff, 100, antiPower, FromType.Skill, keepWave);
          se = true;
        }
        break;
    }

    // SE.
    if (paramOnly == false && se == true)
    {
      // Sounds are suppressed for replays (paramOnly true), so reapplying stored skills does not
      // repeat them.
      if (val > 0)
      {
        BattleCtrl2.s_inst.AddSkillSe("bt_skill_up");
      }
      else
      {
        BattleCtrl2.s_inst.AddSkillSe("bt_skill_down");
      }
    }
    // Damage and Revival return 0, and every other type returns the amount or marker set in its
    // case.
    return val;
  }

  // スキルによって適用された効果を全て解除.
  // ※ 同種のスキル効果のものは統合しているため、該当効果を解除したスキルには対応していない.
  // ※ バフディスペル(防御、攻撃、魔攻、敏捷、回復)のkeepは関係ないので適用しませんでした. .
  public void RemoveSkillByDispel()
  {
    // 敵のSP貯め待ち状態を解除.
    ResetEnemySpWaiting();

    // ダメージ反射解除.
    SetAntiDamageStatus(CharaInfo.Status.None, 0f, 0f, false, 0);

    // 魔法攻撃禁止解除.
    SetNoSpStatus(false, 0f, false, 0);

    // リジェネ、毒
    SetVitalStatus(CharaInfo.Status.None, 0f, 0f, 0f, 0);

    // 不死鳥
    SetReraiseStatus(0, 0f, 0f, false, 0);

    // 状態異常無効、弱体無効.
    SetAntiStatus(m_antiStatus, CharaInfo.Status.None, 0f, 0f, FromType.None, 0);

    // 状態ステータス.
    ResetStatus(false);

    // ベースパラメーター.
    ResetBaseParam(false);

    // スキル適用ステータス.
    RemoveAppliedSkill();

    // 特性補正.
    ApplyAppliedTokusei();
  }

  // スキルによって適用された効果を再適用前にリセット（keepのみ残す）.
  public void ResetAppliedSkill(bool forceClear = false)
  {
    // A null list is replaced by an empty one; forceClear empties the list regardless of keep
    // counts.
    if (m_appliedSkills != null)
    {
      if (forceClear == true)
      {
        m_appliedSkills.Clear();
      }
      else
      {
        // keepが0になっているものは情報を消す.
        List<AppliedSkill> backup = new List<AppliedSkill>();
        // Only entries with m_keep exactly 0 are dropped; any other value, including negative
        // ones, survives to be reapplied.
        foreach (AppliedSkill one in m_appliedSkills)
        {
          if (one.m_keep == 0)
          {
            continue; // リセット対象から除外.
          }
          backup.Add(one);
        }
        // The filtered copy replaces the field, so references to the old list still see every
        // entry.
        m_appliedSkills = backup;
      }
    }
    else
    {
      m_appliedSkills = new List<AppliedSkill>();
    }
  }

  // スキルによって適用された効果を再適用.
  public void ReapplyAppliedSkill(bool force)
  {
    if (m_appliedSkills != null && m_appliedSkills.Count > 0)
    {
      // Each stored skill is replayed with paramOnly true, so no sound plays, and the returned
      // values are discarded; force carries through to let replays reach dead characters.
      foreach (AppliedSkill done in m_appliedSkills)
      {
        _ApplySkillParam(done.m_param, done.m_skillLv, done.m_keep, true, force);
      }
    }
  }

  // スキルによって適用された効果を全て解除.
  public void RemoveAppliedSkill()
  {
    if (m_appliedSkills != null)
    {
      m_appliedSkills.Clear();
    }
  }

  // スキルによって適用された効果を再適用前にリセット（keepのみ残す）.
  public void ResetAppliedSkillForSpecial(bool forceClear = false)
  {
    // Outside Multi deck battles the special list is left untouched, including a null list staying
    // null.
    if (BattleInfo2.s_inst.deckType != BattleInfo2.DeckType.Multi)
    {
      return;
    }

    if (m_appliedSkillsForSpecial != null)
    {
      if (forceClear == true)
      {
        m_appliedSkillsForSpecial.Clear();
      }
      else
      {
        // keepが0になっているものは情報を消す.
        List<AppliedSkill> backup = new List<AppliedSkill>();
        foreach (AppliedSkill one in m_appliedSkillsForSpecial)
        {
          if (one.m_keep == 0)
          {
            continue; // リセット対象から除外.
          }
          backup.Add(one);
        }
        m_appliedSkillsForSpecial = backup;
      }
    }
    else
    {
      m_appliedSkillsForSpecial = new List<AppliedSkill>();
    }
  }

  // スキルによって適用された効果を再適用.
  public void ReapplyAppliedSkillForSpecial(bool force)
  {
    // Like its reset counterpart, this replay runs only in Multi deck battles.
    if (BattleInfo2.s_inst.deckType != BattleInfo2.DeckType.Multi)
    {
      return;
    }

    if (m_appliedSkillsForSpecial != null && m_appliedSkillsForSpecial.Count > 0)
    {
      foreach (AppliedSkill done in m_appliedSkillsForSpecial)
      {
        _ApplySkillParam(done.m_param, done.m_skillLv, done.m_keep, true, force);
      }
    }
  }

  // 指定種別のスキル効果を解除.
  public void RemoveAppliedSkillForSpecial(ParamType.Type type)
  {
    if (BattleInfo2.s_inst.deckType != BattleInfo2.DeckType.Multi)
    {
      return;
    }

    if (m_appliedSkillsForSpecial != null)
    {
      // Every stored entry whose parameter type matches is removed, not just the first one.
      m_appliedSkillsForSpecial.RemoveAll(obj => obj.m_param.m_type == type);
    }
  }

  /// <summary>
  /// Without character parameters the level defaults to 1; a booster card found for the position
  /// overrides the character's own skill level.
  /// </summary>
  public int GetSkillLv(string position = "")
  {
    if (m_param == null)
    {
      return 1; // デフォルトLv.
    }
    BattleInfo2.Character.BoosterCard card = m_param.GetBoosterCard(position);
    if (card != null)
    {
      return card.m_skillLv;
    }
    return m_param.m_skillLv;
  }

  /// <summary>
  /// Uses the same lookup as GetSkillLv, but returns the speed level from the booster card or from
  /// the character.
  /// </summary>
  public int GetSpeedLv(string position = "")
  {
    if (m_param == null)
    {
      return 1; // デフォルトLv.
    }
    BattleInfo2.Character.BoosterCard card = m_param.GetBoosterCard(position);
    if (card != null)
    {
      return card.m_spdLv;
    }
    return m_param.m_spdLv;
  }

  // 特性値をリセット.
  public void ResetTokuseiParam()
  {
    // Additive trait values return to 0 and multiplier values return to 1f, so later trait
    // application starts from a neutral state.
    m_tokuseiAddHp = 0;
    m_tokuseiAddLv = 0;

    m_tokuseiDefDown = 1f;
    m_tokuseiStateStun = 1f;
    m_tokuseiStateAtkDown = 1f;
    m_tokuseiStateDefDown = 1f;
    m_tokuseiStateAgiDown = 1f;
    m_tokuseiStateAtkUp = 1f;
    m_tokuseiStateDefUp = 1f;
    m_tokuseiStateAgiUp = 1f;
    m_tokuseiBarrierStun = 1f;
    m_tokuseiBarrierAtkDown = 1f;
    m_tokuseiBarrierDefDown = 1f;
    m_tokuseiBarrierAgiDown = 1f;
    m_tokuseiBarrierAtkUp = 1f;
    m_tokuseiBarrierDefUp = 1f;
    m_tokuseiBarrierAgiUp = 1f;

    // The trait immunity is cleared in place, which keeps the existing holder and list objects.
    m_tokuseiAntiStatus.m_antiStatus = AntiStatus.None;
    m_tokuseiAntiStatus.m_antiList.Clear();
  }

  // 特性適用をリセット.
  public void ResetAppliedTokusei()
  {
    // Neutral values are restored before the list is emptied, so traits have to be queued again
    // with ApplyTokusei before ApplyAppliedTokusei has any effect.
    ResetTokuseiParam();
    m_appliedTokuseis.Clear();
  }

  // 特性適用.
  public void ApplyTokusei(TokuseiInfo.AddParam param, int tokuseiLv, int count, int release, bool side)
  {
    // When the list is null, the trait is ignored without error.
    if (m_appliedTokuseis != null)
    {
      // レベルアップ.
      // 発動数が1つでもある場合は敵ならレベルアップは適用しない.
      if (param.m_type == ParamType.Type.LevelUp)
      {
        // A new LevelUp with side false is rejected if any stored LevelUp has side true; other
        // combinations are accepted, so duplicates can accumulate.
        foreach (var v in m_appliedTokuseis)
        {
          if (v.m_param.m_type == ParamType.Type.LevelUp)
          {
            if (v.m_side == true && side == false)
            {
              return;
            }
          }
        }
      }

      AppliedTokusei add = new AppliedTokusei();
      add.m_param = param;
      add.m_tokuseiLv = tokuseiLv;
      add.m_headcount = count;
      add.m_releaseLv = release;
      add.m_side = side;
      add.m_result = 0f;
      if (param.m_type == ParamType.Type.LevelUp)
      {
        // The new LevelUp is inserted at an index equal to the number of stored LevelUp entries;
        // with [LevelUp, LevelUp, Hp], the index is 2. Because LevelUp entries are only added this
        // way, they stay grouped at the front in arrival order.
        int insIndex = 0;
        foreach (var v in m_appliedTokuseis)
        {
          if (v.m_param.m_type == ParamType.Type.LevelUp)
          {
            ++insIndex;
          }
        }
        m_appliedTokuseis.Insert(insIndex, add);
      }
      else
      {
        // Traits other than LevelUp go to the end, after every LevelUp entry.
        m_appliedTokuseis.Add(add);
      }
    }
  }

  // 特性適用をパラメータに反映.
  public void ApplyAppliedTokusei(string growId = null)
  {
    if (m_appliedTokuseis != null && m_appliedTokuseis.Count > 0)
    {
      foreach (var v in m_appliedTokuseis)
      {
        // Entries are applied in list order, so LevelUp traits are processed before the others.
        ApplyTokuseiParam(v, growId);
      }
    }
  }

  // 特性適用をパラメータに反映（HP、LV以外）.
  public void ApplyAppliedTokuseiPriority(string growId = null)
  {
    if (m_appliedTokuseis != null && m_appliedTokuseis.Count > 0)
    {
      foreach (var v in m_appliedTokuseis)
      {
        // Same walk as ApplyAppliedTokusei, but each entry goes through ApplyTokuseiParamPriority.
        ApplyTokuseiParamPriority(v, growId);
      }
    }
  }
}
