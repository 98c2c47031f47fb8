/*
 * Runs one character card slot under NGUI: it shows or wipes the card's icon, labels and marks,
 * picks a base sprite and tap behaviour from a layout number, and relays touch messages from its
 * children to a listener. Init stores the data indices and applies the layout through InitBG and
 * ReInitBG. Each input handler checks isGray, EventEnable and isPushEnable, plays a push tween
 * chosen by the touched object's name, stores that object in m_selectGO and sends the same message
 * to EventTerget with this card's GameObject. Wiping is deferred: m_isDestroyRequest makes the
 * next Update clear the display once.
 */
using UnityEngine;
using System;

using Boomlagoon.JSON;

/// <summary>
/// キャラカード台座
/// </summary>
public class chararoot : MonoBehaviour
{
	public Tutorial.Progress tutoProg;

	public UnityEngine.GameObject m_root;
	public UITexture	m_icon;
	/// <summary>
	/// Texture the icon held at Awake; OnDestroy unsets the icon only when it holds a texture other
	/// than this one.
	/// </summary>
	private UnityEngine.Texture oldTexture;

	public Card			m_cardBase;

	public UISprite		m_base;
	public UILabel		m_level;
	public UILabel		m_name;
	public UISprite[]	m_marks;
	public UISprite		m_friend;
	public UISprite		m_dere;

	public UISprite m_cardEmpty;

	// 表示に利用するデータの登録番号
	public int			m_dataIndex;

	// 全データからみた、このデータの番号
	public int			m_allDataIndex;
	public bool			m_isDestroyTexture = true;

	// どこをタッチしたか
	public UnityEngine.GameObject m_selectGO;

	// ロード済みか判定
	public bool	m_isLoadDone;

	// ロード中フラグ
	public bool	m_isLoading;

	/// <summary>
	/// Set to ask for the card to be emptied; Update handles it on the next frame and resets it, so
	/// one request clears once.
	/// </summary>
	public bool m_isDestroyRequest;


	public UnityEngine.GameObject	m_logintimeRoot;
	public UILabel					m_logintime;

	public UnityEngine.GameObject m_loading;

	public TweenCtrl m_postionInit;
	public TweenCtrl m_hideOn;

	public TweenCtrl m_push;
	public TweenCtrl m_pushc;

	// 編成しているデッキ番号
	public UnityEngine.GameObject	m_selectDeckRoot;
	public UILabel					m_selectDeckLabel;

	//ON移動は行わない
	public bool	isPushEnable;

	/// <summary>
	/// Gate for SetDragTargetSelf; while false, that call leaves the drag targets untouched.
	/// </summary>
	public bool isDrag;

	// 仕様変更　パーティ情報を最初から持たせておく
	public TeamInfo.chararootInfo	m_pInfo;

	public Vector3 ov3;
	/// <summary>
	/// Layout number saved by InitBG; ReInitBG reads it again, so calling ReInitBG alone reapplies
	/// the last layout, and a value with no case leaves the base sprite and isPushEnable as they
	/// were.
	/// </summary>
	public int setBGNo;

	public JSONObject m_supportJSONObj;

	// ＥＶＥＮＴ
	public GameObject m_playerrank_position;
    public playerrank_assets2 m_playerRank;

	public UITexture icon
	{
		set{ m_icon = value;}
		get{return m_icon;}
	}


	/// <summary>
	/// Detaches the icon texture only when it differs from the one captured in Awake, then drops
	/// every reference this component holds.
	/// </summary>
	void OnDestroy () {

	 	if( oldTexture != m_icon.mainTexture )
        {    
            m_icon.mainTexture = null;
        }
        
    	m_root = null;
        m_icon = null;     
        oldTexture = null;

        m_cardBase = null;
           
        m_base = null;    
        m_level = null;
        m_name = null;
        m_marks = null;
        m_friend = null;  
        m_dere = null;   

        m_cardEmpty = null;
        m_selectGO = null;

        m_logintimeRoot = null;
        m_logintime = null;
        m_loading = null;
        m_postionInit = null;
        m_hideOn = null;
        m_push = null;
        m_pushc = null;


        m_selectDeckRoot = null;
        m_selectDeckLabel = null;

        //クラスも破棄
        m_pInfo = null;;
        m_EventTerget = null;
        m_supportJSONObj = null;
        m_playerrank_position = null;
        m_playerRank = null;
    }


 	void Awake()
    {
     	// m_pInfo is replaced with a fresh instance here, so any earlier value is discarded.
     	m_pInfo = new TeamInfo.chararootInfo();

        if( m_icon != null )
        {
            oldTexture = m_icon.mainTexture;
        }
        m_isDestroyRequest = false;
        m_isLoading = false;
        m_isLoadDone = false;

        // An empty string hides m_selectDeckRoot, so every card starts with no deck label;
        // m_selectDeckRoot must already be assigned when Awake runs.
        SetSelectedDeckText( string.Empty );

	    ov3 = Vector3.zero;
    }

		// Use this for initialization
	void Start () {

		// Marks and the dere and friend sprites start hidden; SetMark turns one mark back on.
		for( int ii = 0; ii < m_marks.Length; ii++ )
		{
			m_marks[ii].enabled = false;
		}
		m_dere.enabled = false;
		m_friend.enabled = false;
	}

	// Update is called once per frame
	void Update () {



		// Deferred clear: labels, badges, login time and card textures are wiped, the icon and
		// empty placeholder are faded to alpha 0, the base returns to "loadingbase", and
		// m_isLoadDone becomes false so the card counts as not loaded.
		if (m_isDestroyRequest)
		{
			m_isDestroyRequest = false;
			m_level.text = string.Empty;
			m_name.text = string.Empty;
			m_dere.enabled = false;
			m_friend.enabled = false;

			m_logintimeRoot.SetActive( false );

			// アイコン画像等は削除
			m_cardBase.destroyTexture();
			m_cardBase.SetElementType( null, string.Empty, string.Empty, false );

			//----
	        if (icon.mainTexture != oldTexture) {
	            icon.mainTexture = null;
	        }
	         
			icon.mainTexture = null;
	        icon.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
			m_cardEmpty.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
			// This sprite name also matters to OnPressItem and OnReleaseItem, which forward
			// touches on other children only while the base is "loadingbase" or a tutorial is
			// attached.
			m_base.spriteName = "loadingbase";

			

			m_isLoadDone = false;
		}
	}

	/// <summary>
	/// Appends "_" plus addname to the icon, empty placeholder and base objects; the input handlers
	/// test names with Contains, so a name holding "empty" still matches after renaming, e.g.
	/// "empty" becomes "empty_3".
	/// </summary>
	public void RenameObject( string addname )
	{
		string rename = m_icon.gameObject.name;
		m_icon.gameObject.name = rename + ("_"+addname);

		rename = m_cardEmpty.gameObject.name;
		m_cardEmpty.gameObject.name = rename + ("_"+addname);

		rename = m_base.gameObject.name;
		m_base.gameObject.name = rename + ("_"+addname);
	}

	// ドラッグ目標となるキャラカードを、親のスクロール対象物に指定し直す
	public void SetDragTargetMoveDimension( Vector2 v2 )
	{
		// GetComponentsInChildren is called without includeInactive, so only drag components on
		// active objects under this card are updated.
		UIDragScrollViewEx[] oneChara = gameObject.GetComponentsInChildren<UIDragScrollViewEx>();
		foreach( var ss in oneChara )
		{
			ss.DragTargetMoveDimension = v2;
		}
	}

	public void SetDragDistance( Vector2 v2 )
	{
		UIDragScrollViewEx[] oneChara = gameObject.GetComponentsInChildren<UIDragScrollViewEx>();
		foreach( var ss in oneChara )
		{
			ss.dragDistance = v2;
		}
	}

	// ドラッグ目標となるキャラカードを、親のスクロール対象物に指定し直す
	public void SetDragTargetSelf()
	{
		if( !isDrag )
			return;


		UIDragScrollViewEx[] oneChara = gameObject.GetComponentsInChildren<UIDragScrollViewEx>();
		foreach( var ss in oneChara )
		{
			ss.DragTarget = gameObject;
		}
	}
	//
	public void SetDragTargetOff()
	{
		UIDragScrollViewEx[] oneChara = gameObject.GetComponentsInChildren<UIDragScrollViewEx>();
		foreach( var ss in oneChara )
		{
			ss.DragTarget = null;
		}
	}
	//
	public void ReInitBG()
 	{
 		// Cases 0, 2, 3, 4 and 5 also snap the position tween; 1, 6, 7 and 8 only change sprite
 		// and tap flag. isPushEnable ends false for 4, 6, 7 and 8, which makes every input handler
 		// return before forwarding.
 		switch( setBGNo )
        {
        case 0:
        	//PVE　パーティ画面
        	m_base.spriteName = "base";
        	m_postionInit.Play( 10 ); // set end
	    	isPushEnable = true;
	    	break;
        case 1:
        	//PVE　パーティ画面　２列目以降
        	m_base.spriteName = "base2";
	    	isPushEnable = true;
	    	break;
	    case 2:
	    	//PVE　フレンド画面
        	m_base.spriteName = "loadingbase";
        	m_postionInit.Play( 10 ); // set end
	    	isPushEnable = true;
	    	break;
	    case 4:
	    	//PVE　フレンド画面
        	m_base.spriteName = "loadingbase";
        	m_postionInit.Play( 10 ); // set end
	    	isPushEnable = false;
	    	break;
	    case 3:
	    	//２列目台座
			m_base.spriteName = "base2";
        	m_postionInit.Play( 10 ); // set end
	    	isPushEnable = true;
	    	break;
	    case 6:
	    	//初期パーティでもなくフレンドでもない
        	m_base.spriteName = "loadingbase";
			isPushEnable = false;
	    	break;
	    case 7:
	    	// PVPロビー用
        	m_base.spriteName = "pvpbase";
			isPushEnable = false;
	    	break;
	    case 8:
	    	// PVPロビー用
        	m_base.spriteName = "propertybase";
			isPushEnable = false;
	    	break;
	    case 5:
	    	//PVE　パーティ画面
        	m_base.spriteName = "base";
        	m_postionInit.Play( 10 ); // set end
	    	isPushEnable = true;
	    	break;
        default:
        	break;
        }
 	}


 	public void InitBG( int bgno )
 	{
 		setBGNo = bgno;
 		ReInitBG();
 	}


	public void Init( int index, int allindex, int bgno )
	{
		m_dataIndex = index;
		m_allDataIndex = allindex;
		InitBG( bgno );
	}

	//----
	// グレイアウト化
	bool isGray;
	/// <summary>
	/// Dims base, level, marks, dere, every active child UITexture and the card frame's sprites and
	/// labels to half grey. isGray is private and nothing in this class clears it, so afterwards
	/// all input handlers ignore touches for the life of the component.
	/// </summary>
	public void SetGray()
	{
		isGray = true;


		m_base.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
		m_level.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
		for( uint ii = 0; ii < m_marks.Length; ii ++ )
		{
			m_marks[ii].color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
		}
		m_dere.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );

		// アイコン
		{
			var ts = gameObject.GetComponentsInChildren<UITexture>();
			foreach( var t in ts )
			{
				t.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
			}
		}

		//カード枠系
		{
			var ss = m_cardBase.GetComponentsInChildren<UISprite>();
			foreach( var s in ss )
			{
				s.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
			}
			var ll = m_cardBase.GetComponentsInChildren<UILabel>();
			foreach( var l in ll )
			{
				l.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
			}
		}
	}

	/// <summary>
	/// Shows at most one mark: all are hidden first, then index no is shown if it is below the
	/// array length, so passing m_marks.Length hides them all; no must not be negative.
	/// </summary>
	public void SetMark( int no )
	{
		for( int ii = 0; ii < m_marks.Length; ii ++ )
		{
			m_marks[ii].enabled = false;
		}
		if( no < m_marks.Length )
		{
			m_marks[no].enabled = true;
		}
	}

	public void SetLoadTexturEnabl( bool sw )
	{
		m_cardBase.m_base.enabled = sw;
		if( m_cardBase.m_frame != null )
			m_cardBase.m_frame.enabled = sw;
		m_icon.enabled = sw;
	}
	/// <summary>
	/// Forces the base, optional frame and icon to redraw, then makes them visible through
	/// SetLoadTexturEnabl(true).
	/// </summary>
	public void SetDirty()
	{
		m_cardBase.m_base.SetDirty();
		if( m_cardBase.m_frame != null )
			m_cardBase.m_frame.SetDirty();
		m_icon.SetDirty();

		//----
		SetLoadTexturEnabl( true );
	}

	//-------------------------------
	public void SetSelectedDeckText( string str )
	{
		if( string.IsNullOrEmpty( str ) )
		{
			m_selectDeckRoot.SetActive( false );
		}
		else
		{
			m_selectDeckRoot.SetActive( true );
			m_selectDeckLabel.text = str;
		}
	}

	//-----
	// index のアニメーションを再演出
	public void TweenGO( int index )
	{
		// Only tweeners in group index are rewound and run; every other tweener under the card is
		// disabled, so TweenGO(2) stops groups 0 and 1 wherever they are.
		UITweener[] popUI = gameObject.GetComponentsInChildren<UITweener>();
		foreach( var ss in popUI )
		{
			if( ss.tweenGroup == index )
			{
				//先頭に戻して、アニメーションを再開
				ss.ResetToBeginning();
				ss.enabled = true;
			}
			else
			{
				ss.enabled = false;
			}
		}
	}

	/// <summary>
	/// The custom drag components receive a flag, whereas plain UIDragScrollView components are
	/// enabled or disabled as a whole.
	/// </summary>
	public void scrollViewEnableSwitch( bool sw )
	{
		UIDragScrollViewEx[] uis = GetComponentsInChildren<UIDragScrollViewEx>();
		for( int ii = 0; ii < uis.Length; ii++ )
		{
			uis[ii].m_scrollViewEnable = sw;
		}

		UIDragScrollView[] uis2 = GetComponentsInChildren<UIDragScrollView>();
		for( int ii = 0; ii < uis2.Length; ii++ )
		{
			uis2[ii].enabled = sw;
		}
	}


//-----------
	GameObject	m_EventTerget;
	public GameObject EventTerget
	{
		set{ m_EventTerget = value;}
		get{ return m_EventTerget; }
	}

	bool m_EventEnable = true;
	public bool EventEnable
	{
		set{ m_EventEnable = value;}
		get{ return m_EventEnable; }
	}

    /// <summary>
    /// Gates are checked in order: grey, EventEnable, isPushEnable. A touch on a child whose name
    /// holds neither "texture_chara" nor "empty" plays no tween but is still forwarded here.
    /// </summary>
    void OnPrePressItem( GameObject go )
	{
        if( isGray )
            return;

        if( m_EventEnable == false )
			return;

        if( isPushEnable == false )
        	return;

        if( go.name.Contains( "texture_chara" ) )
		{
			m_pushc.Play( 1 ); // Loop End
		}
		else if( go.name.Contains( "empty" ) )
		{
			m_push.Play( 1 ); // Loop End
		}

        // m_selectGO is written only when a listener exists, so with no EventTerget it keeps the
        // earlier touch.
        if( m_EventTerget != null )
        {
        	m_selectGO = go;
            m_EventTerget.SendMessage( "OnPrePressItem" , this.gameObject );
        }
    }

    /// <summary>
    /// Unlike OnPrePressItem, a touch on any other child is dropped unless a tutorial progress
    /// object is attached or the base is still "loadingbase".
    /// </summary>
    void OnPressItem( GameObject go )
	{
        if( isGray )
            return;

        if( m_EventEnable == false )
			return;

        if( isPushEnable == false )
        	return;

		if( go.name.Contains( "texture_chara" ) )
		{
			m_pushc.Play( 3 ); // Loop End
		}
		else if( go.name.Contains( "empty" ) )
		{
			m_push.Play( 3 ); // Loop End
		}
	    else if( tutoProg == null && m_base.spriteName != "loadingbase" )
	    {
	       return;
	   	}


        if( m_EventTerget != null )
        {
        	m_selectGO = go;
            m_EventTerget.SendMessage( "OnPressItem" , this.gameObject );
        }
    }

    /// <summary>
    /// Filters exactly like OnPressItem and forwards "OnReleaseItem".
    /// </summary>
    void OnReleaseItem( GameObject go )
	{
        if( isGray )
            return;

        if( m_EventEnable == false )
			return;

		if( isPushEnable == false )
			return;

		if( go.name.Contains( "texture_chara" ) )
		{
			m_pushc.Play( 3 ); // Loop End
		}
		else if( go.name.Contains( "empty" ) )
		{
			m_push.Play( 3 ); // Loop End
		}
	    else if( tutoProg == null && m_base.spriteName != "loadingbase" )
	    {
	       return;
	   	}


		if( m_EventTerget != null )
        {
        	m_selectGO = go;
            m_EventTerget.SendMessage( "OnReleaseItem" , this.gameObject );

        }
    }


    /// <summary>
    /// Latch that lets one long press through until OnLongReleaseItem clears it; long-press
    /// messages in between return early.
    /// </summary>
    bool isLongPress = false;
    void OnLongPressItem( GameObject go )
	{
        if( isGray )
            return;

        if( m_EventEnable == false )
			return;

        if( isPushEnable == false )
        	return;

        if( isLongPress == true )
        	return;

        isLongPress = true;

        if( go.name.Contains( "texture_chara" ) )
		{
			m_pushc.Play( 3 ); // Loop End
		}
		else if( go.name.Contains( "empty" ) )
		{
			m_push.Play( 3 ); // Loop End
		}

        if( m_EventTerget != null )
        {
        	m_selectGO = go;
            m_EventTerget.SendMessage( "OnLongPressItem" , this.gameObject );
        }
    }

    void OnLongReleaseItem( GameObject go )
	{
        isLongPress = false;

        if( isGray )
            return;

        if( m_EventEnable == false )
			return;

        if( isPushEnable == false )
        	return;


        // The flag is also cleared on entry, so a blocked release still ends the long press.
        isLongPress = false;

        if( go.name.Contains( "texture_chara" ) )
		{
			m_pushc.Play( 3 ); // Loop End
		}
		else if( go.name.Contains( "empty" ) )
		{
			m_push.Play( 3 ); // Loop End
		}

        if( m_EventTerget != null )
        {
        	m_selectGO = go;
            m_EventTerget.SendMessage( "OnLongReleaseItem" , this.gameObject );
        }
    }


    /// <summary>
    /// Forwards drag-start presses after the same three gates, with no tween and no name check.
    /// </summary>
    void OnDragPressItem( GameObject go )
	{
        if( isGray )
            return;

        if( m_EventEnable == false )
			return;

        if( isPushEnable == false )
        	return;


        if( m_EventTerget != null )
        {
        	m_selectGO = go;
            m_EventTerget.SendMessage( "OnDragPressItem" , this.gameObject );
        }
    }
}
