/*
 * Flattens a Matrix4x4 into 16 floats in its index order, which Unity defines as column-major.
 */
using UnityEngine;

public static class BMUtility
{
	// Matrix4x4
	public static float[] Matrix2Array(Matrix4x4 m)
	{
		float[] result = {
			m[0],  m[1],  m[2],  m[3],
			m[4],  m[5],  m[6],  m[7],
			m[8],  m[9],  m[10], m[11],
			m[12], m[13], m[14], m[15]
		};
		return result;
	}

	/// <summary>
	/// Mirrors the upper-left 3x3 across its diagonal, leaving elements 3, 7, 11 and 12 to 15 in
	/// place.
	/// </summary>
	public static float[] MatrixTransposeRotation2Array(Matrix4x4 m)
	{
		float[] result = {
			m[0], m[4], m[8], m[3],
			m[1], m[5], m[9], m[7],
			m[2], m[6], m[10],m[11],
			m[12],m[13],m[14],m[15]
		};
		return result;
	}
}
