// Stand-in for NGUI's UITexture: a widget holding its texture and UV rectangle.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture m_texture;
	[SerializeField] Rect m_rect = new Rect(0f, 0f, 1f, 1f);

	public override Texture mainTexture
	{
		get { return m_texture; }
		set { m_texture = value; }
	}

	public Rect uvRect
	{
		get { return m_rect; }
		set { m_rect = value; }
	}
}
