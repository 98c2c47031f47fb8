using UnityEngine;

/// <summary>
/// Simple example script of how inventory items can be equipped.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		// If items are specified, equip them all
		if (itemIDs != null && itemIDs.Length > 0)
		{
			// Reuses an existing InvEquipment, otherwise adds one.
			InvEquipment eq = GetComponent<InvEquipment>();

			// Create the equipment component if it doesn't exist
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// Set the highest quality level
			int highestQuality = 12;

			// Loop through all specified IDs
			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];

				// Find the inventory item with this ID
				InvBaseItem item = InvDatabase.FindByID(id);

				// Unknown IDs are skipped with a warning, and the remaining items are still
				// equipped.
				if (item != null)
				{
					// Create a new game item and set its quality and level
					InvGameItem gi = new InvGameItem(id, item);
					gi.quality = (InvGameItem.Quality)Random.Range(0, highestQuality);
					gi.itemLevel = NGUITools.RandomRange(item.minItemLevel, item.maxItemLevel);

					// Equip the newly created item
					eq.Equip(gi);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}

		// Explicitly remove this component. It's unnecessary to run this more than once.
		Destroy(this);
	}
}
