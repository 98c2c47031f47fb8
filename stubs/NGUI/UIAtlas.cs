// Stand-in for NGUI's UIAtlas and UISpriteData: an atlas is a list of named sprites.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteData
{
	public string name = "";
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> m_sprites = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		foreach (UISpriteData sd in m_sprites)
		{
			if (sd.name == name) return sd;
		}
		return null;
	}
}
