/*
 * MainMenuItem shows a count badge on a child named "count". MainMenuMain collects all items below
 * it at Start and relays press and release events to a target object via SendMessage.
 * EnableNewIcon and SetButtonNumber address items by GameObject name and change only the first
 * match. They rely on Start having filled m_items.
 */
using UnityEngine;

public class MainMenuItem : MonoBehaviour
{
    public UISprite m_new;
    public UISprite newSprite {
        get { return m_new; }
        set { m_new = value; }
    }

    // Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void SetItemNumber( int number )
    {
        // Items without a "count" child are left alone; that child needs a "number" child carrying
        // a UILabel.
        if (gameObject.transform.Find("count")) {
            GameObject go = gameObject.transform.Find("count").gameObject;

            // Zero hides the badge; any other value, negative included, is shown as text, so 5
            // becomes "5".
            if (number != 0) {
                UILabel label = go.transform.Find("number").gameObject.GetComponent<UILabel>();

                label.text = number.ToString();
                go.SetActive(true);
            } else {
                go.SetActive(false);
            }
        }
    }
}

public class MainMenuMain : MonoBehaviour
{
    // メニュー項目
    private MainMenuItem[] m_items;

    // イベント通知先
    public GameObject m_EventTarget;
    public string m_EventPressMethodName = "OnPressItem";
    public string m_EventReleaseMethodName = "OnReleaseItem";

    // アイテム初期化
    public void Init() {
    }

    // Use this for initialization
	void Start () {
        m_items = this.gameObject.GetComponentsInChildren<MainMenuItem>();

        // NEW表示はすべてオフ
        for ( int i=0; i < m_items.Length; ++i ) {
            // Every item needs m_new assigned; all NEW sprites start hidden.
            m_items[i].newSprite.enabled = false;
        }
	}

    // Update is called once per frame
	void Update () {
	    
	}

    public GameObject EventTarget {
        set { this.m_EventTarget = value; }
        get { return m_EventTarget; }
    }
    public string EventPressMethodName {
        set { this.m_EventPressMethodName = value; }
        get { return m_EventPressMethodName; }
    }
    public string EventReleaseMethodName {
        set { this.m_EventReleaseMethodName = value; }
        get { return m_EventReleaseMethodName; }
    }

    #region// ゲームオブジェクト イベント =======================================
    void OnPrePressItem( GameObject go ) {
    }

    void OnPressItem( GameObject go ) {
        // An empty method name or a missing target drops the event; otherwise the target needs a
        // method of that name, or Unity reports an error.
        if (m_EventTarget != null && !string.IsNullOrEmpty(m_EventPressMethodName)) {
            m_EventTarget.SendMessage(m_EventPressMethodName, go);
        }
    }
    void OnReleaseItem( GameObject go ) {
        if (m_EventTarget != null && !string.IsNullOrEmpty(m_EventReleaseMethodName)) {
            m_EventTarget.SendMessage(m_EventReleaseMethodName, go);
        }
    }

    void OnLongPressItem( GameObject go ) {
    }

    void OnLongReleaseItem( GameObject go ) {
    }

    #endregion      //===============================================================

    public void EnableNewIcon( string name, bool value ) {
        for ( int i=0; i < m_items.Length; ++i ) {
            if ( m_items[i].name == name ) {
                m_items[i].newSprite.enabled = value;
                break;
            }
        }
    }
    public void SetButtonNumber( string name, int number ) {
        for ( int i=0; i < m_items.Length; ++i ) {
            if ( m_items[i].name == name ) {
                m_items[i].SetItemNumber(number);
                break;
            }
        }
    }
}
