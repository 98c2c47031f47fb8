/*
 * Owns one native model handle made from a TextAsset's bytes via BMManager's plugin; Load frees
 * any prior handle first.
 */
using UnityEngine;
using System;

public class BMModel : BMObject, IDisposable
{
	System.IntPtr handle = System.IntPtr.Zero;
	public System.IntPtr Handle { get { return handle; } }
	public BMModel() { } 
	~BMModel()
	{
		Dispose();
	}
	#region IDisposable
	public void Dispose()
	{
		if (handle != System.IntPtr.Zero)
		{
			BMManager.Instance.Plugin.ReleaseModel(handle);
			// Zeroing makes later Dispose calls, such as the finalizer's, do nothing.
			handle = IntPtr.Zero;
		}

	}

	#endregion IDisposable

	public void Load(TextAsset modelAsset)
	{
		if (handle != System.IntPtr.Zero)
		{
			Dispose();
		}
		if(modelAsset != null && modelAsset.bytes != null)
		{
			handle = BMManager.Instance.Plugin.CreateModel(modelAsset.bytes);
		}
	}
}
