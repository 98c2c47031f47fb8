// Stand-in for UnityEngine.RaycastHit: what a ray hit.
using System;

namespace UnityEngine
{
	public struct RaycastHit
	{
		Collider m_collider;
		float m_distance;
		Vector3 m_point;

		internal RaycastHit(Collider collider, float distance, Vector3 point)
		{
			m_collider = collider;
			m_distance = distance;
			m_point = point;
		}

		public Collider collider { get { return m_collider; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }
		public Vector3 point { get { return m_point; } set { m_point = value; } }
		/// <summary>
		/// Unity returns an attached rigidbody's transform first; here, only the collider's.
		/// </summary>
		public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
	}
}
