// Stand-in for NGUI's UIScrollBar: a progress bar with the pressed flag src reads.
using UnityEngine;

public class UIScrollBar : UIProgressBar
{
	public bool isPress = false;

	void OnPress(bool pressed)
	{
		isPress = pressed;
	}
}
