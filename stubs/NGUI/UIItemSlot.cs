// Stand-in for NGUI's inventory example UIItemSlot: the base of slots, which say what item they show and swap items.
using UnityEngine;

public abstract class UIItemSlot : MonoBehaviour
{
	protected abstract InvGameItem observedItem { get; }

	protected abstract InvGameItem Replace(InvGameItem item);
}
