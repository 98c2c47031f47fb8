/*
 * Plays a sound by ID string in response to the button messages OnHover, OnPress, OnClick and
 * OnSelect, according to the chosen Trigger. Every handler first returns without sound if an
 * attached BtnElem is not enabled, a BtnOpe is not active, or a UIButton is disabled. The Custom
 * trigger plays only through otherCall.
 */
using UnityEngine;

public class UIButtonAKBIDs : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		Custom,
	}
	
	public SndIDs id;
	public string id_str;
	public Trigger trigger = Trigger.OnClick;
	
	/// <summary>
	/// This one flag removes duplicate states for both the OnMouseOver and OnPress triggers. For
	/// example, a second hover-true in a row is ignored. OnMouseOut and OnRelease are not
	/// deduplicated.
	/// </summary>
	private bool mIsOver = false;

	private BtnElem bm;
	private BtnOpe bop;

	void Awake() 
	{
		// Either component may be missing. In that case its check in the handlers is skipped.
		bm = gameObject.GetComponent<BtnElem>();
		bop = gameObject.GetComponent<BtnOpe>();
	}


	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	void OnHover (bool isOver) 
	{
		if (bm != null) if (!bm.isEnable) {return;}
		if (bop != null) if (!bop.IsActive_d()) {return;}
		{
			UIButton bt = gameObject.GetComponent<UIButton>();
			if (bt != null) {
				if (bt.enabled == false) {return;} 
			}
		}

		if( trigger == Trigger.OnMouseOver )
		{
			if(mIsOver == isOver) return;
			mIsOver = isOver;
		}
		
		if (enabled) {

			// The && binds tighter than ||, so this plays on hover-enter for OnMouseOver and on
			// hover-exit for OnMouseOut.
			if( isOver && Trigger.OnMouseOver == trigger 
			|| !isOver && Trigger.OnMouseOut == trigger ){
				SEADMan.PlayID( id_str );
			}
		}
	}
	
	void OnPress (bool isPressed)
	{
		if (bm != null) if (!bm.isEnable) {return;}
		if (bop != null) if (!bop.IsActive_d()) {return;}
		{
			UIButton bt = gameObject.GetComponent<UIButton>();
			if (bt != null) {
				if (bt.enabled == false) {return;} 
			}
		}

		if( trigger == Trigger.OnPress )
		{
			// mIsOver is updated only for the OnPress trigger. An OnRelease button therefore plays
			// on every release.
			if(mIsOver == isPressed) return;
			mIsOver = isPressed;
		}
		
		if (enabled) {
			
			if( isPressed && Trigger.OnPress == trigger 
			   || !isPressed && Trigger.OnRelease == trigger ){
				SEADMan.PlayID( id_str );
			}
			
		}
	}
	
	void OnClick () 
	{
		if (bm != null) if (!bm.isEnable) {return;}
		if (bop != null) if (!bop.IsActive_d()) {return;}
		{
			UIButton bt = gameObject.GetComponent<UIButton>();
			if (bt != null) {
				if (bt.enabled == false) {return;} 
			}
		}

		if (enabled && (trigger == Trigger.OnClick))
		{
			SEADMan.PlayID( id_str );
		}
	}
	
	void OnSelect(bool isSelected)
	{
		if (bm != null) if (!bm.isEnable) {return;}
		if (bop != null) if (!bop.IsActive_d()) {return;}
		{
			UIButton bt = gameObject.GetComponent<UIButton>();
			if (bt != null) {
				if (bt.enabled == false) {return;} 
			}
		}
		
		if (enabled) {
			// Deselection is always forwarded as a hover-exit. Selection counts as a hover-enter
			// only under the controller scheme.
			if( !isSelected || (UICamera.currentScheme == UICamera.ControlScheme.Controller) )
			OnHover(isSelected);
		}
	}

	/// <summary>
	/// Plays the sound directly, skipping every trigger and enable check.
	/// </summary>
	public void otherCall()
	{
		SEADMan.PlayID( id_str );
		return;
	}
}
