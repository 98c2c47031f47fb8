// Stand-in for NGUI's UIImageButton: a sprite button whose enabled state is held as a value.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	bool m_isEnabled = true;

	public bool isEnabled
	{
		get { return m_isEnabled; }
		set { m_isEnabled = value; }
	}
}
