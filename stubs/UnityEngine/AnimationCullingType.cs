// Stand-in for UnityEngine.AnimationCullingType: when an off-screen Animation still animates.
namespace UnityEngine
{
	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
	}
}
