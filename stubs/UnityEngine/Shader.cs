// Stand-in for UnityEngine.Shader: a named shader; global shader values are ignored.
using System;

namespace UnityEngine
{
	public class Shader : Object
	{
		// Every shader name is found (a blank shader of that name).
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}

		public static void SetGlobalFloat(string propertyName, float value)
		{
		}

		public static void SetGlobalVector(string propertyName, Vector4 vec)
		{
		}

		public static void WarmupAllShaders()
		{
		}
	}
}
