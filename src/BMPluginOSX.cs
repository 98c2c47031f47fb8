using UnityEngine;

using System;
using System.Runtime.InteropServices; // DllImport

public class BMPluginOSX : BMPlugin
{
	const string DllName = "libbm3_mac";
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif

	private static extern 
	bool BmInitializeSystem(float max_generate_scale, int max_vertex_buffer_size);

#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif

	private static extern void 
	BmFinalizeSystem();

	#region resource
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmSetFrameParameter(int cameraNo, float timeSinceLevelLoad,
	                    [MarshalAs (UnmanagedType.LPArray, SizeConst=16)] float[] viewMtx,
	                    [MarshalAs (UnmanagedType.LPArray, SizeConst=16)] float[] projMtx, int cullingMask);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern System.IntPtr 
	BmCreateTexture(Color32[] image_bytes, int image_size, int width, int height);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern System.IntPtr 
	BmCreateModel(byte[] image_bytes, uint image_size);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern System.IntPtr 
	BmCreateBinary(byte[] image_bytes);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmReleaseTexture(System.IntPtr handle);
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmReleaseModel(System.IntPtr handle);
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmReleaseBinary(System.IntPtr handle);

#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmResourceRegisterTexture(string name, System.IntPtr handle);
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmResourceRegisterModel(string name, System.IntPtr handle);
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmResourceRegisterBmsln(string name, System.IntPtr handle);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmResourceUnregisterTexture(string name);
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmResourceUnregisterModel(string name);
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmResourceUnregisterBmsln(string name);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	static private extern System.IntPtr 
	BmCreateEffect(System.IntPtr binary);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	static private extern void 
	BmReleaseEffect(System.IntPtr effect);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern bool 
	BmUpdateEffect(System.IntPtr effect, float update_rate, int layer);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmDrawEffect(System.IntPtr effect, int cameraNo);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern bool 
	BmResetEffect(System.IntPtr effect);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern bool 
	BmStopGenerator(System.IntPtr effect);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern bool 
	BmIsFinishedEffect(System.IntPtr effect);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmSetMatrix(System.IntPtr effect,
	            [MarshalAs (UnmanagedType.LPArray, SizeConst=16)] float[] m);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmSetOffsetPosition(System.IntPtr effect,
	                    [MarshalAs (UnmanagedType.LPArray, SizeConst=3)] float[] offset);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmSetColorScale(System.IntPtr effect,
	                [MarshalAs (UnmanagedType.LPArray, SizeConst=4)] float[] rgba);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmSetGenerateScale(System.IntPtr effect, float generate_scale);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmSetLight(System.IntPtr effect,
	           [MarshalAs (UnmanagedType.LPArray, SizeConst=3)] float[] dir,
	           [MarshalAs (UnmanagedType.LPArray, SizeConst=4)] float[] rgba,
	           [MarshalAs (UnmanagedType.LPArray, SizeConst=4)] float[] ambient_rgba);
	
#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport("__Internal")]
#else
	[DllImport(DllName)]
#endif
	private static extern void 
	BmSetActivation(System.IntPtr effect, bool enable);

	#endregion resource

	#region BMPlugin members


	public bool InitializeSystem(float max_generate_scale, int max_vertex_buffer_size)
	{
		try {
			return BmInitializeSystem(max_generate_scale, max_vertex_buffer_size);
		} catch (Exception e) {
			Debug.LogError("ERROR:InitializeSystem(): "+e.Message);
		}
		return false;
	}

	public void FinalizeSystem()
	{
		try {
			BmFinalizeSystem();
		} catch (Exception e) {
			Debug.LogError("ERROR:FinalizeSystem(): "+e.Message);
		}
	}

	public void SetFrameParameter(int cameraNo, float timeSinceLevelLoad, float[] viewMtx, float[] projMtx, int cullingMask)
	{
		BmSetFrameParameter(cameraNo, timeSinceLevelLoad, viewMtx, projMtx, cullingMask);	
	}

	public System.IntPtr CreateTexture(Color32[] image_bytes, int width, int height) { return BmCreateTexture(image_bytes, image_bytes.Length*4, width, height); }
	
	public System.IntPtr CreateModel(byte[]   image_bytes) { return BmCreateModel(image_bytes, (uint)image_bytes.Length); }
	
	public System.IntPtr CreateBinary(byte[]  image_bytes) { return BmCreateBinary(image_bytes); }
	
	public void ReleaseTexture(System.IntPtr handle) { BmReleaseTexture(handle); }
	public void ReleaseModel(System.IntPtr handle) { BmReleaseModel(handle); }
	public void ReleaseBinary(System.IntPtr handle) { BmReleaseBinary(handle); }
	
	public void ResourceRegisterTexture(string name, System.IntPtr handle) { BmResourceRegisterTexture(name, handle); }
	public void ResourceRegisterModel(string name, System.IntPtr handle) { BmResourceRegisterModel(name, handle); }
	public void ResourceRegisterBmsln(string name, System.IntPtr handle) { BmResourceRegisterBmsln(name, handle); }
	
	public void ResourceUnregisterTexture(string name) { if(!string.IsNullOrEmpty(name)) BmResourceUnregisterTexture(name); }
	public void ResourceUnregisterModel(string name) { if(!string.IsNullOrEmpty(name)) BmResourceUnregisterModel(name);}
	public void ResourceUnregisterBmsln(string name) { if(!string.IsNullOrEmpty(name)) BmResourceUnregisterBmsln(name); }
	
	public System.IntPtr CreateEffect(System.IntPtr binary) { return BmCreateEffect(binary);}
	
	public void ReleaseEffect(System.IntPtr effect){ BmReleaseEffect(effect); }
	
	public bool UpdateEffect(System.IntPtr effect, float update_rate, int layer) { return BmUpdateEffect(effect, update_rate, layer);}
	
	public void DrawEffect(System.IntPtr effect, int cameraNo){ BmDrawEffect(effect, cameraNo); }
	
	public bool ResetEffect(System.IntPtr effect) { return BmResetEffect(effect); }
	
	public bool StopGenerator(System.IntPtr effect) { return BmStopGenerator(effect); }
	
	public bool IsFinishedEffect(System.IntPtr effect) { return BmIsFinishedEffect(effect); }
	
	public void SetMatrix(System.IntPtr effect, float[] m) { BmSetMatrix(effect, m); }
	
	public void SetOffsetPosition(System.IntPtr effect, float[] offset){ BmSetOffsetPosition(effect, offset); }
	
	public void SetColorScale(System.IntPtr effect, float[] rgba){ BmSetColorScale(effect, rgba);}
	
	public void SetGenerateScale(System.IntPtr effect, float generate_scale){ BmSetGenerateScale(effect, generate_scale);}
	
	public void SetLight(System.IntPtr effect, float[] dir, float[] rgba, float[] ambient_rgba){ BmSetLight(effect, dir, rgba, ambient_rgba);}
	
	public void SetActivation(System.IntPtr effect, bool enable) { BmSetActivation(effect, enable); }

	#endregion BMPlugin members
}
