// Stand-in for UnityEngine.SpringJoint: a spring joint (nothing beyond Joint is used).
namespace UnityEngine
{
	public class SpringJoint : Joint
	{
	}
}
