// Stand-in for UnityEngine.MonoBehaviour: a script; coroutines and Invoke run in the Engine frame loop.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, null);
			Engine.s_coroutines.Add(co);
			co.Step();
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value != null ? 1 : -1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine = m.Invoke(this, args) as IEnumerator;
			Coroutine co = StartCoroutine(routine);
			if (co != null)
				co.m_methodName = methodName;
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in Engine.s_coroutines.ToArray())
			{
				if (co.m_owner == this && co.m_routine == routine)
					co.Stop();
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_owner == this)
				routine.Stop();
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in Engine.s_coroutines.ToArray())
			{
				if (co.m_owner == this && co.m_methodName == methodName)
					co.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Engine.s_coroutines.ToArray())
			{
				if (co.m_owner == this)
					co.Stop();
			}
		}

		public void Invoke(string methodName, float time)
		{
			Engine.s_invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, -1f));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.s_invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, repeatRate));
		}

		public void CancelInvoke()
		{
			Engine.s_invokes.RemoveAll(i => i.m_owner == this);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.s_invokes.RemoveAll(i => i.m_owner == this && i.m_method == methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return Engine.s_invokes.Exists(i => i.m_owner == this && i.m_method == methodName);
		}
	}
}
