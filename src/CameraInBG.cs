/*
 * Enables or disables every camera under the object tagged BattleCamera; without that object Find
 * returns null and SetActive does nothing.
 */
using UnityEngine;

public class CameraInBG {
  public static Camera[] Find()
  {
    GameObject go = GameObject.FindWithTag("BattleCamera");
    if (go == null) {
      return null;
    }
    Camera[] cams = go.GetComponentsInChildren<Camera>();

    return cams;
  }

  public static void SetActive(bool flag)
  {
    Camera[] cams = Find();
    if (cams == null) {
      return;
    }
    foreach (Camera cam in cams) {
      cam.enabled = flag;
    }
  }
}
