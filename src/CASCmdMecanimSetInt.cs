/*
 * Editor command that records a Mecanim integer parameter for a target: the target by name and
 * Transform, the parameter name, its int value and a faceShape number. OnDestroy drops these
 * references before the base cleanup runs.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
Mecanimのパラメータを変更
 */
//==============================================================================
[System.Serializable]
[CASCmdName("MecanimInt")]
[CASCmdMenuItem("Mecanim/SetInt")]
public class CASCmdMecanimSetInt : CASCmd
{
	public string target_name = String.Empty;
	public Transform target_t;
	public string value_name = String.Empty;
	public int value;
	public int faceShape;

	public override void OnDestroy()
	{
		target_t = null;
		target_name = null;
		value_name = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
	}
}
