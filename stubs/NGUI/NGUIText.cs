// Stand-in for NGUI's NGUIText: shared text settings and a plain printed-size estimate (each character half a font size wide, a full-width one the whole size, as Font's).
using UnityEngine;

public static class NGUIText
{
	public static int fontSize = 16;
	public static int rectWidth = 1000000;
	public static int rectHeight = 1000000;
	public static int spacingX = 0;
	public static int spacingY = 0;

	public static void Update(bool request)
	{
	}

	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = text.Split('\n');
		float w = 0f;
		foreach (string line in lines)
		{
			float lw = -spacingX;
			foreach (char c in line)
				lw += (c < 0x2000 ? fontSize * 0.5f : fontSize) + spacingX;
			if (lw > rectWidth) lw = rectWidth;
			if (lw > w) w = lw;
		}
		float h = lines.Length * fontSize + (lines.Length - 1) * spacingY;
		return new Vector2(w, h);
	}
}
