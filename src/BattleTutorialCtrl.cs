/*
 * Registers battle tutorial commands into ADVCmds.cmdDic and carries them out on the running
 * battle. Each command reads its arguments from ADVCmds.jsonCmd and acts on BattleCtrl2.s_inst or
 * on a character looked up by position id. Commands that wait install ADVCore.waitFunc, a
 * predicate that stays true until its condition is met, and return false. Several commands call
 * ADVCore.ExecJSCallBackFalse when an argument or character is missing, and those with callBack
 * set write results into ADVCore.writer2.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleTutorialCtrl : MonoBehaviour {
	void OnDestroy () {
	}
	void Awake () {
	}
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	//最後に呼ばれる
	void LateUpdate()
	{
	}


	private class CmdTbl {
		public string m_name;
		public ADVCmds.CmdFunc m_func;
		public CmdTbl(string name, ADVCmds.CmdFunc func){ m_name = name; m_func = func; }
		~CmdTbl(){ }
	};
	/// <summary>
	/// A fresh table is built on each call, and AddCmds and RemoveCmds both read it, so every name
	/// added is also the one removed.
	/// </summary>
	private CmdTbl[] GetCmdTbl(){
		CmdTbl[] funcTable = new CmdTbl[]{
			new CmdTbl("ttWaitTouch", CmdFunc_ttWaitTouch)
			, new CmdTbl("ttWaitGauge", CmdFunc_ttWaitGauge)
			, new CmdTbl("ttWaitAction", CmdFunc_ttWaitAction)
			, new CmdTbl("ttWaitMultiAction", CmdFunc_ttWaitMultiAction)
			, new CmdTbl("ttWaitDead", CmdFunc_ttWaitDead)
			, new CmdTbl("ttPause", CmdFunc_ttPause)
			, new CmdTbl("ttTouchOk", CmdFunc_ttTouchOk)
			, new CmdTbl("ttCharaTouchMode", CmdFunc_ttCharaTouchMode)
			, new CmdTbl("ttUseSpecialMagic", CmdFunc_ttUseSpecialMagic)
			, new CmdTbl("ttSpGauge", CmdFunc_ttSpGauge)
			, new CmdTbl("ttGetSpGauge", CmdFunc_ttGetSpGauge)
			, new CmdTbl("ttGetGauge", CmdFunc_ttGetGauge)
			, new CmdTbl("ttSetGauge", CmdFunc_ttSetGauge)
			, new CmdTbl("ttPauseChara", CmdFunc_ttPauseChara)
			, new CmdTbl("ttCharaLifeMode", CmdFunc_ttCharaLifeMode)
			, new CmdTbl("ttCharaDamageFilter", CmdFunc_ttCharaDamageFilter)
			, new CmdTbl("ttDoSkill", CmdFunc_ttDoSkill)
		};
		return funcTable;
	}


	//登録
	public void AddCmds(){
		// Adds every table entry to the shared ADVCmds.cmdDic under its script name.
		var funcTbl = GetCmdTbl();
		if (funcTbl!= null) {
			foreach (var cmd in funcTbl) {
				ADVCmds.cmdDic.Add(cmd.m_name, cmd.m_func);
			}
		}
	}
	//解放
	public void RemoveCmds(){
		var funcTbl = GetCmdTbl();
		if (funcTbl!= null) {
			foreach (var cmd in funcTbl) {
				ADVCmds.cmdDic.Remove (cmd.m_name);
			}
		}
	}

	//コマンドテーブルからシナリオから呼ばれるコマンドを設定
	//@ret false:msg continue(no wait) true:wait msg
	public bool CmdFunc_ttWaitGauge()
	{
		// Waits while the character's active-time ratio is below value: with value 0.5, a ratio of
		// 0.3 keeps waiting and 0.5 ends it. A missing pos, character or value signals failure and
		// returns true, and a null s_inst returns true silently.
		string pos;
		if (ADVCmds.jsonCmd.TryGetString ("pos", out pos)) {
			if (BattleCtrl2.s_inst != null) {
				var cc = BattleCtrl2.s_inst.GetCharacterByPosId (pos);
				if (cc != null) {
					double percent = 0;
					if (ADVCmds.jsonCmd.TryGetNumber ("value", out percent)) {
						ADVCore.waitFunc = delegate
						{
							var lche = cc.GetActiveTimeRatio();
							return (lche < percent);
						};
						return false;
					} else {
						ADVCore.ExecJSCallBackFalse ();
					}
				} else {
					ADVCore.ExecJSCallBackFalse ();
				}
			}
		} else {
			ADVCore.ExecJSCallBackFalse ();
		}
		return true;
	}


	/// <summary>
	/// Snapshots one touch counter and waits until it grows. Mode mono uses solo touches, serial
	/// uses link touches, special uses special uses, and anything else uses all touches. With
	/// m_cntTouch at 3 when the command runs, the wait holds at 3 and ends at 4.
	/// </summary>
	public bool CmdFunc_ttWaitTouch()
	{
		CharCtrl2 cc = null;
		string pos;
		//character
		string mode = string.Empty;	//mono or

		ADVCmds.jsonCmd.TryGetString ("mode", out mode);
		if (ADVCmds.jsonCmd.TryGetString ("pos", out pos)) {
			if (BattleCtrl2.s_inst != null) {
				cc = BattleCtrl2.s_inst.GetCharacterByPosId (pos);
				if (cc != null) {
					if (mode == "mono") {
						var touchCnt = cc.m_cntSoloTouch;
						ADVCore.waitFunc = delegate{
							return (cc.m_cntSoloTouch <= touchCnt);
						};
					} else if (mode == "serial") {
						var touchCnt = cc.m_cntLinkTouch;
						ADVCore.waitFunc = delegate{
							return (cc.m_cntLinkTouch <= touchCnt);
						};
					} else if (mode == "special") {
						var touchCnt = cc.m_cntSpecial;
						ADVCore.waitFunc = delegate{
							return (cc.m_cntSpecial <= touchCnt);
						};
					} else {
						var touchCnt = cc.m_cntTouch;
						ADVCore.waitFunc = delegate{
							return (cc.m_cntTouch <= touchCnt);
						};
					}
					return false;
				}
			}
		}

		//指定がないときはどのキャラでもOK
		if (cc == null) {
			BattleCtrl2.s_inst.SetWaitTouchAnyone (mode);
			{
				ADVCore.waitFunc = delegate
				{
					return (BattleCtrl2.s_inst.GetWaitTouchAnyone () != CharCtrl2.ActionType.None);
				};
				return false;
			}
		} else {
			return true;	//非ポーズなので待たない
		}
	}

	//TTポーズのON/OFF
	public bool CmdFunc_ttTouchOk()
	{
		string pos;
		if (ADVCmds.jsonCmd.TryGetString ("pos", out pos)) {
			if (BattleCtrl2.s_inst != null) {
				var cc = BattleCtrl2.s_inst.GetCharacterByPosId (pos);
				if (cc != null) {
					bool touch;
					// A missing touch flag leaves the character unchanged and signals no failure.
					if (ADVCmds.jsonCmd.TryGetBoolean ("touch", out touch)) {
						cc.SetTouchOk (touch);
					}
				} else {
					ADVCore.ExecJSCallBackFalse ();
				}
			}
		} else {
			ADVCore.ExecJSCallBackFalse ();
		}

		return true;
	}

	public bool CmdFunc_ttCharaTouchMode()
	{
		string mode;
		if (ADVCmds.jsonCmd.TryGetString ("mode", out mode)) {
			// The mode string is passed on as is, and nothing happens if the key is missing.
			BattleCtrl2.s_inst.SetCharaTouchMode (mode);
		}

		return true;
	}

	public bool CmdFunc_ttWaitAction()
	{
		//指定位置
		string pos;
		if (ADVCmds.jsonCmd.TryGetString ("pos", out pos)) {
			if (BattleCtrl2.s_inst != null) {
				var cc = BattleCtrl2.s_inst.GetCharacterByPosId (pos);
				if (cc != null) {
					string mode = string.Empty;
					if (ADVCmds.jsonCmd.TryGetString ("mode", out mode)) {

					}
					// The mode string becomes the ActionType the character waits for. The wait
					// lasts while its tutorialActionWait is not None.
					CharCtrl2.ActionType type = CharCtrl2.GetActionTypeByStr (mode);
					cc.SetTutorialActionWait (type, null);

					//終わるまで待つ
					ADVCore.waitFunc = delegate
					{
						return cc.tutorialActionWait != CharCtrl2.ActionType.None;
					};
					return false;
				} else {
					ADVCore.ExecJSCallBackFalse ();
				}
			}
		}
		return true;
	}

	//モードの文字列のいづれかを待つ
	public bool CmdFunc_ttWaitMultiAction()
	{
		// Waits for the next recorded action by any character, after resetting the record so an
		// earlier action cannot end the wait at once. With callBack true, the acting characters'
		// position ids and the action type go into writer2 and the record is destroyed; otherwise
		// the record stays.
		bool cb;
		ADVCmds.jsonCmd.TryGetBoolean ("callBack", out cb);

		//再初期化
		BattleCtrl2.s_inst.InitLastActionDataForTutorial();

		//終わるまで待つ
		//@ret にアクションしたキャラとアクションしたタイプが入る
		ADVCore.waitFunc = delegate
		{
			var lastActionData = BattleCtrl2.s_inst.GetLastActionDataForTutorial ();
			if (lastActionData != null && lastActionData.m_initialized) {
				if (cb) {
					Boomlagoon.JSON.JSONArray jsons = new Boomlagoon.JSON.JSONArray ();
					foreach (var cc in lastActionData.m_exe) {
						jsons.Add (cc.posId);
					}
					ADVCore.writer2.Add ("pos", jsons);
					ADVCore.writer2.Add ("mode", CharCtrl2.GetActionTypeStr (lastActionData.m_type));

					BattleCtrl2.s_inst.DestroyLastActionDataForTutorial();
				}
				return false;
			}

			return true;
		};
		return false;	//これがfalseであればポーズしない
	}

	//指定キャラが死ぬまで待つ
	public bool CmdFunc_ttWaitDead()
	{
		//指定がない場合は未対応
		string pos;
		// Waits while the named character is alive. With no pos it returns true and signals no
		// failure.
		if (ADVCmds.jsonCmd.TryGetString ("pos", out pos)) {
			if (BattleCtrl2.s_inst != null) {
				var cc = BattleCtrl2.s_inst.GetCharacterByPosId (pos);
				if (cc != null) {
					ADVCore.waitFunc = delegate
					{
						return !cc.IsDead();
					};
					return false;
				} else {
					ADVCore.ExecJSCallBackFalse ();
				}
			}
		} else {
		}
		return true;
	}

	public bool CmdFunc_ttGuideCursor()
	{
		bool disp = false;
		if (ADVCmds.jsonCmd.TryGetBoolean ("disp", out disp) && disp) {
			double x, y;
			if (ADVCmds.jsonCmd.TryGetNumber ("x", out x) && ADVCmds.jsonCmd.TryGetNumber ("y", out y)) {

			}
		} else {
		}

		return true;
	}

	public bool CmdFunc_ttPause()
	{
		bool pause;
		if (ADVCmds.jsonCmd.TryGetBoolean ("pause", out pause)) {
			BattleCtrl2.SetPauseKey (pause, "ADV CmdFunc_ttPause");
		}
		return true;
	}

	//スペシャルゲージを制御
	public bool CmdFunc_ttSpGauge()
	{
		// value is narrowed from double to float before it sets the special gauge.
		double value = 0;
		if (ADVCmds.jsonCmd.TryGetNumber ("value", out value)) {
			//設定
			BattleCtrl2.s_inst.SetSpGaugeForTutorial ((float)value);
		}
		return true;
	}
	//スペシャルゲージを返却
	public bool CmdFunc_ttGetSpGauge()
	{
		bool cb;
		ADVCmds.jsonCmd.TryGetBoolean ("callBack", out cb);
		if (cb) {
			// Written only when the script asks for a callback.
			ADVCore.writer2.Add ("value", BattleCtrl2.s_inst.GetSpGaugeCountF(true));
		}
		return true;
	}

	//スペシャル化 //魔法or魔法スペシャル(スペシャルゲージを返却しないこと)
	public bool CmdFunc_ttUseSpecialMagic()
	{
		// special chooses the character's next tutorial action, and a missing flag changes
		// nothing.
		string pos;
		if (ADVCmds.jsonCmd.TryGetString ("pos", out pos)) {
			if (BattleCtrl2.s_inst != null) {
				var cc = BattleCtrl2.s_inst.GetCharacterByPosId (pos);
				if (cc != null) {
					bool spec;
					if (ADVCmds.jsonCmd.TryGetBoolean ("special", out spec)) {
						cc.SetNextActionForTutorial (spec);
					}
				} else {
					ADVCore.ExecJSCallBackFalse ();
				}
			}
		} else {
			ADVCore.ExecJSCallBackFalse ();
		}
		return true;
	}

	//キャラクターのゲージをポーズ
	public bool CmdFunc_ttPauseChara()
	{
		// Unlike most commands here, a failed lookup or a missing pause flag is ignored without
		// signalling failure.
		string pos;
		if (ADVCmds.jsonCmd.TryGetString ("pos", out pos)) {
			if (BattleCtrl2.s_inst != null) {
				var cc = BattleCtrl2.s_inst.GetCharacterByPosId (pos);
				if (cc != null) {
					bool pause;
					if (ADVCmds.jsonCmd.TryGetBoolean ("pause", out pause)) {
						cc.SetPause (pause);
					} else {

					}
				} else {

				}
			}
		} else {

		}
		return true;
	}

	//ゲージの問い合わせ
	public bool CmdFunc_ttGetGauge()
	{
		bool cb;
		ADVCmds.jsonCmd.TryGetBoolean ("callBack", out cb);
		if (cb) {
			// With a pos that names a character, writes that pos and its gauge ratio. With no pos,
			// or one that names no character, writes one object holding value for each player and
			// enemy, keyed by its posId.
			CharCtrl2 cc = null;
			string pos;
			if (ADVCmds.jsonCmd.TryGetString ("pos", out pos)) {
				if (BattleCtrl2.s_inst != null) {
					cc = BattleCtrl2.s_inst.GetCharacterByPosId (pos);
				}
			}

			//キャラのゲージ
			if (cc != null) {
				ADVCore.writer2.Add ("pos", pos);
				ADVCore.writer2.Add ("value", cc.GetActiveTimeRatio ());
			} else {
				//pos指定の無いとき
				foreach (var _cc in BattleCtrl2.s_inst.m_player) {
					Boomlagoon.JSON.JSONObject json2 = new Boomlagoon.JSON.JSONObject();
					json2.Add("value", (double)_cc.GetActiveTimeRatio());
					ADVCore.writer2.Add (_cc.posId, json2);
				}
				foreach (var _cc in BattleCtrl2.s_inst.m_enemy) {
					Boomlagoon.JSON.JSONObject json2 = new Boomlagoon.JSON.JSONObject();
					json2.Add("value", (double)_cc.GetActiveTimeRatio());
					ADVCore.writer2.Add (_cc.posId, json2);
				}
			}
		}
		return true;
	}
	//ゲージのセット
	public bool CmdFunc_ttSetGauge()
	{
		//指定がない場合は未対応
		string pos;
		// Sets the character's active time from value, cast to float. Failed lookups and a missing
		// value are ignored.
		if (ADVCmds.jsonCmd.TryGetString ("pos", out pos)) {
			if (BattleCtrl2.s_inst != null) {
				var cc = BattleCtrl2.s_inst.GetCharacterByPosId (pos);
				if (cc != null) {
					double value;
					if (ADVCmds.jsonCmd.TryGetNumber ("value", out value)) {
						cc.SetActiveTimeForTutorial((float)value);
					}else {

					}
				} else {

				}
			}
		} else {

		}
		return true;
	}

	//キャラのライフ制御
	public bool CmdFunc_ttCharaLifeMode()
	{
		//無効化
		return true;
	}

	//ダメージフィルター
	public bool CmdFunc_ttCharaDamageFilter()
	{
		// A missing pos, character or filter signals failure.
		string pos;
		if (ADVCmds.jsonCmd.TryGetString ("pos", out pos)) {
			if (BattleCtrl2.s_inst != null) {
				var cc = BattleCtrl2.s_inst.GetCharacterByPosId (pos);
				if (cc != null) {
					string filter;
					if (ADVCmds.jsonCmd.TryGetString ("filter", out filter)) {
						cc.SetDamageFilterForTutorial (filter);

					}else {
						ADVCore.ExecJSCallBackFalse ();
					}
				} else {
					ADVCore.ExecJSCallBackFalse ();
				}
			}
		} else {
			ADVCore.ExecJSCallBackFalse ();
		}
		return true;
	}

	//スキル
	public bool CmdFunc_ttDoSkill()
	{
		if (BattleCtrl2.s_inst != null) {
			// Defaults com to skill and leaves an explicit com as it is. The whole command object
			// then goes to AdvSkillCB.
			if (!ADVCmds.jsonCmd.ContainsKey ("com")) {
				ADVCmds.jsonCmd.Add ("com", "skill");
			}
			BattleCtrl2.s_inst.AdvSkillCB (ADVCmds.jsonCmd);
		}
		return true;
	}

}
