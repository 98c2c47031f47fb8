/*
 * Converts between lowercase text keys and the Type enum in both directions, one static switch per
 * direction, so no component instance is needed to call either. GetParamType turns a key into a
 * Type and falls back to Unknown for anything it does not list. GetParamTypeStr turns a Type back
 * into a key and falls back to an empty string. The two tables are kept by hand and are not exact
 * inverses: some parse-only aliases are written back in a different spelling. So a key read,
 * converted and written again may come out spelled differently.
 */
using System;
using UnityEngine;

[Serializable]
public class ParamType : MonoBehaviour
{
    /// <summary>
    /// Members take implicit values from 0 upward in declaration order. Inserting or reordering a
    /// member shifts the number of every member after it. Any Type stored as its number would then
    /// read back as a different member.
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Unknown is 0, the enum's default value, and is also what GetParamType returns when no
        /// key matches. It has no case in GetParamTypeStr and so maps to an empty string.
        /// </summary>
        Unknown,                    // 既知でないもの
        Offense,                    // 攻撃力
        Defense,                    // 防御力
        Agi,                        // 素早さ
        SpGauge,
        ATBGauge,
        Damage,                     // ダメージ(HP)
        Recover,                    // 回復
        Revival,                    // 蘇生
        Decoy,                      // 身代わり
        Timer,
        SpecialMagicForbidden,      // 特殊攻撃封じ
        Reflect,
        Dispel,
        Regene,                     // リジェネ
        Poison,                     // ポイズン
        ElementUp,
        ElementDown,
        AbsorbHp,                   // HP吸収
        AbsorbSp,                   // SP吸収
        Reraise,                    // リレイズ
        SpRegene,                   // SPリジェネ
        Stop,
        Sleep,
        Awake,
        MaxHP,
        StateDownStun,              // 怯む
        StateDownAtkDown,           // 攻撃力ダウン
        StateDownDefDown,           // 防御力ダウン
        StateDownSpdDown,
        StateDownAtkUp,             // 攻撃力アップ
        StateDownDefUp,             // 防御力アップ
        StateDownSpdUp,             // 素早さアップ
        BarrierStun,                // 怯み状態にしない
        BarrierAtkDown,             // 攻撃力ダウン状態にしない
        BarrierDefDown,             // 防御力ダウン状態にしない
        BarrierSpdDown,
        BarrierAtkUp,               // 攻撃力アップ状態にしない
        BarrierDefUp,               // 防御力アップ状態にしない
        BarrierSpdUp,               // 素早さアップ状態にしない
        DefDown,
        LevelUp,                    // レベルアップ
        ExpUp,                      // EXPアップ
        DownReflect,
        Counter,
        AntiStatus,
        AntiDebuff,
        CadSkill,
        PointUp
    }

    /// <summary>
    /// The match is exact and case-sensitive: "offense" gives Offense, but "Offense" or " offense"
    /// gives Unknown. A null str matches no case and also gives Unknown rather than throwing.
    /// Callers cannot tell an unlisted key from a missing one, because both give Unknown.
    /// </summary>
    public static Type GetParamType(string str)
    {
        // Seeding with Unknown is what makes every unmatched key, null included, return Unknown,
        // since the switch has no default branch.
        Type type = Type.Unknown;
        // A new Type member needs a case here and one in GetParamTypeStr. Without the case here
        // its key silently parses as Unknown.
        switch (str)
        {
            case "offense":
                type = Type.Offense;
                break;
            case "defense":
                type = Type.Defense;
                break;
            case "agi":
                type = Type.Agi;
                break;
            case "sp_gauge":
                type = Type.SpGauge;
                break;
            case "atb_gauge":
                type = Type.ATBGauge;
                break;
            case "damage":
                type = Type.Damage;
                break;
            case "recover":
                type = Type.Recover;
                break;
            case "revival":
                type = Type.Revival;
                break;
            case "decoy":
                type = Type.Decoy;
                break;
            case "timer":
                type = Type.Timer;
                break;
            case "nospecial":
                type = Type.SpecialMagicForbidden;
                break;
            case "reflect":
                type = Type.Reflect;
                break;
            case "dispel":
                type = Type.Dispel;
                break;
            case "regene":
                type = Type.Regene;
                break;
            case "poison":
                type = Type.Poison;
                break;
            // Stacked case labels let two spellings map to one member, for example "element_up"
            // and "elementup" both give ElementUp.
            case "element_up":
            case "elementup":
                type = Type.ElementUp;
                break;
            case "element_down":
            case "elementdown":
                type = Type.ElementDown;
                break;
            // Both "drain_hp" and "drainhp" give AbsorbHp. The key names the effect as drain while
            // the enum calls it absorb, so lookups must use these keys, not the member name.
            case "drain_hp":
            case "drainhp":
                type = Type.AbsorbHp;
                break;
            case "drain_sp":
            case "drainsp":
                type = Type.AbsorbSp;
                break;
            case "reraise":
                type = Type.Reraise;
                break;
            case "sp_regene":
                type = Type.SpRegene;
                break;
            case "stop":
                type = Type.Stop;
                break;
            case "sleep":
                type = Type.Sleep;
                break;
            case "awake":
                type = Type.Awake;
                break;
            case "maxhp":
                type = Type.MaxHP;
                break;
            // The statedown_ keys and the barrier_ keys cover the same six effects: stun plus atk,
            // def and spd, each down and up. Each of the twelve keys maps to its own member.
            case "statedown_stun":
                type = Type.StateDownStun;
                break;
            case "statedown_atkdown":
                type = Type.StateDownAtkDown;
                break;
            case "statedown_defdown":
                type = Type.StateDownDefDown;
                break;
            case "statedown_spddown":
                type = Type.StateDownSpdDown;
                break;
            case "statedown_atkup":
                type = Type.StateDownAtkUp;
                break;
            case "statedown_defup":
                type = Type.StateDownDefUp;
                break;
            case "statedown_spdup":
                type = Type.StateDownSpdUp;
                break;
            // The barrier_ keys share the effect suffixes of the statedown_ keys but map to
            // separate members, so the prefix alone decides which group a key lands in.
            case "barrier_stun":
                type = Type.BarrierStun;
                break;
            case "barrier_atkdown":
                type = Type.BarrierAtkDown;
                break;
            case "barrier_defdown":
                type = Type.BarrierDefDown;
                break;
            case "barrier_spddown":
                type = Type.BarrierSpdDown;
                break;
            case "barrier_atkup":
                type = Type.BarrierAtkUp;
                break;
            case "barrier_defup":
                type = Type.BarrierDefUp;
                break;
            case "barrier_spdup":
                type = Type.BarrierSpdUp;
                break;
            // "defdown" maps to DefDown, which is a separate member from StateDownDefDown reached
            // by "statedown_defdown". The two keys are not interchangeable.
            case "defdown":
                type = Type.DefDown;
                break;
            // The key "lvup" is shorter than the member name LevelUp, so building a key from the
            // member name would not match.
            case "lvup":
                type = Type.LevelUp;
                break;
            case "expup":
                type = Type.ExpUp;
                break;
            case "downreflect":
                type = Type.DownReflect;
                break;
            case "counter":
                type = Type.Counter;
                break;
            case "antistatus":
                type = Type.AntiStatus;
                break;
            case "antidebuff":
                type = Type.AntiDebuff;
                break;
            case "cadskill":
                type = Type.CadSkill;
                break;
            case "pointup":
                type = Type.PointUp;
                break;
        }
        // Exactly one member is returned for any input: the matched member, or Unknown when no
        // case matched.
        return type;
    }

    /// <summary>
    /// For each member with two accepted keys, this writes only one. Element members write the
    /// underscored form ("element_up"), while drain members write the joined form ("drainhp"). So
    /// "drain_hp" parsed and written back becomes "drainhp".
    /// </summary>
    public static string GetParamTypeStr(Type type)
    {
        // Seeding with an empty string covers Unknown and any value with no case, such as an
        // integer cast to Type outside the declared range. All of these return an empty string.
        string str = string.Empty;
        // The switch has no default branch. A member added to the enum but not here yields an
        // empty string, with no exception.
        switch (type)
        {
            case Type.Offense:
                str = "offense";
                break;
            case Type.Defense:
                str = "defense";
                break;
            case Type.Agi:
                str = "agi";
                break;
            case Type.SpGauge:
                str = "sp_gauge";
                break;
            case Type.ATBGauge:
                str = "atb_gauge";
                break;
            case Type.Damage:
                str = "damage";
                break;
            case Type.Recover:
                str = "recover";
                break;
            case Type.Revival:
                str = "revival";
                break;
            case Type.Decoy:
                str = "decoy";
                break;
            case Type.Timer:
                str = "timer";
                break;
            case Type.SpecialMagicForbidden:
                str = "nospecial";
                break;
            case Type.Reflect:
                str = "reflect";
                break;
            case Type.Dispel:
                str = "dispel";
                break;
            case Type.Regene:
                str = "regene";
                break;
            case Type.Poison:
                str = "poison";
                break;
            // Each of these two writes the underscored spelling, even though GetParamType also
            // accepts the joined one.
            case Type.ElementUp:
                str = "element_up";
                break;
            case Type.ElementDown:
                str = "element_down";
                break;
            // These two write the joined spelling "drainhp" and "drainsp", unlike the element
            // pair, which write with an underscore.
            case Type.AbsorbHp:
                str = "drainhp";
                break;
            case Type.AbsorbSp:
                str = "drainsp";
                break;
            case Type.Reraise:
                str = "reraise";
                break;
            case Type.SpRegene:
                str = "sp_regene";
                break;
            case Type.Stop:
                str = "stop";
                break;
            case Type.Sleep:
                str = "sleep";
                break;
            case Type.Awake:
                str = "awake";
                break;
            case Type.MaxHP:
                str = "maxhp";
                break;
            case Type.StateDownStun:
                str = "statedown_stun";
                break;
            case Type.StateDownAtkDown:
                str = "statedown_atkdown";
                break;
            case Type.StateDownDefDown:
                str = "statedown_defdown";
                break;
            case Type.StateDownSpdDown:
                str = "statedown_spddown";
                break;
            case Type.StateDownAtkUp:
                str = "statedown_atkup";
                break;
            case Type.StateDownDefUp:
                str = "statedown_defup";
                break;
            case Type.StateDownSpdUp:
                str = "statedown_spdup";
                break;
            case Type.BarrierStun:
                str = "barrier_stun";
                break;
            case Type.BarrierAtkDown:
                str = "barrier_atkdown";
                break;
            case Type.BarrierDefDown:
                str = "barrier_defdown";
                break;
            case Type.BarrierSpdDown:
                str = "barrier_spddown";
                break;
            case Type.BarrierAtkUp:
                str = "barrier_atkup";
                break;
            case Type.BarrierDefUp:
                str = "barrier_defup";
                break;
            case Type.BarrierSpdUp:
                str = "barrier_spdup";
                break;
            case Type.DefDown:
                str = "defdown";
                break;
            case Type.LevelUp:
                str = "lvup";
                break;
            case Type.ExpUp:
                str = "expup";
                break;
            case Type.DownReflect:
                str = "downreflect";
                break;
            case Type.Counter:
                str = "counter";
                break;
            case Type.AntiStatus:
                str = "antistatus";
                break;
            case Type.AntiDebuff:
                str = "antidebuff";
                break;
            case Type.CadSkill:
                str = "cadskill";
                break;
            case Type.PointUp:
                str = "pointup";
                break;
        }
        // The returned key, when it is not empty, always parses back to the same member through
        // GetParamType. Each written spelling is one of the labels accepted there.
        return str;
    }
}
