// Stand-in for UnityEngine.AudioListener: the component that hears sound (nothing is played here).
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
	}
}
