// Stand-in for the SwipeDetector component: holds the minimum swipe distance that BtlTouchCtrl reads.
using UnityEngine;

public class SwipeDetector : MonoBehaviour
{
	// Screen pixels; the scene's value is not known, so a plain one is used.
	public float minDistance = 50.0f;
}
