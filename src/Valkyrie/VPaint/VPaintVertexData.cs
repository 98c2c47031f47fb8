/*
 * Serializable record of per-vertex colors and transparency for one Unity object, readable through
 * two typed views of one field, with a Clone that copies both arrays.
 */
using System;
using UnityEngine;

namespace Valkyrie.VPaint
{
	/// <summary>
	///   情報保持クラス
	/// </summary>
	[Serializable()]
	public class VPaintVertexData
	{
		public UnityEngine.Object colorer;
		public IVPaintIdentifier identifier { get { return colorer as IVPaintIdentifier; } set { colorer = value as UnityEngine.Object; } }
		public VPaintObject vpaintObject { get { return colorer as VPaintObject; } set { colorer = value; } }
		public Color[] colors;
		public float[] transparency;

		public VPaintVertexData Clone()
		{
			// Only the arrays are new; the clone shares the same colorer object as the source.
			var clone = new VPaintVertexData();

			clone.colorer = colorer;
			clone.colors = new Color[colors.Length];
			// Sized by colors.Length, so transparency must have at least as many entries as colors
			// or the loop throws.
			clone.transparency = new float[colors.Length];

			for (int i = 0;i < colors.Length;++i)
			{
				clone.colors[i] = colors[i];
				clone.transparency[i] = transparency[i];
			}

			return clone;
		}
	}
}
