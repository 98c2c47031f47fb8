/*
 * Scales the particle systems under this object by the x scale of the outermost NGUI UIRoot above
 * it. This runs in Awake or Start, depending on m_isStart. If particles exist but no UIRoot is
 * found, the object is destroyed.
 */
using System;
using System.Linq;
using UnityEngine;

public class GuiShurikenEffect : MonoBehaviour
{
	public bool m_isStart;

	private UIRoot m_uiroot;

	private void Awake()
	{
		if (m_isStart)
		{
			GetUIRoot();
			Fix(base.gameObject);
		}
	}

	private void Start()
	{
		if (!m_isStart)
		{
			GetUIRoot();
			Fix(base.gameObject);
		}
	}

	private void GetUIRoot()
	{
		if (m_uiroot != null)
		{
			return;
		}
		UIRoot[] componentsInParent = base.GetComponentsInParent<UIRoot>();
		if (componentsInParent != null && componentsInParent.Length != 0)
		{
			// Sorts by the number of UIRoots under each candidate, largest first. An outer root
			// counts itself and any nested root, for example 2 against 1, so First returns the
			// outermost.
			Array.Sort(componentsInParent, delegate(UIRoot a, UIRoot b)
			{
				UIRoot[] componentsInChildren = a.transform.GetComponentsInChildren<UIRoot>();
				UIRoot[] componentsInChildren2 = b.transform.GetComponentsInChildren<UIRoot>();
				return componentsInChildren2.Length - componentsInChildren.Length;
			});
			m_uiroot = componentsInParent.First();
		}
	}

	public void Fix(GameObject obj)
	{
		ParticleSystem[] componentsInChildren = obj.GetComponentsInChildren<ParticleSystem>();
		if (componentsInChildren != null && componentsInChildren.Length != 0)
		{
			if (m_uiroot != null)
			{
				float x = m_uiroot.transform.localScale.x;
				ParticleSystem[] array = componentsInChildren;
				foreach (ParticleSystem particleSystem in array)
				{
					// Example: a scale of 0.0026 turns a start size of 100 into 0.26. Speeds
					// within -1 to 1 keep their value.
					particleSystem.startSize *= x;
					float num = Mathf.Abs(particleSystem.startSpeed);
					if (num > 1f)
					{
						particleSystem.startSpeed *= x;
					}
				}
			}
			else
			{
				UnityEngine.Object.Destroy(obj);
			}
		}
	}

	/// <summary>
	/// Multiplies constant modes' minimum and maximum by scale. For curve modes it multiplies the
	/// curve scalar and every keyframe value of the minimum and maximum curves.
	/// </summary>
	private void ConvForceLifetime(ParticleSystem.MinMaxCurve curve, float scale)
	{
		if (curve.mode == ParticleSystemCurveMode.Constant || curve.mode == ParticleSystemCurveMode.TwoConstants)
		{
			curve.constantMin *= scale;
			curve.constantMax *= scale;
		}
		else if (curve.mode == ParticleSystemCurveMode.Curve || curve.mode == ParticleSystemCurveMode.TwoCurves)
		{
			curve.curveScalar *= scale;
			AnimationCurve curveMin = curve.curveMin;
			if (curveMin != null && curveMin.length != 0)
			{
				Keyframe[] keys = curveMin.keys;
				for (int num = 0; num < keys.Length; num++)
				{
					keys[num].value *= scale;
				}
				curveMin.keys = keys;
			}
			AnimationCurve curveMax = curve.curveMax;
			if (curveMax != null && curveMax.length != 0)
			{
				Keyframe[] keys2 = curveMax.keys;
				for (int num2 = 0; num2 < keys2.Length; num2++)
				{
					keys2[num2].value *= scale;
				}
				curveMax.keys = keys2;
			}
		}
	}
}
