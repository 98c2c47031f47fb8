/*
 * Drives one shop purchase button. Init reads a product JSON object (product_id, price, title,
 * coin_free), fills either the bonus layout or the plain layout, and greys the button out when an
 * age-limited buyer's remaining allowance is below the price. Reset reruns that limit check later
 * using the stored price. Presses are forwarded by SendMessage to the GameObject set through
 * EventTerget, carrying this button's own GameObject.
 */
using UnityEngine;
using System.Text;

using Boomlagoon.JSON;

/// <summary>
/// ボタン部管理
/// </summary>
public class button_root : MonoBehaviour 
{
    /// <summary>
    /// Init activates either this or m_omakeAri, never both, depending on whether coin_free is
    /// positive.
    /// </summary>
    public GameObject m_omakeNasi;  //通常
    public UILabel m_itemname;
    public GameObject m_omakeAri;   //期間限定
    public UILabel m_itemname2;
    public UILabel m_omakename;
    public UILabel m_price;

    public UISprite m_icon;
    public Collider m_collider;
    public UILabel m_buttontext;

    public int m_index; //ボタン位置(左からの位置)
    public string m_itemStoreID;    //itemStoreID
    public int m_itemID = (-1);         //商品ID
    public string m_itemnameVal;    //商品名
    /// <summary>
    /// Set by Init and reused by Reset, so Init must run before Reset.
    /// </summary>
    private int price;     //課金額

    /// <summary>
    /// イベンドを受ける先(インスタンス)
    /// </summary>
    private GameObject m_EventTerget = null;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(JSONValue itemJson, int index, ShopInfo.ageLevel age, int remainder)
    {
        m_index = index;
        m_itemStoreID  = JsonUtil.GetString(itemJson.Obj, "product_id");
        price = JsonUtil.GetInt(itemJson.Obj, "price");
        m_itemnameVal = JsonUtil.GetString(itemJson.Obj, "title");

        int freeCoin = JsonUtil.GetInt(itemJson.Obj,"coin_free");
        // For example, coin_free 5 selects the bonus layout with the label "＋おまけ 5 個"; zero or a
        // negative value selects the plain layout.
        if (freeCoin > 0) {
            m_omakeAri.SetActive(true);
            m_itemname2.text = m_itemnameVal;
            m_omakename.text = "＋おまけ " + freeCoin + " 個";
        } else {
            m_omakeNasi.SetActive(true);
            m_itemname.text = m_itemnameVal;
        }
        m_price.text = "価格 " + price + " 円";

        // LOW and HIGH both disable the button only when price strictly exceeds remainder: price
        // 480 with remainder 300 is disabled, while price 300 with remainder 300 stays active.
        // NONE and FREE leave the button as it is.
        switch(age){
        case ShopInfo.ageLevel.NONE:
            break;
        case ShopInfo.ageLevel.LOW:
            if (price > remainder) {
                disable();
            }
            break;
        case ShopInfo.ageLevel.HIGH:
            if (price > remainder) {
                disable();
            }
            break;
        case ShopInfo.ageLevel.FREE:
            break;
        }
    }

    /// <summary>
    /// Repeats Init's limit check against a new age level and remainder, using the price Init
    /// stored.
    /// </summary>
    public void Reset(ShopInfo.ageLevel age, int remainder)
    {
        switch(age){
        case ShopInfo.ageLevel.NONE:
            break;
        case ShopInfo.ageLevel.LOW:
            if (price > remainder) {
                disable();
            }
            break;
        case ShopInfo.ageLevel.HIGH:
            if (price > remainder) {
                disable();
            }
            break;
        case ShopInfo.ageLevel.FREE:
            break;
        }
    }

    //購入ボタンを無効化
    private void disable()
    {
        // Turning off the collider stops touch events from reaching the button, so press
        // forwarding stops; the grey colours show the disabled state.
        m_collider.enabled = false;
        m_icon.color = Color.gray;
        m_buttontext.color = Color.gray;

        //UIButton disable
        var uibutton = m_collider.GetComponent<UIButton>();
        // The collider's object may carry no UIButton; when one is present, it is switched off as
        // well.
        if (uibutton != null) {
            uibutton.isEnabled = false;
        }
    }

    // Use this for initialization
    void Start () {
    }
        

    /// <summary>
    /// Update
    /// </summary>
	void Update () {

    }

    /// <summary>
    /// EventTerget
    /// </summary>
    public GameObject EventTerget
    {
        set{
            m_EventTerget = value;
        }
        get{
            return m_EventTerget;
        }
    }

	//==============================================================================
	// 通知
	//==============================================================================

	/// <summary>
	/// イベント：押下前
	/// </summary>
	/// <param name="go">Go.</param>
	private void OnPrePressItem(GameObject go)
	{
	}

	/// <summary>
	/// イベント：押下された
	/// </summary>
	/// <param name="go">Go.</param>
	private void OnPressItem(GameObject go)
	{
		// With no target set, the press is dropped. This button's GameObject is sent rather than
		// go, so the receiver can tell which button was pressed.
		if(m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnPressItem",gameObject);
		}
	}

	/// <summary>
	/// イベント：離された
	/// </summary>
	/// <param name="go">Go.</param>
	private void OnReleaseItem(GameObject go)
	{
	}

	/// <summary>
	/// イベント：長押しされた
	/// </summary>
	/// <param name="go">Go.</param>
	private void OnLongPressItem(GameObject go)
	{
	}

	/// <summary>
	/// イベント：長押しから離された
	/// </summary>
	/// <param name="go">Go.</param>
	private void OnLongReleaseItem(GameObject go)
	{
	}

	/// <summary>
	/// イベント：ドラッグ押下
	/// </summary>
	/// <param name="go">Go.</param>
	private void OnDragPressItem(GameObject go)
	{
	}



	//----------------------------------------------------------

	/// <summary>
	/// イベント：押下された
	/// </summary>
	public void OnPressItem()
	{
		// This parameterless overload serves callbacks that pass no arguments, and it forwards the
		// press in the same way.
		if(m_EventTerget != null){
			m_EventTerget.SendMessage("OnPressItem",gameObject);
		}
	}

} // end of class
