/*
 * Caches the object's UIButton and UIButtonMessage in Awake, toggles both in the _SetActive
 * override, and leaves the color override empty; references are dropped on destroy.
 */
using UnityEngine;

public class BtnOpe_Status : BtnOpe {
  private UIButton btn;
  private UIButtonMessage btnMes;

  protected override void Awake()
  {
    btn = gameObject.GetComponent<UIButton>();
    btnMes = gameObject.GetComponent<UIButtonMessage>();
    base.Awake();
  }

  protected override void OnDestroy()
  {
    btn = null;
    btnMes = null;
    base.OnDestroy();
  }

  protected override void _SetActive(bool fl)
  {
    btn.enabled = fl;
    if (btnMes != null)
    {
      btnMes.enabled = fl;
    }
  }

  protected override void _SetActiveColor(bool fl)
  {
  }
}
