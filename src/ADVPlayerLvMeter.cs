/*
 * Animates the player's experience meter after a gain. Update steps through ph once per frame: it
 * counts the bar and labels up from exp0 to exp1, shows a level-up effect if the level changed,
 * and lists any changed BP/CP maximums. It then waits for a tap and hides. SetValue must run
 * before StartCounter, since only SetValue loads exp0, exp1 and the starting level. Callers poll
 * IsExec until the hide tween has finished.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ADVPlayerLvMeter : MonoBehaviour {

	public UIPanel panel;
	public GameObject prefLvUp;
	public UISprite sprBar;
	public UILabel labGetExp;
	public UILabel labTotalExp;
	public UILabel labLevel;
	public UILabel labNextExp;
	public UILabel labNextExpTitle;
	public UILabel labPayerName;
	public TweenCtrl twcTouch;

	public TweenCtrl twCtrl;

	/// <summary>
	/// lv is the level last produced by SetExp; lv0 is the level at the starting total, which
	/// LevelUp compares against.
	/// </summary>
	protected int lv, lv0;
	protected double exp0, exp1;
	private double rest;
	private bool isExec;

	private float countUpTime;
	private float tc;
	private float delay_time = 0.2f;
	private float delay_tc;

	private GameObject goef;
	protected int ph;
	protected bool bTouch;

	public TWCSoundCtrlIDs twcsnd;

	[System.Serializable]
	public class bcpmax {
		public TweenCtrl2 twc2;
		public UILabel before;
		public UILabel after;
	}

	public bcpmax[] maxBCP;
	public String beforeFormat = String.Empty;

	virtual protected void OnDestroy() {
		panel = null;
		prefLvUp = null;
		labGetExp = null;
		labTotalExp = null;
		labLevel = null;
		labNextExp = null;
		labNextExpTitle = null;
		labPayerName = null;
		twCtrl = null;

		goef = null;

		twcsnd = null;

		if (maxBCP != null) {
			for (int i = 0; i < maxBCP.Length; ++i) {
				maxBCP[i].twc2 = null;
				maxBCP[i].before = null;
				maxBCP[i].after = null;
				maxBCP[i] = null;
			}
			maxBCP = null;
		}

		beforeFormat = null;
	}

	// Use this for initialization
	virtual protected void Awake () {
		isExec = false;
		goef = null;
	}
	
	virtual protected void Start () {
	
	}
	
	// Update is called once per frame
	virtual protected void Update () {
		switch (ph) {
		case 1:	// アニメ終了待ち
			if (!twCtrl.IsExec()) {
				ph = 10;
			}
			break;
		case 10:	// 一拍おく
			delay_tc -= Time.deltaTime;
			if (delay_tc <= 0.0f) {
				// Only the whole parts are compared, so with no gain, or less than one full point,
				// the count-up and its sound are skipped.
				if ((int)exp0 != (int)exp1) {
					twcsnd.PlaySound(1);
					++ph;
				} else {
					ph = 20;
				}
			}
			break;
		case 11:	// 操作開始
			{
				tc += Time.deltaTime;
				// Linear progress: with countUpTime 2 and tc 0.5, x is 0.25, so exp0 100 and exp1
				// 300 show 150.
				float x = tc / countUpTime;
				if (x >= 1.0f) {
					twcsnd.PlaySound(0);
					x = 1.0f;
				}
				double ex = exp0 + (exp1 - exp0) * x;
				SetExp(ex);
				if (x >= 1.0f) {
					// Runs after the final value is shown, so SetExp has already left the new
					// level in lv.
					this.LevelUp();
					ph = 20;
				}
			}
			break;
		case 20:
			// A level-up effect holds this phase until goef compares equal to null, which Unity
			// also reports once that object is destroyed.
			if (goef == null) {
				int idx = 0;
				string[] dxx = {"dMax_bp", "dMax_cp"};
				string[] xx = {"max_bp", "max_cp"};
				string[] bcp_s = {"BP", "CP"};
				// Only changed maximums fill maxBCP, in order. For example, max_cp 50 with dMax_cp
				// 5 puts 45 and 50 in slot 0.
				for (int i = 0; i < 2; ++i) {
					int dx = (int)ParamWatcher.player.GetNumber(dxx[i]);
					if (dx == 0) continue;

					int x = (int)ParamWatcher.player.GetNumber(xx[i]);
					maxBCP[idx].before.text = String.Format(beforeFormat, bcp_s[i], x - dx);
					maxBCP[idx].after.text = string.Empty + x;
					maxBCP[idx].twc2.Play(1);
					++idx;
				}
				twcTouch.Play(2);
				++ph;
			}
			// Reset every frame here, so the tap wait needs a fresh press and then a release.
			bTouch = false;
			break;
		case 21:	// タッチ待ち
			if (bTouch) {
				if (Input.GetMouseButtonUp(0)) {
					twcTouch.Play(0);
					Disp(false);
					ph = 50;
				}
			} else if (Input.GetMouseButtonDown(0)) {
				bTouch = true;
			}
			break;
		case 50:	// エンド
			if (!twCtrl.IsExec()) {
				ph = 0;
				isExec = false;
			}
			break;
		}
	}

	virtual public void SetValue() {
		// The gain is subtracted to get the starting total: exp 1200 with dExp 200 starts the bar
		// at 1000.
		exp0 = ParamWatcher.player.GetNumber("exp") - ParamWatcher.player.GetNumber("dExp");
		exp1 = ParamWatcher.player.GetNumber("exp");
		// lv is zeroed because CulcFillAmountPlayer takes it by ref; the level it leaves there
		// becomes lv0.
		lv = 0;
		SetExp(exp0);
		lv0 = lv;

		labGetExp.text = string.Empty + (int)ParamWatcher.player.GetNumber("dExp");
		labPayerName.text = ParamWatcher.player.GetString("nickname");
	}

	virtual public void SetExp(double exp) {
		sprBar.fillAmount = (float)ParamWatcher.CulcFillAmountPlayer(ref lv, exp, out rest);
		labTotalExp.text = string.Empty + (int)Math.Floor(exp);
		labLevel.text = string.Empty + lv;
		labNextExp.text = string.Empty + (int)Math.Floor(rest);

		// The next-exp labels are hidden once lv reaches the cap, which is 60 unless settings give
		// max_player_lv.
		int maxLv = 60;
		double d;
		if (ParamWatcher.settings.TryGetNumber("max_player_lv", out d)) {
			maxLv = (int)d;
		}

		labNextExp.gameObject.SetActive(lv < maxLv);
		labNextExpTitle.gameObject.SetActive(lv < maxLv);
	}

	virtual public void Disp(bool on) {
		if (on) {
			twCtrl.Play(1);
		} else {
			twCtrl.Play(3);
		}
	}

	virtual public void StartCounter(float time) {
		isExec = true;
		countUpTime = time;
		tc = 0.0f;
		delay_tc = delay_time;
		ph = 1;
		this.Disp(true);
	}

	virtual public bool IsExec() {
		return isExec;
	}

	virtual public void LevelUp() {
		if (lv0 == lv) {
			return;
		}

		isExec = true;
		this.goef = (GameObject)Instantiate(this.prefLvUp);
		Vector3 pos = this.goef.transform.localPosition;
		Quaternion q = this.goef.transform.localRotation;
		Vector3 s = this.goef.transform.localScale;

		// Setting parent keeps the world pose, so the prefab's local values are put back to lay
		// the effect out under panel.
		this.goef.transform.parent = this.panel.transform;
		this.goef.transform.localPosition = pos;
		this.goef.transform.localRotation = q;
		this.goef.transform.localScale = s;

		EffectAttach[] eflst = this.goef.GetComponentsInChildren<EffectAttach>();

		foreach (EffectAttach e in eflst) {
			e.Play(false, null);
		}
		this.goef.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver);	

	}

}
