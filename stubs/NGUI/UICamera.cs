// Stand-in for NGUI's UICamera: event state read by src, and Tap(go), which delivers a tap as NGUI does (OnPress, OnClick).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Mouse, Touch, Controller }

	public static ControlScheme currentScheme = ControlScheme.Touch;
	public static Camera currentCamera;
	public static Vector2 lastTouchPosition = Vector2.zero;

	public int eventReceiverMask = -1;

	// A tap reaches an object only through an enabled UICamera listening on its layer (any object when there is none).
	public static void Tap(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return;
		UICamera[] cams = FindObjectsOfType<UICamera>();
		if (cams != null && cams.Length > 0)
		{
			UICamera receiver = null;
			foreach (UICamera cam in cams)
			{
				if (cam.enabled && cam.gameObject.activeInHierarchy && (cam.eventReceiverMask & (1 << go.layer)) != 0)
				{
					receiver = cam;
					break;
				}
			}
			if (receiver == null) return;
			Camera c = receiver.GetComponent<Camera>();
			if (c != null) currentCamera = c;
		}
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		if (go == null) return;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		if (go == null) return;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
