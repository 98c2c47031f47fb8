/*
 * Records the active flag and toggles the card_setting scroll view; when the SupportSelectScroll
 * preference is nonzero, it only ever disables the view.
 */
using UnityEngine;

public class BtnElem_card_setting : BtnElem
{
	card_setting btn;

	/// <summary>
	/// btn is cached here, so SetActive must not run before Awake.
	/// </summary>
	void Awake()
	{
		btn = this.gameObject.GetComponent<card_setting>();
	}

    public override void OnDestroy()
    {
        btn = null;
        base.OnDestroy();
    }

	public override void SetActive( bool fl )
	{
		isEnable = fl;

		//フレンドサポート選択時コントロールのスイッチ
		int _scroll = PlayerPrefs.GetInt("SupportSelectScroll",0);
		if(_scroll != 0)
		{
			if(!fl)
			{
				btn.scrollViewEnableSwitch(fl);
			}
		}
		else
		{
			btn.scrollViewEnableSwitch(fl);	
		}
	}
}
