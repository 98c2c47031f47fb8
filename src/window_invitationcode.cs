/*
 * Invitation-code dialog whose input starts disabled. Its create button disables the input and
 * asks EventTarget to close the dialog with OnClickCloseDialg, passing this GameObject. Without a
 * target, the click does nothing.
 */
using UnityEngine;

public class window_invitationcode : MonoBehaviour {
	public UIButton m_search;
	public UIInput m_searchID;
	public UILabel m_myID;

	private GameObject m_EventTarget;

	void OnDestroy () {
		m_search = null;
		m_searchID = null;
		m_myID = null;
		m_EventTarget = null;
	}
	void Start () {
		m_searchID.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	//アクティブ、パッシブ切り替わり時
	void OnEnable()
	{
	}
	
	//呼び出し情報先の取得値
	public GameObject EventTarget { get { return m_EventTarget; } set { m_EventTarget = value; } }

	public void OnChengedInput()
	{
	}
	public void OnClickCreateUser()
	{
		if ( m_EventTarget != null ){
			m_searchID.enabled = false;
			m_EventTarget.SendMessage("OnClickCloseDialg", this.gameObject);
		}
	}
}
