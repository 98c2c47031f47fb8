// Stand-in for UnityEngine.CapsuleCollider: a capsule collider (nothing beyond Collider is used).
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
	}
}
