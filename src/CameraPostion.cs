/*
 * Turns the attached object around the world vertical axis as a single finger drags horizontally
 * across the screen.
 */
using UnityEngine;

public class CameraPostion : MonoBehaviour {


	public GameObject m_CharaCamera;
	public GameObject m_charaTop;
	public float speed = 1.0f;

	void OnDestroy() {
		m_CharaCamera = null;
		m_charaTop = null;
	}

	void Start() {
	}

	// Update is called once per frame
	void Update() {
		if (m_charaTop != null) {
		}

		int touchCount = Input.touchCount;
		if (touchCount == 1) {
			switch (Input.GetTouch(0).phase) {
			case TouchPhase.Began:
				break;
			case TouchPhase.Ended:
				break;
			case TouchPhase.Moved:
				Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
				// A horizontal drag of 10 pixels at speed 1 gives 10 degrees of yaw, while the
				// zero factor drops vertical movement.
				this.transform.Rotate(touchDeltaPosition.y * speed * 0, touchDeltaPosition.x * speed * 1, 0.0f, Space.World);
				break;
			}
		}
	}

}
