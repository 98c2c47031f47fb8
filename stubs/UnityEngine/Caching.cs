// Stand-in for UnityEngine.Caching: the bundle cache; remembers which url/version pairs were downloaded.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Caching
	{
		static bool s_enabled = true;
		internal static HashSet<string> s_cached = new HashSet<string>();

		public static bool enabled
		{
			get { return s_enabled; }
			set { s_enabled = value; }
		}

		public static bool ready { get { return true; } }
		public static long maximumAvailableDiskSpace { get; set; }
		public static int expirationDelay { get; set; }

		public static bool IsVersionCached(string url, int version)
		{
			return s_cached.Contains(url + "#" + version);
		}

		public static bool CleanCache()
		{
			s_cached.Clear();
			return true;
		}
	}
}
