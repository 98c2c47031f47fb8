/*
 * Toggle button inside a CardFilter. isEnabled shows or hides both state objects and the label,
 * and isSelected swaps between the normal and selected objects. A press toggles the selection and
 * stores it in PlayerPrefs under "CF" plus the current CardFilter.s_CardFilterMode name plus
 * m_value; AddButton reads the same key to restore the selection. Every press handler does nothing
 * while m_root.isReturnOK is true or events are disabled; otherwise it forwards the message to the
 * event target.
 */
using UnityEngine;

public class filterbutton_root : MonoBehaviour {
	public GameObject m_normal;
	public GameObject m_selected;
	public UILabel m_text;

	public CardFilter.CardFilterTabType m_tab;

	public CardFilter m_root;

	private void OnDestroy(){
		this.m_normal   = null;
		this.m_selected = null;
		this.m_text     = null;
		this.m_EventTerget = null;
		this.m_root = null;
	}

	public bool m_isEnabled = false;
	/// <summary>
	/// Enabling activates both state objects, and isSelected then hides one of them. For that
	/// reason Start and AddButton set isEnabled before isSelected.
	/// </summary>
	public bool isEnabled{
		get{
			return m_isEnabled;
		}
		set{
			m_isEnabled = value;

			if( m_isEnabled ){
				m_normal.SetActive(true);
				m_selected.SetActive(true);
				m_text.enabled = true;
			}
			else
			{
				m_normal.SetActive(false);
				m_selected.SetActive(false);
				m_text.enabled = false;
			}
		}
	}
	public bool m_isSelected = false;
	private bool m_EventEnable = true;
	public bool isSelected{
		get{
			return m_isSelected;
		}
		set{
			m_isSelected = value;
			
			if( m_isSelected ){
				m_normal.SetActive(false);
				m_selected.SetActive(true);
			}
			else
			{
				m_normal.SetActive(true);
				m_selected.SetActive(false);
			}
		}
	}
	
	// Use this for initialization
	private void Start () {
		// Replays the inspector values through the setters so the objects match the fields.
		// Selection is applied only when enabled, because applying it would re-show an object that
		// isEnabled just hid.
		this.isEnabled = m_isEnabled;
		if( m_isEnabled == true )
		{
			this.isSelected = m_isSelected;
		}
	}
	
	// Update is called once per frame
	private void Update () {
	}

	// NGUI String parameter
	public string m_value;

	public GameObject m_EventTerget;
	public GameObject EventTerget{
		get{
			return m_EventTerget;
		}
		set{
			m_EventTerget = value;
		}
	}
	public bool EventEnable {
		get{
			return m_EventEnable;
		}
		set{
			m_EventEnable = value;
			// Assumes both state objects carry a UIButton; a missing one throws here.
			m_normal.GetComponent<UIButton>().enabled = value;
			m_selected.GetComponent<UIButton>().enabled = value;

		}
	}

	private bool isLongPress = false;
	private void OnPrePressItem(GameObject go){

		if( m_root.isReturnOK ) {
			return;
		}
		
		if (!m_EventEnable)
			return;
		
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnPrePressItem", gameObject);
		}
	}

	private void OnPressItem(GameObject go){ // NGUI - Slider から送られてくる

		if( m_root.isReturnOK ) {
			return;
		}
		
		if (!m_EventEnable)
			return;
		
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnPressItem", gameObject);
		}

		// The target receives the message before the flip. The key joins the mode name and
		// m_value, so mode name A with value "7" gives "CFA7".
		this.isSelected = !this.isSelected;

		string modeKey = System.Enum.GetName (typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode);

		PlayerPrefs.SetInt ("CF" + modeKey + m_value, isSelected ? 1 : 0);


	}
	private void OnReleaseItem(GameObject go){

		if( m_root.isReturnOK ) {
			return;
		}
		
		if (!m_EventEnable)
			return;
		
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnReleaseItem", gameObject);
		}
	}
	private void OnLongPressItem(GameObject go){

		if( m_root.isReturnOK ) {
			return;
		}
		
		if (!m_EventEnable)
			return;

		if (isLongPress)
			return;
		
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnLongPressItem", gameObject);
		}
	}
	private void OnLongReleaseItem(GameObject go){

		if( m_root.isReturnOK ) {
			return;
		}
		
		if (!m_EventEnable)
			return;

		isLongPress = false;
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnLongReleaseItem", gameObject);
		}
	}
	private void OnDragPressItem(GameObject go){

		if( m_root.isReturnOK ) {
			return;
		}
		
		if (!m_EventEnable)
			return;
		
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnDragPressItem", gameObject);
		}
	}
	/// <summary>
	/// Disables the normal button and tints its tween sprite and the label with the disabled color.
	/// It then swaps UIDragScrollViewEx for UIDragScrollView, so dragging still scrolls the list
	/// but presses are no longer routed. Destroy takes effect at the end of the frame.
	/// </summary>
	public void SetDisable()
	{
		var bt = m_normal.GetComponent<UIButton>();
		bt.enabled = false;

		var sprite = bt.tweenTarget.GetComponent<UISprite> ();
		if (sprite != null) {
			sprite.color = bt.disabledColor;
		}
		Destroy (m_normal.GetComponent<UIDragScrollViewEx> ());
		m_normal.AddComponent<UIDragScrollView> ();
		m_text.color = bt.disabledColor;
	}

	public void AddButton( string text , string key , CardFilter.CardFilterTabType tab ){

		this.isEnabled = true;
		string modeKey = System.Enum.GetName (typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode);

		// A key that was never stored reads as 0, so the button starts unselected.
		this.isSelected = PlayerPrefs.GetInt ("CF" + modeKey + key, 0) == 1;

		m_text.text = text;
		m_value = key;
		m_tab = tab;
	}

	public void Reset(){

		this.isSelected = false;
		string modeKey = System.Enum.GetName (typeof(CardFilter.CharaSelectMode), CardFilter.s_CardFilterMode);
		// Writes 0 rather than deleting the key, so a later AddButton also reads it as unselected.
		PlayerPrefs.SetInt ("CF" + modeKey + m_value, 0);
	}

}
