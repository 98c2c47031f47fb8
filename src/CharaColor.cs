/*
 * Sets renderer material colors from an "R G B" string in 0 to 255, keeping each material's alpha.
 */
using UnityEngine;

public class CharaColor : MonoBehaviour {
  public Renderer[] rs;

  private void OnDestroy() {
    for (int i=0; i<rs.Length; i++) {
      rs[i] = null;
    }
    rs = null;
  }

  public void CharaColor_Set(string str)
  {
    // For example "255 128 0" gives (1, 0.502, 0, 1); fewer than three parts does nothing, and a
    // non-number makes int.Parse throw.
    string[] cols = str.Split(new char[] { ' ' });
    if (cols.Length < 3) {
      return;
    }
    Color color = new Color(
      int.Parse(cols[0].Trim()) / 255f,
      int.Parse(cols[1].Trim()) / 255f,
      int.Parse(cols[2].Trim()) / 255f, 1);

    // Falls back to all child renderers when none are assigned.
    if (rs == null || rs.Length == 0) {
      rs = gameObject.GetComponentsInChildren<Renderer>();
    }
    foreach (Renderer r in rs) {
      foreach (Material m in r.materials) {
        if (!m.HasProperty("_Color")) {
          continue;
        }
        Color c = m.color;
        c.r = color.r;
        c.g = color.g;
        c.b = color.b;
        m.color = c;
      }
    }
  }
}
