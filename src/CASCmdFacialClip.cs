/*
 * A timeline command that sends clip_name as a Facial message to the target's facial object, to
 * play that facial clip.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
表情クリップ(Animation)の再生
 */
//==============================================================================
[System.Serializable]
[CASCmdName("FacialClip")]
[CASCmdMenuItem("Facial/FacialClip")]
public class CASCmdFacialClip : CASCmd
{
	public string target_name = String.Empty;
	public Transform target_t;
	public string clip_name = String.Empty;

	public override void OnDestroy()
	{
		target_t = null;
		target_name = null;
		clip_name = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		if(target_t == null) return;
		CastCtrl cast = target_t.gameObject.GetComponent<CastCtrl>();
		// A target without a CastCtrl or facial object is skipped; a receiver lacking the handler
		// is ignored through DontRequireReceiver.
		if(cast == null || cast.facial == null) return;
		cast.facial.SendMessage("Facial", clip_name, SendMessageOptions.DontRequireReceiver);
	}
}
