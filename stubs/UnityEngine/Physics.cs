// Stand-in for UnityEngine.Physics: there is no physics world, so a ray cast from a screen point hits the colliders that the
// host's tap put under that point (the tapped object's own and its children's), as the screen showed them there.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		static Dictionary<GameObject, Vector3> s_placed = new Dictionary<GameObject, Vector3>();

		// The screen point of a tapped object: one of its own, kept while it lives, in rows across the screen.
		internal static Vector3 Place(GameObject go)
		{
			Vector3 point;
			if (!s_placed.TryGetValue(go, out point))
			{
				int n = s_placed.Count;
				point = new Vector3(Screen.width * ((n % 8) + 0.5f) / 8f, Screen.height * ((n / 8 % 8) + 0.5f) / 8f, 0f);
				s_placed[go] = point;
			}
			return point;
		}

		internal static void Reset()
		{
			s_placed.Clear();
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (!ray.m_fromScreen)
				return hits.ToArray();
			foreach (KeyValuePair<GameObject, Vector3> p in s_placed)
			{
				if (p.Key == null || p.Value.x != ray.m_screen.x || p.Value.y != ray.m_screen.y)
					continue;
				foreach (Collider c in p.Key.GetComponentsInChildren<Collider>())
				{
					if (c.enabled)
						hits.Add(new RaycastHit(c, Vector3.Distance(ray.origin, c.transform.position), c.transform.position));
				}
			}
			return hits.ToArray();
		}
	}
}
