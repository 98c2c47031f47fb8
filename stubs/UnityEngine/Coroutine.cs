// Stand-in for UnityEngine.Coroutine: one running IEnumerator of a MonoBehaviour, stepped by the Engine frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		object m_wait;
		float m_resumeAt;
		int m_yieldFrame;
		bool m_yieldedAtEnd;
		List<Coroutine> m_waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_routine = routine;
			m_methodName = methodName;
		}

		// Whether what the coroutine yielded lets it go on now.
		internal bool Ready(bool endOfFrame)
		{
			if (m_done)
				return false;
			if (m_wait is WaitForEndOfFrame)
				return endOfFrame && (Time.frameCount > m_yieldFrame || !m_yieldedAtEnd);
			if (endOfFrame || Time.frameCount <= m_yieldFrame)
				return false;
			if (m_wait is WaitForSeconds)
				return Time.time >= m_resumeAt;
			if (m_wait is Coroutine)
				return ((Coroutine)m_wait).m_done;
			if (m_wait is CustomYieldInstruction)
				return !((CustomYieldInstruction)m_wait).keepWaiting;
			if (m_wait is AsyncOperation)
				return ((AsyncOperation)m_wait).isDone;
			return true;
		}

		internal void Step()
		{
			if (m_done)
				return;
			if (m_owner.m_destroyed || !m_owner.m_gameObject.activeInHierarchy)
			{
				Stop();
				return;
			}
			bool more;
			try
			{
				more = m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				Finish();
				return;
			}
			object cur = m_routine.Current;
			m_yieldFrame = Time.frameCount;
			m_yieldedAtEnd = Engine.s_endOfFrame;
			if (cur is WaitForSeconds)
				m_resumeAt = Time.time + ((WaitForSeconds)cur).m_seconds;
			if (cur is IEnumerator && !(cur is CustomYieldInstruction))
			{
				Coroutine child = new Coroutine(m_owner, (IEnumerator)cur, null);
				Engine.s_coroutines.Add(child);
				child.Step();
				cur = child;
			}
			m_wait = cur;
			// a nested coroutine goes on as soon as it ends; one that already ended lets this one go on next frame
			Coroutine c = cur as Coroutine;
			if (c != null && !c.m_done)
				c.m_waiters.Add(this);
		}

		void Finish()
		{
			m_done = true;
			Engine.s_coroutines.Remove(this);
			foreach (Coroutine w in m_waiters.ToArray())
			{
				if (w.m_wait == this)
					w.Step();
			}
			m_waiters.Clear();
		}

		internal void Stop()
		{
			m_done = true;
			Engine.s_coroutines.Remove(this);
		}
	}
}
