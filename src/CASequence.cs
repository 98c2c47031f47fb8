/*
 * Plays a frame-based cutscene. Awake hides the object and hands it to CASeqMan, which calls
 * ManualStart once to place it at the owner object, save the character's animator controllers and
 * run the commands due at start. Each Update turns elapsed time into a 30-per-second frame count,
 * and ExecTimeLine runs due timeline commands in frame order. Those commands call back into the
 * Cmd methods, which switch cameras, culling, telops, effects and frame jumps. Ending goes through
 * SetDest (handled on the next Update) or Cancel (immediate); both restore the character, free the
 * owner's layer bit and put the owner hierarchy back on layer 8.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



//
// カットシーンのメインクラス
//
[System.Serializable]
public class CASequence : MonoBehaviour
{
	public CastCtrl atChr;					// キャラクターオブジェクト
	public Camera seqCam;					// カートシーンのカメラ
	public Camera[] cams;					// キャラクターオブジェクトが利用するカメラ
	public List<CastCtrl> dfChrs = new List<CastCtrl>();
	public List<CASTimeLine> tls;			// タイムライン
	public int duration = 60;				// タイムラインの継続するフレーム数
	public bool syncAnimeDuration = true;	// タイムラインの継続するフレーム数をアニメーションの長さから算出するか否か
	public Vector2 trimmingOfs = Vector2.zero;// 画面をトリミングする座標オフセット
	/// <summary>
	/// Set to time*30+1 at the start of each scan in ExecTimeLine, then lowered to the frame of the
	/// command chosen; CmdJumpFrame also overwrites it.
	/// </summary>
	public int fc;							// 現在のタイムラインのフレーム数
	public float timeSc = 80f;				// 時間スケール(delta-timeに対する倍率)
	public Cmds[] dfCmds;					// コマンド機能を呼びだすための、プリセット関数
	[HideInInspector]
	public bool current = false;			// 現在実行中であるか否か
	public GameObject owner_go;				// カットシーンの"権利"を持つゲームオブジェクト

	/// <summary>
	/// Seconds since startTime; Update recomputes it from Time.time, so the frame count follows
	/// real time, not the number of Updates.
	/// </summary>
	protected float time;					// 経過時間
	protected float prevTime;				// 前のフレームの経過時間
	/// <summary>
	/// CmdJumpFrame moves this so that Time.time minus startTime continues from the jumped-to time.
	/// </summary>
	protected float startTime;				// 開始時間
	/// <summary>
	/// Never moved by jumps, so IsExec always measures from the real start.
	/// </summary>
	protected float orgTime;				// IsExec() で利用する開始時間
	/// <summary>
	/// CmdJumpFrame clears this from inside a command so ExecTimeLine rescans with the new time.
	/// </summary>
	private bool isExecTimeLine = true;		// タイムラインを実行してる間は true
	
	public spFieldID spfid;					// スペシャルフィールドType
	public Camera activeCam;				// 現在有効なカメラ
	public LinkedListNode<UIRoot> llnNGUI;	// NGUI UIRootのリンクリストノード
	public Camera nguiCam;					// NGUIカメラ
	public UIAnchor nguiAnchor;				// 画面全体を覆うNGUI Administratorのアンカー
	public bool isCamUse;					// カートシーンのカメラを利用する場合
	public bool isNGUIUse;					// NGUIのANchorを利用する場合

	[HideInInspector]
	public bool resetCADSet;				// 終了後にリセットする CharAddSet のリストを返すフラグ
	[HideInInspector]
	public bool resetAC = false;			// テクスチャキャッシュで使用

	[HideInInspector]
	public int setFrame;					// カットシーンセットした開始フレーム
	
	//
	// 初期化時にRuntimeAnimatorControllerをクリアするために利用
	//
	RuntimeAnimatorController animctrl_back;
	RuntimeAnimatorController animctrl_face_back;
	
	[HideInInspector]
	public bool destfl = false;				// カットシーンが終了の場所をフレーム調整するためのフラグ
	
	public enum spFieldID {					// スペシャルフィールド用Type
		normal = 0,							// キャラも背景も見える
		nobody = 1,							// キャラが見えない
		black = 2,							// 黒い背景に透けて見える
	}
	
	/// <summary>
	/// Filled by PlayPRIDELOR; Cancel stops each entry.
	/// </summary>
	public List<string> sidLst = new List<string>();	// PRIDELOR、SE で再生しているSEの sidのリスト
	
	
	
	//===============================================================
	// カットシーン専用の EEF格納しているGameObjectとバンク名(MultiBank)
	public GameObject[] bishamons;			// シーケンスのプロパティから設定されるEEFを格納するGameObjectの配列
	public string[] bishamonNames;			// シーケンスのプロパティから設定されるEEFの名前
	public TextAsset[] akbs;				// シーケンスのプロパティから設定されるSE、ボイスで利用するAKB、ACBを参照するTextAssetの配列
	public string[] akbids;					// シーケンスのプロパティから設定されるSE、ボイスで利用するAKB、ACBの名前
	//===============================================================
	
	
	public int mode;						// 簡易時間線再生用(進化デモ、カードガシャ)
	
	
	
	//
	// 破棄
	//
	public virtual void OnDestroy()
	{
		// Expects dfChrs, tls and dfCmds to be non-null here; the command list of each dfCmds
		// entry is cleared before the array reference is dropped.
		atChr = null;
		dfChrs.Clear (); dfChrs = null;
		seqCam = null;
		cams = null;
		tls.Clear(); tls = null;
		for(int i =0;i<dfCmds.Length;i++) {
			dfCmds[i].cmds.Clear ();
			dfCmds[i].cmds = null;
		}
		dfCmds = null;
		owner_go = null;
		activeCam = null;
		llnNGUI = null;
		
		if(nguiCam != null) {
			CamFlip cf = nguiCam.gameObject.GetComponent<CamFlip>();
			if(cf != null) {
				Destroy(cf);
			}
			nguiCam = null;
		}
		nguiAnchor = null;
		animctrl_back = null;
		animctrl_face_back = null;
		bishamons = null;
		bishamonNames = null;
		akbs = null;
		akbids = null;
		sidLst = null;
	}
	
	//
	// Unity std
	//
	public virtual void Awake()
	{
		// Removes any CASCam from the sequence camera and makes sure it carries an Aspect16_9.
		current = false;
		activeCam = null;
		spfid = spFieldID.normal;
		setFrame = Time.frameCount;
		if(seqCam != null) {
			CASCam cas = seqCam.gameObject.GetComponent<CASCam>();
			if(cas != null) {
				Destroy(cas);
			}
			Aspect16_9 asp169 = seqCam.gameObject.GetComponent<Aspect16_9>();
			if(asp169 == null) {
				seqCam.gameObject.AddComponent<Aspect16_9>();
			}
		}
		// The object stays inactive until ManualStart reactivates it.
		gameObject.SetActive(false);
		CASeqMan.Entry(this);
	}

	//
	// CASeqMan から最初だけ呼ばれる
	//
	public bool ManualStart()
	{
		// Returns false with no side effects when called in the Awake frame, so playback starts at
		// least one frame later.
		if(setFrame == Time.frameCount) {
			return false;			// そのフレームで開始したら終了
		}
		gameObject.SetActive(true);					// Hierarchyに表示
		// Every child takes the owner's layer, which SetCullingMask later ORs into the mask for
		// the nobody and black fields.
		Transform[] objs = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform tr in objs) {
			tr.gameObject.layer = owner_go.layer;
		}
		transform.position = owner_go.transform.position;		// 権利オブジェクトに位置を合わせる
		transform.rotation = owner_go.transform.rotation;
		
		atChr.transform.position = owner_go.transform.position;
		atChr.transform.rotation = owner_go.transform.rotation;
		
		atChr.SetParams(owner_go);
		
		if(atChr.cadset != null) {
			atChr.cadset.Reset();
		}
		
		// Dest puts these controllers back when the cutscene ends.
		animctrl_back = atChr.anim.runtimeAnimatorController;
		if(atChr.facial != null && atChr.facial.meca != null) {
			animctrl_face_back = atChr.facial.meca.runtimeAnimatorController;
		}
		atChr.anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		current = true;
		time = 0;		// プレイ時間 = 0
		// Both start equal; only startTime is shifted by later jumps.
		startTime = orgTime = Time.time;
		// With time 0 the frame count is 1, so commands at frame 0 run now. The block below reads
		// activeCam, so if seqCam is enabled a camera must already be set, for example by such a
		// command.
		ExecTimeLine();
		
		if(seqCam != null) {
			seqCam.depth = 57;
		}
		
		if(seqCam != null && seqCam.enabled) {
			seqCam.transform.position = activeCam.transform.position;
			seqCam.transform.rotation = activeCam.transform.rotation;
			// Only here is the field of view scaled by the viewport height: a source of 60 with a
			// rect height of 0.75 gives 45. Update and CmdSetCam copy it unscaled.
			seqCam.fieldOfView = activeCam.fieldOfView * seqCam.rect.height;
			seqCam.nearClipPlane = activeCam.nearClipPlane;
			seqCam.farClipPlane = activeCam.farClipPlane;
		}
		SetCullingMask();
		if(seqCam != null) {
			CASCam cc = seqCam.gameObject.GetComponent<CASCam>();
			if(cc != null) {
				cc.offset = trimmingOfs;
			}
		}
		if(nguiCam != null) {
			CASCam cc = nguiCam.gameObject.GetComponent<CASCam>();
			if(cc != null) {
				cc.offset = trimmingOfs;
			}
		}
		return true;
	}

	
	//
	// コマンドが タイムライン上に設定されているなら実行する
	//
	public void ExecTimeLine()
	{
		// Each scan takes the next command of every timeline and keeps the one with the smallest
		// frame below fc. Because the comparison is strict, a tie goes to the earlier timeline in
		// tls. Example: at time 0.1 s, fc is 4; pending frames 3 and 2 run in the order 2 then 3,
		// with a fresh scan after each. The method returns once no command is due. If a command
		// clears isExecTimeLine, the inner loop ends and the outer loop starts a new scan using
		// the jumped time.
		while(true) {
			isExecTimeLine = true;
			while(isExecTimeLine) {
				fc = (int)(time * 30f) + 1;					// カットシーンの実時間からタイムラインのフレーム数を算出
				CASTimeLine tlist = null;
				//---
				foreach(CASTimeLine tl in tls) {
					CASCmd cmd = tl.Get ();
					if(cmd == null) {
						continue;							// 終端に達していたら次のへ…
					}
					if(cmd.frame < fc) {
						tlist = tl;
						fc = cmd.frame;
					}
				}
				if(tlist == null) {
					return;									// 全てのタイムラインの終端に達した
				}
				//---
				// コマンドを実行してコールバック
				tlist.ExecCmd();
			}
			if(isExecTimeLine) return;
		}
	}

	public virtual void Update()
	{
		// destfl is set by SetDest, so teardown happens on the Update after that call. A non-8
		// owner layer L clears bit L-10 in CASeqMan.usedlayer; for example, layer 12 clears bit 2.
		if(destfl) {
			CASeqMan.ReleaseNGUI(llnNGUI);
			Dest();
			if(owner_go.gameObject.layer != 8) {
				int lbit = owner_go.layer - 10;
				CASeqMan.usedlayer &= ~(1 << (lbit) );
			}
			Transform[] objs = owner_go.GetComponentsInChildren<Transform>();
			foreach(Transform tr in objs) {
				tr.gameObject.layer = 8;
			}
			return;
		}
		
		// Once the frame count passes duration, time and commands stop advancing, but the object
		// is not destroyed; SetDest or Cancel is still needed. With duration 60, this happens from
		// about 2.03 s.
		if(duration < (int)(time * 30)) {
			return;									// 規定フレームを過ぎたらカートシーンすとぷ
		}
		
		prevTime = time;
		time = Time.time - startTime;
		
		ExecTimeLine();								// コマンドの実行
		
		// seqCam follows activeCam every frame while it is enabled, so activeCam must be non-null
		// during that time.
		if(seqCam != null && seqCam.enabled) {
			seqCam.transform.position = activeCam.transform.position;
			seqCam.transform.rotation = activeCam.transform.rotation;
			seqCam.fieldOfView = activeCam.fieldOfView;
			seqCam.nearClipPlane = activeCam.nearClipPlane;
			seqCam.farClipPlane = activeCam.farClipPlane;
		}
	}
	
	//
	// 実行中なら true、 終了してたら false
	//
	public bool IsExec()
	{
		// Measured from orgTime, so jumps do not change it; with duration 60 it returns true for
		// the first 2 seconds.
		return (duration > (int)((Time.time - orgTime) * 30)) ? true : false;
	}
	
	public virtual void LateUpdate()
	{
	}
	
	//==[コマンド呼び出し]=========================================

	//
	// カートシーン中にキャンセルした場合
	//
	public void Cancel()
	{
		// Stops every recorded sound, empties tls so no command can run, and pushes time past
		// duration. It then does the same teardown as the destfl branch of Update, but at once.
		foreach(string sid in sidLst) {
			SEADMan.Stop(sid, 250);
		}

		tls.Clear();
		time = duration+1;

		CASeqMan.ReleaseNGUI(llnNGUI);
		Dest();

		if(owner_go.gameObject.layer != 8) {
			int lbit = owner_go.layer - 10;
			CASeqMan.usedlayer &= ~(1 << (lbit) );
		}
		Transform[] objs = owner_go.GetComponentsInChildren<Transform>();
		foreach(Transform tr in objs) {
			tr.gameObject.layer = 8;
		}
	}

	//
	// 終了させたいなら、これを使う - 終了したい場合は、この関数を利用してください
	//
	public void SetDest()
	{
		// Teardown is deferred to the next Update through destfl.
		if(seqCam != null) {
			seqCam.enabled = false;
		}
		destfl = true;
	}

	//
	// 終了時にカートシーンを破棄
	//
	void Dest()
	{
		// Restores the controllers saved in ManualStart and switches the culling mode back from
		// AlwaysAnimate. Destroy then removes this object.
		if(atChr.anim != null) {
			atChr.anim.runtimeAnimatorController = animctrl_back;
			if(atChr.facial != null && atChr.facial.meca != null) {
				atChr.facial.meca.runtimeAnimatorController = animctrl_face_back;
			}
			atChr.anim.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
		}
		if(atChr.cadset != null) {
			atChr.cadset.Reset();
		}
		
		activeCam = null;
		Destroy(gameObject);
	}

	//
	// CharMecanimCtrl_c を利用するモデルの場合、瞬きをしなくなるので、もしもの場合利用
	//
	public void ResetEye()
	{
		if(atChr.anim != null) {
			CharMecanimCtrl_c mfc = atChr.go.GetComponent<CharMecanimCtrl_c>();
			if(mfc == null) {
				return;
			}
			mfc.SetPose(9999);
		}
	}

	//=============================================================
	// スペシャルフィールド
	//
	public static void SetCamParams(Camera cam)
	{
	}
	
	//
	// スペシャルフィールドへ移行
	//
	public void CmdGoToSPField(spFieldID id)
	{
		// Setting the field already in use does nothing.
		if(spfid == id) {
			return;
		}
		
		spfid = id;
		
		SetCullingMask();
	}
	
	//
	// スペシャルフィールドに合わせてカリングマスクを設定
	//
	public void SetCullingMask()
	{
		// Nothing is applied while activeCam is null. CmdSetCam does not call this method, so a
		// field chosen before a camera is set only takes effect on a later call.
		if(activeCam == null) {
			return;
		}
		
		switch(spfid) {
		case spFieldID.normal:
			seqCam.cullingMask = 81153;
			break;
		case spFieldID.nobody:
			seqCam.cullingMask = 65537;
			// Masking the layer with 31 keeps the shift inside the 32-bit mask.
			seqCam.cullingMask |= 1 << (gameObject.layer & 31);
			break;
		case spFieldID.black:
			seqCam.cullingMask = 131073;
			seqCam.cullingMask |= 1 << (gameObject.layer & 31);
			break;
		}
	}
	
	//
	// CasSpecialFrm(e)
	//
	public void CmdBackToSPField()
	{
		CmdGoToSPField(spFieldID.normal);		// 通常モードへ
	}
	
	//
	// CasTimeStop(type,cast,others)
	//
	public void CmdTimeStop(bool cast, bool others)
	{
	}
	
	//
	// CasDispTelop(NGUIのPREFAB)
	//
	public void CmdDispTelop(GameObject telop)
	{
		// Ignored until ManualStart sets current, and whenever no anchor is present.
		if(current == false) {
			return;
		}
		
		if(nguiAnchor == null) {
			return;
		}
		
		GameObject tlp = (GameObject)GameObject.Instantiate(telop);
		// The prefab's local transform is saved before reparenting and reapplied afterwards, so
		// its offsets end up relative to the anchor rather than preserved in world space.
		Vector3 lpos = tlp.transform.localPosition;
		Quaternion lrot = tlp.transform.localRotation;
		Vector3 lscl = tlp.transform.localScale;
		tlp.transform.parent = nguiAnchor.transform;
		tlp.transform.localPosition = lpos;
		tlp.transform.localRotation = lrot;
		tlp.transform.localScale = lscl;
		
	}
	
	//
	// カットシーン中にNGUIを表示するかどうか
	//	但し、NGUIの項目に設定が無くてはこの機能は利用できません。
	//
	public void CmdDispGUI(bool on)
	{
	}
	
	//
	// 複数のカットシーンを時間軸をずらしながら連続的に開始する場合に
	// 次のカートシーンをロードして終わる
	public void CmdNextSeq(CASequence newseq)
	{
	}
	
	
	
	//
	// CasCam(2)
	//
	public void CmdSetCam(Camera cam)
	{
		// Passing null disables seqCam, which also stops Update from copying camera values.
		activeCam = cam;
		
		if(cam != null) {
			seqCam.enabled = true;
			seqCam.transform.position = activeCam.transform.position;
			seqCam.transform.rotation = activeCam.transform.rotation;
			seqCam.fieldOfView = activeCam.fieldOfView;
			seqCam.nearClipPlane = activeCam.nearClipPlane;
			seqCam.farClipPlane = activeCam.farClipPlane;
		}
		else {
			seqCam.enabled = false;
		}
	}
	
	//
	// CasSkip(指定フレーム数,CASEQのフレーム数)
	//
	public void CmdJumpFrame(int jfc, int cfc)
	{
		// otime is how far time has run past the frame of the jump command. Example: time 1.1 with
		// cfc 30 gives otime 0.1; a jump to jfc 90 sets time to 3.0 and startTime to now minus
		// 3.0, then time becomes 3.1. Each timeline is moved to jfc, and clearing the flag makes
		// ExecTimeLine rescan.
		float otime = time - cfc/30f;
		time = jfc/30f;
		fc = jfc;
		startTime = Time.time-time;
		foreach(CASTimeLine tl in tls) {
			tl.JumpFrame(jfc);
		}
		time += otime;
		isExecTimeLine = false;
	}
	
	//
	// CasFX(FX用のエフェクト,Linkerとなるゲームオブジェクト,偏移しない場合 true)
	//
	public void EffectOn(GameObject ef, GameObject linker, bool nolink)
	{
		// With nolink, the effect takes the linker's world pose and local scale but is not
		// attached. Otherwise it is parented with an identity local transform, so it follows the
		// linker.
		GameObject go = GameObject.Instantiate(ef, linker.transform.position, linker.transform.rotation) as GameObject;
		
		if(nolink) {
			go.transform.localScale = linker.transform.localScale;
		}
		else {
			go.transform.parent = linker.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Registers each effect object with BishamonMan; when fl is true, the object is then destroyed
	/// immediately, and destroying assets is allowed.
	/// </summary>
	public static void EntryEffect(CASequence seq, bool fl) {
		if(seq.bishamons == null) {
			return;
		}
		
		foreach(GameObject go in seq.bishamons) {
			BishamonMan.Entry(go);
			if(fl) {
				DestroyImmediate(go,true);
			}
		}
	}
	
	/// <summary>
	/// Removes each effect by its GameObject name.
	/// </summary>
	public static void RemoveEffect(CASequence seq) {
		foreach(GameObject go in seq.bishamons) {
			BishamonMan.Remove(go.name);
		}
	}
	
	/// <summary>
	/// The bank type depends on isSequencePlaySE for the asset name: true gives SE, otherwise
	/// VOICE. When fl is true, the asset is destroyed after registration.
	/// </summary>
	public static void RegisterPRIDELOR(CASequence seq, bool fl) {
		if(seq.akbs == null) {
			return;
		}
		
		foreach(TextAsset ta in seq.akbs) {
			if(SEADMan.s_inst.isSequencePlaySE(ta.name) == true) {
				SEADMan.RegisterBank(ta, SEADMan.soundType.SE);
			}
			else {
				SEADMan.RegisterBank(ta, SEADMan.soundType.VOICE);
			}
			if(fl) {
				DestroyImmediate(ta,true);
			}
		}
	}
	/// <summary>
	/// The returned sid is kept so Cancel can stop the sound.
	/// </summary>
	public void PlayPRIDELOR(string akbid) {
		string sid = SEADMan.Play(akbid,  0, SEADMan.soundType.ETC);
		
		sidLst.Add(sid);
	}
	
	
	/// <summary>
	/// Unregisters by the names in akbids, not by the akbs assets.
	/// </summary>
	public static void UnregisterPRIDELOR(CASequence seq) {
		foreach(string akbid in seq.akbids) {
			SEADMan.UnregisterBank(akbid);
		}
	}
}
