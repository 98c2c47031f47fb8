// Stand-in for UnityEngine.ParticleSystemCurveMode: the kind of a ParticleSystem.MinMaxCurve.
namespace UnityEngine
{
	public enum ParticleSystemCurveMode
	{
		Constant = 0,
		Curve = 1,
		TwoCurves = 2,
		TwoConstants = 3,
	}
}
