// Stand-in for NGUI's inventory example UIItemStorage: items kept by slot number.
using System.Collections.Generic;
using UnityEngine;

public class UIItemStorage : MonoBehaviour
{
	List<InvGameItem> m_items = new List<InvGameItem>();

	public InvGameItem GetItem(int slot)
	{
		return (slot >= 0 && slot < m_items.Count) ? m_items[slot] : null;
	}

	public InvGameItem Replace(int slot, InvGameItem item)
	{
		if (slot < 0) return item;
		while (m_items.Count <= slot) m_items.Add(null);
		InvGameItem prev = m_items[slot];
		m_items[slot] = item;
		return prev;
	}
}
