using UnityEngine;

/// <summary>
/// プレイヤーステータスのデッキ数台座
/// </summary>
public class decknumber_status : MonoBehaviour
{
  //上限数表示用のラベル
   	public UILabel	m_deckMax;   //配備可能キャラ上限テキストラベル
   	public UILabel	m_deckNo;    //現在のデッキで編成されたキャラ数ラベル
  //AUTOSETボタンに反応させるオブジェクト
    public GameObject	m_EventTerget;
    public string       m_methodName;


    void OnDestroy()
    {
        m_deckMax = null;
        m_deckNo = null;
        m_EventTerget = null;
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
   
    }

    // ボタンが押されたときに呼び出される
    public void OnClickAutoSet()
    {
        //フレンド用の変数に持たせないよう注意する

        //デリゲートをセットしてあればここで呼び出し
        if (m_EventTerget != null && m_methodName!=null)
        {
            
            // SendMessage without options requires the target to have a receiver for this name.
            m_EventTerget.SendMessage(m_methodName);
        }
    
    }
    
}
