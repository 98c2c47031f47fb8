/*
 * Request dialog that relays its YES and NO clicks to m_Target through SendMessage, calling the
 * method named in m_MethodNameYes or m_MethodNameNo. A click does nothing while either value is
 * null.
 */
using UnityEngine;


public class window_root_request : MonoBehaviour 
{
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
