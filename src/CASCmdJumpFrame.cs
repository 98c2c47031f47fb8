/*
 * A timeline command that sends the sequence to jump_frame when its own frame is reached.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
タイムラインの指定フレームへ飛ぶ
 */
//==============================================================================
[System.Serializable]
[CASCmdName("Skip")]
[CASCmdMenuItem("JumpFrame")]
public class CASCmdJumpFrame : CASCmd
{
	public int jump_frame;

	public override void Exec()
	{
		// The command's own frame goes along with the target frame.
		seq.CmdJumpFrame(jump_frame, frame);
	}
}
