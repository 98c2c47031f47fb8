/*
 * Registration dialog whose YES and NO clicks are forwarded by SendMessage to m_Target. Each click
 * invokes the method name stored in m_MethodNameYes or m_MethodNameNo, and the click is ignored
 * whenever the target or that name is null.
 */
using UnityEngine;


public class window_root_registration : MonoBehaviour 
{
    public GameObject m_Target = null;       //Lobbyでの動作検証時はここをnullにする。
    public string m_MethodNameYes = null; 
    public string m_MethodNameNo = null;    
    public UILabel m_registdata;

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


    public void OnSelectYear()
    {


    }


    public void OnSelectMonth()
    {


    }

}
