/*
 * Drives the relay window. In, Disp and Out start tween groups and set a mode, and Update watches
 * the child tweens to return to idle or, after Out, destroy the window. Button handlers record the
 * first choice in relayResult, which callers read and can clear with OnClickReset, and
 * set_bp_status fills the BP labels and bar.
 */
using UnityEngine;
using System;

public class BattleRelayDlg : MonoBehaviour
{
	public enum Result
	{
		NEUTRAL = 0,
		CONTINUE,
		RETIRE,

		BP_SELECT,
		BP_RELOAD,
		CLOSE,

		YES,
		NO,
	}

	public UISprite m_bp_bar;
	public UILabel m_bp_value01;
	public UILabel m_bp_value02;
	public UILabel m_bp_txt;

	public enum OpenMode
	{
		OpenIn,
		OpenDisp,
		OpenOut,
	}
	/// <summary>
	/// 0 is idle; In and Disp both store 1, which Update clears once tweens stop; Out stores 2,
	/// after which Update destroys the object.
	/// </summary>
	private int m_mode;
	private TweenCtrl[] m_tweens;
	[NonSerialized]
	private Result m_relayResult;
	public Result relayResult
	{
		get { return m_relayResult; }
	}

	void OnDestroy()
	{
		m_bp_bar = null;
		m_bp_value01 = null;
		m_bp_value02 = null;
		m_bp_txt = null;
	}

	void Awake()
	{
		m_mode = 0;
		m_relayResult = Result.NEUTRAL;

		if (m_bp_bar != null) {
			m_bp_bar.fillAmount = 1.0f;
		}

		if (m_bp_value01 != null) {
			m_bp_value01.text = "999";
		}

		if (m_bp_value02 != null) {
			m_bp_value02.text = "999";
		}
	}

	void Start()
	{
		// Collected once here, so tweens added later are not watched, and IsPlaying reports false
		// until Start has run.
		m_tweens = gameObject.GetComponentsInChildren<TweenCtrl>();
	}

	void Update()
	{
		if (m_mode != 0) {
			if (IsPlaying() == false) {
				if (m_mode == 1) {
					m_mode = 0;
				}
				else if (m_mode == (int)OpenMode.OpenOut) {
					m_mode = 0;
					Destroy(gameObject);
				}
			}
		}
	}

	public void set_bp_status(int bp, int bpMax, int bpNeed)
	{
		if (m_bp_value01 != null) {
			m_bp_value01.text = bp.ToString();
			// A value above the maximum turns green, e.g. 120 of 100.
			m_bp_value01.color = (bp <= bpMax)
								? Color.white
								: Color.green;
		}

		if (m_bp_value02 != null) {
			m_bp_value02.text = bpMax.ToString();
		}

		if (m_bp_bar != null) {
			// The bar is capped at full: 30 of 60 fills half, 80 of 60 fills it all.
			m_bp_bar.fillAmount = (bp >= bpMax)
								? 1.0f
								: ((float)bp / bpMax);
		}

		if (m_bp_txt != null) {
			// The label's current text serves as the format pattern for the needed BP.
			m_bp_txt.text = string.Format(m_bp_txt.text, bpNeed);
		}
	}

	public void In()
	{
		m_mode = 1;
		gameObject.SetActive(true);

		BUtil.PlayTweensInChildren(gameObject, 1);
		SEADMan.Play("sys_window_open");
	}

	public void Out()
	{
		m_mode = (int)OpenMode.OpenOut;
		BUtil.PlayTweensInChildren(gameObject, 0);
		SEADMan.Play("sys_window_close");
	}

	public void Disp()
	{
		m_mode = (int)OpenMode.OpenDisp;
		BUtil.PlayTweensInChildren(gameObject, 2);
	}

	public bool IsPlaying()
	{
		if (m_tweens != null) {

			foreach (TweenCtrl tw in m_tweens) {
				if (tw.IsExec() == true) {
					return true;
				}
			}
		}

		return false;
	}

	public void OnClickReset()
	{
		m_relayResult = Result.NEUTRAL;
	}

	public void OnClickContinue()
	{
		// Each click handler sets a result only from NEUTRAL, so the first click wins until
		// OnClickReset.
		if (m_relayResult == Result.NEUTRAL) {
			m_relayResult = Result.CONTINUE;
		}
	}

	public void OnClickRetire()
	{
		if (m_relayResult == Result.NEUTRAL) {
			m_relayResult = Result.RETIRE;
		}
	}

	public void OnClickBpSelect()
	{
		if (m_relayResult == Result.NEUTRAL) {
			m_relayResult = Result.BP_SELECT;
		}
	}

	public void OnClickBpReload()
	{
		if (m_relayResult == Result.NEUTRAL) {
			m_relayResult = Result.BP_RELOAD;
		}
	}

	public void OnClickClose()
	{
		if (m_relayResult == Result.NEUTRAL) {
			m_relayResult = Result.CLOSE;
		}
	}

	public void OnClickYes()
	{
		if (m_relayResult == Result.NEUTRAL) {
			m_relayResult = Result.YES;
		}
	}

	public void OnClickNo()
	{
		if (m_relayResult == Result.NEUTRAL) {
			m_relayResult = Result.NO;
		}
	}
}
