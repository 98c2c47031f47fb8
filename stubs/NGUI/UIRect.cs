// Stand-in for NGUI's UIRect: the base of widgets and panels (alpha, cached game object and transform).
using UnityEngine;

public class UIRect : MonoBehaviour
{
	float m_alpha = 1f;

	public GameObject cachedGameObject { get { return gameObject; } }

	public Transform cachedTransform { get { return transform; } }

	public virtual float alpha
	{
		get { return m_alpha; }
		set { m_alpha = value; }
	}
}
