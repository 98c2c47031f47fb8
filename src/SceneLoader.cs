using UnityEngine;
using UnityEngine.Analytics;

using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class SceneLoader : MonoBehaviour
{
	//-------------------------------------------------------------
	// public

	public	GameObject				m_LoadingGUI2;
	[HideInInspector]
	public	GameObject				m_LoadingGUID;
	[HideInInspector]
	public	GameObject				m_LoadingGUIB;
	public	GameObject				m_LoadingIcon;
	[HideInInspector]
	public	GameObject				m_loadTop;
	public	GameObject				m_ConnectingIcon;

	public	static SceneLoader		s_inst = null;

	//-------------------------------------------------------------
	// private

	bool							m_LoadingGUIOn = false;
	bool							m_LoadingIconOn = false;
	bool							m_ConnectingIconOn = false;
	bool							m_connectingIconTerm = false;

	string							m_SceneName = null;
	string[]						m_AssetBundleNames = null;
	string							m_AdditionBuiltinScene = null;
	string							m_KickoffBuiltinScene = null;
	bool							m_SeeneLoadAdditive = false;

	public string					m_FilePath = null;
	bool							m_Retry = false;
	string							m_ErrorMessage = null;

	int								m_AutoRetry = 0;

	public	TweenCtrl				twcWipe = null;
	public	UISprite				sprWipe = null;
	public	UIWidget				wizWipe = null;
	[HideInInspector]
	public	System.Action			cbFade = null;

	
	void Awake()
	{
		if( s_inst == null ) {
			s_inst = this;
		}

		//ファイルキャッシュ最大容量を設定(1GB)
		Caching.maximumAvailableDiskSpace = 1024*1024*1024;


		//ファイルキャッシュ削除期間(アクセスしないで1カ月経過したらキャッシュを消す)
		Caching.expirationDelay = 30*24*60*60;//デフォルト値 30日


		if(wizWipe!=null){ wizWipe.gameObject.SetActive(false); }
	}

	void Start()
	{
	}

	public string DownloadURL{
		get{ return NetworkConfig.SAURL; }
	}

	public string SceneName {
		get { 
			return m_SceneName;
		}
		set { 
			m_SceneName = value;
		}
	}

	public string[] AssetBundleNames {
		get { 
			return m_AssetBundleNames;
		}
		set { 
			m_AssetBundleNames = value;
		}
	}

	public string AdditionBuiltinScene {
		get { 
			return m_AdditionBuiltinScene;
		}
		set { 
			m_AdditionBuiltinScene = value;
		}
	}

	public string KickoffBuiltinScene {
		get { 
			return m_KickoffBuiltinScene;
		}
		set { 
			m_KickoffBuiltinScene = value;
		}
	}

	public bool SeeneLoadAdditive {
		get { 
			return m_SeeneLoadAdditive;
		}
		set { 
			m_SeeneLoadAdditive = value;
		}
	}

	int m_AssetCacheTime = 60*60;
	System.DateTime m_AssetTime = System.DateTime.MinValue;
	public IEnumerator SetAssetVersions()
	{
		if( m_AssetTime > System.DateTime.Now ) {
			yield break;
		}
		yield return StartCoroutine( EndPoints.s_inst.ExCall( EndPoints.s_inst.assetversions2(), AssetFiles.updateIndex, false ));
		m_AssetTime = (System.DateTime.Now).AddSeconds(m_AssetCacheTime);
	}



	// ===============================================================
	// Progress	プログレスバー表示

	public float loadProgress
	{
		get { return _loadProgress; }
		set { _loadProgress = value; }
	}
	
	public float loadProgressOrg
	{
		get { return _loadProgressOrg; }
		set { _loadProgressOrg = value; }
	}
	
	private float _loadProgress = 0;
	private float _loadProgressOrg = 0;


	[HideInInspector]
	public Dictionary<string,Shader> dicShader = null;

	public Camera wipeCam;


	//----------------------------------------------------
	// common
	downloading_root m_download = null;
	

	int ph = -1;
	void Update()
	{
		switch(ph) {
		case 1:
			if( !m_download.IsExecTween() ) {
				ph ++;
			}
			break;
		case 2:
			break;
		case 11:
			if( !m_download.IsExecTween() ) {
				ph ++;
			}
			break;
		case 12:
			if( m_LoadingGUID != null ) {
				Destroy( m_LoadingGUID );
				m_LoadingGUID = null;
			}
			ph = -1;
			break;
		default:
			break;
		}

		if( cbFade!=null && !IsFadeExec() ) {
			System.Action cb = cbFade;
			cbFade = null;
			cb();
		}
		//フェードアウト終了時
		if( twcWipe.curGN==1 && twcWipe.gameObject.activeInHierarchy && !IsFadeExec() ) {
			twcWipe.gameObject.SetActive(false);
		}
		if( !IsFadeExec() && wizWipe!=null ) { wizWipe.gameObject.SetActive(false); }
	}

	public void SwitchBattleTips ()
	{
		if (m_LoadingGUIB == null)
		{
			return;
		}
		m_LoadingGUI2.SetActive(false);
		m_LoadingGUIB.SetActive(true);
		m_LoadingGUID = m_LoadingGUIB;
		m_LoadingGUIB = null;
	}

	// ===============================================================
	// GUI表示
	
	/// ローディング暗転表示	TLF.Dlg.Bg2に相当
	/// <param name="bgOn"> 背景もアニメして表示する場合に指定 </param>
	public void LoadingGUIOn( bool bgOn = true )
	{
		if( m_LoadingGUIOn ) {
			return;
		}

		//接続中が表示されてたら、もしものためにOFFしておく
		if( IsConnectingIconOn() ) {
			ConnectingIconOff();
		}

		if( m_LoadingGUID != null ) {
			m_download = m_LoadingGUID.GetComponent<downloading_root>();
			m_download.s_inst.UpdateProgress( (int)loadProgress );
			m_download.s_inst.PlayTween(1);
			ph = 1;
		} else {
			//とりあえずシーンごとにある例をあてておく方法で回避する
			m_LoadingGUI2.SetActive( true );
				loading_root dr = m_LoadingGUI2.GetComponent<loading_root>();
				dr.s_inst.UpdateProgress( (int)loadProgress );
				dr.s_inst.SetBG( bgOn );
				dr.s_inst.PlayTween(1);
		}
		m_LoadingGUIOn = true;
	}


	/// ローディング表示復元	TLF.Dlg.BgFadeに相当
	/// <param name="forceClose"> True: 全ての読み込み中メッセージを閉じる </param>
	public void LoadingGUIOff( bool forceClose = false )
	{
		if( !m_LoadingGUIOn ) {
			return;
		}

		if( m_LoadingGUID != null ) {
			m_download = m_LoadingGUID.GetComponent<downloading_root>();
			m_download.s_inst.StopTween(3);
			loadProgress = 0;
			ph = 11;
			m_LoadingGUIOn = false;
		} else {
			loading_root dr = m_LoadingGUI2.GetComponent<loading_root>();
			if( dr.s_inst.StopTween(3,forceClose) ) {
					loadProgress = 0;
					m_LoadingGUIOn = false;
				}
		}
	}
	
	/// ローディング表示チェック
	public bool IsLoadingGUIOn()
	{
		if( m_LoadingGUI2.activeInHierarchy ) {
			downloading_root dr = m_LoadingGUI2.GetComponent<downloading_root>();
			if( dr!=null && dr.IsExecTween() ) {
				return true;
			}
		}
		if( m_LoadingGUID!=null && m_LoadingGUID.activeInHierarchy ) {
			downloading_root dr = m_LoadingGUID.GetComponent<downloading_root>();
			if( dr!=null && dr.IsExecTween() ) {
				return true;
			}
		}
		return m_LoadingGUIOn;
	}

	/// 読み込みの進捗状態を反映する
	public void	UpdateProgress( int persent )
	{
		loadProgress = persent;
		if( loadProgress>100 ) { loadProgress = 100; }
		
		if( m_LoadingGUID != null ) {
			m_download = m_LoadingGUID.GetComponent<downloading_root>();
			m_download.s_inst.UpdateProgress( (int)loadProgress );
		} else {
			loading_root dr = m_LoadingGUI2.GetComponent<loading_root>();
			dr.s_inst.UpdateProgress( (int)loadProgress );
		}
	}
	
	/// 読み込みの進捗状態を を plus だけ進める
	public void	UpdateProgressPlus( int plus=1 )
	{
		loadProgress += plus;
		if( loadProgress>100 ) { loadProgress = 100; }
		
		if( m_LoadingGUID != null ) {
			m_download = m_LoadingGUID.GetComponent<downloading_root>();
			m_download.s_inst.UpdateProgress( (int)loadProgress );
		} else {
			loading_root dr = m_LoadingGUI2.GetComponent<loading_root>();
			dr.s_inst.UpdateProgress( (int)loadProgress );
		}
	}
	
	public void StartProgressAdd()
	{
		loadProgressOrg = loadProgress;
		
		if( m_LoadingGUID != null ) {
			m_download = m_LoadingGUID.GetComponent<downloading_root>();
			m_download.s_inst.UpdateProgress( (int)loadProgress );
		} else {
			loading_root dr = m_LoadingGUI2.GetComponent<loading_root>();
			dr.s_inst.UpdateProgress( (int)loadProgress );
		}
	}
	
	
	/// 読み込みの進捗状態(少数)を  loadProgressOrg から比で を plus に進める
	public void	UpdateProgressAddF( float persent )
	{
		//無駄な足しこみをやめて、開始時点の値から比で足しこむ
		loadProgress = loadProgressOrg + (100-loadProgressOrg) * persent * 0.01f;

		if( loadProgress>100 ) { loadProgress = 100; }
		
		if( m_LoadingGUID != null ) {
			m_download = m_LoadingGUID.GetComponent<downloading_root>();
			m_download.s_inst.UpdateProgressF( loadProgress );
		} else {
			loading_root dr = m_LoadingGUI2.GetComponent<loading_root>();
			dr.s_inst.UpdateProgressF( loadProgress );
		}
	}

	/// 読み込みの進捗状態を plus だけ進める(小数点除去)
	public void	UpdateProgressAdd( int persent )
	{
		UpdateProgressAddF( persent ); // 入力値が整数なので
	}

	/// 読み込みの進捗状態を返す
	public int GetProgressPersent()
	{
		return (int)loadProgress;
	}


	// ===============================================================
	// i/GUI表示
	// 非推奨

	/// 読み込み中 くるくるアイコン
	public void LoadingIconOn( )
	{
		if( m_LoadingIcon == null ) {
			return;
		}
		
		//接続中が表示されてたら消しておく
		if( IsConnectingIconOn() ) {
			ConnectingIconOff();
		}

		m_LoadingIcon.SetActive(true);
		TweenCtrl2 tc = m_LoadingIcon.GetComponent<TweenCtrl2>();
		if( tc!=null ) {
			tc.Play(1);
		}
		m_LoadingIconOn = true;
	}

	/// 読み込み中 くるくるアイコン　off
	public void LoadingIconOff()
	{
		if( m_LoadingIcon == null ) {
			return;
		}

		TweenCtrl2 tc = m_LoadingIcon.GetComponent<TweenCtrl2>();
		if( tc!=null ) {
			tc.Play(3);
		} else {
			m_LoadingIcon.SetActive(false);
		}
		m_LoadingIconOn = false;
	}

	/// チェック
	public bool IsLoadingIconOn()
	{
		if( m_LoadingIcon == null ) {
			return false;
		}
		if( !m_LoadingIcon.activeInHierarchy ) {
			return false;
		}

		TweenCtrl2 tc = m_LoadingIcon.GetComponent<TweenCtrl2>();
		if( tc!=null && tc.IsExec() ) {
			return true;
		}
		return m_LoadingIconOn;
	}


	/// 通信中アイコン
	public void ConnectingIconOn( )
	{
		if( m_ConnectingIcon == null ) {
			return;
		}
		if( IsLoadingIconOn() ) { return; }
		if( IsLoadingGUIOn() ) { return; }

		m_ConnectingIcon.SetActive(true);
		TweenCtrl2 tc = m_ConnectingIcon.GetComponent<TweenCtrl2>();
		if( tc!=null ) {
			tc.Play(1);
		}
		m_ConnectingIconOn = true;
	}

	/// 通信中アイコン off
	public void ConnectingIconOff()
	{
		if( m_ConnectingIcon == null ) {
			return;
		}

		TweenCtrl2 tc = m_ConnectingIcon.GetComponent<TweenCtrl2>();
		if( tc!=null ) {
			tc.Play(3);
		} else {
			m_ConnectingIcon.SetActive(false);
		}
		m_ConnectingIconOn = false;
	}

	/// チェック
	public bool IsConnectingIconOn()
	{
		if( m_ConnectingIcon == null ) {
			return false;
		}
		if( !m_ConnectingIcon.activeInHierarchy ) {
			return false;
		}

		TweenCtrl2 tc = m_ConnectingIcon.GetComponent<TweenCtrl2>();
		if( tc!=null && tc.IsExec() ) {
			return true;
		}
		return m_ConnectingIconOn;
	}

	/// 表示までの猶予時間ｗ
	public void ConnectingIconSetTerm( bool flg )
	{
		m_connectingIconTerm = flg;
	}

	/// 通信中アイコン処理
	public IEnumerator ConnectingIconDispCor(System.Action endCB)
	{
		ConnectingIconSetTerm(false);

		float startTime = Time.time;
		//表示するまでの猶予時間
		float delayTime = 10;
		//最低限表示しておく時間
		float holdTime = LoadingTC.s_inst.holdTime;

		bool loop = true;
		bool on = false;
		while (loop)
		{
			float elapsed = Time.time - startTime;
			if (on)
			{
				if (elapsed >= holdTime && m_connectingIconTerm)
				{
					break;
				}
			}
			else
			{
				if (m_connectingIconTerm)
				{
					break;
				}
				else if (elapsed >= delayTime)
				{
					startTime = Time.time;
					s_inst.ConnectingIconOn();
					on = true;
				}
			}
			yield return null;
		}

		if (on && IsConnectingIconOn())
		{
			s_inst.ConnectingIconOff();
		}

		if (endCB != null)
		{
			endCB();
		}
	}

	public void GoBattle ()
	{
		StartCoroutine(DownloadScene() );
	}
	
	/// <param name="loadingGUI"> Trueなら通信中メッセージを表示(defult false) </param>
	public void Go ( bool loadingGUI ) {
		if( loadingGUI ) {
			LoadingGUIOn();
		}
		StartCoroutine(DownloadScene() );
	}
	
	public void Go () {
		Go( false );
	}

	/// <summary>
	/// Home.Gotoに対応する
	/// </summary>
	public static void GoHomeWithLogin( )
	{
		ParamWatcher.isSetUp = false;
		GameObject go = GameObject.Find("DontDestroyOnLoadObjects");
		if( go!=null ) { Destroy(go); }
		SceneManager.LoadScene(0);
	}
	
	public void KickoffCallback (GameObject KickoffObject)
	{
		LoadingGUIOff();
		KickoffObject.SendMessage("Go");
	}
	
	public void ForceKickoffCallback (GameObject KickoffObject)
	{
		LoadingGUIOff(true);
		KickoffObject.SendMessage("Go");
	}

	void OnGUI()
	{
	}

	public void finish_error( int result ) {
		if( result==0 ) {
			GoHomeWithLogin();
		}
		if( result==1 ) {
			m_ErrorMessage = null;
			m_Retry = true;
		}
	}

	static IEnumerator _WaitForTimeout (WWW www)
	{
		float starttime = Time.time;
		float datatime = Time.time;
		float progress = 0;
		while (!www.isDone)
		{
			if (www.progress != progress)
			{
				progress = www.progress;
				datatime = Time.time;
			}
			if( (Time.time - datatime) > s_inst.m_DataTimeout ) {
				yield break;
			}
			if ((Time.time - starttime) < s_inst.m_Timeout)
			{
				yield return null;
			}
			else
			{
				//強制終了時はリトライをパスする
				s_inst.m_AutoRetry = 0;
				yield break;
			}
		}
		yield return null;
	}

	float m_Timeout = 5 * 60; // Default Five Minutes Timeout.
	float m_DataTimeout = 30; // Default 30 sec Timeout.

	private IEnumerator DownloadScene()
	{
		//ここでGCを走らせる ★これを付けないで放置させると、Resources.UnloadUnusedAssetsの警告が表示されてしまう
		UIDrawCall.ReleaseInactive();
		Resources.UnloadUnusedAssets();
		
		if( m_AdditionBuiltinScene!=null ) {
			SceneManager.LoadScene(m_AdditionBuiltinScene);
		}

		if( !string.IsNullOrEmpty(m_SceneName) ) {
			yield return StartCoroutine(LoadAssetBundle(	m_SceneName, false ) );

			if( m_AdditionBuiltinScene!=null ) {
				SceneManager.LoadScene(m_SceneName,LoadSceneMode.Additive);
			} else {
				SceneManager.LoadScene(m_SceneName);
			}

			yield return null;
			// LoadAssetBundleで使った分は消しておく
			if( m_loadedAssetBundle!=null ) {
				m_loadedAssetBundle.Unload(false);
			}
			m_loadedAssetBundle = null;
		}

		if( m_AssetBundleNames!=null ) {
			foreach( string assetBundleName in m_AssetBundleNames ) {

				if( "CH_shader" == assetBundleName ) {
					//シェーダー系
					yield return StartCoroutine(LoadShader(	assetBundleName ) );
				} else {
					//通常はimportするシーンは無いため、一律Gameobject扱い
					yield return StartCoroutine(LoadAsset<GameObject>(	assetBundleName, null ) );

					//ロードしたアイテムを実体化
					GameObject go = Instantiate(m_loadedAsset) as GameObject;
					go.name = assetBundleName;
				}
			}
		}
		if( m_KickoffBuiltinScene!=null ) {
			if( m_AdditionBuiltinScene!=null || m_SceneName!=null || m_SeeneLoadAdditive ) {
				SceneManager.LoadScene(m_KickoffBuiltinScene, LoadSceneMode.Additive);
			} else {
				SceneManager.LoadScene(m_KickoffBuiltinScene);
			}
		}
	}

	AssetBundle m_loadedAssetBundle =  null;
	public AssetBundle loadedAssetBundle{ get{ return m_loadedAssetBundle; } }

	public IEnumerator LoadAssetBundle( string assetBundleName, bool cachingOnly=false )
	{
		yield return StartCoroutine( SetAssetVersions() );
		m_loadedAssetBundle = null;

		bool bgOpen = false;

		string fileURL = NetworkConfig.SAURL + assetBundleName + ".unity3d";

		m_AutoRetry = 3;
		while( true ) {
			
			m_Retry = false;
			m_ErrorMessage = null;
			
			WWW download = null;
			if(Caching.enabled) {
				while (!Caching.ready)
				{
					yield return null;
				}

				// とりあえずiOSだけの対応。WebPlayer/WebGL は当たらないことを期待
				if(	(Application.platform == RuntimePlatform.IPhonePlayer) ||
                    (Application.platform == RuntimePlatform.Android) )
                {
					//SAファイルを開きCRCテーブルを取得
					uint crc = AssetFiles.getAsset(assetBundleName);
					//SAファイルにファイルがあったら新URLを使用する 
					if( crc!=0 ) {
						fileURL = NetworkConfig.SAURL + createrealname(assetBundleName + ".unity3d",crc);
					}
					//Unityキャッシュ利用（CRC有効）
					download = WWW.LoadFromCacheOrDownload(fileURL, NetworkConfig.SAVersion, crc);
				} else {
					//Unityキャッシュ利用
					download = WWW.LoadFromCacheOrDownload(fileURL, NetworkConfig.SAVersion);
				}
			} else {
				//Unityキャッシュ利用せず
				download = new WWW(fileURL);
			}
			
			yield return StartCoroutine (_WaitForTimeout (download));
			
			if (!download.isDone) {
				// timeout
				download.Dispose();
				download = null;
				m_ErrorMessage = "Connection Timeout. ";
			}
			else if( !string.IsNullOrEmpty(download.error) ){
				//ファイル未検出時
				m_ErrorMessage = download.error; // Failed to download assetbundle.
				EndPoints.s_inst.PostLog("storage1",download.error + "\n" + fileURL);
				download.Dispose();
				download = null;
			}
			else {
				if( !cachingOnly ) {
					m_loadedAssetBundle = download.assetBundle; 
				}
				download.Dispose();
				download = null;
				break;
			}
			
			if( string.IsNullOrEmpty(m_ErrorMessage) ) {
				break;
			}
			if( m_AutoRetry>0 ) {
				m_AutoRetry--;
			} else {
				if( !bgOpen ) { ErrDlg.OpenBg(); }
				bgOpen = true;
				m_ErrorMessage = string.Empty;
				MsgDlgCore.TextData td = MsgDlg.Find("sa_error_0000");
				td.m_message = string.Format( td.m_message, m_ErrorMessage );
				ErrDlg.Open(td, finish_error);
				while( m_Retry==false ) {
					yield return null;
				}
			}
		}
		if( bgOpen ) { ErrDlg.CloseBg(); }
	}


	UnityEngine.Object m_loadedAsset =  null;
	public UnityEngine.Object loadedAsset{ get{ return m_loadedAsset; } }

	public IEnumerator LoadAsset<T>( string assetBundleName, string assetName = null ) where T : UnityEngine.Object
	{
		yield return StartCoroutine( SetAssetVersions() ); 

		bool connectIconWait = true;
		StartCoroutine(ConnectingIconDispCor( ()=>{ connectIconWait=false; } ));

		m_loadedAsset = null;
		
		bool bgOpen = false;
		while( true ) {
			m_ErrorMessage = null;

			//アセットバンドル取得
			yield return StartCoroutine(LoadAssetBundle( assetBundleName,false ));

			//中身取得
			if( m_loadedAssetBundle==null ) {
				m_loadedAsset = null;
			} else if( assetName==string.Empty || assetName==null ) {
				AssetBundleRequest request = m_loadedAssetBundle.LoadAssetAsync(assetBundleName);
				yield return request;
				UnityEngine.Object ret = request.asset;
				if( ret!=null ) { m_loadedAsset = ret; }
			} else {
				//同期呼出し側
				m_loadedAsset = 
					m_loadedAssetBundle.LoadAsset(assetName,  typeof(T));
			}
			
			// LoadAssetBundleで使った分は消しておく
			if( m_loadedAssetBundle!=null ) {
				m_loadedAssetBundle.Unload(false);
			}
			m_loadedAssetBundle = null;
			
			//アセットバンドルが壊れてる場合、エラー扱いにする
			if( m_loadedAsset==null ) {
				//アセットバンドルがおかしい
				m_ErrorMessage = "AssetBundle Broken ";
			}
	
			if( string.IsNullOrEmpty(m_ErrorMessage) ) {
				if( bgOpen ) { ErrDlg.CloseBg(); }
				break;
			}
			if( !bgOpen ) { ErrDlg.OpenBg(); }
			bgOpen = true;
			m_ErrorMessage = string.Empty;
			MsgDlgCore.TextData td = MsgDlg.Find("sa_error_0000");
			td.m_message = string.Format( td.m_message, "AssetBundle Broken");
			ErrDlg.Open(td, finish_error);
			while( m_Retry==false ) {
				yield return null;
			}
		}
		
		//通信中タイマー猶予解除
		ConnectingIconSetTerm (true);
		
		//ConnectTimer消す
		while (connectIconWait)
		{
			yield return null;
		}
	}

	/// シェーダーの場合特別扱い
	public IEnumerator LoadShader( string assetBundleName )
	{
		
		if( isLoadShader ) {
			yield break;
		}
		isLoadShader = true;

		if(	(Application.platform != RuntimePlatform.IPhonePlayer) &&
            (Application.platform != RuntimePlatform.Android) ) {
			yield break;
		}

		string fileURL = DownloadURL + assetBundleName + ".unity3d";
		
		bool bgOpen = false;
		m_AutoRetry = 3;
		while( true ) {
			
			m_Retry = false;
			m_ErrorMessage = null;
			
			WWW download = null;
			if(Caching.enabled) {
				while (!Caching.ready)
				{
					yield return null;
				}
				//SAファイルを開きCRCテーブルを取得
				uint crc = AssetFiles.getAsset(assetBundleName);
				//SAファイルにファイルがあったら新URLを使用する 
				if( crc!=0 ) {
					fileURL = NetworkConfig.SAURL + createrealname(assetBundleName + ".unity3d",crc);
				}
				download = WWW.LoadFromCacheOrDownload(fileURL, NetworkConfig.SAVersion, crc);
			} else {
				download = new WWW(fileURL);
			}
			
			yield return StartCoroutine (_WaitForTimeout (download));
			
			if (!download.isDone) {
				// timeout
				download.Dispose();
				download = null;
				m_ErrorMessage = "Connection Timeout. ";
			}
			else if( !string.IsNullOrEmpty(download.error) ){
				EndPoints.s_inst.PostLog("storage2",download.error);
				m_ErrorMessage = download.error;
				download.Dispose();
				download = null;
			}
			else {
				if( dicShader==null ) {
					dicShader = new Dictionary<string, Shader>();
				}
				AssetBundle assetBundle = download.assetBundle;
				download.Dispose();
				download = null;
				
				//シェーダーの場合クロスビルドが無いため、必ずコレ　
				System.Object[] objs = assetBundle.LoadAllAssets();
				foreach (var o in objs) {
					if ( o is Shader ) {
						dicShader.Add( (o as Shader).name, o as Shader);
					}
				}

				#if true
				//カードdxシェーダが Unexpected error: Reached end of constant buffer weirdness
				string gpuname = SystemInfo.graphicsDeviceName;
				if( gpuname.ToLower().IndexOf( "powervr" ) == -1 ) {
					//iPad4でフリーズする
					Shader.WarmupAllShaders();
				}
				#endif
				break;
			}
			
			if( string.IsNullOrEmpty(m_ErrorMessage) ) {
				break;
			}
			
			if( m_AutoRetry>0 ) {
				m_AutoRetry--;
			} else {
				if( !bgOpen ) { ErrDlg.OpenBg(); }
				bgOpen = true;
				m_ErrorMessage = string.Empty;
				MsgDlgCore.TextData td = MsgDlg.Find("sa_error_0000");
				td.m_message = string.Format( td.m_message, m_ErrorMessage );
				ErrDlg.Open(td, finish_error);
				while( m_Retry==false ) {
					yield return null;
				}
			}
		}
		if( bgOpen ) { ErrDlg.CloseBg(); }
	}
	
	static bool isLoadShader = false;
	
	//ファイル名(CRC)
	protected string createrealname(string orgname, uint crc ) {
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(orgname + crc));
		md5.Clear();
		StringBuilder buf = new StringBuilder();
		for (int i = 0; i < hash.Length; i++) {
			buf.Append(hash[i].ToString("x2"));
		}
		string nname = buf.ToString();
		return nname.Substring( 0, 2 ) + "/" + nname;
	}

	/// ファイルチェック付きダウンロード

	public IEnumerator DownloadFile( string filename, System.Action<string> retact, bool useTemprary=true )
	{
		m_FilePath = null;

		m_FilePath = Path.Combine(Application.streamingAssetsPath,filename);
		if( File.Exists(m_FilePath) ) {
			retact( m_FilePath );
			yield break;
		}

		yield return StartCoroutine( SetAssetVersions() );

		string key = AssetFiles.getFile(filename);
		if( key==null ) {
			m_FilePath = null;
			retact( m_FilePath );
			yield break;
		}
		string realpath;
		if( useTemprary ) {
			realpath = NetworkConfig.TemporaryPath + "/" + createrealnamefiles(filename, key);
		} else {
			realpath = NetworkConfig.PersistentPath + "/" + createrealnamefiles(filename, key);
		}
		MD5 md5 = MD5.Create();

		bool bgOpen = false;
		m_AutoRetry = 5;
		while( true ) {
			bool error_strage = false;

			m_Retry = false;
			m_ErrorMessage = null;
			string hash = string.Empty;
			if( !File.Exists(realpath) ) {
				string fileURL = NetworkConfig.SAURL + createrealnamefiles(filename,key);
				WWW download = new WWW( fileURL );
				yield return StartCoroutine (_WaitForTimeout (download));

				if (!download.isDone) {
					// timeout
					download.Dispose();
					download = null;
					m_ErrorMessage = "Connection Timeout. ";
				}
				else if( !string.IsNullOrEmpty(download.error) ){
					m_ErrorMessage = download.error;
					download.Dispose();
					download = null;
				}
				else {
					try {
						FileInfo finfo = new FileInfo(realpath);
						if( !Directory.Exists(finfo.DirectoryName) ) {
							Directory.CreateDirectory(finfo.DirectoryName);
						}
						FileStream fstream = finfo.Create();
						fstream.Write(download.bytes,0,download.size);
						fstream.Close();
					}
					catch (System.Exception e) {
						error_strage = true;
						m_ErrorMessage = e.ToString();
						EndPoints.s_inst.PostLog("storage3",e.ToString());
					}
					download.Dispose();
					download = null;
				}
			}
			if( File.Exists(realpath) ) {
				try {
					FileInfo finfo = new FileInfo(realpath);
					FileStream fstream = finfo.OpenRead();
					byte[] tmp = md5.ComputeHash(fstream);
					StringBuilder strb = new StringBuilder();
					for( int i=0; i<tmp.Length; ++i ) {
						strb.Append(tmp[i].ToString("x2"));
					}
					hash = strb.ToString();
					fstream.Close();
				}
				catch (System.Exception e) {
					error_strage = true;
					m_ErrorMessage = e.ToString();
					EndPoints.s_inst.PostLog("storage4",e.ToString());
				}
			}
			
			if( string.Compare(hash,AssetFiles.getFile(filename), true) == 0 ) {
				m_FilePath = realpath;
				retact( m_FilePath );
				
				if( bgOpen ) { ErrDlg.CloseBg(); }
				yield break;
			}
			if( File.Exists(realpath) ) {
				File.Delete( realpath );
			}
			
			if( m_AutoRetry>0 ) {
				m_AutoRetry--;
			} else {
				if( !bgOpen ) { ErrDlg.OpenBg(); }
				bgOpen = true;
				if( error_strage ) {
					ErrDlg.Open("sa_error_strage", finish_error);
				} else {
					m_ErrorMessage = string.Empty;
					MsgDlgCore.TextData td = MsgDlg.Find("sa_error_0000");
					td.m_message = string.Format( td.m_message, m_ErrorMessage );
					ErrDlg.Open(td, finish_error);
				}
				while( m_Retry==false ) {
					yield return null;
				}
			}
		}
	}

	protected string createrealnamefiles(string orgname, string keystr ) {
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(orgname + keystr));
		md5.Clear();
		StringBuilder buf = new StringBuilder();
		foreach (byte t in hash)
		{
			buf.Append(t.ToString("x2"));
		}
		string nname = buf.ToString();
		return nname.Substring( 0, 2 ) + "/" + nname;
	}

	public JSONObject	m_loadedJson = null;

	public IEnumerator DownloadJson (string filepath)
	{
		m_loadedJson = null;

		yield return StartCoroutine( DownloadFile( filepath, (string str)=>{ return; }, true ) );
		
		if(string.IsNullOrEmpty(m_FilePath)) {
			//download failed
		} else {
			try {
				StreamReader sr = new StreamReader(SceneLoader.s_inst.m_FilePath);
				string str = sr.ReadToEnd();

				JSONObject jsonObj = JSONObject.Parse(str);
				sr.Close();

				m_loadedJson = jsonObj;

			}
			catch (System.Exception) {
			}


		}
	}

	void OnDestroy()
	{
	}

	/// フェード
	public void FadePostionSet( float x, float y )
	{
		if( sprWipe==null ) {
			return;
		}
		Vector3 v = sprWipe.transform.localPosition;
		sprWipe.transform.localPosition = new Vector3(x,y,v.z);
	}

	public void FadeIn( float sec = 0.2f )
	{
		if( twcWipe.curGN!=1 ) {
			if(wizWipe!=null){ wizWipe.gameObject.SetActive(true); }
			if( !twcWipe.gameObject.activeInHierarchy ) {
				twcWipe.gameObject.SetActive(true);
			}
			twcWipe.Play( 1, sec );
		}
	}

	public void FadeOut( float sec = 0.2f )
	{
		FadeOut( new Color(0f,0f,0f,0.01f), sec );
	}

	public void FadeOut(Color color, float sec = 0.2f )
	{
		if( sprWipe==null ) {
			return;
		}
		color.a = sprWipe.color.a;
		sprWipe.color = color;
		if( twcWipe==null ) {
			return;
		}
		if( twcWipe.curGN!=3 ) {
			if(wizWipe!=null){ wizWipe.gameObject.SetActive(true); }
			if( !twcWipe.gameObject.activeInHierarchy ) {
				twcWipe.gameObject.SetActive(true);
			}
			twcWipe.Play( 3, sec );
		}
	}

	public bool IsFadeExec ()
	{
		bool bExec = twcWipe.IsExec();
		if( !bExec ) {
			if( twcWipe.curGN==1 && twcWipe.gameObject.activeInHierarchy ) {
				twcWipe.gameObject.SetActive(false);
			}
		}
		return bExec;
	}
	
	public void SetFadeCallBack( System.Action cb )
	{
		cbFade = cb;
	}



	//----------------------------------------------------------------
	// バトルローディングへデータロード付きで突入

	/// <summary>バトルローディングへのシーン移動<summary>
	/// <remarks>
	/// 直接BattleLoadを呼び出すとエラーが起きるので、ローダーを一度挟む。
	/// データの読み出しはすでに終了している状態で呼び出してください。
	/// Go 前に SceneName、AssetBundleName、AdditionBuiltinSceneには
	/// null を、KickoffBuiltinSceneに "BattleLoad" を設定する。
	/// </remarks>
	public	void	GoBattleLoad() {
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = null;
		KickoffBuiltinScene = "BattleLoad";
		SwitchBattleTips();

		Go();
	}
	
	public void GoMyPageKicker()
	{
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = null;
		KickoffBuiltinScene = "MyPageV2Kicker";
		Go();
	}
	
	public void GoMyPage()
	{
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = "UseScriptsInAssetBundle";
		KickoffBuiltinScene = "MyPageV2";
		Go();
	}
	
	public void GoLoginBonus()
	{
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = "UseScriptsInAssetBundle";
		KickoffBuiltinScene = "LoginBonus";
		Go();
	}


	public void GoCharacter_Top(string scenefrom)
	{
		Character_Top.s_returnSceneName = scenefrom;
		Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DECK;
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = null;
		KickoffBuiltinScene = "Character_Top";
		Go();
	}

	public void GoCharacterDepot_Top (string scenefrom)
	{
		Character_Top.s_returnSceneName = scenefrom;
		Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DEPOT;
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = null;
		KickoffBuiltinScene = "Character_Top";
		Go();
	}


	public	void	GoMission_Top() {
		Mission_Top2.s_ListMode = Mission_Top2.ListMode.LM_STORY;
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = null;
		KickoffBuiltinScene = "Mission_Top3";
		Go();
	}
	public	void	GoEvent_Top() {
		Mission_Top2.s_ListMode = Mission_Top2.ListMode.LM_EVENT;
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = null;
		KickoffBuiltinScene = "Mission_Top3";
		Go();
	}

	public void GoCommuSelect()
	{
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = "UseScriptsInAssetBundle";
		KickoffBuiltinScene = "CommuSelect3";
		CommuSelCtrl3.mode = CommuSelCtrl3.Mode.Commu;
		Go();
	}

	public void GoGachaTop()
	{
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = null;
		KickoffBuiltinScene = "GachaTop3";
		Go();
	}

	public void GoTrainingSelect()
	{
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = "UseScriptsInAssetBundle";
		KickoffBuiltinScene = "CommuSelect3";
		CommuSelCtrl3.mode = CommuSelCtrl3.Mode.Training;
		Go();
	}
	
	public void GoCommentInpSelect()
	{
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = "UseScriptsInAssetBundle";
		KickoffBuiltinScene = "CommuSelect3";
		CommuSelCtrl3.mode = CommuSelCtrl3.Mode.Comment;
		Go();
	}
	
	public void GoCommuEventSelect( JSONObject eventInfo, JSONObject eventInfo2, bool chancetime_fl=false )
	{
		SceneName = null;
		AssetBundleNames = null;
		AdditionBuiltinScene = "UseScriptsInAssetBundle";
		KickoffBuiltinScene = "CommuSelect3";
		CommuSelCtrl3.mode = CommuSelCtrl3.Mode.Event;
		CommuSelCtrl3.chanceTime1st = chancetime_fl;
		CommuSelCtrl3.eventInfo = eventInfo;
		CommuSelCtrl3.eventInfo2 = eventInfo2;
		Go();
	}
}
