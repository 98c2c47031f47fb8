/*
 * Groups scene objects into named sets and shows one set at a time: every object listed in any set
 * is hidden, then the chosen set is shown and moved to this object's layer. Awake builds the
 * lookup and shows the first set as the default, and Reset returns to it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CADSetlist : MonoBehaviour
{
  [System.Serializable]
  public class Data
  {
    public string id;
    public GameObject[] cads;
    public string[] cad_names;
  }
  public Data[] cadsets;
  private Dictionary<string, GameObject[]> dic;
  private HashSet<GameObject> CADs;
  [HideInInspector] public string curid;
  [HideInInspector] public string defaultid;

  private void Awake()
  {
    CADs = new HashSet<GameObject>();

    dic = new Dictionary<string, GameObject[]> ();
    foreach (Data d in cadsets) {
      // If two entries share an id, only the first is kept, and objects of the later duplicates
      // are not tracked for hiding.
      if (!dic.ContainsKey (d.id)) {
        dic.Add (d.id, d.cads);
        foreach (GameObject o in d.cads) {
          if (o == null) {
            continue;
          }
          if (CADs.Contains(o)) {
            continue;
          }
          CADs.Add(o);
        }
      }
    }
    if (cadsets.Length > 0) {
      defaultid = cadsets[0].id;
    } else {
      defaultid = string.Empty;
    }

    Set(defaultid);
  }

  private void OnDestroy()
  {
    foreach(Data d in cadsets)
    {
      d.id = null;
      d.cads = null;
      d.cad_names = null;
    }
    cadsets = null;

    CADs.Clear ();
    CADs = null;

    dic.Clear ();
    dic = null;
    curid = null;
    defaultid = null;
  }

  public void Set(string id)
  {
    curid = id;

    foreach (GameObject o in CADs) {
      o.SetActive(false);
    }

    GameObject[] cads = GetCADSet(id);
    // An unknown or null id leaves every tracked object hidden.
    if (cads == null) {
      return;
    }
    foreach (GameObject o in cads) {
      if (o == null) {
        continue;
      }
      o.SetActive(true);
      // Includes o's own transform, so the object and all its descendants take this object's
      // layer.
      Transform[] ts = o.GetComponentsInChildren<Transform>();
      foreach (Transform c in ts) {
        c.gameObject.layer = gameObject.layer;
      }
    }
  }

  public void Reset()
  {
    Set(defaultid);
  }

  public GameObject[] GetCADSet(string id) {
    GameObject[] obj;
    if (id != null && dic.TryGetValue (id, out obj)) {
      return obj;
    }
    return null;
  }
}
