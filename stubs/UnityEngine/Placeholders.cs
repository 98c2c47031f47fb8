// Stand-in for loaded art: the blank placeholder asset that Resources, AssetBundle and WWW hand out.
using System;

namespace UnityEngine
{
	internal static class Placeholders
	{
		// An empty prefab GameObject (outside every scene), a component on one, a blank texture, a TextAsset of the bytes, or a new object of the type.
		internal static Object Make(string name, Type type, byte[] bytes)
		{
			if (type == null || type == typeof(Object) || type == typeof(GameObject))
				return new GameObject(name, true) { m_placeholder = true };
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
			return o;
		}
	}
}
