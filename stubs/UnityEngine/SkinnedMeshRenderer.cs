// Stand-in for UnityEngine.SkinnedMeshRenderer: a renderer of a skinned mesh (nothing beyond Renderer is used).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
