/*
 * Switches a UIDragScrollViewEx list item, and the UIButton beside it, on or off.
 */
using UnityEngine;

public class BtnElem_UIDragScrollViewEx : BtnElem {
	private UIDragScrollViewEx btn;

	void Awake() {
		btn = gameObject.GetComponent<UIDragScrollViewEx>();
	}

	public override void OnDestroy() {
		btn = null;
		base.OnDestroy();
	}

	public override void SetActive(bool fl) {
		isEnable = fl;
		UIButton button = gameObject.GetComponent<UIButton>();
		btn.EventEnable = fl;
		//选择后滚动
		int supportSelectScroll = PlayerPrefs.GetInt("SupportSelectScroll",0);
		// With the SupportSelectScroll preference non-zero, only disabling turns off scroll
		// forwarding and the button; enabling leaves both as they were, while EventEnable follows
		// fl either way.
		if (supportSelectScroll != 0)
		{
			if (!fl)
			{
				btn.m_scrollViewEnable = fl;
				
				if (button != null)
				{
					button.isEnabled = fl;
				}
			}
			
		}
		else
		{
			btn.m_scrollViewEnable = fl;
			
			if (button != null) 
			{
				button.isEnabled = fl;
			}
		}
	}
}
