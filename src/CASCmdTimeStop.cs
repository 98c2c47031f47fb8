/*
 * Time stop command with two switches, one for the cast and one for others.
 */
using System;
using UnityEngine;


//==============================================================================
/*!
@brief
タイムストップ
 */
//==============================================================================
[System.Serializable]
[CASCmdMenuItem("TimeStop")]
public class CASCmdTimeStop : CASCmd
{
	public bool cast;
	/// <summary>
	/// Others defaults to on, while cast defaults to off.
	/// </summary>
	public bool others = true;

	public override void Exec()
	{
	}
}
