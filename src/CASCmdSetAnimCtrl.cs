/*
 * Command that swaps the body and face animator controllers on a target character. Exec fetches
 * the CastCtrl on the target and assigns each controller only when both it and its destination
 * animator exist.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
アニメコントローラのセット
 */
//==============================================================================
[System.Serializable]
[CASCmdMenuItem("Mecanim/SetAnimatorController")]
[CASCmdName("SetAnimCtrlr")]
public class CASCmdSetAnimCtrl : CASCmd
{
	public string target_name = String.Empty;
	public Transform target_t;
	public string controller_name = String.Empty;
	public RuntimeAnimatorController controller;
	public string faceController_name = String.Empty;
	public RuntimeAnimatorController faceController;

	public override void OnDestroy()
	{
		target_t = null;
		target_name = null;
		controller = null;
		controller_name = null;
		faceController = null;
		faceController_name = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		// target_t must be assigned beforehand, because the lookup dereferences it before any null
		// check.
		CastCtrl cast = target_t.gameObject.GetComponent<CastCtrl>();
		if(cast == null) return;

		// A null controller leaves the body animator's current controller unchanged.
		if(controller != null && cast.anim != null)
		{ //ボディコントローラ
			cast.anim.runtimeAnimatorController = controller;
		}
		// The face animator is reached through two levels, facial and then meca, and each level is
		// checked so that a missing link skips the face swap.
		if(faceController != null && cast.facial != null && cast.facial.meca != null)
		{ //フェイスコントローラ
			cast.facial.meca.runtimeAnimatorController = faceController;
		}
	}
}
