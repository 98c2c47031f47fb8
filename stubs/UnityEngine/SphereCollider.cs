// Stand-in for UnityEngine.SphereCollider: a sphere collider (nothing beyond Collider is used).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
	}
}
