/*
 * Character voice command that stores a target by name and Transform plus a voice type string.
 * Exec returns at once when the Transform has not been assigned.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
キャラのボイス
 */
//==============================================================================
[System.Serializable]
[CASCmdName("BtVoice")]
[CASCmdMenuItem("Sound/PlayBtVoice")]
public class CASCmdPlayBtVoice : CASCmd
{
	public string target_name = String.Empty;
	public Transform target_t;
	public string voiceType = String.Empty;

	public override void OnDestroy()
	{
		target_t = null;
		target_name = null;
		voiceType = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		// A missing Transform ends the command quietly instead of raising an exception.
		if(target_t == null) return;
	}
}
