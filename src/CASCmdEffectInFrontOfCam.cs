/*
 * A timeline command that makes a named effect through BishamonMan and places it distance units
 * along the camera's forward axis, facing where the camera faces.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
エフェクト(BISHAMON、名前で)をカメラの前に出す
 */
//==============================================================================
[System.Serializable]
[CASCmdName("FXCam")]
[CASCmdMenuItem("Effect/EffectInFrontOfCam")]
public class CASCmdEffectInFrontOfCam : CASCmd
{
	public string effect_name = String.Empty;
	public float distance = 1.0f;		// distance in front of the camera

	public override void OnDestroy()
	{
		effect_name = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		// A camera set by a camera command wins over the sequence's own camera; with neither,
		// nothing is made.
		Camera cam = (seq.activeCam != null) ? seq.activeCam : seq.seqCam;
		if(cam == null) return;
		// nolink keeps the effect out of the camera's hierarchy, so it stays where it is put
		// below.
		GameObject go = BishamonMan.EffectOn(effect_name, cam.gameObject, true);
		if(go == null) return;
		go.transform.position = cam.transform.position + cam.transform.forward * distance;
		go.transform.rotation = cam.transform.rotation;
	}
}
