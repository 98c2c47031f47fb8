using UnityEngine;

/// <summary>
/// This declares only an empty Start and Update on top of BtnElem.
/// </summary>
public class BtnElem_AKBs : BtnElem {
	// Use this for initialization
	public override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
