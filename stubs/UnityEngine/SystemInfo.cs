// Stand-in for UnityEngine.SystemInfo: answers as an Android device would.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28 (stand-in)"; } }
	}
}
