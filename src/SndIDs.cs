/// <summary>
/// Sound ids chosen in the inspector; each name is a key of SoundListData.SoundDic, so
/// SEADMan.PlayID(id.ToString()) plays it.
/// </summary>
public enum SndIDs {
	ok,
	window_close,
	window_open,
	cancel,
	choice,
	levelup_chara,
	levelup_player,
	countup,
	s_return,
	s_text_next,
	s_sell,
	com_ex,
	com_chancetime,
}
