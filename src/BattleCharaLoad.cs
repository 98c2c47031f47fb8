/// <summary>
/// Names the battle's character-loading types; BattleCtrl2.3 takes AttrVoiceInfo.AttrInfo by name
/// only and reads nothing of them.
/// </summary>
public class BattleCharaLoad
{
	public class AttrVoiceInfo
	{
		public class AttrInfo
		{
		}
	}
}
