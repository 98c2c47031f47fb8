// Stand-in for UnityEngine.ConfigurableJoint: a configurable joint (nothing beyond Joint is used).
namespace UnityEngine
{
	public class ConfigurableJoint : Joint
	{
	}
}
