// Stand-in for UnityEngine.TextureFormat: pixel formats of a Texture2D.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
	}
}
