/*
 * Declares the contract with an effect backend that hands out opaque IntPtr handles. Textures,
 * models and binaries are created from managed arrays, and each has a matching Release method.
 * Resources are registered and unregistered under a string name. Effects are created from a binary
 * handle, then updated, drawn and configured by passing that effect handle back.
 */
using UnityEngine;
using System;

public interface BMPlugin
{
	// システム
	bool InitializeSystem(float max_generate_scale, int max_vertex_buffer_size);
	void FinalizeSystem();

    // フレームパラメータ
    void SetFrameParameter(int cameraNo, float timeSinceLevelLoad, float[] viewMtx, float[] projMtx, int cullingMask);
    IntPtr CreateTexture(Color32[] image_bytes, int width, int height);
    IntPtr CreateModel(byte[] image_bytes);
    IntPtr CreateBinary(byte[] image_bytes);
    void ReleaseTexture(IntPtr handle);
    void ReleaseModel(IntPtr handle);
    void ReleaseBinary(IntPtr handle);
    void ResourceRegisterTexture(string name, IntPtr handle);
    void ResourceRegisterModel(string name, IntPtr handle);
    void ResourceRegisterBmsln(string name, IntPtr handle);
    void ResourceUnregisterTexture(string name);
    void ResourceUnregisterModel(string name);
    void ResourceUnregisterBmsln(string name);

	// エフェクトリソース
	IntPtr CreateEffect(IntPtr binary);
	void ReleaseEffect(IntPtr effect);

	// エフェクトリソースに対する処理
	bool UpdateEffect(IntPtr effect, float update_rate, int layer);
	void DrawEffect(IntPtr effect, int cameraNo);
	bool ResetEffect(IntPtr effect);
	bool StopGenerator(IntPtr effect);
	bool IsFinishedEffect(IntPtr effect);

	// エフェクト操作定数設定
	void SetMatrix(IntPtr effect, float[] m);
	void SetOffsetPosition(IntPtr effect, float[] offset);
	void SetColorScale(IntPtr effect, float[] rgba);
	void SetGenerateScale(IntPtr effect, float generate_scale);
	void SetLight(IntPtr effect, float[] dir, float[] rgba, float[] ambient_rgba);
	void SetActivation(IntPtr effect, bool enable);

}
