/*
 * Forwards EffectOn unchanged to BishamonMan.EffectOn; the effects array is unused there.
 */
using UnityEngine;

public class EffectSet : MonoBehaviour {

	public GameObject[] effects;

	public EffectSet(){
	}

	public void Awake(){
	}

	void OnDestroy()
	{
		effects = null;
	}

	public GameObject EffectOn(string name,  GameObject linker, bool nolink)
	{
		return BishamonMan.EffectOn (name, linker, nolink);
	}
}
