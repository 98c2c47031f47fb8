using UnityEngine;

public class SkillEfMark : MonoBehaviour
{
	public TweenCtrl twc = null;

	void OnDestroy ()
	{
		this.twc = null;
	}

	// Update is called once per frame
	void Update ()
	{
		// Tween group 1 finishing removes the mark; twc must be set, or this throws every frame.
		if(this.twc.curGN==1 && this.twc.IsExec()==false){
			GameObject.Destroy(this.gameObject);
		}
	}
}
