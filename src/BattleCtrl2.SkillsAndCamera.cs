/*
 * Chooses the characters a skill reaches and applies each of the skill's parameters to the battle.
 * It then plays the invalidate, reflect and counter follow-ups with timed waits. _ApplySkill is a
 * coroutine: it calls _GetScopeTargets once per scope and merges the results into one list without
 * duplicates. Sound effects shared through m_skillSe are cleared when a skill starts, queued once
 * each by AddSkillSe, and played together when the skill ends. The remaining members pass UI,
 * camera, timer, result and SP-gauge requests on to m_battleMain, m_btlCamScr, BattleUI2 or the
 * characters, and read m_player and m_enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class BattleCtrl2 : MonoBehaviour
{

	/// <summary>
	/// Collects the characters a scope reaches. Without ignoreDead, EnemyAll and FriendAll return
	/// the caller's array itself, so a caller that changes the result changes the source array.
	/// Every other case builds a fresh array, or returns null when nothing matches.
	/// </summary>
	private CharCtrl2[] _GetScopeTargets(CharCtrl2 exe, ScopeType scope, float value, CharCtrl2[] friends, CharCtrl2[] enemies, bool ignoreDead) {
		// When ignoreDead is true, these two scopes skip the early return and go through the
		// switch below, so their dead members can be removed after collection.
		if(scope.m_type == ScopeType.Type.EnemyAll && ! ignoreDead) {
			return enemies;
		}
		if(scope.m_type == ScopeType.Type.FriendAll && ! ignoreDead) {
			return friends;
		}
		CharCtrl2[] targets = null;
		// A linked list is used so the ignoreDead pass below can remove nodes in place while
		// walking the list.
		LinkedList<CharCtrl2> lst = new LinkedList<CharCtrl2>();
		switch(scope.m_type) {
		case ScopeType.Type.All:
			foreach(CharCtrl2 u in friends) {
				lst.AddLast(u);
			}
			foreach(CharCtrl2 u in enemies) {
				lst.AddLast(u);
			}
			break;
		case ScopeType.Type.Myself:
			if(exe != null) {
				lst.AddLast(exe);
			}
			break;
		case ScopeType.Type.Friend:
			// The int overload of Random.Range excludes its upper bound, so the index runs from 0
			// to Length-1; friends must not be empty here. With ignoreDead set, a dead pick is
			// removed afterwards rather than re-rolled, which leaves the result null.
			lst.AddLast(friends[Random.Range(0, friends.Length)]);
			break;
		case ScopeType.Type.FriendAll:
			foreach(CharCtrl2 u in friends) {
				lst.AddLast(u);
			}
			break;
		case ScopeType.Type.FriendOther:
			// The caller is excluded by reference and one of the others is drawn at random; when
			// exe is the only friend, nothing is added.
			List<CharCtrl2> _friendOtherList = new List<CharCtrl2>();
			foreach(CharCtrl2 u in friends) {
				if(exe == u) {
					continue;
				}
				_friendOtherList.Add(u);
			}
			if(_friendOtherList.Count > 0) {
				int _pos = Random.Range(0, _friendOtherList.Count);
				lst.AddLast(_friendOtherList[_pos]);
			}
			_friendOtherList.Clear();
			_friendOtherList = null;
			break;
		case ScopeType.Type.FriendOtherAll:
			foreach(CharCtrl2 u in friends) {
				if(exe == u) {
					continue;
				}
				lst.AddLast(u);
			}
			break;
		case ScopeType.Type.FriendMale:
			foreach(CharCtrl2 u in friends) {
				// Characters without param are skipped because the sex test reads param.
				if(u.param == null) {
					continue;
				}
				if(u.param.GetSex() == CharaInfo.Sex.Male) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendFemale:
			foreach(CharCtrl2 u in friends) {
				if(u.param == null) {
					continue;
				}
				if(u.param.GetSex() == CharaInfo.Sex.Female) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendNone:
			foreach(CharCtrl2 u in friends) {
				// The element scopes compare the element field exactly, so a character matches at
				// most one of these six scopes.
				if(u.element == PersonalityInfo.Element.None) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendMagic:
			foreach(CharCtrl2 u in friends) {
				if(u.element == PersonalityInfo.Element.Magic) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendMilitary:
			foreach(CharCtrl2 u in friends) {
				if(u.element == PersonalityInfo.Element.Military) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendSpirit:
			foreach(CharCtrl2 u in friends) {
				if(u.element == PersonalityInfo.Element.Spirit) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendLight:
			foreach(CharCtrl2 u in friends) {
				if(u.element == PersonalityInfo.Element.Light) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendDarkness:
			foreach(CharCtrl2 u in friends) {
				if(u.element == PersonalityInfo.Element.Darkness) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendTypeHuman:
			foreach(CharCtrl2 u in friends) {
				// The type scopes compare GetCharaType(), while Monolith and Captain use their own
				// predicates, so a character can match both a type scope and one of those two.
				if(u.GetCharaType() == CharaInfo.Type.Human) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendTypeUAV:
			foreach(CharCtrl2 u in friends) {
				if(u.GetCharaType() == CharaInfo.Type.UAV) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendTypeVTank:
			foreach(CharCtrl2 u in friends) {
				if(u.GetCharaType() == CharaInfo.Type.VTank) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendTypeSpirit:
			foreach(CharCtrl2 u in friends) {
				if(u.GetCharaType() == CharaInfo.Type.Spirit) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendTypeNoMove:
			foreach(CharCtrl2 u in friends) {
				if(u.GetCharaType() == CharaInfo.Type.NoMove) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendTypeMonolith:
			foreach(CharCtrl2 u in friends) {
				if(u.IsMonolith()) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendTypeCaptain:
			foreach(CharCtrl2 u in friends) {
				if(u.IsCaptain()) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.Enemy:
			lst.AddLast(enemies[Random.Range(0, enemies.Length)]);
			break;
		case ScopeType.Type.EnemyAll:
			foreach(CharCtrl2 u in enemies) {
				lst.AddLast(u);
			}
			break;
		case ScopeType.Type.EnemyMale:
			foreach(CharCtrl2 u in enemies) {
				if(u.param == null) {
					continue;
				}
				if(u.param.GetSex() == CharaInfo.Sex.Male) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyFemale:
			foreach(CharCtrl2 u in enemies) {
				if(u.param == null) {
					continue;
				}
				if(u.param.GetSex() == CharaInfo.Sex.Female) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyNone:
			foreach(CharCtrl2 u in enemies) {
				if(u.element == PersonalityInfo.Element.None) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyMagic:
			foreach(CharCtrl2 u in enemies) {
				if(u.element == PersonalityInfo.Element.Magic) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyMilitary:
			foreach(CharCtrl2 u in enemies) {
				if(u.element == PersonalityInfo.Element.Military) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemySpirit:
			foreach(CharCtrl2 u in enemies) {
				if(u.element == PersonalityInfo.Element.Spirit) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyLight:
			foreach(CharCtrl2 u in enemies) {
				if(u.element == PersonalityInfo.Element.Light) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyDarkness:
			foreach(CharCtrl2 u in enemies) {
				if(u.element == PersonalityInfo.Element.Darkness) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyTypeHuman:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetCharaType() == CharaInfo.Type.Human) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyTypeUAV:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetCharaType() == CharaInfo.Type.UAV) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyTypeVTank:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetCharaType() == CharaInfo.Type.VTank) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyTypeSpirit:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetCharaType() == CharaInfo.Type.Spirit) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyTypeNoMove:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetCharaType() == CharaInfo.Type.NoMove) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyTypeMonolith:
			foreach(CharCtrl2 u in enemies) {
				if(u.IsMonolith()) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyTypeCaptain:
			foreach(CharCtrl2 u in enemies) {
				if(u.IsCaptain()) {
					lst.AddLast(u);
				}
			}
			break;
		// A character matches when any one of its id, alias or scope key equals m_typeStr.
		// Monoliths and characters without param never match. Enemies are searched only outside
		// PVP, so in PVP only the friends array can supply matches.
		case ScopeType.Type.CharaId:
			foreach(CharCtrl2 u in friends) {
				if(u.param == null) {
					continue;
				}
				if(u.IsMonolith()) {
					continue;
				}
				if(u.param.info.m_id == scope.m_typeStr || u.GetAlias() == scope.m_typeStr || u.GetScopeKey() == scope.m_typeStr) {
					lst.AddLast(u);
				}
			}
			if(! BattleInfo2.s_inst.isPVP) {
				foreach(CharCtrl2 u in enemies) {
					if(u.param == null) {
						continue;
					}
					if(u.IsMonolith()) {
						continue;
					}
					if(u.param.info.m_id == scope.m_typeStr || u.GetAlias() == scope.m_typeStr || u.GetScopeKey() == scope.m_typeStr) {
						lst.AddLast(u);
					}
				}
			}
			break;
		case ScopeType.Type.FriendOverLevel:
			foreach(CharCtrl2 u in friends) {
				// The level comparisons are inclusive against a float. For example, a level of 10
				// with value 10 passes both the Over and the Less scope.
				if(u.GetLevel() >= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendLessLevel:
			foreach(CharCtrl2 u in friends) {
				if(u.GetLevel() <= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendOverCardLevel:
			foreach(CharCtrl2 u in friends) {
				if(u.GetCardLv() >= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendLessCardLevel:
			foreach(CharCtrl2 u in friends) {
				if(u.GetCardLv() <= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendOverCardSpdLevel:
			foreach(CharCtrl2 u in friends) {
				if(u.GetSpeedLv(string.Empty) >= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendLessCardSpdLevel:
			foreach(CharCtrl2 u in friends) {
				if(u.GetSpeedLv(string.Empty) <= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendOverCardSkillLevel:
			foreach(CharCtrl2 u in friends) {
				if(u.GetSkillLv(string.Empty) >= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.FriendLessCardSkillLevel:
			foreach(CharCtrl2 u in friends) {
				if(u.GetSkillLv(string.Empty) <= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyOverLevel:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetLevel() >= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyLessLevel:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetLevel() <= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyOverCardLevel:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetCardLv() >= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyLessCardLevel:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetCardLv() <= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyOverCardSpdLevel:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetSpeedLv(string.Empty) >= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyLessCardSpdLevel:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetSpeedLv(string.Empty) <= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyOverCardSkillLevel:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetSkillLv(string.Empty) >= value) {
					lst.AddLast(u);
				}
			}
			break;
		case ScopeType.Type.EnemyLessCardSkillLevel:
			foreach(CharCtrl2 u in enemies) {
				if(u.GetSkillLv(string.Empty) <= value) {
					lst.AddLast(u);
				}
			}
			break;
		default:
			break;
		}
		// Next is saved before Remove, because Remove unlinks the node and its Next would then be
		// null, ending the walk early.
		if(ignoreDead) {
			LinkedListNode<CharCtrl2> node = lst.First;
			LinkedListNode<CharCtrl2> next;
			for(; node != null; node = next) {
				next = node.Next;
				if(node.Value.IsDead()) {
					lst.Remove(node);
				}
			}
		}
		// An empty result is returned as null rather than as a zero-length array, so callers check
		// for both, as _ApplySkill does.
		if(lst.Count > 0) {
			targets = new CharCtrl2[lst.Count];
			lst.CopyTo(targets, 0);
		}
		lst = null;		// for GC
		return targets;
	}

	// スキル適用
	private IEnumerator _ApplySkill(SkillInfo skill, string card_pos, CharCtrl2 exe, CharCtrl2[] friends, CharCtrl2[] enemies) {

		// This value is always true, so exe.m_playerSide ^ sideReverse is simply the opposite
		// side: true ^ true gives false, and false ^ true gives true.
		bool sideReverse = true;
		
		// スキル発動者、スキルの設定が空ならスキップ
		if(exe == null || skill == null || skill.m_param == null) {
			yield break;
		}
		
		// The list is emptied so that sounds queued by an earlier skill are not replayed when this
		// skill's queue is played at the end.
		m_skillSe.Clear();

		// スキルレベル
		int skill_lv = exe.GetSkillLv(card_pos);
		Battle.Log(1, string.Format("_ApplySkill  id:{0} lv:{1} exe:{2}", skill.m_id, skill_lv, exe.name));
		
		foreach(SkillInfo.AddParam param in skill.m_param) {

			// A fresh list is created for each parameter. The SpGauge, SpRegene and Timer branches
			// never fill it, so those parameters skip the targeting block below.
			List<CharCtrl2> targets = new List<CharCtrl2>();   // 対象キャラ（視線起点キャラの配列）
			
			// スルー
			if(param.m_type == ParamType.Type.Unknown) {
				continue;
			}
			// スペシャルゲージ増減
			else if(param.m_type == ParamType.Type.SpGauge) {

				// The base is 100 and the result is divided by 100 before AddSpGauge. For example,
				// a computed add of 25 becomes a rate of 0.25.
				float add = SkillInfo.CalcSkillPowerForBattle(skill_lv, param.m_growRate, 100f, param.m_value, param.m_percent);
				
				Battle.Log(1, string.Format("skill sp_gauge add:{0} lv:{1} growRage:{2} val:{3} percent:{4}",
				                            add, skill_lv, param.m_growRate, param.m_value, param.m_percent)
				           );
				
				bool playerSide = exe.m_playerSide;
				if(param.m_scope != null && param.m_scope.Length > 0) {
					//判定を行う  1つでも敵が含まれてたら
					foreach(ScopeType scope in param.m_scope) {
						// The gauge side flips to the opponent when any scope's type string
						// contains "enemy"; this is an ordinal, case-sensitive match. Otherwise it
						// stays on the caster's side.
						if(scope.m_typeStr.Contains("enemy")) {
							playerSide = exe.m_playerSide ^ sideReverse;
							break;
						}
					}
				}
				
				AddSpGauge(playerSide, add / 100f, false, Vector3.zero);
				
				// The gauge effect depends on the caster's side, not on the side whose gauge
				// changed.
				if(exe.m_playerSide) {
					BattleUI2.s_inst.ShowSpGaugeEffect(true);
				}

				//spUPEFのSeタイミングを合わせる
				AddSkillSe(add > 0 ? "bt_skill_up" : "bt_skill_down");
			}
			// スペシャルゲージ継続的増減
			else if(param.m_type == ParamType.Type.SpRegene) {

				// Unlike SpGauge, this add is handed to SetSpGaugeStatus without being divided by
				// 100.
				float add = SkillInfo.CalcSkillPowerForBattle(skill_lv, param.m_growRate, 100f, param.m_value, param.m_percent);

				bool playerSide = exe.m_playerSide;
				if(param.m_scope != null && param.m_scope.Length > 0) {
					//判定を行う  1つでも敵が含まれてたら
					foreach(ScopeType scope in param.m_scope) {
						if(scope.m_typeStr.Contains("enemy")) {
							playerSide = exe.m_playerSide ^ sideReverse;
							break;
						}
					}
				}

				m_battleMain.SetSpGaugeStatus(playerSide, add, -1f, param.m_interval, skill.m_is_all_wave);

				//spUPEFのSeタイミングを合わせる
				AddSkillSe(add > 0 ? "bt_skill_up" : "bt_skill_down");
			}
			// タイマー
			else if(param.m_type == ParamType.Type.Timer) {
				// The timer's base is the quest time limit. When the quest is not in timer mode,
				// nothing changes and no sound is queued.
				if(BattleInfo2.s_inst.IsTimerMode()) { // 制限時間がないクエストの場合はスキップ
					float add = SkillInfo.CalcSkillPowerForBattle(skill_lv, param.m_growRate, BattleInfo2.s_inst.questInfo.timelimit, param.m_value, param.m_percent);

					Battle.Log(1, string.Format("Skill AddTimer:{0}  lv:{1} grow:{2} base:{3} add:{4} percent:{5}",
					                            add, skill_lv, param.m_growRate, BattleInfo2.s_inst.questInfo.timelimit, param.m_value, param.m_percent)
					           );
					
					AddTimer(add);

					//spUPEFのSeタイミングを合わせる
					AddSkillSe(add > 0 ? "bt_skill_up" : "bt_skill_down");
				}
			}
			// スクリプトにターゲット指定があり
			else if(param.m_targetsFromScript != null && param.m_targetsFromScript.Length > 0) {
				// Script targets replace the scope lookup entirely. Position ids that resolve to
				// no character are dropped, and duplicates are not filtered here, unlike on the
				// scope path.
				foreach(string posId in param.m_targetsFromScript) {
					CharCtrl2 cc = GetCharacterByPosId(posId);
					if(cc != null) {
						targets.Add(cc);
					}
				}
			}
			// スキルに設定されているターゲット
			else {
				// A parameter with neither script targets nor a scope does nothing.
				if(param.m_scope == null || param.m_scope.Length == 0) {
					continue;
				}

				foreach(ScopeType scope in param.m_scope) {
					// Only Decoy asks for dead characters to be removed. Every other type also
					// receives dead characters, which the Revival branch below needs in order to
					// find anyone to revive.
					CharCtrl2[] ccs = _GetScopeTargets(exe, scope, param.m_scope_value, friends, enemies, param.m_type == ParamType.Type.Decoy ? true : false);
					
					// NULLやサイズ0なら対象外
					if(ccs == null || ccs.Length == 0) {
						continue;
					}
					
					// 重複をしていないキャラのみ対象に突っ込む
					foreach(CharCtrl2 cc in ccs) {
						bool skip = false;
						foreach(CharCtrl2 cc2 in targets) {
							if(cc == cc2) {
								skip = true;
								break;
							}
						}
						if(! skip) {
							targets.Add(cc);
						}
					}
				}
			}
			
			// ターゲットが選択できていれば処理へ
			if(targets.Count > 0) {
				// From here on the list returned by PickupShield is used instead of the collected
				// targets.
				targets = CharCtrl2.PickupShield(targets);
				// デコイ
				if(param.m_type == ParamType.Type.Decoy) {
					if(targets != null && targets.Count > 0) {
						// A decoy affects one randomly drawn target, and that target's side
						// decides whether the player or the enemy aim is reset.
						CharCtrl2 tgt = targets[Random.Range(0, targets.Count)];
						Battle.Log(1, "Skill decoy:" + tgt.posId + " " + tgt.gameObject.name);
						// 視線起点取り直し
						if(tgt.m_playerSide) {
							m_battleMain.SetTargetPlayer(tgt, false, BattleCtrl2_Main.TargetReason.Skill, skill.m_is_all_wave, false);
						}
						else {
							m_battleMain.SetTargetEnemy(tgt, false, BattleCtrl2_Main.TargetReason.Skill, skill.m_is_all_wave, false, true);
						}
						tgt.DispSkillEfMark(true);

						AddSkillSe("bt_skill_up");
					}
				}
				else {
					// 復活は、同じウェーブから取り直し
					if(param.m_type == ParamType.Type.Revival) {
						// Each revival waits for the model change to finish and then one more
						// frame, so several revivals run one after another, not in parallel.
						foreach(CharCtrl2 cc in targets) {
							if(cc == null) {
								continue;
							}
							// 死亡し、かつ逃走していない、かつデータがあるときは復活させる
							if(cc.IsDead() && !cc.IsEscape() && cc.param != null && ! string.IsNullOrEmpty(cc.param.assetName)) {
								cc.gameObject.SetActive(true); // 表示.chgeでSkipされるので先に出す
								yield return StartCoroutine(ChangeSDModelCor(cc, cc.param.assetName, cc.param.m_cardId, true));	// SDModel取り直し. await
								yield return null;	// ちょっと待つ
							}
						}
					}

					// スキルターゲットに対し、スキル発動
					List<BattleCtrl2.ReflectSkillParam> refList = new List<BattleCtrl2.ReflectSkillParam>();
					List<CharCtrl2> antiList = new List<CharCtrl2>();
					foreach(CharCtrl2 cc in targets) {
						if(cc == null) {
							continue;
						}

						if(param.m_type == ParamType.Type.Damage) {
							// The damage is computed from the target's own hpmax as the base and
							// truncated to int by the cast.
							int ret = (int)SkillInfo.CalcSkillPowerForBattle(skill_lv, param.m_growRate, cc.hpmax, param.m_value, param.m_percent);
							
							// Reflect: the target takes 0 and the stored amount is ret *
							// antiDamagePercent. For example, 200 at 0.5 stores 100, dealt back
							// later.
							if(cc.antiDamageStatus == CharaInfo.Status.Reflect) {
								cc.SkillDamage(0);
								BattleCtrl2.ReflectSkillParam refp = new BattleCtrl2.ReflectSkillParam();
								refp.status = CharaInfo.Status.Reflect;
								refp.damage = ret * cc.antiDamagePercent;
								refp.tgt = cc;
								refList.Add(refp);
							}
							else if(cc.antiDamageStatus == CharaInfo.Status.AbsorbHp) {
								// AbsorbHp heals by ret * antiDamagePercent, truncated, and stores
								// 0 damage; the entry still exists so the status can be cleared
								// later.
								ret = (int)(ret * cc.antiDamagePercent);
								cc.SkillRecovery(ret, false);
								BattleCtrl2.ReflectSkillParam refp = new BattleCtrl2.ReflectSkillParam();
								refp.status = CharaInfo.Status.AbsorbHp;
								refp.damage = 0;
								refp.tgt = cc;
								refList.Add(refp);
							}
							else if(cc.antiDamageStatus == CharaInfo.Status.AbsorbSp) {
								// AbsorbSp turns the blocked damage into gauge on the target's own
								// side, and only when the amount is positive.
								cc.SkillDamage(0);
								float percent = BattleCtrlParam2.CalcAbsorbSpGaugePoint(ret, cc.hpmax, cc.antiDamagePercent) * 10000f;
								float damage = percent / 10000f;
								if(damage > 0) {
									BattleCtrl2.s_inst.AddSpGauge(cc.m_playerSide, damage, true, cc.GetCenter().position);
								}
								BattleCtrl2.ReflectSkillParam refp = new BattleCtrl2.ReflectSkillParam();
								refp.status = CharaInfo.Status.AbsorbSp;
								refp.damage = 0;
								refp.tgt = cc;
								refList.Add(refp);
							}
							else if(cc.antiDamageStatus == CharaInfo.Status.Counter) {
								// Counter: the target takes the full damage, and a counter is
								// recorded only if the target survives.
								cc.SkillDamage(ret);
								if(! cc.IsDead()) {
									BattleCtrl2.ReflectSkillParam refp = new BattleCtrl2.ReflectSkillParam();
									refp.status = CharaInfo.Status.Counter;
									refp.damage = ret * cc.antiDamagePercent;
									refp.tgt = cc;
									refList.Add(refp);
								}
							}
							else {
								// A true return from ApplySkill marks the target for the
								// invalidate effect shown below.
								bool anti = cc.ApplySkill(param, skill.m_is_all_wave, skill_lv);
								if(anti) {
									antiList.Add(cc);
								}
							}
						}
						else {
							bool anti = cc.ApplySkill(param, skill.m_is_all_wave, skill_lv);
							if(anti) {
								antiList.Add(cc);
							}
						}
					}
					
					// 無効化演出補正
					if(antiList.Count > 0) {
						// Each invalidated target gets its own effect, while the sound plays once
						// and is followed by a one-second wait before the reflect stage.
						foreach(CharCtrl2 cc in antiList) {
							BattleCtrl2.s_inst.ShowEffect("dmg_invalidate", cc.GetEffect01().gameObject);
						}
						SEADMan.Play("bt_skill_reflection02", 0, SEADMan.soundType.ETC);
						yield return new WaitForSeconds(1.0f);
					}
					
					// 反射演出
					if(refList.Count > 0) {
						yield return new WaitForSeconds(0.8f);
						bool isSound = false;
						float damage = 0;
						foreach(BattleCtrl2.ReflectSkillParam refp in refList) {
							// Only Reflect and Counter entries add damage and effects. Absorb
							// entries stay in refList only so their status is cleared below.
							if(refp.status == CharaInfo.Status.Reflect || refp.status == CharaInfo.Status.Counter) {
								isSound = true;
								damage += refp.damage;
								BattleCtrl2.s_inst.ShowEffect("dmg_tor_hansha_B", refp.tgt.GetEffect01().gameObject);
							}
						}
						if(isSound) {
							SEADMan.Play("bt_skill_reflection02", 0, SEADMan.soundType.ETC);
						}
						yield return new WaitForSeconds(0.6f);
						CharCtrl2 reflectExe = exe;
						// The caster is passed through PickupShield, so the returned damage may
						// land on a different character chosen at random. If the list comes back
						// empty, nobody takes it.
						List<CharCtrl2> shields = new List<CharCtrl2>(){reflectExe};
						shields = CharCtrl2.PickupShield(shields);
						if(shields.Count > 0) {
							reflectExe = shields[Random.Range(0, shields.Count)];
						}
						else {
							reflectExe = null;
						}
						if(reflectExe != null && damage > 0) {
							// The summed float damage is truncated once. For example, 100.5 + 50.6
							// = 151.1 deals 151.
							reflectExe.SkillDamage((int)damage);
							BattleCtrl2.s_inst.ShowEffect("dmg_tor_hansha_C", reflectExe.GetEffect01().gameObject);
							SEADMan.Play("bt_skill_reflection03", 0, SEADMan.soundType.ETC);
						}
						// ここで防御系を解除
						foreach(BattleCtrl2.ReflectSkillParam refp in refList) {
							// Only anti-damage statuses set by a skill are cleared, and only after
							// all reflected damage has been dealt.
							if(refp.tgt.antiDamageFromSkill) {
								refp.tgt.SetAntiDamageStatus(CharaInfo.Status.None, 0, 0, false);
							}
						}
						reflectExe = null;		// for GC
					}
					
					antiList.Clear();
					antiList = null;		// for GC
					refList.Clear();
					refList = null;		// for GC
				}
			}
			// ターゲットリストをクリア
			targets.Clear();
			targets = null;		// for GC
		}

		// Each queued sound plays once, after all parameters have been processed.
		foreach(string se in m_skillSe) {
			SEADMan.Play(se, 0, SEADMan.soundType.ETC);
		}
	}

	public void AddSkillSe(string str) {
		// Find returns null when no entry matches, so the string is added only if it is not
		// already queued.
		if(string.IsNullOrEmpty(m_skillSe.Find(delegate (string m) { return (m==str); }))) {
			m_skillSe.Add(str);
		}
	}

	public void AddTimer(float add) {
		// The same amount goes to the battle timer and to the on-screen telop.
		m_battleMain.AddTimer(add);
		BattleUI2.s_inst.AddTimerTelop(add);
	}

	protected void BattleSetup()
	{
		// The main battle is set up before the UI is shown. On the first stage after Load1st,
		// without a retry, only the character UI comes in and the user panel is not shown by this
		// path.
		m_battleMain.setup(BattleInfo2.s_inst.stageIndex, m_retryStage);

		// Load1stの後は初回キャラ呼び出し専用の演出を使用する
		if(b_load1st && ! m_retryStage) {
			_ShowCharaUI(true);
		}
		else {
			ShowNormalUI(true);
		}

		// The result is reset and the pause key released, so a stage starts unpaused with no
		// result.
		m_stageResult = Result.None;
		SetPauseKey(false, "BattleSetup");
	}

	public void BattleEnd(Result result)
	{
		// The result is stored first, because the finish log line below reads m_stageResult.
		m_stageResult = result;

		if(result == Result.Giveup) {
			Battle.Log(1, "---GIVEUP---");
		}
		else if(result == Result.Timeup) {
			Battle.Log(1, "---TIMEUP---");
		}
		else {
			Battle.Log(1, "!!!FINISH!!!  You " + m_stageResult.ToString());
		}

		// StageResultSetUp
		StageResultSetup();

		// 中断だから、ポーズを閉じる(戦闘再開すると、本来は自動でポーズする)
		if(BattleUI2.s_inst.IsPauseDialogOpening()) {
			// The pause dialog is cancelled only when it is open, and the pause key is released
			// along with it.
			BattleUI2.s_inst.PauseDialogCancel();
			SetPauseKey(false, "PauseButtonInpl");
		}

	}

	public bool BattleIsUp() {
		return m_battleMain.IsUp();
	}

	public static int GetActionNo() {
		// This reads s_inst without a null check, unlike the magic-sequence lookups below.
		return s_inst.m_battleMain.GetActionNo();
	}


	// --------------------------------------------
	// @brief show/hide battle UI

	public void ShowNormalUI(bool show, bool bDirect = false)
	{
		_ShowCharaUI(show, bDirect);
		BattleUI2.s_inst.ShowUserPanel(show);
	}


	private void _ShowCharaUI(bool show, bool bDirect = false)
	{
		// Showing skips dead characters, while hiding applies to every character. Characters
		// without m_ui are ignored in both cases.
		if(show) {
			foreach(CharCtrl2 cc in m_player) {
				if(cc.IsDead()) {
					continue;
				}
				if(cc.m_ui != null) {
					cc.m_ui.In();
				}
			}
			foreach(CharCtrl2 cc in m_enemy) {
				if(cc.IsDead()) {
					continue;
				}
				if(cc.m_ui != null) {
					cc.m_ui.In();
				}
			}
		}
		else {
			foreach(CharCtrl2 cc in m_player) {
				if(cc.m_ui != null) {
					cc.m_ui.Out();
				}
			}
			foreach(CharCtrl2 cc in m_enemy) {
				if(cc.m_ui != null) {
					cc.m_ui.Out();
				}
			}
		}
	}


	// --------------------------------------------
	// @brief camera

	protected void _ApplyCamera()
	{
		m_mainCamRoot.transform.position = m_btlCamScr.position;
		m_mainCamRoot.transform.rotation = m_btlCamScr.rotation;
		// The field of view is scaled by the viewport height. For example, 60 with a rect height
		// of 0.5 gives 30.
		m_mainCam.fieldOfView = m_btlCamScr.fieldOfView * m_mainCam.rect.height;
		m_mainCam.nearClipPlane = m_btlCamScr.nearClipPlane;
		m_mainCam.farClipPlane = m_btlCamScr.farClipPlane;
	}

	public void CameraZoomIn( Vector3 target, bool direct )
	{
		// Only the direct path copies the camera script's state to the main camera here; the eased
		// path only starts the camera script's zoom.
		if(direct) {
			m_btlCamScr.ZoomInDirect(target);
			_ApplyCamera();
		}
		else {
			m_btlCamScr.ZoomIn(target);
		}
	}
	public void CameraZoomOut( )
	{
		m_btlCamScr.ZoomOut();
	}


	// --------------------------------------------
	// @brief characters

	private void _RepositionCharacters()
	{
		// Every character is repositioned, dead ones included.
		foreach(CharCtrl2 cc in m_player) {
			cc.reposition();
		}
		foreach(CharCtrl2 cc in m_enemy) {
			cc.reposition();
		}
	}

	public void ShakeCamera() {
		// Shaking does nothing when the main camera has no CameraShake2 component.
		CameraShake2 cmr_shk = m_mainCam.GetComponent<CameraShake2>();
		if(cmr_shk != null) {
			cmr_shk.DoShake();
		}
	}

	// スペシャルマジック用
	public static CASequence GetSpecialMagicSeq(string pos) {
		// Returns null when no battle instance exists. Player positions are searched before enemy
		// ones, and the first posId match wins.
		if(s_inst == null) {
			return null;
		}
		foreach(CharCtrl2 cc in s_inst.m_player) {
			if(cc.posId == pos) {
				return cc.GetSpecialMagicSeq();
			}
		}
		foreach(CharCtrl2 cc in s_inst.m_enemy) {
			if(cc.posId == pos) {
				return cc.GetSpecialMagicSeq();
			}
		}
		return null;
	}

	// シンクロマジック用
	public static CASequence GetSynchroMagicSeq(string pos) {
		// This follows the same lookup order and null cases as GetSpecialMagicSeq.
		if(s_inst == null) {
			return null;
		}
		foreach(CharCtrl2 cc in s_inst.m_player) {
			if(cc.posId == pos) {
				return cc.GetSynchroMagicSeq();
			}
		}
		foreach(CharCtrl2 cc in s_inst.m_enemy) {
			if(cc.posId == pos) {
				return cc.GetSynchroMagicSeq();
			}
		}
		return null;
	}

	// パートナーマジック用
	public static CASequence GetPartnerMagicSeq(string pos) {
		// This follows the same lookup order and null cases as GetSpecialMagicSeq.
		if(s_inst == null) {
			return null;
		}
		foreach(CharCtrl2 cc in s_inst.m_player) {
			if(cc.posId == pos) {
				return cc.GetPartnerMagicSeq();
			}
		}
		foreach(CharCtrl2 cc in s_inst.m_enemy) {
			if(cc.posId == pos) {
				return cc.GetPartnerMagicSeq();
			}
		}
		return null;
	}

	#region SPGaugeOperation
	public int GetSpGaugeCount(bool playerSide) {
		// The gauge methods in this region pass their arguments straight to m_battleMain.
		return m_battleMain.GetSpGaugeCount(playerSide);
	}
	public float GetSpGaugeCountF(bool playerSide) {
		return m_battleMain.GetSpGaugeCountF(playerSide);
	}
	public int GetSpGaugeOne() {
		return m_battleMain.GetSpGaugeOne();
	}
	public int GetSpGaugeMax() {
		return m_battleMain.GetSpGaugeMax();
	}
	/// <summary>
	/// Without an explicit start position, the item-move start is Vector3.zero.
	/// </summary>
	public void AddSpGauge(bool playerSide, float sp_rate, bool itemMove = false, Vector3 itemMoveStartPos = default) {
		m_battleMain.AddSpGauge(playerSide, sp_rate, itemMove, itemMoveStartPos);
	}
	public void SetSpGaugeForTutorial(float percent) {
		m_battleMain.SetSpGaugeForTutorial(percent);
	}

	public BattleCtrl2_Main.LastActionDataForTutorial GetLastActionDataForTutorial() {
		// This returns the field directly, so the caller sees m_battleMain's current value.
		return m_battleMain.m_lastActionForTutorial;
	}
	#endregion
}
