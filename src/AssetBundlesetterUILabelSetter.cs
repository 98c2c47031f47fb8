/*
 * Sets this object's UILabel font from a shared font list when it awakes. It finds the GameObject
 * named "AssetBundlesetterUILabelFonts", scans its m_fonts in order, and assigns the first font
 * whose name equals m_fontName. OnDestroy clears that font reference.
 */
using UnityEngine;

public class AssetBundlesetterUILabelSetter : MonoBehaviour {
	
	public string m_fontName;
	
	private UILabel uil = null;

	// @brief 削除時.
	void OnDestroy(){
		if ( uil != null ){
			uil.trueTypeFont = null;
			uil = null;
		}
	}
	
	
	void Awake(){
		uil = gameObject.GetComponent<UILabel>();
		if ( uil != null ){
			// manager的なところからtypefaceリストを貰ってくる
			GameObject abi = GameObject.Find( "AssetBundlesetterUILabelFonts" );
			if ( abi != null ){
				AssetBundlesetterUILabelFonts abif = abi.GetComponent<AssetBundlesetterUILabelFonts>();
				if ( abif != null && abif.m_fonts != null ){
					foreach( Font f in abif.m_fonts ){
						if ( f.name == m_fontName ){
							uil.trueTypeFont = (Font)f;
							break;
						}
					}
				}
			}
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
