/*
 * Drives the serial-code window. The send button is enabled only for non-empty text within the
 * input's character limit. Sending calls use_serialcode; an error shows its dialog and unlocks the
 * field, while success shows the serial_input message and, once it closes, closes through
 * EventTerget or runs the static act callback.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public class window_inputcode : MonoBehaviour
{
	public	UIButton		m_search;
	private	BtnOpe			m_searchOpe;
	public	UIInput			m_searchID;
	public	UILabel			m_myID;

	private	GameObject	m_EventTerget;

	private	static	System.Action	m_act = null;

	void OnDestroy()
	{
		m_search = null;
		m_searchOpe = null;
		m_searchID = null;
		m_myID = null;
		m_EventTerget = null;
		m_act = null;
	}

	void Awake()
	{
		m_searchOpe = m_search.gameObject.GetComponent<BtnOpe>();
	}
		
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	private void OnEnable()
	{
		// Recomputes the button state on each enable, since the field keeps its text between
		// openings.
		int st = m_searchID.value.Length;
		bool fl = st > 0 && st <= m_searchID.characterLimit;
		m_searchOpe.SetActive(fl);
		m_searchOpe.SetActiveColor(fl);
		m_searchID.enabled = true;
	}

	public GameObject EventTerget {
		get { return m_EventTerget;}
		set { m_EventTerget = value;}
	}

	public System.Action	act {
		get { return m_act;}
		set { m_act = value;}
	}
	

	public void	OnChengedInput()
	{
		int st = m_searchID.value.Length;
		if ( st > 0 && st <= m_searchID.characterLimit ) {	/* 制限文字数を超えてたら検索ボタンを押せなくする */
			m_searchOpe.SetActive(true);
			m_searchOpe.SetActiveColor(true);
		} else {
			m_searchOpe.SetActive(false);
			m_searchOpe.SetActiveColor(false);
		}
	}
	
	private	IEnumerator	_SendSerialCode()
	{
		int sc = 0;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(
			EndPoints.s_inst.use_serialcode(m_searchID.value),
			delegate(int _st,string _txt){
				sc = _st;
			},
			true
		));

		if ( sc != 0 )
		{
			// Waits for the error dialog before re-enabling input so it cannot be sent again while
			// it is shown.
			yield return StartCoroutine ( ErrDlg.OpenSAErr(sc, true, null) );
			m_searchOpe.ReleaseAutoDisable();
			m_searchID.enabled = true;
			yield break;
		}

		bool dlgClose = false;
		MsgDlg.OpenBg();
		// The background dialog is closed inside the callback, once the player dismisses the
		// message.
		MsgDlg.Open("serial_input",(int ret)=> {
			dlgClose = true;
			MsgDlg.CloseBg();
			},false );

		while ( !dlgClose ){ yield return null; }

		if ( m_EventTerget != null ){
			m_EventTerget.SendMessage("OnClickCloseDialg", this.gameObject);
		} else {
			if ( m_act != null ){
				m_act();
			}
		}

		yield return true;
	}


	public	void	OnClickSearch()
	{
		if ( TouchScreenKeyboard.visible ) { return; }	/* キーボード操作中は無視しとく */
		
		if ( !m_searchID.enabled ){
			return;
		}
		// The field is locked before the length check, acting as a guard against sending twice.
		m_searchID.enabled = false;
		
		if ( m_searchID.value.Length <= m_searchID.characterLimit ){
			StartCoroutine(_SendSerialCode());
		}
	}

	public	void	OnClickReturn()
	{
		// The same lock stops the window from closing while a send is running.
		if ( !m_searchID.enabled ){
			return;
		}
		m_searchID.enabled = false;
		
		if ( m_EventTerget != null ){
			m_EventTerget.SendMessage("OnClickCloseDialg", this.gameObject);
		} else {
			if ( m_act != null ){
				m_act();
			}
		}
	}
}
