/*
 * Wraps one plugin effect for a GameObject: Awake creates a BMEffect through BMManager from
 * BmbAsset and its texture, model and bmsln lists, and OnDestroy releases it. Each Update
 * re-applies the inspector flags IsPause and Activated, then pushes the world matrix, generate
 * scale, color scale and light to the plugin. It then steps the effect at a fixed FPS, restarting
 * it when it ends and IsLoop is set. On iPhone and Android, OnRenderObject draws the effect
 * itself. Without a created effect, the public methods do nothing and the queries return false.
 */
using UnityEngine;
using UnityBishamon;

[AddComponentMenu("Bishamon/Bishamon Effect")]
public class BishamonEffect : MonoBehaviour, IBMEffect
{
	public bool Modifiable = true;
	public bool IsLoop = true;
	public bool Activated = true;
	public Vector4 ColorScale = new Vector4( 1, 1, 1, 1 );
	public Vector3 EffectScale = new Vector3( 1, 1, 1 );
	public Vector3 EffectRotation = new Vector3( 0, 0, 0 );
	public Vector3 EffectTranslation = new Vector3( 0, 0, 0 );

	public float GenerateScale = 1.0f;
	public float UpdateRate = 1.0f;
	public float FPS = 60.0f;

	public string BmbName;

	/// <summary>
	/// ファイルパス(Resources下)
	/// </summary>
	public string BmbPath;
	
	/// <summary>
	/// TextAsset
	/// </summary>
	public TextAsset BmbAsset;

	/// <summary>
	/// 依存ファイルリスト texture
	/// </summary>
	public System.Collections.Generic.List<Texture2D> Textures = new System.Collections.Generic.List<Texture2D>();

	/// <summary>
	/// 依存ファイルリスト model
	/// </summary>
	public System.Collections.Generic.List<TextAsset> Models = new System.Collections.Generic.List<TextAsset>();

	/// <summary>
	/// 依存ファイルリスト bmslns(インスペクターで使用)
	/// </summary>
	public System.Collections.Generic.List<GameObject> Bmslns = new System.Collections.Generic.List<GameObject>();

	public bool IsPause;
	/// <summary>
	/// Reads false when no effect exists; setting it also stores Activated, so the per-frame sync
	/// in Update keeps the new value instead of reverting it.
	/// </summary>
	public bool IsActivation
	{
		get
		{
			return (hEffect != null && hEffect.IsActivation) ? true : false;
		}
		set
		{
			if( hEffect != null ) { hEffect.IsActivation = value; }
			Activated = value;
		}
	}
	public GameObject LightObject;

	/// <summary>
	/// SelfPrefab
	/// </summary>
	public GameObject SelfPrefab { get{ return m_seflPrefab; } set { m_seflPrefab = value; } }

	// --------------------------------- //
	//				Public Methods		 //
	// --------------------------------- //
	/// <summary>
	/// エフェクトを始める。一時停止中に呼ぶとリセットする
	/// </summary>
	public void StartEffect()
	{
		if( hEffect != null )
		{
			// Reset also clears the effect's pause flag; IsPause is cleared too so Update does not
			// pause it again.
			hEffect.Reset();
			this.IsActivation = true;
			IsPause = false;
		}
	}

	/// <summary>
	/// エフェクトを終了させる
	/// </summary>
	public void StopEffect()
	{
		if( hEffect != null )
		{
			this.IsActivation = false;
			hEffect.StopGenerator();
		}
	}

	/// <summary>
	/// エフェクトをリセットする
	/// </summary>
	public void ResetEffect()
	{
		if( hEffect != null )
		{
			hEffect.Reset();
		}
	}

	/// <summary>
	/// エフェクトを一時停止する
	/// </summary>
	public void Pause()
	{
		if( hEffect != null )
		{
			// Update re-applies IsPause on every frame, so this flag, not the call alone, keeps
			// the effect paused.
			hEffect.Pause();
			IsPause = true;
		}
	}

	/// <summary>
	/// エフェクトを再開する
	/// </summary>
	public void Resume()
	{
		if( hEffect != null )
		{
			hEffect.Resume();
			IsPause = false;
		}
	}

	/// <summary>
	/// エフェクトが一時停止中かを取得する
	/// </summary>
	/// <returns>一時停止中かどうか</returns>
	public bool IsPausing()
	{
		if( hEffect != null )
		{
			return hEffect.IsPausing();
		}
		return false;
	}

	/// <summary>
	/// エフェクトが再生中かどうか
	/// </summary>
	/// <returns>再生中か</returns>
	public bool IsPlaying()
	{
		if( hEffect != null )
		{
			return !hEffect.IsFinished();
		}
		return false;
	}
	// 作成済か
	public bool IsAlready()
	{
		if( hEffect != null )
		{
			return hEffect.IsAlready();
		}
		return false;
	}

	// --------------------------------- //
	//			Private Methods 	 //
	// --------------------------------- //
	void Awake()
	{
		// Without a TextAsset holding bytes, hEffect stays null and the component stays inert.
		if( BmbAsset != null && BmbAsset.bytes != null )
		{
			// create plugin
			if( BMManager.Instance.Plugin==null )
			{
				BMManager.Instance.CreatePlugin();
			}

			// create effect
			hEffect = BMManager.Instance.CreateEffect( this.gameObject, BmbAsset,Textures,Models,Bmslns);

			// Forced on here; Update brings it in line with Activated on the first frame.
			hEffect.IsActivation = true;
			if( IsPause ) Pause();
		}
	}

	void Start()
	{
	}

	void OnDestroy()
	{
		// release effect
		if( hEffect != null )
		{
			BMManager.Instance.ReleaseEffect(hEffect);
			hEffect = null;
		}
	}

	void OnApplicationQuit()
	{
		// hEffect is nulled after release, so the second OnDestroy call finds nothing to release.
		OnDestroy();
	}


	void OnDrawGizmos() { Gizmos.DrawIcon(this.transform.position, BishamonConfig.BM3_ICON); }

	void Update()
	{
		if( hEffect == null ) return;

		if( IsPause ) Pause();
		else Resume();

		if( Activated != hEffect.IsActivation ) IsActivation = Activated;

		// The transform's x and y Euler angles are negated while z is kept, and the local matrix
		// is multiplied on the right, so EffectScale, EffectRotation and EffectTranslation act in
		// the object's own space before its world transform.
		Matrix4x4     mat   = Matrix4x4.TRS( this.transform.position,
											 Quaternion.Euler( -this.transform.eulerAngles.x, -this.transform.eulerAngles.y, this.transform.eulerAngles.z ),
											 this.transform.lossyScale ) * this.MakeLocalTransform();
		hEffect.SetMatrix( BMUtility.Matrix2Array( mat ) );

		hEffect.SetGenerateScale( GenerateScale );

		hEffect.SetColorScale( ColorScale.x, ColorScale.y, ColorScale.z, ColorScale.w );

		// ライト設定
		this.SetLightObject();
		hEffect.SetLight( light_direct, light_color, light_ambient );

		// Fixed-step stepping: at FPS 60 the step is about 0.0167 s, so a 0.04 s frame runs two
		// steps and carries about 0.0067 s into the next frame. An FPS of zero or less stops
		// stepping.
		if( FPS > 0 )
		{
			//エフェクトを進ませる
			UpdateDelta += Time.deltaTime;							//今回のフレームの経過時間
			float w_time = 1.0f/FPS;
			while(  UpdateDelta >= w_time ) 
			{
				if( ! hEffect.Update( UpdateRate, this.gameObject.layer ) && IsLoop ) { hEffect.Reset(); }

				//1フレーム分進める
				UpdateDelta-=w_time;
			}
		}
	}

	void OnRenderObject()
	{
		if( hEffect == null ) return;
		if( Activated != hEffect.IsActivation ) IsActivation = Activated;

		switch( Application.platform )
		{
			// Only these platforms draw here; on the others BishamonSystem issues the plugin
			// render event instead.
			case RuntimePlatform.IPhonePlayer:
			case RuntimePlatform.Android:
			{
				float[] view = BMUtility.Matrix2Array( Camera.current.worldToCameraMatrix );
				float[] proj = BMUtility.Matrix2Array( GL.GetGPUProjectionMatrix( Camera.current.projectionMatrix,false ));
				int    cameraNo = 0;
				
				// Camera Set (Effect Update)
				if( BMManager.Instance.Plugin != null && Camera.current != null )
				{
					// cameraNo becomes the 1-based position of the current camera in
					// Camera.allCameras, e.g. 3 for the third, and stays 0 when it is not listed.
					int i = 1;
					foreach( Camera cam in Camera.allCameras )
					{
						if( Camera.current == cam ) { cameraNo = i;	break; }
						i++;
					}
					BMManager.Instance.Plugin.SetFrameParameter( cameraNo, Time.timeSinceLevelLoad,
																  view, proj, Camera.current.cullingMask );

					// Draws only when the effect's layer bit is set in the culling mask; for layer
					// 8 that is bit 0x100.
					if( (Camera.current.cullingMask >> this.gameObject.layer & 1) != 0 )
					{
						// エフェクト描画
						hEffect.Draw( cameraNo );
					}
				}
				break;
			}
			default:
				break;
		}
	}

	/// <summary>
	/// Starts from the scale, post-multiplies the Z, X and Y rotations in that order (each skipped
	/// at zero, degrees turned into radians), then writes the translation into the last column. A
	/// point therefore gets the Y rotation first and the scale last, and the translation stays
	/// unscaled.
	/// </summary>
	Matrix4x4 MakeLocalTransform()
	{
		Matrix4x4     mat = Matrix4x4.identity;
		mat.m00 = this.EffectScale.x;
		mat.m11 = this.EffectScale.y;
		mat.m22 = this.EffectScale.z;
		if( this.EffectRotation.z != 0 )
		{
			Matrix4x4 m = Matrix4x4.identity;
			float ax = 0.01745329251994329576923690768489f * EffectRotation.z;	//Axis
			float s = Mathf.Sin( ax );
			float c = Mathf.Cos( ax );
			m.m01 = -s;
			m.m10 =  s;
			m.m00 =  c;
			m.m11 =  c;
			mat *= m;
		}
		if( this.EffectRotation.x != 0 )
		{
			Matrix4x4 m = Matrix4x4.identity;
			float ax = 0.01745329251994329576923690768489f * EffectRotation.x;
			float s = Mathf.Sin( ax );
			float c = Mathf.Cos( ax );
			m.m12 = -s;
			m.m21 =  s;
			m.m11 =  c;
			m.m22 =  c;
			mat *= m;
		}
		if( this.EffectRotation.y != 0 )
		{
			Matrix4x4 m = Matrix4x4.identity;
			float ax = 0.01745329251994329576923690768489f * EffectRotation.y;
			float s = Mathf.Sin( ax );
			float c = Mathf.Cos( ax );
			m.m02 =  s;
			m.m20 = -s;
			m.m00 =  c;
			m.m22 =  c;
			mat *= m;
		}
		mat.m03 = this.EffectTranslation.x;
		mat.m13 = this.EffectTranslation.y;
		mat.m23 = this.EffectTranslation.z;
		return mat;
	}

	/// <summary>
	/// The third column of localToWorldMatrix is the light object's world z axis; the color needs a
	/// Light component on it. With no LightObject the previous values remain, starting at (1,1,1)
	/// and white.
	/// </summary>
	void SetLightObject()
	{
		if( this.LightObject != null )
		{
			Vector3 dir = new Vector3( this.LightObject.transform.localToWorldMatrix.m02,
									   this.LightObject.transform.localToWorldMatrix.m12,
									   this.LightObject.transform.localToWorldMatrix.m22 );
			dir.Normalize();
			this.light_direct[0] = dir.x;
			this.light_direct[1] = dir.y;
			this.light_direct[2] = -dir.z; //Right hand to left hand
			this.light_color[0] = this.LightObject.light.color.r;
			this.light_color[1] = this.LightObject.light.color.g;
			this.light_color[2] = this.LightObject.light.color.b;
			this.light_color[3] = this.LightObject.light.color.a;
		}
	}

	// 利用したプラグインの参照
	private BMEffect	hEffect;

	private GameObject  m_seflPrefab = null;

	/// <summary>
	/// 内部変数
	/// </summary>
	private float		UpdateDelta;
	private float[] light_direct = new float[]{ 1.0f, 1.0f, 1.0f };
	private float[] light_color  = new float[]{ 1.0f, 1.0f, 1.0f, 1.0f };
	/// <summary>
	/// Never written in this class, so the ambient term sent to the plugin stays zero.
	/// </summary>
	private float[] light_ambient = new float[]{ 0.0f, 0.0f, 0.0f, 0.0f };
}
