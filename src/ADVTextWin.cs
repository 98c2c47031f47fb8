/*
 * Shows all laid-out lines as NGUI labels, one clone of area per StrData run, stacked downward
 * under area's parent. Placement works as in ADVTextSel, but the whole block of lines is aligned
 * by area's pivot, and each line is squeezed horizontally on its own when wider than area. Clear
 * destroys the labels from the previous call and skips ones already destroyed. When
 * ParamWatcher.requireClearCharacterInfo is set, area is passed to
 * ParamWatcher.ClearCharacterInfoOfUILabel before building.
 */
using UnityEngine;
using System.Collections.Generic;

public class ADVTextWin {
    public UILabel area;

    public List<UILabel> labelList = new List<UILabel>();

    ~ADVTextWin() {
        area = null;

        labelList.Clear();
        labelList = null;
    }

    public void Clear() {
        foreach ( UILabel uil in labelList ) {
            if ( uil != null ) {
                GameObject.Destroy( uil.gameObject );
            }
        }
        labelList.Clear();
    }

    public void CreateUILabels( List<ADVTextFunc.LineData> lines ) {
        CreateUILabelsShrink( lines );
    }

    public void CreateUILabelsShrink( List<ADVTextFunc.LineData> lines ) {
        // An empty line list returns before Clear, so the labels already shown stay.
        if ( lines.Count == 0 ) {
            return;
        }

        Clear();

        if ( ParamWatcher.requireClearCharacterInfo ) {
            if ( null != area ) {
                ParamWatcher.ClearCharacterInfoOfUILabel( area );
            }
        }

        // UILabelの左上が、UILabelのglobalPositionになる。

        Vector3 pos = area.transform.localPosition;
        // Top edge of area in local space, computed as in ADVTextSel.
        float left_top_ypos = pos.y - area.height * area.pivotOffset.y + area.height;


        // もしarea.heightに対して指定されただけの行数だったらもっと上から始めなきゃいけない。
        float textAreaTotalY = 0;
        // Block height is all line heights plus spacingY between lines, e.g. two 32-pixel lines
        // with spacing 8 give 72.
        foreach ( ADVTextFunc.LineData ld in lines ) {
            textAreaTotalY += ld.sz.y;
            textAreaTotalY += area.spacingY;
        }

        // 最後の行の空白を取り除いておく
        textAreaTotalY -= area.spacingY;


        // ysizeに応じて高さを調整するピクセル数。
        float yofs = 0;
        // With that 72 in a 200-high area, a middle pivot gives yofs -64, so the first line's
        // bottom lands 96 below the top.
        switch ( area.pivot ) {
            case UIWidget.Pivot.TopLeft    : case UIWidget.Pivot.Top:    case UIWidget.Pivot.TopRight    : yofs = 0;                                              break;
            case UIWidget.Pivot.Left       : case UIWidget.Pivot.Center: case UIWidget.Pivot.Right       : yofs = -( ( area.height - textAreaTotalY ) * 0.5f );   break;
            case UIWidget.Pivot.BottomLeft : case UIWidget.Pivot.Bottom: case UIWidget.Pivot.BottomRight : yofs = -( area.height - textAreaTotalY );                break;
        }

        foreach ( ADVTextFunc.LineData ld in lines ) {
            yofs -= ld.sz.y;

            // The scale is computed per line, so only lines that overflow are squeezed.
            float scl = ( area.width < ld.sz.x ) ? area.width / ld.sz.x : 1;

            float xofs = -( ld.sz.x * area.pivotOffset.x );

            foreach ( ADVTextFunc.StrData sd in ld.strLst ) {
                GameObject obj = (GameObject)GameObject.Instantiate( area.gameObject );
                UILabel uil = obj.GetComponent<UILabel>();

                obj.transform.parent = area.transform.parent;
                pos = area.transform.localPosition;

                pos.x += ( xofs + sd.width * area.pivotOffset.x ) * scl;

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

            // The spacing goes below each line, before the next line starts.
            yofs -= area.spacingY;
        }
    }
}
