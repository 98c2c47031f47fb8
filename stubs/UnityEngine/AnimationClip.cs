// Stand-in for UnityEngine.AnimationClip: an animation clip asset (a blank placeholder).
namespace UnityEngine
{
	public class AnimationClip : Motion
	{
	}
}
