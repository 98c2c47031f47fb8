// Stand-in for UnityEngine.MeshCollider: a mesh collider (nothing beyond Collider is used).
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
	}
}
