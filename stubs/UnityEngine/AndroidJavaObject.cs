// Stand-in for UnityEngine.AndroidJavaObject: a Java object with no VM behind it; calls that return objects give blank ones.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Blank<T>(methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Blank<T>(fieldName);
		}

		static T Blank<T>(string name)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) {
				return (T)(object)new AndroidJavaObject(name);
			}
			return default(T);
		}

		public IntPtr GetRawObject()
		{
			return IntPtr.Zero;
		}

		public void Dispose()
		{
		}
	}
}
