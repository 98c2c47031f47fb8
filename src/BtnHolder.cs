/*
 * Keeps a static registry of buttons and turns them on or off all at once, by name, or by name
 * after the frame's updates via LateUpdate. Per-name requests are kept so buttons that register
 * later start in the requested state.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtnHolder : MonoBehaviour {
  public static HashSet<BtnElem> hsBtn = new HashSet<BtnElem>();
  public static Dictionary<string, BtnElem> dicBtn = new Dictionary<string,BtnElem>();
  public static bool activefl = true;
  public static Dictionary<string, bool> dicReq = new Dictionary<string,bool>();
  public static Dictionary<string, bool> dicReqLate = new Dictionary<string,bool>();

  void OnLevelWasLoaded(int lv)
  {
    activefl = true;
    dicReq.Clear ();
    dicReqLate.Clear();
  }

  /// <summary>
  /// Returns false if already registered. A newcomer takes its name's pending request, else the
  /// global flag, and is only changed when that is off.
  /// </summary>
  public static bool Entry(BtnElem e)
  {
    if (hsBtn.Contains(e)) {
      return false;
    }
    hsBtn.Add (e);
    bool b = activefl;
    bool r;
    if (dicReq.TryGetValue (e.name, out r)) {
      b = r;
    }

   if(!b) {
      e.SetActive(false);
    }
    return true;
  }
  public static void Remove(BtnElem e)
  {
    hsBtn.Remove(e);
    if (dicReq.ContainsKey (e.name)) {
      dicReq.Remove(e.name);
    }
  }

  /// <summary>
  /// Matches by GameObject name, so several elements may share one; returns null, not an empty
  /// array, when none match.
  /// </summary>
  public static BtnElem[] Get(string str)
  {
    List<BtnElem> li = new List<BtnElem> ();
    foreach (BtnElem e in hsBtn) {
      if(e.name == str) {
        li.Add(e);
      }
    }
    if (li.Count > 0) {
      BtnElem[] retns = new BtnElem[li.Count];
      for(int i=0; i<li.Count; i++)
      {
        retns[i] = li[i];
      }
      return retns;
    }
    return null;
  }

  public static void SetActiveAll(bool fl) {
    activefl = fl;
    foreach (BtnElem e in hsBtn) {
      e.SetActive(fl);
    }
    // Cleared so earlier per-name requests do not override this global state for later
    // registrations.
    dicReq.Clear ();
  }

  public static void SetActive(string str, bool fl) {
    if (dicReq.ContainsKey (str)) {
      dicReq.Remove(str);
    }
    dicReq.Add (str, fl);

    BtnElem[] retns = Get (str);
    if (retns != null) {
      foreach(BtnElem e in retns)
      {
        e.SetActive(fl);
      }
    }
  }

  public static void SetActiveLate(string str, bool fl)
  {
    if (dicReqLate.ContainsKey (str)) {
      dicReqLate.Remove(str);
    }
    dicReqLate.Add (str, fl);
  }

  void LateUpdate() {
    foreach (KeyValuePair<string, bool> kp in dicReqLate) {
      SetActive(kp.Key, kp.Value);
    }
    dicReqLate.Clear();
  }

}
