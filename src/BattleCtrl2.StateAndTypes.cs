
/*
 * Holds the battle controller's shared state checks and the small data types it uses. A pause set
 * of string keys gates input and dialogs through the static instance. Team-wipe, reraise and
 * "finished by a given attack" checks decide whether the battle may end. Per-member HP and
 * per-position AT and skill snapshots are kept in lazily created dictionaries. Traits are applied
 * from quest or character data through scope lists, and nested classes carry character models,
 * adventure command parameters and relay data.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Boomlagoon.JSON;


public partial class BattleCtrl2 : MonoBehaviour
{
	/// <summary>
	/// Gives the main battle object a fresh tutorial last-action record, replacing any earlier one;
	/// the Destroy counterpart below sets it back to null.
	/// </summary>
	public void InitLastActionDataForTutorial() {
		m_battleMain.m_lastActionForTutorial = new BattleCtrl2_Main.LastActionDataForTutorial ();
	}
	public void DestroyLastActionDataForTutorial() {
		m_battleMain.m_lastActionForTutorial = null;
	}
    
    public void SetWaitTouchAnyone(string actionType)
    {
        // The string is turned into an action type by CharCtrl2, and the main battle object keeps
        // it as the action the tutorial waits for.
        m_battleMain.m_waitTouchAnyoneForTutorial = CharCtrl2.GetActionTypeByStr(actionType);
        Battle.Log(1, "SetWaitTouchAnyone (" + actionType + ", " + m_battleMain.m_waitTouchAnyoneForTutorial);
    }
    public CharCtrl2.ActionType GetWaitTouchAnyone()
    {
        return m_battleMain.m_waitTouchAnyoneForTutorial;
    }

    /// <summary>
    /// Virtual so a subclass can intercept touch results; this base version forwards them unchanged
    /// to the main battle object.
    /// </summary>
    public virtual void SetTouchResult(BtlTouchCtrl.TouchInfo info)
    {
        m_battleMain.SetTouchResult(info);
    }
    public void SetCharaTouchMode(string mode)
    {
        // Traced: "tap" gives IgnoreTap(false) and IgnoreSwipe(true), so only taps remain; "flick"
        // gives IgnoreTap(true) and IgnoreSwipe(false), so only swipes remain; any other string
        // leaves both accepted.
        bool swipe = false;
        bool tap = false;
        if (mode == "tap")
        {
            tap = true;
        }
        else if (mode == "flick")
        {
            swipe = true;
        }

        m_touchCtrl.IgnoreTap(swipe);
        m_touchCtrl.IgnoreSwipe(tap);
    }

    // アドベンチャーパートからのリクエストを受け付ける.
    public GameObject ShowEffect(string effectName, GameObject linker, bool nolink = false)
    {
        // The battle's own effect set is tried first; the adventure part's set is used only when
        // that returns null.
        GameObject retGo = ShurikenEffectOn(effectName, linker, nolink);
        if (retGo == null)
        {
            if (m_adv != null && m_adv.shurikenSet != null)
            {
                retGo = m_adv.shurikenSet.EffectOn(effectName, linker, nolink);
            }
        }
        return retGo;

    }

    /// <summary>
    /// Static so callers without a controller reference can spawn effects; it returns null when no
    /// instance exists or it has no effect set.
    /// </summary>
    public static GameObject ShurikenEffectOn(string effectName, GameObject linker, bool nolink)
    {
        if (s_inst != null && s_inst.m_shurikenSet != null)
        {
            return s_inst.m_shurikenSet.EffectOn(effectName, linker, nolink);
        }
        return null;
    }
    /// <summary>
    /// Pause is a set of named keys, and the game counts as paused while any key remains. Adding a
    /// key twice or removing an absent one is only logged, so each holder must release exactly the
    /// key it added. This depends on s_inst being assigned.
    /// </summary>
    public static void SetPauseKey(bool flg, string key)
    {
        if (flg)
        {
            if (s_inst.FindPauseKey(key))
            {
                Battle.Log(1, "!!! BattleCtrl2.SetPause (" + flg + ", " + key + ")  pause key is already exist.");
                return;
            }
            s_inst.m_pauseKeys.Add(key);
        }
        else
        {
            if (s_inst.FindPauseKey(key))
            {
                s_inst.m_pauseKeys.Remove(key);
                return;
            }
            Battle.Log(1, "!!! BattleCtrl2.SetPause (" + flg + ", " + key + ")  pause key is not found.");
        }
    }

    public bool FindPauseKey(string key)
    {
        // Find returns null when nothing matches, so a key counts as present only when the result
        // is non-empty; a null or empty key therefore always reads as absent.
        string res = m_pauseKeys.Find((string m) => m == key);
        return !string.IsNullOrEmpty(res);
    }
    /// <summary>
    /// True while at least one pause key is held, whoever added it.
    /// </summary>
    public static bool IsPause()
    {
        return s_inst.m_pauseKeys.Count > 0;
    }

    // ボタンを押す
    public void SendPauseButtonClicked()
    {
        // While the relay check is the active update step, the button opens the relay pause
        // instead of going through the main battle object.
        if (this.procUpdate == RelayCheckProc)
        {
            RelayPauseOpen();
        }
        else
        {
            s_inst.m_battleMain.SendPauseButtonClicked();
        }

    }
    /// <summary>
    /// Does nothing if any pause key is already held. Otherwise it takes the "PauseButtonInpl" key,
    /// turns touch input off and opens the pause dialog; the pause lasts until that same key is
    /// released with SetPauseKey(false, ...).
    /// </summary>
    public void PauseButtonInpl(bool byAndroidBackKey)
    {
        if (IsPause())
        {
            return;
        }
        SetPauseKey(true, "PauseButtonInpl");
        s_inst.m_touchCtrl.On(false);
        BattleUI2.s_inst.StartPauseDialog(byAndroidBackKey);
    }

    /// <summary>
    /// Among living non-guest players, the highest mvpScore wins and a tie goes to the lower posNo.
    /// Example: A with score 10 at posNo 2 and B with score 10 at posNo 1 gives B. The result is
    /// null only if every player is dead.
    /// </summary>
    private CharCtrl2 GetMvpChara()
    {
        CharCtrl2 mvpChara = null;
        foreach (CharCtrl2 cc in m_player)
        {
            if (cc.m_guest != CharCtrl2.GuestType.None)
            {
                continue;
            }
            if (cc.IsDead() == true)
            {
                continue;
            }
            if (mvpChara == null)
            {
                mvpChara = cc;
                continue;
            }
            if (cc.mvpScore > mvpChara.mvpScore || (cc.mvpScore == mvpChara.mvpScore && cc.posNo < mvpChara.posNo))
            {
                mvpChara = cc;
                continue;
            }
        }
        // MVPがだれもいない＝サポートを倒して、他の自分たちが全滅した状態.
        if (mvpChara == null)
        {
            Battle.Log(1, "MVP not found ?");
            // The fallback takes the first living member in list order, guests included, with no
            // score comparison.
            foreach (CharCtrl2 cc in m_player)
            {
                if (cc.IsDead() == true)
                {
                    continue;
                }
                mvpChara = cc;
                break;
            }
        }
        return mvpChara;
    }
    /// <summary>
    /// Returns an empty string, not null, when no MVP can be found.
    /// </summary>
    public string GetMvpPosId()
    {
        CharCtrl2 mvpChara = GetMvpChara();
        if (mvpChara != null)
        {
            return mvpChara.posId;
        }
        return string.Empty;
    }

    // 最後に攻撃した人を記録.
    public void SetLastAttackChara(string posId)
    {
        // These only store position ids; nothing in this file reads the special-finish id back.
        m_lastAttackChara = posId;
    }
    public string GetLastAttackChara()
    {
        return m_lastAttackChara;
    }
    public void SetSpecialFinishChara(string posId)
    {
        m_specialLastAttackChara = posId;
    }

    // プレイヤーチームの全滅判定.
    public bool IsAllPlayersDead()
    {
        // Escaped characters count as gone. A dead character with reraiseStatus above zero still
        // counts as alive. Guests are skipped unless the debug flag m_testFriendMemberDeadCheck is
        // set.
        foreach (CharCtrl2 cc in m_player)
        {
            // デバッグフラグ用.
            if (m_testFriendMemberDeadCheck == false && cc.m_guest != CharCtrl2.GuestType.None)
            {
                continue;
            }
            if (cc.IsDead() == false && cc.IsEscape() == false)
            {
                return false;
            }
            if (cc.IsDead() == true && cc.IsEscape() == false && cc.reraiseStatus > 0)
            {
                return false;
            }
        }
        return true;
    }

    // エネミーチームの全滅判定.
    private bool IsAllEnemiesDead()
    {
        // Uses the same rule as the player check, without any guest exclusion.
        foreach (CharCtrl2 cc in m_enemy)
        {
            if (cc.IsDead() == false && cc.IsEscape() == false)
            {
                return false;
            }
            if (cc.IsDead() == true && cc.IsEscape() == false && cc.reraiseStatus > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The local flag marks a case that holds the end back: a dead, non-escaped character on either
    /// side with a pending reraise, or a dead enemy whose m_deadAtk is set. Either case makes the
    /// method return false. Only when neither exists does a full wipe of one side end the battle.
    /// </summary>
    public bool IsBattleEnd()
    {
        bool isBattleEnd = false;
        foreach (CharCtrl2 cc in m_player)
        {
            if (cc.IsDead() == true && cc.IsEscape() == false && cc.reraiseStatus > 0)
            {
                isBattleEnd = true;
                break;
            }
        }
        foreach (CharCtrl2 cc in m_enemy)
        {
            if (cc.IsDead() == true && cc.IsEscape() == false && cc.reraiseStatus > 0)
            {
                isBattleEnd = true;
                break;
            }
            if (cc.IsDead() == true && cc.IsEscape() == false && cc.m_deadAtk != CharCtrl2.DeadAtkType.None)
            {
                isBattleEnd = true;
                break;
            }
        }
        if (isBattleEnd == false)
        {
            return IsAllPlayersDead() || IsAllEnemiesDead();
        }
        return false;
    }

    // バトル終了条件の1つである全滅だけど、リレイズする為、
    // まだ猶予がある場合はtrue
    public bool IsWillReraise()
    {
        // A dead enemy with an m_deadAtk finish takes priority and always reports false, even when
        // a reraise is pending elsewhere.
        if (this.IsAllEnemiesDeadAttack() == true)
        {
            return false;
        }
        foreach (CharCtrl2 cc in m_player)
        {
            if (cc.IsDead() == true && cc.IsEscape() == false && cc.reraiseStatus > 0)
            {
                return true;
            }
        }
        foreach (CharCtrl2 cc in m_enemy)
        {
            if (cc.IsDead() == true && cc.IsEscape() == false && cc.reraiseStatus > 0)
            {
                return true;
            }
        }
        return false;
    }

    // プレイヤーチームの全滅判定.
    public bool IsAllPlayersDeadWithoutReraise()
    {
        // Unlike IsAllPlayersDead, a pending reraise is ignored, so a dead character always counts
        // as down here.
        foreach (CharCtrl2 cc in m_player)
        {
            // デバッグフラグ用.
            if (m_testFriendMemberDeadCheck == false && cc.m_guest != CharCtrl2.GuestType.None)
                continue;
            if (cc.IsDead() == false && cc.IsEscape() == false)
                return false;
        }
        return true;
    }

    // エネミーチームの全滅判定.
    public bool IsAllEnemiesDeadWithoutReraise()
    {
        // Treats every enemy as down once it is dead or escaped, whatever its reraise status.
        foreach (CharCtrl2 cc in m_enemy)
        {
            if (cc.IsDead() == false && cc.IsEscape() == false)
                return false;
        }
        return true;
    }

    public void AddKillCount(int add = 1)
    {
        // The running total is pushed to the UI on every call; add may be any int, including a
        // negative one.
        m_killCount += add;
        BattleUI2.s_inst.SetKillCount(m_killCount);  // ゲームクリアの文言に表示させる.
    }

    // 敵のクエストクリアの必須条件が"最後に○○で倒す"かをチェック.
    public bool IsAllEnemiesDeadAttack()
    {
        // Returns true as soon as one dead, non-escaped enemy has a finishing-attack type other
        // than None; the other enemies are not checked.
        foreach (CharCtrl2 cc in m_enemy)
        {
            if (cc.IsDead() == true && cc.IsEscape() == false && cc.m_deadAtk != CharCtrl2.DeadAtkType.None)
            {
                return true;
            }
        }
        return false;
    }

    // ワープ型のキャラが生存していれば(死亡時のワープは無視)、trueが返る
    private bool IsWarpTypeCharaExist()
    {
        // Scans players first, then enemies, and returns on the first living character whose move
        // type is warp.
        foreach (CharCtrl2 cc in m_player)
        {
            if (cc.IsDead() == false && cc.IsMoveTypeWarp() == true)
            {
                return true;
            }
        }
        foreach (CharCtrl2 cc in m_enemy)
        {
            if (cc.IsDead() == false && cc.IsMoveTypeWarp() == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns -1 when nothing is stored, either because the dictionary was never created or
    /// because the key is absent.
    /// </summary>
    public int GetKeptCharaHP(string key)
    {
        int hp = -1;
        if (m_charaHPs != null)
        {
            CharaHP charaHP;
            if (m_charaHPs.TryGetValue(key, out charaHP))
            {
                hp = charaHP.m_hp;
            }
        }
        return hp;
    }
    /// <summary>
    /// The key is the member id, so the snapshot follows the member rather than its slot.
    /// </summary>
    public int GetKeptCharaHP(CharCtrl2 cc)
    {
        string key = this.GetKeyForKeepCharaHP(cc);
        return this.GetKeptCharaHP(key);
    }

    /// <summary>
    /// The dictionary is created on first use. An existing entry is updated in place, and both
    /// values are overwritten on every call.
    /// </summary>
    private void KeepCharaHP(string key, int hp, int hpmax)
    {
        if (m_charaHPs == null)
        {
            m_charaHPs = new Dictionary<string, CharaHP>();
        }
        CharaHP charaHP;
        if (m_charaHPs.TryGetValue(key, out charaHP))
        {
            charaHP.m_hp = hp;
            charaHP.m_hpmax = hpmax;
        }
        else
        {
            charaHP = new CharaHP();
            charaHP.m_hp = hp;
            charaHP.m_hpmax = hpmax;
            m_charaHPs.Add(key, charaHP);
        }
    }

    public string GetKeyForKeepCharaHP(CharCtrl2 cc)
    {
        return cc.GetMemberId();
    }

    /// <summary>
    /// CharaHP is a class, so setting m_hp on each value changes the stored entries directly. The
    /// dictionary structure is untouched, which keeps the foreach valid. Example: an entry with hp
    /// 30 and max 120 becomes 120.
    /// </summary>
    private void RecoverKeptCharaHPs()
    {
        if (m_charaHPs == null)
        {
            return;
        }
        foreach (KeyValuePair<string, CharaHP> keyop in m_charaHPs)
        {
            CharaHP charaHP = keyop.Value;
            charaHP.m_hp = charaHP.m_hpmax;
        }
    }

    /// <summary>
    /// Returns -1f when no AT was kept for that position.
    /// </summary>
    public float GetKeptPosAT(int pos)
    {
        float at = -1f;
        float catche;
        if (m_posATs != null && m_posATs.TryGetValue(pos, out catche))
        {
            at = catche;
        }
        return at;
    }
    /// <summary>
    /// Keyed by position number; a later call for the same position overwrites the earlier value.
    /// </summary>
    private void KeepPosAT(int pos, float at)
    {
        if (m_posATs == null)
        {
            m_posATs = new Dictionary<int, float>();
        }
        if (m_posATs.ContainsKey(pos))
        {
            m_posATs[pos] = at;
        }
        else
        {
            m_posATs.Add(pos, at);
        }
    }
    /// <summary>
    /// Clear keeps the dictionary allocated, so later Keep calls reuse it.
    /// </summary>
    private void ClearKeptPosATs()
    {
        if (m_posATs != null)
        {
            m_posATs.Clear();
        }
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, or null when nothing is kept for the position; a
    /// caller that changes the list changes the snapshot.
    /// </summary>
    public List<CharCtrl2.AppliedSkill> GetKeptPosSkill(int pos)
    {
        List<CharCtrl2.AppliedSkill> catcheSkills = null;
        if (m_posSkills != null)
        {
            List<CharCtrl2.AppliedSkill> catche = new List<CharCtrl2.AppliedSkill>();
            if (m_posSkills.TryGetValue(pos, out catche))
            {
                catcheSkills = catche;
            }
        }
        return catcheSkills;
    }
    public List<CharCtrl2.AppliedSkill> GetKeptPosSkillForSpecial(int pos)
    {
        List<CharCtrl2.AppliedSkill> catche = null;
        if (m_posSkillsForSpecial != null)
        {
            List<CharCtrl2.AppliedSkill> catche2 = new List<CharCtrl2.AppliedSkill>();
            if (m_posSkillsForSpecial.TryGetValue(pos, out catche2))
            {
                catche = catche2;
            }
        }
        return catche;
    }
    /// <summary>
    /// Each argument is handled separately: a null list leaves that table unchanged, while an empty
    /// list replaces the stored entry with an empty one. The stored items are new AppliedSkill
    /// objects carrying only m_param, m_skillLv and m_keep, so later changes to the live objects do
    /// not reach them. m_param is assigned, not cloned.
    /// </summary>
    private void KeepPosSkill(int pos, List<CharCtrl2.AppliedSkill> skill, List<CharCtrl2.AppliedSkill> special)
    {
        if (skill != null)
        {
            if (m_posSkills == null)
            {
                m_posSkills = new Dictionary<int, List<CharCtrl2.AppliedSkill>>();
            }

            List<CharCtrl2.AppliedSkill> psList = new List<CharCtrl2.AppliedSkill>();
            foreach (CharCtrl2.AppliedSkill org in skill)
            {
                CharCtrl2.AppliedSkill cp = new CharCtrl2.AppliedSkill();
                cp.m_param = org.m_param;
                cp.m_skillLv = org.m_skillLv;
                cp.m_keep = org.m_keep;
                psList.Add(cp);
            }

            if (m_posSkills.ContainsKey(pos))
            {
                m_posSkills[pos] = psList;
            }
            else
            {
                m_posSkills.Add(pos, psList);
            }
        }

        if (special != null)
        {
            if (m_posSkillsForSpecial == null)
            {
                m_posSkillsForSpecial = new Dictionary<int, List<CharCtrl2.AppliedSkill>>();
            }

            List<CharCtrl2.AppliedSkill> psList = new List<CharCtrl2.AppliedSkill>();
            foreach (CharCtrl2.AppliedSkill org in special)
            {
                CharCtrl2.AppliedSkill cp = new CharCtrl2.AppliedSkill();
                cp.m_param = org.m_param;
                cp.m_skillLv = org.m_skillLv;
                cp.m_keep = org.m_keep;
                psList.Add(cp);
            }

            if (m_posSkillsForSpecial.ContainsKey(pos))
            {
                m_posSkillsForSpecial[pos] = psList;
            }
            else
            {
                m_posSkillsForSpecial.Add(pos, psList);
            }
        }
    }
    private void ClearKeptPosSkills()
    {
        if (m_posSkills != null)
        {
            m_posSkills.Clear();
        }
        if (m_posSkillsForSpecial != null)
        {
            m_posSkillsForSpecial.Clear();
        }
    }

    /// <summary>
    /// A side of true reads the deck trait and treats players as friends; false reads the stage
    /// trait and treats enemies as friends. If no shared trait exists, each friend with m_isTokusei
    /// set applies its own trait and acts as its own executor.
    /// </summary>
    private void _ApplyTokusei(bool side)
    {
        QuestInfo.Tokusei tok;
        CharCtrl2[] friends;
        CharCtrl2[] enemies;
        if (side)
        {
            tok = BattleInfo2.s_inst.questInfo.deckTokusei;
            friends = GetPlayers(true);
            enemies = GetPlayers(false);
        }
        else
        {
            tok = BattleInfo2.s_inst.questInfo.stageTokusei;
            friends = GetPlayers(false);
            enemies = GetPlayers(true);
        }

        if (tok != null)
        {
            CharCtrl2 exe = null;
            string exe_id = tok.m_exe_id;
            if (!string.IsNullOrEmpty(exe_id))
            {
                // The executor is matched by m_cid for players and by enemyId for enemies. If no
                // id matches, or the id is empty, exe stays null and scopes are resolved without
                // one.
                foreach (CharCtrl2 fr in friends)
                {
                    string id = (side) ? fr.m_cid : fr.enemyId;
                    if (exe_id.CompareTo(id) == 0)
                    {
                        exe = fr;
                        break;
                    }
                }
            }
            this.ApplyTokuseiExe(tok.m_tokusei_info, tok.m_tokusei_lv, side, exe, friends, enemies);
        }
        else
        {
            foreach (CharCtrl2 player in friends)
            {
                if (player.param.m_isTokusei != 0)
                {
                    this.ApplyTokuseiExe(player.param.GetTokusei(), player.param.m_tokuseiLv, player.m_playerSide, player, friends, enemies);
                }
            }
        }
    }
    /// <summary>
    /// m_param and m_grow are walked in parallel by index i. The loop stops at the first entry with
    /// no grow row or whose minimum exceeds lv, and a level above the row's maximum is clamped.
    /// Example: with rows (1-5) and (8-10) and lv 7, the first parameter uses level 5 and the loop
    /// stops at the second.
    /// </summary>
    private void ApplyTokuseiExe(TokuseiInfo tokusei, int lv, bool side, CharCtrl2 exe, CharCtrl2[] friends, CharCtrl2[] enemies)
    {
        if (tokusei != null)
        {
            int i = 0;
            foreach (TokuseiInfo.AddParam ap in tokusei.m_param)
            {
                int lavel = lv;
                if (i > tokusei.m_grow.Count - 1 || lavel < tokusei.m_grow[i].m_min)
                {
                    break;
                }
                else if (lavel > tokusei.m_grow[i].m_max)
                {
                    lavel = tokusei.m_grow[i].m_max;
                }

                // Decoy parameters pass isDead as true to scope resolution, which other parameter
                // types do not.
                bool isDead = (ap.m_type == ParamType.Type.Decoy) ? true : false;
                ArrayList targetList = this.GetScopeList(exe, ap.m_scope, ap.m_scope_value, friends, enemies, isDead);
                ArrayList rateTargetList = this.GetScopeList(exe, ap.m_rateup, ap.m_rateup_value, friends, enemies, isDead);
                // targetNum stays 1 only when no rate-up scope is defined; a defined scope that
                // matches nobody gives 0.
                int targetNum = 1;
                if (rateTargetList != null)
                {
                    targetNum = rateTargetList.Count;
                }
                if (targetList != null)
                {
                    foreach (CharCtrl2 chara in targetList)
                    {
                        // The final argument is true when the target is on the same side as the
                        // trait's owner side.
                        chara.ApplyTokusei(ap, lavel, targetNum, tokusei.m_grow[i].m_min, (side == chara.m_playerSide));
                    }
                }

                ++i;
            }
        }
    }
    /// <summary>
    /// Joins the targets of every scope in order, dropping repeats by reference. Returns null when
    /// no scopes are given, but an empty list when scopes exist and match nobody, and
    /// ApplyTokuseiExe treats those two cases differently.
    /// </summary>
    private ArrayList GetScopeList(CharCtrl2 exe, ScopeType[] scopes, float value, CharCtrl2[] friends, CharCtrl2[] enemies, bool isDead)
    {
        ArrayList lst = new ArrayList();
        if (scopes != null && scopes.Length > 0)
        {
            foreach (ScopeType st in scopes)
            {
                CharCtrl2[] list = this._GetScopeTargets(exe, st, value, friends, enemies, isDead);
                if (list != null && list.Length > 0)
                {
                    foreach (CharCtrl2 c in list)
                    {
                        bool isExist = false;
                        foreach (CharCtrl2 d in lst)
                        {
                            if (c == d)
                            {
                                isExist = true;
                                break;
                            }
                        }
                        if (isExist == false)
                        {
                            lst.Add(c);
                        }
                    }
                }
            }
        }
        else
        {
            lst = null;
        }
        return lst;
    }

    public BattleCtrl2_Main.SpHistory GetSpHistory(bool playerSide)
    {
        return m_battleMain.GetSpHistory(playerSide);
    }
	/// <summary>
	/// An empty or missing name replays the stored m_mainBgm; a non-empty name first replaces it.
	/// </summary>
	public void PlayMainBGM(string bgmName = ""){
		if (!string.IsNullOrEmpty(bgmName)) {
			m_mainBgm = (bgmName);
		}
		SEADMan.PlayBGM (m_mainBgm);
		Battle.Log(1, "PlayMainBgm:"+m_mainBgm);
	}

    #region record【replay】
    /// <summary>
    /// Naming and the share view happen only when stopping reports true and upload is set. Example
    /// with base text "Stage" and number 3: event gives "Stage3" (just "Stage" when the number is
    /// 0), training gives "Stage LV3", and other battles give "Stage3" or "Stage0". The localized
    /// "title" string and a space are put in front.
    /// </summary>
    private void _StopRecording(bool upload = true)
    {
        if (ReplayVideo.StopRecording() == true)
        {
            if (upload)
            {
                string titleStr;
                if (BattleInfo2.s_inst.isEvent)
                {
                    titleStr = BattleInfo2.s_inst.recordingBaseText + (BattleInfo2.s_inst.recordingTextAddNo > 0 ? BattleInfo2.s_inst.recordingTextAddNo.ToString() : string.Empty);
                }
                else if (BattleInfo2.s_inst.isTraining)
                {
                    titleStr = BattleInfo2.s_inst.recordingBaseText + " LV" + BattleInfo2.s_inst.recordingTextAddNo;
                }
                else
                {
                    titleStr = BattleInfo2.s_inst.recordingBaseText + BattleInfo2.s_inst.recordingTextAddNo;
                }
                ReplayVideo.SetTitle(LocalizationText.GetString("title") + " " + titleStr);
                ReplayVideo.ShowReplayAndSharingView();
            }
        }
    }
    #endregion

    /// <summary>
    /// Bundles one battle character's model, attached magic objects, controller and loaded asset
    /// ids, so they can be released together.
    /// </summary>
    [System.Serializable]
    public class CharacterGO
    {
        public int m_uid;                          // ユニークなＩＤ.
        public BattleInfo2.Character.MemberType m_memberType; // 段ボールエディタで付与したキャラタイプ.
        public string m_modelName;                 // 3Dモデルの名前（切り替えチェック用.
        public GameObject m_model;
        // 添付：魔法.
        public string[] m_magicName;
        public GameObject[] m_magics;
        public CharCtrl2 m_work;
        public string[] m_assetReqId;
        public CharacterGO()//Constructor
        {
        }
        /** 
		 * DESTRUCTOR: This is the C# destructor.
		 */
        ~CharacterGO()
        {
            m_model = null;
            m_magicName = null;
            m_magics = null;
            m_assetReqId = null;
            m_work = null;
        }

        /// <summary>
        /// With destroyObj set, each magic's MagicData is renamed to an alias built from m_uid and
        /// its id and then pooled, and every asset id is unloaded. Without it, only the references
        /// are dropped. Every entry in m_magics must be non-null when destroyObj is true.
        /// </summary>
        public void DestroyMagics(bool destroyObj)
        {
            if (m_magics != null)
            {
                for (int iMgc = 0; iMgc < m_magics.Length; ++iMgc)
                {
                    if (destroyObj)
                    {
                        MagicData md = m_magics[iMgc].GetComponent<MagicData>();
                        if (md != null)
                        {
                            md.gameObject.name = GetMagicDataAlias(m_uid, md.m_id);
                            PoolMagicData(md);
                        }
                    }
                    m_magics[iMgc] = null;
                }
                m_magics = null;
            }

            if (destroyObj == true)
            {
                if (m_assetReqId != null && m_assetReqId.Length > 0)
                {
                    foreach (string uri in m_assetReqId)
                    {
                        AssetBundleMan.s_inst.Unload(uri);
                    }
                    m_assetReqId = null;
                }
            }
        }

        /// <summary>
        /// Magics are released first. With destroyObj set, the controller is shown, disabled and
        /// destroyed, and the model is handed to the model holder as an SDDest command. Only after
        /// that is the controller's GameObject destroyed.
        /// </summary>
        public void DestroyObjects(bool destroyObj)
        {
            DestroyMagics(destroyObj);
            if (m_model != null)
            {
                if (destroyObj)
                {
                    CharCtrl2 exMotCont = this.m_work;
                    GameObject cam = null;
                    if (exMotCont != null)
                    {
                        cam = exMotCont.gameObject;
                        exMotCont.Disp(true);
                        exMotCont.enabled = false;
                        Destroy(exMotCont);
                        exMotCont = null;
                    }

                    CModelHolder.SDModelInfo sInfo = new CModelHolder.SDModelInfo();
                    // The model is unparented before being handed over, so destroying cam
                    // afterwards does not also destroy the model if cam was its parent.
                    m_model.transform.parent = null;
                    sInfo.go = this.m_model;
                    CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDDest, sInfo);

                    if (cam != null)
                    {
                        Destroy(cam);
                    }
                }
                m_model = null;
                this.m_work = null;
            }
        }
    }

    /// <summary>
    /// One kept HP snapshot; it is a class so that RecoverKeptCharaHPs can change entries through
    /// the dictionary.
    /// </summary>
    private class CharaHP
    {
        public int m_hp = 0;
        public int m_hpmax = 0;

        public CharaHP()
        {
        }
    }

    /// <summary>
    /// Running reward counts, one int per reward kind, all starting at zero.
    /// </summary>
    public class RewardInterim
    {
        public int m_numSion = 0;
        public int m_numCardN = 0;
        public int m_numCardR = 0;
        public int m_numCardSR = 0;
        public int m_numCardUR = 0;
        public int m_numPresent = 0;
        public int m_numCardRainbow = 0;
        public int m_numRelicN = 0;
        public int m_numRelicR = 0;
        public int m_numRelicSR = 0;

        public RewardInterim()
        {
        }
    }

    /// <summary>
    /// Describes the next relay: its id, wave number and one entry per stage, with name, bp, and
    /// is_last_wave stored as an int.
    /// </summary>
    [System.Serializable]
    public class RelayCheck
    {
        [System.Serializable]
        public class RelayStageInfo
        {
            public string mst_stage_id;
            public string name;
            public int bp;
            public int is_last_wave;
        }

        [System.Serializable]
        public class RelayInfo
        {
            public string relay_id;
            public int wave;
            public RelayStageInfo[] relay_stage_info;
        }

        public RelayInfo next_relay;
    }
    /// <summary>
    /// Loading display modes: none, full screen or icon.
    /// </summary>
    private enum LoadingDispType : int
    {
        None = 0,
        Screen,
        Icon
    }

    private class SkillResult
    {
        public CharCtrl2 m_exe = null;
        public SkillResult()
        {
        }
        ~SkillResult()
        {
            m_exe = null;
        }
    }

    /// <summary>
    /// Names which side an adventure effect command touched: none, players, enemies or both.
    /// </summary>
    public enum AdvEffectCmdResult
    {
        None = 0,
        Player,
        Enemy,
        Both,
    }

    /// <summary>
    /// Adventure status-effect commands, one entry per executor and status, with value, keep time
    /// and interval.
    /// </summary>
    public class AdvEffectCmdParam
    {
        public class One
        {
            public CharCtrl2 m_exe = null;
            public List<CharCtrl2> m_targets = null;
            public CharaInfo.Status m_statusType;
            public int m_value;
            public float m_keepTime;
            public float m_interval;
            public One()
            {
            }
            ~One()
            {
                m_exe = null;
                if (m_targets != null)
                {
                    m_targets.Clear();
                    m_targets = null;
                }
            }
        }

        public List<One> m_lst = new List<One>();

        public AdvEffectCmdParam()
        {
        }
        ~AdvEffectCmdParam()
        {
            if (m_lst != null)
            {
                m_lst.Clear();
                m_lst = null;
            }
        }

        /// <summary>
        /// Matches entries by the executor's posId and returns a new list, empty when none match;
        /// it is null only when m_lst is null. Every entry needs a non-null m_exe.
        /// </summary>
        public List<One> GetSameExeCharaData(string posId)
        {
            if (m_lst != null)
            {
                List<One> ones = new List<One>();
                foreach (One one in m_lst)
                {
                    if (one.m_exe.posId == posId)
                    {
                        ones.Add(one);
                    }
                }
                return ones;
            }
            return null;
        }
    }

    /// <summary>
    /// Adventure damage commands, one entry per executor with its targets and a float value.
    /// </summary>
    public class AdvDamageCmdParam
    {
        public class One
        {
            public CharCtrl2 m_exe = null;
            public List<CharCtrl2> m_targets = null;
            public float m_value;
            public One()
            {
            }
            ~One()
            {
                m_exe = null;
                if (m_targets != null)
                {
                    m_targets.Clear();
                    m_targets = null;
                }
            }
            /// <summary>
            /// True when any target's posId matches; a null or empty target list gives false.
            /// </summary>
            public bool CheckTargets(string posId)
            {
                if (m_targets != null && m_targets.Count > 0)
                {
                    foreach (CharCtrl2 cc in m_targets)
                    {
                        if (cc.posId == posId)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public List<One> m_lst = new List<One>();

        public AdvDamageCmdParam()
        {
        }
        ~AdvDamageCmdParam()
        {
            if (m_lst != null)
            {
                m_lst.Clear();
                m_lst = null;
            }
        }

        public List<One> GetSameExeCharaData(string posId)
        {
            if (m_lst != null)
            {
                List<One> ones = new List<One>();
                foreach (One one in m_lst)
                {
                    if (one.m_exe.posId == posId)
                    {
                        ones.Add(one);
                    }
                }
                return ones;
            }
            return null;
        }
    }

    /// <summary>
    /// Adventure status commands, each pairing an executor and one target with a JSON payload.
    /// </summary>
    public class AdvCharaStatusCmdParam
    {
        public class One
        {
            public CharCtrl2 m_exe = null;
            public CharCtrl2 m_target = null;
            public JSONObject m_jsonObj = null;
            public One()
            {
            }
            ~One()
            {
                m_exe = null;
                m_target = null;
                if (m_jsonObj != null)
                {
                    m_jsonObj.Clear();
                    m_jsonObj = null;
                }
            }
            /// <summary>
            /// Only the single m_target is compared; a null target gives false.
            /// </summary>
            public bool CheckTarget(string posId)
            {
                if ((m_target != null) && (m_target.posId == posId))
                {
                    return true;
                }
                return false;
            }
        }

        public List<One> m_lst = new List<One>();

        public AdvCharaStatusCmdParam()
        {
        }
        ~AdvCharaStatusCmdParam()
        {
            if (m_lst != null)
            {
                m_lst.Clear();
                m_lst = null;
            }
        }

        public List<One> GetSameExeCharaData(string posId)
        {
            if (m_lst != null)
            {
                List<One> ones = new List<One>();
                foreach (One one in m_lst)
                {
                    if (one.m_exe.posId == posId)
                    {
                        ones.Add(one);
                    }
                }
                return ones;
            }
            return null;
        }
    }

    /// <summary>
    /// One reflected-skill result: a status, a target and a damage value, starting at Status.None
    /// and 0.
    /// </summary>
    private class ReflectSkillParam
    {
        public CharaInfo.Status status;
        public CharCtrl2 tgt;
        public float damage;
        public ReflectSkillParam()
        {
            status = CharaInfo.Status.None;
            damage = 0.0f;
        }
        ~ReflectSkillParam()
        {
            tgt = null;
        }
    }
}
