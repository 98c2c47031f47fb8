// Stand-in for UnityEngine.Canvas: the root of a Unity UI (nothing beyond Behaviour is used).
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}
}
