/*
 * Each frame, once the Mission_Top2 on EventTerget has finished loading, checks whether this
 * cell's UISprite lies inside the list panel. It then shows or hides the linked chapter cell's
 * labels to match. A press is forwarded to EventTerget by SendMessage. The other input hooks do
 * nothing.
 */
using UnityEngine;

public class MissionSelect_chapterBaseCell : MonoBehaviour
{
	public MissionSelect_chapterCell m_MissionSelect_chapterCell;
	
	private GameObject m_EventTerget;
	
	void OnDestroy()
	{
		m_MissionSelect_chapterCell = null;
	}
	
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (EventTerget != null){
			Mission_Top2 cs_p_Mission_Top = EventTerget.GetComponent<Mission_Top2>();
			if (cs_p_Mission_Top != null){
				if (!cs_p_Mission_Top.m_isLoadEnd)return;

				// GetComponentInChildren checks this object before its children, so a sprite on
				// the cell itself is the one tested.
				UISprite baseitem = this.gameObject.GetComponentInChildren<UISprite>();
				if (baseitem != null) {
					// m_MissionSelect_chapterCell must be assigned by this point, because it is
					// used without a null check.
					m_MissionSelect_chapterCell.DisplayLabelsFont(cs_p_Mission_Top.m_ListView.panel.IsVisible(baseitem));
				}
			}
		}
	}

    public GameObject EventTerget { get { return m_EventTerget; } set { m_EventTerget = value; } }
    void OnPrePressItem(GameObject go)
    {
    }
	void OnPressItem(GameObject go)
	{
		// Sends this cell's GameObject, not the pressed object passed in.
		if (m_EventTerget != null)
			m_EventTerget.SendMessage("OnPressItem",this.gameObject);
	}
	void OnReleaseItem(GameObject go)
	{
	}
	void OnLongPressItem(GameObject go)
	{
	}
	void OnLongReleaseItem(GameObject go)
	{
	}
	void OnDragPressItem(GameObject go)
	{
	}
}
