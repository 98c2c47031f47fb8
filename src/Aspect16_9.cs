/*
 * Overrides the camera's projection matrix so the horizontal view always matches what a 16:9
 * screen would show at the camera's vertical fieldOfView, while other aspect ratios gain or lose
 * vertical view instead. Awake builds the matrix once, and OnPreCull rebuilds it only when
 * fieldOfView or aspect changes.
 */
using UnityEngine;

/// <summary>
/// Aspect 16_9
/// 16:9の表示比率に合わせて、FoVを調整する
/// </summary>
public class Aspect16_9 : MonoBehaviour {
    /// <summary>
    /// Holds the values the current matrix was built from. OnPreCull compares against them so the
    /// matrix is not rebuilt every frame.
    /// </summary>
    float aspect;
    float fov;

    void Awake(){
		fov = GetComponent<Camera>().fieldOfView;
		aspect = GetComponent<Camera>().aspect;

		Matrix4x4 m = GetComponent<Camera>().projectionMatrix;

        // This is the cotangent of half the vertical angle, divided by 16/9 so the x scale ignores
        // the real aspect. For 60°, 1/tan(30°) ≈ 1.732, which gives m[0,0] ≈ 0.974.
        var fov_ = 1 / Mathf.Tan(fov * 0.5f * Mathf.PI / 180); //幅60°の場合 anglefow
		m[0, 0] = fov_ / (16.0f/9.0f);
        // At aspect 16/9 this returns 1.732, the usual value. At 4/3 it gives about 1.299, so the
        // vertical view widens.
        m[1,1] = m[0, 0] * aspect;

        m[2,2] = -(GetComponent<Camera>().farClipPlane + GetComponent<Camera>().nearClipPlane) / (GetComponent<Camera>().farClipPlane - GetComponent<Camera>().nearClipPlane);
		m[2,3] = -2 * GetComponent<Camera>().farClipPlane * GetComponent<Camera>().nearClipPlane / (GetComponent<Camera>().farClipPlane - GetComponent<Camera>().nearClipPlane);
		GetComponent<Camera>().projectionMatrix = m;
    }

    void OnPreCull(){
	    if (fov == GetComponent<Camera>().fieldOfView
	        && aspect == GetComponent<Camera>().aspect) return;

		fov = GetComponent<Camera>().fieldOfView;
		aspect = GetComponent<Camera>().aspect;

		Matrix4x4 m = GetComponent<Camera>().projectionMatrix;

        var fov_ = 1 / Mathf.Tan(fov * 0.5f * Mathf.PI / 180); //幅60°の場合 anglefow
		m[0, 0] = fov_ / (16.0f/9.0f);
		m[1,1] = m[0, 0] * aspect;                                                                       

        m[2,2] = -(GetComponent<Camera>().farClipPlane + GetComponent<Camera>().nearClipPlane) / (GetComponent<Camera>().farClipPlane - GetComponent<Camera>().nearClipPlane);
		m[2,3] = -2 * GetComponent<Camera>().farClipPlane * GetComponent<Camera>().nearClipPlane / (GetComponent<Camera>().farClipPlane - GetComponent<Camera>().nearClipPlane);
		GetComponent<Camera>().projectionMatrix = m;
    }

	void OnPreRender(){
		// Publishes the camera's vertical fieldOfView, not the adjusted horizontal angle, as the
		// global shader float.
		Shader.SetGlobalFloat("_CAMERA_FOV", GetComponent<Camera>().fieldOfView);
    }
}
