/*
 * Runs a loading screen: it plays a set of child tweens, shows a percentage bar, swaps
 * loading-text prefabs on request and, through Init, fetches assets in order before calling back.
 * Awake gathers the tweens, dropping the one ADVLoading uses as textWinTwCtrl so play and stop
 * calls leave it alone. PlayTween and StopTween flip isPlay, which gates progress updates and,
 * with isPlayTween, lets Update swap text. The Init coroutine reports each finished stage to
 * SceneLoader.s_inst rather than to this bar.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public class downloading_root : MonoBehaviour {
	public UILabel			m_persent;
	public UISprite			m_loadingBar;
    public GameObject       m_progress;
    public Transform        m_positonText;
    public GameObject[]     m_loadingtextBases;
    public GameObject       m_CharaCamera;
    public GameObject       m_CharaPstion;
    public float            telopTime = 3.0f;
    public TextAsset        sndFiles;


    GameObject              loadingtextBases1;
    GameObject              loadingtextBases2;
    int                     oldNo = 0;
    int                     newNo = 0;
    bool                    isPlayTween = false;
    bool                    isPlay = false;

    private TweenCtrl[]     m_tweens;
    private TweenCtrl       m_tweensProgress;

	public TweenCtrl 		m_twcLoading;
	public TweenCtrl 		m_twcLoadingPartsRoot;

    private ADVLoading      adv;


    /// <summary>
    /// Awake stores this component here only while it is still empty.
    /// </summary>
    public downloading_root      s_inst;

	void OnDestroy() {
		m_persent = null;
		m_loadingBar = null;
        m_progress = null;
        m_positonText = null;
        m_loadingtextBases = null;
        m_CharaCamera = null;
        m_CharaPstion = null;
        m_tweens = null;
        m_tweensProgress = null;

        adv = null;

        sndFiles = null;
	}

	// Use this for initialization
	void Awake()
    {
        if(s_inst == null)
        {
            s_inst = this;
        }

        // Covers TweenCtrl components on this object and its active children.
        m_tweens = gameObject.GetComponentsInChildren<TweenCtrl>();
        m_tweensProgress = m_progress.GetComponent<TweenCtrl>();

        adv = gameObject.GetComponent<ADVLoading>();
        if(adv != null)
        {
            for(int i = 0; i < m_tweens.Length; ++i)
            {
                if (m_tweens[i] == adv.textWinTwCtrl)
                {
                    // Removes element i without leaving a gap: with five tweens and a match at i
                    // 2, indices 0 and 1 are copied first, then 3 and 4 move to 2 and 3, leaving
                    // four. Only the first match is removed.
                    TweenCtrl[] newTweenList = new TweenCtrl[m_tweens.Length - 1];

                    if (i != 0)
                    {
                        //0番目より大きかったら、0～i番目までコピー
                        System.Array.Copy(m_tweens, newTweenList, i);
                    }

                    if (i != m_tweens.Length - 1)
                    {
                        //i番目より末尾の番地の値は、i＋1番目からi番目にコピー
                        System.Array.Copy(m_tweens, i + 1, newTweenList, i, m_tweens.Length - (i + 1));
                    }

                    m_tweens = newTweenList;
                    break;
                }
            }
        }
    }

    public void Init(System.Action act)
    {
        StartCoroutine(initSub(act));
    }

    IEnumerator initSub(System.Action act)
    {
        //ボイス用の音声ファイルを先にダウンロードする
        if (sndFiles != null)
        {
            // Runs only when sndFiles is assigned; the file list is parsed from its text as JSON.
            JSONObject json = JSONObject.Parse(sndFiles.text);

            // Each entry under "files" becomes a path under sounds/story with the .pridelor.bytes
            // suffix, downloaded one at a time.
            JSONArray jsonFiles = json.GetArray("files");
            foreach (var item in jsonFiles)
            {
                yield return StartCoroutine(SceneLoader.s_inst.DownloadFile("sounds/story/" + item.Str + ".pridelor.bytes", (str) =>
                {
                }, true));
            }
        }
        // Each of the three stages adds 1 to SceneLoader's progress, even when there were no files
        // to fetch.
        SceneLoader.s_inst.UpdateProgressPlus(1);

        yield return StartCoroutine(SceneLoader.s_inst.LoadShader("CH_shader"));
        SceneLoader.s_inst.UpdateProgressPlus(1);

        //ADV読み込み
        bool flg = (adv != null);
        if (adv != null)
        {
            adv.Init(
                () =>
                {
                    SceneLoader.s_inst.UpdateProgressPlus(1);
                    // Clearing flg ends the wait loop below on its next frame.
                    flg = false;

                    //開始のスレッドの終わり
                    ADVCore.ChangeMode(ADVCore.Mode.LOADING, () => { });
                }
            );
        }

        // Without ADVLoading flg starts false, so this loop ends at once and act is called.
        while (flg)//ADV
        {
            yield return null;
        }

        if(act != null)
        {
            act();
        }
    }

    // Use this for initialization
    void Start () {
        // PlayTween runs first so isPlay is set and the bar is reset before any loading text
        // appears.
        PlayTween(1);

        if (m_loadingtextBases.Length > 0 && m_positonText != null)
        {
            // Created at the origin, then parented and reset to unit scale and zero local
            // position, so it sits exactly on m_positonText.
            loadingtextBases1 = Instantiate(m_loadingtextBases[oldNo], Vector3.zero, Quaternion.identity) as GameObject;
            loadingtextBases1.transform.parent = m_positonText;
            loadingtextBases1.transform.localScale = Vector3.one;
            loadingtextBases1.transform.localPosition = Vector3.zero;
        }
    }

    void Update()
    {
        // isPlayTween is set by PlayTween only when text prefabs exist and cleared by StopTween.
        if (isPlayTween)
        {
            if(newNo == oldNo)
            {
                return;
            }

            oldNo = newNo;
            // newNo must be a valid index into m_loadingtextBases.
            loadingtextBases2 = Instantiate(m_loadingtextBases[oldNo], Vector3.zero, Quaternion.identity) as GameObject;
            loadingtextBases2.transform.parent = m_positonText;
            loadingtextBases2.transform.localScale = Vector3.one;
            loadingtextBases2.transform.localPosition = Vector3.zero;
            // Destroy takes effect at the end of the frame, so the old text is detached first to
            // leave only the new one under the anchor at once.
            loadingtextBases1.transform.parent = null;
            Destroy(loadingtextBases1);
            loadingtextBases1 = loadingtextBases2;

            //参考:SceneTranNextSceneInfoMenu.cs などでの処理
            //アセットシートに記載する場合が、「ローディング中の名前出しのタイミング」で
            //フォントファイルに不備があるのか、名前表示が空になる
            //これを防ぐため、UILabelで読み込んだTrueTypeFontのcharacterInfo値を消し、
            //キャラ名表示要求があってかつ、ローディング直後のタイミングでフォント情報を再読み込みさせることにより正常表示させる
            if (ParamWatcher.requireClearCharacterInfo)
            {
                // characterInfo is cleared only on the new text's labels, but every active UILabel
                // is then marked changed and every active UIPanel refreshed, so the whole visible
                // UI redraws.
                var uiLabels = loadingtextBases2.GetComponentsInChildren<UILabel>();
                foreach (var uiLabel in uiLabels)
                {
                    if (uiLabel.trueTypeFont != null)
                    {
                        uiLabel.trueTypeFont.characterInfo = null;
                    }
                }

                uiLabels = FindObjectsOfType<UILabel>();
                foreach (var uiLabel in uiLabels)
                {
                    uiLabel.MarkAsChanged();
                }

                var uiPanels = FindObjectsOfType<UIPanel>();
                foreach (var uiPanel in uiPanels)
                {
                    uiPanel.Refresh();
                }
            }
        }
    }

    public void PlayTween(int no)
    {
        if(isPlay)
        {
            return;
        }
        // Set before UpdateProgress(0) below, because progress updates are ignored while isPlay is
        // false; a second PlayTween before StopTween is ignored.
        isPlay = true;

        if (m_loadingtextBases.Length > 0)
        {
            isPlayTween = true;
        }

        //プログレスをリセット
        UpdateProgress(0);

        foreach(TweenCtrl tween in m_tweens)
        {
            tween.Play(no);
        }

        m_tweensProgress.Play(2);
    }

    public void StopTween(int no)
    {
        // SetProgress is not gated, so the bar reaches 100 even though isPlay is cleared just
        // after; nowPersent keeps its last value until PlayTween resets it.
        SetProgress(100);
        m_tweensProgress.Play(0);

        foreach(TweenCtrl tween in m_tweens)
        {
            tween.Play(no);
        }

        isPlayTween = false;
        isPlay = false;

        if (adv != null)
        {
            adv.EndProc();
        }
    }

    public bool IsExecTween()
    {
        bool re = false;

        foreach (TweenCtrl tween in m_tweens)
        {
            if (tween.IsExec())
            {
                re = true;
            }
        }

        return re;
    }

    public void UpdateProgressF(float persent)
    {
        if (!isPlay)
        {
            return;
        }

        SetProgressF(persent);
        // Truncates: 42.7 shows 42% and stores 42 as the base for UpdateProgressPlus.
        nowPersent = (int)persent;
    }

    public void UpdateProgress(int persent)
    {
        UpdateProgressF(persent);
    }

    public void UpdateProgressPlus(int plus)
    {
        if (!isPlay)
        {
            return;
        }

        nowPersent += plus;
        
        // Only the upper end is clamped: 97 plus 5 gives 100.
        if(nowPersent > 100)
        {
            nowPersent = 100;
        }

        SetProgress(nowPersent);
    }

    public void SetProgressF(float persent)
    {
        // Takes a 0 to 100 value: 50 fills half the bar and shows 50%.
        m_loadingBar.fillAmount = persent / 100.0f;
        m_persent.text = string.Empty + (int)persent + "%";
    }

    public void SetProgress(int persent)
    {
        SetProgressF(persent);
    }

    public void ResetProgress()
    {
        nowPersent = 0;
        SetProgress(nowPersent);
    }

    void RcvLoadingTextReq(int idx)
    {
        // Only records the index; Update makes the swap on a later frame, and only while tweens
        // play.
        newNo = idx;
    }

	public void UndispBarAndText() {
		// Either tween may be left unassigned; each assigned one is played with 3.
		if (m_twcLoading != null) {
			m_twcLoading.Play(3);
		}
		if (m_twcLoadingPartsRoot != null) {
			m_twcLoadingPartsRoot.Play(3);
		}
	}

    public int 				nowPersent = 0;
}
