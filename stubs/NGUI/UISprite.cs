// Stand-in for NGUI's UISprite: a widget holding its atlas, sprite name and fill amount.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas m_atlas;
	[SerializeField] string m_spriteName = "";
	[SerializeField] float m_fillAmount = 1f;

	public UIAtlas atlas
	{
		get { return m_atlas; }
		set { m_atlas = value; }
	}

	public string spriteName
	{
		get { return m_spriteName; }
		set { m_spriteName = value; }
	}

	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}
}
