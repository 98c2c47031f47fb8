/*
 * A sort-option button with a normal and a selected visual. isEnabled shows or hides both visuals,
 * and isSelected switches which one is active. Press, release, long-press and drag notifications
 * are relayed under the same method names to EventTerget, passing this GameObject, unless
 * EventEnable is false.
 */
using UnityEngine;

public class sortbutton_root : MonoBehaviour
{
    public GameObject m_normal = null;
    public GameObject m_selected = null;
    public UILabel m_text = null;
    public string m_value;
    public bool m_isEnabled;
    public bool m_isSelected;

    public GameObject m_EventTerget = null;
    private bool m_EventEnable = true;

    void OnDestroy()
    {
        m_normal = null;
        m_selected = null;
        m_text = null;
        m_EventTerget = null;
    }

	// Use this for initialization
	void Start () 
    {
        // Applies the inspector values through the setters; the selected state is applied only
        // when the button is enabled, so a disabled button keeps both visuals hidden.
        isEnabled = m_isEnabled;
        if (m_isEnabled)
        {
            isSelected = m_isSelected;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    public GameObject EventTerget
    {
        get { return m_EventTerget; }
        set { m_EventTerget = value; }
    }

    public bool EventEnable
    {
        get { return m_EventEnable; }
        // Besides gating the relays, turns the UIButton on both visuals on or off.
        set
        {
            m_EventEnable = value;
            m_normal.GetComponent<UIButton>().enabled = value;
            m_selected.GetComponent<UIButton>().enabled = value;
        }
    }

    private bool isLongPress = false;

    void OnPrePressItem(GameObject go)
    {
        if (!m_EventEnable) return;

        if (m_EventTerget != null)
        {
            m_EventTerget.SendMessage("OnPrePressItem", gameObject);
        }
    }

    void OnPressItem(GameObject go)
    {
        if (!m_EventEnable) return;
        
        if (m_EventTerget != null)
        {
            m_EventTerget.SendMessage("OnPressItem", gameObject);
        }
    }

    void OnReleaseItem(GameObject go)
    {
        if (!m_EventEnable) return;
        
        if (m_EventTerget != null)
        {
            m_EventTerget.SendMessage("OnReleaseItem", gameObject);
        }
    }

    void OnLongPressItem(GameObject go)
    {
        if (!m_EventEnable) return;

        if (isLongPress) return;

        if (m_EventTerget != null)
        {    
            m_EventTerget.SendMessage("OnLongPressItem", gameObject);
        }
    }

    void OnLongReleaseItem(GameObject go)
    {
        if (!m_EventEnable) return;

        isLongPress = false;

        if (m_EventTerget != null)
        {    
            m_EventTerget.SendMessage("OnLongReleaseItem", gameObject);
        }
    }

    void OnDragPressItem(GameObject go)
    {
        if (!m_EventEnable) return;
        
        if (m_EventTerget != null)
        {    
            m_EventTerget.SendMessage("OnDragPressItem", gameObject);
        }
    }

    /// <summary>
    /// Turns off the normal visual's UIButton, tints its sprite and the label with the button's
    /// disabledColor, and replaces UIDragScrollViewEx with UIDragScrollView.
    /// </summary>
    public void SetDisable()
    {
        UIButton bt = m_normal.GetComponent<UIButton>();
        bt.enabled = false;
        UISprite s = bt.tweenTarget.GetComponent<UISprite>();
        if (s != null)
        {
            s.color = bt.disabledColor;
        }
        Destroy(m_normal.GetComponent<UIDragScrollViewEx>());
        m_normal.AddComponent<UIDragScrollView>();

        m_text.color = bt.disabledColor;
    }

    public bool isEnabled
    {
        get { return m_isEnabled; }
        set
        {
            m_isEnabled = value;
            if (m_isEnabled)
            {
                m_normal.SetActive(true);
                m_selected.SetActive(true);
                m_text.enabled = true;
            }
            else
            {
                m_normal.SetActive(false);
                m_selected.SetActive(false);
                m_text.enabled = false;
            }
        }
    }

    /// <summary>
    /// Does not check isEnabled, so setting it on a disabled button makes one of the visuals active
    /// again.
    /// </summary>
    public bool isSelected
    {
        get { return m_isSelected; }
        set
        {
            m_isSelected = value;
            if (m_isSelected)
            {
                m_normal.SetActive(false);
                m_selected.SetActive(true);
            }
            else
            {
                m_normal.SetActive(true);
                m_selected.SetActive(false);
            }
        }
    }
}
