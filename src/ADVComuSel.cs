/*
 * Drives the community-selection screen's script scene: it registers command handlers that a
 * script calls by name, passes selection data from a CommuSelCtrl3 controller out through
 * ADVCore.writer2, and forwards incoming notifications to that controller. Init must run first,
 * because its GuideWin callback installs the command set and then sets isInitOk one frame later.
 * The StartScript variants switch ADVCore to TOP mode, store endAct and send the starting command,
 * and CmdFunc_End fires endAct once when the script ends. Handlers that have to wait for an
 * animation, dialog or choice return false and install ADVCore.waitFunc, which keeps reporting
 * true until a completion callback flips a flag they share.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Boomlagoon.JSON;

[System.Serializable]
public class ADVComuSel : ADVCmds
{
	/// <summary>
	/// Set by InitCor0 one frame after the command set is installed, just before the Init callback
	/// runs.
	/// </summary>
	public bool isInitOk = false;

	string seq_name = null;
    string chara_id = null;

    [HideInInspector]
    public Action endAct = null;

    public CommuSelCtrl3 ctrl = null;

	public GameObject telop_chance = null;
	public GameObject telop_panel = null;
	public Camera telop_cam = null;

	public GameObject boost_root = null;	//sel2用
	public GameObject boost_ex_root = null; //sel2用

	public ADVSel2Ctrl sel2Ctrl = null;

	/// <summary>
	/// Last instance to run Awake; OnDestroy clears it only if it still points to this instance.
	/// </summary>
	public static ADVComuSel s_inst = null;

	protected override void OnDestroy()
	{
		// The check keeps a newer instance from losing its registration when an older one is
		// destroyed afterward.
		if( s_inst == this )
		{
			s_inst = null;
		}

		DelCharAll();
		DelStage();
		endAct				= null;
		textWinTwCtrl		= null;
		ctrl                = null;
		
		base.OnDestroy();
		
		telop_chance        = null;
		telop_panel			= null;
		telop_cam           = null;
		boost_root          = null;
		boost_ex_root       = null;
		sel2Ctrl			= null;
	}

	public override void Awake()
	{
		// s_inst is set before base.Awake runs.
		s_inst = this;
		
		textFuncWin.area		= labelTextArea;
		textFuncWin.textCol		= labelTextArea.color;
		textFuncWin.textSize	= labelTextArea.fontSize;
		
		textDispWin.area	= labelTextArea;
		
		// Both boost roots start hidden.
		boost_root.SetActive( false );
		boost_ex_root.SetActive( false );

		base.Awake();
	}

	public void SetCmdSet()
	{
		string 				set_name = this.GetType().Name;
		// When the command set already belongs to this type it is not rebuilt, so registering it a
		// second time adds no keys twice.
		if(curSet == set_name)
		{
			return;
		}
		curSet = this.GetType().Name;

		SetDefaultCmdSet();
		
		//おきかえ。戻し忘れに注意。
		cmdDic.Remove( "fadein" );
		cmdDic.Remove( "getPlayerParam" );

		// "fadein" and "getPlayerParam" were removed above, so these Adds swap their handlers for
		// this screen's versions.
		cmdDic.Add( "fadein", CmdFunc_FadeIn2 );
		cmdDic.Add( "end", CmdFunc_End );
		//追加
		cmdDic.Add( "getCommuSelData", CmdFunc_SendCommuSelData );
		// Three command names share one handler, which sends ctrl.jobj unchanged.
		cmdDic.Add( "getTrainingSelData", CmdFunc_SendCommuSelData );
		cmdDic.Add( "getCommentSelData", CmdFunc_SendCommuSelData );
		cmdDic.Add( "getCommuEventSelData", CmdFunc_SendCommuEventSelData );
		cmdDic.Add( "startCommuEvent", CmdFunc_StartCommuEvent );
		cmdDic.Add( "sendResult", CmdFunc_SendResult );
		cmdDic.Add( "dispCommuSelInfo", CmdFunc_DispCommuSelInfo );
		cmdDic.Add( "undispCommuSelInfo", CmdFunc_UndispCommuSelInfo );
		cmdDic.Add( "setCommuSelInfoPos", CmdFunc_SetCommuSelInfoPos );
		cmdDic.Add( "sel2", CmdFunc_Sel2 );
		cmdDic.Add( "sel2A", CmdFunc_Sel2A );
		cmdDic.Add( "getPlayerParam", CmdFunc_SendPParam2 );
		cmdDic.Add( "eventpointUp", CmdFunc_PointUp );

		cmdDic.Add( "dispEventRewards", CmdFunc_DispRewards );
		cmdDic.Add( "dispChanceTime", CmdFunc_DispChanceTime );
		cmdDic.Add( "moveBg", CmdFunc_MoveBg );
		cmdDic.Add( "dispChanceTimeCounter", CmdFunc_DispChanceTimeCounter );
		cmdDic.Add( "runBPRecoverSeq", CmdFunc_RunBPRecoverSeq );
		cmdDic.Add( "nominationErrDialog", CmdFunc_NominationErrDialog );
		
		//通信コマンド
		cmdDicIm.Remove( "im_notify" );
		// The notify command is replaced so that incoming data goes to ctrl.Notify.
		cmdDicIm.Add("im_notify", CmdFunc_IM_Notify2);
	}
	
	public void Init( Action act )
	{
		GuideWin.SetTextArea( guideLabel );
		GuideWin.SetIconParam( guideIcon, guideIconCam );
		// The command set and the init coroutine start only once GuideWin reports its character is
		// set up, but the camera depth below is applied right away.
		GuideWin.SetUpChara( ()=>
		{
			SetCmdSet();
			StartCoroutine( InitCor0( act ) );
		});
		GuideWin.s_inst.winCharCam.depth = 56;
	}
	
	IEnumerator InitCor0( Action func )
	{
		// Waits one frame before isInitOk is set and the caller's callback runs.
		yield return 0;
		isInitOk = true;
		if( func != null )
		{
			func();
		}
	}

	bool CmdFunc_FadeIn2()
	{
		bool finished = false;

        // The loading transition ends asynchronously, and both wait functions below do nothing
        // until its callback sets finished.
        LoadingTC.s_inst.EndTC( () =>
		{
			finished = true;
        });
		
		if( CommuSelCtrl3.chanceTime1st == false ) //こうか無し
		{
			ADVCore.waitFunc = ()=>
			{
				if( finished == true )
				{
					SceneLoader.s_inst.LoadingGUIOff( true );

					// Once loading is done, the base fade-in's result is inverted into wait form:
					// the wait continues while CmdFunc_FadeIn returns false.
					return !CmdFunc_FadeIn();
				}
				return true;
			};
		}
		else //しょっぱなはこうかあり
		{
			ADVCore.waitFunc = ()=>
			{
				if( finished == true )
				{								
					SceneLoader.s_inst.LoadingGUIOff( true );

					float t = 0.5f;
					double num = 0.0;
					if( jsonCmd.TryGetNumber( "frame", out num ) )
					{
						// Frame count is converted at 30 frames per second, so frame 15 gives 15 ×
						// (1/30) = 0.5 s, which is also the default.
						t = ((float)num) * ( 1f / 30f );
					}
					fadeCtrl.Play( 1, t );
					
					telop_cam.enabled = true;
					GameObject go		= GameObject.Instantiate( telop_chance ) as GameObject;

					// The prefab's local transform is saved before reparenting and restored
					// afterward, so it keeps its own layout under telop_panel.
					Vector3		 pos	= go.transform.localPosition;
					Quaternion	 rot	= go.transform.localRotation;
					Vector3		 sc		= go.transform.localScale;
					go.transform.parent			= telop_panel.transform;
					go.transform.localScale		= sc;
					go.transform.localRotation	= rot;
					go.transform.localPosition	= pos;
					
					go.SendMessage( "PlayGroup", 1, SendMessageOptions.DontRequireReceiver );

					// Replaces this wait function with one that keeps waiting until the telop
					// object has been destroyed, then turns the telop camera off.
					ADVCore.waitFunc = ()=>
					{
						if( go != null )
						{
							return true;
						}
						else
						{
							telop_cam.enabled = false;
						}
						return false;
					};
				}
				return true;
			};
		}
		
		return false;
	}
	
	bool CmdFunc_End()
	{
		ADVCore.TOWatch( false );

		if( endAct != null )
		{
			endAct();
            endAct = null;
		}

		return true;
	}
	
    public void StartScript( Action act )
    {
		ADVCore.ChangeMode( ADVCore.Mode.TOP, ()=>
		{
			endAct = act;
			// endAct is assigned inside the mode-change callback, before the script command is
			// sent, so the script's end command can find it.
			ADVCore.JsCall( new JSONObject{ { "com", "commu_select" } } );
		} );
    }
	
    public void StartScript_mT( Action act )
    {
		ADVCore.ChangeMode( ADVCore.Mode.TOP, ()=>
		{
			endAct = act;
			ADVCore.JsCall( new JSONObject{ { "com", "training_select" } } );
		} );
    }
    public void StartScript_mC( Action act )
    {
		ADVCore.ChangeMode( ADVCore.Mode.TOP, ()=>
		{
			endAct = act;
			ADVCore.JsCall( new JSONObject{ { "com", "comment_select" } } );
		} );
    }
    public void StartScript_mE( int mode, Action act )
    {
    	// mode indexes this array, so 0 sends "top", 1 sends "point", and any other value throws.
    	string[] modestr = { "top", "point" };
		ADVCore.ChangeMode( ADVCore.Mode.TOP, ()=>
		{
			endAct = act;
			ADVCore.JsCall( new JSONObject{ { "com", "commuevent_select" }, { "start", modestr[mode] } } );
		} );
    }
    
	bool CmdFunc_SendCommuSelData()
	{
		ADVCore.writer2.Add( "data", ctrl.jobj );
		return true;
	}

	bool CmdFunc_SendCommuEventSelData()
	{
		// In Event mode targetPoint and event are added to the new object; in any other mode it is
		// sent with only the contents of ctrl.jobj.
		JSONObject eventData = new JSONObject( ctrl.jobj );
		if( CommuSelCtrl3.mode == CommuSelCtrl3.Mode.Event )
		{
			eventData.Add( "targetPoint", CommuSelCtrl3.eventInfo.GetNumber( "target_point" ) );
			eventData.Add( "event", new JSONObject( CommuSelCtrl3.eventInfo ) );
        }
		ADVCore.writer2.Add( "data", eventData );
		return true;
	}

	bool CmdFunc_StartCommuEvent()
	{
		// finished starts true, meaning still running, and the completion callback sets it false
		// so the wait function ends.
		bool finished = true;
		StartCoroutine( ctrl.SelectSA_mE( ()=> { finished = false; } ) );

		ADVCore.waitFunc = ()=>
		{
			return finished;
		};

		return false;
	}
	
	bool CmdFunc_SendResult()
	{
		return true;
	}

	bool CmdFunc_DispCommuSelInfo()
	{
        ctrl.DispInfo( true );
        ctrl.DispBtn( true );
		return true;
	}

	bool CmdFunc_UndispCommuSelInfo()
	{
        ctrl.DispInfo( false );
		ctrl.DispBtn( false );
		return true;
	}

	bool CmdFunc_SetCommuSelInfoPos()
	{
		int		num	= 0;
		double	di;
		// Any missing key falls back to 0, and num is truncated toward zero: {num:2.7, x:100}
		// calls SetInfoPos(2, (100, 0, 0)).
		if( jsonCmd.TryGetNumber( "num", out di ) )		num = (int)di;
		float	fx;
		float	fy;
		if( jsonCmd.TryGetNumber( "x", out di ) )		fx = (float)di;
		else											fx = 0.0f;
		if( jsonCmd.TryGetNumber( "y", out di ) )		fy = (float)di;
		else											fy = 0.0f;
		Vector3	pos = new Vector3( fx, fy, 0.0f );
		ctrl.SetInfoPos( num, pos );
		
		return true;
	}
	
	bool CmdFunc_Sel2()
	{
		telop_cam.enabled = true;

		JSONValue js;
		JSONValue js_ans;
		// Without an answer list, the script callback is told false and the command finishes at
		// once without waiting.
		if( !jsonCmd.TryGetValue( "answer", out js_ans ) )
		{
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		List<object> 		name_lst = null;
		// The question may be a single string or an array of strings; any other type is rejected
		// in the same way as a missing answer.
		if( jsonCmd.TryGetValue( "question", out js ) )	//パラメータがある
		{
			if( js.Type == JSONValueType.String )
			{
				name_lst = new List<object>();
				name_lst.Add( js.Str );
			}
			else if( js.Type == JSONValueType.Array )	//ストリング配列
			{
				name_lst = new List<object>();
				for( int i=0; i<js.Array.Length; i++ )
				{
					name_lst.Add( js.Array[i].Str );
				}
			}
			else
			{
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		}

		if( name_lst != null )
		{
			textFuncWin.SetText( name_lst );
			textFuncWin.TextOut( false, false );
        	textDispWin.CreateUILabels( textFuncWin.lineLst );
        	backLog.Add( textFuncWin.lineLst );

			// Speaker name priority: the short name for the icon, then nameStr, then name_str0.
			string namestr = string.Empty;
			string icon;
			if( jsonCmd.TryGetString( "icon", out icon ) )
			{
				namestr = ParamWatcher.GetShortName( icon );
			}
			else if( jsonCmd.ContainsKey( "nameStr" ) )
			{
				namestr = jsonCmd.GetString( "nameStr" );
			}
			else
			{
				namestr = name_str0;
			}
			labelNameArea.text = namestr;
		}

		JSONValue js_trans = null;		//遷移先情報
		if( !jsonCmd.TryGetValue( "trans", out js_trans ) )
		{
			js_trans = null;
		}
		bool _finishFl = false;
		// If the controller declines the setup, the command finishes at once; otherwise the
		// callback clears the text, stores the chosen index and writes it out as "select".
		if( !sel2Ctrl.Set( js_ans, js_trans, (int no)=>
		{
			textFuncWin.Init();
			textDispWin.Clear();

			select = no;
			ADVCore.writer2.Add( "select", new JSONValue( (double)select ) );
			_finishFl = true;
		}))
		{
			return true;
		}
		ADVCore.waitFunc = () =>
		{
			// The name label is cleared only after a choice has been made, so it stays visible
			// while the options are shown.
			if( _finishFl == true ) //選択しました。
			{
				labelNameArea.text	= string.Empty;
				return false;
			}
			return true;
		};
		return false;
	}

	bool CmdFunc_Sel2A()
	{
		string selectasset;
		// Asset names default to null when absent and are passed to SetA together with dicLdAS.
		if( !jsonCmd.TryGetString( "selectasset", out selectasset ) )	selectasset	= null;
		string returnasset;
		if( !jsonCmd.TryGetString( "returnasset", out returnasset ) )	returnasset	= null;
			
		telop_cam.enabled = true;

		JSONValue js;
		JSONValue js_ans;
		if( !jsonCmd.TryGetValue( "answer", out js_ans ) )
		{
			ADVCore.ExecJSCallBackFalse();
			return true;
		}
		
		List<object> 		name_lst = null;
		if( jsonCmd.TryGetValue( "question", out js ) )	//パラメータがある
		{
			if( js.Type == JSONValueType.String )
			{
				name_lst = new List<object>();
				name_lst.Add( js.Str );
			}
			else if( js.Type == JSONValueType.Array )	//ストリング配列
			{
				name_lst = new List<object>();
				for( int i=0; i<js.Array.Length; i++ )
				{
					name_lst.Add( js.Array[i].Str );
				}
			}
			else
			{
				ADVCore.ExecJSCallBackFalse();
				return true;
			}
		}
		
		if( name_lst != null )
		{
			textFuncWin.SetText( name_lst );
			textFuncWin.TextOut( false, false );
        	textDispWin.CreateUILabels( textFuncWin.lineLst );
        	backLog.Add( textFuncWin.lineLst );

			string namestr = string.Empty;
			string icon;
			if( jsonCmd.TryGetString( "icon", out icon ) )
			{
				namestr = ParamWatcher.GetShortName( icon );
			}
			else if( jsonCmd.ContainsKey( "nameStr" ) )
			{
				namestr = jsonCmd.GetString( "nameStr" );
			}
			else
			{
				namestr = name_str0;
			}
			labelNameArea.text = namestr;
		}

		JSONValue js_trans = null;		//遷移先情報
		if( !jsonCmd.TryGetValue( "trans", out js_trans ) )
		{
			js_trans = null;
		}
		bool _finishFl = false;
		// The question text, speaker name and choice handling are the same as in CmdFunc_Sel2.
		if( !sel2Ctrl.SetA( js_ans, js_trans, dicLdAS, selectasset, returnasset, (int no)=>
		{
			textFuncWin.Init();
			textDispWin.Clear();

			select = no;
			ADVCore.writer2.Add( "select", new JSONValue( (double)select ) );
			_finishFl = true;
		}))
		{
			return true;
		}
		ADVCore.waitFunc = () =>
		{
			if( _finishFl == true ) //選択しました。
			{
				labelNameArea.text	= string.Empty;
				return false;
			}
			return true;
		};
		return false;
	}

	bool CmdFunc_SendPParam2()
	{
		JSONObject	jo	= CmdFunc_SendPParam_SetData();

		if( CommuSelCtrl3.mode == CommuSelCtrl3.Mode.Event )
		{
			int newPoint = ctrl.GetEventPoint();
			jo.Add( "eventPoint", (double)newPoint );
			// dEventPoint is the gain measured from eventpoint0: if eventpoint0 is 120 and the
			// current points are 150, it sends 30.
			jo.Add( "dEventPoint", (double)( newPoint - CommuSelCtrl3.eventpoint0 ) );
		}

		ADVCore.writer2.Add( "data", jo );
		
		return true;
	}
	
	bool CmdFunc_PointUp()
	{
		ctrl.PointUp();

		return true;
	}

	bool CmdFunc_DispRewards()
	{
		bool finished = true;
		// Same wait pattern: the wait ends when the controller's callback sets finished to false.
		ctrl.ReqDispRewards( () =>		{				finished = false;			} );

		ADVCore.waitFunc = ()=>
		{
			return finished;
		};

		return false;
	}
	
	bool CmdFunc_DispChanceTime()
	{
		bool finished = true;
		ctrl.ReqDispChanceTime( () =>		{				finished = false;			} );
		
		ADVCore.waitFunc = () =>
		{
			return finished;
		};
		
		return false;
	}
	
	bool CmdFunc_MoveBg()
	{
		bool	b;
		// "on" true sets bg_stop false; if the key is absent, bg_stop is left as it was.
		if( jsonCmd.TryGetBoolean( "on", out b ) )	ctrl.bg_stop	= !b;
		
		return true;
	}

	bool CmdFunc_DispChanceTimeCounter()
	{
		bool	b;
		// If "on" is absent, the counter is shown.
		if( !jsonCmd.TryGetBoolean( "on", out	b ) )	b	= true;
		ctrl.DispChanceTimeCounter( b );
		
		return true;
	}

	bool CmdFunc_RunBPRecoverSeq()
	{
		bool finished = true;

		string	cid;
		// A missing cid is passed on as an empty string.
		if( !jsonCmd.TryGetString( "cid", out cid ) )	cid	= string.Empty;
		ctrl.BPRecoverFromScr( () => { finished = false; }, cid );

		ADVCore.waitFunc = () =>
		{
			return finished;
		};

		return false;
	}

	bool CmdFunc_NominationErrDialog()
	{
		bool finished = true;

		string	cid;
		// cid defaults to an empty string, as in CmdFunc_RunBPRecoverSeq.
		if( !jsonCmd.TryGetString( "cid", out cid ) )	cid	= string.Empty;
		ctrl.DispNominationErrDialog( cid, () => { finished = false; }  );

		ADVCore.waitFunc = () =>
		{
			return finished;
		};

		return false;
	}

	//通信データ受信
	bool CmdFunc_IM_Notify2()
	{
		JSONObject	jo;
		// Only an object under "value" is forwarded to ctrl; any other payload is ignored, and the
		// command still reports done.
		if( jsonCmdIm.TryGetObject( "value", out jo ) )
		{
			ctrl.Notify( jo );
		}
		return true;
	}
	
	/// <summary>
	/// Coroutine that plays the chance-time telop, fills in the bonus text and runs act once the
	/// telop object has been destroyed.
	/// </summary>
	public IEnumerator DispChanceTime( Action act )
    {
    	telop_cam.enabled = true;
		GameObject go		= GameObject.Instantiate( telop_chance ) as GameObject;
		Vector3		 pos	= go.transform.localPosition;
		Quaternion	 rot	= go.transform.localRotation;
		Vector3		 sc		= go.transform.localScale;
		go.transform.parent			= telop_panel.transform;
		go.transform.localScale		= sc;
		go.transform.localRotation	= rot;
		go.transform.localPosition	= pos;
		go.SendMessage( "PlayGroup", 1, SendMessageOptions.DontRequireReceiver );

		UILabel[]	labs	= go.GetComponentsInChildren<UILabel>();
		foreach( UILabel lab in labs )
		{
			if( lab.gameObject.name == "Label_guide" )
			{
				// The bonus setting is divided by 100 before formatting, so a setting of 150 puts
				// 1.5 into the label's format placeholder.
				lab.text	= string.Format( lab.text, ( ParamWatcher.settings.GetNumber( "chancetime_bonus" ) / 100 ) );
			}
		}

		while( true )
		{
			// The wait ends when Unity reports the instantiated telop as destroyed; until then the
			// coroutine yields once per frame.
			if( go == null )
			{
				telop_cam.enabled = false;
				break;
			}
			yield return null;
		}
		act();
    }
}
