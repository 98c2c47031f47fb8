// Stand-in for NGUI's EventDelegate: a callback, or a method of a MonoBehaviour called by name through reflection; serialized
// as NGUI's is, so a copied object's delegates call the copy's own scripts.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour m_target;
	string m_methodName;
	Callback m_callback;
	object[] m_args = new object[0];

	public EventDelegate(Callback call)
	{
		m_callback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		m_target = target;
		m_methodName = methodName;
	}

	// As the editor sets it: a method with its arguments.
	public EventDelegate(MonoBehaviour target, string methodName, params object[] args) : this(target, methodName)
	{
		m_args = args;
	}

	public bool Execute()
	{
		if (m_callback != null)
		{
			m_callback();
			return true;
		}
		if (m_target == null || string.IsNullOrEmpty(m_methodName)) return false;
		for (Type t = m_target.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] ps = mi.GetParameters();
				if (mi.Name != m_methodName || ps.Length != m_args.Length) continue;
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					args[i] = ps[i].ParameterType.IsEnum ? Enum.Parse(ps[i].ParameterType, m_args[i].ToString()) : Convert.ChangeType(m_args[i], ps[i].ParameterType);
				mi.Invoke(m_target, args);
				return true;
			}
		}
		Debug.LogError("EventDelegate: no method " + m_methodName + " on " + m_target.GetType().Name);
		return false;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null) del.Execute();
		}
	}

	/// <summary>
	/// In this stub Set returns nothing and throws on a null list; NGUI's Set returns the delegate
	/// it added and gives null for a null list.
	/// </summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		list.Clear();
		list.Add(del);
	}

	/// <summary>
	/// Returns nothing here; NGUI's Add returns the delegate it adds.
	/// </summary>
	public static void Add(List<EventDelegate> list, Callback callback)
	{
		list.Add(new EventDelegate(callback));
	}

	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		list.Add(del);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].m_callback == callback)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
