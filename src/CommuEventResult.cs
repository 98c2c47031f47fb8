/*
 * Shows the collaboration point result after an event. StartResult reads the player's holding of
 * the event's point item and the rewarded counts grouped by extstr, rewinds the running total by
 * those rewards, then sets the phase to 1. Update then runs a phase machine: it loads the item
 * icon, builds the result UI under panel, adds one list entry per reward group, adds a chance-time
 * entry when chance time is on, waits for an ADV click, plays tween group 3, and finally invokes
 * the completion callback and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System;

[System.Serializable]
public class CommuEventResult : MonoBehaviour {

	public UIPanel panel;		//表示対象のパネル
	public GameObject event_root;	//演出prefab
	public GameObject touch_screen;	//タッチ受付prefab

	private string pointitem = string.Empty;						//コラボポイント
	private List<string> pointlst_str = new List<string>();		//入手コラボポイントのリスト(順番)
	private Dictionary<string, int> pointdic = new Dictionary<string, int>();	//同上(コラボポイント種類名,枚数)
	private List<BattleEventResultUI_Item>imlst = new List<BattleEventResultUI_Item>();	//リストアイテム管理リスト
	/// <summary>
	/// AddItem divides each reward by this and shows it on the chance-time entry; Start may replace
	/// it.
	/// </summary>
	private float ctmul = (float)1.5;	//チャンスタイム倍率

	private Action cbact;	//完了通知関数

	private GameObject go;	//現在シーンで表示中のゲームオブジェクト
	private GameObject go_touch;	//現在シーンで表示中のスクリーンタッチオブジェクト

	private Texture2D icontex;	//コラボユニットアイコン用テクスチャ
	private BattleEventResultUI berUI;	//表示中のUIコンポーネント
	/// <summary>
	/// point0 sums rewards as received and point1 sums them after chance-time division; total0 is
	/// the holding after rewards, while total1 starts at total0 minus all rewards and grows as
	/// entries are added.
	/// </summary>
	private int point0;			//表示用ポイントカウント(初期値)
	private int point1;			//表示用ポイントカウント(通常時ポイント)
	private int total0;			//表示用totalカウント(初期値)
	private int total1;			//表示用totalカウント(通常時のみポイント分)
	private JSONObject pointitem_jo;	//コラボポイント情報モデル
	private int ph;				//フェーズ
	private TweenCtrl twcRoot;		//root TweenCtrl
	private TweenCtrl twcPoint;		//target Count TweenCtrl
	private TweenCtrl twcTotal;		//total Count TweenCtrl
	private float tc;			//タイミング制御時間計測
	private int idx;			//リストデータ管理index
    [HideInInspector] public ADVCtrl adv;

	void OnDestroy() {
		panel = null;
		event_root = null;
		touch_screen = null;

		cbact = null;
		
		go = null;
		go_touch = null;
		
		icontex = null;
		berUI = null;
		pointlst_str.Clear();
		pointlst_str = null;
		pointdic.Clear();
		pointdic = null;
		imlst.Clear();
		imlst = null;
		twcRoot = null;
		twcPoint = null;
		twcTotal = null;
        adv = null;
		Resources.UnloadUnusedAssets();
	}

	void Start(){
		double n;
		if (ParamWatcher.settings.TryGetNumber ("chancetime_bonus", out n)) {
			// A chancetime_bonus of 150 yields 1.5.
			ctmul = (float)(n / 100.0);
		}
	}

	void Update () {
		// ph stays 0 until StartResult sets it to 1, so nothing runs before then; phases 2 to 4
		// only wait for loadIcon to finish.
		switch (ph) {
		case 1:
			ph++;
			// The callback jumps to phase 5 once loading ends, with or without a texture.
			StartCoroutine(loadIcon (()=>{ph=5;}));
			break;
		case 5:
			go = (GameObject)Instantiate(event_root);
			// Local position, rotation and scale are saved and restored around the reparent
			// because assigning transform.parent keeps the world transform and changes the local
			// values.
			Vector3 v1 = go.transform.localPosition;
			Quaternion q1 = go.transform.localRotation;
			Vector3 s1 = go.transform.localScale;
			go.transform.parent = panel.transform;
			go.transform.localScale = s1;
			go.transform.localRotation = q1;
			go.transform.localPosition = v1;

			berUI = go.GetComponent<BattleEventResultUI>();
			twcRoot = go.GetComponent<TweenCtrl>();
			twcPoint = berUI.m_targetCountLabel.GetComponent<TweenCtrl>();
			twcTotal = berUI.m_totalCountLabel.GetComponent<TweenCtrl>();
			berUI.m_targetIcon.mainTexture = icontex;
			string str = string.Empty;
			if (pointitem_jo != null) {
				pointitem_jo.TryGetString ("name", out str);
			}
			berUI.m_targetNameLabel.text = str;
			str = string.Empty;
			if (CommuSelCtrl3.eventInfo2 != null) {
				CommuSelCtrl3.eventInfo2.TryGetString ("target_unit", out str);
			}
			berUI.m_targetUnitLabel.text = str;
			// The counters open at point1, still zero here, and total1, the holding minus this
			// result's rewards, and rise as entries are added.
			berUI.m_targetCountLabel.text = string.Empty + point1;
			twcPoint.Play ();
			berUI.m_totalCountLabel.text = string.Empty + total1;
			twcTotal.Play ();
			twcRoot.Play();
			ph++;
			break;
		case 6:
			// Waits for the root tween to finish, then holds 0.5 seconds before listing.
			if (!twcRoot.IsExec ()) {
				tc = (float)0;
				ph++;
			}
			break;
		case 7:
			tc += Time.deltaTime;
			if (tc > (float)0.5) {
				idx = 0;
				ph = 10;
			}
			break;
		case 10:
			// Adds one entry per reward group, 0.1 seconds apart; pointdic and pointlst_str hold
			// the same keys, so idx walks the ordered list.
			if (pointdic.Count > idx) {
				AddItem ();
				tc = (float)0;
				ph++;
			}else{
				ph = 20;
			}
			break;
		case 11:
			tc += Time.deltaTime;
			if(tc > (float)0.1){
				ph = 10;
			}
			break;
		case 20:
			// With chance time on, one more entry follows after 0.4 seconds; AddItem sees idx
			// equal to the group count and builds the multiplier entry.
			if (ADVCtrl.isChanceTime != 0) {
				tc = (float)0;
				ph++;
			} else {
				ph = 30;
			}
			break;
		case 21:
			tc += Time.deltaTime;
			if(tc > (float)0.4){
				AddItem ();
				ph = 30;
			}
			break;
		case 30:
			ph++;
			go_touch = (GameObject)Instantiate (touch_screen);
			Quaternion q3 = go_touch.transform.localRotation;
			Vector3 s3 = go_touch.transform.localScale;
			go_touch.transform.parent = berUI.m_position_touch;
			go_touch.transform.localScale = s3;
			go_touch.transform.localRotation = q3;
			go_touch.transform.localPosition = Vector3.zero;
			go_touch.SendMessage("PlayGroup", 2,SendMessageOptions.DontRequireReceiver);

            // 戦利品蓄積を考慮しスキップボタンをでなくする
            adv.nextBtn.bDisp = false;
			// The skip button stays hidden until the player clicks, and the click moves the
			// machine to phase 40.
			adv.ClickFunc(()=>{ph = 40;});
			break;
		case 40:
            // スキップボタン出現
            adv.nextBtn.bDisp = true;

			// Phase 41 waits for tween group 3 to finish before destroying the result UI.
			twcRoot.Play(3);
			ph++;
			break;
		case 41:
			if (!twcRoot.IsExec()){
                Destroy(go);
				go = null;
				ph++;
			}
			break;
		case 42:
			if(cbact != null){
				cbact();
			}
			// ph moves to 43, which no case handles, so the callback runs only once.
			Destroy(this.gameObject);
			ph++;
			break;
		}
	}

	//コラボユニットアイコン読み込み
	IEnumerator loadIcon(Action act){
		icontex = null;
		string asset;
		// icontex stays null when there is no item model or no non-empty assetname; act runs in
		// every case.
		if ((pointitem_jo != null)&&pointitem_jo.TryGetString ("assetname", out asset)&&(!string.IsNullOrEmpty(asset))) {
			yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<Texture2D> (asset));
			icontex = (SceneLoader.s_inst.loadedAsset as Texture2D);
		}
		act ();
	}


	//演出開始
	public void StartResult(Action act){
		// ph stays 0 until this is called; a missing item master entry gives a null model, leaving
		// the name label empty and the icon unset.
		pointitem = CommuSelCtrl3.eventInfo.GetString ("point_mst_item_id");
		if (!ParamWatcher.mst_item_array.TryGetObject (pointitem, out pointitem_jo)) {
			pointitem_jo = null;
		}
		//データの加減算
		//(1)プレイヤー総保有数チェック
		foreach (JSONValue jv1 in ParamWatcher.player ["items"].Array) {
			if(jv1.Obj.GetString("mst_item_id") == pointitem){
				// If several item records match, the last one wins.
				total0 = total1 = (int)jv1.Obj.GetNumber("count");
			}
		}
		//(2)リザルト獲得数チェック
		foreach (JSONValue jv2 in ParamWatcher.rewards) {
			if(jv2.Obj.GetString("name") == pointitem){
				string sub = jv2.Obj.GetString("extstr");
		        // Rewards under the same extstr merge: 3 and 2 under one key give a single entry
		        // of 5, kept in first-seen order.
		        if (!pointdic.ContainsKey (sub)) {
					pointlst_str.Add (sub);
		            pointdic.Add (sub, (int)jv2.Obj.GetNumber("count"));
		        }else{
		            pointdic[sub] += (int)jv2.Obj.GetNumber("count");
		        }
			}
		}

		//(3)総保有数修正
		foreach (string s in pointlst_str) {
			// Subtracting every reward leaves total1 at the holding before this result, e.g. 100
			// held with rewards 5 and 3 gives 92.
			total1 -= pointdic [s];
		}
		ph = 1;
		cbact = act;	//完了通知関数更新
	}

	// リストエントリ作成
	private void AddItem(){
		GameObject element = (GameObject)Instantiate (berUI.m_itemPrefab);	//子タンク
		element.name = idx.ToString("000");
		Vector3 v1 = element.transform.localPosition;
		Quaternion q1 = element.transform.localRotation;
		Vector3 s1 = element.transform.localScale;
		element.transform.parent = berUI.m_grid.transform;
		element.transform.localScale = s1;
		element.transform.localRotation = q1;
		element.transform.localPosition = v1;
		
		// The scroll offset is content height minus panel height, clamped at 0 when the content
		// still fits, so the newest entry at the bottom comes into view.
		element.GetComponentInChildren<TweenCtrl>().Play(1);
		berUI.m_scrollView.ResetPosition ();
		
		berUI.m_grid.Reposition ();
		Vector3 v2 = new Vector3 (0f, 0f, 0f);
		v2.y = berUI.m_scrollView.bounds.size.y - berUI.m_scrollView.panel.height;
		if (v2.y < 0) {
			v2.y = 0;
		}
		berUI.m_scrollView.MoveRelative(v2);

		//タンクに表示内容記述
		if (idx < pointlst_str.Count) {
			string key = pointlst_str[idx];
			int value = pointdic[key];
			BattleEventResultUI_Item itm = element.GetComponent<BattleEventResultUI_Item>();
			imlst.Add (itm);
			itm.m_nameLabel[0].text = key;
			// point0 keeps the full reward while point1 and total1 get the value shown.
			point0 += value;
			if(ADVCtrl.isChanceTime != 0){
				//チャンスタイム倍率時、ぞろ目の場合のケタ落ち丸める(チャンスタイム0-100、ぞろ目でも必ず+1が入る)
				int v0 = Mathf.CeilToInt((float)value / ctmul);
				int vf = Mathf.FloorToInt((float)(value + 1) / ctmul);
				if(v0 == vf){
					value = v0;
				}else{
					value = Mathf.FloorToInt((float)value / ctmul);
				}
			}
			itm.m_countLabel[0].text = string.Empty + value;
			itm.m_countLabel[0].gameObject.SendMessage("PlayGroup",1,SendMessageOptions.DontRequireReceiver);
			point1 += value;
			total1 += value;
			berUI.m_targetCountLabel.text = string.Empty + point1;
			berUI.m_totalCountLabel.text = string.Empty + total1;
			idx++;
		} else {
			//チャンスタイム

			BattleEventResultUI_Item itm = element.GetComponent<BattleEventResultUI_Item>();
			itm.m_nameLabel[1].text = "チャンスタイム";
			itm.m_countLabel[1].text = "X" + ctmul;
			itm.m_countLabel[1].gameObject.SendMessage("PlayGroup",1,SendMessageOptions.DontRequireReceiver);

			//全タンクのポイント表記修正
			for(int i=0;i<pointlst_str.Count;i++){
				int value = pointdic[pointlst_str[i]];
				imlst[i].m_countLabel[0].text = string.Empty + value;
			}
			//累積ポイント表記設定
			berUI.m_targetCountLabel.text = string.Empty + point0;
			berUI.m_totalCountLabel.text = string.Empty + total0;
		}
	}
}
