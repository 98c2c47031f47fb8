// Stand-in for NGUI's UIPanel: alpha, clip region and clip offset held as values; corners and visibility from them.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] Vector4 m_clipRange = Vector4.zero;
	[SerializeField] Vector2 m_clipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 m_clipOffset = Vector2.zero;

	public Vector4 baseClipRegion
	{
		get { return m_clipRange; }
		set { m_clipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return m_clipSoftness; }
		set { m_clipSoftness = value; }
	}

	public Vector2 clipOffset
	{
		get { return m_clipOffset; }
		set { m_clipOffset = value; }
	}

	// With no clip region the panel covers the screen.
	Vector2 ViewSize
	{
		get
		{
			if (m_clipRange.z > 0f && m_clipRange.w > 0f) return new Vector2(m_clipRange.z, m_clipRange.w);
			return new Vector2(Screen.width, Screen.height);
		}
	}

	public float width { get { return ViewSize.x; } }

	public float height { get { return ViewSize.y; } }

	// Local corners of the visible area: bottom-left, top-left, top-right, bottom-right.
	Vector3[] LocalCorners()
	{
		Vector2 size = ViewSize;
		float cx = m_clipRange.x + m_clipOffset.x;
		float cy = m_clipRange.y + m_clipOffset.y;
		float x0 = cx - size.x * 0.5f, x1 = cx + size.x * 0.5f;
		float y0 = cy - size.y * 0.5f, y1 = cy + size.y * 0.5f;
		return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = LocalCorners();
			Transform t = transform;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	public bool IsVisible(UIWidget w)
	{
		if (w == null) return false;
		if (m_clipRange.z <= 0f || m_clipRange.w <= 0f) return true;
		Vector3[] pc = LocalCorners();
		Vector3[] wc = w.worldCorners;
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (Vector3 p in wc)
		{
			Vector3 l = transform.InverseTransformPoint(p);
			minX = Mathf.Min(minX, l.x); maxX = Mathf.Max(maxX, l.x);
			minY = Mathf.Min(minY, l.y); maxY = Mathf.Max(maxY, l.y);
		}
		return maxX >= pc[0].x && minX <= pc[2].x && maxY >= pc[0].y && minY <= pc[2].y;
	}

	/// <summary>
	/// These three methods are empty here, so nothing is registered or drawn. NGUI's panel keeps a
	/// list of its widgets, builds draw calls from them, and Refresh rebuilds those draw calls.
	/// </summary>
	public void AddWidget(UIWidget w)
	{
	}

	public void RemoveWidget(UIWidget w)
	{
	}

	public void Refresh()
	{
	}
}
