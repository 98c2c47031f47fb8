using UnityEngine;

/// <summary>
/// One row of an event point list (BattleEventResultUI, BattleEventResultUI2): name and count
/// labels, [0] for a point row and [1] for a multiplier row.
/// </summary>
public class BattleEventResultUI_Item : MonoBehaviour
{
	public UILabel[] m_nameLabel;
	public UILabel[] m_countLabel;

	void OnDestroy()
	{
		m_nameLabel = null;
		m_countLabel = null;
	}
}
