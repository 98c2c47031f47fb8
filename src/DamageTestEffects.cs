/*
 * Serializable list of test effect entries: main prefab, optional BFX_01 prefab and damage frame.
 */
using UnityEngine;

public class DamageTestEffects
	: MonoBehaviour
{
	[System.Serializable]
	public class EffectParam
	{
		public GameObject	m_bishamon;
		public GameObject	m_bishamonL;
		public int 			m_damageFrame;
	} 
	public EffectParam[] m_effects;

	void OnDestroy()
	{
		m_effects = null;
	}
}
