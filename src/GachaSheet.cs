/*
 * Drives a stamp-sheet panel. Init reads the grid size from JSON, attaches the change button to a
 * named method on a given MonoBehaviour, and maps each item tween to a slot by its parent's name.
 * SetIcon and GetEffect play tweens on the slot computed from a 1-based row and column, and
 * SetChangeButtonStatus shows or hides the change button from the stamp counts. Disp shows or
 * hides the panel; on hide it waits until IsExec reports nothing running, then calls DispOffAct.
 * The static flags are shared by every instance.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public class GachaSheet : MonoBehaviour {
    public GachaBanner m_parent;
    public UILabel m_label;

    private bool isOnOff = false;

    public string m_sheetMstGachaID;
    public string m_sheetMstGachaSheetID;
    public int m_sheetItemRows;
    public int m_sheetItemCols;

    public TweenCtrl twcPanel;
    public TweenCtrl2 twcComp;
    public TweenCtrl2[] twc2Item;
    public UILabel[] viewstrs;
    public UIButton changeButton;

    [HideInInspector]
    public int loadCnt = 0;

    public System.Action DispOffAct = null;

    public static bool isDsplaySheet = false;
    public static bool isSheetOn = false;
    /// <summary>
    /// While this static flag is false, IsExec reports true, so DispOffCallback keeps waiting.
    /// </summary>
    public static bool isChangeOK = true;

    void OnDestroy() {
        m_parent = null;
        m_label = null;
        twcPanel = null;
        twcComp = null;

        for (int i=0; i<twc2Item.Length; i++)
        {
            twc2Item[i] = null;
        }
        twc2Item = null;
        viewstrs = null;
        changeButton = null;
    }
    void Awake() {
    }
    void Start() {
    }
    void Update() {
    }

    /// <summary>
    /// シートを進めるデータがあるか確認し、更新後は切り替えボタンを殺す
    /// </summary>
    /// <param name="sheetjson"></param>
    /// <returns></returns>
    public bool SetChangeButtonStatus(JSONObject sheetjson)
    {
        // Counts stamped items to decide the change button. With update_min 3 and update_auto 5, 4
        // stamps show the button and return false, while 5 stamps hide it and return true.
        if (sheetjson == null)
        {
            return false;
        }

        bool b = false;
        int almin;
        bool exec = false;
        JSONArray sitemsx;
        int stamp = 0;
        // Stamps are only counted when is_choose_next_sheet is nonzero; otherwise stamp stays 0
        // and the button is hidden.
        if (JsonUtil.GetInt(sheetjson, "is_choose_next_sheet", 0) != 0)
        {
            sitemsx = sheetjson.GetArray("sheet_items");
            foreach (JSONValue jv in sitemsx)
            {
                if (jv.Obj.GetNumber("is_stamped") != 0)
                {
                    ++stamp;
                }
            }
            if (stamp >= JsonUtil.GetInt(sheetjson, "update_min", 0))
            {
                b = true;
            }
            else
            {
                b = false;
            }

            almin = JsonUtil.GetInt(sheetjson, "update_auto", 0);
            // An update_auto of 0 or less turns automatic advancing off.
            exec = (almin <= 0 ? false : ((stamp >= (almin)) ? true : false));
        }

        if (exec)
        {
            DispChangeButton(false);
            return true;
        }

        // All items stamped hides the button and returns true; when stamps were not counted, this
        // matches only an empty sheet_items array.
        if (stamp == sheetjson.GetArray("sheet_items").Length)
        {
            DispChangeButton(false);
            return true;
        }

        DispChangeButton(b);
        return false;
    }

    /// <summary>
    /// シート全体の初期化
    /// </summary>
    /// <param name="sheetjson"></param>
    /// <param name="mb"></param>
    /// <param name="functionName"></param>
   public void Init(JSONObject sheetjson, MonoBehaviour mb, string functionName) {
        m_sheetItemRows = JsonUtil.GetInt(sheetjson, "sheet_rows", 0);
        m_sheetItemCols = JsonUtil.GetInt(sheetjson, "sheet_cols", 0);
        changeButton = gameObject.GetComponentInChildren<UIButton>();
        if (changeButton != null)
        {
            // Each Init call adds another click delegate, so calling it twice invokes functionName
            // twice per click.
            changeButton.onClick.Add(new EventDelegate(mb, functionName));
        }
        twcPanel = gameObject.GetComponent<TweenCtrl>();
        TweenCtrl2[] twcs = gameObject.GetComponentsInChildren<TweenCtrl2>();
        // Sized by all TweenCtrl2 children, which includes anim_comp when present, so slots that
        // no item fills stay null.
        twc2Item = new TweenCtrl2[twcs.Length];
        for (int l=0; l<twc2Item.Length; l++)
        {
            twc2Item[l] = null;
        }
        foreach (TweenCtrl2 twc in twcs)
        {
            if (twc.gameObject.name == "anim_comp")
            {
                twcComp = twc;
            }
            else
            {
                // A parent named like "position3" puts the tween in slot 2; the text after
                // "position" is parsed as an int, so it must be a number.
                string str = twc.transform.parent.gameObject.name;
                string target = "position";
                int index = str.IndexOf(target);
                if (index != -1)
                {
                    int no = int.Parse(str.Substring(index + target.Length)) - 1;
                    if (twc2Item.Length > no && no >= 0)
                    {
                        twc2Item[no] = twc;
                    }
                }
            }
        }


        viewstrs = gameObject.GetComponentsInChildren<UILabel>();
    }
    /// <summary>
    /// アイコンに指定の値を入力する
    /// </summary>
    /// <param name="r"></param>
    /// <param name="c"></param>
    public void SetIcon(int r, int c, System.Action act) {
        loadCnt = 0;
        StartCoroutine(SetIconCor(r, c, act));
    }

    public IEnumerator SetIconCor(int r, int c, System.Action act)
    {
        yield return true;
        // Row and column are 1-based: with 3 columns, r = 2 and c = 1 give slot 3. Only the upper
        // bound is checked, and the slot must hold a tween.
        int n = m_sheetItemCols * (r - 1) + (c - 1);
        if(n >= twc2Item.Length)
        {
            if(act != null)
            {
                act();
            }
            yield break;
        }
        // Group 4 marks the cell; the callback runs whether or not a tween was played.
        twc2Item[n].Play(4);
        if(act!=null)
        {
            act();
        }
    }


    public IEnumerator DispOffCallback()
    {
        while (IsExec())
        {
            yield return false;
        }
        if (DispOffAct != null)
        {
            DispOffAct();
        }
        isDsplaySheet = false;
        yield return true;
    }

    /// <summary>
    /// Plays panel tween group 1 to show and 3 to hide; a hide also starts the wait that ends in
    /// DispOffAct.
    /// </summary>
    public void Disp(bool b) {
        isSheetOn = b;
        isOnOff = b;
        if (isOnOff)
        {
            isDsplaySheet = true;
        }

        if (twcPanel != null) {
            twcPanel.Play(b ? 1 : 3);
        }

        if (isOnOff == false)
        {
            StartCoroutine(DispOffCallback());
        }
    }

    /// <summary>
    /// 実行中か調べる
    /// </summary>
    /// <returns></returns>
    public bool IsExec() {

        // もう起動してよし！
        if (isChangeOK==false)
        {
            return true;
        }

        if (twcPanel != null && twcPanel.IsExec()) {
            return true;
        }
        if (twcComp != null && twcComp.IsExec()) {
            return true;
        }
        foreach (TweenCtrl2 twc in twc2Item) {
            if (twc != null && twc.IsExec()) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// エフェクトかける。
    /// </summary>
    /// <param name="r"></param>
    /// <param name="c"></param>
    public void GetEffect(int r, int c) {
        // Uses the same slot formula as SetIconCor but plays group 1 and has no callback.
        int n = m_sheetItemCols * (r - 1) + (c - 1);
        if (n >= twc2Item.Length) {
            return;
        }
        twc2Item[n].Play(1);
    }


    /// <summary>
    /// チェンジボタンの表示・非表示
    /// </summary>
    /// <param name="b"></param>
    public void DispChangeButton(bool b)
    {
        if (changeButton != null)
        {
            changeButton.gameObject.SetActive(b);
        }
    }
}
