/*
 * A timeline command that sends the colour text, by default "255 255 255", as a CharaColor_Set
 * message to the target character.
 */
using System;
using UnityEngine;

//==============================================================================
/*!
@brief
キャラの色(顔色)の変更。"R G B" (0-255)
 */
//==============================================================================
[System.Serializable]
[CASCmdName("FaceCol")]
[CASCmdMenuItem("Facial/FaceColAnim")]
public class CASCmdFaceColAnim : CASCmd
{
	public string target_name = String.Empty;
	public Transform target_t;
	public string color = "255 255 255";

	public override void OnDestroy()
	{
		target_t = null;
		target_name = null;
		color = null;
		base.OnDestroy();
	}

	public override void Exec()
	{
		if(target_t == null) return;
		CastCtrl cast = target_t.gameObject.GetComponent<CastCtrl>();
		// The CastCtrl's character object receives the message when there is one, else the target
		// itself; DontRequireReceiver keeps a missing handler from raising an error.
		GameObject go = (cast != null && cast.go != null) ? cast.go : target_t.gameObject;
		go.SendMessage("CharaColor_Set", color, SendMessageOptions.DontRequireReceiver);
	}
}
