// Stand-in for UnityEngine.TrailRenderer: a renderer of a trail (nothing beyond Renderer is used).
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
	}
}
