/*
 * Pins a label over a character by mapping the character's center from the battle camera into UI
 * space. It then shows a number to one decimal place.
 */
using UnityEngine;

public class ActionLinkUI : MonoBehaviour
{
    public UILabel m_xLabel;


	void Start ()
    {
	    
	}
	
    void Update()
    {
	    
	}

    public void Set(float x, CharCtrl2 cc2, Camera uiCam)
    {
		//ポジション変更
		Vector3 pos = Vector3.zero;
        BUtil.ConvPosition(out pos, cc2.GetCenter02().position, BattleCtrl2.s_inst.m_mainCam, uiCam);
        // Drops the converted depth to zero before placing the label.
        pos.z = 0f;
		this.transform.position = pos;

        string xStr = x.ToString("0.0");
        m_xLabel.text = xStr;
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    public void In()
    {
        this.Show(true);
        BUtil.PlayTweensInChildren(gameObject, 1);

    }
}
