using UnityEngine;

/// <summary>
/// プレゼントボックスのタブ スクリプト
/// </summary>
public class PresentBoxTab : MonoBehaviour {
	//--[Inspector]--
	/// <summary>表示オブジェクト</summary>
	public GameObject		m_target;

	// Use this for initialization
	void Start () {}
	// Update is called once per frame
	void Update () {}

	/// <summary>
	/// プレゼントを選択した際に呼ばれる処理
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
