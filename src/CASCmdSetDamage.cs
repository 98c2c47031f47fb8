/*
 * Status command for damage calculation that stores its target as a name and a Transform.
 * OnDestroy nulls both before the base cleanup.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
ダメージ計算
 */
//==============================================================================
[System.Serializable]
[CASCmdMenuItem("Status/SetDamage")]
public class CASCmdSetDamage : CASCmd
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
