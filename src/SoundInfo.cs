/// <summary>
/// One entry of SoundListData.SoundDic: the PRIDELOR cue to play, its volume, and whether it must
/// not overlap itself.
/// </summary>
public class SoundInfo {
	public string pridelor;
	public float volume;
	public bool single;
}
