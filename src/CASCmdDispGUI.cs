/*
 * A timeline command that passes its on flag to the sequence at its frame, switching NGUI display
 * during the cut-in.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
カットシーン中にNGUIを表示するかどうか
 */
//==============================================================================
[System.Serializable]
[CASCmdMenuItem("GUI/DispGUI")]
public class CASCmdDispGUI : CASCmd
{
	public bool on = true;

	public override void Exec()
	{
		seq.CmdDispGUI(on);
	}
}
