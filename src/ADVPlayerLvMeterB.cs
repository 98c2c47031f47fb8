using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// The player level meter of the battle ADV.
/// </summary>
[System.Serializable]
public class ADVPlayerLvMeterB : ADVPlayerLvMeter {
	/// <summary>
	/// jo is the battle result: the meter counts up the player's experience it gives (its player's
	/// exp and the dExp just gained) and the level that experience makes.
	/// </summary>
	public void SetValue(JSONObject jo) {
		JSONObject p = jo != null ? jo.GetObject("player") : null;
		if (p == null) {
			SetValue();
			return;
		}
		exp1 = p.GetNumber("exp");
		exp0 = exp1 - p.GetNumber("dExp");
		lv = 0;
		SetExp(exp0);
		lv0 = lv;
		labGetExp.text = string.Empty + (int)p.GetNumber("dExp");
		labPayerName.text = p.GetString("nickname");
	}
}
