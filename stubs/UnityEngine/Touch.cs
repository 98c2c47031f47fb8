// Stand-in for UnityEngine.Touch: one finger on the screen, as the host sets it through Input.SetTouches.
namespace UnityEngine
{
	public struct Touch
	{
		Vector2 m_position;
		Vector2 m_deltaPosition;
		TouchPhase m_phase;
		int m_fingerId;

		public Vector2 position { get { return m_position; } set { m_position = value; } }
		public Vector2 deltaPosition { get { return m_deltaPosition; } set { m_deltaPosition = value; } }
		public TouchPhase phase { get { return m_phase; } set { m_phase = value; } }
		public int fingerId { get { return m_fingerId; } set { m_fingerId = value; } }
	}
}
