// Stand-in for NGUI's inventory example InvDatabase: lists of item types; an item's ID is its index in a database list.
using System.Collections.Generic;
using UnityEngine;

public class InvDatabase : MonoBehaviour
{
	public List<InvBaseItem> items = new List<InvBaseItem>();

	public static InvDatabase[] list { get { return FindObjectsOfType<InvDatabase>(); } }

	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in list)
		{
			if (id >= 0 && id < db.items.Count) return db.items[id];
		}
		return null;
	}
}
