// Stand-in for UnityEngine.CharacterInfo: the measured size of one character of a Font.
namespace UnityEngine
{
	public struct CharacterInfo
	{
		public float width;
	}
}
