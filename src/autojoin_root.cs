/*
 * Keeps a one-of-six auto-join rate choice across the m_checks sprites. Each click handler clears
 * all checks, stores its index 0 to 5 in the static s_selectRate and shows that check. On enable,
 * the rate is read from the PlayerPrefs key AUTOJOINRATE, with 0 as default, and its check is
 * shown.
 */
using UnityEngine;

public class autojoin_root : MonoBehaviour
{
    //初期値
    public const int s_defRate = 0;

    //レート指定チェック
    public UISprite[] m_checks;

    /// <summary>
    /// Static, so the chosen rate outlives this object and can be read by other scripts.
    /// </summary>
    static public int s_selectRate = 0;

    void OnDestroy()
    {
        m_checks = null;
    }

    void SetAllCheck(bool sw)
    {
        if (m_checks != null)
        {
            foreach (UISprite s in m_checks)
            {
                s.enabled = sw;
            }
        }
    }

    void Awake()
    {
        SetAllCheck(false);
    }

    void OnEnable()
    {
        s_selectRate = PlayerPrefs.GetInt("AUTOJOINRATE", 0);
        if (m_checks != null)
        {
            // The stored value must be a valid index into m_checks; other checks are cleared here
            // only by Awake, not on later enables.
            m_checks[s_selectRate].enabled = true;
        }
    }

    // Use this for initialization
    void Start()
    {

        
    }

    // Update is called once per frame
    void Update()
    {

    }

    //スクロールバー操作1
    public void OnClickOFF()
    {
        SetAllCheck(false);
        s_selectRate = 0;
        if (m_checks != null)
        {
            // OFF uses index 0, the same slot as the default rate.
            m_checks[s_selectRate].enabled = true;
        }
    }

    //スクロールバー操作2
    public void OnClick1()
    {
        SetAllCheck(false);
        s_selectRate = 1;
        if (m_checks != null)
        {
            m_checks[s_selectRate].enabled = true;
        }
    }

    //スクロールバー操作3
    public void OnClick2()
    {
        SetAllCheck(false);
        s_selectRate = 2;
        if (m_checks != null)
        {
            m_checks[s_selectRate].enabled = true;
        }
    }

    //スクロールバー操作4
    public void OnClick3()
    {
        SetAllCheck(false);
        s_selectRate = 3;
        if (m_checks != null)
        {
            m_checks[s_selectRate].enabled = true;
        }
    }

    //スクロールバー操作5
    public void OnClick4()
    {
        SetAllCheck(false);
        s_selectRate = 4;
        if (m_checks != null)
        {
            m_checks[s_selectRate].enabled = true;
        }
    }

    //スクロールバー操作6
    public void OnClick5()
    {
        SetAllCheck(false);
        s_selectRate = 5;
        if (m_checks != null)
        {
            m_checks[s_selectRate].enabled = true;
        }
    }

}
