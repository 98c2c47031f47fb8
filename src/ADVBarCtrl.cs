/*
 * Binds a number label to a fill gauge. Set writes the number as text and maps cur from the
 * min–max range onto a 0–1 fill amount, and it skips either element when it is unassigned.
 */
using System;
using UnityEngine;

/// <summary>
/// ゲージとラベルのバインドです。
/// </summary>
[Serializable()]
public class ADVBarCtrl : MonoBehaviour
{
	//=========================================================================
	// 变量定义
	//=========================================================================
	public UILabel label;
	public UISprite bar;

	//=========================================================================
	// unityイベント
	//=========================================================================
	private void OnDestroy() {
		this.label = null;
		this.bar = null;
	}

	//=========================================================================
	// パブリック関数
	//=========================================================================
	//-------------------------------------------------------------------------
	/// <summary>
	/// 設定します。
	/// </summary>
	/// <param name="num">数値</param>
	/// <param name="cur">現在値</param>
	/// <param name="min">最小値</param>
	/// <param name="max">最大値</param>
	public void Set(int num, float cur, float min, float max) {
		if (this.label != null) {
			label.text = "" + num;
		}
		if (this.bar != null) {
			// For example, cur 75 with min 50 and max 150 gives 0.25. When max equals min the
			// quotient is infinite or NaN: infinity is clamped to 0 or 1, but NaN fails both tests
			// and reaches fillAmount unchanged.
			float f = (cur - min) / (max - min);
			if (f > 1f) {
				f = 1f;
			} else if (f < 0f) {
				f = 0f;
			}
			this.bar.fillAmount = f;
		}
	}
}
