/*
 * Fills one present-box list button from either a present record or a ticket JSON object and
 * forwards presses to a target object. Both Init coroutines set the labels, then look up the icon
 * in a static texture cache shared by all buttons; on a miss they load the icon from an asset
 * bundle and store it for later buttons. InitTextures has to run before any Init, or icon loading
 * is skipped. TermTextures drops the cache and asks Unity to unload unused assets. Init also flags
 * the tab slots a present belongs to in m_types.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// プレゼントボックスのプレゼントボタン スクリプト
/// </summary>
public class PresentButton : MonoBehaviour {
	public int		m_presentID = -1;
	public string	m_itemID;
	public string	m_rewardType;
	public string	m_rewardName;
	public int		m_rewardCount;
	public string	m_titleName;
	public string	m_itemDispName;
	public string	m_enddate;
	public string	m_enddatet;
	public bool		isGeted = false;	// 受け取りを受けたかどうか
	public RewardInfo.CardAdditionalInfo	m_cardAdditionalInfo;	// その他追加情報


	//--[Inspector]--
	public UILabel		m_Comment;
	public UILabel		m_Data;
	public UILabel		m_ItemName;
	public UITexture	m_Icon;

	public UISprite		m_Arrow;		// 強化矢印

	/// <summary>
	/// One flag per tab slot, rebuilt by Init, where 1 marks a slot this present is listed under.
	/// </summary>
	[HideInInspector]
	public int[]		m_types;

	//	イベント送信先ゲームオブジェクト
	private GameObject	m_EventTerget;

	//	テクスチャキャッシュ
	private static Dictionary<string, Texture>	s_texDic = null;


	public static void InitTextures()
	{
		s_texDic = new Dictionary<string, Texture>();
	}
	/// <summary>
	/// Returns at once when the cache was never created or was already dropped; clearing it first
	/// lets UnloadUnusedAssets free textures that only the cache still held.
	/// </summary>
	public static void TermTextures()
	{
		if ( s_texDic == null ) {
			return;
		}

		s_texDic.Clear();
		s_texDic = null;

		Resources.UnloadUnusedAssets();
	}


	/// <summary>
	/// The upgrade arrow stays hidden until Init finds a card marked as upgraded.
	/// </summary>
	void Awake()
	{
		if ( m_Arrow != null ) m_Arrow.enabled = false;
	}

	void OnDestroy()
	{
		m_Comment = null;
		m_Data = null;
		m_ItemName = null;

		// The icon texture belongs to the shared cache, so it is only detached here, not
		// destroyed.
		if ( m_Icon != null ) {
			m_Icon.mainTexture = null;
		}
		m_Icon = null;

		m_types = null;
		m_EventTerget = null;
		m_Arrow = null;
	}


	/// <summary>
	/// プレゼントの情報初期化
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	public IEnumerator Init(PresentBox.Present param, int typesCount = 1)
	{
		// The array is built and zeroed before the null check, so a null param still leaves
		// typesCount zero flags and m_presentID at -1.
		m_types = new int[typesCount];
		for (int i=0; i<(int)typesCount; ++i) {
			m_types[i] = 0;
		}

		if ( param == null ) {
			yield break;
		}

		m_presentID = param.m_id;
		m_titleName = param.m_title;
		m_itemDispName = param.m_dispName;
		m_ItemName.text = ( string.IsNullOrEmpty(m_itemDispName) )? m_titleName: m_itemDispName;
		m_Comment.text = param.m_text;
		m_rewardType = param.m_rewardTypeStr;
		m_rewardName = param.m_rewardName;
		m_rewardCount = param.m_rewardCount;
		m_Data.text = param.m_getdate;
		m_enddate = param.m_enddate;
		m_enddatet = param.m_enddatet;

		m_cardAdditionalInfo = param.m_cardAdditionalInfo;
		if (m_Arrow != null) {
			m_Arrow.enabled = false;
			if (param.m_cardAdditionalInfo != null) {
				if (param.m_cardAdditionalInfo.m_uped != 0) {
					m_Arrow.enabled = true;
				}
			}
		}

		// Example: typesCount 4 and a tab index of 1 give {0,1,0,1}; the last slot is set for
		// every present that reaches here.
		m_types[PresentBox.s_inst.GetTabIndex(param.m_tabNo)] = 1;
		m_types[typesCount-1] = 1;

		string itemIconType = param.m_iconName;
		if ( string.IsNullOrEmpty(itemIconType) ) {
			m_Icon.mainTexture = null;
		}
		else {
			// Without the cache the coroutine ends and the icon is left as it was.
			if ( s_texDic == null ) {
				yield break;
			}

			// テクスチャ初回ロード
			Texture tex = null;
			if ( s_texDic.TryGetValue(itemIconType, out tex) ) {
				m_Icon.mainTexture = tex;
			}
			else {
				// The callback sets loadEnd, and the loop checks it once per frame; ac may still
				// come back null or without data.
				bool loadEnd = false;
				AssetBundleContainer ac = null;
				string reqId = string.Empty;

				// ロード開始
				reqId = AssetBundleMan.s_inst.Load(itemIconType, (AssetBundleContainer p) =>
				{
					ac = p;
					loadEnd = true;
				}
				);
				while (!loadEnd) {
					yield return null;
				}
	
				if ( ac != null && ac.m_data != null ) {
					// アセットを切り出し
					yield return ac.LoadAsset<Texture>(itemIconType);
	
					// Texture貼り替え
					Object obj = ac.AssetObj;
					if ( obj != null ) {
						tex = obj as Texture;
						m_Icon.mainTexture = tex;
						// Only a texture that was actually extracted is cached, so a failed load
						// is tried again by the next button.
						s_texDic.Add(itemIconType, tex);
					}
				}

				// Runs on every miss, whether or not a texture was extracted, after the texture
				// has been taken from the bundle.
				AssetBundleMan.s_inst.Unload(reqId);
			}
		}
	}

	/// <summary>
	/// プレゼントの情報初期化 複数枚格納用
	/// </summary>
	/// <param name="jo"></param>
	/// <param name="count"></param>
	/// <returns></returns>
	public IEnumerator Init_forTicket(JSONObject jo, int count)
	{
		// Example: name "Ticket" with count 3 shows "Ticketx3"; a count of 1 or less shows the
		// name alone.
		string	itemName		= jo.GetString("name");

		if ( count > 1 ) {
			itemName += "x" + count;
		}

		m_ItemName.text			= itemName;
		m_Comment.text			= jo.GetString("text");

		System.DateTime		dt = ParamWatcher.UnixTimeToDateTime((int)jo.GetNumber("enddate"));

		// Uses the same cache-then-bundle path as Init, keyed by the asset name.
		string itemIconType = jo.GetString("assetname");
		if ( string.IsNullOrEmpty(itemIconType) ) {
			m_Icon.mainTexture = null;
		}
		else {
			if ( s_texDic == null ) {
				yield break;
			}

			// テクスチャ初回ロード
			Texture tex = null;
			if ( s_texDic.TryGetValue(itemIconType, out tex) ) {
				m_Icon.mainTexture = tex;
			}
			else {
				bool loadEnd = false;
				AssetBundleContainer ac = null;
				string reqId = string.Empty;
				
				// ロード開始
				reqId = AssetBundleMan.s_inst.Load(itemIconType, (AssetBundleContainer p) =>
				                                   {
					ac = p;
					loadEnd = true;
				}
				                                   );
				while (!loadEnd) {
					yield return null;
				}

				if ( ac != null && ac.m_data != null ) {
					// アセットを切り出し
					yield return ac.LoadAsset<Texture>(itemIconType);

					// Texture貼り替え
					Object obj = ac.AssetObj;
					if ( obj != null ) {
						tex = obj as Texture;
						m_Icon.mainTexture = tex;
						s_texDic.Add(itemIconType, tex);
					}
				}
				
				AssetBundleMan.s_inst.Unload(reqId);
			}
		}
	}

	// Use this for initialization
	void Start () {}
	// Update is called once per frame
	void Update () {}

	/// <summary>送信先ゲームオブジェクトを設定</summary>
	public GameObject EventTerget {
		get { return m_EventTerget; }
		set { m_EventTerget = value; }
	}

	/// <summary>
	/// プリプレス(ボタンから手を離した直後)イベント
	/// </summary>
	/// <param name="go"></param>
	private void OnPrePressItem(GameObject go)
	{}

	/// <summary>
	/// ボタンを押した際に呼ばれるイベント
	/// </summary>
	/// <param name="go"></param>
	private void OnPressItem(GameObject go)
	{
		// Sends this button's own object so the receiver can read its fields.
		if ( m_EventTerget != null ) {
			m_EventTerget.SendMessage("OnPressItem", gameObject);
		}
	}

	/// <summary>
	/// ボタンから指を移動してキャンセルした時に呼ばれるイベント
	/// </summary>
	/// <param name="go"></param>
	private void OnReleaseItem(GameObject go)
	{}

	/// <summary>
	/// 長押しの入力を受け取った時に呼ばれるイベント
	/// </summary>
	/// <param name="go"></param>
	private void OnLongPressItem(GameObject go)
	{}

	/// <summary>
	/// 長押しした状態でキャンセル時(リリース時)に呼ばれるイベント
	/// </summary>
	/// <param name="go"></param>
	private void OnLongReleaseItem(GameObject go)
	{}

}
