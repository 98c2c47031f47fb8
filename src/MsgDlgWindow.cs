/*
 * Drives one dialog prefab. open activates it, runs the pre-open hook, plays the open tween and
 * arms ESC handling, and the three buttons report indices 0, 1 and 2 through the callback given to
 * open. The callback is cleared around its single use, so each open yields at most one result, and
 * close clears it so clicks during the close tween do nothing. On Android, once openEnd has moved
 * the state to Check, releasing Escape replays button 1's click handlers.
 */
using System;
using UnityEngine;

/// <summary>
/// メッセージダイアログウィンドウの操作.
/// </summary>
public class MsgDlgWindow : MonoBehaviour
{
    //! 表示パラメータ.
    public UILabel m_title;
    public UILabel m_message;
    public UILabel m_button1;
    public UILabel m_button2;
    public UILabel m_button3;

    public TweenCtrl m_rootTween;

    public UIButton m_button1Base;
    public UIButton m_button2Base;
    public UIButton m_button3Base;

    public Action<int> m_clickCB;

    public enum EscKeyState
    {
        None,		//ESCキー動作なし
        Enable,		//ESCキー動作有り（但し開き始めに抑制）
        Check,		//ESCキー動作確認中
    };
    [SerializeField]
    private EscKeyState m_escKeyState = EscKeyState.None;
    [SerializeField]
    private float m_escKeyPressTime = 0.0f;

    private void OnDestroy()
    {
        m_title = null;
        m_message = null;
        m_button1 = null;
        m_button2 = null;
        m_button3 = null;

        m_rootTween = null;

        m_button1Base = null;
        m_button2Base = null;
        m_button3Base = null;

        m_clickCB = null;
    }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Handlers are bound by method name, so renaming OnClickButton1 to OnClickButton3 means
        // changing these strings too; a null button base gets no handler.
        _set_click_event(m_button1Base, "OnClickButton1");
        _set_click_event(m_button2Base, "OnClickButton2");
        _set_click_event(m_button3Base, "OnClickButton3");
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// メッセージを表示する.
    /// </summary>
    /// <param name="clickCB"></param>
    public void open(Action<int> clickCB, Action<GameObject> preOpenCB, bool escKeyEnable)
    {
        gameObject.SetActive(true);

        if (preOpenCB != null)
        {
            // The hook runs after activation but before the open tween starts, so it can adjust
            // the dialog object first.
            preOpenCB(gameObject);
        }

        m_rootTween.Play((int)TweenCtrl.Type.OpenDlgWindow);
        m_clickCB = clickCB;
        // ESC starts as Enable, not Check, so it is ignored until openEnd runs.
        m_escKeyState = escKeyEnable ? EscKeyState.Enable : EscKeyState.None;
        // SE再生： ウィンドウオープン
        SEADMan.Play("sys_window_open", SEADMan.PlayOpt.WaitSingle, SEADMan.soundType.ETC);
    }
    /// <summary>
    /// モーション再生終了で呼ばれる
    /// </summary>
    public void openEnd()
    {
	    if( m_escKeyState == EscKeyState.Enable ){
		    m_escKeyState = EscKeyState.Check;
	    }
    }
    

    /// <summary>
    /// メッセージを閉じる.
    /// </summary>
    public void close()
    {
        m_clickCB = null;
        m_rootTween.Play((int)TweenCtrl.Type.CloseDlgWindow);
        // SE再生： ウィンドウクローズ
        SEADMan.Play("sys_window_close", SEADMan.PlayOpt.WaitSingle, SEADMan.soundType.ETC);
    }

    private void _set_text(UILabel label, string str)
    {
        // Null or empty text leaves the label unchanged, so a reused window shows whatever that
        // label held before.
        if (string.IsNullOrEmpty(str))
        {
            return;
        }

        if (label == null)
        {
            return;
        }

        label.text = str;
    }

    /// <summary>
    /// タイトルを設定する.
    /// </summary>
    /// <param name="str"></param>
    public void SetTitle(string str)
    {
        _set_text(m_title, str);
    }

    /// <summary>
    /// 本文を設定する.
    /// </summary>
    /// <param name="str"></param>
    public void SetMessage(string str)
    {
        _set_text(m_message, str);
    }

    /// <summary>
    /// ボタンを設定する.
    /// </summary>
    /// <param name="button1"></param>
    /// <param name="button2"></param>
    /// <param name="button3"></param>
    public void SetButton(string button1, string button2, string button3)
    {
        _set_text(m_button1, button1);
        _set_text(m_button2, button2);
        _set_text(m_button3, button3);
    }

    private void _set_click_event(UIButton button, string funcName)
    {
        if (string.IsNullOrEmpty(funcName))
        {
            return;
        }
        if (button == null)
        {
            return;
        }

        EventDelegate eventDeletegate = new EventDelegate(this, funcName);
        button.onClick.Add(eventDeletegate);
    }

    private void OnClickButton1()
    {
        if (m_clickCB != null)
        {
            // Copied and cleared before the call, so a click or ESC arriving during the callback
            // finds no callback and does nothing.
            Action<int> clickCB = m_clickCB;
            m_clickCB = null;
            m_escKeyState = EscKeyState.None;
            clickCB(0);

            // 「いいえ」を押した時はキャンセル音
            if (m_button2 == null)
            {
                // The sound depends on whether the window has a second label at all, not on its
                // text: a window without one plays sys_ok, any other plays sys_cancel.
                SEADMan.Play("sys_ok", SEADMan.PlayOpt.WaitSingle, SEADMan.soundType.ETC);
            }
            else
            {
                SEADMan.Play("sys_cancel", SEADMan.PlayOpt.WaitSingle, SEADMan.soundType.ETC);
            }
        }
    }

    private void OnClickButton2()
    {
        if (m_clickCB != null)
        {
            // Index 1 for the second button; here the callback is cleared only after it returns.
            m_clickCB(1);
            m_clickCB = null;
            m_escKeyState = EscKeyState.None;

            SEADMan.Play("sys_choice", SEADMan.PlayOpt.WaitSingle, SEADMan.soundType.ETC);
        }
    }

    private void OnClickButton3()
    {
        if (m_clickCB != null)
        {
            m_clickCB(2);
            m_clickCB = null;
            m_escKeyState = EscKeyState.None;

            SEADMan.Play("sys_choice", SEADMan.PlayOpt.WaitSingle, SEADMan.soundType.ETC);
        }
    }

    public void SetActiveFalse()
    {
        this.gameObject.SetActive(false);
    }

	/// <summary>
	///  ANDROIDのみ ESCキー押下中監視
	/// </summary>
    public void AndroidEscKeyCheck()
    {
        if (m_escKeyState != EscKeyState.Check){
            return;
        }
        // A null callback means a button was already pressed or the window is closing.
        if (m_clickCB == null)
        {
            return;
        }
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        // ESCキーを検出したなら 
		if( Input.GetKeyUp(KeyCode.Escape) == false ){
            return;
        }

        // 前回のキーアップから0.5秒以内なら判定を抜ける
        if ((Time.time - m_escKeyPressTime) < 0.5f)
        {
            return;
        }

        // Updated before the fade check, so a release during a fade still starts a new 0.5 s
        // lockout.
        m_escKeyPressTime = Time.time;	// キーアップ時間更新	

        // フェード中でなければボタン１の処理を実行する
        if (SceneLoader.s_inst.IsFadeExec() ||
            (m_button1Base == null)) {
            return;
        }

        // Runs button 1's registered handlers just as a tap would, so ESC yields result 0 through
        // OnClickButton1.
        EventDelegate.Execute (m_button1Base.onClick);
    }
};
