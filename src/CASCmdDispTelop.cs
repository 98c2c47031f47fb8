/*
 * A timeline command that gives a telop prefab to the sequence to show at its frame.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
テロップ(NGUIのPREFAB)を表示
 */
//==============================================================================
[System.Serializable]
[CASCmdName("Telop")]
[CASCmdMenuItem("GUI/DispTelop")]
public class CASCmdDispTelop : CASCmd
{
	public GameObject telop;

	public override void OnDestroy()
	{
		telop = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		// An empty telop slot skips the command rather than handing null to the sequence.
		if(telop == null) return;
		seq.CmdDispTelop(telop);
	}
}
