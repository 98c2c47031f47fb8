using UnityEngine;

/// <summary>
/// Holds the title, list grid, description and tweens of the gacha info dialog. OnDestroy only
/// drops these references.
/// </summary>
public class window_gachainfo_title : MonoBehaviour {

	public UILabel		m_title;
	public UIGrid		m_ListGrid;
	public UILabel		m_Discription;

	public TweenCtrl	m_rootTween;
	public TweenCtrl	m_dialogTween;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void OnDestroy()
	{
		m_title = null;
		m_ListGrid = null;
		m_Discription = null;

		m_rootTween = null;
		m_dialogTween = null;
	}
}
