// Stand-in for UnityEngine.ParticleSystemRenderer: the renderer of a particle system (nothing beyond Renderer is used).
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer
	{
	}
}
