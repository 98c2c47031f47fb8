// Stand-in for UnityEngine.Animation: the legacy animation player; it holds no clips and plays nothing.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationCullingType cullingType;

		// The animation states: none, as no clips are held.
		public IEnumerator GetEnumerator()
		{
			return new AnimationState[0].GetEnumerator();
		}

		// No clip is held, so no state has a name (null, as Unity gives for an unknown name).
		public AnimationState this[string name]
		{
			get { return null; }
		}

		public bool Play()
		{
			return false;
		}

		public bool Play(string animation)
		{
			return false;
		}

		public void CrossFade(string animation)
		{
		}

		public void CrossFade(string animation, float fadeLength)
		{
		}

		public void Blend(string animation, float targetWeight)
		{
		}

		public bool IsPlaying(string name)
		{
			return false;
		}
	}
}
