/*
 * Holds an accept-all button that Start disables; OnClickAllAgreement sends the message named in
 * m_methodName to m_EventTerget only when both are set, so the button does nothing until a
 * listener is assigned.
 */
using UnityEngine;

/// <summary>
/// フレンド画面ベルハイド表示の全申請に同意台座
/// </summary>
public class freind_allagreement : MonoBehaviour
{
    public friend_topbar1		m_friendTopbar;
	public UIButton				m_agreementButton;

    public GameObject	m_EventTerget;

    public string               m_methodName;

    //-------------------------------
    void OnDestroy()
    {
        m_friendTopbar = null;
        m_agreementButton = null;
        m_EventTerget = null;
    }

    void Start()
    {
        //申請がなければ全申請に同意ボタンは押下できなくしておく
        m_agreementButton.isEnabled = false;
    }

    // Update is called once per frame
    void Update()
    {
   
    }

    public void OnClickAllAgreement()
    {
        //フレンド用の変数に持たせないよう注意する

        //デリゲートをセットしてあればここで呼び出し
        if (m_EventTerget != null && m_methodName!=null)
        {
            m_EventTerget.SendMessage(m_methodName);
        }
    }
}
