/*
 * Base for battle popups. Subclasses set m_type in Awake, SetText writes to the value label if one
 * is assigned, and each subclass supplies its own In and Out animation.
 */
using UnityEngine;

/* *
 * ポップアップUI基本
 * */
public abstract class PopupBase : MonoBehaviour {
    
	public enum Type {
		Damage,		// 被ダメージ
		Recover,	// 回復
        DropCard,   // カードドロップ
        DropMedal,  // メダルドロップ
        DropCP,     // CPドロップ
	};
	public Type m_type;

	public UILabel m_valueLabel;

	//--

    protected virtual void OnDestroy()
    {
        m_valueLabel = null;
    }

    public void SetText(string str) {
		if (m_valueLabel == null) {
			return;
		}
		m_valueLabel.text = str;
	}

    /* IN演出*/
    public abstract void In();
    /* Out演出*/
    public abstract void Out();
}
