/*
 * Shows a unit card with an optional effect chosen by ID. Awake indexes the serialised effect
 * lists by ID and hides them all. Disp turns on the matching effect and starts the Card loading
 * coroutine, and when that finishes it plays tween group 1 and runs the caller's action. Undisp
 * plays tween group 3, and IsExec lets callers poll the tweens. Dest resets the transform, frees
 * the card texture and hides the effect that Disp recorded.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;
using System.Collections.Generic;

[Serializable()]
public class ADVCardV2 : MonoBehaviour
{
	//#登録時エフェクト変更
	//エフェクトのデータ
	[Serializable]
	public class CardV2EFData {
		/// <summary>
		/// This is the dictionary key, matched against the efstr passed to Disp.
		/// </summary>
		public string id;
		public Transform[] trans;
	}
	//エフェクト
	public CardV2EFData[] cardV2Effect;
	//オブジェクトが使用する場合はここに紐づける
	public GameObject cardV2Top;
	//辞書をここに保存する
	private Dictionary<string, Transform[]> dicCardV2Ef = new Dictionary<string, Transform[]>();
	//表示中のエフェクトID
	private string cardV2EfID = string.Empty;

	/// <summary>
	/// オブジェクトを破棄
	/// </summary>
	void OnDestroy() {
		//オブジェクトを明確にする
		cardV2Top = null;
		//データを明確にする
		cardV2Effect = null;
		dicCardV2Ef.Clear();
		dicCardV2Ef = null;
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Awake
	/// </summary>
	private void Awake() {
		//エフェクトの辞書化
		foreach (var dat in cardV2Effect) {
			//辞書に組み込む
			dicCardV2Ef.Add(dat.id, dat.trans);
			foreach (var t in dat.trans) {
				//非アクティブにする
				t.gameObject.SetActive(false);
			}
		}
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Disp
	/// </summary>
	/// <param name="pid">ユニットのID</param>
	/// <param name="lv">ユニットのレベル</param>
	/// <param name="spdlv">速度レベル</param>
	/// <param name="efstr">エフェクトの文字列</param>
	/// <param name="markstr">マーク文字列</param>
	/// <param name="act">アクションが登録された場合</param>
	public void Disp(string pid, int lv, int spdlv, string efstr, string markstr, Action act) {
		//エフェクトのファイル名がある場合
		if (string.IsNullOrEmpty(efstr) == false) {
			//保存する
			cardV2EfID = efstr;
			//エフェクトがあるかどうか
			Transform[] trfArray;
			// An ID with no entry is still stored, so Dest looks it up again and finds nothing. An
			// empty efstr leaves the previous ID in place until Dest clears it.
			if(dicCardV2Ef.TryGetValue(cardV2EfID, out trfArray)) {
				//エフェクトがあるなら
				foreach (var trans in trfArray) {
					//アクティブにする
					trans.gameObject.SetActive(true);
				}
			}
		}

		//ツイーンコントローラを取得する
		var tc = cardV2Top.GetComponent<TweenCtrl2>();
		//ツイーンコントローラを取得する
		tc.GetCtrls();

		//読み込むユニットのブーストを取得する
		int pow = ParamWatcher.GetPersonaBoost(pid, lv);

		//コルーチンで管理する
		this.StartCoroutine(CardInit(pid, spdlv, lv, pow, markstr, 
			()=>{

			//ツイーンコントローラを取得する
			tc = cardV2Top.GetComponent<TweenCtrl2>();
			//ツイーンを再生する
			tc.PlayGroup(1);

			//外部からのアクション処理
			act();
	        
	    }));

	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// CardInit
	/// </summary>
	System.Collections.IEnumerator CardInit(string pid, int spd, int lv, int pow, string str, Action act)
	{
		//Cardのコンポーネントを取得する
		var _cd = cardV2Top.GetComponent<Card>();

		//登録時か判定する
		bool isNew = str == "new";
		// The mark string works as follows: "new" marks a newly registered card, "composite" and
		// "exchange" set the composite flag with their own action types, and "sale" sets only an
		// action type. Any other value hides the mark image.
		bool isCompostite = false;
		//合成化判定処理
		RewardInfo.AutoActioin ActionType = RewardInfo.AutoActioin.None;
		if (str == "composite") {
			isCompostite = true;
			ActionType = RewardInfo.AutoActioin.Composite;
		}
		if (str == "sale") {
			ActionType = RewardInfo.AutoActioin.Sale;
		}
		if (str == "exchange") {
			isCompostite = true;
			ActionType = RewardInfo.AutoActioin.PointExchange;
		}
		// isCompostite is set only together with a non-None action, so this test reduces to isNew
		// or a recognised action string.
		if (isNew || isCompostite || ActionType != RewardInfo.AutoActioin.None) {

			//画像のオブジェクトを活性にする
			_cd.m_new.enabled = true;
			//マークの文字列を表示する
			_cd.SetNewSpriteName(isNew, isCompostite, ActionType, Card.ThumbTypeClass.ThumbType.MID);
		} else {
			//画像のオブジェクトを非活性にする
			_cd.m_new.enabled = false;
		}

		// The card's own loading coroutine must finish first, then one more frame passes before
		// the callback plays the tween and runs the caller's action.
		yield return this.StartCoroutine(_cd.InitSync2(pid, spd, lv, pow, -1, Card.ThumbTypeClass.ThumbType.MID));
		yield return 0;	// 1frameまつ

		//アクションを発動する
		act();

	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Undisp
	/// </summary>
	public void Undisp() {

		//ツイーンコントローラを取得する
		TweenCtrl2 tc = cardV2Top.GetComponent<TweenCtrl2>();

		//ツイーンを再生する
		tc.PlayGroup(3);
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// IsExec
	/// </summary>
	public bool IsExec() {

		//ツイーンコントローラを取得する
		TweenCtrl2 tc = cardV2Top.GetComponent<TweenCtrl2>();
		// Callers can poll this after Disp or Undisp to wait for the tween group to finish.
		return tc.IsExec();
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Dest
	/// </summary>
	public void Dest() {
		//ADVCardV2の位置回転拡縮を初期化
		transform.localPosition = Vector3.zero;
		// The local pose is reset so the next Disp starts from the prefab's neutral placement.
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		//プレハブを取得する
		Card _cd = cardV2Top.GetComponent<Card>();
		//破棄する
		_cd.destroyTexture();
		// This runs after destroyTexture so that assets left without references can be unloaded.
		Resources.UnloadUnusedAssets();

		//エフェクトがあるかどうか
		Transform[] trfArray;
		// This uses the ID saved by the last Disp. The ID is cleared below, so a second Dest hides
		// nothing.
		if (dicCardV2Ef.TryGetValue(cardV2EfID, out trfArray)) {
			//エフェクトがあるなら
			foreach (var trans in trfArray) {
				//非アクティブにする
				trans.gameObject.SetActive(false);
			}
		}
		//前回表示したエフェクトの名前を削除
		cardV2EfID = string.Empty;
		//NEWイメージを非表示
		_cd.m_new.enabled = false;
	}

}
