// Stand-in for UnityEngine.Joint: base of physics joints (they hold nothing that src reads).
namespace UnityEngine
{
	public class Joint : Component
	{
	}
}
