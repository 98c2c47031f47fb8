using UnityEngine;

/// <summary>
/// アイテムリストの分類タブのスクリプト
/// </summary>
public class ItemListTab : MonoBehaviour {
	//--[Inspector]--
	/// <summary>表示オブジェクト</summary>
	public GameObject		m_target;

	// Use this for initialization
	void Start () {}
	// Update is called once per frame
	void Update () {}

	/// <summary>
	/// 選択された場合に呼ばれる処理
	/// </summary>
	public void OnPressTab()
	{
		// With no target set the tap is dropped; the receiver gets this tab's GameObject to tell
		// which tab was pressed.
		if ( m_target != null ) {
			m_target.SendMessage("OnPressTab", gameObject);
		}
	}
}
