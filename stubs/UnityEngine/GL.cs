// Stand-in for UnityEngine.GL: low-level graphics calls; nothing is drawn here.
using System;

namespace UnityEngine
{
	public static class GL
	{
		// The projection is handed back unchanged (no graphics API to adjust it for).
		public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture)
		{
			return proj;
		}

		public static void IssuePluginEvent(int eventID)
		{
		}

		public static void SetRevertBackfacing(bool revertBackFaces)
		{
		}
	}
}
