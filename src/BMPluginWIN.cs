/*
 * Connects the plugin calls to the native library named by DllName on Windows. Each public method
 * passes its arguments unchanged to the extern entry point with the same name plus a Bm prefix,
 * and returns that entry point's result. Only InitializeSystem and FinalizeSystem catch
 * exceptions. The class keeps no state of its own. The caller holds the IntPtr handles that the
 * Create methods return and passes them back into the Release, register and effect calls.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class BMPluginWIN : BMPlugin
{
	//=================================================================================
	// WIN API Definition
	//=================================================================================
	private const string DllName = "libbm3_win";

	// [plugin] - initialize()
	[DllImport(DllName, EntryPoint = "BmInitializeSystem")]
	private static extern bool BmInitializeSystem(float max_generate_scale, int max_vertex_buffer_size);

	// [plugin] - finalize()
	[DllImport(DllName, EntryPoint = "BmFinalizeSystem")]
	private static extern void BmFinalizeSystem();

	// [plugin] - prepareRendering()
	[DllImport(DllName, EntryPoint = "BmSetFrameParameter")]
	private static extern void BmSetFrameParameter(int cameraNo, float timeSinceLevelLoad, float[] viewMtx, float[] projMtx, int cullingMask);

	// [plugin] - CreateTexture()
	[DllImport(DllName, EntryPoint = "BmCreateTexture")]
	private static extern IntPtr BmCreateTexture(Color32[] image_bytes, int image_size, int width, int height);

	// [plugin] - CreateModel()
	[DllImport(DllName, EntryPoint = "BmCreateModel")]
	private static extern IntPtr BmCreateModel(byte[] image_bytes, uint image_size);

	// [plugin] - CreateBinary()
	[DllImport(DllName, EntryPoint = "BmCreateBinary")]
	private static extern IntPtr BmCreateBinary(byte[] image_bytes);

	// [plugin] - ReleaseTexture()
	[DllImport(DllName, EntryPoint = "BmReleaseTexture")]
	private static extern void BmReleaseTexture(IntPtr handle);

	// [plugin] - ReleaseModel()
	[DllImport(DllName, EntryPoint = "BmReleaseModel")]
	private static extern void BmReleaseModel(IntPtr handle);

	// [plugin] - ReleaseBinary()
	[DllImport(DllName, EntryPoint = "BmReleaseBinary")]
	private static extern void BmReleaseBinary(IntPtr handle);

	// [plugin] - ResourceRegisterTexture()
	[DllImport(DllName, EntryPoint = "BmResourceRegisterTexture")]
	private static extern void BmResourceRegisterTexture(string name, IntPtr handle);

	// [plugin] - ResourceRegisterModel()
	[DllImport(DllName, EntryPoint = "BmResourceRegisterModel")]
	private static extern void BmResourceRegisterModel(string name, IntPtr handle);

	// [plugin] - ResourceRegisterBmsln()
	[DllImport(DllName, EntryPoint = "BmResourceRegisterBmsln")]
	private static extern void BmResourceRegisterBmsln(string name, IntPtr handle);

	// [plugin] - ResourceUnregisterTexture()
	[DllImport(DllName, EntryPoint = "BmResourceUnregisterTexture")]
	private static extern void BmResourceUnregisterTexture(string name);

	// [plugin] - ResourceUnregisterModel()
	[DllImport(DllName, EntryPoint = "BmResourceUnregisterModel")]
	private static extern void BmResourceUnregisterModel(string name);

	// [plugin] - ResourceUnregisterBmsln()
	[DllImport(DllName, EntryPoint = "BmResourceUnregisterBmsln")]
	private static extern void BmResourceUnregisterBmsln(string name);

	// [plugin] - CreateEffect()
	[DllImport(DllName, EntryPoint = "BmCreateEffect")]
	private static extern IntPtr BmCreateEffect(IntPtr binary);

	// [plugin] - ReleaseEffect()
	[DllImport(DllName, EntryPoint = "BmReleaseEffect")]
	private static extern void BmReleaseEffect(IntPtr effect);

	// [plugin] - UpdateEffect()
	[DllImport(DllName, EntryPoint = "BmUpdateEffect")]
	private static extern bool BmUpdateEffect(IntPtr effect, float update_rate, int layer);

	// [plugin] - DrawEffect()
	[DllImport(DllName, EntryPoint = "BmDrawEffect")]
	private static extern void BmDrawEffect(IntPtr effect, int cameraNo);

	// [plugin] - BmResetEffect()
	[DllImport(DllName, EntryPoint = "BmResetEffect")]
	private static extern bool BmResetEffect(IntPtr effect);

	// [plugin] - BmStopGenerator()
	[DllImport(DllName, EntryPoint = "BmStopGenerator")]
	private static extern bool BmStopGenerator(IntPtr effect);

	// [plugin] - BmIsFinishedEffect()
	[DllImport(DllName, EntryPoint = "BmIsFinishedEffect")]
	private static extern bool BmIsFinishedEffect(IntPtr effect);

	// [plugin] - BmSetMatrix()
	[DllImport(DllName, EntryPoint = "BmSetMatrix")]
	private static extern void BmSetMatrix(IntPtr effect, float[] m);

	// [plugin] - BmSetOffsetPosition()
	[DllImport(DllName, EntryPoint = "BmSetOffsetPosition")]
	private static extern void BmSetOffsetPosition(IntPtr effect, float[] offset);
	
	// [plugin] - BmSetColorScale()
	[DllImport(DllName, EntryPoint = "BmSetColorScale")]
	private static extern void BmSetColorScale(IntPtr effect, float[] rgba);
	
	// [plugin] - BmSetGenerateScale()
	[DllImport(DllName, EntryPoint = "BmSetGenerateScale")]
	private static extern void BmSetGenerateScale(IntPtr effect, float generate_scale);
	
	// [plugin] - BmSetLight()
	[DllImport(DllName, EntryPoint = "BmSetLight")]
	private static extern void BmSetLight(IntPtr effect, float[] dir, float[] rgba, float[] ambient_rgba);
	
	// [plugin] - BmSetActivation()
	[DllImport(DllName, EntryPoint = "BmSetActivation")]
	private static extern void BmSetActivation(IntPtr effect, bool enable);

	//=================================================================================
	// INTERFACE Implements
	//=================================================================================
	public bool InitializeSystem(float max_generate_scale, int max_vertex_buffer_size)
	{
		// The catch turns a missing DLL or entry point (DllNotFoundException,
		// EntryPointNotFoundException) into a logged error and a false result. Callers therefore
		// see that failure the same way as a native false.
		try{
			return BmInitializeSystem(max_generate_scale, max_vertex_buffer_size);
		}catch(Exception e){
			Debug.LogError("ERROR:InitializeSystem(): " + e.Message);
		}

		// Reached only when the native call threw.
		return false;
	}
	public void FinalizeSystem()
	{
		// A failure here is only logged, and the caller gets no signal of it.
		try{
			BmFinalizeSystem();
		}catch(Exception e){
			Debug.LogError("ERROR:FinalizeSystem(): " + e.Message);
		}
	}

	/// <summary>
	/// There is no try here, so a load or marshalling failure reaches the caller. Each float[] goes
	/// to the native side as a pointer to its first element that is valid only for this call. No
	/// length is passed, so the arrays must be as long as the native side reads.
	/// </summary>
	public void SetFrameParameter(int cameraNo, float timeSinceLevelLoad, float[] viewMtx, float[] projMtx, int cullingMask)
	{
		BmSetFrameParameter(cameraNo, timeSinceLevelLoad, viewMtx, projMtx, cullingMask);
	}

	/// <summary>
	/// The size is given in bytes, and each Color32 takes four bytes: a 64x32 texture has 2048
	/// pixels, so image_size is 8192. A null array throws before the native call. Width and height
	/// are not checked against the array length.
	/// </summary>
	public IntPtr CreateTexture(Color32[] image_bytes, int width, int height)
	{
		return BmCreateTexture(image_bytes, image_bytes.Length * 4, width, height);
	}

	/// <summary>
	/// The byte count is passed as uint, so an empty array gives 0.
	/// </summary>
	public IntPtr CreateModel(byte[] image_bytes)
	{
		return BmCreateModel(image_bytes, (uint)image_bytes.Length);
	}

	public IntPtr CreateBinary(byte[] image_bytes)
	{
		// Only the array pointer is passed, with no length.
		return BmCreateBinary(image_bytes);
	}

	/// <summary>
	/// The handle is passed on unchecked. Unlike BMTexture.Dispose, this method does not filter out
	/// IntPtr.Zero.
	/// </summary>
	public void ReleaseTexture(IntPtr handle)
	{
		BmReleaseTexture(handle);
	}

	public void ReleaseModel(IntPtr handle)
	{
		BmReleaseModel(handle);
	}

	public void ReleaseBinary(IntPtr handle)
	{
		BmReleaseBinary(handle);
	}

	/// <summary>
	/// name is marshalled with the default DllImport charset, which is ANSI on Windows.
	/// </summary>
	public void ResourceRegisterTexture(string name, IntPtr handle)
	{
		BmResourceRegisterTexture(name, handle);
	}

	public void ResourceRegisterModel(string name, IntPtr handle)
	{
		BmResourceRegisterModel(name, handle);
	}

	public void ResourceRegisterBmsln(string name, IntPtr handle)
	{
		BmResourceRegisterBmsln(name, handle);
	}

	public void ResourceUnregisterTexture(string name)
	{
		BmResourceUnregisterTexture(name);
	}

	public void ResourceUnregisterModel(string name)
	{
		BmResourceUnregisterModel(name);
	}

	public void ResourceUnregisterBmsln(string name)
	{
		BmResourceUnregisterBmsln(name);
	}

	/// <summary>
	/// Takes a native handle, not a managed byte array.
	/// </summary>
	public IntPtr CreateEffect(IntPtr binary)
	{
		return BmCreateEffect(binary);
	}

	public void ReleaseEffect(IntPtr effect)
	{
		BmReleaseEffect(effect);
	}

	/// <summary>
	/// Default marshalling reads the native return as a 4-byte Win32 BOOL, so any non-zero value
	/// comes back true.
	/// </summary>
	public bool UpdateEffect(IntPtr effect, float update_rate, int layer)
	{
		return BmUpdateEffect(effect, update_rate, layer);
	}

	public void DrawEffect(IntPtr effect, int cameraNo)
	{
		BmDrawEffect(effect, cameraNo);
	}

	public bool ResetEffect(IntPtr effect)
	{
		return BmResetEffect(effect);
	}

	public bool StopGenerator(IntPtr effect)
	{
		return BmStopGenerator(effect);
	}

	public bool IsFinishedEffect(IntPtr effect)
	{
		return BmIsFinishedEffect(effect);
	}

	/// <summary>
	/// As with SetFrameParameter, only a pointer to the array's first element is passed, valid for
	/// the duration of the call.
	/// </summary>
	public void SetMatrix(IntPtr effect, float[] m)
	{
		BmSetMatrix(effect, m);
	}

	public void SetOffsetPosition(IntPtr effect, float[] offset)
	{
		BmSetOffsetPosition(effect, offset);
	}

	public void SetColorScale(IntPtr effect, float[] rgba)
	{
		BmSetColorScale(effect, rgba);
	}

	public void SetGenerateScale(IntPtr effect, float generate_scale)
	{
		BmSetGenerateScale(effect, generate_scale);
	}

	public void SetLight(IntPtr effect, float[] dir, float[] rgba, float[] ambient_rgba)
	{
		BmSetLight(effect, dir, rgba, ambient_rgba);
	}

	/// <summary>
	/// enable is marshalled as a 4-byte Win32 BOOL.
	/// </summary>
	public void SetActivation(IntPtr effect, bool enable)
	{
		BmSetActivation(effect, enable);
	}
}
