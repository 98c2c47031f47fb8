/*
 * Toggles a button's UIButton, drag-scroll component and sprite tint together when its enabled
 * state changes.
 */
using UnityEngine;

public class BtnElem_UIButton3 : BtnElem {
  public override void SetActive(bool fl) {
    isEnable = fl;
    UIButton b = gameObject.GetComponent<UIButton>();
    if (b != null)
    {
      b.enabled = fl;
      UISprite spr = b.tweenTarget.GetComponent<UISprite>();
      if (spr != null)
      {
        spr.color = fl ? b.defaultColor : b.disabledColor;
      }
    }

    UIDragScrollView dsv = gameObject.GetComponent<UIDragScrollView>();
    if (dsv != null) {
      // With SupportSelectScroll nonzero this method only disables the drag-scroll component and
      // never re-enables it.
      int bb = PlayerPrefs.GetInt ("SupportSelectScroll");
      if (bb != 0) {
        if (!fl) {
          dsv.enabled = fl;
        }
      } else {
        dsv.enabled = fl;
      }
    }
  }
}
