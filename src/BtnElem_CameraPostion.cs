/*
 * Makes this button element's active flag also turn the CameraPostion component on the same object
 * on or off.
 */
using UnityEngine;

public class BtnElem_CameraPostion : BtnElem
{
	public override void SetActive( bool fl )
	{
		isEnable = fl;
		var c = this.gameObject.GetComponent<CameraPostion>();
		if ( c != null ) {
			c.enabled = fl;
		}
	}
}
