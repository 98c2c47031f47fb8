/*
 * Status command for HP recovery that stores its target as a name and a Transform. OnDestroy nulls
 * both before calling the base cleanup.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
HPの回復
 */
//==============================================================================
[System.Serializable]
[CASCmdMenuItem("Status/RecoverHP")]
public class CASCmdRecoverHP : CASCmd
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
	}
}
