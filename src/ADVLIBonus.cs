/*
 * Runs the login-bonus conversation script by registering its own command handlers in the static
 * ADVCmds command table. From those commands it drives the login-bonus panel, a telop and a
 * tap-or-stroke interaction with a character. Init waits for the guide character, and only then do
 * SetCmdSet and InitCor0 load the panel data and the shuriken effect set before the caller's
 * callback runs. Each CmdFunc_ handler either returns true when finished, or sets waitFunc and
 * returns false; waitFunc returns true for as long as the command must keep waiting. Results go
 * back to the script through writer2 under "select" or "data", and a missing required argument is
 * reported with ADVCore.ExecJSCallBackFalse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable]
public class ADVLIBonus : ADVCmds
{
	/// <summary>
	/// Points at the last instance to run Awake. OnDestroy clears it only if it still points at
	/// this object, so a newer instance stays registered.
	/// </summary>
	public static ADVLIBonus s_inst = null;

	/// <summary>
	/// Set by InitCor0 once the panel data has loaded, before the shuriken effect download has
	/// finished.
	/// </summary>
	public bool isInitOk;
	string seq_name;  //シーケンス名
	string chara_id;
	/// <summary>
	/// Called by the "end" command and then cleared, so a repeated end does nothing more.
	/// </summary>
	public System.Action endAct;

	public ADVSel2Ctrl sel2Ctrl;

	public LIBPanel lib_panel;
	public GameObject telop;
	GameObject telop_go;

	public LIBonus sceneCtrl;

	/// <summary>
	/// Receives the scene name from the "nextScene" command and is called there without a null
	/// check, so it must be assigned before that command runs.
	/// </summary>
	public System.Action<string> setNextFunc;

	/// <summary>
	/// Counts setup steps: one when the guide character is ready and one when the panel data has
	/// loaded.
	/// </summary>
	[HideInInspector]
	public int loadCnt;

	/// <summary>
	/// Press duration in seconds that separates a tap (at or below this) from a stroke (at or above
	/// it).
	/// </summary>
	public float dekopin_timeLim = 0.1f;
	/// <summary>
	/// Stroke distance in pixels on a 1136x640 reference screen; Init_NadeDeko scales it into
	/// nade_dx.
	/// </summary>
	public float nadenade_dist = 10.0f;
	/// <summary>
	/// Minimum number of seconds between two stroke effects.
	/// </summary>
	public float nadeef_interval = 1.5f;
	public GameObject nadeEF;
	public GameObject dekopinEF;
	public GameObject guide_nadenade;
	public GameObject guide_dekopin;
	/// <summary>
	/// Per-press state for Exec_NadeDeko: touch_org is the press point, touch_rect is the bounding
	/// box of the pointer since the press, touch_time is the hold time, nade_org is where the last
	/// stroke effect fired and nadeef_tc is the cooldown left before the next one.
	/// </summary>
	Vector3 touch_org;
	Rect touch_rect;
	float touch_time;
	int touch_side;
	bool nade_fl;
	float nade_dx;
	float nadeef_tc;
	Vector3 nade_org;
	/// <summary>
	/// Limits the stroke animation to one play per nade_deko command.
	/// </summary>
	bool nade_aniFl;
	/// <summary>
	/// Holds 0 while undecided, 1 after a tap (dekopin) and 2 once a stroke (nadenade) is
	/// recognised.
	/// </summary>
	int nadedekoResult;
	/// <summary>
	/// Handle of Exec_NadeDeko in ADVCore.additionalUpdateFunc, kept so the handler can be removed
	/// once there is a result or when this object is destroyed.
	/// </summary>
	LinkedListNode<System.Action> llnNadedeko;

	[HideInInspector]
	public EffectSetForShuriken shurikenSet;

	protected override void OnDestroy()
	{
		if (s_inst == this)
			s_inst = null;

		DelCharAll();
		DelStage();

		endAct = null;
		textWinTwCtrl = null;
		sel2Ctrl = null;

		lib_panel = null;
		telop = null;
		telop_go = null;
		setNextFunc = null;

		nadeEF = null;
		dekopinEF = null;
		guide_nadenade = null;
		guide_dekopin = null;
		shurikenSet = null;

		// Unhooks the per-frame touch handler if a nade_deko command is still active, so ADVCore
		// stops calling into this destroyed object.
		if(llnNadedeko != null)
		{
			ADVCore.additionalUpdateFunc.Remove(llnNadedeko);
			llnNadedeko = null;
		}

		base.OnDestroy();
	}

	public override void Awake()
	{
		base.Awake();
		s_inst = this;
		// Both text windows share one label, and the function window takes its colour and font
		// size from that label.
		textFuncWin.area = labelTextArea;
		textFuncWin.textCol = labelTextArea.color;
		textFuncWin.textSize = labelTextArea.fontSize;
		textDispWin.area = labelTextArea;

		loadCnt = 0;
	}

	public void SetCmdSet()
	{
		// Rebuilds the shared command table only when a different command set is active, so
		// repeated calls do not add the same keys twice.
		if (ADVCmds.curSet == GetType().Name)
			return;
		ADVCmds.curSet = GetType().Name;
		SetDefaultCmdSet();

		// Removes the default camera and fadein handlers first, so that the replacements below can
		// be added under the same keys.
		ADVCmds.cmdDic.Remove("camera");
		ADVCmds.cmdDic.Remove("fadein");

		ADVCmds.cmdDic.Add("fadein" ,new CmdFunc(CmdFunc_FadeIn2));
		ADVCmds.cmdDic.Add("camera" ,new CmdFunc(CmdFunc_Camera2));
		ADVCmds.cmdDic.Add("end", new CmdFunc(CmdFunc_End));        //会話シーケンス終了処理
		ADVCmds.cmdDic.Add("nade_deko" ,new CmdFunc(CmdFunc_NadeDeko));
		ADVCmds.cmdDic.Add("sel2", new CmdFunc(CmdFunc_Sel2));					    //２択選択
		ADVCmds.cmdDic.Add("sel2A",new CmdFunc(CmdFunc_Sel2A));

		ADVCmds.cmdDic.Add("dispLoginBonus",new CmdFunc(CmdFunc_DispTelop));
		ADVCmds.cmdDic.Add("waitLoginBonus",new CmdFunc(CmdFunc_WaitTelop));
		ADVCmds.cmdDic.Add("dispLoginBonusPanel",new CmdFunc(CmdFunc_DispPanel));
		ADVCmds.cmdDic.Add("undispLoginBonusPanel",new CmdFunc(CmdFunc_UndispPanel));
		ADVCmds.cmdDic.Add("setLoginBonusIcon",new CmdFunc(CmdFunc_SetPanelIcon));
		ADVCmds.cmdDic.Add("startLoginBonusGetEffect",new CmdFunc(CmdFunc_GetEffect));
		ADVCmds.cmdDic.Add("waitLoginBonusPanel",new CmdFunc(CmdFunc_WaitPanel));
		ADVCmds.cmdDic.Add("nextScene",new CmdFunc(CmdFunc_nextScene));
		ADVCmds.cmdDic.Add("getLoginBonusData",new CmdFunc(CmdFunc_GetLIBData));
		ADVCmds.cmdDic.Add("getInformationData",new CmdFunc(CmdFunc_GetInfoData));
	}

	/// <summary>
	/// Points the guide window at this scene's widgets. The command set and InitCor0 start only
	/// from the guide character's ready callback, so act runs after both loads.
	/// </summary>
	public void Init(System.Action act)
	{
		GuideWin.SetTextArea(guideLabel);
		GuideWin.SetIconParam(guideIcon, guideIconCam);
		GuideWin.SetUpChara(delegate(){
			loadCnt ++;
			SetCmdSet();
			StartCoroutine(InitCor0(act));
		});
		// Draws the guide character's camera just above the opening layer.
		GuideWin.s_inst.winCharCam.depth = (int)ADVProc.CamDepth.Opening + 1;
		guide_nadenade.SetActive(false);
		guide_dekopin.SetActive(false);
	}

	IEnumerator InitCor0(System.Action func)
	{
		// Loads the panel text and the current reward icons first; the callback is empty, so
		// nothing else waits on it.
		yield return StartCoroutine(lib_panel.SetData(delegate(){
		}));

		loadCnt ++;

		isInitOk = true;

		Object obj = null;
		GameObject go = null;

		obj = null;
		// An optional load: when nothing is returned, shurikenSet stays null and the callback
		// still runs.
		yield return StartCoroutine(Download("CommuShurikenEffects",delegate(Object o){
			obj = o;
		}, false));
		if(obj != null)
		{
			// Parents the effect instance to this object with an identity local transform.
			go = Instantiate(obj) as GameObject;
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			shurikenSet = go.GetComponent<EffectSetForShuriken>();
		}

		if(func != null)
			func();
	}


	/// <summary>
	/// Runs the default camera command, then lifts the active camera just above the option layer.
	/// </summary>
	bool CmdFunc_Camera2()
	{
		CmdFunc_Camera();
		if(curCam!=null)
			curCam.depth = (int)ADVProc.CamDepth.Option +1;
		return true;
	}

	/// <summary>
	/// Waits for the loading transition to end before fading in. If EndTC calls back at once, the
	/// fade-in starts immediately. Otherwise waitFunc polls the flag; once it is set, waitFunc
	/// calls the default fade-in on each poll until that returns true.
	/// </summary>
	bool CmdFunc_FadeIn2()
	{
		bool fl = false;

		LoadingTC.s_inst.EndTC(delegate(){
			fl = true;
		});

		if(fl)
		{
			// Starts the mypage BGM only when no BGM is already playing.
			if(SEADMan.bgmID == null)
				SEADMan.PlayBGMDirect("sounds/bgm/mypage");
			SceneLoader.s_inst.LoadingGUIOff (true);

			return CmdFunc_FadeIn();
		}
		waitFunc = delegate() {
			if(fl)
			{
				if(SEADMan.bgmID == null)
					SEADMan.PlayBGMDirect("sounds/bgm/mypage");
				SceneLoader.s_inst.LoadingGUIOff (true);

				return !CmdFunc_FadeIn();
			}
			return true;
		};

		return false;
	}

	/****************************************************************************************
		@breaf:会話終了処理
	*****************************************************************************************/	
	bool CmdFunc_End()
	{
		ADVCore.TOWatch(false);
		if(endAct!=null)
		{
			endAct();
			endAct = null;
		}
		return true;
	}

	#region Sel2

	/****************************************************************************************
		@breaf:２択選択
	*****************************************************************************************/	
	bool CmdFunc_Sel2()
	{
		// Needs "answer". "question" is optional and may be a string or an array of strings; any
		// other type fails the command, and without a question no text or speaker name is shown.
		JSONValue question;
		JSONValue answer;
		if(!jsonCmd.TryGetValue("answer",out answer))
		{
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		List<object> q_text = null;
		if(jsonCmd.TryGetValue("question",out question))
		{
			if(question.Type == JSONValueType.String)
			{
				q_text = new List<object>();
				q_text.Add(question.Str);
			}
			else if(question.Type == JSONValueType.Array)
			{
				q_text = new List<object>();
				for(int i=0;i<question.Array.Length;i++)
				{
					q_text.Add(question.Array[i].Str);
				}
			}
			else
			{
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		}
		string icon;
		jsonCmd.TryGetString("icon",out icon);

		if(q_text != null)
		{
			textFuncWin.SetText(q_text);
			textFuncWin.TextOut(false,false);
			textDispWin.CreateUILabels(textFuncWin.lineLst);
			backLog.Add(textFuncWin.lineLst);

			// The speaker name comes from the short name for "icon" first, then from "nameStr",
			// then from the default name_str0.
			string nameStr = string.Empty;
			string dic_name;
			if (jsonCmd.TryGetString ("icon", out dic_name)) {
				nameStr = ParamWatcher.GetShortName (dic_name);
			} else if (jsonCmd.ContainsKey ("nameStr")) {
				nameStr = jsonCmd.GetString ("nameStr");
			} else {
				nameStr = name_str0;
			}
			labelNameArea.text = nameStr;
		}
		// Optional "trans" list, which is null when absent.
		JSONValue tlist=null;
		if(!jsonCmd.TryGetValue("trans",out tlist))
			tlist = null;

		bool finishFl = false;
		// When sel2Ctrl rejects the answer data, the command ends at once and writes no selection.
		// Otherwise the callback clears the text, stores the chosen index in select and returns it
		// to the script as "select".
		if(!sel2Ctrl.Set(answer,tlist,delegate(int no){
			textFuncWin.Init();
			textDispWin.Clear();
			select = no;
			writer2.Add("select",new JSONValue(select));
			finishFl = true;
		}))
		{
			return true;
		}

		// Keeps waiting until a choice is made, then clears the speaker name on that final poll.
		waitFunc = delegate(){
			if(finishFl)
			{
				labelNameArea.text = string.Empty;
			}
			return !finishFl;
		};
		return false;
	}

	/****************************************************************************************
		@breaf:２択選択(アセットバージョン)
	*****************************************************************************************/	
	bool CmdFunc_Sel2A()
	{
		// Follows the same flow as Sel2, except that the choice UI also gets the loaded asset
		// table and the optional "selectasset" and "returnasset" names, each null when absent.
		string assetSel;
		if(!jsonCmd.TryGetString("selectasset",out assetSel))
			assetSel = null;
		string assetRet;
		if(!jsonCmd.TryGetString("returnasset",out assetRet))
			assetRet = null;

		JSONValue question;
		JSONValue answer;
		if(!jsonCmd.TryGetValue("answer",out answer))
		{
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		List<object> q_text = null;
		if(jsonCmd.TryGetValue("question",out question))
		{
			if(question.Type == JSONValueType.String)
			{
				q_text = new List<object>();
				q_text.Add(question.Str);
			}
			else if(question.Type == JSONValueType.Array)
			{
				q_text = new List<object>();
				for(int i=0;i<question.Array.Length;i++)
				{
					q_text.Add(question.Array[i].Str);
				}
			}
			else
			{
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		}

		if(q_text != null)
		{
			textFuncWin.SetText(q_text);
			textFuncWin.TextOut(false,false);
			textDispWin.CreateUILabels(textFuncWin.lineLst);
			backLog.Add(textFuncWin.lineLst);

			string nameStr = string.Empty;
			string dic_name;
			if (jsonCmd.TryGetString ("icon", out dic_name)) {
				nameStr = ParamWatcher.GetShortName (dic_name);
			} else if (jsonCmd.ContainsKey ("nameStr")) {
				nameStr = jsonCmd.GetString ("nameStr");
			} else {
				nameStr = name_str0;
			}
			labelNameArea.text = nameStr;
		}
		JSONValue tlist=null;
		if(!jsonCmd.TryGetValue("trans",out tlist))
			tlist = null;

		bool finishFl = false;
		if(!sel2Ctrl.SetA(answer,tlist,dicLdAS,assetSel,assetRet,delegate(int no){
			textFuncWin.Init();
			textDispWin.Clear();
			select = no;
			writer2.Add("select",new JSONValue(select));
			finishFl = true;
		}))
		{
			return true;
		}

		waitFunc = delegate(){
			if(finishFl)
			{
				labelNameArea.text = string.Empty;
			}
			return !finishFl;
		};
		return false;
	}

	#endregion

	#region Telop

	bool CmdFunc_DispTelop()
	{
		// Creates a new telop from the prefab and plays it forward. With "wait" set to true, the
		// command waits until that object is destroyed, which Unity's null comparison detects;
		// otherwise the script continues at once.
		telop_go = Instantiate(telop) as GameObject;
		TweenCtrl2 tc = telop_go.GetComponent<TweenCtrl2>();
		tc.Play((int)TweenCtrl2.Ctrl.Forward);
		//テロップ表示を待つ
		bool wfl;
		if(!jsonCmd.TryGetBoolean("wait",out wfl))
			wfl = false;
		if(wfl)
		{
			waitFunc = delegate(){
				return (telop_go != null);
			};
			return false;
		}
		return true;
	}
	/// <summary>
	/// Lets a later command wait for a telop that was started without "wait"; ends at once when no
	/// telop exists.
	/// </summary>
	bool CmdFunc_WaitTelop()
	{
		//テロップ表示
		if(telop_go != null)
		{
			waitFunc = delegate(){
				return (telop_go != null);
			};
			return false;
		}

		return true;
	}

	#endregion

	#region Panel

	/// <summary>
	/// Shows the panel. With "wait" set to true, it waits until the panel tween and every icon
	/// tween have stopped.
	/// </summary>
	bool CmdFunc_DispPanel()
	{
		lib_panel.Disp(true);
		bool wfl;
		if(!jsonCmd.TryGetBoolean("wait",out wfl))
			wfl = false;
		if(wfl)
		{
			waitFunc = delegate(){
				return lib_panel.IsExec();
			};
			return false;
		}
		return true;
	}
	bool CmdFunc_UndispPanel()
	{
		lib_panel.Disp(false);
		bool wfl;
		if(!jsonCmd.TryGetBoolean("wait",out wfl))
			wfl = false;
		if(wfl)
		{
			waitFunc = delegate(){
				return lib_panel.IsExec();
			};
			return false;
		}
		return true;
	}
	/// <summary>
	/// Waits for any panel or icon tween still running from an earlier command.
	/// </summary>
	bool CmdFunc_WaitPanel()
	{
		if(lib_panel.IsExec())
		{
			waitFunc = delegate(){
				return lib_panel.IsExec();
			};
			return false;
		}
		return true;
	}
	/// <summary>
	/// Reloads the icons for "num" (1 means the next rewards; anything else, or a missing value,
	/// means the current ones). It always waits until the reload callback clears fl.
	/// </summary>
	bool CmdFunc_SetPanelIcon()
	{
		double n;
		if(!jsonCmd.TryGetNumber("num",out n))
			n = 0;
		bool fl = true;
		lib_panel.SetIcon((int)n,delegate(){
			fl = false;
		});

		waitFunc = delegate(){
			return fl;
		};

		return false;
	}
	/// <summary>
	/// Plays the get effect on today's icon; "wait" behaves as in CmdFunc_DispPanel.
	/// </summary>
	bool CmdFunc_GetEffect()
	{
		lib_panel.GetEffect();
		bool wfl;
		if(!jsonCmd.TryGetBoolean("wait",out wfl))
			wfl = false;
		if(wfl)
		{
			waitFunc = delegate(){
				return lib_panel.IsExec();
			};
			return false;
		}
		return true;
	}

	#endregion

	/// <summary>
	/// Requires "name"; without it the script gets the failure callback and no scene change is
	/// requested.
	/// </summary>
	bool CmdFunc_nextScene()
	{
		string name;
		if(!jsonCmd.TryGetString("name",out name))
		{
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		setNextFunc(name);
		return true;
	}

	/// <summary>
	/// Builds a JSONObject from the login-bonus data and adds master records for every reward.
	/// "items" is keyed by item name; "cards" is keyed by persona name, looked up first in the
	/// persona table and then in the enemy persona table. Each name appears once however many days
	/// grant it, and unknown names and other reward types are left out.
	/// </summary>
	bool CmdFunc_GetLIBData()
	{
		JSONObject root = new JSONObject(ParamWatcher.loginBonus);
		JSONObject lb = root.GetObject ("login_bonus");
		JSONArray ja = lb.GetArray ("current_rewards");
		JSONObject outCards = new JSONObject ();
		JSONObject outItems = new JSONObject ();

		// With no current_rewards, both lists stay empty but are still written.
		if (ja != null) {
			foreach (JSONValue cr in ja) {
				JSONArray rs = cr.Obj.GetArray ("rewards");
				foreach (JSONValue r in rs) {
					string name = r.Obj.GetString ("name");
					switch (r.Obj.GetString ("reward_type")) {
					case "item":
						JSONObject io;
						if (!outItems.ContainsKey (name) && ParamWatcher.mst_item_array.TryGetObject (name, out io)) {
							outItems.Add (name, new JSONObject (io));
						}
						break;
					case "persona":
						if (!outCards.ContainsKey (name)) {
							JSONObject on;
							if (!ParamWatcher.mst_persona_array.TryGetObject (name, out on) && !ParamWatcher.mst_enemy_persona_array.TryGetObject (name, out on)) {
								on = null;
							}
							if (on != null) {
								outCards.Add (name, new JSONObject (on));
							}
						}
						break;
					}
				}
			}
		}
		root.Add ("cards", outCards);
		root.Add ("items", outItems);
		writer2.Add ("data", root);
		return true;
	}

	/// <summary>
	/// Returns the title and data of each "loginadv" notice whose title and data are non-empty and
	/// whose start and end times strictly surround the time from ParamWatcher.GetDateTimeUtcNow.
	/// </summary>
	bool CmdFunc_GetInfoData()
	{
		JSONArray root = new JSONArray ();

		foreach (KeyValuePair<string,MstInformation> dif in ParamWatcher.mst_information_array.index) {
			if (dif.Value.type != "loginadv")
				continue;
			if (string.IsNullOrEmpty (dif.Value.title))
				continue;
			if (string.IsNullOrEmpty (dif.Value.data))
				continue;
			System.DateTime startT = ParamWatcher.UnixTimeToDateTime(dif.Value.startdate);
			System.DateTime endT = ParamWatcher.UnixTimeToDateTime(dif.Value.enddate);
			if (startT < ParamWatcher.GetDateTimeUtcNow () && ParamWatcher.GetDateTimeUtcNow () < endT) {
				JSONObject temp = new JSONObject ();
				temp.Add ("title", dif.Value.title);
				temp.Add ("data", dif.Value.data);
				root.Add (temp);
			}
		}

		writer2.Add ("data", root);
		return true;
	}

	/// <summary>
	/// Waits for the player to tap (dekopin) or stroke (nadenade) a character. A gesture is allowed
	/// unless its flag is false, and each allowed gesture shows its guide; with both flags false
	/// the command fails. The answer is written as "select", with the value "dekopin" or
	/// "nadenade".
	/// </summary>
	bool CmdFunc_NadeDeko()
	{
		bool dekopins;
		if(!jsonCmd.TryGetBoolean("dekopin",out dekopins))
			dekopins = true;
		if(dekopins)
			guide_dekopin.SetActive(true);

		bool nadenades;
		if(!jsonCmd.TryGetBoolean("nadenade",out nadenades))
			nadenades = true;
		if(nadenades)
			guide_nadenade.SetActive(true);

		if(!dekopins && !nadenades)
		{
			_Log("both of nadenade and dekopin are false");
			ADVCore.ExecJSCallBackFalse();
			return true;
		}

		JSONValue question;
		List<object> q_text = null;
		if(jsonCmd.TryGetValue("question",out question))
		{
			if(question.Type == JSONValueType.String)
			{
				q_text = new List<object>();
				q_text.Add(question.Str);
			}
			else if(question.Type == JSONValueType.Array)
			{
				q_text = new List<object>();
				for(int i=0;i<question.Array.Length;i++)
				{
					q_text.Add(question.Array[i].Str);
				}
			}
			else
			{
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		}

		if(q_text != null)
		{
			textFuncWin.SetText(q_text);
			textFuncWin.TextOut(false,false);
			textDispWin.CreateUILabels(textFuncWin.lineLst);
			backLog.Add(textFuncWin.lineLst);

			// Unlike Sel2, "nameStr" overrides the icon name and there is no default, so the name
			// stays empty when neither is given.
			string nameStr = string.Empty;
			string dic_name;
			if (jsonCmd.TryGetString ("icon", out dic_name)) {
				nameStr = ParamWatcher.GetShortName (dic_name);
			}
			if (jsonCmd.ContainsKey ("nameStr")) {
				nameStr = jsonCmd.GetString ("nameStr");
			}
			labelNameArea.text = nameStr;
		}

		// Hooks Exec_NadeDeko into the per-frame update list; the result it sets is what ends the
		// wait below.
		Init_NadeDeko();

		// A stroke sets result 2 while the finger is still down, so this wait can end before
		// release. Exec_NadeDeko stays hooked until the release and removes itself then.
		waitFunc = delegate(){
			if(nadedekoResult == 0)
				return true;

			switch(nadedekoResult)
			{
			case 1:
				writer2.Add("select",new JSONValue("dekopin"));
				break;
			case 2:
				writer2.Add("select",new JSONValue("nadenade"));
				break;
			}
			labelNameArea.text = string.Empty;
			textFuncWin.Init();
			textDispWin.Clear();
			guide_dekopin.SetActive(false);
			guide_nadenade.SetActive(false);
			return false;
		};
		return false;
	}
	/// <summary>
	/// Converts nadenade_dist to screen pixels, scaling by width on screens no wider than 1136:640
	/// and by height on wider ones. For example, 1136x640 gives 10 and 2048x1536 gives 10/1136*2048
	/// ≈ 18.0. For 2436x1125, wx ≈ 1385.8, so the result is 10/1385.8*2436 ≈ 17.6.
	/// </summary>
	void Init_NadeDeko()
	{
		b_touch = false;
		touch_cid = null;
		float rx = (float)Screen.width / (float)Screen.height;
		if(rx <= 1136f/640f)
			nade_dx = nadenade_dist / 1136.0f * Screen.width;
		else
		{
			float wx = 640.0f * Screen.width / Screen.height;
			nade_dx = nadenade_dist / wx * Screen.width;
		}
		nade_aniFl = false;

		nadedekoResult = 0;
		llnNadedeko = ADVCore.additionalUpdateFunc.AddLast(Exec_NadeDeko);
	}
	/// <summary>
	/// Runs every frame while hooked. A press records its start point and the touched character if
	/// it is in the cast. While the press is held, the handler tracks time, the bounding box and
	/// stroke effects; on release it checks for a tap.
	/// </summary>
	void Exec_NadeDeko()
	{
		if(b_touch == false)
		{
			//マウスダウン開始
			if(Input.GetMouseButtonDown(0))
			{
				DispTouchEffect(Input.mousePosition,touchEF);
				touch_org = nade_org = Input.mousePosition;
				touch_rect.Set(touch_org.x,touch_org.y,0,0);
				touch_time = 0;
				nadeef_tc = 0;
				b_touch = true;
				string cid = null;
				// Only characters registered in castDic count. A press elsewhere leaves touch_cid
				// empty, and a character can still be picked up later while the press is held.
				GameObject c_go = ADVCmds.GetTouchChara(curCam,ref cid);
				if(c_go != null)
				{
					string c_name = c_go.name;
					if(castDic.ContainsKey(c_name))
					{
						touch_cid = c_name;
					}
				}
			}
		}
		else
		{
			if(Input.GetMouseButtonUp(0))
			{
				//マウスアップ
				if(CheckDekopin())
				{
					JSONObject ja;
					// The touched character's name is added to the animation object before it
					// plays. A preAnime holding param, faceShape or faceCol plays in place of
					// dekoAnime; a preAnime without them is discarded.
					if(jsonCmd.TryGetObject("dekoAnime",out ja))
					{
						ja.Add("name",new JSONValue(touch_cid));

						JSONObject jap;
						if(jsonCmd.TryGetObject("preAnime",out jap))
						{
							if(jap.ContainsKey("param")
							   ||jap.ContainsKey("faceShape")
							   ||jap.ContainsKey("faceCol"))
							{
								jap.Add("name",new JSONValue(touch_cid));
								CmdFunc_CharAnimeCore(jap);
							}
							else
								jap = null;
						}
						if(jap == null)
							CmdFunc_CharAnimeCore(ja);
					}
					//エフェクト表示
					DispTouchEffect(touch_org,dekopinEF);
					//ＳＥ発声
					SEADMan.Play("com_dekopin",0,SEADMan.soundType.ETC);
					nadedekoResult = 1;
				}//if(CheckDekopin())
				// Ends the press in every case, but the handler unhooks only once a result exists,
				// so a release that is neither a tap nor a stroke lets the player try again.
				b_touch = false;
				if(nadedekoResult != 0)
				{
					ADVCore.additionalUpdateFunc.Remove(llnNadedeko);
					llnNadedeko = null;
				}
			}
			else
			{
				//長押し中
				touch_time += Time.deltaTime;
				//キャラ認識にもう一度ぶん回す
				if(string.IsNullOrEmpty(touch_cid))
				{
					string cid = null;
					GameObject c_go = ADVCmds.GetTouchChara(curCam,ref cid);
					if(c_go != null)
					{
						string c_name = c_go.name;
						if(castDic.ContainsKey(c_name))
						{
							touch_cid = c_name;
						}
					}
				}
				//矩形範囲更新
				if(Input.mousePosition.x < touch_rect.xMin)
				{
					touch_rect.xMin = Input.mousePosition.x;
				}
				else if(Input.mousePosition.x > touch_rect.xMax)
				{
					touch_rect.xMax = Input.mousePosition.x;
				}
				if(Input.mousePosition.y < touch_rect.yMin)
				{
					touch_rect.yMin = Input.mousePosition.y;
				}
				else if(Input.mousePosition.y > touch_rect.yMax)
				{
					touch_rect.yMax = Input.mousePosition.y;
				}

				nadeef_tc -= Time.deltaTime ;

				// A stroke effect needs a recognised stroke, an elapsed cooldown and movement
				// beyond nade_dx on either axis since the last effect point. For example, with
				// nade_dx at 10, moving 12 pixels right fires it, and the cooldown then restarts
				// at nadeef_interval.
				if(CheckNadenade() && nadeef_tc < 0)
				{
					Vector3 d = Input.mousePosition - nade_org;
					if( (Mathf.Abs(d.x) > nade_dx) || (Mathf.Abs(d.y) > nade_dx) )
					{
						//エフェクト表示
						DispTouchEffect(Input.mousePosition,nadeEF);
						//ＳＥ
						SEADMan.Play("com_nadenade",0,SEADMan.soundType.ETC);

						nadeef_tc = nadeef_interval ;
						nade_org = Input.mousePosition;

					}
				}//if(CheckNadenade())
			}//if(Input.GetMouseButtonup(0))else
		}//if(b_touch == false)else
	}

	/// <summary>
	/// A tap counts only when dekopin is not explicitly false, the hold lasted at most
	/// dekopin_timeLim and the press is on a cast character.
	/// </summary>
	bool CheckDekopin()
	{
		bool dekopins;
		if(jsonCmd.TryGetBoolean("dekopin",out dekopins)
		   && dekopins == false)
			return false;

		if(touch_time > dekopin_timeLim)
			return false;

		if(string.IsNullOrEmpty(touch_cid))
			return false;

		return true;
	}

	/// <summary>
	/// Once a stroke is recognised the result stays 2, and later calls return true at once.
	/// Otherwise a stroke needs nadenade not explicitly false, a cast character, a hold of at least
	/// dekopin_timeLim and a box at least nade_dx wide or tall. The first success plays the stroke
	/// animation once, choosing preAnime as the tap path does.
	/// </summary>
	bool CheckNadenade()
	{
		if(nadedekoResult == 2)
			return true;

		bool nadenades;
		if(jsonCmd.TryGetBoolean("nadenade",out nadenades)
		   && nadenades == false)
			return false;

		if(string.IsNullOrEmpty(touch_cid))
			return false;

		if(touch_time < dekopin_timeLim)
			return false;

		if(touch_rect.width < nade_dx && touch_rect.height < nade_dx)
			return false;

		if(nade_aniFl == false && nade_aniFl == false)
		{
			JSONObject ja;
			if(jsonCmd.TryGetObject("nadeAnime",out ja))
			{
				ja.Add("name",new JSONValue(touch_cid));

				JSONObject jap;
				if(jsonCmd.TryGetObject("preAnime",out jap))
				{
					if(jap.ContainsKey("param")
					   ||jap.ContainsKey("faceShape")
					   ||jap.ContainsKey("faceCol"))
					{
						jap.Add("name",new JSONValue(touch_cid));
						CmdFunc_CharAnimeCore(jap);
					}
					else
						jap = null;
				}
				if(jap == null)
					CmdFunc_CharAnimeCore(ja);
			}
			nade_aniFl = true;
		}
		nadedekoResult = 2;
		return true;
	}
}
