// Stand-in for NGUI's UILabel: a widget holding its text, font and spacing; sizes text through NGUIText.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string m_text = "";
	[SerializeField] int m_fontSize = 16;
	[SerializeField] FontStyle m_fontStyle = FontStyle.Normal;
	[SerializeField] Font m_trueTypeFont;
	[SerializeField] Overflow m_overflow = Overflow.ShrinkContent;
	[SerializeField] int m_spacingX = 0;
	[SerializeField] int m_spacingY = 0;

	public string text
	{
		get { return m_text; }
		set { m_text = value ?? ""; }
	}

	public int fontSize
	{
		get { return m_fontSize; }
		set { m_fontSize = value; }
	}

	public FontStyle fontStyle
	{
		get { return m_fontStyle; }
		set { m_fontStyle = value; }
	}

	public Font trueTypeFont
	{
		get { return m_trueTypeFont; }
		set { m_trueTypeFont = value; }
	}

	public Overflow overflowMethod
	{
		get { return m_overflow; }
		set { m_overflow = value; }
	}

	public int spacingX
	{
		get { return m_spacingX; }
		set { m_spacingX = value; }
	}

	public int spacingY
	{
		get { return m_spacingY; }
		set { m_spacingY = value; }
	}

	/// <summary>
	/// Only size, rectangle and spacing reach NGUIText here. NGUI's label also passes its font and
	/// font style, so the font settings held on this label have no effect on text measuring.
	/// </summary>
	public void UpdateNGUIText(int size, int lineWidth, int lineHeight)
	{
		NGUIText.fontSize = size;
		NGUIText.rectWidth = lineWidth;
		NGUIText.rectHeight = lineHeight;
		NGUIText.spacingX = m_spacingX;
		NGUIText.spacingY = m_spacingY;
	}
}
