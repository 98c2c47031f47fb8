// Stand-in for UnityEngine.AnimationCurve: a curve held as its keys.
namespace UnityEngine
{
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public int length { get { return keys.Length; } }
	}
}
