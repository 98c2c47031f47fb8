/// <summary>
/// Holds the fixed buffer size, frame rate, file extensions and folder paths used for Bishamon
/// effect assets, plus small helpers that return constant folder names and a character size.
/// </summary>
public static class BishamonConfig
{
	/// <summary>
	/// Works out to 8,388,608.
	/// </summary>
	public const int MaxVertexBufferSize = 1024*1024*8;
	public const float FRAME_PER_SECOND = 60.0f;

	public const string TITLE_ERROR = "BISHAMON ERROR";

	// **** Asset Folder's File Path ****
	public const string ROOT_PATH = "Assets/";
	public const string NAME_EXT_BMSLN = "bmsln";
	public const string FEXT_BMSLN = ".bmsln";
	public const string FEXT_BMB = ".bmb";
	/// <summary>
	/// The extra .bytes suffix lets Unity import the file as a TextAsset whose raw bytes can be
	/// read.
	/// </summary>
	public const string FEXT_BMBBYTES = ".bmb.bytes";
	public const string FEXT_M3R = ".m3r";
	public const string FEXT_M3RBYTES = ".m3r.bytes";
	public const string FEXT_PREFAB = ".prefab";
	public const string FOLDER_DATABASE = "BishamonData";
	public const string FOLDER_BMSLN = "bmsln/";
	public const string FOLDER_TEXTURE = "texture/";
	public const string FOLDER_MODEL = "model/";

	public const string DIR_PREFABS = ROOT_PATH+"Prefabs/Bishamon";
	public const string DIR_RESOURCES = ROOT_PATH+"Resources/";
	/// <summary>
	/// Composes to "Assets/Resources/BishamonData".
	/// </summary>
	public const string DIR_DATABASE = DIR_RESOURCES+FOLDER_DATABASE;
	
	// **** Script Folder's File Path ****
	public const string NAME_SCRIPT_EFFECT = "BishamonEffect";
	public const string NAME_SCRIPT_SYSTEM = "BishamonSystem";

	// SubFolder Name
	public const string BM3_ICON = "Bishamon/bm3_EffectIcon";

	public static int GetPlatformCharSize()
	{	// CHAR_SIZE
		// Returns 1 whatever the platform.
		return 1;
	}
	// folder name to save bmb
	public static string GetBMBFolder()
	{
		return "bmb/";
	}
	// folder name to save m3r
	public static string GetM3RFolder()
	{
		return "m3r/";
	}
}
