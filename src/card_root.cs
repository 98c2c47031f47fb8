/*
 * A card thumbnail that loads its image on request and forwards touch events to EventTerget while
 * EventEnable is true. Update consumes m_isLoadRequest and starts _TextureDownload only when no
 * download is already running. The coroutine looks up PersonalityInfo by m_pInfo.cname and builds
 * the trimmed thumbnail name. It waits for the AssetBundleMan callback, assigns the texture,
 * releases ldReqId and marks the load done. destroyRequest and OnDestroy hide the texture and
 * clear it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class card_root : MonoBehaviour 
{
	public UITexture	m_base = null;
	public GameObject	m_loadingRoot = null;
	public UISprite		m_loading = null;
	public UISprite		m_voice = null;

	#region 各データ

	public int							m_dataIndex;
	public TeamInfo.chararootInfo		m_pInfo	= new TeamInfo.chararootInfo();
	public bool							m_isHold;
	public bool							m_isLoadDone;
	public bool							m_isLoading;
	/// <summary>
	/// Read and cleared by Update on the next frame, so several requests in one frame start at most
	/// one download.
	/// </summary>
	public bool							m_isLoadRequest;

	public Card.ThumbTypeClass			m_thumbTypeClass = new Card.ThumbTypeClass();

	#endregion

	bool m_EventEnable = true;

	void Awake()
	{
		m_isHold		= false;
		m_isLoadRequest	= false;
		m_isLoading		= false;
		m_isLoadDone	= false;
	}

	void Start()
	{
		// The loading indicator shows until loadingProg hides it. The voice icon waits for a
		// finished load whose personality has a voice file.
		m_loadingRoot.SetActive(true);
		m_voice.enabled = false;
	}
	

	void OnDestroy ()
	{
		destroyTexture();
		
		m_base			= null;
		m_loadingRoot	= null;
		m_loading		= null;
		m_voice			= null;
	}
	
	//===============================================//
	//ロード表示
	public void loadingProg(bool sw)
	{
		m_loadingRoot.SetActive(sw);	//ロード管理rootPrfabごと消
		m_loading.enabled	= sw;		//ロード中表示を消
	}
	//テクスチャダウンロード
	IEnumerator _TextureDownload()
	{
		if (m_base == null)
			yield break;

		PersonalityInfo pi = PersonalityInfo.Find(m_pInfo.cname);
		m_thumbTypeClass.m_thumbType = Card.ThumbTypeClass.ThumbType.TRIMMED;
		m_thumbTypeClass.MakeThumbTypeName(pi.m_cardImageName, pi.m_rarity);


		AssetBundleContainer ac = null;
		bool end = false;

		// The callback sets end even when the container is null, so the wait loop below always
		// finishes once AssetBundleMan answers.
		ldReqId = AssetBundleMan.s_inst.Load( m_thumbTypeClass.m_cardBaseName,
									(AssetBundleContainer p)=>{ac = p;  end = true;},
									AssetBundleMan.HoldType.Unload);

		while (end == false)
			yield return null;
		
		// With no container, the texture is left as it was, but the card is still enabled and
		// marked done below.
		if (ac != null)
		{
			
			// Yielding the load means AssetObj is filled by the time the coroutine resumes.
			yield return ac.LoadAsset<Texture>( m_thumbTypeClass.m_cardBaseName );
			
			m_base.mainTexture = ac.AssetObj as Texture;
		}

		// The bundle is released once the texture has been taken, whether or not the load
		// succeeded.
		AssetBundleMan.s_inst.Unload( ldReqId );
		ldReqId = null;

		
		m_base.enabled = true;		//ロード終わったんで表示
		if (!string.IsNullOrEmpty(pi.m_voiceFile))
			m_voice.enabled = true;	//ボイス聞けます
		
		m_isLoadDone	= true;
		m_isLoading		= false;
		yield break;
	}
	//テクスチャ破棄
	public void destroyTexture()
	{
		if (m_base != null)
		{
			m_base.enabled = false;
			m_base.mainTexture = null;
		}
	}

	/// <summary>
	/// Holds the id from AssetBundleMan.Load while a download runs, and null otherwise.
	/// </summary>
	string ldReqId;
	
	public void destroyRequest ()
	{
		destroyTexture();
		m_isLoadDone	= false;
		m_isLoading		= false;

	}
	
	
	
	//===============================================//
	void Update()
	{
		//画像をダウンロード
		if (m_isLoadRequest)
		{
			m_isLoadRequest = false;
			
			//===============
			//データの更新を先回り
			//===============
			m_isLoadDone	= false;
			
			// Guards against starting a second coroutine alongside one that is still running.
			if (!m_isLoading)
			{
				m_isLoading = true;

				StartCoroutine(_TextureDownload());
			
			}			
			
		}
	}
	
	
	//========================================//
	//カードイベント関連メソッド
	GameObject m_EventTerget;

	public GameObject EventTerget
	{
		get { return m_EventTerget; }
		set { m_EventTerget = value; }
	}

	/// <summary>
	/// When false, every touch handler below returns early, so events are dropped rather than
	/// queued.
	/// </summary>
	public bool EventEnable
	{
		set
		{
			m_EventEnable = value;
		}

		get {
			return m_EventEnable;
		}

	}
	
	
	bool isLongPress = false;
	
	#region カードのイベントはこっちに送ります。
	//カードを押す準備
	void OnPrePressItem(GameObject go){
		if (!m_EventEnable)
			return;

		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnPrePressItem", gameObject);	//全体に送る
	}
	//カードを押し始めた
	void OnPressItem(GameObject go) {
		if (!m_EventEnable)
			return;

		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnPressItem", gameObject);	//全体に送る
	}

	//カードを離す
	void OnReleaseItem(GameObject go) {
		if (!m_EventEnable)
			return;

		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnReleaseItem", gameObject);	//全体に送る
	}

	//カードを押し続けて長押し判定された
	void OnLongPressItem(GameObject go) {
		if (!m_EventEnable)
			return;

		if (isLongPress)	return;

		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnLongPressItem", gameObject);	//全体に送る
	}

	//長押しから離された
	void OnLongReleaseItem(GameObject go) {
		if (!m_EventEnable)
			return;

		// Reset before forwarding, so a later long press is passed on again.
		isLongPress = false;

		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnLongReleaseItem", gameObject);	//全体に送る
	}

	//カードを押してドラック操作した
	void OnDragPressItem(GameObject go) {
		if (!m_EventEnable)
			return;

		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnDragPressItem", gameObject);	//全体に送る
	}
	#endregion

}
