/*
 * Test scene controller that fires hit effects on a right and a left character and drives the
 * camera. Every frame it copies the pose, field of view and clip planes from BattleCamera2 onto
 * the main camera root. The OnGUI buttons and the Space and Return keys pick an entry from
 * DamageTestEffects and attach its effect prefabs to the chosen targets. Each target gets a timer
 * that shakes the camera at the entry's damage frame, and the camera can zoom on the target for
 * about a second.
 */
using UnityEngine;
using System.Collections;

public class DamageTestCtrl : MonoBehaviour
{
	public GameObject m_R;
	public GameObject m_L;

	public GameObject m_posR;
	public GameObject m_posL;

	public Camera m_bgCam;
	private Camera m_currentBgCam;

	// カメラ
	public GameObject m_mainCamRoot;
	public Camera m_mainCam;
	public BattleCamera2 m_camCtrl;
	private CameraShake2 m_camShake;
	public bool m_cameraShakeOn;
	public bool m_cameraZoomOn;
	public GameObject m_zoomTargetR;
	public GameObject m_zoomTargetL;

	public EffectSet m_effectSet;

	// ライト
	private Light m_bgLight;

	private int m_playIndex;
	/// <summary>
	/// Frame in which an effect last fired; -1 lets the first frame through. Each OnGUI block
	/// checks it, so only one play happens per frame even though OnGUI runs several times a frame
	/// and Space matches four blocks.
	/// </summary>
	private int m_playFrame = -1;

	void OnDestroy()
	{
		m_R = null;
		m_L = null;

		m_bgCam = null;
		m_currentBgCam = null;

		m_mainCam = null;
		m_camCtrl = null;
		m_camShake = null;

		m_effectSet = null;
	
		m_effect = null;
	}

	void Awake ()
	{
	}
	
	void Start()
	{
		m_camShake = m_mainCam.GetComponent<CameraShake2>();

		m_camCtrl.Init( 1 );

		m_bgLight = FindObjectOfType<Light>();
		if( m_bgLight != null )
		{
		}
	}

	void Update()
	{
		_UpdateCamera();
		_UpdateBishamon();
	}

	void _UpdateCamera()
	{
		// The background camera angle is sent to m_camCtrl only when the m_bgCam reference
		// changes.
		if( m_currentBgCam != m_bgCam )
		{
			m_camCtrl.ChangeAngle( m_bgCam );
			m_currentBgCam = m_bgCam;
		}

		m_mainCamRoot.transform.position = m_camCtrl.position;
		m_mainCamRoot.transform.rotation = m_camCtrl.rotation;

		// Field of view is scaled by the viewport height, e.g. 60 with a rect height of 0.5 gives
		// 30.
		m_mainCam.fieldOfView = m_camCtrl.fieldOfView * m_mainCam.rect.height;
		m_mainCam.nearClipPlane = m_camCtrl.nearClipPlane;
		m_mainCam.farClipPlane = m_camCtrl.farClipPlane;
	}

	class UpdateEffectParam
	{
		public int m_damageFrame;
		public bool	m_damageDone;

		public UpdateEffectParam() { }
	}

	/// <summary>
	/// The damage frame is counted at 30 per second of Time.time, e.g. frame 15 fires at 0.5 s. The
	/// shake happens once, and the coroutine ends on the next frame.
	/// </summary>
	private IEnumerator _UpdateEffect( UpdateEffectParam param )
	{
		float startSec = Time.time;
		bool loop = true;

		while( loop )
		{
			float elapsed = Time.time - startSec;

			if( param.m_damageDone == false )
			{
				if( elapsed >= ( ( float ) param.m_damageFrame / 30.0f ) )
				{
					if( m_cameraShakeOn == true )
					{
						ShakeCamera();
					}

					param.m_damageDone = true;
					loop = false;
				}
			}

			yield return null;
		}
	}

	public DamageTestEffects m_effect;
	
	/// <summary>
	/// Returns null for a null or empty array, else each component's GameObject in the same order.
	/// </summary>
	static GameObject[]
	GetGameObjects
	(
		MonoBehaviour[] components
	)
	{
		if( components == null ){ return null;}
		if( components.Length <= 0 ){ return null;}
		GameObject[] returnValue = new GameObject[ components.Length ];

		for( int i = 0 ; i < components.Length ; i ++ )
		{
			returnValue[ i ] = components[ i ].gameObject;
		}

		return returnValue;
	}

	void
	OnGUI
	()
	{
		if( m_effect == null ){ return ;}
		
		if
		(
			GUI.Button( new Rect( 70f, 20f , 40f, 20f ), "R" ) ||
			Input.GetKeyDown( KeyCode.Space )
		)
		{
			// With Space pressed, this block fires first and the three below are skipped in the
			// same frame.
			if( m_playFrame != Time.frameCount )
			{
				m_playFrame = Time.frameCount;

				EffectOn
				(
					m_effect.m_effects[ m_playIndex ],
					m_R,
					m_zoomTargetR,
					m_posR
				);
			}
		}
		if
		(
			GUI.Button( new Rect( 70f, 50f , 40f, 20f ), "R all" ) ||
			Input.GetKeyDown( KeyCode.Space )
		)
		{
			if( m_posR != null && m_playFrame != Time.frameCount )
			{
				m_playFrame = Time.frameCount;

				// Every CharLinker object under the position root becomes a target. If there are
				// none, EffectOn falls back to m_R and m_L.
				CharLinker[] linkers = m_posR.GetComponentsInChildren<CharLinker>();
				if ( linkers != null )
				{
					GameObject[] linkObjs = new GameObject[ linkers.Length ];
					for ( int i = 0; i < linkers.Length; i++ )
					{
						linkObjs[i] = linkers[i].gameObject;
					}
					EffectOn
					(
						m_effect.m_effects[ m_playIndex ],
						linkObjs,
						m_zoomTargetR,
						m_posR
					);
				}
			}
		}

		if
		(
			GUI.Button( new Rect( 20f, 20f, 40f, 20f ), "L" ) ||
			Input.GetKeyDown( KeyCode.Space )
		)
		{
			if( m_playFrame != Time.frameCount )
			{
				m_playFrame = Time.frameCount;

				EffectOn
				(
					m_effect.m_effects[ m_playIndex ],
					m_L,
					m_zoomTargetL,
					m_posL
				);
			}
		}
		if
		(
			GUI.Button( new Rect( 20f, 50f, 40f, 20f ), "L all" ) ||
			Input.GetKeyDown( KeyCode.Space )
		)
		{
			if( m_posL != null && m_playFrame != Time.frameCount )
			{
				m_playFrame = Time.frameCount;

				CharLinker[] linkers = m_posL.GetComponentsInChildren<CharLinker>();
				if ( linkers != null )
				{
					GameObject[] linkObjs = new GameObject[ linkers.Length ];
					for ( int i = 0; i < linkers.Length; i++ )
					{
						linkObjs[i] = linkers[i].gameObject;
					}
					EffectOn
					(
						m_effect.m_effects[ m_playIndex ],
						linkObjs,
						m_zoomTargetL,
						m_posL
					);
				}
			}
		}

		if
		(
			GUI.Button( new Rect( 20f, 80f, 90f, 20f ), "Next" ) ||
			Input.GetKeyDown( KeyCode.Return )
		)
		{
			if( m_playFrame != Time.frameCount )
			{
				m_playFrame = Time.frameCount;

				// Moves to the next entry, wrapping to 0, and plays it with no target. EffectOn
				// turns that into both m_R and m_L, and with no posRoot no m_bishamonL is
				// attached.
				++ m_playIndex;
				if( m_playIndex >= m_effect.m_effects.Length )
				{
					m_playIndex = 0;
				}

				{
					GameObject target = null;
					
					EffectOn
					(
						m_effect.m_effects[ m_playIndex ],
						target,
						null,
						null
					);
				}
			}
		}
	}

	/// <summary>
	/// Depth-first search: a direct child with the name wins, otherwise each child's subtree is
	/// searched in order. Returns null when nothing matches.
	/// </summary>
	public static Transform FindModelNode
	(
		Transform trans,
		string name
	)
	{
		Transform result = trans.FindChild( name );

		if( result == null )
		{
			if( trans.childCount > 0 )
			{
				foreach( Transform t in trans )
				{
					result = FindModelNode( t, name );

					if( result != null )
					{
						break;
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Holds the zoom for just over one second of Time.time, then zooms out.
	/// </summary>
	private IEnumerator _ZoomCam( Vector3 target )
	{
		m_camCtrl.ZoomInDirect( target );

		float startSec = Time.time;

		while( true )
		{
			float elapsedSec = Time.time - startSec;

			if( elapsedSec > 1.0f )
			{
				break;
			}

			yield return null;
		}

		m_camCtrl.ZoomOut();
	}

	private void
	EffectOn
	(
		DamageTestEffects.EffectParam param,
		GameObject target,
		GameObject zoomTarget,
		GameObject posRoot
	)
	{
		// A null target becomes a null array, which selects the default targets m_R and m_L.
		GameObject[] targets = null;
		if( target != null )
		{
			targets = new GameObject[ 1 ];
			targets[ 0 ] = target;
		}
		EffectOn( param, targets, zoomTarget, posRoot );
	}

	private void
	EffectOn
	(
		DamageTestEffects.EffectParam param,
		GameObject[] targets,
		GameObject zoomTarget,
		GameObject posRoot
	)
	{
		System.Collections.ArrayList callEffectList = new System.Collections.ArrayList();
		if ( targets != null && targets.Length > 0 )
		{
			foreach ( GameObject t in targets )
			{
				callEffectList.Add( t );
			}
		}
		else
		{
			callEffectList.Add( m_R );
			callEffectList.Add( m_L );
		}

		// Each target gets m_bishamon under its SDCH_effect01 node, or under its root when that
		// node is missing, plus its own damage timer.
		foreach ( GameObject obj in callEffectList )
		{
			Transform parentNode = FindModelNode( obj.transform, "SDCH_effect01" );
			if ( parentNode == null )
			{
				parentNode = obj.transform;
			}
			EffectOn(
				param.m_bishamon,
				parentNode.gameObject,
				false
			);
			
			UpdateEffectParam effectParam = new UpdateEffectParam();
			effectParam.m_damageFrame = param.m_damageFrame;

			StartCoroutine( _UpdateEffect( effectParam ) );
		}
		
		// m_bishamonL is attached once, to the direct child BFX_01 of posRoot, and only when both
		// exist.
		if( param.m_bishamonL != null )
		{
			if( posRoot != null )
			{
				Transform attachL = posRoot.transform.FindChild( "BFX_01" );
				if( attachL != null )
				{
					EffectOn(
						param.m_bishamonL,
						attachL.gameObject,
						false
					);
				}
			}
		}
		
		// ズーム
		if( m_cameraZoomOn == true )
		{
			// Zooms on the first target's position unless a zoom target is given.
			Vector3 t = (( GameObject ) callEffectList[ 0 ]).transform.position;
			
			if( zoomTarget != null )
			{
				t = zoomTarget.transform.position;
			}
			
			StartCoroutine( _ZoomCam( t ) );
		}
		
		callEffectList.Clear();
		callEffectList = null;
	}

	private void
	EffectOn
	(
		GameObject ef,
		GameObject linker,
		bool nolink
	)
	{
		// With nolink true the effect stays unparented at the linker's pose and copies its scale.
		// Otherwise it is parented with an identity local transform and given the linker's layer.
		GameObject efRoot = Instantiate( ef, linker.transform.position, linker.transform.rotation ) as GameObject;
		if( nolink == true )
		{
			efRoot.transform.localScale = linker.transform.localScale;
		}
		else
		{
			efRoot.transform.parent = linker.transform;
			efRoot.transform.localPosition = Vector3.zero;
			efRoot.transform.localRotation = Quaternion.identity;
			efRoot.transform.localScale = new Vector3( 1f, 1f, 1f );

			if( linker != null )
			{
				efRoot.layer = linker.layer;
				BUtil.MoveToLayer( efRoot.transform, linker.layer );
			}
		}
	}

	protected void _UpdateBishamon()
	{
	}

	private void ShakeCamera() {
		// Does nothing when the main camera has no CameraShake2.
		if ( m_camShake != null )
		{
			m_camShake.DoShake();
		}
	}
}
