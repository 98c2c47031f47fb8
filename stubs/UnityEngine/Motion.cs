// Stand-in for UnityEngine.Motion: base of animation clips.
namespace UnityEngine
{
	public class Motion : Object
	{
	}
}
