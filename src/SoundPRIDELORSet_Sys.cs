/*
 * Keeps the parent's bank registration but clears its ID list on destroy without unregistering
 * anything.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SoundPRIDELORSet_Sys : SoundPRIDELORSet
{
	public override void OnDestroy() {
		lstID.Clear();
		lstID = null;
	}
}
