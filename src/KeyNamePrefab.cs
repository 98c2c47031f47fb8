/*
 * Holds an inspector-editable array of key/name entries of CardSort's keyname type.
 */
using UnityEngine;

public class KeyNamePrefab : MonoBehaviour
{
	[System.Serializable]
	public class keyname:CardSort.keyname{}
	public keyname[] m_KeyNames;

	void OnDestroy()
	{
		m_KeyNames = null;
	}
	void Start()
	{

	}
	void Update()
	{
	}
}
