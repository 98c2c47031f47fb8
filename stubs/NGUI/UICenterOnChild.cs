// Stand-in for NGUI's UICenterOnChild: springs the parent scroll view so the child nearest its centre (or a given one) is centred.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;

	UIScrollView m_scrollView;
	GameObject m_centeredObject;

	public GameObject centeredObject { get { return m_centeredObject; } }

	void Start()
	{
		Recenter();
	}

	bool FindScrollView()
	{
		if (m_scrollView == null)
		{
			m_scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (m_scrollView == null)
			{
				enabled = false;
				return false;
			}
		}
		return m_scrollView.panel != null;
	}

	Vector3 PanelCenter()
	{
		Vector3[] corners = m_scrollView.panel.worldCorners;
		return (corners[0] + corners[2]) * 0.5f;
	}

	/// <summary>
	/// This recentres only when Start, Recenter or CenterOn calls it. NGUI's UICenterOnChild also
	/// registers with the scroll view's onDragFinished and recentres after every drag, which this
	/// stub never does.
	/// </summary>
	public void Recenter()
	{
		if (!FindScrollView()) return;
		Vector3 center = PanelCenter();
		float min = float.MaxValue;
		Transform closest = null;
		Transform trans = transform;
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (t.position - center).sqrMagnitude;
			if (d < min)
			{
				min = d;
				closest = t;
			}
		}
		CenterOn(closest, center);
	}

	public void CenterOn(Transform target)
	{
		if (!FindScrollView()) return;
		CenterOn(target, PanelCenter());
	}

	void CenterOn(Transform target, Vector3 center)
	{
		if (target == null)
		{
			m_centeredObject = null;
			return;
		}
		m_centeredObject = target.gameObject;
		Transform panelTrans = m_scrollView.panel.cachedTransform;
		Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(center);
		if (!m_scrollView.canMoveHorizontally) offset.x = 0f;
		if (!m_scrollView.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(panelTrans.gameObject, panelTrans.localPosition - offset, springStrength);
	}
}
