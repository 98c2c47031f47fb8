/*
 * Start gives the GUI references to this object and the ADVGacha, then calls its init.
 */
using UnityEngine;

public class CharacterCardPowUp : MonoBehaviour {
	public ADVGacha m_ADVGacha;
	public CharacterCardPowUpGUI m_GUI;

	void OnDestroy(){
		m_ADVGacha = null;
		m_GUI = null;
	}

	void Start () {
		if (m_GUI != null) {
			m_GUI.m_root = this;
			m_GUI.m_ADVGacha = m_ADVGacha;
			m_GUI.init();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
