// Stand-in for UnityEngine.RuntimeAnimatorController: an animator controller asset (a blank placeholder).
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}
}
