// Stand-in for UnityEngine.FontStyle: the style a font is drawn in.
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3,
	}
}
