// Stand-in for UnityEngine.Collider: holds its enabled flag; there is no physics world, so rays hit nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
