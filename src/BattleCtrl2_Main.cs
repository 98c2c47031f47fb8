/*
 * Each wave begins with setup, which resets the queue and flags, and ends with term, which stops
 * any running action and clears the queue. Between the two, Proc runs once per frame. Touches
 * gathered by SetTouchResult and the AI's choices are turned into ActionData entries in a FIFO
 * queue. m_acting makes sure only one ActionCor runs at a time. The SP points, the per-side
 * targets and the last special per side all live across waves. Targets are dropped by setup when
 * their keepWave runs out, and SP is zeroed only by a Retry or Lose term.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// The battle's main loop, on BattleCtrl2's function object. Proc runs every frame of a wave:
/// it ticks statuses and active time, takes the player's touches (or the auto routine), lets
/// ready enemies act, runs the queued actions one at a time, and ends the wave when a side is
/// down or the timer runs out. The SP gauge of each side is kept here in points (one unit = SP_ONE).
/// </summary>
public class BattleCtrl2_Main : MonoBehaviour
{
	/// <summary>
	/// With five units the gauge holds 0..5000 points. For example, 2500 points reads as 2 whole
	/// units or 2.5 as a float.
	/// </summary>
	public const int SP_ONE = 1000;			// ゲージ1本のポイント
	public const int SP_COUNT_MAX = 5;		// ゲージ本数
	/// <summary>
	/// Proc counts this down once the battle-end check passes, and it finishes only after that and
	/// once no action is running.
	/// </summary>
	const float END_WAIT_SEC = 1.5f;		// 全滅から決着までの待ち

	public enum TargetReason
	{
		None,
		Touch,
		Skill,
	}

	// 行動キューの1件
	public class ActionData
	{
		public CharCtrl2 m_exe;
		public MagicData m_magic;
		public CharCtrl2 m_target;
		/// <summary>
		/// Chain members get i+1 in touch order. Any nonzero value makes ActionCor apply the
		/// executor's combo damage ratio.
		/// </summary>
		public int m_comboCount;			// 連携の何番目か (0: 単発)
		/// <summary>
		/// True when two or more characters were touched together; it is passed on to each target's
		/// reaction.
		/// </summary>
		public bool m_chain;
		public CharCtrl2.ActionType m_type;
	}

	// チュートリアル用：最後の行動
	public class LastActionDataForTutorial
	{
		public bool m_initialized = false;
		public List<CharCtrl2> m_exe = new List<CharCtrl2>();
		public CharCtrl2.ActionType m_type = CharCtrl2.ActionType.None;
	}

	// 最後に使った必殺技
	public class SpHistory
	{
		public string m_magicId;
		/// <summary>
		/// Set from the magic's MagicInfo; when true, a later Trance action does not copy this
		/// special.
		/// </summary>
		public bool m_noTrance;
		public CharCtrl2.StatusScopeCheckParam m_checkParam;
		public MagicData m_magic;
	}

	// SPゲージ継続増減
	class SpStatus
	{
		public float m_add;
		public float m_keepTime;	// <0: 無期限
		public float m_interval;
		/// <summary>
		/// Counts down to the next tick and starts at one full interval.
		/// </summary>
		public float m_count;
		/// <summary>
		/// The number of non-forced resets this status survives.
		/// </summary>
		public int m_keepWave;
	}

	/// <summary>
	/// The highest agi among all characters at setup, or 0 when there are none.
	/// </summary>
	public int fastestAgi;
	/// <summary>
	/// Seconds left in timer mode. Proc counts it down and AddTimer changes it; it never goes below
	/// 0.
	/// </summary>
	public float m_timelimit;
	public LastActionDataForTutorial m_lastActionForTutorial;
	public CharCtrl2.ActionType m_waitTouchAnyoneForTutorial = CharCtrl2.ActionType.None;

	/// <summary>
	/// Raised for every action and every vital-status tick. Its value ties the results computed for
	/// one action to the reactions that show them.
	/// </summary>
	int m_actionNo = 0;
	/// <summary>
	/// Each queued executor keeps its node in actionDataNode, and term clears those links before
	/// clearing the list.
	/// </summary>
	LinkedList<ActionData> m_actions = new LinkedList<ActionData>();
	/// <summary>
	/// True while ActionCor runs; Proc starts the next queued action only when this is false.
	/// </summary>
	bool m_acting = false;
	/// <summary>
	/// Kept until the next unpaused Proc, which applies them in order as player-side actions.
	/// </summary>
	List<BtlTouchCtrl.TouchInfo> m_touches = new List<BtlTouchCtrl.TouchInfo>();
	/// <summary>
	/// True before setup and after Finish or term; while true, Proc does nothing.
	/// </summary>
	bool m_up = true;
	/// <summary>
	/// Negative means the end countdown has not started.
	/// </summary>
	float m_endWait = -1f;
	bool m_pauseRequest = false;
	/// <summary>
	/// While true, Proc only watches the pause dialog until it closes.
	/// </summary>
	bool m_pauseWatch = false;

	int[] m_sp = new int[2];				// 0: player, 1: enemy
	SpStatus[] m_spStatus = new SpStatus[2];
	SpHistory[] m_spHistory = new SpHistory[2];
	CharCtrl2[] m_target = new CharCtrl2[2];		// 各陣営が狙う相手 (0: プレイヤーが狙う敵, 1: 敵が狙うプレイヤー)
	/// <summary>
	/// Waves the target still carries over. At each setup it drops by one, or the target is cleared
	/// at 0. keepWave 2 keeps it through two later waves.
	/// </summary>
	int[] m_targetWave = new int[2];

	BattlePVP m_pvp;
	BattleTutorialCtrl m_tutorial;

	/// <summary>
	/// Index into the two-element per-side arrays: 0 for the player, 1 for the enemy.
	/// </summary>
	static int Side(bool playerSide) { return playerSide ? 0 : 1; }

	//------------------------------------------------------------------
	// setup / term
	//------------------------------------------------------------------
	public void setup(int stageIndex, bool retry)
	{
		m_actions.Clear();
		m_touches.Clear();
		m_acting = false;
		m_up = false;
		m_endWait = -1f;

		fastestAgi = 0;
		// Clears each character's queue link and next-action state left over from the last wave.
		foreach(CharCtrl2 cc in AllCharas()) {
			if(cc.agi > fastestAgi) {
				fastestAgi = cc.agi;
			}
			cc.actionDataNode = null;
			cc.SetNextAction(false);
		}
		for(int i = 0; i < 2; i++) {
			// A dead target is dropped whatever its remaining wave count.
			if(m_targetWave[i] <= 0 || m_target[i] == null || m_target[i].IsDead()) {
				m_target[i] = null;
				m_targetWave[i] = 0;
			} else {
				m_targetWave[i]--;
			}
		}
		// The BattlePVP found or added on the first wave is reused for the waves after it.
		if(m_pvp == null) {
			m_pvp = FindObjectOfType<BattlePVP>();
			if(m_pvp == null) {
				m_pvp = gameObject.AddComponent<BattlePVP>();
			}
		}
		m_pvp.WaveInit();

		for(int i = 0; i < 2; i++) {
			// The gauges are redrawn with the points carried over, since setup does not reset
			// m_sp.
			BattleUI2.s_inst.ResetSpGauge(i == 0, m_sp[i], GetSpGaugeMax(), BattleUI2.s_inst.GetNewSpIndex());
		}
		if(BattleInfo2.s_inst.IsTimerMode()) {
			BattleUI2.s_inst.SetTimer(m_timelimit);
		}
		BattleCtrl2.s_inst.m_touchCtrl.On(!BattleInfo2.s_inst.autoPlayMode);
	}

	public void term(BattleCtrl2.TermStageType type)
	{
		// This stops a running ActionCor mid-way, which is why m_acting is reset by hand below.
		StopAllCoroutines();
		foreach(ActionData a in m_actions) {
			if(a.m_exe != null) {
				a.m_exe.actionDataNode = null;
			}
		}
		m_actions.Clear();
		m_touches.Clear();
		m_acting = false;
		m_up = true;
		if(m_pvp != null) {
			m_pvp.WaveTerm();
		}
		// 負け・やり直しではゲージを戻す
		if(type == BattleCtrl2.TermStageType.Retry || type == BattleCtrl2.TermStageType.Lose) {
			m_sp[0] = m_sp[1] = 0;
		}
	}

	public bool IsUp()
	{
		return m_up;
	}

	public int GetActionNo()
	{
		return m_actionNo;
	}

	IEnumerable<CharCtrl2> AllCharas()
	{
		// Player-side characters are yielded first, then enemies; a null array or an empty slot is
		// skipped.
		foreach(bool side in new bool[] { true, false }) {
			CharCtrl2[] ccs = BattleCtrl2.GetPlayers(side);
			if(ccs == null) {
				continue;
			}
			foreach(CharCtrl2 cc in ccs) {
				if(cc != null) {
					yield return cc;
				}
			}
		}
	}

	//------------------------------------------------------------------
	// main loop
	//------------------------------------------------------------------
	public void Proc()
	{
		if(m_up) {
			return;
		}
		if(m_pauseWatch) {
			UpdatePauseDialog();
			return;
		}
		// A request made while already paused is dropped. Otherwise the pause opens, and the
		// dialog is watched from the next frame.
		if(m_pauseRequest) {
			m_pauseRequest = false;
			if(!BattleCtrl2.IsPause()) {
				BattleCtrl2.s_inst.PauseButtonInpl(false);
				m_pauseWatch = true;
				return;
			}
		}

		// The touch control is updated before the pause check, so it still runs while the game is
		// paused.
		BattleCtrl2.s_inst.m_touchCtrl.UpdateImpl();
		if(BattleCtrl2.IsPause()) {
			return;
		}

		// 決着
		if(m_endWait >= 0f) {
			m_endWait -= Time.deltaTime;
			if(m_endWait < 0f && !m_acting) {
				Finish(BattleCtrl2.s_inst.IsAllEnemiesDeadWithoutReraise() ? BattleCtrl2.Result.Win : BattleCtrl2.Result.Lose);
			}
			return;
		}

		if(BattleInfo2.s_inst.IsTimerMode()) {
			m_timelimit -= Time.deltaTime;
			// Reaching 0 ends the battle as Timeup on that frame, and the display shows exactly 0.
			if(m_timelimit <= 0f) {
				m_timelimit = 0f;
				BattleUI2.s_inst.SetTimer(0f);
				Finish(BattleCtrl2.Result.Timeup);
				return;
			}
			BattleUI2.s_inst.SetTimer(m_timelimit);
		}

		// Every living or dead character in both sides ticks its statuses and active time each
		// frame.
		foreach(CharCtrl2 cc in AllCharas()) {
			cc.UpdateStatus();
			cc.UpdateAT();
			UpdateVitalStatus(cc);
		}
		UpdateSpStatus(true);
		UpdateSpStatus(false);

		// 行動の受付
		for(int i = 0; i < m_touches.Count; i++) {
			ApplyTouch(m_touches[i], true, null);
		}
		m_touches.Clear();
		// In auto mode the player side is driven by the BattlePVP routine. In PVP the enemy side
		// is driven the same way; otherwise EnemyRoutine drives it.
		if(BattleInfo2.s_inst.autoPlayMode) {
			AutoRoutine(true);
		}
		if(BattleInfo2.s_inst.isPVP) {
			AutoRoutine(false);
		} else {
			EnemyRoutine();
		}

		// At most one action starts per frame, and only when none is running.
		if(!m_acting && m_actions.Count > 0) {
			ActionData a = m_actions.First.Value;
			m_actions.RemoveFirst();
			StartCoroutine(ActionCor(a));
		}

		// The end check runs only once the queue is empty and no action is running.
		if(!m_acting && m_actions.Count == 0 && BattleCtrl2.s_inst.IsBattleEnd()) {
			m_endWait = END_WAIT_SEC;
		}
	}

	void Finish(BattleCtrl2.Result result)
	{
		m_up = true;
		BattleCtrl2.s_inst.BattleEnd(result);
	}

	void UpdateVitalStatus(CharCtrl2 cc)
	{
		if(cc.IsDead() || !cc.CheckVitalStatusAction()) {
			return;
		}
		// Each vital-status tick gets its own action number; it is set, computed, shown and then
		// reset in this order.
		int no = ++m_actionNo;
		cc.SetVitalStatusActionNo(no);
		cc.CalcVitalStatus(no);
		cc.ReqVitalStatusReaction(no);
		cc.ResetVitalStatusActionNo();
		cc.ResetVitalStatusInterval();
		if(cc.IsDead()) {
			KillOrReraise(cc, string.Empty);
		}
	}

	//------------------------------------------------------------------
	// 行動の決定
	//------------------------------------------------------------------
	public void SetTouchResult(BtlTouchCtrl.TouchInfo info)
	{
		// An info without a list is dropped here, so ApplyTouch can read info.lst without a check.
		if(info != null && info.lst != null) {
			m_touches.Add(info);
		}
	}

	// タッチ(またはAI)の結果を行動キューへ
	void ApplyTouch(BtlTouchCtrl.TouchInfo info, bool playerSide, string aiTarget)
	{
		BattleCtrl2 bc = BattleCtrl2.s_inst;
		// A position id from the AI overrides the side's stored target for this action only.
		CharCtrl2 target = string.IsNullOrEmpty(aiTarget) ? null : bc.GetCharacterByPosId(aiTarget);
		// A Target touch only changes the player's target enemy (kept for 0 more waves) and queues
		// nothing.
		if(info.type == BtlTouchCtrl.ActType.Target) {
			CharCtrl2 cc = bc.GetCharacterByPosId(info.lst[0]);
			if(cc != null && !cc.IsDead()) {
				SetTargetEnemy(cc, true, TargetReason.Touch, 0, true, true);
			}
			return;
		}
		List<CharCtrl2> exes = new List<CharCtrl2>();
		foreach(string pos in info.lst) {
			CharCtrl2 cc = bc.GetCharacterByPosId(pos);
			// Characters on the other side or unable to act are left out of the list.
			if(cc != null && cc.m_playerSide == playerSide && cc.IsActionEnable()) {
				exes.Add(cc);
			}
		}
		if(exes.Count == 0) {
			return;
		}
		bool chain = exes.Count >= 2;
		CharCtrl2.ActionType type = chain ? CharCtrl2.ActionType.ChainNormal : CharCtrl2.ActionType.SingleNormal;
		if(info.type == BtlTouchCtrl.ActType.Special || info.type == BtlTouchCtrl.ActType.ComboSpecialFinish) {
			// The last listed executor uses the special and the rest act normally. For example,
			// need 2 with 2500 points gives a count of 2, so 2000 points are taken and 500 remain.
			// When the count is short, nothing is queued for any executor.
			CharCtrl2 sp = exes[exes.Count - 1];
			int need = (info.type == BtlTouchCtrl.ActType.ComboSpecialFinish && chain) ? sp.GetSpecialMagicGaugeUseCountForCombo() : sp.GetSpecialMagicGaugeUseCount();
			if(!sp.IsSpecialMagicUsable() || GetSpGaugeCount(playerSide) < need) {
				return;
			}
			AddSpPoint(playerSide, -need * SP_ONE, false);
			type = CharCtrl2.ActionType.Special;
		}
		if(target == null) {
			// This may be null; ActionCor then lets SelectTarget choose.
			target = m_target[Side(playerSide)];
		}
		for(int i = 0; i < exes.Count; i++) {
			CharCtrl2 cc = exes[i];
			bool special = type == CharCtrl2.ActionType.Special && i == exes.Count - 1;
			Enqueue(cc, special ? cc.GetSpecialMagic() : cc.GetNormalMagic(), target, chain ? i + 1 : 0, chain, type);
			if(playerSide) {
				cc.m_cntTouch++;
				if(chain) { cc.m_cntLinkTouch++; } else { cc.m_cntSoloTouch++; }
			}
		}
		if(playerSide) {
			TutorialActionDone(exes, type);
		}
	}

	void Enqueue(CharCtrl2 exe, MagicData magic, CharCtrl2 target, int combo, bool chain, CharCtrl2.ActionType type)
	{
		// A character without that magic is not queued.
		if(magic == null) {
			return;
		}
		ActionData a = new ActionData();
		a.m_exe = exe;
		a.m_magic = magic;
		a.m_target = target;
		a.m_comboCount = combo;
		a.m_chain = chain;
		a.m_type = type;
		exe.actionDataNode = m_actions.AddLast(a);
	}

	void AutoRoutine(bool playerSide)
	{
		// A new decision is asked for only when none of that side's actions waits in the queue. A
		// running action is already out of the queue, so it does not count.
		foreach(ActionData a in m_actions) {
			if(a.m_exe.m_playerSide == playerSide) {
				return;
			}
		}
		BattlePVP.RoutineResult res = m_pvp.MainRoutine(this, playerSide);
		if(res != null && res.m_touch != null && res.m_touch.lst != null) {
			ApplyTouch(res.m_touch, playerSide, res.m_aiTarget);
		}
	}

	void EnemyRoutine()
	{
		CharCtrl2[] enemies = BattleCtrl2.GetPlayers(false);
		if(enemies == null) {
			return;
		}
		foreach(CharCtrl2 cc in enemies) {
			if(cc == null || !cc.IsActionEnable()) {
				continue;
			}
			// useSpNext is consumed on each call, even when the special cannot be used.
			bool special = cc.useSpNext && cc.IsSpecialMagicUsable();
			cc.useSpNext = false;
			CharCtrl2.ActionType type = special ? CharCtrl2.ActionType.Special : CharCtrl2.ActionType.SingleNormal;
			Enqueue(cc, special ? cc.GetSpecialMagic() : cc.GetNormalMagic(), m_target[1], 0, false, type);
		}
	}

	void TutorialActionDone(List<CharCtrl2> exes, CharCtrl2.ActionType type)
	{
		foreach(CharCtrl2 cc in exes) {
			if(cc.tutorialActionWait != CharCtrl2.ActionType.None && (cc.tutorialActionWait == type || cc.tutorialActionWait == CharCtrl2.ActionType.All)) {
				cc.tutorialActionWait = CharCtrl2.ActionType.None;
				if(cc.tutorialActionEndCB != null) {
					cc.tutorialActionEndCB();
					cc.tutorialActionEndCB = null;
				}
			}
		}
		if(m_waitTouchAnyoneForTutorial == type || m_waitTouchAnyoneForTutorial == CharCtrl2.ActionType.All) {
			m_waitTouchAnyoneForTutorial = CharCtrl2.ActionType.None;
		}
		if(m_lastActionForTutorial != null) {
			// The list is copied, so later changes to exes do not reach the stored record.
			m_lastActionForTutorial.m_exe = new List<CharCtrl2>(exes);
			m_lastActionForTutorial.m_type = type;
			m_lastActionForTutorial.m_initialized = true;
		}
	}

	//------------------------------------------------------------------
	// 行動の実行
	//------------------------------------------------------------------
	IEnumerator ActionCor(ActionData a)
	{
		m_acting = true;
		CharCtrl2 exe = a.m_exe;
		MagicData magic = a.m_magic;
		// A dead or missing executor has its action removed without acting.
		if(exe == null || exe.IsDead()) {
			if(exe != null) { exe.RemoveAction(-1); }
			m_acting = false;
			yield break;
		}
		exe.StandbyAction();

		// トランス：直前の必殺技を再現
		float tranceRatio = 1f;
		MagicInfo mi = exe.GetMagicInfo(magic.m_id);
		// Trance replays the side's last special with its damage scaled by the trance magic's
		// m_percent, so 50 gives 0.5. With no history, or a special marked noTrance, the trance
		// magic itself runs at ratio 1.
		if(magic.m_status == CharaInfo.Status.Trance) {
			SpHistory h = m_spHistory[Side(exe.m_playerSide)];
			if(h != null && h.m_magic != null && !h.m_noTrance) {
				tranceRatio = magic.m_percent / 100f;
				magic = h.m_magic;
			}
		}
		else if(magic.IsSpecial || magic.IsSynchro) {
			SpHistory h = new SpHistory();
			h.m_magicId = magic.m_id;
			h.m_noTrance = (mi != null) && mi.m_noTrance;
			h.m_checkParam = exe.GetStatusScopeCheckParam();
			h.m_magic = magic;
			m_spHistory[Side(exe.m_playerSide)] = h;
		}

		CharCtrl2 target = a.m_target;
		// A target that is dead, or now on the executor's own side, is dropped before selection.
		if(target != null && (target.IsDead() || target.m_playerSide == exe.m_playerSide)) {
			target = null;
		}
		// The given target is tried first. If one was given and fails, a free choice is tried
		// next. If selection still fails, the action is removed.
		if(!exe.SelectTarget(magic, target) && !(target != null && exe.SelectTarget(magic, null))) {
			exe.RemoveAction(-1);
			m_acting = false;
			yield break;
		}

		int no = ++m_actionNo;
		bool dispel = false;
		// Only chain members get a combo ratio, with the S ratio for a special and the N ratio
		// otherwise.
		float comboRatio = (a.m_comboCount > 0) ? (magic.IsSpecial ? exe.GetComboDamageRatioS() : exe.GetComboDamageRatioN()) : 1f;
		exe.CalcActionResult(no, exe, magic, a.m_comboCount, comboRatio, tranceRatio, null, 0, ref dispel);
		if(magic.IsSpecial || magic.IsSynchro) {
			exe.m_cntSpecial++;
		}
		exe.DoAction(magic, a.m_comboCount, true);

		// 最初のヒットフレームまで待つ
		int hitFrame = (magic.m_damageFrame != null && magic.m_damageFrame.Length > 0) ? magic.m_damageFrame[0] : 10;
		yield return new WaitForSeconds(hitFrame / 30f);

		// The targets are copied, so changes to exe.m_targets during the reactions do not change
		// this loop.
		List<CharCtrl2> targets = new List<CharCtrl2>(exe.m_targets);
		foreach(CharCtrl2 t in targets) {
			t.reaction(exe, magic, no, true, true, a.m_chain, StatusChanged);
			int drain = exe.CheckDrainRecovery(t, no);
			if(drain >= 0) {
				exe.DrainRecovery(drain, 0f);
			}
		}

		// For example, a total of 45 frames with a hit at 15 waits 30 frames, 1.0 s, plus 0.3 s.
		int rest = (magic.m_damageFrameTotal > hitFrame) ? magic.m_damageFrameTotal - hitFrame : 0;
		yield return new WaitForSeconds(rest / 30f + 0.3f);

		exe.CBAttackEnd();
		exe.RemoveAction(no);
		exe.SetNextAction(false);
		// Deaths are settled only after the action ends. Targets use the magic's death effect
		// name; the executor uses none.
		foreach(CharCtrl2 t in targets) {
			if(t.IsDead()) {
				KillOrReraise(t, magic.m_deadEffectName);
			}
		}
		if(exe.IsDead()) {
			KillOrReraise(exe, string.Empty);
		}
		m_acting = false;
	}

	void StatusChanged(bool playerSide)
	{
		BattleUI2.s_inst.StatusChangeOn(playerSide);
	}

	void KillOrReraise(CharCtrl2 cc, string anim)
	{
		// Characters already fully dead or escaped are skipped. A reraise is tried only when
		// reraiseStatus is above 0, and DieIfNotDown runs if it fails.
		if(cc.IsPerfectDead() || cc.IsEscape()) {
			return;
		}
		if(cc.reraiseStatus > 0 && cc.TryReraise()) {
			return;
		}
		cc.DieIfNotDown(anim);
	}

	//------------------------------------------------------------------
	// ターゲット
	//------------------------------------------------------------------
	// プレイヤーが狙う敵
	public void SetTargetEnemy(CharCtrl2 target, bool fixedColor, TargetReason reason, int keepWave, bool playSe, bool showSight)
	{
		m_target[0] = target;
		m_targetWave[0] = keepWave;
		if(showSight) {
			BattleUI2.s_inst.SetTargetSight(target, fixedColor);
		}
		if(playSe) {
			SEADMan.Play("bt_target", 0, SEADMan.soundType.ETC);
		}
	}

	// 敵が狙うプレイヤー
	public void SetTargetPlayer(CharCtrl2 target, bool fixedColor, TargetReason reason, int keepWave, bool playSe)
	{
		m_target[1] = target;
		m_targetWave[1] = keepWave;
		if(playSe) {
			SEADMan.Play("bt_target", 0, SEADMan.soundType.ETC);
		}
	}

	//------------------------------------------------------------------
	// SPゲージ
	//------------------------------------------------------------------
	public int GetSpGaugeOne() { return SP_ONE; }
	public int GetSpGaugeMax() { return SP_ONE * SP_COUNT_MAX; }
	public int GetSpGaugeCountMax() { return SP_COUNT_MAX; }
	public int GetSpGaugeCount(bool playerSide) { return m_sp[Side(playerSide)] / SP_ONE; }
	public float GetSpGaugeCountF(bool playerSide) { return m_sp[Side(playerSide)] / (float)SP_ONE; }
	public float GetSpGaugeCountF() { return GetSpGaugeCountF(true); }

	/// <summary>
	/// sp_rate is a fraction of one gauge unit: 0.25 adds a quarter.
	/// </summary>
	public void AddSpGauge(bool playerSide, float sp_rate, bool itemMove, Vector3 itemMoveStartPos)
	{
		// Rounded to whole points, so 0.25 gives 250 and 0.0004 gives 0.
		AddSpPoint(playerSide, Mathf.RoundToInt(sp_rate * SP_ONE), itemMove);
	}

	void AddSpPoint(bool playerSide, int add, bool effect)
	{
		int i = Side(playerSide);
		// Points are clamped to 0..5000, so gains past full and costs past empty are lost.
		m_sp[i] = Mathf.Clamp(m_sp[i] + add, 0, GetSpGaugeMax());
		BattleUI2.s_inst.SetSpGauge(playerSide, m_sp[i], BattleUI2.s_inst.GetNewSpIndex(), effect);
	}

	public void SetSpGaugeForTutorial(float count)
	{
		// Sets the gauge to exactly count units. With count 3 and 1200 points held, 1800 is added.
		AddSpPoint(true, Mathf.RoundToInt(count * SP_ONE) - m_sp[0], false);
	}

	// add: 1回の増減(%単位、100でゲージ1本)、keepTime<0で無期限
	public void SetSpGaugeStatus(bool playerSide, float add, float keepTime, float interval, int keepWave)
	{
		// Any status already on that side is replaced. An interval of 0 or less falls back to
		// BattleCtrlParam2's status interval, and the first tick comes one full interval later.
		SpStatus s = new SpStatus();
		s.m_add = add;
		s.m_keepTime = keepTime;
		s.m_interval = (interval > 0f) ? interval : BattleCtrlParam2.GetStatusInterval();
		s.m_count = s.m_interval;
		s.m_keepWave = keepWave;
		m_spStatus[Side(playerSide)] = s;
		BattleUI2.s_inst.SetSpRegene(playerSide, add > 0f ? 1 : (add < 0f ? -1 : 0));
	}

	public void ResetSpGaugeStatus(bool playerSide, bool force)
	{
		int i = Side(playerSide);
		SpStatus s = m_spStatus[i];
		// A non-forced reset spends one keepWave instead of removing the status, so keepWave 1
		// survives one reset.
		if(s != null && !force && s.m_keepWave > 0) {
			s.m_keepWave--;
			return;
		}
		m_spStatus[i] = null;
		BattleUI2.s_inst.SetSpRegene(playerSide, 0);
	}

	void UpdateSpStatus(bool playerSide)
	{
		SpStatus s = m_spStatus[Side(playerSide)];
		if(s == null) {
			return;
		}
		s.m_count -= Time.deltaTime;
		if(s.m_count <= 0f) {
			// Adding the interval keeps the overshoot; at most one tick lands per frame. add 10
			// with interval 2 gives +100 points every 2 s.
			s.m_count += s.m_interval;
			AddSpGauge(playerSide, s.m_add / 100f, false, Vector3.zero);
		}
		if(s.m_keepTime >= 0f) {
			s.m_keepTime -= Time.deltaTime;
			// When keepTime runs out, the status is removed even if waves remain, because the
			// reset is forced.
			if(s.m_keepTime <= 0f) {
				ResetSpGaugeStatus(playerSide, true);
			}
		}
	}

	public SpHistory GetSpHistory(bool playerSide)
	{
		return m_spHistory[Side(playerSide)];
	}

	public bool CheckSpHistoryMagicDataIsMatch(MagicData magic)
	{
		foreach(SpHistory h in m_spHistory) {
			// Compared by reference across both sides' histories.
			if(h != null && h.m_magic == magic) {
				return true;
			}
		}
		return false;
	}

	//------------------------------------------------------------------
	// ポーズ
	//------------------------------------------------------------------
	public void SendPauseButtonClicked()
	{
		// Requests after the battle has ended are ignored.
		if(!m_up) {
			m_pauseRequest = true;
		}
	}

	void UpdatePauseDialog()
	{
		if(BattleUI2.s_inst.IsPauseDialogOpening()) {
			return;
		}
		m_pauseWatch = false;
		int result = BattleUI2.s_inst.GetPauseResult();
		// A positive result ends the battle as Giveup. Otherwise the pause key is released if
		// still held, and touch is switched back on unless auto mode is active.
		if(result > 0) {
			BattleCtrl2.SetPauseKey(false, "PauseButtonInpl");
			Finish(BattleCtrl2.Result.Giveup);
			return;
		}
		if(BattleCtrl2.s_inst.FindPauseKey("PauseButtonInpl")) {
			BattleCtrl2.SetPauseKey(false, "PauseButtonInpl");
		}
		BattleCtrl2.s_inst.m_touchCtrl.On(!BattleInfo2.s_inst.autoPlayMode);
	}

	//------------------------------------------------------------------
	// タイマー
	//------------------------------------------------------------------
	public void AddTimer(float add)
	{
		// Negative values lower the time left but never below 0.
		m_timelimit = Mathf.Max(0f, m_timelimit + add);
		BattleUI2.s_inst.SetTimer(m_timelimit);
	}

	//------------------------------------------------------------------
	// チュートリアル
	//------------------------------------------------------------------
	public void InitTutorial()
	{
		// The tutorial control on this object is reused, or added once.
		m_tutorial = GetComponent<BattleTutorialCtrl>();
		if(m_tutorial == null) {
			m_tutorial = gameObject.AddComponent<BattleTutorialCtrl>();
		}
	}

	public void AddTutorialAdvCmds()
	{
		if(m_tutorial != null) {
			m_tutorial.AddCmds();
		}
	}

	public void RemoveTutorialAdvCmds()
	{
		if(m_tutorial != null) {
			m_tutorial.RemoveCmds();
		}
	}

	//------------------------------------------------------------------
	// スクリプト用データ
	//------------------------------------------------------------------
	static JSONArray CharasToJson(bool playerSide)
	{
		JSONArray arr = new JSONArray();
		CharCtrl2[] ccs = BattleCtrl2.GetPlayers(playerSide);
		if(ccs != null) {
			foreach(CharCtrl2 cc in ccs) {
				// Characters without param are left out of the script data.
				if(cc != null && cc.param != null) {
					arr.Add(cc.ToJsonForScript());
				}
			}
		}
		return arr;
	}

	public JSONObject GetBattleDataForJS()
	{
		JSONObject jo = new JSONObject();
		jo.Add("wave", (double)BattleInfo2.s_inst.stageIndex);
		// SP is given in units with fractions, so 2500 points reads as 2.5.
		jo.Add("sp", (double)GetSpGaugeCountF(true));
		jo.Add("sp_enemy", (double)GetSpGaugeCountF(false));
		jo.Add("timelimit", (double)m_timelimit);
		jo.Add("actionNo", (double)m_actionNo);
		jo.Add("players", CharasToJson(true));
		jo.Add("enemies", CharasToJson(false));
		return jo;
	}

	public JSONObject GetMultiDeckCharaDataForJS()
	{
		JSONObject jo = new JSONObject();
		jo.Add("wave", (double)BattleInfo2.s_inst.stageIndex);
		jo.Add("players", CharasToJson(true));
		return jo;
	}
}
