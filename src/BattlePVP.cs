/*
 * Decides, on each call, what one side's characters do in a PVP battle. MainRoutine compares both
 * sides' living characters and returns the acting positions, the action type and an optional enemy
 * target. It runs a fixed priority of stages: wipe-out specials, wipe-out normal attacks, dispel
 * and status specials, answers to damage shields, heal specials, single kills, then a timing stage
 * that decides whether to act now or wait, and finally ordering several attackers. The static
 * helpers summarise a team (HP, gauge, status), predict damage and kills, judge whether a special
 * is worth using, and score targets with tactics weights. Tactics and last special users are kept
 * per side in fields that WaveInit sets, and the routine also writes the characters' aiActionInit,
 * aiActionWait and aiSortVal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattlePVP : MonoBehaviour {
	//------------------------
	// メンバ変数

	//PVPでのspecial攻撃を使うキャラ
	[SerializeField]
	private CharCtrl2 m_pvpSpUseCharaP = null;
	/// <summary>
	/// Each of these two fields holds the character last issued a Special action: the field above
	/// for the player side, the one below for the enemy side. MainRoutine uses it to sometimes pass
	/// that character over for its next forced special. Both are cleared at wave start, wave end
	/// and on destroy.
	/// </summary>
	[SerializeField]
	private CharCtrl2 m_pvpSpUseCharaE = null;

	//作戦データ
	[Serializable]
	class Tactics
	{
		/// <summary>
		/// Fields are copied from an MstTactics master row. Of them, MainRoutine's target scoring
		/// reads only m_targetSearch.
		/// </summary>
		public string m_id = string.Empty;
		public int m_number = 0;
		public string m_viewstr = string.Empty;
		public bool m_enable = false;
		/// <summary>
		/// Holds weight rows indexed by enemy count minus one; GetAttackTarget uses the last row
		/// when there are more enemies than rows. A null value makes GetAttackTarget fall back to
		/// its built-in four-row table.
		/// </summary>
		public TargetSearchParam[] m_targetSearch = null;

		[Serializable]
		public class TargetSearchParam
		{
			/// <summary>
			/// GetAttackTarget multiplies m_hp, m_atk, m_spd and m_combo_x by a target's rank in a
			/// sorted list, and adds m_element, m_rarity (times rarity), m_wide_n and m_wide_s as
			/// bonuses. A random value in [m_rand_min, m_rand_max) is added only when either bound
			/// is non-zero.
			/// </summary>
			public int m_hp = 0;
			public int m_atk = 0;
			public int m_spd = 0;
			public int m_combo_x = 0;
			public int m_rarity = 0;
			public int m_element = 0;
			public int m_wide_n = 0;
			public int m_wide_s = 0;
			public int m_rand_min = 0;
			public int m_rand_max = 0;

			public TargetSearchParam()
			{
			}

			public TargetSearchParam(int hp, int atk, int spd, int combo_x, int rarity, int element, int wide_n, int wide_s, int rand_min, int rand_max)
			{
				m_hp = hp;
				m_atk = atk;
				m_spd = spd;
				m_combo_x = combo_x;
				m_rarity = rarity;
				m_element = element;
				m_wide_n = wide_n;
				m_wide_s = wide_s;
				m_rand_min = rand_min;
				m_rand_max = rand_max;
			}

			/// <summary>
			/// Field names differ from the source: combo_rate feeds m_combo_x, and enemy_all_n and
			/// enemy_all_s feed m_wide_n and m_wide_s.
			/// </summary>
			public TargetSearchParam(TargetSearch ts)
			{
				m_hp = ts.hp;
				m_atk = ts.atk;
				m_spd = ts.spd;
				m_combo_x = ts.combo_rate;
				m_rarity = ts.rarity;
				m_element = ts.element;
				m_wide_n = ts.enemy_all_n;
				m_wide_s = ts.enemy_all_s;
				m_rand_min = ts.rand_min;
				m_rand_max = ts.rand_max;
			}
		}

		public Tactics()
		{
		}

		public Tactics(MstTactics master)
		{
			m_id = master.mst_tactics_id;
			// The cast truncates any fractional part of number toward zero.
			m_number = (int)master.number;
			m_viewstr = master.viewstr ?? string.Empty;
			// Any non-zero enable value, negative ones included, counts as enabled.
			m_enable = ( master.enable == 0f ) ? false : true;

			// Null and empty arrays both leave m_targetSearch null, so GetAttackTarget never
			// indexes an empty table from here.
			if ( master.target_search == null ) {
				m_targetSearch = null;
			} else if ( master.target_search.Length > 0 ) {
				m_targetSearch = new TargetSearchParam[master.target_search.Length];

				for ( int i = 0; i < master.target_search.Length; i++ ) {
					m_targetSearch[i] = new TargetSearchParam(master.target_search[i]);
				}
			} else {
				m_targetSearch = null;
			}
		}

		/// <summary>
		/// The finalizer only drops references to the weight rows; it releases no other resource.
		/// </summary>
		~Tactics()
		{
			if ( m_targetSearch != null ) {
				for ( int i = 0; i < m_targetSearch.Length; i++ ) {
					m_targetSearch[i] = null;
				}
				m_targetSearch = null;
			}
		}
	}

	//作戦
	private Tactics m_tacticsP = null;
	/// <summary>
	/// Tactics for each side are loaded lazily by WaveInit, only while still null, so the first
	/// wave's lookup is kept for later waves. They are cleared only in OnDestroy. Null is allowed
	/// and means the built-in target weights are used.
	/// </summary>
	private Tactics m_tacticsE = null;

	//AIルーチンの戻り
	public class RoutineResult
	{
		/// <summary>
		/// m_touch carries the action type and the list of acting position ids. m_aiTarget is an
		/// enemy position id, left empty when no stage picked one.
		/// </summary>
		public BtlTouchCtrl.TouchInfo	m_touch = null;		//行動
		public string					m_aiTarget = null;	//攻撃対象

		public RoutineResult()
		{
		}

		~RoutineResult()
		{
			m_touch = null;
		}
	}

	//ステータス回復、必殺使用判定結果
	class CheckStatusSpUseResult
	{
		/// <summary>
		/// m_attack asks the caller to issue a normal attack instead of the special; only the
		/// NowHpSet branch sets it. An empty m_targetPosId means the special is used without a
		/// chosen target.
		/// </summary>
		public bool		m_ok			= false;	//使う
		public bool		m_attack		= false;	//攻撃に切り替える
		public string	m_targetPosId	= string.Empty;
	}

	//ダメージSP使用判定結果
	class CheckAttackSpUseResult
	{
		/// <summary>
		/// CheckAttackSpUse leaves m_targetPosId at its empty default in every result it builds.
		/// </summary>
		public bool		m_ok			= false;	//使う
		public string	m_targetPosId	= string.Empty;
	}

	//キルチェック結果
	public class CheckKillResult
	{
		//戦闘不能になるキャラ
		public class Chara
		{
			/// <summary>
			/// m_hp is the predicted HP left after the hit, so it is zero or negative for every
			/// entry CheckKillThemAll adds.
			/// </summary>
			public CharCtrl2 m_cc = null;
			public int m_hp = 0;

			public Chara()
			{
			}

			~Chara()
			{
				m_cc = null;
			}
		}

		/// <summary>
		/// m_kills lists every target predicted to fall, even when m_killThemAll stays false.
		/// </summary>
		public bool m_killThemAll = false;			//全滅
		public List<Chara> m_kills = new List<Chara>();

		public CheckKillResult()
		{
		}

		~CheckKillResult()
		{
			if ( m_kills != null ) {
				m_kills.Clear();
				m_kills = null;
			}
		}

		/// <summary>
		/// Returns the kill with the lowest predicted remaining HP, that is the largest overkill.
		/// For entries at -5 and -30 it returns the -30 one. The strict comparison keeps the
		/// earliest entry on ties, and it returns null for an empty list.
		/// </summary>
		public CharCtrl2 GetKillsMinHP()
		{
			if ( m_kills == null || m_kills.Count == 0 ) {
				return null;
			}
			Chara chara = null;
			foreach ( Chara ck in m_kills ) {
				if ( chara == null || chara.m_hp > ck.m_hp ) {
					chara = ck;
				}
			}
			return ( chara == null ) ? null : chara.m_cc;
		}
	}

	//HPチェック結果
	public class TeamHP
	{
		/// <summary>
		/// m_teamRatio is the mean HP fraction over every member passed in. m_lowest only considers
		/// members below full HP, so it is null when everyone is full.
		/// </summary>
		public float m_teamRatio = 0f;					//チーム全体の割合 0f ~ 1f
		public CharCtrl2 m_lowest = null;				//一番HPが少ないキャラ

		public TeamHP()
		{
		}

		~TeamHP()
		{
			m_lowest = null;
		}
	}

	//ゲージチェック結果
	public class TeamAT
	{
		/// <summary>
		/// m_teamRatio is the mean active-time fraction. m_highest is the member with the fullest
		/// gauge, the first one on ties.
		/// </summary>
		public float m_teamRatio = 0f;					//チーム全体の割合 0f ~ 1f
		public CharCtrl2 m_highest = null;				//一番ゲージが多いキャラ

		public TeamAT()
		{
		}

		~TeamAT()
		{
			m_highest = null;
		}
	}

	//ステータスチェック結果
	public class TeamStat
	{
		/// <summary>
		/// Each array stays null, not empty, when no member qualifies, so callers must null-check
		/// before iterating.
		/// </summary>
		public CharCtrl2[] m_statusHaves = null;		//ステータス変化の必殺を持つキャラ
		public CharCtrl2[] m_statusAppends = null;		//状態変化中のキャラ
		public CharCtrl2[] m_statusNeutral = null;		//状態変化のないキャラ
		public CharCtrl2 m_highestAtk = null;			//最も攻撃力の高いキャラ
		public CharCtrl2 m_lowestAtk = null;			//最も攻撃力の低いキャラ

		/// <summary>
		/// Selects which shielded characters GetAppendAntiDamage returns: Timer keeps shields not
		/// from a skill, Once keeps skill-granted ones, and Both applies no source filter.
		/// </summary>
		public enum AntiDamageType
		{
			Both = 0,
			Timer = 1,
			Once = 2,
		}

		public TeamStat()
		{
		}

		~TeamStat()
		{
			m_statusHaves = null;
			m_statusAppends = null;
			m_statusNeutral = null;
			m_highestAtk = null;
			m_lowestAtk = null;
		}

		/// <summary>
		/// Only characters already in m_statusAppends are examined, and an empty array, never null,
		/// is returned. Both is not the union of Timer and Once, because Counter status alone
		/// qualifies only for those two. A character with antiDamageStatus Counter, no zero-damage
		/// status and antiDamageFromSkill true appears under Once but not under Both.
		/// </summary>
		public CharCtrl2[] GetAppendAntiDamage(AntiDamageType type = AntiDamageType.Both)
		{
			List<CharCtrl2> lst = new List<CharCtrl2>();

			if ( m_statusAppends != null ) {
				for ( int i = 0; i < m_statusAppends.Length; i++ ) {
					CharCtrl2 cc = m_statusAppends[i];

					bool flg = false;

					// Timer and Once accept either a zero-damage status or a Counter reflect; Both
					// accepts only the zero-damage status.
					if ( type == AntiDamageType.Once || type == AntiDamageType.Timer ) {
						if ( cc.antiDamageZeroStatus != CharaInfo.Status.None || cc.antiDamageStatus == CharaInfo.Status.Counter ) {
							flg = true;
						}
					} else {
						if ( cc.antiDamageZeroStatus != CharaInfo.Status.None ) {
							flg = true;
						}
					}

					// Second pass: the source flag splits Timer from Once, and Both takes every
					// first-pass match.
					if ( flg ) {
						switch ( type ) {
						case AntiDamageType.Both:
							lst.Add(cc);
							break;
						case AntiDamageType.Timer:
							if ( !cc.antiDamageFromSkill ) {
								lst.Add(cc);
							}
							break;
						case AntiDamageType.Once:
							if ( cc.antiDamageFromSkill ) {
								lst.Add(cc);
							}
							break;
						}
					}
				}
			}

			return lst.ToArray();
		}
	}

	//サーチワーク
	class SearchWork
	{
		/// <summary>
		/// Accumulates one enemy position's score across the separate scoring passes in
		/// GetAttackTarget.
		/// </summary>
		public string m_posId;
		public int m_point;

		public SearchWork()
		{
		}
	}

	//------------------------
	// メソッド

	void OnDestroy()
	{
		// Drops the references so the component keeps no characters or tactics after it is
		// destroyed.
		m_pvpSpUseCharaP = null;
		m_pvpSpUseCharaE = null;

		m_tacticsP = null;
		m_tacticsE = null;
	}
	void Awake()
	{
	}
	void Start()
	{
	}
	void Update()
	{
	}
	//Wave初期化
	public void WaveInit()
	{
		// Resetting the last special users each wave means the repeat-special skip starts fresh.
		// BattleInfo2.s_inst must exist when this runs.
		m_pvpSpUseCharaP = null;
		m_pvpSpUseCharaE = null;

		// Tactics are looked up only while null, so a side whose lookup failed retries on every
		// wave.
		if ( m_tacticsP == null ) {
			m_tacticsP = FindTactics(BattleInfo2.s_inst.pvpNpcCmd(true));
		}
		if ( m_tacticsE == null ) {
			m_tacticsE = FindTactics(BattleInfo2.s_inst.pvpNpcCmd(false));
		}
	}
	//Wave終端
	public void WaveTerm()
	{
		m_pvpSpUseCharaP = null;
		m_pvpSpUseCharaE = null;
	}

	//作戦検索
	static Tactics FindTactics(BattleInfo2.NPCCmd aiCmd)
	{
		// Returns null when the master table is not loaded, when no row matches the command's id
		// string, or when the row's own id is null or empty.
		if ( ParamWatcher.mst_tactics_array == null ) {
			return null;
		}

		// The NPC command is turned into its id string, which is the key into the tactics master
		// table.
		string tacticsId = BattleInfo2.GetNpcCmdTypeStr(aiCmd);

		MstTactics mstRtn = ParamWatcher.mst_tactics_array.GetMaster(tacticsId);
		if ( mstRtn != null ) {
			string id = mstRtn.mst_tactics_id ?? string.Empty;
			if ( string.IsNullOrEmpty(id) ) {
				return null;
			}

			Tactics tac = new Tactics(mstRtn);

			return tac;
		}

		return null;
	}

	//作戦取得
	Tactics GetMyTactics(bool playerSide)
	{
		return ( playerSide ) ? m_tacticsP : m_tacticsE;
	}

	// ルーチンのメイン。
	public RoutineResult MainRoutine(BattleCtrl2_Main parent, bool playerSide)
	{
		// 停止中はしない
		if ( BattleCtrl2.IsPause() ) {
			// A null result means no action is issued on this call. It is also returned when
			// either side has no living character or none is ready to act.
			return null;
		}

		//生きているキャラ
		CharCtrl2[] alives = BattleCtrl2.GetAlives(playerSide);
		CharCtrl2[] enemies = BattleCtrl2.GetAlives(!playerSide);
		if ( alives == null || alives.Length == 0 ) {
			return null;
		}
		if ( enemies == null || enemies.Length == 0 ) {
			return null;
		}

		// tactics may be null. rtn holds the chosen enemy position id, and empty means undecided.
		// Each later stage runs only while sortedActives is still empty, so the first stage that
		// picks someone wins.
		Tactics tactics = GetMyTactics(playerSide);
		RoutineResult result = null;
		string rtn = string.Empty;

		//行動可能なキャラと待機中のキャラ
		List<CharCtrl2> actives = new List<CharCtrl2>();
		List<CharCtrl2> waits = new List<CharCtrl2>();
		// actives can act this frame and waits are still charging. The timing stage compares the
		// two to decide whether to act now or hold.
		foreach ( CharCtrl2 cc in alives ) {
			if ( cc.IsActionEnable() ) {
				actives.Add(cc);
			} else {
				waits.Add(cc);
			}
		}

		if ( actives.Count > 0 ) {
			BtlTouchCtrl.ActType actionType = BtlTouchCtrl.ActType.Attack;
			List<CharCtrl2> sortedActives = new List<CharCtrl2>();

			//必殺で殲滅できるか
			int sp_count = parent.GetSpGaugeCount(playerSide);
			// Stage one: a ready character whose affordable attack special is predicted to wipe
			// every enemy. One such character is picked at random and issues a Special.
			if ( sp_count >= 1 ) {
				List<CharCtrl2> checker = new List<CharCtrl2>();

				foreach ( CharCtrl2 alive in actives ) {
					if ( alive.IsSpecialMagicUsable() && sp_count >= alive.GetSpecialMagicGaugeUseCount() ) {
						MagicData exec_spmgc = alive.GetSpecialMagic();
						if ( exec_spmgc.m_type == MagicData.typeID.attack ) {
							//攻撃魔法
							CheckKillResult kill = CheckKillThemAll(enemies, alive, exec_spmgc);
							if ( kill != null && kill.m_killThemAll ) {
								checker.Add(alive);
							}
						}
					}
				}

				if ( checker.Count > 0 ) {
					// The integer overload of UnityEngine.Random.Range excludes its upper bound,
					// so the index is always 0..Count-1.
					CharCtrl2 exec = checker[UnityEngine.Random.Range(0, checker.Count)];
					sortedActives.Add(exec);
					actionType = BtlTouchCtrl.ActType.Special;
				}
			}

			// Stage two is the same wipe-out test with each ready character's normal attack, which
			// costs no gauge.
			if ( sortedActives.Count == 0 ) {
				//通常攻撃で殲滅できるか
				List<CharCtrl2> checker = new List<CharCtrl2>();

				foreach ( CharCtrl2 alive in actives ) {
					MagicData exec_mgc = alive.GetNormalMagic();
					if ( exec_mgc != null ) {
						CheckKillResult kill = CheckKillThemAll(enemies, alive, exec_mgc);
						if ( kill != null && kill.m_killThemAll ) {
							checker.Add(alive);
						}
					}
				}

				if ( checker.Count > 0 ) {
					CharCtrl2 exec = checker[UnityEngine.Random.Range(0, checker.Count)];
					sortedActives.Add(exec);
					actionType = BtlTouchCtrl.ActType.Attack;
				}
			}

			// Stage three walks ready characters in order. For each, it first tries a normal
			// enemy-targeted Dispel or AntiStatus attack against enemies carrying effects, then a
			// status special. The first hit ends the loop. The gauge is read again because stage
			// one may have left it unchanged or the parent may report a new value.
			if ( sortedActives.Count == 0 ) {
				//解除攻撃、状態変化必殺
				sp_count = parent.GetSpGaugeCount(playerSide);
				foreach ( CharCtrl2 alive in actives ) {
					MagicData md = alive.GetNormalMagic();
					if ( md != null ) {
						if ( md.m_scope == MagicData.scopeID.enemy || md.m_scope == MagicData.scopeID.enemyAll ) {
							if ( md.m_status == CharaInfo.Status.Dispel || md.m_status == CharaInfo.Status.AntiStatus ) {
								TeamStat stat = CheckTeamStat(enemies);
								if ( stat != null && stat.m_statusAppends != null ) {
									List<CharCtrl2> anti = new List<CharCtrl2>();
									List<CharCtrl2> cand = new List<CharCtrl2>();

									foreach ( CharCtrl2 append in stat.m_statusAppends ) {
										if ( append.antiDamageStatus != CharaInfo.Status.None ) {
											anti.Add(append);
										}

										if ( append.status == CharaInfo.Status.OffenseUp || append.status == CharaInfo.Status.DefenseUp || append.status == CharaInfo.Status.AgiUp || append.vitalStatus == CharaInfo.Status.Regene ) {
											cand.Add(append);
										}
									}

									// Enemies with any anti-damage status outrank buffed or
									// regenerating ones as the target.
									if ( anti.Count > 0 ) {
										sortedActives.Add(alive);
										rtn = anti[UnityEngine.Random.Range(0, anti.Count)].posId;
										actionType = BtlTouchCtrl.ActType.Attack;
										break;
									}

									if ( cand.Count > 0 ) {
										sortedActives.Add(alive);
										rtn = cand[UnityEngine.Random.Range(0, cand.Count)].posId;
										actionType = BtlTouchCtrl.ActType.Attack;
										break;
									}
								}
							}
						}
					}

					// A character that could start a combo special, gauge aside, is left for combo
					// use whenever more than one ally is alive. It skips the status special but
					// can still have been taken by the dispel check above.
					if ( sp_count >= 1 ) {
						if ( CheckComboSpUsable(playerSide, alive, false) && alives.Length > 1 ) {
							continue;
						}

						if ( alive.IsSpecialMagicUsable() && sp_count >= alive.GetSpecialMagicGaugeUseCount() ) {
							BattleCtrl2_Main.SpHistory spHistory = BattleCtrl2.s_inst.GetSpHistory(playerSide);
							// Passing null makes CheckStatusSpUse evaluate the character's own
							// special.
							CheckStatusSpUseResult useResult = CheckStatusSpUse(alive, null, true, alives, enemies, spHistory);
							if ( useResult != null && useResult.m_ok ) {
								sortedActives.Add(alive);
								rtn = useResult.m_targetPosId;
								actionType = BtlTouchCtrl.ActType.Special;
								// A NowHpSet special predicted to do less than a normal hit comes
								// back with m_attack, so the same character attacks normally at
								// the returned target.
								if ( useResult.m_attack ) {
									actionType = BtlTouchCtrl.ActType.Attack;
								}
								break;
							}
						}
					}
				}
			}

			// Stage four answers enemy shields granted by a skill (Once filter: zero-damage or
			// Counter). It scans every living ally, ready or not, to know which counters the team
			// owns, and acts only with ready ones.
			if ( sortedActives.Count == 0 ) {
				//相手のダメージ吸収への対抗
				TeamStat stats = CheckTeamStat(enemies);
				if ( stats != null ) {
					CharCtrl2[] antiDamages = stats.GetAppendAntiDamage(TeamStat.AntiDamageType.Once);

					if ( antiDamages != null && antiDamages.Length > 0 ) {
						bool hasDispel = false;
						bool hasDispelSp = false;
						bool hasWideSp = false;

						CharCtrl2 atkNormal = null;
						CharCtrl2 atkHpSet = null;
						CharCtrl2 atkWideNormal = null;
						CharCtrl2 atkWideAnti = null;
						CharCtrl2 atkWideSp = null;

						foreach ( CharCtrl2 alive in alives ) {
							MagicData md = alive.GetNormalMagic();
							if ( md != null ) {
								if ( md.m_type == MagicData.typeID.attack ) {
									// atkNormal is the ally with the lowest estimated normal
									// attack power whose attack is not NowHpSet, and atkHpSet is
									// the lowest-power NowHpSet attacker.
									if ( atkNormal == null || alive.GetAboutNormalAttackPower() < atkNormal.GetAboutNormalAttackPower() ) {
										if ( md.m_status != CharaInfo.Status.NowHpSet ) {
											atkNormal = alive;
										}
									}
								}

								if ( md.m_type == MagicData.typeID.attack ) {
									if ( atkHpSet == null || alive.GetAboutNormalAttackPower() < atkHpSet.GetAboutNormalAttackPower() ) {
										if ( md.m_status == CharaInfo.Status.NowHpSet ) {
											atkHpSet = alive;
										}
									}
								}

								if ( md.m_status == CharaInfo.Status.Dispel ) {
									hasDispel = true;
								}

								if ( IsWideAttack(md) ) {
									if ( atkWideNormal == null || alive.GetAboutNormalAttackPower() < atkWideNormal.GetAboutNormalAttackPower() ) {
										atkWideNormal = alive;
									}
								}

								// No power comparison here, so the last ready ally with a wide
								// AntiStatus normal attack wins.
								if ( md.m_status == CharaInfo.Status.AntiStatus && IsWideAttack(md) && alive.IsActionEnable() ) {
									atkWideAnti = alive;
								}
							}

							md = alive.GetSpecialMagic();
							if ( md != null ) {
								if ( md.m_status == CharaInfo.Status.Dispel ) {
									hasDispelSp = true;
								}

								if ( IsWideAttack(md) ) {
									hasWideSp = true;
								}

								// A wide AntiStatus special counts only when its owner is ready
								// and the current gauge covers its cost.
								if ( md.m_status == CharaInfo.Status.AntiStatus && IsWideAttack(md) && alive.IsActionEnable() ) {
									sp_count = parent.GetSpGaugeCount(playerSide);
									if ( alive.IsSpecialMagicUsable() && sp_count >= alive.GetSpecialMagicGaugeUseCount() ) {
										atkWideSp = alive;
									}
								}
							}
						}

						// The team answers the shields when it owns a wide AntiStatus attack. When
						// it owns a dispel (normal or special), it answers only if no normal
						// dispel exists, every enemy is shielded and the gauge is empty. Otherwise
						// it always answers. Example: only a dispel special, three enemies all
						// shielded, gauge 0 gives true.
						bool useAntiDamage = false;

						if ( atkWideAnti != null || atkWideSp != null ) {
							useAntiDamage = true;
						} else if ( hasDispel || hasDispelSp ) {
							if ( !hasDispel && antiDamages.Length == enemies.Length && parent.GetSpGaugeCount(playerSide) == 0 ) {
								useAntiDamage = true;
							}
						} else {
							useAntiDamage = true;
						}

						if ( useAntiDamage ) {
							// Wide answers need at least two shielded enemies, tried in the order
							// wide AntiStatus normal, wide AntiStatus special, any wide normal.
							if ( atkWideAnti != null && antiDamages.Length >= 2 ) {
								sortedActives.Add(atkWideAnti);
								actionType = BtlTouchCtrl.ActType.Attack;
							} else if ( atkWideSp != null && antiDamages.Length >= 2 ) {
								sortedActives.Add(atkWideSp);
								actionType = BtlTouchCtrl.ActType.Special;
							} else if ( atkWideNormal != null && antiDamages.Length >= 2 ) {
								sortedActives.Add(atkWideNormal);
								actionType = BtlTouchCtrl.ActType.Attack;
							} else if ( enemies.Length != antiDamages.Length ) {
								if ( hasWideSp ) {
									if ( enemies.Length >= 3 ) {
										atkNormal = null;
									}
								} else {
									atkNormal = null;
								}
							}

							// The fallback attacker must be ready now; atkNormal is preferred over
							// atkHpSet.
							if ( sortedActives.Count == 0 ) {
								CharCtrl2 exec = null;

								if ( atkNormal != null && atkNormal.IsActionEnable() ) {
									exec = atkNormal;
								} else if ( atkHpSet != null && atkHpSet.IsActionEnable() ) {
									exec = atkHpSet;
								}

								if ( exec != null ) {
									sortedActives.Add(exec);

									//ダメージ吸収を持つキャラを狙う
									TeamHP hp = CheckTeamHP(antiDamages);
									// m_lowest is null when every shielded enemy is at full HP, in
									// which case a random shielded enemy is targeted.
									if ( hp != null && hp.m_lowest != null ) {
										rtn = hp.m_lowest.posId;
									} else {
										rtn = antiDamages[UnityEngine.Random.Range(0, antiDamages.Length)].posId;
									}
									actionType = BtlTouchCtrl.ActType.Attack;
								}
							}
						}
					}
				}
			}

			// Stage five: heal specials, limited to recover magic without a status effect and
			// scoped to one friend or all friends.
			if ( sortedActives.Count == 0 ) {
				//回復必殺
				sp_count = parent.GetSpGaugeCount(playerSide);
				if ( sp_count >= 1 ) {
					TeamHP us = CheckTeamHP(alives);
					if ( us != null ) {
						List<CharCtrl2> teamHeals = new List<CharCtrl2>();
						List<CharCtrl2> singleHeals = new List<CharCtrl2>();
						List<CharCtrl2> checker = new List<CharCtrl2>();

						foreach ( CharCtrl2 alive in actives ) {
							if ( alive.IsSpecialMagicUsable() && sp_count >= alive.GetSpecialMagicGaugeUseCount() ) {
								MagicData exec_spmgc = alive.GetSpecialMagic();
								if ( exec_spmgc.m_type == MagicData.typeID.recover && exec_spmgc.m_status == CharaInfo.Status.None ) {
									//HP回復魔法
									if ( exec_spmgc.m_scope == MagicData.scopeID.friend ) {
										singleHeals.Add(alive);
									} else if ( exec_spmgc.m_scope == MagicData.scopeID.friendAll ) {
										teamHeals.Add(alive);
									}

									checker.Add(alive);
								}
							}
						}

						if ( checker.Count > 0 ) {
							// A team heal fires when average HP is below 0.7 or the weakest ally
							// is below 0.6. Example: fractions 1.0, 0.8 and 0.5 average 0.767, but
							// 0.5 is under 0.6, so it fires. A single heal needs the weakest ally
							// below 0.6.
							if ( teamHeals.Count > 0 ) {
								//TEAMの場合は、HPを見る
								if ( us.m_teamRatio < 0.7f || ( us.m_lowest != null && us.m_lowest.GetHPf() < 0.6f ) ) {
									sortedActives.Add(teamHeals[UnityEngine.Random.Range(0, teamHeals.Count)]);
									actionType = BtlTouchCtrl.ActType.Special;
								}
							}

							// No target is set for heals; the special is issued with rtn still
							// empty.
							if ( sortedActives.Count == 0 && singleHeals.Count > 0 && us.m_lowest != null && us.m_lowest.GetHPf() < 0.6f ) {
								sortedActives.Add(singleHeals[UnityEngine.Random.Range(0, singleHeals.Count)]);
								actionType = BtlTouchCtrl.ActType.Special;
							}
						}
					}
				}
			}

			// Stage six: the first ready character whose normal attack is predicted to kill at
			// least one enemy attacks, aimed at the kill with the largest overkill.
			if ( sortedActives.Count == 0 ) {
				//キル可能か
				foreach ( CharCtrl2 alive in actives ) {
					MagicData exec_mgc = alive.GetNormalMagic();
					if ( exec_mgc != null ) {
						CheckKillResult kill = CheckKillThemAll(enemies, alive, exec_mgc);
						if ( kill != null && kill.m_kills.Count > 0 ) {
							//範囲攻撃に対してダメージ吸収が付与されている場合は対象にしない
							bool respectAD = false;

							// A wide normal attack is passed over when any enemy has a zero-damage
							// status and the attacker's own antiDamageFromSkill flag is false.
							if ( exec_mgc.m_scope == MagicData.scopeID.enemyAll ) {
								foreach ( CharCtrl2 pray in enemies ) {
									if ( pray.antiDamageZeroStatus != CharaInfo.Status.None && !alive.antiDamageFromSkill ) {
										respectAD = true;
										break;
									}
								}
							}

							if ( !respectAD ) {
								sortedActives.Add(alive);
								actionType = BtlTouchCtrl.ActType.Attack;

								CharCtrl2 cc = kill.GetKillsMinHP();
								if ( cc != null ) {
									rtn = cc.posId;
								}

								Battle.Log(1, "======== kill normal:" + alive.name + "->" + rtn);
								break;
							}
						}
					}
				}
			}

			// Stage seven decides whether the ready characters act now or hold so that waiting
			// allies can join.
			if ( sortedActives.Count == 0 ) {
				//タイムアタック
				bool doTimeAttack = false;

				// fastWait is the waiting ally with the fullest gauge and faster is the enemy with
				// the fullest gauge; both are first on ties.
				CharCtrl2 fastWait = null;
				foreach ( CharCtrl2 wait in waits ) {
					if ( fastWait == null || wait.GetActiveTimeRatio() > fastWait.GetActiveTimeRatio() ) {
						fastWait = wait;
					}
				}

				CharCtrl2 faster = null;
				foreach ( CharCtrl2 enemy in enemies ) {
					if ( faster == null || enemy.GetActiveTimeRatio() > faster.GetActiveTimeRatio() ) {
						faster = enemy;
					}
				}

				// canEmasr turns false when enemies hold non-skill shields (Timer filter) and the
				// fastest waiting ally's normal attack is wide, so waiting for it gains nothing.
				bool canEmasr = true;
				if ( fastWait != null ) {
					TeamStat enemyStat = CheckTeamStat(enemies);
					if ( enemyStat != null ) {
						CharCtrl2[] ad = enemyStat.GetAppendAntiDamage(TeamStat.AntiDamageType.Timer);
						if ( ad != null && ad.Length > 0 && IsWideAttack(fastWait.GetNormalMagic()) ) {
							canEmasr = false;
						}
					}
				}

				// With every living ally ready there is nothing to wait for.
				if ( actives.Count == alives.Length ) {
					doTimeAttack = true;
				} else {
					if ( actives.Count > 0 && fastWait != null ) {
						// Act now when the fastest waiter is below 0.6 of its gauge, is asleep or
						// stopped, or is useless against the shields.
						if ( fastWait.GetActiveTimeRatio() < 0.6f ) {
							doTimeAttack = true;
						} else if ( fastWait.status == CharaInfo.Status.Sleep || fastWait.status == CharaInfo.Status.Stop || !canEmasr ) {
							doTimeAttack = true;
						} else if ( faster != null ) {
							// Negative remain counts skip this rule. Otherwise the team acts when
							// the waiter needs longer than the fastest enemy and average team HP
							// is below 0.3.
							float fRatio = fastWait.GetActiveTimeRemainCount();
							float rRatio = faster.GetActiveTimeRemainCount();
							if ( fRatio >= 0f && rRatio >= 0f && fRatio > rRatio ) {
								TeamHP teamHP = CheckTeamHP(alives);
								if ( teamHP != null && teamHP.m_teamRatio < 0.3f ) {
									doTimeAttack = true;
								}
							}
						}
					}

					// This loop runs only when some ally is still waiting. aiActionInit marks the
					// first frame a character is seen ready since its last issued action, and
					// aiActionWait then accumulates frame time. The special kill and metamor
					// checks run only on that first frame.
					foreach ( CharCtrl2 alive in actives ) {
						bool init = false;

						if ( !alive.aiActionInit ) {
							alive.aiActionInit = true;
							alive.aiActionWait = 0f;
							init = true;
						} else {
							alive.aiActionWait += Time.deltaTime;
						}

						if ( init ) {
							if ( sortedActives.Count == 0 && alive.IsSpecialMagicUsable() ) {
								sp_count = parent.GetSpGaugeCount(playerSide);
								if ( sp_count >= 1 ) {
									MagicData exec_spmgc = alive.GetSpecialMagic();
									if ( exec_spmgc != null && sp_count >= alive.GetSpecialMagicGaugeUseCount() ) {
										// The first character whose affordable special is
										// predicted to kill any enemy issues a Special at the
										// largest overkill. Later iterations add nothing because
										// of the count guard.
										CheckKillResult kill = CheckKillThemAll(enemies, alive, exec_spmgc);
										if ( kill != null && kill.m_kills.Count > 0 ) {
											sortedActives.Add(alive);
											actionType = BtlTouchCtrl.ActType.Special;

											CharCtrl2 cc = kill.GetKillsMinHP();
											if ( cc != null ) {
												rtn = cc.posId;
											}

											Battle.Log(1, "======== kill special:" + alive.name + "->" + rtn);
										}
									}
								}
							}

							// A ready character with a usable special, a metamor entry with a
							// non-empty id and no parade status forces acting now.
							if ( sortedActives.Count == 0 && alive.IsSpecialMagicUsable() && !alive.paradeStatus ) {
								MetamorInfo metamor = alive.param.GetMetamorInfo();
								if ( metamor != null && !string.IsNullOrEmpty(metamor.m_id) ) {
									doTimeAttack = true;
								}
							}
						}
					}
				}

				// Holds back when the fastest waiter has passed 0.75 of its gauge and could
				// usefully join: doTimeAttack is cleared. With three or more alive it is restored
				// when some ready character has metamor info and enough gauge.
				if ( sortedActives.Count == 0 && doTimeAttack && actives.Count > 0 && fastWait != null && fastWait.GetActiveTimeRatio() > 0.75f && fastWait.status != CharaInfo.Status.Sleep && fastWait.status != CharaInfo.Status.Stop && canEmasr ) {
					doTimeAttack = false;

					if ( alives.Length >= 3 ) {
						//スペチェン対策
						int spCount = parent.GetSpGaugeCount(playerSide);
						bool spChenExec = false;
						foreach ( CharCtrl2 alive in actives ) {
							if ( alive.IsSpecialMagicUsable() && spCount >= alive.GetSpecialMagicGaugeUseCount() && !alive.paradeStatus ) {
								MetamorInfo metamor = alive.param.GetMetamorInfo();
								if ( metamor != null ) {
									spChenExec = true;
								}
							}
						}

						if ( spChenExec ) {
							doTimeAttack = true;
						}
					}
				}

				// Acting now: the first ready character gets a forced-special attempt, but only
				// when it alone is ready or the gauge is at its maximum.
				if ( sortedActives.Count == 0 && doTimeAttack ) {
					int spCount = parent.GetSpGaugeCount(playerSide);
					if ( spCount >= 1 ) {
						if ( actives.Count == 1 || spCount == parent.GetSpGaugeCountMax() ) {
							CharCtrl2 prey = actives[0];
							if ( prey.IsSpecialMagicUsable() ) {
								//直前に必殺を使ったキャラは確率で見送る
								bool skip = false;
								// The side's last special user is checked against BUtil.per_check
								// with (int)(100f / alives.Length), which is 33 with three alive.
								// When that returns false, the special is skipped.
								if ( ( playerSide && m_pvpSpUseCharaP == prey ) || ( !playerSide && m_pvpSpUseCharaE == prey ) ) {
									if ( !BUtil.per_check((int)(100f / alives.Length)) ) {
										skip = true;
									}
								}

								if ( !skip ) {
									MagicData exec_spmgc = prey.GetSpecialMagic();

									// An attack special is held for combo use the same way as in
									// stage three, and otherwise goes through CheckAttackSpUse.
									if ( exec_spmgc.m_type == MagicData.typeID.attack ) {
										//攻撃魔法
										if ( !( CheckComboSpUsable(playerSide, prey, false) && alives.Length > 1 ) ) {
											CheckAttackSpUseResult useResult = CheckAttackSpUse(prey, alives, actives.ToArray(), enemies);
											if ( useResult != null && useResult.m_ok ) {
												sortedActives.Add(prey);
												rtn = useResult.m_targetPosId;
												actionType = BtlTouchCtrl.ActType.Special;
											}
										}
									} else if ( exec_spmgc.m_type == MagicData.typeID.recover && exec_spmgc.m_status == CharaInfo.Status.None ) {
										//HP回復魔法
										if ( actives.Count == 1 && prey.GetHPf() < 0.65f ) {
											// A plain heal special is self-chosen only when this
											// is the sole ready character and its HP is below
											// 0.65.
											sortedActives.Add(prey);
											actionType = BtlTouchCtrl.ActType.Special;
										}
									} else if ( actives.Count == 1 ) {
										//状態変化魔法
										BattleCtrl2_Main.SpHistory spHistory = BattleCtrl2.s_inst.GetSpHistory(playerSide);
										// Status specials are forced only when a single character
										// is ready.
										CheckStatusSpUseResult useResult = CheckStatusSpUse(prey, exec_spmgc, true, alives, enemies, spHistory);
										if ( useResult != null && useResult.m_ok ) {
											sortedActives.Add(prey);
											rtn = useResult.m_targetPosId;
											actionType = BtlTouchCtrl.ActType.Special;
											if ( useResult.m_attack ) {
												actionType = BtlTouchCtrl.ActType.Attack;
											}
										}
									}

									// A character with metamor info and no parade status issues a
									// Special even when every other check above declined.
									if ( sortedActives.Count == 0 && !prey.paradeStatus ) {
										MetamorInfo metamor = prey.param.GetMetamorInfo();
										if ( metamor != null ) {
											sortedActives.Add(prey);
											actionType = BtlTouchCtrl.ActType.Special;
										}
									}
								}
							}
						}
					}

					// Otherwise every ready character attacks together, and the multi-attacker
					// pass below orders them.
					if ( sortedActives.Count == 0 ) {
						foreach ( CharCtrl2 alive in actives ) {
							sortedActives.Add(alive);
						}
						actionType = BtlTouchCtrl.ActType.Attack;
					}
				}

				//Multi
				if ( sortedActives.Count > 1 ) {
					// Several attackers: the action type is reset to Attack, and enemy shields are
					// read under all three filters.
					actionType = BtlTouchCtrl.ActType.Attack;

					TeamStat ene = CheckTeamStat(enemies);
					CharCtrl2[] enemyAntiDamageBE = null;
					CharCtrl2[] enemyAntiDamageC = null;
					CharCtrl2[] enemyAntiDamageT = null;

					if ( ene != null ) {
						enemyAntiDamageBE = ene.GetAppendAntiDamage(TeamStat.AntiDamageType.Both);
						enemyAntiDamageC = ene.GetAppendAntiDamage(TeamStat.AntiDamageType.Once);
						enemyAntiDamageT = ene.GetAppendAntiDamage(TeamStat.AntiDamageType.Timer);
					}

					// When every enemy carries a zero-damage status nobody attacks this call, and
					// the result stays null.
					if ( enemyAntiDamageBE != null && enemyAntiDamageBE.Length == enemies.Length ) {
						sortedActives.Clear();
					} else {
						bool useCombo = false;

						// Non-skill shields are present, so wide normal attackers are dropped and
						// only single-target ones continue.
						if ( enemyAntiDamageT != null && enemyAntiDamageT.Length > 0 ) {
							List<CharCtrl2> wans = new List<CharCtrl2>();
							foreach ( CharCtrl2 act in sortedActives ) {
								if ( IsWideAttack(act.GetNormalMagic()) ) {
									continue;
								}

								wans.Add(act);
							}

							sortedActives.Clear();
							sortedActives = wans;
						}

						if ( sortedActives.Count > 1 ) {
							foreach ( CharCtrl2 act in sortedActives ) {
								bool combosp = false;
								MagicData md = act.GetSpecialMagic();
								// aiSortVal tiers: combo special usable (gauge checked) and not a
								// wide special facing zero-damage enemies gives 1,000,000 +
								// 10000×combo ratio. Otherwise a normal combo ratio above 1 gives
								// 500,000 + 10000×ratio. Otherwise the value is attack power.
								if ( CheckComboSpUsable(playerSide, act) && ( !IsWideAttack(md) || enemyAntiDamageBE == null || enemyAntiDamageBE.Length <= 0 ) ) {
									act.aiSortVal = 1000000 + (int)(10000f * act.GetComboDamageRatioS());
									useCombo = true;
									combosp = true;
								} else if ( act.GetComboDamageRatioN() > 1f ) {
									act.aiSortVal = 500000 + (int)(10000f * act.GetComboDamageRatioN());
								} else {
									act.aiSortVal = act.GetAboutNormalAttackPower();

									//高レアリティは加算する
									int rarity = (int)act.GetMainCardRarity();
									// Rarity 6 or higher adds 2000 per rarity point, for example
									// 14,000 at rarity 7.
									if ( rarity >= 6 ) {
										act.aiSortVal += 2000 * rarity;
									}

									md = act.GetNormalMagic();
									// A wide normal attacker drops to 1 when some but not all
									// enemies hold skill shields. Otherwise it gains 20,000 when
									// two or more enemies remain.
									if ( md.m_scope == MagicData.scopeID.enemyAll ) {
										if ( md.m_type == MagicData.typeID.attack && enemyAntiDamageC != null && enemyAntiDamageC.Length > 0 && enemyAntiDamageC.Length < enemies.Length ) {
											//対抗して待つのがいる。優先度低。
											act.aiSortVal = 1;
										} else if ( enemies.Length >= 2 ) {
											//2人以上いるなら優先
											act.aiSortVal += 20000;
										}
									}
								}

								// NowHpSet normal attackers sink to 0 unless they scored in the
								// combo tier.
								if ( !combosp ) {
									md = act.GetNormalMagic();
									if ( md.m_status == CharaInfo.Status.NowHpSet && md.m_type == MagicData.typeID.attack ) {
										act.aiSortVal = 0;
									}
								}
							}

							//貢献順
							SortCharas(sortedActives, false);

							// The sort is ascending, so the highest scorer is last.
							// GetAttackTarget uses that last character's element when scoring
							// targets.
							rtn = GetAttackTarget(tactics, sortedActives.ToArray(), enemies);

							// Only the final character decides the finish: ComboSpecialFinish when
							// it can still combo with the current gauge, plain Attack otherwise.
							if ( useCombo ) {
								CharCtrl2 cc = sortedActives[sortedActives.Count - 1];
								if ( CheckComboSpUsable(playerSide, cc) ) {
									actionType = BtlTouchCtrl.ActType.ComboSpecialFinish;
								} else {
									actionType = BtlTouchCtrl.ActType.Attack;
								}
							} else {
								actionType = BtlTouchCtrl.ActType.Attack;
							}
						}
					}
				}

				if ( sortedActives.Count == 1 && actionType == BtlTouchCtrl.ActType.Attack ) {
					// A target chosen earlier is kept. When no target was chosen, one is picked
					// through the tactics.
					if ( string.IsNullOrEmpty(rtn) ) {
						rtn = GetAttackTarget(tactics, sortedActives.ToArray(), enemies);
					}

					CharCtrl2 cicg = sortedActives[0];
					MagicData mag = cicg.GetNormalMagic();
					// A lone wide normal attacker is cancelled when some enemy has a zero-damage
					// status but none matches the Once filter.
					if ( mag != null && mag.m_type == MagicData.typeID.attack && mag.m_scope == MagicData.scopeID.enemyAll ) {
						TeamStat tms = CheckTeamStat(enemies);
						if ( tms != null ) {
							CharCtrl2[] vsc = tms.GetAppendAntiDamage(TeamStat.AntiDamageType.Both);
							CharCtrl2[] shot = tms.GetAppendAntiDamage(TeamStat.AntiDamageType.Once);

							if ( vsc != null && vsc.Length > 0 && shot != null && shot.Length == 0 ) {
								sortedActives.Clear();
							}
						}
					}
				}
			}

			// Every issued character gets aiActionInit cleared, so its first-frame checks run
			// again the next time it becomes ready.
			if ( sortedActives.Count > 0 ) {
				BtlTouchCtrl.TouchInfo info = new BtlTouchCtrl.TouchInfo();
				info.type = actionType;
				info.lst = new List<string>();

				foreach ( CharCtrl2 cc in sortedActives ) {
					cc.aiActionInit = false;
					info.lst.Add(cc.posId);
				}

				result = new RoutineResult();
				result.m_touch = info;
				result.m_aiTarget = rtn;

				// Only Special is remembered for the repeat skip; ComboSpecialFinish and Attack
				// leave the fields unchanged.
				if ( actionType == BtlTouchCtrl.ActType.Special ) {
					if ( playerSide ) {
						m_pvpSpUseCharaP = sortedActives[0];
					} else {
						m_pvpSpUseCharaE = sortedActives[0];
					}
				}
			}
		}

		return result;
	}

	//コンボ使用可能か
	static bool CheckComboSpUsable(bool playerSide, CharCtrl2 cc, bool checkGauge = true)
	{
		// A cost of zero or less means the character has no combo special.
		int gauge = cc.GetSpecialMagicGaugeUseCountForCombo();
		if ( gauge <= 0 ) {
			//SPが無い
			return false;
		}

		//ゲージ
		if ( checkGauge && BattleCtrl2.s_inst.GetSpGaugeCount(playerSide) < gauge ) {
			// With checkGauge false the gauge is ignored, which lets callers ask whether a
			// character could combo later.
			return false;
		}

		//SP使用可能か
		if ( !cc.IsSpecialMagicUsable() ) {
			return false;
		}

		return true;
	}

	//敵全体か
	static bool IsWideAttack(MagicData magic)
	{
		// Counts only attack magic aimed at all enemies, so status-only magic with enemy-wide
		// scope and null magic both return false.
		return ( magic != null && magic.m_type == MagicData.typeID.attack && magic.m_scope == MagicData.scopeID.enemyAll );
	}

	//ソートする
	static void SortCharas(List<CharCtrl2> lst, bool descend)
	{
		// Ascending when descend is false. The subtraction comparator orders by aiSortVal as stage
		// seven assigns it.
		lst.Sort(
			delegate(CharCtrl2 a, CharCtrl2 b) {
				if ( descend ) {
					return ( b.aiSortVal - a.aiSortVal );
				}
				return ( a.aiSortVal - b.aiSortVal );
			}
		);
	}

	//ソートする HP
	static void SortCharasByHP(List<CharCtrl2> lst, bool descend)
	{
		// Orders by the raw hp value, not by HP fraction.
		if ( descend ) {
			lst.Sort(
				delegate(CharCtrl2 a, CharCtrl2 b) {
					return ( b.hp - a.hp );
				}
			);
		} else {
			lst.Sort(
				delegate(CharCtrl2 a, CharCtrl2 b) {
					return ( a.hp - b.hp );
				}
			);
		}
	}

	//状態変化系チェック
	static CheckStatusSpUseResult CheckStatusSpUse(CharCtrl2 exe, MagicData magic, bool checkType, CharCtrl2[] charas, CharCtrl2[] targets, BattleCtrl2_Main.SpHistory spHistory)
	{
		// Returns null when the special is not worth using. Every caller here passes checkType
		// true, which enables the status-specific branches; the buff and debuff branches at the
		// end run regardless of it.
		if ( exe == null ) {
			return null;
		}

		if ( charas == null || targets == null ) {
			return null;
		}

		// An explicit magic overrides the executor's own special.
		MagicData spdata = ( magic != null ) ? magic : exe.GetSpecialMagic();
		if ( spdata == null ) {
			return null;
		}

		CheckStatusSpUseResult result = null;

		// The target team's status summary is computed once and reused by several branches and the
		// final wide-attack check; it is null for an empty target list.
		TeamStat trgStat = CheckTeamStat(targets);

		if ( checkType && spdata.m_status == CharaInfo.Status.Stun ) {
			//ゲージがたまっている相手を止める
			TeamAT at = CheckTeamAT(targets);
			// Stun fires when the enemy team's average gauge is above 0.4, aimed at the enemy with
			// the fullest gauge. A wide stun attack is blocked by any zero-damage enemy, and a
			// single-target one is skipped when that enemy itself has a zero-damage status.
			if ( at != null && at.m_teamRatio > 0.4f ) {
				bool flg = false;
				if ( trgStat != null && spdata.m_type == MagicData.typeID.attack ) {
					CharCtrl2[] dmgs = trgStat.GetAppendAntiDamage(TeamStat.AntiDamageType.Both);
					if ( dmgs != null && dmgs.Length > 0 && IsWideAttack(spdata) ) {
						flg = true;
					}
				}

				//単体でダメージ吸収を持っている場合はスキップ
				bool skip = ( spdata.m_scope == MagicData.scopeID.enemy && at.m_highest != null && at.m_highest.antiDamageZeroStatus != CharaInfo.Status.None );

				if ( !flg && !skip ) {
					CharCtrl2 prey = at.m_highest;

					// For status-only stuns a resistant top enemy is swapped for a random
					// non-resistant one. If none exists, the resistant one stays the target.
					if ( spdata.m_type == MagicData.typeID.statusOnly ) {
						bool findOther = true;
						if ( prey != null && prey.antiInfo == CharaInfo.Status.None && prey.tokuseiAntiInfo == CharaInfo.Status.None && prey.antiDamageStatus != CharaInfo.Status.DownReflect ) {
							findOther = false;
						}

						if ( findOther ) {
							List<CharCtrl2> cands = new List<CharCtrl2>();
							foreach ( CharCtrl2 target in targets ) {
								if ( target.antiInfo == CharaInfo.Status.None && target.tokuseiAntiInfo == CharaInfo.Status.None && target.antiDamageStatus != CharaInfo.Status.DownReflect ) {
									cands.Add(target);
								}
							}

							if ( cands.Count > 0 ) {
								prey = cands[UnityEngine.Random.Range(0, cands.Count)];
							}

							cands.Clear();
							cands = null;
						}
					}

					if ( prey != null || spdata.m_type != MagicData.typeID.statusOnly ) {
						result = new CheckStatusSpUseResult();
						result.m_ok = true;
						result.m_targetPosId = ( prey != null ) ? prey.posId : string.Empty;
					}
				}
			}
		} else if ( checkType && spdata.m_status == CharaInfo.Status.Revival ) {
			// Revival targets the first member of the executor's own roster that counts as dead.
			CharCtrl2[] bench = BattleCtrl2.GetPlayers(exe.m_playerSide);
			if ( bench != null ) {
				foreach ( CharCtrl2 cc in bench ) {
					if ( cc.IsDeadForResult() ) {
						result = new CheckStatusSpUseResult();
						result.m_ok = true;
						result.m_targetPosId = cc.posId;
						break;
					}
				}
			}
		} else if ( checkType && spdata.m_status == CharaInfo.Status.Dispel ) {
			//相手が強化しているかどうか
			if ( trgStat != null && trgStat.m_statusAppends != null ) {
				// Enemies with anti-damage status come first, then those with buffs, regeneration
				// or any resistance; this list is wider than the one stage three of MainRoutine
				// uses.
				List<CharCtrl2> anti = new List<CharCtrl2>();
				List<CharCtrl2> cand = new List<CharCtrl2>();

				foreach ( CharCtrl2 append in trgStat.m_statusAppends ) {
					if ( append.antiDamageStatus != CharaInfo.Status.None ) {
						anti.Add(append);
					}

					if ( append.status == CharaInfo.Status.OffenseUp || append.status == CharaInfo.Status.DefenseUp || append.status == CharaInfo.Status.AgiUp || append.vitalStatus == CharaInfo.Status.Regene || append.antiInfo != CharaInfo.Status.None ) {
						cand.Add(append);
					}
				}

				if ( anti.Count > 0 ) {
					result = new CheckStatusSpUseResult();
					result.m_ok = true;
					result.m_targetPosId = anti[UnityEngine.Random.Range(0, anti.Count)].posId;
				} else if ( cand.Count > 0 ) {
					result = new CheckStatusSpUseResult();
					result.m_ok = true;
					result.m_targetPosId = cand[UnityEngine.Random.Range(0, cand.Count)].posId;
				}
			}
		} else if ( checkType && spdata.m_status == CharaInfo.Status.SpecialMagicForbidden ) {
			if ( trgStat != null ) {
				// Enemies whose special carries a status effect are ranked by that status: another
				// forbid, then dispel, then the reflect and absorb family, then stun, then speed
				// down, then any other.
				if ( trgStat.m_statusHaves != null && trgStat.m_statusHaves.Length > 0 ) {
					List<CharCtrl2> forbids = new List<CharCtrl2>();
					List<CharCtrl2> dispels = new List<CharCtrl2>();
					List<CharCtrl2> reflects = new List<CharCtrl2>();
					List<CharCtrl2> stuns = new List<CharCtrl2>();
					List<CharCtrl2> agidowns = new List<CharCtrl2>();
					List<CharCtrl2> others = new List<CharCtrl2>();

					// Shielded enemies are skipped for attack-type magic, resistant ones for
					// status-only magic, and already forbidden ones always.
					foreach ( CharCtrl2 charaPudding in trgStat.m_statusHaves ) {
						if ( spdata.m_type == MagicData.typeID.attack && charaPudding.antiDamageZeroStatus != CharaInfo.Status.None ) {
							continue;
						}

						if ( spdata.m_type == MagicData.typeID.statusOnly && ( charaPudding.antiInfo != CharaInfo.Status.None || charaPudding.tokuseiAntiInfo != CharaInfo.Status.None ) ) {
							continue;
						}

						if ( charaPudding.specialMagicForbidden ) {
							continue;
						}

						MagicData cmd = charaPudding.GetSpecialMagic();
						if ( cmd == null ) {
							continue;
						}

						if ( cmd.m_status == CharaInfo.Status.SpecialMagicForbidden ) {
							forbids.Add(charaPudding);
						} else if ( cmd.m_status == CharaInfo.Status.Dispel ) {
							dispels.Add(charaPudding);
						} else if ( cmd.m_status == CharaInfo.Status.Reflect || cmd.m_status == CharaInfo.Status.AbsorbHp || cmd.m_status == CharaInfo.Status.AbsorbSp || cmd.m_status == CharaInfo.Status.DownReflect || cmd.m_status == CharaInfo.Status.Counter ) {
							//反射持ちキャラ
							reflects.Add(charaPudding);
						} else if ( cmd.m_status == CharaInfo.Status.Stun ) {
							stuns.Add(charaPudding);
						} else if ( cmd.m_status == CharaInfo.Status.AgiDown ) {
							agidowns.Add(charaPudding);
						} else {
							others.Add(charaPudding);
						}
					}

					// If every candidate was filtered out the result goes back to null.
					result = new CheckStatusSpUseResult();
					result.m_ok = true;
					if ( forbids.Count > 0 ) {
						result.m_targetPosId = forbids[UnityEngine.Random.Range(0, forbids.Count)].posId;
					} else if ( dispels.Count > 0 ) {
						result.m_targetPosId = dispels[UnityEngine.Random.Range(0, dispels.Count)].posId;
					} else if ( reflects.Count > 0 ) {
						result.m_targetPosId = reflects[UnityEngine.Random.Range(0, reflects.Count)].posId;
					} else if ( stuns.Count > 0 ) {
						result.m_targetPosId = stuns[UnityEngine.Random.Range(0, stuns.Count)].posId;
					} else if ( agidowns.Count > 0 ) {
						result.m_targetPosId = agidowns[UnityEngine.Random.Range(0, agidowns.Count)].posId;
					} else if ( others.Count > 0 ) {
						result.m_targetPosId = others[UnityEngine.Random.Range(0, others.Count)].posId;
					} else {
						result = null;
					}
				} else {
					// With no status-special holders, enemies whose special is a wide attack are
					// preferred, and any unfiltered enemy is the fallback.
					List<CharCtrl2> spuse = new List<CharCtrl2>();
					List<CharCtrl2> others = new List<CharCtrl2>();

					foreach ( CharCtrl2 cc in targets ) {
						if ( spdata.m_type == MagicData.typeID.attack && cc.antiDamageZeroStatus != CharaInfo.Status.None ) {
							continue;
						}

						if ( spdata.m_type == MagicData.typeID.statusOnly && ( cc.antiInfo != CharaInfo.Status.None || cc.tokuseiAntiInfo != CharaInfo.Status.None ) ) {
							continue;
						}

						if ( cc.specialMagicForbidden ) {
							continue;
						}

						MagicData cmd = cc.GetSpecialMagic();
						if ( IsWideAttack(cmd) ) {
							spuse.Add(cc);
						}

						others.Add(cc);
					}

					if ( spuse.Count > 0 ) {
						result = new CheckStatusSpUseResult();
						result.m_ok = true;
						result.m_targetPosId = spuse[UnityEngine.Random.Range(0, spuse.Count)].posId;
					} else if ( others.Count > 0 ) {
						result = new CheckStatusSpUseResult();
						result.m_ok = true;
						result.m_targetPosId = others[UnityEngine.Random.Range(0, others.Count)].posId;
					}
				}
			}
		} else if ( checkType && ( spdata.m_status == CharaInfo.Status.Reflect || spdata.m_status == CharaInfo.Status.AbsorbHp || spdata.m_status == CharaInfo.Status.AbsorbSp || spdata.m_status == CharaInfo.Status.DownReflect || spdata.m_status == CharaInfo.Status.Counter ) ) {
			//反射系
			MagicInfo info = exe.GetMagicInfo(spdata.m_id);
			// Reflect family, self scope: usable only when the executor has no anti-damage status
			// and, for status-only magic, no AntiStatus resistance of its own.
			if ( spdata.m_scope == MagicData.scopeID.myself ) {
				if ( exe.antiDamageStatus == CharaInfo.Status.None ) {
					if ( spdata.m_type != MagicData.typeID.statusOnly || ( exe.antiInfo != CharaInfo.Status.AntiStatus && exe.tokuseiAntiInfo != CharaInfo.Status.AntiStatus ) ) {
						result = new CheckStatusSpUseResult();
						result.m_ok = true;
					}
				}
			} else if ( spdata.m_scope == MagicData.scopeID.friend || spdata.m_scope == MagicData.scopeID.friendOther ) {
				//仲間単体
				if ( info != null ) {
					// One friend: a random ally within the magic's status scope with no
					// anti-damage status; friendOther excludes the executor.
					List<CharCtrl2> u = new List<CharCtrl2>();

					foreach ( CharCtrl2 cc in charas ) {
						if ( spdata.m_scope == MagicData.scopeID.friendOther && cc == exe ) {
							continue;
						}

						if ( !cc.CheckStatusScope(info.m_status, info.m_statusScope, exe.m_playerSide, false, true) ) {
							continue;
						}

						if ( cc.antiDamageStatus == CharaInfo.Status.None ) {
							if ( spdata.m_type != MagicData.typeID.statusOnly || ( cc.antiInfo != CharaInfo.Status.AntiStatus && cc.tokuseiAntiInfo != CharaInfo.Status.AntiStatus ) ) {
								u.Add(cc);
							}
						}
					}

					if ( u.Count > 0 ) {
						result = new CheckStatusSpUseResult();
						result.m_ok = true;
						result.m_targetPosId = u[UnityEngine.Random.Range(0, u.Count)].posId;
					}
				}
			} else if ( spdata.m_scope == MagicData.scopeID.friendAll || spdata.m_scope == MagicData.scopeID.friendOtherAll ) {
				//仲間全体
				if ( info != null ) {
					// All friends: usable when at least one ally is eligible, with no target
					// chosen.
					List<CharCtrl2> testing = new List<CharCtrl2>();

					foreach ( CharCtrl2 cc in charas ) {
						if ( spdata.m_scope == MagicData.scopeID.friendOtherAll && cc == exe ) {
							continue;
						}

						if ( !cc.CheckStatusScope(info.m_status, info.m_statusScope, exe.m_playerSide, false, true) ) {
							continue;
						}

						if ( cc.antiDamageStatus == CharaInfo.Status.None ) {
							if ( spdata.m_type != MagicData.typeID.statusOnly || ( cc.antiInfo != CharaInfo.Status.AntiStatus && cc.tokuseiAntiInfo != CharaInfo.Status.AntiStatus ) ) {
								testing.Add(cc);
							}
						}
					}

					if ( testing.Count > 0 ) {
						result = new CheckStatusSpUseResult();
						result.m_ok = true;
					}
				}
			} else {
				//それ以外
				result = new CheckStatusSpUseResult();
				// Scopes not handled above are always accepted without a target.
				result.m_ok = true;
			}
		} else if ( checkType && spdata.m_status == CharaInfo.Status.Regene ) {
			// Regene: the eligible allies are those within the status scope, minus
			// AntiStatus-resistant ones for status-only magic.
			MagicInfo info = exe.GetMagicInfo(spdata.m_id);
			if ( info != null ) {
				List<CharCtrl2> u = new List<CharCtrl2>();

				foreach ( CharCtrl2 cc in charas ) {
					if ( spdata.m_type == MagicData.typeID.statusOnly && ( cc.antiInfo == CharaInfo.Status.AntiStatus || cc.tokuseiAntiInfo == CharaInfo.Status.AntiStatus ) ) {
						continue;
					}

					if ( cc.CheckStatusScope(info.m_status, info.m_statusScope, exe.m_playerSide, false, true) ) {
						u.Add(cc);
					}
				}

				if ( u.Count > 0 ) {
					// Held back when no eligible ally is poisoned and at least one already
					// regenerates.
					bool ignore = false;

					int sitPoison = 0;
					int sitRegene = 0;
					TeamStat trS = CheckTeamStat(u.ToArray());
					if ( trS != null && trS.m_statusAppends != null ) {
						foreach ( CharCtrl2 tCC in trS.m_statusAppends ) {
							if ( tCC.vitalStatus == CharaInfo.Status.Poison ) {
								sitPoison++;
							} else if ( tCC.vitalStatus == CharaInfo.Status.Regene ) {
								sitRegene++;
							}
						}

						if ( sitPoison == 0 && sitRegene > 0 ) {
							ignore = true;
						}
					}

					if ( !ignore ) {
						//自チームのHPをチェック
						TeamHP hp = CheckTeamHP(u.ToArray());
						if ( hp != null ) {
							// Used when anyone is poisoned or average HP is below 0.7, aimed at
							// the weakest; the target is empty when all are at full HP.
							if ( sitPoison > 0 || hp.m_teamRatio < 0.7f ) {
								result = new CheckStatusSpUseResult();
								result.m_ok = true;
								result.m_targetPosId = ( hp.m_lowest != null ) ? hp.m_lowest.posId : string.Empty;
							}
						}
					}
				}
			}
		} else if ( checkType && spdata.m_status == CharaInfo.Status.Poison ) {
			// Poison: a regenerating enemy is the preferred target. The special is refused only
			// when every target is already poisoned, otherwise it is used with an empty target.
			bool doTrigger = true;
			string poisonPos = string.Empty;

			if ( trgStat != null && trgStat.m_statusAppends != null && trgStat.m_statusAppends.Length > 0 ) {
				List<CharCtrl2> midoku = new List<CharCtrl2>();
				List<CharCtrl2> regene = new List<CharCtrl2>();

				foreach ( CharCtrl2 tCC in trgStat.m_statusAppends ) {
					if ( spdata.m_type == MagicData.typeID.statusOnly && ( tCC.antiInfo != CharaInfo.Status.None || tCC.tokuseiAntiInfo != CharaInfo.Status.None ) ) {
						continue;
					}

					if ( spdata.m_type == MagicData.typeID.attack && tCC.antiDamageZeroStatus != CharaInfo.Status.None ) {
						continue;
					}

					if ( tCC.vitalStatus == CharaInfo.Status.Poison ) {
						//付与済み
						midoku.Add(tCC);
					} else if ( tCC.vitalStatus == CharaInfo.Status.Regene ) {
						regene.Add(tCC);
					}
				}

				// Filtered-out enemies are not counted in midoku, so with three enemies all
				// poisoned but one resistant, 2 ≠ 3 and the special is still used.
				if ( regene.Count > 0 ) {
					poisonPos = regene[UnityEngine.Random.Range(0, regene.Count)].posId;
				} else if ( midoku.Count == targets.Length ) {
					//全員付与済み
					doTrigger = false;
				}
			}

			if ( doTrigger ) {
				result = new CheckStatusSpUseResult();
				result.m_ok	= true;
				result.m_targetPosId = poisonPos;
			}
		} else if ( checkType && spdata.m_status == CharaInfo.Status.Trance ) {
			// Trance needs a recorded previous special that is not marked no-trance and whose
			// check parameters fit this magic's status scope.
			if ( spHistory != null && !string.IsNullOrEmpty(spHistory.m_magicId) && !spHistory.m_noTrance ) {
				MagicInfo info = exe.GetMagicInfo(spdata.m_id);
				if ( CharCtrl2.CheckStatusScope(spHistory.m_checkParam, info.m_status, info.m_statusScope, exe.m_playerSide, false, true) ) {
					result = new CheckStatusSpUseResult();
					result.m_ok = true;
				}
			}
		} else if ( checkType && spdata.m_status == CharaInfo.Status.Reraise ) {
			// Reraise candidates are chosen by scope and must not already hold reraise; the all
			// scope merges both sides.
			List<CharCtrl2> sets = new List<CharCtrl2>();

			if ( spdata.m_scope == MagicData.scopeID.enemy || spdata.m_scope == MagicData.scopeID.enemyAll ) {
				foreach ( CharCtrl2 cc in targets ) {
					if ( cc.reraiseStatus == 0 ) {
						sets.Add(cc);
					}
				}
			} else if ( spdata.m_scope == MagicData.scopeID.myself ) {
				if ( exe.reraiseStatus == 0 ) {
					sets.Add(exe);
				}
			} else if ( spdata.m_scope == MagicData.scopeID.all ) {
				foreach ( CharCtrl2 cc in charas ) {
					if ( cc.reraiseStatus == 0 ) {
						sets.Add(cc);
					}
				}

				foreach ( CharCtrl2 cc in targets ) {
					if ( cc.reraiseStatus == 0 ) {
						sets.Add(cc);
					}
				}
			} else if ( spdata.m_scope == MagicData.scopeID.friend || spdata.m_scope == MagicData.scopeID.friendAll ) {
				foreach ( CharCtrl2 cc in charas ) {
					if ( cc.reraiseStatus == 0 ) {
						sets.Add(cc);
					}
				}
			} else if ( spdata.m_scope == MagicData.scopeID.friendOther || spdata.m_scope == MagicData.scopeID.friendOtherAll ) {
				foreach ( CharCtrl2 cc in charas ) {
					if ( cc.reraiseStatus == 0 && cc != exe ) {
						sets.Add(cc);
					}
				}
			}

			// Status-only magic excludes candidates with AntiStatus resistance, and a random
			// remaining candidate is returned.
			List<CharCtrl2> cands = new List<CharCtrl2>();
			foreach ( CharCtrl2 cc in sets ) {
				if ( spdata.m_type != MagicData.typeID.statusOnly || ( cc.antiInfo != CharaInfo.Status.AntiStatus && cc.tokuseiAntiInfo != CharaInfo.Status.AntiStatus ) ) {
					cands.Add(cc);
				}
			}

			if ( cands.Count > 0 ) {
				result = new CheckStatusSpUseResult();
				result.m_ok = true;
				result.m_targetPosId = cands[UnityEngine.Random.Range(0, cands.Count)].posId;
			}

			cands.Clear();
			cands = null;

			sets.Clear();
			sets = null;
		} else if ( checkType && ( spdata.m_status == CharaInfo.Status.Stop || spdata.m_status == CharaInfo.Status.Sleep ) ) {
			// Stop and Sleep skip enemies already stopped or asleep and, for status-only magic,
			// any resistant enemy.
			if ( targets != null && targets.Length > 0 ) {
				List<CharCtrl2> lst = new List<CharCtrl2>();

				foreach ( CharCtrl2 cc in targets ) {
					if ( cc.status == CharaInfo.Status.Stop || cc.status == CharaInfo.Status.Sleep ) {
						//すでに停止か睡眠中のキャラはスルー
						continue;
					}

					if ( spdata.m_type == MagicData.typeID.statusOnly && ( cc.antiInfo != CharaInfo.Status.None || cc.tokuseiAntiInfo != CharaInfo.Status.None ) ) {
						//状態異常耐性があるキャラもスルー
						continue;
					}

					lst.Add(cc);
				}

				if ( lst.Count > 0 ) {
					// Buffed or regenerating enemies are preferred as the target.
					List<CharCtrl2> good = new List<CharCtrl2>();

					foreach ( CharCtrl2 cc in lst ) {
						if ( cc.status == CharaInfo.Status.OffenseUp || cc.status == CharaInfo.Status.DefenseUp || cc.status == CharaInfo.Status.AgiUp || cc.vitalStatus == CharaInfo.Status.Regene ) {
							good.Add(cc);
						}
					}

					result = new CheckStatusSpUseResult();
					result.m_ok = true;
					if ( good.Count > 0 ) {
						result.m_targetPosId = good[UnityEngine.Random.Range(0, good.Count)].posId;
					} else {
						//アクティブタイムの速度が最も速いキャラ
						CharCtrl2 top = lst[UnityEngine.Random.Range(0, lst.Count)];
						// Otherwise the enemy with the fastest active-time speed is chosen. The
						// search starts from a random entry and replaces it only on strictly
						// greater speed, so ties keep that random start when it is the fastest.
						float ttime = BattleCtrlParam2.CalcActiveTimeSpeed(top);
						foreach ( CharCtrl2 cc in lst ) {
							float rtime = BattleCtrlParam2.CalcActiveTimeSpeed(cc);
							if ( rtime > ttime ) {
								top = cc;
								ttime = rtime;
							}
						}

						result.m_targetPosId = top.posId;
					}
				}
			}
		} else if ( checkType && spdata.m_status == CharaInfo.Status.DrainAtk ) {
			// DrainAtk is always accepted without a target.
			result = new CheckStatusSpUseResult();
			result.m_ok = true;
		} else if ( checkType && spdata.m_status == CharaInfo.Status.NowHpSet ) {
			//HPが最も高い敵を狙う
			if ( targets != null && targets.Length > 0 ) {
				// NowHpSet aims at the enemy with the highest current HP. The search starts from
				// the first enemy, which is kept even if resistant when no eligible enemy has more
				// HP.
				CharCtrl2 big = targets[0];

				foreach ( CharCtrl2 compare in targets ) {
					if ( spdata.m_type != MagicData.typeID.statusOnly || ( compare.antiInfo == CharaInfo.Status.None && compare.tokuseiAntiInfo == CharaInfo.Status.None ) ) {
						if ( compare.m_hp > big.m_hp ) {
							big = compare;
						}
					}
				}

				bool incRatio = true;

				//置換チェック
				float ratio = BattleCtrlParam2.CalcStatusPercent(spdata, exe, big);
				// The special's effect in HP is |hp × ratio / 100| floored. Example: 5000 HP at
				// ratio 30 gives 1500. If the normal attack is predicted to deal 1800, m_attack is
				// set and the caller attacks normally.
				float fcks = Mathf.Abs(big.m_hp * ratio / 100f);
				if ( ratio > 0f ) {
					int fck = Mathf.FloorToInt(fcks);

					int dmg = exe.CalcDamage(big, exe.GetNormalMagic(), false, -1f);
					if ( dmg >= fck ) {
						//通常攻撃の方が効く
						incRatio = false;
					}
				}

				result = new CheckStatusSpUseResult();
				result.m_ok = true;
				result.m_targetPosId = big.posId;
				if ( !incRatio ) {
					result.m_attack = true;
				}
			}
		} else if ( checkType && spdata.m_status == CharaInfo.Status.AntiStatus ) {
			//状態異常無効
			string pos = CheckAntiStatus(exe, charas, targets, spdata, CharaInfo.Status.AntiStatus);
			// A null position from CheckAntiStatus means the special is not used.
			if ( pos != null ) {
				result = new CheckStatusSpUseResult();
				result.m_ok = true;
				result.m_targetPosId = pos;
			}
		} else if ( checkType && spdata.m_status == CharaInfo.Status.AntiDebuff ) {
			// Same as the AntiStatus branch, checked against AntiDebuff.
			string pos = CheckAntiStatus(exe, charas, targets, spdata, CharaInfo.Status.AntiDebuff);
			if ( pos != null ) {
				result = new CheckStatusSpUseResult();
				result.m_ok = true;
				result.m_targetPosId = pos;
			}
		} else if ( spdata.m_scope == MagicData.scopeID.friend || spdata.m_scope == MagicData.scopeID.friendAll || spdata.m_scope == MagicData.scopeID.friendOther || spdata.m_scope == MagicData.scopeID.friendOtherAll ) {
			//味方にステータス付与
			if ( spdata.m_status == CharaInfo.Status.OffenseUp || spdata.m_status == CharaInfo.Status.DefenseUp || spdata.m_status == CharaInfo.Status.AgiUp ) {
				// Buff specials for allies run without checkType. The eligible allies are those
				// within the magic's status scope.
				MagicInfo info = exe.GetMagicInfo(spdata.m_id);
				if ( info != null ) {
					List<CharCtrl2> pureTargets = new List<CharCtrl2>();

					foreach ( CharCtrl2 cc in charas ) {
						if ( cc.CheckStatusScope(info.m_status, info.m_statusScope, exe.m_playerSide, false, true) ) {
							pureTargets.Add(cc);
						}
					}

					if ( pureTargets.Count > 0 ) {
						TeamStat pureStat = CheckTeamStat(pureTargets.ToArray());
						if ( pureStat != null ) {
							//デバフを持っているか
							bool flg = false;
							CharCtrl2 pick = null;
							// Used when no eligible ally has any status. Otherwise it goes to the
							// first ally carrying a stat debuff, else to a random effect-free
							// ally; friendOther scopes exclude the executor from that random pick.
							if ( pureStat.m_statusAppends == null || pureStat.m_statusAppends.Length == 0 ) {
								flg = true;
							} else {
								foreach ( CharCtrl2 appendChara in pureStat.m_statusAppends ) {
									if ( spdata.m_type == MagicData.typeID.statusOnly && ( appendChara.antiInfo == CharaInfo.Status.AntiStatus || appendChara.tokuseiAntiInfo == CharaInfo.Status.AntiStatus ) ) {
										continue;
									}

									if ( appendChara.status == CharaInfo.Status.AgiDown || appendChara.status == CharaInfo.Status.DefenseDown || appendChara.status == CharaInfo.Status.OffenseDown ) {
										flg = true;
										pick = appendChara;
										break;
									}
								}

								if ( !flg && pureStat.m_statusNeutral != null && pureStat.m_statusNeutral.Length > 0 ) {
									List<CharCtrl2> candsa = new List<CharCtrl2>();
									foreach ( CharCtrl2 candi in pureStat.m_statusNeutral ) {
										if ( ( spdata.m_scope == MagicData.scopeID.friendOther || spdata.m_scope == MagicData.scopeID.friendOtherAll ) && exe == candi ) {
											continue;
										}

										candsa.Add(candi);
									}

									if ( candsa.Count > 0 ) {
										flg = true;
										pick = candsa[UnityEngine.Random.Range(0, candsa.Count)];
									}
								}
							}

							if ( flg ) {
								result = new CheckStatusSpUseResult();
								result.m_ok = true;
								if ( pick != null ) {
									result.m_targetPosId = pick.posId;
								}
							}
						}
					}
				}
			}
		} else if ( spdata.m_scope == MagicData.scopeID.enemy || spdata.m_scope == MagicData.scopeID.enemyAll ) {
			//相手にステータス付与
			if ( spdata.m_status == CharaInfo.Status.OffenseDown || spdata.m_status == CharaInfo.Status.DefenseDown || spdata.m_status == CharaInfo.Status.AgiDown ) {
				// Debuff specials for enemies: used when no eligible enemy has any status.
				MagicInfo info = exe.GetMagicInfo(spdata.m_id);
				if ( info != null ) {
					List<CharCtrl2> pureTargets = new List<CharCtrl2>();

					foreach ( CharCtrl2 cc in targets ) {
						if ( cc.CheckStatusScope(info.m_status, info.m_statusScope, exe.m_playerSide, false, true) ) {
							pureTargets.Add(cc);
						}
					}

					if ( pureTargets.Count > 0 ) {
						TeamStat pureStat = CheckTeamStat(pureTargets.ToArray());
						if ( pureStat != null ) {
							//強化を持っているか
							bool flg = false;
							CharCtrl2 pick = null;
							// Otherwise it aims at the first enemy with a stat buff, skipping
							// shielded enemies for attack magic and resistant or DownReflect ones
							// for status-only magic.
							if ( pureStat.m_statusAppends == null || pureStat.m_statusAppends.Length == 0 ) {
								flg = true;
							} else {
								foreach ( CharCtrl2 appendChara in pureStat.m_statusAppends ) {
									if ( spdata.m_type == MagicData.typeID.attack && appendChara.antiDamageZeroStatus != CharaInfo.Status.None ) {
										//ダメージ無効のキャラはスルー
										continue;
									}

									if ( spdata.m_type == MagicData.typeID.statusOnly ) {
										if ( appendChara.antiInfo != CharaInfo.Status.None || appendChara.tokuseiAntiInfo != CharaInfo.Status.None ) {
											//状態異常に耐性があるキャラもスルー
											continue;
										}

										if ( appendChara.antiDamageStatus == CharaInfo.Status.DownReflect ) {
											continue;
										}
									}

									if ( appendChara.status == CharaInfo.Status.AgiUp || appendChara.status == CharaInfo.Status.DefenseUp || appendChara.status == CharaInfo.Status.OffenseUp ) {
										flg = true;
										pick = appendChara;
										break;
									}
								}

								// Otherwise a random effect-free enemy is picked, with no
								// resistance filter.
								if ( !flg && pureStat.m_statusNeutral != null && pureStat.m_statusNeutral.Length > 0 ) {
									flg = true;
									pick = pureStat.m_statusNeutral[UnityEngine.Random.Range(0, pureStat.m_statusNeutral.Length)];
								}
							}

							if ( flg ) {
								result = new CheckStatusSpUseResult();
								result.m_ok = true;
								if ( pick != null ) {
									result.m_targetPosId = pick.posId;
								}
							}
						}
					}
				}
			}
		}

		//最終チェック 範囲攻撃はダメージ無効がいれば使わない
		if ( result != null && result.m_ok && spdata.m_status != CharaInfo.Status.Dispel && spdata.m_status != CharaInfo.Status.AntiStatus && IsWideAttack(spdata) && trgStat != null ) {
			// Final check: any accepted wide attack special other than Dispel or AntiStatus is
			// refused while some enemy has a zero-damage status.
			CharCtrl2[] simul = trgStat.GetAppendAntiDamage(TeamStat.AntiDamageType.Both);
			if ( simul != null && simul.Length > 0 ) {
				result = null;
			}
		}

		return result;
	}

	//状態異常、デバフ無効チェック
	static string CheckAntiStatus(CharCtrl2 exe, CharCtrl2[] charas, CharCtrl2[] targets, MagicData spdata, CharaInfo.Status check)
	{
		// Returns the position to grant the check resistance to, or null. mod turns to -1 for
		// enemy scopes so the score sign flips.
		int mod = 1;

		//範囲か
		List<CharCtrl2> pures = new List<CharCtrl2>();
		// pures holds the candidates in the magic's scope that do not already hold the check
		// resistance.
		if ( spdata.m_scope == MagicData.scopeID.enemy || spdata.m_scope == MagicData.scopeID.enemyAll ) {
			mod = -1;

			foreach ( CharCtrl2 cc in targets ) {
				if ( cc.antiInfo != check ) {
					pures.Add(cc);
				}
			}
		} else if ( spdata.m_scope == MagicData.scopeID.myself ) {
			if ( exe.antiInfo != check ) {
				pures.Add(exe);
			}
		} else if ( spdata.m_scope == MagicData.scopeID.all ) {
			foreach ( CharCtrl2 cc in charas ) {
				if ( cc.antiInfo != check ) {
					pures.Add(cc);
				}
			}

			foreach ( CharCtrl2 cc in targets ) {
				if ( cc.antiInfo != check ) {
					pures.Add(cc);
				}
			}
		} else if ( spdata.m_scope == MagicData.scopeID.friend || spdata.m_scope == MagicData.scopeID.friendAll ) {
			foreach ( CharCtrl2 cc in charas ) {
				if ( cc.antiInfo != check ) {
					pures.Add(cc);
				}
			}
		} else if ( spdata.m_scope == MagicData.scopeID.friendOther || spdata.m_scope == MagicData.scopeID.friendOtherAll ) {
			foreach ( CharCtrl2 cc in charas ) {
				if ( cc.antiInfo != check && cc != exe ) {
					pures.Add(cc);
				}
			}
		}

		// Holding the other kind of resistance counts like a buff in the score.
		CharaInfo.Status other = ( check == CharaInfo.Status.AntiStatus ) ? CharaInfo.Status.AntiDebuff : CharaInfo.Status.AntiStatus;

		//スコア付で重みづけ
		List<CharCtrl2> hascand = new List<CharCtrl2>();
		List<CharCtrl2> lowcand = new List<CharCtrl2>();
		// Buffs, anti-damage, regeneration, reraise and the other resistance add mod; debuffs,
		// stop, sleep, special forbid and poison subtract it. For allies, a friend with OffenseUp
		// and Regene scores 2 and goes to hascand, while a poisoned friend scores -1 and goes to
		// lowcand. For enemies an OffenseUp enemy scores -1 and goes to lowcand.
		foreach ( CharCtrl2 cc in pures ) {
			int score = 0;

			if ( cc.status == CharaInfo.Status.OffenseUp || cc.status == CharaInfo.Status.DefenseUp || cc.status == CharaInfo.Status.AgiUp ) {
				score += mod;
			}

			if ( cc.antiDamageStatus != CharaInfo.Status.None ) {
				score += mod;
			}

			if ( cc.vitalStatus == CharaInfo.Status.Regene ) {
				score += mod;
			}

			if ( cc.reraiseStatus != 0 ) {
				score += mod;
			}

			if ( cc.antiInfo == other ) {
				score += mod;
			}

			if ( cc.status == CharaInfo.Status.OffenseDown || cc.status == CharaInfo.Status.DefenseDown || cc.status == CharaInfo.Status.AgiDown || cc.status == CharaInfo.Status.Stop || cc.status == CharaInfo.Status.Sleep ) {
				score -= mod;
			}

			if ( cc.specialMagicForbidden ) {
				score -= mod;
			}

			if ( cc.vitalStatus == CharaInfo.Status.Poison ) {
				score -= mod;
			}

			if ( score > 0 ) {
				hascand.Add(cc);
			} else {
				lowcand.Add(cc);
			}
		}

		//優先度
		if ( spdata.m_scope == MagicData.scopeID.all || spdata.m_scope == MagicData.scopeID.enemyAll || spdata.m_scope == MagicData.scopeID.friendAll || spdata.m_scope == MagicData.scopeID.friendOtherAll ) {
			//全体

			if ( lowcand.Count >= hascand.Count) {
				//0以下全体は残す
				if ( lowcand.Count > 0 ) {
					// Wide scopes pick from lowcand only when it is at least as large as hascand.
					return lowcand[UnityEngine.Random.Range(0, lowcand.Count)].posId;
				}
			}
		} else {
			//単体
			if ( lowcand.Count > 0 ) {
				// Single scopes take any lowcand member.
				return lowcand[UnityEngine.Random.Range(0, lowcand.Count)].posId;
			}
		}

		// AntiDebuff falls back to any member of pures; AntiStatus returns null instead.
		if ( check == CharaInfo.Status.AntiDebuff && pures.Count > 0 ) {
			return pures[UnityEngine.Random.Range(0, pures.Count)].posId;
		}

		return null;
	}

	//攻撃チェック
	static CheckAttackSpUseResult CheckAttackSpUse(CharCtrl2 exe, CharCtrl2[] charas, CharCtrl2[] actives, CharCtrl2[] _targets)
	{
		// Decides whether an attack special is worth using. The target list is narrowed first, and
		// null is returned when nothing remains.
		if ( exe == null || charas == null ) {
			return null;
		}

		MagicData spdata = exe.GetSpecialMagic();
		if ( spdata == null ) {
			return null;
		}

		// targets may be narrowed below, while _targets keeps the full enemy list for the count
		// rules.
		CharCtrl2[] targets = _targets;

		TeamStat trgStat = CheckTeamStat(targets);
		TeamHP trgHP = CheckTeamHP(targets);

		// Dispel specials avoid enemies already weakened (stat debuff, poison or forbid).
		if ( spdata.m_status == CharaInfo.Status.Dispel ) {
			//デバフを持っているキャラを除外する
			if ( trgStat != null && trgStat.m_statusAppends != null ) {
				List<CharCtrl2> havDis = new List<CharCtrl2>();
				List<CharCtrl2> others = new List<CharCtrl2>();

				foreach ( CharCtrl2 debuf in trgStat.m_statusAppends ) {
					if ( debuf.status == CharaInfo.Status.OffenseDown || debuf.status == CharaInfo.Status.DefenseDown || debuf.status == CharaInfo.Status.AgiDown || debuf.vitalStatus == CharaInfo.Status.Poison || debuf.specialMagicForbidden ) {
						havDis.Add(debuf);
					} else {
						others.Add(debuf);
					}
				}

				if ( havDis.Count > 0 ) {
					if ( spdata.m_scope == MagicData.scopeID.enemy ) {
						if ( others.Count > 0 ) {
							targets = others.ToArray();
						} else {
							targets = null;
						}
					} else if ( spdata.m_scope == MagicData.scopeID.enemyAll ) {
						// A wide dispel is cancelled when at least half the enemies are weakened.
						// Example: 2 of 3 gives 2 ≥ 1.5, so it is cancelled; 1 of 3 goes ahead.
						if ( havDis.Count >= _targets.Length * 0.5f ) {
							//半分以上
							targets = null;
						}
					}
				}
			}
		} else if ( trgStat != null ) {
			//相手の与ダメージ無効を取得
			CharCtrl2[] stands = trgStat.GetAppendAntiDamage(TeamStat.AntiDamageType.Both);
			// For other specials, a wide one is refused against any zero-damage enemy, and a
			// single-target one keeps only unshielded enemies.
			if ( stands != null && stands.Length > 0 ) {
				//全体属性は、相手が効果を発揮しているときは打たない
				if ( IsWideAttack(spdata) ) {
					return null;
				}

				if ( spdata.m_scope == MagicData.scopeID.enemy ) {
					List<CharCtrl2> simuls = new List<CharCtrl2>();

					foreach ( CharCtrl2 c in _targets ) {
						if ( c.antiDamageZeroStatus == CharaInfo.Status.None ) {
							simuls.Add(c);
						}
					}

					targets = simuls.ToArray();
				}
			}
		}

		//実行可否
		if ( targets == null || targets.Length == 0 ) {
			return null;
		}

		//返却値
		string posId = string.Empty;

		// Single-target special: with three or more enemies it is held when a teammate owns a wide
		// attack special. Without such a teammate it fires only if the weakest enemy is below 0.6
		// HP.
		if ( spdata.m_scope == MagicData.scopeID.enemy ) {
			//単体の場合
			bool wideSP = false;
			foreach ( CharCtrl2 cc in charas ) {
				if ( exe.posId == cc.posId ) {
					continue;
				}

				MagicData spgc = cc.GetSpecialMagic();
				if ( IsWideAttack(spgc) ) {
					wideSP = true;
					break;
				}
			}

			if ( wideSP ) {
				if ( _targets.Length >= 3 ) {
					return null;
				}
			} else if ( _targets.Length >= 3 ) {
				bool forceFight = false;

				if ( trgHP != null && trgHP.m_lowest != null && trgHP.m_lowest.GetHPf() < 0.6f ) {
					forceFight = true;
				}

				if ( !forceFight ) {
					return null;
				}
			}
		} else {
			//全体の場合
			bool waitSP = false;
			// Wide special: when a teammate owns a single-target attack special and fewer than
			// three enemies remain, it is skipped whenever BUtil.per_check(50) returns true.
			foreach ( CharCtrl2 cc in charas ) {
				if ( exe.posId == cc.posId ) {
					continue;
				}

				MagicData spgc = cc.GetSpecialMagic();
				if ( spgc != null && spgc.m_type == MagicData.typeID.attack && spgc.m_scope == MagicData.scopeID.enemy ) {
					waitSP = true;
					break;
				}
			}

			if ( waitSP && _targets.Length < 3 ) {
				if ( BUtil.per_check(50) ) {
					return null;
				}
			}
		}

		return new CheckAttackSpUseResult() {
			m_ok = true,
			m_targetPosId = posId,
		};
	}

	/// <summary>実施後の残りHPを調べる</summary>
	public static int CheckKill(CharCtrl2 target, CharCtrl2 exe, MagicData magic)
	{
		// For Dispel and AntiStatus magic, CalcDamage is called with true as its third argument.
		bool dispell = ( magic.m_status == CharaInfo.Status.Dispel );
		bool poison = ( magic.m_status == CharaInfo.Status.AntiStatus );

		// Returns the predicted remaining HP. A result of zero or below is counted as a kill by
		// CheckKillThemAll.
		int dmg = exe.CalcDamage(target, magic, dispell || poison, -1f);
		int hp = (int)target.hp - dmg;

		return hp;
	}

	/// <summary>殲滅チェック</summary>
	public static BattlePVP.CheckKillResult CheckKillThemAll(CharCtrl2[] targets, CharCtrl2 exe, MagicData magic)
	{
		// targets must be non-null.
		BattlePVP.CheckKillResult rtn = new BattlePVP.CheckKillResult();

		foreach ( CharCtrl2 cc in targets ) {
			int hp = CheckKill(cc, exe, magic);
			if ( hp <= 0 ) {
				//戦闘不能
				CheckKillResult.Chara k = new CheckKillResult.Chara();
				k.m_cc = cc;
				k.m_hp = hp;

				rtn.m_kills.Add(k);
			}
		}

		// m_killThemAll needs every target killed and either a single target or all/enemyAll
		// scope. Two enemies both dying to a single-target attack are listed in m_kills, but the
		// flag stays false.
		if ( targets.Length == rtn.m_kills.Count ) {
			if ( rtn.m_kills.Count > 1 ) {
				if ( magic.m_scope == MagicData.scopeID.all || magic.m_scope == MagicData.scopeID.enemyAll ) {
					//全体スキル
					rtn.m_killThemAll = true;
				}
			} else {
				rtn.m_killThemAll = true;
			}
		}

		return rtn;
	}

	/// <summary>
	/// Returns null for a null or empty list.
	/// </summary>
	public static BattlePVP.TeamHP CheckTeamHP(CharCtrl2[] charas)
	{
		if ( charas == null || charas.Length == 0 ) {
			return null;
		}

		BattlePVP.TeamHP rtn = new BattlePVP.TeamHP();

		float ratio = 0f;

		foreach ( CharCtrl2 cc in charas ) {
			// Members with hpmax 0 add nothing but still count in the divisor. Fractions 1.0 and
			// 0.5 plus one such member give 1.5 / 3 = 0.5.
			if ( cc.hpmax == 0 ) {
				continue;
			}

			float hp = cc.GetHPf();

			if ( hp < 1f ) {
				if ( rtn.m_lowest == null || rtn.m_lowest.GetHPf() > hp ) {
					rtn.m_lowest = cc;
				}
			}

			ratio += hp;
		}

		rtn.m_teamRatio = ratio / charas.Length;

		return rtn;
	}

	/// <summary>
	/// Same shape as CheckTeamHP, with active-time fractions; returns null for a null or empty
	/// list.
	/// </summary>
	public static BattlePVP.TeamAT CheckTeamAT(CharCtrl2[] charas)
	{
		if ( charas == null || charas.Length == 0 ) {
			return null;
		}

		BattlePVP.TeamAT rtn = new BattlePVP.TeamAT();

		float ratio = 0f;

		foreach ( CharCtrl2 cc in charas ) {
			float AT = cc.GetActiveTimeRatio();

			if ( rtn.m_highest == null || AT > rtn.m_highest.GetActiveTimeRatio() ) {
				rtn.m_highest = cc;
			}

			ratio += AT;
		}

		rtn.m_teamRatio = ratio / charas.Length;

		return rtn;
	}

	/// <summary>
	/// Builds the summary that most decisions here use; returns null for a null or empty list.
	/// </summary>
	public static BattlePVP.TeamStat CheckTeamStat(CharCtrl2[] charas)
	{
		if ( charas == null || charas.Length == 0 ) {
			return null;
		}

		// A member goes to appends when it has any status, special forbid, anti-damage status,
		// vital status or AntiStatus resistance; AntiDebuff alone leaves it neutral. havStatus is
		// separate and only asks whether its special carries a status effect.
		BattlePVP.TeamStat teamStat = new BattlePVP.TeamStat();

		List<CharCtrl2> havStatus = new List<CharCtrl2>();
		List<CharCtrl2> appends = new List<CharCtrl2>();
		List<CharCtrl2> neutral = new List<CharCtrl2>();

		foreach ( CharCtrl2 cc in charas ) {
			//ステータス変更系
			MagicData spgc = cc.GetSpecialMagic();
			if ( spgc != null && spgc.m_status != CharaInfo.Status.None ) {
				havStatus.Add(cc);
			}

			//状態変化
			if ( cc.status != CharaInfo.Status.None || cc.specialMagicForbidden || cc.antiDamageStatus != CharaInfo.Status.None || cc.vitalStatus != CharaInfo.Status.None || cc.antiInfo == CharaInfo.Status.AntiStatus ) {
				appends.Add(cc);
			} else {
				neutral.Add(cc);
			}

			//攻撃力が大きいMember
			if ( teamStat.m_highestAtk == null || cc.GetAboutNormalAttackPower() > teamStat.m_highestAtk.GetAboutNormalAttackPower() ) {
				teamStat.m_highestAtk = cc;
			}

			//攻撃力が小さいMember
			if ( teamStat.m_lowestAtk == null || cc.GetAboutNormalAttackPower() < teamStat.m_lowestAtk.GetAboutNormalAttackPower() ) {
				teamStat.m_lowestAtk = cc;
			}
		}

		// Empty groups leave their arrays null.
		if ( havStatus.Count > 0 ) {
			teamStat.m_statusHaves = havStatus.ToArray();
		}

		if ( appends.Count > 0 ) {
			teamStat.m_statusAppends = appends.ToArray();
		}

		if ( neutral.Count > 0 ) {
			teamStat.m_statusNeutral = neutral.ToArray();
		}

		return teamStat;
	}

	//攻撃ターゲットルーチン
	private string GetAttackTarget(BattlePVP.Tactics tactics, CharCtrl2[] actives, CharCtrl2[] targets)
	{
		// actives must be non-empty. The last character, the top scorer after SortCharas, supplies
		// the element used for affinity.
		CharCtrl2 charPrey = actives[actives.Length - 1];

		string rtn = string.Empty;

		//ダメージ予測
		Dictionary<string, int> checkDamage = new Dictionary<string, int>();
		// checkDamage sums every active character's predicted normal damage on each enemy, for the
		// Counter skip below.
		foreach ( CharCtrl2 cc in actives ) {
			MagicData md = cc.GetNormalMagic();
			bool isDispel = ( md.m_status == CharaInfo.Status.Dispel );
			bool isPoisonDispel = ( md.m_status == CharaInfo.Status.AntiStatus );
			foreach ( CharCtrl2 target in targets ) {
				if ( !checkDamage.ContainsKey(target.posId) ) {
					checkDamage.Add(target.posId, 0);
				}
				int dmg = checkDamage[target.posId];
				dmg += cc.CalcDamage(target, md, isDispel || isPoisonDispel, -1f);
				checkDamage[target.posId] = dmg;
			}
		}

		// The built-in table below is used unless the tactics supply rows; its first row weighs HP
		// rank only.
		List<SearchWork> lstPoint = new List<SearchWork>();
		List<CharCtrl2> lstForHP = new List<CharCtrl2>();
		List<CharCtrl2> lstForAtk = new List<CharCtrl2>();
		List<CharCtrl2> lstForSpd = new List<CharCtrl2>();
		List<CharCtrl2> lstCombo3 = new List<CharCtrl2>();

		//戦術
		Tactics.TargetSearchParam[] search = new Tactics.TargetSearchParam[]{
			new Tactics.TargetSearchParam(100, 0, 0, 0, 0, 0, 0, 0, 0, 0),		//作戦なしなのでダミー
			new Tactics.TargetSearchParam( 30, 20, 20, 10, 10, 50, 10, 20, 0, 0),
			new Tactics.TargetSearchParam( 30, 10, 10, 50, 20, 70, 20, 20, 0, 0),
			new Tactics.TargetSearchParam( 30, 10, 10, 50, 20, 70, 20, 20, 0, 0),
		};
		if ( tactics != null && tactics.m_targetSearch != null && tactics.m_targetSearch.Length > 0 ) {
			search = tactics.m_targetSearch;
		}

		// Row choice: enemy count minus one within the table, else the last row. With two enemies
		// and four rows the second row is used.
		Tactics.TargetSearchParam searchFor = search[search.Length - 1];
		if ( targets.Length <= search.Length ) {
			searchFor = search[targets.Length - 1];
		}

		//対象候補探索
		foreach ( CharCtrl2 charTarget in targets ) {
			// Skipped: dead or escaped enemies, Counter enemies that would survive the combined
			// damage, zero-damage enemies and sleeping ones. When every enemy is skipped the
			// result is empty.
			if ( charTarget.IsDead() || charTarget.IsEscape() ) {
				continue;
			}

			//カウンター反射される場合はスルー
			if ( charTarget.antiDamageStatus == CharaInfo.Status.Counter && checkDamage.ContainsKey(charTarget.posId) && charTarget.m_hp > checkDamage[charTarget.posId] ) {
				continue;
			}

			//ダメージ吸収の場合はスルー
			if ( charTarget.antiDamageZeroStatus != CharaInfo.Status.None ) {
				continue;
			}

			//相手が睡眠中の場合はスルー
			if ( charTarget.status == CharaInfo.Status.Sleep ) {
				continue;
			}

			int point = 0;

			//属性有利
			PersonalityInfo.ElementReinforce personality = charPrey.param.GetPersonality(string.Empty).m_element_reinforce;
			PersonalityInfo.ElementReinforce personalityT = charTarget.param.GetPersonality(string.Empty).m_element_reinforce;
			float elemRatio = BattleCtrlParam2.GetElementMerits((int)charPrey.element, (int)charTarget.element, charPrey.elementUp, charPrey.elementDown, personality, personalityT);
			// An advantage adds the full element weight and neutral adds half by integer division,
			// so 25 for a weight of 50.
			if ( elemRatio > 1f ) {
				point += searchFor.m_element;
			} else if ( elemRatio == 1f ) {
				point += ( searchFor.m_element / 2 );
			}

			//最大アビのレアリティ
			point += searchFor.m_rarity * ((int)charTarget.GetMainCardRarity());

			//敵全体（通常）
			MagicData md = charTarget.GetNormalMagic();
			if ( IsWideAttack(md) ) {
				point += searchFor.m_wide_n;
			}

			//敵全体（必殺）
			md = charTarget.GetSpecialMagic();
			if ( IsWideAttack(md) ) {
				point += searchFor.m_wide_s;
			}

			//ランダム
			if ( searchFor.m_rand_min != 0 || searchFor.m_rand_max != 0 ) {
				// The integer overload excludes m_rand_max.
				point += UnityEngine.Random.Range(searchFor.m_rand_min, searchFor.m_rand_max);
			}

			SearchWork sw = new SearchWork();
			sw.m_posId = charTarget.posId;
			sw.m_point = point;
			lstPoint.Add(sw);

			// Every scored enemy is also added to the four lists ranked below.
			lstForHP.Add(charTarget);				//HPの順
			lstForAtk.Add(charTarget);				//攻撃力の小さい順
			lstForSpd.Add(charTarget);				//速度の小さい順
			lstCombo3.Add(charTarget);				//3コンボSP貢献順
		}

		//HPの大きい順
		SortCharasByHP(lstForHP, true);

		//攻撃力の小さい順
		lstForAtk.Sort(
			delegate(CharCtrl2 a, CharCtrl2 b) {
				return a.GetAboutNormalAttackPower() - b.GetAboutNormalAttackPower();
			}
		);

		//速度の小さい順
		lstForSpd.Sort(
			delegate(CharCtrl2 a, CharCtrl2 b) {
				return a.agi - b.agi;
			}
		);

		//3コンボSP貢献率の小さい順
		lstCombo3.Sort(
			delegate(CharCtrl2 a, CharCtrl2 b) {
				int r = (int)(a.GetComboDamageRatioN() * 10000f);
				int l = (int)(b.GetComboDamageRatioN() * 10000f);
				return r - l;
			}
		);

		// Adds weight × rank index to each listed enemy's score, so the last entry in each list
		// gains the most.
		Action<List<CharCtrl2>, int> search_proc = delegate(List<CharCtrl2> lst, int add) {
			for ( int i = 0; i < lst.Count; i++ ) {
				string posId = lst[i].posId;
				int point = add * i;

				SearchWork sw = lstPoint.Find(
					delegate(SearchWork tmp) {
						return ( tmp.m_posId == posId );
					}
				);
				if ( sw != null ) {
					sw.m_point += point;
				} else {
					sw = new SearchWork();
					sw.m_posId = lst[i].posId;
					sw.m_point = point;

					lstPoint.Add(sw);
				}
			}
		};

		// HP is sorted descending and the others ascending, so lower HP, higher attack, higher agi
		// and higher combo ratio score more. Example: weight 30 with HP 900, 500 and 200 adds 0,
		// 30 and 60.
		search_proc(lstForHP, searchFor.m_hp);
		search_proc(lstForAtk, searchFor.m_atk);
		search_proc(lstForSpd, searchFor.m_spd);
		search_proc(lstCombo3, searchFor.m_combo_x);

		// The highest total wins; List.Sort is unstable, so equal totals have no fixed winner.
		if ( lstPoint.Count > 0 ) {
			lstPoint.Sort(
				delegate(SearchWork a, SearchWork b) {
					return ( b.m_point - a.m_point );
				}
			);

			rtn = lstPoint[0].m_posId;
		}

		return rtn;
	}
}
