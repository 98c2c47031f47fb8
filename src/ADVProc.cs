/// <summary>
/// Shared values of the ADV scenes.
/// </summary>
public class ADVProc {
	/// <summary>
	/// Camera depths of the ADV layers; a scene puts its own camera one above the layer it belongs
	/// to (the opening's guide camera at 51, as ADVStd sets it).
	/// </summary>
	public enum CamDepth {
		Opening = 50,
		Option = 52,
	}
}
