using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The effects (Bishamon effect prefabs) the game has entered, by name: Entry enters a prefab,
/// Remove takes it out, EffectOn makes one at a linker object. The effect itself
/// (BishamonEffect) loads its binary through BMManager when it wakes.
/// </summary>
public class BishamonMan
{
	private static Dictionary<string, GameObject> s_effects = new Dictionary<string, GameObject>();

	/// <summary>
	/// True once the effect library is ready; it is made ready here if nothing did it before
	/// (BishamonSystem does it when it is in the scene).
	/// </summary>
	public static bool CheckBMCL()
	{
		if (BMManager.Instance.Plugin == null) {
			BMManager.Instance.CreatePlugin();
		}
		return BMManager.Instance.Plugin != null;
	}

	/// <summary>
	/// Enters an effect prefab under its name; a later prefab of the same name replaces it.
	/// </summary>
	public static void Entry(GameObject prefab)
	{
		if (prefab == null) {
			return;
		}
		s_effects[prefab.name] = prefab;
	}

	public static void Remove(string name)
	{
		if (name == null) {
			return;
		}
		s_effects.Remove(name);
	}

	/// <summary>
	/// Makes the effect entered as name at the linker's place. With nolink it stays there in the
	/// world; otherwise it is attached to the linker and follows it. Null for an unknown name.
	/// </summary>
	public static GameObject EffectOn(string name, GameObject linker, bool nolink)
	{
		GameObject prefab;
		if (name == null || linker == null || !s_effects.TryGetValue(name, out prefab) || prefab == null) {
			return null;
		}
		GameObject go = Object.Instantiate(prefab, linker.transform.position, linker.transform.rotation) as GameObject;
		go.name = prefab.name;
		if (nolink) {
			go.transform.localScale = linker.transform.localScale;
		}
		else {
			go.transform.parent = linker.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			BUtil.MoveToLayer(go.transform, linker.layer);
		}
		go.SetActive(true);
		return go;
	}
}
