// Stand-in for the native music-player plug-in: asks the device which music another app is playing.
/// <summary>
/// Asks the device which music another app is playing; SEADMan turns its BGM off when there is
/// some.
/// </summary>
public class MusicPlayerController {
	/// <summary>
	/// The title of the music another app is playing, or null when none is; no other app plays music
	/// on this host, so it is always null.
	/// </summary>
	public static string getPlayMusicTitle() {
		return null;
	}
}
