// Stand-in for UnityEngine.UI.InputField: a Unity UI text entry that holds its text.
namespace UnityEngine.UI
{
	public class InputField : MonoBehaviour
	{
		public string text = "";
	}
}
