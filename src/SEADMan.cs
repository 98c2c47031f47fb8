/*
 * Wraps a native sound library for Unity on Android. Sound banks are kept in a shared dictionary
 * with reference counts, and each play request becomes a PlayInfo record that waits in a request
 * queue until Update creates and starts a native sound for it. Streaming requests first pass
 * through a one-at-a-time download queue driven by UpdateDL and the execDL coroutine, which stores
 * the downloaded path on the PlayInfo. Update then moves started requests to the playing list and
 * releases the banks of sounds the native side no longer reports. It also spaces starts about 67
 * ms apart and expires requests that wait over two seconds. InitializePlugin sets the flag that
 * FinalizePlugin, UnregisterBank, UnregisterAllBanks and pause handling check, and the static API
 * reaches the component through the instance stored in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class SEADMan : MonoBehaviour
{
	/// <summary>
	/// Switch values range 0 to 100, but Play and PlayBGM only compare against soundSwitchOff, so
	/// any nonzero value leaves a type enabled.
	/// </summary>
	public const int soundSwitchMin = 0;
	public const int soundSwitchMax = 100;
	public const int soundSwitchOff = 0;
	public const int soundSwitchOn = 100;
	/// <summary>
	/// An ID of 0 means none: UnregisterBank skips native removal for a bank ID of 0, and Update
	/// treats a created sound ID of 0 as a failed start.
	/// </summary>
	public const int INVALID_BANK_ID = 0;
	public const int INVALID_SOUND_ID = 0;

	/// <summary>
	/// Category checked by Play against the matching switch. ALWAYS is never muted, and ETC is
	/// muted only on streaming requests, where it falls under the voice switch.
	/// </summary>
	public enum soundType
	{
		ETC,
		BGM,
		SE,
		VOICE,
		ALWAYS
	}

	/// <summary>
	/// Members are turned into PlayerPrefs keys with ToString in Start, so renaming one changes the
	/// stored key.
	/// </summary>
	public enum soundTypePrefsName
	{
		SOUNDBGM,
		SOUNDSE,
		SOUNDVOICE
	}

	/// <summary>
	/// Bit flags combined into Play's opt argument; e.g. a streaming PlayBGM passes
	/// Streaming|PlaySingle|Top = 0x0007. PlaySingle refuses a resource with any live record,
	/// WaitSingle refuses one that is already playing, and Top queues the request at the front.
	/// </summary>
	public class PlayOpt
	{
		public static int None = 0x0000;
		public static int Streaming	= 0x0001;
		public static int PlaySingle = 0x0002;
		public static int Top = 0x0004;
		public static int WaitSingle = 0x0008;
	}

	/// <summary>
	/// One registered bank with its reference count. refC starts at 1 for the registering caller
	/// and gains 1 for each sound started from the bank; UnregisterBank frees the native bank and
	/// any unmanaged copy once it reaches 0.
	/// </summary>
	public class EntryData
	{
		public IntPtr m_scdBin	= IntPtr.Zero;	// スサイクロン化データへのポインタ
		public bool m_isLoop;				// ループフラグ
		public int m_bankID;				// SDレイクのバンクID
		public int refC;
		public soundType m_Type;

		public EntryData(IntPtr p, int id, soundType type = soundType.ETC)
		{
			m_scdBin = p;
			m_bankID = id;
			// The loop flag is read once, from the bank's sound index 0, and Update copies it to
			// each PlayInfo it starts.
			m_isLoop = (SdSoundSystem_BankCtrl_IsLoop(id, 0) == 0)? false : true;
			refC = 1;
			m_Type = type;
		}

		/// <summary>
		/// m_isLoop and m_Type are left as they are; UnregisterBank releases the native bank and
		/// memory before calling this.
		/// </summary>
		public void Clear()
		{
			m_scdBin = IntPtr.Zero;
			m_bankID = INVALID_BANK_ID;
			refC = 0;
		}
	}

	// Call DLLs
	[DllImport("sdlib_android")] 
	public static extern int SdSoundSystem_Create(string config);
	// 破棄
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_Release")]
	private static extern void SdSoundSystem_Release();
	// アプリ切り替え時
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_Suspend")]
	private static extern int SdSoundSystem_Suspend();
	// アプリ復帰切り替え時
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_Resume")]
	private static extern int SdSoundSystem_Resume();
	// タイマー開始
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_StartTimerMSEC")]
	private static extern void SdSoundSystem_StartTimerMSEC(int intervalTimeMSec, int priority);
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_StartTimerVSYNC")]
	private static extern void SdSoundSystem_StartTimerVSYNC(int intervalTimeMSec, int priority);
	// scd登録
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_AddData")]
	private static extern int SdSoundSystem_AddData(IntPtr pridelorFilePath);
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_AddStreamDataFromPath")]
	private static extern int SdSoundSystem_AddStreamDataFromPath(string scdpath);
	// scd削除
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_RemoveData")]
	private static extern int SdSoundSystem_RemoveData(int bankID);
	// 演奏を作成
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_CreateSound")]
	private static extern int SdSoundSystem_CreateSound(int bankID, int soundIndex);
	// 演奏を開始
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_SoundCtrl_Start")]
	private static extern int SdSoundSystem_SoundCtrl_Start(int soundID, int transTimeMSec);
	// 演奏を停止
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_SoundCtrl_Stop")]
	private static extern void SdSoundSystem_SoundCtrl_Stop(int soundID, int transTimeMSec);
	// 演奏が存在するか
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_SoundCtrl_IsExist")]
	private static extern int SdSoundSystem_SoundCtrl_IsExist(int soundID);
	// ポーズ切り替え
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_SoundCtrl_SetPause")]
	private static extern void SdSoundSystem_SoundCtrl_SetPause(int soundID, int pauseOn, int transTimeMSec);
	// ポーズ状態を取得
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_SoundCtrl_IsPaused")]
	private static extern int SdSoundSystem_SoundCtrl_IsPaused(int soundID);
	// 音量を設定
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_SoundCtrl_SetVolume")]
	private static extern void SdSoundSystem_SoundCtrl_SetVolume(int soundID, float volume, int transTimeMSec);
	// 音量を取得
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_SoundCtrl_GetVolume")]
	private static extern float SdSoundSystem_SoundCtrl_GetVolume(int soundID);
	// ピッチを設定
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_SoundCtrl_SetPitch")]
	private static extern void SdSoundSystem_SoundCtrl_SetPitch(int soundID, float pitch, int transTimeMSec);
	// パンを設定
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_SoundCtrl_SetPanning")]
	private static extern void SdSoundSystem_SoundCtrl_SetPanning(int soundID, float panning, int transTimeMSec);
	// 演奏中の再生を全停止
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_StopAllSounds")]
	private static extern int SdSoundSystem_StopAllSounds(int transTimeMSec);
	// バンクからのループ情報取得
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_BankCtrl_IsLoop")]
	private static extern int SdSoundSystem_BankCtrl_IsLoop(int id, int soundIndex);
	// Fileハンドルを設定
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_SetAssetManagerFromJava")]
	private static extern int SdSoundSystem_SetAssetManagerFromJava(IntPtr assetMgr);
	/// <summary>
	/// Used by RegisterStreamBank with the local path that a download produced.
	/// </summary>
	[DllImport("sdlib_android", EntryPoint="SdSoundSystem_AddStreamDataFromFile")]
	private static extern int SdSoundSystem_AddStreamDataFromFile(string scdpath);

	// Instance
	public static SEADMan s_inst				= null;
	/// <summary>
	/// Set only by InitializePlugin and cleared by FinalizePlugin.
	/// </summary>
	public static bool m_isInitialized			= false;
	/// <summary>
	/// Loaded from PlayerPrefs in Start; a value of 0 mutes the type in Play and PlayBGM.
	/// </summary>
	public static int bgmSwitch					= soundSwitchOn;
	public static int seSwitch					= soundSwitchOn;
	public static int voiceSwitch				= soundSwitchOn;

	/// <summary>
	/// When true, Play returns an empty string at once, so nothing is queued.
	/// </summary>
	public bool soundOff						= false;
	public bool isSysPRIDELORSetUp					= false;

	// 登録されているAKB情報
	public static Dictionary<string, EntryData> entries = new Dictionary<string, EntryData>();
	/// <summary>
	/// Substrings that mark a streamed resource as a jingle, which is checked against the SE switch
	/// instead of the voice switch; set on the component.
	/// </summary>
	public string[] SequencePlaySEIDstrings;

	/// <summary>
	/// Substring match: returns true if any entry occurs anywhere in ID, e.g. "jingle" matches
	/// "bgm/jingle_01". An empty entry matches every ID.
	/// </summary>
	public bool isSequencePlaySE(string ID)
	{
		bool ret = false;
		foreach (string str in SequencePlaySEIDstrings)
		{
			if (ID.IndexOf(str) != -1)
			{
				ret = true;
				break;
			}
		}


		return ret;

	}

	// tasks
	private static LinkedList<DLTag> lstDLTag = new LinkedList<DLTag>();
	/// <summary>
	/// Maps each queued or running download's PlayInfo to its tag, so EntryDL skips duplicates and
	/// Update can tell whether a download is still pending.
	/// </summary>
	private static Dictionary<PlayInfo, DLTag> dicDLTag	= new Dictionary<PlayInfo, DLTag>();
	/// <summary>
	/// True while execDL runs, which keeps UpdateDL to one download at a time.
	/// </summary>
	private static bool DLing							= false;
	/// <summary>
	/// Requests not yet started, in start order, with Top requests placed at the front.
	/// </summary>
	private static LinkedList<PlayInfo> lstReqPlayInfo	= new LinkedList<PlayInfo>();
	/// <summary>
	/// Requests whose native sound was created; Update scans them until the native side no longer
	/// reports the sound.
	/// </summary>
	private static LinkedList<PlayInfo> lstPlayInfo		= new LinkedList<PlayInfo>();
	/// <summary>
	/// Every live PlayInfo in either list, keyed by the id that Play returns.
	/// </summary>
	private static Dictionary<string, PlayInfo> dicPlayInfo= new Dictionary<string, PlayInfo>();
	/// <summary>
	/// id of the current BGM request; cleared when that sound ends or by StopBGM.
	/// </summary>
	public static string bgmID							= null;

	/// <summary>
	/// One pending download: lln is its node in lstDLTag, and pl is the request whose path gets
	/// filled in.
	/// </summary>
	public class DLTag
	{
		public string name;
		public int cnt;
		public LinkedListNode<DLTag> lln;
		public PlayInfo pl;
	}

	/// <summary>
	/// Holds the tag and completion action of the running download, because execDL is started by
	/// name and takes no arguments.
	/// </summary>
	public struct execDL_Args
	{
		public DLTag tag;
		public Action act;

		public execDL_Args(DLTag _tag, Action _act)
		{
			this.tag = _tag;
			this.act = _act;
		}
	}

	/// <summary>
	/// Queues a download for a streaming request unless it is already queued, and ignores a null
	/// rid. Top puts the download first, which PlayBGM uses so BGM is fetched ahead of other
	/// streams.
	/// </summary>
	private static void EntryDL(PlayInfo _pl, bool top = false)
	{
		if (_pl.rid == null) return;
		if (!dicDLTag.ContainsKey(_pl)) {
			DLTag tag =new DLTag();
			tag.pl = _pl;
			if (top) {
				tag.lln = lstDLTag.AddFirst(tag);
			} else {
				tag.lln = lstDLTag.AddLast(tag);
			}
			dicDLTag.Add(_pl, tag);
		}
	}

	/// <summary>
	/// Drops a waiting download. A tag that UpdateDL has already taken has no List, because
	/// RemoveFirst detached it, so a running download stays in dicDLTag and is left to finish.
	/// </summary>
	private static void RemoveDL(PlayInfo _pl)
	{
		if (_pl == null) return;
		DLTag tag;
		if (dicDLTag.TryGetValue(_pl, out tag)) {
			if (tag.lln.List != null) {
				tag.lln.List.Remove(tag.lln);
				tag.pl = null;
				tag.lln = null;
				dicDLTag.Remove(_pl);
			}
		}
	}

	/// <summary>
	/// Runs every frame: if no download is running, it pops the first tag and starts execDL for it.
	/// The completion action clears DLing, and execDL clears it again.
	/// </summary>
	private void UpdateDL()
	{
		// 待つ必要がある場合はここで){
		if (DLing) return;
		if (lstDLTag.Count == 0) return;
		DLing = true;
		var tag = lstDLTag.First;
		lstDLTag.RemoveFirst();
		dlargs = new execDL_Args(tag.Value, ()=>{ DLing = false; });
		StartCoroutine("execDL");
	}

	/// <summary>
	/// Stops the running download coroutine and drops its tag from dicDLTag; the request keeps dled
	/// false, so Update later drops it as having no download.
	/// </summary>
	private void CancelDL()
	{
		if (DLing == false) return;
		StopCoroutine("execDL");
		dicDLTag.Remove(dlargs.tag.pl);
		dlargs.tag.name = null;
		dlargs.tag.lln = null;
		dlargs.act = null;
		DLing = false;
	}

	private execDL_Args dlargs;

	/// <summary>
	/// Waits for DL, which stores the path and sets dled, then removes the tag from dicDLTag so
	/// Update treats the download as finished.
	/// </summary>
	private IEnumerator execDL()
	{
		yield return StartCoroutine(DL(dlargs.tag.pl.rid, (string path)=>{dlargs.tag.pl.path = path; dlargs.tag.pl.dled = true;}));
		if (dicDLTag.ContainsKey(dlargs.tag.pl)) {
			dicDLTag.Remove(dlargs.tag.pl);
		}
		dlargs.tag.pl = null;
		dlargs.tag.lln = null;
		// finish action
		dlargs.act();
		dlargs.act = null;
		DLing = false;
	}


	bool isPlayAnyOne = false;

	/// <summary>
	/// Before downloading, reuses the path of a playing request for the same resource. Otherwise it
	/// appends the file suffix, e.g. "voice/a01" becomes "voice/a01.pridelor.bytes", downloads
	/// through SceneLoader, and calls act with the path even when it is empty.
	/// </summary>
	public IEnumerator DL(string _fn, Action<string> act)
	{
		string fn = _fn + ".pridelor.bytes";
		LinkedListNode<PlayInfo> lln = lstPlayInfo.First;
		while (lln != null) {
			if (lln.Value.rid == _fn) {
				act(lln.Value.path);
				yield break;
			}
			lln = lln.Next;
		}
		// True unless the file name begins with "sounds/bgm/"; passed to DownloadFile as its third
		// argument.
		bool bgmFlag = fn.IndexOf("sounds/bgm/") != 0;
		var retpath = string.Empty;
		yield return StartCoroutine(SceneLoader.s_inst.DownloadFile(fn, (string str)=>{retpath = str;}, bgmFlag));
		if (string.IsNullOrEmpty(retpath)) {
			act(retpath);
			yield break;
		}
		act(retpath);
	}



	/// <summary>
	/// Set once LoadSysPRIDELOR finishes, so later calls return at once.
	/// </summary>
	bool isSysSEOK	= false;

	/// <summary>
	/// Cancels a request that never started: drops its waiting download, unlinks it, runs its end
	/// callback and clears it. No bank reference is released, because references are only taken
	/// when a sound starts.
	/// </summary>
	private static void lstReqPlayInfoRemove(LinkedListNode<PlayInfo> lln)
	{
		if (dicDLTag.ContainsKey(lln.Value)) {
			RemoveDL(lln.Value);
		}
		lstReqPlayInfo.Remove(lln);
		dicPlayInfo.Remove(lln.Value.id);
		if (lln.Value.act != null) {
			lln.Value.act();
		}
		lln.Value.Clear();
	}

	/// <summary>
	/// Seconds left before Update may start the next queued request.
	/// </summary>
	float playwait		= 0;

	/// <summary>
	/// Runs the setup coroutine of the SoundPRIDELORTypeSet on the object named "sysakb" and waits
	/// for it to finish.
	/// </summary>
	public IEnumerator LoadSysPRIDELOR()
	{
		if (isSysSEOK) yield break;
		var go = GameObject.Find("sysakb");
		SoundPRIDELORTypeSet ss = go.GetComponent<SoundPRIDELORTypeSet>();
		yield return StartCoroutine(ss.EntryCorSysPRIDELOR());
		isSysSEOK = true;
	}

	/// <summary>
	/// The first instance becomes s_inst; the static API does not reach any later instance.
	/// </summary>
	private void Awake()
	{	
		if (s_inst == null)
		{
			s_inst = this;
		}
	}
	/// <summary>
	/// Reads the three switches, defaulting to 100 (on). BGM is forced off when an external music
	/// title is reported, and that change is not written to PlayerPrefs.
	/// </summary>
	private void Start()
	{
		// 設定済みの前提、未設定時のデフォルト値は100
		bgmSwitch = PlayerPrefs.GetInt(soundTypePrefsName.SOUNDBGM.ToString(), soundSwitchOn);

		// 流している音楽がある場合、BGMをオフにする。
		if(MusicPlayerController.getPlayMusicTitle() != null)
		{
			bgmSwitch = 0;
		}

		seSwitch = PlayerPrefs.GetInt(soundTypePrefsName.SOUNDSE.ToString(), soundSwitchOn);
		voiceSwitch = PlayerPrefs.GetInt(soundTypePrefsName.SOUNDVOICE.ToString(), soundSwitchOn);
	}
	
	// 一秒後に、BGMをOffしている原因となっている外部アプリが動いているか調べる
	private IEnumerator getPlayMusicTitleAtResume()
	{
		yield return new WaitForSeconds(1.0f);
		if(MusicPlayerController.getPlayMusicTitle() != null)
		{
			// BGMを止める。
			SEADMan.StopBGM(0);
			// The switch stays 0, so PlayBGM returns empty until the value is changed elsewhere.
			bgmSwitch = 0;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// ファイルロードを慣らす
		UpdateDL();

		// 演奏が終了しているシーケンスを消去する
		var ln = lstPlayInfo.First;
		// First pass: for each playing sound the native side no longer reports, clear bgmID if it
		// was the BGM, release bank references, run the end callback and clear the record. lnNext
		// is read first because the node is removed inside the loop.
		LinkedListNode<PlayInfo> lnNext;
		while (ln != null) {
			lnNext = ln.Next;
			if (0 == SdSoundSystem_SoundCtrl_IsExist(ln.Value.sid)) {
				if (ln.Value.id == bgmID) {
					bgmID = null;
				}
				// A direct stream holds two references on the bank registered under its own id,
				// one from RegisterStreamBank and one added at start, so two releases take refC
				// from 2 to 0 and remove the bank. Other sounds release only their start reference
				// on the shared bank.
				if (ln.Value.direct) {
					UnregisterBank(ln.Value.id);
					UnregisterBank(ln.Value.id);
				} else {
					UnregisterBank(ln.Value.rid);
				}
				if (ln.Value.act != null) {
					ln.Value.act();
				}
				ln.List.Remove(ln);
				dicPlayInfo.Remove(ln.Value.id);
				ln.Value.Clear();
			}
			ln = lnNext;
		}

		// Second pass, run only when the spacing wait is over: scan the requests in order and try
		// to start the first whose bank is registered, then wait 0.06666 s before the next start.
		// Requests without a bank are skipped and stay queued.
		if (playwait > 0) {
			playwait -= Time.deltaTime;
		} else {
			ln = lstReqPlayInfo.First;
			while (ln != null) {
				var lnNext2 = ln.Next;
				// A direct stream needs a downloaded path and registers its bank under its own id.
				// If a playing sound uses the same file, RegisterStreamBank stops that sound and
				// registers nothing, so the request waits for a later frame.
				if (ln.Value.direct) {
					if (ln.Value.dled) {
						RegisterStreamBank(ln.Value.rid, ln.Value.id, ln.Value.path);
					} else {
						// Not downloaded and no tag left means no download is queued or running
						// (cancelled, or never queued because rid was null), so the request is
						// dropped and its callback runs; otherwise it keeps waiting.
						if (!dicDLTag.ContainsKey(ln.Value)) {
							if (ln.Value.act != null) {
								ln.Value.act();
							}
							ln.List.Remove(ln);
							dicPlayInfo.Remove(ln.Value.id);
							ln.Value.Clear();
						}
						// DLを待機するだけのシーケンス
						ln = lnNext2;
						continue;
					}
				}
				EntryData e;
				if ((ln.Value.direct ? entries.TryGetValue(ln.Value.id, out e) : entries.TryGetValue(ln.Value.rid, out e))) {
					ln.Value.isLoop = e.m_isLoop;
					// Sound index 0 of the bank is used. A sound ID of 0 means creation failed:
					// the request stays queued, but the spacing wait still applies.
					ln.Value.sid = SdSoundSystem_CreateSound(e.m_bankID, 0);
					if (ln.Value.sid != 0) {
						ln.List.Remove(ln);
						lstPlayInfo.AddLast(ln);
						// One reference per started sound, released by the first pass when the
						// sound ends.
						e.refC++;
						var ret = SdSoundSystem_SoundCtrl_Start(ln.Value.sid, 0);
						// Values above 1 are clamped. SetVolume on a queued request only stores
						// vol, so the volume takes effect here.
						float vol = ln.Value.vol > 1? 1 : ln.Value.vol;
						SdSoundSystem_SoundCtrl_SetVolume(ln.Value.sid, vol, 0);
						isPlayAnyOne = true;
					}
					// 連続再生禁止の待ち
					playwait = 0.06666f;	// 67ms
					break;
				}
				ln = lnNext2;
			}
		}

		// 再生されずに、一定時間経過しているリクエストを削除
		ln = lstReqPlayInfo.First;
		// Third pass: any request other than the current BGM that stays queued longer than 2
		// seconds is cancelled through Stop. waittime grows by frame time only while the request
		// is queued.
		while (ln != null) {
			lnNext = ln.Next;
			if (ln.Value.id != bgmID) {
				ln.Value.waittime += Time.deltaTime;
				if (ln.Value.waittime > 2.0f) {
					// タイムオーバー
					Stop(ln.Value.id);
				}
			}
			ln = lnNext;
		}
	}

	/// <summary>
	/// Suspends or resumes the native system only after initialization and after some sound has
	/// started; StopAllSound() resets that flag. On resume, a check one second later stops the BGM
	/// if external music is playing.
	/// </summary>
	public void OnApplicationPause(bool pause)
    {
		if (!m_isInitialized) return;
		// 再生している音がない場合はサスペンドしない
		if (!isPlayAnyOne) return;
		if (pause) {
			SdSoundSystem_Suspend();
		} else {
			SdSoundSystem_Resume();
			StartCoroutine(getPlayMusicTitleAtResume());
		}
    }

	/// <summary>
	/// Order matters: banks are released while the collections still exist, and FinalizePlugin runs
	/// afterwards while m_isInitialized is still true. Once dicPlayInfo is null, Stop returns
	/// early.
	/// </summary>
	public void OnApplicationQuit()
	{
		// 後始末
		UnregisterAllBanks();
		entries = null;
		lstDLTag = null;
		dicDLTag = null;
		lstReqPlayInfo = null;
		lstPlayInfo = null;
		dicPlayInfo = null;
		FinalizePlugin();
        if (s_inst == this)
        {
            s_inst = null;
        }
	}

	static Action axs;

	/// <summary>
	/// システムを初期化
	/// </summary>
	public static bool InitializePlugin()
	{
		// Calling it again after success does nothing. A negative result from native creation
		// leaves the flag false so a later call retries; on success the current activity's Android
		// AssetManager is handed to the native side.
		if (m_isInitialized) return true;
		int ret = SdSoundSystem_Create(string.Empty);
		if (ret < 0) {
			return false;
		}
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject assetMgr = activity.Call<AndroidJavaObject>("getAssets");
		SdSoundSystem_SetAssetManagerFromJava(assetMgr.GetRawObject());
		m_isInitialized = true;
		return true;
	}

	/// <summary>
	/// システムを終了
	/// </summary>
	public static void FinalizePlugin()
	{
		// Clears the flag so that InitializePlugin can create the system again.
		if (!m_isInitialized) return;
		SdSoundSystem_Release();
		m_isInitialized = false;
	}

	/// <summary>
	/// アセットバンドルのAKBからロードする
	/// </summary>
	public static string RegisterBank(TextAsset ta, soundType type = soundType.ETC)
	{
		// The bytes are copied to unmanaged memory, which stays allocated with the bank until its
		// refC reaches 0. A name that is already registered only gains a reference, and its stored
		// type is kept.
		if (null == ta) {
			return null;
		}
		string name;
		// The bank name is the asset name up to the first dot, e.g. "jump.pridelor" becomes "jump".
		int dot = ta.name.IndexOf('.');
		if (dot == -1) {
			name = ta.name;
		} else {
			name = ta.name.Substring(0, dot);
		}
		// 既に登録済み
		EntryData e;
		if (entries.TryGetValue(name, out e) == false) {
			byte[] bin = ta.bytes;
			IntPtr p = Marshal.AllocHGlobal(ta.bytes.Length);
			Marshal.Copy(bin, 0, p, ta.bytes.Length);
			int id = SdSoundSystem_AddData(p);
			entries.Add(name, new EntryData(p, id, type));
		} else {
			e.refC++;
		}

		return name;
	}

	/// <summary>
	/// Registers a streamed file bank under the request id rather than the file name, with no
	/// unmanaged copy. Returns the id if it already exists; returns null without registering when
	/// filename or id is missing, when filepath is empty, or when a sound of the same file is
	/// playing, which it stops.
	/// </summary>
	public static string RegisterStreamBank(string filename, string id, string filepath, soundType type = soundType.ETC)
	{
		if (string.IsNullOrEmpty(filename)) return null;
		if (id == null) return null; 
		// 既に登録済み
		if (entries.ContainsKey(id)) {
			return id;
		}
		foreach (var pi in lstPlayInfo) {
			if (pi.rid == filename) {
				SdSoundSystem_SoundCtrl_Stop(pi.sid, 0);
				return null;
			}
		}
		if (!string.IsNullOrEmpty(filepath)) {
			int bankId = SdSoundSystem_AddStreamDataFromFile(filepath);
			entries.Add(id, new EntryData(IntPtr.Zero, bankId, type));
			return id;
		}
		return null;
	}
	/// <summary>
	/// 全てのアセットバンドルを登録解除
	/// </summary>
	public static void UnregisterAllBanks()
	{
		// Stops playing sounds and cancels queued requests. Each bank's count is then forced to 0,
		// so one UnregisterBank call frees it whatever references are still outstanding.
		if (!m_isInitialized) return;
		var ln = lstPlayInfo.First;
		LinkedListNode<PlayInfo> lnNext;
		while (ln != null) {
			lnNext = ln.Next;
			// Unlinking first makes Stop take its native-stop branch, since the node no longer
			// belongs to lstReqPlayInfo.
			ln.List.Remove(ln);
			Stop(ln.Value.id);
			if (ln.Value.act != null) {
				ln.Value.act();
			}
			ln.Value.Clear();
			ln = lnNext;
		}
		lstPlayInfo.Clear();
		ln = lstReqPlayInfo.First;
		while (ln != null) {
			lnNext = ln.Next;
			lstReqPlayInfoRemove(ln);
			ln = lnNext;
		}
		lstReqPlayInfo.Clear();
		dicPlayInfo.Clear();

		foreach (var e in entries) {
			e.Value.refC = 0;
			UnregisterBank(e.Value);
		}

		entries.Clear();
	}

	/// <summary>
	/// Releases one reference. The dictionary entry is removed only when the count reaches 0, and
	/// after that Play of the name returns empty until it is registered again.
	/// </summary>
	public static void UnregisterBank(string id)
	{
		if (id == null) return;
		if (!m_isInitialized) {
			return;
		}
		EntryData data;
		// 登録確認
		if (entries.TryGetValue(id, out data)) {
			UnregisterBank(data);
			if (data.refC <= 0) {
				entries.Remove(id);
			}
		}
	}

	/// <summary>
	/// Decrements the count and frees at 0 or below: removes the native bank, frees the unmanaged
	/// copy, then clears the record. Unlike the string overload, it does not check m_isInitialized.
	/// </summary>
	public static void UnregisterBank(EntryData e)
	{
		--e.refC;
		if (e.refC > 0) {
			return;
		}

		if (e.m_bankID != INVALID_BANK_ID) {
			SdSoundSystem_RemoveData(e.m_bankID);
			e.m_bankID = INVALID_BANK_ID;
		}
		if (IntPtr.Zero != e.m_scdBin) {
			Marshal.FreeHGlobal(e.m_scdBin);
			e.m_scdBin = IntPtr.Zero;
		}
		e.Clear();
	}

	/// <summary>
	/// 演奏を開始
	/// </summary>
	public static string Play(string resourceID, int opt = 0, soundType type = soundType.ETC)
	{
		// Returns null when refused by the count limits, an empty string when muted or not
		// registered, and otherwise the new request id. cnt counts live records for the resource
		// and cntWait those already playing; e.g. with 5 live records of one resource, a sixth
		// call returns null even without flags.
		if(s_inst.soundOff){
			return string.Empty;
		}
		int cnt = 0;
		int cntWait = 0;
		foreach (var entry in dicPlayInfo) {
			if (entry.Value.rid == resourceID) {
				cnt++;
				if (entry.Value.lln.List == lstPlayInfo) {
					cntWait++;
				}
			}
		}
		if (((opt & PlayOpt.PlaySingle) != 0 && cnt > 0) || ((opt & PlayOpt.WaitSingle) != 0 && cntWait > 0) || cnt > 4) {
			return null;
		}

		// Non-streaming requests need a registered bank and follow the switch of the bank's stored
		// type; the type argument is not used on this path.
		if ((opt & PlayOpt.Streaming) == 0) {
			if (!entries.ContainsKey(resourceID)) {
				return string.Empty;
			}
			EntryData e;
			var ret = entries.TryGetValue(resourceID, out e);
			if (ret == false) {
				return string.Empty;
			}
			switch (e.m_Type)
			{
			case soundType.BGM:
				if (bgmSwitch == soundSwitchOff) {
					return string.Empty;
				}
				break;
			case soundType.SE:
				if (seSwitch == soundSwitchOff) {
					return string.Empty;
				}
				break;
			case soundType.VOICE:
				if (voiceSwitch == soundSwitchOff) {
					return string.Empty;
				}
				break;
			}
		} else {
			// ストリーミング
			if (type != soundType.ALWAYS){
				if(voiceSwitch == soundSwitchOff && type != soundType.BGM && !s_inst.isSequencePlaySE(resourceID)){	// ジングルはSE扱いにする
					return string.Empty;
				}
				if(seSwitch == soundSwitchOff && type != soundType.BGM && s_inst.isSequencePlaySE(resourceID)){	//ジングルをSE扱いにする
					return string.Empty;
				}
			}
		}
		// The PlayInfo constructor queues the request and indexes it. Update starts it later, so
		// the returned id may belong to a request that never starts.
		PlayInfo info = new PlayInfo(resourceID, ((opt & PlayOpt.Streaming) != 0), ((opt & PlayOpt.Top) != 0));
		if ((opt & PlayOpt.Streaming) != 0) {
			EntryDL(info, ((opt & PlayOpt.Top) != 0));
		}
		return info.id;
	}

	/// <summary>
	/// Looks up a sound-table entry, plays its resource (with PlaySingle when the entry is single),
	/// then applies its volume to the queued request. Returns empty when s_inst is null or the key
	/// is unknown.
	/// </summary>
	public static string PlayID(string sndid)
	{
		if (s_inst == null) return string.Empty;
		SoundInfo p;
		var ret = string.Empty;
		if (SoundListData.SoundDic.TryGetValue(sndid, out p)) {
			ret = Play(p.pridelor, p.single ? PlayOpt.PlaySingle : 0);
			if (!string.IsNullOrEmpty(ret)) {
				SetVolume(ret, p.volume);
			}
		}
		return ret;
	}

	/// <summary>
	/// 演奏を終了
	/// </summary>
	public static void Stop(string id)
	{
		Stop(id, 0);
	}

	/// <summary>
	/// 演奏を終了
	/// </summary>
	public static void Stop(string id, int fadeTime)
	{
		if (dicPlayInfo == null) return;
		if (id == null) return;
		PlayInfo info;
		if (!dicPlayInfo.TryGetValue(id, out info)) return;
		if (info.lln.List == lstReqPlayInfo) {
			lstReqPlayInfoRemove(info.lln);
		} else {
			SdSoundSystem_SoundCtrl_Stop(info.sid, fadeTime);
		}
	}

	/// <summary>
	/// 全ての演奏を終了
	/// </summary>
	public static void StopAllSound()
	{
		// Clearing isPlayAnyOne disables suspend and resume until another sound starts; the fade
		// is 250 ms.
		s_inst.isPlayAnyOne = false;
		StopAllSound(250);
	}

	/// <summary>
	/// 演奏を終了(フェード時間指定)
	/// </summary>
	public static void StopAllSound(int fadeTime)
	{
		var ln = lstReqPlayInfo.First;
		LinkedListNode<PlayInfo> lnNext;
		while (ln != null) {
			lnNext = ln.Next;
			lstReqPlayInfoRemove(ln);
			ln = lnNext;
		}
		SdSoundSystem_StopAllSounds(fadeTime);
	}


	/// <summary>
	/// 音量指定
	/// </summary>
	public static void SetVolume(string id, float volume)
	{
		if (id == null) return;
		PlayInfo info;
		if (!dicPlayInfo.TryGetValue(id, out info)) return;
		info.vol = (volume > 1.0)? 1.0f : volume;
		if (info.lln.List == lstPlayInfo) {
			SdSoundSystem_SoundCtrl_SetVolume(info.sid, info.vol, 0);
		}
	}

	/// <summary>
	/// 演奏終了時の呼び出し処理設定
	/// </summary>
	public static void SetCallBack(string id, Action _act)
	{
		if (id == null) return;
		PlayInfo info;
		if (dicPlayInfo.TryGetValue(id, out info)) {
			info.act = _act;
		} else {
			_act();
		}
	}

	/// <summary>
	/// Asking for the current BGM's resource returns the current id without restarting it.
	/// Otherwise the old BGM is cancelled if still queued or faded out over 1000 ms, and the new
	/// one is queued at the front with PlaySingle. bgmID takes Play's result, which may be null or
	/// empty.
	/// </summary>
	public static string PlayBGM(string fn, bool fl)
	{
		if (bgmSwitch == soundSwitchOff) {
			return string.Empty;
		}
		PlayInfo p;
		if (!string.IsNullOrEmpty(bgmID) && dicPlayInfo.TryGetValue(bgmID, out p)) {
			if (p.rid == fn) {
				// 二重再生ガード
				return bgmID;
			}
			if (p.lln.List == lstReqPlayInfo) {
				lstReqPlayInfoRemove(p.lln);
			} else {
				SdSoundSystem_SoundCtrl_Stop(p.sid, 1000);
			}
		}
		int _opt = fl? PlayOpt.Streaming : 0;
		_opt |= PlayOpt.PlaySingle;
		_opt |= PlayOpt.Top;
		bgmID = Play(fn, _opt, soundType.BGM);
		return bgmID;
	}
	public static string PlayBGM(string resourceID)
	{
		return PlayBGM(resourceID, false);
	}
	public static string PlayBGMDirect(string resourceID)
	{
		return PlayBGM(resourceID, true);
	}

	/// <summary>
	/// Streams the file under the given type, which Play uses for its switch checks.
	/// </summary>
	public static string PlayStreamDirect(string fn, soundType type = soundType.ETC)
	{
		return Play(fn, PlayOpt.Streaming, type);
	}

	/// <summary>
	/// bgmID is cleared at once, so IsCurBGM reports no BGM while the old one fades out.
	/// </summary>
	public static void StopBGM(int fadeTime)
	{
		if (bgmID != null) {
			Stop(bgmID, fadeTime);
			bgmID = null;
		}
	}
	public static void StopBGM()
	{
		StopBGM(250);
	}

	/// <summary>
	/// True while the id is queued or playing; Update removes it when the sound ends.
	/// </summary>
	public static bool IsExist(string id)
	{
		if (id == null) return false;
		return dicPlayInfo.ContainsKey(id);
	}

	public static PlayInfo GetPlayInfo(string id)
	{
		if (id == null) return null;
		PlayInfo info;
		if (dicPlayInfo.TryGetValue(id, out info)) {
			return info;
		}
		return null;
	}

	/// <summary>
	/// One play request, from queueing to its end. The constructor links it into lstReqPlayInfo and
	/// dicPlayInfo itself. Clear unlinks it and nulls id, so it must be removed from dicPlayInfo
	/// before Clear runs.
	/// </summary>
	public class PlayInfo
	{
		public static int cnt = 0;
		public string id;
		public string rid;
		public int bid;
		public int sid;
		public Action act;
		public LinkedListNode<PlayInfo> lln;
		public float vol;
		public bool direct;
		public bool isLoop;
		public float waittime;
		public string path;
		public bool dled;

		public PlayInfo(string _rid, bool fl, bool top = false)
		{
			// The counter keeps ids distinct within one tick; e.g. ticks 5000 and cnt 12 give
			// "5000-12".
			this.id = DateTime.Now.Ticks + "-" + cnt;
			++cnt;
			this.rid = _rid;
			this.vol = 1.0f;
			this.direct = fl;
			this.sid = 0;
			this.lln = new LinkedListNode<PlayInfo>(this);
			if (top) {
				lstReqPlayInfo.AddFirst(this.lln);
			} else {
				lstReqPlayInfo.AddLast(this.lln);
			}
			waittime = 0f;
			dled = false;
			dicPlayInfo.Add(this.id, this);
		}

		public void Clear()
		{
			id = null;
			rid = null;
			act = null;
			if (lln.List != null) {
				lln.List.Remove(lln);
			}
			sid = 0;
			lln = null;
		}
	}

	/// <summary>
	/// Returns the text after the last '/', e.g. "sounds/bgm/title" gives "title". A slash at index
	/// 0 is kept, so "/a" stays "/a".
	/// </summary>
	public static string GetIDStr(string str)
	{
		var spl = str.LastIndexOf('/');
		if (spl > 0) {
			return string.Copy(str.Substring(spl+1));
		}
		return string.Copy(str);
	}

	/// <summary>
	/// With no BGM, returns true only for a null or empty str. Otherwise it compares last path
	/// segments, so "x/title" matches a BGM played from "sounds/bgm/title".
	/// </summary>
	public static bool IsCurBGM(string str)
	{
		if (string.IsNullOrEmpty(bgmID)) {
			return string.IsNullOrEmpty(str);
		} 
		var spl = GetIDStr(str);
		PlayInfo info;
		if (dicPlayInfo.TryGetValue(bgmID, out info)) {
			if (spl == GetIDStr(info.rid)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stops all sound and cancels a running download whenever s_inst is set, which may be another
	/// instance than this one.
	/// </summary>
	private void OnDestroy()
	{
		if (s_inst != null) {
			StopAllSound();
			if (DLing) {
				CancelDL();
			}
		}
	}
}
