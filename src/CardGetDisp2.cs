/*
 * Shows one obtained card together with rarity-dependent background and rank animations, sound
 * effects and click flags. A caller first builds the card with InitSync or InitSyncWithTexture:
 * each instantiates a prefab under m_cardPos, keeps its Card in m_card and derives rareRank from
 * the card's rare value. In then plays the entrance for that rank, Out ends it, and Reset rewinds
 * the tweens and forgets the last shown rank. rareRank and oldRareRank are the state shared by In,
 * On1st and Reset. PopCard hands the Card over after detaching its widgets from m_cardPanel, while
 * TrashCard destroys it instead.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Runtime.InteropServices;

public class CardGetDisp2 : MonoBehaviour {

    // ※プレハブ公開

    public GameObject m_cardPos = null;            // カード表示位置のGameObject
    public GameObject m_cardPrefab = null;         // カードのプレハブ
    public GameObject m_cardThumbnailPrefab = null; // カードサムネイルのプレハブ

    public UIPanel    m_cardPanel = null;          // カードの描画を制御するためのパネル
    public Card       m_card = null;               // カード描画Widget

    public GameObject m_touch = null;              // タッチバナー

    /// <summary>
    /// Set1stPostion plays the tweens under each of these objects with the tween group number it is
    /// given.
    /// </summary>
    public GameObject[] m_postions = null;

    public GameObject m_skip = null;

    public GameObject m_bg = null;
    [Serializable]
    public class rankGO
    {
        public GameObject BG = null;
        public GameObject CH = null;
        public GameObject BM = null;
        public GameObject m_rank = null;

        ~rankGO()
        {
            BG = null;
            CH = null;
            BM = null;
            m_rank = null;
        }
    }
    /// <summary>
    /// Indexed directly by rareRank, so the array needs an entry for (int)rare / 2 of the rarest
    /// card that can be shown.
    /// </summary>
    public rankGO[] m_rankGOs = null;   // レアリティに応じて使用するアニメーションが入っているgameobject
    public rankGO m_noneGOs = null;     // レアリティがない場合のgameobject

    /// <summary>
    /// Set during initialisation as (int)w.rare / 2, so for example rare 5 gives 2, which selects
    /// m_rankGOs[2] and the rare entrance sound in In.
    /// </summary>
    private int rareRank = 0;

    /// <summary>
    /// A value of -1 means no rank objects have been shown since creation or the last Reset.
    /// </summary>
    int oldRareRank = -1;

    /// <summary>
    /// Makes the sound set entry run at most once per component, however many cards are
    /// initialised.
    /// </summary>
    bool m_soundInitialized = false;

    /// <summary>
    /// Becomes false once a card is initialised and true again after PopCard hands the card over.
    /// </summary>
    public bool isPop = true;
    private bool m_show = false;
    private bool m_IsClickBG = false;
    private bool m_IsClickSkip = false;

    /// <summary>
    /// Play id of the looping background sound; an empty string means nothing is playing.
    /// </summary>
    private string m_ambSePlayId = string.Empty;

    /// <summary>
    /// Stops the background sound first so it does not keep playing after this object is gone.
    /// </summary>
    void OnDestroy()
    {
        StopAmbSe();

        m_cardPos = null;
        m_cardPrefab = null;
        m_cardThumbnailPrefab = null;

        if (m_card != null) {
            m_card = null;
        }

        m_touch = null;
        m_postions = null;

        m_skip = null;

        m_bg = null;

        m_rankGOs = null;

        m_noneGOs = null;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Waits for the SoundPRIDELORTypeSet entry coroutine when that component is present; without
    /// it the coroutine ends at once.
    /// </summary>
    public IEnumerator InitSound()
    {
        SoundPRIDELORTypeSet sndSet = this.gameObject.GetComponent<SoundPRIDELORTypeSet>();
        if (sndSet != null) {
            yield return StartCoroutine(sndSet.EntryCor());
        }
    }

    // IDと押された者を指定して、初期化をおこなう
    /*
     key : 説明
     ID : カードのID
     isNew : 新規取得か？
     autoComposite : 自動合成データ
     autoAction : 自動強化画面の処置
     cardAdditionalInfo : カードの付加情報
     */
    public IEnumerator InitSync( string id, bool isNew, bool autoComposite, RewardInfo.AutoActioin autoAction, RewardInfo.CardAdditionalInfo cardAdditionalInfo
                                , Action endCB=null)
    {
        /// プレハブを自ＧＯに張り付け
        GameObject go = GameObject.Instantiate(m_cardPrefab) as GameObject;
        // The card is placed under m_cardPos and centred before its textures load.
        BUtil.Nest(m_cardPos, go);
        go.transform.localPosition = Vector3.zero;


        //
        /// プレハブにくっついているWidget基本テクスチャを設定
        Card w = go.GetComponent<Card>();
        // Waits until the card has loaded with the speed, level and power from cardAdditionalInfo,
        // so that argument has to be non-null.
        yield return StartCoroutine(
            w.InitSync2(id, cardAdditionalInfo.m_speed, cardAdditionalInfo.m_lv, cardAdditionalInfo.m_power)
        );
        w.SetElementType(id);

        // The New badge shows if any of new, auto-composite or an auto action applies; the
        // non-short-circuit | just evaluates all three bools.
        if (isNew | autoComposite | autoAction != RewardInfo.AutoActioin.None) {
            w.m_new.enabled = true; // 新規 or 自動合成 or 自動強化が存在するなら
        } else {
            w.m_new.enabled = false;
        }

        /// Newsprite Config
        w.SetNewSpriteName(isNew, autoComposite, autoAction);

        // レアリティに応じた処理
        rareRank = (int)w.rare / 2;

        // The card is only kept after loading has finished, so PopCard and TrashCard never see a
        // half-built card from this path.
        m_card = w;
        isPop = false;



        /// 汎用ボイス差し込み
        if (!m_soundInitialized) {
            yield return StartCoroutine(InitSound());
            m_soundInitialized = true;
        }


        // The callback runs last, after the optional sound initialisation has finished.
        if (endCB!=null)
        {
        endCB();
        }
    }

    // バトルと同様にテクスチャのみを取得するスタイルの関数
    public IEnumerator InitSyncWithTexture(string id, bool isNew, bool autoComposite, RewardInfo.AutoActioin autoAction, Card.ThumbTypeClass.ThumbType _thumbType = Card.ThumbTypeClass.ThumbType.MID, Action endCB = null)
    {
        // サムネの描画を確実に後にしたかったので、非アクティブ化した上でのロードへ
        m_cardPanel.gameObject.SetActive(false);
        /// プレハブを自ＧＯに張り付け
        GameObject go = null;
        // Only TRIMMED uses the thumbnail prefab; every other thumb type uses the full card
        // prefab.
        switch (_thumbType) {
            case Card.ThumbTypeClass.ThumbType.TRIMMED:
                go = GameObject.Instantiate(m_cardThumbnailPrefab) as GameObject;
                break;
            default:
                go = GameObject.Instantiate(m_cardPrefab) as GameObject;
                break;
        }

        /// テクスチュア差し込み
        Card w = go.GetComponent<Card>();
        // The textures come from already loaded TeamInfo tables, with id used directly as the key
        // for the base texture and the frame type name built from id for the frame.
        w.m_base.mainTexture = TeamInfo.s_inst.m_MemberCardTexturesB[id].m_Texture;
        w.m_base.enabled = true;

        /// 枠テクスチュア差し込み
        if (w.m_frame != null)
        {
            w.m_frame.mainTexture = TeamInfo.s_inst.m_MemberCardTexturesF[Card.ThumbTypeClass.MakeCardFrameTypeName(id)].m_Texture;
        }
        if (w.m_frame != null)
        {
            w.m_frame.enabled = true;
        }

        /// 属性設定
        w.SetElementType(id, _thumbType == Card.ThumbTypeClass.ThumbType.MID);

        if (isNew | autoComposite | autoAction != RewardInfo.AutoActioin.None) {
            w.m_new.enabled = true; // 新規 or 自動合成 or 自動強化が存在するなら
        } else {
            w.m_new.enabled = false;
        }

        /// Newsprite Config
        w.SetNewSpriteName(isNew, autoComposite, autoAction, _thumbType);

        /// レアリティに応じた処理
        w.SetRarity(id);
        // Here rare is set from id by SetRarity just before rareRank is derived from it.
        rareRank = (int)w.rare / 2;

        /// 親に張り付け
        BUtil.Nest(m_cardPos, go);
        go.transform.localPosition = Vector3.zero;

        m_card = w;

        m_cardPanel.gameObject.SetActive(true);

        isPop = false;

        /// 汎用ボイス差し込み
        if (!m_soundInitialized) {
            yield return StartCoroutine(InitSound());
            m_soundInitialized = true;
        }

        //ロード済み
        if (endCB!=null)
        {
        endCB();
        }
    }

    /// <summary>
    /// モーション再生中か調べる
    /// </summary>
    /// <returns></returns>
    public bool IsExecTween() {
        bool obj = false;
        // ORs IsExec over every TweenCtrl below this object, so it is true while any of them is
        // running and false when there are none.
        TweenCtrl[] twc = this.gameObject.GetComponentsInChildren<TweenCtrl>();
        if (twc != null) {
            foreach (TweenCtrl t in twc) {
                obj |= t.IsExec();
            }
        }

        return obj;
    }


    /// <summary>
    /// テスラ剥がす用
    /// </summary>
    public void Set1stPostion(int no){
        foreach(GameObject go in m_postions){
            BUtil.PlayTweensInChildren(go, no);
        }
    }

    /// <summary>
    /// 出す
    /// </summary>
    /// <returns>falseなら見送っとけ</returns>
    public bool In() {
        // A second In while already shown returns false and replays nothing.
        if (m_show) {
            return false;
        }

        if (m_noneGOs.BG != null) {
            m_noneGOs.BG.SetActive(false);
        }

        // oldRareRank records the rank shown last at the end of this branch and is reset to -1 by
        // Reset, so showing the same rank again takes the else path's replay.
        if (oldRareRank != rareRank) {

            // A rank that differs from the last one shown turns on its BM, BG and rank objects.
            if (m_rankGOs[rareRank].BM != null) {
                m_rankGOs[rareRank].BM.SetActive(true);
            }
            if (m_rankGOs[rareRank].BG != null) {
                m_rankGOs[rareRank].BG.SetActive(true);
            }
            if (m_rankGOs[rareRank].m_rank != null) {
                m_rankGOs[rareRank].m_rank.SetActive(true);
            }

            // The previous rank's objects that it has are hidden.
            if (oldRareRank != -1) {

                if (m_rankGOs[oldRareRank].BM != null) {
                    m_rankGOs[oldRareRank].BM.SetActive(false);
                }
                if (m_rankGOs[oldRareRank].BG != null) {
                    m_rankGOs[oldRareRank].BG.SetActive(false);
                }
                if (m_rankGOs[oldRareRank].m_rank != null) {
                    m_rankGOs[oldRareRank].m_rank.SetActive(false);
                }
            }

            oldRareRank = rareRank;

        } else {
            // The same rank shown again keeps BM as it is, re-activates BG and the rank object,
            // and replays their group 0 tweens.
            if (m_rankGOs[rareRank].BG != null) {
                m_rankGOs[rareRank].BG.SetActive(true);
                BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BG, 0); // spテクスチャアニメのTweenを出す
            }
            if (m_rankGOs[rareRank].m_rank != null) {
                m_rankGOs[rareRank].m_rank.SetActive(true);
                BUtil.PlayTweensInChildren(m_rankGOs[rareRank].m_rank, 0); // rｋのアニメTweenを出す
            }
        }

        //カードの登場ＳＥに変更
        SEADMan.Play(rareRank >= 2 ? "gacha_get_rare" : "gacha_get_normal", 0, SEADMan.soundType.ETC);

        PlayAmbSe();

        // Tween group 1 across the whole hierarchy drives the entrance, and the child effects
        // start alongside it.
        BUtil.PlayTweensInChildren(this.gameObject, 1);
        EffectAttach.PlayInChildren(this.gameObject, -1, false, null);
        m_show = true;

        return true;
    }

    //出し終わり
    /// <summary>
    /// 終わらす
    /// </summary>
    /// <returns>falseなら見送っとけ</returns>
    public bool Out() {
        // Out without a preceding In returns false and changes nothing.
        if (!m_show) {
            return false;
        }

        // 出終りから出終りに戻す。瞬殺せよ。
        BUtil.PlayTweensInChildren(this.gameObject, 3);

        StopAmbSe();

        // Only the rank object is hidden here; BG and BM stay active until On1st or a different
        // rank in In.
        if (m_rankGOs[rareRank].m_rank != null) {
            m_rankGOs[rareRank].m_rank.SetActive(false);
        }

        m_show = false;

        return true;
    }

    public void Off() {
        EffectAttach.StopInChildren(this.gameObject, -1);
    }


    /// <summary>
    /// Hides every rank's objects and shows the no-rarity background, but leaves oldRareRank alone,
    /// so an In with the same rank afterwards takes the replay path, which re-activates BG and the
    /// rank object but not BM.
    /// </summary>
    public void On1st() {
        for (int i = 0; i < m_rankGOs.Length; ++i) {

            if (m_rankGOs[i].BM != null) {
                m_rankGOs[i].BM.SetActive(false);
            }
            if (m_rankGOs[i].BG != null) {
                m_rankGOs[i].BG.SetActive(false);
            }
            if (m_rankGOs[i].m_rank != null) {
                m_rankGOs[i].m_rank.SetActive(false);
            }
        }

        if (m_noneGOs.BG != null) {
            m_noneGOs.BG.SetActive(true);
        }
    }


    /// <summary>
    /// After this, the next In treats whatever rank it gets as new, because oldRareRank is back to
    /// -1.
    /// </summary>
    public void Reset() {
        // 出終りから残らず戻す。
        BUtil.PlayTweensInChildren(this.gameObject, 0);

        EffectAttach.StopInChildren(this.gameObject, -1);
        oldRareRank = -1;
    }

    /// <summary>
    /// カードを外し
    /// </summary>
    public Card PopCard() {

        /// 絶対原点に持って行ってパネルの肩から外す
        UIWidget[] panels = m_cardPos.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget w in panels) {
            m_cardPanel.RemoveWidget(w);
        }

        /// 返す
        Card r = m_card;

        /// 手離れに合わせて破壊してしまう可能性があるので、捨てる。
        m_card = null;

        // After PopCard, m_card is null, so a later TrashCard does nothing to the handed-over
        // card.
        isPop = true;

        return r;
    }

    //カード強制消去
    public void TrashCard() {
        if (m_card != null) {
            UIWidget[] panels = m_cardPos.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget w in panels) {
                m_cardPanel.RemoveWidget(w);
            }
            // The widgets are removed from the panel before the object is destroyed immediately,
            // so the panel keeps no widgets of the destroyed card.
            GameObject.DestroyImmediate(m_card.gameObject);
            m_card = null;
        }
    }

    /// <summary>
    /// 背景クリックのアクセサ
    /// </summary>
    public bool isClickBG {
        get {
            return m_IsClickBG;
        }
        set {
            m_IsClickBG = value;
        }
    }

    //背景をクリックされた
    public void OnClickBG() {

        //クリック後の入力待ちを抜けたよ
        isClickBG = true;
    }

    //スキップボタンの有効可
    public void ShowSkipButton(bool flg) {
        // Shows or hides the skip button object directly; m_skip has to be assigned.
        m_skip.SetActive(flg);
    }

    public bool isClickSkip {
        get {
            return m_IsClickSkip;
        }
        set {
            m_IsClickSkip = value;
        }
    }

    //スキップボタンをクリックされた
    public void OnClickSkip() {
        // The background sound stops as soon as skip is pressed, before the flag is raised.
        StopAmbSe();
        isClickSkip = true;
    }

    private void PlayAmbSe()
    {
        // The previous loop is stopped first, so only one background sound id is tracked at a
        // time.
        StopAmbSe();
        m_ambSePlayId = SEADMan.Play("sys_cardget_back", 0, SEADMan.soundType.ETC);
    }

    private void StopAmbSe()
    {
        // Stops the sound only when an id is held, and clears it so repeated calls are harmless.
        if (!string.IsNullOrEmpty(m_ambSePlayId))
        {
            SEADMan.Stop(m_ambSePlayId);
            m_ambSePlayId = string.Empty;
        }
    }
}
