/*
 * Drives a dummy camera that copies the pose and lens of one background camera chosen by location,
 * then animates zooms from that pose. Init finds the object tagged BattleCamera once, caches its
 * child cameras and hides it, and ChangeAngle copies the matching camera onto the dummy and
 * records it as the current angle. ZoomIn and ZoomOut only set start and end values and a
 * countdown, which Update advances through _UpdateZoom each frame once Init has run.
 */
using UnityEngine;

public class BattleCamera2 : MonoBehaviour {

    public  Camera      m_dummyCam;
    private Camera[]    m_bgCams;
    private Camera      m_currentAngle = null;

	void OnDestroy() {
		Battle.Log(1, "OnDestroy:" + gameObject.name);
		m_dummyCam = null;
		m_bgCams = null;
		m_currentAngle = null;
	}

	void Awake() {
		m_currentAngle = null;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (m_bInit == false) {
			return;
		}
		_UpdateZoom();
	}

	void LateUpdate() {
	}

	private bool m_bInit = false;

	private void _SearchInScene() {
		// FindWithTag only finds active objects and the match is deactivated below, so a second
		// search would miss it; the cached array is reused instead.
		if (m_bgCams != null) {
			return;
		}

		GameObject obj = GameObject.FindWithTag("BattleCamera");
		if (obj == null) {
			return;
		}

		Camera[] origCams = obj.GetComponentsInChildren<Camera>();
		m_bgCams = origCams;
		obj.SetActive(false);	// オリジナルを非表示にしておく
	}

	public void Init(int location) {
		m_bInit = true;

		_SearchInScene();

		// 戦闘背景のカメラと、バトルカメラで位置が同じなので特定できるか比較
		if (m_bgCams != null) {
			foreach (Camera cam in m_bgCams) {
				// Location 3 gives CAM_03 and 12 gives CAM_12; the first camera with that name
				// wins, and with no match the current angle is left unchanged.
				string tgtName = "CAM_" + location.ToString("00");
				if(tgtName == cam.gameObject.name) {
					ChangeAngle( cam );
					break;
				}
			}
		}
	}

    public Transform parent {
        get {
            return m_dummyCam.gameObject.transform.parent;
        }
        set {
            m_dummyCam.gameObject.transform.parent = value;
        }
    }

    public Vector3 position {
        get {
            return m_dummyCam.gameObject.transform.position;
        }
        set {
            m_dummyCam.gameObject.transform.position = value;
        }
    }

    public Quaternion rotation {
        get {
            return m_dummyCam.gameObject.transform.rotation;
        }
        set {
            m_dummyCam.gameObject.transform.rotation = value;
        }
    }

    public Vector3 localPosition {
        get {
            return m_dummyCam.gameObject.transform.localPosition;
        }
        set {
            m_dummyCam.gameObject.transform.localPosition = value;
        }
    }

    public Quaternion localRotation {
        get {
            return m_dummyCam.gameObject.transform.localRotation;
        }
        set {
            m_dummyCam.gameObject.transform.localRotation = value;
        }
    }

    public float fieldOfView {
        get {
            return m_dummyCam.fieldOfView;
        }
        set {
            m_dummyCam.fieldOfView = value;
        }
    }
    public float nearClipPlane {
        get {
            return m_dummyCam.nearClipPlane;
        }
        set {
            m_dummyCam.nearClipPlane = value;
        }
    }
    public float farClipPlane {
        get {
            return m_dummyCam.farClipPlane;
        }
        set {
            m_dummyCam.farClipPlane = value;
        }
    }

    public Camera currentAngle {
        get {
            return m_currentAngle;
        }
    }

    public Camera ChangeAngle(Camera cam) {
        // Parents the dummy under this object, so moving this object carries the view with it; the
        // source camera only lends its pose and lens values.
        parent = this.transform;
        position = cam.transform.position.Clone();
        rotation = cam.transform.rotation.Clone();
        fieldOfView = cam.fieldOfView;
        nearClipPlane = cam.nearClipPlane;
        farClipPlane = cam.farClipPlane;
        m_currentAngle = cam;
        Battle.Log(1, "ChangeAngle  pos:" + position + " rot:" + rotation + " fov:" + fieldOfView + " near:" + nearClipPlane + " far:" + farClipPlane);
        return cam;
    }

	public float m_zoomPercent = 0.1f;
	public float m_zoomTime = 0.17f;
	private Vector3 m_zoomMoveStart = Vector3.zero;
	private Vector3 m_zoomMoveEnd = Vector3.zero;
	private float m_zoomFovStart = 0f;
	private float m_zoomFovEnd = 0f;
	private float m_zoomTimeCurrent = 0f;
	/// <summary>
	/// 1 while zooming in, -1 while zooming out, 0 when idle.
	/// </summary>
	private int m_zooming = 0;

    public void ZoomIn(Vector3 target) {
        if (m_currentAngle == null) {
            return;
        }
        m_zoomFovStart = m_currentAngle.fieldOfView;
        // With a 60 degree angle and m_zoomPercent 0.1 the end field of view is 54.
        m_zoomFovEnd = m_zoomFovStart * (1f - m_zoomPercent);
		m_zoomMoveStart = m_currentAngle.transform.position.Clone();
		// The dummy's forward ray is met with the horizontal plane at the target's height, and the
		// camera keeps its offset from that hit point around the target. Camera (0,10,-10) looking
		// 45 degrees down hits (0,0,0), offset (0,10,-10), so target (2,0,3) gives end (2,10,-7).
		Vector3 lookat = CalcLookAt(position, position + m_dummyCam.gameObject.transform.forward * 10000, target.y);
		Vector3 diff = position - lookat;
		m_zoomMoveEnd = target + diff;
        m_zoomTimeCurrent = m_zoomTime;
        m_zooming = 1;
    }

	public void ZoomInDirect(Vector3 target) {
		if (m_currentAngle == null) {
			return;
		}
		ZoomIn(target);
		// With no time left, the next _UpdateZoom computes timer 1 and lands on the end values in
		// one frame.
		m_zoomTimeCurrent = 0;
    }

	private Vector3 CalcLookAt(Vector3 posA, Vector3 posB, float lookY) {
		Vector3 retVal = Vector3.zero;
		Vector3 diffVect = posB - posA;
		// Needs posA and posB at different heights; diff is the fraction along the segment where
		// height lookY is reached.
		float diff = (lookY - posA.y) / diffVect.y;
		retVal.x = posA.x + diffVect.x * diff;
		retVal.z = posA.z + diffVect.z * diff;
		retVal.y = lookY;
		return retVal;
	}

    public void ZoomOut() {
        if (m_currentAngle == null) {
            return;
        }
        m_zoomFovStart = fieldOfView;
        m_zoomFovEnd = m_currentAngle.fieldOfView;
        m_zoomMoveStart = position;
        m_zoomMoveEnd = m_currentAngle.transform.position.Clone();
        m_zoomTimeCurrent = m_zoomTime;
        m_zooming = -1;
    }

	private void _UpdateZoom() {
		if (m_zooming == 0) {
			return;
		}
		m_zoomTimeCurrent -= Time.deltaTime;
		if (m_zoomTimeCurrent <= 0f) {
			m_zoomTimeCurrent = 0f;
			m_zooming = 0;
		}
		// Runs from 0 to 1; with m_zoomTime 0.17 and 0.085 left it is 0.5, so the field of view is
		// halfway. m_zoomTime must be above zero.
		float timer = 1f - m_zoomTimeCurrent / m_zoomTime;
		fieldOfView = m_zoomFovStart + (m_zoomFovEnd - m_zoomFovStart) * timer;

		position = m_zoomMoveStart.SmoothVector(m_zoomMoveEnd, timer);
	}

	public bool IsZooming() {
		return !(m_zooming == 0);
	}
    
}
