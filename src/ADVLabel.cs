/*
 * Fits a text label and the sprite behind it to the text it shows. Awake records how much larger
 * the back sprite is than the label, and both SetSize and SetText keep that margin. SetText lays
 * out a string or an array of strings through ADVTextFunc and measures the result. It then resizes
 * label and back, shifts a left- or right-pivoted label by half its width, and has ADVTextWin
 * build the line labels. Afterwards it clears the line list and label list.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;
public class ADVLabel : MonoBehaviour
{
	public UILabel label;
	public UISprite back;
	private int margin_w;
	private int margin_h;
	private ADVTextFunc textFunc = new ADVTextFunc();
	private ADVTextWin textDisp = new ADVTextWin();
	private void OnDestroy()
	{
		this.label = null;
		this.back = null;
		this.textFunc = null;
		this.textDisp = null;
	}
	private void Awake()
	{
		// E.g. a back sprite 300 wide around a 260-wide label gives a margin of 40; SetSize(200,
		// 0) then makes the back 240.
		this.margin_w = this.back.width - this.label.width;
		this.margin_h = this.back.height - this.label.height;
	}
	public void SetSize(int w, int h)
	{
		// A width or height of zero or less leaves that dimension unchanged.
		if (w > 0)
		{
			this.label.width = w;
			this.back.width = w + this.margin_w;
		}
		if (h > 0)
		{
			this.label.height = h;
			this.back.height = h + this.margin_h;
		}
	}
	public void SetLabelPivot(UIWidget.Pivot pivot)
	{
		this.label.rawPivot = pivot;
	}
	public void SetText(JSONValue jv, bool fit = true)
	{
		this.textFunc.area = this.label;
		this.textFunc.Init();
		this.textDisp.area = this.textFunc.area;
		// Any value that isn't a string is read as an array, each element taken as a string line.
		if (jv.Type == JSONValueType.String)
		{
			this.textFunc.SetText(jv.Str);
		}
		else
		{
			List<object> list = new List<object>();
			for (int i = 0; i < jv.Array.Length; i++)
			{
				string str = jv.Array[i].Str;
				list.Add(str);
			}
			this.textFunc.SetText(list);
		}
		this.textFunc.TextOut(true, fit);
		Vector2 vector = this.textFunc.CalcOutputSize();
		int num;
		int num2;
		if (fit)
		{
			num = (int)vector.x;
			num2 = (int)vector.y;
		}
		else
		{
			// Without fit, each dimension is capped at the label's current size, e.g. current
			// width 200 and measured 250 gives 200, while measured 150 gives 150.
			num = ((this.label.width <= (int)vector.x) ? this.label.width : ((int)vector.x));
			num2 = ((this.label.height <= (int)vector.y) ? this.label.height : ((int)vector.y));
		}
		this.label.width = num;
		this.label.height = num2;
		this.back.width = num + this.margin_w;
		this.back.height = num2 + this.margin_h;
		Vector3 localPosition = this.label.transform.localPosition;
		UIWidget.Pivot pivot = this.label.pivot;
		// With a 200-wide label, a Right pivot puts x at 100 and a Left pivot at -100; other
		// pivots keep the current x.
		switch (pivot)
		{
		case UIWidget.Pivot.Right:
			localPosition.x = (float)num * 0.5f;
			break;
		case UIWidget.Pivot.Left:
			localPosition.x = (float)(-(float)num) * 0.5f;
			break;
		}
		this.label.transform.localPosition = localPosition;
		this.textDisp.CreateUILabelsShrink(this.textFunc.lineLst);
		// The line and label lists are cleared once the labels exist, so the next SetText starts
		// empty.
		ADVTextFunc.ClearLineLst(this.textFunc.lineLst);
		this.textDisp.labelList.Clear();
	}
}
