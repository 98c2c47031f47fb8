/*
 * Drives the nickname-change window. OnEnable fills the field with the current nickname, and each
 * edit disables the send button once the text is longer than TextLimit. Sending trims and cuts the
 * name, screens it with CheckInputWord, calls updatenickname on the server, then stores the
 * returned nickname in ParamWatcher.player. Errors show a dialog and unlock the field; success
 * closes through EventTerget by SendMessage or, when none is set, runs the static act callback.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;
using System.Text.RegularExpressions;

public class window_changename : MonoBehaviour
{
	public	UIButton	m_search;
	public	BtnOpe		m_searchOpe;
	public	UIInput		m_searchID;
	public	UILabel		m_myID;

	/// <summary>
	/// Maximum nickname length in characters, checked on input and again before sending.
	/// </summary>
	[SerializeField]
	int TextLimit	= 8;
	string m_initialStr;

	private	GameObject	m_EventTerget;
	public	GameObject	EventTerget {
		get { return m_EventTerget;}
		set { m_EventTerget = value;}
	}

	/// <summary>
	/// Static, so a callback set through act is shared by every instance of this window.
	/// </summary>
	private	static	System.Action	m_act = null;

	void OnDestroy()
	{
		m_search = null;
		m_searchOpe = null;
		m_searchID = null;
		m_myID = null;
		m_EventTerget = null;
	}

	void Awake()
	{
		m_searchOpe = m_search.gameObject.GetComponent<BtnOpe>();
	}
		
	// Use this for initialization
	void Start()
	{
		if ( ParamWatcher.requireClearCharacterInfo ){
			ParamWatcher.ClearCharacterInfoOfUILabel(m_myID);
		}

	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
	
	private void OnEnable()
	{
		m_initialStr = ParamWatcher.player["nickname"].Str;
		m_searchID.value = m_initialStr;
		// The field's enabled flag doubles as a guard against a second send while one is running.
		m_searchID.enabled = true;
	}

	public System.Action	act {
		get { return m_act;}
		set { m_act = value;}
	}
	

	public void	OnChengedInput()
	{
		int urdoLen = m_searchID.value.Length;
		if ( urdoLen > TextLimit ) {
			m_searchOpe.SetActive(false);
			m_searchOpe.SetActiveColor(false);
		} else {
			m_searchOpe.SetActive(true);
			m_searchOpe.SetActiveColor(true);
		}
    }

	/// <summary>
	/// Returns false only when the upper-cased text has a '[' whose first ']' lies exactly 7
	/// characters later with all six characters between them hex digits. Example: "AB[FF00AA]"
	/// gives false and "AB[FF00AG]" gives true; text with no '[' gives true.
	/// </summary>
	public	static	bool	CheckInputWord(string s)
	{
		string str = s.ToUpper();
		Regex hexRegex = new Regex(@"[0123456789ABCDEF]");
		int first = str.IndexOf("[");
		if ( first != -1 ) {
			if ( str.IndexOf("]") == first + 7 ) {
				bool credit = false;
				for ( int i=first+1; i < first+7; ++i ) {
					string lower = str[i].ToString();
					if (hexRegex.IsMatch(lower)) {
						continue;
					}
					credit = true;
				}
				return credit;
			} 
		}
		return true;
	}

	private	IEnumerator	_Changename()
	{
		string	newName = m_searchID.value.Trim();
		// Trailing backslashes are removed after whitespace trimming.
		newName = newName.TrimEnd(new char[] {'\\'});
		if ( newName.Length > TextLimit ) {
			newName = newName.Substring(0,TextLimit);
			m_searchID.value = newName;
			// Shows the shortened name in the field briefly before sending it.
			yield return new WaitForSeconds(0.5f);
		}

		int sc = 0;
		string txt = string.Empty;
		if ( CheckInputWord(newName) ) {
			yield return StartCoroutine(EndPoints.s_inst.ExCall(
				EndPoints.s_inst.updatenickname(newName),
				delegate(int _st,string _txt){
					sc = _st;
					txt = _txt;
				},
				true
			));
		} else {
			// A rejected name takes the same error path as a server error code.
			sc = 4005;
		}

		if ( sc != 0 )
		{
			MsgDlgCore.TextData	ds = ErrDlg.FindSAErr(sc);
			if ( ds != null ){
				bool dlgClose = false;
				ErrDlg.Open(ds,(int result) => { 
					dlgClose = true;
				},true, null );
				while ( !dlgClose ){ yield return null; }
			}
			// Unlocks both the field and the button so the player can try again.
			m_searchID.enabled = true;
			m_searchOpe.ReleaseAutoDisable();
		}
		else {
			JSONObject	data = JSONObject.Parse(txt);
			// Applies the nickname from the server response, not the one typed.
			if ( data.TryGetString("nickname", out newName) ) {
				ParamWatcher.player.Add("nickname",JSONObject.DecodeUTF(newName));
			}
			
			if ( m_EventTerget != null ){
				m_EventTerget.SendMessage("OnClickCloseDialg", this.gameObject);
			} else {
				if ( m_act != null ){
					if ( ParamWatcher.requireClearCharacterInfo ){
						ParamWatcher.ClearCharacterInfoOfUILabel(m_myID);
					}
					m_act();
				}
			}
		}
		yield return true;
	}
			
	public void OnClickSearch()
	{
		if ( TouchScreenKeyboard.visible ) { return; }	/* キーボード操作中は無視しとく */

		// Compared with the input's own characterLimit, not TextLimit.
		if ( m_searchID.value.Length <= m_searchID.characterLimit ){
			if ( !m_searchID.enabled ){
				return;
			}
			m_searchID.enabled = false;
			StartCoroutine(_Changename());
		}
	}
	public	void	OnClickReturn()
	{
		if ( m_EventTerget != null ){
			m_EventTerget.SendMessage("OnClickCloseDialg", this.gameObject);
		} else {
			if ( m_act != null ){
				m_act();
			}
		}
	}

	public void OnSubmit()
	{
		if ( ParamWatcher.requireClearCharacterInfo ){
			ParamWatcher.ClearCharacterInfoOfUILabel(m_myID);
		}
	}
}
