/*
 * Shared state for the partial BattleCtrl2 battle controller. It holds the player and enemy
 * characters, tallies gathered during the fight and later sent with the result, and raid and score
 * values. The ProcPhase enum and the procUpdate delegate drive a per-frame state machine: the
 * active update method switches on m_procPhase, and each case advances the phase itself. Several
 * bool flags are set by coroutines or callbacks and polled by those update methods, so a flag must
 * be reset before the work that sets it is started.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

public partial class BattleCtrl2 : MonoBehaviour
{
    public CharCtrl2[] m_player;
    public CharCtrl2[] m_enemy;
    private BattleCtrl2_Main m_battleMain;
    private BattleResultCtrl m_resultCtrl;
    /// <summary>
    /// Passed to the result screen as m_eventTargetCount.
    /// </summary>
    int m_killCount = 0;
    /// <summary>
    /// Sent to the server as the killenemies list.
    /// </summary>
    List<string> m_killEnemies = new List<string>();
    /// <summary>
    /// Sent to the server as the overkill count.
    /// </summary>
    private int m_overkillCount = 0;
    /// <summary>
    /// Empty entries are dropped when the skill list is sent, and a retry removes the last entry.
    /// </summary>
    private List<string> m_skillCharas = new List<string>();
    /// <summary>
    /// Time.timeScale is restored to this value when a PVP result starts.
    /// </summary>
    private float m_timeScaleDefault = 1f;
    private int m_raidHP;
    /// <summary>
    /// m_raidHP is clamped into 0..m_raidMaxHP before sending, so -50 with a maximum of 1000 is
    /// sent as 0.
    /// </summary>
    private int m_raidMaxHP;
    /// <summary>
    /// Sent as hiscore and also copied into the reply's "boss" object as stage_hiscore.
    /// </summary>
    private long m_hiscore;
    [HideInInspector] public string BGM_LOSE;
    [HideInInspector] public string BGM_RESULT;
    private bool is_monolith_destroyed = false;
    private Dictionary<string, CharaHP> m_charaHPs;  //マルチモードのとき、これを参照して初期化する。リトライ用。

    //courutine待ち時間
    int m_wait = 0;
    /// <summary>
    /// m_wait counts frames (used by the retry loop), while m_waitSec counts seconds and is reduced
    /// by Time.deltaTime each frame.
    /// </summary>
    float m_waitSec = 0f;

    //状態管理－フェーズ
    public enum ProcPhase
    {
        None,
        Draw_Pause, //描画なし,他処理あり（リトライ用）
        Draw_Pause2,    //バフデバフテロップ表示（演出用データ取得忘れ対策）

        Intro_BeforeTimetable,
        Intro_HideResources,
        Intro_StartProduction,
        IntroMovie_Play,
        IntroMovie_Wait,

        Intro_Telop1,
        Intro_Telop2,
        Intro_LoadADV,

        Intro_LoadCharaPos,
        Intro_LoadCharaPos_Wait,
        Intro_LoadCharaPos_MoveIn,

        Intro_ContinueConfirm,
        Intro_ContinueConfirm_Wait,
        Intro_ADV1,
        Intro_ADV1_Wait,
        Intro_WeatherAndStrategy,
        Intro_ScrollProduction,
        Intro_ADV2,
        Intro_ADV2_Wait,
        Intro_ADV3,
        Intro_ADV3_Wait,
        Intro_AutoModeBonus,
        Intro_Sortie,
        Intro_AutoMode,
        Intro_Countdown,
        Intro_Countdown2,
        Intro_Countdown3,
        Intro_WaitSP,
        Intro_FadeFace,

        PVP_DispStrategy,

        Battle_Standby,     //暇つぶし
        Battle_CharaOut,    //キャラ演出
        Battle_TimeUp,      //画面黒フェード

        Battle_AimTestStart,    //タッチした方へ移動 君主・スキル
        Battle_AimTesting,
        Battle_AimTest2Start,   //タッチした方へ移動 指定場所
        Battle_AimTest2ing,

        CameraAim_Start,    //スキル演出を合成する
        CameraAim_ing,

        Retry_Start,        //リトライ準備
        Retry_Effect,       //施設リトライ破壊
        Retry_Dialog,       //確認ダイアログ
        Retry_DialogWait,
        Retry_CharaOut,     //キャラ演出
        Retry_Wait,         //リトライ情報保存
        Retry_End,

        ScouterUI_InputDummy,   //王手演出中（リトライ用）

        QuestResult_Send,       //ステージクリアー情報送信
        QuestResult_DestroyObjects, //オブジェクト整理
        QuestResult_LoadResult,             //クリアー画面読込み
        QuestResult_TelopWait,  //演出待ち
        QuestResult_Telop,      //ステージクリア演出
        QuestResult_Telop2,
        QuestResult_AdvFirstStart,
        QuestResult_AdvFirstWait,
        QuestResult_EventPoint,
        QuestResult_EventPoint_Wait,
        QuestResult_AdvStart,
        QuestResult_AdvWait,
        QuestResult_Reward,
        QuestResult_Reward_Wait,
        QuestResult_GetCP,
        QuestResult_GetCP_Wait,
        QuestResult_GetCard,
        QuestResult_GetCard_Wait,
        QuestResult_GetMedal,
        QuestResult_GetMedal_Wait,
        QuestResult_ReqFriend,
        QuestResult_ReqFriend_Wait,
        QuestResult_ReqFriend_Send,

        QuestResult_CharacterOut,
        QuestResult_CharacterOut_Wait,
        QuestResult_Out,        //画面遷移

        QuestResult_TutorialSave,
        QuestResult_TutorialSave_Wait,    //必要な箇所のみ

        QuestResult_End,


    }
    /// <summary>
    /// Read by whichever method procUpdate points at; a phase that no case handles simply idles.
    /// </summary>
    private ProcPhase m_procPhase = ProcPhase.None;

    //状態管理－メインループ
    public delegate void ProcUpdate();
    /// <summary>
    /// Swapped between setup methods, for example to QuestResultUpdate or RetryStageUpdate, so the
    /// same per-frame call runs a different state machine.
    /// </summary>
    protected ProcUpdate procUpdate;

    //ｼｰﾝ遷移関連
    bool m_retryStage = false;  //リトライ中
    public ADVBattle m_adv;
    bool m_advResult = false;
    Result m_stageResult = Result.None;
    Result m_questResult = Result.None;
    bool m_winFlag = false;
    /// <summary>
    /// Stays null when the result send fails, and QuestResultUpdate treats that as an error exit.
    /// </summary>
    JSONObject m_battlewinJson;
    /// <summary>
    /// Set to true by both the win and lose send coroutines on every path, including failure.
    /// </summary>
    bool m_send_battlewin_end = false;
    /// <summary>
    /// Must be false before _SendFriendRequest starts, because that coroutine only ever sets it to
    /// true.
    /// </summary>
    bool m_send_reqfriend_end = false;

    /// <summary>
    /// The static result-skip accessors return false or do nothing while this is null.
    /// </summary>
    public static BattleCtrl2 s_inst;

    enum LoadingDispType
    {
        None,               //DLが1枚でも終わらない限り、ローディングを表示しない
        Screen,             //スクリーンが表示されるまで、ローディングを表示しない
    }
    /// <summary>
    /// Set to Screen when a retry begins.
    /// </summary>
    LoadingDispType m_loadingDisp = LoadingDispType.None;
    bool m_tutorialSaveEnd = false;
    bool b_skipResult = false;

    /// <summary>
    /// True only between the retry's EndTC call and its completion callback.
    /// </summary>
    bool m_retryLoadEnd = false;
    /// <summary>
    /// Resolved with GetCharacterByPosId; special_end is sent as true only when it names an
    /// existing character.
    /// </summary>
    string m_specialLastAttackChara = null;

}
