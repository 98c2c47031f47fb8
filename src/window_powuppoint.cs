/*
 * Lets the user choose a target level to raise to, paying with points and "sion" in PPM_POINT mode
 * or with sion only (the item's point times the level) in PPM_ITEM mode. Callers fill the static
 * fields (max level, experience, points, sion, persona type, mode, item) before the window is
 * enabled. OnEnable resets the target to the current level and sets which buttons work. UpCore,
 * DownCore and OnClickMaxlv move s_powerUpAbsoluteLv, then call sionUpdate, pointUpdate or
 * itemUpdate to recompute the cost and refresh labels. To decide whether "up" stays usable, the
 * code raises the level by one, asks those helpers whether it is affordable, then lowers it again.
 */
using UnityEngine;

public class window_powuppoint : MonoBehaviour {

	//レベルの減少増大ボタンの参照
	public UIButton m_down;
	public UIButton m_up;

	public UIButton m_max;
	//次へ進むボタン
	public UIButton m_yes;
	public UIButton m_no;

	public UILabel m_afterpoint;
	public UILabel m_beforepoint;

	public UILabel m_afterlevel;
	public UILabel m_beforlevel;

	public UILabel m_sion;
	public UILabel m_needsion;

	public UILabel m_exchangeItem;

    public UILabel m_useItem;


	//どのくらい押しっぱなしにしたら連射モードになるかの設定
	//デフォルトは0.5
	public float longPressTime = 0.5f;
	
	//最大レベル
	public static int s_maxLv;
	//今の取得済みポイント
	public static int s_nowExp;
	//現在強化しようとしているレベル
	public static int s_powerUpAbsoluteLv;

	//使用けんさつポイント
	public static int s_nowPoint;
	//けんさつポイント
	public static int s_nowSion;

	//ペルソナの種類
	public static PersonalityInfo.PersonaType s_personaType;

	public enum PowupPointMode {
		PPM_POINT,
		PPM_ITEM,
	}

	public static PowupPointMode s_PowupPointMode = PowupPointMode.PPM_POINT;

	public static int s_compositePrice;

	//アイテム式強化時に選んだ合成ボタンの果子が入る
	public static exchange_button s_exchangeItem;

	//ボタンがおされているかどうか
	bool isClick = false;
	//ボタンがいつまで押され続けたらか
	bool isLongPress = false;
	//ボタンが押されたときの時間
	float pressStartTime;
	// 押されているボタンの番号(0:レベルアップ, 1:レベルダウン, -1:なし)
	int bono = -1;

	/// <summary>
	/// Points needed for the current target level; pointUpdate sets it and the "after" label shows
	/// the remainder.
	/// </summary>
	int usepoint = 0;
	/// <summary>
	/// Sion cost of the last level checked. A probe with no label update still overwrites it.
	/// </summary>
	int needsion = 0;

	int nowLv;

	void OnDestroy() {
		m_down = null;
		m_up = null;
		m_max = null;
		m_yes = null;
		m_no = null;
		m_afterpoint = null;
		m_beforepoint = null;
		m_afterlevel = null;
		m_beforlevel = null;
		m_sion = null;
		m_needsion = null;
		m_exchangeItem = null;
        m_useItem = null;
	}

	// Use this for initialization
	void Awake () {
		//名前等の値を空文字列に初期化
		if(m_afterpoint!=null){
			m_afterpoint.text = string.Empty; 
		}
		if(m_beforepoint!=null){
			m_beforepoint.text = string.Empty; 
		}
		if(m_afterlevel!=null){
			m_afterlevel.text = string.Empty; 
		}
		if(m_beforlevel!=null){
			m_beforlevel.text = string.Empty; 
		}
		if(m_sion!=null){
			m_sion.text = string.Empty; 
		}
		if(m_needsion!=null){
			m_needsion.text = string.Empty; 
		}
	}

	// Use this for initialization
	void Start () {
	}

	void OnEnable(){
		//レベルボタン表示更新

		//使い終わったらusepointを0にもどす。
		s_powerUpAbsoluteLv = getNowLv();
		usepoint = 0;

		switch(s_PowupPointMode){
		case PowupPointMode.PPM_POINT:
			needsion = 0;
			if(m_sion != null){
				m_sion.text = string.Empty + s_nowSion;
			}
			if(m_needsion != null){
				m_needsion.text = string.Empty + needsion;
			}
			break;
			
		case PowupPointMode.PPM_ITEM:
			// getNowLv is 1 in item mode, so this is the cost of a single level. If even that
			// can't be paid, the level drops to 0 and needsion becomes 0, which disables up and
			// max below.
			needsion = s_exchangeItem.point * s_powerUpAbsoluteLv;
			if(s_nowSion< needsion){
				s_powerUpAbsoluteLv = 0;
				needsion = 0;
			}
			if(m_sion != null){
				m_sion.text = string.Empty + s_nowSion;
			}
			if(m_needsion != null){
				m_needsion.text = string.Empty + (s_nowSion - needsion);
			}

			break;
		}

		if(m_beforlevel != null){
			m_beforlevel.text = string.Empty + s_powerUpAbsoluteLv;
		}
		if(m_afterlevel != null){
			m_afterlevel.text = string.Empty + s_powerUpAbsoluteLv;
		}
		
		if(m_beforepoint != null){
			// Points are shown divided by 10 with integer division: 1234 shows as "123 pt".
			m_beforepoint.text = string.Empty + (s_nowPoint / 10) +" pt";
		}
		if(m_afterpoint != null){
			m_afterpoint.text = string.Empty + ((s_nowPoint - usepoint) / 10) +" pt";
		}

		// Down and confirm start disabled because the target equals the current level when the
		// window opens.
		m_down.isEnabled = false;
		m_yes.isEnabled = false;
		m_up.isEnabled = true;
		m_max.isEnabled = true;

		//レベルが最大ならレベルアップボタン、最大レベルボタンを押せないようにする
		switch(s_PowupPointMode){
		case PowupPointMode.PPM_POINT:
			//レベルが最大ならボタンを無効にする
			if(getNowLv() == s_maxLv){
				m_up.isEnabled = false;
				m_max.isEnabled = false;
			}
			else{
				s_powerUpAbsoluteLv ++;
				if(sionUpdate(false) == true || pointUpdate(false) == true){
					m_up.isEnabled = false;
					m_max.isEnabled = false;
				}
				s_powerUpAbsoluteLv--;
			}
			break;
		
		case PowupPointMode.PPM_ITEM:
			if(m_exchangeItem != null && s_exchangeItem != null){
				m_exchangeItem.text = string.Empty + s_exchangeItem.m_name.text;
			}

            //収録物名もここで更新する
            if (m_useItem != null && s_exchangeItem != null)
            {
                m_useItem.text =  string.Empty + s_exchangeItem.m_itemName.text;
            }

			if(needsion == 0){
				m_up.isEnabled = false;
				m_max.isEnabled = false;
			}
			else{
				s_powerUpAbsoluteLv ++;
				if(itemUpdate(false) == true){
					m_up.isEnabled = false;
					m_max.isEnabled = false;
				}
				s_powerUpAbsoluteLv--;
				
				// In item mode confirm is usable at once, since level 1 itself already has a cost.
				m_yes.isEnabled = true;
			}
			break;
		}	
	}

	void OnDisable(){
	}

	//指定したレベルになったときにけんさつポイントが足りるかどうか
	//強化レベル最大値を吸収できるレベルになるようにする
	public static int getMaxLvAtHasSion(int maxLv){
		// In PPM_ITEM mode it skips the search and returns 0.
		int t_lv = 0;
		switch(s_PowupPointMode){
		case PowupPointMode.PPM_POINT:
			t_lv = getNowLv();
			// Walks up from the current level and stops at the first level whose sion cost is more
			// than s_nowSion; the decrement then gives the last affordable level. With current
			// level 3 and level 7 the first too costly, it returns 6. If the loop never breaks,
			// t_lv ends at maxLv+1 and the result is maxLv.
			for(; t_lv <= maxLv; t_lv++){
				int t_diffLv = PersonalityInfo.GetLvDifferenceToNeedPoint(s_nowExp, t_lv, s_personaType);
				int t_needSion = PersonalityInfo.GetLvDifferenceToNeedSion(t_diffLv, s_personaType);

				if(t_needSion > s_nowSion){
					break;
				}
			}
			t_lv--;

			break;
			
		case PowupPointMode.PPM_ITEM:

			break;
		}
		return t_lv;
	}

	//指定したレベルになったときにポイントが足りるかどうか
	//強化レベル最大値を吸収できるレベルになるようにする
	public static int getMaxLvAtHasPoint(int maxLv){

		int t_lv = 0;
		//					消費ポイント				関係なし
		switch(s_PowupPointMode){
		case PowupPointMode.PPM_POINT:
			t_lv = getNowLv();
			// Same search as getMaxLvAtHasSion, but it compares the point cost with s_nowPoint.
			for(; t_lv <= maxLv; t_lv++){
				int t_diffLv = PersonalityInfo.GetLvDifferenceToNeedPoint(s_nowExp, t_lv, s_personaType);
				if(t_diffLv > s_nowPoint){
					break;
				}
			}
			t_lv--;
			break;
			
		case PowupPointMode.PPM_ITEM:
			break;
		}
		return t_lv;
	}

	//この画面から強化できるレベルを計算する（最大値）
	// 				強化現在レベル取得時				強化現在レベル取得時					強化現在レベル取得時
	// 				ポイント消費		強化レベル最大値	消費ポイント	強化レベル最大値		関係なし			強化レベル最大値
	//ここからここは最大レベルの計算まで
	public static int getMaxLv(){
		int t_maxLv = getMaxLvAtHasSion(s_maxLv);
		int t_nowMaxLv = getMaxLvAtHasPoint(s_maxLv);

		// The reachable level is the lower of the two limits, because both resources have to be
		// paid.
		return (t_maxLv < t_nowMaxLv) ? t_maxLv : t_nowMaxLv;
	}

	//経験値から現在のレベルを取得する(1レベルにするのに必要な経験値は0になっている)
	public static int getNowLv(){
		// 				強化現在レベル取得時
		//				ポイント消費		関係なし
		int t_lv = 0;
		switch(s_PowupPointMode){
		case PowupPointMode.PPM_POINT:

			switch(s_personaType){
			// Persona types other than these three leave the level at 0.
			case PersonalityInfo.PersonaType.Expup:
				t_lv = ParamWatcher.mst_lvup_persona_array.GetLvInExp(s_nowExp, 1);
				break;
				
			case PersonalityInfo.PersonaType.Speedup:
				t_lv = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(s_nowExp, 1);
				break;
				
			case PersonalityInfo.PersonaType.Skilup:
				t_lv = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp(s_nowExp, 1);
				break;
			}
			break;
			
		case PowupPointMode.PPM_ITEM:
			t_lv = 1;
			break;
		}
		return t_lv;
	}

	//レベルによるけんさつポイントの取得
	private bool itemUpdate(bool textUpdate = true){
		// Cost grows linearly: item point 5 at level 4 gives 20. The max-level check applies only
		// in this mode.
		needsion = s_exchangeItem.point * s_powerUpAbsoluteLv;
		//消費けんさつポイント増加計算
		if (needsion > s_nowSion || s_powerUpAbsoluteLv > s_maxLv){
			//増やしたレベルにするのに必要なけんさつポイントより所持している数が少なかったらtrueを返す。
			//レベルを上げるボタとを押せなくする
			return true;
		}
		
		if(textUpdate == true && m_needsion != null){
			m_needsion.text = string.Empty + (s_nowSion - needsion);
		}
		return false;
	}

	//レベルによるけんさつポイントの取得
	private bool sionUpdate(bool textUpdate = true){
		int t_diffLv = PersonalityInfo.GetLvDifferenceToNeedPoint(s_nowExp, s_powerUpAbsoluteLv, s_personaType);

		needsion = PersonalityInfo.GetLvDifferenceToNeedSion(t_diffLv, s_personaType);

		if (needsion > s_nowSion){
			//増やしたレベルにするのに必要なけんさつポイントより所持している数が少なかったらtrueを返す。
			//レベルを上げるボタとを押せなくする
			return true;
		}

		if(textUpdate == true && m_needsion != null){
			// Unlike item mode, this label shows the cost itself, not the sion left.
			m_needsion.text = string.Empty + needsion;
		}
		return false;
	}

	//レベルによるけんさつポイントの取得
	private bool pointUpdate(bool textUpdate = true){
		//消費ポイント増加計算
		usepoint = PersonalityInfo.GetLvDifferenceToNeedPoint(s_nowExp, s_powerUpAbsoluteLv, s_personaType);

		if (usepoint > s_nowPoint){
			//増やしたレベルにするのに必要なポイントよりけんさつポイントが少なかったらtrueを返す。
			//レベルを上げるボタンを押せなくする
			return true;
		}

		if(textUpdate == true && m_afterpoint != null){
			m_afterpoint.text = string.Empty + ((s_nowPoint - usepoint) / 10) +" pt";
		}
		return false;
	}

	void Update() {

		// After the button is held for longPressTime, the timer restarts and repeat mode begins.
		if(longPressTime >= 0 && isClick == true && isLongPress == false && Time.time - pressStartTime > longPressTime){
			pressStartTime = Time.time;
			isLongPress = true;
		}
		// In repeat mode each step comes at least 0.1 s after the last; bono picks up or down.
		if (isLongPress == true && Time.time - pressStartTime > 0.1f){
			//isLongPressがtrueなら1フレームに2回呼ばれることもある
			switch(bono){
			case 0:
				UpCore();
				break;
			case 1:
				DownCore();
				break;
			}
			pressStartTime = Time.time;
		}
	}

	public void OnPressUplv()
	{
		bono = 0;
		pressStartTime = Time.time;
		isClick = true;
	}

	private void UpCore()
	{
		int t_maxLv;
		int t_nowMaxLv;
		int t_lv = s_powerUpAbsoluteLv;
		s_powerUpAbsoluteLv++;
		
		//最大レベルを超えないように補正
		s_powerUpAbsoluteLv = (int)((s_powerUpAbsoluteLv >= s_maxLv)?s_maxLv:s_powerUpAbsoluteLv);
		
		//					強化レベル最大値取得		強化レベル最大値取得	強化現在レベル取得時
		//					ポイント消費				関係なし
		switch(s_PowupPointMode){
		case PowupPointMode.PPM_POINT:
			t_maxLv = getMaxLvAtHasSion(s_powerUpAbsoluteLv);
			t_nowMaxLv = getMaxLvAtHasPoint(s_powerUpAbsoluteLv);
			
			// Searching only up to the new target means a single step can't go further than one
			// level. If that level can't be afforded, the result stays below it.
			s_powerUpAbsoluteLv = (t_maxLv < t_nowMaxLv) ? t_maxLv : t_nowMaxLv;
			
			if(sionUpdate() == false){
				//ポイントが足りていたら
				if(pointUpdate())
				{
				}
			}
			if(m_afterlevel != null){
				m_afterlevel.text = string.Empty + s_powerUpAbsoluteLv;
			}
			
			//最大レベルを超えていないかチェック
			if(s_powerUpAbsoluteLv < s_maxLv){
				s_powerUpAbsoluteLv ++;
				if(sionUpdate(false) == true || pointUpdate(false) == true){
					m_up.isEnabled = false;
					m_max.isEnabled = false;
				}
				s_powerUpAbsoluteLv--;
			}
			else{
				m_up.isEnabled = false;
				m_max.isEnabled = false;
			}
			break;
			
		case PowupPointMode.PPM_ITEM:
			
			// Item mode keeps the increment as it is; whether the next level can be paid is
			// settled by the check below, which disables up and max.
			if(itemUpdate() == false){
			}
			if(m_afterlevel != null){
				m_afterlevel.text = string.Empty + s_powerUpAbsoluteLv;
			}

			//最大レベルを超えていないかチェック
			if(s_powerUpAbsoluteLv < s_maxLv){
				s_powerUpAbsoluteLv ++;
				if(itemUpdate(false) == true){
					m_up.isEnabled = false;
					m_max.isEnabled = false;
				}
				s_powerUpAbsoluteLv--;
			}
			else{
				m_up.isEnabled = false;
				m_max.isEnabled = false;
			}
			break;
		}
		
		// Down, confirm and the sound only happen when the level actually rose. At the maximum the
		// clamp keeps it the same, so nothing plays.
		if (s_powerUpAbsoluteLv> t_lv){
			m_down.isEnabled = true;
			m_yes.isEnabled = true;
			SEADMan.Play("sys_choice",0,SEADMan.soundType.ETC);
		}
	}

	private void DownCore()
	{
		int t_lv = s_powerUpAbsoluteLv;

		s_powerUpAbsoluteLv--;
		switch(s_PowupPointMode){
		case PowupPointMode.PPM_POINT:
			// The target can't go below the current level. Reaching it disables down and, in point
			// mode, confirm as well.
			if (s_powerUpAbsoluteLv<=getNowLv()){
				s_powerUpAbsoluteLv = getNowLv();
				m_down.isEnabled = false;
				m_yes.isEnabled = false;
			}
			if(sionUpdate() == false){
				if(pointUpdate()){
				}
			}
			if(m_afterlevel != null){
				m_afterlevel.text = string.Empty + s_powerUpAbsoluteLv;
			}
			break;
			
		case PowupPointMode.PPM_ITEM:
			if (s_powerUpAbsoluteLv <= getNowLv()){
				s_powerUpAbsoluteLv = getNowLv();
				m_down.isEnabled = false;
			}
		
			if(itemUpdate() == false){
			}
			if(m_afterlevel != null){
				m_afterlevel.text = string.Empty + s_powerUpAbsoluteLv;
			}
			break;
		}
		

		// Up and max turn back on only when the level actually fell.
		if (s_powerUpAbsoluteLv < t_lv){
			m_up.isEnabled = true;
			m_max.isEnabled = true;
			SEADMan.Play("sys_choice",0,SEADMan.soundType.ETC);
		}
		else{
		}
	}

	public void OnReleaseUplv()
	{
		//長押しではないならの処理
		if(isLongPress == false){
			UpCore();
		}
		isLongPress = false;
		isClick = false;
		bono = -1;
	}

	public void OnPressDownlv()
	{
		bono = 1;
		pressStartTime = Time.time;
		isClick = true;
	}

	public void OnReleaseDownlv()
	{
		//長押しではないならの処理
		if(isLongPress == false){
			DownCore();
		}
		isLongPress = false;
		isClick = false;
		bono = -1;
	}

	public void OnClickMaxlv()
	{
		int t_maxLv;
		int t_nowMaxLv;
		int t_lv = s_powerUpAbsoluteLv;

		m_up.isEnabled = false;
		m_max.isEnabled = false;

		//					強化レベル最大値取得		強化レベル最大値取得	強化現在レベル取得時
		//					ポイント消費			関係なし
		switch(s_PowupPointMode){
		case PowupPointMode.PPM_POINT:
			t_maxLv = getMaxLvAtHasSion(s_maxLv);
			t_nowMaxLv = getMaxLvAtHasPoint(s_maxLv);
			
			s_powerUpAbsoluteLv = (t_maxLv < t_nowMaxLv) ? t_maxLv : t_nowMaxLv;
			
			if(sionUpdate() == false){
				if(pointUpdate()){
				}
			}
			if(m_afterlevel != null){
				m_afterlevel.text = string.Empty + s_powerUpAbsoluteLv;
			}
			break;
			
		case PowupPointMode.PPM_ITEM:
			s_powerUpAbsoluteLv = s_maxLv;
			// Walks down from s_maxLv until itemUpdate accepts a level, never going below the
			// starting level. With item point 5, sion 23 and start 1, it stops at 4 (cost 20).
			while(s_powerUpAbsoluteLv > t_lv && itemUpdate(false) == true){
				s_powerUpAbsoluteLv--;
			}
			
			if(itemUpdate() == false){
			}
			if(m_afterlevel != null){
				m_afterlevel.text = string.Empty + s_powerUpAbsoluteLv;
			}
			break;
		}
		if (s_powerUpAbsoluteLv > t_lv){
			m_down.isEnabled = true;
			m_yes.isEnabled = true;
			SEADMan.Play("sys_choice",0,SEADMan.soundType.ETC);
		}
	}
}
