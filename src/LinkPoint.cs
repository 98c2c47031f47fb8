/*
 * Plays twc0 group 1 on Start. ToLoop starts twc1 group 2, and Out plays twc0 group 3.
 */
using UnityEngine;

public class LinkPoint : MonoBehaviour {

	public TweenCtrl twc0;
	public TweenCtrl twc1;

	void OnDestroy()
	{
		twc0 = null;
		twc1 = null;
	}
	
	// Use this for initialization
	void Start () {
		twc0.Play( 1 );
	}
	
	public void ToLoop(){
		twc1.Play( 2 );
	}
	
	public void Out(){
		twc0.Play( 3 );
	}
}
