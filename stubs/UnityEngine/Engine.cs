// Stand-in for the Unity player loop: runs frames (Start, Update, Invoke, coroutines, LateUpdate, Destroy) and loads scenes from a table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		// Seconds of game time per frame.
		public static float FrameStep = 1f / 30f;

		internal const string DontDestroyScene = "DontDestroyOnLoad";

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Invocation> s_invokes = new List<Invocation>();
		internal static bool s_building;
		internal static bool s_endOfFrame;
		internal static string s_activeScene = "";

		static List<KeyValuePair<string, Type[]>> s_scenes = new List<KeyValuePair<string, Type[]>>();
		static List<PendingLoad> s_loads = new List<PendingLoad>();
		static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

		internal class Invocation
		{
			public MonoBehaviour m_owner;
			public string m_method;
			public float m_time;
			public float m_rate;

			public Invocation(MonoBehaviour owner, string method, float time, float rate)
			{
				m_owner = owner;
				m_method = method;
				m_time = time;
				m_rate = rate;
			}
		}

		class PendingLoad
		{
			public string m_name;
			public bool m_additive;
			public AsyncOperation m_op;
		}

		// --- host hooks ---

		// Adds a scene: its name and the classes of its root objects. The order of adding is the build index.
		// Objects given by path: "Parent/Name" makes Name a child of the scene's root Parent (made empty if no class is given for it).
		static Dictionary<string, string[]> s_paths = new Dictionary<string, string[]>();

		public static void AddScene(string name, params (string path, Type type)[] objects)
		{
			s_paths[name] = Array.ConvertAll(objects, o => o.path);
			AddScene(name, Array.ConvertAll(objects, o => o.type));
		}

		// What the scene file holds beyond its objects (wiring, values, nested settings): run when the scene has been made,
		// before its objects wake, with a lookup of the objects it made by their table paths.
		static Dictionary<string, Action<Func<string, GameObject>>> s_builds = new Dictionary<string, Action<Func<string, GameObject>>>();

		public static void AddSceneBuild(string name, Action<Func<string, GameObject>> build)
		{
			s_builds[name] = build;
		}

		// Serialized fields ("Class.field") that the scene leaves empty: the code sets them at run time or loads them.
		static HashSet<string> s_empty = new HashSet<string>();

		public static void LeaveEmpty(params string[] fields)
		{
			s_empty.UnionWith(fields);
		}

		// GameObject fields that hold a prefab though their name doesn't say so: a child of that name is an asset outside the scene.
		static HashSet<string> s_prefabs = new HashSet<string>();

		public static void HoldsPrefab(params string[] fields)
		{
			s_prefabs.UnionWith(fields);
		}

		// What a missing asset holds: the data class an asset of that name is; a part or a component that art whose name
		// starts so holds; a script that blank art holds bare.
		public static void AddAsset(string name, Type dataClass)
		{
			Placeholders.s_dataAssets[name] = dataClass;
		}

		// A part is a path of children ("a/b"), with a component on the last when given.
		public static void AddAssetPart(string namePrefix, string part, Type component = null)
		{
			if (!Placeholders.s_parts.Contains((namePrefix, part, component)))
				Placeholders.s_parts.Add((namePrefix, part, component));
		}

		public static void AddAssetComponent(string namePrefix, Type component)
		{
			Placeholders.s_components[namePrefix] = component;
		}

		public static void AddBareScript(Type script)
		{
			Placeholders.s_bareScripts.Add(script);
		}

		public static void AddScene(string name, params Type[] classes)
		{
			s_scenes.Add(new KeyValuePair<string, Type[]>(name, classes));
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
				Frame();
		}

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
					return true;
				Frame();
			}
			return done();
		}

		// Destroys everything and forgets scenes, time, input, tapped places, the bundle cache and the prefs cache.
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_transform.m_parent == null)
					DestroyGameObject(go);
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_scenes.Clear();
			s_paths.Clear();
			s_builds.Clear();
			s_empty.Clear();
			s_prefabs.Clear();
			s_order.Clear();
			s_loads.Clear();
			s_destroys.Clear();
			s_building = false;
			s_awayFrames = 0;
			s_activeScene = "";
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			PlayerPrefs.Reset();
			Caching.s_cached.Clear();
		}

		public static void Frame()
		{
			Frame(null);
		}

		// The project's script execution order (Unity's project settings): scripts of a later order run after the others.
		static Dictionary<Type, int> s_order = new Dictionary<Type, int>();

		public static void SetExecutionOrder(Type script, int order)
		{
			s_order[script] = order;
		}

		static MonoBehaviour[] Ordered()
		{
			MonoBehaviour[] all = s_behaviours.ToArray();
			if (s_order.Count == 0)
				return all;
			int o;
			// a stable sort: the same order keeps the order of making
			return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(all, mb => s_order.TryGetValue(mb.GetType(), out o) ? o : 0));
		}

		// A frame whose first script is the host's input handler (as NGUI's UICamera, which answers the input the frame
		// reads before the game's scripts run).
		public static void Frame(Action input)
		{
			ProcessLoads();
			if (s_awayFrames > 0)
				Pause(--s_awayFrames == 1);
			WWW.WaitPending();
			Time.Advance(FrameStep);
			Input.NextFrame();
			if (input != null)
				input();

			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_started && mb.isActiveAndEnabled)
				{
					mb.m_started = true;
					Call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in Ordered())
			{
				if (mb.m_started && mb.isActiveAndEnabled)
					Call(mb, "Update");
			}
			RunInvokes();
			RunCoroutines(false);
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_started && mb.isActiveAndEnabled)
					Call(mb, "LateUpdate");
			}
			s_endOfFrame = true;
			RunCoroutines(true);
			s_endOfFrame = false;
			RunDestroys();
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
		}

		// The app sent to the background and back, as a device does when a web page opens outside it: each script of an
		// active object hears OnApplicationPause(true) at the next frame and OnApplicationPause(false) at the one after.
		static int s_awayFrames;

		internal static void LeaveAndReturn()
		{
			s_awayFrames = 2;
		}

		static void Pause(bool pause)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				MethodInfo m = FindMethod(mb.GetType(), "OnApplicationPause", 1);
				if (m == null || m.GetParameters().Length != 1 || mb.m_destroyed || !mb.m_gameObject.activeInHierarchy)
					continue;
				// an IEnumerator answer runs as a coroutine, as Unity runs such a message
				IEnumerator routine = Invoke(mb, m, new object[] { pause }) as IEnumerator;
				if (routine != null && !mb.m_destroyed)
					mb.StartCoroutine(routine);
			}
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_invokes.ToArray())
			{
				if (inv.m_owner.m_destroyed)
				{
					s_invokes.Remove(inv);
					continue;
				}
				if (Time.time < inv.m_time || !inv.m_owner.m_gameObject.activeInHierarchy)
					continue;
				if (inv.m_rate > 0f)
					inv.m_time += inv.m_rate;
				else
					s_invokes.Remove(inv);
				Call(inv.m_owner, inv.m_method);
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.Ready(endOfFrame))
					co.Step();
			}
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> d in s_destroys.ToArray())
			{
				if (d.Value <= Time.time)
				{
					s_destroys.Remove(d);
					if (!d.Key.m_destroyed)
						d.Key.DestroyNow();
				}
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		// --- scenes ---

		internal static int SceneIndex(string name)
		{
			return s_scenes.FindIndex(s => s.Key == name);
		}

		internal static string SceneName(int index)
		{
			return index >= 0 && index < s_scenes.Count ? s_scenes[index].Key : null;
		}

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			if (name == null || SceneIndex(name) < 0)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return op;
			}
			PendingLoad p = new PendingLoad();
			p.m_name = name;
			p.m_additive = additive;
			p.m_op = op;
			s_loads.Add(p);
			return op;
		}

		internal static bool Unload(string name)
		{
			bool found = false;
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null && go.m_scene == name)
				{
					Object.Destroy(go);
					found = true;
				}
			}
			return found;
		}

		static void ProcessLoads()
		{
			while (s_loads.Count > 0)
			{
				// the destroys asked before the load have run by the time the scene's objects are made (Unity runs them
				// at the end of the frame that asked for the load)
				RunDestroys();
				PendingLoad p = s_loads[0];
				s_loads.RemoveAt(0);
				if (!p.m_additive)
				{
					foreach (GameObject go in s_objects.ToArray())
					{
						if (!go.m_destroyed && go.m_transform.m_parent == null && go.m_scene != DontDestroyScene)
							DestroyGameObject(go);
					}
					s_destroys.RemoveAll(d => d.Key.m_destroyed);
					s_activeScene = p.m_name;
					Time.LevelLoaded();
				}
				MakeScene(p.m_name);
				p.m_op.m_done = true;
				int index = SceneIndex(p.m_name);
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy && FindMethod(mb.GetType(), "OnLevelWasLoaded", 1) != null)
						Deliver(mb, "OnLevelWasLoaded", index);
				}
			}
		}

		static void MakeScene(string name)
		{
			Type[] classes = s_scenes[SceneIndex(name)].Value;
			string[] paths;
			s_paths.TryGetValue(name, out paths);
			List<GameObject> roots = new List<GameObject>();
			List<Component> made = new List<Component>();
			Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
			s_building = true;
			try
			{
				for (int i = 0; i < classes.Length; i++)
				{
					Type t = classes[i];
					string path = paths != null ? paths[i] : t.Name;
					GameObject go = null;
					string prefix = null;
					foreach (string part in path.Split('/'))
					{
						prefix = prefix == null ? part : prefix + "/" + part;
						if (go == null)
						{
							// a root named twice holds both classes on one object
							go = roots.Find(r => r.name == part);
							if (go == null)
							{
								go = new GameObject(part);
								roots.Add(go);
							}
						}
						else if ((part.Contains("Prefab") || part.EndsWith("prefab") || part.StartsWith("pref") || s_prefabs.Contains(part)) && Prefab(go, part) != null)
						{
							// a prefab field of the object above (…Prefab, …prefab, pref…): an asset outside the scene that the field holds
							go = Prefab(go, part);
						}
						else
						{
							Transform held = go.transform.Find(part);
							if (held == null)
							{
								held = new GameObject(part, go.m_isAsset).transform;
								held.SetParent(go.transform, false);
							}
							go = held.gameObject;
						}
						go.m_scene = go.m_isAsset ? null : name;
						byPath[prefix] = go;
					}
					made.Add(NewComponent(go, t));
				}
				made.AddRange(s_prefabScripts);
				s_prefabScripts.Clear();
				foreach (Component c in made)
					FillFields(c, 1);
				Action<Func<string, GameObject>> build;
				if (s_builds.TryGetValue(name, out build))
					build(p => byPath.TryGetValue(p, out GameObject g) ? g : GameObject.Find(p));
			}
			finally
			{
				s_building = false;
			}
			foreach (GameObject go in roots)
			{
				if (!go.m_destroyed && go.activeInHierarchy)
					ActiveChanged(go, true);
			}
		}

		// Gives each null serialized Component/GameObject field a new child object, as the scene would have held one.
		// A nested serializable class (a plain [Serializable] class) is always there, as deserialized, with its own fields filled
		// as the component's.
		internal static void FillFields(Component c, int depth)
		{
			FillFields(c, c.transform, depth, 0);
		}

		// c is a component, or a nested settings object whose parts hang under the object "at" (a child named after it).
		static void FillFields(object c, Transform at, int depth, int nesting)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || f.IsDefined(typeof(HideInInspector), true) || s_empty.Contains(t.Name + "." + f.Name))
						continue;
					Type ft = f.FieldType;
					if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string)
						&& !ft.IsArray && !ft.IsGenericType && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						if (f.GetValue(c) == null)
							f.SetValue(c, Activator.CreateInstance(ft));
						if (nesting < 3)
							FillFields(f.GetValue(c), at == null ? null : at.Find(f.Name) ?? (HoldsParts(ft, 0) ? Child(at, f.Name) : null), depth, nesting + 1);
						continue;
					}
					if (f.GetValue(c) == null)
					{
						// as deserialized: empty arrays, lists and strings; a component or GameObject array holds what the
						// scene table placed under a child of its name ("Obj/field/Elem:Class"), in order
						if (ft.IsArray)
							f.SetValue(c, Elements(at == null ? null : at.Find(f.Name), ft.GetElementType()));
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
							f.SetValue(c, Activator.CreateInstance(ft));
						else if (ft == typeof(string))
							f.SetValue(c, "");
					}
					bool isGo = ft == typeof(GameObject);
					// deeper than three levels only the empty values: no more child objects
					if (depth > 3 || at == null || !isGo && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract))
						continue;
					// a field of the component's own class (as loading_root.s_inst) is no nested copy of it: it stays empty
					if ((f.GetValue(c) as Object) != null || ft.IsAssignableFrom(c.GetType()))
						continue;
					// a child of that name that the scene table made is the one the field holds
					Transform held = at.Find(f.Name);
					if (held != null && (isGo || held.GetComponent(ft) != null))
					{
						f.SetValue(c, isGo ? (object)held.gameObject : held.GetComponent(ft));
						continue;
					}
					// a class that the scene table places is the scene's own object, not a new copy
					Component placed = isGo ? null : Placed(ft);
					if (placed != null)
					{
						f.SetValue(c, placed);
						continue;
					}
					// another scene's own screen, not loaded: the field stays empty until that screen hands itself on
					if (typeof(MonoBehaviour).IsAssignableFrom(ft) && PlacedAtRoot(ft))
						continue;
					// a field named as a prefab (HoldsPrefab) holds an asset outside the scene
					bool prefab = s_prefabs.Contains(f.Name);
					GameObject child = new GameObject(f.Name, at.m_gameObject.m_isAsset || prefab);
					if (!prefab)
						child.m_transform.SetParent(at, false);
					if (isGo)
					{
						f.SetValue(c, child);
						continue;
					}
					Component nc = ft == typeof(Transform) ? child.m_transform : NewComponent(child, ft);
					f.SetValue(c, nc);
					if (nc != child.m_transform)
						FillFields(nc, depth + 1);
				}
			}
		}

		static bool HoldsParts(Type t, int nesting)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				Type ft = f.FieldType;
				if (!IsSerialized(f))
					continue;
				if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
					return true;
				if (nesting < 3 && ft.IsClass && ft != t && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft) && HoldsParts(ft, nesting + 1))
					return true;
			}
			return false;
		}

		static Transform Child(Transform at, string name)
		{
			Transform held = at.Find(name);
			if (held == null)
			{
				held = new GameObject(name, at.m_gameObject.m_isAsset).transform;
				held.SetParent(at, false);
			}
			return held;
		}

		static Array Elements(Transform held, Type t)
		{
			List<Object> list = new List<Object>();
			if (held != null && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)))
			{
				foreach (Transform ch in held.m_children)
				{
					Object e = t == typeof(GameObject) ? ch.gameObject : ch.GetComponent(t);
					if (e != null)
						list.Add(e);
				}
			}
			Array a = Array.CreateInstance(t, list.Count);
			for (int i = 0; i < list.Count; i++)
				a.SetValue(list[i], i);
			return a;
		}

		static GameObject Prefab(GameObject owner, string field)
		{
			foreach (Component c in owner.GetComponents(typeof(Component)))
			{
				FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null && f.FieldType == typeof(GameObject))
				{
					GameObject go = f.GetValue(c) as GameObject;
					if (go == null)
					{
						go = new GameObject(field, true);
						f.SetValue(c, go);
					}
					return go;
				}
				// a script field named as a prefab (HoldsPrefab): the prefab's object holds that script, the field the script
				if (f != null && typeof(Component).IsAssignableFrom(f.FieldType) && s_prefabs.Contains(field))
				{
					Component held = f.GetValue(c) as Component;
					if (held == null)
					{
						held = NewComponent(new GameObject(field, true), f.FieldType);
						f.SetValue(c, held);
						s_prefabScripts.Add(held);
					}
					return held.gameObject;
				}
			}
			return null;
		}

		// The prefabs' scripts made while a scene is made, whose fields are filled with the scene's.
		static List<Component> s_prefabScripts = new List<Component>();

		static Component Placed(Type t)
		{
			foreach (var scene in s_scenes)
			{
				if (Array.IndexOf(scene.Value, t) >= 0)
				{
					foreach (MonoBehaviour mb in s_behaviours)
					{
						// the scene's own objects: its roots and the singletons; parts under them are found by their field's name
						Transform up = mb.m_gameObject.m_transform.m_parent;
						if (!mb.m_destroyed && mb.GetType() == t && (up == null || up.m_gameObject.m_name == "DontDestroyOnLoadObjects"))
							return mb;
					}
				}
			}
			return null;
		}

		static bool PlacedAtRoot(Type t)
		{
			foreach (var scene in s_scenes)
			{
				int i = Array.IndexOf(scene.Value, t);
				string[] paths;
				if (i >= 0 && (!s_paths.TryGetValue(scene.Key, out paths) || paths[i].IndexOf('/') < 0))
					return true;
			}
			return false;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// --- components and lifecycle ---

		internal static Component NewComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform))
				return go.m_transform;
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("Can't add component '" + type.Name + "'.");
				return null;
			}
			Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.m_gameObject = go;
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
				ctor.Invoke(c, null);
			c.m_gameObject = go;
			go.m_components.Add(c);
			if (c is MonoBehaviour)
				s_behaviours.Add((MonoBehaviour)c);
			return c;
		}

		// Awake (once), then OnEnable if the behaviour is enabled.
		internal static void Wake(Component c)
		{
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				Call(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.m_enabled && !b.m_destroyed && b.m_gameObject.activeInHierarchy)
				Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (b.m_live)
				return;
			b.m_live = true;
			Call(b, "OnEnable");
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.m_live)
				return;
			b.m_live = false;
			Call(b, "OnDisable");
		}

		// The GameObject (and those below it that are active themselves) became active or inactive in the hierarchy.
		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (go.m_destroyed)
				return;
			if (active && !go.activeInHierarchy)
				return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed)
					continue;
				if (active)
				{
					if (go.activeInHierarchy)
						Wake(c);
				}
				else
				{
					if (c is Behaviour)
						Disable((Behaviour)c);
					if (c is MonoBehaviour)
						((MonoBehaviour)c).StopAllCoroutines();
				}
			}
			foreach (Transform ch in go.m_transform.m_children.ToArray())
			{
				if (ch.m_gameObject.m_activeSelf)
					ActiveChanged(ch.m_gameObject, active);
			}
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroyed)
				return;
			if (go.activeInHierarchy)
				ActiveChanged(go, false);
			DestroyTree(go);
			if (go.m_transform.m_parent != null)
				go.m_transform.m_parent.m_children.Remove(go.m_transform);
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_awoken && !c.m_destroyed && !(c is Transform))
					Call(c, "OnDestroy");
				c.m_destroyed = true;
			}
			go.m_destroyed = true;
			s_objects.Remove(go);
			foreach (Transform ch in go.m_transform.m_children.ToArray())
				DestroyTree(ch.m_gameObject);
		}

		internal static void DestroyComponent(Component c)
		{
			if (c.m_destroyed)
				return;
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			if (c is Behaviour)
				Disable((Behaviour)c);
			if (c is MonoBehaviour)
				((MonoBehaviour)c).StopAllCoroutines();
			if (c.m_awoken)
				Call(c, "OnDestroy");
			c.m_destroyed = true;
			if (c.m_gameObject != null)
				c.m_gameObject.m_components.Remove(c);
		}

		// --- reflection ---

		// A method of the script by name: args 0 = no parameters, 1 = one parameter first, -1 = none first, else one.
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found))
				return found;
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int n = m.GetParameters().Length;
					if (n == 0 && none == null)
						none = m;
					else if (n == 1 && one == null)
						one = m;
				}
			}
			if (args == 0)
				found = none;
			else if (args == 1)
				found = one ?? none;
			else
				found = none ?? one;
			s_methods[key] = found;
			return found;
		}

		// Calls a message method with no arguments; an IEnumerator result runs as a coroutine (as Start can).
		internal static void Call(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 0);
			if (m == null)
				return;
			object res = Invoke(c, m, null);
			IEnumerator routine = res as IEnumerator;
			if (routine != null && c is MonoBehaviour && !c.m_destroyed)
				((MonoBehaviour)c).StartCoroutine(routine);
		}

		// SendMessage to every component of the object; true if one had the method.
		internal static bool Deliver(GameObject go, string name, object value)
		{
			bool found = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!c.m_destroyed && Deliver(c, name, value))
					found = true;
			}
			return found;
		}

		static bool Deliver(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, value != null ? 1 : -1);
			if (m == null)
				return false;
			object[] args = null;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1)
			{
				object v = value;
				Type pt = ps[0].ParameterType;
				if (v == null && pt.IsValueType)
					v = Activator.CreateInstance(pt);
				args = new object[] { v };
			}
			Invoke(c, m, args);
			return true;
		}

		static object Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}
	}
}
