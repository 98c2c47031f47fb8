/*
 * Runs the dialog sequence that offers to restore BP during a battle and reports the outcome to a
 * callback as an int. StartSeq resets the static state and, unless the player's BP is already
 * above its max, opens the background and enters Phase1. Phase1 offers either a held recovery item
 * or a jewel-paid recovery. Choosing one starts a coroutine that calls the item_use endpoint,
 * stores the status and text in epSt and epTxt, and hands off to Result. Result shows the matching
 * dialog and then ends, retries, or refreshes item data and returns to Phase1. EndSeq closes the
 * background and calls the stored callback with isRecover.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;
using UnityEngine.SceneManagement;

public class RelayBPRecoverSeq : MonoBehaviour {

    private Action<int> retAct;
    private GameObject[] disShopGOS;
    /// <summary>
    /// Values set here: 0 for no recovery, 1 after a successful recovery, 2 after status 4080, and
    /// 3 after status 4010.
    /// </summary>
    private static int isRecover;
    private static int m_bp;
    private static string m_battle_id;
    private static string m_item_id;
    /// <summary>
    /// 0 for the jewel path (RecoverSA) and 1 for the item path (RecoverBP). Result's retry branch
    /// uses it to choose between repeating RecoverSA and going back to Phase1.
    /// </summary>
    private static int m_recovermode;

    /// <summary>
    /// Set by the first instance to run Awake. StartSeq dereferences it, so such an instance must
    /// exist before StartSeq is called.
    /// </summary>
    private static RelayBPRecoverSeq s_inst = null;

    /// <summary>
    /// Last endpoint status and response text, written by the coroutine callbacks and read by
    /// Result and UpdateItem. Phase1 also sets epSt to 4080 directly so Result handles it without
    /// any request.
    /// </summary>
    private int epSt = 0;
    private string epTxt = string.Empty;

    private void OnDestroy()
    {
        // Only the instance held in s_inst clears the shared static state; any other instance
        // returns here.
        if(s_inst != this) { return; } s_inst = null;
        retAct = null;
        disShopGOS = null;

        m_battle_id = null;
        m_item_id = null;
    }

    void Awake() {
        if (s_inst == null) {
            s_inst = this;
        }
    }

    /// <summary>
    /// State is reset before the BP check. m_bp is kept for the shop relay and m_battle_id for the
    /// endpoint calls. If BP exceeds max the callback gets 0 at once and no dialog opens: 12 of 10
    /// returns 0, while 10 of 10 continues.
    /// </summary>
    public static void StartSeq(Action<int> act, PlayerInfo player, string battle_id) {
        isRecover = 0;
        m_bp = player.m_bp;
        m_battle_id = battle_id;
        m_item_id = null;
        m_recovermode = 0;
        if (player.m_max_bp < player.m_bp) {
            act(0);
            return;
        }
        s_inst.retAct = act;
        MsgDlg.OpenBg();
        s_inst.Phase1();
    }

    private void EndSeq() {
        MsgDlg.CloseBg();
        // The callback is moved to a local and the field cleared before the call, so the callback
        // can start a new sequence and set retAct again without it being wiped.
        Action<int> act = retAct;
        retAct = null;
        act(isRecover);
    }

    private void Phase1() {
        
        //BPRecoverアイテムあるかチェック
        JSONObject bprecoveritem = null;
        int bprecovercount = ParamWatcher.GetBPRecoverItem(ref bprecoveritem);
        if (bprecoveritem != null)
        {
            // Button 0 ends with isRecover still 0; button 1 uses the item through RecoverBP.
            MsgDlg.OpenBPRecover(string.Empty, string.Empty, (int ret) =>
            {
                switch (ret)
                {
                    case 0://戻る(使わない)
                        EndSeq();
                        break;
                    case 1://使う
                        StartCoroutine(RecoverBP(Result));
                        break;
                }
            }, (dlgGO) =>
            {
                // Runs once the dialog exists. It fills the texts and records m_item_id from the
                // item JSON, which RecoverBP sends.
                MsgDlgWindowBPRecover dlg = dlgGO.GetComponent<MsgDlgWindowBPRecover>();
                if (dlg != null)
                {
                    MsgDlgCore.TextData data = MsgDlg.Find("bp_recover_maxitem_battle_0");
                    m_item_id = JsonUtil.GetString(bprecoveritem, "mst_item_id", string.Empty);
                    int enddate = JsonUtil.GetInt(bprecoveritem, "enddate");
                    // enddate is read as Unix time and formatted as year, month and day for the
                    // message.
                    string enddatestr = ParamWatcher.UnixTimeToDateTime(enddate).ToString("yyyy年MM月dd日");
                    
                    dlg.m_messageRootB.SetActive(true);
                    dlg.messageBPRecoverE = string.Format(data.m_message, enddatestr);
                    dlg.messageBPRecoverE1 = data.m_button1;
                    // The buttons show the held count and one less, so 3 held items show 3 and 2.
                    dlg.messageBPRecoverE2 = string.Format(data.m_button2, bprecovercount);
                    dlg.messageBPRecoverE3 = string.Format(data.m_button3, bprecovercount-1);
                }
            }, false, false);
        }
        else
        {
            //BPRecoverアイテムなかったらSA回復へ
            int cost = ParamWatcher.GetJewelCount();
            // When bp_repair suffices, the message gets cost, cost - rec and rec; for example, 10
            // jewels and a count of 3 give 10, 7 and 3. Otherwise it gets only cost and rec.
            int rec = ParamWatcher.GetUseItemCount("bp_repair");
            MsgDlgCore.TextData td;
            if (ParamWatcher.IsUseItemSuffice("bp_repair"))
            {
                td = MsgDlg.Find("bp_recover_steeple0");
                td.m_message = string.Format(td.m_message, cost, cost - rec, rec);
            }
            else
            {
                td = MsgDlg.Find("bp_recover_steeple0_St0");
                td.m_message = string.Format(td.m_message, cost, rec);
            }

            MsgDlg.Open(td, (int ret) => {
                switch (ret) {
                    case 0://戻る
                        EndSeq();
                        break;
                    case 1:
                        //SAチェック
                        if (ParamWatcher.GetJewelCount() < 1) {
                            if (CheckEventTime())
                            {
                                ShopInduce();
                            }
                            else
                            {
                                //SA足りないダイアログ
                                epSt = 4080;
                                Result();
                            }
                        }
                        else {
                            StartCoroutine(RecoverSA(Result));
                        }
                        break;
                }
            }, false);
        }

    }

    private bool CheckEventTime()
    {
        // True only when the battle's event condition has a non-empty enddate later than
        // ParamWatcher's current time. A missing condition or date gives false. DateTime.Parse
        // throws on text it cannot read.
        bool ret = false;
        JSONObject eventCondition = BattleInfo2.s_inst.GetEventCondition();
        if (eventCondition != null)
        {
            string enddate = eventCondition.GetString("enddate");
            if (string.IsNullOrEmpty(enddate) == false)
            {
                DateTime dt = DateTime.Parse(enddate);
                DateTime dt2 = ParamWatcher.GetDateTimeNow();
                if (dt2 < dt)
                {
                    ret = true;
                }
            }
        }
        return ret;
    }

    private void ShopInduce()
    {
        // Back returns to Phase1. The shop button fades out and opens the shop from the fade
        // callback.
        MsgDlg.Open("shop_induce_0", (int ret) => {
            switch (ret) {
                case 0://戻る
                    Phase1();
                    break;
                case 1://SAショップ
                    SceneLoader.s_inst.SetFadeCallBack(ShopInduce_Open);
                    SceneLoader.s_inst.FadeOut(0.2f);
                    break;
            }
        }, false);
    }

    //ショップを開く
    private void ShopInduce_Open() {
        // Runs once the fade-out ends. It hides every object tagged DisableInShop and keeps them
        // in disShopGOS for restoring. It then sets the Shop statics so the additively loaded Shop
        // scene calls ShopInduce_Close when done, passes the BP across, and ignores shop input
        // until the fade-in finishes.
        MsgDlg.CloseBg();
        disShopGOS = GameObject.FindGameObjectsWithTag("DisableInShop");
        foreach (GameObject go in disShopGOS) {
            go.SetActive(false);
        }
        Shop.s_endAct = (Shop shop) => {
            ShopInduce_Close();
        };
        Shop.s_inpIgnore = true;
        Shop.s_relay_req = true;
        Shop.s_relay_bp = m_bp;
        SceneManager.LoadScene("Shop", LoadSceneMode.Additive);
        SceneLoader.s_inst.SetFadeCallBack(() => { Shop.s_inpIgnore = false; });
        SceneLoader.s_inst.FadeIn(0.2f);
    }

    private void ShopInduce_Close() {
        // Shop input is ignored again during the fade-out; the rest of the teardown waits for the
        // fade callback.
        SceneLoader.s_inst.SetFadeCallBack(ShopInduce_CloseP2);
        SceneLoader.s_inst.FadeOut(0.2f);
        Shop.s_inpIgnore = true;
    }

    private void ShopInduce_CloseP2() {
        // The hidden objects are restored before disShopGOS is cleared. Then the Shop scene
        // unloads, the background reopens, and after the fade-in Phase1 rebuilds the offer from
        // the current jewel and item counts.
        Shop.s_inpIgnore = false;
        foreach (GameObject go in disShopGOS) {
            go.SetActive(true);
        }
        disShopGOS = null;
        SceneManager.UnloadScene("Shop");
        MsgDlg.OpenBg();

        SceneLoader.s_inst.SetFadeCallBack(Phase1);
        SceneLoader.s_inst.FadeIn(0.2f);
    }

    private IEnumerator RecoverSA(Action act) {
        m_recovermode = 0;
        // Calls item_use with bp_repair and no item ID. epSt and epTxt are set by the callback
        // before act runs.
        yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.item_use("bp_repair", null, m_battle_id), 
                  (int _st, string _txt) => { epSt = _st; epTxt = _txt; },
                  true));

        act();
    }

    private IEnumerator RecoverBP(Action act)
    {
        m_recovermode = 1;
        // Same request with bp_repair_item and the item ID recorded in Phase1's dialog.
        yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.item_use("bp_repair_item", m_item_id, m_battle_id),
                  (int _st, string _txt) => { epSt = _st; epTxt = _txt; },
                  true));

        act();
    }

    private IEnumerator UpdateItem()
    {
        // Reached for item statuses 4160 to 4163. On OK the topic data is stored and Phase1 runs
        // again with the refreshed items; on any other status the sequence ends with 0.
        yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.topic(),
                  (int _st, string _txt) => { epSt = _st; epTxt = _txt; },
                  true));

        if(epSt == (int)SaApi.ErrorCode.OK) {
            ParamWatcher.SetData(epTxt);
            Phase1();
        } else {
            isRecover = 0;
            EndSeq();
        }
    }

    //--情報操作--//

    private void Result() {
        // Branches on epSt. OK and 2203 both store epTxt through ParamWatcher.SetData before
        // ending, with isRecover set to 1 only for OK. 4080 ends with 2 and 4010 with 3, while
        // 4160 to 4163 refresh item data. Any other status offers back, which ends the sequence,
        // or retry, which repeats the jewel request or reopens Phase1 on the item path.
        if (epSt == (int)SaApi.ErrorCode.OK) {
            //成功
            MsgDlg.Open("bp_recover_1", (int ret) => {
                isRecover = 1;
                ParamWatcher.SetData(epTxt);
                EndSeq();
            }, false);
        } else if (epSt == 2203) {
            //体力満タン
            MsgDlgCore.TextData td = ErrDlg.FindSAErr(epSt);
            MsgDlg.Open(td, (int ret) => {
                ParamWatcher.SetData(epTxt);
                EndSeq();
            }, false);
        } else if (epSt == 4080) {
            //ジュエル不足
            MsgDlgCore.TextData td = ErrDlg.FindSAErr(epSt);
            ErrDlg.Open(td, (int ret) => {
                isRecover = 2;
                EndSeq();
            });
        } else if (epSt == 4010) {
            //フレンド人数限界
            MsgDlgCore.TextData td = ErrDlg.FindSAErr(epSt);
            ErrDlg.Open(td, (int ret) =>
            {
                isRecover = 3;
                EndSeq();
            });
        } else if (epSt == 4160 || epSt == 4161 || epSt == 4162 || epSt == 4163) {
            //bpアイテム消滅系　時間切れなど
            StartCoroutine(UpdateItem());
        } else {
            //失敗
            MsgDlgCore.TextData td = ErrDlg.FindSAErr(epSt);
            ErrDlg.Open(td, (int ret) => {
                switch (ret) {
                    case 0://戻る
                        EndSeq();
                        break;
                    case 1:
                        if (m_recovermode == 0) {
                            StartCoroutine(RecoverSA(Result));
                        } else {
                            Phase1();
                        }
                        break;
                }
            });
        }
    }
}
