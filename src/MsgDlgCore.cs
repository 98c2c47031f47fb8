/*
 * Queues dialog requests and shows them one at a time. open() only appends to a queue, and
 * Update() takes the head each frame once no window is current; _openImpl picks a prefab window by
 * size, by whether a title is set, and by button count. A button click reaches clickCB through the
 * window, which starts a 0.15 s delayed close and then passes the result to the caller's callback.
 * The queue stays blocked until Update finishes that close. The class also keeps a
 * reference-counted background tween, and it can disable and later restore every UI camera that
 * does not receive events on the dialog layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メッセージダイアログ管理.
/// </summary>
public class MsgDlgCore : MonoBehaviour
{
    //------------------------------------------------------------------------
    // 構造定義.
    //------------------------------------------------------------------------

    /// <summary>
    /// メッセージダイアログテキスト情報.
    /// </summary>
    public class TextData
    {
        public string m_id;                        ///< 管理ID.
        public WindowSize m_size = WindowSize.S;    ///< ウィンドウサイズ.
        public string m_title;                      ///< ウィンドウタイトル.
        public string m_message;                    ///< 本文メッセージ.
        public string m_button1;                    ///< ボタン１.
        public string m_button2;                    ///< ボタン２.
        public string m_button3;                    ///< ボタン３.
        public bool m_escKeyEnable;					///< ESCキーによるメッセージウィンドウアクション実行の有効無効フラグ

        /// <summary>
        /// Shallow copy via MemberwiseClone; called on an OpenParam it also carries the callbacks,
        /// because the runtime type is kept.
        /// </summary>
        public TextData Clone()
        {
            return (TextData)MemberwiseClone();
        }
    }

    /// <summary>
    /// 表示パラメータ.
    /// </summary>
    public class OpenParam : TextData
    {
        public Action<int> m_clickCB;       ///< ボタンを押したときのコールバック.
        public Action<GameObject> m_preOpenCB;

        ~OpenParam()
        {
            m_clickCB = null;
            m_preOpenCB = null;
        }
    }

    //! ウィンドウサイズ.
    public enum WindowSize
    {
        S = 0,  ///< 小さいウィンドウ.
        M,      ///< 普通のウィンドウ.
        L,      ///< 大きいウィンドウ.

        /// <summary>
        /// Marks the end of the sizes that index m_windowS/M/L in _openImpl; values from here up
        /// are never looked up in that array.
        /// </summary>
        SizeCount,

        BPRecover = 10,
    }

    [Serializable]
    public class ButtonSet
    {
        public MsgDlgWindow m_1Button;   ///< ボタン１つウィンドウ.
        public MsgDlgWindow m_2Button;   ///< ボタン２つウィンドウ.
        public MsgDlgWindow m_3Button;   ///< ボタン３つウィンドウ.

        ~ButtonSet()
        {
            m_1Button = null;
            m_2Button = null;
            m_3Button = null;
        }
    }

    //! ウィンドウ表示パターン.
    [Serializable]
    public class WindowSet
    {
        public ButtonSet m_simple;      //!< タイトルが*ついていない*ウィンドウ表示パターン.
        public ButtonSet m_withTitle;   //!< タイトルが*ついている*ウィンドウ表示パターン.

        ~WindowSet()
        {
            m_simple = null;
            m_withTitle = null;
        }
    }

    public GameObject m_rootObj;
    public TweenCtrl m_bgTween = null;
    /// <summary>
    /// Number of openBg calls not yet matched by closeBg; the background tween plays only when this
    /// goes from 0 to 1 and from 1 to 0.
    /// </summary>
    private int m_bgSema;                           //!< バックグラウンドの

    public WindowSet m_windowS;                                 //!< ウィンドウのプレハブ.
    public WindowSet m_windowM;                                 //!< ウィンドウのプレハブ.
    public WindowSet m_windowL;                                 //!< ウィンドウのプレハブ.
    public MsgDlgWindow m_windowBPRecover;                      //!< ウィンドウのプレハブ.

    // 表示中のウィンドウ.
    public MsgDlgWindow m_current;                          //!< 表示中のウィンドウ.
    public Action<int> m_clickCB;                           //!< ボタンがクリックされた時の#OnClicked()呼び出し元に伝える.
    /// <summary>
    /// Taken from the current param and invoked at most once, through preOpenCB, when the window
    /// opens.
    /// </summary>
    public Action<GameObject> m_preOpenCB;

    //! 表示キュー.
    LinkedList<OpenParam> m_openOrder = new LinkedList<OpenParam>();
    /// <summary>
    /// Seconds left before a requested close is carried out; positive only while a close(false) is
    /// pending.
    /// </summary>
    private float m_closeWait;

    // カメラOFFフラグバックアップ
    Dictionary<UICamera, bool> m_uiCamEnableFlagSnaps = new Dictionary<UICamera, bool>();

    private void OnDestroy()
    {
        m_rootObj = null;
        m_bgTween = null;
        m_windowS = null;
        m_windowM = null;
        m_windowL = null;
        m_windowBPRecover = null;
        m_current = null;
        m_clickCB = null;

        if (m_openOrder != null)
        {
            m_openOrder.Clear();
            m_openOrder = null;
        }

        if (m_uiCamEnableFlagSnaps != null)
        {
            m_uiCamEnableFlagSnaps.Clear();
            m_uiCamEnableFlagSnaps = null;
        }
    }

    void Awake()
    {
        // m_rootObj must be assigned before Awake; the root is forced active whatever its saved
        // state.
        m_rootObj.SetActive(true);
    }

    void Start()
    {

    }

    void Update()
    {
        // 遅延クローズ処理
        if (m_closeWait > 0)
        {
            m_closeWait -= Time.deltaTime;
            if (m_closeWait <= 0)
            {
                // The delayed close runs before the queue check, so the next queued dialog can
                // open in the same frame that the previous one clears m_current.
                close(true);
            }
        }

        // 表示キューから表示.
        if (!isOpening() && m_openOrder != null && m_openOrder.Count > 0)
        {
            var listNode = m_openOrder.First;
            var data = listNode.Value;
            _openImpl(data);
            // The head is removed whether or not _openImpl succeeded, so a param that cannot be
            // shown is dropped rather than retried.
            m_openOrder.RemoveFirst();
        }
    }

    /// <summary>
    /// ボタンが押されたら、内部で呼ぶコールバック.
    /// MsgDlgWindowから呼ぶ.
    /// </summary>
    /// <param name="result"></param>
    private void clickCB(int result)
    {
        // 開いてるメッセージウィンドウを閉じる.
        close(false);

        // #OnClicked()の呼び出し元に伝える.
        if (m_clickCB != null)
        {
            // The window is still current here because the close is only scheduled, so an open()
            // made inside this callback is queued and waits out the 0.15 s close.
            m_clickCB(result);
            m_clickCB = null;
        }
    }

    private void preOpenCB(GameObject dlgGO)
    {
	    if( m_preOpenCB != null ){
		    m_preOpenCB( dlgGO );
		    m_preOpenCB = null;
	    }
    }

    /// <summary>
    /// メッセージを表示.
    /// ここではキューに積むだけ.
    /// </summary>
    /// <param name="param"></param>
    public void open(OpenParam param)
    {
        m_openOrder.AddLast(param);
    }

    /// <summary>
    /// メッセージの実表示処理.
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    private bool _openImpl(OpenParam param)
    {
        if (param == null)
        {
            return false;
        }

        // 表示中は基本(遅延クローズの隙間に割り込まれた場合など)は抜ける.
        if (isOpening())
        {
            return false;
        }

        // 使用するウィンドウ設定を決める.
        MsgDlgWindow window = null;
        // Indexed by the WindowSize value, so S, M and L must stay 0, 1 and 2 in this order.
        WindowSet[] winSets = new WindowSet[] {
            m_windowS,
            m_windowM,
            m_windowL,
        };

        if (param.m_size < WindowSize.SizeCount)
        {
            var winSet = winSets[(int)param.m_size];
            if (winSet == null)
            {
                return false;
            }

            var buttonSet = string.IsNullOrEmpty(param.m_title) ? winSet.m_simple : winSet.m_withTitle;
            if (buttonSet == null)
            {
                return false;
            }

            // Buttons are counted from button1 onward and counting stops at the first empty text.
            // Texts for buttons 1 and 3 with button 2 empty give 1. An empty button1 gives 0,
            // which leaves window null and makes the open fail.
            int specificWindow = 0;

            if (!string.IsNullOrEmpty(param.m_button1))
            {
                if (!string.IsNullOrEmpty(param.m_button2))
                {
                    if (!string.IsNullOrEmpty(param.m_button3))
                    {
                        specificWindow = 3;
                    }
                    else
                    {
                        specificWindow = 2;
                    }
                }
                else
                {
                    specificWindow = 1;
                }
            }

            if (specificWindow > 0)
            {
                MsgDlgWindow[] buttonSets = new MsgDlgWindow[] {
                    buttonSet.m_1Button,
                    buttonSet.m_2Button,
                    buttonSet.m_3Button,
                };
                // Example: size M, a title set and three button texts select
                // winSets[1].m_withTitle.m_3Button.
                window = buttonSets[specificWindow - 1];
            }

            if (window == null)
            {
                return false;
            }
        }
        else if( param.m_size == WindowSize.BPRecover ){
            /// BP回復確認時に使用.
            window = m_windowBPRecover;
        }

        // 表示中のウィンドウを設定する.
        m_current = window;
        // Both callbacks are stored before the window opens, because window.open runs preOpenCB at
        // once and that reads m_preOpenCB.
        m_clickCB = param.m_clickCB;
	    m_preOpenCB = param.m_preOpenCB;

        // ボタン自動Disable再開.
        window.m_button1Base.GetComponent<BtnOpe>().ReleaseAutoDisable();

        // テキスト部分を設定する
        window.SetTitle(param.m_title);
        // Texts are set before window.open so they are in place when preOpenCB and the open tween
        // run; an empty string leaves that label's previous text.
        window.SetMessage(param.m_message);
        window.SetButton(param.m_button1, param.m_button2, param.m_button3);

        // ウィンドウを表示する.
        window.open(clickCB, preOpenCB, param.m_escKeyEnable);

        if (ParamWatcher.requireClearCharacterInfo)
        {
            ParamWatcher.ClearCharacterInfoOfUILabel(window.m_message);
        }

        return true;
    }

    /// <summary>
    /// 表示中か.
    /// </summary>
    /// <returns></returns>
    public bool isOpening()
    {
        // Stays true through the 0.15 s delayed close, which is what holds the queue until Update
        // forces the close.
        return m_current != null;
    }

    /// <summary>
    /// 閉じる.
    /// </summary>
    public void close(bool force)
    {
        if (m_current == null)
        {
            return; // もう閉じている.
        }

        // A forced close hides the window and drops the caller's callback at once. Otherwise the
        // window stays current, and each call restarts the 0.15 s wait.
        if (force)
        {
            m_current.close();
            m_current = null;
            m_clickCB = null;
        }
        else
        {
            // 遅延クローズ
            m_closeWait = 0.15f;
        }
    }

    /// <summary>
    /// 監視対象カメラのEnableを切り替える (メッセージダイアログ用)
    /// </summary>
    /// <param name="enable"></param>
    public void SetOtherCameraEnable(bool enable)
    {
        // Disabling records the enabled flag of each found camera whose event mask lacks the
        // dialog layer, then turns that camera off. Enabling restores the recorded flags and
        // empties the record. Calls should alternate, because a second disable overwrites the
        // record with flags that are already false.
        UICamera[] uiCams = FindObjectsOfType<UICamera>();
        if (uiCams != null)
        {
            int dialogLayerMask = LayerMask.GetMask("dialog");

            if (enable)
            {
                foreach (UICamera uiCam in uiCams)
                {
                    // 復元
                    bool preEnabled;
                    if (m_uiCamEnableFlagSnaps.TryGetValue(uiCam, out preEnabled))
                    {
                        uiCam.enabled = preEnabled;
                    }
                }

                m_uiCamEnableFlagSnaps.Clear();
            }
            else {
                m_uiCamEnableFlagSnaps.Clear();

                foreach (UICamera uiCam in uiCams)
                {
                    // Cameras that receive events on the dialog layer are neither recorded nor
                    // disabled.
                    if ((uiCam.eventReceiverMask & dialogLayerMask) != 0)
                    {
                        continue;
                    }

                    m_uiCamEnableFlagSnaps.Add(uiCam, uiCam.enabled);

                    uiCam.enabled = false;
                }
            }
        }
    }

    public void openBg()
    {
        if(m_bgTween != null)
        {
            // Only the first open activates the background and plays its fade-in; nested opens
            // just add to the count, so two openBg calls leave m_bgSema at 2.
            if(m_bgSema == 0)
            {
                m_bgTween.gameObject.SetActive(true);
                m_bgTween.Play((int)TweenCtrl.Type.OpenDlgBgAlpha);
            }
            m_bgSema++;
        }
    }

    public void closeBg()
    {
        // The isBgOpening guard keeps the count from going negative when closeBg is called more
        // often than openBg.
        if (m_bgTween != null && this.isBgOpening())
        {
            m_bgSema--;
            if(m_bgSema <= 0)
            {
                // Plays only when the last outstanding open is released: with a count of 2, the
                // first closeBg leaves 1 and plays nothing. The background object is not
                // deactivated here.
                m_bgTween.Play((int)TweenCtrl.Type.CloseDlgBgAlpha);
                m_bgSema = 0;
            }
        }
    }

    public bool isBgOpening()
    {
        return m_bgSema > 0;
    }

    /// <summary>
    /// ボタン数から MsgDlgCore.WindowSize に変換する
    /// </summary>
    /// <param name="n"></param>
    /// <returns></returns>
    public static MsgDlgCore.WindowSize GetWindowSize(int n)
    {
        // Maps 1 to M and 2 to L; any other n, including 0, 3 or a negative value, keeps the
        // default S.
        MsgDlgCore.WindowSize size = MsgDlgCore.WindowSize.S;

        switch (n)
        {
        case 1:
            size = MsgDlgCore.WindowSize.M;
            break;
        case 2:
            size = MsgDlgCore.WindowSize.L;
            break;
        default:
            break;
        }

        return size;
    }
};
