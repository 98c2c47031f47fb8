using UnityEngine;

/// <summary>
/// On a cut-in's camera (and the NGUI camera): the screen offset by which the cut-in's picture is
/// trimmed (CASequence.trimmingOfs), set when the cut-in starts.
/// </summary>
public class CASCam : MonoBehaviour
{
	public Vector2 offset = Vector2.zero;
}
