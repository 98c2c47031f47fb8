/// <summary>
/// Log categories for Battle.Log(int, string).
/// </summary>
public static class ELogCat {
	public const int System = 0;
}
