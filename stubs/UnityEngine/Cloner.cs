// Stand-in for the copying behind UnityEngine.Object.Instantiate: a deep copy of a GameObject hierarchy whose inner references point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component)
				srcGo = ((Component)original).gameObject;
			if (srcGo == null)
				return original.CloneAsset();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			GameObject root = CloneTree(srcGo, null, map, sources);
			root.m_name = srcGo.m_name + "(Clone)";
			foreach (Component src in sources)
				CopyFields(src, (Component)map[src], map);

			if (parent != null)
				root.m_transform.SetParent(parent, false);
			if (setPose)
			{
				root.m_transform.position = position;
				root.m_transform.rotation = rotation;
			}
			if (root.activeInHierarchy)
				Engine.ActiveChanged(root, true);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject go = new GameObject(src.m_name);
			go.m_activeSelf = src.m_activeSelf;
			go.m_placeholder = src.m_placeholder;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			Transform t = go.m_transform;
			t.localPosition = src.m_transform.localPosition;
			t.localRotation = src.m_transform.localRotation;
			t.localScale = src.m_transform.localScale;
			map[src.m_transform] = t;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component nc = Engine.NewComponent(go, c.GetType());
				if (nc == null)
					continue;
				if (c is Behaviour)
					((Behaviour)nc).m_enabled = ((Behaviour)c).m_enabled;
				map[c] = nc;
				sources.Add(c);
			}
			foreach (Transform ch in src.m_transform.m_children)
				CloneTree(ch.m_gameObject, t, map, sources);
			return go;
		}

		// The game's scripts keep their serialized fields (public or [SerializeField]); the stand-ins keep every field that is not [NonSerialized].
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			bool standIn = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool all = standIn || t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!all && !Engine.IsSerialized(f))
						continue;
					f.SetValue(dst, Copy(f.GetValue(src), map, 0));
				}
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null)
				return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Type type = v.GetType();
			if (type.IsPrimitive || type.IsEnum || v is string || depth > 5)
				return v;
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				if (a.Rank == 1)
				{
					for (int i = 0; i < a.Length; i++)
						a.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				}
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object e in src)
					list.Add(Copy(e, map, depth + 1));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.Assembly != typeof(object).Assembly && !(v is Delegate))
			{
				object n = RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					// Every field of a nested [Serializable] class is copied here, including
					// private fields without [SerializeField]; Unity's serializer copies only its
					// public and [SerializeField] fields.
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
				}
				return n;
			}
			// A value of a type Unity doesn't serialize, such as a dictionary in a public field,
			// is shared with the original here; in Unity the clone keeps its own initial value.
			return v;
		}
	}
}
