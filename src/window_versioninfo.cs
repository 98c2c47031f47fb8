/*
 * Shows version text. Start writes "Ver." plus the native agent version at once. The coroutine
 * then fetches builddate.txt from NetworkConfig.LocalSAURL and adds a "Build." line. Return asks
 * EventTerget to close the dialog.
 */
using UnityEngine;
using System.Collections;

public class window_versioninfo : MonoBehaviour
{
	public UILabel m_info;
	
	private GameObject m_EventTerget;
	
	void OnDestroy()
	{
		m_info = null;
		m_EventTerget = null;
	}
	
	// Serverから取得したバージョン文字列を表示する処理に変更。サ終とかで表示を変えたいときはサーバー側を更新してねvv
	IEnumerator _init()
	{
		// Kept as the build text when the request reports an error.
		string ver = "---";
		
		// ビルドバージョンを取得
		WWW www = new WWW(NetworkConfig.LocalSAURL + "builddate.txt");
		yield return www;
		
		if (string.IsNullOrEmpty(www.error)) {
			ver = www.text;
		}
		// The label is rewritten whether or not the fetch succeeded, so a build line always
		// appears.
		m_info.text = "Ver." + GetNativeInfo.getFlurryAgentVersion() + "\nBuild." + ver;
	}
	
	// Use this for initialization
	void Start()
	{
		m_info.text = "Ver." + GetNativeInfo.getFlurryAgentVersion();
		StartCoroutine(_init());
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
	public GameObject EventTerget { get { return m_EventTerget; } set { m_EventTerget = value; } }
	
	public void OnClickReturn()
	{
		if ( m_EventTerget != null ){
			m_EventTerget.SendMessage("OnClickCloseDialg", this.gameObject);
		}
	}
}
