using UnityEngine;
using System;

/// <summary>
/// The skill-name plates of the battle ADV, one for the left side (0) and one for the right (1).
/// Action slides a plate in (group 1) or out (group 3) and calls back when its tweens end.
/// </summary>
public class ADVBtlSkillLabel : MonoBehaviour {
	public enum ActID {
		In,
		Out,
	}

	public TweenCtrl twcL;
	public UILabel labNameL;
	public UILabel labInfoL;
	public TweenCtrl twcR;
	public UILabel labNameR;
	public UILabel labInfoR;

	void OnDestroy() {
		twcL = null;
		labNameL = null;
		labInfoL = null;
		twcR = null;
		labNameR = null;
		labInfoR = null;
	}

	/// <summary>
	/// Puts both plates back to their hidden state (group 0), which also drops a waiting callback.
	/// </summary>
	public void Init() {
		twcL.Play(0);
		twcR.Play(0);
	}

	public void SetData(int side, string info, string name) {
		if (side == 0) {
			labNameL.text = name;
			labInfoL.text = info;
		} else {
			labNameR.text = name;
			labInfoR.text = info;
		}
	}

	/// <summary>
	/// act (may be null) runs once the plate's tweens have finished.
	/// </summary>
	public void Action(ActID id, int side, Action act) {
		TweenCtrl twc = (side == 0) ? twcL : twcR;
		twc.Play(id == ActID.In ? 1 : 3, act);
	}
}
