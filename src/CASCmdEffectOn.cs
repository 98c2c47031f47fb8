using System;
using UnityEngine;

//==============================================================================
/*!
@brief
エフェクト(BISHAMON、名前で)をキャラのリンカーに出す
 */
//==============================================================================
[System.Serializable]
[CASCmdName("FX")]
[CASCmdMenuItem("Effect/EffectOn")]
public class CASCmdEffectOn : CASCmd
{
	public string effect_name = String.Empty;	// name the effect was entered with (CASequence.bishamons)
	public string linker_name = String.Empty;	// linker of the acting character; empty for the character itself
	public bool nolink;							// true: placed at the linker without following it

	public override void OnDestroy()
	{
		effect_name = null;
		linker_name = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		GameObject linker = seq.atChr.go;
		if(!string.IsNullOrEmpty(linker_name) && seq.atChr.linker != null) {
			GameObject go = seq.atChr.linker.GetLinker(linker_name);
			if(go != null) {
				linker = go;
			}
		}
		if(linker == null) return;
		BishamonMan.EffectOn(effect_name, linker, nolink);
	}
}
