using UnityEngine;

/// <summary>
/// Every member does nothing. The query and start/stop calls always return false, so callers must
/// treat false as unavailable.
/// </summary>
public class ReplayVideo : MonoBehaviour
{
	/// 初期化.
	public static void Init() 
	{
	}
	/// リプレイ機能が利用可能か.
	public static bool IsSupported() 			{ return false; }
	/// リプレイ機能を利用するか.
	public static void SetEnable(bool flg) 		{}
	/// リプレイ機能が利用するか.
	public static bool IsEnabled() 				{ return false; }
	/// リプレイ記録を開始.
	public static bool StartRecording()			{ return false; }
	/// リプレイ記録を終了.
	public static bool StopRecording()			{ return false; }
	/// リプレイ記録を一時停止.
	public static void Pause()					{}
	/// リプレイ記録を再開.
	public static void Resume()					{}
	/// リプレイ記録を保存する際のファイルタイトルの設定.
	public static void SetTitle(string str)		{}
	/// リプレイ記録を保存する際のエリア名とスコアのメタデータ設定.
	public static void SetLevelAndScore(string level, int score)	{}
	/// リプレイ表示.
	public static void ShowReplayAndSharingView()	{}
	/// リプレイ記録中か.
	public static bool IsRecording()			{ return false; }
	/// リプレイ記録が一時停止中か.
	public static bool IsPaused() 				{ return false; }
	
	/// リプレイ記録時の文字列属性を保存される動画ファイルにメタデータとして残す.
	public static void SetMetadata(string key, string val)	{}
	/// リプレイ記録時の文字列属性を保存される動画ファイルにメタデータとして残す.
	public static void SetMetadata(string key, string val, double num)	{}
	
	void OnDestroy()	{}
	void Awake()	{}
	// Use this for initialization
	void Start () {}
	// Update is called once per frame
	void Update () {}
}
