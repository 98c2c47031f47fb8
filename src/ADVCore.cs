/*
 * Connects Unity to a script page running in a web view. JSON command batches from the page arrive
 * through CallBackFromJS and EntryCmdJson; each command is handed to ADVCmds.EntryCmdIM, and the
 * whole batch is also queued in jsons. Update runs ADVCmds.ExecCmdIM each frame, then steps the
 * phase value ph: 10 takes the next batch, 20 runs its commands through ADVCmds.ExecCmd, and 30
 * polls waitFunc for a command that is still busy. Finished commands are answered with
 * UnityCallBack. Messages toward the page go through JsCall and wait in jopool until the page
 * reports ready; ChangeMode, Stop and Close drive page loading and teardown. Nearly all state is
 * static and belongs to the single instance registered in Awake.
 */
using Boomlagoon.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ADVCore : MonoBehaviour
{
    /// <summary>
    /// Inspector mirrors, copied from the static isReady and ph at the start of every Update.
    /// </summary>
    public bool _isReady;
    public int  _ph;

    [HideInInspector]
    public static ADVCore s_inst = null;

    /// <summary>
    /// The command currently being run; set by GetObject and read by ExecJSCallBack,
    /// ExecJSCallBackFalse and phase 30, so those need a current command.
    /// </summary>
    private static JSONObject jsonCmd = null;
    /// <summary>
    /// Position in jsonSrc of the next command; for a single-object batch it only goes from 0 to 1.
    /// </summary>
    private static int jsonIdx = 0;

    /// <summary>
    /// Phase of Update: 0 until setup finishes, 10 waiting for a batch, 20 executing, 30 waiting on
    /// waitFunc, 40 opening the timeout dialog (41 while it is open, since no case handles 41).
    /// </summary>
    public static int ph = 0;

    /// <summary>
    /// Page waiting to be loaded by ScriptStart; s_htmlUrlSend holds the page last loaded, so
    /// SetURL can ignore a repeat.
    /// </summary>
    private static string s_htmlUrl = null;
    private static string s_htmlUrlSend = null;

    public static string jsontxt;
    public static WebViewObject webview;

    // コマンド格納用キュー
    public static Queue<JSONObject> jsons = new Queue<JSONObject>();
    public static Queue<JSONObject> jsons_im = new Queue<JSONObject>();

    /// <summary>
    /// The dequeued wrapper {"src":...}; jsonSrc is its "src" value, either an array of commands or
    /// one command object.
    /// </summary>
    static JSONObject jsonData;
    static JSONValue jsonSrc;

    /// <summary>
    /// Reused buffer for callback replies, cleared after each send.
    /// </summary>
    public static JSONObject writer2 = null;

    [HideInInspector]
    public static bool useServer = true;
    public static Action stopFunc = null;

    [HideInInspector]
    public static bool isReady = false;
    public static Action readyAct = null;

    /// <summary>
    /// Messages JsCall could not send yet because the page was not ready; CmdFunc_Ready flushes
    /// them in order.
    /// </summary>
    static JSONArray jopool = new JSONArray();

    /// <summary>
    /// Set once a script is started or a mode is changed; SetJSONText restarts the script only
    /// while it is set, and CmdFunc_Stop clears it.
    /// </summary>
    static bool isGo = false;

    public static Mode cur_mode = Mode.NULL;
    private static Mode next_mode = Mode.NULL;

    public static string starthtml = "start.html";
    public static JSONObject  mode_extra_jo = null;
    public static JSONObject changeModeJson = null;

    /// <summary>
    /// While true, phase 20 takes commands off the batch without running or answering them.
    /// </summary>
    private static bool isCmdReject = false;
    /// <summary>
    /// Set when ChangeMode has to load the start page first; the page's first "ready" then sends
    /// changeMode from inside EntryCmdJson.
    /// </summary>
    private static bool isOverride1stReady = false;

    /// <summary>
    /// True from a mode change request until a ready or a new batch; the timeout dialog's retry
    /// resends changeMode while it is still set.
    /// </summary>
    private static bool towatch_ready = false;
    public static bool bError = false;

    /// <summary>
    /// bLoadWatch with loadCnt counts load commands as they execute; bLoadCount with loadMax counts
    /// them as they arrive; both stop at a command in hsLoadWatchEnds.
    /// </summary>
    [HideInInspector]
    public bool bLoadWatch = false;
    [HideInInspector]
    public bool bLoadCount = false;

    [HideInInspector]
    public int loadCnt = 0;
    [HideInInspector]
    public int loadMax = 0;

    /// <summary>
    /// While true, EntryCmdJson drops every incoming batch; ScriptStart, ChangeMode and
    /// ChangeModeCB clear it.
    /// </summary>
    private static bool bStopEntryCmd = false;

    private bool initOk = false;
    /// <summary>
    /// Copy of the last message given to JsCall, so JsReCall can send it again.
    /// </summary>
    private JSONObject jcBuf;

    /// <summary>
    /// Extra callbacks run at the end of every Update, after the phase machine.
    /// </summary>
    public static LinkedList<Action> additionalUpdateFunc;

    // 2D絵表示用
    public GameObject tex2DPanel;
    public GameObject advLabel;

    private static Action<int> aig;

    public enum Mode
    {
        NULL            = 0,
        TOP             = 1,
        BATTLE          = 2,
        COMMUNICATION   = 3,
        TUTORIAL        = 4,
        LOGIN_BONUS     = 5,
        COMMU_SELECT    = 6,
        LOADING         = 7,
    };

    /// <summary>
    /// Installed for a command whose ExecCmd returns false; phase 30 calls it each frame and
    /// resumes once it returns false.
    /// </summary>
    public delegate bool WaitFunc();
    public static WaitFunc waitFunc;

    // JSのログ
    private static void _Log(string msg)
    {
    }

    public void OnDestroy()
    {
        // Only the instance that registered in Awake clears the statics.
        if(s_inst != this) return;

        // Queues and buffers are emptied before Close destroys the web view and resets the mode,
        // so the next instance starts from empty statics.
        if(jcBuf != null) { jcBuf.Clear(); }; jcBuf = null;

        if(jsonData != null) { jsonData.Clear(); }; jsonData = null;
        jsonSrc = null;
        jsonCmd = null;

        waitFunc = null;

        if(writer2 != null) { writer2.Clear(); }; writer2 = null;

        foreach(var jo in jsons)    { jo.Clear(); }; jsons.Clear();
        foreach(var jo in jsons_im) { jo.Clear(); }; jsons_im.Clear();
        stopFunc = null;
        readyAct = null;

        jopool.Clear();

        if(mode_extra_jo != null) { mode_extra_jo.Clear(); mode_extra_jo = null; }

        // The list is nulled here, so Update must not run after this; Awake creates a fresh one.
        additionalUpdateFunc.Clear(); additionalUpdateFunc = null;

        Close();
        s_inst = null;
    }

    public void Awake()
    {
        // A second instance returns here, leaving the statics to the first; its panel references
        // are not handed to ADVCmds.
        if(s_inst != null) return;

        s_inst = this;

        ph         = 0;
        isReady    = false;
        isGo       = false;
        towatch_ready = false;
        bError     = false;
        
        writer2 = new JSONObject();

        useServer = true;

        mode_extra_jo = new JSONObject();

        additionalUpdateFunc = new LinkedList<Action>();

        // 絵を表示するためのパネル
        ADVCmds.tex2DPanel   = tex2DPanel; tex2DPanel = null;

        // The panels go to ADVCmds and this component drops its own references.
        ADVCmds.advLabel = advLabel; advLabel = null;
    }

    protected static void CallBackFromJS(string str)
    {
        // The page sends URL-escaped text, which is unescaped before being parsed as JSON.
        string s = WWW.UnEscapeURL(str);
        EntryCmdJson(s);
    }


    /// <summary>
    /// Handles the start page's first "ready" in place of the normal path: clears the flag, sends
    /// changeMode, renames the command so it no longer matches "ready", and answers its callBack
    /// here, then sets callBack false so ExecJSCallBack does not reply a second time.
    /// </summary>
    private static void FuncOverride1stReady( JSONObject jo )
    {
        isOverride1stReady = false;

        ChangeModeCB();

        jo["command"] = "processedReady";

        if( jo.ContainsKey("callBack") && jo["callBack"].Boolean )
        {
            double id;
            jo.TryGetNumber("id", out id);
            long ID = (long)id;

            JSONObject writer = new JSONObject();
            writer.Add("id", new JSONValue((double)ID));
            writer.Add("result", new JSONValue(true));

            string param = "UnityCallBack(" + writer.ToString() + ");";

            if (webview != null) webview.EvaluateJS(param);

            if( writer != null ) { writer.Clear(); }

            jo["callBack"] = new JSONValue(false);
        }
    }

	public static void EntryCmdJson(string str)
	{
        // エラーならコマンド受付はすぐに打ち止める
        if(bError) return;
        if(bStopEntryCmd) return;

		// Wrapping lets one parse handle both shapes: '[{"command":"a"},{"command":"b"}]' becomes
		// {"src":[...]}, while a single object becomes {"src":{...}}.
		var jo = JSONObject.Parse("{\"src\":" + str + "}");

        // This local hides the static jsonSrc; the static one is set only in phase 10 of Update.
        var jsonSrc = jo.GetValue("src");

        // In an array, only the first "ready" of the batch is intercepted.
        if( isOverride1stReady ) 
        {
            if( jsonSrc.Type == JSONValueType.Array )
            {
                for( int k=0; k<jsonSrc.Array.Length; k++ )
                {
                    if( jsonSrc.Array[k].Obj["command"].Str == "ready" )
                    {
                        FuncOverride1stReady( jsonSrc.Array[k].Obj );
                        break;
                    }
                }
            }
            else
            {
                if( jsonSrc.Obj["command"].Str == "ready" )
                {
                    FuncOverride1stReady( jsonSrc.Obj );
                }
            }
        }
          
        // Each command is also passed to the immediate path, which ExecCmdIM runs at the start of
        // the next Update, before the batch reaches phase 20.
        lock( jsons_im )
        {
            if( jsonSrc.Type == JSONValueType.Array )
            {
                foreach( var it in jsonSrc.Array )
                {
                    ADVCmds.EntryCmdIM(it.Obj);
                }
            }
            else
            {
                ADVCmds.EntryCmdIM(jsonSrc.Obj);
            }
        }

        // 読み込みの数カウントとめてやる
        if(s_inst.bLoadCount)
        {
            // Example: with counting on, a batch [load, load, end, load] raises loadMax to 2 and
            // switches counting off at end, so the last load is not counted.
            if(jsonSrc.Type == JSONValueType.Array)
            {
                for(int k=0; k<jsonSrc.Array.Length; k++)
                {
                    string command;
                    if(jsonSrc.Array[k].Obj.TryGetString("command", out command))
                    {
                        if(ADVCmds.hsLoadCmds.Contains(command))
                        {
                            s_inst.loadMax++;
                        }
                        else
                        {
                            if(ADVCmds.hsLoadWatchEnds.Contains(command))
                            {
                                s_inst.bLoadCount = false;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                string command;
                if( jsonSrc.Obj.TryGetString("command", out command) )
                {
                    if(ADVCmds.hsLoadCmds.Contains(command))
                    {
                        s_inst.loadMax++;
                    }
                    else
                    {
                        if(ADVCmds.hsLoadWatchEnds.Contains(command))
                        {
                            s_inst.bLoadCount = false;
                        }
                    }
                }
            }
        }

        // The whole wrapper is queued; phase 10 takes batches in arrival order.
        lock ( jsons ) { jsons.Enqueue(jo); }
    }

    private static void ClearCmdJsons()
    {
        foreach( var jo in jsons    ) { jo.Clear(); }; jsons.Clear();
        foreach( var jo in jsons_im ) { jo.Clear(); }; jsons_im.Clear();
    }

    public static void SetUp()
    {
        // Needs Awake to have set s_inst.
        s_inst.StartCoroutine( s_inst.CorSetUp() );
    }

    public IEnumerator CorSetUp()
	{
        // Setup runs once per instance; ph moves from 0 to 10 only after parameters load, so
        // commands are not processed before then, and a ph already changed elsewhere is kept.
        if(s_inst.initOk) yield break;

        // システムAKB読み込み（内部でパラメーター関連の初期化もかかる）
        yield return base.StartCoroutine(SEADMan.s_inst.LoadSysPRIDELOR());

        // 外部パラメーターのセットアップ
        yield return base.StartCoroutine(ParamWatcher.s_inst._SetUpCor(useServer));

        s_inst.initOk = true;

        if(ph == 0) { ph = 10; }
    }

    public static void SetJSONText(string text)
    {
		// Pending commands are dropped; if a script is already running it is restarted.
		ClearCmdJsons();
        jsontxt = text;

        if( isGo ) { ScriptStart(); }
    }

    public static void SetURL(string url)
    {
        // Asking for the page already loaded keeps it; a different page after one has loaded
        // closes the web view so ScriptStart builds a new one.
        if (s_htmlUrlSend == url)
        {
            return;
        }

        if (s_htmlUrlSend != null)
        {
            // 違う画面に上書きされたら閉じる動作を入れる
            Close();
        }

        s_htmlUrl = url;
    }

    // WebViewを破棄する
    // 外部から呼び出す場合は、そのフレームの呼び出し最後にする
    private static void Close()
    {
        CancelCmdAll();

		if (webview != null)
        {
			// Destroy only takes effect at the end of the frame, so renaming lets a new
			// "WebViewObject" created in the same frame be told apart.
			webview.gameObject.name = "WebViewObject_Dest";
            GameObject.Destroy(webview.gameObject);
			webview = null;
            s_htmlUrl = null;
            s_htmlUrlSend = null;
		}

        isReady = false;
        cur_mode = Mode.NULL;
    }

	public static void CreateWebView()
	{
		if (webview != null) return;

		var go = new GameObject("WebViewObject");
		webview = go.AddComponent<WebViewObject>();

		if (webview != null)
		{
			// Registers CallBackFromJS as the channel for messages from the page.
			webview.Init(CallBackFromJS);
            
            // Parented under this object so it is destroyed with it.
            webview.transform.parent = s_inst.transform;

			_Log("<color=red>webview make success</color>");
		}
		else
		{
			_Log("webview make false");
		}
	}

    // JSON読み出しスタート
    public static void ScriptStart()
    {
        isCmdReject = false;

        StopEntryCmd(false);

        CreateWebView();

        // With no page pending nothing is loaded; if the page is already ready the pending
        // readyAct runs now and isGo stays as it was.
        if (!string.IsNullOrEmpty(s_htmlUrl))
		{
			if (webview != null)
			{
				_Log("Set JSON url " + NetworkConfig.ScriptURL + s_htmlUrl);
                webview.LoadURL(NetworkConfig.ScriptURL+s_htmlUrl);
                // Moving the URL from pending to sent stops a repeated ScriptStart from loading it
                // again.
                s_htmlUrlSend = s_htmlUrl;
                s_htmlUrl = null;
			}
		}
		else
		{
            if(isReady)
            {
                if(readyAct != null) { readyAct(); readyAct = null; }
            }

			return;
		}

        isGo = true;
    }

    // 強制的にモード変更
    public static void ChangeMode(Mode mode, Action readyact = null)
    {
        StopEntryCmd(false);

        // Asking for the current mode with a callback runs the callback at once and sends nothing;
        // without a callback, changeMode is sent again.
        if(cur_mode == mode && readyact != null)
        {
            readyact();
            return;
        }

        towatch_ready = true;
        readyAct      = readyact;

        next_mode = mode;

        // Neither branch changes cur_mode, so exactly one runs: with no mode yet the start page
        // loads and changeMode waits for its first ready; otherwise it is sent now.
        if(cur_mode == Mode.NULL)
        {
            isOverride1stReady = true;
            SetURL(starthtml);
            ScriptStart();
        }

        if(cur_mode != Mode.NULL) { ChangeModeCB(); }
    }

    // 強制的にモード変更
    public static void ChangeMode(Action readyact = null)
    {
        // Unlike the overload above, next_mode and readyAct keep their earlier values.
        StopEntryCmd(false);

        towatch_ready = true;

        if(cur_mode == Mode.NULL)
        {
            isOverride1stReady = true;
            SetURL(starthtml);
            ScriptStart();
        }

        if(cur_mode != Mode.NULL) { ChangeModeCB(); }
    }

    private static void ChangeModeCB()
    {
        // Queued commands are cancelled and isReady cleared, so later JsCall messages wait in
        // jopool until the page replies ready.
        CancelCmdAll();

        StopEntryCmd(false);

        isReady = false;
        isCmdReject = false;

        JSONObject jo_changeMode;
        // Example: for Mode.BATTLE the message is a copy of mode_extra_jo plus "com":"changeMode"
        // and "mode":"battle"; Mode.NULL adds no mode. A set changeModeJson is used as it is,
        // gaining "com" only if missing.
        if(changeModeJson == null)
        {
            jo_changeMode = new JSONObject(mode_extra_jo);
            jo_changeMode.Add("com", "changeMode"); switch(next_mode)
            {
                case Mode.TOP:           jo_changeMode.Add("mode", "top");           break;
                case Mode.BATTLE:        jo_changeMode.Add("mode", "battle");        break;
                case Mode.COMMUNICATION: jo_changeMode.Add("mode", "communication"); break;
                case Mode.TUTORIAL:      jo_changeMode.Add("mode", "tutorial");      break;
                case Mode.LOGIN_BONUS:   jo_changeMode.Add("mode", "login_bonus");   break;
                case Mode.COMMU_SELECT:  jo_changeMode.Add("mode", "commu_select");  break;
                case Mode.LOADING:       jo_changeMode.Add("mode", "loading");       break;
            }
        }
        else
        {
            jo_changeMode = changeModeJson;
            if(!jo_changeMode.ContainsKey("com"))
            {
                jo_changeMode.Add("com", "changeMode");
            }
        }

        // Forced send, because with isReady just cleared JsCall would otherwise pool it; cur_mode
        // changes when it is sent, not when the page answers.
        JsCall( jo_changeMode, true );
        cur_mode = next_mode;

        isGo = true;
    }
	
    public static bool CmdFunc_Ready()
    {
        towatch_ready = false;
        isReady = true;

        for(int k=0; k<jopool.Count; k++)
        {
            // Pooled messages go out as quoted strings to JSUnityCall, while direct sends use
            // JSUnityCall2 with an object literal.
            webview.EvaluateJS("JSUnityCall('"+jopool[k].Obj.ToString()+"');");
            jopool[k].Obj.Clear();
        }
        jopool.Clear();

        if(readyAct != null) { readyAct(); readyAct = null; }

        return true;
    }

    public static void Stop()
    {
        Stop( null );
    }

    /// <summary>
    /// "stop" travels through the same entry path as page commands, so it runs in queue order; func
    /// runs later in CmdFunc_Stop, or at once when there is no web view.
    /// </summary>
    public static void Stop( Action func )
    {
        CancelCmdAll();

        if( webview != null )
        {
            JSONObject jo = new JSONObject();
            jo.Add("command", "stop");

            ADVCore.EntryCmdJson(jo.ToString());

            jo.Clear();

            ADVCore.stopFunc = func;
        }
        else
        {
            if( func != null ) { func(); }
        }
    }
	
	public static bool CmdFunc_Stop()
	{
		if (webview != null)
		{
			webview.gameObject.name = "WebViewObject_Dest";
			GameObject.Destroy(webview.gameObject);
			webview = null;
            s_htmlUrl = null;
            s_htmlUrlSend = null;
		}

        // Unlike Close, cur_mode is left as it was.
        s_htmlUrl         = null;
        s_htmlUrlSend     = null;
        isReady           = false;

        // コマンド受付状態終了
        isGo              = false;

        if(stopFunc != null) { stopFunc(); stopFunc = null; }

        return true;
	}

	public void Update()
	{
        _isReady    = isReady;
        _ph         = ADVCore.ph;

        // Immediate commands run every frame before the phase machine, unless an error is set.
        if( !bError )
        {
            ADVCmds.ExecCmdIM();
        }

		switch( ADVCore.ph )
		{
		case 10:
			// コマンド、あれば実行バッファへ
			if( jsons.Count != 0 )
			{
                if(jsonData != null) { jsonData.Clear(); }
                jsonData = jsons.Dequeue();
                jsonSrc  = jsonData.GetValue("src");
                
				jsonIdx = 0;
                
                towatch_ready = false;

                ADVCore.ph = 20;
			}
			break;

        case 20:
            // Runs as many commands as it can in one frame, answering each one; it leaves when the
            // batch ends (back to 10) or when ExecCmd returns false (to 30).
            while( true )
            {
                jsonCmd = null;

                if( GetObject() )
                {
                    if( isCmdReject ) { } 
                    else
                    {
                        // ロードを待つべきコマンドなのかに応じて終了を行う場合がありうる
                        string command = string.Empty;
                        if( bLoadWatch && jsonCmd.TryGetString("command", out command) )
                        {
                            if( ADVCmds.hsLoadWatchEnds.Contains(command) )
                            {
                                bLoadWatch = false;
                            }
                        }

                        // False means the command is still in progress; phase 30 calls waitFunc
                        // with no null check, so it must be set by then.
                        bool ret = ADVCmds.ExecCmd(jsonCmd);
						if (!ret)
						{
							ph = 30;
							break;
						}

                        // ロードを待つコマンドの場合インクリメント
                        if(bLoadWatch)
                        {
                            if(!String.IsNullOrEmpty(command))
                            {
                                if(ADVCmds.hsLoadCmds.Contains(command)) { loadCnt++; }
                            }
                        }

                        ExecJSCallBack( true );
                    }
                }
                else
                {
                    ph = 10;
                    break;
                }
            }
            break;

		case 30:
			// The command is done once waitFunc returns false: load count, reply, then phase 20
			// continues with the same batch.
			if( !waitFunc() )
			{
                if(bLoadWatch)
                {
                    string command = string.Empty;

                    if( jsonCmd.TryGetString("command", out command) )
                    {
                        if( ADVCmds.hsLoadCmds.Contains(command) ) { loadCnt++; }
                    }
                }
				ExecJSCallBack( true );
				ph = 20;
			}
			break;

        case 40:
            // Moving to 41 opens the dialog only once. Choice 0 returns home; choice 1 restarts
            // the whole mode change if the first ready never came, otherwise resends changeMode
            // while a ready is awaited.
            ph++;
            ErrDlg.Open( "script_timeout_0", ( int ret ) =>
            {
                ADVCore.bError = false;
                switch( ret )
                {
                    case 0:
                        SceneLoader.s_inst.FadeOut( 0.0f );
                        SceneLoader.GoHomeWithLogin();
                        break;

                    case 1:
                        if( isOverride1stReady )
                        {
                            ClearCmdJsons();
                            cur_mode = Mode.NULL;
                            ADVCore.ChangeMode( ADVCore.next_mode, ADVCore.readyAct );
                        }
                        else
                        {
                            if( towatch_ready )
                            {
                                ChangeModeCB();
                            }
                        }
                        ADVCore.ph = 10;
                        break;
                }
            }, true, null);
            break;
		}

        var node = additionalUpdateFunc.First;
        while( node != null )
        {
            // The next node is read before the call, so a callback can remove itself from the
            // list.
            var ntmp = node;
            node = node.Next;
            ntmp.Value();
        }
	}

    public static void CancelCmdAll()
    {
        ClearCmdJsons();

        if( jsonSrc != null && jsonSrc.Type == JSONValueType.Array )
        {
            // Moving the index past the end makes the current array batch yield no more commands;
            // ph 10 and a null waitFunc stop phase 30 polling.
            jsonIdx = jsonSrc.Array.Length;
        }
        
		if(jopool != null) { jopool.Clear(); }
		if(writer2 != null) { writer2.Clear(); }

        if(ADVCore.ph != 10) { ADVCore.ph    = 10; }

        ADVCore.waitFunc = null;
    }
    
    /// <summary>
    /// Example: with a three-command array it returns true with jsonIdx 1, 2 and 3, and the fourth
    /// call releases the batch and returns false.
    /// </summary>
    public bool GetObject()
    {
        jsonCmd = null;

        if( jsonSrc.Type == JSONValueType.Array )
        {
            if( jsonIdx < jsonSrc.Array.Length )
            {
                jsonCmd = jsonSrc.Array[jsonIdx].Obj;
                jsonIdx++;
                return true;
            }
        }
        else
        {
            if(jsonIdx == 0)
            {
                jsonIdx++;
                jsonCmd = jsonSrc.Obj;
                return true;
            }
        }

        jsonData.Clear(); jsonData = null;
        jsonSrc  = null;
        jsonCmd  = null;

        return false;
    }

    public static void JsCall(JSONObject jo)
    {
        JsCall(jo, false);
    }

    public static void JsCall(JSONObject jo, bool fsend)
    {
        if(bError) return;

        bool willSend;

        // Sends now if forced or the page is ready, otherwise pools. After a direct send jo is
        // cleared, so callers must not reuse it; pooled objects live until the flush.
        if(fsend) { willSend = true; }
        else      { willSend = isReady;         }

        string str = jo.ToString();
        string s = "JSUnityCall2(" + str + ");";

        if(s_inst.jcBuf != null) { s_inst.jcBuf.Clear(); }
        // A copy is kept whether sent or pooled, for JsReCall.
        s_inst.jcBuf = new JSONObject(jo);

        if(willSend && webview != null)
        {
            webview.EvaluateJS(s); jo.Clear();
        }
        else
        {
            jopool.Add( jo );
        }
    }

    public static void JsReCall()
    {
        // Resends a copy of the last message, forced past the ready check.
        var jo = new JSONObject(s_inst.jcBuf);
        JsCall( jo, true );
        jo.Clear();
    }
    
    // ダウンロード（UniWebviewの仕様から、アセットバンドル前提で）
    public static IEnumerator Download( string fn, Action<UnityEngine.Object> func )
    {
        // Loads through SceneLoader as a GameObject and passes the loaded asset to func; the
        // generic version chooses the type.
        yield return s_inst.StartCoroutine( SceneLoader.s_inst.LoadAsset<GameObject>( fn ) );
        func( SceneLoader.s_inst.loadedAsset );
    }

    public static IEnumerator Download<T>( string fn, Action<UnityEngine.Object> func ) where T : UnityEngine.Object
    {
        yield return s_inst.StartCoroutine( SceneLoader.s_inst.LoadAsset<T>( fn ) );
        func( SceneLoader.s_inst.loadedAsset );
    }

    public static void ExecJSCallBack(bool result)
    {
        JSONValue callBack;
		// Replies once per command: the flag is cleared first. Example: {"id":7,"callBack":true}
		// sends UnityCallBack({"id":7,"result":true}).
		jsonCmd.TryGetValue("callBack", out callBack);

		if (callBack == null) { return; }
		if (!callBack.Boolean) { return; }

        callBack.Boolean = false;

        double id;
        jsonCmd.TryGetNumber("id", out id);
        long ID = (long)id;

        writer2.Add("id", new JSONValue((double)ID));
        writer2.Add("result", new JSONValue(result));

        string param = "UnityCallBack(" + writer2.ToString() + ");";

        if (webview != null) webview.EvaluateJS(param);

        writer2.Clear();
    }

    public static void ExecJSCallBackFalse()
    {
        // Forces a false reply even for a command that asked for none.
        var retValue = jsonCmd.GetValue("callBack");
        if(retValue == null)
        {
            retValue = new JSONValue( true );
            jsonCmd.Add("callBack", retValue);
        }
        else
        {
            retValue.Boolean = true;
        }

        ADVCore.ExecJSCallBack( false );
    }

    public static void TOWatch(bool fl)
    {
    }

    public static void LoadWatchOn()
    {
        // Starts both counts from zero.
        s_inst.bLoadWatch = true;

        s_inst.bLoadCount = true;
        s_inst.loadCnt    = 0;
        s_inst.loadMax    = 0;
    }

    public static void StopEntryCmd( bool b )
    {
        bStopEntryCmd = b;
    }
}
