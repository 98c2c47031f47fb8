/*
 * On Start, downloads an optional background scene bundle and loads its level, then an optional
 * character bundle whose prefab it instantiates. Both downloads share one base URL and version,
 * and the default version of -1 makes the scene download bypass the cache.
 */
using UnityEngine;
using System.Collections;

public class CharAssetBundleLoader : MonoBehaviour {
	public string m_DownloadURL;
	public int m_DownloadVersion = -1;
	public string m_assetBundleName;
	public string m_assetBundleBGName;
	public GameObject m_assetBundleGO;

	// Use this for initialization

	void Awake(){

		// Falls back to NetworkConfig.SAURL when no URL was set on the component.
		if ( m_DownloadURL == null || m_DownloadURL == string.Empty) {

			m_DownloadURL = NetworkConfig.SAURL;

		}

	}

	IEnumerator Download () {
		//Download背景
		if (m_assetBundleBGName != null && m_assetBundleBGName != string.Empty) {

			// Background bundles use the .unity3ds suffix, character bundles .unity3d.
			string fileURL = m_DownloadURL + m_assetBundleBGName + ".unity3ds";

			AssetBundleSceneLoader assetBundleSceneLoader = new AssetBundleSceneLoader();
			yield return StartCoroutine(	assetBundleSceneLoader.LoadBundle<AssetBundle>(fileURL, m_DownloadVersion)	);
			
			if (assetBundleSceneLoader.assetBundle != null) {

				// The level is loaded by the background name, so the scene inside the bundle must
				// have that name.
				Application.LoadLevel(m_assetBundleBGName);

			}

		}

		//Downloadキャラ
		if (m_assetBundleName != null && m_assetBundleName != string.Empty) {

			string fileURL = m_DownloadURL + m_assetBundleName + ".unity3d";


			AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
			yield return StartCoroutine(	assetBundleLoader.LoadBundle<GameObject>(fileURL, m_DownloadVersion, m_assetBundleName)	);
			
			if (assetBundleLoader.Obj != null) {
				
				m_assetBundleGO = Instantiate(assetBundleLoader.Obj) as GameObject;
				m_assetBundleGO.name = m_assetBundleName;
				m_assetBundleGO.transform.localPosition = Vector3.zero;

			}
		}

	}

	void Start () {

		StartCoroutine(Download());

	}

	// Update is called once per frame
	void Update () {
	
	}
}
