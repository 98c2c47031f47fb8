using UnityEngine;

// This script simply rotates an object around.
public class AutoRotate_koi: MonoBehaviour {
	public float x = 0;
	public float y = 0;
	public float z = 0;
	
	private Transform thisTransform;
	
	// Use this for initialization
	void Start () {
		thisTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
		thisTransform.Rotate(x, y, z);
	}
}
