// Stand-in for loaded art: the blank placeholder asset that Resources, AssetBundle and WWW hand out.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		// What the missing assets hold, as the start program's table says (Engine.AddAsset…): assets that are a data
		// class rather than a prefab, by name (an untyped load gives that class); parts and components that art of a name
		// prefix holds; scripts that blank art holds bare (as deserialized, no parts), for scripts that read their parts' names.
		internal static readonly Dictionary<string, Type> s_dataAssets = new Dictionary<string, Type>();
		internal static readonly List<(string prefix, string path, Type component)> s_parts = new List<(string, string, Type)>();
		internal static readonly Dictionary<string, Type> s_components = new Dictionary<string, Type>();
		internal static readonly HashSet<Type> s_bareScripts = new HashSet<Type>();

		// An empty prefab GameObject (outside every scene), a component on one, a blank texture, a TextAsset of the bytes, or a new object of the type.
		internal static Object Make(string name, Type type, byte[] bytes)
		{
			Type cls;
			if ((type == null || type == typeof(Object)) && name != null && s_dataAssets.TryGetValue(name, out cls))
				type = cls;
			if (type == null || type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject art = new GameObject(name, true) { m_placeholder = true };
				foreach ((string prefix, string path, Type component) part in s_parts)
				{
					if (name == null || !name.StartsWith(part.prefix))
						continue;
					Transform at = art.transform;
					foreach (string step in part.path.Split('/'))
					{
						Transform next = at.Find(step);
						if (next == null)
						{
							next = new GameObject(step, true).transform;
							next.SetParent(at, false);
						}
						at = next;
					}
					if (part.component != null)
						Engine.NewComponent(at.gameObject, part.component);
				}
				foreach (KeyValuePair<string, Type> component in s_components)
				{
					if (name != null && name.StartsWith(component.Key))
						Engine.NewComponent(art, component.Value);
				}
				return art;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name, true);
				return Engine.NewComponent(go, type);
			}
			if (type == typeof(TextAsset))
				return new TextAsset(name, bytes);
			if (typeof(Texture).IsAssignableFrom(type))
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.name = name;
				return tex;
			}
			Object o = null;
			try
			{
				o = Activator.CreateInstance(type, true) as Object;
			}
			catch (Exception)
			{
			}
			if (o != null)
				o.name = name;
			// a data asset as deserialized: empty arrays
			if (o is ScriptableObject)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (f.FieldType.IsArray && f.GetValue(o) == null)
						f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				}
			}
			return o;
		}
	}
}
