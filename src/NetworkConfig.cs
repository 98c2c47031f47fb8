/**
 *  NetworkConfig.cs
 */

using UnityEngine;
using System.IO;
using BestHTTP;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Static store of server hosts, versions and URLs derived from them; Awake runs init to set the
/// default hosts, and OverwriteServer can replace them afterwards.
/// </summary>
public class NetworkConfig : MonoBehaviour
{
	/// <summary>
	/// Only OverwriteServer sets this; init never clears it, so once true it stays true for the
	/// rest of the session.
	/// </summary>
	private static bool m_InReview = false;
	public  static bool InReview { get { return m_InReview; } }

	private static string m_AppCode    = "YOUR_APP_CODE";
	public  static string AppCode      { get { return m_AppCode; } }

	/// <summary>
	/// Maps the running platform to the numeric type sent in URLs: iOS gives 1, while Android and
	/// every other platform give 2.
	/// </summary>
	public  static int device_type{
		get{
			switch(Application.platform){
			case RuntimePlatform.IPhonePlayer  : return 1;
			case RuntimePlatform.Android       : return 2;
			default                            : return 2;
			}
		}
	}
	
	private static string m_AppVersion = "0.0.0";
	public  static string AppVersion       { get { return m_AppVersion; } }
	
	private static string m_APIHost    = string.Empty;
	public  static string APIHost          { get { return m_APIHost; } }
	
	private static string m_APIVersion = "90";
	public  static string APIVersion       { get { return m_APIVersion; } }
	
	private static string m_DALTALORHost   = string.Empty;
	public  static string DALTALORHost         { get { return m_DALTALORHost; } }
	
	public  static string DALTALORBridgeURL    { get { return @"http://portal.example/?utm_source=game&utm_medium=app"; } }
	/// <summary>
	/// Built on each read from the host, m_GameID and an escaped value from UIID.create(); both the
	/// host and m_GameID are empty until init or OverwriteServer sets them.
	/// </summary>
	public  static string DALTALORRegistURL    { get { return m_DALTALORHost + "/ntv/" + m_GameID + "/reg/top?UUID=" + WWW.EscapeURL(UIID.create()) + "&type=" + device_type; } }
	public  static string DALTALORContinueURL  { get { return m_DALTALORHost + "/ntv/" + m_GameID + "/update/top?UUID=" + WWW.EscapeURL(UIID.create()) + "&type=" + device_type; } }
	public  static string DALTALORInquiryURL {
		get {
			// Reads the stored TAGNAME, or an empty string if it is absent, hashes a fixed prefix
			// plus that tag with MD5, and sends the tag and the hash as the tagName and k
			// parameters.
			string tn_value = PlayerPrefs.GetString( "TAGNAME", string.Empty );
			System.Security.Cryptography.MD5 md5   = System.Security.Cryptography.MD5.Create();
			byte[] crypt_str = md5.ComputeHash( System.Text.Encoding.UTF8.GetBytes( "YOUR_INQUIRY_SALT" + tn_value ) );
			md5.Clear();	// Stop md5.
			System.Text.StringBuilder sbMD5Hash = new System.Text.StringBuilder();
			// Each of the 16 MD5 bytes becomes two lowercase hex digits, giving a 32-character k;
			// for example, byte 0x0A appends 0a.
			for( int i = 0; i < crypt_str.Length; ++i ) {
				sbMD5Hash.Append( crypt_str[i].ToString( "x2" ));	
			}
			string k_value = sbMD5Hash.ToString();
			return "https://support.example/main.php"
				+ "?la=0&id=10321"
				+ "&tagName=" + WWW.EscapeURL( tn_value )
				+ "&k=" + WWW.EscapeURL( k_value );
		}
	}
	public  static string TwitterURL        { get {return @"https://twitter.com/example_game_pr"; } }
	
	private static string m_GameID     = string.Empty;
	
	private static string m_SAHost     = string.Empty;
	
	private static string m_SAVersion  = "5";
	/// <summary>
	/// Parsed on every read; the stored string 5 gives 5, and the same string also appears in the
	/// SAURL path.
	/// </summary>
	public  static int    SAVersion        { get { return int.Parse( m_SAVersion ); } }

	private static string m_ScriptVersion = "1";	//!< スクリプトバージョン.
	
	public  static string SAURL {
		get {
			switch(Application.platform){
			// For example, on iOS this yields the asset host followed by /assets/5/ios/; any
			// platform other than iOS and Android uses the win folder.
			case RuntimePlatform.IPhonePlayer  : return m_SAHost + "/assets/" + m_SAVersion + "/ios/";
			case RuntimePlatform.Android       : return m_SAHost + "/assets/" + m_SAVersion + "/android/";
			default                            : return m_SAHost + "/assets/" + m_SAVersion + "/win/";
			}
		}
	}
	
	public  static string ScriptURL	{ get { return m_APIHost + "/script/" + m_ScriptVersion + "/"; } }
	public  static string WebURL	{ get { return m_APIHost + "/web/"; } }
	public  static string WebPageURL( string target ){
		// Several keys can share a page, as info and head_news both give news.html;
		// head_commerciallaw picks its page from device_type, so only type 1 gets the trade_apple
		// page.
		switch(target){
		case "info" :				return WebURL + "news.html";		// お知らせ
		case "head_news" :			return WebURL + "news.html";		// お知らせ
		case "head_help" :			return WebURL + "help.html";		// 遊び方
		case "head_terms" :			return WebURL + "terms.html";		// 利用規約
		case "head_credit" :		return WebURL + "credit.html";		// クレジットとライセンス
		case "head_commerciallaw" :									//特定商取引法に基づく表示
			if( NetworkConfig.device_type == 1 ){
				return WebURL + "trade_apple.html";						// apple
			}else{
				return WebURL + "trade_google.html";					// google
			}
		}
		return "top.html";		//  パラメータが無い場合にはトップページ
	}
	
	public  static string AppStoreURL {
		get {
			switch(Application.platform){
			case RuntimePlatform.IPhonePlayer  : return "itms-appss://itunes.apple.com/jp/app/example/id000000000?mt=8#";
			case RuntimePlatform.Android       : return @"market://details?id=com.example.app";
			default                            : return string.Empty;
			}
		}
	}
	
	/// ローカルSA  unity3d上の実ファイルへのアクセスに使う ////////////////////////////////
	public  static string LocalSAPath {
		get {
			switch(Application.platform){
			case RuntimePlatform.IPhonePlayer   : return Application.dataPath + "/Raw/";
			case RuntimePlatform.Android        : return Application.dataPath + "!/assets/";
			case RuntimePlatform.WindowsPlayer  : return Application.dataPath + "/Data/StreamingAssets/";		//Windows
			default                             : return Application.dataPath + "/StreamingAssets/";				//WindowsEditor, OSXEditor, others
			}
		}
	}
	public  static string LocalSAURL {
		get {
			switch(Application.platform){
			case RuntimePlatform.IPhonePlayer   : return "file://" + Application.dataPath + "/Raw/";
			case RuntimePlatform.Android        : return "jar:file://" + Application.dataPath + "!/assets/";
			case RuntimePlatform.WindowsPlayer  : return "file://" + Application.dataPath + "/Data/StreamingAssets/";	//Windows
			case RuntimePlatform.WindowsEditor  :
			case RuntimePlatform.OSXEditor      : return Application.dataPath + "/StreamingAssets/";			//WindowsEditor, OSXEditor
			default                             : return "file://" + Application.dataPath + "/StreamingAssets/";	//others
			}
		}
	}
	
	
	
	public  static string PersistentPath  { get { return Application.persistentDataPath; } }
	public  static string TemporaryPath   { get { return Application.temporaryCachePath; } }
	
	/// <summary>
	/// 審査用サーバに切り替える
	/// </summary>
	public static void OverwriteServer( string new_server ){
		// Besides swapping hosts, this sets m_InReview and resets the game ID and DALTALOR host to
		// the same values init uses.
		m_InReview = true;
		m_GameID    = "32";
		m_DALTALORHost  = "https://psg.portal.example";
		if( !new_server.StartsWith( "http://" ) && !new_server.StartsWith( "https://" ) ){
			new_server = "http://" + new_server;
		}
		m_APIHost   = new_server;
		m_SAHost    = new_server.Replace( ".game.example", ".cache.game.example" );
	}
	
	void Awake()
	{
		// If OverwriteServer has already run when this fires, init replaces its hosts.
		init();
	}
	
	public static void init()
	{
		// Points the BestHTTP cache folder at the temporary cache path.
		HTTPManager.RootCacheFolderProvider = (() => { return Application.temporaryCachePath; });
		
		m_AppVersion	= GetNativeInfo.getFlurryAgentVersion();
		// These defaults overwrite whatever OverwriteServer set, but m_InReview is left alone, so
		// a later init restores the default hosts while the flag stays true.
		m_GameID   = "32";
		m_DALTALORHost = "https://psg.portal.example";
		m_APIHost  = "https://game.example";
		m_SAHost   = "http://cache.game.example";
	}
}
