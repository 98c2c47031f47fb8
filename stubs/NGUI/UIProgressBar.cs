// Stand-in for NGUI's UIProgressBar: the base of scroll bars, with the drag-finished notification.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;
}
