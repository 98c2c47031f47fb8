/*
 * A timeline command that makes an effect prefab at a chosen transform through the sequence's own
 * EffectOn, not through BishamonMan's name table.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
エフェクト(PREFAB)を指定のトランスフォームに出す
 */
//==============================================================================
[System.Serializable]
[CASCmdName("FXTransform")]
[CASCmdMenuItem("Effect/EffectOnTransform")]
public class CASCmdEffectOnTransform : CASCmd
{
	public GameObject effect;
	public string target_name = String.Empty;
	public Transform target_t;
	public bool nolink;		// true: placed at the target without following it

	public override void OnDestroy()
	{
		effect = null;
		target_t = null;
		target_name = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		// Nothing is made while the prefab or the target transform is unset.
		if(effect == null || target_t == null) return;
		seq.EffectOn(effect, target_t.gameObject, nolink);
	}
}
