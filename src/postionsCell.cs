/*
 * Single-choice group over a fixed array of sortbutton_root slots. AddButton fills the slots in
 * order, and setCount counts the filled ones; only those are touched by UnselectedAll and
 * OnPressItem. A press selects just the pressed button and then stops event handling. Messages are
 * forwarded to the event target with the pressed object as the argument.
 */
using UnityEngine;


//!< CategoryTypeのボタンを全部持つ
public class postionsCell : MonoBehaviour {

	[SerializeField]
	public sortbutton_root[] sortbutton_roots;

	private int setCount = 0;

	private void OnDestroy(){
		this.sortbutton_roots= null;
		this.m_EventTerget = null;
	}

	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
	}
	
	/// <summary>
	/// Calls past capacity are ignored. For example, with 5 slots and 2 buttons added,
	/// GetRemainCount returns 3.
	/// </summary>
	public void AddButton( string text, string val, bool selected = false ){
		if( setCount >= sortbutton_roots.Length ){
			return;
		}
		sortbutton_roots[setCount].isEnabled = true;
		sortbutton_roots[setCount].isSelected = selected;
		sortbutton_roots[setCount].m_text.text = text;
		sortbutton_roots[setCount].m_value = val;

		setCount = setCount + 1;
	}
	
	public void UnselectedAll(){
		for (int i = 0; i < setCount; ++i) {
			sortbutton_roots[i].isSelected = false;
		}
	}
	public int GetRemainCount(){
		return (sortbutton_roots.Length - setCount);
	}
	
	
	private GameObject m_EventTerget;
	public GameObject EventTerget{
		get{
			return m_EventTerget;
		}
		set{
			m_EventTerget = value;
		}
	}

	private bool isLongPress = false;
	private bool m_EventEnable = true;
	public bool EventEnable {
		get{
			return m_EventEnable;
		}
		set{
			m_EventEnable = value;
		}
	}
	private void OnPrePressItem(GameObject go){

		if (!m_EventEnable)
			return;
		
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnPrePressItem", go);
		}
	}
	
	/// <summary>
	/// Selects only the pressed button and sets EventEnable to false on every filled button and on
	/// this cell, so later messages are dropped until EventEnable is set true again.
	/// </summary>
	private void OnPressItem(GameObject go){ // NGUI - Slider から送られてくる
		
		if (!m_EventEnable)
			return;
		
		for (int i = 0; i < setCount; ++i) {
			if (sortbutton_roots[i].gameObject != go) {
				sortbutton_roots[i].isSelected = false;
			} else {
				sortbutton_roots[i].isSelected = true;
			}
			sortbutton_roots[i].EventEnable = false;
		}

		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnPressItem", go);
		}

		m_EventEnable = false;
	}
	private void OnReleaseItem(GameObject go){

		if (!m_EventEnable)
			return;
		
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnReleaseItem", go);
		}
	}
	private void OnLongPressItem(GameObject go){
		if (!m_EventEnable)
			return;
		
		if (isLongPress)
			return;
		
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnLongPressItem", gameObject);
		}
	}
	private void OnLongReleaseItem(GameObject go){

		if (!m_EventEnable)
			return;

		isLongPress = false;
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnLongReleaseItem", go);
		}
	}
	private void OnDragPressItem(GameObject go){

		if (!m_EventEnable)
			return;
		
		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnDragPressItem", go);
		}
	}
}
