// Stand-in for UnityEngine.AnimatorCullingMode: when an off-screen animator still animates.
namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
	}
}
