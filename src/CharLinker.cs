/*
 * Indexes the linkers array by each object's name so GetLinker can find a linker by name,
 * returning null when none matches.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CharLinker : MonoBehaviour
{
  public GameObject[] linkers;
  public string[] linker_names;
  private Dictionary<string, GameObject> dictionary;

  private void Awake()
  {
    dictionary = new Dictionary<string, GameObject>();
    foreach (GameObject go in linkers)
    {
      // Keys are the objects' own names; when names repeat, the first object in the array wins.
      if (!dictionary.ContainsKey(go.name))
      {
        dictionary.Add(go.name, go);
      }
    }
  }

  private void OnDestroy()
  {
    dictionary.Clear();
    dictionary = null;
    linkers = null;
    linker_names = null;
  }

  public GameObject GetLinker(string id)
  {
    GameObject go;
    if (dictionary.TryGetValue(id, out go))
    {
      return go;
    }
    return null;
  }
}
