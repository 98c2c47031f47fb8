/*
 * Maps short sound keys to SoundInfo entries that give a cue name, a volume (0.8 or 1.0 here) and
 * a single flag.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// SoundDic is built once by the static initializer, and a duplicate key would throw during that
/// setup.
/// </summary>
public class SoundListData
{
	/// <summary>
	/// pridelor is the cue name; single marks a cue that should not overlap itself.
	/// </summary>
	public static Dictionary<string, SoundInfo> SoundDic = new Dictionary<string, SoundInfo>(){
		{"ok", new SoundInfo(){pridelor = "sys_ok", volume = 0.8f, single = true}},
		{"window_close", new SoundInfo(){pridelor = "sys_window_close", volume = 1.0f, single = false}},
		{"window_open", new SoundInfo(){pridelor = "sys_window_open", volume = 1.0f, single = false}},
		{"cancel", new SoundInfo(){pridelor = "sys_cancel", volume = 1.0f, single = true}},
		{"choice", new SoundInfo(){pridelor = "sys_choice", volume = 1.0f, single = true}},
		{"levelup_chara", new SoundInfo(){pridelor = "sys_levelup_chara", volume = 1.0f, single = false}},
		{"levelup_player", new SoundInfo(){pridelor = "sys_levelup_player", volume = 1.0f, single = false}},
		{"countup", new SoundInfo(){pridelor = "bt_countup", volume = 1.0f, single = true}},
		{"s_return", new SoundInfo(){pridelor = "sys_return", volume = 0.8f, single = true}},
		{"s_text_next", new SoundInfo(){pridelor = "com_text_next", volume = 0.8f, single = true}},
		{"s_sell", new SoundInfo(){pridelor = "team_card_sell", volume = 0.8f, single = true}},
		{"com_ex", new SoundInfo(){pridelor = "com_ex", volume = 1.0f, single = false}},
		{"com_chancetime", new SoundInfo(){pridelor = "com_chancetime", volume = 1.0f, single = false}},
	};
}
