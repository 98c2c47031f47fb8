/*
 * Passes the button's enabled state to the chararoot component on the same object and switches its
 * scroll view too, except that a nonzero saved SupportSelectScroll value lets this only switch
 * scrolling off.
 */
using UnityEngine;

public class BtnElem_chararoot : BtnElem
{
	private  chararoot btn;

	void Awake()
	{
		btn = gameObject.GetComponent<chararoot>();
	}
	public override void OnDestroy()
	{
		btn = null;
		base.OnDestroy();
	}
	public override void SetActive(bool fl)
	{
		btn.EventEnable = fl;

		// 支援拠点リスト用セーブデータに保存されている値に更新する.
		int isend = PlayerPrefs.GetInt("SupportSelectScroll", 0);
		// With the saved flag set, a true call leaves the scroll view as it is.
		if(isend != 0){
			if(fl == false){
				btn.scrollViewEnableSwitch(fl);
			}
		}
		else{
			btn.scrollViewEnableSwitch(fl);
		}
	}
}
