/*
 * Component holding one ordered command array for a sequence, walked through a cursor idx. Get
 * peeks at the command under the cursor and returns null past the end, and ExecCmd runs that
 * command and then advances the cursor. JumpFrame moves the cursor by frame.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
コマンドリスト
 */
//==============================================================================
[System.Serializable]
public class CASTimeLine : MonoBehaviour
{
	[HideInInspector] public CASequence seq;
	[HideInInspector] public int no;
	public CASCmd[] cmds;

	/// <summary>
	/// Cursor into cmds, set to 0 in Awake; it may reach cmds.Length.
	/// </summary>
	public int idx;

	// ============================================================
	void OnDestroy()
	{
		seq = null;
		cmds = null;
	}

	// ============================================================
	void Awake()
	{
		idx = 0;
	}

	// ============================================================
	public CASCmd Get() { return (idx<cmds.Length)? cmds[idx]:null; }

	// ============================================================
	public void ExecCmd() { cmds[idx].Exec(); idx++; }

	// ============================================================
	public void JumpFrame(int fc)
	{
		// Scans from the start for the first command whose frame is at least fc; with frames 0, 5,
		// 10 and fc 6 the cursor lands on index 2.
		idx = 0;
		while(idx<cmds.Length)
		{
			// If every frame is below fc, idx ends at cmds.Length and Get returns null.
			if(cmds[idx].frame >= fc) break;
			idx++;
		}
	}
}
