/*
 * Drives a battle scene as a Unity component. Awake sets up per-battle lists, the static s_inst
 * handle and screen sleep. Start is a coroutine: it waits until BishamonMan.CheckBMCL() is true,
 * loads and instantiates the "battleakb" asset bundle, initialises its sound set, and then starts
 * the ADV session and loading. Each frame, Update either waits out a scene exit or runs the
 * current procUpdate delegate. LateUpdate applies the camera, flushes queued death and revival
 * notices to the ADV layer, and destroys magic data when that is flagged. The ADV callbacks only
 * set completion flags such as m_advLoad or m_advSkill, and skill payloads are parsed into effect,
 * damage and status commands that coroutines replay.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

public partial class BattleCtrl2 : MonoBehaviour {
	//==============================================================
	//	参照
	//==============================================================
	public GameObject m_rootObj;							//!< 親ゲームオブジェクト※BattleBase->BattleRoot
	public GameObject m_magicRoot;							//!< 魔法ルート

	/// <summary>
	/// Created empty in Awake and cleared and dropped in OnDestroy.
	/// </summary>
	private List<MagicData> m_magicDataPool;				//!< 魔法データのプール
	/// <summary>
	/// Set to defer DestroyMagicData to LateUpdate, which runs it and then resets the flag, so the
	/// destruction happens after that frame's Update work.
	/// </summary>
	private bool m_magicDataDestroy = false;				//!< 魔法データを削除

	public GameObject m_sdCharaPrefab;						//!< SDプレハブ

	private CharacterGO[] m_playerGO;
	private CharacterGO[] m_enemyGO;
	public CharCtrl2[] m_player;							//!< プレイヤー
	public CharCtrl2[] m_enemy;								//!< エネミー
	public RuntimeAnimatorController m_animL;				//!< ランナーアニメーションコントローラ

	/// <summary>
	/// Reset to 0 in Awake, so numbering restarts for each battle scene instance.
	/// </summary>
	private int m_uid_root;									//!< UIDルート

	public GameObject m_mainCamRoot;						//!< メインカメラルート
	public Camera m_mainCam;								//!< メインカメラ
	public BattleCamera2 m_btlCamScr;						//!< カメラスクリプト
	private GameObject m_playerZoomPos;						//!< カメラズーム用プレイヤー位置
	private GameObject m_enemyZoomPos;						//!< カメラズーム用魔物位置

	public GameObject m_bgTop;								//!< 背景トップ
	public Light m_bgLight;									//!< 背景ライト
	public GameObject m_characterRoot;						//!< キャラクタールート

	//!< 座標参照用※アサインしておくと便利
	private Transform[] m_positionTransforms;
	public PositionData m_positionData;						//!< 配置情報スクリプト
	public GameObject m_playerPositions;					//!< プレイヤーポジションルート
	public GameObject m_enemyPositions;						//!< エネミーポジションルート
	public GameObject m_playerLargeMagicEffectPos;			//!< プレイヤーLB演出位置
	public GameObject m_enemyLargeMagicEffectPos;			//!< モンスターLB演出位置

	public GameObject m_funcObj;							//!< 便利機能

	private BattleCtrl2_Main m_battleMain;					//!< メイン制御機能スクリプト

	private BattleResultCtrl m_resultCtrl;					//!< 勝敗演出
    public EffectSetForShuriken m_shurikenSet;//!< エフェクトセット

    public float m_atbFullVolume = 0.5f;					//!< ATBゲージ満タン音の音量

	private int m_killCount;								//!< 倒したキャラの数;
	private List<string> m_killEnemies;						//!< 倒したキャラの名前のリスト
	private int m_overkillCount;							//!< オーバーキルの回数
	private List<string> m_skillCharas;						//!< スキル使用者
	private List<string> m_skillSe;							//!< スキルで使っているSE

	/// <summary>
	/// Captured from Time.timeScale in Awake and again in Start.
	/// </summary>
	private float m_timeScaleDefault;						//!< デフォルトのゲーム進行速度
	/// <summary>
	/// Stays 1 unless Start finds quest info, in which case the quest's timescale replaces it so
	/// the speed carries over across retries.
	/// </summary>
	private float m_timeScale = 1f;							//!< バトル中のゲーム進行速度
	private string m_mainBgm = string.Empty;				//!< WAVE進行に応じて切り替える場合は要
	/// <summary>
	/// When non-empty, OnDestroy unregisters the SEADMan bank with this name.
	/// </summary>
	private string m_mainBgmEx = string.Empty;				//!< WAVE進行に応じて切り替える場合は要
	private string m_bossBgmEx = string.Empty;				//!< WAVE進行に応じて切り替える場合は要

	private bool m_raidHpBreakEstimate = false;				//!< レイド団魔物HP減退演出中フラグ
	private int m_raidHP = 0;								//!< レイド団魔物HP
	private int m_raidMaxHP = 0;							//!< レイド団魔物HP最大値
	private long m_hiscore = 0;								//!< ハイスコア

	private bool is_monolith_destroyed = false;				//!< モノリスオブジェクトを削除済みか判定

	/// <summary>
	/// Null-checked before clearing in OnDestroy.
	/// </summary>
	private Dictionary<string, CharaHP> m_charaHPs;			//!< チェック用HP保管
	//
	private Dictionary<int, float> m_posATs;				//!< キャラのAT習得後待機時間
	private Dictionary<int, List<CharCtrl2.AppliedSkill>> m_posSkills;			//!< 継続スキル保管
	private Dictionary<int, List<CharCtrl2.AppliedSkill>> m_posSkillsForSpecial;//!< 切断復帰継続スキル保管(プレイヤー用)
	//
	public SoundPRIDELORTypeSet m_sndSet;						//!< アクビ管理

	private string m_loadBgmRegisteredName;					//!< ロードしたBGM登録名
	/// <summary>
	/// Start registers the "BattleSetup" key here through SetPauseKey.
	/// </summary>
	private List<string> m_pauseKeys;						//!< ポーズリスト

	private int m_wait = 0;									//!< ウェイト汎用
	private float m_waitSec = 0;							//!< ウェイト汎用

	/// <summary>
	/// Once true, Update stops calling procUpdate and only waits for the fade and m_exitWait to end
	/// before calling _GotoNextScene.
	/// </summary>
	private bool m_exit = false;							//!< 画面遷移実行したかどうか
	private bool m_exitWait = false;						//!< 画面遷移ウェイト
	/// <summary>
	/// Holds Screen.sleepTimeout as it was before Awake switched it to -1.
	/// </summary>
	private int m_sleepTimeout;								//!< スリープ設定の退避変数

	private ProcPhase m_procPhase = ProcPhase.None;			//!< ゲーム進行管理
	/// <summary>
	/// Called from Update on each frame that is not exiting; a null value means nothing runs.
	/// </summary>
	protected ProcUpdate procUpdate;						//!< 現在のUpdate処理

	private bool m_retryStage = false;						//!< ステージリトライ設定※ADV確認に必要

	public BtlTouchCtrl m_touchCtrl;						//< 画面タッチ
	public ADVBattle m_adv;									//!< ADV機能のルート
	/// <summary>
	/// Each of these ADV flags is set false when its request is sent, except m_advStart, and is set
	/// true by the matching callback.
	/// </summary>
	private bool m_advStart = false;						//!< ADVスタート通知
	private bool m_advLoad = false;							//!< ADVロード終了通知
	private bool m_advResult = false;						//!< ADVリザルト表示終了通知
	private bool m_advSkill = false;						//!< ADVスキル演出終了通知
	private bool m_advRetry = false;						//!< ADVリタイヤ演出終了通知
	/// <summary>
	/// Filled by AdvSendDead and emptied by AdvSendDeadUpdate in LateUpdate, so each frame sends at
	/// most one batched dead notice and one batched revival notice.
	/// </summary>
	private List<string> m_advSendDead = null;				//!< ADVのAPI通知するために死亡状態を溜めておく
	private List<string> m_advSendRevival = null;			//!< ADVのAPI通知するために復活状態を溜めておく
	/// <summary>
	/// Set from m_adv.contFl when the continue dialog reports back in AdvRetryCB.
	/// </summary>
	private bool m_selectRetry = false;						//!< リトライを選択したかどうか

	private Result m_stageResult;							//!< WAVEの勝敗
	private Result m_questResult;							//!< クエストの勝敗
	private bool m_winFlag = false;							//!< 勝利判定

	private JSONObject m_battlewinJson = null;				//!< battlewinのレスポンス
	private bool m_send_battlewin_end = false;				//!< battlewin送信可否
	private bool m_send_reqfriend_end = false;				//!< reqfriend送信可否

	public RewardInterim m_rewardInterim;					//!< クエスト報酬情報
	LoadingDispType m_loadingDisp;							//!< ローディング表示方法
	private RelayCheck m_relaycheck = null;					//!< リレー用データ保存クラス
	private RelayCheck.RelayStageInfo m_relayStage = null;	//!< リレー用データ保存クラス
	private GameObject m_relayMenuPrefab = null;            //!< リレー用データ保存クラス
	private GameObject m_relayStagePrefab = null;           //!< リレー用データ保存クラス
	private PlayerInfo m_relayPlayerInfo = null;			//!< フィールドキャラ

	private bool b_skipSPMagic = false;						//!< 必殺スキップ設定有効
	private bool m_tutorialSaveEnd = false;					//!< チュートリアル報酬受け取り終了通知
	private bool b_skipResult = false;						//!< クリア後メッセージボックス保管設定

	public bool m_specialMagicTestMode = false;				//!< 特殊スキル確認用

	private bool m_retryLoadEnd = false;					//!< リトライ設定
	private int m_waitDestroyStage = 0;						//!< ステージ削除のwaitフレーム数

	private bool m_testFriendMemberDeadCheck = true;
	private bool b_load1st = true;

	/// <summary>
	/// Awake assigns it only while it is null, so the first instance to wake keeps the handle;
	/// OnDestroy sets it back to null.
	/// </summary>
	public static BattleCtrl2 s_inst = null;

	// 最新キャラの経過ターン計算用
	private string m_lastAttackChara = string.Empty;
	private string m_specialLastAttackChara = string.Empty;

	/// <summary>
	/// Forwards to m_battleMain, which Awake fetches from m_funcObj, so this is readable only after
	/// Awake.
	/// </summary>
	public int fastestAgi { get { return m_battleMain.fastestAgi; } }

	/// <summary>
	/// Read once in Awake from BattleInfo2.IsSPMagicSkipEnable().
	/// </summary>
	public bool skipSPMagic { get { return b_skipSPMagic; } }

	// その他エフェクト設定
	[HideInInspector]
	public string m_specialChargeEffectName = "hatsudou_c01";
	[HideInInspector]
	public string m_playerActionEffectName = "hatsudou_d01";
	[HideInInspector]
	public string m_enemyActionEffectName = "hatsudou_d02";


	// BGM設定
	[HideInInspector]
	public string BGM_DIR = "sounds/bgm/";
	[HideInInspector]
	public string BGM_MAIN = "sounds/bgm/battle";
	[HideInInspector]
	public string BGM_BOSS = "sounds/bgm/battle_boss";
	[HideInInspector]
	public string BGM_LAST_BOSS = "sounds/bgm/battle_boss_last";
	[HideInInspector]
	public string BGM_TRAINING = "sounds/bgm/battle_old";
	[HideInInspector]
	public string BGM_LOSE = "sounds/bgm/battle_lose";
	[HideInInspector]
	public string BGM_RESULT = "sounds/bgm/battle_win_result";

	/// <summary>
	/// Characters are torn down first, while m_player and m_enemy still hold them, and only then
	/// are the references dropped.
	/// </summary>
	private void OnDestroy() {
		Battle.Log(1, "OnDestroy:" + gameObject.name);


		_DestroyPlayers(false);
		_DestroyEnemies(false);

		m_rootObj = null;
		m_magicRoot = null;
		m_playerGO = null;
		m_enemyGO = null;
		m_player = null;
		m_enemy = null;
		m_mainCamRoot = null;
		m_mainCam = null;
		m_btlCamScr = null;
		m_playerZoomPos = null;
		m_enemyZoomPos = null;
		m_bgTop = null;
		m_bgLight = null;
		m_characterRoot = null;
		m_positionTransforms = null;
		m_positionData = null;
		m_playerPositions = null;
		m_enemyPositions = null;
		m_playerLargeMagicEffectPos = null;
		m_enemyLargeMagicEffectPos = null;
		m_funcObj = null;
		m_battleMain = null;

		m_resultCtrl = null;

        m_shurikenSet = null;

        // These three lists are created unconditionally in Awake, so they are cleared here without
        // a null check, unlike the dictionaries below.
        m_killEnemies.Clear();
		m_killEnemies = null;
		m_skillCharas.Clear();
		m_skillCharas = null;
		m_skillSe.Clear ();
		m_skillSe = null;

		if( m_posATs != null ){
			m_posATs.Clear();
			m_posATs = null;
		}

		if( m_charaHPs != null ){
			m_charaHPs.Clear();
			m_charaHPs = null;
		}

		if ( m_posSkills != null ){
			m_posSkills.Clear();
			m_posSkills = null;
		}

		if ( m_posSkillsForSpecial != null ){
			m_posSkillsForSpecial.Clear();
			m_posSkillsForSpecial = null;
		}

		m_sndSet = null;

		// Releases the BGM banks registered under these names, and only when a name was set.
		if (!string.IsNullOrEmpty(m_mainBgmEx)) {
			SEADMan.UnregisterBank (m_mainBgmEx);
		}
		if (!string.IsNullOrEmpty(m_bossBgmEx)) {
			SEADMan.UnregisterBank (m_bossBgmEx);
		}
		if( m_pauseKeys != null ){
			m_pauseKeys.Clear();
			m_pauseKeys = null;
		}

		procUpdate = null;

		m_touchCtrl = null;
		m_adv = null;
		if( m_advSendDead != null ){
			m_advSendDead.Clear();
			m_advSendDead = null;
		}
		if( m_advSendRevival != null ){
			m_advSendRevival.Clear();
			m_advSendRevival = null;
		}
		m_battlewinJson = null;

		m_rewardInterim = null;


		m_animL = null;

		if( m_magicDataPool != null ){
			m_magicDataPool.Clear();
			m_magicDataPool = null;
        }

		m_relaycheck = null;
		m_relayStage = null;
		m_relayMenuPrefab = null;
		m_relayStagePrefab = null;

		// m_timeScaleDefault is captured in Awake and again in Start, so it holds the scene's
		// time scale even if Start never got that far.
		Time.timeScale = m_timeScaleDefault;

		s_inst = null;

		// Ends the quest on the shared BattleInfo2 if it still exists.
		if( BattleInfo2.s_inst != null ){
			BattleInfo2.s_inst.TermQuest();
		}
	}

	/// <summary>
	/// Runs before Start and gives every list its initial instance, so later methods and OnDestroy
	/// can use them.
	/// </summary>
	public virtual void Awake(){
		TimeKeeper2.EndSample("Load BattleBase2");
		TimeKeeper2.BeginSample("BattleCtrl.Awake");

		// A second BattleCtrl2 that wakes while one exists leaves s_inst pointing at the first.
		if( BattleCtrl2.s_inst == null ){
			BattleCtrl2.s_inst = this;
		}

		m_uid_root = 0;
		m_timeScaleDefault = Time.timeScale;
		m_magicDataPool = new List<MagicData>();

		// Clears the static list of started sequences so that entries left from a previous battle
		// do not carry over.
		CASeqMan.seqStartLst.Clear();

		// m_funcObj must carry a BattleCtrl2_Main; tutorial battles also initialise that
		// component's tutorial mode here.
		m_battleMain = m_funcObj.GetComponent<BattleCtrl2_Main>();
		if (BattleInfo2.s_inst.isTutorial) {
			m_battleMain.InitTutorial ();
		}

		// 習得したスキル名と重複しないようリストを用意
		// 主にタクティクススロットで発動させる為
		m_skillCharas = new List<string>();
		m_skillSe = new List<string> ();

		m_killEnemies = new List<string>();
		m_killCount = 0;
		m_overkillCount = 0;

		m_questResult = Result.None;

		m_retryStage = false;

		m_advSendDead = new List<string>();
		m_advSendRevival = new List<string>();

		m_pauseKeys = new List<string> ();

		// スリープ設定退避
		m_sleepTimeout = Screen.sleepTimeout;
		// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on for the whole battle.
		Screen.sleepTimeout = -1;

		// クエスト報酬
		m_rewardInterim = new RewardInterim();

		// Both player settings are read once per scene; later changes take effect only in the next
		// battle.
		b_skipSPMagic = BattleInfo2.IsSPMagicSkipEnable();
		b_skipResult = BattleInfo2.GetResultSkipSetting();

		m_relaycheck = null;
		m_relayStage = null;
		m_relayMenuPrefab = null;
		m_relayStagePrefab = null;

		is_monolith_destroyed = false;
		TimeKeeper2.EndSample("BattleCtrl.Awake");
	}

	/// <summary>
	/// A coroutine so that it can wait for the bank, the bundle and the sound entry before setting
	/// up the stage and the ADV session.
	/// </summary>
	public virtual System.Collections.IEnumerator Start() {
		TimeKeeper2.BeginSample("BattleCtrl2.Start");
        // BMCLの準備ができていない場合は待つ
        while( BishamonMan.CheckBMCL() == false ){
			yield return null;
		}
		yield return null;
		{
			bool wait = true;
			AssetBundleContainer ac = null;
			string assetBundleName = "battleakb";
			// The load callback stores the container and clears wait; the loop below polls that
			// flag frame by frame.
			var reqId = AssetBundleMan.s_inst.Load("battleakb", (AssetBundleContainer p) => {
				ac = p;
				wait = false;
			}, 0);
			while( wait ){ yield return null; }
			// When the load yields no container, m_sndSet stays null and the sound initialisation
			// below is skipped.
			if( ac != null ){
				yield return ac.LoadAsset<GameObject>("battleakb");
				UnityEngine.Object asset = ac.AssetObj;
				GameObject go = GameObject.Instantiate( asset ) as GameObject;
				go.name = assetBundleName;
				// The instance is nested under m_rootObj, and its SoundPRIDELORTypeSet component
				// becomes m_sndSet.
				BUtil.Nest(m_rootObj, go, false );
				// AKBを保持
				m_sndSet = go.GetComponent<SoundPRIDELORTypeSet>();
			}
			// The load request is released whether or not the load produced a container.
			AssetBundleMan.s_inst.Unload(reqId);

			// AKBを初期化
			if (m_sndSet != null) {
				// Waits for EntryCor to finish before freeing inactive draw calls and unused
				// assets.
				yield return StartCoroutine (m_sndSet.EntryCor (null));

				// いらないかも知れないので、一旦暫定で様子見
				UIDrawCall.ReleaseInactive();
				Resources.UnloadUnusedAssets();
			}
		}

		if( BattleInfo2.s_inst.isRelay ){
			m_relayPlayerInfo = BattleInfo2.s_inst.questInfo.user;
		}
        //-----------------------------------------------------------
        //	インスタンスの初期化・通知を受け取る処理を追加
        //	ADVの処理も追加
        //-----------------------------------------------------------
        BattleInfo2.s_inst.InitStage ();

		// AdvStart returns at once if m_advStart is already set.
		AdvStart();
		LoadStart();

		// リソースロード中以外を表示出来るようにする
		// ADVのローディングが実行までラグがあるため
		// 必要でなくなれば消す
		m_loadingDisp = LoadingDispType.Screen;

		// Registers the "BattleScene" progress entry and marks it as done.
		BattleInfo2.s_inst.AddLoadProgress("BattleScene");
		BattleInfo2.s_inst.SetLoadProgress("BattleScene", true);

		// Holds the "BattleSetup" pause key while the setup runs.
		SetPauseKey( true, "BattleSetup" );

		m_timeScaleDefault = Time.timeScale;

		// クエスト情報にタイムスケールの値があれば使う
		// これはクエストリトライ後も引き継ぐため
		if (BattleInfo2.s_inst.questInfo != null) {
			// Element ratios arrive as percentages and are scaled to fractions; for example,
			// elementUp 20 becomes 0.2f and elementDown 15 becomes 0.15f.
			m_timeScale = BattleInfo2.s_inst.questInfo.timescale;

			// 属性ダメージアップダウン情報を参照
			BattleCtrlParam2.SetElementDamageUpRatio (BattleInfo2.s_inst.questInfo.elementUp/100.0f);
			BattleCtrlParam2.SetElementDamageDownRatio (BattleInfo2.s_inst.questInfo.elementDown/100.0f);
		}

		TimeKeeper2.EndSample("BattleCtrl2.Start");
	}

	public virtual void Update (){
		//-----------------------------------------------------------
		//	クエリットしたか
		//-----------------------------------------------------------
		if ( m_exit ) {
			// While the scene is fading, or while m_exitWait is held, nothing else runs this
			// frame.
			if ( SceneLoader.s_inst.IsFadeExec() ){
				// フェード中
				return;
			}
			else {
				if( m_exitWait ){
					return;
				}
				_GotoNextScene();
				return;
			}
		}

		if( procUpdate != null ){
			procUpdate();
		}
	}

	public virtual void LateUpdate(){
		// The camera is updated after Update so that it follows the characters' final positions
		// for the frame.
		_UpdateCamera();

		AdvSendDeadUpdate ();
		if( m_magicDataDestroy ){
			DestroyMagicData();
			m_magicDataDestroy = false;
		}
	}

	protected void _UpdateCamera(){
		// While a CASeqMan sequence owns the camera, the battle camera is left untouched;
		// otherwise _ApplyCamera runs.
		if( CASeqMan.isCamActive ){

		}
		else {
			_ApplyCamera();
		}
	}


	//------------------------------------------------------------------
	// 
	//------------------------------------------------------------------
	private void AdvStart(){
		// Guarded so that Init is requested only until the start callback has fired.
		if( m_advStart ) return;

		// The callback wraps questJson for the ADV layer and then sets it to null, so the quest
		// payload is used once; tutorials also disable the pause button.
		m_adv.Init (()=>{
			JSONObject result = new JSONObject(BattleInfo2.s_inst.questJson);
			m_adv.SetData( result );
			if( BattleInfo2.s_inst.isTutorial ) {
				AdvStartCB();
				BattleUI2.s_inst.SetPauseButtonEnable (false);
			} else {
				AdvStartCB();
			}
			BattleInfo2.s_inst.questJson = null;
		});
		Battle.Log(1, "Call BattleADV.Init ()");
	}

	private void AdvStartCB(){
		m_advStart = true;
		Battle.Log(1, "AdvStartCB");
	}

	//------------------------------------------------------------------
	// 
	//------------------------------------------------------------------
	private void AdvLoad( System.Action halfway_func ){
		// Clears m_advLoad before requesting; AdvLoadCB sets it again when LoadCharas reports
		// completion.
		m_advLoad = false;

		StageInfo stageInfo = BattleInfo2.s_inst.GetCurrentStageInfo();

		// Both calls pass true for a Multi deck; halfway_func is handed to LoadCharas unchanged.
		m_adv.UpdateDeck( stageInfo.m_id, BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi );
		m_adv.LoadCharas ( stageInfo.m_id, BattleInfo2.s_inst.deckType == BattleInfo2.DeckType.Multi, halfway_func, () => { AdvLoadCB(); }, BattleInfo2.s_inst.isPVP);
		Battle.Log(1, "Call BattleADV.LoadCharas(" + stageInfo.m_id + ")");
	}

	private void AdvLoadCB(){
		m_advLoad = true;
		Battle.Log(1, "AdvLoadCB");
	}

	//------------------------------------------------------------------
	// リザルト開始
	//------------------------------------------------------------------
	private void AdvResult(bool win){
		// Cleared until AdvResultCB reports that the result display has finished.
		m_advResult = false;

		ADVBattle.BtlResultParam btlResultParam = new ADVBattle.BtlResultParam ();
		btlResultParam.m_win = win;
		btlResultParam.m_result_skip = IsResultSkipEnable ();

		// プレイヤーレベルアップ
		int pDLevel = JsonUtil.GetInt (ParamWatcher.player, "dLevel", 0);
		// Any non-zero dLevel counts as a level-up; for example, dLevel 1 gives true and dLevel 0,
		// or a missing key, gives false.
		btlResultParam.m_lvup_player = ( pDLevel == 0 ) ? false : true;

		// キャラクターレベルアップ
		List<string> listPosId = new List<string> ();
		if (m_player != null) {
			for (int i = 0; i < m_player.Length; i++) {
				// Looks up each player's card by m_cid; only players whose card exists and has a
				// non-zero dLevel add their posId.
				var card = ParamWatcher.charas [m_player [i].m_cid];
				if( card != null ){
					int cDLevel = JsonUtil.GetInt (card.Obj, "dLevel", 0);
					if (cDLevel != 0) {
						listPosId.Add (m_player [i].posId);
					}
				}
			}
		}
		btlResultParam.m_lvup_charas = listPosId;

		m_adv.StartBtlResult (btlResultParam, AdvResultCB);
		Battle.Log(1, "Call BattleADV.StartBtlResult(" + win + ")");
	}

	private void AdvResultCB(JSONObject jsonObj){
		Battle.Log(1, "AdvResultCB");
		Battle.Log(1, jsonObj.ToString());

		m_advResult = true;
	}

	private void AdvResultFirst(System.Action<JSONObject> cb)
	{
		// PVP shows a result built from m_winFlag; every other mode shows the raid result.
		if (BattleInfo2.s_inst.isPVP == true)
		{
			m_adv.StartPVPResult (m_winFlag, cb);
		}
		else
		{
			m_adv.StartRaidResult (cb);
		}
	}

	private void AdvWaveInit(System.Action<JSONObject> cb)
	{
		// Sends the multi-deck character data for the current stageIndex through ADVBattle.s_inst
		// rather than m_adv.
		JSONObject data = m_battleMain.GetMultiDeckCharaDataForJS ();
		ADVBattle.s_inst.StartMultiDeckWaveInit (BattleInfo2.s_inst.stageIndex, data, cb);
	}

	//------------------------------------------------------------------
	// スキル演出
	//------------------------------------------------------------------
	// ウェイトの発生場所を現在の処理位置でＯＫか確認すること 他所に出来うるのであれば変更し一度AdvSkillCBに戻すこと
	// 演出自体が終わっていない状態になる場合はHPチェックとパッチ関係にて問題が発生する可能性が高い
	private void AdvSkill(){
		// チュートリアル
		if (BattleInfo2.s_inst.isTutorial) {
			// Tutorials skip the ADV exchange and mark the skill step as done at once.
			m_advSkill = true;
			return;
		}

		m_advSkill = false;

		int txType = 2; // トランザクションタイプ(1:入場、2:スキル発動、3:死亡、4:こまんど宣言)
		// The current battle state is serialised and sent with the skill transaction; AdvSkillCB
		// decides how the reply is replayed.
		JSONObject data = m_battleMain.GetBattleDataForJS();
		m_adv.StartIntervalSkill(txType, data, AdvSkillCB);
		Battle.Log(1, "Call BattleADV.StartIntervalSkill()");
	}

	public void AdvSkillCB(JSONObject jsonObj){
		Battle.Log(1, "AdvSkillCB");
		Battle.Log(1, jsonObj.ToString());

		// All three command sets are parsed before the branch; a null reply yields null sets, and
		// the Do methods and coroutines skip null sets.
		AdvEffectCmdParam effectCmd = GetAdvEffectCmd( jsonObj );
		AdvDamageCmdParam damageCmd = GetAdvDamageCmd (jsonObj);
		AdvCharaStatusCmdParam charaStatusCmd = GetAdvCharaStatusCmd (jsonObj);

		string com = JsonUtil.GetString(jsonObj, "com", string.Empty);
		// "skill" replays one skill; "skill2" clears the wave telop and replays a skillArray 0.8
		// seconds apart; any other com applies only the effect and damage commands, and m_advSkill
		// becomes true immediately.
		if( com == "skill" ){
			StartCoroutine(AdvSkill_SingleApplyCor( jsonObj, effectCmd, damageCmd, charaStatusCmd ) );
		}
		else
		if( com == "skill2" ){
			BattleUI2.s_inst.TermWaveTelop();
			StartCoroutine (AdvSkill_MultiApplyCor( jsonObj, effectCmd, damageCmd, charaStatusCmd, 0.8f ));
		}
		else {
			DoAdvEffectCmd( effectCmd );
			DoAdvDamageCmd( damageCmd );
			m_advSkill = true;
		}
	}


	//------------------------------------------------------------------
	// 通常スキル演出周り
	//------------------------------------------------------------------
	private System.Collections.IEnumerator AdvSkill_ApplyImpl (JSONObject jsonObj, AdvEffectCmdParam effectCmd, AdvDamageCmdParam damageCmd, AdvCharaStatusCmdParam charaStatusCmd, SkillResult result){
		// Does nothing, and leaves result untouched, when "pos" names no character or "sid"
		// matches no skill.
		string posId = JsonUtil.GetString( jsonObj, "pos", string.Empty );
		CharCtrl2 cc = GetCharacterByPosId(posId);
		if( cc != null ){
			string sid = JsonUtil.GetString( jsonObj, "sid", string.Empty );
			SkillInfo skill = SkillInfo.Find( sid );
			if( skill != null ){
				// target1 and target2 fill m_param[0] and m_param[1] only when the skill has that
				// many params; blank entries are dropped, and an empty list leaves
				// m_targetsFromScript as it was.
				for (int i = 0; i < 2; i++) {
					JSONValue jsonVal = jsonObj ["target" + (i + 1)];
					if (jsonVal != null) {
						JSONArray jsonArray = jsonVal.Array;
						if ( jsonArray != null && i < skill.m_param.Length) {
							if ( skill.m_param [i] != null) {
								List<string> targetIds = new List<string> ();
								for (int j = 0; j < jsonArray.Length; j++) {
									string tmpstr = JsonUtil.GetString (jsonArray [j], string.Empty);
									if (!string.IsNullOrEmpty (tmpstr)) {
										targetIds.Add (tmpstr);
									}
								}
								if (targetIds.Count > 0) {
									skill.m_param [i].m_targetsFromScript = targetIds.ToArray ();
								}
							}
						}
					}
				}

				string card_pos = JsonUtil.GetString( jsonObj, "position", string.Empty );
				yield return StartCoroutine( AdvSkill_ApplyImpl( cc, skill, card_pos, effectCmd, damageCmd, charaStatusCmd, result ) );
			}
		}
	}

	/// <summary>
	/// Plays the skill, then the ADV commands tied to this executor, then any pending reraises, and
	/// finally records the executor in result.
	/// </summary>
	private System.Collections.IEnumerator AdvSkill_ApplyImpl (CharCtrl2 exe, SkillInfo skill, string card_pos, AdvEffectCmdParam effectCmd, AdvDamageCmdParam damageCmd, AdvCharaStatusCmdParam charaStatusCmd, SkillResult result){
		System.Action<string> add_skill_history =
			(charaId)=>{
			m_skillCharas.Add(charaId);
		};

		CharCtrl2 cc = exe;
		string posId = exe.posId;
		if (cc != null) {
			if (skill != null) {
				// The action animation runs alongside _ApplySkill rather than before it, and it is
				// skipped in PVP or for a dead executor.
				float animWaitSec = 0.6f;
				if (cc.m_playerSide) {
					if (!BattleInfo2.s_inst.isPVP) {
						if (!exe.IsDead ()) {
							StartCoroutine (CharaSkillAnimCor (cc, animWaitSec));
						}
					}
					// For a player executor, m_player are the allies and m_enemy the opponents;
					// the enemy branch below swaps them.
					yield return StartCoroutine (_ApplySkill (skill, card_pos, cc, m_player, m_enemy));

					// 使用したスキルをスキル使用者に記録しておくための処理
					if (cc.m_guest != CharCtrl2.GuestType.None) {		// サポート側で味方がスキルを使用
						add_skill_history ("support");
					} else {
						add_skill_history (cc.m_cid);					// スキル使用者の履歴を残す
					}
				} else {
					if (!BattleInfo2.s_inst.isPVP) {
						if (!exe.IsDead ()) {
							StartCoroutine (CharaSkillAnimCor (cc, animWaitSec));
						}
					}

					yield return StartCoroutine (_ApplySkill (skill, card_pos, cc, m_enemy, m_player));
				}
			} else {
				// A missing skill records null and clears cc, so result.m_exe ends up null.
				add_skill_history( null );
				cc = null;
			}
			{
				if (effectCmd != null) {
					// Only commands whose executor posId matches this one run here, at a scale of
					// 1f.
					List<AdvEffectCmdParam.One> lst = effectCmd.GetSameExeCharaData (posId);
					if (lst != null) {
						foreach (AdvEffectCmdParam.One data in lst) {
							DoAdvEffectCmdOne (data, 1f);
						}
					}
				}
				if (damageCmd != null) {
					List<AdvDamageCmdParam.One> lst = damageCmd.GetSameExeCharaData (posId);
					if (lst != null) {
						foreach (AdvDamageCmdParam.One data in lst) {
							DoAdvDamageCmdOne (data, 1f);
						}
					}
				}
				if (charaStatusCmd != null) {
					List<AdvCharaStatusCmdParam.One> lst = charaStatusCmd.GetSameExeCharaData (posId);
					if (lst != null) {
						foreach (AdvCharaStatusCmdParam.One data in lst) {
							DoAdvCharaStatusCmdOne (data);
						}
					}
				}

				// HP-0状態のキャラを蘇生させなければならないのは、
				// ここの時点で終了させないとダメージ演出が動かなくなってしまうからだ。
				{
					List<CharCtrl2> lst = new List<CharCtrl2>();
					System.Action<CharCtrl2[]> reraise_check = (charas)=>{
						if( charas != null ){
							foreach( CharCtrl2 cc2 in charas ){
								// Characters qualify when they have reraise stock, are completely
								// dead and have not escaped.
								if( cc2.reraiseStatus > 0 && cc2.IsPerfectDead() && !cc2.IsEscape() ){
									lst.Add( cc2 );
								}
							}
						}
					};
					reraise_check( m_player );
					reraise_check( m_enemy );
					if( lst.Count > 0 ){
						// Waits 1 second, then rebuilds the SD model of each dead qualifying
						// character with an asset name, framing it out and waiting two frames
						// before reactivating it.
						yield return new WaitForSeconds( 1f );
						foreach( CharCtrl2 cc2 in lst ){
							if( cc2.IsDead() && !cc2.IsEscape() && cc2.param != null && !string.IsNullOrEmpty( cc2.param.assetName ) ){
								cc2.FrameOut();
								yield return null;
								yield return null;
								cc2.gameObject.SetActive( true );
								yield return StartCoroutine( s_inst.ChangeSDModelCor( cc2, cc2.param.assetName, cc2.param.m_cardId, true, null, false, 0, null ) );
								yield return null;
							}
						}
						// TryReraise runs only after every model has been rebuilt.
						foreach( CharCtrl2 cc2 in lst ){
							cc2.TryReraise();
						}
						lst.Clear();
					}
					lst = null;
				}
			}
		}	// cc != null
		else {
			add_skill_history( null );
			cc = null;
		}
		// In AdvSkill_MultiApplyCor, a null m_exe here means no wait is inserted after this entry.
		if (result != null) {
			result.m_exe = cc;
		}
	}
	
	private System.Collections.IEnumerator CharaSkillAnimCor (CharCtrl2 cc, float waitSec){
		// The action pose is held for waitSec seconds.
		cc.StartActionAnim ();
		yield return new WaitForSeconds (waitSec);
		cc.EndActionAnim ();
	}

	private System.Collections.IEnumerator AdvSkill_SingleApplyCor(JSONObject jsonObj, AdvEffectCmdParam effectCmd, AdvDamageCmdParam damageCmd, AdvCharaStatusCmdParam charaStatusCmd){
		yield return StartCoroutine( AdvSkill_ApplyImpl( jsonObj, effectCmd, damageCmd, charaStatusCmd, null ) );

		// Set only after the whole replay, reraises included, has finished.
		m_advSkill = true;
	}

	private System.Collections.IEnumerator AdvSkill_MultiApplyCor(JSONObject jsonObj, AdvEffectCmdParam effectCmd, AdvDamageCmdParam damageCmd, AdvCharaStatusCmdParam charaStatusCmd, float intervalSec = 0.8f){
		JSONValue data = jsonObj["skillArray"];
		if( data != null ){
			// A 0.15-second lead-in comes before the first entry; when "skillArray" is missing,
			// the flag is set with no replay.
			yield return new WaitForSeconds( 0.15f );

			JSONArray array = data.Array;
			int last = array.Length - 1;
			for (int i = 0; i < array.Length; i++) {
				SkillResult res = new SkillResult ();
				yield return StartCoroutine( AdvSkill_ApplyImpl (array [i].Obj, effectCmd, damageCmd, charaStatusCmd, res));
				CharCtrl2 exe = res.m_exe;
				if (exe != null) {
					float animWaitSec = 0.6f;
					// Every entry with an executor except the last waits animWaitSec plus
					// intervalSec, which is 0.6 + 0.8 = 1.4 seconds by default.
					if (i != last) {
						yield return new WaitForSeconds( animWaitSec + intervalSec );
					}
				}
			}
		}

		m_advSkill = true;
	}

	//------------------------------------------------------------------
	// リトライ開始
	//------------------------------------------------------------------
	private void AdvRetry(){
		// Cleared until AdvRetryCB reports the player's continue choice.
		m_advRetry = false;

		m_adv.StartContinue (AdvRetryCB);
		return;
	}

	private void AdvRetryCB(JSONObject jsonObj){
		Battle.Log(1, "AdvRetryCB");
		Battle.Log(1, jsonObj.ToString());

		bool cont = m_adv.contFl;
		if( cont ){
			m_selectRetry = true;
		}
		else {
			m_selectRetry = false;
		}

		m_advRetry = true;
	}

	//------------------------------------------------------------------
	// 死亡通知
	//------------------------------------------------------------------
	public void AdvSendDead(string posId, bool revive){
		// Only queued here; the notices go out in LateUpdate, so several deaths in one frame are
		// sent as a single call.
		if( revive ){
			m_advSendRevival.Add( posId );
		}
		else {
			m_advSendDead.Add( posId );
		}
	}
	private void AdvSendDeadUpdate(){
		// フレームごとに更新
		if( m_advSendDead != null && m_advSendDead.Count > 0 ){
			// The ids are copied to an array before the list is cleared.
			string[] posIds = m_advSendDead.ToArray();
			m_adv.SendDead( posIds, false );
			m_advSendDead.Clear();
		}
		if( m_advSendRevival != null && m_advSendRevival.Count > 0 ){
			string[] posIds = m_advSendRevival.ToArray();
			m_adv.SendDead( posIds, true );
			m_advSendRevival.Clear();
		}
	}

	private static Dictionary<string, int> ajo;


	/// <summary>
	/// Returns null when posA names no character, when no posDs entry resolves to a character, when
	/// the state is unknown or when param is 0.
	/// </summary>
	private AdvEffectCmdParam.One GetAdvEffectCmdOne( JSONObject jsonObj ){
		if (jsonObj == null) {
			return null;
		}

		Battle.Log(1, "GetAdvEffectCmdOne:" + jsonObj.ToString() );

		string posId = JsonUtil.GetString( jsonObj, "posA", string.Empty );
		CharCtrl2 exe = GetCharacterByPosId( posId );
		if( exe == null ){
			Battle.Log(1, "error check exe                        " + UnityEngine.Random.value );
			return null;
		}

		List<string> podDs = new List<string> ();
		JSONArray jsonArray = null;
		// posDs may be an array, in which case non-string entries are skipped, or a single string;
		// for example, ["e1","zz"] with only e1 present gives one target.
		if (jsonObj.TryGetArray ("posDs", out jsonArray)) {
			// 配列
			for (int i = 0; i < jsonArray.Length; i++) {
				if (jsonArray [i].Type == JSONValueType.String) {
					podDs.Add (jsonArray [i].Str);
				}
			}
		} else {
			// 単体指定
			string tmpStr;
			if (jsonObj.TryGetString ("posDs", out tmpStr)) {
				podDs.Add (tmpStr);
			}
		}

		List<CharCtrl2> targets = new List<CharCtrl2>();
		foreach( string target in podDs ){
			Battle.Log(1, "podDs:" + target );
			CharCtrl2 cc = GetCharacterByPosId( target );
			if( cc != null ){
				targets.Add( cc );
			}
		}
		if( targets.Count == 0 ){
			Battle.Log(1, "error check target :" + podDs.Count + "                        " + UnityEngine.Random.value );
			return null;
		}

		string str_state = JsonUtil.GetString( jsonObj, "state", string.Empty );
		CharaInfo.Status state = CharaInfo.GetStatusType( str_state );
		if( state == CharaInfo.Status.None ){
			Battle.Log(1, "error check state                        " + UnityEngine.Random.value );
			return null;
		}

		int param = JsonUtil.GetInt( jsonObj, "param", 0 );
		if( param == 0 ){
			Battle.Log(1, "error check param                        " + UnityEngine.Random.value );
			return null;
		}

		// keeptime and interval default to 0 when absent.
		float keepTime = JsonUtil.GetFloat ( jsonObj, "keeptime", 0 );
		float interval = JsonUtil.GetFloat ( jsonObj, "interval", 0 );

		AdvEffectCmdParam.One one = new AdvEffectCmdParam.One();
		one.m_exe = exe;
		one.m_targets = targets;
		one.m_statusType = state;
		one.m_value = param;
		one.m_keepTime = keepTime;
		one.m_interval = interval;
		return one;
	}

	/// <summary>
	/// Returns null only for null input; otherwise it returns a command set, which is empty when
	/// "effect" is missing or every entry fails to parse.
	/// </summary>
	public AdvEffectCmdParam GetAdvEffectCmd( JSONObject jsonObj ){
		if (jsonObj == null) {
			return null;
		}

		Battle.Log(1, "GetAdvEffectCmd:" + jsonObj.ToString() );

		AdvEffectCmdParam cmd = new AdvEffectCmdParam ();

		JSONValue data = jsonObj ["effect"];
		if (data != null) {
			// "effect" may be an array of commands or a single object; entries that fail to parse
			// are dropped.
			if (data.Type == JSONValueType.Array) {
				// 複数
				for (int i = 0; i < data.Array.Length; i++) {
					AdvEffectCmdParam.One one = GetAdvEffectCmdOne (data.Array [i].Obj);
					if (one != null) {
						cmd.m_lst.Add (one);
					}
				}
			} else {
				// 一つ
				AdvEffectCmdParam.One one = GetAdvEffectCmdOne (data.Obj);
				if (one != null) {
					cmd.m_lst.Add (one);
				}
			}
		}
		return cmd;
	}
}
