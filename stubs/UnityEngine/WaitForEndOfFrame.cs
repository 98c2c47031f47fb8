// Stand-in for UnityEngine.WaitForEndOfFrame: a coroutine goes on after LateUpdate of this frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
