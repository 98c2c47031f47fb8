// Stand-in for UnityEngine.TouchScreenKeyboard: the on-screen keyboard, never shown here.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public static bool visible { get { return false; } }
	}
}
