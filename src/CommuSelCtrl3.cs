/*
 * Runs a character-selection screen as a frame-driven state machine. Update switches on the
 * integer ph, and coroutines, dialog callbacks and button handlers move ph between numbered
 * phases. The static mode picks one of four flows (Commu, Training, Comment, Event). Each flow
 * fetches its data from a server endpoint into jobj, loads effect prefabs and icon textures,
 * starts a script on adv, and waits for Notify to report the chosen character. In Commu and Event
 * the player then picks a plain communication, a gift or a boost, confirms any call cost (with
 * detours to additively loaded Shop or CardSort scenes), and the choice is sent to the server
 * before CommuMain is loaded. Shared state includes jobj, sel_chara, nomination, selpre,
 * boost_scale and the return-phase stack stkRetPh, and static fields carry mode and event data
 * across scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable]
public class CommuSelCtrl3 : MonoBehaviour
{

    /// <summary>
    /// Current phase of the state machine stepped in Update. The hundreds group the flows: 0–130
    /// are shared selection and payment, 200–250 shuffle, 300–310 nomination, 400–407 shop, the
    /// 1000s Training, the 2000s Comment and the 3000s Event. Values with no case, such as 6, 31,
    /// 42, 106, 3030, 3040 or 9999999, are waiting points. A callback or button handler leaves them
    /// by assigning ph directly.
    /// </summary>
    private int ph;
    /// <summary>
    /// Outcome of CheckPresent for one present and one character. OK lets the gift be used at once.
    /// DPMax and LvMax open a dialog that still allows the gift on confirmation. Special, Outside
    /// and Error only show an error dialog and return to the gift list (see CBButton).
    /// </summary>
    public enum CheckPresentResult
    {
        OK,
        Special,
        DPMax,
        LvMax,
        Outside,
        Error,
    }
    /// <summary>
    /// Slot components for the one-, two- and three-character layouts. Awake groups them in
    /// charStats so that charStats[n - 1][i] is slot i of the n-character layout.
    /// </summary>
    [SerializeField]
    public CommuSel_CS[] charStat0;
    [SerializeField]
    public CommuSel_CS[] charStat1;
    [SerializeField]
    public CommuSel_CS[] charStat2;
    /// <summary>
    /// Indexed first by the list length minus one, clamped to three, then by slot. Example: two
    /// communities use charStats[1][0] and charStats[1][1].
    /// </summary>
    private CommuSel_CS[][] charStats;

    /// <summary>
    /// Server response for the current mode: the communities list in Commu and Event, trainers in
    /// Training, and topic in Comment. It is replaced by a shuffle and rewritten in place by a
    /// nomination.
    /// </summary>
    public JSONObject jobj;
    /// <summary>
    /// Event response cached across scene loads, so that a return from CommuMain reuses it instead
    /// of calling the endpoint again. It is cleared when the screen is left in Event mode.
    /// </summary>
    public static JSONObject joEvent;

    /// <summary>
    /// Diagnostic hook with an empty body; calls to it produce no output.
    /// </summary>
    private static void _Log(string msg)
    {
    }
    /// <summary>
    /// Effect prefabs keyed by commu type, or by asset name for the chance-time effect. Values are
    /// the objects returned by SceneLoader.loadedAsset and are copied with Instantiate before use.
    /// OnDestroy removes the stored objects themselves with DestroyImmediate.
    /// </summary>
    private Dictionary<string, GameObject> dicFx = new Dictionary<string, GameObject>();
    /// <summary>
    /// Effect table loaded in SetUp or SetUp_mT. Its dic maps a commu type string to fxdata, which
    /// carries the prefab asset name, the commuType key and the dontPresent flag.
    /// </summary>
    private CommuSel_FxSet fxset;

    public ADVComuSel adv = null;

    public GameObject select_root;

    /// <summary>
    /// Presents for the selected character (phase 20) or for the event (SetUp_mE). Gift entries
    /// built in phase 40 are named by their index into this array, so it must not change while the
    /// gift list is shown.
    /// </summary>
    private JSONArray jaPresent;
    /// <summary>
    /// Original communities array from StartSA. It is kept so that phase 15 can restore it after a
    /// nomination has replaced jobj["communities"] with a one-entry array.
    /// </summary>
    private JSONArray jaCommunities;
    /// <summary>
    /// Entries instantiated for the gift and boost lists. They are destroyed when a list is closed
    /// with button_back and in OnDestroy.
    /// </summary>
    private List<GameObject> lstGiftBtn = new List<GameObject>();
    private List<GameObject> lstBoostBtn = new List<GameObject>();
    /// <summary>
    /// Present chosen in the gift list and sent with the communication request. It is null for a
    /// plain communication or a boost.
    /// </summary>
    private JSONObject selpre = null;

    public GameObject gift_root;
    public UIButton gift_button;

    public UIButton boost_button;

    public UIGrid gift_grid;
    public UIScrollView scrollview;

    public GameObject giftbase;
    public GameObject boostbase;

    public UILabel labTime;
    public UILabel labPlace;

    public GameObject loading_root;

    /// <summary>
    /// Set by DispBtn; while false, CBBtn ignores its buttons.
    /// </summary>
    private bool btnActive = true;

    /// <summary>
    /// Multiplier picked in the boost list and sent with the request. It is static, so it survives
    /// into the next scene. button_gift and button_commu reset it to 1; button_boost leaves it
    /// until an entry is picked.
    /// </summary>
    public static int boost_scale = 1;

    /// <summary>
    /// Track for the current mode, chosen in Start from the four inspector fields and replayed
    /// after a failed send.
    /// </summary>
    private string bgm;
    public string bgm_commu;
    public string bgm_training;
    public string bgm_comment;
    public string bgm_event;

    /// <summary>
    /// Phases to resume after the cost dialog (105) or the shop (400–407). Callers push before
    /// jumping, and a cancel in 105 or the end of 407 pops. Phase 105 pushes itself before opening
    /// the shop, so after buying the check runs again and the caller's entry is still below it for
    /// a later cancel.
    /// </summary>
    private Stack<int> stkRetPh = new Stack<int>();

    /// <summary>
    /// Character id chosen in the script and delivered through Notify. Phases 20, 1022 and 2022
    /// read it.
    /// </summary>
    private string sel_chara;


    /// <summary>
    /// Non-null while a tutorial runs. It replaces the communities call with downloaded JSON,
    /// changes how the script's end is handled, skips the send in SelectSA and makes CheckSC refuse
    /// shortcuts.
    /// </summary>
    private Tutorial.Progress tutoProg;

    /// <summary>
    /// Status and body of the last endpoint call, written by EpAct. Code here treats status 0 as
    /// success and passes other values to ErrDlg.FindSAErr.
    /// </summary>
    private int epSt;
    private string epTxt = string.Empty;

    /// <summary>
    /// Callback handed to EndPoints.ExCall. The coroutines read epSt and epTxt right after the
    /// yield that waits for the call.
    /// </summary>
    private void EpAct(int _st, string _txt)
    {
        epSt = _st;
        epTxt = _txt;
    }

    /// <summary>
    /// Tween for the button bar; DispBtn plays group 0 to show it and group 3 to hide it.
    /// </summary>
    public TweenCtrl twcBtnRoot;

    /// <summary>
    /// Drops references held by the component and destroys what it created: the stored effect
    /// prefabs, gift and boost entries and the reward telop. Static fields other than hsDisables
    /// and strNomination (mode, joEvent, eventInfo, boost_scale, eventNew) are left as they are and
    /// carry into the next scene.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < charStat0.Length; ++i)
        {
            charStat0[i] = null;
        }
        charStat0 = null;
        for (int i = 0; i < charStat1.Length; ++i)
        {
            charStat1[i] = null;
        }
        charStat1 = null;
        for (int i = 0; i < charStat2.Length; ++i)
        {
            charStat2[i] = null;
        }
        charStat2 = null;
        for (int i = 0; i < charStats.Length; ++i)
        {
            charStats[i] = null;
        }
        charStats = null;
        if (jobj != null)
        {
            jobj = null;
        }
        fxset = null;
        // allowDestroyingAssets is set because these values are the loaded objects themselves, not
        // Instantiate copies.
        foreach (KeyValuePair<string, GameObject> v in dicFx)
        {
            Object.DestroyImmediate(v.Value, true);
        }
        dicFx.Clear();
        dicFx = null;
        select_root = null;
        if (jaPresent != null)
        {
            jaPresent.Clear();
            jaPresent = null;
        }
        gift_root = null;
        gift_button = null;
        gift_grid = null;
        giftbase = null;
        boostbase = null;

        foreach (GameObject v in lstGiftBtn)
        {
            Destroy(v);
        }
        lstGiftBtn.Clear();
        foreach (GameObject v in lstBoostBtn)
        {
            Destroy(v);
        }
        lstBoostBtn.Clear();
        labTime = null;
        labPlace = null;
        loading_root = null;
        selpre = null;
        bgm = null;
        bgm_commu = null;
        bgm_training = null;
        bgm_comment = null;
        bgm_event = null;
        twcBtnRoot = null;
        goShop = null;
        disShopGOS = null;
        stkRetPh.Clear();
        stkRetPh = null;

        // hsDisables is static, so clearing it here clears it for every reader.
        if (hsDisables != null)
        {
            hsDisables.Clear();
            hsDisables = null;
        }
        strNomination = null;
        for (int i = 0; i < infobar_title.Length; ++i)
        {
            infobar_title[i] = null;
        }
        infobar_title = null;
        for (int i = 0; i < trainingOffBtn.Length; ++i)
        {
            trainingOffBtn[i] = null;
        }
        trainingOffBtn = null;
        btnCall = null;
        btnCallTex = null;
        btnShuffle = null;
        dicIconTex.Clear();
        dicIconTex = null;
        twcTimerRoot = null;
        commuselTimer = null;
        labChanceTime = null;
        eventpoint_top = null;
        eventpoint_title = null;
        eventpoint_point = null;
        eventpoint_twcsnd = null;
        telop_norma = null;
        lstUpdateFuncs.Clear();
        lstUpdateFuncs = null;
        // goTelop exists only while the reward telop started by UpdateDispRewards is on screen.
        if (goTelop != null)
        {
            Destroy(goTelop);
        }
        rwdwin_card = null;
        rwdwin_item = null;
        m_bcCP = null;
    }

    #region COMMON
    /// <summary>
    /// Static, so whatever value it holds when the scene starts decides the flow; nothing in this
    /// class assigns it.
    /// </summary>
    public static CommuSelCtrl3.Mode mode;
    /// <summary>
    /// Selects the flow. Commu uses phases 5–407, Training 1005–1022, Comment 2005–2022, and Event
    /// 3005–3030 together with the shared gift, boost and payment phases.
    /// </summary>
    public enum Mode
    {
        Commu,
        Training,
        Event,
        Comment,
    }
    /// <summary>
    /// Runs before Start. It builds charStats from the three inspector arrays, so it must run
    /// before any phase indexes a slot.
    /// </summary>
    private void Awake()
    {
        // In Commu mode the m_bcCP collider is switched off when one is assigned.
        if (mode == Mode.Commu && m_bcCP != null)
        {
            m_bcCP.enabled = false;
        }
        SceneLoader.s_inst.FadeIn(0f);
        charStats = new CommuSel_CS[3][] { charStat0, charStat1, charStat2 };
        // The loading GUI is switched on inside the callback given to LoadingTC.BeginTC, so it
        // appears when that transition calls back.
        LoadingTC.s_inst.BeginTC(() =>
        {
            SceneLoader.s_inst.LoadingGUIOn(true);
        });
    }
    /// <summary>
    /// Chooses the title, music and shortcut location for the mode, then initialises the load-bar
    /// counters.
    /// </summary>
    private void Start()
    {
        tutoProg = Tutorial.GetProgress();
        switch (mode)
        {
            case Mode.Commu:
                // infobar_title_idx records the title shown for the mode. The gift and boost lists
                // hide it and show titles 1 and 5, and button_back restores it. Commu keeps title
                // 0, which the other modes switch off.
                infobar_title_idx = 0;
                bgm = bgm_commu;
                // CheckSC and NotifySC are registered for every mode. Commu registers at the Commu
                // location; the other modes register at Event and also set a mission phase.
                ShortCutCtrl.SetUp(ShortCutCtrl.Location.Commu, CheckSC, NotifySC);
                break;
            case Mode.Training:
                infobar_title_idx = 2;
                infobar_title[0].SetActive(false);
                infobar_title[2].SetActive(true);
                bgm = bgm_training;
                ShortCutCtrl.SetUp(ShortCutCtrl.Location.Event, CheckSC, NotifySC);
                ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.Training);
                break;
            case Mode.Comment:
                infobar_title_idx = 3;
                infobar_title[0].SetActive(false);
                infobar_title[3].SetActive(true);
                bgm = bgm_comment;
                ShortCutCtrl.SetUp(ShortCutCtrl.Location.Event, CheckSC, NotifySC);
                ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.Comment);
                break;
            case Mode.Event:
                infobar_title_idx = 4;
                infobar_title[0].SetActive(false);
                infobar_title[4].SetActive(true);
                bgm = bgm_event;
                ShortCutCtrl.SetUp(ShortCutCtrl.Location.Event, CheckSC, NotifySC);
                ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.CommuEvent);
                break;
        }
        // The bar starts from SceneLoader's current percentage. With progTS_c and progTS_c0 both
        // 0, the UpdateLoadProgress call below returns at once; each later finished step advances
        // the bar.
        progOrg = SceneLoader.s_inst.GetProgressPersent();
        progCur = progOrg;
        progTS_c = 1;
        progTS_c0 = 0;
        progTS_c = 0;
        progTS_t = 14;
        progTS_t0 = 9;
        UpdateLoadProgress();
    }
    /// <summary>
    /// Load-bar state. progCur is the shown percentage, progTS_c the steps done, progTS_c0 the
    /// steps already reported, progTS_t the expected total, and progTS_t0 the steps before the
    /// script's own loading.
    /// </summary>
    private int progOrg;
    private int progCur;
    private int progTS_c0;
    private int progTS_c;
    private int progTS_t = 14;
    private int progTS_t0 = 9;
    /// <summary>
    /// Moves progCur toward 100 by the share of remaining steps finished since the last call.
    /// Example: progCur 40, progTS_c0 0, progTS_c 1, progTS_t 14 gives 60 × 1/14 × 0.9 = 3.86, cast
    /// to 3, so the bar shows 43. Without fl, the 0.9 factor keeps the bar short of 100. With fl
    /// true and every remaining step done, progSub equals progTS_t − progTS_c0 and the bar reaches
    /// exactly 100.
    /// </summary>
    private void UpdateLoadProgress(bool fl = false)
    {
        int progSub = progTS_c - progTS_c0;
        // No step finished since the last report, so the bar is left unchanged.
        if (progSub == 0)
        {
            return;
        }
        if (fl)
        {
            progCur += (int)((100 - progCur) * (progSub * 1f / (progTS_t - progTS_c0)));
        }
        else
        {
            progCur += (int)((100 - progCur) * (progSub * 1f / (progTS_t - progTS_c0)) * 0.9f);
        }
        SceneLoader.s_inst.UpdateProgress(progCur);
        // Marks these steps as reported, so the next call counts only new ones.
        progTS_c0 = progTS_c;
    }
    /// <summary>
    /// Per-frame callbacks run at the end of Update: the background shader, the point counter, the
    /// rewards and the chance-time announcement. A linked list lets a callback remove itself while
    /// the list is being walked.
    /// </summary>
    LinkedList<System.Action> lstUpdateFuncs = new LinkedList<System.Action>();
    /// <summary>
    /// Steps the phase machine once per frame, then updates the Event chance-time timer, then runs
    /// the registered callbacks.
    /// </summary>
    private void Update()
    {
        switch (ph)
        {
            case 0:
                {
                    // ph moves to 1 first, so the start coroutine is launched once. ph stays at 1
                    // until the coroutine's callback assigns the next phase.
                    ++ph;
                    switch (mode)
                    {
                        case Mode.Commu:
                            StartCoroutine(StartSA(() =>
                            {
                                // On a failed request the dialog's close leads back to
                                // MyPageV2Kicker instead of continuing with setup.
                                if (epSt != 0)
                                {
                                    MsgDlg.OpenBg();
                                    MsgDlgCore.TextData td = ErrDlg.FindSAErr(epSt);
                                    ErrDlg.Open(td, (ret) =>
                                    {
                                        MsgDlg.CloseBg();
                                        SceneLoader.s_inst.FadeOut(0f);
                                        UnityEngine.SceneManagement.SceneManager.LoadScene("MyPageV2Kicker");
                                    }, true);
                                }
                                else
                                {
                                    // In a tutorial, buttons are disabled and tutorial commands
                                    // are added before setup runs.
                                    if (tutoProg != null)
                                    {
                                        BtnHolder.SetActiveAll(false);
                                        TutorialADV.AddCmds();
                                    }
                                    ph = 5;
                                }
                            }));
                            break;
                        case Mode.Training:
                            StartCoroutine(StartSA_mT(() =>
                            {
                                if (epSt != 0)
                                {
                                    MsgDlg.OpenBg();
                                    MsgDlgCore.TextData td = ErrDlg.FindSAErr(epSt);
                                    ErrDlg.Open(td, (ret) =>
                                    {
                                        MsgDlg.CloseBg();
                                        SceneLoader.s_inst.FadeOut(0f);
                                        UnityEngine.SceneManagement.SceneManager.LoadScene("Mission_Top3");
                                    }, true);
                                }
                                else
                                {
                                    ph = 1005;
                                }
                            }));
                            break;
                        case Mode.Comment:
                            StartCoroutine(StartSA_mC(() =>
                            {
                                if (epSt != 0)
                                {
                                    MsgDlg.OpenBg();
                                    MsgDlgCore.TextData td = ErrDlg.FindSAErr(epSt);
                                    ErrDlg.Open(td, (ret) =>
                                    {
                                        MsgDlg.CloseBg();
                                        SceneLoader.s_inst.FadeOut(0f);
                                        UnityEngine.SceneManagement.SceneManager.LoadScene("Mission_Top3");
                                    }, true);
                                }
                                else
                                {
                                    ph = 2005;
                                }
                            }));
                            break;
                        case Mode.Event:
                            // Event start reports its status through the argument rather than
                            // epSt, because StartSA_mE can also fail with 9999 when the response
                            // has no communities.
                            StartCoroutine(StartSA_mE((int statcode) =>
                            {
                                if (statcode != 0)
                                {
                                    MsgDlg.OpenBg();
                                    MsgDlgCore.TextData td = ErrDlg.FindSAErr(statcode);
                                    ErrDlg.Open(td, (ret) =>
                                    {
                                        MsgDlg.CloseBg();
                                        SceneLoader.s_inst.FadeOut(0f);
                                        UnityEngine.SceneManagement.SceneManager.LoadScene("Mission_Top3");
                                    }, true);
                                }
                                else
                                {
                                    ph = 3005;
                                }
                            }));
                            break;
                    }
                }
                break;
            case 5:
                // ph becomes 6, a waiting phase; the callback chain below moves it on.
                ++ph;
                // Loads the effect table, then the per-character effects and icons, and only after
                // both starts the script and the music.
                StartCoroutine(SetUp(() =>
                {
                    StartCoroutine(SetUpFx(() =>
                    {
                        ADVCore.LoadWatchOn();
                        // Touches are ignored until phase 7 sees the opening fade finish.
                        ADVCmds.touchIgnore = true;

                        // Without a tutorial, the script's end (a character chosen) leads to phase
                        // 20.
                        if (tutoProg == null)
                        {
                            adv.StartScript(() =>
                            {
                                ph = 20;
                            });
                        }
                        else
                        {
                            // In a tutorial, the end can arrive from adv or from TutorialADV.
                            // Whichever fires first empties the other's callback, so phase 21 is
                            // entered once.
                            ADVCore.ChangeMode(ADVCore.Mode.TUTORIAL, () =>
                            {
                                adv.endAct = () =>
                                {
                                    TutorialADV.s_endAct = () =>
                                    {
                                    };
                                    ph = 21;
                                };
                                TutorialADV.s_endAct = () =>
                                {
                                    adv.endAct = () =>
                                    {
                                    };
                                    ph = 21;
                                };
                                TutorialADV.Step(tutoProg.m_no);
                            });
                        }
                        // Set right after the script is started; phase 7 then waits for its fade.
                        ph = 7;

                        SEADMan.PlayBGMDirect(bgm);
                    }));

                }));
                break;
            case 7:
                // Waits until the fade controller has played group 1 and stopped. Until then, the
                // load bar follows ADVCore's asset loading in the else branch.
                if (adv.fadeCtrl.plyGN == 1 && !adv.fadeCtrl.IsExec())
                {
                    ADVCmds.touchIgnore = false;
                    ph = 10;
                    // Places an effect over each shown character whose commu type has a loaded
                    // prefab. The list is clamped to the three layout slots; two ids, for example,
                    // use charStats[1][0] and charStats[1][1].
                    int len = jobj["communities"].Array.Length;
                    if (len > 3)
                    {
                        len = 3;
                    }
                    for (int i = 0; i < len; ++i)
                    {
                        string cid = jobj.GetArray("communities")[i].Str;
                        JSONObject cjo = ParamWatcher.charas.GetObject(cid);
                        string type = GetCommuTypeStr(cjo);

                        _Log(i + " " + cjo);
                        _Log(i + " " + "type " + type);

                        GameObject src;
                        // dicFx holds one prefab per commu type; a character whose type has none
                        // gets no effect.
                        if (dicFx.TryGetValue(type, out src))
                        {
                            // Setting Transform.parent keeps the world position. The prefab's
                            // local position and scale are therefore read first and written back
                            // after reparenting under the slot's fxPos.
                            GameObject v = Instantiate(src);
                            Vector3 lp = v.transform.localPosition;
                            Vector3 ls = v.transform.localScale;
                            v.transform.parent = charStats[len - 1][i].fxPos;
                            v.transform.localPosition = lp;
                            v.transform.localScale = ls;
                            // PlayGroup is sent with DontRequireReceiver, so a prefab without that
                            // handler raises no error.
                            v.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
                else
                {
                    // Maps ADVCore's counters onto the bar: steps done are its loadCnt on top of
                    // progTS_t0. While bLoadCount is true, the total is only ever raised, to one
                    // above loadMax + progTS_t0, which keeps the bar below 100. Once bLoadCount is
                    // false, the total is set exactly and the full fraction is applied.
                    progTS_c = ADVCore.s_inst.loadCnt + progTS_t0;
                    if (!ADVCore.s_inst.bLoadCount)
                    {
                        progTS_t = ADVCore.s_inst.loadMax + progTS_t0;
                    }
                    else if (ADVCore.s_inst.loadMax + progTS_t0 > progTS_t)
                    {
                        progTS_t = ADVCore.s_inst.loadMax + progTS_t0 + 1;
                    }
                    UpdateLoadProgress(!ADVCore.s_inst.bLoadCount);
                }
                break;
            // Idle while the script's selChara command waits for input. Button handlers and the
            // script's end callback leave this phase.
            case 10:
                break;
            // Undoes a nomination once the fade is idle. It removes the nominated character,
            // restores the original communities array, and rebuilds the screen through
            // ChangeCommunities, which returns to phase 7.
            case 15:
                if (!adv.fadeCtrl.IsExec())
                {
                    DestCommunities();

                    jobj["communities"] = jaCommunities;
                    nomination = null;
                    jobj["nomination"] = false;

                    ChangeCommunities(0);
                }
                break;
            #region COMMON_FAVORITE
            // Prepares the action menu for sel_chara. It fetches the character's presents, enables
            // the gift button when there are any, and enables boost only when enough CP is owned.
            case 20:
                {
                    bool fl = false;
                    JSONObject jo = ParamWatcher.charas.GetObject(sel_chara);
                    // For a character whose dp is not 100, the fx entry for its commu type decides
                    // fl, which is then passed to ParamWatcher.GetPresent.
                    if ((int)jo.GetNumber("dp") != 100)
                    {
                        string type = GetCommuTypeStr(ParamWatcher.charas.GetObject(sel_chara));
                        CommuSel_FxSet.fxdata fxd;
                        if (fxset.dic.TryGetValue(type, out fxd))
                        {
                            fl = fxd.dontPresent;
                        }
                    }
                    // The previous array is emptied before it is replaced.
                    if (jaPresent != null)
                    {
                        jaPresent.Clear();
                    }
                    jaPresent = ParamWatcher.GetPresent(sel_chara, fl);
                    _Log(jaPresent.ToString());

                    select_root.SetActive(true);

                    bool fl0 = jaPresent.Length == 0;
                    if (!fl0)
                    {
                        gift_button.gameObject.GetComponent<BtnElem>().SetActive(true);
                    }
                    else
                    {
                        gift_button.gameObject.GetComponent<BtnElem>().SetActive(false);
                    }

                    // Boost needs at least two multiples of require_cp after the call cost of an
                    // active nomination is set aside. Example: cp 50, require_cp 20 and
                    // call_require_count 5 give 20 × 2 + 5 = 45 ≤ 50, so boost is enabled. A
                    // require_cp of 0 disables it.
                    int cp = ParamWatcher.player2.cp;
                    int req_cp = (int)ParamWatcher.charas[sel_chara].Obj.GetNumber("require_cp");
                    int deduct_cp = 0;
                    if (!string.IsNullOrEmpty(nomination))
                    {
                        deduct_cp = (int)jobj.GetNumber("call_require_count");
                    }
                    if (req_cp > 0 && req_cp * 2 + deduct_cp <= cp)
                    {
                        boost_button.gameObject.GetComponent<BtnElem>().SetActive(true);
                    }
                    else
                    {
                        boost_button.gameObject.GetComponent<BtnElem>().SetActive(false);
                    }

                    // Phase 30 is the menu with the gift, boost and commu buttons.
                    ph = 30;
                }
                break;
            #endregion
            #region TUTO
            // Tutorial form of phase 20. It shows the menu and, when TutorialADV has a valid next
            // script, clears both end callbacks and jumps to that script tag.
            case 21:
                select_root.SetActive(true);
                _Log("" + TutorialADV.s_nextScript);
                if (TutorialADV.s_nextScript != null)
                {
                    _Log("" + TutorialADV.s_nextScript.m_script + " " + TutorialADV.s_nextScript.m_tag);
                }
                if (TutorialADV.s_nextScript != null && TutorialADV.s_nextScript.IsValid())
                {
                    adv.endAct = () =>
                    {
                    };
                    TutorialADV.s_endAct = () =>
                    {
                    };
                    TutorialADV.ChangeTag(
                            TutorialADV.s_nextScript.m_script,
                            TutorialADV.s_nextScript.m_tag);
                }
                ph = 30;
                break;
            #endregion
            // Back from the menu: once the fade ends, the info panels and buttons return and the
            // script restarts for a new choice. ph is incremented and then overwritten with 10, so
            // the waiting phase is 10, and the script's end leads to 20 again.
            case 35:
                if (!adv.fadeCtrl.IsExec())
                {
                    ++ph;
                    DispInfo(true);
                    DispBtn(true);
                    select_root.SetActive(false);

                    adv.StartScript(() =>
                    {
                        ph = 20;
                    });
                    ph = 10;
                }
                break;
            #region COMMON
            // Builds one gift entry per present, named gift_0000, gift_0001 and so on. CBButton
            // parses that number back to find the present. ph then becomes 41, the only phase that
            // accepts gift clicks.
            case 40:
                {
                    gift_root.SetActive(true);
                    infobar_title[1].SetActive(true);
                    infobar_title[infobar_title_idx].SetActive(false);

                    for (int i = 0; i < jaPresent.Length; ++i)
                    {
                        GameObject v = Instantiate(this.giftbase);
                        Vector3 ls = v.transform.localScale;
                        v.transform.parent = this.gift_grid.gameObject.transform;
                        v.transform.localRotation = Quaternion.identity;
                        v.transform.localScale = ls;
                        v.name = string.Format("gift_{0:0000}", i);
                        lstGiftBtn.Add(v);

                        GiftBase gbase = v.GetComponent<GiftBase>();
                        Texture2D tex;
                        // The icon comes from dicIconTex, filled by SetUpFx or SetUp_mE; a missing
                        // key leaves tex null.
                        dicIconTex.TryGetValue(jaPresent[i].Obj.GetString("assetname"), out tex);
                        if (mode == Mode.Commu)
                        {
                            // In Commu mode, OK, DPMax and LvMax entries are passed as enabled,
                            // because CBButton can still use them after a dialog. Special, Outside
                            // and Error entries are passed as disabled.
                            CommuSelCtrl3.CheckPresentResult retv = CheckPresent(sel_chara, jaPresent[i].Obj);
                            gbase.SetData(jaPresent[i].Obj, base.gameObject, tex, "CBButton", retv == CommuSelCtrl3.CheckPresentResult.OK || retv == CommuSelCtrl3.CheckPresentResult.DPMax || retv == CommuSelCtrl3.CheckPresentResult.LvMax);
                        }
                        else
                        {
                            gbase.SetData_mE(jaPresent[i].Obj, base.gameObject, tex, "CBButton");
                        }
                    }
                    this.gift_grid.Reposition();
                    this.scrollview.ResetPosition();
                    ++ph;
                }
                break;
            // Lists boost multiples from the largest affordable one down to 1. Example: cp 50, no
            // nomination, require_cp 20 gives cpcnt = 50 / 20 = 2, so there are entries for 2 and
            // 1.
            case 50:
                {
                    int cp = ParamWatcher.player2.cp;
                    int req_cp = (int)ParamWatcher.charas[sel_chara].Obj.GetNumber("require_cp");
                    int deduct_cp = 0;
                    if (!string.IsNullOrEmpty(nomination))
                    {
                        deduct_cp = (int)jobj.GetNumber("call_require_count");
                    }

                    int cpcnt = (cp - deduct_cp) / req_cp;

                    ADVComuSel.s_inst.boost_ex_root.SetActive(true);
                    gift_root.SetActive(true);
                    infobar_title[5].SetActive(true);
                    infobar_title[infobar_title_idx].SetActive(false);

                    for (int i = cpcnt; i > 0; --i)
                    {
                        GameObject v = Instantiate(boostbase);
                        Vector3 ls = v.transform.localScale;
                        v.transform.parent = this.gift_grid.gameObject.transform;
                        v.transform.localRotation = Quaternion.identity;
                        v.transform.localScale = ls;
                        // Encodes i as 999 − i. With i counting down, the names rise: boost_0997
                        // for 2, then boost_0998 for 1. CBButton reverses this arithmetic.
                        v.name = string.Format("boost_{0:0000}", 999 - i);
                        lstBoostBtn.Add(v);

                        BoostBase gbase = v.GetComponent<BoostBase>();
                        if (mode == Mode.Commu)
                        {
                            gbase.SetData(req_cp, i, base.gameObject, "CBButton", true);
                        }
                        else
                        {
                            gbase.SetData_mE(req_cp, i, base.gameObject, "CBButton");
                        }
                    }
                    this.gift_grid.Reposition();
                    this.scrollview.ResetPosition();
                    ++ph;
                }
                break;
            // Leaves the screen once the fade ends. Commu returns to MyPageV2Kicker. Event first
            // releases the cached event data. Event, Training and Comment go to MyPageV2Kicker
            // when the mv2kNext key exists, otherwise to Mission_Top3 with the matching tab saved.
            case 100:
                if (!adv.fadeCtrl.IsExec())
                {
                    SceneLoader.s_inst.FadeOut(0f);
                    switch (mode)
                    {
                        case Mode.Commu:
                            SEADMan.StopBGM();
                            UnityEngine.SceneManagement.SceneManager.LoadScene("MyPageV2Kicker");
                            break;
                        case Mode.Event:
                            PointCommu.Dest();
                            joEvent.Clear();
                            joEvent = null;
                            eventInfo = null;
                            eventInfo2 = null;
                            if (PlayerPrefs.HasKey("mv2kNext"))
                            {
                                UnityEngine.SceneManagement.SceneManager.LoadScene("MyPageV2Kicker");
                            }
                            else
                            {
                                Mission_Top2.s_ListMode = Mission_Top2.ListMode.LM_EVENT;
                                Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Events);
                                UnityEngine.SceneManagement.SceneManager.LoadScene("Mission_Top3");
                            }
                            break;
                        case Mode.Training:
                        case Mode.Comment:
                            if (PlayerPrefs.HasKey("mv2kNext"))
                            {
                                UnityEngine.SceneManagement.SceneManager.LoadScene("MyPageV2Kicker");
                            }
                            else
                            {
                                Mission_Top2.s_ListMode = Mission_Top2.ListMode.LM_EVENT;
                                Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Training);
                                UnityEngine.SceneManagement.SceneManager.LoadScene("Mission_Top3");
                            }
                            break;
                    }
                }
                break;
            // Shortcut jump, entered from NotifySC or after a successful BP recovery. It stops the
            // music, drops the event data in Event mode, and lets ShortCutCtrl.Jump choose the
            // destination.
            case 101:
                if (!adv.fadeCtrl.IsExec())
                {
                    SceneLoader.s_inst.FadeOut(0.2f);
                    SEADMan.StopBGM();
                    switch (mode)
                    {
                        case Mode.Commu:
                            break;
                        case Mode.Event:
                            PointCommu.Dest();
                            joEvent.Clear();
                            joEvent = null;
                            break;
                        default:
                            break;
                    }
                    ShortCutCtrl.Jump();
                }
                break;
            // Entered from OnClickCP. It stores mv2kNext and mv2kBack in PlayerPrefs for the mode
            // before loading MyPageV2Kicker; Commu has no case here.
            case 102:
                if (!adv.fadeCtrl.IsExec())
                {
                    SceneLoader.s_inst.FadeOut(0.2f);
                    SEADMan.StopBGM();
                    switch (mode)
                    {
                        case Mode.Event:
                            PointCommu.Dest();
                            joEvent.Clear();
                            joEvent = null;
                            eventInfo = null;
                            eventInfo2 = null;
                            PlayerPrefs.SetString("mv2kNext", "CommuSelect");
                            PlayerPrefs.SetString("mv2kBack", "CommuEventSelect");
                            UnityEngine.SceneManagement.SceneManager.LoadScene("MyPageV2Kicker");
                            break;
                        case Mode.Training:
                            PlayerPrefs.SetString("mv2kNext", "CommuSelect");
                            PlayerPrefs.SetString("mv2kBack", "TrainingSelect");
                            UnityEngine.SceneManagement.SceneManager.LoadScene("MyPageV2Kicker");
                            break;
                        case Mode.Comment:
                            PlayerPrefs.SetString("mv2kNext", "CommuSelect");
                            PlayerPrefs.SetString("mv2kBack", "CommentInpSelect");
                            UnityEngine.SceneManagement.SceneManager.LoadScene("MyPageV2Kicker");
                            break;
                    }
                }
                break;
            // Cost confirmation for a nominated character; ++ph parks the machine at 106 until the
            // dialog answers. Without call_item_type, the cost is one cp. With it, the type and
            // call_require_count come from jobj, and a cp cost also adds require_cp × boost_scale
            // for the communication itself.
            case 105:
                {
                    ++ph;
                    int owncnt, reqcnt;
                    string itemid;
                    int dedcnt = 0;
                    if (!jobj.ContainsKey("call_item_type"))
                    {
                        itemid = "cp";
                        owncnt = ParamWatcher.GetUseItemCountOwn(itemid);
                        reqcnt = 1;
                    }
                    else
                    {
                        itemid = jobj.GetString("call_item_type");
                        owncnt = ParamWatcher.GetUseItemCountOwn(itemid);
                        reqcnt = (int)jobj.GetNumber("call_require_count");
                        if (itemid == "cp")
                        {
                            dedcnt = (int)ParamWatcher.charas[sel_chara].Obj.GetNumber("require_cp");
                            dedcnt *= boost_scale;
                        }
                    }
                    // Example: 100 cp owned, call_require_count 10, require_cp 20, boost_scale 2
                    // gives dedcnt 40 and a total of 50 ≤ 100. The commutop_1_2 dialog is then
                    // filled with 100, 50, 10, 40 and 50.
                    if (owncnt >= reqcnt + dedcnt)
                    {
                        MsgDlgCore.TextData textData;

                        if (itemid == "jewel")
                        {
                            textData = MsgDlg.Find("commutop_1");
                            textData.m_message = string.Format(textData.m_message, owncnt, owncnt - reqcnt, reqcnt);
                        }
                        else if (itemid == "cp")
                        {
                            textData = MsgDlg.Find("commutop_1_2");
                            textData.m_message = string.Format(textData.m_message, owncnt,owncnt-(reqcnt+dedcnt), reqcnt,dedcnt,(reqcnt+dedcnt));
                        }
                        else
                        {
                            textData = MsgDlg.Find("commutop_1_1");
                            textData.m_message = string.Format(textData.m_message, owncnt, owncnt - reqcnt, reqcnt, ParamWatcher.GetItemNameStr(itemid));
                        }

                        MsgDlg.Open(textData,
                            (ret) =>
                            {
                                MsgDlg.Close();
                                // Button 0 cancels and pops the phase pushed by the caller. Button
                                // 1 confirms and goes to the fade in phase 110.
                                switch (ret)
                                {
                                    case 0:
                                        MsgDlg.CloseBg();
                                        ADVCmds.touchIgnore = false;
                                        ph = stkRetPh.Pop();
                                        break;
                                    case 1:
                                        MsgDlg.CloseBg();
                                        ph = 110;
                                        break;
                                }
                            }, false);
                    }
                    else
                    {
                        MsgDlgCore.TextData textData;

                        if (itemid == "jewel")
                        {
                            textData = MsgDlg.Find("commutop_2");
                            textData.m_message = string.Format(textData.m_message, owncnt, reqcnt);
                        }
                        else
                        {
                            textData = MsgDlg.Find("commutop_2_1");
                            textData.m_message = string.Format(textData.m_message, owncnt, reqcnt, ParamWatcher.GetItemNameStr(itemid));
                        }

                        MsgDlg.Open(textData,
                            (ret) =>
                            {
                                MsgDlg.Close();
                                // When the player is short, button 1 opens the shop and pushes
                                // 105, so the check repeats after the shop closes.
                                switch (ret)
                                {
                                    case 0:
                                        MsgDlg.CloseBg();
                                        ADVCmds.touchIgnore = false;
                                        ph = stkRetPh.Pop();
                                        break;
                                    case 1:
                                        ph = 400;
                                        stkRetPh.Push(105);
                                        break;
                                }
                            }, false);
                    }
                }
                break;
            // Fades out, then after the fade sends the choice: SelectSA in Commu mode, SelectSA_mE
            // otherwise. Both lead to phase 115 unless SelectSA_mE assigns ph itself.
            case 110:
                adv.fadeCtrl.Play(2);
                ++ph;
                break;
            case 111:
                if (!adv.fadeCtrl.IsExec())
                {
                    SEADMan.StopBGM();
                    ++ph;
                    if (mode == CommuSelCtrl3.Mode.Commu)
                    {
                        StartCoroutine(SelectSA(() =>
                        {
                            ph = 115;
                        }));
                    }
                    else
                    {
                        StartCoroutine(SelectSA_mE(() =>
                        {
                            ph = 115;
                        }));
                    }
                }
                break;
            // Handles the result of the send. On an error, the music and fade come back and phase
            // 130 returns to the list or menu. On success, the ADVCtrl statics name the scene to
            // return to and CommuMain is loaded; in a tutorial the progress is saved first and
            // phase 120 loads it.
            case 115:
                ++ph;
                if (epSt != 0)
                {
                    MsgDlgCore.TextData textData = ErrDlg.FindSAErr(epSt);
                    ErrDlg.Open(textData, (ret) =>
                    {
                        SEADMan.PlayBGMDirect(bgm);
                        adv.fadeCtrl.Play(1);
                        ph = 130;
                    }, true);
                }
                else
                {
                    if (tutoProg == null)
                    {
                        if (mode == CommuSelCtrl3.Mode.Commu)
                        {
                            ADVCtrl.nextScene = "CommuSelect3";
                            ADVCtrl.isNormalCommu = true;
                        }
                        else
                        {
                            ADVCtrl.nextScene = "CommuEventSelect";
                            ADVCtrl.isCommuEvent = true;
                        }
                        ADVCtrl.skip_btn_on = false;
                        UnityEngine.SceneManagement.SceneManager.LoadScene("CommuMain");
                    }
                    else
                    {
                        Tutorial.SaveAndCheckNext(() =>
                        {
                            ph = 120;
                        });
                    }
                }
                break;
            case 120:
                {
                    ADVCtrl.isNormalCommu = true;
                    ADVCtrl.skip_btn_on = false;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("CommuMain");
                }
                break;
            // Returns to where the player was: the boost list (51), the gift list (41), or the
            // menu (30 in Commu, 3030 in other modes).
            case 130:
                if (!adv.fadeCtrl.IsExec())
                {
                    if (mode == Mode.Commu)
                    {
                        ph = isBoost ? 51 : (isGift ? 41 : 30);
                    }
                    else
                    {
                        ph = isBoost ? 51 : (isGift ? 41 : 3030);
                    }
                }
                break;
            #endregion
            #region COMMU
            // Shuffle confirmation, comparing owned shuffle items with the required count.
            // Confirming fades out and goes to 210; cancelling or a shortfall returns to 10.
            case 200:
                {
                    ++ph;
                    string itemname = ParamWatcher.GetUseItemName("commu_shuffle");
                    int owncnt = ParamWatcher.GetUseItemCountOwn(itemname);
                    int reqcnt = ParamWatcher.GetUseItemCount("commu_shuffle");
                    if (owncnt >= reqcnt)
                    {
                        MsgDlgCore.TextData textData = MsgDlg.Find("commutop_0");
                        textData.m_message = string.Format(textData.m_message, owncnt, owncnt - reqcnt, reqcnt, ParamWatcher.GetItemNameStr(itemname));
                        MsgDlg.Open(textData,
                            (ret) =>
                            {
                                MsgDlg.Close();
                                switch (ret)
                                {
                                    case 0:
                                        {
                                            MsgDlg.CloseBg();
                                            ADVCmds.touchIgnore = false;
                                            ph = 10;
                                        }
                                        break;
                                    case 1:
                                        {
                                            adv.fadeCtrl.Play(2);
                                            ph = 210;
                                        }
                                        break;
                                }
                            }, false);
                    }
                    else
                    {
                        MsgDlgCore.TextData textData = MsgDlg.Find("commutop_3");
                        textData.m_message = string.Format(textData.m_message, owncnt, reqcnt, ParamWatcher.GetItemNameStr(itemname));
                        MsgDlg.Open(textData,
                            (ret) =>
                            {
                                MsgDlg.Close();
                                MsgDlg.CloseBg();
                                ADVCmds.touchIgnore = false;
                                ph = 10;
                            }, false);
                    }
                }
                break;
            // After the fade, removes every listed character (fl true) and runs ShuffleSA, which
            // spends the item and reloads the communities.
            case 210:
                if (!adv.fadeCtrl.IsExec())
                {
                    ++ph;
                    MsgDlg.CloseBg();
                    DestCommunities(true);
                    StartCoroutine(ShuffleSA(() =>
                    {
                        if (epSt != 0)
                        {
                            MsgDlg.OpenBg();
                            MsgDlgCore.TextData td = ErrDlg.FindSAErr(epSt);
                            // jobj is null here when the item was spent but the reload in StartSA
                            // failed. The dialog then relabels its buttons, and button 0 leaves
                            // while button 1 retries phase 210. With jobj still set, the item call
                            // itself failed and the unchanged list is rebuilt in 250.
                            if (jobj == null)
                            {
                                td.m_button1 = "閉じる";
                                td.m_button2 = "リトライ";
                            }
                            ErrDlg.Open(td, (ret) =>
                            {
                                MsgDlg.CloseBg();
                                if (jobj != null)
                                {
                                    ph = 250;
                                }
                                else
                                {
                                    switch (ret)
                                    {
                                        case 0:
                                            {
                                                SceneLoader.s_inst.FadeOut(0f);
                                                UnityEngine.SceneManagement.SceneManager.LoadScene("MyPageV2Kicker");
                                            }
                                            break;
                                        case 1:
                                            {
                                                ph = 210;
                                            }
                                            break;
                                    }
                                }
                            }, true);
                        }
                        else
                        {
                            ph = 250;
                        }
                    }));
                }
                break;
            // Rebuilds the screen for the new or unchanged list with no nomination.
            case 250:
                ++ph;
                nomination = null;
                jobj["nomination"] = false;

                ChangeCommunities(0);
                break;
            #region COMMON_NOMINATION
            // Opens CardSort additively to pick a character to call. Objects tagged DisableInShop
            // are hidden. The current nomination and a set of ids are left in static fields while
            // CardSort is open; the set holds ids already listed plus characters at level 0.
            case 300:
                {
                    if (SceneLoader.s_inst.IsFadeExec())
                    {
                        break;
                    }
                    disShopGOS = GameObject.FindGameObjectsWithTag("DisableInShop");
                    foreach (GameObject v in disShopGOS)
                    {
                        _Log("" + v.name);
                        v.SetActive(false);
                    }
                    strNomination = nomination;
                    hsDisables = new HashSet<string>();
                    foreach (JSONValue jv in jaCommunities)
                    {
                        string cid = jv.Str;
                        if (!hsDisables.Contains(cid))
                        {
                            hsDisables.Add(cid);
                        }
                    }
                    foreach (KeyValuePair<string, JSONValue> _kv in ParamWatcher.charas)
                    {
                        if ((int)_kv.Value.Obj.GetNumber("level") == 0)
                        {
                            hsDisables.Add(_kv.Key);
                        }
                    }
                    // CardSort's return callback stores the pick and CardSort's root object, then
                    // phase 305 waits for the fade.
                    CardSort.s_retAct = (GameObject go, string str) =>
                    {
                        SceneLoader.s_inst.FadeOut(0.2f);
                        nomination0 = str;
                        goShop = go;
                        ph = 305;
                    };
                    CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_COMMUCALL;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("CardSort", UnityEngine.SceneManagement.LoadSceneMode.Additive);
                    SceneLoader.s_inst.FadeIn(0.2f);
                    ++ph;
                }
                break;
            // Waits for the fade-in, then parks at 302 until the CardSort callback fires.
            case 301:
                if (SceneLoader.s_inst.IsFadeExec())
                {
                    break;
                }
                ++ph;
                break;
            // Closes CardSort: destroys its root, re-registers shortcuts and shows the hidden
            // objects. The pick decides the next step. "shortcut" jumps through NotifySC; empty
            // fades back through 306 to phase 10; anything else cancels the script and nominates
            // in 310.
            case 305:
                if (SceneLoader.s_inst.IsFadeExec())
                {
                    break;
                }
                Destroy(goShop);
                goShop = null;
                ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
                foreach (GameObject v in disShopGOS)
                {
                    v.SetActive(true);
                }
                disShopGOS = null;
                if (nomination0 == "shortcut")
                {
                    NotifySC();
                }
                else
                {
                    if (string.IsNullOrEmpty(nomination0))
                    {
                        SceneLoader.s_inst.FadeIn(0.2f);
                        ++ph;
                    }
                    else
                    {
                        ADVCore.CancelCmdAll();
                        ph = 310;
                    }
                }
                break;
            case 306:
                if (!SceneLoader.s_inst.IsFadeExec())
                {
                    ADVCmds.touchIgnore = false;
                    ph = 10;
                }
                break;
            // Entered from CBBtn when owned cp is below the call cost; closing the dialog returns
            // to phase 10.
            case 307:
                {
                    ++ph;
                    int owncnt = ParamWatcher.GetUseItemCountOwn("cp");
                    int reqcnt = (int)jobj.GetNumber("call_require_count");
                    string message = "commutop_4";
                    MsgDlgCore.TextData textData;

                    textData = MsgDlg.Find(message);
                    textData.m_message = string.Format(textData.m_message, owncnt, reqcnt);
                    MsgDlg.OpenBg();
                    MsgDlg.Open(textData,
                        (ret) =>
                        {
                            MsgDlg.Close();
                            MsgDlg.CloseBg();
                            ADVCmds.touchIgnore = false;
                            ph = 10;
                        }, false);
                }
                break;
            // Replaces the list with a one-entry array holding the new nomination. The previous
            // array is cleared only when it was itself a nomination array. The first time, it is
            // jaCommunities, which must survive for phase 15.
            case 310:
                {
                    ++ph;
                    DestCommunities();
                    if (!string.IsNullOrEmpty(nomination))
                    {
                        jobj["communities"].Array.Clear();
                    }
                    nomination = nomination0;
                    nomination0 = null;
                    JSONArray ja = new JSONArray();
                    ja.Add(nomination);
                    jobj["communities"] = ja;
                    SceneLoader.s_inst.FadeIn(0f);
                    adv.fadeCtrl.Play(2, 0f);
                    jobj["nomination"] = true;
                    ChangeCommunities(0);
                }
                break;
            #endregion
            #region COMMU_SHOP
            // Shop detour: fade out, then in 401 hide DisableInShop objects and load Shop
            // additively, with input blocked until the fade-in ends in 402. Shop.s_endAct sends ph
            // to 405. Phases 405–407 fade out, destroy the shop root, restore the objects, fade
            // in, and finally pop the phase saved on stkRetPh.
            case 400:
                {
                    SceneLoader.s_inst.FadeOut(0.2f);
                    ++ph;
                }
                break;
            case 401:
                if (SceneLoader.s_inst.IsFadeExec())
                {
                    break;
                }
                MsgDlg.CloseBg();
                disShopGOS = GameObject.FindGameObjectsWithTag("DisableInShop");
                foreach (GameObject v in disShopGOS)
                {
                    v.SetActive(false);
                }
                Shop.s_endAct = (shop) =>
                {
                    ph = 405;
                    goShop = shop.gameObject;
                };
                Shop.s_inpIgnore = true;
                UnityEngine.SceneManagement.SceneManager.LoadScene("Shop", UnityEngine.SceneManagement.LoadSceneMode.Additive);
                SceneLoader.s_inst.FadeIn(0.2f);
                ++ph;
                break;
            case 402:
                if (SceneLoader.s_inst.IsFadeExec())
                {
                    break;
                }
                Shop.s_inpIgnore = false;
                ++ph;
                break;
            case 405:
                SceneLoader.s_inst.FadeOut(0.2f);
                MsgDlg.OpenBg();
                Shop.s_inpIgnore = true;
                ++ph;
                break;
            case 406:
                if (SceneLoader.s_inst.IsFadeExec())
                {
                    break;
                }
                Destroy(goShop);
                Shop.s_inpIgnore = false;
                goShop = null;
                foreach (GameObject v in disShopGOS)
                {
                    v.SetActive(true);
                }
                disShopGOS = null;
                SceneLoader.s_inst.FadeIn(0.2f);
                ++ph;
                break;
            case 407:
                if (SceneLoader.s_inst.IsFadeExec())
                {
                    break;
                }
                ph = stkRetPh.Pop();
                break;
            #endregion
            #endregion
            #region TRAINING
            // Training setup. It hides the buttons listed in trainingOffBtn, loads the training
            // effect table and trainer effects, and starts the training script, whose end leads to
            // 1020.
            case 1005:
                for (int i = 0; i < trainingOffBtn.Length; ++i)
                {
                    trainingOffBtn[i].SetActive(false);
                }
                ++ph;
                StartCoroutine(SetUp_mT(() =>
                {
                    StartCoroutine(SetUpFx_mT(() =>
                    {
                        ADVCore.LoadWatchOn();
                        ADVCmds.touchIgnore = true;
                        adv.StartScript_mT(() =>
                        {
                            ph = 1020;
                        });
                        ph = 1007;
                        SEADMan.PlayBGMDirect(bgm);
                    }));
                }));
                break;
            // Same wait as phase 7, but tested on curGN. Effects are keyed by the trainer's
            // saervice_str and get no PlayGroup message.
            case 1007:
                if (adv.fadeCtrl.curGN == 1 && !adv.fadeCtrl.IsExec())
                {
                    ADVCmds.touchIgnore = false;
                    ph = 1010;
                    int len = jobj["trainers"].Array.Length;
                    if (len > 3)
                    {
                        len = 3;
                    }
                    for (int i = 0; i < len; ++i)
                    {
                        JSONObject jo = jobj.GetArray("trainers")[i].Obj;
                        string type;
                        if (!jo.TryGetString("saervice_str", out type))
                        {
                            continue;
                        }
                        GameObject src;
                        if (dicFx.TryGetValue(type, out src))
                        {
                            GameObject v = Instantiate(src);
                            Vector3 lp = v.transform.localPosition;
                            Vector3 ls = v.transform.localScale;
                            v.transform.parent = charStats[len - 1][i].fxPos;
                            v.transform.localPosition = lp;
                            v.transform.localScale = ls;
                        }
                    }
                }
                else
                {
                    progTS_c = ADVCore.s_inst.loadCnt + progTS_t0;
                    if (!ADVCore.s_inst.bLoadCount)
                    {
                        progTS_t = ADVCore.s_inst.loadMax + progTS_t0;
                    }
                    else if (ADVCore.s_inst.loadMax + progTS_t0 > progTS_t)
                    {
                        progTS_t = ADVCore.s_inst.loadMax + progTS_t0 + 1;
                    }
                    UpdateLoadProgress(!ADVCore.s_inst.bLoadCount);
                }
                break;
            // Phases 1020–1021 fade out; 1022 then checks sel_chara every frame until it is set.
            case 1020:
                adv.fadeCtrl.Play(2);
                ++ph;
                break;
            case 1021:
                if (!adv.fadeCtrl.IsExec())
                {
                    if (string.IsNullOrEmpty(sel_chara))
                    {
                        _Log("waiting...");
                    }
                    ++ph;
                }
                break;
            // Finds the trainer whose mst_chara_id, added in SetUpFx_mT, matches the choice, and
            // opens support selection for its trainer id. With no match, an error dialog sends the
            // player to training selection.
            case 1022:
                if (!string.IsNullOrEmpty(sel_chara))
                {
                    JSONArray ja = jobj.GetArray("trainers");
                    foreach (JSONValue jv in ja)
                    {
                        if (sel_chara == jv.Obj.GetString("mst_chara_id"))
                        {
                            SceneLoader.s_inst.FadeOut(0.2f);
                            Mission_Top2.s_selectQuest = jv.Obj.GetString("mst_trainer_id");
                            BattleInfo2.s_inst.SetChapterDataForReplayVideo(jv.Obj.GetString("trainer_name"), (int)jv.Obj.GetNumber("trainer_lv"));
                            Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_SUPPORT;
                            UnityEngine.SceneManagement.SceneManager.LoadScene("Mission_SupportSelect");
                            return;
                        }
                    }
                    ++ph;
                    MsgDlg.OpenBg();
                    ErrDlg.Open("TrainingSelect_e0", (ret) =>
                    {
                        MsgDlg.CloseBg();
                        SceneLoader.s_inst.GoTrainingSelect();
                    });
                }
                break;
            #endregion
            #region COMMENT
            // Comment setup; SetUp_mC and SetUpFx_mC only set the place, the sound and the
            // load-bar totals.
            case 2005:
                for (int i = 0; i < trainingOffBtn.Length; ++i)
                {
                    trainingOffBtn[i].SetActive(false);
                }
                ++ph;
                StartCoroutine(SetUp_mC(() =>
                {
                    StartCoroutine(SetUpFx_mC(() =>
                    {
                        ADVCore.LoadWatchOn();
                        ADVCmds.touchIgnore = true;
                        adv.StartScript_mC(() =>
                        {
                            ph = 2020;
                        });
                        ph = 2007;
                        SEADMan.PlayBGMDirect(bgm);
                    }));
                }));
                break;
            case 2007:
                if (adv.fadeCtrl.curGN == 1 && !adv.fadeCtrl.IsExec())
                {
                    ADVCmds.touchIgnore = false;
                    ph = 2010;
                }
                else
                {
                    progTS_c = ADVCore.s_inst.loadCnt + progTS_t0;
                    if (!ADVCore.s_inst.bLoadCount)
                    {
                        progTS_t = ADVCore.s_inst.loadMax + progTS_t0;
                    }
                    else if (ADVCore.s_inst.loadMax + progTS_t0 > progTS_t)
                    {
                        progTS_t = ADVCore.s_inst.loadMax + progTS_t0 + 1;
                    }
                    UpdateLoadProgress(!ADVCore.s_inst.bLoadCount);
                }
                break;
            case 2020:
                adv.fadeCtrl.Play(2);
                ++ph;
                break;
            case 2021:
                if (!adv.fadeCtrl.IsExec())
                {
                    if (string.IsNullOrEmpty(sel_chara))
                    {
                        _Log("waiting...");
                    }
                    ++ph;
                }
                break;
            // Passes the topic's script URL, CP cost and title to ADVCtrl and loads CommuMain,
            // which is told to return to Mission_Top3 with the training tab saved.
            case 2022:
                if (!string.IsNullOrEmpty(sel_chara))
                {
                    {
                        string url = NetworkConfig.ScriptURL + jobj["topic"].Obj["script_url"].Str;
                        if (!string.IsNullOrEmpty(url))
                        {
                            ADVCtrl.s_htmlUrl = jobj["topic"].Obj["script_url"].Str;
                            ADVCtrl.talk_id = null;
                            ADVCtrl.bg_name = adv.bgName;
                            ADVCtrl.present = string.Empty;
                            ADVCtrl.present_rank = 1;
                            ADVCtrl.require_cp = (int)jobj["topic"].Obj["require_cp"].Number;
                            ADVCtrl.topic_title = jobj["topic"].Obj["title"].Str;
                        }
                        ADVCtrl.target = null;
                    }
                    Mission_Top2.s_ListMode = Mission_Top2.ListMode.LM_EVENT;
                    Mission_Top2.saveTabNo(Mission_Top2.selectTabNo.Training);
                    ADVCtrl.nextScene = "Mission_Top3";
                    ADVCtrl.skip_btn_on = false;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("CommuMain");
                    ++ph;
                }
                break;
            #endregion
            #region EVENT
            // Event setup. It also registers Update_BGEF to animate the background every frame.
            case 3005:
                for (int i = 0; i < trainingOffBtn.Length; ++i)
                {
                    trainingOffBtn[i].SetActive(false);
                }
                ++ph;
                StartCoroutine(SetUp_mE(() =>
                {
                    StartCoroutine(SetUpFx_mE(() =>
                    {
                        ADVCore.LoadWatchOn();
                        ADVCmds.touchIgnore = true;

                        // eventScriptMode, set by StartSA_mE, is 0 on a fresh entry and 1 on a
                        // return, unless a pending point commu reset it to 0.
                        adv.StartScript_mE(eventScriptMode, () =>
                        {
                            ph = 3020;
                        });

                        ph = 3007;
                        SEADMan.PlayBGMDirect(bgm);

                        bg_stop = false;
                        lstUpdateFuncs.AddLast(Update_BGEF);
                    }));
                }));
                break;
            // Waits for the opening fade and for the current command to be something other than
            // fadein. It then adds chance-time effects. If StartSA_mE found characters that cannot
            // be shown, their short names are listed in a dialog template chosen by their count,
            // and closing it leads to 3010.
            case 3007:
                if (adv.fadeCtrl.curGN == 1 && !adv.fadeCtrl.IsExec() && ADVCmds.jsonCmd.GetString("command") != "fadein")
                {
                    chanceTime1st = false;
                    SetFx_mE();

                    if (chara_undisp_cnt != 0)
                    {
                        MsgDlg.OpenBg();
                        MsgDlgCore.TextData textData = null;
                        switch (chara_undisp_cnt)
                        {
                            case 3:
                                textData = MsgDlg.Find("commu_event_n3");
                                textData.m_message = string.Format(textData.m_message, chara_undisp_sn[0], chara_undisp_sn[1], chara_undisp_sn[2]);
                                break;
                            case 2:
                                textData = MsgDlg.Find("commu_event_n2");
                                textData.m_message = string.Format(textData.m_message, chara_undisp_sn[0], chara_undisp_sn[1]);
                                break;
                            case 1:
                                textData = MsgDlg.Find("commu_event_n1");
                                textData.m_message = string.Format(textData.m_message, chara_undisp_sn[0]);
                                break;
                        }

                        MsgDlg.Open(textData,
                            (ret) =>
                            {
                                MsgDlg.CloseBg();
                                ph = 3010;

                            }, false);
                        // 3040 is a waiting phase; the dialog callback moves on.
                        ph = 3040;
                    }
                    else
                    {
                        ADVCmds.touchIgnore = false;
                        ph = 3010;
                    }

                }
                else
                {
                    progTS_c = ADVCore.s_inst.loadCnt + progTS_t0;
                    if (!ADVCore.s_inst.bLoadCount)
                    {
                        progTS_t = ADVCore.s_inst.loadMax + progTS_t0;
                    }
                    else if (ADVCore.s_inst.loadMax + progTS_t0 > progTS_t)
                    {
                        progTS_t = ADVCore.s_inst.loadMax + progTS_t0 + 1;
                    }
                    UpdateLoadProgress(!ADVCore.s_inst.bLoadCount);
                }
                break;
            // Same wait as 3007, without effects or the dialog.
            case 3008:
                if (adv.fadeCtrl.curGN == 1 && !adv.fadeCtrl.IsExec() && ADVCmds.jsonCmd.GetString("command") != "fadein")
                {
                    ADVCmds.touchIgnore = false;
                    ph = 3010;
                }
                break;
            // Fades out and loads CommuMain. SelectSA_mE and UpdateDispRewards set up ADVCtrl
            // before jumping here.
            case 3011:
                adv.fadeCtrl.Play(2);
                ++ph;
                break;
            case 3012:
                if (!adv.fadeCtrl.IsExec())
                {
                    ++ph;
                    SEADMan.StopBGM();
                    UnityEngine.SceneManagement.SceneManager.LoadScene("CommuMain");
                }
                break;
            // Script ended: shows the menu with the gift button disabled and waits in 3030.
            case 3020:
                select_root.SetActive(true);
                gift_button.gameObject.GetComponent<BtnElem>().SetActive(false);
                ph = 3030;
                break;
            #endregion
        }
        // Chance-time bookkeeping for Event mode. While chance time is active, once
        // commuselTimer.endTime has passed, the flag is cleared and the chance-time effects are
        // removed from slots whose entry has an exist key.
        if (mode == Mode.Event)
        {
            if (inChanceTime)
            {
                if ((commuselTimer.endTime - ParamWatcher.GetDateTimeUtcNow()).Ticks <= 0)
                {
                    inChanceTime = false;
                    ctc_t = 0f;
                    JSONArray communities = jobj["communities"].Array;
                    int num = communities.Length;
                    if (num > 3)
                    {
                        num = 3;
                    }
                    for (int i = 0; i < num; i++)
                    {
                        JSONObject jo = communities[i].Obj;
                        if (jo.ContainsKey("exist"))
                        {
                            // Children are detached before Destroy, so childCount drops at once.
                            // Destroy alone takes effect later in the frame, and the loop would
                            // not end.
                            while (charStats[num - 1][i].fxPos.childCount > 0)
                            {
                                Transform child = charStats[num - 1][i].fxPos.GetChild(0);
                                child.parent = null;
                                Object.Destroy(child.gameObject);
                            }
                        }
                    }
                }
            }
            else if (twcTimerRoot.gameObject.activeSelf)
            {
                // When chance time is off but the timer is still shown, it is hidden two seconds
                // into phase 3010 by playing group 3, and deactivated when that tween finishes.
                if (ph == 3010 && ctc_t < 2f)
                {
                    ctc_t += Time.deltaTime;
                    if (ctc_t >= 2f && twcTimerRoot.plyGN != 3)
                    {
                        twcTimerRoot.Play(3);
                    }
                }
                if (twcTimerRoot.plyGN == 3 && !twcTimerRoot.IsExec())
                {
                    twcTimerRoot.gameObject.SetActive(false);
                }
            }
        }
        // next is read before the call, so a callback can remove itself from the list without
        // breaking the walk.
        LinkedListNode<System.Action> cur = lstUpdateFuncs.First, next = null;
        while (cur != null)
        {
            next = cur.Next;
            cur.Value();
            cur = next;
        }
    }
    /// <summary>
    /// Returns the character's commu_special number as an integer string, or "0" when the key is
    /// missing. For example, 2.0 gives "2". The result keys fxset.dic and dicFx.
    /// </summary>
    private string GetCommuTypeStr(JSONObject jo)
    {
        double dv;
        if (!jo.TryGetNumber("commu_special", out dv))
        {
            return "0";
        }
        else
        {
            return string.Empty + (int)dv;
        }
    }
    /// <summary>
    /// Removes the listed characters and their effects before a rebuild. adv.DelChar gets true for
    /// the nominated character, or for every character when fl is set. Effects are collected in a
    /// queue and then destroyed, and each slot is hidden. The icon cache is emptied before unused
    /// assets are unloaded. With jobj null, only the command cancel runs.
    /// </summary>
    private void DestCommunities(bool fl = false)
    {
        ADVCore.CancelCmdAll();
        if (jobj != null)
        {
            JSONArray ja = jobj["communities"].Array;
            foreach (JSONValue jv in ja)
            {
                string cid = jv.Str;
                adv.DelChar(cid, cid == nomination | fl);
            }
            {
                int len = ja.Length;
                if (len > 3)
                {
                    len = 3;
                }
                for (int i = 0; i < len; ++i)
                {
                    CommuSel_CS cs = charStats[len - 1][i];
                    Queue<GameObject> que = new Queue<GameObject>();
                    for (int j = 0; j < cs.fxPos.childCount; ++j)
                    {
                        que.Enqueue(cs.fxPos.GetChild(j).gameObject);
                    }
                    while (que.Count != 0)
                    {
                        Destroy(que.Dequeue());
                    }
                    que.Clear();
                    cs.Disp(false);
                }
            }
            dicIconTex.Clear();
            Resources.UnloadUnusedAssets();
        }
    }
    /// <summary>
    /// Looks up the area master entry. When it is found, the entry is added to jobj under area and
    /// its name is shown; an unknown id leaves both unchanged.
    /// </summary>
    private void SetCommuAreaPlace(string place)
    {
        JSONObject placeJO = ParamWatcher.mst_community_area_array.GetJsonObject(place);
        if (placeJO != null)
        {
            jobj.Add("area", placeJO);
            labPlace.text = placeJO.GetString("name");
        }
    }

    /// <summary>
    /// Rebuilds the screen for the current jobj list. Mode 0 returns to phase 7, which places
    /// effects after the fade. Mode 1 places them at once and waits in phase 10. Either way, the
    /// script's end leads to phase 20.
    /// </summary>
    private void ChangeCommunities(int _mode)
    {
        SetCommuAreaPlace(jobj.GetString("mst_community_area_id"));
        StartCoroutine(SetUpFx(() =>
        {
            switch (_mode)
            {
                case 0:
                    ph = 7;
                    adv.StartScript(() =>
                    {
                        ph = 20;
                    });
                    break;
                case 1:
                    {
                        ADVCmds.touchIgnore = false;
                        ph = 10;
                        int len = jobj["communities"].Array.Length;
                        if (len > 3)
                        {
                            len = 3;
                        }
                        for (int i = 0; i < len; ++i)
                        {
                            string cid = jobj.GetArray("communities")[i].Str;
                            JSONObject cjo = ParamWatcher.charas.GetObject(cid);
                            string type = GetCommuTypeStr(cjo);

                            _Log(i + " " + cjo);
                            _Log(i + " type " + type);

                            GameObject src;
                            if (dicFx.TryGetValue(type, out src))
                            {
                                GameObject v = Instantiate(src);
                                Vector3 lp = v.transform.localPosition;
                                Vector3 ls = v.transform.localScale;
                                v.transform.parent = charStats[len - 1][i].fxPos;
                                v.transform.localPosition = lp;
                                v.transform.localScale = ls;
                                v.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                        adv.StartScript(() =>
                        {
                            ph = 20;
                        });
                    }
                    break;
            }
        }));
    }
    #endregion
    #region START
    /// <summary>
    /// Loads the Commu data into jobj and ParamWatcher, from the communities endpoint or, in a
    /// tutorial, from the JSON at m_json1Path. On an endpoint error it calls act at once, and the
    /// caller reads epSt; otherwise act is handed to adv.Init.
    /// </summary>
    private IEnumerator StartSA(System.Action act)
    {
        if (tutoProg == null)
        {
            yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.communities(), EpAct));
            if (epSt != 0)
            {
                act();
                yield break;
            }
            ParamWatcher.SetData(epTxt);

            jobj = JSONObject.Parse(epTxt);
        }
        else
        {
            if (string.IsNullOrEmpty(tutoProg.m_json1Path))
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
            yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(tutoProg.m_json1Path));

            ParamWatcher.SetData(SceneLoader.s_inst.m_loadedJson);

            jobj = SceneLoader.s_inst.m_loadedJson;
        }
        // nomination starts false, and jaCommunities keeps the original list for restoring after a
        // nomination.
        jobj.Add("nomination", false);
        jaCommunities = jobj.GetArray("communities");
        // With fewer than four entries in charas, the shuffle and call buttons are hidden and
        // locked.
        if (jobj.GetArray("charas").Length < 4)
        {
            btnShuffle.SetActive(false);
            btnShuffle.bLock = true;
            btnCall.SetActive(false);
            btnCall.bLock = true;
        }

        ++progTS_c;
        UpdateLoadProgress();

        adv.Init(act);
    }

    /// <summary>
    /// Sends the Commu choice: character, area, present id and count (1 when a present is chosen),
    /// call item type (empty without one), whether a nomination is active, and boost_scale. act is
    /// called whether or not the request succeeded, and phase 115 reads epSt. In a tutorial nothing
    /// is sent.
    /// </summary>
    private IEnumerator SelectSA(System.Action act)
    {
        if (tutoProg == null)
        {
            {
                ParamWatcher.ClearReward();

                string comu_cid = sel_chara;
                string comu_area = jobj.GetString("mst_community_area_id");
                string item_id = null;
                int item_num = 0;
                if (selpre != null)
                {
                    item_id = selpre.GetString("mst_item_id");
                    item_num = 1;
                }
                _Log(comu_cid + "; " + comu_area + ": " + item_id + ": " + item_num);
                string callitem;
                if (!jobj.ContainsKey("call_item_type"))
                {
                    callitem =  string.Empty;
                }
                else
                {
                    callitem = jobj.GetString("call_item_type");
                }
                yield return StartCoroutine(
                    EndPoints.s_inst.ExCall(
                        EndPoints.s_inst.community(
                            comu_cid,
                            comu_area,
                            item_id,
                            item_num,
                            callitem,
                            !string.IsNullOrEmpty(nomination),
                        boost_scale),
                        EpAct));

                if (epSt == 0)
                {
                    // The response is parsed twice. One copy is kept in ADVCtrl.start_jo; the
                    // other is read for the script settings and then cleared.
                    ADVCtrl.start_jo = JSONObject.Parse(epTxt);
                    ParamWatcher.SetData(ADVCtrl.start_jo);
                    JSONObject jo = JSONObject.Parse(epTxt);

                    string url = NetworkConfig.ScriptURL + jo.GetObject("community").GetString("script_url");
                    if (!string.IsNullOrEmpty(url))
                    {
                        ADVCtrl.s_htmlUrl = jo.GetObject("community").GetString("script_url");
                        ADVCtrl.talk_id = jo.GetString("talk_id");
                        ADVCtrl.bg_name = adv.bgName;
                        if (selpre != null)
                        {
                            ADVCtrl.present = selpre.GetString("name");
                            ADVCtrl.present_rank = (int)selpre.GetNumber("present_rank");
                            // A copy of the chosen present is added to ADVCtrl.optParams under
                            // present_data.
                            ADVCtrl.optParams.Add("present_data", new JSONObject(selpre));
                        }
                        else
                        {
                            ADVCtrl.present = string.Empty;
                            ADVCtrl.present_rank = 1;
                        }
                        ADVCtrl.target = sel_chara;
                    }
                    else
                    {
                        ADVCtrl.s_htmlUrl = null;
                    }

                    jo.Clear();
                    _Log(ADVCtrl.s_htmlUrl);
                }
            }
            act();
        }
        else
        {
            act();
        }
    }

    /// <summary>
    /// Spends a shuffle item, then reloads the list through StartSA with the same callback. If the
    /// item call fails, act runs with jobj untouched. After a success, jobj is set to null before
    /// the reload, which lets phase 210 tell the two failures apart.
    /// </summary>
    private IEnumerator ShuffleSA(System.Action act)
    {
        yield return StartCoroutine(
            EndPoints.s_inst.ExCall(
                EndPoints.s_inst.item_use("commu_shuffle", null, null), EpAct));
        if (epSt != 0)
        {
            act();
            yield break;
        }
        ParamWatcher.SetData(epTxt);
        if (jaCommunities != null)
        {
            jaCommunities.Clear();
            jaCommunities = null;
        }
        if (jobj != null)
        {
            jobj = null;
        }

        StartCoroutine(StartSA(act));
    }
    #endregion

    #region TRAINING

    /// <summary>
    /// Loads trainer data from the trainings endpoint into jobj. An error calls act at once;
    /// success hands act to adv.Init.
    /// </summary>
    private IEnumerator StartSA_mT(System.Action act)
    {
        {
            yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.trainings(), EpAct));
            if (epSt != 0)
            {
                act();
                yield break;
            }
            ParamWatcher.SetData(epTxt);
            jobj = JSONObject.Parse(epTxt);
        }

        ++progTS_c;
        UpdateLoadProgress();

        adv.Init(act);

    }
    #endregion
    #region COMMENT
    /// <summary>
    /// Requests the topic until the response contains one. Without a topic, a no_topic dialog is
    /// shown and the coroutine waits on fl1. Button 0 leaves for Mission_Top3; any other answer
    /// repeats the request.
    /// </summary>
    private IEnumerator StartSA_mC(System.Action act)
    {
        bool fl = true;
        while (fl)
        {
            yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.topic(), EpAct));
            if (epSt != 0)
            {
                act();
                yield break;
            }
            ParamWatcher.SetData(epTxt);
            jobj = JSONObject.Parse(epTxt);
            if (jobj.ContainsKey("topic"))
            {
                fl = false;
            }
            else
            {
                bool fl1 = true;
                MsgDlg.OpenBg();
                ErrDlg.Open("no_topic", (ret) =>
                {
                    fl1 = false;

                    MsgDlg.CloseBg();

                    switch (ret)
                    {
                        case 0:
                            SceneLoader.s_inst.FadeOut(0f);
                            UnityEngine.SceneManagement.SceneManager.LoadScene("Mission_Top3");
                            break;
                    }
                }, true);

                while (fl1)
                {
                    yield return null;
                }
            }
        }
        ++progTS_c;
        UpdateLoadProgress();

        adv.Init(act);
    }
    #endregion

    public GameObject telop_norma;

    #region EVENT
    /// <summary>
    /// Prepares Event data and chance-time state, reporting 0 or an error code through act. sd is
    /// the record saved locally through PointCommu. When GetData returns true, both chancetime
    /// fields get the current time in milliseconds since the Unix epoch and are saved.
    /// </summary>
    private IEnumerator StartSA_mE(System.Action<int> act)
    {
        // _eventNew keeps the entry state, because eventNew is cleared below once the endpoint
        // answers.
        bool _eventNew = eventNew;
        string event_id = eventInfo["mst_event_id"].Str;

        JSONObject sd;

        if (PointCommu.GetData(eventInfo, true))
        {
            sd = PointCommu.sd1;

            sd.Add("chancetime", ParamWatcher.GetDateTimeUtcNow().Subtract(ParamWatcher.unix_epoch).TotalMilliseconds);
            sd.Add("chancetime_l", ParamWatcher.GetDateTimeUtcNow().Subtract(ParamWatcher.unix_epoch).TotalMilliseconds);
            PointCommu.SaveData();
        }
        else
        {
            sd = PointCommu.sd1;
        }
        // A fresh entry calls the endpoint and caches the result in joEvent together with the
        // starting point count. A return from CommuMain reuses joEvent.
        if (eventNew)
        {
            yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.event_communities(event_id), EpAct));
            if (epSt != 0)
            {
                act(epSt);
                yield break;
            }
            jobj = JSONObject.Parse(epTxt);
            joEvent = jobj;
            ParamWatcher.SetData(jobj);
            eventpoint0 = GetEventPoint();

            eventNew = false;
        }
        else
        {
            jobj = joEvent;
        }

        JSONArray charas = jobj["charas"].Array;

        JSONArray ja;
        if (!jobj.TryGetArray("communities", out ja))
        {
            // A response without communities reports 9999 as its status.
            act(9999);
            yield break;
        }
        // At most two entries are checked. The exist flag is worked out once per entry and stored
        // in it, so it persists in joEvent: it is true when the character's commu_count in charas
        // is above 0. Characters with exist false have their short names collected for the dialog
        // in phase 3007.
        int cnt = jobj["communities"].Array.Length;
        if (cnt > 2)
        {
            cnt = 2;
        }
        chara_undisp_cnt = 0;
        for (int i = 0; i < cnt; ++i)
        {
            string cid = ja[i].Obj.GetString("mst_chara_id");

            if (!ja[i].Obj.ContainsKey("exist"))
            {
                ja[i].Obj.Add("exist", false);
                foreach (JSONValue jv in charas)
                {
                    if (cid == jv.Obj.GetString("mst_chara_id"))
                    {
                        if ((int)jv.Obj.GetNumber("commu_count") > 0)
                        {
                            ja[i].Obj["exist"] = true;
                        }
                        break;
                    }
                }
            }
            if (!ja[i].Obj.GetBoolean("exist"))
            {
                chara_undisp_sn[chara_undisp_cnt] = ParamWatcher.mst_chara_array.GetMaster(cid).shortName;
                ++chara_undisp_cnt;
            }
        }

        // eventScriptMode is 0 on a fresh entry and 1 on a return.
        this.eventScriptMode = 0;
        if (!_eventNew)
        {
            this.eventScriptMode = 1;
        }


        // A pending point commu, with every checked character present, jumps straight to CommuMain
        // on a fresh entry. On a return, its point is saved and the script mode goes back to 0.
        JSONObject joPC = PointCommu.GetPointCommu(eventInfo);
        if (joPC != null && chara_undisp_cnt == 0)
        {
            if (_eventNew)
            {
                ADVCtrl.SetUrl(joPC.GetString("script"));

                ADVCtrl.nextScene = "CommuEventSelect";

                ADVCtrl.skip_btn_on = false;
                UnityEngine.SceneManagement.SceneManager.LoadScene("CommuMain");
                yield break;
            }
            else
            {
                PointCommu.SaveData((int)joPC.GetNumber("point"));
                this.eventScriptMode = 0;
            }
        }

        // dt0 is the chance time last saved locally, dt1 the server's chance time, and dt_l the
        // saved end of the active period.
        System.DateTime dt0 = ParamWatcher.CnvUnixTimeMillis(sd.GetNumber("chancetime"));
        System.DateTime dt1 = ParamWatcher.CnvUnixTimeMillis(jobj.GetNumber("chancetime"));
        System.DateTime dt_l = ParamWatcher.CnvUnixTimeMillis(sd.GetNumber("chancetime_l"));
        chanceTime1st = false;
        this.inChanceTime = false;
        System.TimeSpan ts = dt0 - dt1;
        // Within one second of each other the period is already known. The timer ends at dt_l, and
        // chance time is active if dt_l is still ahead.
        if (-1 < ts.TotalSeconds && ts.TotalSeconds < 1)
        {
            commuselTimer.endTime = dt_l;
            if (dt_l.CompareTo(ParamWatcher.GetDateTimeUtcNow()) > 0)
            {
                this.inChanceTime = true;
            }
        }
        else
        {
            // A server time newer than the saved one starts a new period on a fresh entry. It ends
            // at dt1 when dt1 is at most an hour ahead, otherwise 30 minutes from now. Example: at
            // 12:00, a dt1 of 12:40 ends at 12:40, while 13:30 ends at 12:30. Both values are
            // saved. On a return, the saved end is used instead.
            if (ts.Ticks < 0)
            {
                if (_eventNew)
                {
                    this.inChanceTime = true;
                    chanceTime1st = true;
                    if (dt1.CompareTo(ParamWatcher.GetDateTimeUtcNow().AddHours(1)) < 1)
                    {
                        dt_l = dt1;
                        sd["chancetime_l"] = jobj.GetNumber("chancetime");
                    }
                    else
                    {
                        dt_l = ParamWatcher.GetDateTimeUtcNow().AddMinutes(30);
                        sd["chancetime_l"] = dt_l.Subtract(ParamWatcher.unix_epoch).TotalMilliseconds;
                    }
                    commuselTimer.endTime = dt_l;

                    sd["chancetime"] = jobj.GetNumber("chancetime");
                    PointCommu.SaveData();
                }
                else
                {
                    commuselTimer.endTime = dt_l;
                    if (dt_l.CompareTo(ParamWatcher.GetDateTimeUtcNow()) > 0)
                    {
                        this.inChanceTime = true;
                    }
                }
            }
            else
            {
                // A saved time later than the server's leaves chance time off, with the timer set
                // to dt0.
                commuselTimer.endTime = dt0;
            }
        }
        if (inChanceTime)
        {
            twcTimerRoot.gameObject.SetActive(true);
        }
        ++progTS_c;
        UpdateLoadProgress();

        adv.Init(() =>
        {
            act(0);
        });
    }
    /// <summary>
    /// Owned count of the event's point item.
    /// </summary>
    public int GetEventPoint()
    {
        string itemid = eventInfo["point_mst_item_id"].Str;
        return ParamWatcher.GetItemCount(itemid);
    }
    /// <summary>
    /// Sends an Event choice using the mst_event_community_id of the entry matching sel_chara;
    /// comu_cid stays empty when none matches. On an error, a dialog leads to leaving the screen
    /// (ph 100) without calling act. On success with a script URL, ADVCtrl is set up and ph jumps
    /// to 3011, again without act. act, which leads to phase 115, runs only when the URL is empty.
    /// </summary>
    public IEnumerator SelectSA_mE(System.Action act)
    {
        {
            ParamWatcher.ClearReward();

            string comu_cid = string.Empty;
            int req_cp = 0;
            {
                JSONArray ja = jobj.GetArray("communities");
                foreach (JSONValue jv in ja)
                {
                    if (jv.Obj.GetString("mst_chara_id") == sel_chara)
                    {
                        comu_cid = jv.Obj.GetString("mst_event_community_id");
                        req_cp = (int)jv.Obj.GetNumber("require_cp");
                        break;
                    }
                }
            }

            string comu_area = jobj.GetString("mst_community_area_id");
            string item_id = null;
            int item_num = 0;
            if (selpre != null)
            {
                item_id = selpre.GetString("mst_item_id");
                item_num = 1;
            }
            _Log(comu_cid + "; " + comu_area + ": " + item_id + ": " + item_num);

            yield return StartCoroutine(
                EndPoints.s_inst.ExCall(EndPoints.s_inst.event_community(comu_cid), EpAct));

            if (epSt != 0)
            {
                MsgDlgCore.TextData textData = ErrDlg.FindSAErr(epSt);
                ErrDlg.Open(textData, (ret) =>
                {
                    MsgDlg.CloseBg();
                    adv.fadeCtrl.Play(2);
                    ph = 100;
                }, true);
                yield break;
            }
            ADVCtrl.start_jo = JSONObject.Parse(epTxt);
            ParamWatcher.SetData(ADVCtrl.start_jo);
            JSONObject jo = JSONObject.Parse(epTxt);
            double dv0;
            if (jo.TryGetNumber("chancetime", out dv0))
            {
                // Copying chancetime into the cached joEvent lets StartSA_mE compare against it on
                // the return from CommuMain.
                joEvent["chancetime"] = dv0;
            }

            {
                string str = jo.GetObject("community").GetString("script_url");
                if (!string.IsNullOrEmpty(str))
                {
                    string url = NetworkConfig.ScriptURL + str;
                    if (!string.IsNullOrEmpty(url))
                    {
                        ADVCtrl.s_htmlUrl = jo.GetObject("community").GetString("script_url");
                        ADVCtrl.talk_id = talkId;
                        ADVCtrl.bg_name = adv.bgName;
                        if (selpre != null)
                        {
                            ADVCtrl.present = selpre.GetString("name");
                            ADVCtrl.present_rank = (int)selpre.GetNumber("present_rank");
                            ADVCtrl.optParams.Add("present_data", new JSONObject(selpre));
                        }
                        else
                        {
                            ADVCtrl.present = string.Empty;
                            ADVCtrl.present_rank = 1;
                        }
                        ADVCtrl.target = sel_chara;
                    }
                    else
                    {
                        ADVCtrl.s_htmlUrl = null;
                    }

                    double dv;
                    if (jo.TryGetNumber("is_chancetime", out dv))
                    {
                        ADVCtrl.isChanceTime = (int)dv;
                    }
                    else
                    {
                        ADVCtrl.isChanceTime = 0;
                    }
                    jo.Clear();
                    _Log(ADVCtrl.s_htmlUrl);

                    ADVCtrl.nextScene = "CommuEventSelect";
                    ADVCtrl.isCommuEvent = true;
                    ADVCtrl.skip_btn_on = false;
                    ph = 3011;
                    yield break;
                }
            }
            act();
        }
    }
    #endregion

    #region START_FX
    /// <summary>
    /// Loads the CommuSel_FxSet table, counts one load step, shows the area name, and runs EntryCor
    /// on each SoundPRIDELORTypeSet found in the scene before calling act.
    /// </summary>
    private IEnumerator SetUp(System.Action act)
    {
        yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<CommuSel_FxSet>("CommuSel_FxSet", null));
        fxset = SceneLoader.s_inst.loadedAsset as CommuSel_FxSet;
        fxset.Init();

        ++progTS_c;
        UpdateLoadProgress();

        SetCommuAreaPlace(jobj.GetString("mst_community_area_id"));

        SoundPRIDELORTypeSet[] sss = FindObjectsOfType<SoundPRIDELORTypeSet>();
        foreach (SoundPRIDELORTypeSet ss in sss)
        {
            yield return StartCoroutine(ss.EntryCor(null));
        }

        act();
    }

    /// <summary>
    /// Loads what the shown Commu characters need and sizes the load bar. The first pass counts one
    /// step per character with an fx entry plus one per present. The second pass loads each effect
    /// prefab once per commu type, fills the slots, and loads present icons once per asset name.
    /// Example: three characters, one with an fx entry, having 4, 0 and 2 presents give c = 7,
    /// progTS_t0 = 10 and progTS_t = 15.
    /// </summary>
    private IEnumerator SetUpFx(System.Action act)
    {
        // Waits one frame before reading jobj.
        yield return 0;

        int cnt = jobj["communities"].Array.Length;
        if (cnt > 3)
        {
            cnt = 3;
        }
        int c = 0;
        for (int i = 0; i < cnt; ++i)
        {
            string cid = jobj.GetArray("communities")[i].Str;
            JSONObject cjo = ParamWatcher.charas.GetObject(cid);
            string type = GetCommuTypeStr(cjo);
            CommuSel_FxSet.fxdata fxd;
            if (fxset.dic.TryGetValue(type, out fxd))
            {
                ++c;
            }
            // jaPresent is reused for counting and cleared after the second pass; phase 20 fetches
            // it again for the chosen character.
            jaPresent = ParamWatcher.GetPresent(cid, false);
            c += jaPresent.Length;
        }
        progTS_t0 = 3 + c;
        progTS_t = progTS_t0 + 5;

        for (int i = 0; i < cnt; ++i)
        {
            string cid = jobj.GetArray("communities")[i].Str;
            JSONObject cjo = ParamWatcher.charas.GetObject(cid);
            string type = GetCommuTypeStr(cjo);
            CommuSel_FxSet.fxdata fxd;
            if (fxset.dic.TryGetValue(type, out fxd))
            {
                if (!dicFx.ContainsKey(fxd.commuType))
                {
                    yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<GameObject>(fxd.assetName, null));
                    dicFx.Add(fxd.commuType, SceneLoader.s_inst.loadedAsset as GameObject);
                    UpdateLoadProgress();
                }
                ++progTS_c;
            }
            charStats[cnt - 1][i].Disp(true);
            charStats[cnt - 1][i].SetStats(cid);

            jaPresent = ParamWatcher.GetPresent(cid, false);
            foreach (JSONValue jv in jaPresent)
            {
                string str = jv.Obj.GetString("assetname");
                if (!dicIconTex.ContainsKey(str))
                {
                    yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<Texture2D>(str, null));
                    Texture2D tex = SceneLoader.s_inst.loadedAsset as Texture2D;
                    dicIconTex.Add(str, tex);
                    UpdateLoadProgress();
                }
                ++progTS_c;
            }
            jaPresent.Clear();
            jaPresent = null;
        }

        // The call button shows the icon of the call item, which is cp when jobj has no
        // call_item_type.
        string itemid;
        if (!jobj.ContainsKey("call_item_type"))
        {
            itemid = "cp";
        }
        else
        {
            itemid = jobj.GetString("call_item_type");
        }
        string assetname = ParamWatcher.GetItemAssetName(itemid);
        Texture2D tex2;
        if (!dicIconTex.ContainsKey(assetname))
        {
            yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<Texture2D>(assetname, null));
            tex2 = SceneLoader.s_inst.loadedAsset as Texture2D;
            dicIconTex.Add(assetname, tex2);
        }
        dicIconTex.TryGetValue(assetname, out tex2);
        btnCallTex.mainTexture = tex2;

        act();
    }

    #region COMMON_NOMINATION
    /// <summary>
    /// Checks in order. An unknown character gives Error; a present outside its start and end dates
    /// gives Outside; a dontPresent fx entry while dp is not 100 gives Special. Then, by rank:
    /// below 10, a dp of 100 or more gives DPMax; from 10 up, a level at or above max_chara_lv
    /// gives LvMax. Example: rank 3 with dp 100 skips the Special test and gives DPMax; rank 12 at
    /// level 50 with max 50 gives LvMax.
    /// </summary>
    private CheckPresentResult CheckPresent(string cid, JSONObject jo)
    {
        JSONObject chjo = null;
        if (!ParamWatcher.charas.TryGetObject(cid, out chjo))
        {
            return CheckPresentResult.Error;
        }
        if (ParamWatcher.CheckUtcDateTimeRange(jo, "startdate", "enddate"))
        {
        }
        else
        {
            return CheckPresentResult.Outside;
        }

        bool fl = false;
        if ((int)chjo.GetNumber("dp") != 100)
        {
            string str = GetCommuTypeStr(chjo);
            CommuSel_FxSet.fxdata fxd;
            if (fxset.dic.TryGetValue(str, out fxd))
            {
                fl = fxd.dontPresent;
            }
        }
        if (fl)
        {
            return CheckPresentResult.Special;
        }

        int prank = (int)jo.GetNumber("present_rank");
        if (prank < 10)
        {
            if ((int)chjo["dp"].Number >= 100)
            {
                return CheckPresentResult.DPMax;
            }
        }
        else
        {
            if (chjo["level"].Number >= ParamWatcher.settings["max_chara_lv"].Number)
            {
                return CheckPresentResult.LvMax;
            }
        }

        return CheckPresentResult.OK;
    }
    #endregion
    #endregion

    #region START_FX_TRAINING
    /// <summary>
    /// Training form of SetUp, loading TrainingSel_FxSet instead.
    /// </summary>
    private IEnumerator SetUp_mT(System.Action act)
    {
        yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<CommuSel_FxSet>("TrainingSel_FxSet", null));
        fxset = SceneLoader.s_inst.loadedAsset as CommuSel_FxSet;
        fxset.Init();

        ++progTS_c;
        UpdateLoadProgress();

        SetCommuAreaPlace(jobj.GetString("mst_community_area_id"));

        SoundPRIDELORTypeSet[] sss = FindObjectsOfType<SoundPRIDELORTypeSet>();
        foreach (SoundPRIDELORTypeSet ss in sss)
        {
            yield return StartCoroutine(ss.EntryCor(null));
        }

        act();
    }
    /// <summary>
    /// Trainers without a costume id, or whose costume is not in mst_costume_array, are skipped in
    /// both passes, and their slot stays hidden. The second pass copies mst_chara_id and cos_type
    /// from the costume into the trainer entry, where phase 1022 and CBBtnCS read them.
    /// </summary>
    private IEnumerator SetUpFx_mT(System.Action act)
    {
        yield return 0;

        int cnt = jobj["trainers"].Array.Length;
        if (cnt > 3)
        {
            cnt = 3;
        }

        int c = 0;
        for (int i = 0; i < cnt; ++i)
        {
            JSONObject jo = jobj.GetArray("trainers")[i].Obj;
            string cosid;
            if (!jo.TryGetString("mst_costume_id", out cosid))
            {
                continue;
            }
            JSONObject cosjo;
            if (!ParamWatcher.mst_costume_array.TryGetObject(cosid, out cosjo))
            {
                continue;
            }

            string str;
            CommuSel_FxSet.fxdata fxd;
            if (jo.TryGetString("saervice_str", out str) && fxset.dic.TryGetValue(str, out fxd))
            {
                ++c;
            }
        }
        progTS_t0 = 3 + c;
        progTS_t = progTS_t0 + 5;

        for (int i = 0; i < cnt; ++i)
        {
            JSONObject jo = jobj.GetArray("trainers")[i].Obj;
            string cosid;
            if (!jo.TryGetString("mst_costume_id", out cosid))
            {
                continue;
            }
            JSONObject cosjo;
            if (!ParamWatcher.mst_costume_array.TryGetObject(cosid, out cosjo))
            {
                continue;
            }

            jo.Add("mst_chara_id",cosjo.GetString("mst_chara_id"));
            jo.Add("cos_type", cosjo.GetString("cos_type"));

            string str;
            CommuSel_FxSet.fxdata fxd;
            if (jo.TryGetString("saervice_str", out str) && fxset.dic.TryGetValue(str, out fxd))
            {
                if (!dicFx.ContainsKey(fxd.commuType))
                {
                    yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<GameObject>(fxd.assetName, null));
                    dicFx.Add(fxd.commuType, SceneLoader.s_inst.loadedAsset as GameObject);
                }
                ++progTS_c;
                UpdateLoadProgress();
            }
            charStats[cnt - 1][i].Disp(true);
            charStats[cnt - 1][i].SetStats_mT(jo);
        }

        act();
    }
    #endregion

    #region TRAINING
    /// <summary>
    /// Comment setup: the area from the topic and the sound setup, with no effects.
    /// </summary>
    private IEnumerator SetUp_mC(System.Action act)
    {
        SetCommuAreaPlace(jobj["topic"].Obj.GetString("mst_community_area_id"));

        SoundPRIDELORTypeSet[] sss = FindObjectsOfType<SoundPRIDELORTypeSet>();
        foreach (SoundPRIDELORTypeSet ss in sss)
        {
            yield return StartCoroutine(ss.EntryCor(null));
        }

        yield return 0;
        act();
    }
    /// <summary>
    /// Only sizes the load bar: one step before the script plus five.
    /// </summary>
    private IEnumerator SetUpFx_mC(System.Action act)
    {
        yield return 0;

        progTS_t0 = 1;
        progTS_t = progTS_t0 + 5;

        act();
    }
    #endregion

    #region EVENT
    /// <summary>
    /// Event-point header, filled by SetUp_mE and animated by UpdatePointUp.
    /// </summary>
    public GameObject eventpoint_top;
    public UILabel eventpoint_title;
    public UILabel eventpoint_point;
    public TWCSoundCtrlIDs eventpoint_twcsnd;

    string talkId;

    /// <summary>
    /// Point count last shown. It is set on a fresh entry and after each point animation, and is
    /// static across scene loads.
    /// </summary>
    public static int eventpoint0 = 0;

    /// <summary>
    /// Event description read by StartSA_mE, GetEventPoint and SetUp_mE; this class only reads
    /// these fields or clears them when leaving.
    /// </summary>
    public static JSONObject eventInfo;
    public static JSONObject eventInfo2;
    /// <summary>
    /// True until StartSA_mE has fetched the event, which sets it false.
    /// </summary>
    public static bool eventNew = true;
    private int eventScriptMode;

    /// <summary>
    /// Event setup: area name, chance-time bonus label, chance-time effect prefab, icons for the
    /// event presents, sound, and the point header.
    /// </summary>
    private IEnumerator SetUp_mE(System.Action act)
    {
        SetCommuAreaPlace(jobj.GetString("mst_community_area_id"));

        // The label's own text is the format string. chancetime_bonus is divided by 100, so 150
        // shows as 1.5.
        labChanceTime.text = string.Format(labChanceTime.text, ParamWatcher.settings.GetNumber("chancetime_bonus") / 100d);

        if (!dicFx.ContainsKey("ChancetimeFx_root_1"))
        {
            yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<GameObject>("ChancetimeFx_root_1", null));
            dicFx.Add("ChancetimeFx_root_1", SceneLoader.s_inst.loadedAsset as GameObject);
            ++progTS_c;
            UpdateLoadProgress();
        }

        jaPresent = ParamWatcher.GetEventPresent(jobj.GetString("ex_mst_item_id"));
        progTS_t0 = 3 + jaPresent.Length;
        progTS_t = progTS_t0 + 5;

        foreach (JSONValue jv in jaPresent)
        {
            string str = jv.Obj.GetString("assetname");
            if (!dicIconTex.ContainsKey(str))
            {
                yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<Texture2D>(str, null));
                Texture2D tex = SceneLoader.s_inst.loadedAsset as Texture2D;
                dicIconTex.Add(str, tex);
            }
            ++progTS_c;
            UpdateLoadProgress();
        }
        jaPresent.Clear();
        jaPresent = null;

        SoundPRIDELORTypeSet[] sss = FindObjectsOfType<SoundPRIDELORTypeSet>();
        foreach (SoundPRIDELORTypeSet ss in sss)
        {
            yield return StartCoroutine(ss.EntryCor(null));
        }

        eventpoint_top.SetActive(true);
        string iid = eventInfo["point_mst_item_id"].Str;
        JSONObject item;
        if (ParamWatcher.mst_item_array.TryGetObject(iid, out item))
        {
            eventpoint_title.text = item["name"].Str;
            string unitstr = string.Empty;
            if (eventInfo2 != null)
            {
                eventInfo2.TryGetString("target_unit", out unitstr);
            }
            eventpoint_point.text = string.Empty + eventpoint0 + unitstr;
        }

        yield return 0;
        act();
    }

    /// <summary>
    /// Shows and fills only the slots, at most two, whose entry has exist true.
    /// </summary>
    private IEnumerator SetUpFx_mE(System.Action act)
    {
        JSONArray ja = jobj["communities"].Array;
        int cnt = jobj["communities"].Array.Length;
        if (cnt > 2)
        {
            cnt = 2;
        }

        for (int i = 0; i < cnt; ++i)
        {
            string cid = ja[i].Obj.GetString("mst_chara_id");
            if (ja[i].Obj.GetBoolean("exist"))
            {
                charStats[cnt - 1][i].Disp(true);
                charStats[cnt - 1][i].SetStats_mE(cid, ja[i].Obj);
            }
        }

        yield return 0;
        act();
    }
    /// <summary>
    /// Adds the chance-time effect over slots whose entry has an exist key, but only when the
    /// prefab is loaded and chance time is active.
    /// </summary>
    private void SetFx_mE()
    {
        JSONArray communities = jobj.GetArray("communities");
        GameObject src = null;
        if (!dicFx.TryGetValue("ChancetimeFx_root_1", out src))
        {
            return;
        }
        if (!inChanceTime)
        {
            return;
        }
        int c = communities.Length;
        if (c > 3)
        {
            c = 3;
        }
        for (int i = 0; i < c; ++i)
        {
            JSONObject jo = communities[i].Obj;
            if (jo.ContainsKey("exist"))
            {
                GameObject v = Instantiate(src);
                Vector3 lp = v.transform.localPosition;
                Vector3 ls = v.transform.localScale;
                v.transform.parent = charStats[c - 1][i].fxPos;
                v.transform.localPosition = lp;
                v.transform.localScale = ls;
                v.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Point animation state: evp_0 is the start value, evp_1 the target, evp_t the time elapsed
    /// out of 0.5 seconds, and evp_ph its step.
    /// </summary>
    private int evp_ph;
    private float evp_t;
    private int evp_0;
    private int evp_1;
    /// <summary>
    /// Starts the point animation. When it is already registered, evp_ph returns to 0, so step 0
    /// reads the start and target again on the next frame.
    /// </summary>
    public void PointUp()
    {
        evp_ph = 0;
        if (lstUpdateFuncs.Contains(UpdatePointUp))
        {
            evp_0 += (int)((evp_1 - evp_0) * (evp_t / 0.5f));
            evp_t = 0f;
        }
        else
        {
            lstUpdateFuncs.AddLast(UpdatePointUp);
        }
    }

    /// <summary>
    /// Runs every frame while registered. Step 0 reads the start and target values and plays sound
    /// 1. Step 1 advances for 0.5 seconds, then unregisters, stores the target in eventpoint0 and
    /// plays sound 0. The label shows linear interpolation; for example, 100 to 160 shows 130 at
    /// 0.25 seconds.
    /// </summary>
    private void UpdatePointUp()
    {

        switch (evp_ph)
        {
            case 0:
                evp_t = 0f;
                evp_0 = eventpoint0;
                evp_1 = GetEventPoint();
                ++evp_ph;
                eventpoint_twcsnd.PlaySound(1);
                break;
            case 1:
                evp_t += Time.deltaTime;
                if (evp_t >= 0.5f)
                {
                    lstUpdateFuncs.Remove(UpdatePointUp);
                    eventpoint0 = evp_1;
                    evp_t = 0.5f;
                    eventpoint_twcsnd.PlaySound(0);
                }
                break;
        }

        string unitstr = string.Empty;
        if (eventInfo2 != null)
        {
            eventInfo2.TryGetString("target_unit", out unitstr);
        }
        int point = evp_0 + (int)((evp_1 - evp_0) * (evp_t / 0.5f));
        eventpoint_point.text = string.Empty + point + unitstr;
    }

    /// <summary>
    /// Registers the reward sequence. act runs when it ends, unless a pending point commu sends ph
    /// to 3011 instead.
    /// </summary>
    public void ReqDispRewards(System.Action act)
    {
        rwd_ph = 0;
        dispRewards_act = act;

        lstUpdateFuncs.AddLast(UpdateDispRewards);
    }
    public UnityEngine.GameObject rwdwin_card;
    public UnityEngine.GameObject rwdwin_item;

    System.Action dispRewards_act;
    GameObject goTelop = null;
    int rwd_ph, rwd_idx;
    /// <summary>
    /// Step 0 ends at once when ParamWatcher.rewards holds no point_reward. Otherwise, step 1 shows
    /// a telop under adv.telop_panel, and step 2 waits until it is gone. Step 10 then shows each
    /// point_reward in turn through DispRewards, parking at 11 until its callback returns to 10
    /// with the next index.
    /// </summary>
    public void UpdateDispRewards()
    {
        bool fl = false;
        switch (rwd_ph)
        {
            case 0:
                fl = true;
                foreach (JSONValue jv in ParamWatcher.rewards)
                {
                    if (jv.Obj.GetString("drop_type") == "point_reward")
                    {
                        ++rwd_ph;
                        fl = false;
                        break;
                    }
                }
                break;
            case 1:
                goTelop = Instantiate(telop_norma);
                Vector3 pos = goTelop.transform.localPosition;
                Quaternion rot = goTelop.transform.localRotation;
                Vector3 scale = goTelop.transform.localScale;
                goTelop.transform.parent = adv.telop_panel.transform;
                goTelop.transform.localPosition = pos;
                goTelop.transform.localRotation = rot;
                goTelop.transform.localScale = scale;
                goTelop.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver);
                adv.telop_cam.enabled = true;
                ++rwd_ph;
                break;
            case 2:
                // goTelop compares equal to null once the telop object has been destroyed.
                if (goTelop == null)
                {
                    rwd_idx = 0;
                    rwd_ph = 10;
                }
                break;
            case 10:
                {
                    while (true)
                    {
                        if (rwd_idx >= ParamWatcher.rewards.Length)
                        {
                            rwd_ph = 100;
                            fl = true;
                            break;
                        }
                        JSONValue jv = ParamWatcher.rewards[rwd_idx];
                        if (jv.Obj.GetString("drop_type") == "point_reward")
                        {
                            StartCoroutine(
                                DispRewards(jv.Obj,
                                () =>
                                {
                                    rwd_ph = 10;
                                    ++rwd_idx;
                                }));

                            ++rwd_ph;
                            break;
                        }
                        ++rwd_idx;
                    }
                }
                break;
        }

        // Finishing switches off the telop camera, unregisters, and takes the callback out of its
        // field before deciding where to go.
        if (fl)
        {
            adv.telop_cam.enabled = false;
            lstUpdateFuncs.Remove(UpdateDispRewards);
            System.Action tact = dispRewards_act;
            dispRewards_act = null;

            JSONObject joPC = PointCommu.GetPointCommu(eventInfo);
            if (joPC != null)
            {
                ADVCtrl.SetUrl(joPC.GetString("script"));

                ADVCtrl.nextScene = "CommuEventSelect";
                ADVCtrl.skip_btn_on = false;
                ph = 3011;
            }
            else
            {
                tact();
            }
        }
    }
    /// <summary>
    /// Shows one reward window: a card window for reward_type persona, an item window otherwise,
    /// with title and message from point_reward_0. It waits until the window reports IsEnd and 0.2
    /// seconds more, then destroys it and calls act.
    /// </summary>
    private IEnumerator DispRewards(JSONObject jo, System.Action act)
    {

        GameObject go;
        if (jo.GetString("reward_type") == "persona")
        {
            go = Instantiate(rwdwin_card);
        }
        else
        {
            go = Instantiate(rwdwin_item);
        }
        Vector3 pos = go.transform.localPosition;
        Quaternion rot = go.transform.localRotation;
        Vector3 scale = go.transform.localScale;
        go.transform.parent = adv.telop_panel.transform;
        go.transform.localPosition = pos;
        go.transform.localRotation = rot;
        go.transform.localScale = scale;
        StageMedalBonusUI bonusW = go.GetComponent<StageMedalBonusUI>();

        string titleStr = string.Empty;
        string messageStr = string.Empty;
        MsgDlgCore.TextData textData = MsgDlg.Find("point_reward_0");
        if (textData != null)
        {
            titleStr = textData.m_title;
            messageStr = textData.m_message;
        }

        RewardInfo rinfo = RewardInfo.ReadJson(jo);
        {

            yield return StartCoroutine(bonusW.Init(jo.GetString("name"), titleStr, messageStr, (int)jo.GetNumber("count"), (int)jo.GetNumber("is_new") != 0, jo.GetBoolean("auto_composite"), rinfo.m_autoAction, rinfo.m_cardAdditionalInfo));
        }

        bonusW.In();
        while (!bonusW.IsEnd())
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);

        Destroy(go);

        act();
    }

    /// <summary>
    /// Plays the chance-time announcement only when the server's chancetime is more than one second
    /// newer than the saved one; otherwise act runs at once.
    /// </summary>
    public void ReqDispChanceTime(System.Action act)
    {
        System.DateTime dt0 = ParamWatcher.CnvUnixTimeMillis(PointCommu.sd1.GetNumber("chancetime"));
        System.DateTime dt1 = ParamWatcher.CnvUnixTimeMillis(jobj.GetNumber("chancetime"));
        System.TimeSpan ts = dt0 - dt1;
        if (ts.TotalSeconds < -1)
        {
            dct_ph = 0;
            dct_act = act;

            lstUpdateFuncs.AddLast(UpdateDispChanceTime);

        }
        else
        {
            act();
        }
    }
    int dct_ph;
    System.Action dct_act;
    bool dct_fl;
    /// <summary>
    /// Step 0 starts adv.DispChanceTime. Step 1 sets and saves the period end with the same
    /// one-hour rule as StartSA_mE, turns chance time and its effects on when needed, and shows the
    /// timer. Step 2 waits for the announcement to finish, then unregisters and calls act.
    /// </summary>
    private void UpdateDispChanceTime()
    {
        switch (dct_ph)
        {
            case 0:
                dct_fl = false;
                ++dct_ph;
                StartCoroutine(adv.DispChanceTime(() =>
                {
                    dct_fl = true;
                }));
                break;
            case 1:
                System.DateTime dt_l1 = ParamWatcher.CnvUnixTimeMillis(jobj.GetNumber("chancetime"));
                System.DateTime dt_l;
                if (dt_l1.CompareTo(ParamWatcher.GetDateTimeUtcNow().AddHours(1)) < 1)
                {
                    dt_l = dt_l1;
                    PointCommu.sd1["chancetime_l"] = jobj.GetNumber("chancetime");
                }
                else
                {
                    dt_l = ParamWatcher.GetDateTimeUtcNow().AddMinutes(30);
                    PointCommu.sd1["chancetime_l"] = dt_l.Subtract(ParamWatcher.unix_epoch).TotalMilliseconds;
                }
                commuselTimer.endTime = dt_l;
                PointCommu.sd1["chancetime"] = jobj.GetNumber("chancetime");
                PointCommu.SaveData();

                if (!inChanceTime)
                {
                    inChanceTime = true;
                    SetFx_mE();
                }
                twcTimerRoot.gameObject.SetActive(true);
                twcTimerRoot.Play(0);
                ++dct_ph;
                break;
            case 2:
                if (dct_fl)
                {
                    lstUpdateFuncs.Remove(UpdateDispChanceTime);
                    System.Action tact = dct_act;
                    dct_act = null;
                    tact();
                    ++dct_ph;
                }
                break;
        }
    }
    #endregion

    #region EVENT
    /// <summary>
    /// Characters that StartSA_mE found without a commu_count: how many there are and their short
    /// names.
    /// </summary>
    private int chara_undisp_cnt = 0;
    private string[] chara_undisp_sn = new string[3];
    #endregion

    #region COMMON
    /// <summary>
    /// Handles list and menu buttons by object name. Gift and boost entries are accepted only while
    /// their list is shown (41 or 51), and ph moves at once to 42 or 52, so a second click is
    /// ignored while a dialog is open.
    /// </summary>
    private void CBButton(GameObject go)
    {
        if (go.name.StartsWith("giftbase"))
        {
            if (ph != 41)
            {
                return;
            }
            // The clicked object's parent is the entry named in phase 40. Substring(5) of
            // gift_0003 gives 3, the index into jaPresent.
            int sel = int.Parse(go.transform.parent.gameObject.name.Substring(5));
            ph = 42;
            switch (CheckPresent(sel_chara, jaPresent[sel].Obj))
            {
                case CommuSelCtrl3.CheckPresentResult.OK:
                    selpre = jaPresent[sel].Obj;
                    // Without a nomination, the send starts at once (110). With one, the cost
                    // dialog in 105 runs first, and a cancel returns to 41.
                    if (string.IsNullOrEmpty(nomination))
                    {
                        ph = 110;
                    }
                    else
                    {
                        MsgDlg.OpenBg();
                        stkRetPh.Push(41);
                        ph = 105;
                    }
                    break;
                case CommuSelCtrl3.CheckPresentResult.Special:
                    ErrDlg.OpenBg();
                    ErrDlg.Open("commutop_present_e0", result =>
                    {
                        ph = 41;
                        ErrDlg.CloseBg();
                    });
                    break;
                case CommuSelCtrl3.CheckPresentResult.DPMax:
                    ErrDlg.OpenBg();
                    ErrDlg.Open("commutop_present_e1", result =>
                    {
                        if (result == 0)
                        {
                            ph = 41;
                            ErrDlg.CloseBg();
                        }
                        else
                        {
                            ErrDlg.CloseBg();
                            selpre = jaPresent[sel].Obj;
                            if (string.IsNullOrEmpty(nomination))
                            {
                                ph = 110;
                            }
                            else
                            {
                                MsgDlg.OpenBg();
                                stkRetPh.Push(41);
                                ph = 105;
                            }
                        }
                    });
                    break;
                case CommuSelCtrl3.CheckPresentResult.LvMax:
                    ErrDlg.OpenBg();
                    ErrDlg.Open("commutop_present_e2", result =>
                    {
                        if (result == 0)
                        {
                            ph = 41;
                            ErrDlg.CloseBg();
                        }
                        else
                        {
                            ErrDlg.CloseBg();
                            selpre = jaPresent[sel].Obj;
                            if (string.IsNullOrEmpty(nomination))
                            {
                                ph = 110;
                            }
                            else
                            {
                                MsgDlg.OpenBg();
                                stkRetPh.Push(41);
                                ph = 105;
                            }
                        }
                    });
                    break;
                case CommuSelCtrl3.CheckPresentResult.Error:
                    ErrDlg.OpenBg();
                    ErrDlg.Open("commutop_present_e3", result =>
                    {
                        ph = 41;
                        ErrDlg.CloseBg();
                    });
                    break;
                case CommuSelCtrl3.CheckPresentResult.Outside:
                    ErrDlg.OpenBg();
                    ErrDlg.Open("commutop_present_e4", result =>
                    {
                        ph = 41;
                        ErrDlg.CloseBg();
                    });
                    break;
            }
        }
        else if (go.name.StartsWith("boostbase"))
        {
            if (ph != 51)
            {
                return;
            }
            // Substring(6) of boost_0997 gives 997, so boost_scale = 999 − 997 = 2.
            boost_scale = 999 - int.Parse(go.transform.parent.gameObject.name.Substring(6));
            ph = 52;
            if (string.IsNullOrEmpty(nomination))
            {
                ph = 110;
            }
            else
            {
                MsgDlg.OpenBg();
                stkRetPh.Push(51);
                ph = 105;
            }
        }
        else
        {
            switch (go.name)
            {
                // Ignored while a modal background is open. In a selection phase it leaves the
                // screen; in the menu it goes back to character choice (35); in a list it destroys
                // the entries, restores the titles and returns to the menu.
                case "button_back":
                    {
                        if (MsgDlg.IsBgOpening())
                        {
                            return;
                        }
                        switch (ph)
                        {
                            case 10:
                            case 1010:
                            case 2010:
                            case 3010:
                                {
                                    // Leaving is allowed only while the script waits in selChara.
                                    string cmd = ADVCmds.jsonCmd.GetString("command");
                                    if (cmd == "selChara")
                                    {
                                        ADVCore.CancelCmdAll();
                                        adv.fadeCtrl.Play(2);
                                        ph = 100;
                                    }
                                }
                                break;
                            case 30:
                            case 3030:
                                adv.fadeCtrl.Play(2);
                                ph = 35;
                                break;
                            case 41:
                            case 51:
                                foreach (GameObject v in lstGiftBtn)
                                {
                                    Destroy(v);
                                }
                                lstGiftBtn.Clear();
                                foreach (GameObject v in lstBoostBtn)
                                {
                                    Destroy(v);
                                }
                                lstBoostBtn.Clear();
                                ADVComuSel.s_inst.boost_ex_root.SetActive(false);
                                gift_root.SetActive(false);
                                infobar_title[infobar_title_idx].SetActive(true);
                                infobar_title[1].SetActive(false);
                                infobar_title[5].SetActive(false);
                                select_root.SetActive(true);
                                if (mode == CommuSelCtrl3.Mode.Commu)
                                {
                                    ph = 30;
                                }
                                else
                                {
                                    ph = 3030;
                                }
                                break;
                        }
                    }
                    break;
                // button_gift and button_commu reset boost_scale to 1. isGift and isBoost tell
                // phase 130 which list to return to after a failed send.
                case "button_gift":
                    if (ph == 30 || ph == 3030)
                    {
                        select_root.SetActive(false);
                        ph = 40;
                        boost_scale = 1;
                        isGift = true;
                        isBoost = false;
                    }
                    break;
                case "button_boost":
                    if (ph == 30 || ph == 3030)
                    {
                        select_root.SetActive(false);
                        ph = 50;
                        selpre = null;
                        isBoost = true;
                        isGift = false;
                    }
                    break;
                case "button_commu":
                    if (ph == 30 || ph == 3030)
                    {
                        selpre = null;
                        boost_scale = 1;
                        isBoost = false;
                        isGift = false;
                        if (string.IsNullOrEmpty(nomination))
                        {
                            ph = 110;
                        }
                        else
                        {
                            // The current menu phase is pushed, so a cancelled cost dialog returns
                            // to it.
                            stkRetPh.Push(ph);
                            ph = 105;
                        }

                    }
                    break;
            }
        }
    }

    #region COMMON
    /// <summary>
    /// Receives the chosen character as the select string; a message without it leaves sel_chara
    /// unchanged.
    /// </summary>
    public void Notify(JSONObject jo)
    {
        string cid;
        if (jo.TryGetString("select", out cid))
        {
            sel_chara = cid;
        }
    }

    bool isGift = false;
    bool isBoost = false;

    /// <summary>
    /// Root of the additively loaded Shop or CardSort scene, destroyed when it closes; disShopGOS
    /// holds the objects hidden in the meantime.
    /// </summary>
    GameObject goShop = null;
    GameObject[] disShopGOS = null;
    /// <summary>
    /// Static data prepared in phase 300 while CardSort is open: ids to disable and the current
    /// nomination.
    /// </summary>
    public static HashSet<string> hsDisables;
    public static string strNomination;
    /// <summary>
    /// Id of the character called through CardSort, or empty; a non-empty value means a call cost
    /// applies. nomination0 holds the pick until phase 310 applies it.
    /// </summary>
    string nomination = string.Empty;
    string nomination0 = string.Empty;

    public BtnElem_MyPageMenu btnCall;
    public UITexture btnCallTex;

    public BtnElem_MyPageMenu btnShuffle;

    /// <summary>
    /// Title objects: 0 Commu, 1 gift list, 2 Training, 3 Comment, 4 Event and 5 boost list, as
    /// used in Start and the list phases.
    /// </summary>
    public GameObject[] infobar_title;
    private int infobar_title_idx;
    public GameObject[] trainingOffBtn;

    /// <summary>
    /// Shows or hides the character slots. Event mode skips entries without an exist key, and
    /// Comment mode has no entries to show.
    /// </summary>
    public void DispInfo(bool fl)
    {
        int cnt = 0;
        switch (mode)
        {
            case Mode.Commu:
            case Mode.Event:
                cnt = jobj["communities"].Array.Length;
                break;
            case Mode.Training:
                cnt = jobj["trainers"].Array.Length;
                break;
        }
        if (cnt > 3)
        {
            cnt = 3;
        }

        for (int i = 0; i < cnt; ++i)
        {
            _Log("" + charStats[cnt - 1][i].gameObject.name);
            if (mode == Mode.Event)
            {
                if (!jobj["communities"].Array[i].Obj.ContainsKey("exist"))
                {
                    continue;
                }
            }
            charStats[cnt - 1][i].Disp(fl);
        }
    }

    /// <summary>
    /// Also records the state in btnActive, which gates CBBtn.
    /// </summary>
    public void DispBtn(bool fl)
    {
        if (fl)
        {
            twcBtnRoot.Play(0);
        }
        else
        {
            twcBtnRoot.Play(3);
        }
        btnActive = fl;
    }

    /// <summary>
    /// Moves the mstPos of slot num in the layout for the current list; Comment mode is ignored.
    /// </summary>
    public void SetInfoPos(int num, Vector3 v)
    {
        int cnt;

        switch (mode)
        {
            case Mode.Commu:
            case Mode.Event:
                cnt = jobj["communities"].Array.Length;
                if (num < 0 || num >= cnt)
                {
                    return;
                }
                break;
            case Mode.Training:
                cnt = jobj["trainers"].Array.Length;
                if (num < 0 || num >= cnt)
                {
                    return;
                }
                break;
            default:
                return;
        }
        // Ignored when num is outside the list. The layout row is chosen by the list length
        // clamped to 3.
        if (cnt > 3)
        {
            cnt = 3;
        }
        if (num >= cnt)
        {
            return;
        }
        charStats[cnt - 1][num].mstPos.localPosition = v;
    }

    /// <summary>
    /// Handles the shuffle and call buttons only while buttons are active, in phase 10, with the
    /// script waiting in selChara and no character touched. button_change opens the shuffle dialog
    /// (200). button_chara first checks a cp call cost and goes to 307 when short, otherwise fades
    /// out into CardSort (300).
    /// </summary>
    private void CBBtn(GameObject go)
    {
        if (!btnActive)
            return;
        if (ph != 10)
            return;
        string cmd = ADVCmds.jsonCmd.GetString("command");
        if (cmd != "selChara")
            return;
        if (ADVCmds.CSTouched)
            return;
        switch (go.name)
        {
            case "button_change":
                MsgDlg.OpenBg();
                ADVCmds.touchIgnore = true;
                ph = 200;
                break;
            case "button_chara":
                if (jobj.ContainsKey("call_item_type"))
                {
                    string str = jobj.GetString("call_item_type");
                    if (str == "cp")
                    {
                        int owncnt = ParamWatcher.GetUseItemCountOwn(str);
                        int reqcnt = (int)jobj.GetNumber("call_require_count");
                        if (owncnt < reqcnt)
                        {
                            ph = 307;
                            break;
                        }
                    }
                }
                ADVCmds.touchIgnore = true;
                SceneLoader.s_inst.FadeOut(0.2f);
                ph = 300;
                break;
        }
    }
    /// <summary>
    /// In Training, Comment and Event selection, leaves for MyPageV2Kicker through phase 102 when
    /// the script waits in selChara. Otherwise it re-enables the button_cp it had just disabled.
    /// </summary>
    public void OnClickCP()
    {
        switch (ph)
        {
            case 1010:
            case 2010:
            case 3010:
                BtnHolder.SetActiveLate("button_cp", false);

                string cmd = ADVCmds.jsonCmd.GetString("command");
                if (cmd == "selChara")
                {
                    ADVCore.CancelCmdAll();
                    adv.fadeCtrl.Play(2);
                    ph = 102;
                }
                else
                {
                    BtnHolder.SetActiveLate("button_cp", true);
                }
                break;
        }
    }
    /// <summary>
    /// Status buttons. In a selection phase (with selChara and nothing touched) and in menu 30,
    /// button_bp parks ph in a phase with no case (9999999 or 31) while BP recovery runs, then
    /// restores it; button_cp opens shortcuts and button_level shows the player level. In the
    /// lists, only button_level works.
    /// </summary>
    private void CBStatus(GameObject go)
    {
        if (MsgDlg.IsBgOpening())
        {
            return;
        }
        if (ph == 10 || ph == 1010 || ph == 2010 || ph == 3010)
        {
            string cmd = ADVCmds.jsonCmd.GetString("command");
            if (cmd != "selChara")
                return;
            if (ADVCmds.CSTouched)
                return;
            if (go.name == "button_bp")
            {
                int ph1 = ph;
                ph = 9999999;
                BPRecover(ph1);
            }
            else if (go.name == "button_cp")
            {
                ShortCutCtrl.Open();
            }
            else if (go.name == "button_level")
            {
                ParamWatcher.s_inst.DispPlayerLvInfo();
            }
        }
        else if (ph == 30)
        {
            if (go.name == "button_bp")
            {
                int ph1 = ph;
                ++ph;
                BPRecover(ph1);
            }
            else if (go.name == "button_cp")
            {
                ShortCutCtrl.Open();
            }
            else if (go.name == "button_level")
            {
                ParamWatcher.s_inst.DispPlayerLvInfo();
            }
        }
        else if (ph == 41 || ph == 51)
        {
            if (go.name == "button_level")
            {
                ParamWatcher.s_inst.DispPlayerLvInfo();
            }
        }
    }
    /// <summary>
    /// Runs the BP recovery sequence with touches blocked. A true result cancels the script and
    /// jumps by shortcut (101). A false result re-registers the shortcut handlers, calls act and
    /// restores retph.
    /// </summary>
    void BPRecover(int retph, System.Action act = null, int _mode = 0)
    {
        ADVCmds.touchIgnore = true;
        BPRecoverSeq.StartSeq((b) =>
        {
            if (b)
            {
                ADVCore.CancelCmdAll();
                adv.fadeCtrl.Play(2);
                ph = 101;
            }
            else
            {
                ShortCutCtrl.SetUp(ShortCutCtrl.Location.Commu, CheckSC, NotifySC);
                if (act != null)
                {
                    act();
                }
                ADVCmds.touchIgnore = false;
                ph = retph;
            }
        }, _mode);
    }
    /// <summary>
    /// Recovery started from the script. Mode 1 is used unless the trainer for cid needs more BP
    /// than the player's maximum, which gives mode 2; for example, require_bp 120 with max_bp 100
    /// gives 2.
    /// </summary>
    public void BPRecoverFromScr(System.Action act, string cid)
    {

        {
            int retph = ph;
            ++ph;

            int mode = 1;
            JSONArray jatr;
            if (jobj.TryGetArray("trainers", out jatr))
            {
                foreach (JSONValue jv in jatr)
                {
                    string csid;
                    if (!jv.Obj.TryGetString("mst_costume_id", out csid))
                    {
                        continue;
                    }
                    JSONObject jojo;
                    if (!ParamWatcher.mst_costume_array.TryGetObject(csid, out jojo))
                    {
                        continue;
                    }
                    if (cid != jojo.GetString("mst_chara_id"))
                    {
                        continue;
                    }

                    double dv;
                    if (jv.Obj.TryGetNumber("require_bp", out dv))
                    {
                        mode = ((int)dv > ParamWatcher.player2.max_bp) ? 2 : 1;
                    }
                    break;
                }
            }

            BPRecover(retph, act, mode);
        }
    }

    /// <summary>
    /// Maps a touched slot back to its character id and forwards it to adv as Rcv_SelCharaTouch.
    /// The slot is found by comparing the touched object's parent with the layout for the list
    /// length. Ids come from plain strings in Commu and from mst_chara_id in Training and Event.
    /// </summary>
    private void CBBtnCS(GameObject go)
    {

        if (ADVCmds.touchIgnore)
            return;
        string[] charaID = new string[3];

        int num = 0;

        switch (mode)
        {
            case Mode.Commu:
                {
                    JSONArray jaccs = jobj["communities"].Array;
                    num = jaccs.Length;
                    if (num > 3)
                    {
                        num = 3;
                    }
                    for (int i = 0; i < num; ++i)
                    {
                        charaID[i] = jaccs[i].Str;
                    }
                }
                break;
            case Mode.Training:
                {
                    JSONArray jaccs = jobj["trainers"].Array;
                    num = jaccs.Length;
                    if (num > 3)
                    {
                        num = 3;
                    }
                    for (int i = 0; i < num; ++i)
                    {
                        charaID[i] = jaccs[i].Obj.GetString("mst_chara_id");
                    }
                }
                break;
            case Mode.Event:
                {
                    JSONArray jaccs = jobj["communities"].Array;
                    num = jaccs.Length;
                    if (num > 3)
                    {
                        num = 3;
                    }
                    for (int i = 0; i < num; ++i)
                    {
                        charaID[i] = jaccs[i].Obj.GetString("mst_chara_id");
                    }
                }
                break;
            default:
                break;
        }

        Transform tr = go.transform.parent;
        _Log("hit " + tr.name);
        for (int i = 0; i < num; i++)
        {
            if (charStats[num - 1][i].transform == tr)
            {
                adv.SendMessage("Rcv_SelCharaTouch", charaID[i], SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    #endregion
    #endregion

    #region EVENT
    /// <summary>
    /// Background shader animation for Event: bg_cycle is the seconds per loop, bg_sc0 and bg_sc1
    /// the scales at its two ends, and bg_fade the final fraction of the loop used for the w ramp.
    /// </summary>
    public float bg_cycle = 10f;
    public float bg_sc0 = 1f;
    public float bg_sc1 = 2f;
    public float bg_fade = 0.2f;
    private float bg_tc;
    public BoxCollider m_bcCP;
    [HideInInspector]
    public bool bg_stop;
    /// <summary>
    /// Writes _P0 every frame while bg_stop is false. v is the position in the loop; x moves from
    /// 1/bg_sc1 to 1/bg_sc0, y = x − 1/bg_sc0 + 1/bg_sc1, and w ramps from 0 to 1 over the last
    /// bg_fade of the loop. With the defaults, v 0.5 gives x 0.75, y 0.25 and w 0, and v 0.9 gives
    /// w = 1 − 0.1/0.2 = 0.5.
    /// </summary>
    void Update_BGEF()
    {
        if (bg_stop)
        {
            return;
        }
        bg_tc += Time.deltaTime;
        float v = Mathf.Repeat(bg_tc / bg_cycle, 1);
        // Storing the wrapped value keeps bg_tc inside one cycle instead of letting it grow.
        bg_tc = bg_cycle * v;
        Vector4 vv = Vector4.zero;
        float c = 1 / bg_sc0;
        float d = 1 / bg_sc1;

        vv.x = d + (c - d) * v;
        vv.y = vv.x - c + d;
        if (v >= 1 - bg_fade)
        {
            vv.w = 1 - (1 - v) / bg_fade;
        }
        else
        {
            vv.w = 0;
        }
        adv.bgRenderer.material.SetVector("_P0", vv);
    }

    public UILabel labChanceTime;
    /// <summary>
    /// True while chance time runs. StartSA_mE and UpdateDispChanceTime set it, and Update clears
    /// it when the timer ends.
    /// </summary>
    private bool inChanceTime = false;
    /// <summary>
    /// Seconds spent in phase 3010 with the timer shown, used to hide the timer after two.
    /// </summary>
    private float ctc_t;

    /// <summary>
    /// Set when StartSA_mE starts a new period on a fresh entry; cleared in phase 3007.
    /// </summary>
    public static bool chanceTime1st = false;
    #endregion

    #region COMMON
    /// <summary>
    /// Shows (group 1) or hides (group 3) the timer, and only while chance time is active.
    /// </summary>
    public void DispChanceTimeCounter(bool b)
    {
        if (inChanceTime)
        {
            twcTimerRoot.Play(b ? 1 : 3);
        }
    }

    #region SC
    public TweenCtrl twcTimerRoot;
    public CommuSel_Timer commuselTimer;

    /// <summary>
    /// Tells ShortCutCtrl whether a shortcut jump is allowed. It returns false in a tutorial or
    /// with a modal background open. Otherwise, selection phases allow it while the script waits in
    /// selChara, and the menu and list phases allow it.
    /// </summary>
    bool CheckSC()
    {
        if (tutoProg != null)
        {
            return false;
        }

        if (MsgDlg.IsBgOpening())
        {
            return false;
        }
        switch (ph)
        {
            case 10:
            case 1010:
            case 2010:
            case 3010:
                {
                    string cmd = ADVCmds.jsonCmd.GetString("command");
                    if (cmd == "selChara")
                    {
                        return true;
                    }
                }
                break;
            case 30:
            case 41:
            case 51:
            case 3030:
                return true;
        }
        return false;
    }
    /// <summary>
    /// Performs the jump: cancels a pending selChara command, fades out, and lets phase 101 call
    /// ShortCutCtrl.Jump.
    /// </summary>
    void NotifySC()
    {
        string cmd = ADVCmds.jsonCmd.GetString("command");
        if (cmd == "selChara")
        {
            ADVCore.CancelCmdAll();
        }
        adv.fadeCtrl.Play(2);
        ph = 101;
    }
    #endregion
    #endregion

    #region COMMU_NOMINATION
    /// <summary>
    /// Icon textures keyed by asset name, filled by SetUpFx and SetUp_mE and emptied by
    /// DestCommunities.
    /// </summary>
    Dictionary<string, Texture2D> dicIconTex = new Dictionary<string, Texture2D>();
    #endregion

    /// <summary>
    /// Explains a CP shortfall for a called character: owned cp, the call cost, that character's
    /// require_cp × boost_scale, and their sum, then calls act. Example: a call cost of 10 and
    /// require_cp 20 at scale 2 show 40 and a total of 50.
    /// </summary>
    public void DispNominationErrDialog(string cid, System.Action act)
    {
        int owncnt = ParamWatcher.GetUseItemCountOwn("cp");
        int reqcnt = (int)jobj.GetNumber("call_require_count");
        int cpcnt = (int)ParamWatcher.charas[cid].Obj.GetNumber("require_cp");
        cpcnt *= boost_scale;
        MsgDlgCore.TextData textData=MsgDlg.Find("commutop_2_2");

        textData.m_message = string.Format(textData.m_message, owncnt, reqcnt, cpcnt, reqcnt + cpcnt);
        MsgDlg.OpenBg();
        MsgDlg.Open(textData,
            (ret) =>
            {
                MsgDlg.Close();
                MsgDlg.CloseBg();
                act();
            }, false);
    }
}
