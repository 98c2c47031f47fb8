/*
 * Sends the end-of-battle result to the server and then runs the result presentation.
 * QuestResultSetup starts _SendQuestResult and points procUpdate at QuestResultUpdate, which polls
 * m_send_battlewin_end every frame. When the reply parsed, the update tears down battle objects,
 * loads the BattleResult scene additively and hands the reply to its BattleResultCtrl. It then
 * steps through event points, reward, CP, card, medal and support stages. Each stage is started as
 * a coroutine on that controller and waited for by polling a getter that returns 0 while running.
 * During a tutorial, progress options can skip stages. RelayCrashDataFlip separately uploads a
 * snapshot of the battle setup and retries after error dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

public partial class BattleCtrl2 : MonoBehaviour
{
    /// <summary>
    /// Does nothing unless CrashWatch allows use and Android USB debugging is off. It packs the
    /// quest, deck, support and mission selection into one JSON and lets CrashWatch.SetData0
    /// produce a hash for it. It then sends the hash and CrashWatch.GetCrashD() through
    /// save_client_data until the status is 0 or 4094.
    /// </summary>
    IEnumerator RelayCrashDataFlip(JSONObject jsonObj, string questId)
    {
        if (CrashWatch.IsUseOK() && CrashWatch.IsAndroidUSBDebugOn() == false)
        {
            CrashWatch.DelPrefs();
            // The same UTC timestamp is stored as the battle start time and as lastaccesstime, in
            // ticks.
            System.DateTime lastAccessDt = ParamWatcher.GetDateTimeUtcNow();
            BattleInfo2.s_inst.startTime = lastAccessDt;
            JSONObject jsonSettings = new JSONObject();
            jsonSettings.Add("data"           , new JSONObject(jsonObj));
            jsonSettings.Add("lastaccesstime" , lastAccessDt.Ticks);
            jsonSettings.Add("questId"        , questId);
            jsonSettings.Add("supportUserId"  , BattleInfo2.s_inst.supportUserId);
            jsonSettings.Add("tokuseiSelectId", BattleInfo2.s_inst.tokuseiSelectId);
            jsonSettings.Add("questType"      , BattleInfo2.s_inst.questType);
            jsonSettings.Add("exItemID"       , BattleInfo2.s_inst.GetEventCondition());
            jsonSettings.Add("chapterAssetName", BattleInfo2.s_inst.m_assetName );
            jsonSettings.Add("deckNo", BattleInfo2.s_inst.deck);
            jsonSettings.Add("settings", new JSONObject(ParamWatcher.settings));
            jsonSettings.Add("cnt", 0);
            jsonSettings.Add("shift", 0);
            jsonSettings.Add("support", BattleInfo2.s_inst.supportJson);
            jsonSettings.Add("pvpTactics", BattleInfo2.s_inst.pvpNpcCmd(true).ToString());
            jsonSettings.Add("selectQuest", Mission_Top2.s_selectQuest);
            jsonSettings.Add("selectBP", Mission_Top2.s_selectBP);
            jsonSettings.Add("selectUseDecksCount", Mission_Top2.s_selectUseDecksCount);
            jsonSettings.Add("recordingBaseText", BattleInfo2.s_inst.recordingBaseText);
            jsonSettings.Add("recordingTextAddNo", BattleInfo2.s_inst.recordingTextAddNo);
            // Whole seconds since DateTime's epoch; 10,000,000 ticks divide by TicksPerSecond to
            // 1.
            long nowi = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond;
            jsonSettings.Add("now", nowi);
            jsonSettings.Add("dv", CrashWatch.dv_str);
            string hash;
            CrashWatch.SetData0(jsonSettings, out hash);
            CrashWatch.MakeCrashD();
            JSONObject jot0 = new JSONObject();
            jot0.Add("crash_h0", hash);
            jot0.Add("crash_d0", CrashWatch.GetCrashD());
            int st = 0;
            // The callback copies the call's status into st, which the loop checks after each
            // attempt.
            System.Action<int, string> epact = delegate (int _st, string _txt)
            {
                st = _st;
            };
            // Leaves only through the two breaks below; any other status shows a dialog and sends
            // again.
            for (;;)
            {
                yield return StartCoroutine( EndPoints.s_inst.ExCall( EndPoints.s_inst.save_client_data(jot0), epact, true) );

                //通信中止・重要エラーで無い場合
                if (st == 0)
                {
                    break;
                }
                //AUTH_ERR_ENTOPID
                else if (st == 4094)
                {
                    // Status 4094 removes this saved key and stops retrying without a dialog.
                    PlayerPrefs.DeleteKey("nkstrings");
                    break;
                }
                // Blocks the retry until the player closes the error dialog, so a failing server
                // is not called again every frame.
                MsgDlgCore.TextData td = ErrDlg.FindSAErr(st);
                bool fl = true;
                ErrDlg.Open(td, delegate (int ret1)
                {
                    fl = false;
                }, true);

                while (fl)
                {
                    yield return null;
                }
            }

            // Writes the PlayerPrefs changes made above to disk.
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Starts the result send and switches the per-frame loop to QuestResultUpdate, starting in the
    /// QuestResult_Send phase.
    /// </summary>
    void QuestResultSetup()
    {
        Battle.Log(Battle.LogType.Quest, "QuestResultSetup:" + m_stageResult);
        if (BattleInfo2.s_inst.isPVP)
        {
            Time.timeScale = m_timeScaleDefault;
        }

        // The flag is reset before StartCoroutine on purpose. The coroutine runs synchronously
        // until its first yield, and with no battle_id it sets the flag to true at once. Resetting
        // it afterwards would leave the loop waiting forever.
        m_send_battlewin_end = false;
        StartCoroutine(_SendQuestResult());

        m_procPhase = ProcPhase.QuestResult_Send;
        // From here IsQuestResultExist reports true unless the stage result was None.
        m_questResult = m_stageResult;
        procUpdate = QuestResultUpdate;
    }

    /// <summary>
    /// Builds the server arguments only when a battle_id exists; otherwise jsonObj stays null and
    /// the update loop takes the error exit. The endpoint depends on the mode: tutorial JSON
    /// download, event, training, PVP or normal win.
    /// </summary>
    IEnumerator _SendQuestResult()
    {
        JSONObject jsonObj = null;

        if (BattleInfo2.s_inst.questInfo != null && string.IsNullOrEmpty(BattleInfo2.s_inst.questInfo.battle_id) == false)
        {
            EndPoints.battlewin_arg param = new EndPoints.battlewin_arg();
            param.battle_id = BattleInfo2.s_inst.questInfo.battle_id;
            param.overkill = m_overkillCount;
            param.special_end = GetCharacterByPosId(m_specialLastAttackChara) != null;

            {
                // Empty names are skipped, so ["a", "", "b"] is sent as ["a", "b"].
                System.Collections.Generic.List<string> w_skill = new System.Collections.Generic.List<string>();
                for(int i=0; i < m_skillCharas.Count; ++i) {
                    if(string.IsNullOrEmpty(m_skillCharas[i])) {
                        continue;
                    }
                    w_skill.Add(m_skillCharas[i]);
                }
                param.skill = w_skill.ToArray();
            }

            param.killenemies = m_killEnemies.ToArray();
            {
                ArrayList w = new ArrayList();
                // In multi decks the survivors are the kept HP entries above 0. Otherwise they are
                // the living players, with any guest sent as "support" instead of its id.
                if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi)
                {
                    if (m_charaHPs != null)
                    {
                        foreach (KeyValuePair<string, CharaHP> kvp in m_charaHPs)
                        {
                            if (kvp.Value.m_hp > 0)
                            {
                                w.Add(kvp.Key);
                            }
                        }
                    }
                }
                else
                {
                    foreach (CharCtrl2 cc in m_player)
                    {
                        if (cc.IsDead())
                        {
                            continue;
                        }
                        if (cc.m_guest != CharCtrl2.GuestType.None)
                        {
                            w.Add("support");
                        }
                        else
                        {
                            w.Add(cc.m_cid);
                        }
                    }
                }
                param.alive = (string[])w.ToArray(typeof(string));
                w.Clear();
            }
            // mvp is filled only on a win, and multi decks always send an empty mvp.
            if (m_winFlag)
            {
                if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi)
                {
                    param.mvp = string.Empty;
                }
                else
                {
                    CharCtrl2 cc = GetMvpChara();
                    if (cc != null)
                    {
                        param.mvp = cc.m_cid;
                    }
                    else
                    {
                        param.mvp = string.Empty;
                    }
                }
            }

            if (BattleInfo2.s_inst.isPVP)
            {
                // PVP sends 3 for give-up, 1 for a win and 2 otherwise; raids send 1 or 2; every
                // other mode sends 1. A PVP time-up loss therefore sends 2.
                param.result = (m_stageResult == Result.Giveup) ? 3 : (m_winFlag) ? 1 : 2;
            }
            else if (BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid)
            {
                param.result = (m_winFlag) ? 1 : 2;
            }
            else
            {
                param.result = 1;    //勝敗フラグ（1：勝利、2：敗北）
            }
            if (BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid)
            {
                // Raid HP is clamped at this point, so 1200 against a maximum of 1000 is sent as
                // 1000.
                param.raid_hp = Mathf.Clamp(m_raidHP, 0, m_raidMaxHP);
                param.hiscore = m_hiscore;
            }

            param.is_monolith_destroyed = is_monolith_destroyed;
            // Adds up the HP of every monolith on the player side, so two monoliths at 300 and 200
            // send 500.
            if (BattleInfo2.s_inst.isMonolithCode)
            {
                int monolithHp = 0;
                //プレイヤー＆モノリス
                foreach (CharCtrl2 cc in m_player)
                {
                    if (cc.IsMonolith())
                    {
                        monolithHp += cc.hp;
                    }
                }
                param.monolith_hp = monolithHp;
            }
            else
            {
                param.monolith_hp = 0;
            }

            // Sends the battle timer's limit only in timer mode, and 0 otherwise.
            if (BattleInfo2.s_inst.IsTimerMode())
            {
                param.limittime = m_battleMain.m_timelimit;  //タイマーモード
            }
            else
            {
                param.limittime = 0f;   //制限時間を使っていない
            }
            Tutorial.Progress prog = Tutorial.GetProgress();
            if (BattleInfo2.s_inst.isTutorial && prog != null)
            {
                // A tutorial stage loads a prepared JSON from the progress path instead of calling
                // a result endpoint.
                yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(prog.m_json2Path));
                jsonObj = SceneLoader.s_inst.m_loadedJson;
            }
            else
            {
                if (BattleInfo2.s_inst.isEvent)
                {
                    yield return StartCoroutine(EndPoints.s_inst.event_battlewin(param));
                }
                else if (BattleInfo2.s_inst.isTraining)
                {
                    yield return StartCoroutine(EndPoints.s_inst.trainingwin(param));
                }
                else if ( BattleInfo2.s_inst.isPVP )
                {
                    yield return StartCoroutine(EndPoints.s_inst.battlepvpwin(param));
                }
                else
                {
                    yield return StartCoroutine(EndPoints.s_inst.battlewin(param));
                }
                // Any non-zero status shows an error dialog and waits for it to close, leaving
                // jsonObj null.
                int status = EndPoints.s_inst.statusCode;
                if (status != 0)
                {
                    MsgDlgCore.TextData data = ErrDlg.FindSAErr(status);
                    if (data != null)
                    {
                        MsgDlgCore.TextData sub = ErrDlg.Find("error_please_login");
                        // Appends the login prompt only when the error text does not already
                        // contain it, so it is never shown twice.
                        if (sub != null && data.m_message.Contains(sub.m_message) == false)
                        {
                            data.m_message += "\n";
                            data.m_message += sub.m_message;
                        }
                        bool dlgClose = false;
                        ErrDlg.Open(data,
                        (int result) =>
                        {
                            dlgClose = true;
                        }, true);
                        while (!dlgClose)
                        {
                            yield return null;
                        }
                    }
                }
                else
                {
                    // On success the saved CrashWatch prefs are cleared and the reply text is
                    // parsed.
                    CrashWatch.DelPrefs();
                    Battle.Log(Battle.LogType.Quest, EndPoints.s_inst.text);
                    jsonObj = JSONObject.Parse(EndPoints.s_inst.text);
                }
            }
        }
        // The parsed reply goes to ParamWatcher and to the ADV result. It also gains stage_hiscore
        // inside "boss" when that key exists, and gains the current battle status. It is then kept
        // as m_battlewinJson for the result screen.
        if (jsonObj != null)
        { 
            ParamWatcher.SetData(jsonObj);
            JSONValue val = jsonObj["boss"];
            if(val != null)
            {
                val.Obj.Add("stage_hiscore", m_hiscore);
            }
            m_adv.SetResultData(jsonObj);
            //データ保持
            jsonObj.Add("battleStatus", new JSONValue(m_battleMain.GetBattleDataForJS()));
            m_battlewinJson = jsonObj;
        }
        // Set on every path so the Send phase always moves on; success is judged by
        // m_battlewinJson.
        m_send_battlewin_end = true;
    }

    /// <summary>
    /// -9999 marks "no override", so the default result 2 is sent; any other value is passed
    /// through. It signals through the same flag as the win send.
    /// </summary>
    IEnumerator _SendLoseLog(int result_ex = -9999)
    {
        string battle_id = BattleInfo2.s_inst.questInfo.battle_id;

        int result = 2;
        if (result_ex != -9999)
        {
            result = result_ex;
        }

        yield return StartCoroutine(EndPoints.s_inst.battlelose(battle_id, result));

        m_send_battlewin_end = true;
    }

    /// <summary>
    /// Without an initialized support entry, no request is sent and the flag is set immediately. A
    /// successful send shows a confirmation over a background, and the background is closed when
    /// the dialog is dismissed.
    /// </summary>
    IEnumerator _SendFriendRequest()
    {
        if (BattleInfo2.s_inst.questInfo != null && BattleInfo2.s_inst.questInfo.support != null && BattleInfo2.s_inst.questInfo.support.m_initialized)
        {
            int user_id = BattleInfo2.s_inst.questInfo.support.m_user_id;

            yield return StartCoroutine(EndPoints.s_inst.friendrequest(user_id, "よろしくお願いします"));
            Battle.Log(Battle.LogType.Quest, "send friendrequest:" + user_id);
            Battle.Log(Battle.LogType.Quest, EndPoints.s_inst.text);

            if (EndPoints.s_inst.statusCode != 0)
            {
                MsgDlgCore.TextData data = ErrDlg.FindSAErr(EndPoints.s_inst.statusCode);
                if (data != null)
                {
                    bool dlgClose = false;
                    ErrDlg.Open(data,
                    (int result) =>
                    {
                        dlgClose = true;
                    }, true);
                    while (!dlgClose)
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                bool dlgClose = false;
                MsgDlg.OpenBg();
                MsgDlg.Open("send_friendrequest_0",
                (int res) =>
                {
                    dlgClose = true;
                    MsgDlg.CloseBg();
                }, false);
                while (!dlgClose)
                {
                    yield return null;
                }
            }
        }
        m_send_reqfriend_end = true;
    }

    /// <summary>
    /// Called once per frame through procUpdate. Each case either returns to wait or moves
    /// m_procPhase to the next step.
    /// </summary>
    void QuestResultUpdate()
    {
        switch (m_procPhase)
        {
            case ProcPhase.QuestResult_Send:
                if (m_send_battlewin_end == false)
                {
                    break;
                }
                // A failed send stops the recording without saving, marks the quest result as
                // Error and leaves the battle.
                if(m_battlewinJson == null)
                {
                    _StopRecording(false);
                    m_questResult = Result.Error;
                    _ExitBattle();
                }
                else
                {
                    // Battle characters and voices are released before the result scene loads.
                    _DestroyPlayers_WithoutModel(true);
                    _DestroyEnemies_WithoutModel(true);
                    BattleInfo2.s_inst.UnloadVoiceAll();
                    //デバイスによってはスムーズにいかないことがあるので
                    m_waitSec = 0.15f;
                    m_procPhase = ProcPhase.QuestResult_DestroyObjects;
                }
                break;
            case ProcPhase.QuestResult_DestroyObjects:
                m_waitSec -= Time.deltaTime;
                if (m_waitSec > 0f)
                {
                    break;
                }
                //不要なコライダーを残したくないので
                UIDrawCall.ReleaseInactive();
                Resources.UnloadUnusedAssets();
                // On time-up, every enemy still alive plays its retreat.
                if (m_stageResult == Result.Timeup)
                {
                    foreach (CharCtrl2 cc in m_enemy)
                    {
                        if (cc.IsDead() == false)
                        {
                            cc.TimeoutRetreat();
                        }
                    }
                }
                SEADMan.PlayBGM(BGM_RESULT);

                {
                    int telopId = 0;
                    // A PVP loss uses telop -1 and switches from the result BGM to the lose BGM.
                    // Otherwise the quest's clearTelop is used when it is 0 or more, with 0 as the
                    // default.
                    if (BattleInfo2.s_inst.isPVP && !m_winFlag)
                    {
                        telopId = -1;
                        SEADMan.PlayBGM(BGM_LOSE);
                    }
                    else if (BattleInfo2.s_inst.questInfo != null && BattleInfo2.s_inst.questInfo.clearTelop >=0 )
                    {
                        telopId = BattleInfo2.s_inst.questInfo.clearTelop;
                    }
                    BattleUI2.s_inst.StartQuestFinishTelop(telopId);
                }

                // Waits one second of the finish telop before the result scene is loaded.
                m_waitSec = 1f;
                m_procPhase = ProcPhase.QuestResult_LoadResult;
                break;
            case ProcPhase.QuestResult_LoadResult:
                m_waitSec -= Time.deltaTime;
                if (m_waitSec > 0f)
                {
                    break;
                }

                Application.LoadLevelAdditive("BattleResult");

                m_procPhase = ProcPhase.QuestResult_TelopWait;
                break;
            // LoadLevelAdditive completes on a later frame, so this phase polls for _ResultCtrl
            // each frame until it exists.
            case ProcPhase.QuestResult_TelopWait:
                GameObject resultCtrlGo = GameObject.Find("_ResultCtrl");
                if(resultCtrlGo == null)
                {
                    break;
                }
                m_resultCtrl = resultCtrlGo.GetComponent<BattleResultCtrl>();
                {
                    // Empty event names are passed as string.Empty rather than null.
                    BattleResultCtrl.InitParam param = new BattleResultCtrl.InitParam();
                    param.m_battlewinJson = m_battlewinJson;
                    param.m_screenTap = BattleUI2.s_inst.m_screenTap;
                    string eventBasePointName = string.Empty;
                    string eventSubTotalName = string.Empty;
                    if (BattleInfo2.s_inst.questInfo != null)
                    {
                        if (string.IsNullOrEmpty(BattleInfo2.s_inst.questInfo.eventBasePointName) == false)
                        {
                            eventBasePointName = BattleInfo2.s_inst.questInfo.eventBasePointName;
                        }
                        if (string.IsNullOrEmpty(BattleInfo2.s_inst.questInfo.eventSubTotalName) == false)
                        {
                            eventSubTotalName = BattleInfo2.s_inst.questInfo.eventSubTotalName;
                        }
                    }
                    param.m_eventBasePointName = eventBasePointName;
                    param.m_eventSubTotalName = eventSubTotalName;
                    param.m_eventItemId = BattleInfo2.s_inst.eventPointId;
                    param.m_eventTargetCount = m_killCount;
                    m_resultCtrl.Init(param);
                }
                m_procPhase = ProcPhase.QuestResult_Telop;
                break;
            // Waits until both the result cards have loaded and the finish telop reports done.
            case ProcPhase.QuestResult_Telop:
                if (m_resultCtrl.m_LoadCardEnd == false)
                {
                    break;
                }
                if (BattleUI2.s_inst.GetQuestFinishTelopResult() == true)
                {
                    m_resultCtrl.StageClearTelopOn(true);
                    m_waitSec = 1f;
                    m_procPhase = ProcPhase.QuestResult_Telop2;
                }
                break;
            case ProcPhase.QuestResult_Telop2:
                m_waitSec -= Time.deltaTime;
                if (m_waitSec > 0f)
                {
                    break;
                }
                // PVP and raids play a first ADV before event points; other modes go straight to
                // event points.
                if (BattleInfo2.s_inst.isPVP || BattleInfo2.s_inst.isSoloRaid || BattleInfo2.s_inst.isMultiRaid)
                {
                    m_procPhase = ProcPhase.QuestResult_AdvFirstStart;
                }
                else
                {
                    m_procPhase = ProcPhase.QuestResult_EventPoint;
                }
                break;
            case ProcPhase.QuestResult_AdvFirstStart:
                // The wait phase is set before the call because the callback may run immediately.
                // Setting it afterwards would overwrite QuestResult_EventPoint and stall the loop.
                m_procPhase = ProcPhase.QuestResult_AdvFirstWait;
                AdvResultFirst(
                delegate (JSONObject jsonObj)
                {
                    m_procPhase = ProcPhase.QuestResult_EventPoint;
                });
                break;
            case ProcPhase.QuestResult_AdvFirstWait:
                break;
            case ProcPhase.QuestResult_EventPoint:
                StartCoroutine(m_resultCtrl.UpdateEventPoint());
                m_procPhase = ProcPhase.QuestResult_EventPoint_Wait;
                break;
            // The result getters return 0 while their coroutine is still running.
            case ProcPhase.QuestResult_EventPoint_Wait:
                if ( m_resultCtrl.GetEventPointResult() == 0 )
                {
                    break;
                }
                m_procPhase = ProcPhase.QuestResult_AdvStart;
                break;
            case ProcPhase.QuestResult_AdvStart:
                if (BattleInfo2.s_inst.isTutorial)
                {
                    m_adv.SetResultData( m_battlewinJson );
                    TutorialADV.ChangeTag(TutorialADV.s_nextScript);
                    m_procPhase = ProcPhase.QuestResult_AdvWait;
                }
                else
                {
                    AdvResult(m_winFlag);
                    m_procPhase = ProcPhase.QuestResult_AdvWait;
                }
                break;
            case ProcPhase.QuestResult_AdvWait:
                // During a tutorial this waits for a next script, and "NoResult" jumps straight to
                // the tutorial save. Outside a tutorial it waits for m_advResult.
                Tutorial.Progress prog = Tutorial.GetProgress();
                if (prog != null)
                {
                    //チュートリアル中
                    if (TutorialADV.s_nextScript == null)
                    {
                        break;
                    }
                    if (prog.m_option.Contains("NoResult"))
                    {
                        m_procPhase = ProcPhase.QuestResult_TutorialSave;
                    }
                    else
                    {
                        m_procPhase = ProcPhase.QuestResult_Reward;
                    }
                }
                else
                {
                    //通常
                    if (m_advResult == false)
                    {
                        break;
                    }
                    m_procPhase = ProcPhase.QuestResult_Reward;
                }
                break;
            case ProcPhase.QuestResult_Reward:
                // In a tutorial each reward stage waits for a next script, and its "No…" option
                // skips to the following stage. The same pattern repeats through the friend
                // request.
                prog = Tutorial.GetProgress();
                if (prog != null)
                {
                    //チュートリアル中
                    if (TutorialADV.s_nextScript == null)
                    {
                        break;
                    }
                    if (prog.m_option.Contains("NoReward"))
                    {
                        m_procPhase = ProcPhase.QuestResult_GetCP;
                        break;
                    }
                }
                StartCoroutine(m_resultCtrl.UpdateReward());
                m_procPhase = ProcPhase.QuestResult_Reward_Wait;
                break;
            case ProcPhase.QuestResult_Reward_Wait:
                if ( m_resultCtrl.GetRewardResult() == 0 )
                {
                    break;
                }
                m_procPhase = ProcPhase.QuestResult_GetCP;
                break;
            case ProcPhase.QuestResult_GetCP:
                prog = Tutorial.GetProgress();
                if (prog != null)
                {
                    //チュートリアル中
                    if (TutorialADV.s_nextScript == null)
                    {
                        break;
                    }
                    if (prog.m_option.Contains("NoBonus"))
                    {
                        m_procPhase = ProcPhase.QuestResult_GetCard;
                        break;
                    }
                }
                StartCoroutine(m_resultCtrl.UpdateCp());
                m_procPhase = ProcPhase.QuestResult_GetCP_Wait;
                break;
            case ProcPhase.QuestResult_GetCP_Wait:
                if ( m_resultCtrl.GetCpResult() == 0 )
                {
                    break;
                }
                m_procPhase = ProcPhase.QuestResult_GetCard;
                break;
            case ProcPhase.QuestResult_GetCard:
                prog = Tutorial.GetProgress();
                if (prog != null)
                {
                    //チュートリアル中
                    if (TutorialADV.s_nextScript == null)
                    {
                        break;
                    }
                    if (prog.m_option.Contains("NoCardGet"))
                    {
                        m_procPhase = ProcPhase.QuestResult_GetMedal;
                        break;
                    }
                }
                StartCoroutine(m_resultCtrl.UpdateCard());
                m_procPhase = ProcPhase.QuestResult_GetCard_Wait;
                break;
            case ProcPhase.QuestResult_GetCard_Wait:
                if ( m_resultCtrl.GetCardResult() == 0 )
                {
                    break;
                }
                m_procPhase = ProcPhase.QuestResult_GetMedal;
                break;
            case ProcPhase.QuestResult_GetMedal:
                prog = Tutorial.GetProgress();
                if (prog != null)
                {
                    //チュートリアル中
                    if (TutorialADV.s_nextScript == null)
                    {
                        break;
                    }
                    if (prog.m_option.Contains("NoMedal"))
                    {
                        m_procPhase = ProcPhase.QuestResult_ReqFriend;
                        break;
                    }
                }
                StartCoroutine(m_resultCtrl.UpdateMedal());
                m_procPhase = ProcPhase.QuestResult_GetMedal_Wait;
                break;
            case ProcPhase.QuestResult_GetMedal_Wait:
                if ( m_resultCtrl.GetMedalResult() == 0 )
                {
                    break;
                }
                m_procPhase = ProcPhase.QuestResult_ReqFriend;
                break;
            case ProcPhase.QuestResult_ReqFriend:
                {
                    // Runs before the tutorial check, so it is called on every frame spent waiting
                    // in this phase.
                    _StopRecording(true);
                    prog = Tutorial.GetProgress();
                    if (prog != null)
                    {
                        //チュートリアル中
                        if (TutorialADV.s_nextScript == null)
                        {
                            break;
                        }
                        if (prog.m_option.Contains("NoReqFriend"))
                        {
                            m_procPhase = ProcPhase.QuestResult_TutorialSave;
                            break;
                        }
                    }
                    StartCoroutine(m_resultCtrl.UpdateSupport());
                    m_procPhase = ProcPhase.QuestResult_ReqFriend_Wait;
                }
                break;
            case ProcPhase.QuestResult_ReqFriend_Wait:
                {
                    // A positive result sends the friend request, a negative one skips it, and 0
                    // keeps waiting.
                    int result = m_resultCtrl.GetSupportResult();
                    if (result > 0)
                    {
                        m_send_reqfriend_end = false;   //true以外で初期化しないといけない
                        StartCoroutine(_SendFriendRequest());
                        m_procPhase = ProcPhase.QuestResult_ReqFriend_Send;
                    }
                    else if (result < 0)
                    {
                        // Declining in a tutorial still goes through the tutorial save before the
                        // exit.
                        if (BattleInfo2.s_inst.isTutorial)
                        {
                            m_procPhase = ProcPhase.QuestResult_TutorialSave;
                        }
                        else
                        {
                            m_procPhase = ProcPhase.QuestResult_CharacterOut;
                        }
                    }
                }
                break;
            case ProcPhase.QuestResult_ReqFriend_Send:
                if (m_send_reqfriend_end == false)
                {
                    break;
                }
                m_procPhase = ProcPhase.QuestResult_CharacterOut;
                break;
            case ProcPhase.QuestResult_CharacterOut:
                // Every player leaves the screen. The wait is 3.0 seconds if either event move
                // type is Fly, and 1.2 seconds otherwise.
                foreach (CharCtrl2 cc in m_player)
                {
                    cc.WaveMoveOut();
                }
                if (BattleInfo2.s_inst.GetEventMoveInOutType(true) == BattleInfo2.MoveInOutType.Fly
                 || BattleInfo2.s_inst.GetEventMoveInOutType(false) == BattleInfo2.MoveInOutType.Fly)
                {
                    m_waitSec = 3.0f;
                }
                else
                {
                    m_waitSec = 1.2f;
                }
                m_resultCtrl.StageClearTelopOn(false);
                m_procPhase = ProcPhase.QuestResult_CharacterOut_Wait;
                break;
            case ProcPhase.QuestResult_CharacterOut_Wait:
                m_waitSec -= Time.deltaTime;
                if (m_waitSec <= 0f)
                {
                    m_procPhase = ProcPhase.QuestResult_Out;
                }
                break;
            case ProcPhase.QuestResult_TutorialSave:
                // The save's callback sets m_tutorialSaveEnd, which the next phase polls.
                Tutorial.SaveAndCheckNext(
                    delegate ()
                    {
                        m_tutorialSaveEnd = true;
                    });
                m_procPhase = ProcPhase.QuestResult_TutorialSave_Wait;
                break;
            case ProcPhase.QuestResult_TutorialSave_Wait:
                if (m_tutorialSaveEnd == false)
                {
                    break;
                }
                prog = Tutorial.GetProgress();
                if (prog != null)
                {
                    // Sends the player back to the tutorial's next scene, then joins the normal
                    // exit path.
                    BattleInfo2.s_inst.SetBackToScene(false, prog.m_scene, "");
                }
                m_procPhase = ProcPhase.QuestResult_CharacterOut;
                break;
            case ProcPhase.QuestResult_Out:
                {
                    // A final 0.75-second pause before _ExitBattle.
                    m_waitSec = 0.75f;
                    m_procPhase = ProcPhase.QuestResult_End;
                }
                break;
            case ProcPhase.QuestResult_End:
                m_waitSec -= Time.deltaTime;
                if (m_waitSec <= 0f)
                {
                    _ExitBattle();
                }
                break;
        }
    }

    /// <summary>
    /// True once QuestResultSetup has copied a non-None stage result.
    /// </summary>
    public bool IsQuestResultExist()
    {
        if (m_questResult == Result.None)
        {
            return false;
        }
        return true;
    }




    /// <summary>
    /// Static access to the controller's result-skip flag through s_inst.
    /// </summary>
    public static bool IsResultSkipEnable()
    {
        if (s_inst != null)
        {
            return s_inst.b_skipResult;
        }
        return false;
    }
    public static void SetResultSkipEnable(bool flg)
    {
        if (s_inst != null)
        {
            s_inst.b_skipResult = flg;
        }
    }
}
