using UnityEngine;

/// <summary>
/// Effect objects placed under a character model; they show while the model is fully shown and
/// are hidden as it fades out.
/// </summary>
public class AutoEffect : MonoBehaviour
{
	/// <summary>
	/// Shows or hides every child of this object.
	/// </summary>
	public void SetEffectActive(bool fl)
	{
		foreach (Transform c in transform) {
			c.gameObject.SetActive(fl);
		}
	}
}
