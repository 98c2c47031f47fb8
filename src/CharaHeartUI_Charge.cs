/*
 * Flies an object from a start position to a target position over a third of a second, then runs
 * the callback and destroys its own GameObject.
 */
using UnityEngine;

public class CharaHeartUI_Charge : MonoBehaviour
{
    //ちゃんじ中
    public delegate void EndEvent();
    private EndEvent m_endCB=null;

    private Vector3 m_position;
    private Vector3 m_targetPos;
    private Vector3 m_startPos;
    private float m_moveSin = -1f;

    void Start()
    {
    }
	
	void Update () 
	{
	    if ( m_moveSin >= 0f )
	    {
	        // The angle runs from 90 down to 0 degrees at 270 per second, which takes 1/3 second.
	        // t = 1 - sin(angle) goes from 0 to 1, starting slowly and speeding up toward the end.
	        m_moveSin -= 270f * Time.deltaTime;
	        m_moveSin = Mathf.Clamp(m_moveSin, 0f, 90f);

	        float t = 1f - Mathf.Sin(m_moveSin * 0.017453292f);

	        m_position = BUtil.SmoothVector(m_startPos, m_targetPos, t);
	        gameObject.transform.position = m_position;

	        if (m_moveSin <= 0f)
	        {
                //終了
                m_moveSin = -1;
                if (m_endCB != null) m_endCB();

                //去ね
                GameObject.Destroy(gameObject);
	        }
	    }
	}

    public void Set(Vector3 startPos, Vector3 targetPos,EndEvent endCallback = null)
    {
        m_moveSin = 90f;

        m_startPos = startPos;
        m_targetPos = targetPos;

        m_endCB = endCallback;
        
        //ローカル座標なのでうまくとろうのが難しいのでスタートだけ保存して自分で動く

        gameObject.transform.localPosition = startPos;

        gameObject.SetActive(true);
        BUtil.PlayTweensInChildren(this.gameObject, 1);
    }
}
