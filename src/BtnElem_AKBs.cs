using UnityEngine;

/// <summary>
/// This declares only an empty Start and Update on top of BtnElem.
/// </summary>
public class BtnElem_AKBs : BtnElem {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
