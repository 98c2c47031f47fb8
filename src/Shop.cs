/*
 * Runs the jewel shop screen. It refreshes shop data through ShopInfo, builds one list cell per
 * entry in the "products" JSON array, and walks a purchase through a chain of dialogs whose shown
 * GameObject is kept in displayDialog. A tap goes through OnPressItem, ProcPreBuy and ProcBuy; for
 * an accepted age it continues through _ProcBuy, _ProcStoreCheck and _ProcStore, which calls
 * buy_item and ends in one of the Callback methods. Server status 2209 sets
 * ParamWatcher.shopJewelsaleStop and opens a dialog whose close makes Update leave the shop.
 * Leaving either calls the one-shot s_endAct or fades out, after which Update picks the next scene
 * from the shortcut, gacha and CP flags.
 */
using System;
using System.Collections;
using UnityEngine;
using Boomlagoon.JSON;

public class Shop : MonoBehaviour
{
    /// <summary>
    /// _Log has an empty body, so every log call in this class does nothing.
    /// </summary>
    private static void _Log(string msg) { }

    public UILabel m_stone = null;
    public UILabel m_moneyNow = null;
    public UILabel m_moneyMax = null;
    public GameObject m_childroot = null;

    public GameObject m_buying = null;
    public GameObject m_normal = null;

    public GameObject m_agecheck = null;
    public GameObject m_registration = null;
    public GameObject m_registselect = null;
    public GameObject m_request = null;

    public UILabel m_gachaticket_itemname = null;

    /// <summary>
    /// While either flag is set, item taps, the return and CP buttons, the trade-law page and the
    /// shortcut menu are all refused.
    /// </summary>
    private bool isDialog = false;
    private bool isBuying = false;
    /// <summary>
    /// displayDialog holds the dialog currently shown. Each step hides it before pointing it at the
    /// next one. Methods that call SetActive on it without a null check expect a dialog to be open.
    /// </summary>
    private GameObject displayDialog = null;

    /// <summary>
    /// While this is set, the input handlers and CheckSC ignore input.
    /// </summary>
    public static bool s_inpIgnore = false;
    public static int s_relay_bp = 0;
    /// <summary>
    /// Start consumes this request once and passes s_relay_bp to the StatusBar's RelayReset.
    /// </summary>
    public static bool s_relay_req = false;
    public GameObject m_status = null;
    public UISprite m_title = null;

    // リストデータ
    public GameObject m_ListCellPrefab = null;
    public UIScrollView m_ListView = null;
    public GameObject m_ListGrid = null;

    public bool isShortCut = false;
    public bool isCPRecover = false;
    /// <summary>
    /// Static; Update clears it once it has been used to pick the next scene.
    /// </summary>
    public static bool isGacha = false;

    /// <summary>
    /// Keeps the ticket label text from the last initInfoText run, so _ProcStoreCheck can tell
    /// whether the ticket offer changed.
    /// </summary>
    private string gachaticket_itemname_text = null;

    /// <summary>
    /// Refreshes shop state through ShopInfo and then checks m_shopStatus. On 2209 the sale-stop
    /// flag is set; when is2209 is true, a dialog opens and this coroutine waits for it. Closing
    /// that dialog sets shopJewelsaleStopDlgClose, so Update leaves the shop. _ProcStore passes
    /// false after a purchase, so there OnClickNormal shows the dialog later.
    /// </summary>
    private System.Collections.IEnumerator _init_EndPoints(bool is2209 = true)
    {
        yield return StartCoroutine(ShopInfo.s_inst.init_EndPoints());

        if (ShopInfo.s_inst.m_shopStatus == 2209)
        {
            ParamWatcher.shopJewelsaleStop = true;

            if (is2209)
            {
                bool isDlgOpen = true;
                // The lambda captures isDlgOpen, so the loop below yields one frame at a time
                // until the dialog's callback clears it.
                MsgDlg.Open("shop_jewelsale_stop", (result) => { shopJewelsaleStopDlgClose = true; isDlgOpen = false; });
                while (isDlgOpen)
                    yield return null;
            }
        }
    }

    /// <summary>
    /// The endpoint refresh must finish before initSub parses ShopInfo.s_inst.m_jsontext.
    /// </summary>
    private System.Collections.IEnumerator _init()
    {
        yield return StartCoroutine(_init_EndPoints());
        StartCoroutine(initSub());
    }

    /// <summary>
    /// Sets the gacha ticket label from the products array. It collects every reward whose
    /// reward_type is "item" from each product's box_rewards and present_rewards, picks a ticket
    /// item name, and cuts the display name at its last チケット. With no products or no matching
    /// reward, the label stays なし.
    /// </summary>
    private System.Collections.IEnumerator initInfoText(JSONArray Array)
    {
        if (m_gachaticket_itemname != null)
            m_gachaticket_itemname.text = "なし";

        JSONArray rs = new JSONArray();
        if (Array != null && Array.Length > 0)
        {
            for (int i = 0; i < Array.Length; i++)
            {
                JSONObject jsonObj = Array[i].Obj;
                if (m_gachaticket_itemname != null)
                {
                    JSONArray brs = null;
                    if (jsonObj.TryGetArray("box_rewards", out brs))
                    {
                        foreach (JSONValue jv in brs)
                        {
                            if (jv.Obj.GetString("reward_type") == "item")
                                rs.Add(jv);
                        }
                    }

                    if (jsonObj.TryGetArray("present_rewards", out brs))
                    {
                        foreach (JSONValue jv in brs)
                        {
                            if (jv.Obj.GetString("reward_type") == "item")
                                rs.Add(jv);
                        }
                    }
                }
            }

            // Two passes choose the name. The first takes names starting with gacha_ that contain
            // _ticket_; the second takes names starting with gacha_ that end in _ticket. In each
            // pass the last match wins, and any second-pass match replaces the first-pass result.
            string n = null;
            foreach (JSONValue jv in rs)
            {
                if (jv.Obj.GetString("name").IndexOf("gacha_") == 0 && jv.Obj.GetString("name").IndexOf("_ticket_") != -1)
                {
                    n = ParamWatcher.GetItemNameStr(jv.Obj.GetString("name"));
                }
            }
            foreach (JSONValue jv in rs)
            {
                if (jv.Obj.GetString("name").IndexOf("gacha_") == 0 && jv.Obj.GetString("name").EndsWith("_ticket"))
                {
                    n = ParamWatcher.GetItemNameStr(jv.Obj.GetString("name"));
                }
            }
            if (m_gachaticket_itemname != null && n != null)
            {
                // Everything from the last occurrence of the ticket word onward is dropped; a name
                // without it is shown whole.
                int i = n.LastIndexOf("チケット");
                if (i != -1)
                    n = n.Substring(0, i);
                m_gachaticket_itemname.text = n;
            }
        }

        // Recorded on every run, so the next comparison in _ProcStoreCheck sees this run's text.
        if (m_gachaticket_itemname != null) gachaticket_itemname_text = m_gachaticket_itemname.text;
        else gachaticket_itemname_text = null;

        yield return true;
    }

    /// <summary>
    /// Parses the cached shop JSON and instantiates m_ListCellPrefab under m_ListGrid once per
    /// product. Each cell gets its JSON, its index, the current age level and the remainder. With
    /// empty JSON text it returns at once: no cells are built, no fade-in happens and no web view
    /// frame is set.
    /// </summary>
    private System.Collections.IEnumerator initSub()
    {
        JSONArray Array = null;

        if (string.IsNullOrEmpty(ShopInfo.s_inst.m_jsontext))
            yield break;

        {
            JSONObject jsonObj = JSONObject.Parse(ShopInfo.s_inst.m_jsontext);
            if (!jsonObj.TryGetArray("products", out Array))
            {
                Array = null;
            }
        }

        _ResetPurchaseState();

        if (Array != null && Array.Length > 0)
        {
            // コンポーネント取得
            UIGrid g = (UIGrid)m_ListGrid.GetComponent(typeof(UIGrid));

            for (int i = 0; i < Array.Length; i++)
            {
                JSONObject jsonObj = Array[i].Obj;
                GameObject ItemCell = (GameObject)Instantiate(m_ListCellPrefab, Vector3.zero, Quaternion.identity);
                // The name is 1000000 plus the price. For example, price 120 gives "1000120" and
                // 1200 gives "1001200". For prices under 9,000,000 the names have the same digit
                // count, so they compare as strings in price order.
                ItemCell.name = "" + ((int)(1000000 + jsonObj.GetNumber("price"))).ToString();
                ItemCell.transform.parent = m_ListGrid.transform;
                ItemCell.transform.localScale = Vector3.one;
                ItemCell.transform.localPosition = Vector3.zero;

                button_root ccomp = (button_root)ItemCell.GetComponent(typeof(button_root));
                if (ccomp != null)
                {
                    ccomp.EventTerget = this.gameObject;
                    ccomp.Init(Array[i], i, ShopInfo.s_inst.m_age, ShopInfo.s_inst.m_remainder);
                }
            }
            // Makes the grid lay out the newly added children.
            g.repositionNow = true;
        }

        yield return StartCoroutine(initInfoText(Array));

        SceneLoader.s_inst.FadeIn(0.2f);

        // The frame's top edge of 76 matches the -76 fade offset used when the trade-law page
        // loads; 76 plus the 564 height gives 640.
        InfoWebView.setFrame(0.0f, 76.0f, 1136.0f, 564.0f);

        yield return true;
    }

    /// <summary>
    /// Brings existing cells up to date: scrolls back to the top, calls Reset on each cell's
    /// button_root with the current age level and remainder, and refreshes the header labels.
    /// Passing true skips all of it, which _ProcStore does when its refresh reported status 2209.
    /// </summary>
    private System.Collections.IEnumerator resetSub(bool is2209 = false)
    {
        if (is2209)
            yield break;

        m_ListView.ResetPosition();

        UIGrid g = (UIGrid)m_ListGrid.GetComponent(typeof(UIGrid));
        for (int i = 0, imax = g.gameObject.transform.childCount; i < imax; ++i)
        {
            GameObject ItemCell = g.gameObject.transform.GetChild(i).gameObject;
            button_root ccomp = (button_root)ItemCell.GetComponent(typeof(button_root));
            if (ccomp != null)
                ccomp.Reset(ShopInfo.s_inst.m_age, ShopInfo.s_inst.m_remainder);
        }

        _ResetPurchaseState();

        yield return true;
    }

    /// <summary>
    /// When set, s_endAct replaces the fade-out exit. Every exit path copies it, clears the field
    /// and then calls it, so it runs at most once.
    /// </summary>
    public static Action<Shop> s_endAct = null;

    public void init()
    {
        StartCoroutine(_init());
    }

    /// <summary>
    /// Set by the sale-stop dialog callbacks; Update consumes it on the next frame and starts
    /// leaving the shop.
    /// </summary>
    private bool shopJewelsaleStopDlgClose = false;

    /// <summary>
    /// If the sale-stop flag is already set, the dialog opens before init is called, and its close
    /// leads out of the shop. Flags are reset, shortcut callbacks are registered, and the web view
    /// is set up with this object's name and the session key before loading starts.
    /// </summary>
    private void Start()
    {
        if (ParamWatcher.shopJewelsaleStop)
        {
            MsgDlg.Open("shop_jewelsale_stop", (result) => { shopJewelsaleStopDlgClose = true; });
        }

        if (s_relay_req)
        {
            s_relay_req = false;
            if (m_status != null)
            {
                StatusBar statusObj = m_status.GetComponent<StatusBar>();
                statusObj.RelayReset(s_relay_bp);
            }
        }

        isShortCut = false;
        isSCMenuOn = false;
        isCPRecover = false;
        ShortCutCtrl.SetUp(ShortCutCtrl.Location.Others, CheckSC, NotifySC);

        isDialog = false;
        isBuying = false;

        InfoWebView.init(gameObject.name, EndPoints.SessionKey);

        init();
    }

    /// <summary>
    /// Releases the web view and drops the scene references, then has NGUI release inactive draw
    /// calls and Unity unload unused assets.
    /// </summary>
    void OnDestroy()
    {
        InfoWebView.release();

        m_stone = null;
        m_moneyNow = null;
        m_moneyMax = null;
        m_childroot = null;

        m_buying = null;
        m_normal = null;

        m_agecheck = null;
        m_registration = null;
        m_registselect = null;
        m_request = null;

        m_gachaticket_itemname = null;

        displayDialog = null;

        m_status = null;
        m_title = null;

        m_ListCellPrefab = null;
        m_ListView = null;
        m_ListGrid = null;

        UIDrawCall.ReleaseInactive();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// isInfoWebView is set while the trade-law page is loading or open. isInfoWebViewDone is set
    /// once its first load finishes. isReturnOK is set while a fade-out exit waits in Update.
    /// </summary>
    private bool isInfoWebView = false;
    private bool isInfoWebViewDone = false;
    private bool isReturnOK = false;
    public string m_itemStoreID = null;
    public string m_itemnameVal = null;

    /// <summary>
    /// The birth year and month picked in the registration select dialog; RegistrationAge sends
    /// them.
    /// </summary>
    private int y = 0;
    private int m = 0;

    /// <summary>
    /// Each frame this handles three things: a closed sale-stop dialog starts an exit, a finished
    /// fade-out performs the pending exit, and a closed shortcut menu shows the hidden page again.
    /// </summary>
    void Update()
    {
        if (shopJewelsaleStopDlgClose)
        {
            shopJewelsaleStopDlgClose = false;
            if (s_endAct == null)
            {
                isReturnOK = true;
                SceneLoader.s_inst.FadeOut(0.2f);
            }
            else
            {
                var f = s_endAct;
                s_endAct = null;
                f(this);
            }
        }

        if (isReturnOK && !SceneLoader.s_inst.IsFadeExec())
        {
            MsgDlg.Close();

            isReturnOK = false;
            // Branch order matters: a shortcut wins over gacha, gacha over the plain return, and
            // CP recovery is the last case. A shortcut not from gacha tells ShopLoader the exit
            // came from a shortcut and drops the cached JSON before returning through ShopInfo.
            if (isShortCut)
            {
                isSCMenuOn = false;
                if (isGacha)
                {
                    isGacha = false;
                    ShortCutCtrl.Jump();
                }
                else
                {
                    ShopLoader.s_ShopLoaderFrom = "shortcut";
                    ShopInfo.s_inst.m_jsontext = null;
                    ShopInfo.s_inst.Return(gameObject);
                }
            }
            else if (isGacha)
            {
                isGacha = false;
                Application.LoadLevel("GachaTop3");
            }
            else if (!isCPRecover)
            {
                // The plain return loads ShopTop additively and destroys this shop object.
                Application.LoadLevelAdditive("ShopTop");
                Destroy(this.gameObject);
            }
            else
            {
                // the CP button: the loader goes on to the commu select (mv2kNext)
                ShopInfo.s_inst.Return(gameObject);
            }
        }

        // Only applies when CheckSC hid a loaded page for the shortcut menu and that menu is no
        // longer shown.
        if (!isReturnOK && isInfoWebView && isSCMenuOn && !ShortCutCtrl.IsMenuDispOn())
        {
            InfoWebView.hidden(false);
            isSCMenuOn = false;
        }
    }

    void OnPrePressItem(GameObject go)
    {
    }

    /// <summary>
    /// Ignored while a background dialog is opening, input is blocked, the page is open, or a
    /// purchase or dialog is active. Otherwise it remembers the tapped cell's store ID and name for
    /// the purchase and starts ProcPreBuy.
    /// </summary>
    void OnPressItem(GameObject go)
    {
        if (MsgDlg.IsBgOpening())
            return;
        if (s_inpIgnore)
            return;

        if (isInfoWebView)
            return;

        if (isBuying || isDialog)
            return;

        button_root cellComp = (button_root)go.GetComponent(typeof(button_root));
        if (cellComp != null)
        {
            m_itemStoreID = cellComp.m_itemStoreID;
            m_itemnameVal = cellComp.m_itemnameVal;

            SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);

            ProcPreBuy();
        }
    }

    void OnReleaseItem(GameObject go)
    {
    }

    void OnLongPressItem(GameObject go)
    {
    }

    void OnLongReleaseItem(GameObject go)
    {
    }

    void OnDragPressItem(GameObject go)
    {
    }

    /// <summary>
    /// Refreshes the jewel count and monthly charge labels. A negative m_remainderMax hides the
    /// limit group; otherwise its label shows the maximum.
    /// </summary>
    private void _ResetPurchaseState()
    {
        m_stone.text = "" + ParamWatcher.GetJewelCount();
        m_moneyNow.text = "" + ShopInfo.s_inst.m_chargeMonth;
        if (ShopInfo.s_inst.m_remainderMax < 0)
        {
            m_childroot.gameObject.SetActive(false);
        }
        else
        {
            m_childroot.gameObject.SetActive(true);
            m_moneyMax.text = "" + ShopInfo.s_inst.m_remainderMax;
        }
    }

    /// <summary>
    /// Keeps the buying overlay up for one second, sets the age level to NONE and the remainder to
    /// -1, and refreshes the cells. It then continues in ProcBuy, which opens the request dialog
    /// for NONE.
    /// </summary>
    IEnumerator _ProcPreBuy()
    {
        _Log("_ProcPreBuy");
        bool isServerReturn = false;

        yield return new WaitForSeconds(1.0f);

        isServerReturn = true;
        if (isServerReturn)
        {
            ShopInfo.s_inst.m_age = ShopInfo.ageLevel.NONE;
            ShopInfo.s_inst.m_remainder = -1;

            yield return StartCoroutine(resetSub());

            ProcBuy();
        }

        yield return true;
    }

    /// <summary>
    /// With no age on record, the buying overlay is shown without its inner dialog while
    /// _ProcPreBuy runs; with any other age, ProcBuy decides directly.
    /// </summary>
    public void ProcPreBuy()
    {
        _Log("ProcPreBuy");
        if (ShopInfo.s_inst.m_age == ShopInfo.ageLevel.NONE)
        {
            m_buying.SetActive(true);
            window_buying dcomp = (window_buying)m_buying.GetComponent(typeof(window_buying));
            dcomp.m_dialog.SetActive(false);
            dcomp.m_rootTween.Play(1);
            displayDialog = m_buying;
            isDialog = true;

            StartCoroutine(_ProcPreBuy());
        }
        else
        {
            ProcBuy();
        }
    }

    /// <summary>
    /// Ends the purchase attempt and closes whatever dialog is shown, without a message.
    /// </summary>
    public void CallbackInfoFailed()
    {
        _Log("CallbackInfoFailed");
        isBuying = false;
        displayDialog.SetActive(false);
        displayDialog = null;
        isDialog = false;
    }

    public void CallbackBuyFailed()
    {
        _Log("CallbackBuyFailed");
        isBuying = false;
        displayDialog.SetActive(false);
        displayDialog = null;
        isDialog = false;
    }

    /// <summary>
    /// Cancel and success both swap the shown dialog for the normal message dialog; OnClickNormal
    /// later closes whatever dialog is shown.
    /// </summary>
    public void CallbackBuyCancelled()
    {
        _Log("CallbackBuyCancelled");
        isBuying = false;
        m_normal.SetActive(true);
        window_normal dcomp = (window_normal)m_normal.GetComponent(typeof(window_normal));
        dcomp.m_rootTween.Play(1);
        dcomp.m_dialogTween.Play(1);
        dcomp.m_text.text = "購入をキャンセルしました。";
        displayDialog.SetActive(false);
        displayDialog = m_normal;
        isDialog = true;
    }

    public void CallbackBuySuccessful()
    {
        _Log("CallbackBuySuccessful");
        isBuying = false;
        m_normal.SetActive(true);
        window_normal dcomp = (window_normal)m_normal.GetComponent(typeof(window_normal));
        dcomp.m_rootTween.Play(1);
        dcomp.m_dialogTween.Play(1);
        // m_itemnameVal was taken from the tapped cell in OnPressItem.
        dcomp.m_text.text = m_itemnameVal + "を購入しました。";
        displayDialog.SetActive(false);
        displayDialog = m_normal;
        isDialog = true;
    }

    // ストア購入確認処理
    private IEnumerator _ProcStore()
    {
        // Sends buy_item for the store ID remembered in OnPressItem and waits for its status and
        // response text.
        int st = 0;
        string txt = string.Empty;

        yield return StartCoroutine(EndPoints.s_inst.ExCall(
            EndPoints.s_inst.buy_item(m_itemStoreID),
            (_st, _txt) => { st = _st; txt = _txt; }));

        // Status 0 continues and 2209 takes the sale-stop path. Any other status shows its error
        // dialog, if FindSAErr knows one, and then fails the purchase.
        if (st != 0 && st != 2209)
        {
            MsgDlgCore.TextData data = ErrDlg.FindSAErr(st);
            if (data != null)
            {
                bool dlgClose = false;
                ErrDlg.Open(data, (result) => { dlgClose = true; });
                while (!dlgClose)
                    yield return null;
            }
            else
            {
                _Log("EndPoints buy_item error  status:" + st);
            }

            CallbackBuyFailed();
            yield break;
        }
        else
        {
            if (st == 2209)
            {
                ParamWatcher.shopJewelsaleStop = true;
                MsgDlg.Open("shop_jewelsale_stop", (result) => { shopJewelsaleStopDlgClose = true; });
                yield break;
            }

            // ParamWatcher gets the response before resetSub runs, and resetSub reads the jewel
            // count from ParamWatcher.
            ParamWatcher.SetData(txt);

            yield return StartCoroutine(_init_EndPoints(false));
            yield return StartCoroutine(resetSub(ShopInfo.s_inst.m_shopStatus == 2209));

            CallbackBuySuccessful();
        }
    }

    /// <summary>
    /// Runs just before buying: refreshes shop data, stops on status 2209, and re-derives the
    /// ticket label. If the label had a value and now differs, the user is told the offer changed,
    /// the list is reset and the purchase is dropped. Otherwise the buying dialog shows its
    /// progress and _ProcStore starts.
    /// </summary>
    private IEnumerator _ProcStoreCheck()
    {
        yield return StartCoroutine(_init_EndPoints());
        if (ShopInfo.s_inst.m_shopStatus == 2209)
            yield break;

        JSONArray Array = null;
        JSONObject jsonObj = JSONObject.Parse(ShopInfo.s_inst.m_jsontext);
        if (!jsonObj.TryGetArray("products", out Array))
        {
            Array = null;
        }
        var _gachaticket_itemname_text = gachaticket_itemname_text;
        yield return StartCoroutine(initInfoText(Array));

        if (_gachaticket_itemname_text != null && _gachaticket_itemname_text != gachaticket_itemname_text)
        {
            bool dlgClose = false;
            MsgDlg.Open("shop_ticketreload", (result) => { dlgClose = true; }, false);
            while (!dlgClose)
                yield return null;

            yield return StartCoroutine(resetSub());
            CallbackInfoFailed();
            yield break;
        }

        window_buying dcomp = (window_buying)m_buying.GetComponent(typeof(window_buying));
        dcomp.m_dialog.SetActive(true);
        dcomp.m_dialogTween.Play(1);
        dcomp.m_progress.Play(1);
        isDialog = true;

        StartCoroutine(_ProcStore());

        yield return true;
    }

    public void CallbackBuyStart()
    {
        _Log("CallbackBuyStart");

        // Started by _ProcBuy after its one-second wait.
        StartCoroutine(_ProcStoreCheck());
    }

    /// <summary>
    /// For LOW or HIGH, shows the buying overlay and hides the age-check dialog, which must be
    /// open. For FREE, the overlay is shown only when no dialog is up. NONE stops here. After one
    /// second it hands over to CallbackBuyStart.
    /// </summary>
    IEnumerator _ProcBuy()
    {
        _Log("_ProcBuy");
        window_buying dcomp;
        switch (ShopInfo.s_inst.m_age)
        {
        case ShopInfo.ageLevel.NONE:
            yield break;
        case ShopInfo.ageLevel.LOW:
        case ShopInfo.ageLevel.HIGH:
            m_buying.SetActive(true);
            dcomp = (window_buying)m_buying.GetComponent(typeof(window_buying));
            dcomp.m_dialog.SetActive(false);
            dcomp.m_rootTween.Play(1);
            displayDialog.SetActive(false);
            displayDialog = m_buying;
            isDialog = true;
            break;
        case ShopInfo.ageLevel.FREE:
            if (displayDialog == null)
            {
                m_buying.SetActive(true);
                dcomp = (window_buying)m_buying.GetComponent(typeof(window_buying));
                dcomp.m_dialog.SetActive(false);
                dcomp.m_rootTween.Play(1);
                displayDialog = m_buying;
                isDialog = true;
            }
            break;
        }

        yield return new WaitForSeconds(1.0f);
        CallbackBuyStart();

        yield return true;
    }

    /// <summary>
    /// Routes by age level: NONE opens the request dialog, LOW and HIGH open the age check, and
    /// FREE goes straight to _ProcBuy.
    /// </summary>
    public void ProcBuy()
    {
        _Log("ProcBuy");
        switch (ShopInfo.s_inst.m_age)
        {
        case ShopInfo.ageLevel.NONE:
            m_request.SetActive(true);
            if (displayDialog != null)
                displayDialog.SetActive(false);
            displayDialog = m_request;
            isDialog = true;
            break;
        case ShopInfo.ageLevel.LOW:
        case ShopInfo.ageLevel.HIGH:
            m_agecheck.SetActive(true);
            if (displayDialog != null)
                displayDialog.SetActive(false);
            displayDialog = m_agecheck;
            isDialog = true;
            break;
        case ShopInfo.ageLevel.FREE:
            StartCoroutine(_ProcBuy());
            break;
        }
    }

    public void OnClickRequestYES()
    {
        // Yes moves on to the birth month select; OnClickRequestNO closes the dialog.
        m_registselect.SetActive(true);
        displayDialog.SetActive(false);
        displayDialog = m_registselect;
        isDialog = true;
    }

    public void OnClickRequestNO()
    {
        displayDialog.SetActive(false);
        displayDialog = null;
        isDialog = false;
    }

    public void OnClickRegistselectYES()
    {
        // Stores the chosen year and month in y and m and shows them in the registration dialog's
        // label.
        window_root_registselect dcomp = (window_root_registselect)m_registselect.GetComponent(typeof(window_root_registselect));
        y = dcomp.Year;
        m = dcomp.Month;

        m_registration.SetActive(true);
        displayDialog.SetActive(false);
        displayDialog = m_registration;
        isDialog = true;

        window_root_registration dcomp2 = (window_root_registration)m_registration.GetComponent(typeof(window_root_registration));
        dcomp2.m_registdata.text = "" + y + "年\u3000" + m + "月\u3000生まれ";
    }

    public void OnClickRegistselectNO()
    {
        displayDialog.SetActive(false);
        displayDialog = null;
        isDialog = false;
    }

    /// <summary>
    /// Sends the birthday with the buying overlay up. A known error shows its dialog; 2209 takes
    /// the sale-stop path and stops; success refreshes shop data. In every case but 2209, it then
    /// waits one second, resets the cells and closes the overlay, so the user taps the item again
    /// to continue.
    /// </summary>
    IEnumerator RegistrationAge()
    {
        m_buying.SetActive(true);
        window_buying dcomp = (window_buying)m_buying.GetComponent(typeof(window_buying));
        dcomp.m_dialog.SetActive(false);
        dcomp.m_rootTween.Play(1);
        displayDialog.SetActive(false);
        displayDialog = m_buying;
        isDialog = true;

        bool isServerReturn = false;

        int st = 0;
        yield return StartCoroutine(EndPoints.s_inst.ExCall(
            EndPoints.s_inst.setup_birthday(y, m),
            (_st, _txt) => { st = _st; }));

        if (st != 0 && st != 2209)
        {
            MsgDlgCore.TextData data = ErrDlg.FindSAErr(st);
            if (data != null)
            {
                bool dlgClose = false;
                ErrDlg.Open(data, (result) => { dlgClose = true; });
                while (!dlgClose)
                    yield return null;
            }
            else
            {
                _Log("EndPoints setup_birthday error  status:" + st);
            }
        }
        else
        {
            if (st == 2209)
            {
                ParamWatcher.shopJewelsaleStop = true;
                MsgDlg.Open("shop_jewelsale_stop", (result) => { shopJewelsaleStopDlgClose = true; });
                yield break;
            }

            yield return StartCoroutine(_init_EndPoints());
        }

        yield return new WaitForSeconds(1.0f);

        isServerReturn = true;
        if (isServerReturn)
        {
            yield return StartCoroutine(resetSub());
        }

        displayDialog.SetActive(false);
        displayDialog = null;
        isDialog = false;

        yield return true;
    }

    public void OnClickRegistrationYES()
    {
        StartCoroutine(RegistrationAge());
    }

    public void OnClickRegistrationNO()
    {
        // Goes back to the select dialog so the month can be changed.
        m_registselect.SetActive(true);
        displayDialog.SetActive(false);
        displayDialog = m_registselect;
        isDialog = true;
    }

    public void OnClickAgecheckYES()
    {
        // Marks a purchase in progress until one of the Callback methods clears it.
        isBuying = true;
        StartCoroutine(_ProcBuy());
    }

    public void OnClickAgecheckNO()
    {
        displayDialog.SetActive(false);
        displayDialog = null;
        isDialog = false;
    }

    /// <summary>
    /// If a sale stop was flagged during the purchase, the stop dialog opens here, and its close
    /// leaves the shop.
    /// </summary>
    public void OnClickNormal()
    {
        if (ParamWatcher.shopJewelsaleStop)
        {
            MsgDlg.Open("shop_jewelsale_stop", (result) => { shopJewelsaleStopDlgClose = true; });
        }

        displayDialog.SetActive(false);
        displayDialog = null;
        isDialog = false;
    }

    public void OnClickTradelaw()
    {
        if (MsgDlg.IsBgOpening())
            return;
        if (s_inpIgnore)
            return;

        if (isBuying || isDialog)
            return;

        if (isInfoWebView)
        {
            return;    // 二重起動を回避
        }

        // Set before loading, so a second tap and other input are refused until the page closes or
        // fails.
        isInfoWebView = true;

        InfoWebView.loadURL(NetworkConfig.WebPageURL("head_commerciallaw"));
    }

    private bool is1stLoad = false;

    /// <summary>
    /// Acts once per opening: hides the status bar, switches the title, offsets the fade by -76,
    /// fades out with zero duration, and shows the page.
    /// </summary>
    public void OnInfoWebViewFinishLoad(string callbackdata)
    {
        if (is1stLoad)
            return;

        is1stLoad = true;

        m_status.SetActive(false);
        m_title.spriteName = "head_commerciallaw";
        SceneLoader.s_inst.FadePostionSet(0.0f, -76.0f);
        SceneLoader.s_inst.FadeOut(0.0f);

        InfoWebView.hidden(false);

        isInfoWebViewDone = true;
    }

    public void CallFromInfoWebView(string callbackdata)
    {
        // Any callback containing _cmd_close closes the page and undoes what
        // OnInfoWebViewFinishLoad changed.
        if (callbackdata.IndexOf("_cmd_close") != -1)
        {
            InfoWebView.hidden(true);
            SceneLoader.s_inst.FadeIn(0.0f);
            SceneLoader.s_inst.FadePostionSet(0.0f, 0.0f);
            m_title.spriteName = "title_stone";
            m_status.SetActive(true);

            isInfoWebView = false;
            is1stLoad = false;
        }
    }

    /// <summary>
    /// Shows the network error message over an error background, then clears the page flags so the
    /// page can be opened again.
    /// </summary>
    private IEnumerator _NetError()
    {
        ErrDlg.OpenBg();
        MsgDlgCore.TextData data = MsgDlg.Find("infowebview_neterror");
        if (data != null)
        {
            bool waitDlg = true;
            ErrDlg.Open(data, (ret) => { waitDlg = false; });
            while (waitDlg)
                yield return null;
        }
        ErrDlg.CloseBg();

        isInfoWebView = false;
        is1stLoad = false;
        yield return null;
    }

    public void OnInfoWebViewError(string callbackdata)
    {
        InfoWebView.hidden(true);

        StartCoroutine(_NetError());
    }

    public void OnClickReturn()
    {
        if (MsgDlg.IsBgOpening())
            return;
        if (s_inpIgnore)
            return;

        if (isBuying || isDialog)
            return;

        // While the page is open, Return closes it only after its first load has finished.
        // Otherwise the shop is left through s_endAct or through a fade-out that Update handles.
        if (isInfoWebView)
        {
            if (isInfoWebViewDone)
            {
                InfoWebView.hidden(true);
                SceneLoader.s_inst.FadeIn(0.0f);
                SceneLoader.s_inst.FadePostionSet(0.0f, 0.0f);
                m_title.spriteName = "title_stone";
                m_status.SetActive(true);

                isInfoWebView = false;
                is1stLoad = false;
                isInfoWebViewDone = false;
            }
        }
        else
        {
            if (s_endAct == null)
            {
                isReturnOK = true;
                SceneLoader.s_inst.FadeOut(0.2f);
            }
            else
            {
                var f = s_endAct;
                s_endAct = null;
                f(this);
            }
        }
    }

    /// <summary>
    /// Leaves toward the commu select. ShopLoader's HasKey check on mv2kNext sends the return to
    /// MyPageV2Kicker, and isCPRecover makes Update return through ShopInfo instead of loading
    /// ShopTop.
    /// </summary>
    public void OnClickCP()
    {
        if (MsgDlg.IsBgOpening())
            return;
        if (s_inpIgnore)
            return;

        if (isBuying || isDialog)
            return;

        if (isInfoWebView)
            return;

        PlayerPrefs.SetString("mv2kNext", "CommuSelect");
        PlayerPrefs.SetString("mv2kBack", "ShopLoader");

        isCPRecover = true;

        if (s_endAct == null)
        {
            isReturnOK = true;
            SceneLoader.s_inst.FadeOut(0.2f);
        }
        else
        {
            var f = s_endAct;
            s_endAct = null;
            f(this);
        }
        BtnHolder.SetActiveLate("button_cp", false);
    }

    /// <summary>
    /// True while the shortcut menu has hidden the loaded page.
    /// </summary>
    private bool isSCMenuOn = false;

    /// <summary>
    /// Gate for opening the shortcut menu. It refuses while busy or while the page is still
    /// loading; with a loaded page, it hides the page first and records that in isSCMenuOn.
    /// </summary>
    private bool CheckSC()
    {
        if (MsgDlg.IsBgOpening())
            return false;
        if (s_inpIgnore)
            return false;

        if (isBuying || isDialog)
            return false;

        if (isInfoWebView)
        {
            if (!isInfoWebViewDone)
                return false;

            InfoWebView.hidden(true);
            isSCMenuOn = true;
        }
        return true;
    }

    /// <summary>
    /// Called when a shortcut is taken; exits like OnClickReturn but with isShortCut set. If the
    /// page was hidden for the menu, the scene was already faded out when it loaded, so only the
    /// fade offset is reset and no new fade starts.
    /// </summary>
    private void NotifySC()
    {
        isShortCut = true;

        if (s_endAct == null)
        {
            isReturnOK = true;
            if (isSCMenuOn)
            {
                SceneLoader.s_inst.FadePostionSet(0.0f, 0.0f);
            }
            else
            {
                SceneLoader.s_inst.FadeOut(0.2f);
            }
        }
        else
        {
            if (isSCMenuOn)
            {
                SceneLoader.s_inst.FadePostionSet(0.0f, 0.0f);
            }

            var f = s_endAct;
            s_endAct = null;
            f(this);
        }
    }
}
