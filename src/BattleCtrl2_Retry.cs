/*
 * Resets the current stage for a retry behind a fade and loading screen. RetryStageSetup
 * re-applies tokusei, reloads the models of the players and living enemies, and resets SP gauges
 * and the location. It points procUpdate at RetryStageUpdate and only sets Retry_Start after
 * saving continue information. RetryStageUpdate counts down frames, ends the loading transition
 * and calls IntroSetup once that transition's callback has finished.
 */
using UnityEngine;
using System.Collections;

public partial class BattleCtrl2 : MonoBehaviour
{
    IEnumerator RetryStageSetup()
    {
        SceneLoader.s_inst.FadeOut(0.2f);
        LoadingTC.s_inst.BeginTC(delegate ()
        {
            SceneLoader.s_inst.LoadingGUIOn(true);
        });
        SceneLoader.s_inst.UpdateProgress(0);
        m_loadingDisp = LoadingDispType.Screen;
        m_stageResult = Result.None;
        m_retryStage = true;
        // Tokusei is reset on every character, re-applied for both sides, and only then given
        // per-character priority.
        _TermStage(TermStageType.Retry);

        foreach (CharCtrl2 cc in m_player)
        {
            cc.ResetAppliedTokusei();
        }
        foreach (CharCtrl2 cc in m_enemy)
        {
            cc.ResetAppliedTokusei();
        }
        _ApplyTokusei(true);
        _ApplyTokusei(false);
        foreach (CharCtrl2 cc in m_player)
        {
            cc.FrameOut();
            cc.ApplyAppliedTokuseiPriority(null);
            cc.ResetAppliedSkill();
            cc.ResetAppliedSkillForSpecial();
            cc.gameObject.SetActive(true);
            // Each model change is awaited in turn, so characters reload one at a time.
            yield return StartCoroutine(ChangeSDModelCor(cc, cc.param.assetName, cc.param.m_cardId, true, null, false, 0,null));
            cc.RestartStage(CharCtrl2.StartType.Retry);
        }
        foreach (CharCtrl2 cc in m_enemy)
        {
            cc.ApplyAppliedTokuseiPriority(null);
            cc.ResetAppliedSkill();
            cc.ResetAppliedSkillForSpecial();
            if (cc.IsDead())
            {
                // Dead enemies keep their state; they are framed out after SetLocation.
                continue;
            }
            yield return StartCoroutine(ChangeSDModelCor(cc, cc.param.assetName, cc.param.m_cardId, true, null, true, 0,null));
            cc.RestartStage(CharCtrl2.StartType.Retry);
        }
        m_battleMain.ResetSpGaugeStatus(true, true);
        m_battleMain.ResetSpGaugeStatus(false, true);
        SetLocation(BattleInfo2.s_inst.GetLocationNo(), false,true,true);

        foreach (CharCtrl2 cc in m_enemy)
        {
            if (cc.IsDead())
            {
                cc.FrameOut();
            }
        }
        // Retry_Wait has no case in RetryStageUpdate, so the loop idles until Retry_Start is set
        // at the end.
        m_wait = 30;
        m_procPhase = ProcPhase.Retry_Wait;
        procUpdate = RetryStageUpdate;
        if (m_skillCharas.Count != 0)
        {
            // Removes only the most recent skill-user entry, if any.
            m_skillCharas.RemoveAt(m_skillCharas.Count - 1);
        }
        if (BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi)
        {
            RecoverKeptCharaHPs();
            ClearKeptPosATs();
            ClearKeptPosSkills();
        }

        yield return StartCoroutine(ContinueInformationSave(true));

        m_procPhase = ProcPhase.Retry_Start;
    }

    void RetryStageUpdate()
    {
        switch (m_procPhase)
        {
            case ProcPhase.Retry_Start:
                // Waits 30 frames, then 3 more frames, before ending the loading transition.
                m_wait--;
                if (m_wait > 0)
                {
                    break;
                }
                m_wait = 3;
                m_procPhase = ProcPhase.Retry_Dialog;
                break;
            case ProcPhase.Retry_Dialog:
                m_wait--;
                if (m_wait > 0)
                {
                    break;
                }
                // Set before EndTC so a callback that runs immediately can still clear it.
                m_retryLoadEnd = true;

                LoadingTC.s_inst.EndTC(delegate ()
                {
                    m_retryLoadEnd = false;
                });
                m_procPhase = ProcPhase.Retry_End;
                break;
            case ProcPhase.Retry_End:
                if (m_retryLoadEnd)
                {
                    break;
                }
                // Hands control to the intro sequence once the flag has been cleared.
                IntroSetup();
                break;
        }
    }
}
