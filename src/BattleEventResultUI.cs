using UnityEngine;

/// <summary>
/// The event point window after a talk (CommuEventResult fills it): the point's icon, name and
/// unit, the points got, the total, and a scrolling list of rows (m_itemPrefab, with
/// BattleEventResultUI_Item) in m_grid.
/// </summary>
public class BattleEventResultUI : MonoBehaviour
{
	public UITexture m_targetIcon;
	public UILabel m_targetNameLabel;
	public UILabel m_targetUnitLabel;
	public UILabel m_targetCountLabel;
	public UILabel m_totalCountLabel;
	public UIScrollView m_scrollView;
	public UIGrid m_grid;
	public GameObject m_itemPrefab;
	public Transform m_position_touch;	// where the "touch" prompt goes

	void OnDestroy()
	{
		m_targetIcon = null;
		m_targetNameLabel = null;
		m_targetUnitLabel = null;
		m_targetCountLabel = null;
		m_totalCountLabel = null;
		m_scrollView = null;
		m_grid = null;
		m_itemPrefab = null;
		m_position_touch = null;
	}
}
