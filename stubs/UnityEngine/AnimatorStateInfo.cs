// Stand-in for UnityEngine.AnimatorStateInfo: a state that has played through (normalizedTime past 1), so waiting code goes on.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public int nameHash { get { return 0; } }
		public int fullPathHash { get { return 0; } }
		public float normalizedTime { get { return 1.01f; } }

		// The finished state answers to any tag.
		public bool IsTag(string tag)
		{
			return true;
		}
	}
}
