/*
 * A timeline command that, when its frame is reached, asks the running sequence to leave the
 * special field and return to normal view.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
スペシャルフィールドから通常の表示に戻す
 */
//==============================================================================
[System.Serializable]
[CASCmdMenuItem("SpecialField/BackToSPField")]
public class CASCmdBackToSPField : CASCmd
{
	public override void Exec()
	{
		seq.CmdBackToSPField();
	}
}
