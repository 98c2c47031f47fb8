// Stand-in for UnityEngine.AnimatorClipInfo: the clip an animator state plays.
namespace UnityEngine
{
	public struct AnimatorClipInfo
	{
		AnimationClip m_clip;

		public AnimationClip clip { get { return m_clip; } }
	}
}
