/*
 * Manages one battle character's move deck, its per-stage resets, turn start, wave entry and exit
 * movement, and target choice. InitDeck sorts m_magics into the normal, special, synchro and
 * partner slots and caches each move's MagicInfo; the getters and gauge queries read those slots
 * and that cache. SetNextAction and DoAction drive a turn, and RemoveAction tears it down through
 * m_targets. Target choice runs from SelectTarget through _SelectTarget, SelectTargetOne and
 * GetTargetCandidates, and always ends in PickupShield. The movement methods only set move type,
 * phase and wait fields and store end callbacks in m_offsetMoveEndFunc or m_actionMoveEndFunc.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class CharCtrl2 : MonoBehaviour
{
    /// <summary>
    /// The special check comes first, so an entry flagged both special and synchro is filed as
    /// special. Normal and special keep their first entry, while synchro and partner keep their
    /// last. When m_magics is null or empty, nothing is touched and every slot keeps its earlier
    /// value.
    /// </summary>
    public void InitDeck()
    {
        if (m_magics != null
        && m_magics.Length > 0)
        {
            // The loop below assigns these only on a match, so without this reset the synchro or
            // partner move of an earlier deck would outlive a deck that has none.
            m_magicSynchro = null;
            m_magicPartner = null;

            ArrayList arrayN = new ArrayList();
            ArrayList arraySp = new ArrayList();
            foreach (MagicData item in m_magics)
            {
                if (item.IsSpecial)//必殺技
                {
                    arraySp.Add(item);
                }
				else if (item.IsSynchro)//シンクロ技
                {
                    m_magicSynchro = item;
                }
                else if (item.IsPartner)//パートナー技
                {
                    m_magicPartner = item;
                }
                else//通常技
                {
                    arrayN.Add(item);
                }

                // Every entry gets its info cached, whatever its kind, so GetMagicInfo for any
                // deck move normally needs no later lookup.
                AddMagicInfo(item.m_id);
            }

            //通常技
            m_magicN = null;
            // For example, deck [N1, SP1, N2] gives m_magicN = N1 and m_magicSp = SP1; N2 fills no
            // slot but GetMagic still finds it by id.
            if (arrayN.Count > 0)
            {
                m_magicN = (MagicData)arrayN[0];
            }

            //必殺技
            m_magicSp = null;
            if (arraySp.Count > 0)
            {
                m_magicSp = (MagicData)arraySp[0];
            }
        }
    }
    /// <summary>
    /// Afterwards GetMagic returns null for every id, and SetNextAction returns false because
    /// m_magicN is null.
    /// </summary>
    public void TermDeck()
    {
        m_magicN = null;
        m_magicSp = null;

        m_magics = null;
    }
    /// <summary>
    /// A linear search by id, so with duplicate ids the first match wins. Returns null when the
    /// deck is unset or nothing matches.
    /// </summary>
    public MagicData GetMagic(string magicId)
    {
        if (m_magics == null)
            return null;
        foreach (MagicData magic in m_magics)
        {
            if (magic.m_id == magicId)
            {
                return magic;
            }
        }

        return null;
    }
    public MagicData GetNormalMagic()
    {
        return m_magicN;
    }
    public MagicData GetSpecialMagic()
    {
        return m_magicSp;
    }
    public MagicData GetSynchroMagic()
    {
        return m_magicSynchro;
    }
    public CASequence GetSpecialMagicSeq()
    {
        if (m_magicSp == null)
            return null;
        return m_magicSp.seq;
    }
    public CASequence GetSynchroMagicSeq()
    {
        if (m_magicSynchro == null)
            return null;
        return m_magicSynchro.seq;
    }
    public CASequence GetPartnerMagicSeq()
    {
        if (m_magicPartner == null)
            return null;
        return m_magicPartner.seq;
    }
    /// <summary>
    /// The forbid flag takes priority, so the special move counts as unusable even when one is
    /// equipped.
    /// </summary>
    public bool IsSpecialMagicUsable()
    {
        if (m_specialMagicForbidden)
        {
            return false;
        }
        return GetSpecialMagic() != null;
    }
    //必殺技のゲージ必要数
    public int GetSpecialMagicGaugeUseCount()
    {
        // The cost comes from the cached MagicInfo of the equipped special move. It is 0 both when
        // no special move exists and when its info was not found, so callers cannot tell those
        // cases apart.
        MagicData magic = GetSpecialMagic();
        if (magic != null)
        {
            MagicInfo magicInfo = GetMagicInfo(magic.m_id);
            if (magicInfo != null)
                return magicInfo.m_useSpGauge;
        }

        return 0;
    }
    //コンボの必殺技のゲージ必要増加数
    public int GetSpecialMagicGaugeUseCountForCombo()
    {
        // The count is read from the personality info, not from the move; the special move only
        // decides whether any count applies at all.
        MagicData magic = GetSpecialMagic();
        if (magic != null
        && m_model != null
        && m_model.m_pinfo != null)
        {
            return m_model.m_pinfo.m_comboSpGaugeCount;
        }

        return 0;
    }

    //デバッグ用
    public void SetSpecialMagicForTest(MagicData magic)
    {
        m_magicSp = magic;
    }

    /// <summary>
    /// The call to AddMagicInfo fills the cache lazily, so the first request for an id can trigger
    /// MagicInfo.Find. Failed lookups are not stored, so an unknown id repeats the search on every
    /// call and returns null each time.
    /// </summary>
    public MagicInfo GetMagicInfo(string mst_magic_id)
    {
        MagicInfo magicInfo = null;
        if (m_magicInfoDic != null)
        {
            AddMagicInfo(mst_magic_id);
            if (m_magicInfoDic.TryGetValue(mst_magic_id, out magicInfo))
            {
                return magicInfo;
            }
        }

        return null;
    }
    /// <summary>
    /// Each id is added at most once, which prevents Dictionary.Add from throwing on a duplicate
    /// key. A null result from Find leaves the dictionary unchanged.
    /// </summary>
    public void AddMagicInfo(string mst_magic_id)
    {
        if (m_magicInfoDic != null
        && !m_magicInfoDic.ContainsKey(mst_magic_id))
        {
            MagicInfo info = MagicInfo.Find(mst_magic_id);
            if (info != null)
            {
                m_magicInfoDic.Add(mst_magic_id, info);
            }
        }
    }

    /// <summary>
    /// The condition reduces to "player side, or revival". So player characters always get full HP
    /// and cleared death and escape flags, and enemies get them only on Revival. The animation,
    /// active-time and status resets below run for both sides.
    /// </summary>
    public void RestartStage(StartType type)
    {
        if (m_playerSide || (!m_playerSide && type == StartType.Revival))
        {
            m_hp = m_hpmax;
            m_ui.ResetHP(m_hp, m_hpmax);

            //行動決定前//////////////////////////////////////////////////
            m_deadActionNo = -1;
            m_die = false;
            m_dieForAdv = false;
            m_down = false;
            m_overkilled = false;
            m_vanished = false;
            m_escaped = false;
            m_escapeSign = false;
            m_noDrop = false;
        }

        m_model.m_meca.animator.SetBool("dead_fl", false);
        m_model.m_meca.animator.SetTrigger("standby");
        b_attack = false;

        m_doAction = false;
        // The initial active time is computed from this character after the flags above are set,
        // so the calculation sees the reset state.
        m_activeTimeInitialized = true;
        m_activeTime = BattleCtrlParam2.CalcInitialActiveTime(this);

        m_deadAtk = deadAtkType;
        // These resets take true here, while RelayStage passes false to the same methods.
        ResetStatus(true);
        m_diedByStatus = false;
        ResetAntiDamageStatus(true);
        ResetNoSpStatus(true);
        ResetVitalStatus(true);
        ResetReraiseStatus(true);
        SetParadeStatus(false, 0);
		ResetAntiStatus(m_antiStatus, true);

        m_tutorialActionWait = ActionType.None;
    }
    /// <summary>
    /// Keeps HP and the death flags, unlike RestartStage. The order is: drop applied skills, reset
    /// base parameters, then reapply. Reapplying before ResetBaseParam would let that reset run
    /// after the skills were applied.
    /// </summary>
    public void RelayStage()
    {
        ResetAppliedSkill(false);
        ResetAppliedSkillForSpecial(false);
        ResetBaseParam(false);
        ApplyAppliedTokusei(null);
        ReapplyAppliedSkill(true);
        ReapplyAppliedSkillForSpecial(true);

        ResetStatus(false);
        m_diedByStatus = false;
        ResetAntiDamageStatus(false);
        ResetNoSpStatus(false);
        ResetVitalStatus(false);
        ResetReraiseStatus(false);
        SetParadeStatus(false, 0);
		ResetAntiStatus(m_antiStatus, false);
	}
    /// <summary>
    /// RemoveAction(-1) clears m_targets and passes -1 to each target's RemoveRecvActionResult.
    /// </summary>
    public void TermStage()
    {
        RemoveAction(-1);

        if (m_recvActionResults != null)
        {
            m_recvActionResults.Clear();
        }

        ResetBaseParam(false);
    }

    /// <summary>
    /// Returns false without changing anything when the character is dead or has no normal move;
    /// otherwise returns true. Player characters and PVP opponents act with zero delay. Only
    /// enemies in player-versus-enemy battles get a delay and may be marked to use their special
    /// move next.
    /// </summary>
    public bool SetNextAction(bool enemySpUseForce = false)
    {
        if (IsDead())
        {
            return false;
        }

        if (m_magicN == null)
        {
            return false;
        }

        if (m_playerSide)
        {
            m_actionDelay = 0;
        }
        else if (BattleInfo2.s_inst.isPVP)
        {
            //プレイヤー同士での対戦
            m_actionDelay = 0;
        }
        else
        {
            //敵は必殺技使用で演出する
            m_actionDelay = BattleCtrlParam2.GetEnemyActionDelay();
            if (IsSpecialMagicUsable())
            {
                bool forceBool = enemySpUseForce;
                // Random.Range with int bounds returns 0 to 99, so m_useSpRate 30 gives a 30%
                // chance, 0 never forces and 100 always forces. The roll only happens when m_param
                // is set; otherwise only the enemySpUseForce argument can force the move.
                if (m_param != null && UnityEngine.Random.Range(0, 100) < m_useSpRate) //サーバ情報・ランダムで敵の必殺技確定
                {
                    forceBool = true;
                }

                // For Immediate escape types, neither the warning effect nor m_useSpNext is set,
                // even when forced.
                if (forceBool
                && escapeType != EscapeType.Immediate)//即消滅タイプは必殺技使用表記しない
                {
                    m_ui.ShowEnemySpFx(true);
                    m_useSpNext = true;
                }

            }
        }

        b_touch = false;
        return true;
    }
	/// <summary>
	/// Cycles through the personality's element list, which must have at least two entries. For
	/// example, with 3 entries and m_elementChangeNo 2, the next index 3 wraps to 0; a negative
	/// stored index also restarts at 0. Reaching StopChanging returns before the index is saved, so
	/// every later call reads the same entry and the element stays fixed.
	/// </summary>
	public void SetNextElement()
	{
		if(m_model != null
		&& m_model.m_pinfo != null
		&& m_model.m_pinfo.m_changeElements != null
		&& m_model.m_pinfo.m_changeElements.Length >= 2)
		{
			int no = m_elementChangeNo + 1;
			if( no >= m_model.m_pinfo.m_changeElements.Length
			 || no < 0)
			{
				no = 0;
			}
			PersonalityInfo.Element elem = m_model.m_pinfo.m_changeElements[no];
			if(elem == PersonalityInfo.Element.StopChanging)
			{
				return;
			}
			m_element = elem;
            m_elementChangeNo = no;
            if(m_ui != null)
            {
                m_ui.SetElementIcon(m_element);
                m_ui.PlayElementChangeFx();
            }
		}
	}

    /// <summary>
    /// Only enemies ever set m_useSpNext, so player characters are skipped. This clears the pending
    /// special move and hides its warning effect together.
    /// </summary>
    private void ResetEnemySpWaiting()
    {
        if (!m_playerSide && m_useSpNext)
        {
            m_useSpNext = false;
            m_ui.ShowEnemySpFx(false);
        }
    }

    /// <summary>
    /// The special flag is passed through as enemySpUseForce, so it only matters for enemies in
    /// player-versus-enemy battles that have a usable special move.
    /// </summary>
    public void SetNextActionForTutorial(bool special)
    {
        SetNextAction(special);
    }

    /// <summary>
    /// Each current target drops its received results for actionNo before the list is cleared. The
    /// list object is kept and emptied, not replaced.
    /// </summary>
    public void RemoveAction(int actionNo)
    {
        if (m_targets != null)
        {
            if (m_targets.Count > 0)
            {
                foreach (CharCtrl2 target in m_targets)
                {
                    target.RemoveRecvActionResult(actionNo);
                }
            }
            m_targets.Clear();
        }

        if (m_actionDataNode != null)
        {
            m_actionDataNode = null;
        }

        m_doAction = false;
    }

    /// <summary>
    /// Zeroes the active time on the character and the UI gauge together, and marks the character
    /// as acting.
    /// </summary>
    public void StandbyAction()
    {
        m_activeTime = 0;
        m_ui.ResetTime(0, m_atmax);
        m_doAction = true;
        b_attack = false;
    }
    public void StartActionAnim()
    {
        m_model.m_meca.animator.SetTrigger("invocation");
    }
    public void EndActionAnim()
    {
        m_model.m_meca.animator.SetTrigger("invocation_return");
    }
    /// <summary>
    /// A null move returns before any animation or flag change. Attack moves put a side-specific
    /// marker on every current target. Enemies play the attack voice only for moves that are
    /// neither special nor synchro, and always hide the special warning effect.
    /// </summary>
    public void DoAction(MagicData magic, int linkCount, bool animOn)
    {
        if (magic == null)
        {
            return;
        }

        if (animOn)
        {
            StartActionAnim();
        }
        b_attack = true;
        b_touch = false;

        if (magic.m_type == MagicData.typeID.attack && m_targets != null)
        {
            foreach (CharCtrl2 target in m_targets)
            {
                BattleCtrl2.s_inst.ShowEffect(m_playerSide ? "mark_atk_01" : "mark_atk_02", target.gameObject, false);
            }
        }

        if (!magic.IsSpecial && !magic.IsSynchro)
        {
            if (!m_playerSide)
                PlayVoice("Attack", -1);
        }

        if (!m_playerSide)
        {
            m_ui.ShowEnemySpFx(false);
        }
    }
    /// <summary>
    /// Picks the player or the enemy action effect name from BattleCtrl2 by side and plays it on
    /// this character.
    /// </summary>
    void AttackEffect()
    {
        if (m_playerSide)
        {
            BattleCtrl2.s_inst.ShowEffect(BattleCtrl2.s_inst.m_playerActionEffectName, this.gameObject, false);
        }
        else
        {
            BattleCtrl2.s_inst.ShowEffect(BattleCtrl2.s_inst.m_enemyActionEffectName, this.gameObject, false);
        }
    }

    /// <summary>
    /// Characters of type NoMove or Monolith count as warping whatever the event says. Because
    /// WaveMoveIn and WaveMoveOut test warp first, such a character warps even when the event sets
    /// Fly or Levitate.
    /// </summary>
    public bool IsMoveTypeWarp()
    {
        if (BattleInfo2.s_inst.GetEventMoveInOutType(m_playerSide) == BattleInfo2.MoveInOutType.Warp)
        {
            return true;
        }
        CharaInfo.Type cType = GetCharaType();
        return (cType == CharaInfo.Type.NoMove || cType == CharaInfo.Type.Monolith);
    }
    public bool IsMoveTypeFly()
    {
        return BattleInfo2.s_inst.GetEventMoveInOutType(m_playerSide) == BattleInfo2.MoveInOutType.Fly;
    }
    public bool IsMoveTypeLevitate()
    {
        return BattleInfo2.s_inst.GetEventMoveInOutType(m_playerSide) == BattleInfo2.MoveInOutType.Levitate;
    }

    /// <summary>
    /// Warp: the character is hidden and pulled back by WAVE_MOVE_DIS; m_moveType is set later by
    /// WarpOut in the end callback. Fly and Levitate: start phase 1 with a random 0 to 0.7 wait and
    /// a display delay of 2; only Fly also pulls back along z. Otherwise: the character is shown,
    /// runs and is pulled back. Every branch installs WaveMoveInEndCB.
    /// </summary>
    public void WaveMoveIn()
    {
        if (IsMoveTypeWarp())
        {
            reposition();
            Disp(false);
            m_offsetPos.z = -WAVE_MOVE_DIS;
            if(m_captain_mark != null)
            {
                m_captain_mark.gameObject.SetActive(false);
            }
        }
        else if (IsMoveTypeFly())
        {
            m_moveType = BattleInfo2.MoveInOutType.Fly;
            m_movePhase = 1;
            m_moveSinDeg = 0f;
            m_moveWait = UnityEngine.Random.Range(0f, 0.7f);
            m_moveDispDelay = 2;
            m_offsetPos = Vector3.zero;
            reposition();
            Disp(false);
            m_offsetPos.z = -WAVE_MOVE_DIS;
        }
        else if (IsMoveTypeLevitate())
        {
            m_moveType = BattleInfo2.MoveInOutType.Levitate;
            m_movePhase = 1;
            m_moveSinDeg = 0f;
            m_moveWait = UnityEngine.Random.Range(0f, 0.7f);
            m_moveDispDelay = 2;
            m_offsetPos = Vector3.zero;
            reposition();
            Disp(false);
        }
        else
        {
            m_moveType = BattleInfo2.MoveInOutType.None;
            reposition();
            Disp(true);
            m_model.m_meca.animator.SetTrigger("run");
            m_offsetPos.z = -WAVE_MOVE_DIS;
        }
		m_offsetMoveEndFunc = WaveMoveInEndCB;

        b_attack = false;
        Battle.Log(1, "WaveMoveIn  " + this.gameObject.name + ":" + m_offsetPos.z);
    }
	/// <summary>
	/// The first yield is not a YieldInstruction, so Unity resumes the coroutine on the next frame.
	/// This puts the standby trigger one frame after the run trigger set by WaveMoveInEndCB.
	/// </summary>
	IEnumerator _WaveMoveInEndCB()
	{
		yield return (false);

        m_model.m_meca.animator.SetTrigger("standby");
		
		yield return (true);
	}
    /// <summary>
    /// Marks the entry as done. A warping character then plays its warp-out; any other character
    /// sets run and switches to standby one frame later.
    /// </summary>
    void WaveMoveInEndCB()
    {
        m_moveIn = true;
        if (IsMoveTypeWarp())
        {
            WarpOut();
        }
        else
        {
            m_model.m_meca.animator.SetTrigger("run");
            StartCoroutine(_WaveMoveInEndCB());
        }
    }

    /// <summary>
    /// Warp plays the warp-in animation. Fly and Levitate start phase -1 with a random wait;
    /// Levitate starts its sine angle at 90 degrees, Fly at 0. Only the plain-run branch installs
    /// an end callback; the other branches leave m_offsetMoveEndFunc as it was.
    /// </summary>
    public void WaveMoveOut()
    {
        if (IsMoveTypeWarp())
        {
            WarpIn();
            if (m_captain_mark != null)
            {
                m_captain_mark.gameObject.SetActive(false);
            }
        }
        else if (IsMoveTypeFly())
        {
            m_moveType = BattleInfo2.MoveInOutType.Fly;
            m_movePhase = -1;
            m_moveSinDeg = 0f;
            m_moveWait = UnityEngine.Random.Range(0f, 0.7f);
            BattleCtrl2.s_inst.ShowEffect("hatsudou_c01", this.gameObject, true);
        }
        else if (IsMoveTypeLevitate())
        {
            m_moveType = BattleInfo2.MoveInOutType.Levitate;
            m_movePhase = -1;
            m_moveSinDeg = 90f;
            m_moveWait = UnityEngine.Random.Range(0f, 0.7f);
            BattleCtrl2.s_inst.ShowEffect("hatsudou_c01", this.gameObject, true);
        }
        else
        {
            // Position and offset get opposite z values that are 10 units beyond WAVE_MOVE_DIS.
            float z = WAVE_MOVE_DIS + 10f;
            m_position.z = z;
            m_offsetPos.z = -z;
            m_model.m_meca.animator.SetTrigger("run");
			m_offsetMoveEndFunc = WaveMoveOutEndCB;
        }
        b_attack = false;
    }
    void WaveMoveOutEndCB()
    {
        m_model.m_meca.animator.SetTrigger("standby");
    }

    /// <summary>
    /// Sets up a move from the origin to one unit forward along z, restarting the sine progress at
    /// 0, and returns to standby once the move ends.
    /// </summary>
    public void MoveForward()
    {
        const float val = 1f;
        m_actionPosStart = Vector3.zero;
        m_actionPosEnd = new Vector3(0f, 0f, val);
        m_actionPos = m_actionPosStart;
        m_actionMoveSin = 0f;

        m_model.m_meca.animator.SetTrigger("walk");

        b_attack = false;
		m_actionMoveEndFunc = MoveForwardEndCB;
	}
	void MoveForwardEndCB()
	{
		m_model.m_meca.animator.SetTrigger("standby");
	}

	/// <summary>
	/// Starts from the end point of the previous move and returns to the origin. It relies on
	/// MoveForward having set m_actionPosEnd first.
	/// </summary>
	public void MoveBackward()
    {
        m_actionPosStart = BUtil.Clone(m_actionPosEnd);
        m_actionPosEnd = new Vector3();
        m_actionPos = m_actionPosStart;
        m_actionMoveSin = 0f;
        m_model.m_meca.animator.SetTrigger("standby");

        b_attack = false;
		m_actionMoveEndFunc = MoveBackwardEndCB;
	}
	void MoveBackwardEndCB()
	{
		m_model.m_meca.animator.SetTrigger("standby");
	}

	/// <summary>
	/// The warp animation state hash is chosen by side (R for players, L for enemies). For
	/// multi-deck waves the display delay grows from 2 to 12, and the current scale of m_SDCH_move
	/// is saved into m_SDCH_old; when m_SDCH_move is missing, the saved scale is (1,1,1).
	/// </summary>
	public void WarpOut(bool isMultiDeck = false)
    {
        m_moveType = BattleInfo2.MoveInOutType.Warp;
        m_movePhase = 1;
        m_moveDispDelay = 2;
        m_warpNameHash = Animator.StringToHash(m_playerSide ? "Base Layer.SDCH_warp_out_R" : "Base Layer.SDCH_warp_out_L");
        m_model.m_meca.animator.SetTrigger("warp_out");

        m_isMultiDeckWaveDelay = isMultiDeck;
        if (m_isMultiDeckWaveDelay)
        {
            if (m_SDCH_move != null)
            {
                m_moveDispDelay = 12;
                Vector3 csb = m_SDCH_move.transform.localScale;
                m_SDCH_old.x = csb.x;
                m_SDCH_old.y = csb.y;
                m_SDCH_old.z = csb.z;
            }
            else
            {
                m_SDCH_old.x = 1f;
                m_SDCH_old.y = 1f;
                m_SDCH_old.z = 1f;
            }
        }
    }
    /// <summary>
    /// Unlike WarpOut, this sets no display delay and does not touch m_isMultiDeckWaveDelay.
    /// </summary>
    public void WarpIn()
    {
        m_moveType = BattleInfo2.MoveInOutType.Warp;
        m_movePhase = -1;
        m_warpNameHash = Animator.StringToHash(m_playerSide ? "Base Layer.SDCH_warp_in_R" : "Base Layer.SDCH_warp_in_L");
        m_model.m_meca.animator.SetTrigger("warp_in");
    }

    /// <summary>
    /// The myself scope returns only this character, with no life check but still through
    /// PickupShield. Enemy, enemyAll and any scope not listed here draw from the enemies. After the
    /// pool is built, dead or escaped characters are filtered out according to targetType, and
    /// shield rules are applied last.
    /// </summary>
    public CharCtrl2[] GetTargetCandidates(MagicData.typeID type, MagicData.scopeID scope, CharCtrl2 target, ActionTargetType targetType, bool isCombo)
    {
        List<CharCtrl2> targets = new List<CharCtrl2>();
        if (scope == MagicData.scopeID.myself)
        {
            targets.Add(this);
        }
        else
        {
            CharCtrl2[] targetArr = null;

            if (scope == MagicData.scopeID.all)
            {
                //バトルに参加している全員
                List<CharCtrl2> list = new List<CharCtrl2>();
                CharCtrl2[] arr = this.GetEnemies();
                foreach (CharCtrl2 chara in arr)
                {
                    list.Add(chara);
                }
                arr = this.GetFriends();
                foreach (CharCtrl2 chara in arr)
                {
                    list.Add(chara);
                }
                targetArr = list.ToArray();
            }
            else
            {
                targetArr = this.GetEnemies();
                if (scope == MagicData.scopeID.friend || scope == MagicData.scopeID.friendAll)
                {
                    targetArr = this.GetFriends();
                }
                else if (scope == MagicData.scopeID.friendOther || scope == MagicData.scopeID.friendOtherAll)
                {
                    List<CharCtrl2> list = new List<CharCtrl2>();
                    CharCtrl2[] arr = this.GetFriends();
                    foreach (CharCtrl2 chara in arr)
                    {
                        if (chara == this)
                        {
                            continue;
                        }
                        list.Add(chara);
                    }
                    targetArr = list.ToArray();
                }
                else if (scope == MagicData.scopeID.enemyElement)
                {
                    //敵の抽選、属性に合わせる
                    if (target == null)
                    {
                        // A caller-supplied target is used as the element anchor; otherwise one
                        // enemy is drawn. The pool is then every enemy sharing that element, and
                        // it is still filtered for life state below.
                        target = this.SelectTargetOne(type, MagicData.scopeID.enemy, targetType, isCombo);
                    }

                    List<CharCtrl2> list = new List<CharCtrl2>();
                    if (target != null)
                    {
                        CharCtrl2[] arr = this.GetEnemies();
                        foreach (CharCtrl2 chara in arr)
                        {
                            if (chara.element == target.element)
                            {
                                list.Add(chara);
                            }
                        }
                    }
                    targetArr = list.ToArray();
                }
                else if (scope == MagicData.scopeID.friendElement)
                {
                    //味方の抽選、属性に合わせる
                    target = this.SelectTargetOne(type, MagicData.scopeID.friend, targetType, isCombo);

                    // Unlike enemyElement, the anchor is always drawn afresh from the friends, so
                    // a caller-supplied target is ignored for this scope.
                    List<CharCtrl2> list = new List<CharCtrl2>();
                    if (target != null)
                    {
                        CharCtrl2[] arr = this.GetFriends();
                        foreach (CharCtrl2 chara in arr)
                        {
                            if (chara.element == target.element)
                            {
                                list.Add(chara);
                            }
                        }
                    }
                    targetArr = list.ToArray();
                }
                else if (scope == MagicData.scopeID.element)
                {
                    //求められた属性にする
                    int rnd = UnityEngine.Random.Range(0, 100);
                    // Of the values 0 to 99, 50 are even, so the anchor side is an even coin flip.
                    // The pool then takes characters of the anchor's element from both sides.
                    if ((rnd & 1) == 0)
                    {
                        target = this.SelectTargetOne(type, MagicData.scopeID.friend, targetType, isCombo);
                    }
                    else
                    {
                        target = this.SelectTargetOne(type, MagicData.scopeID.enemy, targetType, isCombo);
                    }

                    List<CharCtrl2> list = new List<CharCtrl2>();
                    if (target != null)
                    {
                        CharCtrl2[] arrb = this.GetEnemies();
                        foreach (CharCtrl2 chara in arrb)
                        {
                            if (chara.element == target.element)
                            {
                                list.Add(chara);
                            }
                        }
                        arrb = this.GetFriends();
                        foreach (CharCtrl2 chara in arrb)
                        {
                            if (chara.element == target.element)
                            {
                                list.Add(chara);
                            }
                        }
                    }
                    targetArr = list.ToArray();
                }
            }

            // The first guest character found is held back and appended last; later guests stay in
            // their place. For example, [A, G1, B, G2] becomes [A, B, G2, G1].
            CharCtrl2 shieldTarget = null;
            foreach (CharCtrl2 chara in targetArr)
            {
                if (chara == null)
                {
                    continue;
                }
                // DeadOnly keeps dead, non-escaped characters. Other non-None types keep those not
                // perfectly dead. None keeps only living ones.
                if (targetType != ActionTargetType.None)
                {
                    if (targetType == ActionTargetType.DeadOnly)
                    {
                        if (!chara.IsDead() || chara.IsEscape())
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (chara.IsPerfectDead() || chara.IsEscape())
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    if (chara.IsDead() || chara.IsEscape())
                    {
                        continue;
                    }
                }

                //hp制バランスで「仕事系？」はシールド先に選択
                if (shieldTarget == null && chara.m_guest != GuestType.None)
                {
                    shieldTarget = chara;
                }
                else
                {
                    targets.Add(chara);
                }
            }

            if (shieldTarget != null)
            {
                targets.Add(shieldTarget);
            }
        }

        // Removes every candidate whose listed shields are still standing, so the result can be
        // empty even when the pool was not.
        targets = PickupShield(targets, isCombo);

        return targets.ToArray();
    }


    /// <summary>
    /// For a recover move on friend or friendOther scope, and not DeadOnly, the target is the
    /// candidate with the lowest HP fraction below 1. The strict comparison keeps the earlier one
    /// on ties, so fractions [1.0, 0.4, 0.4, 0.7] pick index 1. In every other case, or when all
    /// are at full HP, the pick is uniform at random; no candidates gives null.
    /// </summary>
    public CharCtrl2 SelectTargetOne(MagicData.typeID type, MagicData.scopeID scope, ActionTargetType targetType = ActionTargetType.None, bool isCombo = false)
    {
        CharCtrl2[] targetArr = this.GetTargetCandidates(type, scope, null, targetType, isCombo);

        CharCtrl2 oTarget = null;
        if (type == MagicData.typeID.recover)
        {
            if (scope == MagicData.scopeID.friend || scope == MagicData.scopeID.friendOther)
            {
                if (targetType != ActionTargetType.DeadOnly)
                {
                    CharCtrl2 charaObj = null;
                    for (int i = 0; i < targetArr.Length; ++i)
                    {
                        CharCtrl2 chara = targetArr[i];
                        float hpPer = chara.GetHPf();
                        if (chara.GetHPf() < 1f)
                        {
                            if (charaObj == null || (charaObj.GetHPf() > hpPer))
                            {
                                charaObj = chara;
                            }
                        }
                    }
                    oTarget = charaObj;
                }
            }
        }
        if (oTarget == null && targetArr.Length > 0)
        {
            int index = UnityEngine.Random.Range(0, targetArr.Length);
            oTarget = targetArr[index];
        }

        targetArr = null;
        return oTarget;
    }

    /// <summary>
    /// Single-target scopes add at most one character; group scopes add all candidates. A scope
    /// missing from both case lists leaves m_targets empty. m_targets must be non-null, because it
    /// is cleared first.
    /// </summary>
    void _SelectTarget(MagicData.typeID type, MagicData.scopeID scope, CharCtrl2 target, ActionTargetType targetType, bool isCombo = false)
    {
        m_targets.Clear();

        switch (scope)
        {
            case MagicData.scopeID.enemy:
            case MagicData.scopeID.friend:
            case MagicData.scopeID.friendOther:
            case MagicData.scopeID.myself:
                CharCtrl2 targetObj = this.SelectTargetOne(type, scope, targetType, isCombo);
                if (targetObj != null)
                {
                    m_targets.Add(targetObj);
                }
                break;
            case MagicData.scopeID.enemyAll:
            case MagicData.scopeID.friendAll:
            case MagicData.scopeID.friendOtherAll:
            case MagicData.scopeID.all:
            case MagicData.scopeID.enemyElement:
            case MagicData.scopeID.friendElement:
            case MagicData.scopeID.element:
                CharCtrl2[] arr = this.GetTargetCandidates(type, scope, target, targetType, isCombo);
                foreach (CharCtrl2 chara in arr)
                {
                    m_targets.Add(chara);
                }
                break;
        }
    }
    /// <summary>
    /// An explicit target is used directly only for the enemy scope, and only when it passes the
    /// same life check that candidate filtering uses. Otherwise normal selection runs, where the
    /// passed target matters only to enemyElement. Returns false when no living target remains,
    /// including an empty list.
    /// </summary>
    public bool SelectTarget(MagicData magic, CharCtrl2 target, ActionTargetType targetType = ActionTargetType.None, bool isCombo = false)
    {
        bool successFlg = false;
        if (target != null)
        {
            if (targetType != ActionTargetType.None)
            {
                if (targetType == ActionTargetType.DeadOnly)
                {
                    if (target.IsDead() && !target.IsEscape())
                    {
                        successFlg = true;
                    }
                }
                else
                {
                    if (!target.IsPerfectDead() && !target.IsEscape())
                    {
                        successFlg = true;
                    }
                }
            }
            else
            {
                if (!target.IsDead() && !target.IsEscape())
                {
                    successFlg = true;
                }
            }
        }

        if (magic.m_scope == MagicData.scopeID.enemy && successFlg)
        {
            m_targets.Clear();
            m_targets.Add(target);

            // PickupShield returns a new list, so m_targets no longer refers to any list given
            // earlier through SetTarget. A shielded target leaves it empty.
            m_targets = PickupShield(m_targets, isCombo);
        }
        else
        {
            _SelectTarget(magic.m_type, magic.m_scope, target, targetType, isCombo);
        }

        if (!IsTargetAlive())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The list is stored by reference, so a later Clear in RemoveAction or _SelectTarget also
    /// empties the caller's list.
    /// </summary>
    public void SetTarget(List<CharCtrl2> targets)
    {
        m_targets = targets;
    }
    /// <summary>
    /// True as soon as one target is not dead; an empty list gives false.
    /// </summary>
    public bool IsTargetAlive()
    {
        foreach (CharCtrl2 target in m_targets)
        {
            if (!target.IsDead())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A character with null shield ids is always kept. Otherwise it is kept only when none of its
    /// listed ids matches a same-side character that is still up: not perfectly dead in combos, not
    /// dead otherwise, and not escaped. An id with no matching character counts as down. For
    /// example, shields ["s1","s2"] with s1 dead and s2 alive removes the character. The input list
    /// is not modified.
    /// </summary>
    public static List<CharCtrl2> PickupShield(List<CharCtrl2> targets, bool isCombo = false)
    {
        List<CharCtrl2> retTargets = new List<CharCtrl2>();
        foreach (CharCtrl2 chara in targets)
        {
            string[] shieldIds = chara.param.m_shield_id;
            if (shieldIds != null)
            {
                bool notMissing = true;
                CharCtrl2[] charaArr = BattleCtrl2.GetPlayers(chara.m_playerSide);
                foreach (string id in shieldIds)
                {
                    foreach (CharCtrl2 c in charaArr)
                    {
                        if (c.param.enemyId.CompareTo(id) == 0)
                        {
                            if (isCombo)
                            {
                                if (!c.IsPerfectDead() && !c.IsEscape())
                                {
                                    notMissing = false;
                                    break;
                                }
                            }
                            else if (!c.IsDead() && !c.IsEscape())
                            {
                                notMissing = false;
                                break;
                            }
                        }
                    }
                    // One standing shield is enough to drop the character, so the search over the
                    // remaining ids stops here.
                    if (!notMissing)
                    {
                        break;
                    }
                }
                if (notMissing)
                {
                    retTargets.Add(chara);
                }
            }
            else
            {
                retTargets.Add(chara);
            }
        }
        return retTargets;
    }
}
