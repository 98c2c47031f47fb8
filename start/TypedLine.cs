// The start's typed lines, which the tests type the same way: "Name" taps the object of that name (NGUI's events, and the
// ray from its screen point for a 3D object); "Name=text" types text into the object's input field and submits it;
// "link:<href>" taps a link of the open web page; "hold:Name" presses the object for a second before it is released;
// "swipe:Name" swipes upward from the object (a battle character's special).
using UnityEngine;

public static class TypedLine
{
	// Does what the line says; gives what went wrong, or null.
	public static string Do(string line)
	{
		if (line.StartsWith("link:")) {
			return InfoWebView.followLink(line.Substring(5)) ? null : "no link " + line.Substring(5) + " on the open page";
		}
		bool hold = line.StartsWith("hold:"), swipe = line.StartsWith("swipe:");
		if (hold || swipe) {
			line = line.Substring(line.IndexOf(':') + 1);
		}
		int eq = line.IndexOf('=');
		string name = eq > 0 ? line.Substring(0, eq) : line;
		var go = GameObject.Find(name);
		if (go == null) {
			return "no active object named " + name;
		}
		if (eq > 0) {
			if (!UIInput.Type(go, line.Substring(eq + 1))) {
				return "no input field that takes typing on " + name;
			}
		} else if (hold) {
			UICamera.Hold(go);
		} else if (swipe) {
			UICamera.Swipe(go, new Vector2(0f, 200f));
		} else {
			UICamera.Tap(go);
		}
		return null;
	}
}
