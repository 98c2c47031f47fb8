/*
 * Serializable wrapper around a list of commands.
 */
using System.Collections.Generic;

//==============================================================================
/*!
@brief
コマンドクラス
 */
//==============================================================================
[System.Serializable]
public class Cmds
{
	/// <summary>
	/// Initialized to an empty list so that a new instance never holds null.
	/// </summary>
	public List<CASCmd> cmds = new List<CASCmd>();
}
