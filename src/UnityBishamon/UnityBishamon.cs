/*
 * IBMSystem builds an IBMEffect from a prefab under a parent object and destroys it; IBMEffect
 * exposes playback control, pause state and activation queries.
 */
using UnityEngine;

namespace UnityBishamon
{
	public interface IBMEffect
	{
		GameObject SelfPrefab { get; set; }	// effect呼び出し用プレハブ
		void StartEffect();
		void StopEffect();
		void ResetEffect();
		void Pause();
		void Resume();
		bool IsPausing();
		bool IsPlaying();
		bool IsAlready();
		bool IsActivation { get; set; }
	}

	// Bishamonの窓口。
	public interface IBMSystem
	{
        IBMEffect CreateEffect(GameObject bmPrefab, GameObject parent, bool startOnOnce);
		void DestroyEffect(IBMEffect effect);
	}
}
