using UnityEngine;

/// <summary>
/// プレゼントボックスの説明UI
/// </summary>
public class PresentBoxDialog : MonoBehaviour {
	//--[Inspector]--
	public UILabel m_text;
	public UILabel m_title;
	public UILabel m_time;
	public UILabel m_timelimit;
	public UILabel m_Present;
	public UILabel m_UpItems;

	void Awake()
	{
		// The up-items label starts hidden; nothing in this class turns it back on, so whatever
		// shows it must enable it after Awake.
		if ( m_UpItems != null ) m_UpItems.enabled = false;
	}

	void OnDestroy()
	{
		// References are cleared on destroy so the destroyed dialog holds no labels.
		m_text = null;
		m_title = null;
		m_time = null;
		m_timelimit = null;
		m_Present = null;
		m_UpItems = null;
	}

	// Use this for initialization
	void Start () {}
	// Update is called once per frame
	void Update () {}
}
