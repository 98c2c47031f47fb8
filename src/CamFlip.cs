/*
 * Mirrors the camera horizontally by scaling X of its view matrix by -1, and reverses backface
 * culling during its render because mirroring flips triangle winding.
 */
using UnityEngine;

public class CamFlip : MonoBehaviour {
  public bool flip;
  void LateUpdate() {
    // Reset first so the flip does not compound across frames.
    this.GetComponent<Camera>().ResetWorldToCameraMatrix();
    if(flip) {
      Matrix4x4 scaleMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(-1, 1, 1));
      this.GetComponent<Camera>().worldToCameraMatrix = scaleMatrix * this.GetComponent<Camera>().worldToCameraMatrix;
    }
  }

  private void OnDestroy()
  {
    if (this.GetComponent<Camera>() != null)
    {
      this.GetComponent<Camera>().ResetWorldToCameraMatrix();
    }
  }

  void OnPreRender()
  {
    if (flip) {
      GL.SetRevertBackfacing(true);
    }
  }

  void OnPostRender()
  {
    if (flip) {
      GL.SetRevertBackfacing(false);
    }
  }
}
