// Stand-in for the BestHTTP library's HTTPManager: only the cache-folder hook that NetworkConfig sets.
using System;

namespace BestHTTP
{
	public static class HTTPManager
	{
		public static Func<string> RootCacheFolderProvider;
	}
}
