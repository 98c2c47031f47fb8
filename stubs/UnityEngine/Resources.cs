// Stand-in for UnityEngine.Resources: built-in assets are blank placeholders named after the path.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			// Unlike Unity, which returns null, a missing path gives a placeholder.
			return Placeholders.Make(Path.GetFileName(path), systemTypeInstance, null);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_done = true;
			return op;
		}
	}
}
