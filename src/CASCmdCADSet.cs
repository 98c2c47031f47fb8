/*
 * A timeline command that switches the target character's attachment set to the one with id cad_id
 * and raises the sequence's resetCADSet flag.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
キャラの付属物(CAD)のセットを切り替える。終了時に元のセットへ戻る
 */
//==============================================================================
[System.Serializable]
[CASCmdName("CADSet")]
[CASCmdMenuItem("Chara/CADSet")]
public class CASCmdCADSet : CASCmd
{
	public string target_name = String.Empty;
	public Transform target_t;
	public string cad_id = String.Empty;	// id of a set in the target's CADSetlist

	public override void OnDestroy()
	{
		target_t = null;
		target_name = null;
		cad_id = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		// Nothing happens, and the flag stays down, when the target transform, its CastCtrl or
		// that CastCtrl's cadset is missing.
		if(target_t == null) return;
		CastCtrl cast = target_t.gameObject.GetComponent<CastCtrl>();
		if(cast == null || cast.cadset == null) return;
		cast.cadset.Set(cad_id);
		seq.resetCADSet = true;
	}
}
