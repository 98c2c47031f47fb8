/*
 * Controls one character button's look: the blank and inactive states turn off its collider and
 * button colouring and tint the sprite, and SetParam toggles the dere icon.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CommuSelCharBtn : MonoBehaviour {

	public UISprite tiredBar;
	public UISprite iconDere;
	public UISprite iconTired;
	public UISprite btnSpr;
	public BoxCollider box;
	public UIButtonColor btnCol;

	public Color blankCol = Color.black;
	public Color InactiveCol = Color.gray;

	void OnDestroy()
	{
		tiredBar = null;
		iconDere = null;
		iconTired = null;
		btnSpr = null;
		box = null;
		btnCol = null;
	}

	public void SetBlank()
	{
		btnCol.enabled = false;
		box.enabled = false;
		btnSpr.color = blankCol;
	}

	/// <summary>
	/// Differs from SetBlank only in the tint applied.
	/// </summary>
	public void SetInactive()
	{
		btnCol.enabled = false;
		box.enabled = false;
		btnSpr.color = InactiveCol;
	}

	public void SetParam(bool _isDere)
	{
		iconDere.enabled = _isDere;
	}

}
