// Stand-in for loaded art: the blank placeholder asset that Resources, AssetBundle and WWW hand out.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		// Assets that are a data class of the game's rather than a prefab, by asset name (an untyped load gives that class).
		static readonly Dictionary<string, string> s_dataAssets = new Dictionary<string, string> {
			{ "CommuSel_FxSet", "CommuSel_FxSet" }, { "TrainingSel_FxSet", "CommuSel_FxSet" },
		};

		// Scripts that find their parts by the parts' names when they wake: blank art holds them bare (as deserialized,
		// no parts), as parts named after their fields can't be read (playerrank_assets2 reads a number from its sprites' names).
		internal static readonly HashSet<string> s_bareScripts = new HashSet<string> { "playerrank_assets2" };

		// An empty prefab GameObject (outside every scene), a component on one, a blank texture, a TextAsset of the bytes, or a new object of the type.
		internal static Object Make(string name, Type type, byte[] bytes)
		{
			string cls;
			if ((type == null || type == typeof(Object)) && name != null && s_dataAssets.TryGetValue(name, out cls))
				type = Type.GetType(cls + ", Game");
			if (type == null || type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject art = new GameObject(name, true) { m_placeholder = true };
				// an SD model (the master's sdmodel ids, sd_*) holds its top node, which SDModel.Init takes as its anchor
				if (name != null && name.StartsWith("sd_"))
					new GameObject("SDCH_Top", true).transform.SetParent(art.transform, false);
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
