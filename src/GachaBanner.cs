/*
 * Holds one gacha banner's widgets and button data, and exposes small null-guarded setters that
 * turn icons, labels, step counters and buttons on or off. Update runs a fever countdown: when
 * m_feverStep is set to Start, the fever display is shown, kept up while DateTime.Now has not
 * passed m_feverLimit, then hidden. At that point the m_isFever flag is cleared on every button's
 * gacha data and the state machine goes back to NoAct. Button highlights are looked up by name in
 * m_buttonHighlightDic, which Awake creates empty.
 */
using UnityEngine;
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;

public class GachaBanner : MonoBehaviour {

    public string m_assetName;
    public string m_type;
    public int m_order;
    public string m_infoUrl;

    /// <summary>
    /// Links a gacha id and button name to its gacha data and GachaButton; the fever end clears
    /// m_isFever through m_gd.
    /// </summary>
    public class Button {
        public string m_gachaId;
        public string m_buttonName;
        public GachaTopGUI.Gacha m_gd;
        public GachaButton m_gb;

        ~Button() {
            m_gd = null;
            m_gb = null;
        }
    }
    public Button[] m_buttons;
    public bool m_destroy;

    //
    public GameObject m_buttonsRoot;
    public GameObject m_newIcon;
    public GameObject m_extraPointRoot;
    public UILabel m_extraPointLabel;
    public UIButton m_infoButton;
    public UIButtonMessage[] m_buttonmsgs;
    public BtnElem[] m_buttonelems;
    public UIWidget[] m_widgets;
    public Dictionary<string,GameObject> m_buttonHighlightDic;
    public GameObject m_stepRoot;
    public UILabel m_stepLabel;
    public GameObject m_stepViewstrRoot;
    public UILabel m_stepViewstrLabel;
    public GameObject m_goFever = null;
    public UILabel m_labFeverHour = null;
    public UILabel m_labFeverMinutes = null;
    /// <summary>
    /// Compared against local DateTime.Now in Update; the fever ends on the first frame after this
    /// moment.
    /// </summary>
    public DateTime m_feverLimit = DateTime.MinValue;

    /// <summary>
    /// Update moves the state Start to Disp to OutWait to NoAct, and NoAct does nothing until Start
    /// is set again.
    /// </summary>
    public enum FeverStep
    {
        NoAct,
        Start,
        Disp,
        OutWait
    }
    public FeverStep m_feverStep = FeverStep.NoAct;

    public string m_sheetMstGachaID;
    public UIButton m_sheetButton;
    public GameObject m_sheetGameObject;
    public GameObject m_sheetChangeGameObject;

	void OnDestroy () {
        m_buttons = null;
        m_buttonsRoot = null;
        m_newIcon = null;
        m_extraPointRoot = null;
        m_extraPointLabel = null;
        m_infoButton = null;
        m_buttonmsgs = null;
        m_buttonelems = null;
        m_widgets = null;
        if (m_buttonHighlightDic != null) {
            m_buttonHighlightDic.Clear();
            m_buttonHighlightDic = null;
        }
        m_stepRoot = null;
        m_stepLabel = null;
    m_stepViewstrRoot = null;
    m_stepViewstrLabel = null;
        m_goFever = null;
        m_labFeverHour = null;
        m_labFeverMinutes = null;
        m_sheetButton = null;
        m_sheetGameObject = null;
        m_sheetChangeGameObject = null;
	}

    void Awake()
    {
        // Created empty so SetButtonHighlightActive can look up names before any highlights are
        // registered.
        m_buttonHighlightDic = new Dictionary<string, GameObject>();

        //フィーバー終了タイムを未表示
        if (m_goFever != null)
        {
            m_goFever.SetActive(false);
        }
    }

	void Start () {
	}
	
	/// <summary>
	/// The fever state machine only advances while m_goFever is assigned.
	/// </summary>
	void Update () {

        //フィーバー中
        if (m_goFever != null)
        {
            switch (m_feverStep)
            {
                case FeverStep.Start: //フィーバー開始
                    m_goFever.SetActive(true);
                    m_feverStep = FeverStep.Disp;; //表示へ
                    break;

                case FeverStep.Disp: //表示中
                    //フィーバー終了時間まで残っているか
                    if(DateTime.Compare(DateTime.Now, m_feverLimit)>0)
                    {
                        m_feverStep = FeverStep.OutWait; //待ちへ
                    }
                    break;

                case FeverStep.OutWait: //フィーバー終了
                    // Ending the fever walks m_buttons, so it must be non-null by then; entries
                    // without gacha data are skipped.
                    m_goFever.SetActive(false);

                    //フィバーで大本のボタン状態設定
                    for (int j = 0; j < m_buttons.Length; j++)
                    {
                        if (m_buttons[j].m_gd != null)
                        {
                            m_buttons[j].m_gd.m_isFever = false;
                        }
                    }

                    m_feverStep = FeverStep.NoAct;
                    break;
            }
        }
	}

    //提供割合ＵＰアイコンの表示可否
    public void ShowNewIcon(bool flg) {
        // These show and set helpers each return silently when their target widget is not
        // assigned.
        if (m_newIcon == null) {
            return;
        }
        m_newIcon.SetActive(flg);
    }
    //ＦＰ交換ボタン表示可否
    public void ShowExtraPoint(bool flg) {
        if (m_extraPointRoot == null) {
            return;
        }
        m_extraPointRoot.SetActive(flg);
    }

    //ＦＰ交換ポインタの設定
    public void SetExtraPoint(int n) {
        if (m_extraPointLabel == null) {
            return;
        }
        m_extraPointLabel.text = n.ToString();
    }

    //ステップ表示可否
    public void ShowStepCount(bool flg) {
        if (m_stepRoot == null) {
            return;
        }
        m_stepRoot.SetActive(flg);
    }

    //ステップ値設定
    public void SetStepCount(int n) {
        if (m_stepLabel == null)
        {
            return;
        }
        m_stepLabel.text = n.ToString();
    }

    //ステップ表示可否
    public void ShowStepViewstr(bool flg) {
        if (m_stepViewstrRoot == null) {
            return;
        }
        m_stepViewstrRoot.SetActive(flg);
    }

    //ステップ値設定
    public void SetStepViewstr(string str) {
        if (m_stepViewstrLabel == null)
        {
            return;
        }
        m_stepViewstrLabel.text = str;
    }

    //ボタンの可否
    public void SetButtonElemActive(string buttonName, bool flg) {
        if (m_buttonelems == null)
        {
            return;
        }
        // Only the first BtnElem whose GameObject name matches is changed; later ones with the
        // same name are left alone.
        foreach (BtnElem e in m_buttonelems) {
            if (e.gameObject.name == buttonName) {
                e.SetActive(flg);
                break;
            }
        }
    }


    //ボタン強調の可否
    public void SetButtonHighlightActive(string buttonName, bool flg) {
        if (m_buttonHighlightDic == null)
        {
            return;
        }
        GameObject go = null;
        // A name with no highlight registered is ignored.
        if (m_buttonHighlightDic.TryGetValue(buttonName, out go)) {
            go.SetActive(flg);
        }
    }

}
