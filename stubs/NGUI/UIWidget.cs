// Stand-in for NGUI's UIWidget: colour, alpha, depth, size and pivot held as values; corners from size, pivot and transform.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color m_color = Color.white;
	[SerializeField] Pivot m_pivot = Pivot.Center;
	[SerializeField] protected int m_width = 100;
	[SerializeField] protected int m_height = 100;
	[SerializeField] int m_depth = 0;

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public override float alpha
	{
		get { return m_color.a; }
		set { m_color.a = value; }
	}

	public int depth
	{
		get { return m_depth; }
		set { m_depth = value; }
	}

	public int width
	{
		get { return m_width; }
		set { m_width = value; }
	}

	public int height
	{
		get { return m_height; }
		set { m_height = value; }
	}

	public Pivot pivot
	{
		get { return m_pivot; }
		// Sets the pivot alone, as rawPivot does, while NGUI's pivot setter also moves the widget
		// so that its corners stay where they were.
		set { m_pivot = value; }
	}

	public Pivot rawPivot
	{
		get { return m_pivot; }
		set { m_pivot = value; }
	}

	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			if (m_pivot == Pivot.Top || m_pivot == Pivot.Center || m_pivot == Pivot.Bottom) v.x = 0.5f;
			else if (m_pivot == Pivot.TopRight || m_pivot == Pivot.Right || m_pivot == Pivot.BottomRight) v.x = 1f;
			if (m_pivot == Pivot.Left || m_pivot == Pivot.Center || m_pivot == Pivot.Right) v.y = 0.5f;
			else if (m_pivot == Pivot.TopLeft || m_pivot == Pivot.Top || m_pivot == Pivot.TopRight) v.y = 1f;
			return v;
		}
	}

	public virtual Texture mainTexture
	{
		get { return null; }
		set { }
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * m_width;
			float y0 = -po.y * m_height;
			float x1 = x0 + m_width;
			float y1 = y0 + m_height;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(new Vector3(x0, y0, 0f)),
				t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y0, 0f)),
			};
		}
	}

	public virtual int minWidth { get { return 2; } }

	public virtual int minHeight { get { return 2; } }

	/// <summary>
	/// Does nothing here, unlike NGUI, which marks the widget so that its geometry is rebuilt.
	/// </summary>
	public void MarkAsChanged()
	{
	}

	public void SetDirty()
	{
	}
}
