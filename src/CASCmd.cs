using System;
using UnityEngine;

//==============================================================================
/*!
@brief
Base of the cut-in commands. Each command sits on a CASTimeLine of a CASequence at its frame;
the sequence runs it (Exec) once the cut-in's time passes that frame.
 */
//==============================================================================
[System.Serializable]
public class CASCmd : MonoBehaviour
{
	public int frame;							// frame on the timeline (30 per second, from 1)
	[HideInInspector] public CASequence seq;	// sequence that runs this command

	public virtual void OnDestroy()
	{
		seq = null;
	}

	public virtual void Exec()
	{
	}
}
