/*
 * Fills one boost option row with the multiplier label, the button's callback target and method
 * name, and the CP cost text, optionally greying child widgets when the option is unavailable.
 */
using UnityEngine;

[System.Serializable]
public class BoostBase : MonoBehaviour {

	public UILabel labCnt;
	public ButtonCB buttonCB;
	public UILabel labComment;

	void Awake ()
	{

	}

	void OnDestroy ()
	{
		labCnt = null;
		buttonCB = null;
		labComment = null;
	}

	public	void SetData( int require_cp, int boost_scale, GameObject go, string cb , bool active)
	{
		labCnt.text		= "X" + boost_scale;
		buttonCB.sendGO = go;
		buttonCB.func	= cb;
		// The cost shown is require_cp times boost_scale, so 10 and 3 display 消費CP30.
		labComment.text = "消費CP" + ((require_cp * boost_scale).ToString() );		

		if(!active)
		{
			UIWidgetDisabledColor[] widgetDisabledColor1	= this.gameObject.GetComponentsInChildren<UIWidgetDisabledColor>();

			foreach(UIWidgetDisabledColor wdc in widgetDisabledColor1)
			{
				wdc.SetDisabledColor();
			}
		}
	}

	/// <summary>
	/// Same as SetData but never applies the disabled colouring.
	/// </summary>
	public	void SetData_mE( int require_cp, int boost_scale, GameObject go, string cb)
	{
		labCnt.text		= "X" + boost_scale;
		buttonCB.sendGO = go;
		buttonCB.func	= cb;
		labComment.text = "消費CP" + ((require_cp * boost_scale).ToString() );		
	}

}
