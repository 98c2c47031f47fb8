/*
 * Shows a texture on the child object go and keeps it turned the same way as the current camera.
 * SetTex assigns the texture, CalcSize converts the texture's pixel size into world units, and
 * SetSize scales go and raises it so that its lower edge sits at the parent's origin.
 */
using UnityEngine;

/// <summary>
/// ADV での 2D 表示
/// </summary>
public class ADV2DPanel : MonoBehaviour {

	// 表示用 GO
	public GameObject go;

	// オブジェクトを破棄
	void OnDestroy() {
		go.GetComponent<Renderer>().material.mainTexture = null;
		go = null;
	}

	/// <summary>
	/// テクスチャーのセット
	/// </summary>
	public void SetTex(Texture tex) {
		go.GetComponent<Renderer>().material.mainTexture = tex;
	}

	/// <summary>
	/// サイズをセットする
	/// </summary>
	public void SetSize(Vector3 sc) {

		go.transform.localScale = sc;
		// Raising go by half its height puts a pivot-centred mesh's bottom edge at local y = 0.
		go.transform.localPosition = new Vector3(0, sc.y * 0.5f, 0);
	}

	/// <summary>
	/// テクスチャーからサイズを計算してスケール
	/// </summary>
	public void SetSize() {

		SetSize(CalcSize());
	}

	/// <summary>
	/// テクスチャーからサイズを測る
	/// </summary>
	public Vector3 CalcSize() {

		Texture tex = go.GetComponent<Renderer>().material.mainTexture;
		if (tex != null) {

			// The visible width is 2·tan(7.5°)·3, about 0.79 units, so each of 640 dots is about
			// 0.00123 units wide; a 320-pixel texture becomes about 0.39 units wide.
			float width = Mathf.Tan(Mathf.Deg2Rad * 7.5f) * 3f * 2f;	// 描画している幅
			float unit = width / 640f;	// 1ドットあたりの描画サイズ

			return new Vector3(tex.width * unit, tex.height * unit, 0);
		}
		// Without a texture the size is zero, so SetSize() shrinks go to nothing.
		return Vector3.zero;
	}

	//=========================================================================
	// unityフレームワーク
	//=========================================================================

	/**
	 * フレーム更新
	 */
	void LateUpdate() {
		if (ADVCmds.curCam == null) {
			return;
		}

		// カメラの表示と同期させる
		this.transform.right = ADVCmds.curCam.transform.right;
		// Each axis setter replaces the whole rotation, so the forward assignment, made last,
		// decides the final orientation.
		this.transform.up = ADVCmds.curCam.transform.up;
		this.transform.forward = ADVCmds.curCam.transform.forward;
	}
}
