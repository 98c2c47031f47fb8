/*
 * Builds a map at Awake from each state name in the listed Animation components to the component
 * that owns it. PlayExtraAnime can then cross-fade a named state on the right component, and
 * unknown names are ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ExtraAnime : MonoBehaviour
{
	public Animation[] anims;

	[HideInInspector]
	[NonSerialized]
	public Dictionary<string, Animation> dic;

	private void OnDestroy()
	{
		anims = null;
		dic.Clear();
		dic = null;
	}

	private void Awake()
	{
		dic = new Dictionary<string, Animation>();
		Animation[] array = anims;
		foreach (Animation animation in array)
		{
			foreach (AnimationState state in animation)
			{
				// Add throws if two components share a state name.
				dic.Add(state.name, animation);
			}
		}
	}

	private void PlayExtraAnime(string str)
	{
		Animation value;
		if (dic.TryGetValue(str, out value))
		{
			value.CrossFade(str);
		}
	}
}
