/*
 * Viewer that lists character and cut-in asset bundles under the app's persistent data folder and
 * loads one of each. The UI can switch models, set pose and face numbers, swap male or female
 * animator controllers, play the cut-in sequence, toggle the UI, pause and step frames. UpdateData
 * rebuilds both file lists and starts LoadChracter and LoadCutIn, which go through
 * AssetBundleLoaderPro and instantiate the result. Pose and face numbers are read from the input
 * fields and written to the components that SetSex finds on the loaded model.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CharAssetBundleLoaderPro : MonoBehaviour
{
	// マウスイベント
	public CharAssetBundleMousePro	mouse;
	
	// テキスト
	public Text	ModelFileName;
	public Text CutInFileName;
	
	// アニメコントローラ
	public RuntimeAnimatorController FemaleCtrl;
	public RuntimeAnimatorController MaleCtrl;
	public RuntimeAnimatorController FemaleFaceCtrl;
	public RuntimeAnimatorController MaleFaceCtrl;
	
	// キャラデータパス
	private string DataPath;
	
	// モデルファイルリスト
	private List<FileInfo>	ch_fileList;
	// MAGICファイルリスト
	private List<FileInfo>	cas_fileList;
	
	// モデルファイルポインタ
	private int modelPointer;
	// CutInファイルポインタ	
	private int cutinPointer;
	
	// モデルGameObject
	private GameObject m_assetBundleGameObject;
	// CutインGameObject
	private GameObject m_assetBundleCutIn;
	
	// キャラクターパス（ダウンロードしたデータに合わせて指定）
	private static string CharacterPath = "Character/";
	// MAQCIPath（ダウンロードしたデータに合わせて指定）
	private static string MagicPath = "Magic/";

	// モーション番号入力フィールド
	public InputField	inputMotion;
	// 表情番号入力フィールド
	public InputField	inputFace;
	
	// メカニズムデータ
	private CharMecanimCtrl_c m_mecanim;
	// 顔データ
	private FacialEvent m_facial;
	
	// Canvas
	public Canvas	canvas;
	// 土台
	public Canvas	display;
	// カットイン
	public Canvas	cutin;
	
	/// <summary>
	/// isLoaded is set by both LoadChracter and LoadCutIn while a load runs. Navigation and
	/// UpdateData return early while it is true.
	/// </summary>
	private bool isLoaded;		// ロードフラグ
	private bool isPlayed;		// プレイフラグ
	private bool isDisplayed;	// 表示フラグ
	private bool isSexed;		// 性別フラグ
	/// <summary>
	/// isPaused matches Time.timeScale: true means 0, false means 1.
	/// </summary>
	private bool isPaused;		// ポーズフラグ

	private Text m_pause;		// ポーズテキスト

	// Use this for initialization
	void Start()
	{
		SEADMan.InitializePlugin();

		// Bundles are read from DataPath plus CharacterPath or MagicPath, e.g. persistentDataPath
		// + /Data/Character/.
		DataPath = (Application.persistentDataPath + "/Data/");

		modelPointer	= 0;
		cutinPointer	= 0;
		isLoaded		= false;
		isPlayed		= false;
		isDisplayed		= false;
		isSexed			= true; // 女型
		isPaused		= false;

		if( ch_fileList != null )
		{
			ch_fileList.Clear();
			ch_fileList = null;
		}
		
		if( cas_fileList != null )
		{
			cas_fileList.Clear();
			cas_fileList = null;
		}
		
		// The Pause child of the cut-in canvas holds the label that OnPause switches. FindChild
		// looks at direct children only.
		GameObject obj = cutin.transform.FindChild( "Pause" ).gameObject;
		m_pause = obj.GetComponentInChildren<Text>();

		cutin.enabled = false;

		UpdateData();
	}

	void Destroy()
	{
		if( ch_fileList != null )
		{
			ch_fileList.Clear();
			ch_fileList = null;
		}
		
		if( cas_fileList != null )
		{
			cas_fileList.Clear();
			cas_fileList = null;
		}
	}

	/// <summary>
	/// 操作
	/// </summary>
	public void OnUpdateData()
	{
		UpdateData();
	}
	
	/// <summary>
	/// Wraps from the last file back to index 0. With an empty list the index becomes 0 and
	/// LoadChracter loads nothing.
	/// </summary>
	public void OnNextData()
	{
		if( isLoaded == true )
		{
			return;
		}
		modelPointer++;
		if( modelPointer >= ch_fileList.Count )
		{
			modelPointer = 0;
		}
		StartCoroutine(LoadChracter());
	}
	
	/// <summary>
	/// Wraps from 0 to the last index, e.g. with 3 files index 0 goes to 2.
	/// </summary>
	public void OnPrevData()
	{
		if( isLoaded == true )
		{
			return;
		}
		modelPointer--;
		if( modelPointer < 0 )
		{
			modelPointer = ( ch_fileList.Count - 1 );
		}
		StartCoroutine(LoadChracter());
	}

	/// <summary>
	/// int.Parse throws on text that is not an integer. m_mecanim is set by SetSex, so a model must
	/// be loaded first.
	/// </summary>
	public void OnPoseChanged()
	{
		if( ( inputMotion != null ) &&
			( inputMotion.text.CompareTo( string.Empty ) != 0 ) )
		{
			int poseNo = int.Parse( inputMotion.text );
			m_mecanim.nextPoseNo = poseNo;
		}
	}

	/// <summary>
	/// Only rewrites the field text, e.g. 5 becomes 6; the new number reaches the model when
	/// OnPoseChanged or OnPlay runs. An empty field makes int.Parse throw.
	/// </summary>
	public void OnNextPose()
	{
		if( inputMotion != null )
		{
			int poseNo = int.Parse( inputMotion.text );
			++poseNo;
			inputMotion.text = poseNo.ToString();
		}
	}
	
	public void OnPrevPose()
	{
		if( inputMotion != null )
		{
			int poseNo = int.Parse( inputMotion.text );
			--poseNo;
			inputMotion.text = poseNo.ToString();
		}
	}

	public void OnPlay()
	{
		if( ( inputMotion != null ) &&
			( inputMotion.text.CompareTo( string.Empty ) != 0 ) )
		{
			int poseNo = int.Parse( inputMotion.text );
			m_mecanim.nextPoseNo = poseNo;
		}
	}

	/// <summary>
	/// The face number sets the Shape integer parameter of the facial Animator. This is skipped
	/// when the model has no FacialEvent.
	/// </summary>
	public void OnFaceChanged()
	{
		if( ( inputFace != null ) && ( m_facial != null ) &&
			( inputFace.text.CompareTo( string.Empty ) != 0 ) )
		{
			int faceNo = int.Parse( inputFace.text );
			m_facial.meca.SetInteger("Shape", faceNo);
		}
	}

	public void OnNextFace()
	{
		if( inputFace != null )
		{
			int faceNo = int.Parse( inputFace.text );
			++faceNo;
			inputFace.text = faceNo.ToString();
		}
	}
	
	public void OnPrevFace()
	{
		if( inputFace != null )
		{
			int faceNo = int.Parse( inputFace.text );
			--faceNo;
			inputFace.text = faceNo.ToString();
		}
	}

	/// <summary>
	/// The flag is kept even with no model loaded, so the next LoadChracter uses it. With a model
	/// present, the controllers are swapped and the pose and face numbers are applied again to the
	/// new controllers.
	/// </summary>
	public void OnFemale()
	{
		isSexed = true;
		if( m_assetBundleGameObject != null )
		{
			SetSex( isSexed );
			OnPoseChanged();
			OnFaceChanged();
		}
	}

	public void OnMale()
	{
		isSexed = false;
		if( m_assetBundleGameObject != null )
		{
			SetSex( isSexed );
			OnPoseChanged();
			OnFaceChanged();
		}
	}

	public void OnCutInNext()
	{
		if( isLoaded == true )
		{
			return;
		}
		cutinPointer++;
		if( cutinPointer >= cas_fileList.Count )
		{
			cutinPointer = 0;
		}
		StartCoroutine(LoadCutIn());
	}
	
	public void OnCutInPrev()
	{
		if( isLoaded == true )
		{
			return;
		}
		cutinPointer--;
		if( cutinPointer < 0 )
		{
			cutinPointer = ( cas_fileList.Count - 1 );
		}
		StartCoroutine(LoadCutIn());
	}

	/// <summary>
	/// isPlayed stops a second press from starting another sequence while one runs.
	/// </summary>
	public void OnCutInPlay()
	{
		if( isPlayed == true )
		{
			return;
		}
		StartCoroutine(PlayCutIn());
	}

	/// <summary>
	/// Shows only the cut-in canvas and runs the MagicData sequence of the loaded cut-in on the
	/// character model. It waits for the sequence to end, holds one more second, tears it down,
	/// waits for the eye reset, then restores the UI canvases.
	/// </summary>
	private IEnumerator PlayCutIn()
	{
		CASequence cas = m_assetBundleCutIn.GetComponent<MagicData>().seq;
		if( cas != null ) 
		{
			isPlayed = true;

			canvas.enabled = false;
			display.enabled = false;
			cutin.enabled = true;

			// Registers effects and PRIDELOR before starting, then waits until the sequence stops
			// running.
			CASequence.EntryEffect( cas, false );
			CASequence.RegisterPRIDELOR( cas, false );
			
			CASeqMan.StartAction2( cas, m_assetBundleGameObject, false, false );

			while( CASeqMan.IsExec() == true ) 
			{
				yield return null;
			}

			// Counts down one second of scaled time; while Time.timeScale is 0 this wait does not
			// advance.
			float waitSec = 1;

			while( waitSec> 0 )
			{
				waitSec -= Time.deltaTime;
				yield return null;
			}

			CASeqMan.DestSeq();

			CASeqMan.ResetEye();
			while( CASeqMan.IsResetEye() == true ) 
			{
				yield return null;
			}

			canvas.enabled = true;
			display.enabled = true;
			cutin.enabled = false;
			
			// Setting isPaused to true before OnPause makes the toggle end unpaused, with
			// timeScale 1 and the pause label.
			isPaused = true;
			OnPause();

			// Pose and face are applied again one frame after the UI returns.
			yield return null;

			OnPoseChanged();
			OnFaceChanged();

			isPlayed = false;
		}
	}
	
	/// <summary>
	/// isDisplayed true means the main canvas is hidden.
	/// </summary>
	public void OnDisplay()
	{
		if( isDisplayed == true )
		{
			isDisplayed = false;
			canvas.enabled = true;
		}
		else
		{
			isDisplayed = true;
			canvas.enabled = false;
		}
	}

	/// <summary>
	/// Toggles between frozen time (timeScale 0) and normal speed; the label shows what the next
	/// press will do.
	/// </summary>
	public void OnPause()
	{
		if( isPaused == true )
		{
			isPaused = false;
			Time.timeScale = 1.0f;
			m_pause.text = "一時停止";
		}
		else
		{
			isPaused = true;
			Time.timeScale = 0.0f;
			m_pause.text = "再生";
		}
	}

	public void OnFrame()
	{
		if( isPaused == true )
		{
			StartCoroutine(OnFwd());
		}
	}

	/// <summary>
	/// Runs at normal speed for about 0.01 s of scaled time, then freezes again, giving one short
	/// step.
	/// </summary>
	private IEnumerator OnFwd()
	{
		Time.timeScale = 1.0f;

		yield return new WaitForSeconds(0.01f);

		Time.timeScale = 0.0f;
	}

	/// <summary>
	/// リスト更新
	/// </summary>
	private void UpdateData()
	{
		// Refresh is refused while a load runs. Otherwise the mouse state and both indices are
		// reset, both lists are rebuilt from their folders, and entry 0 of each is loaded.
		if( isLoaded == true )
		{
			return;
		}
		
		mouse.Reset();
		
		modelPointer	= 0;
		cutinPointer	= 0;
		
		if( ch_fileList != null )
		{
			ch_fileList.Clear();
			ch_fileList = null;
		}
		ch_fileList = new List<FileInfo>();
		
		if( cas_fileList != null )
		{
			cas_fileList.Clear();
			cas_fileList = null;
		}
		cas_fileList = new List<FileInfo>();
		
		// Keeps files whose lower-cased name ends in .unity3d, so e.g. A.UNITY3D is listed.
		// GetFiles throws if the folder does not exist.
		DirectoryInfo di = new DirectoryInfo( DataPath + CharacterPath );
		FileInfo[] files = di.GetFiles();
		if( files.Length >  0 )
		{
			for( int i = 0; i < files.Length; i++ )
			{
				string fileName = files[i].Name.ToLower();
				if( fileName.EndsWith(".unity3d") == true )
				{
					ch_fileList.Add( files[i] );
				}
			}
			// Loading starts whenever the folder holds any file, even if none are bundles;
			// LoadChracter then does nothing for an empty list.
			StartCoroutine(LoadChracter());
		}

		di = new DirectoryInfo( DataPath + MagicPath );
		files = di.GetFiles();
		if( files.Length >  0 )
		{
			for( int i = 0; i < files.Length; i++ )
			{
				string fileName = files[i].Name.ToLower();
				if( fileName.EndsWith(".unity3d") == true )
				{
					cas_fileList.Add( files[i] );
				}
			}
			
			StartCoroutine(LoadCutIn());
		}
	}

	/// <summary>
	/// キャラクターロード
	/// </summary>
	private IEnumerator LoadChracter()
	{
		// isLoaded is raised before the first yield so navigation is ignored during the load. The
		// previous model is destroyed before the new one is made.
		if( ch_fileList.Count > 0 )
		{
			isLoaded = true;
			DestroyImmediate( m_assetBundleGameObject );
		
			string fileName = ch_fileList[ modelPointer ].Name;
			string path = "file://"+ DataPath + CharacterPath + fileName;
			// The asset name is the file name without .unity3d, e.g. chr01.unity3d loads asset
			// chr01. Replace is case-sensitive, so an upper-case extension stays in the name.
			fileName = fileName.Replace(".unity3d", string.Empty);
			ModelFileName.text = fileName;

			// loader
			AssetBundleLoaderPro assetBundleLoader = new AssetBundleLoaderPro();
			// Version -1 makes AssetBundleLoaderPro skip the cache and use a plain WWW request.
			// This coroutine resumes once the load finishes.
			yield return StartCoroutine(assetBundleLoader.LoadBundle<GameObject>(path, -1, fileName));
			
			if (assetBundleLoader.Obj != null)
			{
				m_assetBundleGameObject = Instantiate(assetBundleLoader.Obj) as GameObject;
				m_assetBundleGameObject.name = fileName;
				m_assetBundleGameObject.transform.localPosition = Vector3.zero;

				SetSex( isSexed );
				OnPoseChanged();
				OnFaceChanged();
			}
			// Cleared even when no object was loaded, so navigation resumes.
			isLoaded = false;
		}
	}

	/// <summary>
	/// MAGICロード
	/// </summary>
	private IEnumerator LoadCutIn()
	{
		// Same flow as LoadChracter, over the cut-in list. The instance is only stored here, and
		// PlayCutIn later reads its MagicData.
		if( cas_fileList.Count > 0 )
		{
			isLoaded = true;
			DestroyImmediate( m_assetBundleCutIn );

			string fileName = cas_fileList[ cutinPointer ].Name;
			string path = "file://"+ DataPath + MagicPath + fileName;
			fileName = fileName.Replace(".unity3d", string.Empty);
			CutInFileName.text = fileName;

			// loader
			AssetBundleLoaderPro assetBundleLoader = new AssetBundleLoaderPro();
			yield return StartCoroutine(assetBundleLoader.LoadBundle<GameObject>(path, -1, fileName));
				
			if (assetBundleLoader.Obj != null)
			{
				m_assetBundleCutIn = Instantiate(assetBundleLoader.Obj) as GameObject;
				m_assetBundleCutIn.name = fileName;
				m_assetBundleCutIn.transform.localPosition = Vector3.zero;
			}
			isLoaded = false;
		}
	}

	/// <summary>
	/// 性別ごとのアニメコントローラ設定
	/// </summary>
	private void SetSex( bool sex )
	{
		// true selects the female body and face controllers, false the male ones. The model root
		// must carry an Animator and a CharMecanimCtrl_c. The face controller goes to
		// FacialEvent.meca only when that component is present.
		RuntimeAnimatorController runtime_c;
		RuntimeAnimatorController runtime_f;
		if( sex == true)	//女
		{
			runtime_c = FemaleCtrl;
			runtime_f = FemaleFaceCtrl;
		}
		else				//男
		{
			runtime_c = MaleCtrl;
			runtime_f = MaleFaceCtrl;
		}

		Animator animator = m_assetBundleGameObject.GetComponent<Animator>();
		animator.runtimeAnimatorController = runtime_c;
		m_mecanim = m_assetBundleGameObject.GetComponent<CharMecanimCtrl_c>();
		m_mecanim.enabled = true;
	
		m_facial = m_assetBundleGameObject.GetComponent<FacialEvent>();
		if( m_facial != null )
		{
			m_facial.meca.runtimeAnimatorController = runtime_f;
		}
	}
}
