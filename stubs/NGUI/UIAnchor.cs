// Stand-in for NGUI's UIAnchor: anchoring to the screen has no effect without a screen.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
