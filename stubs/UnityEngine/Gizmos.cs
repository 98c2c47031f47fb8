// Stand-in for UnityEngine.Gizmos: editor drawing aids; nothing is drawn.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name)
		{
		}
	}
}
