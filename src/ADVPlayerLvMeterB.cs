using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// The player level meter of the battle ADV.
/// </summary>
[System.Serializable]
public class ADVPlayerLvMeterB : ADVPlayerLvMeter {
	/// <summary>
	/// jo is the battle result, which has already gone through ParamWatcher.SetData, so the gained
	/// experience is read from the player there, as the base meter does.
	/// </summary>
	public void SetValue(JSONObject jo) {
		SetValue();
	}
}
