/*
 * Relays a card's touch events to EventTerget by SendMessage: pre-press, press, release, long
 * press, long release and drag. It passes its own GameObject rather than the one it received.
 */
using UnityEngine;

public class card_group : MonoBehaviour 
{
	public GameObject m_EventTerget;
	public GameObject EventTerget
	{
		get { return m_EventTerget; }
		set { m_EventTerget = value; }
	}
	
	
	bool isLongPress = false;

	// Use this for initialization
	void Start () {}

	// Update is called once per frame
	void Update () {}

	#region カードのイベントはこっちに送ります。
	//カードを押す準備
	void OnPrePressItem(GameObject go){
		// An unset target silently drops the event. SendMessage still expects a receiver on the
		// target.
		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnPrePressItem", gameObject);	//全体に送る
	}
	//カードを押し始めた
	void OnPressItem(GameObject go) {
		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnPressItem", gameObject);	//全体に送る
	}

	//カードを離す
	void OnReleaseItem(GameObject go) {
		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnReleaseItem", gameObject);	//全体に送る
	}

	//カードを押し続けて長押し判定された
	void OnLongPressItem(GameObject go) {
		// While isLongPress is set, long presses are not forwarded.
		if (isLongPress)	return;

		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnLongPressItem", gameObject);	//全体に送る
	}

	//長押しから離された
	void OnLongReleaseItem(GameObject go) {
		// Cleared before forwarding, so the next long press can pass the check above.
		isLongPress = false;

		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnLongReleaseItem", gameObject);	//全体に送る
	}

	//カードを押してドラック操作した
	void OnDragPressItem(GameObject go) {
		if (m_EventTerget != null) 
			m_EventTerget.SendMessage("OnDragPressItem", gameObject);	//全体に送る
	}
	#endregion
}
