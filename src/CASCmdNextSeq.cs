/*
 * Command holding a sequence reference and its name, for the sequence to chain after the reserved
 * one. OnDestroy clears both before the base cleanup.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
予約のシーケンス末尾につなげるシーケンスを変更
 */
//==============================================================================
[System.Serializable]
[CASCmdMenuItem("NextSeq")]
public class CASCmdNextSeq : CASCmd
{
	public CASequence next;
	public string next_name;

	public override void OnDestroy()
	{
		next = null;
		next_name = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
	}
}
