// Stand-in for NGUI's SpringPanel: springs a panel to a target position with the frame loop, then calls onFinished.
using System;
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	UIPanel m_panel;
	float m_threshold;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.m_threshold = -1f;
		sp.enabled = true;
		return sp;
	}

	// NGUI's spring: the share of the remaining way covered in dt seconds.
	internal static float SpringLerp(float strength, float dt)
	{
		if (dt > 1f) dt = 1f;
		return 1f - (float)Math.Exp(-strength * dt);
	}

	void Update()
	{
		if (m_panel == null) m_panel = GetComponent<UIPanel>();
		Transform t = transform;
		Vector3 before = t.localPosition;
		if (m_threshold < 0f) m_threshold = (target - before).sqrMagnitude * 0.00001f;
		Vector3 after = Vector3.Lerp(before, target, SpringLerp(strength, Time.deltaTime));
		bool finished = false;
		if ((after - target).sqrMagnitude <= m_threshold)
		{
			after = target;
			finished = true;
			enabled = false;
		}
		t.localPosition = after;
		if (m_panel != null)
		{
			Vector3 offset = after - before;
			Vector2 co = m_panel.clipOffset;
			co.x -= offset.x;
			co.y -= offset.y;
			m_panel.clipOffset = co;
		}
		if (finished && onFinished != null) onFinished();
	}
}
