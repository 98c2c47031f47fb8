// Stand-in for UnityEngine.CharacterJoint: a character joint (nothing beyond Joint is used).
namespace UnityEngine
{
	public class CharacterJoint : Joint
	{
	}
}
