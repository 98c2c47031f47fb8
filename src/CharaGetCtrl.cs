/*
 * Shows a one-shot result dialog for an obtained character. Show stores the persona id, card stats
 * and end callback, then runs the _update coroutine. That coroutine loads an SD model through
 * CModelHolder, fills the labels and the card, plays a voice and tweens, and calls the open
 * callback. It then waits until OnClickOk or Close sets a flag. After the closing tweens it calls
 * the end callback, sends the model for destruction and destroys its own GameObject, so each
 * instance serves one Show.
 */
using System.Collections;
using UnityEngine;
using Boomlagoon.JSON;

// ガチャの結果ダイアログ
public class CharaGetCtrl : MonoBehaviour {
    // ルートオブジェクト
    public GameObject m_windowRoot;

	// キャラクター立ち絵用のポジション
	public GameObject m_charaPos;

    // カードオブジェクト
    public Card m_card;

    // 閉じるボタン
    public UIButton m_okButton;

    // ダイアログのタイトルテキスト
    public UILabel m_dlgTitleLabel;

    public UILabel m_dlgCharaNameLabel;

    // ダイアログの本文テキスト
    public UILabel m_dlgTextLabel;

    // 閉じるボタンの文字列
    public UILabel m_dlgButtonLabel;

    // パーソナリティID
    string m_personaId = null;

    // カードに表示する追加情報
    RewardInfo.CardAdditionalInfo m_cardAdditionalInfo = null;

	// 開く時のコールバック
	System.Action m_openCB = null;

	// 完了時のコールバック
	System.Action m_endCB = null;

    /// <summary>
    /// Either flag ends the wait loop in _update; this class never resets them, since the object is
    /// destroyed afterwards.
    /// </summary>
    bool m_click;
    bool m_close;

    void OnDestroy() {
        m_cardAdditionalInfo = null;
        m_windowRoot = null;
        m_charaPos = null;
        m_card = null;
        m_okButton = null;
        m_dlgTitleLabel = null;
        m_dlgCharaNameLabel = null;
        m_dlgTextLabel = null;
        m_dlgButtonLabel = null;
        m_openCB = null;
        m_endCB = null;
    }

    void Awake() {
	}

	// Use this for initialization
	void Start() {
		// Okボタンのイベント登録
		EventDelegate ed = new EventDelegate(this, "OnClickOk");
		// NGUI's EventDelegate looks the handler up by its method name, so OnClickOk must keep
		// that name.
		m_okButton.onClick.Add(ed);
	}
	
	// Update is called once per frame
	void Update()
    {
	}

	public static string GetSceneName() {
		return "CharaGet";
	}

    public static string GetRootName(){
        return "CharaGet_Root";
    }
	
	// -----------------------------------------------
	// 呼び出し元用のパブリックインターフェース辺り
	
	// 表示する
	public void Show(string personaId, RewardInfo.CardAdditionalInfo cardAdditionalInfo, System.Action endCB, bool useLoadingIcon = false) {
        m_personaId = personaId;
        m_cardAdditionalInfo = cardAdditionalInfo;
        m_endCB = endCB;
        // SetOpenCB takes effect only if it is called before the coroutine reaches its
        // open-callback step.
        StartCoroutine(_update(useLoadingIcon));
    }

	// 表示時のコールバックをセットする
	public void SetOpenCB(System.Action cb){
		m_openCB = cb;
	}

	// 表示
	IEnumerator _update(bool useLoadingIcon) {
        PersonalityInfo pinfo = PersonalityInfo.Find(m_personaId);
        // Missing persona or costume data ends the coroutine here: the end callback never runs and
        // the GameObject is not destroyed.
        if (pinfo == null) {
            yield break;
        }
		MstChara chara = ParamWatcher.mst_chara_array.GetMaster(pinfo.m_cid);

		JSONObject cosObj = ParamWatcher.mst_costume_array.GetJsonObject(pinfo.m_cosId);
		if (cosObj == null) {
			yield break;
		}

		// アセットの読み込み待ち
		var assetName = JsonUtil.GetString(cosObj, "sdmodel_id", string.Empty);
		var smi = new CModelHolder.SDModelInfo();
		smi.sdmodel_id = assetName;
	    CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDLoad, smi);
	    // Polls once per frame until CModelHolder marks the load finished; smi.go is read
	    // afterwards and may still be null.
	    while (!cmdtag.fin) {
		    yield return null;
	    }

		// SDキャラモデルを貼り付ける
		GameObject sdGO = null;
	    if (smi.go != null) {
            sdGO = smi.go;
            BUtil.MoveToLayer(sdGO.transform, "dialog");
			BUtil.Nest(m_charaPos, sdGO, false);
			sdGO.transform.localPosition = Vector3.zero;
			sdGO.transform.localRotation = Quaternion.identity;
			sdGO.transform.localScale = Vector3.one;
        }

		// キャラクター立ち絵は初期状態では非表示
		m_charaPos.SetActive(false);
		
		// ダイアログのテキストを設定する
		var data = MsgDlg.Find("chara_get_0");
		if (data != null) {
			m_dlgTitleLabel.text = data.m_title;
			m_dlgButtonLabel.text = data.m_button1;
			
			m_dlgTextLabel.text = string.Format(data.m_message, chara.name);
		}

		// カードを表示する
		m_card.gameObject.SetActive(true);

        // These defaults apply when no additional info is given: speed 0, level 1, power 0.
        int spd = 0;
        int lv = 1;
        int pwr = 0;

        if (m_cardAdditionalInfo != null) {
            spd = m_cardAdditionalInfo.m_speed;
            lv = m_cardAdditionalInfo.m_lv;
            pwr = m_cardAdditionalInfo.m_power;
        }

		yield return StartCoroutine(m_card.InitSync3(pinfo, m_personaId, spd, lv, pwr, -1, Card.ThumbTypeClass.ThumbType.MID));
		
		// 属性アイコン表示
		m_card.SetElementType(m_personaId, false);

		// 音声の再生
		SoundPRIDELORTypeSet sndSet = gameObject.GetComponent<SoundPRIDELORTypeSet>();
		if (sndSet != null ) {
			yield return StartCoroutine(sndSet.EntryCor(null));
		}

		// ローディングアイコンを消す
		if(useLoadingIcon) {
			SceneLoader.s_inst.LoadingIconOff();
		}
		
		// 演出
		BUtil.PlayTweensInChildren(m_windowRoot, 1);
		SEADMan.Play("gacha_get_rare", 0, SEADMan.soundType.ETC);
		

		// 0.1秒待機
		yield return new WaitForSeconds(0.1f);

		// 開く時のコールバックが指定されていれば、呼び出す
		if(m_openCB != null){
			m_openCB();
			// Cleared after the call so the callback runs only once.
			m_openCB = null;
		}
		
		BUtil.PlayTweensInChildren(m_windowRoot, 2);

        // 立ち絵 = ON
        m_charaPos.SetActive(true);

		// 0.1秒待機
		yield return new WaitForSeconds(0.1f);

		// イベント待ち
		while(!m_click && !m_close){
			yield return null;
		}

        // 立ち絵 = OFF
        m_charaPos.SetActive(false);

        // 演出
		// ダイアログを閉じる
		BUtil.PlayTweensInChildren(m_windowRoot, 3);

		// 0.1秒待機
		yield return new WaitForSeconds(0.1f);

		// 終了・破棄する時のコールバックが指定されていれば、呼び出す
		if(m_endCB != null){
			m_endCB();
			m_endCB = null;
		}

		// SDキャラモデルを破棄
		if(sdGO != null){
			// The model is detached first so that Destroy(this.gameObject) below does not remove
			// it as a child; a fresh SDModelInfo carries it to CModelHolder for destruction.
			sdGO.transform.parent = null;
			smi = new CModelHolder.SDModelInfo();
			smi.go = sdGO;
		    CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDDest, smi);
			sdGO = null;
		}
		
		// 終了
		Destroy(this.gameObject);
	}
	
	// 任意のタイミングで表示を終了できるようにする
	public void Close() {
		m_close = true;
		return;
	}
	
	// -----------------------------------------------
	
	// OKボタンが押された時に表示を消す
	void OnClickOk() {
		m_click = true;
		return;
	}
}
