// Stand-in for UnityEngine.UI.Text: a Unity UI label that holds its text.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}
}
