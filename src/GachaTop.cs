/*
 * Scene root that on Start gives GachaTopGUI itself, its ADVGacha and BGM name, then calls init;
 * nothing happens if m_GUI is unassigned.
 */
using UnityEngine;

public class GachaTop : MonoBehaviour {
    public string m_BGMDataStr;           // 変更する BGM のデータ名称
    public ADVGacha m_ADVGacha = null;
    public GachaTopGUI m_GUI = null;

    void OnDestroy() {
        m_ADVGacha = null;
        m_GUI = null;
    }
	void Start () {
        if (m_GUI != null) {
            m_GUI.m_root = this;
            m_GUI.m_ADVGacha = m_ADVGacha;
            m_GUI.m_BGMDataStr = m_BGMDataStr;
            m_GUI.init();
        }
    }

	void Update () {
	
	}
}
