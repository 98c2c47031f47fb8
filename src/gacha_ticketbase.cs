/*
 * Fills one ticket row from a JSON item: name, count, end date in local time and an icon that is
 * loaded from an asset bundle and kept in a static cache shared by every row. InitTextures must
 * create that cache before rows are initialised, and TermTextures releases it. After the item id
 * is recorded, InitByTime disables the row's buttons and greys its widgets if the item is outside
 * its time limit. A click sends OnPressItem to EventTerget with the row's GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System;

public class gacha_ticketbase : MonoBehaviour {
	public UITexture		m_Icon;
	public UILabel			m_Data;
	public UILabel			m_ItemName;
	public UILabel			m_Count;

	/// <summary>
	/// Collected once in Awake from all children, so InitByTime can disable every button and grey
	/// every widget of the row.
	/// </summary>
	private UIButton[] uibs;                // see Awake()
    private UIWidgetDisabledColor[] uiws;

	private string  m_itemID;
	
    #region static icontexture
    /// <summary>
    /// Texture cache keyed by asset name; while it is null, Init_forTicket stops before setting the
    /// icon or the item id.
    /// </summary>
    private static Dictionary<string, Texture> s_texDic = null;
    public static void InitTextures()
    {
        s_texDic = new Dictionary<string, Texture>();
    }

    public static void TermTextures()
    {
        if (s_texDic == null)
            return;

        s_texDic.Clear();
        s_texDic = null;

        Resources.UnloadUnusedAssets();
    }
    #endregion

    private void OnDestroy()
    {
        if (m_Icon != null)
            m_Icon.mainTexture = null;
        m_Icon = null;
        m_Data = null;
        m_ItemName = null;
        m_EventTerget = null;
		m_itemID = null;
        uibs = null; 
        uiws = null;
    }

	private void Awake()
	{
        uibs = gameObject.GetComponentsInChildren<UIButton>();
        uiws = gameObject.GetComponentsInChildren<UIWidgetDisabledColor>();
	}

    /// <summary>
    /// Depends on m_itemID having been set by Init_forTicket; a row within its time limit is left
    /// unchanged.
    /// </summary>
    public void InitByTime()
	{
		if (!ParamWatcher.IsItemInTheTimeLimit(m_itemID)) {
			foreach (UIButton uib in uibs) {
				uib.isEnabled = false;
			}
			foreach (UIWidgetDisabledColor uiw in uiws) {
				uiw.SetDisabledColor();
			}
		}
	}

	// チケット消化用の初期化
	// 呼び出し元でyieldしてください
    // falseを最後にyieldして呼び出し元に処理を返します
    public IEnumerator Init_forTicket(JSONObject jo,int count)
	{
		m_ItemName.text = jo.GetString("name");	// itemname
		m_Count.text = "" + count;		// count
		
		// enddate is read as a number, cast to int Unix seconds and shown in local time.
		DateTime dt = ParamWatcher.UnixTimeToDateTime((int)jo.GetNumber("enddate"));
		m_Data.text = dt.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");	// enddate

		string itemIconType = jo.GetString("assetname");
		if (string.IsNullOrEmpty(itemIconType)) {
			m_Icon.mainTexture = null;
		}
		else {
			// テクスチャがなければ、ロード
			#region item icon
			if (s_texDic == null) {
				yield break;
			}

			Texture tex = null;
			// A cache hit reuses the texture and skips the bundle load entirely.
			if (s_texDic.TryGetValue(itemIconType, out tex)) {
				m_Icon.mainTexture = tex;
			}
			else {
				bool loadEnd = false;
				AssetBundleContainer ac = null;
				string reqId = "";

				reqId = AssetBundleMan.s_inst.Load(itemIconType,
					delegate (AssetBundleContainer p) {
						ac = p;
						loadEnd = true;
					}
				);

				while (!loadEnd) {
					yield return null;
				}

				// The texture is cached only when the bundle and its asset both loaded; the
				// request is unloaded either way.
				if (ac != null && ac.m_data != null) {
					yield return ac.LoadAsset<Texture>(itemIconType);
					UnityEngine.Object obj = ac.AssetObj;
					if (obj != null) {
						tex = obj as Texture;
						m_Icon.mainTexture = tex;

						s_texDic.Add(itemIconType, tex);
					}
				}

				AssetBundleMan.s_inst.Unload(reqId);
			}
			#endregion
		}

		m_itemID = jo.GetString("mst_item_id");
       // InitByTime runs only if the caller resumes the enumerator after this false yield.
       yield return false;
       InitByTime();

	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private GameObject m_EventTerget;
    public GameObject EventTerget
    {
        get { return m_EventTerget; }
        set { m_EventTerget = value; }
    }

	private void OnPrePressItem(GameObject go){
	}
	
	private void OnPressItem(GameObject go){
	}
	
	private void OnReleaseItem(GameObject go){
	}
	
	private void OnLongPressItem(GameObject go){
	}
	
	private void OnLongReleaseItem(GameObject go){
	}

	public void OnClickItem()
	{
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnPressItem", gameObject);
		}
	}
}
