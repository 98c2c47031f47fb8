/*
 * ScriptableObject holding serialized entries that map an animation id to a value, parameter name
 * and face settings. MakeDictionary must run before Get, which looks the id up and returns null
 * when it is absent; the first entry for a repeated id wins.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharaAnimeSet : ScriptableObject
{
  [System.Serializable]
  public class AnimeSet
  {
    public int value;
    public string param = string.Empty;
    public string face = string.Empty;
    public string faceCol = string.Empty;
    public int faceShape;
  }
  [System.Serializable]
  public class AnimeSet2
  {
    public string aid = string.Empty;
    public AnimeSet data = new AnimeSet();
  }
  public AnimeSet2[] data;

  [System.NonSerialized] public TextAsset text;
  /// <summary>
  /// Not serialized, so it starts empty on each load until MakeDictionary rebuilds it.
  /// </summary>
  [System.NonSerialized] public Dictionary<string, AnimeSet> dic = new Dictionary<string, AnimeSet>();

  private void OnDestroy()
  {
    dic.Clear ();
    dic = null;
    foreach(AnimeSet2 d in data)
    {
      d.data.param = null;
      d.data.face = null;
      d.data.faceCol = null;
      d.data = null;
      d.aid = null;
    }
  }

  public void MakeDictionary()
  {
    dic.Clear();
    foreach (AnimeSet2 a in data)
    {
      if (!dic.ContainsKey(a.aid))
      {
        dic.Add(a.aid, a.data);
      }
    }
  }

  public AnimeSet Get(string _id)
  {
    AnimeSet a = null;
    dic.TryGetValue(_id, out a);
    return a;
  }
}
