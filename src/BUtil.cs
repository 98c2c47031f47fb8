using UnityEngine;

/// <summary>
/// Small helpers shared by the battle and result screens: tween groups on objects, nesting,
/// layers, camera-to-UI positions and a few value helpers (Clone and SmoothVector also work as
/// extension methods).
/// </summary>
public static class BUtil
{
	/// <summary>
	/// Tween groups of the target sight and the status-change telops.
	/// </summary>
	public enum TweenType
	{
		IDLE,
		MOVE,
	}

	/// <summary>
	/// Plays, from the beginning, the tweens of group gn on the object itself (not its children).
	/// </summary>
	public static void PlayTween(GameObject go, int gn)
	{
		foreach (UITweener tw in go.GetComponents<UITweener>()) {
			if (tw.tweenGroup == gn) {
				Play(tw);
			}
		}
	}

	/// <summary>
	/// As PlayTween, but first stops the object's tweens of the other groups, so an in, an out or a
	/// vanish can cut in on one another.
	/// </summary>
	public static void PlayTween2(GameObject go, int gn)
	{
		foreach (UITweener tw in go.GetComponents<UITweener>()) {
			if (tw.tweenGroup != gn) {
				tw.enabled = false;
			}
		}
		PlayTween(go, gn);
	}

	/// <summary>
	/// Stops the tweens of group gn on the object where they are.
	/// </summary>
	public static void StopTween(GameObject go, int gn)
	{
		foreach (UITweener tw in go.GetComponents<UITweener>()) {
			if (tw.tweenGroup == gn) {
				tw.enabled = false;
			}
		}
	}

	/// <summary>
	/// Plays, from the beginning, the tweens of group gn on the object and all its children,
	/// inactive ones included.
	/// </summary>
	public static void PlayTweensInChildren(GameObject go, int gn)
	{
		foreach (UITweener tw in go.GetComponentsInChildren<UITweener>(true)) {
			if (tw.tweenGroup == gn) {
				Play(tw);
			}
		}
	}

	private static void Play(UITweener tw)
	{
		tw.PlayForward();
		tw.ResetToBeginning();
	}

	/// <summary>
	/// Puts child under parent. With reset (the default) the child sits at the parent's origin with
	/// no rotation and scale 1; without it, it keeps its own local position, rotation and scale.
	/// </summary>
	public static void Nest(GameObject parent, GameObject child, bool reset = true)
	{
		child.transform.SetParent(parent.transform, false);
		if (reset) {
			child.transform.localPosition = Vector3.zero;
			child.transform.localRotation = Quaternion.identity;
			child.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Moves the object and all its children to the layer.
	/// </summary>
	public static void MoveToLayer(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		foreach (Transform c in t) {
			MoveToLayer(c, layer);
		}
	}

	public static void MoveToLayer(Transform t, string layerName)
	{
		MoveToLayer(t, LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// Maps a world point seen by worldCam to the same place on the screen in uiCam's world. Returns
	/// false when the point is behind worldCam or outside its view.
	/// </summary>
	public static bool ConvPosition(out Vector3 uiPos, Vector3 worldPos, Camera worldCam, Camera uiCam)
	{
		Vector3 vp = worldCam.WorldToViewportPoint(worldPos);
		uiPos = uiCam.ViewportToWorldPoint(vp);
		return vp.z > 0f && vp.x >= 0f && vp.x <= 1f && vp.y >= 0f && vp.y <= 1f;
	}

	/// <summary>
	/// True with a chance of per percent: 0 never, 100 always.
	/// </summary>
	public static bool per_check(int per)
	{
		return Random.Range(0, 100) < per;
	}

	public static Vector3 Clone(this Vector3 v)
	{
		return new Vector3(v.x, v.y, v.z);
	}

	public static Quaternion Clone(this Quaternion q)
	{
		return new Quaternion(q.x, q.y, q.z, q.w);
	}

	/// <summary>
	/// Moves from a to b as t goes from 0 to 1, easing in and out at the ends.
	/// </summary>
	public static Vector3 SmoothVector(this Vector3 a, Vector3 b, float t)
	{
		t = Mathf.Clamp01(t);
		t = t * t * (3f - 2f * t);
		return a + (b - a) * t;
	}
}
