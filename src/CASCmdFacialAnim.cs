/*
 * A timeline command that sends its shape number, FacialEvent.BASE unless set, as a FacialShape
 * message to the target's facial object.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
表情(シェイプ番号)の変更
 */
//==============================================================================
[System.Serializable]
[CASCmdName("Facial")]
[CASCmdMenuItem("Facial/FacialAnim")]
public class CASCmdFacialAnim : CASCmd
{
	public string target_name = String.Empty;
	public Transform target_t;
	public int shape = FacialEvent.BASE;

	public override void OnDestroy()
	{
		target_t = null;
		target_name = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		if(target_t == null) return;
		CastCtrl cast = target_t.gameObject.GetComponent<CastCtrl>();
		// Skipped when the target has no CastCtrl or that CastCtrl has no facial object.
		if(cast == null || cast.facial == null) return;
		cast.facial.SendMessage("FacialShape", shape, SendMessageOptions.DontRequireReceiver);
	}
}
