/*
 * Acts as the static front end for a message dialog. Awake registers the first instance in s_inst,
 * and each static call checks IsValid before forwarding to that instance's MsgDlgCore. The Open
 * and OpenWithTitle overloads pass empty strings for an unused title and unused buttons, then
 * funnel into the full OpenWithTitle. That overload packs an OpenParam for Open(param), which
 * shows the optional background and wraps the click callback. Update forwards the Android back-key
 * check to the current window unless ErrDlg reports it is opening.
 */
using UnityEngine;

public class MsgDlg : MonoBehaviour {

	public static MsgDlg s_inst;

	public MsgDlgCore m_core;


	void OnDestroy () {
		m_core = null;
		// The static slot is cleared only if it still points here, so destroying a second instance
		// leaves the registered one in place.
		if ( s_inst == this ){
			s_inst = null;
		}
	}

	void Awake () {
		// Only the first instance registers; later ones are never reached through the static
		// calls.
		if ( s_inst == null ){
			s_inst = this;
		}
	}

	void Start () {
	
	}

	void Update () {
		if( m_core==null ) return;
		MsgDlgWindow obj = m_core.m_current;
		if( obj==null ) return;

		if( ErrDlg.IsOpening() ){
			//自分よりこっちが優先
			return;
		}
		obj.AndroidEscKeyCheck();
	}

	static public bool IsValid()
	{
		if ( s_inst == null ){
			return false;
		}
		if ( s_inst.m_core == null ){
			return false;
		}
		return true;
	}
	/// <summary>
	/// Opens a dialog stored in dialogData by id; an unknown id opens nothing, and clickCB is never
	/// called.
	/// </summary>
	static public void Open ( string id, System.Action<int> clickCB, bool bgOpen = false )
	{
		MsgDlgCore.TextData text = Find ( id );
		if ( text != null )
		{
			Open ( text, clickCB, bgOpen );
			return;
		}

	}
	static public void OpenBPRecover ( string button1, string button2, System.Action<int> clickCB, System.Action<GameObject> preOpenCB, bool bgOpen = false, bool escKeyEnable = false)
	{
		// Uses the BPRecover size with an empty title and message, and is the only overload that
		// forwards a preOpenCB to MsgDlgCore.
		OpenWithTitle ( MsgDlgCore.WindowSize.BPRecover, "", "", button1, button2, "", clickCB, preOpenCB, bgOpen, escKeyEnable);
	}
	static public void Open ( MsgDlgCore.WindowSize size, string msg, string button1, System.Action<int> clickCB, bool bgOpen = false, bool escKeyEnable = false)
	{
		OpenWithTitle ( size, "", msg, button1, "", "", clickCB, null, bgOpen , escKeyEnable);
	}
	static public void Open ( MsgDlgCore.WindowSize size, string msg, string button1, string button2, System.Action<int> clickCB, bool bgOpen = false, bool escKeyEnable = false)
	{
		OpenWithTitle ( size, "", msg, button1, button2, "", clickCB, null, bgOpen, escKeyEnable);
	}
	static public void Open ( MsgDlgCore.WindowSize size, string msg, string button1, string button2, string button3, System.Action<int> clickCB, bool bgOpen = false, bool escKeyEnable = false)
	{
		OpenWithTitle ( size, "", msg, button1, button2, button3, clickCB, null, bgOpen, escKeyEnable);
	}

	static public void OpenWithTitle ( MsgDlgCore.WindowSize size, string title, string msg, string button1, System.Action<int> clickCB, bool bgOpen = false, bool escKeyEnable = false)
	{
		OpenWithTitle( size, title, msg, button1, "", "", clickCB, null, bgOpen , escKeyEnable);
	}
	static public void OpenWithTitle ( MsgDlgCore.WindowSize size, string title, string msg, string button1, string button2, System.Action<int> clickCB, bool bgOpen = false, bool escKeyEnable = false)
	{
		OpenWithTitle( size, title, msg, button1, button2, "", clickCB, null, bgOpen, escKeyEnable);
	}
	static public void OpenWithTitle ( MsgDlgCore.WindowSize size, string title, string msg, string button1, string button2, string button3, System.Action<int> clickCB, System.Action<GameObject> preOpenCB, bool bgOpen = false, bool escKeyEnable = false)
	{
		if ( !IsValid() ){
			return;
		}
		MsgDlgCore.OpenParam param = new MsgDlgCore.OpenParam();
		param.m_size = size;
		param.m_title = title;
		param.m_message = msg;
		param.m_button1 = button1;
		param.m_button2 = button2;
		param.m_button3 = button3;
		param.m_clickCB = clickCB;
		param.m_preOpenCB = preOpenCB;
		param.m_escKeyEnable = escKeyEnable;
		Open ( param, bgOpen );
	}

	static public void Open ( MsgDlgCore.TextData data, System.Action<int> clickCB, bool bgOpen = false )
	{
		// Takes size, texts and the escape-key setting from the stored data; the caller supplies
		// only the callback and the background flag.
		OpenWithTitle ( data.m_size, data.m_title, data.m_message, data.m_button1, data.m_button2, data.m_button3, clickCB, null, bgOpen, data.m_escKeyEnable);
	}


	static public void Open( MsgDlgCore.OpenParam param, bool bgOpen = false){
		if ( !IsValid() ){
			return;
		}
		if ( bgOpen ){
			OpenBg();
		}
		System.Action<int> cb = param.m_clickCB;
		// The wrapper runs the caller's callback at most once, because cb is cleared after its
		// first call. When this call opened the background, CloseBg runs after the callback on
		// every click.
		param.m_clickCB =
			(int result) => {
				if ( cb != null ){
					cb(result);
					cb = null;
				}
				//コールバック後に閉じて上げれば、バグらないです！
				if ( bgOpen ){
					CloseBg();
				}
			};
		s_inst.m_core.open(param);
	}
	static public bool IsOpening(){
		if ( !IsValid() ){
			return false;
		}
		return s_inst.m_core.isOpening ();
	}
	static public void Close()
	{
		if ( !IsValid() ){
			return;
		}
		s_inst.m_core.close ( false );
	}

	static public void OpenBg()
	{
		if( !IsValid() ) return;
		s_inst.m_core.openBg();
	}
	static public void CloseBg()
	{
		if( !IsValid() ) return;
		s_inst.m_core.closeBg();
	}
	static public bool IsBgOpening()
	{
		if( !IsValid() ) return false;
		return s_inst.m_core.isBgOpening();
	}
	
	/// <summary>
	/// Returns Clone() of the stored entry rather than the entry itself, and null for an unknown
	/// id.
	/// </summary>
	static public MsgDlgCore.TextData Find( string id )
	{
		if ( !dialogData.DialogDic.ContainsKey( id )){
			return null;
		}
		return dialogData.DialogDic [ id ].Clone();
	}

}
