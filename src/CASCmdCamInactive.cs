/*
 * A timeline command that passes null to the same CmdSetCam call a CASCmdCamActive uses, clearing
 * the cut-in camera.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
カットシーンのカメラを止める
 */
//==============================================================================
[System.Serializable]
[CASCmdMenuItem("Camera/Inactive")]
public class CASCmdCamInactive : CASCmd
{
	public override void Exec()
	{
		seq.CmdSetCam(null);
	}
}
