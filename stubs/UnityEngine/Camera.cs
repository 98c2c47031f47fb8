// Stand-in for UnityEngine.Camera: holds its settings and projects points for real; it renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		float m_aspect = -1f;
		bool m_hasProjection;
		Matrix4x4 m_projection;
		bool m_hasWorldToCamera;
		Matrix4x4 m_worldToCamera;

		// Enabled cameras of active objects, in drawing order (depth).
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> res = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>()) {
					if (c.enabled) {
						res.Add(c);
					}
				}
				res.Sort((a, b) => a.depth.CompareTo(b.depth));
				return res.ToArray();
			}
		}

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) {
					if (c.tag == "MainCamera") {
						return c;
					}
				}
				return null;
			}
		}

		// The camera now rendering; nothing renders here, so it is always null, as in Unity outside rendering.
		public static Camera current { get { return null; } }

		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }

		public float aspect
		{
			get
			{
				if (m_aspect > 0f) {
					return m_aspect;
				}
				int h = pixelHeight;
				return h > 0 ? (float)pixelWidth / h : 1f;
			}
			set { m_aspect = value; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_hasProjection) {
					return m_projection;
				}
				return Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set
			{
				m_projection = value;
				m_hasProjection = true;
			}
		}

		// Camera space looks down -z (right-handed), as Unity's.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_hasWorldToCamera) {
					return m_worldToCamera;
				}
				Matrix4x4 flip = Matrix4x4.identity;
				flip.m22 = -1f;
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
			set
			{
				m_worldToCamera = value;
				m_hasWorldToCamera = true;
			}
		}

		public void ResetWorldToCameraMatrix()
		{
			m_hasWorldToCamera = false;
		}

		/// <summary>
		/// Unlike Unity, whose CopyFrom also sets this camera's layer, this stub leaves the layer
		/// as it was.
		/// </summary>
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			cullingMask = other.cullingMask;
			backgroundColor = other.backgroundColor;
			clearFlags = other.clearFlags;
			rect = other.rect;
			m_aspect = other.m_aspect;
			m_hasProjection = other.m_hasProjection;
			m_projection = other.m_projection;
			m_hasWorldToCamera = other.m_hasWorldToCamera;
			m_worldToCamera = other.m_worldToCamera;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		static Matrix4x4 Perspective(float fov, float aspect, float near, float far)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = f / aspect;
			m.m11 = f;
			m.m22 = -(far + near) / (far - near);
			m.m23 = -2f * far * near / (far - near);
			m.m32 = -1f;
			return m;
		}

		// Viewport x, y in 0..1 over the camera's rect; z is the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(view);
			return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -view.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			float nx = position.x * 2f - 1f;
			float ny = position.y * 2f - 1f;
			// The line through the near and far plane points, cut at the asked distance.
			Vector3 a = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
			Vector3 b = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
			Vector3 view;
			if (Math.Abs(b.z - a.z) < 1e-6f) {
				view = new Vector3(a.x, a.y, -position.z);
			} else {
				float t = (-position.z - a.z) / (b.z - a.z);
				view = a + (b - a) * t;
			}
			return worldToCameraMatrix.inverse.MultiplyPoint3x4(view);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return ViewportToScreen(v);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewport(position));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewport(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
			Ray ray = new Ray(near, far - near);
			ray.m_fromScreen = true;
			ray.m_screen = position;
			return ray;
		}

		Vector3 ViewportToScreen(Vector3 v)
		{
			return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
		}

		Vector3 ScreenToViewport(Vector3 s)
		{
			float w = pixelWidth > 0 ? pixelWidth : 1;
			float h = pixelHeight > 0 ? pixelHeight : 1;
			return new Vector3((s.x - rect.x * Screen.width) / w, (s.y - rect.y * Screen.height) / h, s.z);
		}
	}
}
