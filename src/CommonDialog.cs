using UnityEngine;

/// <summary>
/// Holds references for a buying dialog with a progress tween; it has no behaviour of its own.
/// </summary>
public class window_buying : MonoBehaviour {
    public UILabel m_text;
    public UILabel m_title;

    public TweenCtrl m_rootTween;

    public GameObject m_dialog;
    public TweenCtrl m_dialogTween;
    public TweenCtrl m_progress;
    
    // Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}

/// <summary>
/// Holds references for a two-button dialog; the button handlers do nothing.
/// </summary>
public class window_normal : MonoBehaviour {
    public UILabel m_no;   // 左のボタンラベル
    public UILabel m_yes;  // 右のボタンラベル
    public UILabel m_text; // 表示文字列
    public UILabel m_title;// タイトル

    public TweenCtrl m_rootTween;
    public TweenCtrl m_dialogTween;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnClickNO() {
    }

    public void OnClickYES() {
    }
}
