/*
 * Animates a character's experience gain and level-up as a phase machine driven by Update. SetJSON
 * loads the gained experience and the old and new stats, leaving exp at the value before the
 * reward. StartCounter opens the first dialog and sets phase 10. Update then waits a short delay,
 * counts exp up over the given duration and waits for NEXT. If the level changed, it shows the
 * second dialog and a level-up effect, waits for the effect object to disappear and for NEXT
 * again, then returns to 0. IsExec stays true until that point.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

[Serializable()]
public class ADVCharaLvMeter : MonoBehaviour
{
	//=========================================================================
	// メンバ変数
	//=========================================================================
	// 表示要素
	public UISprite sprBar;
	public UILabel labLv;
	public UILabel labMaxLv;
	public GameObject prefLvUp;
	public GameObject dialog1;
	public GameObject dialog2;

	public UILabel labExp;
	public UILabel labGetExp;
	public UILabel labNextLv;
	public UILabel labNextLvTitle;

	public UILabel labHp0;
	public UILabel labHp1;
	public UILabel labAtk0;
	public UILabel labAtk1;
	public UILabel labDef0;
	public UILabel labDef1;
	public UILabel labSpd0;
	public UILabel labSpd1;

	// NEXT ボタン
	[HideInInspector]
	public ADVNextBtn nextBtn;
	[HideInInspector]
	public UIPanel c3Panel;

	// 内部変数
	float tc;
	float dur;
	float delay_time = 0.25f;	// ディレイタイム

	// フェーズ
	int ph;

	// 表示するパラメータ
	[HideInInspector]
	public int lv;
	[HideInInspector]
	public double exp;
	double rest;
	int reward;

	/// <summary>
	/// Snapshot taken in phase 10: exp is interpolated from exp0, and a difference from lv0
	/// triggers the level-up dialog.
	/// </summary>
	int lv0;
	double exp0;

	GameObject goef;

	public TWCSoundCtrlIDs twcsnd;
		
	/// <summary>
	/// オブジェクトを破棄
	/// </summary>
	void OnDestroy() {
		//明確にする
		sprBar = null;
		labLv = null;
		labMaxLv = null;
		prefLvUp = null;
		dialog1 = null;
		dialog2 = null;
		labExp = null;
		labGetExp = null;
		labNextLv = null;
		labNextLvTitle = null;
		labHp0 = null;
		labHp1 = null;
		labAtk0 = null;
		labAtk1 = null;
		labDef0 = null;
		labDef1 = null;
		labSpd0 = null;
		labSpd1 = null;
		nextBtn = null;
		c3Panel = null;
		goef = null;
		twcsnd = null;
	}

	//=========================================================================
	// unityイベント
	//=========================================================================
	//-------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake() {
		dialog1.SetActive(false);
		dialog2.SetActive(false);
		lv = 1;
		labNextLv.gameObject.SetActive(false);
		labNextLvTitle.gameObject.SetActive(false);
	}

	//-------------------------------------------------------------
	/// <summary>
	/// フレーム更新
	/// </summary>
	void Update() {
		switch (ph) {
		case 10:
			tc = 0;
			lv0 = lv;
			exp0 = exp;
			ph++;
			break;

		case 11:
			tc += Time.deltaTime;
			if (tc >= delay_time) {
				if (reward != 0) {
					// The count-up sound plays only when there is experience to add.
					twcsnd.PlaySound(1);
                }
				tc = 0f;
				ph++;
			}
			break;
		case 12:
			// 加算
			tc += Time.deltaTime;
			// Clamping tc to dur makes the last frame set exp to exactly exp0 + reward.
			if (tc >= dur) {
				tc = dur;
				nextBtn.On((UnityEngine.Object obj) => {
					nextBtn.Off();
					ph = 16;	// NEXT ボタンが押されたらレベルアップ確認
				});
				twcsnd.PlaySound(0);
				ph = 15;
            }
			// For example, with exp0 100, reward 50 and dur 2 s, after 0.5 s exp is 112.5.
			// UpdateDispExp can raise lv as exp passes a threshold.
			exp = tc / dur * reward + exp0;
			UpdateDispExp();
			break;

		case 16:
			dialog1.SetActive(false);
			if (lv != lv0) {
				dialog2.SetActive(true);

				// Setting parent keeps the world pose, so the clone's local position, rotation and
				// scale are saved and restored to keep the prefab's layout relative to the panel.
				goef = GameObject.Instantiate(prefLvUp) as GameObject;
				Vector3 old_pos = goef.transform.localPosition;
				Quaternion old_rot = goef.transform.localRotation;
				Vector3 old_scl = goef.transform.localScale;
				goef.transform.parent = c3Panel.transform;
				goef.transform.localPosition = old_pos;
				goef.transform.localRotation = old_rot;
				goef.transform.localScale = old_scl;
				EffectAttach[] eas = goef.GetComponentsInChildren<EffectAttach>();
				foreach(EffectAttach ea in eas) {
					ea.Play(false, null);
				}
				goef.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver);
				ph = 20;
			} else {
				ph = 0;
			}
			break;
		case 20:
			// Phase 20 waits until goef reads as null, which happens once the effect object has
			// been destroyed, before offering NEXT.
			if (goef == null) {
				nextBtn.On((UnityEngine.Object obj) => {
					nextBtn.Off();
					ph = 22;	// NEXT ボタンが押されたらダイアログを閉じる
				});
				ph = 21;
			}
			break;

		case 22:
			dialog2.SetActive(false);
			ph = 0;
			break;
		}
	}

	//=========================================================================
	// パブリック関数
	//=========================================================================
	//-------------------------------------------------------------
	/// <summary>
	/// JSON からパラメータを設定
	/// </summary>
	public void SetJSON(JSONObject jo) {
		// chara_exp already includes the reward, so the count starts from the earlier value:
		// chara_exp 1200 with dChara_exp 200 starts at 1000.
		reward = (int)jo.GetNumber("dChara_exp");
		labGetExp.text = "+" + reward;
		exp = jo.GetNumber("chara_exp") - reward;

		{
			int hp = (int)jo.GetNumber("hp");
			labHp1.text = "" + hp;
			// Each stat shows its new value and its old value recovered from the delta, for
			// example hp 530 with dHp 30 shows 500 and 530.
			labHp0.text = "" + ((int)hp - (int)jo.GetNumber("dHp"));
		}

		{
			int atk = (int)jo.GetNumber("atk");
			labAtk1.text = "" + atk;
			labAtk0.text = "" + ((int)atk - (int)jo.GetNumber("dAtk"));
		}

		{
			int def = (int)jo.GetNumber("def");
			labDef1.text = "" + def;
			labDef0.text = "" + ((int)def - (int)jo.GetNumber("dDef"));
		}

		{
			int spd = (int)jo.GetNumber("spd");
			labSpd1.text = "" + spd;
			labSpd0.text = "" + ((int)spd - (int)jo.GetNumber("dSpd"));
		}

		UpdateDispExp();
	}

	//-------------------------------------------------------------
	/// <summary>
	/// カウンター開始
	/// </summary>
	public void StartCounter(float time) {
		dialog1.SetActive(true);
		dur = time;
		ph = 10;
	}

	//-------------------------------------------------------------
	/// <summary>
	/// 実行中か
	/// </summary>
	public bool IsExec() {
		return (ph != 0);
	}

	//-------------------------------------------------------------
	/// <summary>
	/// 経験値表示の更新
	/// </summary>
	public void UpdateDispExp() {
		// Exp と NextLv を更新
		sprBar.fillAmount = (float)ParamWatcher.CulcFillAmountChar(ref lv, exp, out rest);
		labExp.text = "" + (int)Math.Floor(exp);
		labNextLv.text = "" + (int)Math.Floor(rest);
		labLv.text = "" + lv;

		// 60 is used when settings has no max_chara_lv.
		int maxLv = 60;
		//一時変数
		double tmp_MaxLv;
		//最大値を取得する
		if ( ParamWatcher.settings.TryGetNumber("max_chara_lv", out tmp_MaxLv))
		{
			maxLv = (int)tmp_MaxLv;
		}
		labMaxLv.text = "" + maxLv;

		// At or above the maximum level, the next-level value and its title are hidden.
		labNextLv.gameObject.SetActive((lv < maxLv));
		labNextLvTitle.gameObject.SetActive((lv < maxLv));
	}

	private void DispParams2() {
	}

	private void DispClear() {
	}
}
