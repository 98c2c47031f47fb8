using UnityEngine;
using UnityEngine.UI;

public partial class BattleCtrl2 : MonoBehaviour
{
  /// <summary>
  /// Numbered step by step through loading, intro, battle, stage result, quest result, retry and
  /// relay, so each stage keeps its own block of values.
  /// </summary>
  private enum ProcPhase
  {
      None                        = 0,    // なんもしない

      Assets_Load                 = 1,    // アセット読み込み
      Assets_LoadEnd              = 2,    // アセット読み込み終了

      Assets_Init                 = 3,    // アセット周り初期化
      Assets_InitEnd              = 4,    // アセット周り初期化終了

      // スタンバイ
      Standby_Wait                = 5,    // スタンバイ待機
      Standby_End                 = 6,    // スタンバイ終了

      // イントロ
      Intro_StartWait             = 7,    // イントロスタート演出待機
      Intro_QuestStart            = 8,    // イントロダンジョン演出開始
      Intro_SkillStart            = 9,
      Intro_SkillWait             = 10,
      Intro_End                   = 11,   // イントロ終了
      /// <summary>
      /// The intro holds here until IsBattleSetupWait has finished, then the fight can start.
      /// </summary>
      Intro_BattleSetupWait       = 12,   // IsBattleSetupWaitの完了待ち

      // バトル開始
      Battle                      = 13,   // バトル中

      // クエスト結果
      StageResult_Win             = 14,   // 勝利
      /// <summary>
      /// Used when a quest has more than one deck; after a stage win the next formation is loaded
      /// instead of going straight to results.
      /// </summary>
      StageResult_Win_MultiDeck   = 15,   // 複数デッキ時の次編成読み込み
      StageResult_Lose            = 16,   // 負け
      StageResult_RetrySelect     = 17,   // やり直し選択表示
      StageResult_RetrySelect_Wait= 18,   // やり直し選択待ち
      StageResult_RetryWait       = 19,   // やり直し完了待ち
      StageResult_Gameover        = 20,   // ゲームオーバー
      StageResult_Giveup          = 21,   // にげる
      /// <summary>
      /// Losing and giving up each get their own send step, separate from QuestResult_Send, which
      /// follows a win.
      /// </summary>
      StageResult_Lose_SendResult = 22,   // 負けリクエスト
      StageResult_Giveup_SendResult= 23,  // 逃げリクエスト

      QuestResult_Send            = 24,   // リザルト送信
      QuestResult_DestroyObjects  = 25,   // オブジェクト破棄
      QuestResult_LoadResult      = 26,   // リザルト情報
      QuestResult_Telop           = 27,   // リザルトテロップ
      QuestResult_TelopWait       = 28,   // リザルトテロップ待機中
      QuestResult_Telop2          = 29,   // テロップ表示２
      QuestResult_AdvFirstStart   = 30,   // 初回特別アドベント表示前
      QuestResult_AdvFirstWait    = 31,   // 初回特別アドベント表示中
      QuestResult_EventPoint      = 32,   // イベントポイント演出
      QuestResult_EventPoint_Wait = 33,   // イベントポイント演出待ち
      QuestResult_AdvStart        = 34,   // 臨時アドベント表示前
      QuestResult_AdvWait         = 35,   // アドベント表示待ち
      QuestResult_Reward          = 36,   // ドロップ情報
      QuestResult_Reward_Wait     = 37,   // ドロップ情報待ち
      QuestResult_GetCP           = 38,   // 最大CP演出
      QuestResult_GetCP_Wait      = 39,   // 最大CP演出待ち
      QuestResult_GetCard         = 40,   // 新規入手演出
      QuestResult_GetCard_Wait    = 41,   // 新規入手演出待ち
      QuestResult_GetMedal        = 42,   // メダル演出
      QuestResult_GetMedal_Wait   = 43,   // メダル演出待ち
      QuestResult_ReqFriend       = 44,   // フレンド申請演出
      QuestResult_ReqFriend_Wait  = 45,   // フレンド申請演出待ち
      /// <summary>
      /// The friend request is sent only after its screen has finished.
      /// </summary>
      QuestResult_ReqFriend_Send  = 46,   // フレンド申請演出終了後フレンド申請送る
      QuestResult_CharacterOut    = 47,   // イベントキャラなど退場演出
      QuestResult_CharacterOut_Wait   = 48,   // イベントキャラなど退場演出待ち
      QuestResult_Out             = 49,   // 退場
      QuestResult_End             = 50,   // 最終終了

      QuestResult_TutorialSave    = 51,   // チュートリアルセーブ
	  /// <summary>
	  /// Tutorial saving is split into a start step and a wait step, like the result screens.
	  /// </summary>
	  QuestResult_TutorialSave_Wait = 52,   // チュートリアルセーブ待ち

	  // やり直し
	  Retry_Wait				  = 53,	  // 準備待ち
      Retry_Start                 = 54,   // スタート
      Retry_Dialog                = 55,   // ダイアログ待ち
      Retry_End                   = 56,   // 終了待ち

      // 周回
      Relay_Start                 = 57,   // 開始
      /// <summary>
      /// Relay runs repeat stages; the remaining count is checked before the player chooses between
      /// retry and the next stage.
      /// </summary>
      Relay_Check                 = 58,   // 残数チェック
      Relay_CheckSelect           = 59,   // やり直し残数チェック残数選択
      Relay_ActionSelect          = 60,   // やり直し・次のステージ選択
      Relay_NextStage             = 61,   // 次のステージ
      Relay_NextStageInit         = 62,   // 次のステージ初期化中
      Relay_NextStageMove         = 63,   // 次のステージ終了しカレントステージ移動
      Relay_Back                  = 64,   // やり直し・次のステージの前に戻る
      Relay_Error                 = 65,   // エラー判定待ち
      Relay_Wait                  = 66,   // 周回待ち
  }
  /// <summary>
  /// Handler for the current phase, with no arguments and no return value.
  /// </summary>
  protected delegate void ProcUpdate();
  
  /// <summary>バトルの結果の種類</summary>
  public enum Result
  {
    None = 0,   // 無効
    Giveup,     // 逃げる
    Lose,       // 敗北
    Win,        // 勝利
    Timeup,     // 終了
    /// <summary>
    /// A win granted because of a disconnection, kept apart from an ordinary Win.
    /// </summary>
    ForceWin,   // 切断による勝利
    Error,      // エラー
  }
  
  /// <summary>
  /// How a stage ends: go on to the next stage, retry, count as a loss, or give up.
  /// </summary>
  public enum TermStageType
  {
	NextStage = 0,	// 次のステージ
	Retry,			// やり直し
	Lose,			// 負け判定
	Giveup,			// にげる
  }
}
