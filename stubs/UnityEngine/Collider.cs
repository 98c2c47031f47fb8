// Stand-in for UnityEngine.Collider: holds its enabled flag; a ray hits it where the physics stand-in says it lies.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			foreach (RaycastHit hit in Physics.RaycastAll(ray))
			{
				if (hit.collider == this && hit.distance <= maxDistance)
				{
					hitInfo = hit;
					return true;
				}
			}
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
