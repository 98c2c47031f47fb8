// Stand-in for UnityEngine.Profiler: memory figures from the .NET runtime.
using System;

namespace UnityEngine
{
	public static class Profiler
	{
		public static long GetMonoUsedSize()
		{
			return GC.GetTotalMemory(false);
		}
	}
}
