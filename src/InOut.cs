/// <summary>
/// Tween groups of the in and out animations of a popup or gauge.
/// </summary>
public enum InOut
{
	IN = 1,
	OUT = 3,
}
