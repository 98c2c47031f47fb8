// Stand-in for UnityEngine.Ray: an origin and a normalised direction, and the screen point of a ray from a camera.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_origin;
		Vector3 m_direction;
		internal bool m_fromScreen;
		internal Vector3 m_screen;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_origin = origin;
			m_direction = direction.normalized;
			m_fromScreen = false;
			m_screen = Vector3.zero;
		}

		public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return m_origin + m_direction * distance;
		}
	}
}
