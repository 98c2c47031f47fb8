/*
 * Lays out tagged text as lines of styled runs sized for an NGUI UILabel area. SetText stores one
 * string or a list of strings and reads the voice and link tag values ahead of layout. TextOut
 * then scans the characters and cuts them into StrData runs whenever a tag starts or ends or a
 * line must break, and LineOut groups the pending runs into LineData until the area's height is
 * used up. Color and size tags push the previous value on tcfgStack, and a '}' restores it. Call
 * Init before SetText; when TextOut stops on a full area, the scan position, pending runs and
 * style stack are kept, so the next TextOut call continues the same text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ADVTextFunc {
    /// <summary>
    /// Holds the style value in effect before a color or size tag opened; obj holds a boxed Color
    /// for color and a boxed int for size, and PopCfg unboxes it according to tp.
    /// </summary>
    public class TCfg {
        public enum Type {
            color,
            size,
        }
        public Type tp;
        public object obj;

        ~TCfg() {
            obj = null;
        }
    }
    /// <summary>
    /// Stack of open color and size tags; a '}' is read as a tag close only while this is
    /// non-empty, otherwise it is laid out as ordinary text.
    /// </summary>
    Stack<TCfg> tcfgStack = new Stack<TCfg>();

    /// <summary>
    /// Handler for one tag, run with startIdx just past the '&amp;'; it must move startIdx and
    /// strIdx past whatever it consumes. TextOut ignores the return value.
    /// </summary>
    public delegate bool EscFunc();

    public struct EscFuncData {
        public EscFuncData( string _command, EscFunc _func ) {
            command = _command;
            func = _func;
        }
        public string command;
        public EscFunc func;
    }

    //----------------------------------------------------------------
    List<object> textList = null;
    /// <summary>
    /// Index of the current element of textList; TextOut advances it when textStr runs out.
    /// </summary>
    int textLC = 0;
    /// <summary>
    /// Start of the run not yet turned into a StrData; SetStr takes textStr from startIdx up to,
    /// but not including, strIdx.
    /// </summary>
    int startIdx = 0;
    /// <summary>
    /// Scan position in textStr, shared with the tag handlers, which move it past what they
    /// consume.
    /// </summary>
    int strIdx = 0;
    /// <summary>
    /// String being scanned; null means it is finished, and TextOut then fetches the next list
    /// element or stops.
    /// </summary>
    string textStr = null;
    /// <summary>
    /// Label whose width, height, spacing and font drive measuring and line fitting.
    /// </summary>
    public UILabel area;
    /// <summary>
    /// Style given to new runs; tags change it, PopCfg restores it, and Init reloads both values
    /// from area.
    /// </summary>
    public int textSize = 32;
    public Color textCol = Color.white;

    //----------------------------------------------------------------
    bool isEscape = false;

    //----------------------------------------------------------------
    public class StrData {
        /// <summary>
        /// Font size the run was cut with; LineOut uses the largest one in a line as the line
        /// height.
        /// </summary>
        public int sz;
        /// <summary>
        /// Width of the whole run as measured by CalculatePrintedSize2.
        /// </summary>
        public float width;
        public Color col;
        public string str;

        ~StrData() {
            str = null;
        }
    }

    //----------------------------------------------------------------
    public class LineData {
        /// <summary>
        /// x is the summed run width minus one spacingX, y is the largest font size in the line.
        /// </summary>
        public Vector2 sz;
        /// <summary>
        /// Runs of the line in order; LineOut hands the whole pending list over to the line.
        /// </summary>
        public List<StrData> strLst;

        ~LineData() {
            Dest();
            strLst = null;
        }

        public void Dest() {
            strLst.Clear();
        }

        /// <summary>
        /// Counts only printed characters, since tag text never enters a StrData.
        /// </summary>
        public int CountChar() {
            int n = 0;
            foreach ( StrData sd in strLst ) {
                n += sd.str.Length;
            }
            return n;
        }
    }
    /// <summary>
    /// Runs of the line being built; they survive a TextOut call that stops on a full area and
    /// become the first line of the next call.
    /// </summary>
    List<StrData> strLst = new List<StrData>();
    /// <summary>
    /// Lines from the latest TextOut call; each call assigns a new list, so a list a caller already
    /// holds is left untouched.
    /// </summary>
    public List<LineData> lineLst = new List<LineData>();

    /// <summary>
    /// Width used so far on the current line for the wrap test; reset to 0 after each break.
    /// </summary>
    float strx = 0;
    /// <summary>
    /// Vertical pen position, kept as a negative number; each accepted line subtracts its height
    /// plus spacingY.
    /// </summary>
    float stry = 0;


    //----------------------------------------------------------------
    EscFuncData[] escFuncs;

    /// <summary>
    /// Named colors for &amp;color(name){...}; any name not listed falls back to white.
    /// </summary>
    static Dictionary<string, Color> colDic = new Dictionary<string, Color>() {
		{ "clear", Color.clear },
		{ "black", Color.black },
		{ "navy", new Color( 0, 0, 0.5f, 1 ) },
		{ "blue", Color.blue },
		{ "green", new Color( 0, 0.5f, 0, 1 ) },
		{ "teal", new Color( 0, 0.5f, 0.5f, 1 ) },
		{ "lime", Color.green },
		{ "aqua", Color.cyan },
		{ "cyan", Color.cyan },
		{ "maroon", new Color( 0.5f, 0, 0, 1 ) },
		{ "purple", new Color( 0.5f, 0, 0.5f, 1 ) },
		{ "olive", new Color( 0.5f, 0.5f, 0, 1 ) },
		{ "gray", Color.gray },
		{ "grey", Color.grey },
		{ "silver", new Color( 0.7529412f, 0.7529412f, 0.7529412f, 1 ) },
		{ "red", Color.red },
		{ "fuchsia", Color.magenta },
		{ "magenta", Color.magenta },
		{ "yellow", Color.yellow },
		{ "white", Color.white },
    };

    /// <summary>
    /// Characters that must not start a line, such as closing brackets and small kana; TextOut
    /// never breaks before them, so they may hang past the label width.
    /// </summary>
    Dictionary<string, bool> dpEnd = new Dictionary<string, bool> {
		{ "。", true },
		{ "、", true },
		{ "？", true },
		{ "！", true },
		{ "）", true },
		{ "｝", true },
		{ "］", true },
		{ "〉", true },
		{ "≫", true },
		{ "」", true },
		{ "』", true },
		{ ")", true },
		{ "}", true },
		{ "]", true },
		{ "ぁ", true },
		{ "ぃ", true },
		{ "ぅ", true },
		{ "ぇ", true },
		{ "っ", true },
		{ "ゃ", true },
		{ "ゅ", true },
		{ "ょ", true },
		{ "ゎ", true },
		{ "ァ", true },
		{ "ィ", true },
		{ "ゥ", true },
		{ "ェ", true },
		{ "ォ", true },
		{ "ヵ", true },
		{ "ヶ", true },
		{ "ッ", true },
		{ "ャ", true },
		{ "ュ", true },
		{ "ョ", true },
		{ "ヮ", true },
    };
    /// <summary>
    /// Opening brackets that must not end a line; on a wrap TextOut carries them down together with
    /// the character after them.
    /// </summary>
    Dictionary<string, bool> dpStart = new Dictionary<string, bool> {
		{ "（", true },
		{ "｛", true },
		{ "［", true },
		{ "〈", true },
		{ "≪", true },
		{ "「", true },
		{ "『", true },
		{ "(", true },
		{ "{", true },
		{ "[", true },
    };

    //================================================================
    //================================================================
    //================================================================
    [HideInInspector]
    public string voicefn = null;
    /// <summary>
    /// voicefn and linkstr are set by SetText to the first &amp;voice(...) and &amp;link(...)
    /// argument found anywhere in the text, before any layout.
    /// </summary>
    [HideInInspector]
    public string linkstr = null;

    public ADVTextFunc() {
        // Tags are matched by prefix right after '&', in this order, and the first match wins; any
        // other '&' sequence is dropped up to the next ';'.
        escFuncs = new EscFuncData[] {
            new EscFuncData( "color(", EscFunc_color ),
            new EscFuncData( "size(", EscFunc_size ),
            new EscFuncData( "voice(", EscFunc_voice ),
            new EscFuncData( "link(", EscFunc_link )
        };
    }

    private static void _Log( string msg ) {
    }

    ~ADVTextFunc() {
        tcfgStack.Clear();
        tcfgStack = null;

        if ( textList != null ) { textList.Clear(); }
        textList = null;
        textStr = null;

        area = null;

        strLst.Clear();
        strLst = null;

        lineLst = null;

        for ( int i = 0; i < escFuncs.Length; i++ ) {
            escFuncs[i].command = null;
            escFuncs[i].func = null;
        }

        escFuncs = null;
        dpEnd.Clear();
        dpEnd = null;

        dpStart.Clear();
        dpStart = null;
    }

    /// <summary>
    /// Resets per-message state: ends any pending unknown tag, unwinds all open styles, drops
    /// pending runs and output lines, then takes color and size from area, overriding the values
    /// PopCfgAll restored.
    /// </summary>
    public void Init() {
        isEscape = false;
        PopCfgAll();

        textStr = string.Empty;

        strLst.Clear();
        lineLst = new List<LineData>();

        if ( area != null ) {
            textCol = area.color;
            textSize = area.fontSize;
        }
    }

    /// <summary>
    /// Starts a single-string text; it resets neither the style stack nor the unknown-tag state, so
    /// Init should come first.
    /// </summary>
    public void SetText( string str ) {
        textLC = 0;
        textList = null;

        textStr = str;
        startIdx = 0;
        strIdx = 0;

        voicefn = GetTagStr( "voice" );
        linkstr = GetTagStr( "link" );
    }

    /// <summary>
    /// List form: lst[0] is loaded first and TextOut moves on through textLC; each element ends
    /// with a line break, and the list is cleared once its end is reached.
    /// </summary>
    public void SetText( List<object> lst ) {
        textLC = 0;
        textList = lst;

        textStr = lst[0] as string;
        startIdx = 0;
        strIdx = 0;

        voicefn = GetTagStr( "voice" );
        linkstr = GetTagStr( "link" );
    }

    /// <summary>
    /// With a list, returns the first non-empty value found across the elements in order, or null
    /// when none has the tag.
    /// </summary>
    public string GetTagStr( string tagname ) {
        if ( textList == null ) {
            return GetTagStr_S0( tagname, textStr );
        }

        foreach ( object o in textList ) {
            string s = GetTagStr_S0( tagname, o as string );
            if ( !string.IsNullOrEmpty( s ) ) {
                return s;
            }
        }

        return null;
    }

    /// <summary>
    /// Example: tagname "voice" on "x&amp;voice(abc)y" finds "&amp;voice(", takes the text up to
    /// the next ')' and returns "abc"; a missing opening or closing part gives null.
    /// </summary>
    public string GetTagStr_S0( string tagname, string str ) {
        int sidx = 0;
        int eidx = 0;

        string stag = "&" + tagname + "(";
        sidx = str.IndexOf( stag );
        if ( sidx != -1 ) {
            sidx += stag.Length;
            eidx = str.IndexOf( ")", sidx );
            if ( eidx != -1 ) {
                string voicefn = str.Substring( sidx, eidx - sidx );
                _Log( voicefn );
                return voicefn;
            }
        }

        return null;
    }

    //----------------------------------------------------------------
    public bool TextOut( bool force1Line = false, bool infiniteLine = false ) {
        // Fills lineLst from the current scan position. Returns true when it stopped because
        // LineOut found the area full (call again to continue), or at the end when this call
        // produced any line; false means nothing was left. force1Line turns off width wrapping and
        // infiniteLine turns off the height limit.
        int labelWidth = area.width;
        // One extra spacingX is allowed because CalculatePrintedSize adds spacingX after every
        // character, the last one included.
        if ( area.spacingX > 0 ) {
            labelWidth += area.spacingX;
        }

        lineLst = new List<LineData>();
        strx = 0;
        stry = 0;

        // Runs left from a call that stopped on a full area become the first line here.
        if ( strLst.Count != 0 ) {
            LineOut( infiniteLine );
        }

        while ( true ) {
            // Current string finished: fetch the next list element, or stop when there is none.
            if ( textStr == null ) {
                if ( textList == null ) {
                    break;
                }

                textLC++;
                // After the last element the list is cleared and dropped, so later calls stop at
                // once.
                if ( textLC >= textList.Count ) {
                    textList.Clear();
                    textList = null;
                    break;
                }

                textStr = textList[textLC] as string;

                startIdx = 0;
                strIdx = 0;
                strx = 0;
            }

            // Each character goes through one branch: inside an unknown tag, tag start, style
            // close, newline, or ordinary text that is measured for wrapping.
            for ( strIdx = startIdx; strIdx < textStr.Length; strIdx++ ) {
                // Unknown tag: everything up to and including the next ';' is dropped, even across
                // TextOut calls and list elements.
                if ( isEscape ) {
                    if ( textStr[strIdx] == ';' ) {
                        startIdx = strIdx;
                        startIdx++;
                        isEscape = false;
                    }
                    else {
                    }
                }
                else if ( textStr[strIdx] == '&' ) {
                    // The run before '&' is closed in the old style; startIdx then points just
                    // past '&', where the command name must begin.
                    SetStr();
                    startIdx++;

                    bool isFind = false;
                    for ( int i = 0; i < escFuncs.Length; i++ ) {
                        if ( textStr.IndexOf( escFuncs[i].command, startIdx ) == startIdx ) {
                            escFuncs[i].func();
                            isFind = true;
                            break;
                        }
                    }

                    if ( !isFind ) {
                        isEscape = true;
                    }
                }
                else if ( textStr[strIdx] == '}' && tcfgStack.Count != 0 ) {
                    // Closes the run in the tag's style, restores the saved value and skips the
                    // '}'; a ';' right after it is skipped too.
                    SetStr();
                    PopCfg();
                    startIdx++;

                    if ( strIdx != textStr.Length - 1 && textStr[strIdx + 1] == ';' ) {
                        strIdx++;
                        startIdx++;
                    }
                }
                else if ( textStr.Substring( strIdx, 1 ) == "\n" ) {
                    // The '\n' itself is not printed; if the area is full TextOut returns with
                    // startIdx past it, so the next call resumes on the new line.
                    SetStr();
                    startIdx++;

                    if ( !LineOut( infiniteLine ) ) {
                        return true;
                    }
                    strx = 0;
                }
                else {
                    // The character's width is added to strx, and a break happens only when it
                    // overflows, wrapping is on, and the character may start a line.
                    bool is_d_end = dpEnd.ContainsKey( textStr.Substring( strIdx, 1 ) );

                    Vector2 size;
                    if ( area.trueTypeFont != null ) {
                        size = CalculatePrintedSize( area, textStr.Substring( strIdx, 1 ) );
                    }
                    else {
                        size = CalculatePrintedSize2( area, textStr.Substring( strIdx, 1 ) );
                    }
                    strx += size.x;

                    // Example: label width 100 and 20-pixel glyphs; the sixth character brings
                    // strx to 120, so the run before it is closed and that character is scanned
                    // again as the first one of the next line.
                    if ( (labelWidth) < strx && !force1Line && !is_d_end ) {
                        // The overflowing character is the first of the pending run, so it stays
                        // on this line and the break falls after it.
                        if ( strIdx == startIdx ) {
                            strIdx++;
                            SetStr();
                            strIdx--;
                        }
                        else {
                            // 行始まりカッコが直後にあったらカッコまで戻る
                            int bkIdx = strIdx;
                            // Step back over opening brackets so they start the next line; if the
                            // pending run is all brackets, break at the original place.
                            while ( dpStart.ContainsKey( textStr.Substring( strIdx - 1, 1 ) ) ) {
                                strIdx--;
                                if ( strIdx == startIdx ) {
                                    strIdx = bkIdx;
                                    break;
                                }
                            }

                            SetStr();
                            // Stepping back lets the loop's increment reach startIdx again, so
                            // that character opens the new line.
                            strIdx--;
                        }

                        // If the area is full, return; startIdx marks where the next call resumes.
                        if ( !LineOut( infiniteLine ) ) {
                            return true;
                        }
                        strx = 0;
                    }
                }
            }
            // End of the string: close the last run and end its line; textStr is cleared first, so
            // a call that resumes after a full area moves on to the next element.
            SetStr();
            textStr = null;
            if ( !LineOut( infiniteLine ) ) {
                return true;
            }
        }

        // True when this call produced at least one line.
        return ( lineLst.Count != 0 );
    }

    /// <summary>
    /// Turns the range from startIdx to strIdx into a StrData with the current size and color and
    /// appends it to strLst; an empty range adds nothing. Afterwards startIdx equals strIdx, so
    /// callers that must skip a character add 1 themselves. Both branches measure with
    /// CalculatePrintedSize2.
    /// </summary>
    private void SetStr() {
        if ( strIdx == startIdx ) {
            return;
        }

        StrData strData = new StrData();
        strData.str = textStr.Substring( startIdx, strIdx - startIdx );
        strData.sz = textSize;
        strData.col = textCol;

        Vector2 size;
        if ( area.trueTypeFont != null ) {
            size = CalculatePrintedSize2( area, strData.str );
        }
        else {
            size = CalculatePrintedSize2( area, strData.str );
        }
        strData.width = size.x;
        strLst.Add( strData );

        startIdx = strIdx;
    }

    /// <summary>
    /// Commits strLst as one line, and an empty line takes the current textSize as its height.
    /// Unless infiniteLine is set, the line is refused when the height used so far plus this line
    /// exceeds area.height; the first line is always accepted. A refusal changes nothing, and
    /// strLst stays pending.
    /// </summary>
    private bool LineOut( bool infiniteLine ) {
        int maxSize = 0;
        float nowWidth = 0;
        if ( strLst.Count == 0 ) {
            maxSize = textSize;
        }
        else {
            foreach ( StrData strData in strLst ) {
                nowWidth += strData.width;
                if ( maxSize < strData.sz ) {
                    maxSize = strData.sz;
                }
            }
        }
        if ( area.spacingX > 0 ) {
            nowWidth -= area.spacingX;
        }
        if ( !infiniteLine ) {
            // Example: height 100, 32-pixel lines, spacingY 4: after two lines stry is -72, and a
            // third gives 72 + 32 = 104 > 100, so it is refused.
            if ( -( stry - maxSize ) > area.height ) {
                if ( stry != 0 ) {
                    return false;
                }
            }
        }
        stry -= maxSize;
        stry -= area.spacingY;

        LineData lineData = new LineData();
        lineData.sz = new Vector2( nowWidth, maxSize );
        // The list object moves into the line and a fresh one starts, so later runs never change a
        // committed line.
        lineData.strLst = strLst;
        lineLst.Add( lineData );
        strLst = new List<StrData>();

        return true;
    }

    /// <summary>
    /// Reads the argument of &amp;name(arg){...}: returns arg, leaving startIdx just after '{' and
    /// strIdx one before it, so the loop's increment lands on the first enclosed character.
    /// Example: "&amp;size(40){Hi}" returns "40". If '(' or "){" is missing it returns an empty
    /// string and leaves the indices unchanged.
    /// </summary>
    private string GetArgStr() {
        // 表示してない(はぎとばす)
        int sidx = textStr.IndexOf( "(", startIdx );
        if ( sidx == -1 ) {
            _Log( "'(' is not found in " + textStr );
            return string.Empty;
        }
        sidx++;
        int eidx = textStr.IndexOf( "){", sidx );
        if ( eidx == -1 ) {
            _Log( "'){' is not found in " + textStr );
            return string.Empty;
        }
        startIdx = eidx + 2;
        strIdx = startIdx - 1;

        return textStr.Substring( sidx, eidx - sidx );
    }

    private bool EscFunc_color() {
        string colstr = GetArgStr();

        // The old color is saved before parsing, so the closing '}' restores it even when the
        // argument is empty or not recognized.
        TCfg cfg = new TCfg();
        cfg.tp = TCfg.Type.color;
        cfg.obj = textCol;
        tcfgStack.Push( cfg );

        if ( colstr != string.Empty ) {
            if ( colstr[0] != '#' ) {
                if ( !colDic.TryGetValue( colstr, out textCol ) ) {
                    textCol = Color.white;
                }
            }
            else {
                // #RGB and #RGBA use one hex digit per channel divided by 15, e.g. "#f80" gives r
                // 1, g 8/15 ≈ 0.53, b 0; #RRGGBB and #RRGGBBAA use two digits divided by 255. The
                // forms without alpha keep the current alpha, and other lengths leave the color
                // unchanged.
                if ( colstr.Length == 4 ) {
                    textCol.r = System.Convert.ToInt32( colstr.Substring( 1, 1 ), 16 ) / 15f;
                    textCol.g = System.Convert.ToInt32( colstr.Substring( 2, 1 ), 16 ) / 15f;
                    textCol.b = System.Convert.ToInt32( colstr.Substring( 3, 1 ), 16 ) / 15f;
                }
                else if ( colstr.Length == 5 ) {
                    textCol.r = System.Convert.ToInt32( colstr.Substring( 1, 1 ), 16 ) / 15f;
                    textCol.g = System.Convert.ToInt32( colstr.Substring( 2, 1 ), 16 ) / 15f;
                    textCol.b = System.Convert.ToInt32( colstr.Substring( 3, 1 ), 16 ) / 15f;
                    textCol.a = System.Convert.ToInt32( colstr.Substring( 4, 1 ), 16 ) / 15f;
                }
                else if ( colstr.Length == 7 ) {
                    textCol.r = System.Convert.ToInt32( colstr.Substring( 1, 2 ), 16 ) / 255f;
                    textCol.g = System.Convert.ToInt32( colstr.Substring( 3, 2 ), 16 ) / 255f;
                    textCol.b = System.Convert.ToInt32( colstr.Substring( 5, 2 ), 16 ) / 255f;
                }
                else if ( colstr.Length == 9 ) {
                    textCol.r = System.Convert.ToInt32( colstr.Substring( 1, 2 ), 16 ) / 255f;
                    textCol.g = System.Convert.ToInt32( colstr.Substring( 3, 2 ), 16 ) / 255f;
                    textCol.b = System.Convert.ToInt32( colstr.Substring( 5, 2 ), 16 ) / 255f;
                    textCol.a = System.Convert.ToInt32( colstr.Substring( 7, 2 ), 16 ) / 255f;
                }
            }
        }

        return true;
    }

    private bool EscFunc_size() {
        string szStr = GetArgStr();

        // The old size is saved before parsing so the closing '}' restores it; the argument is
        // read as a whole-number font size.
        TCfg cfg = new TCfg();
        cfg.tp = TCfg.Type.size;
        cfg.obj = textSize;
        tcfgStack.Push( cfg );

        textSize = int.Parse( szStr );

        return true;
    }

    private bool EscFunc_voice() {
        // Only skips the tag, since its value was already read by GetTagStr. A missing ")" leaves
        // the indices alone.
        int si = textStr.IndexOf( ")", startIdx );
        if ( si == -1 ) {
            return true;
        }

        startIdx = si + 1;
        strIdx = startIdx - 1;

        return true;
    }

    /// <summary>
    /// Like EscFunc_voice, it only steps past the closing ')', because SetText already read
    /// linkstr.
    /// </summary>
    private bool EscFunc_link() {
        int si = textStr.IndexOf( ")", startIdx );
        if ( si == -1 ) {
            return true;
        }

        startIdx = si + 1;
        strIdx = startIdx - 1;

        return true;
    }

    /// <summary>
    /// Unwinds every open tag, so the style goes back to what it was before the first push.
    /// </summary>
    private void PopCfgAll() {
        while ( tcfgStack.Count != 0 ) {
            PopCfg();
        }
    }

    /// <summary>
    /// Restores the value saved by the tag being closed; it needs a non-empty stack, which TextOut
    /// checks before calling.
    /// </summary>
    private void PopCfg() {
        TCfg cfg = tcfgStack.Pop();
        switch ( cfg.tp ) {
            case TCfg.Type.color:
                textCol = (Color)cfg.obj;
                break;
            case TCfg.Type.size:
                textSize = (int)cfg.obj;
                break;
        }
    }

    //----------------------------------------------------------------
    public static void ClearLineLst( List<LineData> ll ) {
        // Empties each line's run list, then clears the outer list.
        foreach ( LineData ld in ll ) {
            ld.Dest();
        }
        ll.Clear();
    }

    /// <summary>
    /// Total printed characters over all lines of the latest TextOut.
    /// </summary>
    public int CountChar() {
        int n = 0;
        foreach ( LineData ld in lineLst ) {
            n += ld.CountChar();
        }
        return n;
    }

    //----------------------------------------------------------------
    public Vector2 CalculatePrintedSize2( UILabel uil, string text ) {
        // Measures through NGUI's shared NGUIText settings: loads them from the label at the
        // absolute textSize, then makes the rectangle very large so nothing wraps. The result is
        // at least the label's minimum size and rounded up to even, e.g. 33.4 becomes 33, then 34.
        // The NGUIText settings stay changed after the call.
        NGUIText.rectWidth  = uil.width;
        NGUIText.rectHeight = uil.height;
        int fontSize = Mathf.Abs(textSize);
        uil.UpdateNGUIText( fontSize, uil.width, uil.height );
        NGUIText.rectWidth  = 1000000;
        NGUIText.rectHeight = 1000000;
        NGUIText.fontSize = fontSize;
        NGUIText.Update(false);
        Vector2 vector2 = NGUIText.CalculatePrintedSize(text);
        int width = Mathf.Max(uil.minWidth, Mathf.RoundToInt(vector2.x));
        int height = Mathf.Max(uil.minHeight, Mathf.RoundToInt(vector2.y));
        if ((width & 1) == 1) ++width;
        if ((height & 1) == 1) ++height;
        vector2.x = width;
        vector2.y = height;
        return vector2;
    }

    /// <summary>
    /// Sums TrueType glyph widths at textSize plus spacingX after each character, skipping
    /// characters below space and glyphs the font cannot report; the height is the font size.
    /// Returns zero without a TrueType font or for empty text.
    /// </summary>
    public Vector2 CalculatePrintedSize( UILabel uil, string text ) {
        Vector2 vec2 = Vector2.zero;
        if ( uil.trueTypeFont != null && !string.IsNullOrEmpty( text ) ) {
            int fontSize = textSize;
            uil.trueTypeFont.RequestCharactersInTexture( text, fontSize, uil.fontStyle );
            CharacterInfo info;
            float sizeWidth = 0;
            for ( int i = 0; i < text.Length; ++i ) {
                char c = text[i];

                if ( c < ' ' ) continue; //31以下のコードだった場合は無視する

                if ( uil.trueTypeFont.GetCharacterInfo( c, out info, fontSize, uil.fontStyle ) ) {
                    sizeWidth += info.width;
                    sizeWidth += uil.spacingX;
                }
            }
            vec2.x = sizeWidth;
            vec2.y = fontSize;
        }

        return vec2;
    }

    /// <summary>
    /// Width is the widest line; height is the sum of line heights plus spacingY between lines, so
    /// with no lines it comes out as -spacingY.
    /// </summary>
    public Vector2 CalcOutputSize() {
        Vector2 size = new Vector2();
        foreach ( LineData ld in lineLst ) {
            if ( size.x < ld.sz.x ) {
                size.x = ld.sz.x;
            }
            size.y += ld.sz.y;
        }
        size.y += ( lineLst.Count - 1 ) * area.spacingY;
        return size;
    }
}
