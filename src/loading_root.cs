/*
 * Loading screen shared by several callers: PlayTween and StopTween keep a count in isPlay, so
 * only the first play starts the tweens and only the stop that brings the count to zero, or a
 * forced one, finishes them. After a finish endfl is set and Update waits until no tween is
 * executing before resetting the bar to 0. Progress updates are ignored while the count is below
 * 1.
 */
using UnityEngine;

public class loading_root : MonoBehaviour {
	public UILabel			m_persent;
	public UISprite			m_loadingBar;
	public UISprite			m_bg;
	public UISprite			m_miniBg;
	public GameObject		m_progress;

	/// <summary>
	/// Each instance's own tweens, so destroying one loader leaves the others' in place.
	/// </summary>
	private TweenCtrl[]	m_tweens;
	private TweenCtrl	m_tweensProgress;

	void OnDestroy() {
		m_persent = null;
		m_loadingBar = null;
		m_bg = null;
		m_miniBg = null;
		m_progress = null;
		m_tweens = null;
		m_tweensProgress = null;
		if(s_inst == this) {
			s_inst = null;
		}
	}

	// Use this for initialization
	void Awake()
    {
		if(s_inst == null)
        {
			s_inst = this;
		}

		m_tweens = gameObject.GetComponentsInChildren<TweenCtrl>();
		m_tweensProgress = m_progress.GetComponent<TweenCtrl>();
	}
	
	void Start () {
		ResetProgress();
		PlayTween(1);
	}

	void Update()
    {
		if(endfl) {
			bool fl = true;
			foreach(TweenCtrl tween in m_tweens) {
				if(tween.IsExec()) {
					fl = false;
					break;
				}
			}
			if(fl) {
				ResetProgress();
				endfl = false;
			}
		}
	}

    public void PlayTween(int no)
    {
		isPlay++;
		// With two callers the count goes 1 then 2, and only the first call continues.
		if(isPlay != 1) {
			return;
		}
		// endfl still set means the closing tweens have not finished, so the pending reset is done
		// here instead.
		if(endfl) {//スリープ中はリセットしない
			ResetProgress();
			endfl = false;
		}

		foreach(TweenCtrl tween in m_tweens) {
			tween.Play(no);
		}

		m_tweensProgress.Play(2);
	}

    public bool StopTween(int no, bool forceClose = false)
    {
		if(forceClose) {
			if(isPlay == 0) {
				return false;
			}
			isPlay = 0;
		}else {
			// Count 2 needs two stops: the first leaves 1 and returns false, the second reaches 0
			// and returns true; extra stops clamp at 0.
			isPlay--;
			if(isPlay != 0) {
				if(isPlay < 0) {
					isPlay = 0;
				}
				return false;
			}
		}

		SetProgress(100);
		m_tweensProgress.Play(0);

		foreach(TweenCtrl tween in m_tweens)
        {
			tween.Play(no);
		}

		//ここではプログレスのリセットはしない。(リセットの度に見た目が汚くなるので)
		//行数いじってる場合はこの限りではありません。(旧クランバトルの道中で行数をいじるからここに書いてる)
		endfl = true;
		return true;
	}

	public void SetBG(bool on) {
		m_bg.enabled = on;
		// Shows either the full background or the mini one, not both; switching to the mini one
		// also plays its tween with 1.
		if(on) {
			m_miniBg.gameObject.SetActive(false);
		}else {
			m_miniBg.gameObject.SetActive(true);
			BUtil.PlayTween(m_miniBg.gameObject, 1);
		}
	}

    public void UpdateProgressF(float persent)
    {
		if(isPlay < 1) {
			return;
		}

		SetProgressF(persent);
		nowPersent = (int)persent;
	}

    public void UpdateProgress(int persent)
    {
		UpdateProgressF(persent);
	}

    public void UpdateProgressPlus(int plus)
    {
		if(isPlay < 1) {
			return;
		}

		nowPersent += plus;
		
		if(nowPersent > 100) {
			nowPersent = 100;
		}

		SetProgress(nowPersent);
	}

    public void SetProgressF(float persent)
    {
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

    public loading_root      s_inst;

    bool                    endfl = false;
    int 					isPlay = 0;
    public int 				nowPersent = 0;
}
