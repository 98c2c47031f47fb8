/*
 * Turns a press on a page button into a page-up or page-down message to the assigned target,
 * chosen by m_type.
 */
using UnityEngine;

/// <summary>
/// プレゼントボックスのページ選択ボタンのスクリプト
/// </summary>
public class PresentPageButton : MonoBehaviour {

	//次のボタンと、前のボタンで使うやーつ
	public enum Type {
		Up,
		Down
	};

	public Type		m_type;

	private GameObject		m_EventTarget;

	void OnDestroy()
	{
		m_EventTarget = null;
	}

	void Awake()
	{}

	void Start()
	{}

	void Update()
	{}

	public GameObject EventTarget
	{
		get { return m_EventTarget; }
		set { m_EventTarget = value; }
	}

	private void OnPrePressItem(GameObject go)
	{}

	private void OnPressItem(GameObject go)
	{
		if ( m_EventTarget != null ) {
			// Up sends OnClickPageUp and any other value sends OnClickPageDown; nothing is sent
			// until EventTarget is set.
			m_EventTarget.SendMessage((Type.Up == m_type) ?  "OnClickPageUp": "OnClickPageDown", gameObject);
		}
	}
	
	private void OnReleaseItem(GameObject go)
	{}
	
	private void OnLongPressItem(GameObject go)
	{}
		
	private void OnLongReleaseItem(GameObject go)
	{}
}
