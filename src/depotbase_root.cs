/*
 * Depot list cell: adds depot number, card count and card maximum labels to selectbase2_root.
 */
using UnityEngine;

public class depotbase_root : selectbase2_root {
	public UILabel m_depotNo;
	public UILabel m_cardCount;
	public UILabel m_cardMax;

	private void OnDestroy(){
		this.m_depotNo = null;
		this.m_cardCount = null;
		this.m_cardMax = null;
	}
}
