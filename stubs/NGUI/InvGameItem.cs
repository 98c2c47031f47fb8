// Stand-in for NGUI's inventory example InvGameItem: an item instance with its quality and level.
using System;

[Serializable]
public class InvGameItem
{
	public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary }

	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;

	InvBaseItem m_baseItem;

	public InvGameItem(int id, InvBaseItem bi)
	{
		m_baseItem = bi;
	}

	public InvBaseItem baseItem { get { return m_baseItem; } }
}
