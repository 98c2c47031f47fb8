/*
 * Shows only the first laid-out line as NGUI labels, one clone of area per StrData run, placed
 * side by side under area's parent. The line is aligned inside area by area's pivot and squeezed
 * horizontally when wider than area; each call first destroys the clones from the previous call.
 */
using UnityEngine;
using System.Collections.Generic;

public class ADVTextSel {
    public UILabel area;
    [HideInInspector]
    public List<UILabel> labelList = new List<UILabel>();

    void OnDestroy() {
        Clear();

        area = null;
        labelList = null;
    }

    public void Clear() {
        foreach ( UILabel uil in labelList ) {
            GameObject.Destroy( uil.gameObject );
        }
        labelList.Clear();
    }

    public void CreateUILabels( List<ADVTextFunc.LineData> lines ) {
        // An empty line list returns before Clear, so the labels already shown stay.
        if ( lines.Count == 0 ) {
            return;
        }

        Clear();

        // UILabelの左上が、UILabelのglobalPositionになる。

        Vector3 pos = area.transform.localPosition;
        // Top edge of area in local space: with pivotOffset.y 1 this is pos.y, and with 0 it is
        // pos.y + height.
        float left_top_ypos = pos.y - area.height * area.pivotOffset.y + area.height;

        // もしarea.heightに対して指定されただけの行数だったらもっと上から始めなきゃいけない。
        float textAreaTotalY = lines[0].sz.y;
        float yofs = 0; // ysizeに応じて高さを調整するピクセル数。
        // Top pivots keep the line at the top, middle ones center its height in the free space,
        // and bottom ones push it to the bottom.
        switch ( area.pivot ) {
            case UIWidget.Pivot.TopLeft    : case UIWidget.Pivot.Top:    case UIWidget.Pivot.TopRight    : yofs = 0;                                              break;
            case UIWidget.Pivot.Left       : case UIWidget.Pivot.Center: case UIWidget.Pivot.Right       : yofs = -( ( area.height - textAreaTotalY ) * 0.5f );   break;
            case UIWidget.Pivot.BottomLeft : case UIWidget.Pivot.Bottom: case UIWidget.Pivot.BottomRight : yofs = -( area.height - textAreaTotalY );                break;
        }
        ADVTextFunc.LineData linedata0 = lines[0];
        yofs -= linedata0.sz.y;

        // Horizontal squeeze when the line is too wide, e.g. 500 wide in a 400 area gives 0.8;
        // only x is scaled.
        float scl = ( area.width < linedata0.sz.x ) ? area.width / linedata0.sz.x : 1;

        float xofs = -( linedata0.sz.x * area.pivotOffset.x );

        foreach ( ADVTextFunc.StrData sd in linedata0.strLst ) {
            GameObject obj = (GameObject)GameObject.Instantiate( area.gameObject );
            UILabel uil = obj.GetComponent<UILabel>();

            obj.transform.parent = area.transform.parent;
            pos = area.transform.localPosition;

            pos.x += ( xofs + sd.width * area.pivotOffset.x ) * scl;
            // Each clone keeps area's pivot, so adding sz * pivotOffset.y puts every run's bottom
            // on the line's bottom even when sizes differ.
            pos.y = left_top_ypos + yofs + sd.sz * area.pivotOffset.y;

            obj.transform.localPosition = pos;
            obj.transform.localScale = new Vector3( scl, 1, 1 );

            uil.color = sd.col;
            uil.fontSize = sd.sz;
            uil.width = (int)sd.width + 1;
            uil.height = sd.sz;
            uil.overflowMethod = UILabel.Overflow.ResizeFreely;

            uil.text = sd.str;

            labelList.Add( uil );

            xofs += sd.width;
        }
    }
}
