using UnityEngine;

public class DontDestroyOnLoadObjects : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		// Keeps this object across scene loads. Other code finds it by its name.
		DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
}
