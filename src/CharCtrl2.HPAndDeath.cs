/*
 * Tracks a battle character's hit points and the whole death, escape and revival lifecycle. Poison
 * and regeneration produce one HP change per action: CalcHP and ClampHP compute it, SetHP stores
 * it, and the result is kept in a dictionary keyed by action number for later lookup. IsDead
 * depends only on HP, while m_die, m_escaped and m_down separate just-dead, fully dead, escaped
 * and retired states. DieImpl picks the death animation, effect and sound by side and boss kind,
 * and the animator flag "dead_fl" guards escape and repeat deaths. Model swaps rebuild base stats
 * in a fixed order before traits and skills are reapplied.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 戦闘キャラを操作するスクリプト
/// </summary>
public partial class CharCtrl2 : MonoBehaviour
{
    /// <summary>
    /// Turns the current regeneration or poison status into one HP change tied to actionNo.
    /// Regeneration stores a negative damage so that CalcHP's m_hp - damage raises HP: with m_hp 50
    /// and an add of 10, damage is -10 and next HP is 60, capped at m_hpmax. Only the poison branch
    /// can record m_deadActionNo, because healing cannot bring HP to zero.
    /// </summary>
    public void CalcVitalStatus(int actionNo)
    {
        // With no vital status nothing is recorded, so FindRecvActionResult for this action number
        // returns null.
        if (m_vitalStatus == VitalStatus.None)
        {
            return;
        }

        RecvActionResult result = new RecvActionResult();
        result.m_actionNo = actionNo;

        if (m_vitalStatus == VitalStatus.Regene)
        {
            result.m_status = CharaInfo.Status.Regene;
            result.m_prevHP = m_hp;
            // The cast truncates a fractional amount, so 7.9 becomes 7.
            result.m_damage = -(int)m_vitalStatusAdd;
            // CalcHP returns 0 for a character already at 0 HP, so a dead character gains nothing
            // here.
            result.m_nextHP = CalcHP(result.m_damage);
            SetHP(result.m_nextHP);
        }
        else
        {
            result.m_status = CharaInfo.Status.Poison;
            result.m_prevHP = m_hp;
            result.m_damage = (int)m_vitalStatusAdd;
            result.m_nextHP = CalcHP(result.m_damage);
            SetHP(result.m_nextHP);

            // レイド戦時のダメージ加算
            if (this.IsRaidBoss())
            {
                // The full poison amount is reported, even when clamping at 0 removed less HP than
                // that.
                BattleCtrl2.s_inst.EstimateRaidHpBreak(result.m_damage);
            }

            if(IsDead())
            {
                // Stored so CheckActionNoIsCauseOfDeath can later identify this action as the
                // killing one.
                m_deadActionNo = actionNo;
            }
        }
        AddRecvActionResult(result);
    }

    /// <summary>
    /// Keeps one result per action number. The dictionary is created on first use, and an existing
    /// entry for the same number is removed first, so Add never meets a duplicate key and the newer
    /// result replaces the older one.
    /// </summary>
    private void AddRecvActionResult(RecvActionResult recv)
    {
        if(m_recvActionResults == null)
        {
            m_recvActionResults = new Dictionary<int, RecvActionResult>();
        }

        RecvActionResult add_result;
        if (m_recvActionResults.TryGetValue(recv.m_actionNo, out add_result))
        {
            add_result = null;
            RemoveRecvActionResult(recv.m_actionNo);
        }
        m_recvActionResults.Add(recv.m_actionNo, recv);
    }
    public void RemoveRecvActionResult(int actionNo)
    {
        if(m_recvActionResults == null)
        {
            return;
        }
        m_recvActionResults.Remove(actionNo);
    }
    public RecvActionResult FindRecvActionResult(int actionNo)
    {
        // Returns null both before any result has been stored and when this action number has no
        // entry.
        RecvActionResult result = null;
        if(m_recvActionResults != null && m_recvActionResults.TryGetValue(actionNo, out result))
        {
            return result;
        }
        return null;
    }
    /// <summary>
    /// True as soon as any stored result carries the given status. It returns false when nothing
    /// has been recorded yet.
    /// </summary>
    public bool FindRecvActionState(CharaInfo.Status status)
    {
        bool result = false;
        if(m_recvActionResults == null)
        {
            return result;
        }
        foreach(KeyValuePair<int, RecvActionResult> elem in m_recvActionResults)
        {
            if(elem.Value.m_status == status)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Scales a result's m_percent by this character's trait multiplier for that status. For
    /// example, 50 with a multiplier of 0.5 becomes 25. Statuses other than the seven listed keep
    /// their percent unchanged.
    /// </summary>
    void CalcTokuseiResult(RecvActionResult recv)
    {
        switch(recv.m_status)
        {
        case CharaInfo.Status.Stun:
            recv.m_percent *= m_tokuseiStateStun;
            break;
        case CharaInfo.Status.OffenseUp:
            recv.m_percent *= m_tokuseiStateAtkUp;
            break;
        case CharaInfo.Status.OffenseDown:
            recv.m_percent *= m_tokuseiStateAtkDown;
            break;
        case CharaInfo.Status.DefenseUp:
            recv.m_percent *= m_tokuseiStateDefUp;
            break;
        case CharaInfo.Status.DefenseDown:
            recv.m_percent *= m_tokuseiStateDefDown;
            break;
        case CharaInfo.Status.AgiUp:
            recv.m_percent *= m_tokuseiStateAgiUp;
            break;
        case CharaInfo.Status.AgiDown:
            recv.m_percent *= m_tokuseiStateAgiDown;
            break;
        }
    }

    /// <summary>
    /// Uses the same status mapping with the barrier multipliers. When both this and
    /// CalcTokuseiResult run on one result, the two factors multiply.
    /// </summary>
    void CalcTokuseiBarrierResult(RecvActionResult recv)
    {
        switch (recv.m_status)
        {
            case CharaInfo.Status.Stun:
                recv.m_percent *= m_tokuseiBarrierStun;
                break;
            case CharaInfo.Status.OffenseUp:
                recv.m_percent *= m_tokuseiBarrierAtkUp;
                break;
            case CharaInfo.Status.OffenseDown:
                recv.m_percent *= m_tokuseiBarrierAtkDown;
                break;
            case CharaInfo.Status.DefenseUp:
                recv.m_percent *= m_tokuseiBarrierDefUp;
                break;
            case CharaInfo.Status.DefenseDown:
                recv.m_percent *= m_tokuseiBarrierDefDown;
                break;
            case CharaInfo.Status.AgiUp:
                recv.m_percent *= m_tokuseiBarrierAgiUp;
                break;
            case CharaInfo.Status.AgiDown:
                recv.m_percent *= m_tokuseiBarrierAgiDown;
                break;
        }
    }

    /// <summary>
    /// チュートリアル用：ダメージフィルタを設定
    /// </summary>
    public void SetDamageFilterForTutorial(string str)
    {
        DamageFilter filter = DamageFilter.None;
        // Matching ignores case, and str must not be null. Any unrecognised text, including an
        // empty string, sets the filter back to None.
        string ustr = str.ToUpper();
        if(ustr == "NORMAL" || ustr == "MONO")
        {
            filter = DamageFilter.Normal;
        }
        else if(ustr == "COMBO" || ustr == "SERIAL")
        {
            filter = DamageFilter.Combo;
        }
        else if(ustr == "SPECIAL")
        {
            filter = DamageFilter.Special;
        }
        else if(ustr == "ALL")
        {
            filter = DamageFilter.All;
        }
        m_damageFilter = filter;
    }

    public int GetLevel()
    {
        // A missing param and a level of zero or below both report 1, so callers always get at
        // least 1.
        if (m_param != null)
        {
            if (m_param.m_lv <= 0)
            {
                return 1;
            }
            return m_param.m_lv;
        }
        return 1;
    }
    public int GetCardLv()
    {
        if (m_param != null)
        {
            if (m_param.m_cardLv <= 0)
            {
                return 1;
            }
            return m_param.m_cardLv;
        }
        return 1;
    }
    public int GetCardLimitbreakCnt()
    {
        // Unlike the level getters, this count is not clamped: it is passed through as stored, and
        // is 0 without a param.
        if (m_param != null)
        {
            return m_param.m_limitbreakCnt;
        }
        return 0;
    }

    /// <summary>
    /// HP設定
    /// </summary>
    /// <param name="hp">Hp.</param>
    private int SetHP(int hp)
    {
        // The clamp uses the current m_hpmax, so the maximum must be set first. With a maximum of
        // 100, SetHP(130) stores 100.
        m_hp = ClampHP(hp);
        return m_hp;
    }
    private void SetMaxHP(int hp)
    {
        // Event rates are summed into one multiplier. The global rate counts only when its scope
        // covers this side, and then the side-specific rate is added. With hp 1000, hpRate 1.5 and
        // hpRateP 0.5, mul is 2.0 and the maximum becomes 2000. When no rate is positive, mul
        // stays 0 and hp is used unchanged.
        float mul   = 0f;

        // イベントレートがあるか
        if (BattleInfo2.s_inst.hpRate > 0f && CheckStatusScope( CharaInfo.Status.None, BattleInfo2.s_inst.hpRateScope, m_playerSide, true ) )
        {
            mul += BattleInfo2.s_inst.hpRate;
        }

        // 対象がプレイヤーかエネミーか
        if (m_playerSide)
        {
            if (BattleInfo2.s_inst.hpRateP > 0f)
            {
                mul += BattleInfo2.s_inst.hpRateP;
            }
        }
        else
        {
            if (BattleInfo2.s_inst.hpRateE > 0f)
            {
                mul += BattleInfo2.s_inst.hpRateE;
            }
        }

        // イベントレート反映
        if (mul > 0f)
        {
            // The cast truncates, so 999 × 1.5 = 1498.5 becomes 1498. Current HP is not re-clamped
            // here, so callers must call SetHP afterwards.
            hp  = (int)( hp * mul );
        }

        m_hpmax = hp;
    }
    /// <summary>
    /// チュートリアル用：HPを強制的に設定
    /// </summary>
    /// <param name="percent">Percent.</param>
    public void SetHPforTutorial(float percent)
    {
        // percent is a fraction of the maximum: 0.3 of 500 gives 150, and values above 1 clamp to
        // the maximum.
        m_hp = ClampHP((int)(m_hpmax * percent));
        if(m_ui != null)
        {
            m_ui.SetHP(m_hp);
        }
    }

    /// <summary>
    /// Computes the new HP without storing it; the caller decides whether to pass it to SetHP. A
    /// negative damage heals.
    /// </summary>
    private int CalcHP(int damage)
    {
        if (m_hp <= 0)
        {
            return 0;
        }
        int resultHp = ClampHP(m_hp - damage);
        return resultHp;
    }

    private int ClampHP(int hp)
    {
        int MIN_HP = 0;

        return Mathf.Clamp(hp, MIN_HP, m_hpmax);
    }

	/// <summary>
	/// HP変動の際の割合（0.0-1.0）を取得
	/// </summary>
	public float GetHPf()
	{
		// Guards the division while the maximum is still 0.
		if (m_hpmax == 0)
		{
			return 0f;
		}
		return (float)m_hp / (float)m_hpmax;
	}

	/// <summary>
	/// 死亡しているかチェック
	/// </summary>
	public bool IsDead()
    {
        // Death is judged by HP alone. m_die separately marks that DieImpl or a retreat animation
        // has already run, and IsJustDead covers the window between the two.
        return (m_hp <= 0);
    }
	/// <summary>
	/// 死亡してはいるが、完全な死亡処理は終了していないか
	/// </summary>
	public bool IsJustDead()
	{
		return (IsDead() && !m_die);
	}
	/// <summary>
	/// 完全に死亡した
	/// </summary>
	public bool IsPerfectDead()
	{
		return (IsDead() && m_die);
	}
	/// <summary>
	/// リタイアなどによる機能停止状態
	/// </summary>
	public bool IsDown()
	{
		return m_down;
	}
    public bool IsDeadForResult()
    {
        // Escape also sets HP to 0, so this excludes escaped characters from death counts.
        return (IsDead() && !m_escaped);
    }
    
    public bool CheckActionNoIsCauseOfDeath(int actionNo)
    {
        return (m_deadActionNo == actionNo);
    }

    /// <summary>
    /// Runs at most once, because m_die is set near the end. If a dead-attack is pending, it only
    /// keeps the animation name and returns with m_die still false, so a later call finishes the
    /// death. On the enemy side, num picks the outcome: 0 is a normal death, 1 is a boss death and
    /// 2 is a retreat.
    /// </summary>
    private void DieImpl(string _animName, bool force)
    {
        if (m_die)
        {
            return;
        }

        // 追加死亡攻撃設定されていれば追加攻撃実行のために保持
        if(m_deadAtk != DeadAtkType.None)
        {
            m_deadEffectName = String.Copy(_animName);
            return;
        }

		m_hp = 0;
		m_model.m_meca.animator.SetBool("dead_fl", true);
		if(m_playerSide)
		{
			m_model.m_meca.animator.SetTrigger("dead");

			m_deadNameHash = UnityEngine.Animator.StringToHash("Base Layer.SDCH_dead_R");
			SEADMan.Play("bt_dead_normal");
		} 
		else
		{
			string efName = string.Empty;
			string seWav = string.Empty;
			// -1 means no outcome has been chosen yet; the fallback below resolves it.
			int num = -1;

			if (IsMonolith())
			{
				if ( IsBoss() )
				{
					num = 1;
				}
				else
				{
					num = 0;
				}
			}
			else if ( IsRaidBoss() )
			{
				// A raid boss on the last stage with raid HP left retreats unless forced. When
				// forced, num stays -1 and the fallback plays the boss death. On earlier stages
				// with raid HP left, num also stays -1; a boss then retreats in the fallback
				// because the stage is not last and force is false.
				if ( BattleInfo2.s_inst.IsLastStage() && BattleCtrl2.s_inst.GetRaidHP() > 0 )
				{
					// 最終ステージでHPが残っているなら
					// 撤退扱い
					if ( force == false )
					{
						num = 2;
					}
				}
				else
				if ( BattleCtrl2.s_inst.GetRaidHP() == 0 )
				{
					// HPゼロになったら死亡
					num = 1;
				}
			}

			if (num < 0)
			{
				// The fallback gives bosses the boss death on the last stage or when forced, and a
				// retreat otherwise. Non-bosses get the normal death.
				if (IsBoss())
				{
					if ( BattleInfo2.s_inst.IsLastStage() ||
                         force == true )
					{
						num = 1;
					}
					else
					{
						num = 2;
					}
				}
				else
				{
					num = 0;
				}
			}
			switch (num)
			{
			case 0:
                    // A custom animation name x replaces "dead" for the trigger, the state hash
                    // "Base Layer.SDCH_x_L" and the effect, and it adds the sound "bt_x". Without
                    // a name, no sound plays.
                    string name = "dead";
				if (string.IsNullOrEmpty(_animName)==false)
				{
                        name = _animName;
					seWav = "bt_" + _animName;
				}
                    m_model.m_meca.animator.SetTrigger(name);
                    m_deadNameHash = UnityEngine.Animator.StringToHash("Base Layer.SDCH_" + name + "_L");
                    efName = name;
				// The VTank type uses the "_large" variant of the same effect.
				if(GetCharaType() == CharaInfo.Type.VTank)
				{
					efName += "_large";
				}
				break;
			case 1:
				m_model.m_meca.animator.SetTrigger("dead_boss");
				m_deadNameHash = UnityEngine.Animator.StringToHash("Base Layer.SDCH_dead_boss");
				BattleCtrl2.s_inst.ShowEffect("dmg_boss_01", gameObject, false);
				seWav = "bt_dead_boss";
				break;
			case 2:
				m_model.m_meca.animator.SetTrigger("retreat");
				m_deadNameHash = UnityEngine.Animator.StringToHash("Base Layer.SDCH_retreat_L");
				seWav = "bt_dead_runaway";
				break;
			}

			if (string.IsNullOrEmpty(efName) == false)
			{
				BattleCtrl2.s_inst.ShowEffect(efName, gameObject, false);
			}
			if (string.IsNullOrEmpty(seWav) == false)
			{
				SEADMan.Play(seWav);
			}

			// Each enemy that reaches this point adds one kill, whether it died or retreated.
			BattleCtrl2.s_inst.AddKillCount(1);
		}

		m_dropItemPos01 = GetCenter().transform.position;
		m_dropItemPos02 = GetCenter02().transform.position;
		// 53 frames at 60 per second, about 0.88 seconds.
		m_dropItemWaitSec = (53f / 60f);


        // リレイズのためドロップはしない
        if (m_reraiseStatus > 0)
        {
            m_noDrop = true;
        }
        else
        {
            m_noDrop = false;
        }

        if (m_captain_mark != null) { m_captain_mark.gameObject.SetActive(false); }

        ResetAntiStatus(m_antiStatus, true);

        b_attack = false;
        // Set only after all setup, so any later call stops at the guard at the top.
        m_die = true;
        m_activeTime = 0f;
        // The pending dead-attack name is no longer needed once the death has completed.
        m_deadEffectName = null;
		PlayVoice("Dead");
		if (m_ui != null)
		{
			m_ui.Out();
		}

		//アドベンチャーパート通信
		BattleCtrl2.s_inst.AdvSendDead(m_posIdStr, false);
		m_dieForAdv = true;
    }
    public void Die(string _animName = "")
    {
        DieImpl(_animName, false);
    }

    /// <summary>死んだように見せて退避（実際に死ぬわけではない）</summary>
    /// <param name="_animName">死亡アニメ名</param>
    public void EscapeWithDieAnime(string _animName = "")
    {
        // m_escaped is set first so IsDeadForResult and Revive treat the character as escaped.
        // Clearing m_deadAtk stops DieImpl from returning early, and force makes a boss play the
        // boss death instead of the retreat.
        m_escaped = true;
        m_deadAtk = DeadAtkType.None;
        DieImpl(_animName, true);
    }

    public void DieIfNotDown(string _animName = "")
    {
		// Acts only when HP is already 0 and the death animation flag is not yet set, so repeated
		// calls do not retrigger the animation.
		if (IsDead() && !m_model.m_meca.animator.GetBool("dead_fl"))
		{
			Die(_animName);
		}
    }

    /// <summary>
    /// Sets m_die directly without DieImpl, so no kill is counted, no drop position is recorded and
    /// no voice plays. HP is also left untouched.
    /// </summary>
    public void PlayRetreatAnim()
    {
		m_model.m_meca.animator.SetBool("dead_fl", true);
		m_model.m_meca.animator.SetTrigger("retreat");
		m_deadNameHash = UnityEngine.Animator.StringToHash("Base Layer.SDCH_retreat_L");
		SEADMan.Play("bt_dead_runaway");
		m_die = true;
    }

    /// <summary>撤退タイムアウト時に呼ぶ</summary>
    public void TimeoutRetreat()
    {
        // Characters that move by warping leave through WarpIn instead of the retreat animation.
        if (IsMoveTypeWarp())
        {
            WarpIn();
        }
        else
        {
            PlayRetreatAnim();
        }
    }

    /// <summary>脱出出来る旨のフラグ</summary>
    public void EscapeSign()
    {
        // Only marks that an escape is possible; HP and the animation are not changed. Nothing
        // happens when escape is disabled, the character is dead, or the death animation has
        // started.
        if(escapeType == EscapeType.None)
        {
            return;
        }
        if (IsDead())
        {
            return;
        }
        if (m_model.m_meca.animator.GetBool("dead_fl"))
        {
            return;
        }

        m_escapeSign = true;
    }

	/// <summary>脱出する</summary>
	public void Escape(bool force = false)
	{
        // force bypasses only the escapeType check. Dead or already-falling characters are still
        // ignored.
        if(force == false)
        {
            if (escapeType == EscapeType.None)
            {
                return;
            }
        }
		if (IsDead()){ return; }
		if (m_model.m_meca.animator.GetBool("dead_fl")) { return; }

		// HP 0 makes IsDead true, while m_escaped keeps the character out of IsDeadForResult and
		// Revive. Unlike DieImpl, this path counts no kill.
		m_hp = 0;
        PlayRetreatAnim();
        b_attack = false;
        m_activeTime = 0f;
        m_escaped = true;
        m_escapeSign = true;
        m_deadAtk = DeadAtkType.None;
		if (m_ui != null)
        {
			m_ui.Out();
		}

        if (m_captain_mark != null) { m_captain_mark.gameObject.SetActive(false); }

        //アドベンチャーパート通信
        BattleCtrl2.s_inst.AdvSendDead(m_posIdStr, false);
        m_dieForAdv = true;
	}

	/// <summary>脱出状態リセット</summary>
	public void EscapeReset()
	{
		// Clears only the flags; HP and m_die keep their values.
		m_escaped = false;
		m_escapeSign = false;
	}

	/// <summary>脱出判定</summary>
	public bool IsEscape()
	{
        bool b = true;
        // True when the character has escaped or the escape sign is set.
        return m_escaped || m_escapeSign == b;
	}

    /// <summary>脱出HP状態取得</summary>
    public EscapeHPState IsEscapeHPState()
    {
        // Compares HP as a percentage of the maximum against the threshold. For example, 30 of 200
        // HP is 15%, which is OK for an escape_percent of 20. A dead character always gets NG.
        if (IsDead())
        {
            return EscapeHPState.NG;
        }

        // percentが０ならHPで脱出する仕様がOFFですよ
        if (param.escape_percent == 0)
        {
            return EscapeHPState.None;
        }

        float hp_ratio_percent = (m_hp * 100f) / m_hpmax;

        if (hp_ratio_percent <= param.escape_percent)
        {
            return EscapeHPState.OK;
        }

        return EscapeHPState.NG;
    }

    private bool Revive(int hp)
    {
        // Raises 0 to 1 so a revived character is not immediately IsDead again.
        if (hp == 0)
        {
            hp = 1;
        }

        bool result = false;
		// Only dead characters that have not escaped are revived; anything else returns false with
		// nothing changed.
		if (IsDead() && !m_escaped)
		{
			RestartStage(StartType.Revival);
            StartStage(BattleInfo2.s_inst.stageIndex, StartType.Revival);
			SetNextAction(false);

			SetHP(hp);
			if (m_ui != null)
			{
				m_ui.ResetHP(m_hp, m_hpmax);
			}

            gameObject.SetActive(true);
			Disp(false);
			reposition();
			WarpOut();

			BattleCtrl2.s_inst.AddSkillSe("bt_skill_revive");

			//アドベンチャーパート通信
			BattleCtrl2.s_inst.AdvSendDead(m_posIdStr, true);

			result = true;

            // The captain mark reappears after a 0.25 second delay.
            StartCoroutine( DispCaptainMark() );
		}
        return result;
    }

    IEnumerator DispCaptainMark()
    {
        if (m_captain_mark != null)
        {
            yield return new WaitForSeconds(0.25f);
            m_captain_mark.gameObject.SetActive(true);
        }
        yield break;
    }

    /// <summary>
    /// Acts only while the character is dead. It cancels a pending dead-attack under Stop or Sleep,
    /// and cancels a special dead-attack when special magic cannot be used. Once the type is None,
    /// the next DieImpl call completes the death.
    /// </summary>
    public void UpdateDeadAttack()
    {
        if (IsDead())
        {
            // 停止or睡眠状態でデッド攻撃無効
            if (m_status == CharaInfo.Status.Stop ||
                m_status == CharaInfo.Status.Sleep)
            {
                m_deadAtk = DeadAtkType.None;
            }

            // 特殊の場合はマジックが使用不可能なら攻撃中止
            if (m_deadAtk == DeadAtkType.Special && !IsSpecialMagicUsable())
            {
                m_deadAtk = DeadAtkType.None;
            }
        }
    }

	/// <summary>
	/// 雑魚キャラがVANISH状態になるならtrue
	/// </summary>
	public bool IsVanished()
	{
		return m_vanished;
	}
	/// <summary>
	/// 雑魚キャラを消失させる
	/// </summary>
	public void Vanish()
	{
		m_vanished = true;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 画面外に移動
	/// </summary>
	public void FrameOut()
	{
		// Moves the character far below the scene and hides it one frame later. The coroutine
		// starts only while the object is active, because Unity cannot start coroutines on an
		// inactive GameObject. The UI is hidden at once.
		m_position = new Vector3(0f, -1000f, 0f);
		transform.position = m_position;
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(_DispDelayCor(1, false));
		}
		if (m_ui != null)
		{
			m_ui.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Each yield null waits one frame, so delay frames pass before Disp(on). A delay of 0 or less
	/// applies it on the first step.
	/// </summary>
	IEnumerator _DispDelayCor(int delay, bool on)
	{
		while (delay > 0)
		{
			delay--;
			yield return null;
		}
		Disp(on);
		yield break;
	}
	/// <summary>
	/// ボスかどうか
	/// </summary>
	public bool IsBoss()
	{
		// Player-side characters are never bosses, and enemies need a non-null m_param. Any
		// nonzero isBoss counts, while IsLastBoss needs exactly 2, so a last boss is also a boss.
		if (m_playerSide == false)
		{
			return (m_param.isBoss != 0);
		}
		return false;
	}
    /// <summary>
    /// ラスボスかどうか
    /// </summary>
    public bool IsLastBoss()
    {
        if (m_playerSide == false)
        {
            return (m_param.isBoss == 2);
        }
        return false;
    }
	/// <summary>
	/// レイドボスか
	/// </summary>
	public bool IsRaidBoss()
	{
		if ( m_playerSide == false )
		{
			return ( m_param.isRaidBoss != 0 );
		}
		return false;
	}
	/// <summary>
	/// キャラクタータイプ取得
	/// </summary>
	public CharaInfo.Type GetCharaType()
	{
		if (m_param == null)
		{
			// Without a param the type defaults to Human.
			return CharaInfo.Type.Human;
		}
		return m_param.m_charaType;
	}
	/// <summary>
	/// モノリスかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsMonolith()
	{
		return (GetCharaType() == CharaInfo.Type.Monolith);
	}
    /// <summary>
    /// キャプテンかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsCaptain()
    {
        if(m_param == null)
        {
            return false;
        }
        // Only the value 1 counts as captain.
        return (m_param.isCaptain == 1);
    }

	/// <summary>
	/// Projects the gauge anchor, or the character position when there is no anchor, into the main
	/// camera's viewport. The UI is visible only in front of the camera and strictly inside 0 to 1
	/// on both axes, and active state changes only when visibility flips. Visible positions map
	/// into the UI camera with z flattened to 0; hidden ones keep the last position.
	/// </summary>
	void UpdateCharaUI()
	{
		if (m_ui == null)
		{
			return;
		}
		Vector3 centerPos = BUtil.Clone(gameObject.transform.position);
		if (m_model != null && m_model.m_gauge02 != null)
		{
			Transform tm = m_model.m_gauge02.transform;
			if (tm != null)
			{
                centerPos = tm.position;
			}
		}
		Vector3 viewportPos = BattleCtrl2.s_inst.m_mainCam.WorldToViewportPoint(centerPos);
		bool visible = (viewportPos.z > 0f && 0f < viewportPos.x && viewportPos.x < 1f && 0f < viewportPos.y && viewportPos.y < 1f);
		if (m_ui.m_visible != visible)
		{
			m_ui.m_visible = visible;
			m_ui.gameObject.SetActive(visible);
		}
		if (m_ui.m_visible)
		{
			m_ui.m_pos = BattleUI2.s_inst.m_uiCam.ViewportToWorldPoint(viewportPos);
			m_ui.m_pos.z = 0f;
		}
		Vector3 pos = m_ui.m_pos;
		m_ui.gameObject.transform.position = pos;
	}

	public void DestroyCharaUI()
	{
		if (m_ui != null)
		{
			Destroy(m_ui.gameObject);
		}
	}

    /// <summary>
    /// Rebuilds base stats from the model plus the HP boost. The maximum HP is then base plus trait
    /// HP passed through the event rates, and current stats reset to base with the element
    /// multipliers back at 1. For example, a base of 800, a boost of 200 and trait HP of 100 give
    /// SetMaxHP(1100). Without a model, the earlier base values are reused.
    /// </summary>
    private void ResetBaseParam(bool resetElement)
    {
        if(m_model != null)
        {
            m_baseHP = (int)(m_model.m_baseHP + m_boostHP);
            m_baseOffense = m_model.m_baseOffense;
            m_baseDefense = m_model.m_baseDefense;
            m_baseAgi = m_model.m_baseAgi;
        
            if(resetElement && m_model.m_pinfo != null)
            {
                m_element = m_model.m_pinfo.m_element;
                m_elementChangeNo = 0;
            }
        }
        SetMaxHP( m_baseHP + (int)(m_tokuseiAddHp) );
		// Re-clamps current HP to the new maximum, so 1500 becomes 1100 when the maximum drops to
		// 1100.
		SetHP(m_hp);
		m_offense = m_baseOffense;
		m_defense = m_baseDefense;
		m_agi = m_baseAgi;

        if (m_ui != null)
        {
            m_ui.ResetHP(m_hp, m_hpmax);
            m_ui.SetElementIcon(m_element);
        }

        m_elementUp = 1.0f;
        m_elementDown = 1.0f;
    }

    // フォーメーション効果ダメージ反映率処理
    public float GetComboDamageRatioN()
    {
        // Reads the ratio for the card level and falls back to 1.0, which means no change, when
        // model info is missing. m_param itself is not checked.
        if( m_model != null && m_model.m_pinfo != null )
        {
            return m_model.m_pinfo.GetNComboRatio( m_param.m_cardLv );
        }
        return 1.0f;
    }
    public float GetComboDamageRatioS()
    {
        if( m_model != null && m_model.m_pinfo != null )
        {
            return m_model.m_pinfo.GetSComboRatio( m_param.m_cardLv );
        }
        return 1.0f;
    }
    public float GetComboDamageRatioP()
    {
        if( m_model != null && m_model.m_pinfo != null )
        {
            return m_model.m_pinfo.GetPComboRatio( m_param.m_cardLv );
        }
        return 1.0f;
    }
    public CharaInfo.StatusScope[] GetComboDamageRatioScopeN()
    {
        // Returns null when the model info or that magic is missing, so callers must handle null.
        if( m_model != null && m_model.m_pinfo != null &&
            m_model.m_pinfo.m_normalMagic != null )
        {
            return m_model.m_pinfo.m_normalMagic.m_comboRateScope;
        }
        return null;
    }
    public CharaInfo.StatusScope[] GetComboDamageRatioScopeS()
    {
        if( m_model != null && m_model.m_pinfo != null &&
            m_model.m_pinfo.m_specialMagic != null )
        {
            return m_model.m_pinfo.m_specialMagic.m_comboRateScope;
        }
        return null;
    }
    public CharaInfo.StatusScope[] GetComboDamageRatioScopeP()
    {
        if( m_model != null && m_model.m_pinfo != null &&
            m_model.m_pinfo.m_synchroMagic != null )
        {
            return m_model.m_pinfo.m_synchroMagic.m_comboRateScope;
        }
        return null;
    }

    // チュートリアル用：ステータスを戻す
    public void SetOffenseForTutorial(int v)
    {
        m_offense = v;
    }
    public void SetDefenseForTutorial(int v)
    {
        m_defense = v;
    }
    public void SetAgiForTutorial(int v)
    {
        m_agi = v;
    }

    public SDModel SetSDModel(SDModel sdmodel, string growId, bool doReposition = true)
    {
        // A null model changes nothing and returns null. The old model is deactivated rather than
        // destroyed and returned to the caller. ResetBaseParam overwrites the offense, defense,
        // agility and HP maximum, so the trait and skill steps that follow it work on fresh base
        // values.
        if (sdmodel == null)
        {
            return null;
        }

        SDModel oldSDModel = null;
        if (m_model != null)
        {
            oldSDModel = m_model;
            oldSDModel.gameObject.SetActive(false);
        }
        m_model = sdmodel;
        m_model.gameObject.SetActive(true);


        ResetTokuseiParam();
        ApplyAppliedTokuseiPriority(growId);
        ResetBaseParam(true);
        ApplyAppliedTokusei(growId);
        ReapplyAppliedSkill(true);

        if (doReposition)
        {
            reposition();
        }
        return oldSDModel;
    }

    public string GetSDModelName()
    {
        if (m_model != null)
        {
            return m_model.m_assetName;
        }
        return string.Empty;
    }

    public bool GetFlipFlag()
    {
        if(m_model != null)
        {
            return m_model.m_flip;
        }
        return false;
    }

    public void SetParadeStatus(bool on, float keepTime = 0f)
    {
        // The keep time is stored only when the state changes, so repeating the same state does
        // not restart the timer.
        if(m_paradeStatus != on)
        {
            m_paradeStatus = on;
            m_paradeKeepTime = keepTime;
        }
    }

    public bool IsParadeStatusEnd()
    {
        // True only while the parade status is active and its timer has reached zero or below.
        if(m_paradeStatus)
        {
            return (m_paradeKeepTime <= 0f);
        }
        return false;
    }

    public IEnumerator DoMetamor(bool on, bool changeMagic)
    {
        if(m_param != null)
        {
            MetamorInfo mm = m_param.GetMetamorInfo();
            if(mm != null)
            {
                // For example, a default of 10, a delta of 2 and card level 3 give 10 + 2 × 2 =
                // 14. A result of zero or less skips the change entirely.
                float keepTime = mm.m_keepTimeDefault + mm.m_keepTimeDelta * ((int)m_param.m_cardLv - 1);
                if(keepTime > 0f)
                {
                    string modelName = m_param.assetName;
                    string cardId = m_param.m_cardId;
                    string growType = null;
                    // Turning on swaps to the metamorphosis asset, card and grow id. Turning off
                    // restores the base asset and card with a null grow id.
                    if(on)
                    {
                        modelName = m_param.assetNameForMetamor;
                        MetamorInfo meinfo = m_param.GetMetamorInfo();
                        if(meinfo != null)
                        {
                            cardId = meinfo.m_cardId;
                            growType = meinfo.m_charaGrowId;
                        }
                    }

                    // Waits for the model swap to finish before the parade status and timer are
                    // set.
                    yield return StartCoroutine(BattleCtrl2.s_inst.ChangeSDModelCor(this, modelName, cardId, changeMagic, growType,true,(on ? 1 : 2)));

                    SetParadeStatus(on, keepTime);
                }
            }
        }
        yield break;
    }

    public string GetCurrentCardId()
    {
        if (m_param == null)
        {
            return string.Empty;
        }

        string retStr = m_param.m_cardId;
        // While the parade status is active, the metamorphosis card id is reported instead of the
        // base one.
        if(m_paradeStatus)
        {
            MetamorInfo meinfo = m_param.GetMetamorInfo();
            if(meinfo != null)
            {
                retStr = meinfo.m_cardId;
            }
        }
        return retStr;
    }

    public PersonalityInfo.Rarity GetMainCardRarity()
    {
        if (m_param != null)
        {
            PersonalityInfo p = m_param.GetPersonality(string.Empty);
            if (p != null)
            {
                return p.m_rarity;
            }
        }
        // Falls back to rarity N when no param or personality is found.
        return PersonalityInfo.Rarity.N;
    }

    /// <summary>
    /// Returns true only when an anti-status cancels the skill. It returns false for a null param,
    /// for a skill on a character that is dead after applying it, and for a normal application. A
    /// nonzero effect result shows the skill mark, with its sign passed as the flag.
    /// </summary>
    public bool ApplySkill(SkillInfo.AddParam param, int wave_keep, int skillLv)
    {
        if (param == null)
        {
            return false;
        }

        if (CheckTypeAntiStatus(m_antiStatus, param.m_type, param.m_value, param.m_percent))
        {
            // スキルを無効化
            return true;
        }

        if (CheckTypeAntiStatus(m_tokuseiAntiStatus, param.m_type, param.m_value, param.m_percent))
        {
            // スキルを無効化
            return true;
        }

        int effectResult =_ApplySkillParam(param, skillLv, wave_keep);
        if(effectResult != 0)
        {
            DispSkillEfMark(effectResult > 0);
        }
        // A character killed by this skill gets no stored entry.
        if(IsDead())
        {
            return false;
        }

        // Stat-changing skills are recorded so ReapplyAppliedSkill can rebuild them after a model
        // swap resets base stats.
        if (param.m_type == ParamType.Type.Offense ||
            param.m_type == ParamType.Type.Defense ||
            param.m_type == ParamType.Type.Agi ||
            param.m_type == ParamType.Type.ElementUp ||
            param.m_type == ParamType.Type.ElementDown)
        {
            AppliedSkill appliedSkill = new AppliedSkill();
            appliedSkill.m_param = param;
            appliedSkill.m_skillLv = skillLv;
            appliedSkill.m_keep = wave_keep;
            m_appliedSkills.Add(appliedSkill);
        }

        // Only in Multi decks are these special effect types also recorded, in their own list.
        if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi)
        {
            if( param.m_type == ParamType.Type.SpecialMagicForbidden ||
                param.m_type == ParamType.Type.Reflect ||
                param.m_type == ParamType.Type.Regene ||
                param.m_type == ParamType.Type.Poison ||
                param.m_type == ParamType.Type.AbsorbHp ||
                param.m_type == ParamType.Type.AbsorbSp ||
                param.m_type == ParamType.Type.Counter ||
                param.m_type == ParamType.Type.Reraise )
            {
                AppliedSkill appliedSkill = new AppliedSkill();
                appliedSkill.m_param = param;
                appliedSkill.m_skillLv = skillLv;
                appliedSkill.m_keep = wave_keep;
                m_appliedSkillsForSpecial.Add(appliedSkill);
            }
        }

        return false;
    }
}
