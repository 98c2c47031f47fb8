/*
 * Drives a battle character's per-frame behaviour and its active-time (AT) gauge, and exchanges
 * its stats with scripts as JSON. Update moves the model: it drains positional offsets, eases
 * short action lunges, plays fly, levitate and warp entrances and exits, fires periodic effects,
 * and finishes death animations, all through shared fields such as m_offsetPos, m_movePhase and
 * m_moveSinDeg. UpdateAT and UpdateStatus are public per-tick steps: one fills the AT gauge
 * through _add_at, and the other counts down timed statuses. StartStage must run at each stage or
 * retry start to rebuild AT and clear or reapply buffs and statuses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public partial class CharCtrl2 : MonoBehaviour
{
		/// <summary>
		/// Builds a flat JSON snapshot of stats, status coefficients and traits for scripts.
		/// Numeric values are cast to double before they are added, and ApplyJsonFromScript reads
		/// back only use_sp_rate and the three js_ multipliers.
		/// </summary>
		public JSONObject ToJsonForScript ()
		{
				JSONObject jList = new JSONObject ();
				jList.Add ("posid", posId);
				jList.Add ("cid", m_cid);
				jList.Add ("hp", ((double)this.hp));
				jList.Add ("hpmax", ((double)this.hpmax));
				jList.Add ("atk", ((double)this.offense));
				jList.Add ("def", ((double)this.defense));
				jList.Add ("spd", ((double)this.agi));
				jList.Add ("atk_state", ((double)GetOffenseStatusCoef()));
				jList.Add ("def_state", ((double)GetDefenseStatusCoef()));
				jList.Add ("spd_state", ((double)GetAgiStatusCoef()));
				jList.Add ("js_atk", ((double)m_js_atk));
				jList.Add ("js_def", ((double)m_js_def));
				jList.Add ("js_spd", ((double)m_js_spd));

				jList.Add ("n_atk", ((double)GetAboutNormalAttackPower()));
				jList.Add ("s_atk", ((double)GetAboutSpecialAttackPower()));
				jList.Add ("at", ((double)GetActiveTimeRatio()));
				jList.Add ("use_sp_rate", ((double)this.useSpRate));
				jList.Add ("name", param.info.m_name);
				jList.Add ("shortName", param.info.m_shortName);
				jList.Add ("sex", m_param.GetSexStr());
				jList.Add ("escaped", escaped);
				jList.Add ("chara_type", CharaInfo.GetTypeStr (GetCharaType ()));
				jList.Add ("element", PersonalityInfo.GetElementStr (element));
				jList.Add ("element_up", ((double)this.elementUp));
				jList.Add ("element_down", ((double)this.elementDown));
				jList.Add ("dere", this.dere);
				jList.Add ("regene_state", ((double)GetRegeneStatusAdd()));
				jList.Add ("poison_state", ((double)GetPoisonStatusAdd()));
				jList.Add ("drainhp_state", ((double)GetAbosrbHpStatusCoef()));
				jList.Add ("drainsp_state", ((double)GetAbosrbSpStatusCoef()));
				jList.Add ("reflect_state", ((double)GetReflectStatusCoef()));
				jList.Add ("nospecial_state", this.specialMagicForbidden);
				jList.Add ("metamor_state", this.paradeStatus);
				jList.Add ("use_sp_next", this.useSpNext);
				jList.Add ("reraise_state", ((double)this.reraiseStatus));
				jList.Add ("stop_state", ((double)GetStopStatusCoef()));
				jList.Add ("sleep_state", ((double)GetSleepStatusCoef()));
				jList.Add ("downreflect_state", ((double)GetDownReflectStatusCoef()));
				jList.Add ("counter_state", ((double)GetCounterStatusCoef()));
				jList.Add ("antistatus_state", ((double)this.GetAntiStatusStatusCoef()));
				jList.Add ("antidebuff_state", ((double)this.GetAntiDebuffStatusCoef()));
				jList.Add ("dead_atk", ((double)(int)this.m_deadAtk));
				jList.Add ("shield", ((double)GetShieldSize()));

				// The tokusei array is added only when at least one applied tokusei exists, so
				// scripts must handle a missing key.
				if (m_appliedTokuseis != null && m_appliedTokuseis.Count > 0) {
						JSONArray jTList = new JSONArray ();
						foreach (AppliedTokusei d in m_appliedTokuseis) {
								TokuseiInfo.AddParam tokuseiParam = d.m_param;

								JSONObject jT = new JSONObject ();
								jT.Add ("type", ParamType.GetParamTypeStr (tokuseiParam.m_type));
								// Level is relative to the release level. For example, m_tokuseiLv
								// 5 with m_releaseLv 3 gives 5 - 3 + 1 = 3.
								jT.Add ("level", ((double)(d.m_tokuseiLv - d.m_releaseLv + 1)));
								jT.Add ("value", ((double)d.m_result));
								jTList.Add (jT);
						}
						jList.Add ("tokusei", jTList);
				}

				return jList;
		}

		/// <summary>
		/// Counts allies on this character's side whose enemyId matches any id in m_shield_id and
		/// that are neither dead nor escaped. A matching ally is counted once per matching list
		/// entry, so a repeated id counts it twice. The character itself is counted too if it
		/// matches. The result is 0 when there is no shield list.
		/// </summary>
		private int GetShieldSize ()
		{
				int count = 0;
				if (param.m_shield_id != null) {
						string[] shieldIds = param.m_shield_id;
						CharCtrl2[] players = BattleCtrl2.GetPlayers (this.m_playerSide);
						foreach (string shieldId in shieldIds) {
								CharCtrl2[] friends = players;
								for (int j = 0; j < friends.Length; j++) {
										CharCtrl2 charCtrl = friends [j];
										if (charCtrl.param.enemyId.CompareTo (shieldId) == 0 && !charCtrl.IsDead () && !charCtrl.IsEscape ()) {
												count++;
										}
								}
						}
				}
				return count;
		}

		/// <summary>
		/// Overwrites a field only when its key is present. The fallback values 0 and 1f are passed
		/// to JsonUtil for a key whose value cannot be read.
		/// </summary>
		public void ApplyJsonFromScript (JSONObject jo)
		{
				if (jo.ContainsKey ("use_sp_rate")) {
						useSpRate = JsonUtil.GetInt (jo, "use_sp_rate", 0);
				}
				if (jo.ContainsKey ("js_atk")) {
						m_js_atk = JsonUtil.GetFloat (jo, "js_atk", 1f);
				}
				if (jo.ContainsKey ("js_def")) {
						m_js_def = JsonUtil.GetFloat (jo, "js_def", 1f);
				}
				if (jo.ContainsKey ("js_spd")) {
						m_js_spd = JsonUtil.GetFloat (jo, "js_spd", 1f);
				}
		}

		public string GetAlias ()
		{
				if (this.m_param == null) {
						return string.Empty;
				}
				return this.m_param.GetAlias ();
		}

		/// <summary>
		/// Unlike GetAlias and GetScopeKey, this falls back to m_cid rather than an empty string
		/// when there is no param.
		/// </summary>
		public string GetMemberId ()
		{
				if (this.m_param == null) {
						return this.m_cid;
				}
				return this.m_param.GetMemberId ();
		}

		public string GetScopeKey ()
		{
				if (this.m_param == null) {
						return string.Empty;
				}
				return this.m_param.GetScopeKey ();
		}

		private CharCtrl2[] GetFriends ()
		{
				return BattleCtrl2.GetPlayers (this.m_playerSide);
		}

		private CharCtrl2[] GetEnemies ()
		{
				bool invert = true;
				// XOR with true flips the side flag, so this returns the opposing side's players.
				return BattleCtrl2.GetPlayers (this.m_playerSide ^ invert);
		}

		public SkillInfo GetSkill ()
		{
				if (this.m_param == null) {
						return null;
				}
				return this.m_param.GetSkill ();
		}

		public SkillInfo GetSpecialSkill ()
		{
				if (this.m_param == null) {
						return null;
				}
				return this.m_param.GetSpecialSkill ();
		}

		public TokuseiInfo GetTokusei ()
		{
				if (this.m_param == null) {
						return null;
				}
				return this.m_param.GetTokusei ();
		}

		/// <summary>
		/// Shows or hides the model's top object and does nothing when that object is absent.
		/// </summary>
		public void Disp (bool flag)
		{
				if ((UnityEngine.Object)this.m_model.m_top == (UnityEngine.Object)null) {
						return;
				}
				this.m_model.m_top.SetActive (flag);
		}

		public void SetPosition (Transform trans)
		{
				// Reparents first, so that reposition can zero the local transform relative to the
				// new parent.
				base.gameObject.transform.parent = trans;
				this.reposition ();
				Battle.Log (1, "set position - " + base.gameObject.name + " pos:" + base.gameObject.transform.position + " rot:" + base.gameObject.transform.rotation);
		}

		/// <summary>
		/// Puts the character at its slot origin and points the sprite plane for the current flip
		/// state. It also clears all action-move state, and the -1 in m_actionMoveSin turns off the
		/// action-lunge block in Update.
		/// </summary>
		public void reposition ()
		{
				this.m_position = Vector3.zero;
				base.transform.localPosition = this.m_position;
				base.transform.localRotation = Quaternion.identity;
				if ((UnityEngine.Object)this.m_model.m_plane != (UnityEngine.Object)null) {
						// Flipped characters face 90° instead of 270°. Their anchor points are
						// mirrored by negating x of the stored original local positions, so
						// calling this repeatedly never flips them back and forth.
						if (this.GetFlipFlag ()) {
								this.m_model.m_plane.transform.localRotation = Quaternion.Euler (new Vector3 (this.m_model.m_plane.transform.localRotation.x, 90f, this.m_model.m_plane.transform.localRotation.z));
								Action<GameObject, Vector3> action = delegate(GameObject go, Vector3 pos) {
										if ((UnityEngine.Object)go != (UnityEngine.Object)null) {
												float x = -pos.x;
												go.transform.localPosition = new Vector3 (x, go.transform.localPosition.y, go.transform.localPosition.z);
										}
								};
								action (this.m_model.m_center02, this.m_model.m_center02LocalPosition);
								action (this.m_model.m_gauge02, this.m_model.m_gauge02LocalPosition);
								action (this.m_model.m_face02, this.m_model.m_face02LocalPosition);
								action (this.m_model.m_effect01, this.m_model.m_effect01LocalPosition);
						} else {
								this.m_model.m_plane.transform.localRotation = Quaternion.Euler (new Vector3 (this.m_model.m_plane.transform.localRotation.x, 270f, this.m_model.m_plane.transform.localRotation.z));
								// The unflipped branch restores the stored original positions
								// exactly.
								this.m_model.m_center02.transform.localPosition = BUtil.Clone (this.m_model.m_center02LocalPosition);
								this.m_model.m_gauge02.transform.localPosition = BUtil.Clone (this.m_model.m_gauge02LocalPosition);
								this.m_model.m_face02.transform.localPosition = BUtil.Clone (this.m_model.m_face02LocalPosition);
								this.m_model.m_effect01.transform.localPosition = BUtil.Clone (this.m_model.m_effect01LocalPosition);
						}
				}
				this.m_actionPos = Vector3.zero;
				this.m_actionPosStart = Vector3.zero;
				this.m_actionPosEnd = Vector3.zero;
				this.m_actionMoveSin = -1f;
				this.m_offsetPos = Vector3.zero;
		}

		/// <summary>
		/// Builds the position key: "P" plus the slot number for the player side, for example "P2",
		/// or "W" + stage id + "E" + slot number for enemies.
		/// </summary>
		private void _SetPosID ()
		{
				if (this.m_playerSide) {
						this.m_posIdStr = "P";
				} else {
						StageInfo currentStageInfo = BattleInfo2.s_inst.GetCurrentStageInfo ();
						this.m_posIdStr = "W" + currentStageInfo.m_id + "E";
				}
				this.m_posIdStr += this.m_posNo;
		}

		/// <summary>
		/// Runs once per frame. The blocks run in a fixed order: offset drain, action lunge and fly
		/// or levitate motion all feed m_offsetPos and m_actionPos, and these are written to the
		/// transform before warp, effects, death, item drop, touch pulse and idle aura are handled.
		/// </summary>
		private void Update ()
		{
				float animEndTime = 1f;
				bool moved = false;
				// m_offsetPos.z is drained toward zero at 1.15 × WAVE_MOVE_DIS per second. When it
				// crosses zero it is clamped, and the pending end callback runs once and is
				// cleared.
				if (this.m_offsetPos.sqrMagnitude > 0f) {
						float moveStep = CharCtrl2.WAVE_MOVE_DIS * 1.15f * Time.deltaTime;
						if (m_offsetPos.z > 0f) {
								m_offsetPos.z -= moveStep;
								if (m_offsetPos.z <= 0f) {
										m_offsetPos.z = 0f;
										if (m_offsetMoveEndFunc != null) {
												m_offsetMoveEndFunc ();
												m_offsetMoveEndFunc = null;
										}
								}
						} else if (m_offsetPos.z < 0f) {
								this.m_offsetPos.z += moveStep;
								if (this.m_offsetPos.z >= 0f) {
										this.m_offsetPos.z = 0f;
										if (this.m_offsetMoveEndFunc != null) {
												this.m_offsetMoveEndFunc ();
												this.m_offsetMoveEndFunc = null;
										}
								}
						}
						moved = true;
				}
				// Action lunge: the angle advances 720°/s, so a full 0–90° ease takes about 0.125
				// s. The z offset follows sin(angle) from the start point to the end point. The
				// end callback fires on the frame after the stored angle has reached 90.
				if (this.m_actionMoveSin >= 0f) {
						float sinDeg = this.m_actionMoveSin + 720f * Time.deltaTime;
						if (this.m_actionMoveSin >= 90f) {
								sinDeg = 90f;
								this.m_actionMoveSin = -1f;
								if (this.m_actionMoveEndFunc != null) {
										this.m_actionMoveEndFunc ();
										this.m_actionMoveEndFunc = null;
								}
						} else {
								this.m_actionMoveSin = sinDeg;
						}
						float rate = Mathf.Sin (0.017453292f * sinDeg);
						this.m_actionPos.z = this.m_actionPosStart.z + (this.m_actionPosEnd.z - this.m_actionPosStart.z) * rate;
						moved = true;
				}
				// Fly entrance (phase > 0): after the m_moveWait delay, the angle rises 0→90 at
				// 90°/s, so the arc lasts one second. At 0° y = 12 and z = -12, and at 90° both
				// are 0, so the character swoops down and forward into its slot. The landing
				// effect plays at the end.
				if (this.m_moveType == BattleInfo2.MoveInOutType.Fly) {
						if (this.m_movePhase > 0) {
								// m_moveDispDelay counts frames. When it reaches exactly 0 the
								// model is shown and the counter drops to -1, so Disp(true) runs
								// only once.
								if (this.m_moveDispDelay == 0) {
										this.Disp (true);
										this.m_moveDispDelay--;
								} else if (this.m_moveDispDelay > 0) {
										this.m_moveDispDelay--;
								}
								if (this.m_moveWait <= 0f) {
										this.m_moveSinDeg += 90f * Time.deltaTime;
										if (this.m_moveSinDeg >= 90f) {
												this.m_moveSinDeg = 90f;
												this.m_moveType = BattleInfo2.MoveInOutType.None;
												this.m_movePhase = 0;
												BattleCtrl2.s_inst.ShowEffect ("cha_landing", base.gameObject, false);
												if (this.m_offsetMoveEndFunc != null) {
														this.m_offsetMoveEndFunc ();
														this.m_offsetMoveEndFunc = null;
												}
										}
								} else {
										this.m_moveWait -= Time.deltaTime;
								}
								this.m_offsetPos.y = 12f * Mathf.Sin (0.017453292f * (90f + this.m_moveSinDeg));
								this.m_offsetPos.z = -12f * Mathf.Cos (0.017453292f * this.m_moveSinDeg);
						} else if (this.m_movePhase < 0) {
								// Fly exit runs from phase -1 down to -3. Phase -1 does a small
								// hop: the angle climbs to 120° at 155°/s and y = sin(angle).
								// Phase -2 reuses m_moveSinDeg as a 0.5 s wait. Phase -3 rises 8
								// units/s in y.
								switch (this.m_movePhase) {
								case -3:
										this.m_offsetPos.y += 8f * Time.deltaTime;
										break;
								case -2:
										this.m_moveSinDeg -= Time.deltaTime;
										if (this.m_moveSinDeg <= 0f) {
												// Moving the base position forward by the distance
												// and setting the offset to its negative leaves the
												// rendered z unchanged. The offset-drain block then
												// carries the character forward, and its callback
												// ends the move.
												float distance = CharCtrl2.WAVE_MOVE_DIS + 10f;
												this.m_position.z = distance;
												this.m_offsetPos.z = -distance;
												this.m_offsetMoveEndFunc = delegate {
														this.m_moveType = BattleInfo2.MoveInOutType.None;
														this.m_movePhase = 0;
												};
												this.m_movePhase--;
										}
										break;
								case -1:
										this.m_moveSinDeg += 155f * Time.deltaTime;
										float deg = this.m_moveSinDeg;
										if (deg >= 120f) {
												deg = 120f;
												this.m_moveSinDeg = 0.5f;
												this.m_movePhase--;
										}
										this.m_offsetPos.y = 1f * Mathf.Sin (0.017453292f * deg);
										break;
								}
						}
				} else if (this.m_moveType == BattleInfo2.MoveInOutType.Levitate) {
						// Levitate uses y = 48 × (1 - sin(angle)). Entering, the angle rises to 90
						// and y falls from 48 to 0. Exiting, the angle falls to 0 and y rises
						// toward 48. Both take one second after m_moveWait.
						if (this.m_movePhase > 0) {
								if (this.m_moveDispDelay == 0) {
										this.Disp (true);
										this.m_moveDispDelay--;
								} else if (this.m_moveDispDelay > 0) {
										this.m_moveDispDelay--;
								}
								if (this.m_moveWait <= 0f) {
										this.m_moveSinDeg += 90f * Time.deltaTime;
										if (this.m_moveSinDeg >= 90f) {
												this.m_moveSinDeg = 90f;
												this.m_moveType = BattleInfo2.MoveInOutType.None;
												this.m_movePhase = 0;
												BattleCtrl2.s_inst.ShowEffect ("cha_landing", base.gameObject, false);
												if (this.m_offsetMoveEndFunc != null) {
														this.m_offsetMoveEndFunc ();
														this.m_offsetMoveEndFunc = null;
												}
										}
								} else {
										this.m_moveWait -= Time.deltaTime;
								}
								this.m_offsetPos.y = 48f * (1f - Mathf.Sin (0.017453292f * this.m_moveSinDeg));
						} else if (this.m_movePhase < 0) {
								if (this.m_moveWait <= 0f) {
										this.m_moveSinDeg -= 90f * Time.deltaTime;
										if (this.m_moveSinDeg <= 0f) {
												this.m_moveSinDeg = 0f;
												this.m_moveType = BattleInfo2.MoveInOutType.None;
												this.m_movePhase = 0;
												if (this.m_offsetMoveEndFunc != null) {
														this.m_offsetMoveEndFunc ();
														this.m_offsetMoveEndFunc = null;
												}
										}
								} else {
										this.m_moveWait -= Time.deltaTime;
								}
								this.m_offsetPos.y = 48f * (1f - Mathf.Sin (0.017453292f * this.m_moveSinDeg));
						}
				}
				// The transform is written only when an offset or action move was active at the
				// start of this frame. Fly and levitate offsets change m_offsetPos, so they are
				// applied through this path.
				if (moved) {
						base.gameObject.transform.localPosition = this.m_position + this.m_actionPos + this.m_offsetPos;
				}
				if (this.m_moveType == BattleInfo2.MoveInOutType.Warp) {
						if (this.m_movePhase > 0) {
								if (this.m_moveDispDelay == 0) {
										this.Disp (true);
										this.m_moveDispDelay--;
										this.m_isMultiDeckWaveDelay = false;
								} else if (this.m_moveDispDelay > 0) {
										this.m_moveDispDelay--;
										// In multi-deck wave delay, the delay is cut to 0 once the
										// move object's z scale has shrunk at least 0.2 below its
										// saved value. The model then appears on the next frame.
										if (this.m_isMultiDeckWaveDelay && (UnityEngine.Object)this.m_SDCH_move != (UnityEngine.Object)null) {
												Vector3 localScale = this.m_SDCH_move.transform.localScale;
												if (this.m_SDCH_old.z - localScale.z >= 0.2f) {
														this.m_moveDispDelay = 0;
												}
										}
								}
								AnimatorStateInfo currentAnimatorStateInfo = this.m_model.m_meca.animator.GetCurrentAnimatorStateInfo (0);
								// Warp ends when the animator is in the warp state and the clip
								// has played through (normalizedTime >= 1). Entering switches to
								// standby, and exiting frames the character out.
								if (currentAnimatorStateInfo.fullPathHash == this.m_warpNameHash && currentAnimatorStateInfo.normalizedTime >= animEndTime) {
										this.m_model.m_meca.animator.SetTrigger ("standby");
										this.m_movePhase = 0;
										this.m_moveType = BattleInfo2.MoveInOutType.None;
								}
						} else if (this.m_movePhase < 0) {
								AnimatorStateInfo currentAnimatorStateInfo2 = this.m_model.m_meca.animator.GetCurrentAnimatorStateInfo (0);
								if (currentAnimatorStateInfo2.fullPathHash == this.m_warpNameHash && currentAnimatorStateInfo2.normalizedTime >= animEndTime) {
										this.FrameOut ();
										this.m_movePhase = 0;
										this.m_moveType = BattleInfo2.MoveInOutType.None;
								}
						}
				}
				if (!BattleCtrl2.s_inst.IsQuestResultExist ()) {
						if (!this.IsDead ()) {
								// While AT is full and the character is neither asleep nor
								// stopped, a side-specific ready effect repeats about every 0.767
								// s. _add_at presets the timer to 1, so the first effect fires on
								// the next frame.
								if (this.IsActiveTimeFull () && this.status != CharaInfo.Status.Sleep && this.status != CharaInfo.Status.Stop) {
										this.m_activeTimeEffectSec += Time.deltaTime;
										float effectInterval = 0.766666651f;
										if (this.m_activeTimeEffectSec >= effectInterval) {
												string effectName;
												if (this.m_playerSide) {
														effectName = BattleCtrl2.s_inst.m_playerActionEffectName;
												} else {
														effectName = BattleCtrl2.s_inst.m_enemyActionEffectName;
												}
												BattleCtrl2.s_inst.ShowEffect (effectName, base.gameObject, false);
												this.m_activeTimeEffectSec = 0f;
										}
								}
						}
				}
				if (!((UnityEngine.Object)this.m_model.m_meca == (UnityEngine.Object)null)) {
						if (!this.m_down) {
								// The death animation is finished once: m_down guards against a
								// second FrameOut.
								if (this.m_die) {
										if (this.m_model.m_meca.animator.GetBool ("dead_fl")) {
												AnimatorStateInfo currentAnimatorStateInfo3 = this.m_model.m_meca.animator.GetCurrentAnimatorStateInfo (0);
												if (currentAnimatorStateInfo3.fullPathHash == this.m_deadNameHash && currentAnimatorStateInfo3.normalizedTime >= animEndTime) {
														this.m_down = true;
														this.FrameOut ();
												}
										}
								}
						}
				}
				if (!this.m_playerSide) {
						if (this.m_die) {
								// For enemies, the item drop waits on its own countdown after
								// death and fires once, after which the timer is held at 0.
								if (this.m_dropItemWaitSec > 0f) {
										this.m_dropItemWaitSec -= Time.deltaTime;
										if (this.m_dropItemWaitSec <= 0f) {
												this.ItemDrop ();
												this.m_dropItemWaitSec = 0f;
										}
								}
						}
				}
				if (!this.b_attack) {
						if ((UnityEngine.Object)this.m_model != (UnityEngine.Object)null && (UnityEngine.Object)this.m_model.m_plane != (UnityEngine.Object)null) {
								// Touch pulse: scaleRate is a triangle wave, 1 - |2t/T - 1|, which
								// is 0 at the start, 1 at the midpoint and 0 at the end. For
								// example, with T = 0.2, touchActSc = 1.2 and t = 0.1, the rate is
								// 1 and the plane scale is 1.2. Scale snaps back to 1 when no
								// pulse is active.
								if (this.touchActTime != 0f) {
										this.touchActTc += Time.deltaTime;
										float scaleRate;
										if (this.touchActTc >= this.touchActTime) {
												scaleRate = 0f;
												this.touchActTime = 0f;
										} else {
												scaleRate = 1f - Mathf.Abs (this.touchActTc * 2f / this.touchActTime - 1f);
										}
										Vector3 planeScale = this.m_model.m_plane.transform.localScale;
										planeScale.x = (planeScale.y = (planeScale.z = 1f + scaleRate * (this.touchActSc - 1f)));
										this.m_model.m_plane.transform.localScale = planeScale;
								} else {
										this.m_model.m_plane.transform.localScale = Vector3.one;
								}
						}
				}
				if (!this.m_playerSide && !this.IsDead () && this.m_moveIn) {
						if (this.IsBoss () || this.m_param.m_charaType == CharaInfo.Type.Spirit) {
								// Bosses and spirits emit an idle aura every 20/30 s for the last
								// boss and 8/30 s otherwise. Using modulo keeps the leftover time,
								// so the interval does not drift.
								float idleInterval = (this.IsLastBoss () ? 20f : 8f) / 30f;
								this.m_idleEffectSec += Time.deltaTime;
								if (this.m_idleEffectSec >= idleInterval) {
										this.m_idleEffectSec %= idleInterval;
										string idleEffectName = "cha_sd01_";
										if (this.IsBoss ()) {
												if (this.IsLastBoss ()) {
														idleEffectName = "cha_sd_bossaura01";
												} else {
														idleEffectName += "w";
												}
										} else {
												// Non-boss spirits pick a colour suffix from their
												// element. An element not listed adds no suffix.
												string colorSuffix = string.Empty;
												switch (this.m_element) {
												case PersonalityInfo.Element.Magic:
														colorSuffix = "b";
														break;
												case PersonalityInfo.Element.Military:
														colorSuffix = "r";
														break;
												case PersonalityInfo.Element.Spirit:
														colorSuffix = "y";
														break;
												case PersonalityInfo.Element.Light:
														colorSuffix = "l";
														break;
												case PersonalityInfo.Element.Darkness:
														colorSuffix = "d";
														break;
												}
												idleEffectName += colorSuffix;
										}
										BattleCtrl2.s_inst.ShowEffect (idleEffectName, base.gameObject, false);
								}
						}
				}
		}

		private void LateUpdate ()
		{
				// Runs after every Update, so the UI reads the positions and gauges set this
				// frame.
				this.UpdateCharaUI ();
		}

		/// <summary>
		/// Counts down each timed status by the frame time and clears it when its timer expires. It
		/// does nothing while the battle or this character is paused, or when the character is
		/// dead.
		/// </summary>
		public void UpdateStatus ()
		{
				if (BattleCtrl2.IsPause ()) {
						return;
				}
				if (this.m_pause) {
						return;
				}
				if (this.IsDead ()) {
						return;
				}
				if (this.m_status != CharaInfo.Status.None) {
						this.m_statusKeepTime -= Time.deltaTime;
						if (this.m_statusKeepTime <= 0f) {
								// When sleep or stop wears off with a full gauge, the ready effect
								// that _add_at hid is shown again.
								if (this.m_status == CharaInfo.Status.Sleep || this.m_status == CharaInfo.Status.Stop) {
										if (this.IsActiveTimeFull ()) {
												this.m_ui.m_at.ShowEffect (true);
										}
										this.m_statusKeepWave = 0;
								}
								this.ResetStatus (false);
						}
				}
				if (this.m_specialMagicForbidden) {
						if (this.m_specialMagicForbiddenKeepTime > 0f) {
								this.m_specialMagicForbiddenKeepTime -= Time.deltaTime;
								if (this.m_specialMagicForbiddenKeepTime <= 0f) {
										this.SetNoSpStatus (false, 0f, false, 0);
								}
						}
				}
				if (this.m_antiDamageStatus != AntiDamageStatus.None) {
						if (this.m_antiDamageKeepTime > 0f) {
								this.m_antiDamageKeepTime -= Time.deltaTime;
								if (this.m_antiDamageKeepTime <= 0f) {
										this.SetAntiDamageStatus (CharaInfo.Status.None, 0f, 0f, false, 0);
								}
						}
				}
				// Parade time is only counted down here and is never cleared by this method.
				if (this.m_paradeStatus) {
						if (this.m_paradeKeepTime > 0f) {
								this.m_paradeKeepTime -= Time.deltaTime;
						}
				}
				if (this.m_vitalStatus != VitalStatus.None) {
						// The vital interval counter runs down every tick while any vital status
						// is set, whatever its keep time.
						this.m_vitalStatusIntervalCount -= Time.deltaTime;
						if (this.m_vitalStatusKeepTime > 0f) {
								this.m_vitalStatusKeepTime -= Time.deltaTime;
								if (this.m_vitalStatusKeepTime <= 0f) {
										this.SetVitalStatus (CharaInfo.Status.None, 0f, 0f, 0f, 0);
								}
						}
				}
				if (this.m_reraiseStatus != 0) {
						if (this.m_reraiseKeepTime > 0f) {
								this.m_reraiseKeepTime -= Time.deltaTime;
								if (this.m_reraiseKeepTime <= 0f) {
										this.SetReraiseStatus (0, 0f, 0f, false, 0);
								}
						}
				}
				if (this.m_antiStatus.m_antiStatus != AntiStatus.None) {
						if (this.m_antiStatus.m_antiKeepTime > 0f) {
								this.m_antiStatus.m_antiKeepTime -= Time.deltaTime;
								if (this.m_antiStatus.m_antiKeepTime <= 0f) {
										this.SetAntiStatus (this.m_antiStatus, CharaInfo.Status.None, 0f, 0f, CharCtrl2.FromType.None, 0);
								}
						}
				}
		}

		/// <summary>
		/// Advances AT once per call. Stun is consumed first, and no AT is gained while it lasts.
		/// Stop and sleep still compute speed and remaining count but add nothing.
		/// </summary>
		public void UpdateAT ()
		{
				if (BattleCtrl2.IsPause ()) {
						return;
				}
				if (this.m_pause) {
						return;
				}
				if (this.IsDead ()) {
						return;
				}
				if (this.m_doAction) {
						return;
				}
				if (this.m_stunTime > 0f) {
						this.m_stunTime -= Time.deltaTime;
						if (this.m_stunTime < 0f) {
								this.m_stunTime = 0f;
						}
				} else if (this.m_activeTime < this.m_activeTimeFull) {
						float speed = BattleCtrlParam2.CalcActiveTimeSpeed (this);
						if (this.m_status != CharaInfo.Status.Stop) {
								if (this.m_status != CharaInfo.Status.Sleep) {
										this._add_at (speed);
								}
						}
						if (this.m_activeTime >= this.m_activeTimeFull) {
								// Reaching full clears aiActionInit, so the AI prepares a fresh
								// action.
								this.aiActionInit = false;
						}
						// The remaining count is measured in calls at the current speed. For
						// example, full 100, current 40 and speed 2 give (100 - 40) / 2 = 30. It
						// is -1 when speed is not positive.
						if (speed > 0f) {
								this.m_atRemainCnt = (this.m_activeTimeFull - this.m_activeTime) / speed;
						} else {
								this.m_atRemainCnt = -1f;
						}
				}
				// Enemies with a full gauge burn one m_actionDelay step per call. IsActiveTimeFull
				// stays false until this delay reaches 0.
				if (!this.m_playerSide) {
						if (this.m_activeTime >= this.m_activeTimeFull) {
								if (this.m_actionDelay > 0) {
										this.m_actionDelay--;
								}
						}
				}
		}

		/// <summary>
		/// Adds to AT and clamps the result to 0..full. Monolith characters always add 0 but still
		/// go through the clamp and the UI refresh. The return value is the added amount truncated
		/// to an int.
		/// </summary>
		private int _add_at (float add)
		{
				float prevActiveTime = this.m_activeTime;
				if (this.IsMonolith ()) {
						add = 0f;
				}
				this.m_activeTime += add;
				if (this.m_activeTime >= this.m_activeTimeFull) {
						this.m_activeTime = this.m_activeTimeFull;
						this.m_activeTimeEffectSec = 1f;
						this.b_touch = false;
						// The full-gauge sound and "Ready" voice play only for the player side,
						// and only on the call where the gauge first reaches full.
						if (this.m_playerSide && prevActiveTime < this.m_activeTimeFull) {
								string seId = SEADMan.Play ("bt_atb_full", 0, SEADMan.soundType.ETC);
								if (!string.IsNullOrEmpty (seId)) {
										SEADMan.SetVolume (seId, BattleCtrl2.s_inst.m_atbFullVolume);
								}
								this.PlayVoice ("Ready", -1);
						}
				} else if (this.m_activeTime < 0f) {
						this.m_activeTime = 0f;
				}
				// m_activeTime_0 is the value that GetActiveTime and GetActiveTimeRatio report. It
				// is updated here, not in ResetAT.
				this.m_activeTime_0 = this.m_activeTime;
				this.SetAT ();
				if (this.m_status == CharaInfo.Status.Stop || this.m_status == CharaInfo.Status.Sleep) {
						this.m_ui.m_at.ShowEffect (false);
				}
				return (int)add;
		}

		/// <summary>
		/// Scales AT onto the 0..m_atmax gauge range. m_activeTimeFull is truncated to an int
		/// before the division.
		/// </summary>
		private int _get_at_gauge_val ()
		{
				float gaugeVal = this.m_activeTime * (this.m_atmax / (int)this.m_activeTimeFull);
				return (int)gaugeVal;
		}

		/// <summary>
		/// A negative at keeps the current AT and only resyncs the gauge. The whole method is
		/// skipped when there is no UI.
		/// </summary>
		public void ResetAT (float at = -1f)
		{
				if ((UnityEngine.Object)this.m_ui == (UnityEngine.Object)null) {
						return;
				}
				if (at >= 0f) {
						this.m_activeTime = at;
				}
				this.m_ui.ResetTime (this._get_at_gauge_val (), this.m_atmax);
		}

		private void SetAT ()
		{
				if ((UnityEngine.Object)this.m_ui == (UnityEngine.Object)null) {
						return;
				}
				this.m_ui.SetTime (this._get_at_gauge_val ());
		}

		/// <summary>
		/// Both conditions must hold: the gauge is full and any enemy action delay has run out.
		/// </summary>
		public bool IsActiveTimeFull ()
		{
				return this.m_activeTime >= this.m_activeTimeFull && this.m_actionDelay <= 0;
		}

		public bool IsActionEnable ()
		{
				// An action is also blocked while an action node is still pending.
				return !this.IsDead () && this.IsActiveTimeFull () && this.m_actionDataNode == null && this.m_status != CharaInfo.Status.Stop && this.m_status != CharaInfo.Status.Sleep;
		}

		/// <summary>
		/// Maps script strings to action types. null or any unknown string yields All.
		/// </summary>
		public static CharCtrl2.ActionType GetActionTypeByStr (string str)
		{
				CharCtrl2.ActionType result = CharCtrl2.ActionType.All;
				string key = str;
				if (key != null) {
						if (key == "mono") {
								result = CharCtrl2.ActionType.SingleNormal;
								return result;
						}
						if (key == "serial") {
								result = CharCtrl2.ActionType.ChainNormal;
								return result;
						}
						if (key == "special") {
								result = CharCtrl2.ActionType.Special;
								return result;
						}
				}
				return result;
		}

		/// <summary>
		/// Inverse of GetActionTypeByStr. Types not listed give an empty string.
		/// </summary>
		public static string GetActionTypeStr (CharCtrl2.ActionType type)
		{
				string result = string.Empty;
				switch (type) {
				case CharCtrl2.ActionType.SingleNormal:
						result = "mono";
						break;
				case CharCtrl2.ActionType.ChainNormal:
						result = "serial";
						break;
				case CharCtrl2.ActionType.Special:
						result = "special";
						break;
				case CharCtrl2.ActionType.All:
						result = "all";
						break;
				}
				return result;
		}

		public float GetActiveTime ()
		{
				return this.m_activeTime_0;
		}

		public float GetActiveTimeRatio ()
		{
				return this.m_activeTime_0 / this.m_activeTimeFull;
		}

		/// <summary>
		/// Sets AT as a fraction of full. For example, ratio 0.5 with full 100 gives 50.
		/// </summary>
		public void SetActiveTimeForTutorial (float ratio)
		{
				float at = ratio * this.m_activeTimeFull;
				this.ResetAT (at);
		}

		public float GetActiveTimeRemainCount ()
		{
				return this.m_atRemainCnt;
		}

		public void SetPause (bool flg)
		{
				this.m_pause = flg;
		}

		public bool IsPause ()
		{
				return this.m_pause;
		}

		/// <summary>
		/// Resets per-stage action results, sets the starting AT, then rebuilds buffs and statuses.
		/// </summary>
		public void StartStage (int stageIndex, CharCtrl2.StartType type)
		{
				if (this.m_recvActionResults != null) {
						this.m_recvActionResults.Clear ();
				} else {
						this.m_recvActionResults = new Dictionary<int, CharCtrl2.RecvActionResult> ();
				}
				// Relay battles offset the stage index by the quest wave, so only the true first
				// stage counts as 0.
				if (BattleInfo2.s_inst.isRelay) {
						stageIndex += BattleInfo2.s_inst.questInfo.wave;
				}
				bool isMulti = BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi;
				// AT is rebuilt on the first stage, in multi-deck play, on a non-battle start, or
				// for enemies. Otherwise player AT carries over between stages, and is computed
				// only if it was never initialized.
				if (stageIndex == 0 || isMulti || type != CharCtrl2.StartType.Battle || !this.m_playerSide) {
						// A base agility of 0 always starts at 0 AT.
						if (this.m_baseAgi == 0) {
								this.m_activeTime = 0f;
						} else {
								bool initActiveTime = true;
								if (this.m_playerSide && isMulti && type == CharCtrl2.StartType.Battle) {
										// In multi-deck battle starts the player slot restores its
										// kept AT, where a negative value means none was kept,
										// together with any kept skill lists.
										float keptPosAT = BattleCtrl2.s_inst.GetKeptPosAT (this.m_posNo);
										if (keptPosAT >= 0f) {
												this.m_activeTime = keptPosAT;
												initActiveTime = false;
										}
										List<CharCtrl2.AppliedSkill> keptPosSkill = BattleCtrl2.s_inst.GetKeptPosSkill (this.m_posNo);
										if (keptPosSkill != null && keptPosSkill.Count != 0) {
												this.m_appliedSkills = keptPosSkill;
										}
										List<CharCtrl2.AppliedSkill> keptPosSkillForSpecial = BattleCtrl2.s_inst.GetKeptPosSkillForSpecial (this.m_posNo);
										if (keptPosSkillForSpecial != null && keptPosSkillForSpecial.Count != 0) {
												this.m_appliedSkillsForSpecial = keptPosSkillForSpecial;
										}
								}
								if (initActiveTime) {
										this.m_activeTimeInitialized = true;
										this.m_activeTime = BattleCtrlParam2.CalcInitialActiveTime (this);
								}
						}
						this.ResetAT (-1f);
				} else if (!this.m_activeTimeInitialized) {
						this.m_activeTimeInitialized = true;
						this.m_activeTime = BattleCtrlParam2.CalcInitialActiveTime (this);
						if (this.m_baseAgi == 0) {
								this.m_activeTime = 0f;
						}
						this.ResetAT (-1f);
				}
				// A battle start clears applied skills and base stats, applies traits, then
				// reapplies skills on top. A retry clears them with the true flag and does not
				// reapply.
				if (type == CharCtrl2.StartType.Battle) {
						this.ResetAppliedSkill (false);
						this.ResetAppliedSkillForSpecial (false);
						this.ResetBaseParam (false);
						this.ApplyAppliedTokusei (null);
						this.ReapplyAppliedSkill (true);
						this.ReapplyAppliedSkillForSpecial (true);
				} else if (type == CharCtrl2.StartType.Retry) {
						this.ResetAppliedSkill (true);
						this.ResetAppliedSkillForSpecial (true);
						this.ResetBaseParam (false);
						this.ApplyAppliedTokusei (null);
				}
				// Every start clears all timed statuses and the tutorial action wait, whatever the
				// start type.
				this.ResetStatus (false);
				this.m_diedByStatus = false;
				this.ResetAntiDamageStatus (false);
				this.ResetNoSpStatus (false);
				this.ResetVitalStatus (false);
				this.ResetReraiseStatus (false);
				this.SetParadeStatus (false, 0f);
				this.ResetAntiStatus (this.m_antiStatus, false);
				this.m_tutorialActionWait = CharCtrl2.ActionType.None;
		}
}
