// Stand-in for NGUI's UICamera: event state read by src, and Tap(go), which gives a tap as the host does: mouse button 0 down
// for a frame and up the next, at the object's screen point, with OnPress/OnClick delivered in those frames as NGUI does
// (none to an object whose colliders are all off).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Mouse, Touch, Controller }

	public static ControlScheme currentScheme = ControlScheme.Touch;
	public static Camera currentCamera;
	public static Vector2 lastTouchPosition = Vector2.zero;

	public int eventReceiverMask = -1;

	// NGUI's UICamera requires the camera it sends events for.
	void Awake()
	{
		if (GetComponent<Camera>() == null) gameObject.AddComponent<Camera>();
	}

	// A 3D object under the point (its collider, or its children's) is what a ray from that screen point hits. NGUI's events
	// reach the object only through an enabled UICamera listening on its layer (any object when there is none).
	public static void Tap(GameObject go)
	{
		Touch(go, Vector2.zero, 0);
	}

	// A swipe from the object: pressed on it, moved by the given screen distance the next frame and released the frame after;
	// NGUI sends no click for it.
	public static void Swipe(GameObject go, Vector2 by)
	{
		Touch(go, by, 0);
	}

	// A press held for a second before it is released, as on a button that acts on a long press.
	public static void Hold(GameObject go)
	{
		Touch(go, Vector2.zero, 30);
	}

	static void Touch(GameObject go, Vector2 by, int held = 0)
	{
		if (go == null || !go.activeInHierarchy) return;
		bool receives = Receives(go) && Hit(go);
		Vector3 point = Physics.Place(go);
		MoveTo(point);
		Input.SetMouseButton(0, true);
		Input.SetTouches(new Touch { position = point, phase = TouchPhase.Began });	// a finger on the screen, as on the device
		Engine.Frame(() => {
			if (receives && go != null) go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		});
		if (by != Vector2.zero)
		{
			MoveTo(point + (Vector3)by);
			Engine.Frame();
		}
		for (int i = 0; i < held; i++)
			Engine.Frame();
		Input.SetMouseButton(0, false);
		Input.SetTouches();
		Engine.Frame(() => {
			if (receives && go != null) go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (receives && go != null && by == Vector2.zero) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		});
	}

	static void MoveTo(Vector3 point)
	{
		Input.SetMousePosition(point);
		lastTouchPosition = point;
	}

	// NGUI's ray finds an object by its enabled colliders: one whose colliders are all turned off takes no tap.
	static bool Hit(GameObject go)
	{
		Collider[] colliders = go.GetComponents<Collider>();
		return colliders.Length == 0 || System.Array.Exists(colliders, c => c.enabled);
	}

	static bool Receives(GameObject go)
	{
		UICamera[] cams = FindObjectsOfType<UICamera>();
		if (cams == null || cams.Length == 0) return true;
		foreach (UICamera cam in cams)
		{
			if (cam.enabled && cam.gameObject.activeInHierarchy && (cam.eventReceiverMask & (1 << go.layer)) != 0)
			{
				Camera c = cam.GetComponent<Camera>();
				if (c != null) currentCamera = c;
				return true;
			}
		}
		return false;
	}
}
