/*
 * Works out what a character's attacks, heals and status effects do to each target, then plays
 * those results back on the targets. CalcActionResult runs first for the acting character. For
 * each target it builds a RecvActionResult, applies the new HP at once through SetHP and stores
 * the result on the target under its action number. Later reaction, ReqDamage, ReqRecovery and
 * ReqVitalStatusReaction look that entry up, drive the HP bar, popups, SP gauge, raid HP, voices
 * and animation from it, and then remove it. SkillDamage, SkillRecovery and DrainRecovery change
 * HP directly, without a stored result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class CharCtrl2 : MonoBehaviour
{
	/// <summary>
	/// Picks the playback path from the magic type: attack goes to ReqDamage, while recover and
	/// statusOnly go to ReqRecovery. Any other type does nothing.
	/// </summary>
	public void reaction( CharCtrl2 exe, MagicData magic, int actionNo, bool first, bool last, bool chain, System.Action<bool> statusChangeCB )
	{
		switch ( magic.m_type ) {
		case MagicData.typeID.attack:
			ReqDamage( exe, actionNo, first, last, chain, statusChangeCB );
			break;
		case MagicData.typeID.recover:
		case MagicData.typeID.statusOnly:
			ReqRecovery( exe, actionNo, first, last, chain, statusChangeCB );
			break;
		}
	}

	/// <summary>
	/// Replays one stored attack result on this character and consumes it. If no entry exists for
	/// actionNo, it only logs, but the damage trigger and the Damage voice still play. voiceType
	/// makes sure at most one voice plays: Pinch or Critical replace the default Damage voice.
	/// </summary>
	public void ReqDamage( CharCtrl2 exe, int actionNo, bool first, bool last, bool chain, System.Action<bool> statusChangeCB )
	{
		int voiceType = 0;	// 0:"Damage", 1:"Critical", 2:"Pinch"

		RecvActionResult result;
		if ( m_recvActionResults != null && m_recvActionResults.TryGetValue( actionNo, out result ) ) {
			// An HP-absorbed hit was stored as negative damage, so it is shown as a heal instead.
			// ReqRecovery removes the entry, which is why this returns early without reaching the
			// Remove below.
			if ( result.m_antiDamageStatus == AntiDamageStatus.AbsorbHp ) {
				ReqRecovery( exe, actionNo, first, last, false, statusChangeCB );
				return;
			}
			if ( result.m_antiDamageStatus == AntiDamageStatus.AbsorbSp ) {
				// m_antiDamage for AbsorbSp was stored multiplied by 10000 in CalcActionResult, so
				// dividing gets the gauge amount back. For example, 2500 becomes 0.25. The gain
				// goes to this character's own side.
				float gp = result.m_antiDamage / 10000f;
				if ( gp > 0f ) {
					BattleCtrl2.s_inst.AddSpGauge( m_playerSide, gp, true, GetCenter().position );
				}
			}

			if ( m_ui != null ) {
				m_ui.SetHP( result.m_nextHP );
			}
			// The combo count is shown only when the hit is part of a chain; otherwise 0 is
			// passed.
			CreateDamageUI( result.m_damage, chain ? result.m_linkCount : 0, result.m_linkRatio, result.m_linkRatioX );
			if ( BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid ) {
				if ( IsRaidBoss() ) {
					// Raid boss HP goes down by the shown damage, so a negative damage value would
					// raise it.
					BattleCtrl2.s_inst.AddRaidHP( -result.m_damage );
				}
			}

			// Ordinary hits fill the attacker side's SP gauge (!m_playerSide); special or synchro
			// hits give nothing.
			if ( !result.m_isSpecial ) {
				float addSp = BattleCtrlParam2.CalcSpGaugePoint( result.m_damage, m_hpmax, result.m_linkCount );
				if ( addSp > 0f ) {
					BattleCtrl2.s_inst.AddSpGauge( !m_playerSide, addSp, true, GetCenter().position );
				}
			}

			if ( result.m_status != CharaInfo.Status.None ) {
				bool changeStatus = SetStatus( result.m_status, result.m_percent, result.m_statusKeepTime, result.m_statusInterval, 0, result.m_magicId );
				if ( changeStatus && statusChangeCB != null ) {
					statusChangeCB( m_playerSide );
				}
			}
			if ( m_status != CharaInfo.Status.Sleep && m_status != CharaInfo.Status.Stop ) {
				if ( IsActiveTimeFull() ) {
					m_ui.m_at.ShowEffect( true );
				}
			}

			// Overkill is marked only when the character was already at 0 HP before this hit and
			// is still at 0 after it.
			if ( result.m_prevHP == 0 && result.m_nextHP == 0 ) {
				m_overkilled = true;
			}

			// Both thresholds are fractions of max HP, truncated to whole numbers.
			int pinchLine = (int)(m_hpmax * BattleCtrlParam2.GetPinchBorder());
			int criticalLine = (int)(m_hpmax * BattleCtrlParam2.GetCriticalDamageRatio());

			// Pinch fires only on the hit that crosses the line. For example, with hpmax 1000 and
			// a border of 0.3, the line is 300. A hit taking prevHP 400 to m_hp 250 plays Pinch. A
			// later hit starting at 250 does not.
			if ( result.m_prevHP > pinchLine && m_hp <= pinchLine ) {
				PlayVoice( "Pinch" );
				voiceType = 2;
			} else if ( result.m_damage >= criticalLine ) {
				PlayVoice( "Critical" );
				voiceType = 1;
			}

			Battle.Log( 1, $"ReqDamage({exe.name} -> {name}) : RecvActionResult({actionNo})  damage:{result.m_damage} !!!!" );
			// Removing the entry means a second playback for the same action number finds nothing
			// and only logs.
			m_recvActionResults.Remove( result.m_actionNo );
		} else {
			Battle.Log( 1, $"!!! ReqDamage({exe.name} -> {name}) : RecvActionResult({actionNo}) is not found." );
		}

		m_model.m_meca.animator.SetTrigger( "damage" );

		b_attack = false;
		if ( voiceType == 0 ) {
			PlayVoice( "Damage" );
		}
	}

	/// <summary>
	/// Stacks damage popups. While a previous popup reference is still held, each new one is offset
	/// 10 more. Three hits in a row get offsets 0, 10 and 20. When no previous popup is held, the
	/// offset resets to 0.
	/// </summary>
	private void CreateDamageUI( int damage, int chain, float linkRatio, float linkRatio2 )
	{
		if ( damagecount_go == null ) {
			damagecount_d_ofs = 0;
		} else {
			damagecount_d_ofs += 10;
		}
		damagecount_go = BattleUI2.s_inst.CreateDamageUI2( this, damage, chain, linkRatio, linkRatio2, damagecount_d_ofs );
	}

	/// <summary>
	/// Deals direct damage that does not come from a stored action result. HP is changed first,
	/// then the bar, popup and raid HP are updated. The death handling (UpdateDeadAttack,
	/// DieIfNotDown) runs last so it sees the reduced HP.
	/// </summary>
	public void SkillDamage( int val )
	{
		// HP描画
		SetHP( m_hp - val );
		if ( m_ui != null ) {
			m_ui.SetHP( m_hp );
		}

		SkillDamageExe( val, 0 );

		UpdateDeadAttack();
		DieIfNotDown( string.Empty );
	}
	/// <summary>
	/// Shared presentation of a damage amount: popup, raid HP, damage animation and voice. It does
	/// not change this character's HP. ReqRecovery also uses it to show rate-based HP loss.
	/// </summary>
	private void SkillDamageExe( int val, int chain )
	{
		// ダメージ数値を表示
		CreateDamageUI( val, chain, 0f, 0f );
		if ( BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid ) {
			if ( IsRaidBoss() ) {
				// The raid break estimate is given this damage before the raid HP is reduced.
				BattleCtrl2.s_inst.EstimateRaidHpBreak( val );
				BattleCtrl2.s_inst.AddRaidHP( -val );
			}
		}

		m_model.m_meca.animator.SetTrigger( "damage" );

		b_attack = false;

		PlayVoice( "Damage" );
	}

	/// <summary>
	/// Plays one periodic Regene or Poison tick from the stored result and consumes it. For any
	/// other status only the HP bar is refreshed. recoveredAmount is signed: positive for
	/// regeneration, negative for poison, and it is passed to the raid boss HP as is.
	/// </summary>
	public void ReqVitalStatusReaction( int actionNo )
	{
		RecvActionResult result;
		if ( m_recvActionResults != null && m_recvActionResults.TryGetValue( actionNo, out result ) ) {
			if ( m_ui != null ) {
				m_ui.SetHP( result.m_nextHP );
			}

			int recoveredAmount = 0;

			if ( result.m_status == CharaInfo.Status.Regene ) {
				int val = Mathf.Abs( result.m_damage );
				// The absolute value is never negative, so the regeneration popup appears even
				// when the amount is 0.
				if ( val >= 0 ) {
					BattleUI2.s_inst.CreateRecoverUI( val.ToString(), this, GetCenter02().position );
					recoveredAmount = val;
				}
			} else if ( result.m_status == CharaInfo.Status.Poison ) {
				// Poison uses link ratios of 1, so the popup shows the plain damage. The tick also
				// wakes a sleeping character.
				CreateDamageUI( result.m_damage, 0, 1f, 1f );

				recoveredAmount = -result.m_damage;

				AwakeFromSleep();
			}

			if ( BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid ) {
				if ( IsRaidBoss() ) {
					BattleCtrl2.s_inst.AddRaidHP( recoveredAmount );
				}
			}

			Battle.Log( 1, $"ReqVitalStatusReaction({name}) : RecvActionResult({actionNo})  add:{result.m_damage} !!!!" );
			m_recvActionResults.Remove( result.m_actionNo );
		} else {
			Battle.Log( 1, $"!!! ReqVitalStatusReaction({name}) : RecvActionResult({actionNo}) is not found." );
		}
	}

	/// <summary>
	/// Replays a heal or status-only result and consumes it. Results from NowHpSet (m_rateStatus)
	/// carry a signed m_rateDamage. A value of 0 or more is HP lost and is shown as damage; a
	/// negative value is HP gained and is shown as recovery. Otherwise m_damage is treated as a
	/// heal amount, and any status is applied.
	/// </summary>
	public void ReqRecovery( CharCtrl2 exe, int actionNo, bool first, bool last, bool chain, System.Action<bool> statusChangeCB )
	{
		RecvActionResult result;
		if ( m_recvActionResults != null && m_recvActionResults.TryGetValue( actionNo, out result ) ) {
			if ( m_ui != null ) {
				m_ui.SetHP( result.m_nextHP );
			}

			if ( result.m_rateStatus ) {
				int recoveredAmount = result.m_rateDamage;
				if ( recoveredAmount >= 0 ) {
					AwakeFromSleep();
					SkillDamageExe( recoveredAmount, chain ? result.m_linkCount : 0 );
				} else {
					// For example, a -20 percent NowHpSet on 500 HP stored m_rateDamage as -100,
					// so a recovery popup of 100 is shown.
					recoveredAmount = Mathf.Abs( recoveredAmount );
					if ( recoveredAmount > 0 ) {
						BattleUI2.s_inst.CreateRecoverUI( recoveredAmount.ToString(), this, GetCenter02().position );
						if ( BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid ) {
							if ( IsRaidBoss() ) {
								BattleCtrl2.s_inst.AddRaidHP( recoveredAmount );
							}
						}
					}
				}
				// For rate-based results the status-change callback fires every time, without
				// checking SetStatus.
				if ( statusChangeCB != null ) {
					statusChangeCB( m_playerSide );
				}
			} else {
				int recoveredAmount = Mathf.Abs( result.m_damage );
				// m_isDispZero is set for plain heals and for HP absorption, so these show a popup
				// even for 0. Other results show one only when the amount is positive.
				if ( result.m_isDispZero ) {
					if ( recoveredAmount >= 0 ) {
						BattleUI2.s_inst.CreateRecoverUI( recoveredAmount.ToString(), this, GetCenter02().position );
						if ( BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid ) {
							if ( IsRaidBoss() ) {
								BattleCtrl2.s_inst.AddRaidHP( recoveredAmount );
							}
						}
					}
				} else {
					if ( recoveredAmount > 0 ) {
						BattleUI2.s_inst.CreateRecoverUI( recoveredAmount.ToString(), this, GetCenter02().position );
						if ( BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid ) {
							if ( IsRaidBoss() ) {
								BattleCtrl2.s_inst.AddRaidHP( recoveredAmount );
							}
						}
					}
				}

				if ( result.m_status != CharaInfo.Status.None ) {
					bool changeStatus = SetStatus( result.m_status, result.m_percent, result.m_statusKeepTime, result.m_statusInterval, 0, result.m_magicId );
					// A Trance result plays the failure effect and sound and never calls the
					// status-change callback, whatever SetStatus returned.
					if ( result.m_status == CharaInfo.Status.Trance ) {
						if ( m_ui != null ) {
							m_ui.PlayTranceFailureFx();
						}
						SEADMan.Play( "spattack_fail", 0, SEADMan.soundType.ETC );
					} else {
						if ( changeStatus && statusChangeCB != null ) {
							statusChangeCB( m_playerSide );
						}
					}
				}
			}
			if ( m_status != CharaInfo.Status.Sleep && m_status != CharaInfo.Status.Stop ) {
				if ( IsActiveTimeFull() ) {
					m_ui.m_at.ShowEffect( true );
				}
			}
			m_recvActionResults.Remove( result.m_actionNo );
			Battle.Log( 1, $"ReqRecovery({exe.name} -> {name}) : RecvActionResult({actionNo})  recover:{result.m_damage} state:{result.m_status} !!!!" );
		} else {
			Battle.Log( 1, $"!!! ReqRecovery({exe.name} -> {name}) : RecvActionResult({actionNo}) is not found." );
		}
	}

	// スキル効果
	// val ... 回復量（マイナスで減らす）
	public void SkillRecovery( int val, bool applyHpRate )
	{
		if ( applyHpRate ) {
			if ( m_playerSide ) {
				if ( BattleInfo2.s_inst.hpRateP > 0f ) {
					val = (int)(val * BattleInfo2.s_inst.hpRateP);
				}
			} else {
				if ( BattleInfo2.s_inst.hpRateE > 0f ) {
					val = (int)(val * BattleInfo2.s_inst.hpRateE);
				}
			}
		}

		// HP描画
		m_hp = ClampHP( m_hp + val );
		if ( m_ui != null ) {
			m_ui.SetHP( m_hp );
		}
		if ( BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid ) {
			if ( IsRaidBoss() ) {
				BattleCtrl2.s_inst.AddRaidHP( val );
			}
		}

		BattleUI2.s_inst.CreateRecoverUI( val.ToString(), this, GetCenter02().position );
	}

	// StatusDrain用 回復量を返す
	public int CheckDrainRecovery( CharCtrl2 tgt, int actionNo )
	{
		RecvActionResult result;
		if ( tgt.m_recvActionResults != null && tgt.m_recvActionResults.TryGetValue( actionNo, out result ) ) {
			if ( result.m_status == CharaInfo.Status.DrainAtk ) {
				return Mathf.Abs( result.m_drainDamage );
			}
		}

		return -1;
	}
	/// <summary>
	/// Runs the drain recovery display as a coroutine so it can be delayed.
	/// </summary>
	public void DrainRecovery( int damage, float delay )
	{
		StartCoroutine( DrainRecoveryExe( damage, delay ) );
	}
	/// <summary>
	/// HP was already changed during CalcActionResult. After the delay plus 0.5 seconds, this only
	/// refreshes the bar from m_hp and shows the amount, adding it to the raid HP if this is the
	/// raid boss.
	/// </summary>
	private IEnumerator DrainRecoveryExe( int damage, float delay )
	{
		yield return new WaitForSeconds( delay + 0.5f );

		if ( m_ui != null ) {
			m_ui.SetHP( m_hp );
		}

		int val = Mathf.Abs( damage );
		if ( BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid ) {
			if ( IsRaidBoss() ) {
				BattleCtrl2.s_inst.AddRaidHP( val );
			}
		}
		BattleUI2.s_inst.CreateRecoverUI( val.ToString(), this, GetCenter02().position );
	}

	// ダメージ計算
	public int CalcDamage( CharCtrl2 target, MagicData magic, bool dispelCheck, float atk_replace )
	{
		int power = BattleCtrlParam2.CalcDamage( magic, this, target, dispelCheck, atk_replace );
		if ( !dispelCheck && target.antiDamageZeroStatus != CharaInfo.Status.None ) {
			power = 0;
		}
		return power;
	}

	// ダメージリザルト計算
	public long CalcActionResult( int actionNo, CharCtrl2 exe, MagicData magic, int comboActionCount, float comboDamageRatio, float tranceRatio, List<BattleCtrl2.AdvDamageCmdParam.One> advDamageCmd, long raid_damage, ref bool action_dispel )
	{
		if ( magic == null ) {
			Battle.Log( 1, "CalcActionResult  magic is null. " + gameObject.name );
			return raid_damage;
		}
		if ( m_targets == null ) {
			Battle.Log( 1, "CalcActionResult  targets is null. " + gameObject.name );
			return raid_damage;
		}

		// A comboActionCount of 0 counts as one action, so the link ratio lookup below uses index
		// 0.
		int actionCount = (comboActionCount == 0) ? 1 : comboActionCount;

		if ( magic.m_type == MagicData.typeID.attack ) {
			MagicInfo mi = GetMagicInfo(magic.m_id);
			// atk_replace stays -1 unless the magic is tied to the character's current
			// metamorphosis. In that case the offense from that form's growth data is used, plus
			// each Offense-type tokusei and skill bonus, clamped at 0 after every addition.
			float atk_replace = -1f;
			if(mi != null && string.IsNullOrEmpty(mi.m_metamorId) == false) {
				MetamorInfo minfo = m_param.GetMetamorInfo();
				if(minfo != null && minfo.m_id == mi.m_metamorId) {
					CharaInfo p = ParamWatcher.CulcCharaParam(this.m_cid, this.m_param.m_lv + this.m_tokuseiAddLv, minfo.m_charaGrowId);
					if(p != null) {
						atk_replace = (float)p.m_offense;

						if (m_appliedTokuseis != null && m_appliedTokuseis.Count > 0) {
							foreach(var a in m_appliedTokuseis) {
								if(a.m_param.m_type != ParamType.Type.Offense) {
									continue;
								}
								float addatk = TokuseiInfo.CalcTokuseiPowerForBattle(a.m_tokuseiLv, a.m_param.m_growRate, p.m_offense, (int)a.m_param.m_value, a.m_param.m_percent, a.m_headcount, a.m_releaseLv);
								atk_replace += addatk;
								if(atk_replace < 0) {
									atk_replace = 0;
								}
							}
						}
						if (m_appliedSkills != null && m_appliedSkills.Count > 0) {
							foreach(var a in m_appliedSkills) {
								if(a.m_param.m_type != ParamType.Type.Offense) {
									continue;
								}
								float addatk = SkillInfo.CalcSkillPowerForBattle(a.m_skillLv, a.m_param.m_growRate, p.m_offense, (int)a.m_param.m_value, a.m_param.m_percent);
								atk_replace += addatk;
								if(atk_replace < 0) {
									atk_replace = 0;
								}
							}
						}
					}
				}
			}

			bool atkCheckDone = false;
			foreach ( var target in m_targets ) {
				bool checkScope = false;
				if ( mi != null ) {
					// checkScope decides whether the magic's status may reach this target at all.
					// It gates dispel, anti-status, the Death check and status results.
					if ( target.CheckStatusScope( mi.m_status, mi.m_statusScope, exe.m_playerSide, false, true ) ) {
						checkScope = true;
					}
				}

				bool checkAntiStatus = target.CheckStatusAntiStatus( target.antiStatus, magic.m_status );
				bool checkTokuseiAntiStatus = target.CheckStatusAntiStatus( target.tokuseiAntiStatus, magic.m_status );

				// 状態異常解除について計算
				bool dispelCheck = false;
				if ( magic.m_status == CharaInfo.Status.Dispel ) {
					if ( checkScope && !checkAntiStatus && !checkTokuseiAntiStatus ) {
						dispelCheck = true;
						action_dispel = true;
					}
				}
				bool antiStatusApply = false;
				if ( magic.m_status == CharaInfo.Status.AntiStatus ) {
					if ( checkScope && !checkAntiStatus && !checkTokuseiAntiStatus ) {
						antiStatusApply = true;
					}
				}

				// Once a dispel has happened, the target's regular anti-status no longer blocks
				// anything, but its tokusei anti-status still does.
				if ( action_dispel ) {
					// ダメージ時の計助は無効化
					checkAntiStatus = false;
				}

				var ert = param.GetPersonality(string.Empty).m_element_reinforce;
				var tert = target.param.GetPersonality(string.Empty).m_element_reinforce;
				// The element merit is stored in the result only; it does not change the damage
				// computed here.
				float mait = BattleCtrlParam2.GetElementMerits((int)element, (int)target.element, elementUp, elementDown, ert, tert);

				int damage = BattleCtrlParam2.CalcDamage( magic, this, target, (dispelCheck || antiStatusApply), atk_replace );
				// For example, base damage 1000 with a link ratio of 1.2 and tranceRatio 1.5 gives
				// 1800. comboDamageRatio multiplies in only for combos, and each multiplication
				// truncates to an int.
				float linkRatio = BattleCtrlParam2.GetLinkDamageRatio( actionCount - 1 );
				if ( comboActionCount > 0 ) {
					linkRatio *= comboDamageRatio;
				}
				damage = (int)(damage * linkRatio * tranceRatio);

				// Every matching entry multiplies again, so two 1.5 entries for the same position
				// give 2.25 times the damage.
				if ( advDamageCmd != null ) {
					foreach ( var one in advDamageCmd ) {
						if ( one.CheckTargets(target.posId) ) {
							damage = (int)(damage * one.m_value);
						}
					}
				}

				// Special blocks special and synchro magic, Normal blocks non-combo hits, Combo
				// blocks combo hits, and All blocks everything.
				if ( target.damageFilter != CharCtrl2.DamageFilter.None ) {
					if ( magic.IsSpecial || magic.IsSynchro ) {
						if ( target.damageFilter == CharCtrl2.DamageFilter.Special || target.damageFilter == CharCtrl2.DamageFilter.All ) {
							damage = 0;
						}
					} else {
						if ( (comboActionCount == 0 && target.damageFilter == CharCtrl2.DamageFilter.Normal)
								|| target.damageFilter == CharCtrl2.DamageFilter.All ) {
							damage = 0;
						} else if ( (comboActionCount > 0 && target.damageFilter == CharCtrl2.DamageFilter.Combo)
								|| target.damageFilter == CharCtrl2.DamageFilter.All ) {
							damage = 0;
						}
					}
				}

				// 反射判定関連
				int antiDamage = 0;
				AntiDamageStatus antiStatus = AntiDamageStatus.None;
				bool maryokugireCheck = false;
				bool maryokugireResult = true;
				// A Death magic first rolls its percent. On success, the hit counts as a death hit
				// only if the target is in scope, and it fails against any anti-status.
				if ( magic.m_status == CharaInfo.Status.Death ) {
					Battle.Log( 1, "DeathCheck  per:" + magic.m_percent );
					if ( BUtil.per_check( magic.m_percent ) ) {
						maryokugireCheck = checkScope;
						if ( checkAntiStatus || checkTokuseiAntiStatus ) {
							maryokugireResult = false;
						} else {
							maryokugireResult = true;
						}
					}
				}
				// Reflection, absorption and counters are skipped for a successful death hit. They
				// are also cancelled when the caster hits itself while holding one of them, and on
				// dispel or anti-status application.
				if ( !maryokugireCheck || !maryokugireResult ) {
					bool cancelAntiDamage = false;
					if ( target == this ) {
						if ( target.antiDamageStatus == CharaInfo.Status.Reflect
								|| target.antiDamageStatus == CharaInfo.Status.DownReflect
								|| target.antiDamageStatus == CharaInfo.Status.Counter ) {
							cancelAntiDamage = true;
						}
					}
					if ( dispelCheck ) {
						cancelAntiDamage = true;
					}
					if ( antiStatusApply ) {
						cancelAntiDamage = true;
					}
					if ( cancelAntiDamage ) {
						antiStatus = AntiDamageStatus.None;
					} else {
						if ( target.antiDamageStatus == CharaInfo.Status.Reflect ) {
							antiStatus = AntiDamageStatus.Reflect;
							// Reflect moves damage times antiDamagePercent into antiDamage and
							// zeroes the damage. HP absorption instead turns the damage negative,
							// so 400 damage at 0.5 becomes -200, a heal.
							antiDamage = (int)(damage * target.antiDamagePercent);
							damage = 0;
						} else if ( target.antiDamageStatus == CharaInfo.Status.AbsorbHp ) {
							antiStatus = AntiDamageStatus.AbsorbHp;
							damage = -(int)(damage * target.antiDamagePercent);
						} else if ( target.antiDamageStatus == CharaInfo.Status.AbsorbSp ) {
							antiStatus = AntiDamageStatus.AbsorbSp;

							// The SP amount is stored as an int scaled by 10000; ReqDamage divides
							// it back.
							float spRate = BattleCtrlParam2.CalcAbsorbSpGaugePoint(damage, target.hpmax, target.antiDamagePercent) * 10000;

							antiDamage = (int)(spRate);
							damage = 0;
						} else if ( target.antiDamageStatus == CharaInfo.Status.DownReflect ) {
							// DownReflect leaves the damage unchanged and only marks the result
							// when the status is one of these four.
							if ( magic.m_status == CharaInfo.Status.AgiDown
									|| magic.m_status == CharaInfo.Status.DefenseDown
									|| magic.m_status == CharaInfo.Status.OffenseDown
									|| magic.m_status == CharaInfo.Status.Stun ) {
								antiStatus = AntiDamageStatus.DownReflect;
							}
						} else if ( target.antiDamageStatus == CharaInfo.Status.Counter ) {
							antiStatus = AntiDamageStatus.Counter;
							antiDamage = (int)(damage * target.antiDamagePercent);
						}
					}
				}

				// The earlier dead flag lets the loop record the action number only for the target
				// this action actually kills.
				bool prevDeadFlag = target.IsDead();

				RecvActionResult result = new RecvActionResult( actionNo, magic );
				result.m_prevHP = target.m_hp;
				result.m_damage = damage;
				result.m_elementMerits = mait;
				result.m_linkCount = actionCount;
				result.m_linkRatio = linkRatio;
				result.m_linkRatioX = comboDamageRatio;
				result.m_percent = 0;
				result.m_isSpecial = magic.IsSpecial || magic.IsSynchro;
				result.m_nextHP = target.CalcHP( result.m_damage );
				result.m_antiDamageStatus = antiStatus;
				result.m_antiDamage = antiDamage;
				result.m_antiStatus = CharaInfo.Status.None;
				result.m_antiPercent = 0;
				result.m_antiKeepTime = 0;
				result.m_antiInterval = 0;
				result.m_reflectTarget = m_posIdStr;
				if ( result.m_antiDamageStatus == AntiDamageStatus.AbsorbHp ) {
					result.m_isDispZero = true;
				}

				// A successful death hit forces HP to 0. If the damage alone already left HP at 0,
				// no Death status is recorded.
				int nextHP = result.m_nextHP;
				if ( maryokugireCheck && maryokugireResult ) {
					if ( result.m_nextHP > 0 ) {
						nextHP = 0;
					} else {
						maryokugireCheck = false;	// HPが0になっていないので状態異常つかない
					}
				}
				target.SetHP( nextHP );

				if ( magic.m_status == CharaInfo.Status.Death ) {
					if ( maryokugireCheck ) {
						result.m_status = magic.m_status;
						result.m_percent = magic.m_percent * tranceRatio;
						result.m_statusKeepTime = mi != null ? mi.m_statusKeepTime : 0;
						result.m_statusInterval = mi != null ? mi.m_statusInterval : 0;
						result.m_deathStatusOn = true;
					}
				} else if ( magic.m_status != CharaInfo.Status.None ) {
					if ( checkScope ) {
						// With DownReflect, the status and its percent, scaled by the target's
						// antiDamagePercent, move into the m_anti* fields. The barrier checks run
						// for both caster and target, and m_status is cleared so the target itself
						// is not affected.
						if ( result.m_antiDamageStatus == AntiDamageStatus.DownReflect ) {
							result.m_status = magic.m_status;
							result.m_percent = magic.m_percent * tranceRatio;
							CalcTokuseiResult(result);
							CalcTokuseiBarrierResult(result);
							target.CalcTokuseiBarrierResult(result);

							result.m_antiStatus = result.m_status;
							result.m_antiPercent = result.m_percent * target.antiDamagePercent;
							result.m_antiKeepTime = mi != null ? mi.m_statusKeepTime : 0;
							result.m_antiInterval = mi != null ? mi.m_statusInterval : 0;

							result.m_status = CharaInfo.Status.None;
							result.m_percent = 0;
						} else {
							result.m_status = magic.m_status;

							int percent;
							// Only Poison and Regene get a computed percent; every other status
							// uses the magic's raw percent.
							if ( magic.m_status == CharaInfo.Status.Poison
									|| magic.m_status == CharaInfo.Status.Regene ) {
								percent = BattleCtrlParam2.CalcStatusPercent( magic, this, target );
							} else {
								percent = magic.m_percent;
							}
							if ( magic.m_status == CharaInfo.Status.DrainAtk ) {
								// For example, 800 damage at 25 percent with tranceRatio 1 drains
								// 200. Absorbing targets give 0. The caster's HP changes now, and
								// CheckDrainRecovery later reads the same amount.
								int d = Mathf.RoundToInt(result.m_damage * percent * tranceRatio / 100);
								result.m_drainDamage = Mathf.Abs( d );

								if ( target.antiDamageStatus == CharaInfo.Status.AbsorbHp ) {
									result.m_drainDamage = 0;
								}

								this.SetHP( CalcHP( - result.m_drainDamage ) );
							}

							result.m_percent = percent * tranceRatio;
							result.m_statusKeepTime = mi != null ? mi.m_statusKeepTime : 0;
							result.m_statusInterval = mi != null ? mi.m_statusInterval : 0;

							CalcTokuseiResult(result);
							target.CalcTokuseiBarrierResult(result);
						}
					}
				}

				// 死亡した場合には死亡時のアクション番号を記録する
				if ( !prevDeadFlag && target.IsDead() ) {
					target.m_deadActionNo = actionNo;
				}

				// atkCheckDone latches true once any raid boss target is predicted to break.
				if ( target.IsRaidBoss() ) {
					raid_damage += (long) damage;
					bool breakPredict = BattleCtrl2.s_inst.EstimateRaidHpBreak( raid_damage );
					if ( !atkCheckDone ) {
						atkCheckDone = breakPredict;
					}
				}

				target.AddRecvActionResult( result );

				// Absorbed hits add negative damage to the caster's total.
				m_damageTotal += damage;
			}

			// For the player side, the caster becomes the last-attack character in several cases:
			// when every enemy is dead or has escaped on the last stage (or on the relay's last
			// stage), when a raid break is predicted, or when a monolith or captain is destroyed.
			// Special and synchro finishes are also recorded.
			if ( m_playerSide ) {
				bool last_attack = true;
				CharCtrl2 [] enemyCharas = GetEnemies();
				foreach ( CharCtrl2 enemy in enemyCharas ) {
					if ( !enemy.IsDead() && !enemy.IsEscape() ) {
						last_attack = false;
						break;
					}
				}

				bool monolith = false;
				// 攻撃放棄ダメージによって破壊された場合
				if ( BattleInfo2.s_inst.isMonolithCode && BattleCtrl2.s_inst.IsMonolithDestroyed(false) ) {
					monolith = true;
				}

				bool captain = false;
				if ( BattleInfo2.s_inst.isCaptain && BattleCtrl2.s_inst.IsCaptainDestroyed(false) ) {
					captain = true;
				}

				bool lastGimmick = BattleInfo2.s_inst.IsLastStage();
				if ( BattleInfo2.s_inst.isRelay ) {
					lastGimmick = BattleInfo2.s_inst.IsRelayLastStage();
				}

				if ( (last_attack && lastGimmick) || atkCheckDone || monolith || captain ) {
					BattleCtrl2.s_inst.SetLastAttackChara( posId );

					if ( magic.IsSpecial || magic.IsSynchro ) {
						BattleCtrl2.s_inst.SetSpecialFinishChara( posId );
					}
				}
			}
		} else if ( magic.m_type == MagicData.typeID.recover ) {

			// Plain heals are scaled by the side's positive hpRate. The link ratio is applied only
			// for combos, unlike attacks. The heal is then stored as negative damage, with
			// m_isDispZero set so a heal of 0 still shows.
			if ( magic.m_status == CharaInfo.Status.None ) {
				foreach ( var target in m_targets ) {
					int power = BattleCtrlParam2.CalcRecovery( magic, this, target );
					if ( m_playerSide ) {
						if ( BattleInfo2.s_inst.hpRateP > 0f ) {
							power = (int)(power * BattleInfo2.s_inst.hpRateP);
						}
					} else {
						if ( BattleInfo2.s_inst.hpRateE > 0f ) {
							power = (int)(power * BattleInfo2.s_inst.hpRateE);
						}
					}

					float linkRatio = BattleCtrlParam2.GetLinkDamageRatio( actionCount - 1 );
					if ( comboActionCount > 0 ) {
						linkRatio *= comboDamageRatio;
						power = (int)(power * linkRatio);
					}

					power = (int)(power * tranceRatio);

					if ( advDamageCmd != null ) {
						foreach ( var one in advDamageCmd ) {
							if ( one.CheckTargets(target.posId) ) {
								power = (int)(power * one.m_value);
							}
						}
					}

					RecvActionResult result = new RecvActionResult( actionNo, magic );
					result.m_prevHP = target.m_hp;
					result.m_damage = -power;
					result.m_percent = 0f;
					result.m_isSpecial = magic.IsSpecial || magic.IsSynchro;

					result.m_nextHP = target.CalcHP( result.m_damage );
					result.m_linkRatio = linkRatio;
					result.m_linkRatioX = comboDamageRatio;
					result.m_linkCount = actionCount;

					result.m_isDispZero = true;

					target.SetHP( result.m_nextHP );
					target.AddRecvActionResult( result );
				}
			} else {
				// Status heals leave HP unchanged. Trance passes regardless of scope. The status
				// percent is scaled by tranceRatio and by every matching position entry.
				foreach ( var target in m_targets ) {
					RecvActionResult result = new RecvActionResult( actionNo, magic );
					result.m_prevHP = target.m_hp;
					result.m_damage = 0;
					result.m_nextHP = target.m_hp;
					result.m_linkRatio = 1;
					result.m_linkCount = actionCount;
					result.m_isSpecial = magic.IsSpecial || magic.IsSynchro;
					target.SetHP( result.m_nextHP );

					bool is_status_ok = false;
					MagicInfo mi = GetMagicInfo(magic.m_id);
					if(mi != null) {
						if(mi.m_status == CharaInfo.Status.Trance) {
							is_status_ok = true;
						}else if(target.CheckStatusScope(mi.m_status, mi.m_statusScope, exe.m_playerSide, false, true)) {
							is_status_ok = true;
						}
					}

					if(is_status_ok) {
						float per = BattleCtrlParam2.CalcStatusPercent( magic, this, target );
						per *= tranceRatio;

						if ( advDamageCmd != null ) {
							foreach ( var one in advDamageCmd ) {
								if ( one.CheckTargets(target.posId) ) {
									per *= one.m_value;
								}
							}
						}

						result.m_status = magic.m_status;
						result.m_percent = per;
						result.m_statusKeepTime = mi != null ? mi.m_statusKeepTime : 0;
						result.m_statusInterval = mi != null ? mi.m_statusInterval : 0;

						CalcTokuseiResult(result);
						target.CalcTokuseiBarrierResult(result);
					}

					target.AddRecvActionResult( result );
				}
			}
		} else if ( magic.m_type == MagicData.typeID.statusOnly ) {
			// Status-only magic follows the same path as status heals, but it also checks
			// anti-statuses, can set action_dispel and handles NowHpSet.
			foreach ( var target in m_targets ) {
				RecvActionResult result = new RecvActionResult( actionNo, magic );
				result.m_prevHP = target.m_hp;
				result.m_damage = 0;
				result.m_nextHP = target.m_hp;
				result.m_linkRatio = 1;
				result.m_linkCount = actionCount;
				result.m_isSpecial = magic.IsSpecial || magic.IsSynchro;
				
				target.SetHP( result.m_nextHP );
				
				bool is_status_ok = false;
				MagicInfo mi = GetMagicInfo(magic.m_id);
				if(mi != null) {
					if(mi.m_status == CharaInfo.Status.Trance) {
						is_status_ok = true;
					}else if(target.CheckStatusScope(mi.m_status, mi.m_statusScope, exe.m_playerSide, false, true)) {
						is_status_ok = true;
					}
					Battle.Log(1, "CheckStatusScope " + mi.m_id);
				}else {
					Battle.Log(1, "magic not found.  " + magic.m_id);
				}
				Battle.Log(1, "check:" + is_status_ok + "    " + Time.time);

				if(is_status_ok) {
					float per = BattleCtrlParam2.CalcStatusPercent( magic, this, target );
					per *= tranceRatio;

					if ( advDamageCmd != null ) {
						foreach ( var one in advDamageCmd ) {
							if ( one.CheckTargets(target.posId) ) {
								per *= one.m_value;
							}
						}
					}

					result.m_status = magic.m_status;
					result.m_percent = per;
					result.m_statusKeepTime = mi != null ? mi.m_statusKeepTime : 0;
					result.m_statusInterval = mi != null ? mi.m_statusInterval : 0;

					bool antiCheck = target.CheckStatusAntiStatus( target.antiStatus, result.m_status );
					bool tokuseiAntiCheck = target.CheckStatusAntiStatus( target.tokuseiAntiStatus, result.m_status );

					// 状態異常解除について計算
					if ( magic.m_status == CharaInfo.Status.Dispel ) {
						if ( !antiCheck && !tokuseiAntiCheck ) {
							action_dispel = true;
						}
					}
					if ( action_dispel ) {
						// ダメージ時の計助は無効化
						antiCheck = false;
					}

					// NowHpSet changes HP by a percent of the current HP, and only for non-special
					// magic that no anti-status blocks. A positive percent floors the amount as HP
					// lost. A negative percent ceils it as HP gained: -20 percent of 500 gives
					// m_rateDamage -100.
					if ( result.m_status == CharaInfo.Status.NowHpSet ) {
						if ( !result.m_isSpecial ) {
							if ( !antiCheck && !tokuseiAntiCheck ) {
								float amount = per / 100;
								float val = Mathf.Abs( target.m_hp * amount );
								if ( amount > 0 ) {
									result.m_rateDamage = Mathf.FloorToInt( val );
								} else {
									result.m_rateDamage = -Mathf.CeilToInt( val );
								}
								result.m_rateStatus = true;
								result.m_nextHP = target.CalcHP( result.m_rateDamage );
								target.SetHP( result.m_nextHP );
							}
						}
					}

					CalcTokuseiResult(result);
					target.CalcTokuseiBarrierResult(result);
				}

				target.AddRecvActionResult( result );
			}
		}

		// Returns the accumulated raid damage so the caller can pass it into the next call.
		return raid_damage;
	}
}
