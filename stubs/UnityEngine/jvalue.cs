// Stand-in for UnityEngine.jvalue: a JNI argument value.
#pragma warning disable CS8981
using System;

namespace UnityEngine
{
	public struct jvalue
	{
		public IntPtr l;
	}
}
