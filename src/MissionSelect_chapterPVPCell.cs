/*
 * Holds the win-count label for a PVP chapter cell and clears it on destroy.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class MissionSelect_chapterPVPCell : MonoBehaviour
{

	public UILabel m_win_count;

	void OnDestroy()
	{
		m_win_count = null;
	}
}
