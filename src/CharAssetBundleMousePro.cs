using UnityEngine;

/// <summary>
/// Mouse control of the bundle preview: dragging with the left button turns this object about its
/// vertical axis, and Reset puts it back as it was at start.
/// </summary>
public class CharAssetBundleMousePro : MonoBehaviour {
	public float m_degPerPixel = 0.5f;

	private Quaternion m_orgRot;
	private Vector3 m_lastPos;

	void Awake() {
		m_orgRot = transform.localRotation;
	}

	void Update() {
		if (Input.GetMouseButtonDown(0)) {
			m_lastPos = Input.mousePosition;
		} else if (Input.GetMouseButton(0)) {
			Vector3 pos = Input.mousePosition;
			transform.Rotate(0.0f, (m_lastPos.x - pos.x) * m_degPerPixel, 0.0f);
			m_lastPos = pos;
		}
	}

	public void Reset() {
		transform.localRotation = m_orgRot;
	}
}
