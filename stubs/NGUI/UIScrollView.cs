// Stand-in for NGUI's UIScrollView: moves its panel (position and clip offset), resets it, and reports the end of a drag.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public float momentumAmount = 35f;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public OnDragNotification onDragFinished;

	[System.NonSerialized] public Vector3 currentMomentum = Vector3.zero;

	UIPanel m_panel;
	bool m_started;
	Vector3 m_startPos;
	Vector2 m_startClip;
	bool m_dragStarted;

	public UIPanel panel
	{
		get
		{
			Init();
			return m_panel;
		}
	}

	public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }

	public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	// Bounds of the child widgets in this object's space.
	public Bounds bounds
	{
		get
		{
			UIWidget[] ws = GetComponentsInChildren<UIWidget>();
			bool any = false;
			Bounds b = new Bounds(Vector3.zero, Vector3.zero);
			foreach (UIWidget w in ws)
			{
				foreach (Vector3 p in w.worldCorners)
				{
					Vector3 l = transform.InverseTransformPoint(p);
					if (!any)
					{
						b = new Bounds(l, Vector3.zero);
						any = true;
					}
					else b.Encapsulate(l);
				}
			}
			return b;
		}
	}

	void Awake()
	{
		Init();
	}

	void Init()
	{
		if (m_started) return;
		m_started = true;
		m_panel = GetComponent<UIPanel>();
		if (m_panel == null) m_panel = gameObject.AddComponent<UIPanel>();
		m_startPos = transform.localPosition;
		m_startClip = m_panel.clipOffset;
	}

	public void MoveRelative(Vector3 relative)
	{
		Init();
		transform.localPosition += relative;
		Vector2 co = m_panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		m_panel.clipOffset = co;
	}

	public void ResetPosition()
	{
		Init();
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		currentMomentum = Vector3.zero;
		transform.localPosition = m_startPos;
		m_panel.clipOffset = m_startClip;
	}

	public void Press(bool pressed)
	{
		if (pressed)
		{
			m_dragStarted = false;
			currentMomentum = Vector3.zero;
			return;
		}
		if (m_dragStarted)
		{
			m_dragStarted = false;
			if (onDragFinished != null) onDragFinished();
		}
	}

	/// <summary>
	/// This only records that a drag happened, so the next release reports onDragFinished. NGUI's
	/// Drag moves the panel with the pointer and builds up momentum.
	/// </summary>
	public void Drag()
	{
		m_dragStarted = true;
	}

	/// <summary>
	/// This is empty here, unlike NGUI's scroll view, where the wheel delta moves the content.
	/// </summary>
	public void Scroll(float delta)
	{
	}
}
