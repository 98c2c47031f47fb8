// Stand-in for UnityEngine.HingeJoint: a hinge joint (nothing beyond Joint is used).
namespace UnityEngine
{
	public class HingeJoint : Joint
	{
	}
}
