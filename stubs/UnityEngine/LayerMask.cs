// Stand-in for UnityEngine.LayerMask: layer names to numbers and masks (the built-in layers; others are unknown, -1).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(s_builtin, layerName);
			return string.IsNullOrEmpty(layerName) ? -1 : i;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames) {
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
