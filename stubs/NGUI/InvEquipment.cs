// Stand-in for NGUI's inventory example InvEquipment: the items equipped per slot.
using UnityEngine;

public class InvEquipment : MonoBehaviour
{
	InvGameItem[] m_items = new InvGameItem[8];

	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null || item.baseItem == null) return item;
		return Replace(item.baseItem.slot, item);
	}

	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		int i = (int)slot;
		if (i <= 0 || i >= m_items.Length) return item;
		InvGameItem prev = m_items[i];
		m_items[i] = item;
		return prev;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		int i = (int)slot;
		return (i > 0 && i < m_items.Length) ? m_items[i] : null;
	}
}
