// Stand-in for UnityEngine.GameObject: components, activity, tags, Find, SendMessage/BroadcastMessage by reflection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a component list headed by the object's own Transform and registers each non-asset
	/// object in Engine.s_objects under the active scene. Find and the tag searches walk that list,
	/// while component searches follow Transform parents and children. Activity is read up the
	/// parent chain, and SetActive notifies Engine only when activeInHierarchy actually flips.
	/// Messages go through Engine.Deliver, with BroadcastMessage recursing into active children,
	/// and an error is logged when a required receiver is missing.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_placeholder;	// blank art in place of a loaded asset: it holds whatever script is asked of it, as the asset would have
		internal string m_scene;
		string m_tag = "Untagged";
		int m_layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		// asset: a placeholder prefab that lives outside every scene (never found, never updated).
		internal GameObject(string name, bool asset)
		{
			m_name = name;
			m_isAsset = asset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!asset)
			{
				m_scene = Engine.s_activeScene;
				Engine.s_objects.Add(this);
			}
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public Light light { get { return GetComponent<Light>(); } }

		public string tag
		{
			get { return m_tag; }
			// Any string is stored here, while Unity throws when the tag is not defined in its tag
			// list.
			set { m_tag = value; }
		}

		public int layer
		{
			get { return m_layer; }
			set { m_layer = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_tag == tag;
		}

		// --- activity ---

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_isAsset)
					return false;
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
						return false;
					if (t.m_gameObject.m_isAsset)
						return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_destroyed || m_activeSelf == value)
				return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now)
				Engine.ActiveChanged(this, now);
		}

		// --- components ---

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = Engine.NewComponent(this, type);
			if (c != null && activeInHierarchy && !Engine.s_building)
				Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					return c;
			}
			// Unity's GetComponent only returns components already present. Here a placeholder
			// object instead builds a non-abstract Behaviour of the asked type on demand, fills
			// its fields through Engine.FillFields, wakes it when the object is active and Engine
			// is not building, and returns it.
			if (m_placeholder && !type.IsAbstract && typeof(Behaviour).IsAssignableFrom(type))
			{
				Component added = Engine.NewComponent(this, type);
				Engine.FillFields(added, Placeholders.s_bareScripts.Contains(type) ? 4 : 3);
				if (activeInHierarchy && !Engine.s_building)
					Engine.Wake(added);
				return added;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> res = new List<T>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T)
					res.Add((T)(object)c);
			}
			return res.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> res = new List<Component>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					res.Add(c);
			}
			return res.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> res = new List<Component>();
			// the object itself is searched even when inactive, as in Unity; only inactive children are left out
			Collect(m_transform, type, includeInactive, res, true, true);
			// a placeholder holds what is asked of it, as the asset would have (in itself or a child)
			return res.Count > 0 ? res[0] : m_placeholder ? GetComponent(type) : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> res = new List<Component>();
			Collect(m_transform, typeof(T), includeInactive, res, false);
			T[] arr = new T[res.Count];
			for (int i = 0; i < arr.Length; i++)
				arr[i] = (T)(object)res[i];
			return arr;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> res = new List<Component>();
			Collect(m_transform, type, includeInactive, res, false);
			return res.ToArray();
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> res = new List<T>();
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!includeInactive && !t.m_gameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.m_gameObject.m_components)
				{
					if (!c.m_destroyed && c is T)
						res.Add((T)(object)c);
				}
			}
			return res.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			T[] all = GetComponentsInParent<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		static void Collect(Transform t, Type type, bool includeInactive, List<Component> res, bool firstOnly, bool self = false)
		{
			GameObject go = t.m_gameObject;
			if (go.m_destroyed || (!includeInactive && !self && !go.activeInHierarchy))
				return;
			foreach (Component c in go.m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					res.Add(c);
					if (firstOnly)
						return;
				}
			}
			foreach (Transform ch in t.m_children.ToArray())
			{
				Collect(ch, type, includeInactive, res, firstOnly);
				if (firstOnly && res.Count > 0)
					return;
			}
		}

		// --- messages ---

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
				return;
			bool found = Engine.Deliver(this, methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy)
				return;
			bool found = Broadcast(m_transform, methodName, parameter);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(Transform t, string methodName, object parameter)
		{
			if (!t.m_gameObject.activeInHierarchy)
				return false;
			bool found = Engine.Deliver(t.m_gameObject, methodName, parameter);
			foreach (Transform ch in t.m_children.ToArray())
				found |= Broadcast(ch, methodName, parameter);
			return found;
		}

		// --- find ---

		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			foreach (GameObject go in Engine.s_objects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy)
					continue;
				if (slash < 0)
				{
					if (go.m_name == path && (!rooted || go.m_transform.m_parent == null))
						return go;
					continue;
				}
				// path: the first part names this object, the rest is found below it
				if (go.m_name != path.Substring(0, slash) || (rooted && go.m_transform.m_parent != null))
					continue;
				Transform t = go.m_transform.Find(path.Substring(slash + 1));
				if (t != null && t.m_gameObject.activeInHierarchy)
					return t.m_gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, whereas Unity throws; FindWithTag
		/// and FindGameObjectWithTag inherit this and return null.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> res = new List<GameObject>();
			foreach (GameObject go in Engine.s_objects)
			{
				if (!go.m_destroyed && go.m_tag == tag && go.activeInHierarchy)
					res.Add(go);
			}
			return res.ToArray();
		}

		internal override void DestroyNow()
		{
			Engine.DestroyGameObject(this);
		}
	}
}
