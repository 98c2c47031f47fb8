/// <summary>
/// Numbers shared between screens.
/// </summary>
public class Constant
{
	/// <summary>
	/// Tween groups for BUtil.PlayTween.
	/// </summary>
	public class BUtil_PlayTweenNo
	{
		public const int OPEN = 1;
		public const int CLOSE = 3;
	}
}
