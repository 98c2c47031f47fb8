// Stand-in for UnityEngine.FixedJoint: a fixed joint (nothing beyond Joint is used).
namespace UnityEngine
{
	public class FixedJoint : Joint
	{
	}
}
