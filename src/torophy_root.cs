/*
 * Shows a ranking place as a trophy sprite for places 1 to 3 and as a text label for lower places.
 */
using UnityEngine;

public class torophy_root : MonoBehaviour
{
	public UISprite m_icon;
	public UILabel m_icon_count;
	public UILabel m_text;

	void OnDestroy()
	{
		m_icon = null;
		m_icon_count = null;
		m_text = null;
	}

	void Awake()
	{
		UISprite a = gameObject.GetComponentInChildren<UISprite>();
		if (a != null) {
			m_icon = a;
		}
		UILabel[] b= gameObject.GetComponentsInChildren<UILabel>();
		if (b != null) {
			// A later label whose name matches overwrites an earlier one, so the last match in
			// hierarchy order wins.
			foreach (UILabel l in b) {
				if(l.gameObject.name.IndexOf("bestrank") != -1){
					m_text = l;
				}
				if(l.gameObject.name.IndexOf("level") != -1){
					m_icon_count = l;
				}
			}
		}

		gameObject.SetActive (false);
	}

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// A place of zero or less hides the object. Places 1 to 3 pick sprite trophy1 to trophy3 and
	/// hide the label. Any other place shows the label, such as 12位 for 12.
	/// </summary>
	public void	SetRank(int n){
		if (n <= 0) {
			gameObject.SetActive (false);
			return;
		} else {
			gameObject.SetActive (true);
		}
		switch (n) {
			default:
				m_icon.gameObject.SetActive(false);
				if (m_text != null) {
					m_text.gameObject.SetActive (true);
					m_text.text = string.Empty + n + "位";
				}
				break;
			case 1:
			case 2:
			case 3:
				if (m_text != null) {
					m_text.gameObject.SetActive (false);
				}
				m_icon.gameObject.SetActive(true);
				m_icon.spriteName = "trophy" + n;
				break;
		}
	}
}
