// Stand-in for UnityEngine.Keyframe: one key of an AnimationCurve.
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
	}
}
