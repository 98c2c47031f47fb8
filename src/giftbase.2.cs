/*
 * A gift list cell built on ranking_button_texelem. Awake maps effect ranks to sprite names from
 * the inspector array and hides the icon. Init reads a player item entry, looks up its master data
 * for the labels, sort number, end date, target character and effect sprite, greys out expired
 * items and sets texname for the base class. GiftList reads m_number, m_endDate, m_ID and m_itemID
 * to name, filter and order cells.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System;

public class giftbase : ranking_button_texelem {

	public UITexture		m_ItemIcon;
	public UILabel			m_ItemName;
	public UILabel			m_ItemComment;
	public UILabel			m_Count;
	
	public UISprite			m_Effect;

	public int				m_index;
	/// <summary>
	/// Master item number; GiftList turns it into the cell's sort name.
	/// </summary>
	public int				m_number;
	/// <summary>
	/// Master end date as decimal digits, appended to the sort name.
	/// </summary>
	public string			m_endDate;

	public string			m_ID;
	public string			m_itemID;

	// 表示する特殊効果アイコン
	[Serializable]
	public class efIconDataSet
	{
		public int number;		// 評価ナンバー
		public string name;		// スプライト名
	}
	public efIconDataSet[] efIconDat;

	/// <summary>
	/// Built in Awake from efIconDat; a repeated number makes Add throw.
	/// </summary>
	private Dictionary<int , string> dicEfIconDat;

	private GameObject m_EventTerget;

	private void Awake() {
		dicEfIconDat = new Dictionary<int, string>();
		// Inspectorで登録したものを辞書型に登録する配列を参照
		foreach(var dat in efIconDat) {
			dicEfIconDat.Add(dat.number, dat.name);
		}
		// The icon stays hidden until SetTex supplies a texture.
		m_ItemIcon.gameObject.SetActive(false);
	}
	
	public override void OnDestroy()
	{
		if (dicEfIconDat != null) {
			dicEfIconDat.Clear();
			dicEfIconDat = null;
		}
		m_ItemIcon = null;
		base.OnDestroy ();
	}

	public void Init(JSONObject itemJson ,int index)
	{
        m_index = index;

        // A missing id becomes empty, and the master lookups below then find no item.
        m_itemID = JsonUtil.GetString(itemJson, "mst_item_id", string.Empty);
        m_Count.text = "" + JsonUtil.GetInt(itemJson, "count", 0);

		JSONObject mstitem = ParamWatcher.mst_item_array.GetJsonObject (m_itemID);
		ItemInfo item = ItemInfo.ReadJson (mstitem);
		// If no master item is found, labels, m_number, m_endDate, m_ID and the effect sprite keep
		// their previous values.
		if(item!=null){
			m_number = item.m_no;
			m_endDate = "" + JsonUtil.GetInt (mstitem, "enddate", 0);
			m_ItemName.text = item.m_name;
			m_ItemComment.text = item.m_text;
			m_ID = item.m_targetChara;

			// A rank with no entry in the map disables the effect sprite instead of showing one.
			int rank = item.m_presentRank;
			string tmp = null;
			// 辞書型に値が格納されているかチェックする
			if (dicEfIconDat.TryGetValue (rank, out tmp)) {
				// 格納されている場合
				m_Effect.spriteName = tmp;
			}
			else {
				// 格納されてなかったら表示しない
				m_Effect.enabled = false;
			}
		}

		//-------------------------------------------------------
		// 期限切れ灰色化
		//! @brief
		// 期限切れアイテムのとき、カラーを灰色にする
		if (!ParamWatcher.IsItemInTheTimeLimit(m_itemID)) {
			UIWidgetDisabledColor[] uiws = gameObject.GetComponentsInChildren<UIWidgetDisabledColor>();
			foreach (UIWidgetDisabledColor uiw in uiws) {
				uiw.SetDisabledColor();
			}
		}
		
		//-------------------------------------------------------
		// 演出テクスチャ表示
		//! @brief
		// スペック上 : 本プロジェクトではガチャリストのアイテムのみ演出テクスチャを表示する
		// カード画面やミッション報酬やTOP画面のアイテムは表示しない
		texname = GetItemIconType ();

	}
	
	/// <summary>
	/// Returns the master item's asset name only when the item exists and m_dispPresentList is
	/// non-zero, otherwise null.
	/// </summary>
	public string GetItemIconType()
	{
		string ret = null;
		
		ItemInfo item = ItemInfo.Find(m_itemID);
		
		if(item!=null){
			if(item.m_dispPresentList!=0){
				ret = item.m_assetName;
			}
		}
		return ret;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public GameObject EventTerget
    {
        get { return m_EventTerget; }
        set { m_EventTerget = value; }
    }

	//----------------------------------------------
	// 演出テクスチャセット
	// 特殊演出アイコン用処理
	//! @brief 
	// 具体化したが演出テクスチャをセットするのは上書きする派生関数に記述されているので
	// アイコン表示処理を行う
	// see : ranking_button_texelem.cs : SetTextureThumb() : 演出テクスチャ管理
	// @param tex : 演出テクスチャ型
	//----------------------------------------------
	public override void SetTex(Texture2D tex) {

		// Shows the icon hidden in Awake before the base class handles the texture.
		m_ItemIcon.gameObject.SetActive (true);
		m_ItemIcon.mainTexture = tex;

		// 演出テクスチャ表示プロセスを抽象レベルに記述したものを反映
		// 上にアイコン表示処理を行ってから上書きする
		base.SetTex (tex);
	}

}
