/*
 * Applies a character's passive trait parameters to its battle stats, and holds the helpers and
 * nested data types the rest of CharCtrl2 uses. Each AppliedTokusei is first checked against the
 * character's two anti-status lists. Its amount then comes from
 * TokuseiInfo.CalcTokuseiPowerForBattle, is folded into one of the m_tokusei*, base or live stat
 * fields, and is written back into the entry's m_result. ApplyTokuseiParamPriority handles HP,
 * resistances, level-up and anti-status entries, while ApplyTokuseiParam scales offense, defense
 * and agility from the base values that a LevelUp entry rewrites. The rest covers drop tallying on
 * death, bone lookup, and a JSON save/restore pair for enemy state (SetCRData and
 * SetEnemyStatForCR).
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System.Security.Cryptography;
using UnityEngine;

public partial class CharCtrl2 : MonoBehaviour
{
	/// <summary>
	/// Handles the trait types that change HP, the DefDown value, the State* and Barrier* factors,
	/// level, anti-status and CadSkill. Any other ParamType falls through the switch with no effect
	/// and leaves m_result untouched. growId is consulted only by the LevelUp case.
	/// </summary>
	private void ApplyTokuseiParamPriority(CharCtrl2.AppliedTokusei tokusei, string growId = null)
	{
		TokuseiInfo.AddParam addParam = tokusei.m_param;
		int tokuseiLv = tokusei.m_tokuseiLv;
		int headcount = tokusei.m_headcount;
		int releaseLv = tokusei.m_releaseLv;
		// An entry with no parameter block is ignored completely, so m_result keeps whatever value
		// it already held.
		if (addParam == null)
		{
			return;
		}
		// Both the general anti-status list and the trait-granted list are checked, in that order.
		// If either returns true, the trait is dropped before any field changes.
		if (this.CheckTypeAntiStatus(this.m_antiStatus, addParam.m_type, addParam.m_value, addParam.m_percent))
		{
			return;
		}
		if (this.CheckTypeAntiStatus(this.m_tokuseiAntiStatus, addParam.m_type, addParam.m_value, addParam.m_percent))
		{
			return;
		}
		// Both null and the empty string fall back to the character's own growth type, so callers
		// can pass either to mean "use default".
		if (string.IsNullOrEmpty(growId))
		{
			growId = this.m_param.info.m_growType;
		}
		switch (addParam.m_type)
		{
		case ParamType.Type.MaxHP:
		{
			// The power is computed against m_baseHP and truncated to int, then added to a
			// separate accumulator rather than to current HP. Several MaxHP traits therefore
			// stack. For example, +30 and then +20 leave m_tokuseiAddHp at 50.
			int num = (int)TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, (float)this.m_baseHP, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiAddHp += num;
			tokusei.m_result = (float)num;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  MaxHP:",
				this.m_hpmax,
				", value:",
				num,
				")"
			}));
			break;
		}
		case ParamType.Type.DefDown:
		{
			// The base passed here is 1, so the result is a plain factor. Unlike the State* and
			// Barrier* cases it is added without any clamp.
			float num2 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiDefDown += num2;
			tokusei.m_result = num2;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  DefDown:",
				num2,
				")"
			}));
			break;
		}
		case ParamType.Type.StateDownStun:
		{
			// Each State* and Barrier* factor is reduced by the computed power and floored at 0.
			// With the field at 1 and a power of 0.3 it becomes 0.7. A power of 1.5 would give
			// -0.5, which is clamped to 0. m_result keeps the unclamped power.
			float num3 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiStateStun -= num3;
			if (this.m_tokuseiStateStun < 0f)
			{
				this.m_tokuseiStateStun = 0f;
			}
			tokusei.m_result = num3;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  StateDownStun:",
				num3,
				")"
			}));
			break;
		}
		case ParamType.Type.StateDownAtkDown:
		{
			float num4 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiStateAtkDown -= num4;
			if (this.m_tokuseiStateAtkDown < 0f)
			{
				this.m_tokuseiStateAtkDown = 0f;
			}
			tokusei.m_result = num4;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  StateDownAtkDown:",
				num4,
				")"
			}));
			break;
		}
		case ParamType.Type.StateDownDefDown:
		{
			float num5 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiStateDefDown -= num5;
			if (this.m_tokuseiStateDefDown < 0f)
			{
				this.m_tokuseiStateDefDown = 0f;
			}
			tokusei.m_result = num5;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  StateDownDefDown:",
				num5,
				")"
			}));
			break;
		}
		case ParamType.Type.StateDownSpdDown:
		{
			float num6 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiStateAgiDown -= num6;
			if (this.m_tokuseiStateAgiDown < 0f)
			{
				this.m_tokuseiStateAgiDown = 0f;
			}
			tokusei.m_result = num6;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  StateDownSpdDown:",
				num6,
				")"
			}));
			break;
		}
		case ParamType.Type.StateDownAtkUp:
		{
			float num7 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiStateAtkUp -= num7;
			if (this.m_tokuseiStateAtkUp < 0f)
			{
				this.m_tokuseiStateAtkUp = 0f;
			}
			tokusei.m_result = num7;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  StateDownAtkUp:",
				num7,
				")"
			}));
			break;
		}
		case ParamType.Type.StateDownDefUp:
		{
			float num8 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiStateDefUp -= num8;
			if (this.m_tokuseiStateDefUp < 0f)
			{
				this.m_tokuseiStateDefUp = 0f;
			}
			tokusei.m_result = num8;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  StateDownDefUp:",
				num8,
				")"
			}));
			break;
		}
		case ParamType.Type.StateDownSpdUp:
		{
			float num9 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiStateAgiUp -= num9;
			if (this.m_tokuseiStateAgiUp < 0f)
			{
				this.m_tokuseiStateAgiUp = 0f;
			}
			tokusei.m_result = num9;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  StateDownSpdUp:",
				num9,
				")"
			}));
			break;
		}
		case ParamType.Type.BarrierStun:
		{
			float num10 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			// Barrier factors follow the same subtract-and-floor-at-zero rule as the State*
			// factors above, each into its own field.
			this.m_tokuseiBarrierStun -= num10;
			if (this.m_tokuseiBarrierStun < 0f)
			{
				this.m_tokuseiBarrierStun = 0f;
			}
			tokusei.m_result = num10;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  BarrierStun:",
				num10,
				")"
			}));
			break;
		}
		case ParamType.Type.BarrierAtkDown:
		{
			float num11 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiBarrierAtkDown -= num11;
			if (this.m_tokuseiBarrierAtkDown < 0f)
			{
				this.m_tokuseiBarrierAtkDown = 0f;
			}
			tokusei.m_result = num11;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  BarrierAtkDown:",
				num11,
				")"
			}));
			break;
		}
		case ParamType.Type.BarrierDefDown:
		{
			float num12 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiBarrierDefDown -= num12;
			if (this.m_tokuseiBarrierDefDown < 0f)
			{
				this.m_tokuseiBarrierDefDown = 0f;
			}
			tokusei.m_result = num12;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  BarrierDefDown:",
				num12,
				")"
			}));
			break;
		}
		case ParamType.Type.BarrierSpdDown:
		{
			float num13 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiBarrierAgiDown -= num13;
			if (this.m_tokuseiBarrierAgiDown < 0f)
			{
				this.m_tokuseiBarrierAgiDown = 0f;
			}
			tokusei.m_result = num13;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  BarrierSpdDown:",
				num13,
				")"
			}));
			break;
		}
		case ParamType.Type.BarrierAtkUp:
		{
			float num14 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiBarrierAtkUp -= num14;
			if (this.m_tokuseiBarrierAtkUp < 0f)
			{
				this.m_tokuseiBarrierAtkUp = 0f;
			}
			tokusei.m_result = num14;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  BarrierAtkUp:",
				num14,
				")"
			}));
			break;
		}
		case ParamType.Type.BarrierDefUp:
		{
			float num15 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiBarrierDefUp -= num15;
			if (this.m_tokuseiBarrierDefUp < 0f)
			{
				this.m_tokuseiBarrierDefUp = 0f;
			}
			tokusei.m_result = num15;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  BarrierDefUp:",
				num15,
				")"
			}));
			break;
		}
		case ParamType.Type.BarrierSpdUp:
		{
			float num16 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_tokuseiBarrierAgiUp -= num16;
			if (this.m_tokuseiBarrierAgiUp < 0f)
			{
				this.m_tokuseiBarrierAgiUp = 0f;
			}
			tokusei.m_result = num16;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  BarrierSpdUp:",
				num16,
				")"
			}));
			break;
		}
		case ParamType.Type.LevelUp:
		{
			// This is an assignment, not an accumulation, so a second LevelUp trait replaces the
			// first one's bonus. The power uses the current level as its base, for example lv 40
			// with a 10% trait giving +4.
			this.m_tokuseiAddLv = (int)TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, (float)this.m_param.m_lv, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			// Stats are recomputed at the boosted level. When this lookup returns null, nothing
			// below is changed, but m_result still records the level bonus.
			CharaInfo charaInfo = ParamWatcher.CulcCharaParam(this.m_cid, this.m_param.m_lv + this.m_tokuseiAddLv, growId);
			if (charaInfo != null)
			{
				this.m_param.info.m_hp = charaInfo.m_hp;
				this.m_param.info.m_offense = charaInfo.m_offense;
				this.m_param.info.m_defense = charaInfo.m_defense;
				// Monolith characters always get 0 speed, whatever the lookup returns.
				this.m_param.info.m_spd = ((!this.IsMonolith()) ? charaInfo.m_spd : 0);
				// The new values are copied in three layers, param info, then model base, then the
				// controller's base fields. ApplyTokuseiParam reads m_baseOffense, m_baseDefense
				// and m_baseAgi, so a LevelUp applied before it makes those percentages use the
				// raised bases.
				this.m_model.m_baseHP = this.m_param.info.m_hp;
				this.m_model.m_baseOffense = this.m_param.info.m_offense;
				this.m_model.m_baseDefense = this.m_param.info.m_defense;
				this.m_model.m_baseAgi = this.m_param.info.m_spd;
				// Only HP re-adds m_boostHP on top of the model base. Offense, defense and agility
				// take the model value directly.
				this.m_baseHP = this.m_model.m_baseHP + this.m_boostHP;
				this.m_baseOffense = this.m_model.m_baseOffense;
				this.m_baseDefense = this.m_model.m_baseDefense;
				this.m_baseAgi = this.m_model.m_baseAgi;
				Battle.Log(1, string.Concat(new object[]
				{
					"[",
					this.gameObject.name,
					"] ApplyTokusei  LevelUp:+",
					this.m_tokuseiAddLv,
					", maxHp:",
					charaInfo.m_hp,
					", maxHp:",
					charaInfo.m_offense,
					", maxHp:",
					charaInfo.m_defense,
					", maxHp:",
					charaInfo.m_spd,
					")"
				}));
			}
			tokusei.m_result = (float)this.m_tokuseiAddLv;
			break;
		}
		case ParamType.Type.AntiStatus:
			// Removes dispellable statuses and then resets every State* and Barrier* factor, and
			// DefDown, back to 1. This undoes any earlier reductions from traits in this method.
			this.RemoveStatusByDispel();
			this.m_tokuseiDefDown = 1f;
			this.m_tokuseiStateStun = 1f;
			this.m_tokuseiStateAtkDown = 1f;
			this.m_tokuseiStateDefDown = 1f;
			this.m_tokuseiStateAgiDown = 1f;
			this.m_tokuseiStateAtkUp = 1f;
			this.m_tokuseiStateDefUp = 1f;
			this.m_tokuseiStateAgiUp = 1f;
			this.m_tokuseiBarrierStun = 1f;
			this.m_tokuseiBarrierAtkDown = 1f;
			this.m_tokuseiBarrierDefDown = 1f;
			this.m_tokuseiBarrierAgiDown = 1f;
			this.m_tokuseiBarrierAtkUp = 1f;
			this.m_tokuseiBarrierDefUp = 1f;
			this.m_tokuseiBarrierAgiUp = 1f;
			// Records a trait-sourced AntiStatus entry at 100% with keep time 0 in
			// m_tokuseiAntiStatus. Later entries then fail the CheckTypeAntiStatus test near the
			// top of this method and ApplyTokuseiParam whenever that check returns true for their
			// type.
			this.SetAntiStatus(this.m_tokuseiAntiStatus, CharaInfo.Status.AntiStatus, 100f, 0f, CharCtrl2.FromType.Tokusei, 1);
			Battle.Log(1, "[" + this.gameObject.name + "] ApplyTokusei  antistatus");
			break;
		case ParamType.Type.AntiDebuff:
			// This resets a narrower set than AntiStatus. All State* factors, DefDown and the
			// three Barrier*Up factors go back to 1, but BarrierStun and the Barrier*Down factors
			// keep their current values.
			this.RemoveStatusByDebuff();
			this.m_tokuseiDefDown = 1f;
			this.m_tokuseiStateStun = 1f;
			this.m_tokuseiStateAtkDown = 1f;
			this.m_tokuseiStateDefDown = 1f;
			this.m_tokuseiStateAgiDown = 1f;
			this.m_tokuseiStateAtkUp = 1f;
			this.m_tokuseiStateDefUp = 1f;
			this.m_tokuseiStateAgiUp = 1f;
			this.m_tokuseiBarrierAtkUp = 1f;
			this.m_tokuseiBarrierDefUp = 1f;
			this.m_tokuseiBarrierAgiUp = 1f;
			this.SetAntiStatus(this.m_tokuseiAntiStatus, CharaInfo.Status.AntiDebuff, 100f, 0f, CharCtrl2.FromType.Tokusei, 1);
			Battle.Log(1, "[" + this.gameObject.name + "] ApplyTokusei  antidebuff");
			break;
		case ParamType.Type.CadSkill:
		{
			// CadSkill only computes and records the amount in m_result. No character field is
			// changed here.
			float num17 = TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, 1f, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			tokusei.m_result = num17;
			Battle.Log(1, string.Concat(new object[]
			{
				"[",
				this.gameObject.name,
				"] ApplyTokusei  CadSkill:",
				num17,
				")"
			}));
			break;
		}
		}
	}

	/// <summary>
	/// Applies Offense, Defense and Agi traits to the live stats, scaling each from its base value.
	/// It uses the same null and anti-status early exits as ApplyTokuseiParamPriority, and other
	/// types are ignored. growId is resolved but not read by any case here.
	/// </summary>
	private void ApplyTokuseiParam(CharCtrl2.AppliedTokusei tokusei, string growId = null)
	{
		TokuseiInfo.AddParam addParam = tokusei.m_param;
		int tokuseiLv = tokusei.m_tokuseiLv;
		int headcount = tokusei.m_headcount;
		int releaseLv = tokusei.m_releaseLv;
		if (addParam == null)
		{
			return;
		}
		if (this.CheckTypeAntiStatus(this.m_antiStatus, addParam.m_type, addParam.m_value, addParam.m_percent))
		{
			return;
		}
		if (this.CheckTypeAntiStatus(this.m_tokuseiAntiStatus, addParam.m_type, addParam.m_value, addParam.m_percent))
		{
			return;
		}
		if (string.IsNullOrEmpty(growId))
		{
			growId = this.m_param.info.m_growType;
		}
		switch (addParam.m_type)
		{
		case ParamType.Type.Offense:
		{
			// The delta is truncated toward zero and added to the live stat, which is floored at
			// 0. For example, with m_offense at 50 and a delta of -80, m_offense becomes 0 while
			// m_result records -80.
			int num = (int)TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, (float)this.m_baseOffense, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_offense += num;
			if (this.m_offense < 0)
			{
				this.m_offense = 0;
			}
			tokusei.m_result = (float)num;
			Battle.Log(1, "[" + this.gameObject.name + "] ApplyTokusei  offense:" + this.m_offense + ", value:" + num);
			break;
		}
		case ParamType.Type.Defense:
		{
			int num2 = (int)TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, (float)this.m_baseDefense, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_defense += num2;
			if (this.m_defense < 0)
			{
				this.m_defense = 0;
			}
			tokusei.m_result = (float)num2;
			Battle.Log(1, "[" + this.gameObject.name + "] ApplyTokusei  defense:" + this.m_defense + ", value:" + num2);
			break;
		}
		case ParamType.Type.Agi:
		{
			int num3 = (int)TokuseiInfo.CalcTokuseiPowerForBattle(tokuseiLv, addParam.m_growRate, (float)this.m_baseAgi, addParam.m_value, addParam.m_percent, headcount, releaseLv);
			this.m_agi += num3;
			if (this.m_agi < 0)
			{
				this.m_agi = 0;
			}
			tokusei.m_result = (float)num3;
			Battle.Log(1, "[" + this.gameObject.name + "] ApplyTokusei  agi:" + this.m_agi + ", value:" + num3);
			break;
		}
		}
	}

	public void SetIcons()
	{
		if (this.m_ui == null)
		{
			return;
		}
	}

	/// <summary>
	/// Does nothing when the object has no Animator. Clearing dead_fl before firing "standby" lets
	/// the same call serve a character that was previously marked dead.
	/// </summary>
	public static void SetStandbyAnim(GameObject go)
	{
		Animator component = go.GetComponent<Animator>();
		if (component != null)
		{
			component.SetBool("dead_fl", false);
			component.SetTrigger("standby");
		}
	}

	/// <summary>
	/// Depth-first search for a transform by name. FindChild is tried on the current node first,
	/// and only when that misses are the children recursed in order. The first match wins, and null
	/// is returned when nothing in the subtree matches.
	/// </summary>
	public static Transform FindModelNode(Transform trans, string name)
	{
		Transform transform = trans.FindChild(name);
		if (transform == null && trans.childCount > 0)
		{
			foreach (Transform trans2 in trans)
			{
				transform = CharCtrl2.FindModelNode(trans2, name);
				if (transform != null)
				{
					break;
				}
			}
		}
		return transform;
	}

	/// <summary>
	/// Searches the whole hierarchy under this character's own transform.
	/// </summary>
	public Transform FindBone(string name)
	{
		return CharCtrl2.FindModelNode(base.transform, name);
	}

	/// <summary>
	/// This and the three getters below return null when the model or the specific anchor is
	/// missing, so callers must null-check before positioning effects.
	/// </summary>
	public Transform GetCenter()
	{
		if (this.m_model != null && this.m_model.m_center01 != null)
		{
			return this.m_model.m_center01.transform;
		}
		return null;
	}

	public Transform GetCenter02()
	{
		if (this.m_model != null && this.m_model.m_center02 != null)
		{
			return this.m_model.m_center02.transform;
		}
		return null;
	}

	public Transform GetFace02()
	{
		if (this.m_model != null && this.m_model.m_face02 != null)
		{
			return this.m_model.m_face02.transform;
		}
		return null;
	}

	public Transform GetEffect01()
	{
		if (this.m_model != null && this.m_model.m_effect01 != null)
		{
			return this.m_model.m_effect01.transform;
		}
		return null;
	}

	/// <summary>
	/// LinkedList.Find does a linear scan using default equality and returns null when the element
	/// is absent, so this is O(n) in the list length.
	/// </summary>
	public static bool CheckCharaListIn(CharCtrl2 cc, LinkedList<CharCtrl2> list)
	{
		LinkedListNode<CharCtrl2> linkedListNode = list.Find(cc);
		return !(linkedListNode == null);
	}

	/// <summary>
	/// Restarts the touch animation by resetting the elapsed counter to 0, while storing the new
	/// scale and duration.
	/// </summary>
	public void StartTouchAction(float sc, float t)
	{
		this.touchActSc = sc;
		this.touchActTc = 0f;
		this.touchActTime = t;
	}

	public void CBAttackEnd()
	{
		this.b_attack = false;
		this.EndActionAnim();
	}

	public void DispSkillEfMark(bool up)
	{
		// Picks the up or down skill effect name and shows it on this character's GameObject.
		BattleCtrl2.s_inst.ShowEffect((!up) ? "skl_down_01" : "skl_up_01", base.gameObject, false);
	}

	/// <summary>
	/// Only an enemy-side character that is dead, has not escaped and is not flagged m_noDrop can
	/// drop anything. Each present drop is shown, tallied into the interim reward, and then set to
	/// null. A second call therefore neither shows nor counts anything again.
	/// </summary>
	private void ItemDrop()
	{
		if (this.m_playerSide || !this.IsDead() || this.m_escaped)
		{
			return;
		}
		if (this.m_noDrop)
		{
			return;
		}
		// A DropParam counts only after Init has run. A default-constructed or
		// deserialized-but-uninitialized one is skipped.
		if (this.m_havePresent != null && this.m_havePresent.initialized)
		{
			// The present icon is always shown with a count of 1, but the tally adds the stored
			// count.
			BattleUI2.s_inst.ItemDrop(DropItem.Type.Present, this.m_dropItemPos01, 1, 0, 0);
			BattleCtrl2.s_inst.m_rewardInterim.m_numPresent += this.m_havePresent.count;
			this.m_havePresent = null;
		}
		if (this.m_haveCard != null && this.m_haveCard.initialized)
		{
			BattleUI2.s_inst.CreateDropCardUI(this, this.m_dropItemPos02, this.m_haveCard.count);
			// For cards, count is used as a rarity index: 0 is N, 1 is R, 2 is SR and 3 is UR. Any
			// other value, including a negative one, counts as Rainbow. Each tally increases by
			// exactly one card.
			switch (this.m_haveCard.count)
			{
			case 0:
				BattleCtrl2.s_inst.m_rewardInterim.m_numCardN++;
				break;
			case 1:
				BattleCtrl2.s_inst.m_rewardInterim.m_numCardR++;
				break;
			case 2:
				BattleCtrl2.s_inst.m_rewardInterim.m_numCardSR++;
				break;
			case 3:
				BattleCtrl2.s_inst.m_rewardInterim.m_numCardUR++;
				break;
			default:
				BattleCtrl2.s_inst.m_rewardInterim.m_numCardRainbow++;
				break;
			}
			this.m_haveCard = null;
		}
		if (this.m_haveSion != null && this.m_haveSion.initialized)
		{
			// In solo or multi raids the Sion drop is not shown, but it is still added to the
			// reward tally.
			if (!BattleInfo2.s_inst.isSoloRaid && !BattleInfo2.s_inst.isMultiRaid)
			{
				BattleUI2.s_inst.ItemDrop(DropItem.Type.Sion, this.m_dropItemPos02, this.m_haveSion.count, 0, 0);
			}
			BattleCtrl2.s_inst.m_rewardInterim.m_numSion += this.m_haveSion.count;
			this.m_haveSion = null;
		}
		if (this.m_haveMedal != null && this.m_haveMedal.initialized)
		{
			// Medal and coin drops are shown only. Nothing here adds them to m_rewardInterim.
			BattleUI2.s_inst.ItemDrop(DropItem.Type.Coin, this.m_dropItemPos02, this.m_haveMedal.count, 0, 0);
			this.m_haveMedal = null;
		}
		if (this.m_haveRelic != null && this.m_haveRelic.initialized)
		{
			// For relics the rank is passed to the UI in the count argument. Only ranks 1 to 3 are
			// tallied, by count. Any other rank is shown but not counted.
			BattleUI2.s_inst.ItemDrop(DropItem.Type.Relic, this.m_dropItemPos02, this.m_haveRelic.rank, 0, 0);
			switch (this.m_haveRelic.rank)
			{
			case 1:
				BattleCtrl2.s_inst.m_rewardInterim.m_numRelicN += this.m_haveRelic.count;
				break;
			case 2:
				BattleCtrl2.s_inst.m_rewardInterim.m_numRelicR += this.m_haveRelic.count;
				break;
			case 3:
				BattleCtrl2.s_inst.m_rewardInterim.m_numRelicSR += this.m_haveRelic.count;
				break;
			}
			this.m_haveRelic = null;
		}
		if (this.m_haveCoin != null && this.m_haveCoin.initialized)
		{
			BattleUI2.s_inst.ItemDrop(DropItem.Type.Coin, this.m_dropItemPos02, this.m_haveCoin.count, 0, 0);
			this.m_haveCoin = null;
		}
		if (this.m_haveEtc != null && this.m_haveEtc.initialized)
		{
			BattleUI2.s_inst.ItemDrop(DropItem.Type.Etc, this.m_dropItemPos02, this.m_haveEtc.count, 0, 0);
			this.m_haveEtc = null;
		}
	}

	/// <summary>
	/// m_activeTimeEffectSec is set to 10 seconds on every call, including when fl is false.
	/// </summary>
	public void Touch(bool fl)
	{
		this.b_touch = fl;
		this.m_activeTimeEffectSec = 10f;
	}

	public bool IsTouched()
	{
		return this.b_touch;
	}

	public bool IsTouchOk()
	{
		return this.m_touchOk;
	}

	public void SetTouchOk(bool ok)
	{
		this.m_touchOk = ok;
	}

	/// <summary>
	/// When no normal magic exists, this returns raw offense. With offense 120 and a card power of
	/// 35.9 it gives 155, since the fraction is truncated.
	/// </summary>
	public int GetAboutNormalAttackPower()
	{
		int num = this.m_offense;
		MagicData normalMagic = this.GetNormalMagic();
		if (normalMagic != null)
		{
			num += (int)BattleCtrlParam2.GetCardPow(normalMagic);
		}
		return num;
	}

	/// <summary>
	/// Unlike the normal-attack version, this returns 0 rather than raw offense when there is no
	/// special magic.
	/// </summary>
	private int GetAboutSpecialAttackPower()
	{
		int result = 0;
		MagicData specialMagic = this.GetSpecialMagic();
		if (specialMagic != null)
		{
			result = this.m_offense + (int)BattleCtrlParam2.GetCardPow(specialMagic);
		}
		return result;
	}

	/// <summary>
	/// Monolith characters never play voices. The index, -1 by default, is passed through
	/// unchanged.
	/// </summary>
	public void PlayVoice(string voiceType, int index = -1)
	{
		if (this.IsMonolith())
		{
			return;
		}
		BattleInfo2.s_inst.PlayVoice(this.voiceDataName, voiceType, index);
	}

	/// <summary>
	/// Restores enemy state from JSON in the shape SetCRData writes. A missing "hp" key leaves HP
	/// at 0, which sends the character down the death path below. Missing booleans are read as
	/// false.
	/// </summary>
	public void SetEnemyStatForCR(JSONObject jo)
	{
		int hp = 0;
		bool overkilled = false;
		bool escaped = false;
		double val;
		if (jo.TryGetNumber("hp", out val))
		{
			hp = (int)val;
		}
		if (!jo.TryGetBoolean("overkilled", out overkilled))
		{
			overkilled = false;
		}
		if (!jo.TryGetBoolean("escaped", out escaped))
		{
			escaped = false;
		}
		this.m_hp = hp;
		this.m_overkilled = overkilled;
		this.m_escaped = escaped;
		bool flag;
		if (!jo.TryGetBoolean("havePresent", out flag))
		{
			flag = false;
		}
		// The drop flags can only clear drops. A false or missing flag nulls the drop, while true
		// leaves the existing DropParam untouched, since counts are not stored in the JSON.
		// m_haveMedal is neither written nor cleared.
		if (!flag)
		{
			this.m_havePresent = null;
		}
		if (!jo.TryGetBoolean("haveCard", out flag))
		{
			flag = false;
		}
		if (!flag)
		{
			this.m_haveCard = null;
		}
		if (!jo.TryGetBoolean("haveCp", out flag))
		{
			flag = false;
		}
		if (!jo.TryGetBoolean("haveSion", out flag))
		{
			flag = false;
		}
		if (!flag)
		{
			this.m_haveSion = null;
		}
		if (!jo.TryGetBoolean("haveRelic", out flag))
		{
			flag = false;
		}
		if (!flag)
		{
			this.m_haveRelic = null;
		}
		if (!jo.TryGetBoolean("haveCoin", out flag))
		{
			flag = false;
		}
		if (!flag)
		{
			this.m_haveCoin = null;
		}
		if (!jo.TryGetBoolean("haveEtc", out flag))
		{
			flag = false;
		}
		if (!flag)
		{
			this.m_haveEtc = null;
		}
		// Zero or negative HP marks the character dead and down and takes it out of frame, without
		// updating the HP bar. Otherwise the bar is refreshed only if a UI is attached.
		if (this.m_hp <= 0)
		{
			this.m_die = true;
			this.m_down = true;
			this.FrameOut();
		}
		else if (this.m_ui != null)
		{
			this.m_ui.SetHP(this.m_hp);
		}
	}

	/// <summary>
	/// Only living characters are repositioned and shown. The standby trigger and the attack-flag
	/// reset happen regardless of state, so m_model and its meca animator must exist.
	/// </summary>
	public void SetPosForCR()
	{
		if (!this.IsDead())
		{
			this.reposition();
			this.Disp(true);
		}
		this.m_model.m_meca.animator.SetTrigger("standby");
		this.b_attack = false;
	}

	/// <summary>
	/// Writes the keys that SetEnemyStatForCR reads back. Drops are saved as presence only
	/// (non-null), not by count or initialized state, so a restore can remove drops but never
	/// recreate them.
	/// </summary>
	public void SetCRData(JSONObject jo)
	{
		jo.Add("hp", (double)this.m_hp);
		jo.Add("overkilled", this.overkilled);
		jo.Add("escaped", this.escaped);
		jo.Add("havePresent", this.m_havePresent != null);
		jo.Add("haveCard", this.m_haveCard != null);
		jo.Add("haveSion", this.m_haveSion != null);
		jo.Add("haveRelic", this.m_haveRelic != null);
		jo.Add("haveCoin", this.m_haveCoin != null);
		jo.Add("haveEtc", this.m_haveEtc != null);
	}

	/// <summary>
	/// Carries the outcome of one received action, including damage, HP before and after, status
	/// and counter effects.
	/// </summary>
	public class RecvActionResult
	{
		public RecvActionResult()
		{
			this.m_isDispZero = false;
		}

		public RecvActionResult(int actionNo, MagicData magic)
		{
			this.SetBaseParam(actionNo, magic);
		}

		/// <summary>
		/// magic must be non-null. Only the action number, magic type, magic id and m_isDispZero
		/// are reset, so a reused instance keeps the damage and status values from its previous
		/// use.
		/// </summary>
		public void SetBaseParam(int actionNo, MagicData magic)
		{
			this.m_actionNo = actionNo;
			this.m_magicType = magic.m_type;
			this.m_magicId = magic.m_id;
			this.m_isDispZero = false;
		}

		public int m_actionNo;

		public MagicData.typeID m_magicType;

		public string m_reflectTarget = string.Empty;

		public string m_magicId = string.Empty;

		public CharaInfo.Status m_status;

		public float m_statusKeepTime;

		public float m_statusInterval;

		public bool m_isSpecial;

		public int m_damage;

		public int m_linkCount;

		public float m_linkRatio;

		public float m_linkRatioX;

		public float m_percent;

		public int m_prevHP;

		public int m_nextHP;

		public float m_elementMerits;

		public bool m_deathStatusOn;

		public CharCtrl2.AntiDamageStatus m_antiDamageStatus;

		public int m_antiDamage;

		public CharaInfo.Status m_antiStatus;

		public float m_antiKeepTime;

		public float m_antiInterval;

		public float m_antiPercent;

		public int m_drainDamage;

		public bool m_isDispZero;

		public bool m_rateStatus;

		public int m_rateDamage;
	}

	[Serializable]
	public class AntiStatusParam
	{
		/// <summary>
		/// Starts with an empty, non-null list, so code can add names without a null check.
		/// </summary>
		public AntiStatusParam()
		{
			this.m_antiList = new List<string>();
		}

		public CharCtrl2.AntiStatus m_antiStatus;

		public float m_antiPercent;

		public float m_antiKeepTime;

		public CharCtrl2.FromType m_antiFromType;

		public int m_antiKeepWave;

		public List<string> m_antiList;
	}

	[Serializable]
	public class AppliedSkill
	{
		public AppliedSkill()
		{
		}

		~AppliedSkill()
		{
			this.m_param = null;
		}

		public SkillInfo.AddParam m_param;

		public int m_skillLv;

		public int m_keep;
	}

	[Serializable]
	public class AppliedTokusei
	{
		public AppliedTokusei()
		{
		}

		~AppliedTokusei()
		{
			this.m_param = null;
		}

		public TokuseiInfo.AddParam m_param;

		public int m_tokuseiLv;

		public int m_headcount;

		public int m_releaseLv;

		public bool m_side;

		/// <summary>
		/// Set by the two Apply methods to the computed amount before any clamping. The AntiStatus
		/// and AntiDebuff cases, and entries rejected by the early exits, leave it unchanged.
		/// </summary>
		public float m_result;
	}

	/// <summary>
	/// Holds one enemy drop. The parameterless constructor leaves initialized false, and ItemDrop
	/// ignores a drop in that state.
	/// </summary>
	[Serializable]
	public class DropParam
	{
		public DropParam()
		{
		}

		public DropParam(string id, int count)
		{
			this.Init(id, count, 0);
		}

		public DropParam(string id, int count, int rank)
		{
			this.Init(id, count, rank);
		}

		public string id
		{
			get
			{
				return this.m_id;
			}
		}

		public int count
		{
			get
			{
				return this.m_count;
			}
		}

		public int rank
		{
			get
			{
				return this.m_rank;
			}
		}

		public bool initialized
		{
			get
			{
				return this.m_initialized;
			}
		}

		/// <summary>
		/// This is the only place m_initialized becomes true. The two-argument constructor passes
		/// rank 0.
		/// </summary>
		public void Init(string id, int count, int rank = 0)
		{
			this.m_id = id;
			this.m_count = count;
			this.m_rank = rank;
			this.m_initialized = true;
		}

		[SerializeField]
		private int m_count;

		[SerializeField]
		private int m_rank;

		[SerializeField]
		private string m_id = string.Empty;

		[SerializeField]
		private bool m_initialized;
	}

	public enum ActionTargetType
	{
		AliveOnly,
		DeadOk,
		DeadOnly,
		/// <summary>
		/// None is an alias with the same value as AliveOnly, so the two compare equal.
		/// </summary>
		None = AliveOnly
	}

	public enum ActionType
	{
		None,
		SingleNormal,
		ChainNormal,
		Special,
		All
	}

	public enum AntiDamageStatus
	{
		None,
		Reflect,
		AbsorbHp,
		AbsorbSp,
		DownReflect,
		Counter
	}

	public enum AntiStatus
	{
		None,
		Status,
		Debuff
	}

	public enum DamageFilter
	{
		None,
		Normal,
		Special,
		Combo,
		All
	}

	public enum DeadAtkType
	{
		None,
		Attack,
		Special
	}

	private delegate void EventFunc();

	public enum EscapeHPState
	{
		None,
		NG,
		OK
	}

	public enum EscapeType
	{
		None,
		Immediate,
		Attack,
		Special,
		Action
	}

	public enum FromType
	{
		None,
		Special,
		Skill,
		Tokusei
	}

	public enum GuestType
	{
		None,
		Friend,
		Passerby
	}

	public enum StartType
	{
		Normal,
		Retry,
		Revival,
		/// <summary>
		/// Battle is an alias of Normal and has the same value, 0.
		/// </summary>
		Battle = Normal
	}

	[Serializable]
	public class StatusScopeCheckParam
	{
		public StatusScopeCheckParam()
		{
		}

		public string m_charaId;

		public string m_alias;

		public string m_scopeKey;

		public string m_posId;

		public bool m_playerSide;

		public PersonalityInfo.Element m_element;

		public CharaInfo.Sex m_sex;

		public CharaInfo.Type m_charaType;

		public bool m_isDead;

		public bool m_isCaptain;
	}

	public enum VitalStatus
	{
		None,
		/// <summary>
		/// The two non-None values have opposite signs, Regene at 1 and Poison at -1.
		/// </summary>
		Regene = 1,
		Poison = -1
	}
}
