/*
 * Builds and runs the gift item list screen. On Start it registers shortcut callbacks and starts a
 * coroutine chain: it fetches player detail from the server, stores it in ParamWatcher, then
 * creates one cell per item with a positive count, loads each cell's icon from an asset bundle and
 * hides cells that fail the character filter. When the grid finishes repositioning, OnReposition
 * ends the loading transition and fades the scene in. Opening the CardSort scene sets
 * isOpenCardSort, which blocks leaving until OnReturnCardSort or OnCloseCardSort clears it, and
 * only OnCloseCardSort re-applies the filter. Leaving, by button or shortcut, starts a fade-out,
 * and Update loads the return scene or jumps once that fade has ended.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;
using System;

public class GiftList : MonoBehaviour {

	//-------------------------------------------------------------------------
	// 変数
	//-------------------------------------------------------------------------
	// static
	public static string s_returnScene = null;

	//-------------------------------------------------------------------------
	// インスペクタ変数
	//-------------------------------------------------------------------------
	public UILabel			m_SelectCaracter1;						// 選択キャラ-1
	public UILabel			m_SelectCaracter2;						// 選択キャラ-2
	public GameObject		m_ListCellPrefab;						// ガチャリスト・セルプレハブ
	public UIScrollView		m_ListView;								// ガチャリスト・スクロールビュー
	public GameObject		m_ListGrid;								// ガチャリスト・グリッド
	
	//-------------------------------------------------------------------------
	// プライベート変数

	private bool isSLoading;

	/// <summary>
	/// Request id of the bundle load in _SetItemTexture; being a single field, it only tracks the
	/// most recent load.
	/// </summary>
	private string ldReqId;
	/// <summary>
	/// Set by OnClickReturn or NotifySC; Update consumes it once the fade-out has ended, then jumps
	/// through ShortCutCtrl when isShortCut is set and otherwise loads s_returnScene.
	/// </summary>
	private bool isReturnOK;
	/// <summary>
	/// True while the CardSort scene is open; OnClickReturn and CheckSC both refuse to leave the
	/// screen while it is set.
	/// </summary>
	private	bool	isOpenCardSort;

	private	bool isShortCut = false;
	
	private static Action atp;
	
	/// <summary>
	/// Fetches player detail through EndPoints and passes the response text to
	/// ParamWatcher.SetData; initSub reads ParamWatcher.playerInfo, so this must complete first.
	/// </summary>
	private IEnumerator _init_EndPoints () {
		string txt = string.Empty;
		yield return StartCoroutine (EndPoints.s_inst.ExCall (
			EndPoints.s_inst.playerdetail (),
			delegate (int _st, string _txt) {
				txt = _txt;

			}
			, true)
		);

		ParamWatcher.SetData (txt);
		yield return  true;
	}

	/// <summary>
	/// Drops inspector references, then releases inactive NGUI draw calls and unloads assets that
	/// nothing references any more.
	/// </summary>
	private void OnDestroy()
	{
		m_SelectCaracter1 = null;
		m_SelectCaracter2 = null;
		m_ListCellPrefab = null;
		m_ListView = null;
		m_ListGrid = null;

        // DrawCallの削除
        UIDrawCall.ReleaseInactive();
        Resources.UnloadUnusedAssets();
	}

	//-------------------------------------------------------------------------
	// 初期化
	// _init : 
	// clear : -
	// set : -
	// in    : -
	// out   : -
	//-------------------------------------------------------------------------
	private IEnumerator _init()
	{
		// Waits for the player data so that initSub sees the fresh items array; initSub itself is
		// started without waiting.
		yield return StartCoroutine(_init_EndPoints());
		StartCoroutine (initSub());
	}

	//-------------------------------------------------------------------------
	// 処理
	// _SetItemTexture : テクスチャをセットする
	// Usage : from initSub
	// clear : -
	// set : itemID / icon
	// in    : -
	// out   : -
	//-------------------------------------------------------------------------
	public IEnumerator _SetItemTexture(string itemID,UITexture  icon)
	{
		AssetBundleContainer ac = null;
		bool end = false;
		
		// The callback stores the container and raises end; the loop below polls once per frame
		// until it does.
		ldReqId = AssetBundleMan.s_inst.Load (itemID,
			delegate( AssetBundleContainer p) {
				ac = p;
				end = true;
			}
		);
		
		while(!end){
			yield return null;
		}
		
		// A null container only skips the texture assignment; the request is still unloaded below.
		if(ac != null){					
			yield return ac.LoadAsset<Texture> (itemID);
			icon.mainTexture = ac.AssetObj as Texture;
			
		}
		// Unloads the bundle request after the texture has been assigned to the icon.
		AssetBundleMan.s_inst.Unload(ldReqId);
		ldReqId = null;

	}

	//-------------------------------------------------------------------------
	// 処理
	// _OnReposition : 並べ替え完了後にロード表示を閉じてフェードインする
	// Usage : from OnReposition
	// clear : -
	// set : -
	// in    : -
	// out   : -
	//-------------------------------------------------------------------------
	private IEnumerator _OnReposition()
	{
		// Progress is forced to 100, because initSub only reports values below 100.
		SceneLoader.s_inst.UpdateProgress (100);
		
		bool fl = true;
		// EndTC closes the transition begun in Awake or resetSub; the loop waits each frame until
		// its callback clears fl, and only then hides the loading GUI and fades in over 0.2
		// seconds.
		LoadingTC.s_inst.EndTC (delegate() {
			fl = false;
		});

		while(fl){
			yield return null;
		}
	
		SceneLoader.s_inst.LoadingGUIOff (true);
		SceneLoader.s_inst.FadeIn (0.2f);
	}

	/// <summary>
	/// Assigned to UIGrid.onReposition by initSub and resetSub, so the loading screen closes only
	/// after the grid has laid out its cells.
	/// </summary>
	public void OnReposition()
	{
		StartCoroutine(_OnReposition());
	}

	//-------------------------------------------------------------------------
	// 処理
    // initSub : サブ初期化処理
	// Add : 160720
	// clear : -
	// set : -
	// in    : -
	// out   : -
	//-------------------------------------------------------------------------
    private IEnumerator initSub()
    {
		// Entries whose count is zero, negative or missing (default 0) are skipped without
		// creating a cell.
		JSONArray itemsArray = ParamWatcher.playerInfo.GetArray("items");
		for(int i = 0; i < itemsArray.Length; i++ ) {
			if( JsonUtil.GetInt(itemsArray[i].Obj, "count", 0) <= 0 ) {
				continue;
			}

			// Integer progress, e.g. entry 3 of 8 gives 3*100/8 = 37.
			SceneLoader.s_inst.UpdateProgress (i * 100 / itemsArray.Length);
			
			GameObject ItemCell = (GameObject)GameObject.Instantiate(m_ListCellPrefab, Vector3.zero, Quaternion.identity);
			// Temporary name; it is replaced below once the cell knows its item number.
			ItemCell.name = "" + i.ToString("000000000");
			ItemCell.transform.parent = m_ListGrid.transform;
			ItemCell.transform.localScale = Vector3.one;
			ItemCell.transform.localPosition = Vector3.zero;
			
			giftbase ccomp = (giftbase)ItemCell.GetComponent(typeof(giftbase));
			
			if(ccomp != null){
				//-----------------------------
				// Sub-処理：カードリストの生成
				//-----------------------------
				ccomp.EventTerget = gameObject;
				ccomp.Init (itemsArray[i].Obj,i);

				// A higher m_number gives a smaller prefix, so a name-ordered grid lists higher
				// numbers first; e.g. number 5 gives "999999994" followed by the end date digits.
				int sortnum = 999999999 - ccomp.m_number;
				ItemCell.name = "" + sortnum.ToString("000000000") + ccomp.m_endDate;

				string itemIconType = ccomp.GetItemIconType();
				// GetItemIconType returns null when the master item is unknown or not flagged for
				// the present list, and such cells are destroyed instead of shown.
				if(string.IsNullOrEmpty(itemIconType)){
					GameObject.Destroy(ItemCell);
				}else{

					// Icons load one at a time: the loop waits for each texture before creating
					// the next cell.
					yield return StartCoroutine(_SetItemTexture(itemIconType, ccomp.m_ItemIcon));

					// キャラ選択方法でカードを絞込
					if (CardSort.refinementItem(ccomp.m_ID,ccomp.m_itemID)) {
						ItemCell.SetActive(true);
					}
					else {
						ItemCell.SetActive(false);
					}
				}
			} 
		}
		UIGrid g = (UIGrid)m_ListGrid.GetComponent (typeof(UIGrid));
		// Setting repositionNow makes the grid lay out its cells and then call OnReposition.
		g.onReposition 	= OnReposition;  				// ソートが終わった後に呼ばれるデリゲート
		g.repositionNow = true;
		
		yield return true;
    }
	
	/// <summary>
	/// Fades out at once, begins the loading transition and yields one frame before destroying the
	/// given CardSort object. It then re-applies the character filter to the existing cells without
	/// recreating them, hiding those with no icon type, and repositions the grid so that
	/// OnReposition fades back in.
	/// </summary>
	private IEnumerator resetSub(GameObject go)
	{
		SceneLoader.s_inst.FadeOut (0);
		LoadingTC.s_inst.BeginTC(delegate() {
			SceneLoader.s_inst.LoadingGUIOn(true);
		});

		yield return true;
		
		GameObject.Destroy (go);
		
		m_ListView.ResetPosition();
		
		UIGrid g = (UIGrid)m_ListGrid.GetComponent (typeof(UIGrid));
		
		// The child count is read once; cells are only shown or hidden, so it does not change
		// during the loop.
		for (int i=0, imax=g.gameObject.transform.childCount; i<imax; i++) {
			GameObject ItemCell = g.gameObject.transform.GetChild(i).gameObject;
			giftbase ccomp = (giftbase)ItemCell.GetComponent(typeof(giftbase));
			if(ccomp != null){
				string itemIconType = ccomp.GetItemIconType();
				if(!string.IsNullOrEmpty(itemIconType)){
					if (CardSort.refinementItem(ccomp.m_ID,ccomp.m_itemID)) {
						ItemCell.SetActive(true);
					}
					else {
						ItemCell.SetActive(false);
					}
				
				}else{
					ItemCell.SetActive(false);
				}
			} 
		}

		g.onReposition = OnReposition;  // ソートが終わった後に呼ばれるデリゲート
		g.repositionNow = true;
		
		yield return true;
	}




	public void init()
	{
		StartCoroutine (_init ());
	}

	//-------------------------------------------------------------------------
	// 処理
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	// Awakeで通る処理
	// isCoroutine : NO
	// Add : 180415
	// clear : -
	// set : -
	// in    : -
	// out   : -
	//-------------------------------------------------------------------------
	private void Awake()
	{
		//-----------------------------
		// Sub-処理：絞込初期化
		//-----------------------------
		CardFilter.s_CardFilterMode = CardFilter.CharaSelectMode.CM_GIFT;	// キャラ絞込スイッチング
		// Switches the character filter to gift mode and resets the filter label; the loading
		// transition begun below is closed in _OnReposition.
		m_SelectCaracter2.text = CardSort.refinementNameReset();			// 絞込キャラ名セット

		LoadingTC.s_inst.BeginTC(delegate() {
			SceneLoader.s_inst.LoadingGUIOn(true);
		});
		
	}
	
	//-------------------------------------------------------------------------
	// Use this for initialization
	//-------------------------------------------------------------------------
	void Start () {

		isShortCut = false;
		// Coming from the Ranking scene, the shortcut target is the item exchange menu; from
		// anywhere else it is the last location.
		if (s_returnScene == "Ranking") {
			ShortCutCtrl.SetUp (ShortCutCtrl.Location.MenuItemExchange,CheckSC, NotifySC);
		} else {
			ShortCutCtrl.SetUp (ShortCutCtrl.Location.LastLocation,CheckSC, NotifySC);
		}

		isSLoading = true;
		init();
	}
	
	//-------------------------------------------------------------------------
	// Update is called once per frame
	//-------------------------------------------------------------------------
	void Update () {
		
		// Leaving waits for the fade-out to end, and the flag is cleared first so the scene load
		// or jump happens only once.
		if(isReturnOK && !SceneLoader.s_inst.IsFadeExec()){
			isReturnOK = false;
			if(isShortCut){
				ShortCutCtrl.Jump ();
			}else{
				UnityEngine.SceneManagement.SceneManager.LoadScene(s_returnScene);
			}
		}
		
		if(isSLoading && !SceneLoader.s_inst.IsFadeExec()){
			isSLoading = false;
		}
	}

	//-------------------------------------------------------------------------
	// 処理
	// OnReturnCardSort : 絞込完了・メッセージ捕捉
	// Usage : OnReturnCardSort : GiftList.cs : キャラ絞込結果・ガチャリスト反映
	// Add : 160329
	// clear : -
	// set : -
	// in    : -
	// out   : -
	//-------------------------------------------------------------------------
	public void OnReturnCardSort(GameObject go)
	{
		// Re-registers the shortcut callbacks and clears the open flag; unlike OnCloseCardSort it
		// does not re-filter the cells.
		ShortCutCtrl.SetUp (ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
		isOpenCardSort = false;
	}
	
	//-------------------------------------------------------------------------
	// 処理
	// OnCloseCardSort : 取り消し終了・メッセージ捕捉
	// Usage : OnCloseCardSort : ガチャリスト画面・キャラ絞込が投げる
	// Add : 160329
	// clear : -
	// set : -
	// in    : -
	// out   : -
    //-------------------------------------------------------------------------
    public void OnCloseCardSort(GameObject go)
	{
		// After clearing the open flag, resetSub re-filters the cells and destroys go.
		ShortCutCtrl.SetUp (ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
		isOpenCardSort = false;

		StartCoroutine(resetSub(go));	// サブ更新処理
	}

	//-------------------------------------------------------------------------
	// 処理
	// OnClickOpenSelect : 絞込ボタン押下
	// Add : 160718
	// clear : -
	// set : -
	// in    : -
	// out   : -
	//-------------------------------------------------------------------------
	public void OnClickOpenSelect()
	{
		// Any loaded CardSort scene is unloaded first, and gift mode is set before the additive
		// load so it is in place when the scene starts.
		isOpenCardSort = true;
		UnityEngine.SceneManagement.SceneManager.UnloadScene("CardSort");
		CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_GIFT;
		UnityEngine.SceneManagement.SceneManager.LoadScene("CardSort",UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}
	
	//--------------------------------------------------------------------
	// OnClickReturn : 前画面へ戻る遷移メッセージ
	// clear : -
	// set : isReturnOK
	// in : -
	// out : -
	//--------------------------------------------------------------------
	public void OnClickReturn()
	{
		// Return is ignored while a message dialog background is open or CardSort is showing.
		if( MsgDlg.IsBgOpening () ) {
			return;
		}
		
		if(isOpenCardSort){
			return;
		}
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut (0.2f);
	}

	/// <summary>
	/// A shortcut is allowed only with no dialog open, CardSort closed and no return already
	/// pending.
	/// </summary>
	private bool CheckSC()
	{
		if (MsgDlg.IsBgOpening()){
			return false;
		}
		if(isOpenCardSort){
			return false;
		}
		if(isReturnOK){
			return false;
		}
		return true;
	}
	/// <summary>
	/// Same fade-out as OnClickReturn, but isShortCut makes Update jump through ShortCutCtrl
	/// instead of loading s_returnScene.
	/// </summary>
	private void NotifySC()
	{
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut (0.2f);
		isShortCut = true;
	}

	/// <summary>
	/// Like NotifySC, but with a zero-length fade-out.
	/// </summary>
	private void OnReturnCardSortSC()
	{
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut (0);
		isShortCut = true;
	}

}
