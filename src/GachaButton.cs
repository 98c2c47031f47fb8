/*
 * A gacha banner button that sets its label, a count sprite and a highlight object, with each
 * setter doing nothing when its widget is missing.
 */
using UnityEngine;

public class GachaButton : MonoBehaviour {
    public enum Type {
        None,
        Gacha,
        Info
    }
    public Type m_type;
    public string m_gachaId;
    public GachaBanner m_parent;
    public UILabel m_label;
    public UISprite m_countSpr;
    public GameObject m_serviceHighlight;
    public BtnElem m_btnelem;
    public string m_url; // Infoだけ独自に持たせます

    void OnDestroy() {
        m_parent = null;
        m_label = null;
        m_countSpr = null;
        m_serviceHighlight = null;
        m_btnelem = null;
    }
	void Awake () {
	}
	
	void Start () {
	}
	
	void Update () {
	}
    //ボタンのラベルテキストの設定
    public void SetLabelText(string str, bool isHighight = false) {
        if (m_label == null) {
            return;
        }
        m_label.text = str;
    }
    //回数スプライトの設定
    public void SetCountSprite(int count) {
        if (m_countSpr == null) {
            return;
        }
        // 2～10 以外は固定値
        string sprName = "s10";
        if (2 <= count && count <= 10) {
            sprName = "s" + count;
        }
        m_countSpr.spriteName = sprName;
    }

    //NEWマークでハイライト表示
    public void ShowHighlight(bool flg) {
        if (m_serviceHighlight == null) {
            return;
        }
        m_serviceHighlight.SetActive(flg);
    }
}
