// Stand-in for NGUI's UIInput: a text field holding its value and character limit, and Type, the host's keyboard.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public int characterLimit = 0;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string m_value = "";

	public string value
	{
		get { return m_value; }
		set { m_value = value ?? ""; }
	}

	// Text typed into the object's field and submitted, as NGUI does on the keyboard's return: the value is set (the
	// onChange delegates run), then the onSubmit delegates run, with UIInput.current set. False when the object has no field that takes typing (none, or one
	// the game has disabled, as it does while it sends).
	public static bool Type(GameObject go, string text)
	{
		UIInput input = go.GetComponent<UIInput>();
		if (input == null || !input.isActiveAndEnabled) return false;
		input.value = text;
		current = input;
		EventDelegate.Execute(input.onChange);
		EventDelegate.Execute(input.onSubmit);
		current = null;
		return true;
	}
}
