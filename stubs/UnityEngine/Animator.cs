// Stand-in for UnityEngine.Animator: holds its controller and parameters; every state reads as finished.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public Avatar avatar;
		public AnimatorCullingMode cullingMode;
		public Vector3 bodyPosition;
		public Quaternion bodyRotation = Quaternion.identity;

		Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		Dictionary<string, int> m_ints = new Dictionary<string, int>();

		/// <summary>
		/// Unity counts the controller's layers; this stub gives one.
		/// </summary>
		public int layerCount { get { return runtimeAnimatorController != null ? 1 : 0; } }

		public static int StringToHash(string name)
		{
			// A stable hash of the name (not Unity's, but equal names give equal hashes).
			int h = 0;
			foreach (char c in name) {
				h = h * 31 + c;
			}
			return h;
		}

		public void SetBool(string name, bool value)
		{
			m_bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool v;
			return m_bools.TryGetValue(name, out v) && v;
		}

		public void SetInteger(string name, int value)
		{
			m_ints[name] = value;
		}

		/// <summary>
		/// The trigger is ignored here, unlike Unity, which sets it until a transition consumes it.
		/// </summary>
		public void SetTrigger(string name)
		{
		}

		public void SetLookAtPosition(Vector3 lookAtPosition)
		{
		}

		public void SetLookAtWeight(float weight)
		{
		}

		public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
		{
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return new AnimatorClipInfo[0];
		}
	}
}
