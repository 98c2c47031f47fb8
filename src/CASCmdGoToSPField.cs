/*
 * A timeline command that asks the sequence to enter special field id at its frame; the default id
 * is nobody.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
スペシャルフィールドへ移行 (キャラだけ、黒背景など)
 */
//==============================================================================
[System.Serializable]
[CASCmdMenuItem("SpecialField/GoToSPField")]
public class CASCmdGoToSPField : CASCmd
{
	public CASequence.spFieldID id = CASequence.spFieldID.nobody;

	public override void Exec()
	{
		seq.CmdGoToSPField(id);
	}
}
