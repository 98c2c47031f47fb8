// Stand-in for UnityEngine.BoxCollider: a box collider that holds its size.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
}
