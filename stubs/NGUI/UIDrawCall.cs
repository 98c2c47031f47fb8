// Stand-in for NGUI's UIDrawCall: nothing is drawn, so releasing inactive draw calls does nothing.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public static void ReleaseInactive()
	{
	}
}
