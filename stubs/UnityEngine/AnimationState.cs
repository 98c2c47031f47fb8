// Stand-in for UnityEngine.AnimationState: one clip's state in an Animation.
namespace UnityEngine
{
	public class AnimationState : TrackedReference
	{
		public bool enabled;
		public string name;
	}
}
