/*
 * Battle gauge that shows its effect while the value sits at the maximum, switching it only when
 * Init or Set crosses that boundary.
 */
using UnityEngine;

public class ATGauge : BattleGauge
{

	public override void Init (int val, int max, int cycle = 1){
		if( val == max ) {
			ShowEffect(true);
		}else {
			ShowEffect(false);
		}
		base.Init(val, max, cycle);
	}

	public override int Set(int from, int to) {
		if( from != m_max && to == m_max ) {
			ShowEffect(true);
		}
		if( from == m_max && to != m_max ) {
			ShowEffect(false);
		}
		return base.Set(from, to);
	}

}
