/*
 * Does nothing on its own. Dest destroys the GameObject this component is attached to.
 */
using UnityEngine;

public class LinkRoot : MonoBehaviour {

	void OnDestroy()
	{
	}
	
	// Use this for initialization
	void Awake () {
	
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	
	public void Dest(){
		Destroy( gameObject );
	}
}
