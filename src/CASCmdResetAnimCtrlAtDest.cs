/*
 * Command that asks the owning sequence to reset the animator controller at the destination. Exec
 * only raises a flag on seq, so the reset itself happens wherever the sequence reads that flag.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
アニメコントローラの遷移先の初期化
 */
//==============================================================================
[System.Serializable]
[CASCmdName("ResetAnimCtrlrAtDest")]
[CASCmdMenuItem("Mecanim/ResetAnimatorControllerAtDest")]
public class CASCmdResetAnimCtrlAtDest : CASCmd
{
	public string target_name = String.Empty;
	public Transform target_t;

	public override void OnDestroy()
	{
		target_t = null;
		target_name = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		// The flag stays set after this call, since nothing in this class clears it again.
		seq.resetAC = true;
	}
}
