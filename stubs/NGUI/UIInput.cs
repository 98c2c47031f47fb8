// Stand-in for NGUI's UIInput: a text field holding its value and character limit.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public int characterLimit = 0;

	[SerializeField] string m_value = "";

	public string value
	{
		get { return m_value; }
		set { m_value = value ?? ""; }
	}
}
