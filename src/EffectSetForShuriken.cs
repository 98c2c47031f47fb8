/*
 * Registers each non-null prefab with BishamonMan on Awake and, on request, instantiates the first
 * prefab whose name matches at the linker's position and rotation.
 */
using UnityEngine;

public class EffectSetForShuriken : MonoBehaviour {
	public GameObject[] effects;

	public void Awake()
	{
		if (effects == null || effects.Length < 1) {
			return;
		}
		foreach (GameObject ef in effects) {
			if(ef == null) continue;
			BishamonMan.Entry(ef);
		}
	}
	void OnDestroy()
	{
		effects = null;
	}
	public GameObject EffectOn(string name,  GameObject linker, bool nolink)
	{
		GameObject ef = this.Find (name);
		// Null when no name matches.
		if (ef == null) {
			return null;
		}
		GameObject go = Instantiate (ef, linker.transform.position, linker.transform.rotation) as GameObject;
		// Without linking, the copy stays unparented and takes only the linker's local scale.
		if (nolink) {
			// Instantiate の引数で position、rotation を指定しているのと
			//	parent = null で Instantiate した場合でpositionがズレるのか解せぬ
			go.transform.localScale = linker.transform.localScale;
		} else {
			// When linking, the copy sits exactly on the linker and takes on its layer throughout
			// its hierarchy.
			go.transform.parent = linker.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			go.layer = linker.layer;
			BUtil.MoveToLayer(go.transform, linker.layer);
		}

		return go;
	}

	public GameObject Find(string name)
	{
		foreach (GameObject eff in effects) {
			if(eff!=null && eff.name == name){
				return eff;
			}
		}
		return null;
	}
}
