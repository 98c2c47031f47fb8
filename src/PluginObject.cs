/*
 * Two handle wrappers around BMManager.Instance.Plugin: BMBinary keeps a loaded effect binary
 * image and its plugin handle, and BMEffect keeps an effect handle, binary and name set through
 * OnCreate. BMEffect forwards most calls to the plugin only while its handle is non-zero, and
 * keeps pause as a local flag that Update checks. Both release their handle through Dispose, which
 * their finalizers also call, and zero it so a second release does nothing.
 */
using UnityEngine;
using System;

/// <summary>
/// プラグインオブジェクト定義
/// </summary>
//------------------------------------------------------------------------------
// binary class
//------------------------------------------------------------------------------
public class BMBinary : BMObject, IDisposable
{
	private byte[]			image = null;			//!< binary image
	private String			binaryName = null;		//!< BMBのファイル名
	private IntPtr			handle = IntPtr.Zero;	//!< ハンドラ

	public byte[]	Image { get { return image; } }
	public IntPtr	Handle { get { return handle; } }
	public String	BinaryName { get { return binaryName; } }

	public bool		IsLoaded()	{ return handle != IntPtr.Zero; }

	//------------------------------------------------------- destructor
	~BMBinary()
	{
		// Runs from the finalizer and calls the plugin's release if a handle remains.
		Dispose();
	}

	public void Dispose()
	{
		Unload();
	}

	/// <summary>
	/// BMBをロード
	/// </summary>
	/// <returns>The load.</returns>
	/// <param name="bmbAsset">TextAsset.</param>
	public bool Load( TextAsset bmbAsset )
	{
		// Reloading first releases the previous image and handle.
		if( image != null ) { Unload(); }
		
		binaryName = bmbAsset.name;		// AssetName取得
		if( bmbAsset.bytes != null )
		{
			image = bmbAsset.bytes;
			// Returns true whatever handle the plugin gives back; IsLoaded tells whether one was
			// obtained.
			handle = BMManager.Instance.Plugin.CreateBinary( image );
			return true;
		}
		Debug.LogError( "ERROR:BMBinary Load Fail : " + bmbAsset.name );
		return false;
	}
	
	/// <summary>
	/// release binary
	/// </summary>
	public void Unload()
	{
		// With a zero handle nothing is released and any image is kept.
		if( IsLoaded() )
		{	//  has resource
			BMManager.Instance.Plugin.ReleaseBinary( handle );
			handle = IntPtr.Zero;
			image = null;
		}
	}
}

//------------------------------------------------------------------------------
// display class
//------------------------------------------------------------------------------
public class BMEffect : BMObject, IDisposable
{
	public BMEffect()
	{
		handle = IntPtr.Zero;
	}

	public string EffectName { get { return name; } }

	/// <summary>
	/// The handle is the readiness test used by most forwarding methods.
	/// </summary>
	public bool IsAlready() { return ( handle != IntPtr.Zero ) ? true : false; }

	/// <summary>
	/// バイナリの照会
	/// </summary>
	public BMBinary	Binary { get { return binary; } }

	/// <summary>
	/// ハンドラの照会
	/// </summary>
	public IntPtr	Handle { get { return handle; } }

	~BMEffect()
	{
		Dispose();
	}

	public void Dispose()
	{
		if( handle != IntPtr.Zero )
		{
			BMManager.Instance.Plugin.ReleaseEffect( handle );
			handle = IntPtr.Zero;
			binary = null;
		}
	}

	/// <summary>
	/// コールバック
	/// </summary>
	public bool OnCreate( BMBinary binary, IntPtr handle, string name)
	{
		// Stores the plugin's result and clears pause; returns false when the plugin gave a zero
		// handle.
		this.binary=binary;
		this.handle = handle;
		this.name = name;
		isPausing = false;
		return handle != IntPtr.Zero;
	}

	public void OnDestroy()
	{
		// Drops the handle without calling ReleaseEffect, so a later Dispose releases nothing.
		handle = IntPtr.Zero;
		binary = null;
	}

	/// <summary>
	/// エフェクトアップデート
	/// </summary>
	/// <returns>false:終了</returns>
	public bool Update(float frame,int layer)
	{
		// Returns false without stepping while paused, not ready or inactive, as well as when the
		// plugin reports the effect ended.
		if( !isPausing && IsAlready() && IsActivation ) return BMManager.Instance.Plugin.UpdateEffect( handle,frame,layer );
		return false;
	}
	/// <summary>
	/// エフェクト描画
	/// </summary>
	public void Draw( int cameraNo )
	{
		if( IsAlready() && IsActivation ) BMManager.Instance.Plugin.DrawEffect( handle, cameraNo );
	}
	/// <summary>
	/// エフェクト一時停止
	/// </summary>
	public void Pause() { isPausing = true; }
	/// <summary>
	/// エフェクト再開
	/// </summary>
	public void Resume() { isPausing = false; }
	/// <summary>
	/// 一時停止中か
	/// </summary>
	public bool IsPausing() { return isPausing; }
	/// <summary>
	/// エフェクトリセット
	/// </summary>
	public void Reset() { isPausing = false; if( IsAlready() ) BMManager.Instance.Plugin.ResetEffect( handle ); }
	/// <summary>
	/// エフェクト停止
	/// </summary>
	public void StopGenerator() { if( IsAlready() ) BMManager.Instance.Plugin.StopGenerator( handle ); }
	/// <summary>
	/// 行列を設定
	/// </summary>
	public void SetMatrix( float[] matrix ) { if( IsAlready() ) BMManager.Instance.Plugin.SetMatrix( handle, matrix ); }
	/// <summary>
	/// 乗算カラーを設定
	/// </summary>
	public void SetColorScale( float[] scale ) { if( IsAlready() ) BMManager.Instance.Plugin.SetColorScale( handle, scale ); }
	/// <summary>
	/// Packs the components into a new four-element array on each call.
	/// </summary>
	public void SetColorScale( float r, float g, float b, float a ) { float[] scale = new float[4] { r, g, b, a }; this.SetColorScale( scale ); }
	/// <summary>
	/// オフセット座標を設定
	/// </summary>
	public void SetOffsetPosition( float[] offset ) { if( IsAlready() ) BMManager.Instance.Plugin.SetOffsetPosition( handle, offset ); }
	public void SetOffsetPosition( float x, float y, float z ) { float[] offset = new float[3] { x, y, z }; this.SetOffsetPosition( offset ); }
	/// <summary>
	/// 全体スケールを設定
	/// </summary>
	public void SetGenerateScale( float scale ) { if( IsAlready() ) BMManager.Instance.Plugin.SetGenerateScale( handle, scale ); }
	/// <summary>
	/// 終了フラグをチェックする
	/// </summary>
	public bool IsFinished() { return ( IsAlready() && BMManager.Instance.Plugin.IsFinishedEffect( handle ) ) ? true : false; }
	/// <summary>
	/// ライト情報を設定
	/// </summary>
	public void SetLight( float[] dir, float[] diffuse, float[] ambient )
	{
		if( IsAlready() ) BMManager.Instance.Plugin.SetLight( handle, dir, diffuse, ambient );
	}

	public bool IsActivation
	{
		get { return _isActivation; }
		// Passes the value to the plugin with the current handle, without the IsAlready check the
		// other setters use.
		set { _isActivation = value; BMManager.Instance.Plugin.SetActivation( handle, value ); }
	}

	// 一時停止フラグ
	private bool isPausing = false;

	// エフェクトリソース名
	private String name;

	// バイナリのポインタ
	private BMBinary	binary;

	// エフェクトのポインタ
	private IntPtr handle = IntPtr.Zero;
	/// <summary>
	/// Starts false; BishamonEffect.Awake turns it on after creation.
	/// </summary>
	private bool _isActivation = false;
}
