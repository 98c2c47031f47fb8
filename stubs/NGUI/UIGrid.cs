// Stand-in for NGUI's UIGrid: Reposition lays active children out in rows of maxPerLine cells as localPosition.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public OnReposition onReposition;

	bool m_reposition;

	public bool repositionNow
	{
		set
		{
			if (value)
			{
				m_reposition = true;
				enabled = true;
			}
		}
	}

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (m_reposition) Reposition();
	}

	public void Reposition()
	{
		m_reposition = false;
		Transform t = transform;
		int x = 0;
		int y = 0;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			// Active children are laid out in hierarchy order from the grid's origin. NGUI's
			// UIGrid can also sort its children and shift the layout by its pivot, and this stub
			// has neither.
			if (!child.gameObject.activeSelf) continue;
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal ?
				new Vector3(cellWidth * x, -cellHeight * y, z) :
				new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (onReposition != null) onReposition();
	}
}
