/*
 * Holds three alternative layouts of a BP recovery message dialog, one per root object (E, F, B),
 * each with four labels, behind four string properties that hide which layout is in use. Each
 * setter writes the same text into the matching label of all three layouts. Each getter reads from
 * the first active root, checked in E, F, B order. Awake deactivates all three roots, so the
 * getters return null until other code activates one.
 */
using UnityEngine;

/// <summary>
/// メッセージダイアログウィンドウの操作(BP回復限定).
/// </summary>
public class MsgDlgWindowBPRecover : MsgDlgWindow
{
    // 人ごと
    public GameObject m_messageRootE;
    public GameObject m_messageRootF;
    public GameObject m_messageRootB;

    //! 表示パラメータ.
    public UILabel m_messageBPRecoverE;
    public UILabel m_messageBPRecoverE1;
    public UILabel m_messageBPRecoverE2;
    public UILabel m_messageBPRecoverE3;

    public UILabel m_messageBPRecoverF;
    public UILabel m_messageBPRecoverF1;
    public UILabel m_messageBPRecoverF2;
    public UILabel m_messageBPRecoverF3;

    public UILabel m_messageBPRecoverB;
    public UILabel m_messageBPRecoverB1;
    public UILabel m_messageBPRecoverB2;
    public UILabel m_messageBPRecoverB3;

    public string messageBPRecoverE
    {
        get
        {
            // The roots are checked in the fixed order E, F, B, so if more than one is active the
            // E layout's label is read; with no active root the getter returns null.
            if( m_messageRootE.activeSelf == true ){
                return m_messageBPRecoverE.text;
            }
            else
            if( m_messageRootF.activeSelf == true ){
                return m_messageBPRecoverF.text;
            }
            else
            if( m_messageRootB.activeSelf == true ){
                return m_messageBPRecoverB.text;
            }
            return null;
        }

        set
        {
            // Writing all three labels keeps the hidden layouts in sync, so activating a different
            // root later shows the same text without setting it again.
            m_messageBPRecoverE.text = value;
            m_messageBPRecoverF.text = value;
            m_messageBPRecoverB.text = value;
        }
    }
    public string messageBPRecoverE1
    {
        get
        {
            // Same selection rule as messageBPRecoverE, applied to the labels suffixed 1; the
            // properties for 2 and 3 follow it too.
            if (m_messageRootE.activeSelf == true) {
                return m_messageBPRecoverE1.text;
            }
            else
            if (m_messageRootF.activeSelf == true) {
                return m_messageBPRecoverF1.text;
            }
            else
            if (m_messageRootB.activeSelf == true) {
                return m_messageBPRecoverB1.text;
            }
            return null;
        }

        set
        {
            m_messageBPRecoverE1.text = value;
            m_messageBPRecoverF1.text = value;
            m_messageBPRecoverB1.text = value;
        }
    }
    public string messageBPRecoverE2
    {
        get
        {
            if (m_messageRootE.activeSelf == true) {
                return m_messageBPRecoverE2.text;
            }
            else
            if (m_messageRootF.activeSelf == true) {
                return m_messageBPRecoverF2.text;
            }
            else
            if (m_messageRootB.activeSelf == true) {
                return m_messageBPRecoverB2.text;
            }
            return null;
        }

        set
        {
            m_messageBPRecoverE2.text = value;
            m_messageBPRecoverF2.text = value;
            m_messageBPRecoverB2.text = value;
        }
    }
    public string messageBPRecoverE3
    {
        get
        {
            if (m_messageRootE.activeSelf == true) {
                return m_messageBPRecoverE3.text;
            }
            else
            if (m_messageRootF.activeSelf == true) {
                return m_messageBPRecoverF3.text;
            }
            else
            if (m_messageRootB.activeSelf == true) {
                return m_messageBPRecoverB3.text;
            }
            return null;
        }

        set
        {
            m_messageBPRecoverE3.text = value;
            m_messageBPRecoverF3.text = value;
            m_messageBPRecoverB3.text = value;
        }
    }

    private void OnDestroy()
    {
        // Clears the inspector references on destroy; any getter or setter used afterwards would
        // throw a NullReferenceException.
        m_messageRootE = null;
        m_messageRootF = null;
        m_messageRootB = null;

        m_messageBPRecoverE = null;
        m_messageBPRecoverE1 = null;
        m_messageBPRecoverE2 = null;
        m_messageBPRecoverE3 = null;

        m_messageBPRecoverF = null;
        m_messageBPRecoverF1 = null;
        m_messageBPRecoverF2 = null;
        m_messageBPRecoverF3 = null;

        m_messageBPRecoverB = null;
        m_messageBPRecoverB1 = null;
        m_messageBPRecoverB2 = null;
        m_messageBPRecoverB3 = null;
    }

    void Awake()
    {
        // Every layout starts hidden; the one to show is chosen by activating its root after
        // Awake.
        m_messageRootE.SetActive(false);
        m_messageRootF.SetActive(false);
        m_messageRootB.SetActive(false);
    }
};
