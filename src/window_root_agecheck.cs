/*
 * Age-confirmation dialog that forwards each YES or NO click by SendMessage to m_Target, calling
 * the method named in m_MethodNameYes or m_MethodNameNo. A null target or method name makes the
 * click do nothing.
 */
using UnityEngine;


public class window_root_agecheck : MonoBehaviour 
{
    //歳を確認
    public GameObject m_Target = null;       //Lobbyでの動作検証時はここをnullにする。
    public string m_MethodNameYes = null; 
    public string m_MethodNameNo = null;   

    void Start () {
    }
    void Update () {
    }

    public void OnClickYES()
    {
        if (m_Target != null && m_MethodNameYes != null)
        {
            m_Target.SendMessage(m_MethodNameYes);
        }
    }

    public void OnClickNO()
    {
        if (m_Target != null && m_MethodNameNo != null)
        {
            m_Target.SendMessage(m_MethodNameNo);
        }
    }
}
