// Stand-in for UnityEngine.Avatar: a humanoid avatar asset (a blank placeholder).
namespace UnityEngine
{
	public class Avatar : Object
	{
	}
}
