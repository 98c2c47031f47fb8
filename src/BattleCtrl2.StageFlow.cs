/*
 * Drives a battle stage from intro to result and handles the chained stages of a relay quest. It
 * also tracks raid boss HP and checks win conditions based on monoliths, captains and team HP.
 * Control runs through the procUpdate delegate, which points at one of several per-frame
 * procedures (IntroProc, m_battleMain.Proc, StageResultProc, RelayCheckProc, LoadProc); each one
 * switches on the shared m_procPhase. Timed phases count m_waitSec down by Time.deltaTime.
 * Coroutines and dialog callbacks move the flow on by writing m_procPhase when they finish, and
 * the per-frame procedures leave the phase at Relay_Wait while that work runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public partial class BattleCtrl2 : MonoBehaviour
{
	/// <summary>
	/// Runs once per frame while procUpdate points here. It moves through the intro phases in
	/// order, ending at ProcPhase.Battle, where it hands procUpdate to m_battleMain.Proc.
	/// </summary>
	private void IntroProc()
	{
		switch (m_procPhase) {
		case ProcPhase.Intro_StartWait:
			m_waitSec -= Time.deltaTime;
			if (m_waitSec <= 0f) {
				ReplayVideo.Resume();
				// The quest-start telop plays on a boss stage or on the first load, but never on a
				// retried stage. Otherwise the skill phase starts after a 0.1 second wait.
				if ((IsBossStage() && !m_retryStage) || (b_load1st && !m_retryStage)) {
					BattleUI2.s_inst.StartQuestStartTelop(m_bossBgmEx);
					m_procPhase = ProcPhase.Intro_QuestStart;
				} else {
					m_waitSec = 0.1f;
					ShowNormalUI(true, false);
					m_procPhase = ProcPhase.Intro_SkillStart;
				}
				// Captain marks on both sides appear as soon as the start wait ends, whichever
				// branch was taken. Characters with no mark are skipped.
				CharCtrl2[] player = m_player;
				foreach (CharCtrl2 charCtrl in player) {
					if (charCtrl.m_captain_mark != null) {
						charCtrl.m_captain_mark.gameObject.SetActive(true);
					}
				}
				CharCtrl2[] enemy = m_enemy;
				foreach (CharCtrl2 charCtrl2 in enemy) {
					if (charCtrl2.m_captain_mark != null) {
						charCtrl2.m_captain_mark.gameObject.SetActive(true);
					}
				}
			}
			break;
		case ProcPhase.Intro_QuestStart:
			// Polled each frame; the phase stays here until the telop reports it is finished.
			if (BattleUI2.s_inst.GetQuestStartTelopResult()) {
				m_waitSec = 0.1f;
				ShowNormalUI(true, false);
				BattleUI2.s_inst.UnloadQuestStartTelop();
				m_procPhase = ProcPhase.Intro_SkillStart;
			}
			break;
		case ProcPhase.Intro_SkillStart:
			m_waitSec -= Time.deltaTime;
			if (m_waitSec <= 0f) {
				// In a tutorial (when progress is non-null), the tutorial script is advanced
				// instead of calling AdvSkill. A queued next script takes priority; otherwise the
				// script steps by the progress number.
				Tutorial.Progress progress = Tutorial.GetProgress();
				if (progress != null) {
					if (TutorialADV.s_nextScript != null) {
						TutorialADV.ChangeTag(TutorialADV.s_nextScript);
					} else {
						TutorialADV.Step(progress.m_no);
					}
				} else {
					AdvSkill();
				}
				m_procPhase = ProcPhase.Intro_SkillWait;
			}
			break;
		case ProcPhase.Intro_SkillWait:
			// Stays in this phase until the tutorial has queued a next script or, outside a
			// tutorial, until m_advSkill is true.
			if (BattleInfo2.s_inst.isTutorial) {
				if (TutorialADV.s_nextScript == null) {
					break;
				}
			} else if (!m_advSkill) {
				break;
			}
			BattleUI2.s_inst.TermWaveTelop();
			m_waitSec = 0.5f;
			m_procPhase = ProcPhase.Intro_End;
			break;
		case ProcPhase.Intro_End:
			m_waitSec -= Time.deltaTime;
			if (m_waitSec <= 0f) {
				// The PVP time scale is applied only when it lies in (0, 100]. For example, 0 or
				// 150 leaves Time.timeScale unchanged.
				if (BattleInfo2.s_inst.isPVP && m_timeScale > 0f && m_timeScale <= 100f) {
					Time.timeScale = m_timeScale;
				}
				BattleSetup();
				m_procPhase = ProcPhase.Intro_BattleSetupWait;
				// Setting zero here lets the next phase pass on the following frame.
				m_waitSec = 0f;
			}
			break;
		case ProcPhase.Intro_BattleSetupWait:
			m_waitSec -= Time.deltaTime;
			if (m_waitSec <= 0f) {
				if (BattleInfo2.s_inst.isTutorial) {
					TutorialADV.ChangeTag(TutorialADV.s_nextScript);
				}
				m_procPhase = ProcPhase.Battle;
				// From here m_battleMain.Proc runs each frame. Clearing b_load1st means later
				// stages show the quest-start telop only when they are boss stages.
				procUpdate = m_battleMain.Proc;
				b_load1st = false;
			}
			break;
		}
	}

	public void WaveBattleEnd()
	{
		m_procPhase = ProcPhase.None;
	}

	public bool IsWaveBattleRunning()
	{
		return m_procPhase == ProcPhase.Battle;
	}

	public int GetRaidHP()
	{
		return m_raidHP;
	}

	public int GetRaidMaxHP()
	{
		return m_raidMaxHP;
	}

	public bool GetRaidHpBreakEstimateFlag()
	{
		return m_raidHpBreakEstimate;
	}

	/// <summary>
	/// Predicts raid HP after the given damage without changing m_raidHP. The arithmetic is done in
	/// long and the result is clamped to [0, max]. Reaching 0 sets m_raidHpBreakEstimate, which
	/// nothing in this code clears. The method returns true only if HP is still above zero now.
	/// Example: HP 500 and damage 800 give 0, so the flag is set and it returns true. With HP
	/// already 0, the flag is set but it returns false.
	/// </summary>
	public bool EstimateRaidHpBreak(long damage)
	{
		bool result = false;
		long num = m_raidHP;
		long num2 = m_raidMaxHP;
		long num3 = num - damage;
		if (num3 < 0) {
			num3 = 0L;
		}
		if (num3 > num2) {
			num3 = num2;
		}
		if (num3 == 0) {
			m_raidHpBreakEstimate = true;
			if (m_raidHP > 0) {
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Does nothing once raid HP is 0, so a broken raid stays broken. Example: HP 100 with add -300
	/// clamps to 0 and updates the gauge.
	/// </summary>
	public void AddRaidHP(int add)
	{
		if (m_raidHP > 0) {
			m_raidHP = Mathf.Clamp(m_raidHP + add, 0, m_raidMaxHP);
			BattleUI2.s_inst.SetRaidHP(m_raidHP);
		}
	}

	private bool CheckRaidBroken()
	{
		// A raid counts as broken only in solo or multi raid modes, and only when HP is exactly 0.
		if ((BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid) && m_raidHP == 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reads the "boss_result" field inside the "boss" object of a response. A missing "boss", a
	/// null object or a zero result all give false.
	/// </summary>
	private bool CheckRaidBrokenFromAPI(JSONObject jsonObj)
	{
		if (jsonObj == null) {
			return false;
		}
		JSONValue jSONValue = jsonObj["boss"];
		if (jSONValue != null) {
			int @int = JsonUtil.GetInt(jSONValue.Obj, "boss_result", 0);
			return @int != 0;
		}
		return false;
	}

	/// <summary>
	/// Applies only when the raid is broken or in monolith code or captain modes. Every enemy still
	/// alive and not escaped leaves the field: raid bosses play a death animation and the rest
	/// escape. It returns true whenever the mode applies, even if no enemy was left.
	/// </summary>
	public bool EscapeRemainedEnemies()
	{
		if (CheckRaidBroken() || BattleInfo2.s_inst.isMonolithCode || BattleInfo2.s_inst.isCaptain) {
			CharCtrl2[] enemy = m_enemy;
			foreach (CharCtrl2 charCtrl in enemy) {
				if (charCtrl.IsDead() || charCtrl.IsEscape()) {
					continue;
				}
				if (charCtrl.IsRaidBoss()) {
					charCtrl.EscapeWithDieAnime(string.Empty);
				} else {
					charCtrl.Escape(true);
				}
			}
			return true;
		}
		return false;
	}

	public bool BreakRaidHPGauge()
	{
		if (CheckRaidBroken()) {
			BattleUI2.s_inst.VanishRaidHP();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps the maximum seen; lower or equal values are ignored.
	/// </summary>
	public void SetHiscore(long v)
	{
		if (v > m_hiscore) {
			m_hiscore = v;
		}
	}

	public long GetHiscore()
	{
		return m_hiscore;
	}

	private bool IsRaidBossExist()
	{
		if (m_enemy != null) {
			CharCtrl2[] enemy = m_enemy;
			foreach (CharCtrl2 charCtrl in enemy) {
				if (charCtrl.IsRaidBoss()) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A side loses when every monolith is destroyed, or when all of its non-monolith members are
	/// gone. A side with no monolith never counts as destroyed here. Only the first case sets
	/// is_monolith_destroyed. Example: 1 living monolith and 4 dead others gives num3 = 4 - 4 = 0,
	/// so this returns true without setting the flag.
	/// </summary>
	public bool IsMonolithDestroyed(bool playerSide)
	{
		CharCtrl2[] players = GetPlayers(playerSide);
		if (players != null) {
			int num = 0;
			int num2 = 0;
			CharCtrl2[] array = players;
			foreach (CharCtrl2 charCtrl in array) {
				if (charCtrl.IsMonolith()) {
					num++;
					// A monolith counts as destroyed only if it is dead, has not escaped and has
					// reraiseStatus <= 0.
					if (charCtrl.IsDead() && !charCtrl.IsEscape() && charCtrl.reraiseStatus <= 0) {
						num2++;
					}
				}
			}
			if (num == 0) {
				return false;
			}
			if (num == num2) {
				is_monolith_destroyed = true;
				return true;
			}
			int num3 = players.Length - num;
			CharCtrl2[] array2 = players;
			foreach (CharCtrl2 charCtrl2 in array2) {
				// A non-monolith member counts as gone if it is dead and escaped, or dead with
				// reraiseStatus <= 0.
				if (!charCtrl2.IsMonolith() && charCtrl2.IsDead() && (charCtrl2.IsEscape() || (!charCtrl2.IsEscape() && charCtrl2.reraiseStatus <= 0))) {
					num3--;
				}
			}
			if (num3 <= 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true only when the side has at least one captain and every captain is dead, not
	/// escaped and has no pending reraise.
	/// </summary>
	public bool IsCaptainDestroyed(bool playerSide)
	{
		CharCtrl2[] players = GetPlayers(playerSide);
		if (players != null) {
			int num = 0;
			int num2 = 0;
			CharCtrl2[] array = players;
			foreach (CharCtrl2 charCtrl in array) {
				if (charCtrl.IsCaptain()) {
					num++;
					if (charCtrl.IsDead() && !charCtrl.IsEscape() && charCtrl.reraiseStatus <= 0) {
						num2++;
					}
				}
			}
			if (num == 0) {
				return false;
			}
			if (num == num2) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sums current HP and max HP over the team and divides. Example: 300/1000 and 200/1000 give
	/// 500/2000 = 0.25. A null team or a zero max returns 0.
	/// </summary>
	private float GetTeamHPRatio(CharCtrl2[] charas)
	{
		if (charas == null) {
			return 0f;
		}
		float num = 0f;
		float num2 = 0f;
		CharCtrl2[] array = charas;
		foreach (CharCtrl2 charCtrl in array) {
			num += (float)charCtrl.m_hp;
			num2 += charCtrl.hpmax;
		}
		if (num2 == 0f) {
			return 0f;
		}
		return num / num2;
	}

	/// <summary>
	/// The player wins only with a strictly higher ratio, so a tie counts as a loss.
	/// </summary>
	private bool CompareTeamHP()
	{
		float tHPRatio = GetTeamHPRatio(m_player);
		float tHPRatio2 = GetTeamHPRatio(m_enemy);
		Battle.Log(1, "CompareTeamHP  " + tHPRatio + " - " + tHPRatio2);
		return tHPRatio > tHPRatio2;
	}

	/// <summary>
	/// Called once a stage ends. It turns off touch input and, for multi decks, saves each player's
	/// active time, HP and applied skills by position for the next stage. It then picks the
	/// follow-up flow from m_stageResult. A win on the last stage of a relay goes to RelayCheckProc
	/// instead of ending the quest.
	/// </summary>
	private void StageResultSetup()
	{
		m_touchCtrl.On(false);
		m_touchCtrl.ClearLinkRoot(null);
		if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi) {
			CharCtrl2[] player = m_player;
			foreach (CharCtrl2 charCtrl in player) {
				KeepPosAT(charCtrl.posNo, charCtrl.m_activeTime);
				KeepCharaHP(GetKeyForKeepCharaHP(charCtrl), charCtrl.hp, charCtrl.hpmax);
				KeepPosSkill(charCtrl.posNo, charCtrl.m_appliedSkills, charCtrl.m_appliedSkillsForSpecial);
			}
		}
		if ((m_stageResult == Result.Win || m_stageResult == Result.ForceWin) && BattleInfo2.s_inst.IsLastStage() && BattleInfo2.s_inst.isRelay) {
			KeepKillEnemies();
			procUpdate = RelayCheckProc;
			m_procPhase = ProcPhase.Relay_Start;
		} else {
			ShowNormalUI(false, false);
			switch (m_stageResult) {
			case Result.Win:
			case Result.ForceWin:
				KeepKillEnemies();
				// A win on the last stage, or a ForceWin, ends the quest as won. Any other win
				// waits 1 second before NextStageSetup, and multi decks first pass through the
				// warp-in phase.
				if (BattleInfo2.s_inst.IsLastStage() || m_stageResult == Result.ForceWin) {
					m_winFlag = true;
					EscapeRemainedEnemies();
					BreakRaidHPGauge();
					QuestResultSetup();
					return;
				}
				m_waitSec = 1f;
				if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi) {
					m_procPhase = ProcPhase.StageResult_Win_MultiDeck;
				} else {
					m_procPhase = ProcPhase.StageResult_Win;
				}
				break;
			case Result.Timeup:
				KeepKillEnemies();
				// In PVP a time-up is decided by the team HP ratio; in every other mode it counts
				// as a win.
				if (BattleInfo2.s_inst.isPVP) {
					m_winFlag = CompareTeamHP();
				} else if (BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid) {
					m_winFlag = true;
				} else {
					m_winFlag = true;
				}
				QuestResultSetup();
				return;
			case Result.Lose:
				// PVP losses skip the retry prompt and go straight to the quest result; m_winFlag
				// is not set here.
				if (BattleInfo2.s_inst.isPVP) {
					KeepKillEnemies();
					QuestResultSetup();
					return;
				}
				_TermStage(TermStageType.Lose);
				BattleUI2.s_inst.StartQuestFinishTelop(-1);
				SEADMan.PlayBGM(BGM_LOSE);
				m_procPhase = ProcPhase.StageResult_Lose;
				break;
			case Result.Giveup:
				_TermStage(TermStageType.Giveup);
				m_waitSec = 0.5f;
				// The flag is cleared before the send coroutine starts, and StageResultProc waits
				// in the send phase until it becomes true.
				m_procPhase = ProcPhase.StageResult_Giveup_SendResult;
				m_send_battlewin_end = false;
				if (BattleInfo2.s_inst.isPVP) {
					StartCoroutine(_SendQuestResult());
				} else {
					StartCoroutine(_SendLoseLog(3));
				}
				break;
			}
			// Reached by every branch that did not return, so those results are handled by
			// StageResultProc from the next frame.
			procUpdate = StageResultProc;
		}
	}

	/// <summary>
	/// Appends the enemyId of each enemy that counts as dead for the result and counts overkills.
	/// Both the list and the count grow across stages; RelayInterval sends them, and
	/// m_overkillCount is reset only in Relay_NextStageInit.
	/// </summary>
	private void KeepKillEnemies()
	{
		CharCtrl2[] enemy = m_enemy;
		foreach (CharCtrl2 charCtrl in enemy) {
			if (charCtrl.IsDeadForResult()) {
				if (charCtrl.overkilled) {
					m_overkillCount++;
				}
				m_killEnemies.Add(charCtrl.enemyId);
			}
		}
	}

	public Result GetStageResult()
	{
		return m_stageResult;
	}

	private void StageResultProc()
	{
		switch (m_procPhase) {
		case ProcPhase.StageResult_Win:
			m_waitSec -= Time.deltaTime;
			if (m_waitSec <= 0f) {
				m_procPhase = ProcPhase.None;
				NextStageSetup();
			}
			break;
		// Lasts a single frame: players warp in, then a 1.2 second wait runs before
		// NextStageSetup.
		case ProcPhase.StageResult_Win_MultiDeck:
		{
			CharCtrl2[] player = m_player;
			foreach (CharCtrl2 charCtrl in player) {
				charCtrl.WarpIn();
			}
			m_waitSec = 1.2f;
			m_procPhase = ProcPhase.StageResult_Win;
			break;
		}
		case ProcPhase.StageResult_Lose:
			if (!BattleUI2.s_inst.GetQuestFinishTelopResult()) {
				break;
			}
			m_waitSec = 0.5f;
			m_procPhase = ProcPhase.StageResult_RetrySelect;
			break;
		case ProcPhase.StageResult_RetrySelect:
			m_waitSec -= Time.deltaTime;
			if (m_waitSec <= 0f) {
				AdvRetry();
				m_procPhase = ProcPhase.StageResult_RetrySelect_Wait;
			}
			break;
		case ProcPhase.StageResult_RetrySelect_Wait:
			// Waits until the retry prompt has an answer. m_selectRetry then chooses between
			// restarting the stage and sending the loss.
			if (!m_advRetry) {
				break;
			}
			if (m_selectRetry) {
				PlayMainBGM(string.Empty);
				m_waitSec = 0f;
				m_procPhase = ProcPhase.StageResult_RetryWait;
			} else {
				m_waitSec = 0f;
				// Raid losses send the full quest result. Other losses send a lose log with -9999,
				// whereas give-up passes 3.
				if (BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid) {
					m_procPhase = ProcPhase.StageResult_Lose_SendResult;
					m_send_battlewin_end = false;
					StartCoroutine(_SendQuestResult());
				} else {
					m_procPhase = ProcPhase.StageResult_Lose_SendResult;
					m_send_battlewin_end = false;
					StartCoroutine(_SendLoseLog(-9999));
				}
			}
			break;
		case ProcPhase.StageResult_RetryWait:
			m_waitSec -= Time.deltaTime;
			if (!(m_waitSec > 0f)) {
				m_procPhase = ProcPhase.Retry_Wait;
				StartCoroutine(RetryStageSetup());
			}
			break;
		case ProcPhase.StageResult_Lose_SendResult:
			// m_waitSec was set to 0 when the send started, so the game-over phase exits on the
			// frame after the send finishes.
			if (m_send_battlewin_end) {
				m_procPhase = ProcPhase.StageResult_Gameover;
			}
			break;
		case ProcPhase.StageResult_Gameover:
			m_waitSec -= Time.deltaTime;
			if (!(m_waitSec > 0f)) {
				_StopRecording(true);
				m_questResult = Result.Lose;
				_ExitBattle();
			}
			break;
		case ProcPhase.StageResult_Giveup_SendResult:
			// Give-up exits 0.5 seconds after the send finishes, because that wait only counts
			// down in the next phase.
			if (m_send_battlewin_end) {
				m_procPhase = ProcPhase.StageResult_Giveup;
			}
			break;
		case ProcPhase.StageResult_Giveup:
			m_waitSec -= Time.deltaTime;
			if (!(m_waitSec > 0f)) {
				_StopRecording(true);
				m_questResult = Result.Lose;
				_ExitBattle();
			}
			break;
		}
	}

	/// <summary>
	/// Resets each player for the relay and reloads the model of each living one, one after
	/// another. Only then does it request Relay_Check.
	/// </summary>
	private IEnumerator RelayReset()
	{
		if (m_player != null) {
			CharCtrl2[] player = m_player;
			foreach (CharCtrl2 cc in player) {
				cc.RelayStage();
				if (!cc.IsDead()) {
					yield return StartCoroutine(ChangeSDModelCor(cc, cc.param.assetName, cc.param.m_cardId, true, null, true, 2, null));
				}
			}
		}
		m_procPhase = ProcPhase.Relay_Check;
	}

	/// <summary>
	/// Posts the killed enemy ids and the overkill count to the relay check endpoint. The lambda
	/// captures st and txt, so the callback's status and body are visible after the yield. On a
	/// nonzero status it shows any matching error dialog, waits for it to close and returns to
	/// Relay_Check, which repeats the request. On success it parses the body into m_relaycheck.
	/// </summary>
	private IEnumerator RelayInterval()
	{
		int st = 0;
		string txt = string.Empty;
		Action<int, string> epact = (int _st, string _txt) => {
			st = _st;
			txt = _txt;
		};
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.relaycheck(BattleInfo2.s_inst.questInfo.battle_id, m_killEnemies.ToArray(), m_overkillCount), epact, true));
		if (st != 0) {
			MsgDlgCore.TextData punitive = ErrDlg.FindSAErr(st);
			if (punitive != null) {
				bool waitDlg = true;
				ErrDlg.Open(punitive, delegate {
					waitDlg = false;
				}, true, null);
				while (waitDlg) {
					yield return null;
				}
			}
			m_procPhase = ProcPhase.Relay_Check;
		} else {
			m_relaycheck = JsonUtility.FromJson<RelayCheck>(txt);
			m_procPhase = ProcPhase.Relay_CheckSelect;
		}
	}

	/// <summary>
	/// Starts the chosen next stage on the server. An empty stage id shows error 4008 and goes to
	/// Relay_Error. Status 4080 goes back to retire, and any other error returns to stage
	/// selection. On success it loads the new quest data, copying support, deck, scene and quest
	/// type from the current BattleInfo2, then waits for the relay stage init callback.
	/// </summary>
	private IEnumerator RelayNextStage(string next_mst_stage_id)
	{
		string questId = next_mst_stage_id;
		int supportId = BattleInfo2.s_inst.supportUserId;
		string tokuseiId = BattleInfo2.s_inst.tokuseiSelectId;
		int deckNo = BattleInfo2.s_inst.deck;
		if (string.IsNullOrEmpty(questId)) {
			MsgDlgCore.TextData punitive = ErrDlg.FindSAErr(4008);
			if (punitive != null) {
				bool waitDlg = true;
				ErrDlg.Open(punitive, delegate {
					waitDlg = false;
				}, true, null);
				while (waitDlg) {
					yield return null;
				}
			}
			m_procPhase = ProcPhase.Relay_Error;
		} else {
			int st = 0;
			string txt = string.Empty;
			Action<int, string> epact = (int _st, string _txt) => {
				st = _st;
				txt = _txt;
			};
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.event_battle(questId, supportId, tokuseiId, deckNo), epact, true));
			if (st != 0) {
				MsgDlgCore.TextData punitive = ErrDlg.FindSAErr(st);
				if (punitive != null) {
					bool waitDlg = true;
					ErrDlg.Open(punitive, delegate {
						waitDlg = false;
					}, true, null);
					while (waitDlg) {
						yield return null;
					}
				}
				if (st == 4080) {
					m_procPhase = ProcPhase.Relay_Back;
				} else {
					m_procPhase = ProcPhase.Relay_CheckSelect;
				}
			} else {
				JSONObject jsonObj = JSONObject.Parse(txt);
				yield return StartCoroutine(RelayCrashDataFlip(jsonObj, questId));
				ParamWatcher.SetData(jsonObj);
				BattleInfo2.QuestInitParam param = new BattleInfo2.QuestInitParam();
				param.m_jsonObj = jsonObj;
				param.m_questId = questId;
				param.m_supportUserId = supportId;
				param.m_tokuseiSelectId = tokuseiId;
				param.m_deckNo = deckNo;
				param.m_questType = BattleInfo2.s_inst.questType;
				param.m_backToSceneName = BattleInfo2.s_inst.backToSceneName;
				param.m_backToSceneNameLose = BattleInfo2.s_inst.backToSceneNameLose;
				param.m_pvpTactics = BattleInfo2.s_inst.pvpNpcCmd(true);
				BattleInfo2.s_inst.SetQuestIdFromChapter(param);
				QuestInfo qinfo = QuestInfo.ReadJson(jsonObj);
				BattleInfo2.s_inst.InitQuest(qinfo);
				// True while waiting; the init callback clears it.
				bool EndRelayStageInit = true;
				m_adv.SetData(new JSONObject(BattleInfo2.s_inst.questJson));
				m_adv.StartRelayStageInit(delegate {
					EndRelayStageInit = false;
				});
				while (EndRelayStageInit) {
					yield return null;
				}
				m_procPhase = ProcPhase.Relay_NextStageInit;
			}
		}
	}

	private void RelayCheckProc()
	{
		switch (m_procPhase) {
		// Relay_Wait has no case, so the flow idles until a coroutine or dialog callback writes
		// the next phase.
		case ProcPhase.Relay_Start:
			StartCoroutine(RelayReset());
			m_procPhase = ProcPhase.Relay_Wait;
			break;
		case ProcPhase.Relay_Check:
			StartCoroutine(RelayInterval());
			m_procPhase = ProcPhase.Relay_Wait;
			break;
		case ProcPhase.Relay_CheckSelect:
			// Waits until RelayInterval has parsed a check result.
			if (m_relaycheck == null) {
				break;
			}
			RelayCheck.RelayStageInfo[] relay_stage_info = m_relaycheck.next_relay.relay_stage_info;
			// With no further stages offered, the quest ends as a win.
			if (relay_stage_info == null || relay_stage_info.Length == 0) {
				m_winFlag = true;
				ShowNormalUI(false, false);
				QuestResultSetup();
				break;
			}
			PlayBGM();
			m_relayStage = relay_stage_info[0];
			m_procPhase = ProcPhase.Relay_ActionSelect;
			BattleUI2.s_inst.SetPauseButtonEnable(true);
			if (!BattleUI2.s_inst.GetWaveTelopResult()) {
				BattleUI2.s_inst.StartWaveTelop(m_relaycheck.next_relay.wave, m_relaycheck.next_relay.wave + 1, BattleInfo2.s_inst.questInfo.waves);
			}
			// If a menu is already open, it is destroyed after 0.2 seconds and the new one opens
			// with OpenDisp.
			BattleRelayDlg.OpenMode mode = BattleRelayDlg.OpenMode.OpenIn;
			if (m_relayMenuPrefab != null) {
				mode = BattleRelayDlg.OpenMode.OpenDisp;
				BattleUI2.s_inst.BattleRelayPriority(m_relayMenuPrefab);
				UnityEngine.Object.Destroy(m_relayMenuPrefab, 0.2f);
			}
			// With several stages, a stage picker opens, or its current selection is reused if it
			// is already open. The menu opens in mode 0 or 1 depending on whether bp covers the
			// stage cost. A single stage uses mode 2 or 3 and passes the cost; for example, bp 5
			// and cost 3 give mode 2.
			if (relay_stage_info.Length > 1) {
				if (m_relayStagePrefab == null) {
					m_relayStagePrefab = BattleUI2.s_inst.BattleRelayStageOpen(relay_stage_info);
				} else {
					BattleRelayStage component = m_relayStagePrefab.GetComponent<BattleRelayStage>();
					m_relayStage = relay_stage_info[component.selected];
				}
				if (m_relayPlayerInfo.m_bp >= m_relayStage.bp) {
					m_relayMenuPrefab = BattleUI2.s_inst.BattleRelayDialogOpen(0, m_relayPlayerInfo.m_bp, m_relayPlayerInfo.m_max_bp, mode, 0);
				} else {
					m_relayMenuPrefab = BattleUI2.s_inst.BattleRelayDialogOpen(1, m_relayPlayerInfo.m_bp, m_relayPlayerInfo.m_max_bp, mode, 0);
				}
			} else if (m_relayPlayerInfo.m_bp >= m_relayStage.bp) {
				m_relayMenuPrefab = BattleUI2.s_inst.BattleRelayDialogOpen(2, m_relayPlayerInfo.m_bp, m_relayPlayerInfo.m_max_bp, mode, m_relayStage.bp);
			} else {
				m_relayMenuPrefab = BattleUI2.s_inst.BattleRelayDialogOpen(3, m_relayPlayerInfo.m_bp, m_relayPlayerInfo.m_max_bp, mode, m_relayStage.bp);
			}
			break;
		case ProcPhase.Relay_ActionSelect:
			if (m_relayStagePrefab != null) {
				RelayCheck.RelayStageInfo[] relay_stage_info2 = m_relaycheck.next_relay.relay_stage_info;
				BattleRelayStage component2 = m_relayStagePrefab.GetComponent<BattleRelayStage>();
				// Compares references. A change in the picker's selection rebuilds the menu with
				// the new stage's affordability.
				if ((object)m_relayStage != (object)relay_stage_info2[component2.selected]) {
					m_relayStage = relay_stage_info2[component2.selected];
					BattleUI2.s_inst.BattleRelayPriority(m_relayMenuPrefab);
					UnityEngine.Object.Destroy(m_relayMenuPrefab, 0.2f);
					if (m_relayPlayerInfo.m_bp >= m_relayStage.bp) {
						m_relayMenuPrefab = BattleUI2.s_inst.BattleRelayDialogOpen(0, m_relayPlayerInfo.m_bp, m_relayPlayerInfo.m_max_bp, BattleRelayDlg.OpenMode.OpenDisp, 0);
					} else {
						m_relayMenuPrefab = BattleUI2.s_inst.BattleRelayDialogOpen(1, m_relayPlayerInfo.m_bp, m_relayPlayerInfo.m_max_bp, BattleRelayDlg.OpenMode.OpenDisp, 0);
					}
				}
			}
			if (!(m_relayMenuPrefab != null)) {
				break;
			}
			BattleRelayDlg component3 = m_relayMenuPrefab.GetComponent<BattleRelayDlg>();
			// The dialog result is polled each frame. CONTINUE, RETIRE and BP_SELECT each close
			// the pause dialog and move away from this phase.
			if (component3.relayResult == BattleRelayDlg.Result.CONTINUE) {
				m_procPhase = ProcPhase.Relay_NextStage;
				RelayPauseClose();
			}
			if (component3.relayResult == BattleRelayDlg.Result.RETIRE) {
				RelayRetireDialogOpen();
				m_procPhase = ProcPhase.Relay_Wait;
				RelayPauseClose();
			}
			if (component3.relayResult == BattleRelayDlg.Result.BP_SELECT) {
				// After recovery, 1 reloads bp from ParamWatcher and reselects, 2 retires, 3 exits
				// with an error, and any other value returns to action selection.
				RelayBPRecoverSeq.StartSeq(delegate(int b) {
					BattleUI2.s_inst.SetPauseButtonEnable(true);
					BattleUI2.s_inst.BattleRelayDialogReset(m_relayMenuPrefab);
					if (b == 1) {
						m_relayPlayerInfo.m_bp = (int)ParamWatcher.playerInfo.GetNumber("bp");
						m_procPhase = ProcPhase.Relay_CheckSelect;
					} else if (b == 2) {
						m_procPhase = ProcPhase.Relay_Back;
					} else if (b == 3) {
						m_procPhase = ProcPhase.Relay_Error;
					} else {
						m_procPhase = ProcPhase.Relay_ActionSelect;
					}
				}, m_relayPlayerInfo, BattleInfo2.s_inst.questInfo.battle_id);
				m_procPhase = ProcPhase.Relay_Wait;
				RelayPauseClose();
			}
			break;
		case ProcPhase.Relay_NextStage:
			// The chosen stage's cost is taken from the local bp before the next stage is
			// requested.
			m_relayPlayerInfo.m_bp -= m_relayStage.bp;
			BattleUI2.s_inst.BattleRelayDialogClose(m_relayMenuPrefab);
			BattleUI2.s_inst.BattleRelayStageClose(m_relayStagePrefab);
			m_adv.DeleteEnemys();
			StartCoroutine(RelayNextStage(m_relayStage.mst_stage_id));
			m_procPhase = ProcPhase.Relay_Wait;
			break;
		case ProcPhase.Relay_NextStageInit:
			// Resets per-stage state for the next relay stage: stage index 0, overkill count 0, no
			// result, no retry. It destroys the enemies, collects garbage and unloads unused
			// assets, then saves continue information. That save then advances to
			// Relay_NextStageMove.
			ShowNormalUI(false, false);
			SceneLoader.s_inst.LoadingIconOn();
			m_loadingDisp = LoadingDispType.Icon;
			m_overkillCount = 0;
			BattleInfo2.s_inst.stageIndex = 0;
			BattleInfo2.s_inst.InitStage();
			_TermStage(TermStageType.NextStage);
			_DestroyEnemies(true);
			m_stageResult = Result.None;
			m_retryStage = false;
			GC.Collect();
			Resources.UnloadUnusedAssets();
			StartCoroutine(RelayContinueInformationSave());
			m_procPhase = ProcPhase.Relay_Wait;
			break;
		case ProcPhase.Relay_NextStageMove:
			// Asset loading for the new stage hands per-frame control to LoadProc.
			StartCoroutine(LoadAssets());
			m_procPhase = ProcPhase.Assets_Load;
			procUpdate = LoadProc;
			break;
		case ProcPhase.Relay_Back:
			RelayRetireExe();
			break;
		case ProcPhase.Relay_Error:
			_StopRecording(false);
			m_questResult = Result.None;
			_ExitBattle();
			break;
		}
	}

	/// <summary>
	/// Asks for confirmation before retiring: answer 0 cancels and 1 retires. Any other answer
	/// leaves the phase at Relay_Wait.
	/// </summary>
	private void RelayRetireDialogOpen()
	{
		MsgDlgCore.TextData data = MsgDlg.Find("steeple_halt");
		MsgDlg.OpenBg();
		MsgDlg.Open(data, delegate(int ret) {
			MsgDlg.Close();
			MsgDlg.CloseBg();
			switch (ret) {
			case 0:
				RelayRetireCancel();
				break;
			case 1:
				RelayRetireExe();
				break;
			}
		}, false);
	}

	private void RelayRetireCancel()
	{
		m_procPhase = ProcPhase.Relay_ActionSelect;
		BattleUI2.s_inst.BattleRelayDialogReset(m_relayMenuPrefab);
		BattleUI2.s_inst.SetPauseButtonEnable(true);
	}

	/// <summary>
	/// Closes the relay dialogs and ends the quest as not won.
	/// </summary>
	private void RelayRetireExe()
	{
		BattleUI2.s_inst.TermWaveTelop();
		BattleUI2.s_inst.BattleRelayDialogClose(m_relayMenuPrefab);
		BattleUI2.s_inst.BattleRelayStageClose(m_relayStagePrefab);
		m_winFlag = false;
		ShowNormalUI(false, false);
		QuestResultSetup();
	}

	/// <summary>
	/// Turns off touch input through the static instance and opens the relay pause dialog.
	/// </summary>
	private void RelayPauseOpen()
	{
		s_inst.m_touchCtrl.On(false);
		BattleUI2.s_inst.StartRelayPauseDialog(false);
	}

	private void RelayPauseClose()
	{
		BattleUI2.s_inst.PauseDialogCancel();
		BattleUI2.s_inst.SetPauseButtonEnable(false);
	}

	/// <summary>
	/// Moves to Relay_NextStageMove only after the continue information save has finished.
	/// </summary>
	private IEnumerator RelayContinueInformationSave()
	{
		yield return StartCoroutine(ContinueInformationSave(false));
		m_procPhase = ProcPhase.Relay_NextStageMove;
	}
}
