/*
 * Drives one list screen whose contents, layout and tap handling are all chosen by the static
 * s_ListMode: support picking before a mission, deck member editing, a character list for swapping
 * members, the friend list, received friend requests and an opponent deck preview. Start sets up
 * the layout for the mode and waits for ADVStd. It then runs _init, which fetches JSON through
 * _init_EndPoints into shared TeamInfo statics and builds chararoot cells under m_ListGrid. Card
 * and icon textures load later, page by page, from OnRecenterFinished or the deck download kicks,
 * and isDownloadRequest lets only one such loop run at a time. Handlers leave by setting sname and
 * isReturnOK and starting a fade; Update finishes the scene change once the fade and any battle
 * preload have ended.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class Mission_SupportSelect2 : MonoBehaviour
{
    //--------------------------------------
    //サポート/デッキメンバー/フレンド共通
    //--------------------------------------

    private Tutorial.Progress	tutoProg;

    /// <summary>
    /// Set in Start and cleared by Update on the first frame with no fade running; no other code in
    /// this class uses it.
    /// </summary>
    private bool		isSLoading;             // ロード中か
    /// <summary>
    /// True until the first batch of images is bound. The download kicks check it so that progress
    /// reporting, guide text and the end of the loading curtain (EndTC, LoadingGUIOff, FadeIn)
    /// happen once per scene load, and each path that handles it sets it false.
    /// </summary>
    private bool		is1stSLoading;          // 最初のLoading中か

    /// <summary>
    /// Each value picks the data source, cell setup and tap behavior in the switches below. The
    /// value sits in a static field, so it outlives a scene load: handlers set it and then load
    /// "Mission_SupportSelect" to reopen the list in another mode, e.g. LM_DECK_LATER to
    /// LM_CHARALIST when a slot is tapped.
    /// </summary>
    public enum ListMode
    {
        /// <summary>
        /// Support selection: built by initSubMission from the "support" array, with images loaded
        /// per visible page.
        /// </summary>
        LM_SUPPORT,
        /// <summary>
        /// Shares every code path with LM_DECK_LATER except Start, where this value registers the
        /// shortcut location DeckMember instead of LastLocation.
        /// </summary>
        LM_DECK_FIRST,
        /// <summary>
        /// Deck editing as reached back from the character list; CHARALIST taps and returns switch
        /// to this value before reloading.
        /// </summary>
        LM_DECK_LATER,
        /// <summary>
        /// Character list used to fill or change one deck slot; the slot comes from the PlayerPrefs
        /// key "SelectCharaIndex".
        /// </summary>
        LM_CHARALIST,
        LM_FRIENDLIST,
        /// <summary>
        /// Received friend requests; behaves like LM_FRIENDREQUEST_FROMTOP except that
        /// OnClickReturn goes to FriendTop instead of MyPageV2Kicker.
        /// </summary>
        LM_FRIENDREQUEST,
        LM_FRIENDREQUEST_FROMTOP,
        /// <summary>
        /// Opponent preview before it is shown: Awake moves the GUI root off screen and _init
        /// builds nothing; OnCallFromRankingDisp later fills enemyDeck.
        /// </summary>
        LM_PVPLOAD,
        /// <summary>
        /// Opponent preview mode in which _init_EndPoints calls opponent_confirm and fills
        /// s_EnemyDeckJson if it is still null.
        /// </summary>
        LM_PVPDECK,
    };
    //モード設定
    public static ListMode s_ListMode = ListMode.LM_SUPPORT;

    /// <summary>
    /// Scene that OnClickReturn leaves to from deck editing outside the tutorial, assigned to sname
    /// in the TeamInfoUpload callback.
    /// </summary>
    public static string s_returnSceneName = "MyPageV2Kicker";

    /// <summary>
    /// Input blocker. Loading, arrow paging, auto-set and drag-off turn it on, and the matching
    /// download loop, FinishedSetEnd or OnFinishedOFF turns it off again.
    /// </summary>
    public GameObject			m_GUIMask;
    public UICamera				NGUICam;
    /// <summary>
    /// In PvP mode it is parked at x 2000 to hide the screen and moved back to x 0 by
    /// initEnemyDeck; OnClickReturn ignores taps while x is not 0.
    /// </summary>
    public GameObject			m_GUIRoot;

    //------------------------------
    // プレイヤー選択
    //------------------------------
    public static string		s_EnemyDeckJson;
    /// <summary>
    /// Request id from AssetBundleMan.Load in _init, kept only until the rank prefab has been taken
    /// out and the bundle is unloaded.
    /// </summary>
    private string				ldReqId;

    //------------------------------
    // リスト制御
    //------------------------------
    // リストアイテム
    public GameObject			m_ListCellPrefab;
    // リストコンテナ
    public GameObject			m_ListGrid;
    // リストパネル
    public UIPanel				m_ListPanel;
    // アロー(←)
    public GameObject			m_arrowLeft;
    // アロー(→)
    public GameObject			m_arrowRight;
    // タイトルスプライト
    public UISprite				m_title;
    // ガイドテキスト
    public UILabel				m_guide;
    // スクロールバー
    public GameObject			m_scrollbar;
    // プレイヤーステータス部
    public GameObject			m_Status;
    // テキストBG
    public UISprite				m_BG;
    // シーンタイトル
    public GameObject			m_sceneTitle;
    // デッキ番号
    public decknumber_status	m_decknumber;
    // フレンド一括承認クラス
    public freind_allagreement	m_freindAllagreement;
    // フレンド管理クラス
    public freind_management	m_freindManagement;
    //サポートリスト
    Boomlagoon.JSON.JSONArray	supportsArray;

    //リストセンタリング制御
    public UICenterOnChildEx	mCenter;

    // ガイドテキストエリア
    public GameObject			GuidtextArea;
    // プレイヤーランク
    public GameObject			playerrank;

    // リストのdataがDLし終わったらカウントアップ(<0:DL前)
    private static int			reDownloads = 0;
    /// <summary>
    /// Cell for slot 0 of the current deck; the deck download kicks and addSubSallyMember center
    /// the list on it and then clear it.
    /// </summary>
    private GameObject			go1st;

    /// <summary>
    /// Set when card selection opens inside this scene ("NGUCameraON"); presses, arrows, auto-set
    /// and shortcuts are refused until ReturnFromCardSelectOK or ReturnFromCardSelectNO clears it.
    /// </summary>
    private bool				isCardSelect = false;
    /// <summary>
    /// Once true, Update carries out the transition to sname as soon as the fade ends. Most
    /// handlers return early while it is set, so a second tap during the fade cannot start another
    /// transition.
    /// </summary>
    private bool				isReturnOK = false;
    /// <summary>
    /// Target of the pending transition. Besides real scene names, Update treats "MyPageV2Kicker",
    /// "NGUCameraON", "Ranking" and "shortcut" specially.
    /// </summary>
    private string				sname = null;
    /// <summary>
    /// Asks Update to release every reference-counted card and member texture before the scene
    /// change, but only once isDownloadRequest is false, so no running loop is cut off mid-load.
    /// </summary>
    private bool				isDeleteAllCardTexture = false;
    /// <summary>
    /// Busy flag for the image download kicks: a kick started while it is set returns at once, and
    /// reinitSubMemberCardImageDownload waits for it to clear.
    /// </summary>
    private bool				isDownloadRequest = false;
    /// <summary>
    /// Range most recently requested from a page download kick. It is written before the busy
    /// check, and the loop re-reads i_e on every pass, so a later call that is turned away still
    /// moves the end of a loop already running.
    /// </summary>
    private static int			i_s;
    private static int			i_e;

    /// <summary>
    /// Latch that OnPressItem and OnClickReturn set to ignore repeat taps. Update clears it after
    /// the "NGUCameraON" and "Ranking" transitions, and initEnemyDeck clears it when it finishes;
    /// most other paths leave the scene instead.
    /// </summary>
    private bool				isReturnTutorial = false;

    /// <summary>
    /// Set only by _init in LM_PVPLOAD mode, where _init builds no list; no code in this class
    /// reads it.
    /// </summary>
    [HideInInspector]
    public bool					isPVPLOADInitDone = false;

    /// <summary>
    /// Set when a long press opens a detail view. OnLongReleaseItem then snaps the cell back
    /// instead of starting a drag-off, OnDragPressItem ignores drags while it is true, and
    /// OnLongReleaseItem resets it.
    /// </summary>
    private bool				isLongPressItem;



    //DragAndDrop処理
    private int[]				menberPostion = new int[] {-1,-1,-1,-1};

    /// <summary>
    /// Cell being animated by auto-set. OnFinishedSet and initSubMemberImageDownloadKick3 put it
    /// back at nv3 with y 0 and then clear it.
    /// </summary>
    private static GameObject	hideGO;
    /// <summary>
    /// Local position of hideGO taken before its spring, so its x and z can be restored after the
    /// rise to y 610.
    /// </summary>
    private static Vector3		nv3;
    /// <summary>
    /// Count of drag-offs that OnDragPressItem started and OnFinishedOFF has not yet finished;
    /// while it is above zero, arrows, presses, auto-set, return and shortcuts are refused.
    /// </summary>
    private int					ChengingOFF = 0;

    /// <summary>
    /// Deck index before an arrow change; deleteMemberImageDownloadKick releases that deck's four
    /// cells and then resets it to -1.
    /// </summary>
    private int					olddeckNo = -1;

    /// <summary>
    /// Drops scene references and lists, then calls UIDrawCall.ReleaseInactive and
    /// Resources.UnloadUnusedAssets so that assets only the cells used can be freed after the scene
    /// closes.
    /// </summary>
    private void OnDestroy() {
        tutoProg = null;
        m_GUIMask = null;
        m_ListCellPrefab = null;
        m_ListGrid = null;
        m_ListPanel = null;
        m_arrowLeft = null;
        m_arrowRight = null;
        m_title = null;
        m_guide = null;
        m_scrollbar = null;
        m_Status = null;
        m_BG = null;
        m_sceneTitle = null;
        m_decknumber = null;
        m_freindAllagreement = null;
        m_freindManagement = null;
        mCenter = null;
        GuidtextArea = null;
        supportsArray = null;
        go1st = null;
        menberPostion = null;
        autoSetGOs = null;
        autoSetOldIndex = null;
        NGUICam = null;
        m_GUIRoot = null;
        enemyDeck = null;
        enemyName = null;
        enemyLv = null;
        enemyTactics = null;
        playerrank = null;
        UIDrawCall.ReleaseInactive();
        Resources.UnloadUnusedAssets();
    }

    /*************************
    サーバ通信関連
    **************************/
    private IEnumerator _init_EndPoints() {
        // Fetches the JSON the current mode needs into TeamInfo.jsontext or s_EnemyDeckJson. A
        // value already present is reused, so reloading this scene, e.g. deck to character list
        // and back, does not fetch again. The callback below copies ExCall's status and body into
        // _st and _txt; 0 means success and any other status is treated as an error code for
        // ErrDlg.
        int _st = 0;
        string _txt = string.Empty;
        System.Action<int, string> epact = (int st, string txt)=>{
            _st = st;
            _txt = txt;
        };
        switch(s_ListMode) {
        case ListMode.LM_SUPPORT:
            if (tutoProg == null) {
                // s_supportjsontext holds a support response saved by OnClickCP or NotifySC. It is
                // reused, but its deck data is fetched again with deckload, since the deck may
                // have been edited while the player was away.
                if (TeamInfo.s_supportjsontext != null) {
                    yield return StartCoroutine(
                        EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(), epact, true) );
                    if(_st != 0) {
                        yield return StartCoroutine(ErrDlg.OpenSAErr(_st));
                        SceneLoader.GoHomeWithLogin();
                        StopAllCoroutines();
                        yield break;
                    }
                    JSONObject djsonObj = JSONObject.Parse(_txt);
                    JSONObject sjsonObj = JSONObject.Parse(TeamInfo.s_supportjsontext);
                    // Cleared right after parsing, so a saved response is reused for one return
                    // only.
                    TeamInfo.s_supportjsontext = null;
                    // The old "deck" and "decks" keys are removed and the ones from deckload added
                    // in their place; the rest of the saved support response is kept as it was.
                    sjsonObj.Remove("deck");
                    sjsonObj.Remove("decks");
                    sjsonObj.Add("deck", djsonObj["deck"]);
                    sjsonObj.Add("decks", djsonObj["decks"]);
                    TeamInfo.jsontext = sjsonObj.ToString();
                }
                if (TeamInfo.jsontext == null) {
                    // The Training tab asks training_support_select for the list and every other
                    // tab asks support_select, both for Mission_Top2.s_selectQuest.
                    if(Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_NONE) == Mission_Top2.selectTabNo.Training) {
                        yield return StartCoroutine(
                            EndPoints.s_inst.ExCall(EndPoints.s_inst.training_support_select(Mission_Top2.s_selectQuest), epact, true) );
                    } else {
                        yield return StartCoroutine(
                            EndPoints.s_inst.ExCall(EndPoints.s_inst.support_select(Mission_Top2.s_selectQuest), epact, true) );
                    }
                    bool bFadeEnd = true;
                    // On error the loading curtain is closed first (EndTC, with bFadeEnd polled
                    // each frame) and the loading GUI turned off, so the error dialog is visible.
                    if(_st != 0) {
                        LoadingTC.s_inst.EndTC(()=>{
                            bFadeEnd = false;
                        });
                        while(bFadeEnd) {
                            yield return null;
                        }
                        SceneLoader.s_inst.LoadingGUIOff(true);
                        MsgDlgCore.TextData data = ErrDlg.FindSAErr(_st);
                        // A known error code shows its dialog and then queues a return to
                        // Mission_Top3 through Update. An unknown code ends the coroutine with the
                        // curtain already down and nothing queued.
                        if (data != null) {
                            bool waitDlg = true;
                            ErrDlg.Open(data, (int ret)=>{waitDlg=false;});
                            while(waitDlg == true) {
                                yield return null;
                            }
                            sname = "Mission_Top3";
                            SceneLoader.s_inst.FadeOut();
                            isReturnOK = true;
                        } else {
                            yield break;
                        }
                    } else {
                        TeamInfo.jsontext = _txt;
                    }
                }
            } else {
                // サポート選択
                // ダウンロードしたもの使う
                if (string.IsNullOrEmpty(tutoProg.m_json1Path)) {
                    //ダウンロードしたデータがないときは無限ループで何もさせない
                    while (true) {
                        System.Threading.Thread.Sleep(1000);
                    }
                }

                // In the tutorial the support list comes from the tutorial's downloaded JSON
                // (m_json1Path) rather than from a server call.
                yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(tutoProg.m_json1Path));
                TeamInfo.jsontext = SceneLoader.s_inst.m_loadedJson.ToString();

                // "SupportSelectScroll" is set to 1 here and deleted when the tutorial moves on.
                // itemScroll false is the value initSubMemberSelect later passes to each cell's
                // scrollViewEnableSwitch.
                PlayerPrefs.SetInt("SupportSelectScroll", 1);
                itemScroll = false;
            }
            break;
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            // Deck modes reuse jsontext if it is already loaded, e.g. when coming back from the
            // character list; otherwise deckload supplies it.
            if (tutoProg == null) {
                if (TeamInfo.jsontext == null) {
                    yield return StartCoroutine(
                        EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(), epact, true) );
                    if(_st != 0) {
                        yield return StartCoroutine(ErrDlg.OpenSAErr(_st));
                        SceneLoader.GoHomeWithLogin();
                        StopAllCoroutines();
                        yield break;
                    }
                    TeamInfo.jsontext = _txt;
                }
            } else {
                // サポート選択
                // ダウンロードしたものを使う
                if (!string.IsNullOrEmpty(tutoProg.m_json1Path)) {
                    yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(tutoProg.m_json1Path));
                    if (_st != 0) {
                        yield return StartCoroutine(ErrDlg.OpenSAErr(_st));
                        SceneLoader.GoHomeWithLogin();
                        yield return 0;
                    }
                    TeamInfo.jsontext = SceneLoader.s_inst.m_loadedJson.ToString();
                    PlayerPrefs.SetInt("SupportSelectScroll", 1);
                    itemScroll = false;
                }
            }
            break;
        case ListMode.LM_CHARALIST:
            if (tutoProg == null) {
                if (TeamInfo.jsontext == null) {
                    yield return StartCoroutine(
                        EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(), epact, true) );
                    if(_st != 0) {
                        yield return StartCoroutine(ErrDlg.OpenSAErr(_st));
                        SceneLoader.GoHomeWithLogin();
                        StopAllCoroutines();
                        yield break;
                    }
                    TeamInfo.jsontext = _txt;
                }
            } else {
                // サポート選択
                // ダウンロードしたものを使う
                if (!string.IsNullOrEmpty(tutoProg.m_json1Path)) {
                    yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(tutoProg.m_json1Path));
                    if (_st != 0) {
                        yield return StartCoroutine(ErrDlg.OpenSAErr(_st));
                        SceneLoader.GoHomeWithLogin();
                        yield return 0;
                    }
                    TeamInfo.jsontext = SceneLoader.s_inst.m_loadedJson.ToString();
                    itemScroll = false;
                }
            }
            break;
            case ListMode.LM_FRIENDLIST:
                // The friend list is fetched on every entry, since cached jsontext is not checked
                // here, and the body is also handed to ParamWatcher.SetData.
                yield return StartCoroutine(
                    EndPoints.s_inst.ExCall(EndPoints.s_inst.friendlist(), epact, true) );
                // On failure an error is shown, the player is sent home, and jsontext is null.
                if (_st == 0) {
                    ParamWatcher.SetData(_txt);
                    TeamInfo.jsontext = _txt;
                } else {
                    TeamInfo.jsontext = null;
                    yield return StartCoroutine(ErrDlg.OpenSAErr(_st));
                    SceneLoader.GoHomeWithLogin();
                }
                break;
            // Both request modes use the same fetch. On failure StopAllCoroutines also stops the
            // waiting _init, so it never parses the null jsontext; the friend list path instead
            // relies on _init's null check.
            case ListMode.LM_FRIENDREQUEST:
            case ListMode.LM_FRIENDREQUEST_FROMTOP:
                yield return StartCoroutine(
                    EndPoints.s_inst.ExCall(EndPoints.s_inst.friendrequestlist(), epact, true) );
                if (_st == 0) {
                    ParamWatcher.SetData(_txt);
                    TeamInfo.jsontext = _txt;
                } else {
                    TeamInfo.jsontext = null;
                    yield return StartCoroutine(ErrDlg.OpenSAErr(_st));
                    SceneLoader.GoHomeWithLogin();
                    StopAllCoroutines();
                }
                break;
        case ListMode.LM_PVPDECK:
            // The opponent is fetched only while s_EnemyDeckJson is null, keyed by the quest and
            // TeamInfo.s_selectSupport. On failure it stays null, and initEnemyDeck then tells
            // Ranking to close the view.
            if(s_EnemyDeckJson == null) {
                yield return StartCoroutine(
                    EndPoints.s_inst.ExCall(EndPoints.s_inst.opponent_confirm(Mission_Top2.s_selectQuest, TeamInfo.s_selectSupport), epact, true) );
                if (_st == 0) {
                    ParamWatcher.SetData(_txt);
                    s_EnemyDeckJson = _txt;
                } else {
                    yield return StartCoroutine(ErrDlg.OpenSAErr(_st));
                    s_EnemyDeckJson = null;
                }
            }
            break;
        }
    }

    /*************************
    リストアイテム作成
    **************************/
    public static TeamInfo _TeamInfo()
    {
        // Reads the singleton TeamInfo.s_inst on every call; nothing is cached here.
        TeamInfo ti = TeamInfo.s_inst;
        return ti;
    }

    private IEnumerator _init()
    {
        // A throwaway cell is built only to read the name of its m_playerRank object, which serves
        // as both the bundle name and the asset name of the rank prefab; the cell is destroyed
        // right away.
        GameObject ItemCell = (GameObject)Instantiate(m_ListCellPrefab, Vector3.zero, Quaternion.identity);
        chararoot ccomp = (chararoot)ItemCell.GetComponent(typeof(chararoot));
        string anim = ccomp.m_playerRank.gameObject.name;
        Destroy(ItemCell);
        AssetBundleContainer ac = null;
        bool init = false;
        // Load reports through the callback and the init flag is polled each frame. If the
        // container comes back null, playerrank keeps its inspector value.
        ldReqId = AssetBundleMan.s_inst.Load(anim, (AssetBundleContainer p)=>{
            ac = p;
            init = true;
        });
        while(init == false) {
            yield return null;
        }
        if(ac != null) {
            yield return ac.LoadAsset<GameObject>(anim);
            playerrank = (GameObject)ac.AssetObj;
        }
        // The bundle is unloaded once the prefab is held in playerrank, which the list builders
        // then copy for each cell's rank badge.
        AssetBundleMan.s_inst.Unload(ldReqId);
        ldReqId = null;

        // Each branch fetches data and then starts its list builder without waiting for it, so
        // _init can end while cells are still being created.
        switch(s_ListMode) {
        case ListMode.LM_SUPPORT:
            yield return StartCoroutine(_init_EndPoints());
            if(m_Status != null) {
                var status_comp = m_Status.GetComponent<StatusBar>();
                if(status_comp != null) {
                    status_comp.Reset();
                }
            }
            StartCoroutine(initSubMission());
            break;
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            // Deck modes reset TeamInfo before the fetch and run _init_personas and then
            // _init_charas after jsontext is set; the cells read m_TeamMembers that these build.
            _TeamInfo().TeamInfoInit();
            yield return StartCoroutine(_init_EndPoints());
            yield return StartCoroutine(_TeamInfo()._init_personas());
            yield return StartCoroutine(_TeamInfo()._init_charas());
            StartCoroutine(initSubSallyMember());
            break;
        case ListMode.LM_CHARALIST:
            _TeamInfo().TeamInfoInit();
            yield return StartCoroutine(_init_EndPoints());
            yield return StartCoroutine(_TeamInfo()._init_personas());
            yield return StartCoroutine(_TeamInfo()._init_charas());
            StartCoroutine(initSubMemberSelect());
            break;
        case ListMode.LM_FRIENDLIST:
            yield return StartCoroutine(_init_EndPoints());
            // Null jsontext means the fetch failed and the error path has already sent the player
            // home.
            if (TeamInfo.jsontext == null) {
                yield break;
            }
            // The counts in "friend_status" fill the top bar text.
            var jsonfriendstate = JSONObject.Parse(TeamInfo.jsontext).GetObject("friend_status");
            m_freindManagement.m_friendTopbar.m_count1.text = string.Empty + jsonfriendstate["friends_count"];
            m_freindManagement.m_friendTopbar.m_count2.text = string.Empty + jsonfriendstate["max_friends"];
            StartCoroutine(initSubFriend());
            break;
        case ListMode.LM_FRIENDREQUEST:
        case ListMode.LM_FRIENDREQUEST_FROMTOP:
            yield return StartCoroutine(_init_EndPoints());
            var jsonrequeststate = JSONObject.Parse(TeamInfo.jsontext).GetObject("friend_status");
            // Number is a double and the cast drops any fraction. The bulk button is enabled only
            // when at least one request was received; otherwise it keeps its existing state.
            int qf = (int)jsonrequeststate["recv_request_count"].Number;
            int qfmax = (int)jsonrequeststate["max_recv_request"].Number;
            m_freindAllagreement.m_friendTopbar.m_count.text = string.Empty + qf;
            m_freindAllagreement.m_friendTopbar.m_max.text = string.Empty + qfmax;
            if (qf > 0) {
                m_freindAllagreement.m_agreementButton.isEnabled = true;
            }
            StartCoroutine(initSubFriend());
            break;
        case ListMode.LM_PVPLOAD:
            // PvP loading builds nothing here; initEnemyDeck runs later, started by
            // OnCallFromRankingDisp.
            isPVPLOADInitDone = true;
            break;
        }
    }

    /// <summary>
    /// Builds one cell per entry of "friends" and fills its player info from the JSON. Textures are
    /// not loaded here; OnRecenterFinished loads them for the visible range.
    /// </summary>
    private IEnumerator initSubFriend()
    {
        if(TeamInfo.jsontext == null) {
            yield break;
        }

        JSONObject jsonObj = JSONObject.Parse(TeamInfo.jsontext);
        JSONValue jsonVal = jsonObj["friends"];
        supportsArray = jsonVal.Array;

        UIGrid g = (UIGrid)m_ListGrid.GetComponent(typeof(UIGrid));

        int exp;
        int lv;
        for(int i = 0; i < supportsArray.Length; i++) {
            // itemにサポートリストをバインド
            GameObject ItemCell = (GameObject)Instantiate(m_ListCellPrefab,Vector3.zero, Quaternion.identity);
            // Cell names are three-digit indexes, e.g. i 7 gives "007".
            ItemCell.name = string.Empty + i.ToString("000");
            ItemCell.transform.parent = m_ListGrid.transform;
            ItemCell.transform.localScale = Vector3.one;
            ItemCell.transform.localPosition = Vector3.zero;

            chararoot ccomp = (chararoot)ItemCell.GetComponent(typeof(chararoot));
            if (ccomp != null) {
                // メモリ使用量削減用にDL前表示を外出し
                ccomp.m_loading.SetActive(true);
                ccomp.Init(i, -1, 1);
                ccomp.SetMark(999);

                // Missing fields fall back to defaults: user_id 0, the id strings empty, is_friend
                // false.
                ccomp.m_pInfo.pID = JsonUtil.GetInt(supportsArray[i].Obj, "user_id", 0);
                ccomp.m_pInfo.cID = JsonUtil.GetString(supportsArray[i].Obj, "persona_id", string.Empty);
                ccomp.m_pInfo.pname = JsonUtil.GetString(supportsArray[i].Obj, "mst_chara_id", string.Empty);
                ccomp.m_pInfo.cname = JsonUtil.GetString(supportsArray[i].Obj, "mst_persona_id", string.Empty);
                ccomp.m_pInfo.nickname = JsonUtil.GetString(supportsArray[i].Obj, "nickname", string.Empty);
                ccomp.m_pInfo.friend = JsonUtil.GetInt(supportsArray[i].Obj, "is_friend", 0) != 0;
                // The friend flag from the JSON is overridden by the mode: always true in the
                // friend list and false in the request lists.
                switch(s_ListMode) {
                case ListMode.LM_FRIENDLIST:
                    ccomp.m_pInfo.friend = true;
                    break;
                case ListMode.LM_FRIENDREQUEST:
                case ListMode.LM_FRIENDREQUEST_FROMTOP:
                    ccomp.m_pInfo.friend = false;
                    break;
                }
                    
                ccomp.m_pInfo.pexp = JsonUtil.GetInt(supportsArray[i].Obj, "chara_exp", 0);
                // Levels are not in the JSON; each comes from its exp through a master level table
                // (chara, persona, persona speed).
                lv = ParamWatcher.mst_lvup_chara_array.GetLvInExp(ccomp.m_pInfo.pexp);
                ccomp.m_pInfo.plv = lv;
                ccomp.m_pInfo.cexp = JsonUtil.GetInt(supportsArray[i].Obj, "persona_exp", 0);
                lv = ParamWatcher.mst_lvup_persona_array.GetLvInExp(ccomp.m_pInfo.cexp);
                ccomp.m_pInfo.clv = lv;
                exp = JsonUtil.GetInt(supportsArray[i].Obj, "persona_spd_exp", 0);
                lv = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(exp);
                ccomp.m_pInfo.speed = lv;

                // Power is looked up from the persona id and its level instead of being read from
                // the JSON.
                ccomp.m_pInfo.power = TeamInfo.GetCardPower(ccomp.m_pInfo.cname, ccomp.m_pInfo.clv);
                ccomp.m_pInfo.tlv = JsonUtil.GetInt(supportsArray[i].Obj, "tokusei_lv", 0);

                var pi = PersonalityInfo.Find(ccomp.m_pInfo.cname);
                ccomp.m_cardBase.InitInfo(
                    pi,
                    ccomp.m_pInfo.speed,
                    ccomp.m_pInfo.clv,
                    (int)ccomp.m_pInfo.power,
                    -1,
                    true
                );
                ccomp.m_level.text = string.Empty + ccomp.m_pInfo.plv;
                ccomp.m_name.text = JsonUtil.GetString(supportsArray[i].Obj, "nickname", string.Empty);

                // ログイン時間取得
                DateTime dt;
                // Last login is parsed as UTC and shown in local time; a string that fails to
                // parse counts as now, i.e. 0 hours. Days are shown if at least one full day has
                // passed, otherwise hours: 1 day 5 hours gives "1" + dstring, 23 hours gives "23"
                // + hstring.
                string ll = JsonUtil.GetString(supportsArray[i].Obj, "last_login", string.Empty);
                if (ParamWatcher.CnvStrToUTC(ll, out dt) == true) {
                    dt = dt.ToLocalTime();
                } else {
                    dt = ParamWatcher.GetDateTimeNow();
                }
                TimeSpan ts = ParamWatcher.GetDateTimeNow() - dt;
                ccomp.m_logintimeRoot.SetActive(true);
                string dhstr = null;
                if (ts.Days > 0) {
                    dhstr = string.Empty + ts.Days + dstring;
                } else {
                    dhstr = string.Empty + ts.Hours + hstring;
                }
                ccomp.m_logintime.text = dhstr;

                // ランク変更
                var rankPoint = JsonUtil.GetInt(supportsArray[i].Obj, "rank_point", -1);
                if(rankPoint != -1) {
                    GameObject pgo = ccomp.m_playerRank.gameObject.transform.parent.gameObject;
                    GameObject _playerrank = (GameObject)Instantiate(playerrank, Vector3.zero, Quaternion.identity);
                    playerrank_assets2 pra = _playerrank.GetComponent<playerrank_assets2>();
                    if(pra != null) {
                        _playerrank.transform.parent = pgo.transform;
                        _playerrank.transform.localScale = Vector3.one;
                        _playerrank.transform.localPosition = Vector3.zero;
                        Destroy(ccomp.m_playerRank.gameObject);
                        ccomp.m_playerRank = pra;
                    } else {
                        Destroy(_playerrank);
                    }
                    if(ccomp.m_playerRank != null) {
                        ccomp.m_playerRank.SetRank(rankPoint, true, false);
                    }
                }

                // Every built cell gets this object as its event target.
                ccomp.EventTerget = base.gameObject;
            }
            if (g != null) {
                g.repositionNow = true;
            }
        }

        // With no entries no download loop will ever run, and the loop is what ends the loading
        // curtain, so the curtain, loading GUI and input mask are ended here.
        if (supportsArray.Length == 0) {
            SceneLoader.s_inst.UpdateProgress(100);
            bool bFadeEnd = true;
            LoadingTC.s_inst.EndTC(()=>{
                bFadeEnd = false;
            });
            while(bFadeEnd) {
                yield return null;
            }
            SceneLoader.s_inst.LoadingGUIOff(true);
            SceneLoader.s_inst.FadeIn();
            m_GUIMask.SetActive(false);
        }
        mCenter.Page1st();
        yield return true;
    }

    /// <summary>
    /// Scroll setting passed to character list cells; tutorial loads in _init_EndPoints set it to
    /// false.
    /// </summary>
    bool itemScroll = true;
    /// <summary>
    /// Unit suffixes appended to the login age in friend and support cells (hours here, days
    /// below).
    /// </summary>
    public string hstring = "時間";
    public string dstring = "日";
    /// <summary>
    /// Same binding as initSubFriend but from the "support" array. It also keeps each entry's JSON
    /// object, the rank point and the skill level, and hides each cell's root until its image
    /// download shows it again.
    /// </summary>
    private IEnumerator initSubMission()
    {
        if(TeamInfo.jsontext == null) {
            yield break;
        }

        JSONObject jsonObj = JSONObject.Parse(TeamInfo.jsontext);
        JSONValue jsonVal = jsonObj["support"];
        supportsArray = jsonVal.Array;

        UIGrid g = (UIGrid)m_ListGrid.GetComponent(typeof(UIGrid));

        int exp;
        int lv;
        for(int i = 0; i < supportsArray.Length; i++) {
            // itemにサポートリストをバインド
            GameObject ItemCell = (GameObject)Instantiate(m_ListCellPrefab,Vector3.zero, Quaternion.identity);
            int j = 0 + i;
            ItemCell.name = string.Empty + j.ToString("000");
            ItemCell.transform.parent = m_ListGrid.transform;
            ItemCell.transform.localScale = Vector3.one;
            ItemCell.transform.localPosition = Vector3.zero;

            chararoot ccomp = (chararoot)ItemCell.GetComponent(typeof(chararoot));
            if (ccomp != null) {
                // A JSONObject built from the entry is kept on the cell; OnPressItem passes it to
                // BattleInfo2.SetSelectedSupportData when this support is picked.
                ccomp.m_supportJSONObj = new JSONObject(supportsArray[i].Obj);

                // メモリ使用量削減用にDL前表示を外出し
                ccomp.m_loading.SetActive(true);
                ccomp.Init(i, -1, 1);
                ccomp.SetMark(4);

                ccomp.m_pInfo.pID = JsonUtil.GetInt(supportsArray[i].Obj, "user_id", 0);
                ccomp.m_pInfo.cID = JsonUtil.GetString(supportsArray[i].Obj, "persona_id", string.Empty);
                ccomp.m_pInfo.pname = JsonUtil.GetString(supportsArray[i].Obj, "mst_chara_id", string.Empty);
                ccomp.m_pInfo.cname = JsonUtil.GetString(supportsArray[i].Obj, "mst_persona_id", string.Empty);
                ccomp.m_pInfo.nickname = JsonUtil.GetString(supportsArray[i].Obj, "nickname", string.Empty);
                ccomp.m_pInfo.friend = JsonUtil.GetInt(supportsArray[i].Obj, "is_friend", 0) != 0;
                // Kept on the cell so OnPressItem can store it as
                // TeamInfo.s_selectSupportRankPoint.
                ccomp.m_pInfo.rankpoint = JsonUtil.GetInt(supportsArray[i].Obj, "rank_point", -1);
                    
                ccomp.m_pInfo.pexp = JsonUtil.GetInt(supportsArray[i].Obj, "chara_exp", 0);
                lv = ParamWatcher.mst_lvup_chara_array.GetLvInExp(ccomp.m_pInfo.pexp);
                ccomp.m_pInfo.plv = lv;
                ccomp.m_pInfo.cexp = JsonUtil.GetInt(supportsArray[i].Obj, "persona_exp", 0);
                lv = ParamWatcher.mst_lvup_persona_array.GetLvInExp(ccomp.m_pInfo.cexp);
                ccomp.m_pInfo.clv = lv;
                exp = JsonUtil.GetInt(supportsArray[i].Obj, "persona_spd_exp", 0);
                lv = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(exp);
                ccomp.m_pInfo.speed = lv;
                // Skill level is read only for support entries, not for friends.
                exp = JsonUtil.GetInt(supportsArray[i].Obj, "persona_skill_exp", 0);
                lv = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp(exp);
                ccomp.m_pInfo.skill = lv;

                ccomp.m_pInfo.power = TeamInfo.GetCardPower(ccomp.m_pInfo.cname, ccomp.m_pInfo.clv);
                ccomp.m_pInfo.tlv = JsonUtil.GetInt(supportsArray[i].Obj, "tokusei_lv", 0);

                var pi = PersonalityInfo.Find(ccomp.m_pInfo.cname);
                ccomp.m_cardBase.InitInfo(
                    pi,
                    ccomp.m_pInfo.speed,
                    ccomp.m_pInfo.clv,
                    (int)ccomp.m_pInfo.power,
                    -1,
                    true
                );
                ccomp.m_level.text = string.Empty + ccomp.m_pInfo.plv;
                ccomp.m_name.text = JsonUtil.GetString(supportsArray[i].Obj, "nickname", string.Empty);

                // ログイン時間取得
                DateTime dt;
                string ll = JsonUtil.GetString(supportsArray[i].Obj, "last_login", string.Empty);
                if (ParamWatcher.CnvStrToUTC(ll, out dt) == true) {
                    dt = dt.ToLocalTime();
                } else {
                    dt = ParamWatcher.GetDateTimeNow();
                }
                TimeSpan ts = ParamWatcher.GetDateTimeNow() - dt;
                ccomp.m_logintimeRoot.SetActive(true);
                string dhstr = null;
                if (ts.Days > 0) {
                    dhstr = string.Empty + ts.Days + dstring;
                } else {
                    dhstr = string.Empty + ts.Hours + hstring;
                }
                ccomp.m_logintime.text = dhstr;

                // ランク変更
                var rankPoint = JsonUtil.GetInt(supportsArray[i].Obj, "rank_point", -1);
                if(rankPoint != -1) {
                    GameObject pgo = ccomp.m_playerRank.gameObject.transform.parent.gameObject;
                    GameObject _playerrank = (GameObject)Instantiate(playerrank, Vector3.zero, Quaternion.identity);
                    playerrank_assets2 pra = _playerrank.GetComponent<playerrank_assets2>();
                    if(pra != null) {
                        _playerrank.transform.parent = pgo.transform;
                        _playerrank.transform.localScale = Vector3.one;
                        _playerrank.transform.localPosition = Vector3.zero;
                        Destroy(ccomp.m_playerRank.gameObject);
                        ccomp.m_playerRank = pra;
                    } else {
                        Destroy(_playerrank);
                    }

                    if(ccomp.m_playerRank != null) {
                        ccomp.m_playerRank.SetRank(rankPoint, true, false);
                    }
                }

                ccomp.EventTerget = base.gameObject;
                // Hidden until initSubMissionImageDownload reshows it when the cell enters the
                // loaded range; destroyImage2 hides it again when it leaves.
                ccomp.m_root.SetActive(false);
            }
            if (g != null) {
                g.repositionNow = true;
            }
        }

        if (supportsArray.Length == 0) {
            SceneLoader.s_inst.UpdateProgress(100);
            bool bFadeEnd = true;
            LoadingTC.s_inst.EndTC(()=>{
                bFadeEnd = false;
            });
            while(bFadeEnd) {
                yield return null;
            }
            SceneLoader.s_inst.LoadingGUIOff(true);
            SceneLoader.s_inst.FadeIn();
            m_GUIMask.SetActive(false);
        }
        mCenter.Page1st();
        yield return true;
    }
    /// <summary>
    /// Builds four cells per deck for every deck, deck by deck, so child index equals deck * 4 +
    /// slot. addSubSallyMember and OnClickAutoSet rely on that order. Only the current deck gets
    /// textures, through initSubMemberImageDownloadKick.
    /// </summary>
    private IEnumerator initSubSallyMember()
    {
        // Once recentering finishes, deleteMemberImageDownloadKick frees the previous deck's
        // images and ends the first load.
        mCenter.onFinished = OnFinishedMemberImageDownloadKick;
        UIGrid g = (UIGrid)m_ListGrid.GetComponent(typeof(UIGrid));

        deckSelectSwitch();
        GameObject ItemCell = null;
        // Entry slot + deck * 4 holds a team member index, or -1 for an empty slot. With 3 decks
        // there are 12 entries, and deck 2 slot 1 is entry 9.
        menberPostion = new int[4 * _TeamInfo().DeckCount];
        for (int i = 0; i < menberPostion.Length; i++) {
            menberPostion[i] = -1;
        }
        for (int di = 0; di < _TeamInfo().DeckCount; di++) {
            for (int j = 0; j < _TeamInfo().m_TeamMembers.Count; j++) {
                TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[j];
                // A member is placed only if it has a slot (SelectNo >= 0), belongs to this deck
                // and has DeckNo >= 0; if two members claim one slot, the later one in
                // m_TeamMembers wins.
                if(tm.SelectNo >= 0 && tm.DeckIndex == di) {
                    if(tm.DeckNo >= 0) {
                        menberPostion[tm.SelectNo + di * 4] = j;
                    }
                }
            }
            // Length / DeckCount is the four slots of one deck.
            for (int i = 0; i < menberPostion.Length / _TeamInfo().DeckCount; i++) {
                ItemCell = (GameObject)Instantiate(m_ListCellPrefab,Vector3.zero, Quaternion.identity);
                ItemCell.transform.parent = m_ListGrid.transform;
                ItemCell.transform.localScale = Vector3.one;
                ItemCell.transform.localPosition = Vector3.zero;

                chararoot ccomp = (chararoot)ItemCell.GetComponent(typeof(chararoot));
                if (ccomp != null) {
                    ccomp.m_loading.SetActive(true);
                    ccomp.m_pInfo.pID = -1;
                    // Outside the tutorial names are "deck_slot", e.g. deck 1 slot 2 gives
                    // "01_002"; in the tutorial only the slot, "002". The download kicks look
                    // cells up by the same pattern.
                    if (tutoProg == null) {
                        ccomp.RenameObject(string.Empty + di.ToString("00") + "_" + i.ToString("000"));
                    } else {
                        ccomp.RenameObject(string.Empty + i.ToString("000"));
                    }
                }
                    
                if (tutoProg == null) {
                    ItemCell.name = string.Empty + di.ToString("00") + "_" + i.ToString("000");
                } else {
                    ItemCell.name = string.Empty + i.ToString("000");
                }
                if (menberPostion[i + di * 4] >= 0) {
                    // Only slot 0 of the current deck is remembered for centering.
                    if(i == 0 && di == _TeamInfo().DeckNo) {
                        go1st = ItemCell;
                    }
                    // Filled slots get the member bound, with drag allowed for every slot except
                    // 0.
                    yield return StartCoroutine(initSubMember(ItemCell, menberPostion[i + di * 4], false, i, i != 0));
                } else {
                    // Empty slots get data index -(slot + 1), so slot 0 is -1 and slot 3 is -4.
                    // OnPressItem stores that value as "SelectCharaIndex", and the character list
                    // turns it back into a slot with -si - 1.
                    if (ccomp != null) {
                        ccomp.m_loading.SetActive(false);
                        if (tutoProg == null) {
                            ccomp.Init(-(i+1), -1, 2);
                        } else {
                            if (i == 0) {
                                ccomp.Init(-(i+1), -1, 0);
                            } else {
                                ccomp.Init(-(i+1), -1, 2);
                            }
                        }
                        ccomp.scrollViewEnableSwitch(false);
                        ccomp.SetMark(i);
                        ccomp.icon.enabled = false;
                        ccomp.m_cardBase.transform.parent.gameObject.SetActive(false);
                        ccomp.EventTerget = base.gameObject;
                    }
                }
                if (g != null) {
                    g.repositionNow = true;
                }
            }
        }
        // Reset before the kick counts up, so deleteMemberImageDownloadKick waits for this deck's
        // four slots.
        reDownloads = 0;
        StartCoroutine(initSubMemberImageDownloadKick());
        yield return true;
    }

    /// <summary>
    /// Name of the cell whose card is being changed in card selection; the reinit coroutines find
    /// it with GameObject.Find on return.
    /// </summary>
    private static string s_SelectCharaObjectName = string.Empty;
    /// <summary>
    /// Builds one cell per entry in the chara master, owned or not. Owned characters are bound to a
    /// team member entry; the rest get an inert placeholder.
    /// </summary>
    private IEnumerator initSubMemberSelect()
    {
        // Negative when the list was opened from an empty deck slot (see initSubSallyMember).
        int mi = PlayerPrefs.GetInt("SelectCharaIndex");

        var deckStrs = TeamInfo.s_inst.GetMembersSelectedDeckText();

        GameObject ItemCell = null;
        UIGrid g = (UIGrid)m_ListGrid.GetComponent(typeof(UIGrid));

        foreach(var x in ParamWatcher.mst_chara_array.index) {
            ItemCell = (GameObject)Instantiate(m_ListCellPrefab, Vector3.zero, Quaternion.identity);
            ItemCell.transform.parent = m_ListGrid.transform;
            ItemCell.transform.localScale = Vector3.one;
            ItemCell.transform.localPosition = new Vector3 (-1000, 0, 0);
            ItemCell.name = string.Empty + x.Value.number.ToString("000");

            var anid = x.Value.mst_chara_id;
            var isDeck = false;
            int di = -1;
            int lditem = -1;
            // The chosen entry is the first one for this character, replaced by the one in the
            // current deck if there is one; e.g. a character in decks 0 and 2, with deck 2
            // current, uses its deck 2 entry.
            for (int j = 0; j < _TeamInfo().m_TeamMembers.Count; j++) {
                TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[j];
                if(tm.ID == anid) {
                    isDeck = true;
                    if(di == -1) {
                        di = j;
                    }
                    if(tm.DeckIndex == _TeamInfo().DeckNo) {
                        di = j;
                        // When opened from an empty slot, the character holding slot 0 of the
                        // current deck is marked so that it is built below with events off and
                        // cannot be picked.
                        if(mi < 0) {
                            if(tm.SelectNo == 0) {
                                lditem = j;
                            }
                        }
                    }
                }
            }

            chararoot ccomp = (chararoot)ItemCell.GetComponent(typeof(chararoot));
            if (ccomp != null) {
                ccomp.m_loading.SetActive(true);
                ccomp.m_pInfo.pID = -1;

                ccomp.RenameObject(string.Empty + ItemCell.name);

                {
                    string s;
                    // Deck text is looked up by character id and is empty for characters in no
                    // deck.
                    if(deckStrs.TryGetValue(anid, out s))
                    {
                        ccomp.SetSelectedDeckText(s);
                    }
                    else
                    {
                        ccomp.SetSelectedDeckText(string.Empty);
                    }
                }
            }

            if(isDeck) {
                if(lditem != -1) {
                    yield return StartCoroutine(initSubMember(ItemCell, di, itemScroll, 999, false, false));
                } else {
                    yield return StartCoroutine(initSubMember(ItemCell, di, itemScroll, 999, false, true));
                }
            } else {
                // Characters not in m_TeamMembers get an inert cell whose cID holds the character
                // id, which initSubMemberImageDownload later uses for a faded icon.
                yield return StartCoroutine(initSubMemberHidn(ItemCell, anid, itemScroll, 999));
            }
            if (g != null) {
                g.repositionNow = true;
            }
        }
        mCenter.Page1st();
        yield return true;
    }

    //Rendering制御
    private IEnumerator initSubMissionImageDownload(GameObject ItemCell, int j) {
        // If the card texture is already set (the cell was only hidden by destroyImage2) the cell
        // is just shown again. Otherwise the card base and frame textures and the character icon
        // are loaded with reference counts, and the friend mark is set from the player info.
        chararoot ccomp = (chararoot)ItemCell.GetComponent(typeof(chararoot));
        if (ccomp != null) {
            if (ccomp.m_cardBase.m_base.mainTexture != null) {
                ccomp.m_root.SetActive(true);
                yield break;
            }
            ccomp.m_root.SetActive(true);
            ccomp.m_loading.SetActive(true);
            ccomp.m_isDestroyRequest = false;

            yield return StartCoroutine(_TeamInfo()._SetCardTextureWithReferenceCount(ccomp.m_pInfo.cname, Card.ThumbTypeClass.ThumbType.MID));
            // The textures are read from TeamInfo's dictionaries, keyed by persona id for the base
            // and by frame type name for the frame, after the loading coroutine returns.
            ccomp.m_cardBase.m_base.mainTexture = _TeamInfo().m_MemberCardTexturesB[ccomp.m_pInfo.cname].m_Texture;
            if (ccomp.m_cardBase.m_frame != null) {
                ccomp.m_cardBase.m_frame.mainTexture = _TeamInfo().m_MemberCardTexturesF[
                    Card.ThumbTypeClass.MakeCardFrameTypeName(ccomp.m_pInfo.cname)].m_Texture;
            }
            ccomp.m_cardBase.SetElementType(ccomp.m_pInfo.cname);
            yield return StartCoroutine(_TeamInfo()._SetCharaTexture(ccomp.icon, ccomp.m_pInfo.pname));
            ccomp.icon.color = new Color(1,1,1,1);
            
            ccomp.m_cardEmpty.color = new Color(0,0,0,0.01f);
            if (ccomp.m_pInfo.friend) {
                ccomp.m_friend.enabled = true;
            } else {
                ccomp.m_friend.enabled = false;
            }
            ccomp.SetDirty();
            ccomp.m_loading.SetActive(false);
        }
        yield return true;
    }
    /// <summary>
    /// Rebinds a deck cell after card selection: it waits for any running download loop, skips a
    /// cell that is already loading, then reads the member's current card and loads its textures.
    /// The card is the member's chosen card when MemberCards[0].ID is set, otherwise its default
    /// card (defIndex).
    /// </summary>
    private IEnumerator reinitSubMemberCardImageDownload(GameObject go, int allindex) {
        while(isDownloadRequest == true) {
            yield return null;
        }
        chararoot ccomp = (chararoot)go.GetComponent(typeof(chararoot));
        if (ccomp != null) {
            if (ccomp.m_isLoading == true) {
                yield break;
            }
            ccomp.m_loading.SetActive(true);
            ccomp.m_isLoading = true;
            ccomp.m_isDestroyRequest = false;
            ccomp.m_isDestroyTexture = false;
            ccomp.m_cardBase.m_isDestroyTexture = false;

            TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[allindex];
            TeamInfo.MemberCards mc;
            if(tm.MemberCards[0].ID != null) {
                mc = _TeamInfo().GetCardItem(tm.MemberCards[0].index);
            } else {
                mc=  _TeamInfo().GetCardItem(tm.defIndex);
            }
            ccomp.m_pInfo.cID = mc.ID;
            ccomp.m_pInfo.cname = mc.name;
            ccomp.m_pInfo.clv = mc.Level;
            ccomp.m_pInfo.power = mc.Power;
            ccomp.m_pInfo.speed = mc.Speed;
            ccomp.m_pInfo.tlv = mc.TokuseiLevel;

            yield return StartCoroutine(_TeamInfo()._SetCardTextureWithReferenceCount(mc.name, Card.ThumbTypeClass.ThumbType.MID));
            ccomp.m_cardBase.m_base.mainTexture = _TeamInfo().m_MemberCardTexturesB[mc.name].m_Texture;
            if (ccomp.m_cardBase.m_frame != null) {
                ccomp.m_cardBase.m_frame.mainTexture = _TeamInfo().m_MemberCardTexturesF[
                    Card.ThumbTypeClass.MakeCardFrameTypeName(mc.name)].m_Texture;
            }

            ccomp.m_cardBase.InitInfo(
                mc.m_pi,
                ccomp.m_pInfo.speed,
                ccomp.m_pInfo.clv,
                (int)ccomp.m_pInfo.power,
                -1,
                true
            );
            ccomp.m_cardBase.SetElementType(ccomp.m_pInfo.cname);
            ccomp.icon.color = new Color(1,1,1,1);
            ccomp.m_cardEmpty.color = new Color(0,0,0,0.01f);
            ccomp.m_level.text = string.Empty + ccomp.m_pInfo.plv;

            // Marked done so that initSubMemberImageDownload skips the cell later.
            ccomp.m_isLoadDone = true;
            ccomp.m_isLoading = false;
            ccomp.m_loading.SetActive(false);
        }
        yield return true;
    }

    /// <summary>
    /// Loads images for one member cell; cells already done or loading are skipped through their
    /// flags. A non-negative index binds full card data, the deck-strength mark and the dere state.
    /// A negative index is a character the player does not own: its icon is drawn at half alpha,
    /// keyed by the cID that initSubMemberHidn stored.
    /// </summary>
    private IEnumerator initSubMemberImageDownload(GameObject go, int index, int allindex, bool scrollLock, int markOffset) {
        chararoot ccomp = (chararoot)go.GetComponent(typeof(chararoot));
        if (ccomp != null) {
            if (ccomp.m_isLoadDone == true || ccomp.m_isLoading == true) {
                yield break;
            }
            ccomp.m_loading.SetActive(true);
            ccomp.m_isLoading = true;
            ccomp.m_isDestroyRequest = false;
            ccomp.m_isDestroyTexture = false;
            ccomp.m_cardBase.m_isDestroyTexture = false;

            string anid = null;
            if (index >= 0) {
                TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[allindex];
                TeamInfo.MemberCards mc;
                if(tm.MemberCards[0].ID != null) {
                    mc = _TeamInfo().GetCardItem(tm.MemberCards[0].index);
                } else {
                    mc=  _TeamInfo().GetCardItem(tm.defIndex);
                }
                anid = tm.ID;
                if(mc != null) {
                    ccomp.m_pInfo.power = mc.Power;
                    ccomp.m_pInfo.speed = mc.Speed;
                    ccomp.m_pInfo.tlv = mc.TokuseiLevel;

                    yield return StartCoroutine(_TeamInfo()._SetCardTextureWithReferenceCount(mc.name, Card.ThumbTypeClass.ThumbType.MID));
                    ccomp.m_cardBase.m_base.mainTexture = _TeamInfo().m_MemberCardTexturesB[mc.name].m_Texture;
                    if (ccomp.m_cardBase.m_frame != null) {
                        ccomp.m_cardBase.m_frame.mainTexture = _TeamInfo().m_MemberCardTexturesF[
                            Card.ThumbTypeClass.MakeCardFrameTypeName(mc.name)].m_Texture;
                    }
    
                    ccomp.m_cardBase.InitInfo(
                        mc.m_pi,
                        ccomp.m_pInfo.speed,
                        ccomp.m_pInfo.clv,
                        (int)ccomp.m_pInfo.power,
                        -1,
                        true
                    );
                    ccomp.m_cardBase.SetElementType(ccomp.m_pInfo.cname);
                }
                ccomp.m_cardEmpty.color = new Color(0,0,0,0.01f);
                ccomp.m_level.text = string.Empty + ccomp.m_pInfo.plv;
                if (ccomp.m_pInfo.friend) {
                    ccomp.m_friend.enabled = true;
                } else {
                    ccomp.m_friend.enabled = false;
                }
                // Dere as a whole percent of DereMax: 45 of 50 gives 90 and the mark stays off, 50
                // of 50 gives 100 and it turns on.
                int dp = tm.Dere;
                dp = dp * 100 / tm.DereMax;
                if (dp >= 100) {
                    ccomp.m_dere.enabled = true;
                } else {
                    ccomp.m_dere.enabled = false;
                }
                ccomp.SetMark(markOffset);
                if (ccomp.setBGNo == 0) {
                    ccomp.icon.color = new Color(1,1,1,1);
                } else {
                    ccomp.SetGray();
                }
            } else {
                anid = ccomp.m_pInfo.cID;
                ccomp.icon.color = new Color(1,1,1,0.5f);
            }
            // The icon texture is loaded with a reference count and then read by character id; the
            // name comes from the chara master.
            yield return StartCoroutine(_TeamInfo()._SetCharaTextureWithReferenceCount(anid));
            ccomp.icon.mainTexture = _TeamInfo().m_TeamMemberTextures[anid].m_Texture;
            var mcd = ParamWatcher.mst_chara_array.GetMaster(anid);            
            ccomp.m_name.text = mcd.name;

            ccomp.SetDirty();
            ccomp.m_isLoadDone = true;
            ccomp.m_isLoading = false;
            ccomp.m_loading.SetActive(false);
        }
        yield return true;
    }
    /// <summary>
    /// Marks a cell for texture release and hides its loading indicator. A cell whose first load is
    /// still running (loading, not done) is left alone.
    /// </summary>
    private void destroyImage(GameObject ItemCell)
    {
        chararoot ccomp = (chararoot)ItemCell.GetComponent(typeof(chararoot));
        if (ccomp != null) {
            if(ccomp.m_isLoadDone == false) {
                if(ccomp.m_isLoading == true) {
                    return;
                }
            }
            ccomp.m_isDestroyRequest = true;
            ccomp.m_loading.SetActive(false);
        }
    }
    /// <summary>
    /// Only hides the cell and its indicator; textures stay set, so a later
    /// initSubMissionImageDownload finds them and just reshows the cell.
    /// </summary>
    private void destroyImage2(GameObject ItemCell)
    {
        chararoot ccomp = (chararoot)ItemCell.GetComponent(typeof(chararoot));
        if (ccomp != null) {
            ccomp.m_loading.SetActive(false);
            ccomp.m_root.SetActive(false);
        }
    }
    /// <summary>
    /// Binds a team member's ids and levels to a cell without loading textures. isDeck false builds
    /// a cell with events off, used in the character list for a character that may not be picked.
    /// Drag cells move on y only with distance 0.2, the drag-off gesture that OnLongReleaseItem
    /// finishes.
    /// </summary>
    private IEnumerator initSubMember(GameObject go, int index, bool scrollLock, int markOffset, bool isDrag, bool isDeck = true) 
    {
        chararoot ccomp = (chararoot)go.GetComponent(typeof(chararoot));
        if (ccomp != null) {
            ccomp.tutoProg	= tutoProg;
            ccomp.isDrag	= isDrag;
            if (isDeck == true) {
                // The member is set with the card it has chosen, or its default card when none is
                // chosen (defIndex).
                ccomp.Init(index, index, 0);
                ccomp.EventTerget = base.gameObject;
            } else {
                ccomp.Init(index, index, 5);
                ccomp.EventTerget = null;
                ccomp.EventEnable = false;
            }
            ccomp.scrollViewEnableSwitch(scrollLock);

            TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[index];
            TeamInfo.MemberCards mc;
            if(tm.MemberCards[0].ID != null) {
                mc = _TeamInfo().GetCardItem(tm.MemberCards[0].index);
            } else {
                mc=  _TeamInfo().GetCardItem(tm.defIndex);
            }
            ccomp.m_pInfo.cID = mc.ID;
            ccomp.m_pInfo.pname = tm.ID;
            ccomp.m_pInfo.cname = mc.name;
            ccomp.m_pInfo.plv = tm.Level;
            ccomp.m_pInfo.clv = mc.Level;

            if (isDrag == true) {
                ccomp.SetDragTargetMoveDimension(new Vector2(0, 1));
                ccomp.SetDragDistance(new Vector2(0, 0.2f));
                ccomp.SetDragTargetSelf();
            }
        }
        yield return true;
    }
    /// <summary>
    /// Placeholder for a character the player does not own: events off, with cID holding the
    /// character id for the faded icon.
    /// </summary>
    private IEnumerator initSubMemberHidn(GameObject go, string cID, bool scrollLock , int markOffset) 
    {
        chararoot ccomp = (chararoot)go.GetComponent(typeof(chararoot));
        if (ccomp != null) {
            ccomp.Init(-1, -1, 4);
            ccomp.scrollViewEnableSwitch(scrollLock);
            ccomp.m_pInfo.cID = cID;
            ccomp.EventTerget = null;
            ccomp.EventEnable = false;
        }
        yield return true;
    }

    /// <summary>
    /// After an arrow tap, rebinds the four cells that already exist for the new deck, children
    /// DeckNo * 4 to DeckNo * 4 + 3, instead of creating new ones, and then starts loading their
    /// textures.
    /// </summary>
    private IEnumerator addSubSallyMember(bool dir)
    {
        GameObject ItemCell = null;
        for (int i = 0; i < menberPostion.Length / _TeamInfo().DeckCount; i++) {
            ItemCell = mCenter.transform.GetChild(_TeamInfo().DeckNo * 4 + i).gameObject;
            if (menberPostion[i + _TeamInfo().DeckNo * 4] >= 0) {
                if(i == 0) {
                    go1st = ItemCell;
                }
                yield return StartCoroutine(initSubMember(ItemCell, menberPostion[i + _TeamInfo().DeckNo * 4], false, i, i != 0));
            } else {
                chararoot ccomp = (chararoot)ItemCell.GetComponent(typeof(chararoot));
                if (ccomp != null) {
                    ccomp.m_loading.SetActive(false);
                    ccomp.Init(-(i+1), -1, 2);
                    ccomp.SetMark(i);
                    ccomp.icon.enabled = false;
                    ccomp.m_cardBase.transform.parent.gameObject.SetActive(false);
                }
            }
        }
        // Reset so that the count from initSubMemberImageDownloadKick4 decides when
        // deleteMemberImageDownloadKick may go on.
        reDownloads = 0;
        if(go1st != null) {
            mCenter.CenterOn(go1st.transform);
            go1st = null;
        }
        StartCoroutine(initSubMemberImageDownloadKick4());
        yield return true;
    }
    /// <summary>
    /// Reloads the deck cell whose card was changed, using the member index stored in
    /// "SelectCharaIndex" by OnPressItem in deck mode.
    /// </summary>
    private IEnumerator reinitSubSallyMember() {
        GameObject go = GameObject.Find(s_SelectCharaObjectName);
        if(go == null) {
            yield break;
        }
        int mi = PlayerPrefs.GetInt("SelectCharaIndex");
        yield return StartCoroutine(reinitSubMemberCardImageDownload(go, mi));
        SceneLoader.s_inst.FadeIn();

        isCardSelect = false;
    }
    /// <summary>
    /// Same as above for the character list, which stores its index under "SelectCharaIndex2".
    /// </summary>
    private IEnumerator reinitSubMemberSelect() {
        GameObject go = GameObject.Find(s_SelectCharaObjectName);
        if(go == null) {
            yield break;
        }
        int mi = PlayerPrefs.GetInt("SelectCharaIndex2");
        yield return StartCoroutine(reinitSubMemberCardImageDownload(go, mi));
        SceneLoader.s_inst.FadeIn();

        isCardSelect = false;
    }
    /// <summary>
    /// Called when card selection returns with a choice. It registers this screen's shortcut
    /// callbacks again, then refreshes the changed cell for the current mode; other modes only get
    /// the registration.
    /// </summary>
    public void ReturnFromCardSelectOK()
    {
        ShortCutCtrl.SetUp(
            ShortCutCtrl.Location.LastLocation,
            CheckSC,
            NotifySC
        );

        switch(s_ListMode) {
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            StartCoroutine(reinitSubSallyMember());
            break;
        case ListMode.LM_CHARALIST:
            StartCoroutine(reinitSubMemberSelect());
            break;
        }
    }
    /// <summary>
    /// Card selection closed without a choice: shortcuts are registered again, the screen fades
    /// back in, and presses are allowed again.
    /// </summary>
    public void ReturnFromCardSelectNO()
    {
        ShortCutCtrl.SetUp(
            ShortCutCtrl.Location.LastLocation,
            CheckSC,
            NotifySC
        );

        SceneLoader.s_inst.FadeIn();
        isCardSelect = false;
    }
    /// <summary>
    /// Fixed cells for the opponent's deck positions; the JSON "position" is 1-based.
    /// </summary>
    public chararoot[]			enemyDeck;
    public UILabel				enemyName;
    public UILabel				enemyLv;
    public UILabel				enemyTactics;
    public KeyNamePrefab		m_tacticsKeyNames;
    /// <summary>
    /// Waits for any fade, fetches the opponent if needed, clears every cell so that positions
    /// missing from the JSON stay empty, then fills cells from "vs_deck.charas", sets level,
    /// tactics and nickname, and ends the loading curtain.
    /// </summary>
    private IEnumerator initEnemyDeck() {
        while(SceneLoader.s_inst.IsFadeExec()) {
            yield return false;
        }

        yield return StartCoroutine(_init_EndPoints());

        if (s_EnemyDeckJson == null) {
            GameObject rank = GameObject.Find("Ranking");
            if (rank != null) {
                rank.SendMessage("OnClosePvpEnemySelect");
            }
            yield break;
        }

        // 再生成の部分
        for(int i = 0; i < enemyDeck.Length; i++) {
            chararoot ccomp = enemyDeck[i];
            ccomp.Init(i, i, 6);
            ccomp.SetMark(i);
            ccomp.icon.enabled = false;
            ccomp.m_cardBase.transform.parent.gameObject.SetActive(false);
            ccomp.scrollViewEnableSwitch(false);
            ccomp.isDrag = false;
            ccomp.EventTerget = null;
            ccomp.EventEnable = false;
            ccomp.m_level.text = string.Empty;
            ccomp.m_name.text = string.Empty;
        }
        JSONObject jsonObj = JSONObject.Parse(s_EnemyDeckJson);

        JSONValue deckJson = jsonObj["vs_deck"];
        JSONValue playerJson = jsonObj["vs_player"];
        JSONValue deckcharasJson = deckJson.Obj["charas"];
        JSONArray deckcharasArray = deckcharasJson.Array;
        for(int i = 0; i < deckcharasArray.Length; i++) {
            // Positions are 1-based: position 1 fills enemyDeck[0]. Entries without a position
            // (-1) are skipped.
            int pos = JsonUtil.GetInt(deckcharasArray[i].Obj, "position", -1);
            if(pos != -1) {
                pos -= 1;
                chararoot ccomp = enemyDeck[pos];
                int isTokusei = JsonUtil.GetInt(deckcharasArray[i].Obj, "is_tokusei", 0);
                // Entries with is_tokusei above 0 are set up with 8, the rest with 7.
                ccomp.Init(i, i, (isTokusei > 0) ? 8 : 7);
                ccomp.icon.enabled = true;
                ccomp.m_cardBase.transform.parent.gameObject.SetActive(true);
                ccomp.m_pInfo.cID = JsonUtil.GetString(deckcharasArray[i].Obj, "persona_id", string.Empty);
                ccomp.m_pInfo.pname = JsonUtil.GetString(deckcharasArray[i].Obj, "mst_chara_id", string.Empty);
                ccomp.m_pInfo.cname = JsonUtil.GetString(deckcharasArray[i].Obj, "mst_persona_id", string.Empty);
                int exp = JsonUtil.GetInt(deckcharasArray[i].Obj, "chara_exp", 0);
                int lv = ParamWatcher.mst_lvup_chara_array.GetLvInExp(exp);
                ccomp.m_pInfo.plv = lv;
                exp = JsonUtil.GetInt(deckcharasArray[i].Obj, "persona_exp", 0);
                lv = ParamWatcher.mst_lvup_persona_array.GetLvInExp(exp);
                ccomp.m_pInfo.clv = lv;

                ccomp.m_pInfo.power = (int)TeamInfo.GetCardPower(ccomp.m_pInfo.cname, ccomp.m_pInfo.clv);
                exp = JsonUtil.GetInt(deckcharasArray[i].Obj, "persona_spd_exp", 0);
                lv = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(exp);
                ccomp.m_pInfo.speed = lv;

                yield return StartCoroutine(_TeamInfo()._SetCardTextureWithReferenceCount(ccomp.m_pInfo.cname, Card.ThumbTypeClass.ThumbType.MID));
                ccomp.m_cardBase.m_base.mainTexture = _TeamInfo().m_MemberCardTexturesB[ccomp.m_pInfo.cname].m_Texture;
                if (ccomp.m_cardBase.m_frame != null) {
                    ccomp.m_cardBase.m_frame.mainTexture = _TeamInfo().m_MemberCardTexturesF[
                        Card.ThumbTypeClass.MakeCardFrameTypeName(ccomp.m_pInfo.cname)].m_Texture;
                }

                var pi = PersonalityInfo.Find(ccomp.m_pInfo.cname);
                ccomp.m_cardBase.InitInfo(
                    pi,
                    ccomp.m_pInfo.speed,
                    ccomp.m_pInfo.clv,
                    (int)ccomp.m_pInfo.power,
                    -1,
                    true
                );
                ccomp.m_cardBase.SetElementType(ccomp.m_pInfo.cname);

                yield return StartCoroutine(_TeamInfo()._SetCharaTextureWithReferenceCount(ccomp.m_pInfo.pname));
                ccomp.icon.mainTexture = _TeamInfo().m_TeamMemberTextures[ccomp.m_pInfo.pname].m_Texture;
                ccomp.m_level.text = string.Empty + ccomp.m_pInfo.plv;
                var mcd = ParamWatcher.mst_chara_array.GetMaster(ccomp.m_pInfo.pname);            
                ccomp.m_name.text = mcd.name;
                ccomp.SetDirty();
            }
        }
        enemyLv.text = deckJson.Obj.GetNumber("deck_lv").ToString();

        // The tactics string is turned into an NPCCmd, and each key in m_tacticsKeyNames is parsed
        // to the same enum; the first match supplies the shown name. With no match the label keeps
        // its old text.
        var pvpTactics = BattleInfo2.GetNpcCmdType(deckJson.Obj.GetString("tactics"));
        foreach(var x in m_tacticsKeyNames.m_KeyNames) {
            var e = (BattleInfo2.NPCCmd)System.Enum.Parse(pvpTactics.GetType(), x.key);
            if(e == pvpTactics) {
                enemyTactics.text = x.name;
                break;
            }
        }
        enemyName.text = playerJson.Obj.GetString("nickname");

        // Moves the GUI root back on screen from its x 2000 hiding place.
        m_GUIRoot.transform.localPosition = new Vector3(0f, 0f, 0f);
        SceneLoader.s_inst.UpdateProgress(100);
        bool bFadeEnd = true;
        LoadingTC.s_inst.EndTC(()=>{
            bFadeEnd = false;
        });
        while(bFadeEnd) {
            yield return null;
        }
        SceneLoader.s_inst.LoadingGUIOff(true);
        SceneLoader.s_inst.FadeIn();
        isReturnTutorial = false;
        yield return true;
    }
    /// <summary>
    /// Entry point from the ranking screen: registers shortcuts, sets the mission phase to
    /// OpponentSel2 and starts initEnemyDeck.
    /// </summary>
    public void OnCallFromRankingDisp()
    {
        ShortCutCtrl.SetUp(
            ShortCutCtrl.Location.LastLocation,
            CheckSC,
            NotifySC
        );
        ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.OpponentSel2);

        StartCoroutine(initEnemyDeck());
    }
    /// <summary>
    /// Public starter for _init; Start calls it once ADVStd is ready.
    /// </summary>
    public void init()
    {
        StartCoroutine(_init());
    }

    /*************************
    初期化処理
    **************************/
    private void Awake()
    {
        // Runs before Start. PvP loading hides the GUI off screen, the character list fades
        // straight in without a loading curtain, and every other mode begins the loading curtain
        // that the list builders or download kicks end later.
        if(s_ListMode == ListMode.LM_PVPLOAD) {
            m_GUIRoot.transform.localPosition = new Vector3(2000f, 0f, 0f);
        }
        else if(s_ListMode == ListMode.LM_CHARALIST) {
            m_GUIMask.SetActive(true);
            SceneLoader.s_inst.FadeIn();
        } else {
            m_GUIMask.SetActive(true);
            LoadingTC.s_inst.BeginTC(()=>{SceneLoader.s_inst.LoadingGUIOn(true);});
        }
    }

    private void Start()
    {
        // Sets up the title, guide, status bar and panels for the mode, registers shortcut
        // callbacks, then waits for ADVStd before init. Both arrows start hidden; deckSelectSwitch
        // or OnRecenterFinished shows them later.
        isSLoading = true;
        is1stSLoading = true;

        if (m_arrowLeft != null) {
            m_arrowLeft.SetActive(false);
        }
        if (m_arrowRight != null) {
            m_arrowRight.SetActive(false);
        }
        switch(s_ListMode) {
        case ListMode.LM_SUPPORT:
            m_Status.SetActive(true);
            m_guide.enabled = false;
            m_scrollbar.SetActive(true);
            m_title.spriteName = "support_select";
            GuidtextArea.SetActive(false);
            // ミッション時はBGMの変更を行う
            if (string.IsNullOrEmpty(ShortCutCtrl.s_inst.m_MissionBGMStr) == false) {
                SEADMan.PlayBGMDirect("sounds/bgm/" + ShortCutCtrl.s_inst.m_MissionBGMStr);
            }
            break;
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            m_Status.SetActive(false);
            m_guide.enabled = true;
            m_scrollbar.SetActive(false);
            m_title.spriteName = "member_select";
            GuidtextArea.SetActive(true);
            m_decknumber.gameObject.SetActive(true);
            // Deck modes widen each cell by 10 and show four per page, and the clip width is four
            // cells plus 2; e.g. a cell width of 150 becomes 160 and the clip becomes 642.
            UIGrid tmpGrid = (UIGrid)m_ListGrid.GetComponent(typeof(UIGrid));
            if (tmpGrid != null) {
                tmpGrid.cellWidth += 10.0f;
            }
            UICenterOnChildEx chxcomp = (UICenterOnChildEx)m_ListGrid.GetComponent(typeof(UICenterOnChildEx));
            if (chxcomp != null) {
                chxcomp.itemCountInPanel = 4;
            }
            var bcr = m_ListPanel.baseClipRegion;
            m_ListPanel.baseClipRegion = new Vector4(bcr.x, bcr.y, tmpGrid.cellWidth * 4 + 2.0f, bcr.w);
            m_ListPanel.clipSoftness = new Vector2(1f, 1f);
            break;
        case ListMode.LM_CHARALIST:
            m_Status.SetActive(false);
            m_guide.enabled = true;
            m_scrollbar.SetActive(false);
            m_title.spriteName = "member_change";
            GuidtextArea.SetActive(true);
            break;
        case ListMode.LM_FRIENDLIST:
            m_Status.SetActive(false);
            m_guide.enabled = false;
            m_scrollbar.SetActive(false);
            m_title.spriteName = "friend_manage";
            GuidtextArea.SetActive(false);
            m_freindManagement.gameObject.SetActive(true);
            break;
        case ListMode.LM_FRIENDREQUEST:
        case ListMode.LM_FRIENDREQUEST_FROMTOP:
            m_Status.SetActive(false);
            m_guide.enabled = false;
            m_scrollbar.SetActive(false);
            m_title.spriteName = "friend_agreement";
            GuidtextArea.SetActive(false);
            m_freindAllagreement.gameObject.SetActive(true);
            break;
        }
        // CheckSC decides whether a shortcut may run and NotifySC carries it out. PvP loading
        // registers nothing here; OnCallFromRankingDisp does it later.
        switch(s_ListMode) {
        case ListMode.LM_DECK_FIRST:
            ShortCutCtrl.SetUp(
                ShortCutCtrl.Location.DeckMember,
                CheckSC,
                NotifySC
            );
            break;
        case ListMode.LM_SUPPORT:
            ShortCutCtrl.SetUp(
                ShortCutCtrl.isMission ? ShortCutCtrl.Location.Mission : ShortCutCtrl.Location.Event,
                CheckSC,
                NotifySC
            );
            ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.SupportSel);
            break;
        case ListMode.LM_PVPLOAD:
            break;
        default:
            ShortCutCtrl.SetUp(
                ShortCutCtrl.Location.LastLocation,
                CheckSC,
                NotifySC
            );
            break;
        }

        // During the tutorial every BtnHolder button is turned off, and the tutorial commands are
        // added before init runs.
        tutoProg = Tutorial.GetProgress();
        if (tutoProg != null) {
            BtnHolder.SetActiveAll(false);
        }
        // Initialization starts only after ADVStd is ready, waiting frame by frame for its instance.
        StartCoroutine(ADVStd.InitWhenReady(()=>{
            if (tutoProg != null) {
                TutorialADV.AddCmds();
            }
            init();
        }));
    }

    /*************************
    ボタン操作制御
    **************************/
    private void Update()
    {
        // A pending transition first waits for any battle preload, asking it to stop each frame
        // until it is done. It then releases textures if asked (only once no download loop runs),
        // and finally waits for the fade before acting on sname.
        if (isReturnOK == true) {
            if (BattleInfo2.s_inst != null) {
                if (BattleInfo2.s_inst.IsPreloadFinished() == false) {
                    BattleInfo2.s_inst.PreloadStop(true);
                    return;
                }
            }
            if (isDeleteAllCardTexture == true) {
                if (isDownloadRequest == true) {
                    return;
                }
                isDeleteAllCardTexture = false;
                TeamInfo.s_inst._DeleteAllCardTextureWithReferenceCount();
                TeamInfo.s_inst._DeleteAllMemberTextureWithReferenceCount();
            }
            if(SceneLoader.s_inst.IsFadeExec() == false) {
                isReturnOK = false;
                // MyPageV2Kicker is started through SceneLoader with every other scene field
                // cleared.
                if (sname == "MyPageV2Kicker") {
                    SceneLoader.s_inst.SceneName = null;
                    SceneLoader.s_inst.AssetBundleNames = null;
                    SceneLoader.s_inst.AdditionBuiltinScene = null;
                    SceneLoader.s_inst.KickoffBuiltinScene = "MyPageV2Kicker";
                    SceneLoader.s_inst.Go(true);
                } else if(sname == "NGUCameraON") {
                    GameObject cs = GameObject.Find("Character_CardSelect");
                    if(cs !=null ) {
                        cs.SendMessage("NGUCameraON", 1);
                    }
                    isReturnTutorial = false;
                } else if(sname == "Ranking") {
                    m_GUIRoot.transform.localPosition = new Vector3(2000f, 0f, 0f);
                    GameObject rank = GameObject.Find("Ranking");
                    if (rank != null) {
                        rank.SendMessage("OnClosePvpEnemySelect");
                    }
                    isReturnTutorial = false;
                } else if(sname == "shortcut") {
                    ShortCutCtrl.Jump();
                } else {
                    Application.LoadLevel(sname);
                }
            }
        }

        if (isSLoading == true) {
            if (SceneLoader.s_inst.IsFadeExec() == false) {
                isSLoading = false;
            }
        }
    }
    /// <summary>
    /// Runs when deck recentering finishes. It frees images of the deck shown before, updates the
    /// arrows, and waits until reDownloads reaches four, which the kicks count once per slot, empty
    /// ones included. On the first load it then requests guide text (outside the tutorial) and ends
    /// the loading curtain; the input mask is cleared every time.
    /// </summary>
    public IEnumerator deleteMemberImageDownloadKick()
    {
        if(olddeckNo != -1) {
            for (int i = 0; i < menberPostion.Length / _TeamInfo().DeckCount; i++) {
                GameObject go = GameObject.Find(string.Empty + olddeckNo.ToString("00") + "_" + i.ToString("000"));
                while(go == null) {
                    yield return null;
                }
                chararoot ccomp = (chararoot)go.GetComponent(typeof(chararoot));
                if (ccomp != null) {
                    ccomp.SetMark(999);
                }
                destroyImage(go);
            }
            olddeckNo = -1;
        }
        deckSelectSwitch();

        while(reDownloads < (menberPostion.Length / _TeamInfo().DeckCount)) {
            yield return null;
        }

        if(is1stSLoading == true) {
            is1stSLoading = false;
            if (tutoProg == null) {
                ADVCore.ChangeMode(ADVCore.Mode.TOP,()=>{
                    // The guide request gets an object holding only the "charas" array from
                    // jsontext.
                    JSONObject o = JSONObject.Parse(TeamInfo.jsontext);
                    JSONArray e = o["charas"].Array;
                    JSONObject a = new JSONObject();
                    a.Add("charas", e);
                    ADVStd.s_inst.GetGuideText("teamDeck", a);
                });
            }
            SceneLoader.s_inst.UpdateProgress(100);
            bool bFadeEnd = true;
            LoadingTC.s_inst.EndTC(()=>{
                bFadeEnd = false;
            });
            while(bFadeEnd) {
                yield return null;
            }
            SceneLoader.s_inst.LoadingGUIOff(true);
            SceneLoader.s_inst.FadeIn();
        }
        m_GUIMask.SetActive(false);
        yield return true;
    }
    public void OnFinishedMemberImageDownloadKick()
    {
        StartCoroutine(deleteMemberImageDownloadKick());
    }
    /// <summary>
    /// Loads images for children s through e in turn. On the first load it reports progress and
    /// ends the curtain early, once j passes s + 5 or reaches e, so the player need not wait for
    /// the whole range. Example: s 0, e 8 gives progress 50 at j 4 and ends the curtain after the
    /// seventh cell (j 6).
    /// </summary>
    public IEnumerator initSubMissionImageDownloadKick(int s, int e) {
        i_s = s;
        i_e = e;
        if (isDownloadRequest == true) {
            yield break;
        }
        isDownloadRequest = true;
        for (int j = i_s; j <= i_e; j++) {
            GameObject go = mCenter.transform.GetChild(j).gameObject;
            yield return StartCoroutine(initSubMissionImageDownload(go, j));
            if(is1stSLoading == true) {
                if (e - s > 0) {
                    SceneLoader.s_inst.UpdateProgress((j - s) * 100 / (e - s));
                }
                if (j > (s + 5) || j == e) {
                    var bFadeEnd = true;
                    switch(s_ListMode) {
                    case ListMode.LM_SUPPORT:
                        if (tutoProg != null) {
                            ADVCore.ChangeMode(ADVCore.Mode.TUTORIAL,()=>{
                                TutorialADV.s_endAct = ()=>{};
                                TutorialADV.Step(tutoProg.m_no);
                            });
                        }
                        SceneLoader.s_inst.UpdateProgress(100);
                        LoadingTC.s_inst.EndTC(()=>{
                            bFadeEnd = false;
                        });
                        while(bFadeEnd) {
                            yield return null;
                        }
                        SceneLoader.s_inst.LoadingGUIOff(true);
                        SceneLoader.s_inst.FadeIn();
                        // For support selection a battle preload is started from jsontext and
                        // PreloadStop(false) is called on it; Update waits on that preload before
                        // leaving.
                        if (BattleInfo2.s_inst != null) {
                            var tmpObj = JSONObject.Parse(TeamInfo.jsontext);
                            BattleInfo2.s_inst.PreloadStart(tmpObj);
                            BattleInfo2.s_inst.PreloadStop(false);
                        }
                        is1stSLoading = false;
                        break;
                    case ListMode.LM_FRIENDLIST:
                    case ListMode.LM_FRIENDREQUEST:
                    case ListMode.LM_FRIENDREQUEST_FROMTOP:
                        SceneLoader.s_inst.UpdateProgress(100);
                        LoadingTC.s_inst.EndTC(()=>{
                            bFadeEnd = false;
                        });
                        while(bFadeEnd) {
                            yield return null;
                        }
                        SceneLoader.s_inst.LoadingGUIOff(true);
                        SceneLoader.s_inst.FadeIn();
                        is1stSLoading = false;
                        break;
                    }
                }
            }
        }
        isDownloadRequest = false;
        m_GUIMask.SetActive(false);
        yield return true;
    }
    /// <summary>
    /// First image load for the deck screen: only the current deck's four slots are loaded, with
    /// progress j * 100 / 4, i.e. 0, 25, 50, 75. Cells are found by the same names
    /// initSubSallyMember gave them. In the tutorial the tutorial step starts and the curtain ends
    /// here; otherwise the list is centered on slot 0.
    /// </summary>
    public IEnumerator initSubMemberImageDownloadKick()
    {
        if (isDownloadRequest == true) {
            yield break;
        }
        isDownloadRequest = true;
        for (int di = 0; di < _TeamInfo().DeckCount; di++) {
            if(di == _TeamInfo().DeckNo) {
                int k = 0;
                for (int j = 0; j < menberPostion.Length / _TeamInfo().DeckCount; j++) {
                    SceneLoader.s_inst.UpdateProgress(j * 100 / (menberPostion.Length / _TeamInfo().DeckCount));
                    if(menberPostion[j + di * 4] >= 0) {
                        GameObject go;
                        if (tutoProg == null) {
                            go = GameObject.Find(string.Empty + di.ToString("00") + "_" + j.ToString("000"));
                        } else {
                            go = GameObject.Find(string.Empty + j.ToString("000"));
                        }
                        while(go == null) {
                            yield return null;
                        }
                        yield return StartCoroutine(initSubMemberImageDownload(go, menberPostion[j + di * 4], menberPostion[j + di * 4], false, k));
                    }
                    // Counted for every slot, empty or not, so deleteMemberImageDownloadKick sees
                    // exactly four.
                    reDownloads++;
                    k++;
                }

                if (tutoProg != null) {
                    ADVCore.ChangeMode(ADVCore.Mode.TUTORIAL,()=>{
                        TutorialADV.s_endAct = ()=>{};
                        TutorialADV.Step(tutoProg.m_no);
                    });
                    SceneLoader.s_inst.UpdateProgress(100);
                    bool bFadeEnd = true;
                    LoadingTC.s_inst.EndTC(()=>{
                        bFadeEnd = false;
                    });
                    while(bFadeEnd) {
                        yield return null;
                    }
                    SceneLoader.s_inst.LoadingGUIOff(true);
                    SceneLoader.s_inst.FadeIn();
                    m_GUIMask.SetActive(false);
                } else if(go1st != null) {
                    mCenter.CenterOn(go1st.transform);
                    go1st = null;
                }
            }
        }
        isDownloadRequest = false;
        yield return true;
    }
    /// <summary>
    /// Loads images for character list children s through e. For a cell bound to a team member it
    /// finds the entry of the same character in the current deck: dataindex counts up with i and
    /// stops at the match. Unowned cells pass -1 and get the faded icon. The first call ends the
    /// first load with guide text or the tutorial step; no curtain is ended, because Awake starts
    /// none in this mode.
    /// </summary>
    public IEnumerator initSubMemberImageDownloadKick2(int s, int e) {
        i_s = s;
        i_e = e;
        if (isDownloadRequest == true) {
            yield break;
        }
        isDownloadRequest = true;
        for (int j = i_s; j <= i_e; j++) {
            GameObject go = mCenter.transform.GetChild(j).gameObject;
            chararoot ccomp = (chararoot)go.GetComponent(typeof(chararoot));
            if (ccomp != null) {
                int dataindex = -1;
                if(ccomp.m_allDataIndex > -1) {
                    string cid = _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].ID;
                    dataindex = 0;
                    for (int i = 0; i < _TeamInfo().m_TeamMembers.Count; i++) {
                        TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[i];
                        if(tm.ID == cid) {
                            if (tm.DeckIndex == _TeamInfo().DeckNo) {
                                break;
                            }
                        }
                        dataindex++;
                    }
                }
                ccomp.ReInitBG();
                yield return StartCoroutine(initSubMemberImageDownload(go,
                    dataindex, dataindex, false, 999));
            }
        }

        if (is1stSLoading == true) {
            is1stSLoading = false;
            if (tutoProg != null) {
                ADVCore.ChangeMode(ADVCore.Mode.TUTORIAL,()=>{
                    TutorialADV.s_endAct = ()=>{};
                    TutorialADV.Step(tutoProg.m_no);
                });
            } else {
                ADVCore.ChangeMode(ADVCore.Mode.TOP,()=>{
                    JSONObject o = JSONObject.Parse(TeamInfo.jsontext);
                    JSONArray e = o["charas"].Array;
                    JSONObject a = new JSONObject();
                    a.Add("charas", e);
                    ADVStd.s_inst.GetGuideText("teamSelect", a);
                });
            }
        }

        isDownloadRequest = false;
        m_GUIMask.SetActive(false);
        yield return true;
    }
    /// <summary>
    /// One step of auto-set after a cell has risen: it loads the member's images, plays the cell's
    /// m_hideOn animation, puts the cell back at nv3 with y 0, and then starts the next slot or
    /// finishes with FinishedSetEnd.
    /// </summary>
    public IEnumerator initSubMemberImageDownloadKick3()
    {
        yield return StartCoroutine(initSubMemberImageDownload(hideGO, menberPostion[autoSetIndex + _TeamInfo().DeckNo * 4],
            menberPostion[autoSetIndex + _TeamInfo().DeckNo * 4], false, autoSetIndex));
        var hideOnccomp = (chararoot)hideGO.GetComponent(typeof(chararoot));
        hideOnccomp.m_hideOn.Play(true);
        hideGO.transform.localPosition = new Vector3(nv3.x, 0, nv3.z);
        hideGO = null;
        autoSetIndex++;
        if(autoSetIndex < autoSetGOs.Length) {
            autoSetEx();
        } else {
            FinishedSetEnd();
        }
    }
    /// <summary>
    /// Same loading as initSubMemberImageDownloadKick but without progress, curtain or centering,
    /// for use after an arrow changes the deck.
    /// </summary>
    public IEnumerator initSubMemberImageDownloadKick4()
    {
        if (isDownloadRequest == true) {
            yield break;
        }
        isDownloadRequest = true;
        for (int di = 0; di < _TeamInfo().DeckCount; di++) {
            if(di == _TeamInfo().DeckNo) {
                int k = 0;
                for (int j = 0; j < menberPostion.Length / _TeamInfo().DeckCount; j++) {
                    if(menberPostion[j + di * 4] >= 0) {
                        GameObject go;
                        if (tutoProg == null) {
                            go = GameObject.Find(string.Empty + _TeamInfo().DeckNo.ToString("00") + "_" + j.ToString("000"));
                        } else {
                            go = GameObject.Find(string.Empty + j.ToString("000"));
                        }
                        while(go == null) {
                            yield return null;
                        }
                        yield return StartCoroutine(initSubMemberImageDownload(go, menberPostion[j + di * 4], menberPostion[j + di * 4], false, k));
                    }
                    reDownloads++;
                    k++;
                }
            }
        }
        isDownloadRequest = false;
        yield return true;
    }


    /// <summary>
    /// Runs after the list settles on a page. Support and friend lists load from two cells before
    /// the page to two after, clamped to the children, and hide the rest: page index 10 with 4 per
    /// page and 40 children loads 8 to 16. The character list loads only the page itself, sets the
    /// arrows from GetPagePostion, and releases the images of cells outside it.
    /// </summary>
    public void OnRecenterFinished()
    {
        int j;
        GameObject go;
        switch(s_ListMode) {
        case ListMode.LM_SUPPORT:
            mCenter.GetPagePostion();
            j = mCenter.GetItemCountOnPage();
            int o = mCenter.m_pageIndex;
            int s = o - 2;
            if (s < 0) {
                s = 0;
            }
            int e = o + j + 2;
            if (e >= mCenter.transform.childCount) {
                e = mCenter.transform.childCount - 1;
            }
            StartCoroutine(initSubMissionImageDownloadKick(s, e));

            for(j = 0; j < s; j++) {
                go = mCenter.transform.GetChild(j).gameObject;
                destroyImage2(go);
            }
            for(j = e + 1; j < mCenter.transform.childCount; j++) {
                go = mCenter.transform.GetChild(j).gameObject;
                destroyImage2(go);
            }
            break;
        case ListMode.LM_FRIENDLIST:
        case ListMode.LM_FRIENDREQUEST:
        case ListMode.LM_FRIENDREQUEST_FROMTOP:
            mCenter.GetPagePostion();
            j = mCenter.GetItemCountOnPage();
            o = mCenter.m_pageIndex;
            s = o - 2;
            if (s < 0) {
                s = 0;
            }
            e = o + j + 2;
            if (e >= mCenter.transform.childCount) {
                e = mCenter.transform.childCount - 1;
            }
            StartCoroutine(initSubMissionImageDownloadKick(s, e));
            for(j = 0; j < s; j++) {
                go = mCenter.transform.GetChild(j).gameObject;
                destroyImage2(go);
            }
            for(j = e + 1; j < mCenter.transform.childCount; j++) {
                go = mCenter.transform.GetChild(j).gameObject;
                destroyImage2(go);
            }
            break;
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            break;
        case ListMode.LM_CHARALIST:
            switch(mCenter.GetPagePostion()) {
            case 0:
                m_arrowLeft.SetActive(true);
                m_arrowRight.SetActive(true);
                break;
            case 1:
                m_arrowLeft.SetActive(true);
                m_arrowRight.SetActive(false);
                break;
            case -1:
                m_arrowLeft.SetActive(false);
                m_arrowRight.SetActive(true);
                break;
            case -2:
                m_arrowLeft.SetActive(false);
                m_arrowRight.SetActive(false);
                break;
            }
            mCenter.GetPagePostion();
            j = mCenter.GetItemCountOnPage();
            o = mCenter.m_pageIndex;
            s = o;
            if (s < 0) {
                s = 0;
            }
            e = o + j;
            if (e >= mCenter.transform.childCount) {
                e = mCenter.transform.childCount - 1;
            }
            StartCoroutine(initSubMemberImageDownloadKick2(s, e));
            for(j = 0; j < s; j++) {
                go = mCenter.transform.GetChild(j).gameObject;
                destroyImage(go);
            }
            for(j = e + 1; j < mCenter.transform.childCount; j++) {
                go = mCenter.transform.GetChild(j).gameObject;
                destroyImage(go);
            }
            break;
        }
    }

    /// <summary>
    /// Shows arrows according to where the current deck sits among all decks, and the label is
    /// 1-based: DeckNo 0 of 3 shows "1" / "3" with only the right arrow.
    /// </summary>
    private void deckSelectSwitch() {
        if (_TeamInfo().DeckCount <= 1) {
            m_arrowLeft.gameObject.SetActive(false);
            m_arrowRight.gameObject.SetActive(false);
        } else {
            if (_TeamInfo().DeckNo == 0) {
                m_arrowLeft.gameObject.SetActive(false);
                m_arrowRight.gameObject.SetActive(true);
            } else if (_TeamInfo().DeckNo == _TeamInfo().DeckCount -1) {
                m_arrowLeft.gameObject.SetActive(true);
                m_arrowRight.gameObject.SetActive(false);
            } else {
                m_arrowLeft.gameObject.SetActive(true);
                m_arrowRight.gameObject.SetActive(true);
            }
        }
        m_decknumber.m_deckMax.text = string.Empty + _TeamInfo().DeckCount;
        m_decknumber.m_deckNo.text = string.Empty + (_TeamInfo().DeckNo + 1);
    }

    /// <summary>
    /// Ignored while leaving, in card select or during a drag-off. Deck modes step DeckNo by one,
    /// clamped to 0..DeckCount-1, remember the old deck and rebind its cells; other list modes page
    /// the list. The arrow is picked by the clicked object's name.
    /// </summary>
    private void OnClickArrow (GameObject go) {
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        if(ChengingOFF > 0) {
            return;
        }

        m_GUIMask.SetActive(true);

        switch(s_ListMode) {
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            olddeckNo = TeamInfo.s_inst.DeckNo;
            switch (go.name) {
            case "arrowR":
                TeamInfo.s_inst.DeckNo += 1;
                if (TeamInfo.s_inst.DeckNo >= TeamInfo.s_inst.DeckCount) {
                    TeamInfo.s_inst.DeckNo = TeamInfo.s_inst.DeckCount - 1;
                }
                StartCoroutine(addSubSallyMember(true));
                break;
            case "arrowL":
                TeamInfo.s_inst.DeckNo -= 1;
                if (TeamInfo.s_inst.DeckNo < 0) {
                    TeamInfo.s_inst.DeckNo = 0;
                }
                StartCoroutine(addSubSallyMember(false));
                break;
            }
            break;
        case ListMode.LM_SUPPORT:
        case ListMode.LM_CHARALIST:
        case ListMode.LM_FRIENDLIST:
        case ListMode.LM_FRIENDREQUEST:
        case ListMode.LM_FRIENDREQUEST_FROMTOP:
            switch (go.name) {
            case "arrowR":
                m_arrowLeft.SetActive(true);
                if(mCenter.PageNext(0)) {
                    m_arrowRight.SetActive(false);
                }
                break;
            case "arrowL":
                m_arrowRight.SetActive(true);
                if(mCenter.PageBack(0)) {
                    m_arrowLeft.SetActive(false);
                }
                break;
            }
            break;
        }
    }

    /// <summary>
    /// Records where the press started; OnReleaseItem zeroes it, and the drag-off handlers treat
    /// zero as "no press in progress".
    /// </summary>
    private void OnPrePressItem(GameObject go) {
        if (isReturnOK == true) {
            return;
        }
        chararoot ccomp = (chararoot)go.GetComponent(typeof(chararoot));
        ccomp.ov3 = go.transform.localPosition;
    }

    /// <summary>
    /// Handles a tap on a cell once per screen visit through the isReturnTutorial latch. The action
    /// depends on the mode and, in deck modes, on which part was hit: m_selectGO named
    /// "texture_chara" opens the character list, "empty" opens card selection.
    /// </summary>
    private void OnPressItem (GameObject go) {
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        if(ChengingOFF > 0) {
            return;
        }
        if (isReturnTutorial == true) {
            return;
        }
        isReturnTutorial = true;

        chararoot ccomp = (chararoot)go.GetComponent(typeof(chararoot));
        if (ccomp != null) {
            SEADMan.Play("sys_choice");
            switch(s_ListMode) {
            case ListMode.LM_SUPPORT:
                // The picked support is stored for battle and final check, the saved support
                // response is dropped, and textures are marked for release before
                // Mission_FinalCheck.
                BattleInfo2.s_inst.SetSelectedSupportData(ccomp.m_supportJSONObj);
                //サポート設定
                TeamInfo.s_supportjsontext = null;
                TeamInfo.s_selectSupport = ccomp.m_pInfo.pID;
                TeamInfo.s_selectSupportRankPoint = ccomp.m_pInfo.rankpoint;
                isDeleteAllCardTexture = true;
                if (tutoProg == null) {
                    Mission_FinalCheck.s_FinalCheckMode = Mission_FinalCheck.FinalCheckMode.FCM_NORMAL;
                    Mission_FinalCheck.s_FinalCheckFrom = Application.loadedLevelName;
                    sname = "Mission_FinalCheck";
                    isReturnOK = true;
                    SceneLoader.s_inst.FadeOut();
                } else {
                    Tutorial.SaveAndCheckNext(()=>{
                        sname = "Mission_FinalCheck";
                        isReturnOK = true;
                        SceneLoader.s_inst.FadeOut();
                        PlayerPrefs.DeleteKey("SupportSelectScroll");
                    });
                }
                break;
            case ListMode.LM_DECK_FIRST:
            case ListMode.LM_DECK_LATER:
                // An empty slot (negative data index) stores its slot code as "SelectCharaIndex"
                // and reopens the scene as the character list.
                if(ccomp.m_dataIndex < 0) {
                    PlayerPrefs.SetInt("SelectCharaIndex", ccomp.m_dataIndex);
                    s_ListMode = ListMode.LM_CHARALIST;
                    if (tutoProg == null) {
                        sname = "Mission_SupportSelect";
                        isReturnOK = true;
                        SceneLoader.s_inst.FadeOut();
                    } else {
                        Tutorial.SaveAndCheckNext(()=>{
                            Application.LoadLevel("Mission_SupportSelect");
                        });
                    }
                } else {
                    if (ccomp.m_selectGO.name.Contains("texture_chara") == true) {
                        PlayerPrefs.SetInt("SelectCharaIndex", ccomp.m_allDataIndex);
                        s_ListMode = ListMode.LM_CHARALIST;
                        if (tutoProg == null) {
                            sname = "Mission_SupportSelect";
                            isReturnOK = true;
                            SceneLoader.s_inst.FadeOut();
                        } else {
                            Tutorial.SaveAndCheckNext(()=>{
                                Application.LoadLevel("Mission_SupportSelect");
                            });
                        }
                    } else if (ccomp.m_selectGO.name.Contains("empty") == true) {
                        PlayerPrefs.SetInt("SelectCharaIndex", ccomp.m_allDataIndex);
                        Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_NORMAL;
                        s_SelectCharaObjectName = go.name;
                        if (tutoProg == null) {
                            isCardSelect = true;
                            sname = "NGUCameraON";
                            isReturnOK = true;
                            SceneLoader.s_inst.FadeOut();
                        } else {
                            Tutorial.SaveAndCheckNext(()=>{
                                Application.LoadLevel("Character_CardSelect");
                            });
                        }
                    }
                }
                break;
            case ListMode.LM_CHARALIST:
                if (tutoProg == null) {
                    if (ccomp.m_selectGO.name.Contains("texture_chara") == true) {
                        int di = -1;
                        // The card to assign is the member's chosen card, or its default card when
                        // index is -1.
                        string anid = _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].ID;
                        int cardindex = _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].MemberCards[0].index;
                        if(cardindex == -1) {
                            cardindex = _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].defIndex;
                        }
                        di = 0;
                        // Finds the picked character's entry in the current deck, which receives
                        // the slot.
                        for (; di < _TeamInfo().m_TeamMembers.Count; di++) {
                            TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[di];
                            if(anid == tm.ID && tm.DeckIndex == _TeamInfo().DeckNo) {
                                break;
                            }
                        }
                        if(di < 0) {
                            return;
                        }
                        int si = PlayerPrefs.GetInt("SelectCharaIndex");
                        // Opened from an empty slot: -si - 1 turns the stored code back into a
                        // slot, e.g. -3 gives slot 2, and the character gets that slot and the
                        // card.
                        if(si < 0)
                        {
                            _TeamInfo().m_TeamMembers[di].SelectNo = -si - 1;
                            _TeamInfo().m_TeamMembers[di].DeckNo = _TeamInfo().DeckNo;
                            _TeamInfo().m_TeamMembers[di].MemberCards[0].ID = _TeamInfo().m_MemberCardList[cardindex].ID;
                            _TeamInfo().m_TeamMembers[di].MemberCards[0].index = cardindex;
                        } else if (_TeamInfo().m_TeamMembers[di].SelectNo != _TeamInfo().m_TeamMembers[si].SelectNo) {
                            // The picked character was in no slot, so it takes over slot si and
                            // the previous occupant leaves the deck (SelectNo -1, DeckNo -2, card
                            // cleared). If the leaving character has a chosen card other than its
                            // default in some entry, every entry whose default is the old default
                            // card switches its default to that chosen card.
                            if(_TeamInfo().m_TeamMembers[di].SelectNo == -1) {
                                string lddefcid = _TeamInfo().m_TeamMembers[si].defID;
                                int lddefcindex = _TeamInfo().m_TeamMembers[si].defIndex;
                                string ldanid = _TeamInfo().m_TeamMembers[si].ID;
                                string dhcid = lddefcid;
                                int dhcindex = lddefcindex;
                                for(int j = 0; j < _TeamInfo().m_TeamMembers.Count; j++) {
                                    if(_TeamInfo().m_TeamMembers[j].ID == ldanid) {
                                        if(_TeamInfo().m_TeamMembers[j].MemberCards[0].ID != null && _TeamInfo().m_TeamMembers[j].MemberCards[0].ID != lddefcid) {
                                            dhcid = _TeamInfo().m_TeamMembers[j].MemberCards[0].ID;
                                            dhcindex = _TeamInfo().m_TeamMembers[j].MemberCards[0].index;
                                            break;
                                        }
                                    }
                                }
                                if(lddefcid != dhcid) {
                                    for(int k = 0; k < TeamInfo.s_inst.m_TeamMembers.Count; k++) {
                                        if(TeamInfo.s_inst.m_TeamMembers[k].defID == lddefcid) {
                                            TeamInfo.s_inst.m_TeamMembers[k].defID = dhcid;
                                            TeamInfo.s_inst.m_TeamMembers[k].defIndex = dhcindex;
                                        }
                                    }
                                }
                                _TeamInfo().m_TeamMembers[di].SelectNo = _TeamInfo().m_TeamMembers[si].SelectNo;
                                _TeamInfo().m_TeamMembers[si].SelectNo = -1;
                                _TeamInfo().m_TeamMembers[di].DeckNo = _TeamInfo().DeckNo;
                                _TeamInfo().m_TeamMembers[si].DeckNo = -2;

                                _TeamInfo().m_TeamMembers[di].MemberCards[0].ID = _TeamInfo().m_MemberCardList[cardindex].ID;
                                _TeamInfo().m_TeamMembers[si].MemberCards[0].ID = null;
                                _TeamInfo().m_TeamMembers[di].MemberCards[0].index = cardindex;
                                _TeamInfo().m_TeamMembers[si].MemberCards[0].index = -1;
                            } else {
                                // Both characters already hold slots, so they swap slot numbers.
                                int dhSelectNo = _TeamInfo().m_TeamMembers[di].SelectNo;
                                _TeamInfo().m_TeamMembers[di].SelectNo = _TeamInfo().m_TeamMembers[si].SelectNo;
                                _TeamInfo().m_TeamMembers[si].SelectNo = dhSelectNo;
                            }
                        } else {
                            //そのまま再設定
                        }
                        // Members left without a slot lose any chosen card.
                        for(di = 0; di < _TeamInfo().m_TeamMembers.Count; di++) {
                            TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[di];
                            if(tm.SelectNo < 0) {
                                tm.MemberCards[0].ID = null;
                                tm.MemberCards[0].index = -1;
                            }
                        }

                        s_ListMode = ListMode.LM_DECK_LATER;
                        sname = "Mission_SupportSelect";
                        isReturnOK = true;
                        SceneLoader.s_inst.FadeOut();
                    } else if (ccomp.m_selectGO.name.Contains("empty") == true)
                    {
                        // The card part opens card selection from the character list; its index
                        // goes to "SelectCharaIndex2", which reinitSubMemberSelect reads.
                        PlayerPrefs.SetInt("SelectCharaIndex2", ccomp.m_allDataIndex);
                        Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_FROMCHARALIST;
                        s_SelectCharaObjectName = go.name;
                        sname = "NGUCameraON";
                        isReturnOK = true;
                        SceneLoader.s_inst.FadeOut();
                    }
                } else {
                    // Tutorial version of the slot change: no card is assigned, and the reload
                    // waits for Tutorial.SaveAndCheckNext.
                    int di = -1;
                    string anid = _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].ID;
                    di = 0;
                    for (; di < _TeamInfo().m_TeamMembers.Count; di++) {
                        TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[di];
                        if(anid == tm.ID && tm.DeckIndex == _TeamInfo().DeckNo) {
                            break;
                        }
                    }
                    if(di < 0) {
                        return;
                    }
                    int si = PlayerPrefs.GetInt("SelectCharaIndex");
                    if(si < 0)
                    {
                        _TeamInfo().m_TeamMembers[di].SelectNo = -si - 1;
                        _TeamInfo().m_TeamMembers[di].DeckNo = _TeamInfo().DeckNo;
                    } else if (_TeamInfo().m_TeamMembers[di].SelectNo != _TeamInfo().m_TeamMembers[si].SelectNo) {
                        if(_TeamInfo().m_TeamMembers[di].SelectNo == -1) {
                            _TeamInfo().m_TeamMembers[di].SelectNo = _TeamInfo().m_TeamMembers[si].SelectNo;
                            _TeamInfo().m_TeamMembers[si].SelectNo = -1;
                            _TeamInfo().m_TeamMembers[di].DeckNo = _TeamInfo().DeckNo;
                            _TeamInfo().m_TeamMembers[si].DeckNo = -2;
                            _TeamInfo().m_TeamMembers[si].MemberCards[0].ID = null;
                            _TeamInfo().m_TeamMembers[si].MemberCards[0].index = -1;
                        } else {
                            int dhSelectNo = _TeamInfo().m_TeamMembers[di].SelectNo;
                            _TeamInfo().m_TeamMembers[di].SelectNo = _TeamInfo().m_TeamMembers[si].SelectNo;
                            _TeamInfo().m_TeamMembers[si].SelectNo = dhSelectNo;
                        }
                    } else {
                        //そのまま再設定
                    }
                    s_ListMode = ListMode.LM_DECK_LATER;
                    Tutorial.SaveAndCheckNext(()=>{
                        sname = "Mission_SupportSelect";
                        isReturnOK = true;
                        SceneLoader.s_inst.FadeOut();
                    });
                }
                break;
            case ListMode.LM_FRIENDLIST:
                // Both friend modes open FriendData for the tapped user, in friend or request
                // dialog mode.
                FriendData.s_friendUID = ccomp.m_pInfo.pID;
                FriendData.s_DialogMode = FriendData.DialogMode.DM_FRIEND;
                sname = "FriendData";
                isReturnOK = true;
                SceneLoader.s_inst.FadeOut();
                break;
            case ListMode.LM_FRIENDREQUEST:
            case ListMode.LM_FRIENDREQUEST_FROMTOP:
                FriendData.s_friendUID = ccomp.m_pInfo.pID;
                FriendData.s_DialogMode = FriendData.DialogMode.DM_REQUEST;
                sname = "FriendData";
                isReturnOK = true;
                SceneLoader.s_inst.FadeOut();
                break;
            }
        }
    }

    /// <summary>
    /// Zeroing the start position tells OnLongReleaseItem and OnDragPressItem that no press is in
    /// progress.
    /// </summary>
    private void OnReleaseItem(GameObject go) {
        chararoot ccomp = (chararoot)go.GetComponent(typeof(chararoot));
        ccomp.ov3 = Vector3.zero;
    }

    /// <summary>
    /// Opens a detail view for a bound cell (data index &gt;= 0) outside the tutorial. Every cell's
    /// drag target is switched off so cells do not move behind the view; OnCloseCardDetail turns
    /// them back on. The character part opens Character_CharaDetail3 additively, the card part
    /// shows card detail.
    /// </summary>
    private void OnLongPressItem (GameObject go) {
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        if(ChengingOFF > 0) {
            return;
        }
        if (tutoProg != null) {
            return;
        }

        var cho = go.GetComponent<chararoot>();
        if (cho == null) {
            return;
        }
        if (cho.m_dataIndex >= 0) {
            isLongPressItem = true;
            switch(s_ListMode) {
            case ListMode.LM_DECK_FIRST:
            case ListMode.LM_DECK_LATER:
            case ListMode.LM_PVPDECK:
                // Deck and PvP modes write 1 to the "SupportSelectScroll" key before the detail
                // opens.
                PlayerPrefs.SetInt("SupportSelectScroll", 1);
                break;
            }

            var arr = gameObject.GetComponentsInChildren<chararoot>();
            foreach(var x in arr) {
                x.SetDragTargetOff();
            }

            if (cho.m_selectGO.name.Contains("texture_chara") == true) {
                Character_CharaDetail2.SelectIDInfo.pID = cho.m_pInfo.pID;
                Character_CharaDetail2.SelectIDInfo.pname = cho.m_pInfo.pname;
                Character_CharaDetail2.SelectIDInfo.cname = cho.m_pInfo.cname;
                Character_CharaDetail2.SelectIDInfo.plv = cho.m_pInfo.plv;
                Character_CharaDetail2.SelectIDInfo.clv = cho.m_pInfo.clv;
                Character_CharaDetail2.SelectIDInfo.pexp = cho.m_pInfo.pexp;
                Character_CharaDetail2.SelectIDInfo.speed = cho.m_pInfo.speed;
                Character_CharaDetail2.SelectIDInfo.tutoOther = 1;
                switch(s_ListMode) {
                case ListMode.LM_CHARALIST:
                case ListMode.LM_DECK_FIRST:
                case ListMode.LM_DECK_LATER:
                    Character_CharaDetail2.SelectIDInfo.mode = Character_CharaDetail2.Mode.Deck;
                    break;
                default:
                    Character_CharaDetail2.SelectIDInfo.mode = Character_CharaDetail2.Mode.Etc;
                    break;
                }
                Character_CharaDetail2.SelectIDInfo.teamMemberIndex = cho.m_allDataIndex;
                Application.LoadLevelAdditive("Character_CharaDetail3");
            } else if (cho.m_selectGO.name.Contains("empty") == true) {
                Character_CardDetail.SelectIDInfo.cID = cho.m_pInfo.cID;
                Character_CardDetail.SelectIDInfo.cname = cho.m_pInfo.cname;
                Character_CardDetail.SelectIDInfo.clv = cho.m_pInfo.clv;
                Character_CardDetail.SelectIDInfo.cexp = cho.m_pInfo.cexp;
                Character_CardDetail.SelectIDInfo.power = (int)cho.m_pInfo.power;
                Character_CardDetail.SelectIDInfo.speed = cho.m_pInfo.speed;
                Character_CardDetail.SelectIDInfo.tlv = cho.m_pInfo.tlv;
                Character_CardDetail.s_DisableTutorial = false;
                Character_CardDetail.SelectIDInfo.tutoOther = Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL;

                switch(s_ListMode) {
                case ListMode.LM_DECK_FIRST:
                case ListMode.LM_DECK_LATER:
                case ListMode.LM_CHARALIST:
                    // Deck-related modes show the card detail already in this scene; other modes
                    // load Character_CardDetail additively.
                    Character_CardDetail.s_CardDetailMode = Character_CardDetail.CardDetailMode.CM_DECKEDIT;
                    Character_CardDetail.SelectIDInfo.inst.DispCardDetail();
                    break;
                default:
                    Character_CardDetail.s_CardDetailMode = Character_CardDetail.CardDetailMode.CM_SUPPORTSELECT;
                    Application.LoadLevelAdditive("Character_CardDetail");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Slot occupants of the current deck taken before auto-set, used by FinishedSetEnd to remove
    /// members that did not stay.
    /// </summary>
    int[] autoSetOldIndex = new int[]{-1,-1,-1,-1};
    /// <summary>
    /// The current deck's four cells, animated one by one.
    /// </summary>
    GameObject[] autoSetGOs = new GameObject[4];
    /// <summary>
    /// Slot being auto-set, 0 to 3; -1 before the first run.
    /// </summary>
    int autoSetIndex = -1;
    /// <summary>
    /// Ends auto-set. Each old occupant not among the first four of membersList (fewer if the list
    /// is shorter) leaves the deck: its chosen card is cleared and shared default cards are
    /// rewritten as in OnFinishedOFF. Then drag is set up again on draggable cells and the input
    /// mask cleared.
    /// </summary>
    public void FinishedSetEnd()
    {
        for(int j = 0; j < autoSetOldIndex.Length; j++) {
            bool f = false;
            int di = 4;
            // Compares only the top four entries, or all of them if fewer exist.
            if (_TeamInfo().membersList.Count < di) {
                di = _TeamInfo().membersList.Count;
            }
            for(int i = 0; i < di; i++) {
                if (autoSetOldIndex[j] == _TeamInfo().membersList[i].index) {
                    f = true;
                    break;
                }
            }

            if(f == false && autoSetOldIndex[j] != -1) {
                string defcid = _TeamInfo().m_TeamMembers[autoSetOldIndex[j]].defID;
                int defcindex = _TeamInfo().m_TeamMembers[autoSetOldIndex[j]].defIndex;
                string anid = _TeamInfo().m_TeamMembers[autoSetOldIndex[j]].ID;
                string deckeddefcid = defcid;
                int deckeddefcindex = defcindex;
                for(int i = 0; i < _TeamInfo().m_TeamMembers.Count; i++) {
                    if(_TeamInfo().m_TeamMembers[i].ID == anid) {
                        if(_TeamInfo().m_TeamMembers[i].MemberCards[0].ID != null && _TeamInfo().m_TeamMembers[i].MemberCards[0].ID != defcid) {
                            deckeddefcid = _TeamInfo().m_TeamMembers[i].MemberCards[0].ID;
                            deckeddefcindex = _TeamInfo().m_TeamMembers[i].MemberCards[0].index;
                            break;
                        }
                    }
                }
                if(defcid != deckeddefcid) {
                    for(int i = 0; i < TeamInfo.s_inst.m_TeamMembers.Count; i++) {
                        if(TeamInfo.s_inst.m_TeamMembers[i].defID == defcid) {
                            TeamInfo.s_inst.m_TeamMembers[i].defID = deckeddefcid;
                            TeamInfo.s_inst.m_TeamMembers[i].defIndex = deckeddefcindex;
                        }
                    }
                }
                _TeamInfo().m_TeamMembers[autoSetOldIndex[j]].MemberCards[0].ID = null;
                _TeamInfo().m_TeamMembers[autoSetOldIndex[j]].MemberCards[0].index = -1;
                _TeamInfo().m_TeamMembers[autoSetOldIndex[j]].SelectNo = -1;
                _TeamInfo().m_TeamMembers[autoSetOldIndex[j]].DeckNo = -2;
            }
        }
        var arr = gameObject.GetComponentsInChildren<chararoot>();
        foreach(var x in arr) {
            if(x.isDrag && x.m_dataIndex > 0) {
                // 何故か1体残るのでドラッグ出来るように再設定
                x.SetDragTargetMoveDimension(new Vector2(0, 1));
                x.SetDragDistance(new Vector2(0, 0.2f));
                x.SetDragTargetSelf();
            }
        }
        m_GUIMask.SetActive(false);
    }

    /// <summary>
    /// Runs when a cell finishes rising. If membersList has an entry for this slot, that member
    /// gets the slot and its card, and every entry sharing the member's old default card switches
    /// to the new card. Image loading then continues the chain through
    /// initSubMemberImageDownloadKick3. With no entry, the slot is emptied and the chain moves on
    /// directly.
    /// </summary>
    public void OnFinishedSet(SpringPosition spring) {
        if(_TeamInfo().membersList.Count > autoSetIndex) {
            var mtl = _TeamInfo().membersList[autoSetIndex];
            menberPostion[autoSetIndex + _TeamInfo().DeckNo * 4] = mtl.index;
            _TeamInfo().m_TeamMembers[mtl.index].SelectNo = autoSetIndex;
            _TeamInfo().m_TeamMembers[mtl.index].DeckNo = _TeamInfo().DeckNo;
            var ccomp = (chararoot)hideGO.GetComponent(typeof(chararoot));
            if (ccomp != null) {
                ccomp.Init(mtl.index, mtl.index, 0);
                // Slot 0 is never draggable; other slots may be.
                ccomp.isDrag = (autoSetIndex == 0) ? false : true;
                ccomp.icon.enabled = true;
                ccomp.m_cardBase.transform.parent.gameObject.SetActive(true);
                TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[mtl.index];
                TeamInfo.MemberCards md = _TeamInfo().m_MemberCardList[mtl.cindex];
                tm.MemberCards[0].ID = md.ID;
                tm.MemberCards[0].index = md.No;

                string defCardID = tm.defID;
                for(int j = 0; j < TeamInfo.s_inst.m_TeamMembers.Count; j++) {
                    if(TeamInfo.s_inst.m_TeamMembers[j].defID == defCardID) {
                        TeamInfo.s_inst.m_TeamMembers[j].defID = md.ID;
                        TeamInfo.s_inst.m_TeamMembers[j].defIndex = md.No;
                    }
                }
                md = _TeamInfo().GetCardItem(tm.MemberCards[0].index);
                ccomp.m_pInfo.cID = md.ID;
                ccomp.m_pInfo.pname = tm.ID;
                ccomp.m_pInfo.cname = md.name;
                ccomp.m_pInfo.plv = tm.Level;
                ccomp.m_pInfo.clv = md.Level;
                ccomp.m_isLoadDone = false;
                StartCoroutine(initSubMemberImageDownloadKick3());
            }
        } else {
            menberPostion[autoSetIndex + _TeamInfo().DeckNo * 4] = -1;
            var ccomp = (chararoot)hideGO.GetComponent(typeof(chararoot));
            if (ccomp != null) {
                ccomp.Init(-(autoSetIndex+1), -1, 0);
                ccomp.isDrag = (autoSetIndex == 0) ? false : true;
                ccomp.icon.enabled = false;
                ccomp.m_cardBase.transform.parent.gameObject.SetActive(false);
                ccomp.m_cardBase.SetElementType(null, string.Empty, string.Empty);
                ccomp.m_level.text = string.Empty;
                ccomp.m_name.text = string.Empty;
                ccomp.m_dere.enabled = false;
                ccomp.m_base.spriteName = "loadingbase";
                ccomp.m_hideOn.Play(true);
                hideGO.transform.localPosition = new Vector3(nv3.x, 0, nv3.z);
                hideGO = null;
            }
            autoSetIndex++;
            if(autoSetIndex < autoSetGOs.Length) {
                autoSetEx();
            } else {
                FinishedSetEnd();
            }
        }
    }
    /// <summary>
    /// Starts one slot: remembers the cell and its position and springs it to y 610 at strength 16;
    /// OnFinishedSet continues when it arrives, so the four slots run one after another.
    /// </summary>
    private void autoSetEx() {
        hideGO = autoSetGOs[autoSetIndex];
        nv3 = autoSetGOs[autoSetIndex].transform.localPosition;
        var sp = SpringPosition.Begin(autoSetGOs[autoSetIndex], new Vector3(nv3.x, 610, nv3.z), 16.0f);
        sp.onFinished = OnFinishedSet;
    }
    /// <summary>
    /// Sorts the best members to the top of membersList, snapshots the current deck's four slots,
    /// collects its four cells (childCount / DeckCount is four per deck), and starts the chain at
    /// slot 0.
    /// </summary>
    private void OnClickAutoSet() {
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        if(ChengingOFF > 0) {
            return;
        }

        m_GUIMask.SetActive(true);

        _TeamInfo().SortTopMembers();

        for (int i = 0; i < autoSetOldIndex.Length; i++) {
            autoSetOldIndex[i] = menberPostion[i + _TeamInfo().DeckNo * 4];
        }
        UIGrid g = (UIGrid)m_ListGrid.GetComponent(typeof(UIGrid));
        for(int i = 0; i < g.transform.childCount / _TeamInfo().DeckCount; i++) {
            autoSetGOs[i] = g.transform.GetChild(i + _TeamInfo().DeckNo * 4).gameObject;
        }
        autoSetIndex = 0;
        autoSetEx();
    }

    /// <summary>
    /// Finishes a drag-off: finds the cell's slot in the current deck and empties it, moves shared
    /// default cards over to this character's chosen card if it had another, removes the member
    /// from the deck, resets the cell to an empty slot and puts it back at its press position.
    /// ChengingOFF is lowered and the mask cleared.
    /// </summary>
    public void OnFinishedOFF(SpringPosition spring) {
        var ccomp = (chararoot)spring.gameObject.GetComponent(typeof(chararoot));
        int slot = 0;
        for(; slot < menberPostion.Length / _TeamInfo().DeckCount; slot++) {
            if (ccomp.m_allDataIndex == menberPostion[slot + _TeamInfo().DeckNo * 4]) {
                menberPostion[slot + _TeamInfo().DeckNo * 4] = -1;
                break;
            }
        }
        string defcid = _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].defID;
        int defcindex = _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].defIndex;
        string anid = _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].ID;
        string deckeddefcid = defcid;
        int deckeddefcindex = defcindex;
        for(int i = 0; i < _TeamInfo().m_TeamMembers.Count; i++) {
            if(_TeamInfo().m_TeamMembers[i].ID == anid) {
                if(_TeamInfo().m_TeamMembers[i].MemberCards[0].ID != null && _TeamInfo().m_TeamMembers[i].MemberCards[0].ID != defcid) {
                    deckeddefcid = _TeamInfo().m_TeamMembers[i].MemberCards[0].ID;
                    deckeddefcindex = _TeamInfo().m_TeamMembers[i].MemberCards[0].index;
                    break;
                }
            }
        }
        if(defcid != deckeddefcid) {
            for(int i = 0; i < TeamInfo.s_inst.m_TeamMembers.Count; i++) {
                if(TeamInfo.s_inst.m_TeamMembers[i].defID == defcid) {
                    TeamInfo.s_inst.m_TeamMembers[i].defID = deckeddefcid;
                    TeamInfo.s_inst.m_TeamMembers[i].defIndex = deckeddefcindex;
                }
            }
        }
        _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].MemberCards[0].ID = null;
        _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].MemberCards[0].index = -1;
        _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].SelectNo = -1;
        _TeamInfo().m_TeamMembers[ccomp.m_allDataIndex].DeckNo = -2;
        ccomp.Init(-(slot+1), -1, 0);
        ccomp.isDrag = false;
        ccomp.scrollViewEnableSwitch(false);
        ccomp.icon.enabled = false;
        ccomp.m_cardBase.transform.parent.gameObject.SetActive(false);
        ccomp.m_cardBase.SetElementType(null, string.Empty, string.Empty);
        ccomp.m_level.text = string.Empty;
        ccomp.m_name.text = string.Empty;
        ccomp.m_dere.enabled = false;
        ccomp.m_base.spriteName = "loadingbase";

        ccomp.SetDragTargetMoveDimension(new Vector2(-1, -1));
        ccomp.SetDragDistance(new Vector2(0, 0));
        ccomp.SetDragTargetOff();
        ccomp.m_hideOn.Play(true);
        spring.gameObject.transform.localPosition = new Vector3(ccomp.ov3.x, 0, ccomp.ov3.z);
        ccomp.ov3 = Vector3.zero;
        ChengingOFF--;
        m_GUIMask.SetActive(false);
    }
    /// <summary>
    /// In deck modes a draggable cell released after a real press either snaps back (after a long
    /// press opened a detail) or, outside the tutorial, springs up to y 610 and is removed in
    /// OnFinishedOFF.
    /// </summary>
    private void OnLongReleaseItem(GameObject go) {
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        switch(s_ListMode) {
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            var ccomp = (chararoot)go.GetComponent(typeof(chararoot));
            if(ccomp.isDrag == false) {
                break;
            }
            if (ccomp.ov3 == Vector3.zero) {
                break;
            }
            if(isLongPressItem == true) {
                go.transform.localPosition = new Vector3(ccomp.ov3.x, 0, ccomp.ov3.z);
            } else {
                if(tutoProg != null) {
                    break;
                }
                var sp = SpringPosition.Begin(go, new Vector3(ccomp.ov3.x, 610, ccomp.ov3.z), 16.0f);
                sp.onFinished = OnFinishedOFF;
            }
            break;
        }
        isLongPressItem = false;
    }

    /// <summary>
    /// A drag on a pressed cell in deck modes raises the input mask and counts an open drag-off,
    /// which OnFinishedOFF closes.
    /// </summary>
    private void OnDragPressItem(GameObject go) {
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        if(isLongPressItem == true) {
            return;
        }
        if(tutoProg != null) {
            return;
        }
        switch(s_ListMode) {
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            var ccomp = (chararoot)go.GetComponent(typeof(chararoot));
            if (ccomp.ov3 == Vector3.zero) {
                break;
            }
            m_GUIMask.SetActive(true);
            ChengingOFF++;
            break;
        }
    }

    /// <summary>
    /// Hides in-scene card detail for deck modes, registers shortcut callbacks again and restores
    /// every cell's drag target that OnLongPressItem switched off.
    /// </summary>
    private void OnCloseCardDetail (GameObject go) {
        switch(s_ListMode) {
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
        case ListMode.LM_CHARALIST:
            Character_CardDetail.SelectIDInfo.inst.HideCardDetail();
            break;
        }
        ShortCutCtrl.SetUp(
            ShortCutCtrl.Location.LastLocation,
            CheckSC,
            NotifySC
        );

        var arr = gameObject.GetComponentsInChildren<chararoot>();
        foreach(var x in arr) {
            x.SetDragTargetSelf();
        }
    }

    /*************************
    一括承認/システム処理
    **************************/
    private IEnumerator _Agreement()
    {
        // Asks for confirmation (a result of 0 stops), then calls friendrequestcancel for each
        // listed user in turn, stopping at the first error. Success leaves for FriendTop with
        // texture release; an error reloads this scene in request mode.
        var msgDlgClose = false;
        var msgDlgres = -1;

        MsgDlg.OpenBg();
        MsgDlg.Open("cancel_all_friendrequest", (int res) => {
            msgDlgres = res;
            msgDlgClose = true;
            MsgDlg.CloseBg();
        });

        while(msgDlgClose == false) {
            yield return null;
        }
        if (msgDlgres == 0) {
            yield break;
        }
        
        s_ListMode = ListMode.LM_FRIENDLIST;
        sname = "Mission_SupportSelect";
        SceneLoader.s_inst.FadeOut();

        LoadingTC.s_inst.BeginTC(()=>{SceneLoader.s_inst.ConnectingIconOn();});
        bool err = false;
        for(int i = 0; i < supportsArray.Length; i++) {
            int uid = JsonUtil.GetInt(supportsArray[i].Obj, "user_id", 0);
            int _st = 0;
            string _txt = string.Empty;
            yield return StartCoroutine(
                EndPoints.s_inst.ExCall(EndPoints.s_inst.friendrequestcancel(uid), (int st, string txt)=>{
                    _st = st;
                    _txt = txt;
                }, true) );
            if (_st != 0) {
                err = true;
                yield return StartCoroutine(ErrDlg.OpenSAErr(_st));
                break;
            }
            ParamWatcher.SetData(_txt);

        }
        bool bFadeEnd = true;
        LoadingTC.s_inst.EndTC(()=>{
            SceneLoader.s_inst.ConnectingIconOff();
            bFadeEnd = false;
        });
        while(bFadeEnd) {
            yield return true;
        }
        if (err == false) {
            sname = "FriendTop";
            isDeleteAllCardTexture = true;
            isReturnOK = true;
        } else {
            s_ListMode = ListMode.LM_FRIENDREQUEST;
            Application.LoadLevel("Mission_SupportSelect");
        }
    }
    /// <summary>
    /// Starts the bulk action only when the request list has entries.
    /// </summary>
    private void OnClickAllAgreement() {
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        if(ChengingOFF > 0) {
            return;
        }
        if (supportsArray.Length > 0) {
            StartCoroutine(_Agreement());
        }
    }

    /// <summary>
    /// Moves on from the opponent preview to the final check in PvP mode, dropping the saved
    /// support response and releasing textures.
    /// </summary>
    public void OnClickNext() {
        if (isReturnOK == true) {
            return;
        }
        TeamInfo.s_supportjsontext = null;
        Mission_FinalCheck.s_FinalCheckMode = Mission_FinalCheck.FinalCheckMode.FCM_PVP;
        Mission_FinalCheck.s_FinalCheckFrom = "Ranking";
        sname = "Mission_FinalCheck";
        isDeleteAllCardTexture = true;
        isReturnOK = true;
        SceneLoader.s_inst.FadeOut();
    }

    /// <summary>
    /// Back button. It is ignored while the GUI is off screen, a detail view or dialog is open, a
    /// transition, card select or drag-off is under way, or a return has already been taken.
    /// </summary>
    public void OnClickReturn() {
        if(m_GUIRoot != null) {
            if(m_GUIRoot.transform.localPosition.x != 0) {
                return;
            }
        }

        switch(s_ListMode) {
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
        case ListMode.LM_CHARALIST:
            if (tutoProg == null) {
                if (Character_CardDetail.SelectIDInfo.inst.m_CardDetaiRoot.activeSelf == true) {
                   return;
                }
            }
            break;
        default:
            GameObject go = GameObject.Find("Character_CardDetail");
            if (go != null) {
                return;
            }
            break;
        }
        GameObject go3;
        go3 = GameObject.Find("Character_CharaDetail2");
        if (go3 != null) {
            return;
        }
        if (MsgDlg.IsBgOpening() == true) {
            return;
        }
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        if(ChengingOFF > 0) {
            return;
        }
        if (isReturnTutorial == true) {
            return;
        }
        isReturnTutorial = true;

        switch(s_ListMode) {
        // Support returns by tab: Chapters1 to Mission_QuestSelect2; Chapters2, Events and
        // Campaign to Mission_QuestSelect2 only when no chapter is selected (s_selectChapter < 0),
        // else Mission_Top3; Training to TrainingSelect; any other tab to Mission_Top3.
        case ListMode.LM_SUPPORT:
            TeamInfo.jsontext = null;
            sname = "Mission_Top3";
            switch(Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_NONE)) {
            case Mission_Top2.selectTabNo.Chapters1:
                sname = "Mission_QuestSelect2";
                break;
            case Mission_Top2.selectTabNo.Chapters2:
            case Mission_Top2.selectTabNo.Events:
            case Mission_Top2.selectTabNo.Campaign:
                if(Mission_Top2.s_selectChapter < 0) {
                    sname = "Mission_QuestSelect2";
                }
                break;
            case Mission_Top2.selectTabNo.Training:
                sname = "TrainingSelect";
                break;
            }
            isReturnOK = true;
            SceneLoader.s_inst.FadeOut();
            isDeleteAllCardTexture = true;
            break;
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            // Deck editing uploads the team first; the transition is queued only in the upload
            // callback.
            if(tutoProg == null) {
                SceneLoader.s_inst.FadeOut();
                _TeamInfo().TeamInfoUpload(()=>{
                    Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_RETURN;
                    sname = s_returnSceneName;
                    isReturnOK = true;
                });
            } else {
                Tutorial.SaveAndCheckNext(()=>{
                    SceneLoader.s_inst.FadeOut();
                    Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DECK;
                    sname = "Character_Top";
                    isReturnOK = true;
                    PlayerPrefs.DeleteKey("SupportSelectScroll");
                });
            }
            break;
        case ListMode.LM_CHARALIST:
            // Members left without a slot lose their chosen card, then deck editing reopens
            // without uploading.
            for(int i = 0; i < _TeamInfo().m_TeamMembers.Count; i++) {
                TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[i];
                if(tm.SelectNo < 0) {
                    tm.MemberCards[0].ID = null;
                    tm.MemberCards[0].index = -1;
                }
            }
            s_ListMode = ListMode.LM_DECK_LATER;
            sname = "Mission_SupportSelect";
            isReturnOK = true;
            SceneLoader.s_inst.FadeOut();
            break;
        case ListMode.LM_FRIENDLIST:
            TeamInfo.jsontext = null;
            sname = "FriendTop";
            isDeleteAllCardTexture = true;
            isReturnOK = true;
            SceneLoader.s_inst.FadeOut();
            break;
        case ListMode.LM_FRIENDREQUEST:
            TeamInfo.jsontext = null;
            sname = "FriendTop";
            isDeleteAllCardTexture = true;
            isReturnOK = true;
            SceneLoader.s_inst.FadeOut();
            break;
        case ListMode.LM_FRIENDREQUEST_FROMTOP:
            TeamInfo.jsontext = null;
            sname = "MyPageV2Kicker";
            isDeleteAllCardTexture = true;
            isReturnOK = true;
            SceneLoader.s_inst.FadeOut();
            break;
        case ListMode.LM_PVPDECK:
            // Drops the opponent so the next preview fetches again, and returns to Ranking in
            // loading mode.
            s_EnemyDeckJson = null;
            s_ListMode = ListMode.LM_PVPLOAD;
            sname = "Ranking";
            isDeleteAllCardTexture = true;
            isReturnOK = true;
            SceneLoader.s_inst.FadeOut();
            break;
        }
    }
    /// <summary>
    /// On a successful recovery the screen leaves through NotifySC. Otherwise shortcuts are
    /// registered again, with PvP using the mission or event location.
    /// </summary>
    public void OnClickBPRecover() {
        if (MsgDlg.IsBgOpening() == true) {
            return;
        }
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        if(ChengingOFF > 0) {
            return;
        }
        BPRecoverSeq.StartSeq((bool b)=>{
            if(b == true) {
                NotifySC();
            } else {
                if(s_ListMode == ListMode.LM_PVPDECK) {
                    ShortCutCtrl.SetUp(
                        ShortCutCtrl.isMission ? ShortCutCtrl.Location.Mission : ShortCutCtrl.Location.Event,
                        CheckSC,
                        NotifySC
                    );
                } else {
                    ShortCutCtrl.SetUp(
                        ShortCutCtrl.Location.LastLocation,
                        CheckSC,
                        NotifySC
                    );
                }
            }
        }, 0);
    }

    /// <summary>
    /// Saves the current list to s_supportjsontext so that coming back reuses it (see
    /// _init_EndPoints), ends the battle preload, stores next and back values under mv2kNext and
    /// mv2kBack, and goes to MyPageV2Kicker. Other modes do nothing.
    /// </summary>
    public void OnClickCP() {
        if (MsgDlg.IsBgOpening() == true) {
            return;
        }
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        if(ChengingOFF > 0) {
            return;
        }

        switch(s_ListMode) {
        case ListMode.LM_SUPPORT:
            TeamInfo.s_supportjsontext = TeamInfo.jsontext;
            TeamInfo.jsontext = null;
            if (BattleInfo2.s_inst != null) {
                BattleInfo2.s_inst.PreloadEnd();
            }
            PlayerPrefs.SetString("mv2kNext", "CommuSelect");
            PlayerPrefs.SetString("mv2kBack", "SupportSel");
            isDeleteAllCardTexture = true;
            sname = "MyPageV2Kicker";
            isReturnOK = true;
            SceneLoader.s_inst.FadeOut();
            BtnHolder.SetActiveLate("button_cp", false);
            break;
        case ListMode.LM_PVPDECK:
            TeamInfo.s_supportjsontext = TeamInfo.jsontext;
            TeamInfo.jsontext = null;
            if (BattleInfo2.s_inst != null) {
                BattleInfo2.s_inst.PreloadEnd();
            }
            Ranking.s_RankingMode = Ranking.RankingMode.RM_PVP_SELECTED;
            PlayerPrefs.SetString("mv2kNext", "CommuSelect");
            PlayerPrefs.SetString("mv2kBack", "Ranking"); // ここだけ違う
            isDeleteAllCardTexture = true;
            sname = "MyPageV2Kicker";
            isReturnOK = true;
            SceneLoader.s_inst.FadeOut();
            BtnHolder.SetActiveLate("button_cp", false);
            break;
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            break;
        case ListMode.LM_CHARALIST:
            break;
        case ListMode.LM_FRIENDLIST:
            break;
        case ListMode.LM_FRIENDREQUEST:
            break;
        case ListMode.LM_FRIENDREQUEST_FROMTOP:
            break;
        case ListMode.LM_PVPLOAD:
            break;
        }
    }

    /// <summary>
    /// Shows player level info in support and PvP modes; other modes do nothing.
    /// </summary>
    public void OnClickLV() {
        if (isReturnOK == true) {
            return;
        }
        if (isCardSelect == true) {
            return;
        }
        if(ChengingOFF > 0) {
            return;
        }

        switch(s_ListMode) {
        case ListMode.LM_SUPPORT:
            ParamWatcher.s_inst.DispPlayerLvInfo();
            break;
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            break;
        case ListMode.LM_CHARALIST:
            break;
        case ListMode.LM_FRIENDLIST:
            break;
        case ListMode.LM_FRIENDREQUEST:
            break;
        case ListMode.LM_FRIENDREQUEST_FROMTOP:
            break;
        case ListMode.LM_PVPDECK:
            ParamWatcher.s_inst.DispPlayerLvInfo();
            break;
        }
    }
    /// <summary>
    /// A shortcut is allowed only outside the tutorial and when no transition, card select,
    /// drag-off or dialog is under way.
    /// </summary>
    private bool CheckSC() {
        if (tutoProg != null) {
            return false;
        }
        if (isReturnOK == true) {
            return false;
        }
        if (isCardSelect == true) {
            return false;
        }
        if(ChengingOFF > 0) {
            return false;
        }
        if (MsgDlg.IsBgOpening() == true) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Carries out a shortcut. Support and PvP save the list for reuse, and deck-related modes
    /// upload the team and go through Character_TopDumy, which replaces the "shortcut" name in
    /// their callback. Other modes release textures and jump at once.
    /// </summary>
    private void NotifySC() {
        if(s_ListMode == ListMode.LM_SUPPORT || s_ListMode == ListMode.LM_PVPDECK) {
            TeamInfo.s_supportjsontext = TeamInfo.jsontext;
        }
        TeamInfo.jsontext = null;
        sname = "shortcut";
        SceneLoader.s_inst.FadeOut();
        switch(s_ListMode) {
        case ListMode.LM_SUPPORT:
            isDeleteAllCardTexture = true;
            isReturnOK = true;
            break;
        case ListMode.LM_DECK_FIRST:
        case ListMode.LM_DECK_LATER:
            _TeamInfo().TeamInfoUpload(()=>{
                Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_RETURN_SC;
                sname = "Character_TopDumy";
                isReturnOK = true;
            });
            break;
        case ListMode.LM_CHARALIST:
            for(int i = 0; i < _TeamInfo().m_TeamMembers.Count; i++) {
                TeamInfo.TeamMembers tm = _TeamInfo().m_TeamMembers[i];
                if(tm.SelectNo < 0) {
                    tm.MemberCards[0].ID = null;
                    tm.MemberCards[0].index = -1;
                }
            }
            _TeamInfo().TeamInfoUpload(()=>{
                Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_RETURN_SC;
                sname = "Character_TopDumy";
                isReturnOK = true;
            });
            break;
        case ListMode.LM_FRIENDLIST:
            isDeleteAllCardTexture = true;
            isReturnOK = true;
            break;
        case ListMode.LM_FRIENDREQUEST:
            isDeleteAllCardTexture = true;
            isReturnOK = true;
            break;
        case ListMode.LM_FRIENDREQUEST_FROMTOP:
            isDeleteAllCardTexture = true;
            isReturnOK = true;
            break;
        case ListMode.LM_PVPDECK:
            s_ListMode = ListMode.LM_PVPLOAD;
            isDeleteAllCardTexture = true;
            isReturnOK = true;
            break;
        }
    }
    /// <summary>
    /// Return from card selection by shortcut is handled like any other shortcut.
    /// </summary>
    private void ReturnFromCardSelectSC() {
        NotifySC();
    }
    /// <summary>
    /// Closing card detail by shortcut is handled like any other shortcut.
    /// </summary>
    private void OnCloseCardDetailSC() {
        NotifySC();
    }
}
