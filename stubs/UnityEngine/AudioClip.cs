// Stand-in for UnityEngine.AudioClip: a sound asset (a blank placeholder).
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
