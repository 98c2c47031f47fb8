// Stand-in for UnityEngine.TrackedReference: base of engine-side references such as AnimationState.
namespace UnityEngine
{
	public class TrackedReference
	{
	}
}
