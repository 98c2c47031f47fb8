using System;
using UnityEngine;

//==============================================================================
/*!
@brief
AKBの再生
 */
//==============================================================================
[System.Serializable]
[CASCmdMenuItem("Sound/PlayPRIDELOR")]
[CASCmdName("SE(PRIDELOR)")]
public class CASCmdPlayPRIDELOR : CASCmd
{
	/// <summary>
	/// Hidden from the inspector, so these are set by editor code rather than by hand.
	/// </summary>
	[HideInInspector] public string akbid = String.Empty;
	[HideInInspector] public TextAsset pridelor;

	public override void OnDestroy()
	{
		akbid = null;
		pridelor = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		// Plays by the id string alone; the pridelor asset is not read here.
		seq.PlayPRIDELOR(akbid);
	}
}
