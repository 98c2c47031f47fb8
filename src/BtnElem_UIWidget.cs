/*
 * Records the enabled flag and toggles the object's UIWidget, if it has one.
 */
using UnityEngine;

public class BtnElem_UIWidget : BtnElem {
  public override void SetActive(bool fl) {
    isEnable = fl;
    UIWidget o = gameObject.GetComponent<UIWidget>();
    if (o != null)
    {
      o.enabled = fl;
    }
  }
}
