using UnityEngine;

/// <summary>
/// Holds the fonts that label setters look up by name in their Awake.
/// </summary>
public class AssetBundlesetterUILabelFonts : MonoBehaviour {
	
	public Font[] m_fonts;


	// @brief 削除時.
	void OnDestroy(){
		if ( m_fonts != null ){
			for (int i=0; i<m_fonts.Length; ++i ){
				// Entries are cleared before the array so no font stays referenced after destroy.
				m_fonts[i] = null;
			}
			m_fonts = null;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
