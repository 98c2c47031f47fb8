// Stand-in for UnityEngine.ParticleSystem: holds its start size and speed; emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float startSize = 1f;
		public float startSpeed = 5f;

		// A value that is a constant, two constants, a curve or two curves.
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constantMin;
			public float constantMax;
			public float curveScalar;
			public AnimationCurve curveMin;
			public AnimationCurve curveMax;
		}
	}
}
