/*
 * Keeps an encoded copy of game data in PlayerPrefs under nkstrings while the app runs and reports
 * at launch whether a non-empty copy was left behind. SetData0 stamps the JSON, hashes and encodes
 * it and stores it; pausing blanks the key and resuming restores it, and Awake sets isCrashed when
 * it finds a non-empty value. A callback on the added UnityAppController posts its string as a
 * crash log. Static accessors all go through the first instance, so one must have run Awake.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public class CrashWatch : MonoBehaviour {
  public static string dv_str = "1.3";
  private static CrashWatch s_inst = null;
  private bool isCrashed = false;
  private string crash_d0 = string.Empty;
  private string[] hash = new string[2];
  public static JSONObject jo0 = null;
  public static JSONObject jo1 = null;
  public bool crash_ignor = false;
  private bool usbdeb = false;
  private bool bUseOK = true;
  private static string d0 = null;

  private void Awake()
  {
    if (s_inst != null)
    {
      return;
    }
    s_inst = this;
    jo0 = null;
    jo1 = null;

    gameObject.AddComponent<UnityAppController>();
    UnityAppController.act = CrashCB;
    isCrashed = false;
    if (PlayerPrefs.HasKey("nkstrings"))
    {
      if (string.IsNullOrEmpty(PlayerPrefs.GetString("nkstrings", string.Empty)))
      {
        DelPrefs();
      }
      else
      {
        isCrashed = true;
      }
    }
  }

  private void Start()
  {
  }

  public static bool IsCrashed()
  {
    return s_inst.isCrashed;
  }

  /// <summary>
  /// On resume it yields once before writing; nothing happens until hash[0] has been set through
  /// SetHash.
  /// </summary>
  private IEnumerator OnApplicationPause(bool pause)
  {
    if (hash[0] == null)
    {
      yield break;
    }
    if (!pause)
    {
      yield return 0;
    }
    if (PlayerPrefs.HasKey("nkstrings"))
    {
      // Only rewrites a key that already exists: blank while paused, the saved encoding d0
      // otherwise.
      PlayerPrefs.SetString("nkstrings", (pause || usbdeb) ? string.Empty : d0);
      PlayerPrefs.Save();
    }
  }

  public static void MakeCrashD()
  {
    s_inst.crash_d0 = string.Empty;
    // Sixteen random values from 0 to 255 as unpadded hex, so each adds one or two digits; for
    // example 10 becomes a and 200 becomes c8.
    for (int i = 0; i < 16; i++)
    {
      s_inst.crash_d0 += ((int)(Random.value * 255f)).ToString("x");
    }
  }

  public static string GetCrashD()
  {
    return s_inst.crash_d0;
  }

  public static string DelCrashD()
  {
    return s_inst.crash_d0 = string.Empty;
  }

  public static string GetHash(int idx) 
  {
    return s_inst.hash[idx];
  }

  public static void SetHash(int idx, string _hash)
  {
    s_inst.hash[idx] = _hash;
  }

  private void CrashCB(string str)
  {
    EndPoints.s_inst.PostLog ("crash", str);
  }

  public static void DelPrefs()
  {
    if (PlayerPrefs.HasKey("nkstrings"))
    {
      PlayerPrefs.DeleteKey("nkstrings");
    }
    if (PlayerPrefs.HasKey("nkstrings2"))
    {
      PlayerPrefs.DeleteKey("nkstrings2");
    }
    if (PlayerPrefs.HasKey("crstrings"))
    {
      PlayerPrefs.DeleteKey("crstrings");
    }
    PlayerPrefs.Save();
    if (jo0 != null)
    {
      jo0.Clear();
      jo0 = null;
    }
    if (jo1 != null)
    {
      jo1.Clear();
      jo1 = null;
    }
    d0 = null;
  }

  public static bool IsUseOK()
  {
    return s_inst.bUseOK;
  }

  public static void Off()
  {
    s_inst.bUseOK = false;
  }

  public static bool IsAndroidUSBDebugOn()
  {
    return s_inst.usbdeb;
  }

  public static void SetData0(JSONObject jo, out string _hash)
  {
    if (jo.ContainsKey("spmode"))
    {
      jo["spmode"] = 919;
    }
    else
    {
      jo.Add("spmode", 919);
    }
    // Substring(1) drops the first character of the serialized JSON before it is hashed and
    // encoded.
    string jsonstr = jo.ToString().Substring(1);
    _hash = PlayerPrefsEnc.Hash(jsonstr);
    SetHash(0, _hash);
    CrashWatch.d0 = PlayerPrefsEnc.Encode(jsonstr, 0);
    PlayerPrefs.SetString("nkstrings", d0);
  }
}
