/*
 * Builds a random item from the first database list with a random quality and level, then equips
 * it when clicked.
 */
using UnityEngine;

/// <summary>
/// Example button that equips a random item.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;
		var items = InvDatabase.list[0].items;
		if (items.Count == 0) return;
		int maxQuality = 12;

		// Integer Random.Range excludes its maximum, so the index always stays inside the list.
		int index = Random.Range(0, items.Count);
		var baseItem = items[index];

		var newItem = new InvGameItem(index, baseItem);
		newItem.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
		newItem.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
		equipment.Equip(newItem);
	}
}
