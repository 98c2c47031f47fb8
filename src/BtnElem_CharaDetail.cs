/*
 * Records the active flag and forwards it by SendMessage to Character_CharaDetail2, toggling touch
 * on its 3D model.
 */
using UnityEngine;

public class BtnElem_CharaDetail : BtnElem
{
	public override void SetActive( bool fl )
	{
		isEnable = fl;
		var c = this.gameObject.GetComponent<Character_CharaDetail2>();
		if ( c != null ) {
			c.SendMessage("SetBtnElem3dModelTouchEnabled",fl);
		}
	}
}
