/*
 * Screen for raising a character's tokusei level by spending relics. SetLelicInfo stores the
 * character ID and level, looks up the tokusei data through the card's personality, fills the
 * relic counts and labels, and sets the run button. OnClickPropertyUp shows a mask that blocks
 * input, plays the effect, and starts _PropertyUp. That coroutine runs the tokuseigrow request
 * through EndPoints; on success it applies the returned JSON and waits for the effect, otherwise
 * it shows the error dialog and waits for it. Its callback then refreshes the screen at the new
 * level and hides the mask.
 */
using UnityEngine;
using System.Collections;
using System;

public class window_property : MonoBehaviour {
	public UILabel m_nowLv = null;
	public UILabel m_upLv = null;
	public relic_root m_needRelic = null;
	public relic_root m_hasRelic = null;
	public UIButton m_execPropertyUp;
	public TweenCtrl2 m_execFX;
	public GameObject m_mask;

	string _cID = "";					// 対象キャラのID
	int _tLV = 0;						// 対象キャラのトクセイ現在レベル
	TokuseiInfo _tokuseiInfo = null;	// 対象キャラのトクセイ情報
	bool isOK = false;					// 強化が成功したかどうか

	void OnDestroy() {
		m_nowLv = null;
		m_upLv = null;
		m_needRelic = null;
		m_hasRelic = null;
		m_execPropertyUp = null;
		m_execFX = null;
		m_mask = null;
	}

	// Use this for initialization
	void Start () {
		m_mask.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	}

	// トクセイの強化を実行
	IEnumerator _PropertyUp(Action act){
		int st = 0;
		string txt = "";
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.tokuseigrow(_cID), (_st,_txt)=>{st=_st; txt=_txt;}));
		// A status of 0 means success; txt then holds the JSON that ParamWatcher and TeamInfo take
		// in.
		if(st==0){
			isOK = true;
			if(m_execFX!=null){
				m_execFX.Play(1);
				SEADMan.Play("team_card_kyoukasuccess01", 0, SEADMan.soundType.ETC);
			}
			// 強化情報の反映
			ParamWatcher.SetData(txt);
			// チーム情報のパラメータ再設定
			yield return StartCoroutine(TeamInfo.s_inst._reinit_persona(Boomlagoon.JSON.JSONObject.Parse(txt), _cID));
			// 演出終了を確認する
			if(m_execFX!=null){
				while(m_execFX.IsExec()){
					yield return null;
				}
			}
		}
		else{
			isOK = false;
			MsgDlgCore.TextData dat = ErrDlg.FindSAErr(st);
			if(dat!=null){
				bool waitDlg = true;
				ErrDlg.Open(
					dat,
					(ret)=>{waitDlg=false;},
					true
				);
				// Waits for the dialog to close, so the callback runs only after the user
				// dismisses the error.
				while(waitDlg){
					yield return null;
				}
			}
		}
		// The callback runs on success and on failure alike, so the mask is always hidden again.
		act();
		yield return null;
	}
	// トクセイの強化ボタンをクリック
	public void OnClickPropertyUp(){
		m_mask.SetActive(true);
		isOK = false;
		if(m_execFX!=null){
			m_execFX.Play(0);
		}
		StartCoroutine(_PropertyUp(()=>{
			if(isOK){
				// If the next level equals the second growth level, that level is skipped: with
				// _tLV 4 and m_growLv[1] 5, the screen shows level 6.
				int tLv = _tLV + 1;
				// レベルが1近くになるものをケース分けして再表示する
				if(_tokuseiInfo!=null && _tokuseiInfo.m_param.Length>=2 && _tokuseiInfo.m_growLv[1]==tLv){
					tLv++;
				}
				SetLelicInfo(_cID, tLv, true);
			}
			m_mask.SetActive(false);
		}));
	}
	// マスクに使ってます(押せないようにするために配置してるだけです)
	public void OnClickMask(){
	}

	// トクセイ強化画面初期化
	public void SetLelicInfo(string cID, int tokuseiLv, bool isOpen=false)
	{
		_cID = cID;
		_tLV = tokuseiLv;

		// キャラIDからキャラ名を取得し、キャラ名からパーソナリティ情報を取得
		PersonalityInfo aPI = PersonalityInfo.Find(Character_CardDetail.SelectIDInfo.cname);
        // Cleared first so a character with no personality found does not keep the last
        // character's tokusei data; then the level labels are set but the button is left
        // unchanged.
        _tokuseiInfo = null;
		if (aPI != null)
		{
			//tokuseiIDからトクセイ情報構造体へのポインタを取得する
			_tokuseiInfo = TokuseiInfo.Find(aPI.m_tokuseiId);
		}
		
		//遺物にあったものを表示
		m_needRelic.dispNextCounts(_tokuseiInfo, tokuseiLv, property_window.s_tokuseiGrowItemSets);
		
		m_hasRelic.dispHasCounts();

		m_upLv.text = string.Empty;
		m_nowLv.text = string.Empty + tokuseiLv;
		if(_tokuseiInfo!=null){
			if(isOpen){
				// 現在のレベルの値を反映させる
				Character_CardDetail.SelectIDInfo.inst.UpdateNowTokuseiLv(null, _tokuseiInfo, tokuseiLv);
				// わかりにくいのでトクセイが開くタイミングになればパラメータを再設定する
				if(tokuseiLv==(_tokuseiInfo.m_growLv[1]+1)){
					Character_CardDetail.SelectIDInfo.inst.PlayTGProperty(null, 31);
				}
			}
			bool isMax = false;
			// Past m_growLvMax the "up" label repeats the current level and the button is
			// disabled.
			if(tokuseiLv+1>_tokuseiInfo.m_growLvMax){
				isMax = true;
				m_upLv.color = new Color(255,0,0);
				m_upLv.text = string.Empty + tokuseiLv;
			}
			else{
				m_upLv.color = new Color(255,255,0);
				m_upLv.text = string.Empty + (tokuseiLv+1);
			}
			if(!isMax && relic_root.isCanUp()){
				// When the screen is refreshed after a level-up, the button is not turned back on
				// here; it stays in whatever state it was already in.
				if(!isOpen){
					m_execPropertyUp.isEnabled = true;
				}
			}
			else{
				m_execPropertyUp.isEnabled = false;
			}
		}
	}

}
