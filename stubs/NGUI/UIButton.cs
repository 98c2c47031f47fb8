// Stand-in for NGUI's UIButton: on click, when enabled, runs its onClick list through EventDelegate.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool m_isEnabled = true;

	public bool isEnabled
	{
		get { return enabled && m_isEnabled; }
		set
		{
			m_isEnabled = value;
			UpdateColor(value, false);
		}
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		UIWidget w = TargetWidget;
		if (w != null) w.color = shouldBeEnabled ? defaultColor : disabledColor;
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
