// Stand-in for NGUI's SpringPosition: springs an object's localPosition to a target with the frame loop, then calls onFinished.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished(SpringPosition spring);

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	float m_threshold;

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.m_threshold = -1f;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		if (m_threshold < 0f) m_threshold = (target - pos).sqrMagnitude * 0.001f;
		pos = Vector3.Lerp(pos, target, SpringPanel.SpringLerp(strength, Time.deltaTime));
		if ((target - pos).sqrMagnitude <= m_threshold)
		{
			t.localPosition = target;
			enabled = false;
			if (onFinished != null) onFinished(this);
			return;
		}
		t.localPosition = pos;
	}
}
