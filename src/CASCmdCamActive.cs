/*
 * A timeline command that hands its camera to the sequence at its frame; cam_name is kept beside
 * the reference, but Exec passes only cam.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
カットシーンのカメラを切り替える
 */
//==============================================================================
[System.Serializable]
[CASCmdName("Cam")]
[CASCmdMenuItem("Camera/Active")]
public class CASCmdCamActive : CASCmd
{
	public string cam_name = String.Empty;
	public Camera cam;

	public override void OnDestroy()
	{
		cam = null;
		cam_name = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		seq.CmdSetCam(cam);
	}
}
