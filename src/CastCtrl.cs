using UnityEngine;

/// <summary>
/// キャスト毎のパラメータ制御
/// </summary>
[System.Serializable]
public class CastCtrl : MonoBehaviour 
{
	/// <summary> 制御対象となるゲームオブジェクト </summary>
	public GameObject	go;
	/// <summary> ゲームオブジェクトのAnimator </summary>
	public Animator		anim;
	/// <summary> CharLinker </summary>
	public CharLinker	linker;
	/// <summary> FacialEvent </summary>
	public FacialEvent	facial;
	/// <summary> CADの辞書 </summary>
	public CADSetlist	cadset;

	void OnDestroy()
	{
		go		= null;
		anim	= null;
		linker	= null;
		facial	= null;
		cadset	= null;
	}

	/// <summary>
	/// パラメータをセットする。
	/// </summary>
	public void SetParams(GameObject _go)
	{
		go		= _go;
		// Components are looked up on the given object, not on this one; any that are absent are
		// left null.
		anim	= go.GetComponent<Animator>();
		linker	= go.GetComponent<CharLinker>();
		facial	= go.GetComponent<FacialEvent>();
		cadset	= go.GetComponent<CADSetlist>();
	}
	
	/// <summary>
	/// Builds the slash-separated path of tf relative to this transform, for example "body/head"
	/// for head under body under this object.
	/// </summary>
	public string GetPath(Transform tf) 
	{
		// The root itself has no relative path, so it yields null rather than an empty string.
		if (tf == transform) return null;
		if (tf.parent == transform) return tf.name;
		return GetPath(tf.parent) + "/" + tf.name;
	}

}
