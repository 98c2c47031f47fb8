/*
 * Asset that holds a list of animation clips.
 */
using System;
using UnityEngine;

[Serializable]
public class FacialAnimeSet : ScriptableObject
{
	public AnimationClip[] clips;

	private void OnDestroy()
	{
		clips = null;
	}
}
