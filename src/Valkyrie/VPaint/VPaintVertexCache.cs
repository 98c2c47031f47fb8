/*
 * Serializable pair of a Unity object and its vertex positions, read back as VPaintObject or null.
 */
using System;
using UnityEngine;

namespace Valkyrie.VPaint
{
	/// <summary>
	///   情報保持クラス
	/// </summary>
	[Serializable()]
	public class VPaintVertexCache
	{
		public UnityEngine.Object obj;
		public VPaintObject vpaintObject { get { return obj as VPaintObject; } set { obj = value; } }
		public Vector3[] vertices;
	}
}
