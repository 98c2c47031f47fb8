// Stand-in for UnityEngine.Font: a font that measures every character as a fixed width.
using System;

namespace UnityEngine
{
	public class Font : Object
	{
		public CharacterInfo[] characterInfo = new CharacterInfo[0];

		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
		}

		// Each character is as wide as half the font size (full-width ones the whole size).
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			info = new CharacterInfo();
			info.width = ch < 0x2000 ? size * 0.5f : size;
			return true;
		}
	}
}
