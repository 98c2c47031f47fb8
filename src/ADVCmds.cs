/*
 * Runs the JSON commands of a script-driven adventure scene. ExecCmd stores each command in the
 * static jsonCmd, looks up its "command" string in cmdDic, and calls a CmdFunc handler that reads
 * its arguments from that object. A handler returns true when it has finished at once. Otherwise
 * it installs ADVCore.waitFunc, a delegate that reports true while the command is still in
 * progress, and returns false. Failures are reported through ADVCore.ExecJSCallBackFalse and
 * results are written to ADVCore.writer2. Static tables hold the stage cameras and anchors, the
 * cast, loaded assets, pictures and labels, and OnDestroy clears them. A separate table, cmdDicIm,
 * drains queued immediate commands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable]
public partial class ADVCmds : MonoBehaviour
{
	#region MEMBERS
	/// <summary>
	/// Camera used for rendering and for selChara touch raycasts. The stage and camera commands
	/// change which stage camera it points to and toggle its enabled flag.
	/// </summary>
	public static Camera curCam;
	/// <summary>
	/// Renderer whose material's mainTexture shows the background. CmdFunc_BG does nothing when
	/// this is unassigned.
	/// </summary>
	public Renderer bgRenderer;
	public UILabel labelTextArea;
	public UILabel labelNameArea;
	/// <summary>
	/// Tween controller for the text window. CmdFunc_DispTextWin plays mode 1 and
	/// CmdFunc_UndispTextWin plays mode 2, and IsExec is polled while the tween runs.
	/// </summary>
	public TweenCtrl textWinTwCtrl;
	public UILabel guideLabel;
	public UISprite guideIcon;
	public Camera guideIconCam;
	public TweenCtrl guideWinTwCtrl;
	/// <summary>
	/// Advance button. ClickFunc arms it with CBClick, and CBClick turns it off before running the
	/// stored action.
	/// </summary>
	public ADVNextBtn nextBtn;
	public TweenCtrl fadeCtrl;
	public UISprite wipe;
	protected int cnt;
	protected float tc;
	protected int int0;
	/// <summary>
	/// Seconds remaining for the wait command. The delegate installed by CmdFunc_Wait counts it
	/// down.
	/// </summary>
	protected float waitTime;
	public ADVSelCtrl scrSelCtrl;
	public ADVSelCtrl scrSelCtrlA;
	/// <summary>
	/// Index last chosen through CBSelect. It is also written to writer2 under "select".
	/// </summary>
	protected int select;
	/// <summary>
	/// Character currently lip-syncing. The text, text2 and clearText commands send it
	/// FacialMouthStop before replacing or clearing it, so a new line does not overlap the previous
	/// mouth animation.
	/// </summary>
	protected GameObject talkGO;
	/// <summary>
	/// Model and controller settings that CmdFunc_Char resolves from ParamWatcher and then
	/// overrides with optional command fields. ch_modulateCol is read again later, inside the
	/// load's wait delegate.
	/// </summary>
	protected string ch_modelId;
	protected string ch_animatorCtrl;
	protected string ch_talkAnimatorCtrl;
	protected string ch_blendShape;
	protected string ch_modulateCol;
	/// <summary>
	/// Set while a background or stage download is in flight. The download callbacks clear it, and
	/// the wait delegates of CmdFunc_BG and CmdFunc_Stage return its value.
	/// </summary>
	protected bool waitFl;
	/// <summary>
	/// Completion flag shared by click-driven text, selections and fades. Each of those commands
	/// clears it before waiting, and a callback sets it: the click action, CBSelect, CBTweenFinish
	/// or CBFinish.
	/// </summary>
	protected bool finishFl;
	public ADVBtlExpResultMan expResultMan;
	public UIPanel panel;
	public UIPanel LdASPanel;
	public GameObject touchEF;
	[HideInInspector]
	public string bgName;
	public TweenColor twShadeScreen;
	public ADVCardV2 cardV2;
	/// <summary>
	/// Copy of cardV2 made in Awake. createCardVer2S instantiates new cards from this copy, while
	/// commands without a cid drive cardV2 itself.
	/// </summary>
	private GameObject cardV2Clone;
	[HideInInspector]
	public string name_str0 = string.Empty;
	/// <summary>
	/// Holds the text being shown. SetText loads the text, and each TextOut call fills lineLst with
	/// the next portion to display.
	/// </summary>
	public ADVTextFunc textFuncWin = new ADVTextFunc();
	public ADVTextWin textDispWin = new ADVTextWin();
	/// <summary>
	/// Receives each displayed lineLst from the text, sel, selA and selChara commands. text2 does
	/// not add to it.
	/// </summary>
	protected List<List<ADVTextFunc.LineData>> backLog = new List<List<ADVTextFunc.LineData>>();
	/// <summary>
	/// Seconds of mouth animation per displayed character. A line whose CountChar is 20 gets 20 *
	/// 0.3 = 6 seconds of FacialMouth.
	/// </summary>
	public float lipTimePC = 0.3f;
	/// <summary>
	/// Prefabs fetched by loadAsset, keyed by the requested name. dispAsset, dispPropAsset, selA
	/// and linkAsset read them, and unloadAsset destroys them.
	/// </summary>
	protected Dictionary<string, GameObject> dicLdAS = new Dictionary<string, GameObject>();
	/// <summary>
	/// Displayed asset instances. dispAsset keys them by name; dispPropAsset keys them by name plus
	/// "_" and mark. Update removes entries whose object has been destroyed.
	/// </summary>
	protected Dictionary<string, GameObject> dicDispLdAS = new Dictionary<string, GameObject>();
	/// <summary>
	/// Scratch list used by Update, so keys are removed only after the dictionary enumeration has
	/// finished.
	/// </summary>
	private List<string> lstDelDispLdAS = new List<string>();
	/// <summary>
	/// Result of a selChara touch: the touched cast name and, when a named body collider was hit,
	/// its part name. Both are written to writer2.
	/// </summary>
	protected string touch_cid = string.Empty;
	protected string touch_part = string.Empty;
	/// <summary>
	/// Extra card instances created by createCardVer2S, keyed by the command's cid.
	/// </summary>
	private Dictionary<string, ADVCardV2> dicCardV2s = new Dictionary<string, ADVCardV2>();
	#endregion

	#region DEFINES
	/// <summary>
	/// Handler signature. true means the command is finished. false means the handler has set
	/// ADVCore.waitFunc, or, in the immediate queue, that the command should stay queued and be
	/// retried.
	/// </summary>
	public delegate bool CmdFunc();
	/// <summary>
	/// Main command table, filled by SetDefaultCmdSet. Several names map to one handler, for
	/// example getPersona and getPersona2.
	/// </summary>
	public static System.Collections.Generic.Dictionary<string, CmdFunc> cmdDic =
		new System.Collections.Generic.Dictionary<string, CmdFunc>();
	/// <summary>
	/// Immediate-command table used by EntryCmdIM and ExecCmdIM. Its handlers read jsonCmdIm
	/// instead of jsonCmd.
	/// </summary>
	public static System.Collections.Generic.Dictionary<string, CmdFunc> cmdDicIm =
		new System.Collections.Generic.Dictionary<string, CmdFunc>();
	/// <summary>
	/// Command currently executing. Some wait delegates and download callbacks read it again after
	/// the handler has returned, such as those of dispCardVer2 and load2DP.
	/// </summary>
	public static JSONObject jsonCmd = null;
	public static JSONObject jsonCmdIm = null;
	/// <summary>
	/// File name of the loaded stage. CmdFunc_Stage compares it to decide whether the current stage
	/// can be reused.
	/// </summary>
	public static string stgName = null;
	/// <summary>
	/// Loaded stage. Its cams list seeds camDic and its ts list seeds posDic.
	/// </summary>
	public static ADVStage stg = null;
	/// <summary>
	/// Stage camera paired with the culling mask recorded when the stage was loaded, so OnDestroy
	/// can restore that mask.
	/// </summary>
	public class CameraEx
	{
		public Camera cam;
		public int def_cullingMask;
	}
	/// <summary>
	/// Stage cameras keyed by GameObject name. The camera and s_anime commands use it.
	/// </summary>
	public static System.Collections.Generic.Dictionary<string, CameraEx> camDic = 
		new System.Collections.Generic.Dictionary<string, CameraEx>();
	/// <summary>
	/// Named anchor transforms: the stage points from stg.ts plus nodes created by MakePos.
	/// Character and 2D-panel holders are parented under these anchors.
	/// </summary>
	public static System.Collections.Generic.Dictionary<string, Transform> posDic = 
		new System.Collections.Generic.Dictionary<string, Transform>();
	/// <summary>
	/// Characters on stage, keyed by script name. Each entry's go sits under a "&lt;name&gt;_move"
	/// holder carrying ADVMovePos2, and that holder sits under a posDic anchor.
	/// </summary>
	public static System.Collections.Generic.Dictionary<string, CModelHolder.CharModelInfo> castDic = 
		new System.Collections.Generic.Dictionary<string, CModelHolder.CharModelInfo>();
	protected static string curSet = string.Empty;

	/// <summary>
	/// Sound id of the current voice line. A new voiced text line stops it before playing the next
	/// one.
	/// </summary>
	public static string			seidDialog			= null;

	// 連打してもロードを１回に抑えるためフラグを立てる
	public static bool				touchIgnore 		= false;

	// 選択フラグ
	public static bool				CSTouched 			= false;
	
	/// <summary>
	/// Fallback effect set that EffectOn uses when BishamonMan returns nothing.
	/// </summary>
	[HideInInspector]
	public static EffectSetForShuriken	s_shurikens 	= null;

	/// <summary>
	/// Pairs a playing sound id with the file name it was started from, with the path removed, so
	/// seWait can find the id by name.
	/// </summary>
	public struct seid_str
	{
		public	string			seid;
		public	string			str;
	}
	// SEID管理
	public static LinkedList<seid_str>	lstSEID			= new LinkedList<seid_str>();

	//! 外部からのコマンド実行可の判断用
	public static	HashSet<string>	hsLoadCmds = new HashSet<string>();	// ロード系

	//! ウォッチ終了可の判断用
	public static	HashSet<string>	hsLoadWatchEnds = new HashSet<string>(); // 効果あり系

	// JSPP key
	private static	HashSet<string> hsJSPPKeys = new HashSet<string>();
	#endregion

	#region PICTURE
	/// <summary>
	/// Prefab that load2DP clones for each 2D picture panel.
	/// </summary>
	public static	GameObject tex2DPanel = null;
	/// <summary>
	/// 2D panels keyed by name. Each panel sits under its own "&lt;name&gt;_move" holder.
	/// </summary>
	public static	Dictionary<string, GameObject>	dic2DP = new Dictionary<string, GameObject>();
	public static	GameObject forcused2DP = null;
	#endregion

	#region EXPCHANGE
	/// <summary>
	/// Last tint string per character name, in "r g b" form. changeColor writes it, and so does
	/// char when the model has a modulate colour.
	/// </summary>
	protected static Dictionary<string, string>	dicChangeColor = new Dictionary<string, string>();
	#endregion

	#region LABEL
	/// <summary>
	/// Prefab that dispLabel clones.
	/// </summary>
	public static	GameObject advLabel = null;
	/// <summary>
	/// Labels keyed by name. dispLabel fails when the name is already present.
	/// </summary>
	public static	Dictionary<string, GameObject>	dicAdvLabel = new Dictionary<string, GameObject>();
	#endregion

	#region UNITY_MONO_METHODS
	protected static void _Log(string msg) {}

	/// <summary>
	/// Releases everything the commands built. It stops the tracked sounds, clears both command
	/// tables and their JSON, destroys loaded and displayed objects, and unloads a pending bundle
	/// request. Most of these tables are static, so they outlive this component unless they are
	/// cleared here.
	/// </summary>
	protected virtual void OnDestroy()
	{
		ADVCore.TOWatch(false);
		if (curCam != null) {
			curCam.enabled = false;
		}
		// Unloads the bundle of a Download that has not finished yet. ldReqId holds only the most
		// recent request.
		if (!string.IsNullOrEmpty(ldReqId) && AssetBundleMan.s_inst != null) {
			AssetBundleMan.s_inst.Unload(ldReqId);
			ldReqId = null;
		}
		EffectDest();
		s_shurikens		= null;
		// Stops every sound still tracked in lstSEID. The list itself is not cleared here.
		foreach (seid_str sg in lstSEID) {
			SEADMan.Stop(sg.seid);
		}

		if (GuideWin.s_inst != null) {
			GuideWin.s_inst.winText.Clear();
		}
		cmdDic.Clear();
		if (jsonCmd != null) {
			jsonCmd.Clear();
			jsonCmd = null;
		}
		cmdDicIm.Clear();
		if (jsonCmdIm != null) {
			jsonCmdIm.Clear();
			jsonCmdIm = null;
		}
		bgRenderer = null;
		labelTextArea = null;
		labelNameArea = null;
		textWinTwCtrl = null;
		guideLabel = null;
		guideIcon = null;
		guideIconCam = null;
		guideWinTwCtrl = null;
		nextBtn = null;
		fadeCtrl = null;
		wipe = null;
		castDic.Clear();
		textFuncWin = null;
		textDispWin = null;
		foreach (System.Collections.Generic.List<ADVTextFunc.LineData> lld in backLog) {
			lld.Clear();
		}
		backLog.Clear();
		scrSelCtrl = null;
		scrSelCtrlA = null;
		talkGO = null;
		ch_modelId = null;
		ch_animatorCtrl = null;
		ch_talkAnimatorCtrl = null;
		ch_blendShape = null;
		ch_modulateCol = null;

		curSet = null;
		expResultMan = null;
		// Prefabs from loadAsset are destroyed with allowDestroyingAssets true, and then the
		// instance dictionaries are set to null.
		foreach (KeyValuePair<string, GameObject> c in dicLdAS) {
			if (c.Value != null) {
				DestroyImmediate(c.Value, true);
			}
		}
		dicLdAS.Clear();
		dicLdAS = null;
		dicDispLdAS.Clear();
		dicDispLdAS = null;
		lstDelDispLdAS.Clear();
		lstDelDispLdAS = null;
		panel = null;
		touchEF = null;
		bgName = null;
		ADVCore.CancelCmdAll();
		touchCoverCams = null;
		s_TCCams = null;
		click_act = null;
		if (dicPics != null) {
			dicPics.Clear();
			dicPics = null;
		}
		if (dicUIPics != null) {
			dicUIPics.Clear();
			dicUIPics = null;
		}
		if (dicBanners != null) {
			dicBanners.Clear();
			dicBanners = null;
		}
		
		// 外部からのコマンド実行可の判断用
		hsLoadCmds.Clear();
		
		// ウォッチ終了可の判断用
		hsLoadWatchEnds.Clear();
		
		// PICTURE
		foreach (KeyValuePair<string, GameObject> c in dic2DP) {
			Destroy(c.Value);
		}
		dic2DP.Clear();
		forcused2DP = null;
		
		// EXPCHANGE
		dicChangeColor.Clear();
		
		// LABEL
		foreach (KeyValuePair<string, GameObject> c in dicAdvLabel) {
			Destroy(c.Value);
		}
		dicAdvLabel.Clear();
		
		// TWEEN
		twShadeScreen = null;

		// 登録しておいたステージ構成をposDicから除去する
		if (stg != null) {
			// Stage anchors are removed first, so the destroy loop below reaches only the nodes
			// created on top of the stage, such as MakePos anchors.
			foreach (Transform tf in stg.ts) {
				posDic.Remove(tf.name);
			}
			// _RootのみとなったposDicのTransform階層を破棄する
			foreach (KeyValuePair<string, Transform> c in posDic) {
				if (c.Value == null) {
					continue;
				}
				// Destroying an anchor also destroys any character holders still parented under
				// it.
				Destroy(c.Value.gameObject);
			}
			posDic.Clear();

			// ステージを破棄した後、ステージに登録した情報として残ってしまうと<camera>コマンドで困るので再登録しておく
			foreach (Transform tf in stg.ts) {
				posDic.Add(tf.name, tf);
			}

			// reset camera
			foreach (KeyValuePair<string, CameraEx> pair in camDic) {
				pair.Value.cam.cullingMask	= pair.Value.def_cullingMask;
				pair.Value.cam.depth		= 0.0f;
			}
		}
		
		// CARDV2
		cardV2 = null;
		Destroy (cardV2Clone);
		cardV2Clone = null;
		foreach (KeyValuePair<string, ADVCardV2> c in dicCardV2s) {
			Destroy(c.Value.gameObject);
		}
		dicCardV2s.Clear();
		dicCardV2s = null;
	}

	/// <summary>
	/// Derives the touch-to-panel conversion from the camera above panel, loads the list of script
	/// preference keys, and makes a hidden working copy of cardV2.
	/// </summary>
	public virtual void Awake()
	{
		if (panel != null) {
			// Walks every ancestor. When several ancestors carry a Camera, the outermost one's
			// values remain because it is assigned last.
			for (Transform t = panel.transform.parent; t != null; t = t.parent) {
				if (t.GetComponent<Camera>() != null) {
					// scvec scales screen pixels into a space 1136 units wide, and hscvec is half
					// of that space, so DispTouchEffect can centre touches on the panel. Example:
					// pixelWidth 1136, pixelHeight 640 and aspect 1.775 give scvec (1, 1) and
					// hscvec (568, 320). A touch at (1136, 640) then maps to (568, 320).
					scvec = new Vector3(1136.0f / t.GetComponent<Camera>().pixelWidth, 1136.0f / t.GetComponent<Camera>().aspect / t.GetComponent<Camera>().pixelHeight, 0.0f);
					hscvec = new Vector3(568.0f, 1136.0f / t.GetComponent<Camera>().aspect * 0.5f, 0.0f);
				}
			}
		}
		bgName = null;
		s_TCCams = touchCoverCams;
		dicPics = new Dictionary<string, Texture2D>();
		dicUIPics = new Dictionary<string, GameObject>();
		dicBanners = new Dictionary<string, GameObject>();
		uiPicsDepth = 0;

		// JSPPのKey読み込みし保存しておく
		string keys = PlayerPrefs.GetString("JSPPKeys", string.Empty);
		// The stored value is the comma-joined list written by SetJSPPKeys. With nothing stored,
		// Split returns one empty string, and that string is added as a key.
		string[] ks = keys.Split(new char[]{','});
		foreach (string k in ks) {
			hsJSPPKeys.Add(k);
		}
		if (cardV2 == null) {
			cardV2Clone = null;
		} else {
			// cardV2と同じ設定を持つコピーを作成し、そちらにコマンドで操作してもらう
			cardV2Clone = GameObject.Instantiate(cardV2.gameObject) as GameObject;
			cardV2Clone.transform.parent = cardV2.gameObject.transform.parent;
			cardV2Clone.transform.localPosition = cardV2.gameObject.transform.localPosition;
			cardV2Clone.transform.localRotation = cardV2.gameObject.transform.localRotation;
			cardV2Clone.transform.localScale = cardV2.gameObject.transform.localScale;
		}
	}

	/// <summary>
	/// Runs every frame. It drops displayed-asset entries whose GameObject has been destroyed, and
	/// forgets sound ids that SEADMan no longer knows.
	/// </summary>
	protected virtual void Update()
	{
		// Unity's overloaded == makes a destroyed object compare equal to null, which is how
		// finished displays are detected.
		foreach (KeyValuePair<string, GameObject> c in dicDispLdAS) {
			if (c.Value == null) {
				lstDelDispLdAS.Add(c.Key);
			}
		}
		foreach (string srt in lstDelDispLdAS) {
			dicDispLdAS.Remove(srt);
		}
		lstDelDispLdAS.Clear();
		
		LinkedListNode<seid_str> node = lstSEID.First;
		while (node != null) {
			// Next is read before Remove because a removed node's Next becomes null.
			LinkedListNode<seid_str> next = node.Next;
			
			if (!SEADMan.IsExist(node.Value.seid)) {
				lstSEID.Remove(node);
			}
			node = next;
		}
	}
	#endregion

	/// <summary>
	/// b_touch is set once a press lands on a cast character during selChara. b_rcv_touch is set
	/// when Rcv_SelCharaTouch supplies the selection, so mouse input is then ignored.
	/// </summary>
	protected bool b_touch = false;
	protected bool b_rcv_touch = false;
	protected Vector3 scvec;
	protected Vector3 hscvec;
	#region SET_CMDS
	/// <summary>
	/// Rebuilds both command tables from scratch. Dictionary.Add throws on a duplicate key, so
	/// every name may appear only once even where two names share a handler.
	/// </summary>
	public void SetDefaultCmdSet()
	{
		cmdDic.Clear();
		cmdDic.Add("bg", CmdFunc_BG);
		cmdDic.Add("stage", CmdFunc_Stage);
		cmdDic.Add("char", CmdFunc_Char);
		cmdDic.Add("delchar", CmdFunc_DelChar);
		cmdDic.Add("deleteAllChara", CmdFunc_DelCharAll);
		cmdDic.Add("setpos", CmdFunc_SetPos);
		cmdDic.Add("movepos", CmdFunc_MovePos);
		cmdDic.Add("lookAt", CmdFunc_LookAt);
		cmdDic.Add("camera", CmdFunc_Camera);
		cmdDic.Add("dispTextWin", CmdFunc_DispTextWin);
		cmdDic.Add("undispTextWin", CmdFunc_UndispTextWin);
		cmdDic.Add("text", CmdFunc_Text);
		cmdDic.Add("text2", CmdFunc_Text2);
		cmdDic.Add("clearText", CmdFunc_ClearText);
		cmdDic.Add("dispGuideWin", CmdFunc_DispGuideWin);
		cmdDic.Add("undispGuideWin", CmdFunc_UndispGuideWin);
		cmdDic.Add("setGuide", CmdFunc_SetGuide);
		cmdDic.Add("clearGuide", CmdFunc_ClearGuide);
		cmdDic.Add("fadein", CmdFunc_FadeIn);
		cmdDic.Add("fadeout", CmdFunc_FadeOut);
		cmdDic.Add("fadeinTop", CmdFunc_FadeInTop);
		cmdDic.Add("fadeoutTop", CmdFunc_FadeOutTop);
		cmdDic.Add("sel", CmdFunc_Sel);
		cmdDic.Add("selA", CmdFunc_SelA);
		cmdDic.Add("c_anime", CmdFunc_CharAnime);
		cmdDic.Add("s_anime", CmdFunc_StageAnime);
		cmdDic.Add("setCAD", CmdFunc_SetCAD);
		cmdDic.Add("wait", CmdFunc_Wait);
		cmdDic.Add("click", CmdFunc_Click);
		cmdDic.Add("getCharaParam", CmdFunc_SendCParam);
		cmdDic.Add("getPlayerParam", CmdFunc_SendPParam);
		cmdDic.Add("ready", ADVCore.CmdFunc_Ready);
		cmdDic.Add("stop", ADVCore.CmdFunc_Stop);
		cmdDic.Add("dispExp", CmdFunc_DispExp);
		cmdDic.Add("setExpPos", CmdFunc_SetExpPos);
		cmdDic.Add("setLevelUpPos", CmdFunc_SetLevelUpPos);
		cmdDic.Add("setExpValues", CmdFunc_SetExpValues);
		cmdDic.Add("dispMVP", CmdFunc_DispMVP);
		cmdDic.Add("startExpUp", CmdFunc_StartExpUp);
		cmdDic.Add("waitExp", CmdFunc_WaitExp);
		cmdDic.Add("fadeinChara", CmdFunc_FadeInChara);
		cmdDic.Add("fadeoutChara", CmdFunc_FadeOutChara);
		cmdDic.Add("fadeCharaWait", CmdFunc_FadeCharaWait);
		cmdDic.Add("bgm", CmdFunc_BGM);
		cmdDic.Add("stopBgm", CmdFunc_StopBGM);
		cmdDic.Add("se", CmdFunc_SE);
		cmdDic.Add("seWait", CmdFunc_WaitSE);
		cmdDic.Add("log", CmdFunc_DebugLog);
		cmdDic.Add("loadAsset", CmdFunc_LoadAsset);
		cmdDic.Add("dispAsset", CmdFunc_DispAsset);
		cmdDic.Add("playGroupAsset", CmdFunc_PlayGroupAsset);
		cmdDic.Add("setLabelTextAsset", CmdFunc_SetLabelTextAsset);
		cmdDic.Add("undispAsset", CmdFunc_UndispAsset);
		cmdDic.Add("unloadAsset", CmdFunc_UnloadAsset);
		cmdDic.Add("waitAsset", CmdFunc_WaitAsset);
		cmdDic.Add("setAssetPos", CmdFunc_SetAssetPos);
		cmdDic.Add("dispLabel", CmdFunc_DispLabel);
		cmdDic.Add("undispLabel", CmdFunc_UndispLabel);
		cmdDic.Add("selChara", CmdFunc_SelChara);
		cmdDic.Add("setBtnCtrl", CmdFunc_SetBtnActive);
		cmdDic.Add("NameEntry", CmdFunc_NameEntry);
		cmdDic.Add("inputComment", CmdFunc_CommentInput);
		cmdDic.Add("getTopic", CmdFunc_GetTopic);
		cmdDic.Add("getFriendComment", CmdFunc_GetFriend);
		cmdDic.Add("loadPictureAsset", CmdFunc_LoadPicAsset);
		cmdDic.Add("loadPicture", CmdFunc_LoadPic);
		cmdDic.Add("dispPicture", CmdFunc_DispPic);
		cmdDic.Add("bannerDispPicture", CmdFunc_BannerDispPic);
		cmdDic.Add("undispPicture", CmdFunc_UndispPic);
		cmdDic.Add("unloadPicture", CmdFunc_UnloadPic);
		cmdDic.Add("replayRecording", CmdFunc_ReplayRecording);
		cmdDic.Add("crashRecoveryOff", CmdFunc_CROff);
		cmdDic.Add("getPrefs", CmdFunc_GetPrefs);
		cmdDic.Add("setPrefs", CmdFunc_SetPrefs);
		cmdDic.Add("deletePrefs", CmdFunc_DelPrefs);
		cmdDic.Add("deleteAllPrefs", CmdFunc_DelAllPrefs);
		cmdDic.Add("loadServer", CmdFunc_LoadServer);
		cmdDic.Add("saveServer", CmdFunc_SaveServer);
		cmdDic.Add("changeWinChar", CmdFunc_ChangeWinChar);
		cmdDic.Add("setWinCharPos", CmdFunc_SetWinCharPos);
		cmdDic.Add("sendCharCmd", CmdFunc_SendCharCmd);
		cmdDic.Add("changeColor", CmdFunc_ChangeColor);
		cmdDic.Add("shade", CmdFunc_Shade);
		cmdDic.Add("waitShade", CmdFunc_WaitShade);
		cmdDic.Add("getMaster", CmdFunc_GetMasterData);
		cmdDic.Add("load2DP", CmdFunc_Load2DP);
		cmdDic.Add("del2DP", CmdFunc_Del2DP);
		cmdDic.Add("del2DPAll", CmdFunc_Del2DPAll);
		cmdDic.Add("setPos2DP", CmdFunc_SetPos2DP);
		cmdDic.Add("movePos2DP", CmdFunc_MovePos2DP);
		cmdDic.Add("fadein2DP", CmdFunc_FadeIn2DP);
		cmdDic.Add("fadeout2DP", CmdFunc_FadeOut2DP);
		cmdDic.Add("forcus2DP", CmdFunc_Forcus2DP);
		cmdDic.Add("crossFade2DP", CmdFunc_CrossFade2DP);
		cmdDic.Add("wait2DP", CmdFunc_Fade2DPWait);
		cmdDic.Add("getPersona", CmdFunc_SendPersona);
		cmdDic.Add("getPersona2", CmdFunc_SendPersona);
		cmdDic.Add("getSkill", CmdFunc_SendMstSkill);
		// Without a cardV2 template, Awake makes no clone, so the card commands stay unregistered.
		// ExecCmd then treats them as unknown and completes them at once.
		if (cardV2 != null) {
			cmdDic.Add("dispCardVer2", CmdFunc_DispCardV2);
			cmdDic.Add("undispCardVer2", CmdFunc_UndispCardV2);
			cmdDic.Add("waitCardVer2", CmdFunc_WaitCardV2);
			cmdDic.Add("setCardPosVer2", CmdFunc_SetCardV2Pos);
			cmdDic.Add("createCardVer2S", CmdFunc_CreateCardV2);
			cmdDic.Add("destroyCardVer2S", CmdFunc_DestroyCardV2);
			cmdDic.Add("dispCardVer2S", CmdFunc_DispCardV2);
			cmdDic.Add("undispCardVer2S", CmdFunc_UndispCardV2);
			cmdDic.Add("waitCardVer2S", CmdFunc_WaitCardV2);
			cmdDic.Add("setCardPosVer2S", CmdFunc_SetCardV2Pos);
		}
		cmdDic.Add("requestServer", CmdFunc_RequestServer);
		cmdDic.Add("linkAsset", CmdFunc_LinkAsset);
		cmdDic.Add("unlinkAsset", CmdFunc_UnlinkAsset);
		cmdDic.Add("dispPropAsset", CmdFunc_DispPropAsset);
		cmdDic.Add("undispPropAsset", CmdFunc_UndispPropAsset);
		cmdDic.Add("analytics", CmdFunc_Analytics);

		cmdDicIm.Clear();
		cmdDicIm.Add("im_notify", CmdFunc_IM_Notify);
		cmdDicIm.Add("imStreamSe", CmdFunc_IM_StreamingSE);
		cmdDicIm.Add("imErrDlg", CmdFunc_IM_ErrDlg);
		cmdDicIm.Add("imErrDlgWithID", CmdFunc_IM_ErrDlg);
		cmdDicIm.Add("imCAnime", CmdFunc_IM_CharAnime);
		cmdDicIm.Add("imLookAt", CmdFunc_IM_LookAt);
		cmdDicIm.Add("imSetGuide", CmdFunc_IM_SetGuide);
		cmdDicIm.Add("imLog", CmdFunc_IM_Log);
		cmdDicIm.Add("imBreak", CmdFunc_IM_Break);

		// 外部からのコマンド実行可の判断用
		hsLoadCmds.Add("bg");
		hsLoadCmds.Add("stage");
		hsLoadCmds.Add("char");
		hsLoadCmds.Add("loadAsset");
		hsLoadCmds.Add("loadPicture");

		// ウォッチ終了可の判断用
		hsLoadWatchEnds.Add("fadein");
		hsLoadWatchEnds.Add("fadeinTop");
	}
	#endregion

	#region CMD_REC
	/// <summary>
	/// Maps "mode" onto ReplayVideo without regard to case: START, STOP, PAUSE, RESUME or UPLOAD.
	/// "meta" sets the title first. A missing or unknown mode reports failure, but the command
	/// still completes at once.
	/// </summary>
	private bool CmdFunc_ReplayRecording()
	{
		bool fl = false;
		
		string modeStr = string.Empty;
		
		jsonCmd.TryGetString("mode", out modeStr);
		if (!string.IsNullOrEmpty(modeStr)) {
			string meta = string.Empty;
			jsonCmd.TryGetString("meta", out meta);
			if (!string.IsNullOrEmpty(meta)) {
				ReplayVideo.SetTitle(meta);
			}
			
			switch(modeStr.ToUpper()) {
			case "START":
				ReplayVideo.StartRecording();
				break;
			case "STOP":
				ReplayVideo.StopRecording();
				break;
			case "PAUSE":
				ReplayVideo.Pause();
				break;
			case "RESUME":
				ReplayVideo.Resume();
				break;
			case "UPLOAD":
				ReplayVideo.ShowReplayAndSharingView();
				break;
			default:
				fl = true;
				break;
			}
		} else {
			fl = true;
		}
		
		if (fl) {
			// 失敗
			ADVCore.ExecJSCallBackFalse();
		}
		
		return true;
	}
	#endregion

	/// <summary>
	/// Stores the command in jsonCmd and runs its handler. A missing "command" field or a name not
	/// in cmdDic yields true, so unknown commands finish without any failure callback.
	/// </summary>
	public static bool ExecCmd(JSONObject _jsonCmd)
	{
		jsonCmd = _jsonCmd;
		string cmdstr;
		bool fl = true;
		if (jsonCmd.TryGetString("command", out cmdstr) &&
			cmdDic.ContainsKey(cmdstr)) {
			fl = cmdDic[cmdstr]();
		}
		return fl;
	}

	/// <summary>
	/// Queues a copy of an immediate command into ADVCore.jsons_im when its name is registered.
	/// Unknown names leave both the queue and the object untouched.
	/// </summary>
	public static void EntryCmdIM (JSONObject _jsonCmd)
	{
		string cmdstr;
		if (_jsonCmd.TryGetString("command", out cmdstr) && cmdDicIm.ContainsKey(cmdstr)) {
			ADVCore.jsons_im.Enqueue(new JSONObject(_jsonCmd));
			_jsonCmd.Remove("command"); // ADVCore.ExecJSCallBack()で送信する時に残っていると邪魔なので
		}
	}

	/// <summary>
	/// Drains the immediate queue in order while holding a lock on it. A command stays at the head
	/// while its handler returns false, as imErrDlg does while a dialog is open, so the commands
	/// behind it wait for the next call. Unregistered commands are dequeued without running.
	/// </summary>
	public static void ExecCmdIM ()
	{
		lock (ADVCore.jsons_im) {
			while (ADVCore.jsons_im.Count != 0) {
				jsonCmdIm = ADVCore.jsons_im.Peek();
				string cmdstr;
				if (jsonCmdIm.TryGetString("command", out cmdstr) &&
					cmdDicIm.ContainsKey(cmdstr) &&
					!cmdDicIm[cmdstr]()) {
					break;
				} else {
					ADVCore.jsons_im.Dequeue();
				}
			}
		}
	}

	public bool IsReady()
	{
		return ADVCore.isReady;
	}

	/// <summary>
	/// On a non-web Windows player the URL is ignored and the core is marked ready immediately. On
	/// other platforms ADVCore.SetURL receives the URL.
	/// </summary>
	public virtual void SetURL(string url)
	{
		if (!Application.isWebPlayer && SystemInfo.operatingSystem.Contains("Windows")) {
			ADVCore.isReady = true;
			return;
		}
		ADVCore.SetURL(url);
	}

	public virtual void ScriptStart()
	{
		ScriptStart(null);
	}

	public virtual void ScriptStart(System.Action act)
	{
		ADVCore.readyAct = act;
		ADVCore.ScriptStart();
	}

	/// <summary>
	/// Coroutine that requests fn from AssetBundleMan and yields once per frame until the load
	/// callback fires. It then loads the bundle's main asset when isMain is set, otherwise the
	/// asset named fn. Finally it unloads the bundle and passes the object to func, which receives
	/// null when the bundle came back null.
	/// </summary>
	public IEnumerator Download(string fn, System.Action<Object> func, bool isMain = false)
	{
		Object obj = null;
		bool end = false;

		AssetBundleContainer abc = null;
		// ldReqId records this request so OnDestroy can unload it if the scene ends mid-load.
		ldReqId = AssetBundleMan.s_inst.Load(fn, delegate (AssetBundleContainer p) {
			abc = p;
			end = true;
		});
		while (!end) {
			yield return null;
		}

		if (abc != null) {
			if (isMain) {
				yield return abc.LoadAsset<Object>(null);
			} else {
				yield return abc.LoadAsset<Object>(fn);
			}
			obj = abc.AssetObj;
		}
		AssetBundleMan.s_inst.Unload(ldReqId);
		ldReqId = null;

		if (func != null) {
			func(obj);
		}
	}

	/// <summary>
	/// Same flow as Download, but loads the asset named fn as type T.
	/// </summary>
	public IEnumerator Download<T>(string fn, System.Action<Object> func) where T : Object
	{
		Object obj = null;
		bool end = false;
		
		AssetBundleContainer abc = null;
		ldReqId = AssetBundleMan.s_inst.Load(fn, delegate (AssetBundleContainer p) {
			abc = p;
			end = true;
		});
		while (!end) {
			yield return null;
		}
		
		if (abc != null) {
			yield return abc.LoadAsset<T>(fn);
			obj = abc.AssetObj;
		}
		AssetBundleMan.s_inst.Unload(ldReqId);
		ldReqId = null;
		
		if (func != null) {
			func(obj);
		}
	}
	
	/// <summary>
	/// Completion callback that sets finishFl and so ends the wait of fadein and fadeout.
	/// CBTweenFinish below does the same.
	/// </summary>
	protected void CBFinish(System.Object obj)
	{
		finishFl = true;
	}

	public void CBTweenFinish()
	{
		finishFl = true;
	}

	protected bool CmdFunc_Dummy()
	{
		return true;
	}
	/// <summary>
	/// Overlay cameras whose colliders block character touches. Awake copies this array into the
	/// static s_TCCams that GetTouchChara reads.
	/// </summary>
	public Camera[] touchCoverCams;
	static Camera[] s_TCCams;
	private string ldReqId;
	/// <summary>
	/// Single pending action for the next click. ClickFunc overwrites it.
	/// </summary>
	private System.Action click_act;

	/// <summary>
	/// Loads the texture named by "file" into bgRenderer and waits until the download callback
	/// clears waitFl. Requesting the name already shown completes at once.
	/// </summary>
	private bool CmdFunc_BG()
	{
		if (bgRenderer == null)
			return true;
		
		string bgname;
		if (!jsonCmd.TryGetString("file", out bgname)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		// 既に表示されているなら もう出すの止める
		if (bgRenderer.material.mainTexture != null && bgName == bgname) {
			return true;
		}
		bgName = bgname;

		waitFl = true;
		StartCoroutine(Download(bgname, DCB_BG));
		ADVCore.waitFunc = delegate() {
			return waitFl;
		};
		return false;
	}

	/// <summary>
	/// After the old texture is detached, UnloadUnusedAssets can free it because no material
	/// references it any more.
	/// </summary>
	private void DCB_BG(Object obj)
	{
		// delay:ないと、古いテクスチャをはがす前に新規テクスチャを張ろうとして(Loadで渡した先のGameObject)ぶち切れる
		if (bgRenderer.material.mainTexture != null) {
			bgRenderer.material.mainTexture = null;
			Resources.UnloadUnusedAssets();
		}
		
		Texture tex = obj as Texture;
		bgRenderer.material.mainTexture = tex;
		waitFl = false;

	}
	
	/// <summary>
	/// Loads the stage prefab named by "file". Requesting the loaded name only restores cams[0] as
	/// the current camera. Any other name moves cast characters out of the old stage, destroys it,
	/// and clears camDic and posDic before the download starts.
	/// </summary>
	private bool CmdFunc_Stage()
	{
		string stgname;
		if (!jsonCmd.TryGetString("file", out stgname)) {
			_Log("file is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		if (stg != null) {
			// 既に同じ名前のステージがロードされているなら、ロードの必要はない
			if (stgName == stgname) {
				if (curCam != null) {
					curCam.enabled = false;
				}
				curCam = stg.cams[0];	// メインカメラを復活
				curCam.enabled = true;
				return true;
			}
			foreach (KeyValuePair<string, CModelHolder.CharModelInfo> c in castDic) {
				if (c.Value.go == null) {
					continue;
				}
				// The character's holder is reparented to this component, so destroying the stage
				// does not destroy the character with it.
				if (c.Value.go.transform.IsChildOf(stg.transform)) {
					c.Value.go.transform.parent.parent = this.transform;
				}
			}
			Destroy(stg.gameObject);
			stg = null;
		}
		stgName = stgname;

		foreach (KeyValuePair<string, CameraEx> pair in camDic) {
			pair.Value.cam = null;
		}
		camDic.Clear();
		posDic.Clear();

		waitFl = true;
		StartCoroutine(Download(stgname, DCB_Stage));
		ADVCore.waitFunc = delegate() {
			return waitFl;
		};

		return false;
	}

	/// <summary>
	/// Instantiates the downloaded stage under ADVCore.s_inst, configures each stage camera and
	/// registers it in camDic, registers stg.ts in posDic, and then destroys the downloaded source
	/// object.
	/// </summary>
	private void DCB_Stage(Object obj)
	{
		GameObject stgObj = GameObject.Instantiate(obj) as GameObject;
		stgObj.tag = "DisableInShop";	// ショップ中に消すための印
		stgObj.transform.parent = ADVCore.s_inst.transform;	// 最下部に移動(＝消滅しない)
		stg = stgObj.GetComponent<ADVStage>();

		// Each camera starts disabled at depth 0, clears only depth, and has layer 16 removed from
		// its mask. The mask after that change is the one CameraEx records and OnDestroy restores.
		foreach (Camera c in stg.cams) {
			c.depth = 0;
			c.enabled = false;
			c.clearFlags = CameraClearFlags.Depth;
			c.cullingMask = c.cullingMask & ~(1 << 16); // キャラゲットポップアップ除去
			CameraEx cex = new CameraEx();
			cex.cam = c;
			cex.def_cullingMask = c.cullingMask;
			camDic.Add(c.name, cex);
			AudioListener al = c.GetComponent<AudioListener>();
			if (al != null) {
				al.enabled = false; // カメラが複数存在してもAudioListenerをオンにしない
			}
		}
		curCam = stg.cams[0];	// メインカメラを最初に表示する
		curCam.enabled = true;
		
		foreach (Transform tf in stg.ts) {
			posDic.Add(tf.name, tf);
		}

		waitFl = false;
		// allowDestroyingAssets true removes the loaded source now that an instance of it exists.
		DestroyImmediate(obj, true);
	}

	public void DelStage()
	{
		
	}

	/// <summary>
	/// Places the character "name" at a posDic anchor, given either as "pos" or built from "trans"
	/// by MakePos. The model comes from ParamWatcher: the costume named by "cosType", the current
	/// model when "cospre" is set, otherwise the default. Optional fields then override the model,
	/// animator, talk and blend-shape settings. If the same model is already cast, the character is
	/// only repositioned; otherwise the old one is removed and a CModelHolder load is queued.
	/// </summary>
	private bool CmdFunc_Char()
	{
		string name_str;
		if (!jsonCmd.TryGetString("name", out name_str)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		string pos;
		JSONObject jt;
		// "pos" takes priority; "trans" is used only when "pos" is absent.
		if (!jsonCmd.TryGetString("pos", out pos) && jsonCmd.TryGetObject("trans", out jt)) {
			pos = MakePos(jt);
		}
		if (string.IsNullOrEmpty(pos)) {
			_Log("pos or trans is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		if (!posDic.ContainsKey(pos)) {
			_Log(pos + " is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		if (!ParamWatcher.CheckCID(name_str)) {
			_Log(name_str+" is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		if (jsonCmd.ContainsKey("cosType")) {
			string cosType;
			jsonCmd.TryGetString("cosType", out cosType);
			ParamWatcher.GetCosModelName(name_str, cosType, out ch_modelId, out ch_animatorCtrl, out ch_talkAnimatorCtrl, out ch_blendShape, out ch_modulateCol);
		} else {
			bool cospre;
			jsonCmd.TryGetBoolean("cospre", out cospre);
			if (cospre) {
				ParamWatcher.GetModelName(name_str, out ch_modelId, out ch_animatorCtrl, out ch_talkAnimatorCtrl, out ch_blendShape, out ch_modulateCol);
			} else {
				ParamWatcher.GetDefaultModelName(name_str, out ch_modelId, out ch_animatorCtrl, out ch_talkAnimatorCtrl, out ch_blendShape, out ch_modulateCol);
			}
		}
		string modelId;
		if (jsonCmd.TryGetString("model_id", out modelId)) {
			ch_modelId = modelId;
		}
		double animeCtrl;

		if (jsonCmd.TryGetNumber("anime_ctrl", out animeCtrl)) {
			// anime_ctrl is numeric in the JSON and is stored as its string form, so 3 becomes
			// "3".
			ch_animatorCtrl = animeCtrl.ToString();
		}

		string talkAnimeCtrl;
		if (jsonCmd.TryGetString("anime_talk_ctrl", out talkAnimeCtrl)) {
			ch_talkAnimatorCtrl = talkAnimeCtrl;
		}
		
		string blendShapeStr;
		if (jsonCmd.TryGetString("anime_shape_ctrl", out blendShapeStr)) {
			ch_blendShape = blendShapeStr;
		}
		
		// When the model id matches, a repeated char command behaves like setpos, which reads the
		// same jsonCmd.
		if (castDic.ContainsKey(name_str)) {
			if (castDic[name_str].model == ch_modelId) {
				// おなじキャラなら作り直す必要はない
				return CmdFunc_SetPos();
			}
			DelChar(name_str, true);
		}

		CModelHolder.CharModelInfo cmi = new CModelHolder.CharModelInfo();
		cmi.model = ch_modelId;
		cmi.talkAnim = ch_talkAnimatorCtrl;
		cmi.blendShape = ch_blendShape;

		CModelHolder.CmdTag cmdtag;
		cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Load, cmi);
		// Returns true until CModelHolder marks the tag finished. On that call it builds the
		// "<name>_move" holder under the anchor, renames the model to the cast name, registers it,
		// applies the tint, and returns false.
		ADVCore.waitFunc = new ADVCore.WaitFunc(() => {
			if (!cmdtag.fin) {
				return true;
			}
			GameObject go2 = new GameObject(name_str + "_move");
			go2.transform.parent = posDic[pos];
			go2.transform.localPosition = Vector3.zero;
			go2.transform.localRotation = Quaternion.identity;
			ADVMovePos2 mpf2 = go2.AddComponent<ADVMovePos2>();
			cmi.go.name = name_str;
			mpf2.SetChara(cmi.go);
			
			// If an entry for this name was added while loading, its model is queued for Dest
			// before this one replaces it.
			if (castDic.ContainsKey(name_str)) {
				CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, castDic[name_str]);
				castDic[name_str] = cmi;
			} else {
				castDic.Add(name_str, cmi);
			}
			
			CharaColor cc = cmi.go.GetComponent<CharaColor>();
			if (cc != null) {
				string col;
				// Without a modulate colour the tint is reset to white "255 255 255" and any
				// remembered change is dropped. Otherwise the colour is applied and remembered in
				// dicChangeColor.
				if (string.IsNullOrEmpty(ch_modulateCol)) {
					col = "255 255 255";
					if (dicChangeColor.ContainsKey(name_str)) {
						dicChangeColor.Remove(name_str);
					}
				} else {
					col = ch_modulateCol;
					if (dicChangeColor.ContainsKey(name_str)) {
						dicChangeColor[name_str] = col;
					} else {
						dicChangeColor.Add(name_str, col);
					}
				}
				cc.CharaColor_Set(col);
			}
			
			return false;
		});
		return false;
	}

	/// <summary>
	/// Removes the named character. DelChar returns true on every path, so only a missing "name"
	/// reports failure.
	/// </summary>
	private bool CmdFunc_DelChar()
	{
		string name_str;
		if (!jsonCmd.TryGetString("name", out name_str)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		if (!DelChar(name_str)) {
			ADVCore.ExecJSCallBackFalse();
		}
		return true;
	}

	/// <summary>
	/// Drops the cast entry. Unless the model is an alias, it also hides the model, destroys its
	/// "_move" holder and queues a Dest in CModelHolder.
	/// </summary>
	public bool DelChar(string name, bool delfl = true)
	{
		bool bret = true;
		if (castDic.ContainsKey(name)) {
			CModelHolder.CharModelInfo cmi = castDic[name];
			castDic.Remove(name);
			
			// 自作のキャラやPREFAB登録していないキャラなら破壊しない。※WebPlayerでStr位置でFOV_CHAVIEWするのに必要
			if (!cmi.alias) {
				GameObject go2 = cmi.go.transform.parent.gameObject;
				CModelHolder.s_inst.SetActive(cmi.go, false);
				Destroy(go2);
				CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, cmi);
			}
		}
		return bret;
	}

	protected bool CmdFunc_DelCharAll()
	{
		DelCharAll();
		return true;
	}
	
	/// <summary>
	/// Applies the same teardown as DelChar to every cast entry, skipping entries without a model.
	/// castDic is cleared only after the loop, so it is not modified during enumeration.
	/// </summary>
	public void DelCharAll()
	{
		foreach (KeyValuePair<string, CModelHolder.CharModelInfo> item in castDic) {
			if (item.Value == null || item.Value.go == null) {
				continue;
			}
			// 自作のキャラやPREFAB登録していないキャラなら破壊しない。※WebPlayerでStr位置でFOV_CHAVIEWするのに必要
			if (!item.Value.alias) {
				GameObject go2 = item.Value.go.transform.parent.gameObject;
				CModelHolder.s_inst.SetActive(item.Value.go, false);
				Destroy(go2);
				CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, item.Value);
			}
		}
		castDic.Clear();
	}

	/// <summary>
	/// Reparents a cast character's holder under an anchor. The anchor is named by "pos", which
	/// must already exist, or built from "trans". The character is found by "posid" if present,
	/// otherwise by "name".
	/// </summary>
	protected bool CmdFunc_SetPos()
	{
		string name_str;
		if (jsonCmd.ContainsKey("posid")) {
			jsonCmd.TryGetString("posid", out name_str);
		} else {
			jsonCmd.TryGetString("name", out name_str);
		}
		if (string.IsNullOrEmpty(name_str)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		string pos;
		JSONObject jt;
		if (jsonCmd.TryGetString("pos", out pos)) {
			if (!posDic.ContainsKey(pos)) {
				_Log(pos + " is not found");
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		} else if (jsonCmd.TryGetObject("trans", out jt)) {
			pos = MakePos(jt);
		} else {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		if (!castDic.ContainsKey(name_str)) {
			_Log(name_str + " is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		double ignore;
		int ignorei = 0;
		if (jsonCmd.TryGetNumber("ignore", out ignore)) {
			ignorei = (int)ignore;
		}
		
		GameObject go1 = castDic[name_str].go;
		go1.transform.parent.parent = posDic[pos];
		// "ignore" is a bit mask: 1 keeps position, 2 keeps rotation and 4 keeps scale. For
		// example, ignore 5 keeps position and scale and resets only the rotation.
		if ((ignorei & 1) == 0) {
			go1.transform.parent.localPosition = Vector3.zero;
		}
		if ((ignorei & 2) == 0) {
			go1.transform.parent.localRotation = Quaternion.identity;
		}
		if ((ignorei & 4) == 0) {
			go1.transform.parent.localScale = Vector3.one;
		}
		
		// A hidden model is reset through CharMecanimCtrl_c before SetActive. The same step recurs
		// in the other character commands.
		if (!go1.activeInHierarchy) {
			go1.GetComponent<CharMecanimCtrl_c>().Reset();
			go1.SetActive(true);
		}
		return true;
	}
	
	/// <summary>
	/// Turns a "trans" object into a posDic key by concatenating the position and Euler angles,
	/// each formatted with two decimals, and creates the anchor the first time the key is seen.
	/// Position (1, 0, 2) with no rotation gives "1.000.002.000.000.000.00". Scale is not part of
	/// the key, so a later request that differs only in scale reuses the existing node.
	/// </summary>
	protected string MakePos(JSONObject jo)
	{
		Vector3 tv = Vector3.zero;
		Quaternion tr = Quaternion.identity;
		Vector3 ts = Vector3.one;
		GetTrans(jo, ref tv, ref tr, ref ts);
		string pos =
			tv.x.ToString("f2") +
			tv.y.ToString("f2") +
			tv.z.ToString("f2") +
			tr.eulerAngles.x.ToString("f2") +
			tr.eulerAngles.y.ToString("f2") +
			tr.eulerAngles.z.ToString("f2");
		if (!posDic.ContainsKey(pos)) {
			GameObject go = new GameObject(pos);
			// The node is parented to the stage first. Position and rotation are then set in world
			// space, and scale is set as localScale relative to the stage.
			if (stg != null) {
				go.transform.parent = stg.transform;
			}
			go.transform.position = tv;
			go.transform.rotation = tr;
			go.transform.localScale = ts;
			posDic.Add(pos, go.transform);
		}
		return pos;
	}

	/// <summary>
	/// Turns a character toward an anchor. With "wait" true the command holds while IsLookAt
	/// reports true; otherwise it completes at once. LookAtCore has already reported any failure.
	/// </summary>
	private bool CmdFunc_LookAt()
	{
		ADVMovePos2 movepos = CmdFunc_LookAtCore(jsonCmd);
		if (movepos != null) {
			bool wait;
			if (!jsonCmd.TryGetBoolean("wait", out wait)) {
				wait = false;
			}
			if (wait) {
				ADVCore.waitFunc = delegate() {
					return movepos.IsLookAt();
				};
				return false;
			}
			return true;
		}
		return true;
	}
	
	/// <summary>
	/// Shared by lookAt and imLookAt. It resolves the character ("posid" before "name") and the
	/// target anchor, reactivates a hidden model, and starts ADVMovePos2.LookAt over "frame" frames
	/// (0 when absent). It returns null after reporting a failure.
	/// </summary>
	private ADVMovePos2 CmdFunc_LookAtCore(JSONObject cmd)
	{
		string name_str;
		if (cmd.ContainsKey("posid")) {
			cmd.TryGetString("posid", out name_str);
		} else {
			cmd.TryGetString("name", out name_str);
		}
		if (string.IsNullOrEmpty(name_str)) {
			ADVCore.ExecJSCallBackFalse();
			return null;
		}

		string pos;
		JSONObject jt;
		if (cmd.TryGetString("pos", out pos)) {
			if (!posDic.ContainsKey(pos)) {
				_Log(pos + " is not found");
				ADVCore.ExecJSCallBackFalse();
				return null;
			}
		} else if (cmd.TryGetObject("trans", out jt)) {
			pos = MakePos(jt);
		} else {
			ADVCore.ExecJSCallBackFalse();
			return null;
		}
		
		CModelHolder.CharModelInfo cmi;
		if (!castDic.TryGetValue(name_str, out cmi)) {
			_Log(name_str + " is not found");
			ADVCore.ExecJSCallBackFalse();
			return null;
		}
		
		double frame;
		int iframe = 0;
		if (cmd.TryGetNumber("frame", out frame)) {
			iframe = (int)frame;
		}
		
		if (!cmi.go.activeInHierarchy) {
			cmi.go.GetComponent<CharMecanimCtrl_c>().Reset();
			cmi.go.SetActive(true);
		}
		ADVMovePos2 mp2 = cmi.go.transform.parent.gameObject.GetComponent<ADVMovePos2>();
		mp2.LookAt(posDic[pos], iframe);
		return mp2;
	}

	/// <summary>
	/// Moves a character's holder to an anchor over "frame" frames, and "frame" is required.
	/// "ignore" is passed to Set unchanged. "wait" defaults to true and holds the command while
	/// IsMoving reports true.
	/// </summary>
	private bool CmdFunc_MovePos()
	{
		string name_str;
		if (!jsonCmd.TryGetString("name", out name_str)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		string pos = null;
		JSONObject jt;
		if (!jsonCmd.TryGetString("pos", out pos)
			&& jsonCmd.TryGetObject("trans", out jt)) {
			pos = MakePos(jt);
		}
		if (string.IsNullOrEmpty(pos)) {
			_Log("pos or trans is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		double frame;
		if (!jsonCmd.TryGetNumber("frame", out frame)) {
			_Log("frame is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		int iframe = (int)frame;
		
		CModelHolder.CharModelInfo cmi;
		if (!castDic.TryGetValue(name_str, out cmi)) {
			_Log(name_str + " is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		int ignorei = 0;
		// frame is reused here as scratch storage; iframe already holds the frame count.
		if (jsonCmd.TryGetNumber("ignore", out frame)) {
			ignorei = (int)frame;
		}
		
		bool wait;
		if (!jsonCmd.TryGetBoolean("wait", out wait)) {
			wait = true;
		}

		if (!cmi.go.activeInHierarchy) {
			cmi.go.GetComponent<CharMecanimCtrl_c>().Reset();
			cmi.go.SetActive(true);
		}
		ADVMovePos2 movepos = cmi.go.transform.parent.gameObject.GetComponent<ADVMovePos2>();
		movepos.Set(pos, iframe, ignorei);
		if (wait) {
			ADVCore.waitFunc = delegate() {
				return movepos.IsMoving();
			};
			return false;
		}
		return true;
	}

	/// <summary>
	/// Without "name", the current camera is disabled and forgotten. With a known name, the
	/// previous camera is disabled and set to depth 0, and the new camera takes over its enabled
	/// state, or is enabled when there was no previous camera.
	/// </summary>
	protected bool CmdFunc_Camera()
	{
		string cname;
		if (!jsonCmd.TryGetString("name", out cname)) {
			if (curCam != null) {
				curCam.enabled = false;
			}
			curCam = null;
			return true;
		}
		CameraEx ctmp;
		if (camDic.TryGetValue(cname, out ctmp)) {
			bool enFl = true;
			if (curCam != null) {
				enFl = curCam.enabled;
				curCam.enabled = false;
				curCam.depth = 0.0f;
			}
			if (ctmp != null) {
				curCam = ctmp.cam;
				curCam.enabled = enFl;
			}
		} else {
			// NO CAMERA
			_Log("ADVCtrl Camera " + cname + " is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		return true;
	}
	
	#region TEXT_WIN
	/// <summary>
	/// Shows the text window over "frame" frames at 30 per second, so 15 frames is 0.5 s, which is
	/// also the default. A frame value of 0 completes at once; otherwise the command waits while
	/// the tween runs.
	/// </summary>
	private bool CmdFunc_DispTextWin()
	{
		float time = 0.5f;
		
		double frame;
		if (jsonCmd.TryGetNumber("frame", out frame)) {
			time = (float)frame * 0.033333335f;
		}
		
		textWinTwCtrl.Play(1, time);
		
		if (time == 0.0f) {
			return true;
		} else {
			ADVCore.waitFunc = delegate() {
				return textWinTwCtrl.IsExec();
			};
			return false;
		}
	}

	/// <summary>
	/// Hides the text window using the same timing rules as dispTextWin.
	/// </summary>
	private bool CmdFunc_UndispTextWin()
	{
		float time = 0.5f;
		
		double frame;
		if (jsonCmd.TryGetNumber("frame", out frame)) {
			time = (float)frame * 0.033333335f;
		}
		
		textWinTwCtrl.Play(2, time);
		
		if (time == 0.0f) {
			return true;
		} else {
			ADVCore.waitFunc = delegate() {
				return textWinTwCtrl.IsExec();
			};
			return false;
		}
	}

	/// <summary>
	/// Shows a dialogue line. The speaker label comes from "icon" (via the ParamWatcher short name)
	/// or from "nameStr". The line is "str", as a string or an array of strings. The voice and lip
	/// sync start, and the first portion is displayed. Each click shows the next portion; when
	/// TextOut returns false, the text, the name label and the lip sync are cleared and the command
	/// ends.
	/// </summary>
	protected bool CmdFunc_Text()
	{
		// もし、前の台詞の口パク中にTALKが走ったら、口パクを止める
		if (talkGO != null) {
			talkGO.SendMessage("FacialMouthStop", SendMessageOptions.DontRequireReceiver); 
			talkGO = null;
		}

		string nick_str = string.Empty;
		string name;
		jsonCmd.TryGetString("icon", out name);
		if (jsonCmd.TryGetString("icon", out name)) {
			CModelHolder.CharModelInfo cmi;
			if (castDic.TryGetValue(name, out cmi)) {
				talkGO = cmi.go;
			}
			nick_str = ParamWatcher.GetShortName(name);
		}
		// "nameStr" overrides the name derived from "icon".
		if (jsonCmd.ContainsKey("nameStr")) {
			nick_str = jsonCmd.GetString("nameStr");
		}
		labelNameArea.text = nick_str;
		name_str0 = nick_str;
		JSONValue jv;
		if (!jsonCmd.TryGetValue("str", out jv)) {
			_Log("'str' is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		if (jv.Type == JSONValueType.String) {
			textFuncWin.SetText(jv.Str);
		} else if (jv.Type == JSONValueType.Array) {
			List<object> lst = new List<object>();
			for (int i=0; i<jv.Array.Length; i++) {
				lst.Add(jv.Array[i].Str);
			}
			textFuncWin.SetText(lst);
		} else {
			_Log("str is not string nor string[]");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		// voicefn comes from the text just set. The previous voice is stopped, and the new sound
		// id is tracked so seWait can find it.
		if (!string.IsNullOrEmpty (textFuncWin.voicefn)) {
			if (!string.IsNullOrEmpty(seidDialog)) {
				SEADMan.Stop (seidDialog);
			}
			seidDialog = SEADMan.Play(textFuncWin.voicefn, SEADMan.PlayOpt.Streaming, SEADMan.soundType.ETC);

			SEIDEntry (textFuncWin.voicefn, seidDialog);
		}

		textFuncWin.TextOut(false, false);
		
		textDispWin.CreateUILabels(textFuncWin.lineLst);
		backLog.Add(textFuncWin.lineLst);
		if (talkGO != null) {
			talkGO.SendMessage("FacialMouth", textFuncWin.CountChar() * lipTimePC, SendMessageOptions.DontRequireReceiver);
		}
		
		ADVCore.waitFunc = delegate() {
			
			// finishFl is set by the click action. TextOut decides whether another portion exists;
			// if it does, ClickFunc is armed again for the next click.
			if (finishFl) {
				finishFl = false;
				
				nextBtn.Off();
				if (textFuncWin.TextOut(false, false)) {
					textDispWin.CreateUILabels(textFuncWin.lineLst);
					backLog.Add(textFuncWin.lineLst);
					ClickFunc(delegate() {
						finishFl = true;
					});
					if (talkGO != null) {
						talkGO.SendMessage("FacialMouth", textFuncWin.CountChar() * lipTimePC, SendMessageOptions.DontRequireReceiver);
					}
					return true;
				} else {
					textFuncWin.Init();
					textDispWin.Clear();
					if (talkGO != null) {
						talkGO.SendMessage("FacialMouthStop", SendMessageOptions.DontRequireReceiver);
						talkGO = null;
					}

					labelNameArea.text = string.Empty;
					return false;
				}
			} else {
				// テキストのオートスクロール終了待ち
				return true;
			}
		};
		
		// Clearing finishFl here discards any completion left over from an earlier fade or
		// selection.
		finishFl = false;
		ClickFunc(delegate() {
			finishFl = true;
		});
		return false;
	}

	/// <summary>
	/// Displays a line at once, without waiting for clicks and without adding it to backLog. The
	/// window is cleared first, and afterward ADVTextFunc.ClearLineLst empties lineLst.
	/// </summary>
	protected bool CmdFunc_Text2()
	{
		// もし、前の台詞の口パク中にTALKが走ったら、口パクを止める
		if (talkGO != null) {
			talkGO.SendMessage("FacialMouthStop", SendMessageOptions.DontRequireReceiver); 
			talkGO = null;
		}
		
		string nick_str = string.Empty;
		string name;
		if (jsonCmd.TryGetString("icon", out name)) {
			CModelHolder.CharModelInfo cmi;
			if (castDic.TryGetValue(name, out cmi)) {
				talkGO = cmi.go;
			}
			nick_str = ParamWatcher.GetShortName(name);
		}
		if (jsonCmd.ContainsKey("nameStr")) {
			nick_str = jsonCmd.GetString("nameStr");
		}
		labelNameArea.text = nick_str;
		name_str0 = nick_str;

		JSONValue jv;
		if (!jsonCmd.TryGetValue("str", out jv)) {
			_Log("'str' is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		if (jv.Type == JSONValueType.String) {
			textFuncWin.SetText(jv.Str);
		} else if (jv.Type == JSONValueType.Array) {
			List<object> lst = new List<object>();
			for (int i=0; i<jv.Array.Length; i++) {
				lst.Add(jv.Array[i].Str);
			}
			textFuncWin.SetText(lst);
		} else {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		textDispWin.Clear();
		textFuncWin.TextOut(false, false);

		if (!string.IsNullOrEmpty (textFuncWin.voicefn)) {
			if (!string.IsNullOrEmpty(seidDialog)) {
				SEADMan.Stop (seidDialog);
			}
			seidDialog = SEADMan.Play(textFuncWin.voicefn, SEADMan.PlayOpt.Streaming, SEADMan.soundType.ETC);

			SEIDEntry (textFuncWin.voicefn, seidDialog);
		}
		if (talkGO != null) {
			talkGO.SendMessage("FacialMouth", textFuncWin.CountChar() * lipTimePC, SendMessageOptions.DontRequireReceiver);
		}
		
		textDispWin.CreateUILabels(textFuncWin.lineLst);

		ADVTextFunc.ClearLineLst(textFuncWin.lineLst);
		return true;
	}
	
	/// <summary>
	/// Stops lip sync and clears the name label and the displayed text, without calling
	/// textFuncWin.Init.
	/// </summary>
	private bool CmdFunc_ClearText()
	{
		if (talkGO != null) {
			talkGO.SendMessage("FacialMouthStop", SendMessageOptions.DontRequireReceiver); 
			talkGO = null;
		}
		
		labelNameArea.text = string.Empty;
		textDispWin.Clear();
		return true;
	}
	#endregion
	#region GUIDE_WIN
	/// <summary>
	/// Shows the guide window using the same frame timing as dispTextWin.
	/// </summary>
	private bool CmdFunc_DispGuideWin()
	{
		float time = 0.5f;
		
		double frame;
		if (jsonCmd.TryGetNumber("frame", out frame)) {
			time = (float)frame * 0.033333335f;
		}
		
		guideWinTwCtrl.Play(1, time);
		
		if (time == 0.0f) {
			return true;
		} else {
			ADVCore.waitFunc = delegate() {
				return guideWinTwCtrl.IsExec();
			};
			return false;
		}
	}
	
	/// <summary>
	/// Hides the guide window using the same frame timing.
	/// </summary>
	private bool CmdFunc_UndispGuideWin()
	{
		float time = 0.5f;
		
		double frame;
		if (jsonCmd.TryGetNumber("frame", out frame)) {
			time = (float)frame * 0.033333335f;
		}
		
		guideWinTwCtrl.Play(2, time);
		
		if (time == 0.0f) {
			return true;
		} else {
			ADVCore.waitFunc = delegate() {
				return guideWinTwCtrl.IsExec();
			};
			return false;
		}
	}

	protected bool CmdFunc_SetGuide()
	{
		return CmdFunc_SetGuideCore(jsonCmd);
	}
	
	/// <summary>
	/// Shared by setGuide and imSetGuide. It finds the guide text targets for "name" and/or
	/// "bannername" and sets "text" on each one, as a string or an array. Missing targets or
	/// missing text finish without the failure callback.
	/// </summary>
	protected bool CmdFunc_SetGuideCore(JSONObject cmd)
	{
		JSONValue jn = null;
		cmd.TryGetValue("name", out jn);
		string nameid = null;
		if (jn != null) {
			nameid = jn.Str;
		}
		jn = null;
		cmd.TryGetValue("bannername", out jn);
		string bannernameid = null;
		if (jn != null) {
			bannernameid = jn.Str;
		}

		WinText[] wts = GuideWin.GetWinText(nameid, bannernameid);
		if (wts == null) {
			return true;
		}

		JSONValue jv;
		cmd.TryGetValue("text", out jv);
		if (jv == null) {
			return true;
		}
		foreach (WinText winText in wts) {
			if (jv.Type == JSONValueType.String) {
				winText.Set(jv.Str);
			} else if (jv.Type == JSONValueType.Array) {
				List<object> lst = new List<object>();
				for (int i=0; i<jv.Array.Length; i++) {
					lst.Add(jv.Array[i].Str);
				}
				winText.Set(lst, false);
			}
		}
		
		return true;
	}
	
	private bool CmdFunc_ClearGuide()
	{
		GuideWin.s_inst.winText.Clear();
		return true;
	}
	#endregion
	#region FADE
	/// <summary>
	/// Plays mode 1 of the fade controller for frame/30 seconds (0.5 s by default) and waits until
	/// CBTweenFinish or CBFinish sets finishFl.
	/// </summary>
	protected bool CmdFunc_FadeIn()
	{
		float time = 0.5f;
		
		double frame;
		if (jsonCmd.TryGetNumber("frame", out frame)) {
			time = (float)frame * 0.033333335f;
		}

		ADVCore.waitFunc = delegate() {
			return !finishFl;
		};
		finishFl = false;
		fadeCtrl.Play(1, time);
		return false;
	}
	
	/// <summary>
	/// Same as fadein but plays mode 2 of the fade controller.
	/// </summary>
	protected bool CmdFunc_FadeOut()
	{
		float time = 0.5f;
		
		double frame;
		if (jsonCmd.TryGetNumber("frame", out frame)) {
			time = (float)frame * 0.033333335f;
		}
		
		ADVCore.waitFunc = delegate() {
			return !finishFl;
		};
		finishFl = false;
		fadeCtrl.Play(2, time);
		return false;
	}
	
	/// <summary>
	/// Calls FadeIn on SceneLoader for frame/30 seconds and waits while IsFadeExec is true.
	/// </summary>
	protected bool CmdFunc_FadeInTop()
	{
		float time = 0.5f;
		
		double frame;
		if (jsonCmd.TryGetNumber("frame", out frame)) {
			time = (float)frame * 0.033333335f;
		}

		SceneLoader.s_inst.FadeIn(time);

		ADVCore.waitFunc = delegate() {
			return SceneLoader.s_inst.IsFadeExec();
		};
		
		return false;	
	}
	
	/// <summary>
	/// Calls FadeOut on SceneLoader with the same timing and wait.
	/// </summary>
	private bool CmdFunc_FadeOutTop()
	{
		float time = 0.5f;
		
		double frame;
		if (jsonCmd.TryGetNumber("frame", out frame)) {
			time = (float)frame * 0.033333335f;
		}

		SceneLoader.s_inst.FadeOut(time);

		ADVCore.waitFunc = delegate() {
			return SceneLoader.s_inst.IsFadeExec();
		};
		
		return false;	
	}
	#endregion
	#region SELECT
	/// <summary>
	/// Shows the choices in "answer" (a string or an array) on scrSelCtrl. If "question" is
	/// present, it is shown as text with a speaker taken from "icon", "nameStr" or the last text's
	/// speaker. The command waits until CBSelect sets finishFl, then clears the name label.
	/// </summary>
	private bool CmdFunc_Sel()
	{
		List<object> slst = null;
		JSONValue jv;
		if (!jsonCmd.TryGetValue("answer", out jv)) {
			_Log("'answer' is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		if (jv.Type == JSONValueType.String) {
			slst = new List<object>();
			slst.Add(jv.Str);
		} else if (jv.Type == JSONValueType.Array) {
			slst = new List<object>();
			for (int i=0; i<jv.Array.Length; i++) {
				slst.Add(jv.Array[i].Str);
			}
		} else {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		List<object> qlst = null;
		if (jsonCmd.TryGetValue("question", out jv)) {
			if (jv.Type == JSONValueType.String) {
				qlst = new List<object>();
				qlst.Add(jv.Str);
			} else if (jv.Type == JSONValueType.Array) {
				qlst = new List<object>();
				for (int i=0; i<jv.Array.Length; i++) {
					qlst.Add(jv.Array[i].Str);
				}
			} else {
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		}

		string name;
		jsonCmd.TryGetString("icon", out name);
		string[] slst2 = new string[slst.Count];
		for (int i=0; i<slst.Count; i++) {
			slst2[i] = (string) slst[i];
		}
		scrSelCtrl.Set(slst2);
		
		if (qlst != null) {
			textFuncWin.SetText(qlst);
			textFuncWin.TextOut(false, false);
			textDispWin.CreateUILabels(textFuncWin.lineLst);
			backLog.Add(textFuncWin.lineLst);
			
			string nick_str = string.Empty;
			string name2;
			if (jsonCmd.TryGetString("icon", out name2)) {
				nick_str = ParamWatcher.GetShortName(name2);
			}  else if (jsonCmd.ContainsKey("nameStr")) {
				nick_str = jsonCmd.GetString("nameStr");
			} else {
				nick_str = name_str0;
			}
			labelNameArea.text = nick_str;
		}
		
		finishFl = false;
		ADVCore.waitFunc = delegate() {
			if (finishFl) {
				labelNameArea.text = string.Empty;
				return false;
			} else {
				return true;
			}
		};
		
		return false;
	}

	#region SELECT_A
	/// <summary>
	/// Asset-based variant of sel. It passes the choices, the loaded assets, the optional select
	/// and return asset names, and "extparams" to scrSelCtrlA.SetA, and fails when SetA returns
	/// false.
	/// </summary>
	private bool CmdFunc_SelA()
	{
		string selASset;
		if (!jsonCmd.TryGetString("selectasset", out selASset)) {
			selASset = null;
		}
		string retASset;
		if (!jsonCmd.TryGetString("returnasset", out retASset)) {
			retASset = null;
		}
		List<object> slst = null;
		JSONValue jv;
		if (!jsonCmd.TryGetValue("answer", out jv)) {
			_Log("'answer' is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		if (jv.Type == JSONValueType.String) {
			slst = new List<object>();
			slst.Add(jv.Str);
		} else if (jv.Type == JSONValueType.Array) {
			slst = new List<object>();
			for (int i=0; i<jv.Array.Length; i++) {
				slst.Add(jv.Array[i].Str);
			}
		} else {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		List<object> qlst = null;
		if (jsonCmd.TryGetValue("question", out jv)) {
			if (jv.Type == JSONValueType.String) {
				qlst = new List<object>();
				qlst.Add(jv.Str);
			} else if (jv.Type == JSONValueType.Array) {
				qlst = new List<object>();
				for (int i=0; i<jv.Array.Length; i++) {
					qlst.Add(jv.Array[i].Str);
				}
			} else {
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		}

		string[] slst2 = new string[slst.Count];
		for (int i=0; i<slst.Count; i++) {
			slst2[i] = (string) slst[i];
		}

		JSONValue jvep;
		if (!jsonCmd.TryGetValue("extparams", out jvep)) {
			jvep = null;
		}

		if (!scrSelCtrlA.SetA(slst2, dicLdAS, selASset, retASset, jvep)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		if (qlst != null) {
			textFuncWin.SetText(qlst);
			textFuncWin.TextOut(false, false);
			textDispWin.CreateUILabels(textFuncWin.lineLst);
			backLog.Add(textFuncWin.lineLst);
			
			string nick_str = string.Empty;
			string name2;
			if (jsonCmd.TryGetString("icon", out name2)) {
				nick_str = ParamWatcher.GetShortName(name2);
			}  else if (jsonCmd.ContainsKey("nameStr")) {
				nick_str = jsonCmd.GetString("nameStr");
			} else {
				nick_str = name_str0;
			}
			labelNameArea.text = nick_str;
		}
		
		finishFl = false;
		ADVCore.waitFunc = delegate() {
			if (finishFl) {
				labelNameArea.text = string.Empty;
				return false;
			} else {
				return true;
			}
		};
		return false;
	}
	
	/// <summary>
	/// Completion for both choosers. It resets them, clears the text, stores the index, writes it
	/// to writer2 as "select", and sets finishFl so the waiting sel or selA ends.
	/// </summary>
	private void CBSelect(int no) {
		scrSelCtrl.Reset();
		scrSelCtrlA.Reset();
		textFuncWin.Init();
		textDispWin.Clear();
		select = no;
		ADVCore.writer2.Add("select", new JSONValue((double)select));
		finishFl = true;
	}
	#endregion

	#endregion
	#region CHARA_ANIME
	/// <summary>
	/// Runs CharAnimeCore on jsonCmd and reports failure through the callback. The command always
	/// completes at once.
	/// </summary>
	protected virtual bool CmdFunc_CharAnime()
	{
		if (!CmdFunc_CharAnimeCore(jsonCmd)) {
			ADVCore.ExecJSCallBackFalse();
		}
		return true;
	}
	
	/// <summary>
	/// Applies animation settings to a cast character, or to the guide window's character when the
	/// name is "winChar". "param" with "value" either calls SetPose (when param is "pose") or sets
	/// an Animator integer. "face", "faceShape", "faceCol" and "extraAnime" are forwarded as
	/// messages. Returns false for a missing name or character, or for a param given without a
	/// value.
	/// </summary>
	protected virtual bool CmdFunc_CharAnimeCore(JSONObject cmd)
	{
		string name_str;
		if (cmd.ContainsKey("posid")) {
			cmd.TryGetString("posid", out name_str);
		} else {
			cmd.TryGetString("name", out name_str);
		}
		if (string.IsNullOrEmpty(name_str)) {
			return false;
		}
		
		GameObject go = null;

		if (name_str == "winChar") {
			go = GuideWin.s_inst.winChar.winChar; // castDicの管理外
			if (go == null) {
				_Log("winChar is not exist");
				return false;
			}
		} else {
			if (!castDic.ContainsKey(name_str)) {
				_Log(name_str+" is not found in cast");
				return false;
			}
			go = castDic[name_str].go;
		}
		if (!go.activeInHierarchy) {
			go.GetComponent<CharMecanimCtrl_c>().Reset();
			go.SetActive(true);
		}

		string param;
		cmd.TryGetString("param", out param);
		if (!string.IsNullOrEmpty(param)) {
			double value;
			if (!cmd.TryGetNumber("value", out value)) {
				return false;
			}
			int ivalue = (int)value;
			if (param == "pose") {
				go.SendMessage("SetPose", ivalue, SendMessageOptions.DontRequireReceiver);
			} else {
				Animator anim = go.GetComponent<Animator>();
				anim.SetInteger(param, ivalue);
			}
		}
		
		string face;
		cmd.TryGetString("face", out face);
		if (!string.IsNullOrEmpty(face)) {
			go.SendMessage("Facial", face, SendMessageOptions.DontRequireReceiver);
		}

		double faceShape;
		if (cmd.TryGetNumber("faceShape", out faceShape)) {
			go.SendMessage("FacialShape", (int)faceShape, SendMessageOptions.DontRequireReceiver);
		}

		string faceCol;
		if (cmd.TryGetString("faceCol", out faceCol)) {
			go.SendMessage("SetFCAnime", faceCol, SendMessageOptions.DontRequireReceiver);
		}

		JSONValue ea;
		if (cmd.TryGetValue("extraAnime", out ea)) {
			if (ea.Type == JSONValueType.Array) {
				for (int i=0; i<ea.Array.Length; i++) {
					if (!string.IsNullOrEmpty(ea.Array[i].Str)) {
						go.SendMessage("PlayExtraAnime", ea.Array[i].Str, SendMessageOptions.DontRequireReceiver);
					}
				}
			} else if (!string.IsNullOrEmpty(ea.Str)) {
				go.SendMessage("PlayExtraAnime", ea.Str, SendMessageOptions.DontRequireReceiver);
			}
		}
		return true;
	}
	#endregion
	#region STAGE_ANIME
	/// <summary>
	/// Plays clip "aid" on the legacy Animation of a stage camera with the given name, which is
	/// checked first, or of a posDic anchor.
	/// </summary>
	private bool CmdFunc_StageAnime()
	{
		string name_str;
		jsonCmd.TryGetString("name", out name_str);
		if (string.IsNullOrEmpty(name_str)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		string anime;
		jsonCmd.TryGetString("aid", out anime);
		if (string.IsNullOrEmpty(anime)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		// camDic, posDicの二つから調べる
		Animation an = null;
		if (camDic.ContainsKey(name_str)) {
			an = camDic[name_str].cam.gameObject.GetComponent<Animation>();
		} else if (posDic.ContainsKey(name_str)) {
			an = posDic[name_str].gameObject.GetComponent<Animation>();
		} else {
			_Log (name_str + " is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		if (an == null) {
			_Log (name_str + " don't have animation");
			ADVCore.ExecJSCallBackFalse();
		} else {
			an.Play(anime);
		}
		return true;
	}
	#endregion
	#region SET_CAD
	/// <summary>
	/// Passes "cadset" (empty when absent) to the character's CADSetlist, if it has one.
	/// </summary>
	protected virtual bool CmdFunc_SetCAD()
	{
		string name_str;
		if (jsonCmd.ContainsKey("posid")) {
			jsonCmd.TryGetString("posid", out name_str);
		} else {
			jsonCmd.TryGetString("name", out name_str);
		}
		if (string.IsNullOrEmpty(name_str)) {
			ADVCore.ExecJSCallBackFalse();
			return false;
		}
		string cadset = null;
		jsonCmd.TryGetString("cadset", out cadset);
		if (cadset == null) {
			cadset = string.Empty;
		}
		
		if (!castDic.ContainsKey(name_str)) {
			ADVCore.ExecJSCallBackFalse();
			return false;
		}
		
		GameObject go = castDic[name_str].go;
		if (!go.activeInHierarchy) {
			go.GetComponent<CharMecanimCtrl_c>().Reset();
			go.SetActive(true);
		}
		CADSetlist cl = go.GetComponent<CADSetlist>();
		if (cl != null) {
			cl.Set(cadset);
		}
		
		return true;
	}
	#endregion
	/// <summary>
	/// Waits "frame"/30 seconds; "frame" is truncated to an integer first, so 45.7 becomes 45
	/// frames, which is 1.5 s. The delegate subtracts Time.deltaTime on each call and ends when the
	/// remainder reaches zero.
	/// </summary>
	protected bool CmdFunc_Wait()
	{
		double time;
		if (!jsonCmd.TryGetNumber("frame", out time)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		int frame = (int) time;
		waitTime = (float)frame / 30.0f;
		ADVCore.waitFunc = delegate() {
			waitTime -= Time.deltaTime;
			return waitTime > 0.0f;
		};
		return false;
	}
	
	/// <summary>
	/// A local flag is used, so finishFl keeps whatever value it had.
	/// </summary>
	private bool CmdFunc_Click()
	{
		// 完了していないのにJSにコールバックが帰ると困る
		bool _finishFl = false;
		ClickFunc(delegate() {
			_finishFl = true;
		});
		ADVCore.waitFunc = delegate() {
			return !_finishFl;
		};
		return false;
	}

	#region CLICK
	/// <summary>
	/// Arms the advance button. A later call replaces the pending action.
	/// </summary>
	public void ClickFunc(System.Action act)
	{
		click_act = act;
		nextBtn.On(CBClick);
	}

	/// <summary>
	/// The action is cleared before it runs, so it can call ClickFunc again, as the text command
	/// does for its next portion.
	/// </summary>
	protected void CBClick(System.Object obj)
	{
		nextBtn.Off();
		System.Action act = click_act;
		click_act = null;
		if (act != null) {
			act();
		}
	}
	#endregion

	#region CHARA_PARAM_SEND
	/// <summary>
	/// Writes the ParamWatcher.charas record for "cid" as "data", or null when the record is
	/// absent. ADVCtrl.target is set only when the record is found.
	/// </summary>
	private bool CmdFunc_SendCParam()
	{
		string cid;
		jsonCmd.TryGetString("cid", out cid);
		if (string.IsNullOrEmpty(cid)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		JSONObject jo;
		if (ParamWatcher.charas.TryGetObject(cid, out jo)) {
			ADVCtrl.target = cid;
			ADVCore.writer2.Add("data", jo);
		} else {
			ADVCore.writer2.Add("data", new JSONValue(JSONValueType.Null));
		}
		return true;
	}
	private bool CmdFunc_SendPParam()
	{
		JSONObject jo = CmdFunc_SendPParam_SetData();
		ADVCore.writer2.Add("data", jo);
		return true;
	}
	/// <summary>
	/// Builds a copy of the player record and adds friend status, shiftSeconds 0, a copy of the
	/// story (or null) and the API version as a number. int.Parse throws if
	/// NetworkConfig.APIVersion is not an integer string.
	/// </summary>
	public JSONObject CmdFunc_SendPParam_SetData()
	{
		JSONObject jo = new JSONObject(ParamWatcher.player);
		jo.Add("FriendStatus", ParamWatcher.friendStatus);
		jo.Add("shiftSeconds", 0.0);
		if (ParamWatcher.story != null) {
			jo.Add("story", new JSONObject(ParamWatcher.story));
		} else {
			jo.Add("story", new JSONValue(JSONValueType.Null));			
		}
		jo.Add("api_version", (double)(int.Parse(NetworkConfig.APIVersion)));
		return jo;
	}
	#endregion
	#region EXP_RESULT
	/// <summary>
	/// Shows or hides experience display idx ("on" defaults to true) and sets nextBtn.bDisp to the
	/// opposite of "on".
	/// </summary>
	protected bool CmdFunc_DispExp()
	{
		int _idx;
		double di;
		if (jsonCmd.TryGetNumber("idx", out di)) {
			_idx = (int) di;
		} else {
			_Log("idx is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		bool on;
		if (!jsonCmd.TryGetBoolean("on", out on)) {
			on = true;
		}
		nextBtn.bDisp = !on;
		expResultMan.DispExp(_idx, on);
		
		return true;
	}
	
	/// <summary>
	/// Moves experience display idx; "x" and "y" default to 0.
	/// </summary>
	protected bool CmdFunc_SetExpPos()
	{
		int _idx;
		double di;
		if (jsonCmd.TryGetNumber("idx", out di)) {
			_idx = (int) di;
		} else {
			_Log("idx is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		float x;
		if (jsonCmd.TryGetNumber("x", out di)) {
			x = (float) di;
		} else {
			x = 0.0f;
		}
		float y;
		if (jsonCmd.TryGetNumber("y", out di)) {
			y = (float) di;
		} else {
			y = 0.0f;
		}
		Vector3 pos = new Vector3(x, y, 0.0f);
		expResultMan.SetExpPos(_idx, pos);
		
		return true;
	}
	
	protected bool CmdFunc_SetLevelUpPos()
	{
		int _idx;
		double di;
		if (jsonCmd.TryGetNumber("idx", out di)) {
			_idx = (int) di;
		} else {
			_Log("idx is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		float x;
		if (jsonCmd.TryGetNumber("x", out di)) {
			x = (float) di;
		} else {
			x = 0.0f;
		}
		float y;
		if (jsonCmd.TryGetNumber("y", out di)) {
			y = (float) di;
		} else {
			y = 0.0f;
		}
		Vector3 pos = new Vector3(x, y, 0.0f);
		expResultMan.SetLevelUpPos(_idx, pos);
		
		return true;
	}

	/// <summary>
	/// Requires "idx", "current" and "reward". A missing "name" passes null.
	/// </summary>
	protected bool CmdFunc_SetExpValues()
	{
		int _idx;
		double di;
		if (jsonCmd.TryGetNumber("idx", out di)) {
			_idx = (int) di;
		} else {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		// null,""ならページ表示用
		string charaName;
		if (!jsonCmd.TryGetString("name", out charaName)) {
			charaName = null;
		}
		
		int current;
		if (jsonCmd.TryGetNumber("current", out di)) {
			current = (int) di;
		} else {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		int reward;
		if (jsonCmd.TryGetNumber("reward", out di)) {
			reward = (int) di;
		} else {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		expResultMan.SetExpValues(_idx, charaName, current, reward);
		return true;
	}
	
	protected bool CmdFunc_DispMVP()
	{
		int _idx;
		double dx;
		if (jsonCmd.TryGetNumber("idx", out dx)) {
			_idx = (int) dx;
		} else {
			_Log("idx is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		// チェックマーク表示
		bool on;
		if (!jsonCmd.TryGetBoolean("on", out on)) {
			on = true;
		}
		expResultMan.DispMVP(_idx, on);
		
		return true;
	}
	
	/// <summary>
	/// Starts the counter for idx over frame/30 seconds, or 1.5 s when "frame" is absent; 45 frames
	/// gives the same 1.5 s.
	/// </summary>
	protected bool CmdFunc_StartExpUp()
	{
		int _idx;
		double di;
		if (jsonCmd.TryGetNumber("idx", out di)) {
			_idx = (int) di;
		} else {
			_Log("idx is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		float seconds;
		if (jsonCmd.TryGetNumber("frame", out di)) {
			seconds = (float) di / 30.0f;
		} else {
			seconds = 1.5f;
		}
		
		expResultMan.StartCounter(_idx, seconds);
		
		return true;
	}
	
	/// <summary>
	/// Waits while expResultMan reports that it is running.
	/// </summary>
	protected bool CmdFunc_WaitExp()
	{
		ADVCore.waitFunc = delegate() {
			return expResultMan.IsExec();
		};
		
		return false;
	}
	#endregion
	#region CHARA_FADE
	protected bool CmdFunc_FadeInChara()
	{
		return FadeChara(true);
	}
	
	protected bool CmdFunc_FadeOutChara()
	{
		return FadeChara(false);
	}

	/// <summary>
	/// Resolves the target ("posid" before "name", or "winChar" for the guide character) and fades
	/// it through FadeCore.
	/// </summary>
	private bool FadeChara(bool b_in)
	{
		string name_str;
		if (jsonCmd.ContainsKey("posid")) {
			jsonCmd.TryGetString("posid", out name_str);
		} else {
			jsonCmd.TryGetString("name", out name_str);
		}
		if (string.IsNullOrEmpty(name_str)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		GameObject go = null;
		
		if (name_str == "winChar") {
			go = GuideWin.s_inst.winChar.winChar; // castDicの管理外
			if (go == null) {
				_Log("winChar is not exist");
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		} else {
			if (!castDic.ContainsKey(name_str)) {
				_Log(name_str+" is not found in cast");
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
			go = castDic[name_str].go;
		}
		
		return FadeCore(go, b_in);
	}

	/// <summary>
	/// Fades through the ADVMovePos2 on the object's parent over frame/30 seconds, 1 s by default.
	/// Unlike movepos, "wait" defaults to false here, so without it the command completes while the
	/// fade is still running.
	/// </summary>
	private bool FadeCore(GameObject go, bool b_in)
	{
		float time;
		double frame;
		if (jsonCmd.TryGetNumber("frame", out frame)) {
			time = (float)frame / 30f;
		} else {
			time = 1.0f;	// 標準が30FPSと仮定
		}
		if (!go.activeInHierarchy) {
			CharMecanimCtrl_c cmc0 = go.GetComponent<CharMecanimCtrl_c> ();
			if (cmc0 != null) {
				cmc0.Reset ();
			}
			go.SetActive(true);
		}
		ADVMovePos2 amp = go.transform.parent.GetComponent<ADVMovePos2>();
		amp.Fade(b_in, time);
		bool wait;
		jsonCmd.TryGetBoolean("wait", out wait);
		if (wait) {
			ADVCore.waitFunc = delegate() {
				return amp.IsFade();
			};
		} else {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Waits while any cast character's holder is still fading. Holders without ADVMovePos2 are
	/// skipped.
	/// </summary>
	protected bool CmdFunc_FadeCharaWait()
	{
		ADVCore.waitFunc = delegate() {
			ADVMovePos2 amp;
			foreach (KeyValuePair<string, CModelHolder.CharModelInfo> pair in castDic) {
				amp = pair.Value.go.transform.parent.GetComponent<ADVMovePos2>();
				if (amp == null) {
					continue;
				} else if (amp.IsFade()) {
					return true;
				}
			}
			return false;
		};
		return false;
	}
	#endregion
	#region BGM & SE
	/// <summary>
	/// Plays the BGM "name" at "volume" (1 by default). With "callBack" true, it registers a
	/// completion callback that evaluates UnityCallBack with the command's id and result true in
	/// the web view.
	/// </summary>
	private bool CmdFunc_BGM()
	{
		float volume;
		double di;
		if (jsonCmd.TryGetNumber("volume", out di)) {
			volume = (float) di;
		} else {
			volume = 1.0f;
		}
		string name;
		if (jsonCmd.TryGetString("name", out name)) {
			string seid = SEADMan.PlayBGMDirect(name);
			SEADMan.SetVolume(seid, volume);
			
			bool fl;
			jsonCmd.TryGetBoolean("callBack", out fl);
			if (fl) {
				double id;
				jsonCmd.TryGetNumber("id", out id);
				long idi = (long) id;
				SEADMan.SetCallBack(seid, () => {
					JSONObject jo = new JSONObject();
					jo.Add("id", (double)idi);
					jo.Add("result", true);
					string js = "UnityCallBack(" + jo.ToString() + ");";
					if (ADVCore.webview != null) {
						ADVCore.webview.EvaluateJS(js);
					}
					jo.Clear();
				});
				// 再度コールバックしない
				jsonCmd["callBack"].Boolean = false;
			}
		} else {
			_Log("'name' is not exist");
			ADVCore.ExecJSCallBackFalse();
		}
		return true;
	}
	
	private bool CmdFunc_StopBGM()
	{
		SEADMan.StopBGM();
		return true;
	}
	
	/// <summary>
	/// Plays "name" from the registered entries, or streams it directly when it is not registered.
	/// It records the sound id in lstSEID for seWait, and supports the same completion callback as
	/// bgm.
	/// </summary>
	private bool CmdFunc_SE()
	{
		float volume;
		double di;
		if (jsonCmd.TryGetNumber("volume", out di)) {
			volume = (float) di;
		} else {
			volume = 1.0f;
		}
		string name;
		if (jsonCmd.TryGetString("name", out name)) {
			string seid;
			if (SEADMan.entries.ContainsKey(name)) {
				seid = SEADMan.Play(name, SEADMan.PlayOpt.None, SEADMan.soundType.ETC);
			} else {
				seid = SEADMan.PlayStreamDirect(name, SEADMan.soundType.ETC);
			}
			SEIDEntry (name, seid);
			SEADMan.SetVolume(seid, volume);

			bool fl;
			jsonCmd.TryGetBoolean("callBack", out fl);
			if (fl) {
				double id;
				jsonCmd.TryGetNumber("id", out id);
				long idi = (long) id;
				SEADMan.SetCallBack(seid, () => {
					JSONObject jo = new JSONObject();
					jo.Add("id", (double)idi);
					jo.Add("result", true);
					string js = "UnityCallBack(" + jo.ToString() + ");";
					if (ADVCore.webview != null) {
						ADVCore.webview.EvaluateJS(js);
					}
					jo.Clear();
				});
				// 再度コールバックしない
				jsonCmd["callBack"].Boolean = false;
			}
		} else {
			_Log("'name' is not exist");
			ADVCore.ExecJSCallBackFalse();
		}
		return true;
	}

	/// <summary>
	/// Looks up the oldest tracked sound with the same file name and, if it is still playing, waits
	/// until SEADMan no longer knows that id. An untracked name completes at once.
	/// </summary>
	protected bool CmdFunc_WaitSE()
	{
		string seName;
		if (!jsonCmd.TryGetString("name", out seName)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		string seid =  FindSEIDofName(seName);
		if (string.IsNullOrEmpty (seid)) {
			return true;
		}

		if (SEADMan.IsExist(seid)) {
			ADVCore.waitFunc = delegate() {
				return SEADMan.IsExist(seid); 
			};
		}
		return false;
	}
	#endregion
	
	private bool CmdFunc_DebugLog()
	{
		string strLog;
		jsonCmd.TryGetString("text", out strLog);
		if (strLog != null) {
			_Log("JS Log: " + strLog);
		}
		return true;
	}

	/// <summary>
	/// Attaches a displayed prop to a character's linker point. It looks directly under LdASPanel
	/// for "&lt;asset object name&gt;[_mark]_top", the holder created by dispPropAsset, moves it
	/// under the linker with an identity local transform, and switches it to the character's layer.
	/// </summary>
	protected bool CmdFunc_LinkAsset()
	{
		string name_str;
		if (!jsonCmd.TryGetString("name", out name_str)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		if (!castDic.ContainsKey(name_str)) {
			_Log(name_str + " is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		string asset_name;
		if (!jsonCmd.TryGetString("asset", out asset_name)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		GameObject aGO;
		if (!dicLdAS.TryGetValue(asset_name, out aGO)) {
			_Log(asset_name + " is not found in LoadedAsset");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		string linker_name;
		if (!jsonCmd.TryGetString("linker", out linker_name)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		string mark = string.Empty;
		// mark becomes "_<mark>". For example, mark "L" with asset object "hat" gives the holder
		// name "hat_L_top".
		if (jsonCmd.TryGetString("mark", out mark)) {
			mark = "_" + mark;
		} else {
			mark = string.Empty;
		}
		
		GameObject charGO = castDic[name_str].go;
		CharLinker cl = charGO.GetComponentInChildren<CharLinker>();
		if (cl != null) {
			GameObject go2 = cl.GetLinker(linker_name);
			if (go2 != null) {
				GameObject go3 = LdASPanel.gameObject.transform.FindChild(aGO.name + mark + "_top").gameObject;
				go3.transform.parent = go2.transform;
				go3.transform.localPosition = Vector3.zero;
				go3.transform.localRotation = Quaternion.identity;
				go3.transform.localScale = Vector3.one;
				BUtil.MoveToLayer(go3.transform, charGO.layer);
			}
		}
		return true;
	}
	
	/// <summary>
	/// Moves matching children of the linker back under LdASPanel with identity transforms and the
	/// panel's layer. A child matches when its name is the asset name, the "[_mark]_top" holder
	/// name, or the asset name followed by "(Clone)".
	/// </summary>
	protected bool CmdFunc_UnlinkAsset()
	{
		string name_str;
		if (!jsonCmd.TryGetString("name", out name_str)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		if (!castDic.ContainsKey(name_str)) {
			_Log(name_str + " is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		string asset_name;
		if (!jsonCmd.TryGetString("asset", out asset_name)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		string linker_name;
		if (!jsonCmd.TryGetString("linker", out linker_name)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		string mark = string.Empty;
		if (jsonCmd.TryGetString("mark", out mark)) {
			mark = "_" + mark;
		} else {
			mark = string.Empty;
		}
		
		GameObject charGO = castDic[name_str].go;
		CharLinker cl = charGO.GetComponentInChildren<CharLinker>();
		if (cl != null) {
			GameObject go2 = cl.GetLinker(linker_name);
			if (go2 != null) {
				foreach (Transform child in go2.transform) {
					if (child.name.CompareTo(asset_name) == 0 ||
					    child.name.CompareTo(asset_name + mark + "_top") == 0 ||
					    child.name.CompareTo(asset_name + "(Clone)") == 0) {
						child.parent = LdASPanel.transform;
						child.localPosition = Vector3.zero;
						child.localRotation = Quaternion.identity;
						child.localScale = Vector3.one;
						BUtil.MoveToLayer(child, LdASPanel.gameObject.layer);
					}
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Instantiates a loaded asset under a new "&lt;name&gt;[_mark]_top" holder on LdASPanel. It
	/// keeps the prefab's local transform and moves every child to the panel's layer. The instance
	/// is registered as name plus "_mark", so copies with different marks can coexist.
	/// </summary>
	private bool CmdFunc_DispPropAsset()
	{
		if (this == null)
			return true;
		
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		GameObject go;
		if (!dicLdAS.TryGetValue(name, out go)) {
			_Log(name + " is not found in LoadedAsset");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		string mark = string.Empty;
		if (jsonCmd.TryGetString("mark", out mark)) {
			mark = "_" + mark;
		} else {
			mark = string.Empty;
		}
		
		GameObject go0 = new GameObject(go.name + mark + "_top");
		go0.transform.parent = LdASPanel.transform;
		go0.transform.localPosition = Vector3.zero;
		go0.transform.localRotation = Quaternion.identity;
		go0.transform.localScale = Vector3.one;
		go0.layer = LdASPanel.gameObject.layer;
		GameObject go1 = GameObject.Instantiate(go) as GameObject;
		Vector3 lpos = go1.transform.localPosition;
		Quaternion lrot = go1.transform.localRotation;
		Vector3 lscale = go1.transform.localScale;
		go1.transform.parent = go0.transform;
		go1.transform.localPosition = lpos;
		go1.transform.localRotation = lrot;
		go1.transform.localScale = lscale;
		Transform[] ffs = go1.GetComponentsInChildren<Transform>();
		if (ffs != null) {
			foreach (Transform ff in ffs) {
				ff.gameObject.layer = LdASPanel.gameObject.layer;
			}
		}
		name += mark;

		if (dicDispLdAS.ContainsKey(name)) {
			dicDispLdAS.Remove(name);
		}
		dicDispLdAS.Add(name, go1);
		
		bool wait;
		if (!jsonCmd.TryGetBoolean("wait", out wait)) {
			wait = true;
		}
		if (wait) {
			ADVCore.waitFunc = delegate() {
				return go0 == null;
			};
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Destroys the "_top" holder of a prop instance, or the instance itself when its parent is not
	/// such a holder. With "wait" (default true) the command holds until the instance no longer
	/// exists.
	/// </summary>
	private bool CmdFunc_UndispPropAsset()
	{
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		string mark = string.Empty;
		if (jsonCmd.TryGetString("mark", out mark)) {
			mark = "_" + mark;
		} else {
			mark = string.Empty;
		}
		
		// The lookup key must match the one dispPropAsset registered: name plus "_mark".
		name = name + mark;

		GameObject go0;
		if (!dicDispLdAS.TryGetValue(name, out go0)) {
			_Log(name + mark + " is not found in DispLoadedAsset");
			return true;
		}
		
		GameObject go = go0.transform.parent.gameObject;
		if (go.name.EndsWith("_top")) {
			Destroy(go);
		} else {
			Destroy(go0);
		}
		
		bool wait;
		if (!jsonCmd.TryGetBoolean("wait", out wait)) {
			wait = true;
		}
		if (wait) {
			ADVCore.waitFunc = delegate() {
				return go0 != null;
			};
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Downloads a prefab into dicLdAS under "name" and waits for it. A name that is already loaded
	/// completes at once.
	/// </summary>
	private bool CmdFunc_LoadAsset()
	{
		
		string name_str;
		if (!jsonCmd.TryGetString("name", out name_str)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		if (dicLdAS.ContainsKey(name_str)) {
			return true;
		}
		bool fl = true;
		ADVCore.waitFunc = delegate() {
			return fl;
		};
		StartCoroutine(Download(name_str, delegate(Object obj) {
			dicLdAS.Add(name_str, obj as GameObject);
			fl = false;
		}));
		return false;
	}
	
	/// <summary>
	/// Instantiates a loaded asset under a "&lt;name&gt;_top" holder on LdASPanel, moves every
	/// child to the panel's layer, starts group 1 via PlayGroup, and registers the instance under
	/// "name". With "wait" (default true) the command waits on the instance's tween. If both
	/// TweenCtrl2 and TweenCtrl2n are present, the TweenCtrl2n check is installed last and replaces
	/// the other.
	/// </summary>
	private bool CmdFunc_DispAsset()
	{
		if (this == null) {
			return true;
		}
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		GameObject go;
		if (!dicLdAS.TryGetValue(name, out go)) {
			_Log(name + " is not found in LoadedAsset");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		GameObject go0 = new GameObject(go.name + "_top");
		go0.transform.parent = LdASPanel.transform;
		go0.transform.localPosition = Vector3.zero;
		go0.transform.localRotation = Quaternion.identity;
		go0.transform.localScale = Vector3.one;
		go0.layer = LdASPanel.gameObject.layer;
		GameObject go1 = GameObject.Instantiate(go) as GameObject;
		Vector3 lpos = go1.transform.localPosition;
		Quaternion lrot = go1.transform.localRotation;
		Vector3 lscale = go1.transform.localScale;
		go1.transform.parent = go0.transform;
		go1.transform.localPosition = lpos;
		go1.transform.localRotation = lrot;
		go1.transform.localScale = lscale;
		Transform[] ffs = go1.GetComponentsInChildren<Transform>();
		if (ffs != null) {
			foreach (Transform ff in ffs) {
				ff.gameObject.layer = LdASPanel.gameObject.layer;
			}
		}

		go1.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver);
		if (dicDispLdAS.ContainsKey(name)) {
			dicDispLdAS.Remove(name);
		}
		dicDispLdAS.Add(name, go1);
		
		bool wait;
		if (!jsonCmd.TryGetBoolean("wait", out wait)) {
			wait = true;
		}
		if (wait) {
			{
				TweenCtrl2 tw2 = go1.GetComponent<TweenCtrl2>();
				if (tw2 != null) {
					ADVCore.waitFunc = delegate() {
						return tw2.IsExec();
					};
				}
			}
			{
				TweenCtrl2n tw2n = go1.GetComponent<TweenCtrl2n>();
				if (tw2n != null) {
					ADVCore.waitFunc = delegate() {
						return tw2n.IsExec();
					};
				}
			}
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Sends "&lt;no&gt;,&lt;object&gt;" to PlayGroupOne on a displayed asset; for example, no 2
	/// and object "star" give "2,star". With "wait" (default true) it waits on the asset's
	/// TweenCtrl2n. An unknown name completes without the failure callback.
	/// </summary>
	private bool CmdFunc_PlayGroupAsset()
	{
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		string objName;
		if (!jsonCmd.TryGetString("object", out objName)) {
			_Log("object is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		double dno;
		if (!jsonCmd.TryGetNumber("no", out dno)) {
			_Log("no is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		GameObject go;
		if (!dicDispLdAS.TryGetValue(name, out go)) {
			_Log(name + " is not found in PlayGroupAsset");
			return true;
		}
		
		string str2;
		str2 = string.Empty + (int)dno + "," + objName;
		go.SendMessage("PlayGroupOne", str2, SendMessageOptions.DontRequireReceiver);

		bool wait;
		if (!jsonCmd.TryGetBoolean("wait", out wait)) {
			wait = true;
		}
		if (wait) {
			TweenCtrl2n tw2n = go.GetComponent<TweenCtrl2n>();
			if (tw2n != null) {
				ADVCore.waitFunc = delegate() {
					return tw2n.IsExec();
				};
			}
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Sets the text of every UILabel under the displayed asset whose object name equals "label".
	/// </summary>
	private bool CmdFunc_SetLabelTextAsset()
	{
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		string lblName;
		if (!jsonCmd.TryGetString("label", out lblName)) {
			_Log("label is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		string text;
		if (!jsonCmd.TryGetString("text", out text)) {
			_Log("text is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		GameObject go;
		if (!dicDispLdAS.TryGetValue(name, out go)) {
			_Log(name + " is not found in SetLabelTextAsset");
			return true;
		}
		UILabel[] labels = go.GetComponentsInChildren<UILabel>();
		if (labels == null) {
			_Log("UILabel is not found in SetLabelTextAsset");
			return true;
		}
		foreach (UILabel l in labels) {
			if (l.name == lblName) {
				l.text = text;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Lifts the instance out of its "_top" holder up to the holder's parent, destroys the holder,
	/// and sends PlayGroup 3 to the instance. With "wait" (default true) the command holds until
	/// the instance no longer exists, after which Update drops its entry.
	/// </summary>
	private bool CmdFunc_UndispAsset()
	{
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		GameObject go0;
		if (!dicDispLdAS.TryGetValue(name, out go0)) {
			_Log(name + " is not found in DispLoadedAsset");
			return true;
		}
		
		GameObject go = go0.transform.parent.gameObject;
		go0.transform.parent = go.transform.parent;
		Destroy(go);
		
		go0.SendMessage("PlayGroup", 3, SendMessageOptions.DontRequireReceiver);
		
		bool wait;
		if (!jsonCmd.TryGetBoolean("wait", out wait)) {
			wait = true;
		}
		if (wait) {
			ADVCore.waitFunc = delegate() {
				return go0 != null;
			};
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Destroys the loaded prefab and removes it from dicLdAS. Instances already on display stay in
	/// dicDispLdAS.
	/// </summary>
	private bool CmdFunc_UnloadAsset()
	{
		string name_str;
		if (!jsonCmd.TryGetString("name", out name_str)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		GameObject go;
		if (!dicLdAS.TryGetValue(name_str, out go)) {
			_Log(name_str + " is not found in LoadedAsset");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		DestroyImmediate(go, true);
		dicLdAS.Remove(name_str);
		
		Resources.UnloadUnusedAssets();
		
		return true;
	}
	
	/// <summary>
	/// Waits while the displayed asset's TweenCtrl2 runs. The wait ends once the object or the
	/// component is gone, and an unknown name completes at once.
	/// </summary>
	private bool CmdFunc_WaitAsset()
	{
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		GameObject go = null;
		if (!dicDispLdAS.TryGetValue(name, out go)) {
			return true;
		}
		TweenCtrl2 tw2 = go.GetComponent<TweenCtrl2>();
		ADVCore.waitFunc = delegate() {
			if (go == null || tw2 == null) {
				return false;
			}
			return tw2.IsExec();
		};
		return false;
	}

	/// <summary>
	/// Sets "x", "y" (default 0) and "sx", "sy" (default 1) on the instance's parent holder, with z
	/// position 0 and z scale 1.
	/// </summary>
	private bool CmdFunc_SetAssetPos()
	{
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		GameObject go = null;
		if (!dicDispLdAS.TryGetValue(name, out go)) {
			_Log(name + " is not found in DisplayingLoadedAsset");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		double x;
		float fx;
		if (jsonCmd.TryGetNumber("x", out x)) {
			fx = (float) x;
		} else {
			fx = 0.0f;
		}
		double y;
		float fy;
		if (jsonCmd.TryGetNumber("y", out y)) {
			fy = (float)y;
		} else {
			fy = 0.0f;
		}
		double sx;
		float fsx;
		if (jsonCmd.TryGetNumber("sx", out sx)) {
			fsx = (float)sx;
		} else {
			fsx = 1.0f;
		}
		double sy;
		float fsy;
		if (jsonCmd.TryGetNumber("sy", out sy)) {
			fsy = (float)sy;
		} else {
			fsy = 1.0f;
		}
		Vector3 lpos = new Vector3(fx, fy, 0.0f);
		Vector3 lscale = new Vector3(fsx, fsy, 1.0f);
		go.transform.parent.localPosition = lpos;
		go.transform.parent.localScale = lscale;
		
		return true;
	}
	
	/// <summary>
	/// Creates a named label under LdASPanel at x, y. "w" and "h" default to -1. "pivot" accepts
	/// right or left, and any other value centres. "fit" defaults to true for SetText, and "disp"
	/// toggles the label's back object.
	/// </summary>
	private bool CmdFunc_DispLabel()
	{
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		if (dicAdvLabel.ContainsKey(name)) {
			_Log(name + " was used yet");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		GameObject go = GameObject.Instantiate(advLabel) as GameObject;
		go.name = name;
		double x;
		float fx;
		if (jsonCmd.TryGetNumber("x", out x)) {
			fx = (float)x;
		} else {
			fx = 0.0f;
		}
		double y;
		float fy;
		if (jsonCmd.TryGetNumber("y", out y)) {
			fy = (float)y;
		} else {
			fy = 0.0f;
		}
		Vector3 lpos = new Vector3(fx, fy, 0.0f);
		go.transform.parent = LdASPanel.transform;
		go.transform.localPosition = lpos;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		dicAdvLabel.Add(name, go);
		
		ADVLabel l = go.GetComponent<ADVLabel>();
		
		double ww;
		int iw = -1;
		if (jsonCmd.TryGetNumber("w", out ww)) {
			iw = (int)ww;
		}
		
		double wh;
		int ih = -1;
		if (jsonCmd.TryGetNumber("h", out wh)) {
			ih = (int)wh;
		}
		
		l.SetSize(iw, ih);
		
		string pivot;
		
		if (jsonCmd.TryGetString("pivot", out pivot)) {
			UIWidget.Pivot up;
			switch (pivot) {
			case "right":
				up = UIWidget.Pivot.Right;
				break;
			case "left":
				up = UIWidget.Pivot.Left;
				break;
			default:
				up = UIWidget.Pivot.Center;
				break;
			}
			l.SetLabelPivot(up);
		}
		
		bool fl;
		if (!jsonCmd.TryGetBoolean("fit", out fl)) {
			fl = true;
		}
		
		JSONValue jv = null;
		if (jsonCmd.TryGetValue("text", out jv)) {
			l.SetText(jv, fl);
		}
		
		bool bdisp = true;
		if (jsonCmd.TryGetBoolean("disp", out bdisp)) {
			l.back.gameObject.SetActive(bdisp);
		}
		
		return true;
	}
	
	/// <summary>
	/// Destroys the named label and frees its name for a later dispLabel.
	/// </summary>
	private bool CmdFunc_UndispLabel()
	{
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			_Log("name is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		GameObject go = null;
		if (!dicAdvLabel.TryGetValue(name, out go)) {
			_Log(name + " is not found in AdvLabel");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		Destroy(go);
		dicAdvLabel.Remove(name);
		
		return true;
	}
	#region SELCHARA
	/// <summary>
	/// Lets the player pick a cast character by touching it, with an optional "question" shown as
	/// in sel. The wait polls Exec_SelCharaTouch; once that returns false, the cid and any part go
	/// to writer2, CSTouched is set, and the text is cleared.
	/// </summary>
	private bool CmdFunc_SelChara()
	{
		JSONValue jv;
		List<object> qlst = null;
		if (jsonCmd.TryGetValue("question", out jv)) {
			if (jv.Type == JSONValueType.String) {
				qlst = new List<object>();
				qlst.Add(jv.Str);
			} else if (jv.Type == JSONValueType.Array) {
				qlst = new List<object>();
				for (int i = 0; i < jv.Array.Length; i++) {
					qlst.Add(jv.Array[i].Str);
				}
			}
		}
		if (qlst != null) {
			textFuncWin.SetText(qlst);
			textFuncWin.TextOut(false, false);
			textDispWin.CreateUILabels(textFuncWin.lineLst);
			backLog.Add(textFuncWin.lineLst);
			
			string nick_str = string.Empty;
			string name2;
			if (jsonCmd.TryGetString("icon", out name2)) {
				nick_str = ParamWatcher.GetShortName(name2);
			}
			if (jsonCmd.ContainsKey("nameStr")) {
				nick_str = jsonCmd.GetString("nameStr");
			}
			labelNameArea.text = nick_str;
		}

		Init_SelCharaTouch();
		ADVCore.waitFunc = delegate() {
			if (!Exec_SelCharaTouch()) {
				CSTouched = true;
				ADVCore.writer2.Add("select", new JSONValue(touch_cid));
				if (!string.IsNullOrEmpty(touch_part)) {
					ADVCore.writer2.Add("part", new JSONValue(touch_part));
				}
				labelNameArea.text = string.Empty;
				textFuncWin.Init();
				textDispWin.Clear();
				return false;
			}
			return true;
		};
		return false;
	}

	/// <summary>
	/// Resets the touch state before a new selection. touch_cid and touch_part start as null.
	/// </summary>
	private void Init_SelCharaTouch()
	{
		b_touch = false;
		b_rcv_touch = false;
		touch_cid = null;
		touch_part = null;
		CSTouched = false;
	}

	/// <summary>
	/// Returns false when a selection is ready. While touchIgnore is set or a dialog background is
	/// open, input is ignored and a received selection is discarded. A press whose ray hits a cast
	/// character stores its name and part and ends the selection on that frame; any other press
	/// keeps the wait going.
	/// </summary>
	private bool Exec_SelCharaTouch()
	{
		if (touchIgnore || MsgDlg.IsBgOpening()) {
			b_rcv_touch = false;
			return true;
		}
		
		if (b_rcv_touch) {
			return false;
		}
		
		if (!b_touch) {
			if (Input.GetMouseButtonDown(0)) {
				Vector3 pos = GetTouchPos();
				DispTouchEffect(pos, touchEF);
				string part = null;
				GameObject co = GetTouchChara(curCam, pos, ref part);
				if (co != null) {
					string n = co.name;
					// 人物を選んだ場合は名前が定義されている
					if (castDic.ContainsKey(n)) {
						touch_cid = n;
						if (!string.IsNullOrEmpty(part)) {
							touch_part = part;
						}
						b_touch = true;
						return false;
					}
				}
			}
		} else {
			if (Input.GetMouseButtonUp(0)) {
				if (!string.IsNullOrEmpty(touch_cid)) {
					return false;
				}
				b_touch = false;
			} else {
				string part = null;
				GameObject co = GetTouchChara(curCam, ref part);
				if (co != null) {
					string n = co.name;
					if (touch_cid != n) {
						touch_cid = null;
						b_touch = false; // cancel
						if (!string.IsNullOrEmpty(part)) {
							touch_part = part;
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Supplies a selection without touch. The next poll of Exec_SelCharaTouch returns false with
	/// this cid.
	/// </summary>
	private void Rcv_SelCharaTouch(string str)
	{
		touch_cid = str;
		b_rcv_touch = true; // マウスイベント見ない
	}
	#endregion
	
	
	/// <summary>
	/// Instantiates the effect under panel at the touch point converted by scvec and hscvec, keeps
	/// the prefab's scale, starts PlayGroup 1, and plays every EffectAttach inside it.
	/// </summary>
	protected void DispTouchEffect(Vector3 pos, GameObject ef)
	{
		if (ef == null) {
			return;
		}
		Vector3 npos = Vector3.Scale(pos, scvec) - hscvec;
		GameObject go = GameObject.Instantiate(ef) as GameObject;
		Vector3 sz = go.transform.localScale;
		go.transform.parent = panel.transform;
		go.transform.localScale = sz;
		go.transform.localPosition = npos;
		go.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver); // Painterを回す
		EffectAttach[] eas = go.GetComponentsInChildren<EffectAttach>();
		foreach (EffectAttach ea in eas) {
			ea.Play(true, go);
		}
	}
	
	/// <summary>
	/// Enables or disables every button registered under "name" in BtnHolder, according to "on"
	/// (default true).
	/// </summary>
	protected bool CmdFunc_SetBtnActive()
	{
		string name;
		if (!jsonCmd.TryGetString("name", out name)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		BtnElem[] bes = BtnHolder.Get(name);
		if (bes == null) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		bool b;
		if (!jsonCmd.TryGetBoolean("on", out b)) {
			b = true;
		}
		foreach (BtnElem be in bes) {
			be.SetActive(b);
		}
		
		return true;
	}
	#region IM
	protected bool CmdFunc_IM_Notify()
	{
		return true;
	}

	/// <summary>
	/// Immediate version of se, without the callback option.
	/// </summary>
	protected bool CmdFunc_IM_StreamingSE()
	{
		float volume;
		double di;
		if (jsonCmdIm.TryGetNumber("volume", out di)) {
			volume = (float) di;
		} else {
			volume = 1.0f;
		}
		string name;
		if (jsonCmdIm.TryGetString("name", out name)) {
			string seid;
			if (SEADMan.entries.ContainsKey(name)) {
				seid = SEADMan.Play(name, SEADMan.PlayOpt.None, SEADMan.soundType.ETC);
			} else {
				seid = SEADMan.PlayStreamDirect(name, SEADMan.soundType.ETC);
			}
			SEIDEntry (name, seid);
			SEADMan.SetVolume(seid, volume);
		} else {
			_Log("'name' is not exist");
			ADVCore.ExecJSCallBackFalse();
		}
		return true;
	}
	
	/// <summary>
	/// Shows an error dialog and halts the script. While another error dialog is open it returns
	/// false, which leaves the command queued for the next ExecCmdIM. With "msgId" the text comes
	/// from ErrDlg.Find; "script_timeout_0" keeps its extra buttons, and any other id drops buttons
	/// 2 and 3. Without "msgId" the dialog is built from "title" and "msg" with a single restart
	/// button.
	/// </summary>
	protected bool CmdFunc_IM_ErrDlg()
	{
		if (ErrDlg.IsOpening()) {
			return false;
		}
		
		// bErrorをtrueにして、ErrDlgのエラーメッセージを送信しないようにする(正しいメッセージを送信)
		ADVCore.bError = true;
		ADVCore.ph = 999;

		MsgDlg.OpenBg();

		string title;
		if (!jsonCmdIm.TryGetString("title", out title)) {
			title = null;
		}
		string msg;
		if (!jsonCmdIm.TryGetString("msg", out msg)) {
			msg = null;
		}
		string msgId;
		if (!jsonCmdIm.TryGetString("msgId", out msgId)) {
			msgId = null;
		}

		string sendMsg;
		if (!jsonCmdIm.TryGetString("sendMsg", out sendMsg)) {
			sendMsg = null;
		}
		
		int mode = 1;
		double di;
		if (jsonCmdIm.TryGetNumber("title", out di)) {
			mode = (int) di;
		}
		
		bool bTimeOut = false;
		MsgDlgCore.TextData td;
		if (string.IsNullOrEmpty(msgId)) {
			td = new MsgDlgCore.TextData();
			td.m_size = (MsgDlgCore.WindowSize)mode;
			td.m_title = title;
			td.m_message = msg;
			td.m_button1 = "再起動";
		} else {
			bTimeOut = msgId == "script_timeout_0";
			td = ErrDlg.Find(msgId);
			if (!bTimeOut) {
				td.m_button2 = null;
				td.m_button3 = null;
			}
		}
		ErrDlg.Open(td, delegate(int ret) {
			MsgDlg.CloseBg();

			// For the timeout dialog, result 0 returns home through login and result 1 cancels all
			// commands and calls the script again. Every other dialog returns home when closed.
			if (!bTimeOut) {
				SceneLoader.GoHomeWithLogin();
			} else {
				switch (ret) {
				case 0: // ログアウト
					SceneLoader.GoHomeWithLogin();
					break;
				case 1: // リトライ
					// ErrDlg - RetryImmediateの処理
					ADVCore.CancelCmdAll();
					ADVCore.bError = false;
					ADVCore.JsReCall();
					break;
				}
			}
		}, true, sendMsg);
		
		return true;
	}

	protected virtual bool CmdFunc_IM_CharAnime()
	{
		if (!CmdFunc_CharAnimeCore(jsonCmdIm)) {
			ADVCore.ExecJSCallBackFalse();
		}
		return true;
	}
	
	/// <summary>
	/// Immediate lookAt; it never waits.
	/// </summary>
	private bool CmdFunc_IM_LookAt()
	{
		CmdFunc_LookAtCore(jsonCmdIm);
		return true;
	}
	
	protected bool CmdFunc_IM_SetGuide()
	{
		return CmdFunc_SetGuideCore(jsonCmdIm);
	}
	
	protected bool CmdFunc_IM_Log()
	{
		string log;
		if (jsonCmdIm.TryGetString("text", out log)) {
		}
		return true;
	}
	
	protected bool CmdFunc_IM_Break()
	{
		string log;
		if (jsonCmdIm.TryGetString("text", out log)) {
		}
		return true;
	}
	#endregion
	
	#region MISC_PROCEDURE
	/// <summary>
	/// Returns the first touch position when any touch exists, otherwise the mouse position, in
	/// screen pixels.
	/// </summary>
	public static Vector3 GetTouchPos()
	{
		if (Input.touchCount == 0) {
			return Input.mousePosition;
		} else {
			Vector2 v2 = Input.GetTouch(0).position;
			return new Vector3(v2.x, v2.y, 0);
		}
	}
	
	public static GameObject GetTouchChara(Camera cam, ref string part)
	{
		return GetTouchChara(cam, GetTouchPos(), ref part);
	}

	public static GameObject GetTouchChara(Camera cam, Vector2 pos, ref string part)
	{
		return GetTouchChara(cam, new Vector3(pos.x, pos.y, 0.0f), ref part);
	}

	/// <summary>
	/// Finds the character under a screen point. The touch is blocked, returning null, when the
	/// wipe is active and its camera's ray hits anything, or when a ray from s_TCCams hits any
	/// collider other than "fullscreenBtn". Otherwise the closest of the named body colliders sets
	/// part, and its CharaRoot-tagged ancestor becomes the result.
	/// </summary>
	public static GameObject GetTouchChara(Camera cam, Vector3 pos, ref string part)
	{
		// ターゲット名
		string[] tagName = { "COL_HeadAbove", "COL_HeadBelow", "COL_Spine1" };

		// 初期化
		GameObject ts = null;
		GameObject rt = null;
		part = null;
		// cp tracks the nearest body-collider hit and cq the nearest CharaRoot hit. Both start at
		// infinity, so the first hit of each kind is accepted.
		float cp = float.PositiveInfinity;
		float cq = float.PositiveInfinity;

		// ウイルス表示のために最優先でブロックを処理(BlackOutはここでは無理)
		if (SceneLoader.s_inst.twcWipe.gameObject.activeInHierarchy) {
			Ray ri = SceneLoader.s_inst.wipeCam.ScreenPointToRay(pos);
			RaycastHit[] hts = Physics.RaycastAll( ri );
			if (hts.Length != 0) {
				part = null;
				return null;
			}
		}

		if (s_TCCams != null) {
			RaycastHit[] hts;
			foreach (Camera s_TCCam in s_TCCams) {
				if (s_TCCam == null) {
					continue;
				}
				Ray ri = s_TCCam.ScreenPointToRay(pos);
				hts = Physics.RaycastAll( ri );
				foreach (RaycastHit hit in hts) {
					string n = hit.collider.gameObject.name;
					// ブロック
					if (n != "fullscreenBtn") {
						part = null;
						return null;
					}
				}
			}
		}

		Ray r = cam.ScreenPointToRay(pos);
		RaycastHit[] ht = Physics.RaycastAll( r );
		foreach (RaycastHit hit in ht) {
			if (hit.transform.gameObject.tag == "CharaRoot") {
				if (hit.distance < cq) {
					cq = hit.distance;
					rt = hit.transform.gameObject; // キャラの選択はColliderが見つからない事もある。フォールバック
				}
			} else {
				foreach (string name in tagName ) {
					if (hit.transform.gameObject.name.CompareTo(name) == 0) {
						if (hit.distance < cp) {
							cp = hit.distance;
							part = name;
							for (Transform tf = hit.transform.parent; tf != null; tf = tf.parent) {
								if (tf.gameObject.tag.CompareTo("CharaRoot") == 0) {
									ts = tf.gameObject;
									break;
								}
							}
						}
						// The names are distinct, so the scan stops at the first one that matches.
						break;
					}
				}
			}
		}
		// ts is still null when no body-collider hit had a CharaRoot ancestor. In that case part
		// is discarded and the nearest CharaRoot hit is used instead.
		if (ts == null) {
			ts = rt;
			part = null;
		}
		return ts;
	}
	#endregion

#region NAME_ENTRY
	/// <summary>
	/// Set by the Changename scene's callback when name entry closes.
	/// </summary>
	private bool m_nameEntryEnd = false;



	/// <summary>
	/// コマンド:名前入力
	/// </summary>
	protected bool CmdFunc_NameEntry()
	{
		// Loads the Changename scene additively and waits. When the scene signals completion, the
		// player's nickname (empty if unavailable) is written to writer2.
		m_nameEntryEnd = false;

		bool cb;
		jsonCmd.TryGetBoolean("callBack", out cb);

		double id;
		jsonCmd.TryGetNumber("id", out id);
		long idi = (long)id;


		ADVCore.waitFunc = delegate()
		{
			if (m_nameEntryEnd == true)
			{
				string nickname = string.Empty;
				if (ParamWatcher.player != null)
				{
					ParamWatcher.player.TryGetString ("nickname", out nickname);
				}
				ADVCore.writer2.Add("nickname", nickname);
				return false;
			}
			return true;
		};
		
		StartCoroutine(NameEntryCor(cb, idi));
		return false;
	}
	
	/// <summary>
	/// Polls once per frame until the scene's root object exists, hooks Changename.act, and then
	/// idles until the flag is set.
	/// </summary>
	IEnumerator NameEntryCor(bool cb, long id)
	{
		// 先にロードを走らせる
		Application.LoadLevelAdditive("Changename");
		
		// 完了チェック
		GameObject go = null;
		while (go == null)
		{
			// ロード済みなら、Nameが取得可能
			go = GameObject.Find("Changename");
			yield return null;
		}
		
		Changename.act = delegate() {
			m_nameEntryEnd = true;
		};
		
		// 完了まで待つ
		while (m_nameEntryEnd == false)
		{
			yield return null;
		}
		
		go = null;
	}

#endregion

#region COMMENT_INPUT
	/// <summary>
	/// Outcome of the comment dialog: the end flag, the status (0 counts as success) and the
	/// entered text.
	/// </summary>
	private bool m_commentInputEnd = false;
	private int m_commentInputError = 0;
	private string m_commentStr = string.Empty;
	

	/// <summary>
	/// コマンド:コメント入力
	/// </summary>
	protected bool CmdFunc_CommentInput()
	{
		// Opens the InputComment scene with the title, caption and two messages from the command
		// plus ADVCtrl.require_cp, and waits. The result is written as "data" {result: status ==
		// 0, comment}.
		m_commentInputEnd = false;
		m_commentInputError = 0;
		m_commentStr = string.Empty;

		bool cb;
		jsonCmd.TryGetBoolean("callBack", out cb);

		double id;
		jsonCmd.TryGetNumber("id", out id);
		

		// JSONから文字を取得
		string title = string.Empty;
		jsonCmd.TryGetString("title", out title);
		
		// ウィンドウ
		string dlgCaption = string.Empty;
		jsonCmd.TryGetString("dlg_caption", out dlgCaption);
		
		// ダイアログの情報
		string dlgMsg1 = string.Empty;
		jsonCmd.TryGetString("dlg_msg1", out dlgMsg1);
		
		// ダイアログの情報
		string dlgMsg2 = string.Empty;
		jsonCmd.TryGetString("dlg_msg2", out dlgMsg2);

		long idi = (long)id;
		
		// 待機処理
		ADVCore.waitFunc = delegate()
		{
			if (m_commentInputEnd == true)
			{
				JSONObject jobj = new JSONObject();
				jobj.Add("result", (m_commentInputError==0));
				jobj.Add("comment", m_commentStr);
				
				ADVCore.writer2.Add("data", jobj);
				return false;
			}
			return true;
		};

		// Hidden対策に、ロード完了前にフラグを立ててから始める
		StartCoroutine(CommentInputCor(cb, idi, title, dlgCaption, dlgMsg1, dlgMsg2, ADVCtrl.require_cp));

		return false;
	}
	
	IEnumerator CommentInputCor(bool cb, long id, string title, string caption, string msg1, string msg2, int require_cp)
	{
		// These static window_inputcomment fields are set before the scene is loaded.
		window_inputcomment.titleStr = title;
		window_inputcomment.captionStr = caption;
		window_inputcomment.text1Str = msg1;
		window_inputcomment.text2Str = msg2;
		window_inputcomment.requireCP = require_cp;

		// 先にロードを走らせる
		Application.LoadLevelAdditive("InputComment");
		
		// 完了チェック
		GameObject go = null;
		while (go == null)
		{
			// ロード済みなら、Nameが取得可能
			go = GameObject.Find("InputComment");
			yield return null;
		}
		
		// コールバック
		InputComment.act = delegate(int status, string result) {
			m_commentStr = result;
			m_commentInputError = status;
			m_commentInputEnd = true;
		};
		
		// 完了まで待つ
		while (m_commentInputEnd == false)
		{
			yield return null;
		}
		
		go = null;
	}
#endregion
#region REQUEST_COMMENT
	/// <summary>
	/// Calls the topic endpoint and waits. Success writes {topic: ...} as "data"; failure writes
	/// null.
	/// </summary>
	protected bool CmdFunc_GetTopic()
	{
		bool okSA = false;
		StartCoroutine(GetTopicCor(delegate(){okSA = true;}));
		ADVCore.waitFunc = delegate() {
			return !okSA;
		};
		return false;
	}

	private IEnumerator GetTopicCor(System.Action act)
	{
		// 9999 remains unless the request callback overwrites it, so a request that never reports
		// back counts as a failure.
		int st = 9999;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.topic(), delegate(int _st, string _txt) {
			st = _st;
			txt = _txt;
		}, true));
		if (st != 0) {
			ADVCore.writer2.Add("data", new JSONValue(JSONValueType.Null));
		} else {
			JSONObject jo = JSONObject.Parse(txt);
			JSONObject jo1 = new JSONObject();
			jo1.Add("topic", (JSONValue)jo["topic"].Obj);
			ADVCore.writer2.Add("data", jo1);
		}
		act();
	}
#endregion
#region API_REQUEST
	/*
	 * Param:
	 *  api:        APIの名前("loadIsland"など)
	 * Option:
	 *  args:       APIのパラメータが入ったJSONObject
	 *  no_errmsg:  エラーダイアログを開かない
	 *  commu_dev:  開発者監視用コミュニティURL(指定したURLへリクエストを送る。他の全てのオプションは無視される)
	 */
	private bool CmdFunc_RequestServer()
	{
		// A missing "api" completes silently. Otherwise the command waits until CallServerApi has
		// finished.
		string api;
		if (!jsonCmd.TryGetString("api", out api)) {
			return true;
		}
		
		JSONObject args = null;
		if (!jsonCmd.TryGetObject("args", out args)) {
			args = new JSONObject();
		}

		bool isNoErr = false;
		jsonCmd.TryGetBoolean("no_errmsg", out isNoErr);

		string local_url = string.Empty;
		jsonCmd.TryGetString("commu_dev", out local_url);


		bool okSA = false;
		StartCoroutine(CallServerApi(api, args, isNoErr, local_url, delegate(){okSA = true;}));
		ADVCore.waitFunc = delegate() {
			return !okSA;
		};
		return false;
	}

	/// <summary>
	/// Both branches write status_code. A failure opens the standard error dialog unless no_errdlg
	/// is set, and still returns any response body as "data" (null when empty). The completion
	/// action runs in either case, so the command's wait ends.
	/// </summary>
	private IEnumerator CallServerApi(string api, JSONObject args, bool no_errdlg, string use_local_json, System.Action act)
	{
		int st = 9999;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.request_from_js(api, args, use_local_json), delegate(int _st, string _txt) {
			st = _st;
			txt = _txt;
		}, true));
		if (st != 0) {
			if (!no_errdlg) {
				yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
			}

			ADVCore.writer2.Add("status_code", (double)st);
			if (!string.IsNullOrEmpty(txt)) {
				JSONObject jo = JSONObject.Parse(txt);
				ADVCore.writer2.Add("data", jo);
			} else {
				ADVCore.writer2.Add("data", new JSONValue(JSONValueType.Null));
			}
		} else {
			JSONObject jo = JSONObject.Parse(txt);
			ADVCore.writer2.Add("status_code", (double)st);
			ADVCore.writer2.Add("data", jo);
		}
		act();
	}
#endregion
#region FRIEND_COMMENT
/// <summary>
/// Asks ParamWatcher for a friend, excluding the ids in "exclude" (a string or an array; non-string
/// elements are ignored), and writes the result or null as "data".
/// </summary>
protected bool CmdFunc_GetFriend()
{
	HashSet<string> sh_ex = new HashSet<string>();
	JSONValue jv;
	if (jsonCmd.TryGetValue("exclude", out jv)) {
		switch (jv.Type) {
		case JSONValueType.String:
			sh_ex.Add(jv.Str);
			break;
		case JSONValueType.Array:
			foreach (JSONValue _jv in jv.Array) {
				if (_jv.Type == JSONValueType.String) {
					sh_ex.Add(_jv.Str);
				}
			}
			break;
		}
	}
	JSONObject jo = ParamWatcher.GetFriend(sh_ex);
	if (jo != null) {
		ADVCore.writer2.Add("data", jo);
	} else {
		ADVCore.writer2.Add("data", new JSONValue(JSONValueType.Null));
	}
	sh_ex.Clear();
	return true;
}
#endregion
#region PICTURE
/// <summary>
/// Banner roots that bannerDispPicture attaches pictures to, keyed by banner name.
/// </summary>
public Dictionary<string, GameObject>	dicBanners;
/// <summary>
/// Displayed picture objects keyed by pid.
/// </summary>
private Dictionary<string, GameObject>	dicUIPics;
/// <summary>
/// Loaded textures keyed by pid. An entry stays until unloadPicture removes it.
/// </summary>
protected Dictionary<string, Texture2D>	dicPics;
/// <summary>
/// Depth given to the next picture created by dispPicture. It increases by one per new picture and
/// is reset in Awake.
/// </summary>
private int uiPicsDepth;
/// <summary>
/// Loads a texture from an asset bundle into dicPics under "pid" and waits. Missing fields, or a
/// pid that is already loaded, complete at once.
/// </summary>
private bool CmdFunc_LoadPicAsset()
{
	string name;
	if (!jsonCmd.TryGetString("name", out name)) {
		return true;
	}
	string pid = string.Empty;
	if (!jsonCmd.TryGetString("pid", out pid)) {
		return true;
	}
	if (dicPics.ContainsKey(pid)) {
		return true;
	}

	// ロード終了判定
	bool fl = true;
	
	StartCoroutine(Download(name, delegate(Object obj) {
		dicPics.Add(pid, obj as Texture2D);
		fl = false;
	}));
	
	ADVCore.waitFunc = delegate() {
		return fl;
	};
	return false;
}

private bool CmdFunc_LoadPic()
{
	string url = string.Empty;
	if (!jsonCmd.TryGetString("url", out url)) {
		return true;
	}
	string pid = string.Empty;
	if (!jsonCmd.TryGetString("pid", out pid)) {
		return true;
	}
	if (dicPics.ContainsKey(pid)) {
		return true;
	}
	
	// ロード終了判定
	bool fl = true;
	
	StartCoroutine(loadPic(url, pid, delegate() {
		fl = false;
	}));
	
	ADVCore.waitFunc = delegate() {
		return fl;
	};
	
	return false;
}

/// <summary>
/// On a download error nothing is stored, but the action still runs, so the command ends and a
/// later dispPicture for this pid reports failure.
/// </summary>
private IEnumerator loadPic(string url, string id, System.Action act)
{
	WWW www = new WWW(url);
	yield return www;
	if (!string.IsNullOrEmpty(www.error)) {
		www.Dispose();
		act();
	} else {
		dicPics.Add(id, www.textureNonReadable);
		www.Dispose();
		act();
	}
}

/// <summary>
/// Shows a loaded texture as a UITexture under LdASPanel. The first time, it is created at the
/// texture's native size and the next depth (the first picture gets 0, the second 1). Later calls
/// reuse the object and its current position, and "x", "y", "w", "h" override only the values
/// given.
/// </summary>
private bool CmdFunc_DispPic()
{
	string pid = string.Empty;
	if (!jsonCmd.TryGetString("pid", out pid)) {
		return true;
	}
	GameObject go;
	UITexture ut;
	Vector3 pos;
	if (dicUIPics.TryGetValue(pid, out go)) {
		ut = go.GetComponent<UITexture>();
		pos = go.transform.localPosition;
	} else {
		Texture2D tex;
		if (!dicPics.TryGetValue(pid, out tex)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		go = new GameObject(pid);
		go.transform.parent = LdASPanel.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		ut = go.AddComponent<UITexture>();
		ut.mainTexture = tex;
		ut.depth = uiPicsDepth;
		uiPicsDepth ++;
		ut.width = tex.width;
		ut.height = tex.height;

		dicUIPics.Add(pid, go);

		pos = Vector3.zero;
	}
	double x;
	if (jsonCmd.TryGetNumber("x", out x)) {
		pos.x = (float)x;
	}
	double y;
	if (jsonCmd.TryGetNumber("y", out y)) {
		pos.y = (float)y;
	}
	double w;
	if (jsonCmd.TryGetNumber("w", out w)) {
		ut.width = (int)w;
	}
	double h;
	if (jsonCmd.TryGetNumber("h", out h)) {
		ut.height = (int)h;
	}
	go.transform.localPosition = pos;
	return true;
}

/// <summary>
/// Like dispPicture, but a new picture is parented under the child of the named banner whose name
/// is "objectname" (default "root"). It falls back to the banner root when no child matches, and
/// takes a depth one above the highest widget there. A pid already on display is reused wherever it
/// is.
/// </summary>
private bool CmdFunc_BannerDispPic()
{
	string pid = string.Empty;
	if (!jsonCmd.TryGetString("pid", out pid)) {
		return true;
	}
	string bannername = string.Empty;
	if (!jsonCmd.TryGetString("bannername", out bannername)) {
		return true;
	}
	string objectname = string.Empty;
	if (!jsonCmd.TryGetString("objectname", out objectname)) {
		objectname = string.Empty;
	}
	GameObject go;
	UITexture ut;
	Vector3 pos;
	if (dicUIPics.TryGetValue(pid, out go)) {
		ut = go.GetComponent<UITexture>();
		pos = go.transform.localPosition;
	} else {
		GameObject root;
		if (dicBanners.TryGetValue(bannername, out root)) {
			if (string.IsNullOrEmpty(objectname)) {
				objectname = "root";
			}
			Transform[] tfs = root.GetComponentsInChildren<Transform>();
			foreach (Transform tf in tfs) {
				if (tf.name == objectname) {
					root = tf.gameObject;
					break;
				}
			}
		} else {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		Texture2D tex;
		if (!dicPics.TryGetValue(pid, out tex)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		int maxDepth = 0;
		foreach (UIWidget uiw in root.GetComponentsInChildren<UIWidget>()) {
			if (maxDepth < uiw.depth) {
				maxDepth = uiw.depth;
			}
		}
		
		go = new GameObject(pid);
		go.transform.parent = root.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
			
		ut = go.AddComponent<UITexture>();
		ut.mainTexture = tex;
		ut.depth = maxDepth + 1;
		ut.width = tex.width;
		ut.height = tex.height;
		
		dicUIPics.Add(pid, go);
		
		pos = Vector3.zero;
	}
	double x;
	if (jsonCmd.TryGetNumber("x", out x)) {
		pos.x = (float)x;
	}
	double y;
	if (jsonCmd.TryGetNumber("y", out y)) {
		pos.y = (float)y;
	}
	double w;
	if (jsonCmd.TryGetNumber("w", out w)) {
		ut.width = (int)w;
	}
	double h;
	if (jsonCmd.TryGetNumber("h", out h)) {
		ut.height = (int)h;
	}
	go.transform.localPosition = pos;
	
	return true;
}
	
/// <summary>
/// Removes the displayed object but keeps the texture in dicPics. The UITexture's texture reference
/// is dropped before Destroy.
/// </summary>
private bool CmdFunc_UndispPic()
{
	string pid = string.Empty;
	if (!jsonCmd.TryGetString("pid", out pid)) {
		return true;
	}
	GameObject go;
	if (!dicUIPics.TryGetValue(pid, out go)) {
		return true;
	}
	dicUIPics.Remove(pid);
	
	go.SetActive(false);
	UITexture ut = go.GetComponent<UITexture>();
	ut.mainTexture = null;
	Destroy(go);
	Resources.UnloadUnusedAssets();
	
	return true;
}

/// <summary>
/// Forgets the texture, then asks Unity to free assets that nothing references any more.
/// </summary>
private bool CmdFunc_UnloadPic()
{
	string pid = string.Empty;
	if (!jsonCmd.TryGetString("pid", out pid)) {
		return true;
	}
	
	if (!dicPics.ContainsKey(pid)) {
		return true;
	}
	dicPics.Remove(pid);
	Resources.UnloadUnusedAssets();

	return true;
}
#endregion
#region CRASH_REC
/// <summary>
/// Turns crash watching off only when the flag for the running platform ("iOS" or "Android") is
/// true. On other platforms the command does nothing.
/// </summary>
private bool CmdFunc_CROff()
{
	bool fl = false;
	if (Application.platform == RuntimePlatform.IPhonePlayer) {
		if (!jsonCmd.TryGetBoolean("iOS", out fl)) {
			fl = false;
		}
	} else if (Application.platform == RuntimePlatform.Android) {
		if (!jsonCmd.TryGetBoolean("Android", out fl)) {
			fl = false;
		}
	}
	if (fl) {
		CrashWatch.Off();
	}
	return true;
}
#endregion
#region JSE_PREFS
/// <summary>
/// Returns stored script preferences under "values", using the same keys as the request. Each
/// request value gives the type and the default. Numbers are read with PlayerPrefs.GetInt using
/// that default (fractions are truncated). Strings fall back to the default when the stored string
/// is empty. Other types are left out.
/// </summary>
private bool CmdFunc_GetPrefs()
{
	JSONObject keys;
	if (jsonCmd.TryGetObject("values", out keys)) {
		JSONObject rjo = new JSONObject();
		foreach (KeyValuePair<string, JSONValue> key in keys) {
			switch (key.Value.Type) {
			case JSONValueType.Number:
				rjo.Add(key.Key, (double) PlayerPrefs.GetInt("JSPP_" + key.Key, (int)key.Value.Number));
				break;
			case JSONValueType.String:
				string tmp = PlayerPrefs.GetString("JSPP_" + key.Key);
				if (string.IsNullOrEmpty(tmp)) {
					tmp = key.Value.Str;
				}
				rjo.Add(key.Key, tmp);
				break;
			}
		}
		ADVCore.writer2.Add("values", rjo);
	}	
	return true;
}

/// <summary>
/// Stores each number (as an int) or string under "JSPP_" plus its key, and records new keys in
/// hsJSPPKeys. The key list is rewritten only when a key was added, and then the prefs are saved.
/// </summary>
private bool CmdFunc_SetPrefs()
{
	bool fl = false;
	JSONObject values;
	if (jsonCmd.TryGetObject("values", out values)) {
		foreach (KeyValuePair<string, JSONValue> value in values) {
			if (!hsJSPPKeys.Contains(value.Key)) {
				hsJSPPKeys.Add(value.Key);
				fl = true;
			}
			switch (value.Value.Type) {
				case JSONValueType.Number:
				PlayerPrefs.SetInt("JSPP_" + value.Key, (int)value.Value.Number);
				break;
			case JSONValueType.String:
				PlayerPrefs.SetString("JSPP_" + value.Key, value.Value.Str);
				break;
			}
		}
		if (fl) {
			SetJSPPKeys();
		}
		PlayerPrefs.Save();
	}	
	return true;
}

/// <summary>
/// Persists hsJSPPKeys as a comma-joined list. Keys a and b build ",a,b", and Substring(1) stores
/// "a,b". An empty set deletes the entry instead.
/// </summary>
private void SetJSPPKeys()
{
	if (hsJSPPKeys.Count == 0) {
		PlayerPrefs.DeleteKey("JSPPKeys");
	} else {
		string tmp = string.Empty;
		foreach (string k in hsJSPPKeys) {
			tmp += ",";
			tmp += k;
		}
		PlayerPrefs.SetString("JSPPKeys", tmp.Substring(1));
	}
}

/// <summary>
/// Deletes only keys that are recorded in hsJSPPKeys; other keys are ignored.
/// </summary>
private bool CmdFunc_DelPrefs()
{
	JSONArray keys;
	if (jsonCmd.TryGetArray("keys", out keys)) {
		foreach (JSONValue key in keys) {
			if (string.IsNullOrEmpty(key.Str)) {
				continue;
			}
			if (hsJSPPKeys.Contains(key.Str)) {
				hsJSPPKeys.Remove(key.Str);
				PlayerPrefs.DeleteKey("JSPP_" + key.Str);
			}
		}
		SetJSPPKeys();
		PlayerPrefs.Save();
	}	
	return true;
}

/// <summary>
/// Deletes every recorded preference and the key list, then saves.
/// </summary>
private bool CmdFunc_DelAllPrefs()
{
	foreach (string k in hsJSPPKeys) {
		PlayerPrefs.DeleteKey("JSPP_" + k);
	}
	PlayerPrefs.DeleteKey("JSPPKeys");
	PlayerPrefs.Save();
	hsJSPPKeys.Clear();
	return true;
}
#endregion

/// <summary>
/// Changes the guide window's character, with an optional "cosType", and waits for the change
/// callback.
/// </summary>
private bool CmdFunc_ChangeWinChar()
{
	string name;
	if (!jsonCmd.TryGetString("name", out name)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	string cosType;
	if (!jsonCmd.TryGetString("cosType", out cosType)) {
		cosType = string.Empty;
	}

	bool fl = true;
	GuideWin.s_inst.winChar.ChangeChara(delegate() {
		fl = false;
	}, name, cosType);
	
	ADVCore.waitFunc = delegate() {
		return fl;
	};
	return false;
}

/// <summary>
/// Applies a "trans" object to the guide character's anchor as its local transform.
/// </summary>
private bool CmdFunc_SetWinCharPos()
{
	JSONObject jt;
	if (!jsonCmd.TryGetObject("trans", out jt)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	Vector3 tv = Vector3.zero;
	Quaternion tr = Quaternion.identity;
	Vector3 ts = Vector3.one;
	GetTrans(jt, ref tv, ref tr, ref ts);
	GuideWin.s_inst.winChar.winCharPos.localPosition = tv;
	GuideWin.s_inst.winChar.winCharPos.localRotation = tr;
	GuideWin.s_inst.winChar.winCharPos.localScale = ts;
	return true;
}

/// <summary>
/// Sends the message "cmd" with the string "param" (empty by default) to a cast character or to
/// "winChar". No receiver is required.
/// </summary>
private bool CmdFunc_SendCharCmd()
{
	string name_str = string.Empty;
	if (jsonCmd.ContainsKey("posid")) {
		jsonCmd.TryGetString("posid", out name_str);
	} else {
		jsonCmd.TryGetString("name", out name_str);
	}
	if (string.IsNullOrEmpty(name_str)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	
	string cmd;
	if (!jsonCmd.TryGetString("cmd", out cmd)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	string param;
	if (!jsonCmd.TryGetString("param", out param)) {
		param = string.Empty;
	}
	
	GameObject go = null;
	
	if (name_str == "winChar") {
		go = GuideWin.s_inst.winChar.winChar; // castDicの管理外
		if (go == null) {
			_Log("winChar is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
	} else {
		if (!castDic.ContainsKey(name_str)) {
			_Log(gameObject.name + " is not found in cast");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		go = castDic[name_str].go;
	}

	go.SendMessage(cmd, param, SendMessageOptions.DontRequireReceiver);

	return true;
}

/// <summary>
/// Applies an "r g b" tint built from the "col" array, or white "255 255 255" when it is absent;
/// [255, 128, 0] gives "255 128 0". The tint is remembered in dicChangeColor. Objects without
/// CharaColor are skipped without a failure callback.
/// </summary>
private bool CmdFunc_ChangeColor()
{
	string name_str = string.Empty;
	if (jsonCmd.ContainsKey("posid")) {
		jsonCmd.TryGetString("posid", out name_str);
	} else {
		jsonCmd.TryGetString("name", out name_str);
	}
	if (string.IsNullOrEmpty(name_str)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	
	GameObject go = null;
	
	if (name_str == "winChar") {
		go = GuideWin.s_inst.winChar.winChar; // castDicの管理外
		if (go == null) {
			_Log("winChar is not exist");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
	} else {
		if (!castDic.ContainsKey(name_str)) {
			_Log(gameObject.name + " is not found in cast");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		go = castDic[name_str].go;
	}
	CharaColor cc = go.GetComponent<CharaColor>();
	if (cc == null) {
		return true;
	}

	JSONArray color;
	string tmp;
	if (!jsonCmd.TryGetArray("col", out color)) {
		tmp = "255 255 255";
	} else {
		tmp = string.Empty + color[0].Number + " " + color[1].Number + " " + color[2].Number;
	}
	cc.CharaColor_Set(tmp);
	if (dicChangeColor.ContainsKey(name_str)) {
		dicChangeColor[name_str] = tmp;
	} else {
		dicChangeColor.Add(name_str, tmp);
	}
	return true;
}

/// <summary>
/// Tweens the shade overlay to "color", four values from 0 to 255 each divided by 255, so 128
/// becomes about 0.5. From an invisible overlay, the tween starts at the target RGB with alpha 0,
/// so only the opacity changes; otherwise it continues from the current colour. The duration is
/// frame/30 seconds (15 frames, 0.5 s, by default), and "wait" (default true) holds while the tween
/// is enabled.
/// </summary>
private bool CmdFunc_Shade()
{
	if (twShadeScreen == null) {
		return true;
	}
	JSONArray color;
	if (!jsonCmd.TryGetArray("color", out color)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	if (color.Length != 4) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	Color toCol = new Color((float)(color[0].Number/255), (float)(color[1].Number/255), (float)(color[2].Number/255), (float)(color[3].Number/255));
	if (twShadeScreen.value.a == 0) {
		twShadeScreen.from = new Color(toCol.r, toCol.g, toCol.b, 0);
	} else {
		twShadeScreen.from = twShadeScreen.value;
	}
	twShadeScreen.to = toCol;
	double frame;
	if (!jsonCmd.TryGetNumber("frame", out frame)) {
		frame = 15;
	}
	twShadeScreen.duration = (float)(frame / 30);
	twShadeScreen.ResetToBeginning();
	twShadeScreen.PlayForward();

	bool wait;
	if (!jsonCmd.TryGetBoolean("wait", out wait)) {
		wait = true;
	}
	if (wait) {
		ADVCore.waitFunc = delegate() {
			return twShadeScreen.enabled;
		};
		return false;
	}
	return true;
}

/// <summary>
/// Waits only while the shade tween is still enabled.
/// </summary>
private bool CmdFunc_WaitShade()
{
	if (twShadeScreen == null) {
		return true;
	}
	if (!twShadeScreen.enabled) {
		return true;
	}
	ADVCore.waitFunc = delegate() {
		return twShadeScreen.enabled;
	};
	return false;	
}

/// <summary>
/// For each name in "name" (a string or an array), reads the public static field of that name on
/// ParamWatcher through reflection. When the value is a JSONObject, a copy is written to writer2
/// under the same key. For a missing field GetField returns null and the resulting exception is
/// swallowed, so unknown names are skipped.
/// </summary>
private bool CmdFunc_GetMasterData()
{
	if (!jsonCmd.ContainsKey("name")) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	JSONArray names;
	if (jsonCmd["name"].Type == JSONValueType.String) {
		names = new JSONArray();
		names.Add(jsonCmd["name"].Str);
	} else {
		names = jsonCmd["name"].Array;
	}
	System.Type type = typeof(ParamWatcher);
	foreach (JSONValue name in names) {
		try {
			object o = type.GetField(name.Str).GetValue(null);
			if (o is JSONObject) {
				ADVCore.writer2.Add(name.Str, new JSONObject(o as JSONObject));
			}
		} catch (System.Exception) {
		}
	}
	return true;
}
#region PICTURE
/// <summary>
/// Downloads a texture and builds a 2D panel from tex2DPanel on layer 8, with optional "size" and
/// "sc" pairs from the command. The panel is wrapped in its own "&lt;name&gt;_move" holder with
/// ADVMovePos2. It stays inactive until a command that uses it activates it.
/// </summary>
private bool CmdFunc_Load2DP()
{
	string name_str;
	if (!jsonCmd.TryGetString("name", out name_str)) {
		_Log("name is not exist");
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	if (dic2DP.ContainsKey(name_str)) {
		return true;
	}
	
	bool fl = true;
	ADVCore.waitFunc = delegate() {
		return fl;
	};
	StartCoroutine(Download(name_str, delegate(Object obj) {
		GameObject go = GameObject.Instantiate(tex2DPanel) as GameObject;
		Transform[] ffs = go.GetComponentsInChildren<Transform>();
		foreach (Transform ff in ffs) {
			ff.gameObject.layer = 8;
		}
		ADV2DPanel ap = go.GetComponent<ADV2DPanel>();
		ap.SetTex(obj as Texture2D);

		JSONArray ja;
		if (jsonCmd.TryGetArray("size", out ja)) {
			ap.SetSize(new Vector3((float)ja[0].Number, (float)ja[1].Number, 0.0f));
		} else {
			ap.SetSize();
		}
		if (jsonCmd.TryGetArray("sc", out ja)) {
			go.transform.localScale = new Vector3((float)ja[0].Number, (float)ja[1].Number, 0.0f);
		}

		dic2DP.Add(name_str, go);

		GameObject go2 = new GameObject(name_str + "_move");
		ADVMovePos2 mpf2 = go2.AddComponent<ADVMovePos2>();

		go.transform.parent = go2.transform;
		go.name = name_str;
		mpf2.SetChara(go);
		go.SetActive(false);
		
		fl = false;
	}));
	
	return false;
}

/// <summary>
/// Destroys the panel together with its holder.
/// </summary>
private bool CmdFunc_Del2DP()
{
	string name;
	if (!jsonCmd.TryGetString("name", out name)) {
		_Log("name is not exist");
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	GameObject go;
	if (!dic2DP.TryGetValue(name, out go)) {
		return true;
	}
	dic2DP.Remove(name);

	Destroy(go.transform.parent.gameObject);
	Resources.UnloadUnusedAssets();
	
	return true;
}

private bool CmdFunc_Del2DPAll()
{
	del2DPAll();
	return true;
}

/// <summary>
/// Destroys every panel holder and clears dic2DP after the loop.
/// </summary>
private void del2DPAll()
{
	foreach (KeyValuePair<string, GameObject> pair in dic2DP) {
		Destroy(pair.Value.transform.parent.gameObject);
	}
	dic2DP.Clear();
	Resources.UnloadUnusedAssets();
}

/// <summary>
/// Like setpos for a panel, but without an ignore mask: the holder's local transform is always
/// reset.
/// </summary>
private bool CmdFunc_SetPos2DP()
{
	string name_str;
	jsonCmd.TryGetString("name", out name_str);
	if (string.IsNullOrEmpty(name_str)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	
	if (!dic2DP.ContainsKey(name_str)) {
		_Log(name_str + " is not found");
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	GameObject go = dic2DP[name_str];
	string pos;
	JSONObject jt;
	if (jsonCmd.TryGetString("pos", out pos)) {
		if (!posDic.ContainsKey(pos)) {
			_Log(pos + " is not found");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
	} else if (jsonCmd.TryGetObject("trans", out jt)) {
		pos = MakePos(jt);
	} else {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	
	go.transform.parent.parent = posDic[pos];
	go.transform.parent.localPosition = Vector3.zero;
	go.transform.parent.localRotation = Quaternion.identity;
	go.transform.parent.localScale = Vector3.one;
	
	if (!go.activeInHierarchy) {
		go.SetActive(true);
	}
	return true;
}

/// <summary>
/// Moves a panel's holder over "frame" frames and always waits while it moves.
/// </summary>
private bool CmdFunc_MovePos2DP()
{
	string name_str;
	if (!jsonCmd.TryGetString("name", out name_str)) {
		_Log("name is not exist");
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	
	string pos = null;
	JSONObject jt;
	if (!jsonCmd.TryGetString("pos", out pos) && jsonCmd.TryGetObject("trans", out jt)) {
		pos = MakePos(jt);
	}
	if (string.IsNullOrEmpty(pos)) {
		_Log("pos or trans is not exist");
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	
	double frame;
	if (!jsonCmd.TryGetNumber("frame", out frame)) {
		_Log("frame is not exist");
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	int iframe = (int)frame;
	
	GameObject go;
	if (!dic2DP.TryGetValue(name_str, out go)) {
		_Log(name_str + " is not found");
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	
	if (!go.activeInHierarchy) {
		go.SetActive(true);
	}

	ADVMovePos2 movepos = go.transform.parent.gameObject.GetComponent<ADVMovePos2>();
	movepos.Set(pos, iframe, 0);

	ADVCore.waitFunc = delegate() {
		return movepos.IsMoving();
	};
	return false;
}

private bool CmdFunc_FadeIn2DP()
{
	return Fade2DP(true);
}

private bool CmdFunc_FadeOut2DP()
{
	return Fade2DP(false);
}

/// <summary>
/// Fades the panel to opaque white or to transparent white through its holder's Fade2, over
/// frame/30 seconds (1 s by default). "wait" defaults to false.
/// </summary>
private bool Fade2DP(bool b_in)
{
	string name_str;
	jsonCmd.TryGetString("name", out name_str);
	if (string.IsNullOrEmpty(name_str)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	
	GameObject go = null;
	if (!dic2DP.ContainsKey(name_str)) {
		_Log(name_str+" is not found in cast");
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	go = dic2DP[name_str];
	
	float time;
	double frame;
	if (jsonCmd.TryGetNumber("frame", out frame)) {
		time = (float)frame / 30f;
	} else {
		time = 1.0f;	// 標準が30FPSと仮定
	}
	if (!go.activeInHierarchy) {
		go.SetActive(true);
	}

	ADVMovePos2 amp = go.transform.parent.GetComponent<ADVMovePos2>();
	amp.Fade2(b_in ? Color.white : new Color(1, 1, 1, 0), time);

	bool wait;
	jsonCmd.TryGetBoolean("wait", out wait);
	if (wait) {
		ADVCore.waitFunc = delegate() {
			return amp.IsFade();
		};
	} else {
		return true;
	}
	return false;
}

/// <summary>
/// Highlights one panel: it goes to white and the others go to grey. With no name, every panel goes
/// to white; with an unknown name, all go to grey. Panels whose IsAlpha0 reports true are skipped.
/// A requested wait follows the last panel visited, and an empty dic2DP completes at once.
/// </summary>
private bool CmdFunc_Forcus2DP()
{
	GameObject go = null;
	bool ii = false;
	string name_str;
	jsonCmd.TryGetString("name", out name_str);
	if (!string.IsNullOrEmpty(name_str)) {
		if (!dic2DP.ContainsKey(name_str)) {
			ii = true;
		} else {
			go = dic2DP[name_str];
			if (!go.activeInHierarchy) {
				go.SetActive(true);
			}
		}
	}
	
	float time;
	double frame;
	if (jsonCmd.TryGetNumber("frame", out frame)) {
		time = (float)frame / 30f;
	} else {
		time = 1.0f;
	}
	ADVMovePos2 amp = null;
	// ひとりだけ栄えあり
	foreach (KeyValuePair<string, GameObject> pair in dic2DP) {
		amp = pair.Value.transform.parent.GetComponent<ADVMovePos2>();
		if (amp.IsAlpha0()) {
			continue;
		}
		if (ii) {
			amp.Fade2(Color.gray, time);
		} else if (go == null || go == pair.Value) {
			amp.Fade2(Color.white, time);
		} else {
			amp.Fade2(Color.gray, time);
		}
	}
	if (amp == null) {
		return true;
	}

	bool wait;
	jsonCmd.TryGetBoolean("wait", out wait);
	if (wait) {
		ADVCore.waitFunc = delegate() {
			return amp.IsFade();
		};
	} else {
		return true;
	}
	return false;
}

/// <summary>
/// The old panel's forward vector sets a 0.01 offset. With its holder at (0, 0, 5) and forward (0,
/// 0, 1), the new panel starts at (0, 0, 5.01) and moves to (0, 0, 5) while fading in. The old
/// panel moves to (0, 0, 4.99) while fading out, both over "frame" frames (30 by default). The wait
/// follows the new panel's fade.
/// </summary>
private bool CmdFunc_CrossFade2DP()
{
	// new -> old の順で隣接したposを作成し、それぞれをFadeしつつ移動する
	GameObject goNew = null;
	string name_str;
	jsonCmd.TryGetString("new", out name_str);
	if (string.IsNullOrEmpty(name_str)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	if (!dic2DP.ContainsKey(name_str)) {
		_Log(name_str+" is not found in cast");
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	goNew = dic2DP[name_str];
	jsonCmd.TryGetString("old", out name_str);
	if (string.IsNullOrEmpty(name_str)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	GameObject goOld = null;
	if (!dic2DP.ContainsKey(name_str)) {
		_Log(name_str+" is not found in cast");
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	goOld = dic2DP[name_str];

	int frame;
	double dframe;
	if (jsonCmd.TryGetNumber("frame", out dframe)) {
		frame = (int)dframe;
	} else {
		frame = 30;	// 標準が30FPSと仮定
	}

	float time = (float)frame / 30f;
	
	Vector3 diff = goOld.transform.forward;
	Vector3 vnext = goOld.transform.parent.position;
	Vector3 vNew = vnext + diff * 0.01f;
	Vector3 vOld = vnext - diff * 0.01f;
	// jtmp carries only a "pos" array, which MakePos turns into an anchor key. The same objects
	// are refilled for each of the three points.
	JSONObject jtmp = new JSONObject();
	JSONArray ja = new JSONArray();
	ja.Add((double)vNew.x);
	ja.Add((double)vNew.y);
	ja.Add((double)vNew.z);
	jtmp.Add("pos", ja);
	string pos = MakePos(jtmp);
	Transform tr;
	posDic.TryGetValue(pos, out tr);
	goNew.transform.parent.parent = tr;
	goNew.transform.parent.localPosition = Vector3.zero;
	goNew.transform.parent.localRotation = Quaternion.identity;
	goNew.transform.parent.localScale = Vector3.one;
	if (!goNew.activeInHierarchy) {
		goNew.SetActive(true);
	}

	ja.Clear();
	ja.Add((double)vOld.x);
	ja.Add((double)vOld.y);
	ja.Add((double)vOld.z);
	jtmp["pos"] = ja;
	pos = MakePos(jtmp);
	ADVMovePos2 movepos = goOld.transform.parent.gameObject.GetComponent<ADVMovePos2>();
	movepos.Set(pos, frame, 0);
	movepos.Fade2(new Color(1, 1, 1, 0), time);
	
	
	ja.Clear();
	ja.Add((double)vnext.x);
	ja.Add((double)vnext.y);
	ja.Add((double)vnext.z);
	jtmp["pos"] = ja;
	pos = MakePos(jtmp);
	movepos = goNew.transform.parent.gameObject.GetComponent<ADVMovePos2>();
	movepos.Set(pos, frame, 0);
	movepos.Fade2(new Color(1, 1, 1, 0), Color.white, time);
	
	bool wait;
	jsonCmd.TryGetBoolean("wait", out wait);
	if (wait) {
		ADVCore.waitFunc = delegate() {
			return movepos.IsFade();
		};
	} else {
		return true;
	}
	return false;
}

/// <summary>
/// Waits while the named panel, or any panel when no name is given, is fading or moving.
/// </summary>
private bool CmdFunc_Fade2DPWait()
{
	GameObject go = null;
	string name_str;
	jsonCmd.TryGetString("name", out name_str);
	if (!string.IsNullOrEmpty(name_str)) {
		if (!dic2DP.ContainsKey(name_str)) {
			_Log(name_str+" is not found in cast");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		go = dic2DP[name_str];
		if (!go.activeInHierarchy) {
			go.SetActive(true);
		}
	}
	
	ADVMovePos2 amp = null;
	if (go != null) {
		// 指定の1個
		ADVCore.waitFunc = delegate() {
			amp = go.transform.parent.GetComponent<ADVMovePos2>();
			if (amp == null) {
				return false;
			}
			return amp.IsFade() || amp.IsMoving();
		};
	} else {
		// 全部見る
		ADVCore.waitFunc = delegate() {
			foreach (KeyValuePair<string, GameObject> pair in dic2DP) {
				amp = pair.Value.transform.parent.GetComponent<ADVMovePos2>();
				if (amp == null) {
					continue;
				}
				if (amp.IsFade()) {
					return true;
				}
				if (amp.IsMoving()) {
					return true;
				}
			}
			return false;
		};
	}
	return false;
}
#endregion
/// <summary>
/// Writes a copy of the personality record for "personaId" as "data". For each of its normal,
/// special and synchro magics found in the master, it also writes the description with power
/// computed at "personaLv" (default 1), as text_n, text_s and text_p.
/// </summary>
private bool CmdFunc_SendPersona()
{
	string personaId;
	if (!jsonCmd.TryGetString("personaId", out personaId)) {
		ADVCore.ExecJSCallBackFalse();
	}
	double plv;
	if (!jsonCmd.TryGetNumber("personaLv", out plv)) {
		plv = 1.0d;
	}
	
	JSONObject jp = ParamWatcher.GetPersonality(personaId);
	if (jp == null) {
		ADVCore.ExecJSCallBackFalse();
	}
	ADVCore.writer2.Add("data", new JSONObject(jp));

	// 基礎
	if (jp != null) {
		PersonalityInfo pi = PersonalityInfo.ReadJson (jp);
		if (pi != null) {
			if (pi.m_normalMagic != null) {
				MstMagic mm = ParamWatcher.mst_magic_array.GetMaster(pi.m_normalMagic.m_id);
				if (mm != null) {
					MagicInfo mgInfo = MagicInfo.ReadMaster(mm);
					if (mgInfo != null) {
						string tx = PersonalityInfo.GetMagicTextWithCalcPower(mgInfo, pi.m_normalMagic, (int) plv);
						ADVCore.writer2.Add ("text_n", new JSONValue (tx));
					}
				}
			}
			if (pi.m_specialMagic != null) {
				MstMagic ms = ParamWatcher.mst_magic_array.GetMaster(pi.m_specialMagic.m_id);
				if (ms != null) {
					MagicInfo msInfo = MagicInfo.ReadMaster(ms);
					if (msInfo != null) {
						string tx = PersonalityInfo.GetMagicTextWithCalcPower(msInfo, pi.m_specialMagic, (int) plv);
						ADVCore.writer2.Add ("text_s", new JSONValue (tx));
					}
				}
			}
			if (pi.m_synchroMagic != null) {
				MstMagic mp = ParamWatcher.mst_magic_array.GetMaster(pi.m_synchroMagic.m_id);
				if (mp != null) {
					MagicInfo mpInfo = MagicInfo.ReadMaster(mp);
					if (mpInfo != null) {
						string tx = PersonalityInfo.GetMagicTextWithCalcPower(mpInfo, pi.m_synchroMagic, (int) plv);
						ADVCore.writer2.Add ("text_p", new JSONValue (tx));
					}
				}
			}
		}
	}
	return true;
}

/// <summary>
/// Writes the skill master record and its formatted text at "slv" (default 1), with the meta marker
/// string removed.
/// </summary>
private bool CmdFunc_SendMstSkill()
{
	string sid = string.Empty;
	if (!jsonCmd.TryGetString("sid", out sid)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	JSONObject jv = ParamWatcher.mst_skill_array.GetJsonObject(sid);
	if (jv == null) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	double plv;
	if (!jsonCmd.TryGetNumber("slv", out plv)) {
		plv = 1.0d;
	}
	string text = PersonalityInfo.GetCardSkilFomatedText(sid, (int)plv).Replace(PersonalityInfo.s_replaceMetaString, string.Empty);

	ADVCore.writer2.Add("data", jv);
	ADVCore.writer2.Add("text", new JSONValue(text));
	return true;
}
#region CARDV#
/// <summary>
/// Shows a card: the instance from dicCardV2s when "cid" is given, otherwise the cardV2 template.
/// "exp" and "spd_exp" are converted to levels, with 1 when absent. The wait first lasts until
/// Disp's callback fires. Then, with "wait" true by default, it hands over to WaitCardV2, whose
/// result is negated because WaitCardV2 returns true when there is nothing left to wait for.
/// </summary>
protected bool CmdFunc_DispCardV2()
{
	ADVCardV2 cv2;
	if (jsonCmd.ContainsKey("cid")) {
		string key = jsonCmd.GetString("cid");
		if (!dicCardV2s.TryGetValue(key, out cv2)) {
			_Log (key + " is not found in dictionary");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
	} else {
		cv2 = cardV2;
	}

	string chId;
	if (!jsonCmd.TryGetString("name", out chId)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	double di;
	int exp = 1;
	if (jsonCmd.TryGetNumber("exp", out di)) {
		exp = ParamWatcher.GetPersonaLvInExp((int)di, 1);
	}
	int spd_exp = 1;
	if (jsonCmd.TryGetNumber("spd_exp", out di)) {
		spd_exp = ParamWatcher.GetPersonaSpeedLvInExp((int)di, 1);
	}
	string effectid = string.Empty;
	jsonCmd.TryGetString("effect", out effectid);
	string mark = string.Empty;
	jsonCmd.TryGetString("mark", out mark);

	bool dispBit = false;
	
	cv2.Disp(chId, exp, spd_exp, effectid, mark, delegate() {
		dispBit = true;
	});
	ADVCore.waitFunc = delegate() {
		if (dispBit) {
			bool wait;
			if (!jsonCmd.TryGetBoolean("wait", out wait)) {
				wait = true;
			}
			if (wait) {
				return !CmdFunc_WaitCardV2();
			}
			return false;
		}
		return true;
	};
	return false;
}

/// <summary>
/// Hides the selected card and, with "wait" (default true), waits through WaitCardV2.
/// </summary>
protected bool CmdFunc_UndispCardV2()
{
	ADVCardV2 cv2;
	if (jsonCmd.ContainsKey("cid")) {
		string key = jsonCmd.GetString("cid");
		if (!dicCardV2s.TryGetValue(key, out cv2)) {
			_Log (key + " is not found in dictionary");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
	} else {
		cv2 = cardV2;
	}

	cv2.Undisp();
	bool wait;
	if (!jsonCmd.TryGetBoolean("wait", out wait)) {
		wait = true;
	}
	if (wait) {
		return CmdFunc_WaitCardV2();
	}
	return true;
}
	
/// <summary>
/// Completes at once when the card is idle; otherwise waits while IsExec is true.
/// </summary>
protected bool CmdFunc_WaitCardV2()
{
	ADVCardV2 cv2;
	if (jsonCmd.ContainsKey("cid")) {
		string key = jsonCmd.GetString("cid");
		if (!dicCardV2s.TryGetValue(key, out cv2)) {
			_Log (key + " is not found in dictionary");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
	} else {
		cv2 = cardV2;
	}

	if (!cv2.IsExec()) {
		return true;
	}
	ADVCore.waitFunc = delegate() {
		return cv2.IsExec();
	};
	return false;
}
	

/// <summary>
/// "x" and "y" override the current local position. A "trans" object is applied afterward through
/// GetTrans and can set position, rotation and scale.
/// </summary>
protected bool CmdFunc_SetCardV2Pos()
{
	ADVCardV2 cv2;
	if (jsonCmd.ContainsKey("cid")) {
		string key = jsonCmd.GetString("cid");
		if (!dicCardV2s.TryGetValue(key, out cv2)) {
			_Log (key + " is not found in dictionary");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
	} else {
		cv2 = cardV2;
	}
	Vector3 lp = cv2.transform.localPosition;
	Quaternion lr = cv2.transform.localRotation;
	Vector3 ls = cv2.transform.localScale;
	double di;
	if (jsonCmd.TryGetNumber("x", out di)) {
		lp.x = (float)di;
	}
	if (jsonCmd.TryGetNumber("y", out di)) {
		lp.y = (float)di;
	}
	JSONObject jt;
	if (jsonCmd.TryGetObject("trans", out jt)) {
		GetTrans(jt, ref lp, ref lr, ref ls);
	}
	cv2.transform.localPosition = lp;
	cv2.transform.localRotation = lr;
	cv2.transform.localScale = ls;
	return true;
}

/// <summary>
/// Clones cardV2Clone beside it for a new cid. An existing cid is left as it is.
/// </summary>
protected bool CmdFunc_CreateCardV2()
{
	string cid;
	if (!jsonCmd.TryGetString("cid", out cid)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	if (!dicCardV2s.ContainsKey(cid)) {
		GameObject go = GameObject.Instantiate(cardV2Clone) as GameObject;
		go.transform.parent = cardV2Clone.transform.parent;
		go.transform.localPosition = cardV2Clone.transform.localPosition;
		go.transform.localRotation = cardV2Clone.transform.localRotation;
		go.transform.localScale = cardV2Clone.transform.localScale;
		dicCardV2s.Add(cid, go.GetComponent<ADVCardV2>());
	}
	return true;
}

/// <summary>
/// Removes and destroys the card for "cid", if one exists.
/// </summary>
protected bool CmdFunc_DestroyCardV2()
{
	string cid;
	if (!jsonCmd.TryGetString("cid", out cid)) {
		ADVCore.ExecJSCallBackFalse();
		return true;
	}
	ADVCardV2 cv2;
	if (dicCardV2s.TryGetValue(cid, out cv2)) {
		dicCardV2s.Remove(cid);
		Destroy(cv2.gameObject);
	}
	return true;
}
#endregion

	#region EFFECT
	/// <summary>
	/// Starts an effect by name on linker through BishamonMan, falling back to s_shurikens when
	/// BishamonMan returns null.
	/// </summary>
	public static void EffectOn(GameObject linker, string str, bool nolink)
	{
		_Log(">>>>>>>>>>> EffectOn "+str);
		GameObject ret = BishamonMan.EffectOn(str, linker, nolink);
		if (ret != null) {
			_Log (ret.name);
		}
		else if ( s_shurikens != null) {
			s_shurikens.EffectOn( str, linker, nolink);
		}
	}
	
	public void EffectDest()
	{
	}
	#endregion

	#region SE
	/// <summary>
	/// Records a sound id under the file name after the last '/', so "se/voice/a01" becomes "a01".
	/// A slash at index 0 is kept, because only positions above 0 count.
	/// </summary>
	public void SEIDEntry (string str, string seid)
	{
		seid_str si;
		si.seid = seid;
		int pos = str.LastIndexOf('/');
		if (pos > 0) {
			si.str = string.Copy (str.Substring (pos + 1));
		} else {
			si.str = string.Copy (str);
		}

		lstSEID.AddLast (si);
	}

	/// <summary>
	/// Normalises the name the same way and returns the oldest tracked id with that name, or null.
	/// </summary>
	public string FindSEIDofName (string str)
	{
		string bufname;
		int pos = str.LastIndexOf ('/');
		if (pos > 0) {
			bufname = string.Copy (str.Substring (pos + 1));
		} else {
			bufname = string.Copy (str);
		}

		foreach (seid_str si in lstSEID) {
			if (bufname == si.str) {
				return si.seid;
			}
		}
		return null;
	}
	#endregion

	#region JSON DATA
	/// <summary>
	/// Loads client data for the keys in ja. A non-zero status shows the error dialog and returns
	/// home. act runs only on success, with the parsed response.
	/// </summary>
	IEnumerator LoadDataSA(JSONArray ja, System.Action<JSONObject> act = null)
	{
		int st = 9999;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.load_client_data(ja), delegate(int _st, string _txt) {
			st = _st;
			txt = _txt;
		}, true));
		if (st != 0) {
			yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
			SceneLoader.GoHomeWithLogin();
			yield return 0;
		} else if (act != null) {
			act(JSONObject.Parse(txt));
		}
	}

	/// <summary>
	/// Saves jo. Statuses 0 and 4094 both go on to act; any other status shows the error dialog and
	/// returns home.
	/// </summary>
	IEnumerator SaveDataSA(JSONObject jo, System.Action<JSONObject> act = null)
	{
		int st = 9999;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.save_client_data(jo), delegate(int _st, string _txt) {
			st = _st;
			txt = _txt;
		}, true));
		if (st != 0 && st != 4094) {
			yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
			SceneLoader.GoHomeWithLogin();
			yield return 0;
		} else if (act != null) {
			act(JSONObject.Parse(txt));
		}
	}

	/// <summary>
	/// Requests the keys of "values" from the server, using the given values as defaults. A key
	/// whose server entry has a non-zero update_date takes the server's "value" string, and the
	/// merged object is written back as "values".
	/// </summary>
	private bool CmdFunc_LoadServer()
	{
		JSONObject jo;
		if (!jsonCmd.TryGetObject("values", out jo)) {
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		JSONObject resJO = new JSONObject(jo);
		JSONArray ja = new JSONArray();
		foreach (KeyValuePair<string, JSONValue> pair in jo) {
			ja.Add(pair.Key);
		}

		bool fl = true;
		JSONObject r = null;
		StartCoroutine(LoadDataSA(ja, delegate(JSONObject jor) {
			r = jor;
			fl = false;
		}));

		ADVCore.waitFunc = delegate() {
			if (fl) {
				return true;
			}
			JSONObject jojo;
			if (r.TryGetObject("data", out jojo)) {
				foreach (JSONValue str in ja) {
					JSONObject jojojo;
					if (jojo.TryGetObject(str.Str, out jojojo)) {
						if ((int)jojojo.GetNumber("update_date") != 0) {
							resJO[str.Str] = jojojo.GetString("value");
						}
					}
				}
			}
			ADVCore.writer2.Add("values", new JSONObject(resJO));
			ja.Clear();
			ja = null;
			resJO.Clear();
			resJO = null;
			return false;
		};

		return false;
	}

	/// <summary>
	/// Saves "values" and writes the server's data_result back as "values", or an empty object when
	/// data_result is absent.
	/// </summary>
	private bool CmdFunc_SaveServer()
	{
		JSONObject jo;
		if (!jsonCmd.TryGetObject("values", out jo)) {
			ADVCore.ExecJSCallBackFalse();
		}

		bool fl = true;
		JSONObject r = null;
		StartCoroutine(SaveDataSA(jo, delegate(JSONObject jor) {
			r = jor;
			fl = false;
		}));
		
		ADVCore.waitFunc = delegate() {
			if (fl) {
				return true;
			}
			JSONObject jo2;
			if (!r.TryGetObject("data_result", out jo2)) {
				jo2 = new JSONObject();
			}
			ADVCore.writer2.Add("values", new JSONObject(jo2));
			return false;
		};
		
		return false;
	}
	#endregion
	#region ANALYTICS
	/// <summary>
	/// Sends a Unity Analytics custom event named "event", reading "data" as alternating keys and
	/// values. For example, ["stage", "1-2", "clear", true] gives {stage: "1-2", clear: true}.
	/// Values other than strings, booleans and numbers are dropped.
	/// </summary>
	private bool CmdFunc_Analytics()
	{
		string ename = string.Empty;
		if (!jsonCmd.TryGetString("event", out ename)) {
			return true;
		}
		JSONArray ja;
		if (!jsonCmd.TryGetArray("data", out ja)) {
			return true;
		}
		Dictionary<string, System.Object> dic = new Dictionary<string, object>();
		for (int i=0; i<ja.Length; i+=2) {
			switch (ja[i+1].Type) {
			case JSONValueType.String:
				dic[ja[i].Str] = ja[i+1].Str;
				break;
			case JSONValueType.Boolean:
				dic[ja[i].Str] = ja[i+1].Boolean;
				break;
			case JSONValueType.Number:
				dic[ja[i].Str] = ja[i+1].Number;
				break;
			}
		}
		UnityEngine.Analytics.Analytics.CustomEvent(ename, dic);
		return true;
	}
	#endregion
}
