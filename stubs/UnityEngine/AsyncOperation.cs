// Stand-in for UnityEngine.AsyncOperation: a coroutine waits until isDone, which is never before the frame after the one that asked.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		int m_frame = Time.frameCount;

		public bool isDone { get { return m_done && Time.frameCount > m_frame; } }
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}
