// Stand-in for UnityEngine.Rigidbody: holds its velocities; with no physics it never moves, so it sleeps.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;

		public bool IsSleeping()
		{
			return true;
		}
	}
}
