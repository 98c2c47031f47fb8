/// <summary>
/// Server API result codes (the status_code of a response).
/// </summary>
public class SaApi
{
	public enum ErrorCode
	{
		OK = 0,
	}
}
