/*
 * Drives the support side of the result screen. In and Out play the panel tweens, the Set methods
 * load three point counters and place a character cell, and ShowPoint starts the counting. The two
 * buttons record a tap for a caller to poll. Each counter object gets a ResultUI_Value component
 * on first use if it has none. The request and next taps exclude each other: once one is recorded,
 * the other handler returns without setting its flag.
 */
using UnityEngine;

/* *
 * リザルトフレンド側画面
 * */
public class ResultSupportUI : MonoBehaviour {

    public GameObject m_origPoint;              /* 元々絆Point */
    public GameObject m_totalPoint;             /* 総絆Point */
    public GameObject m_addPoint;               /* 加算Point */
    public GameObject m_cellPos;                /* キャラセル */
    public UIButton m_requestButton;            /* なかよし希望ボタン */
    public UIButton m_nextButton;               /* 次へボタン */

    private GameObject m_cell;
    private bool m_tapReq;
    private bool m_tapNext;

    private void OnDestroy()
    {
        m_origPoint = null;
        m_totalPoint = null;
        m_addPoint = null;
        m_cellPos = null;
        m_requestButton = null;
        m_nextButton = null;
        m_cell = null;
    }

    void Start () {}

	void Update () {}

    public void In() {
        gameObject.SetActive(true);
        BUtil.PlayTween(gameObject, (int)InOut.IN);
        SEADMan.Play("bt_result_window_open");
    }
    public void Out() {
        BUtil.PlayTween(gameObject, (int)InOut.OUT);
    }

    private ResultUI_Value _GetValue(GameObject go)
    {
        ResultUI_Value ret = go.GetComponent<ResultUI_Value>();
        if(ret == null)
        {
            ret = go.AddComponent<ResultUI_Value>();
        }
        return ret;
    }

    /// <summary>
    /// Start and end are both end, so the original point is shown fixed with nothing to count;
    /// tween group 4 is then played on its children.
    /// </summary>
    public void SetOriginalPoint(int end) {
        ResultUI_Value value = _GetValue(m_origPoint);
        value.SetCount(end, end);
        value.Disp(true);
        BUtil.PlayTweensInChildren(m_origPoint, 4);
    }

    /// <summary>
    /// Stores the start-to-end range and shows the value; the counting itself begins only when
    /// ShowPoint calls StartCount.
    /// </summary>
    public void SetTotalPoint(int start, int end) {
        ResultUI_Value value = _GetValue(m_totalPoint);
        value.SetCount(start, end);
        value.Disp(true);
        BUtil.PlayTweensInChildren(m_totalPoint, 4);
    }

    /// <summary>
    /// The add point is set but not displayed here; ShowPoint switches it on with On(1).
    /// </summary>
    public void SetAddPoint(int end) {
        ResultUI_Value value = _GetValue(m_addPoint);
        value.SetCount(end, end);
    }

    public void SetCell(GameObject go) {
        BUtil.Nest(m_cellPos, go);
        m_cell = go;

        // If the nested cell has a chararoot, its login-time display is hidden.
        chararoot cr = go.GetComponent<chararoot>();
        if(cr != null) {
            cr.m_logintimeRoot.SetActive(false);
        }
        Battle.Log(0, "ResultSupportUI.SetCell:" + m_cell.name);
    }

    public void ShowPoint() {
        ResultUI_Value value = _GetValue(m_totalPoint);
        value.StartCount();
        value = _GetValue(m_addPoint);
        value.On(1);
    }

    public void OnClickRequest() {
        if (m_requestButton == null) {
            return;
        }
        if (m_tapNext == true) {
            return;
        }
        m_tapReq = true;
    }

    public void OnClickNext() {
        if (m_nextButton == null) {
            return;
        }
        if (m_tapReq == true) {
            return;
        }
        m_tapNext = true;
    }

    /// <summary>
    /// This class never resets either flag, so once a tap is recorded it stays true for the
    /// component's lifetime.
    /// </summary>
    public bool IsTapRequest() {
        return m_tapReq;
    }

    public bool IsTapNext() {
        return m_tapNext;
    }
}
