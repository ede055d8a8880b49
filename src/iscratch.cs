/*
 * Parses text definitions of block categories and blocks into static lists and draws the palette
 * and a program of linked blocks through the display helper. init must run first: it fills _iScs
 * from the category text, and only then parses the blocks into iSis, because each block's category
 * is looked up in _iScs. Placed blocks form a graph through list indices (before, after, after2,
 * after3, valueof, valuesblock). iS_render starts from every unattached visible block, and
 * iS_renderblock recurses along those links, writing measured sizes and positions back into the
 * shared list and collecting hit-test records. iS_renderpalette draws categories and templates and
 * rebuilds the variable blocks when the selected category or the variable count changes.
 * is_deleteblock keeps the index links consistent when a block is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RendaVel.Runtime.Drawing.Drawing2D;

public class iscratch : MonoBehaviour
{
    public bool python;
    /// <summary>
    /// Interpreter asked for per-block debug text while a program runs; while it is null,
    /// iS_renderblock draws no debug text.
    /// </summary>
    public static interpretor INTER;

    /// <summary>
    /// Layout sizes and colors for palette and scrollbar drawing; HEIGHT is the height given to the
    /// palette's button hit areas.
    /// </summary>
    static class K
    {
        public const int
            VOIDVALUEWIDTH = 5,
            HEIGHT = 80,
            VALUEHEIGHT = 60;
        public const uint
            FILLCOLORBUTTON = 0xFFFFFBF7,
            PENCOLORBUTTON = 0xFFC0C0C0,
            PALETTEBACKGROUNDCOLOR = 0x00FFFBF7,
            PALETTELIMITLINECOLOR = 0x00FFEBCD,
            CATHEIGHT = 80,
            SCROLLBARCOLOR = 0x80FFFFFF;
    }
    /// <summary>
    /// One piece of a parsed block label made by iS_parseblockname: type is a su constant, str
    /// holds literal text or the text of a {2:...} marker, options the ';'-separated choices found
    /// between [ and ], initvalue the default after ':'; the position and size fields are set to
    /// zero by the parser.
    /// </summary>
    public struct _iSu    // block structure unit
    {
        public int type;
        public string str;
        public string options, initvalue;
        public uint x, y, width, height;
        public int editx, edity;
        public uint editcx, editcy;
    }
    /// <summary>
    /// A program: its placed blocks, whose link fields index into _iSis, and its variables _iVis,
    /// from which iS_renderpalette builds one value block per variable plus a shared set block.
    /// </summary>
    public struct _iS
    {
        public List<_iSi> _iSis;
        public List<_iVi> _iVis;
        public int modified;						    // Has been modified
        public int runing;
        public int stopped;
        public int pause;
        public int step;
        public double cycletime;
        public uint cycles;
        public int optionlangfixed;
    }
    /// <summary>
    /// A category read from a 'name#id#color' line; x, y, cx and cy are overwritten on every
    /// iS_renderpalette call with the values returned by display.rendercatname.
    /// </summary>
    public struct _iSc // Categories
    {
        public uint id;
        public string name;
        public uint color;
        public int x, y;
        public uint cx, cy;
        public GameObject obj;
    }
    /// <summary>
    /// A block, used both for palette templates and for placed program blocks; every link field
    /// holds an index into the same list, with -1 for none, so removing an entry needs
    /// is_deleteblock to shift the others.
    /// </summary>
    public struct _iSi
    {
        public uint id;
        public string name;
        public uint pcolor, fcolor;
        public int type;
        public int cat;
        public int before, beforearea;                      // what's already inserted before this block; if above of below
        public int after, after2, after3;                     // after/inside blocks F:-1
        public int valueof;                     // for a float value what's already inserted on the float "flag"
        public int posvalueof;                  // position of the valueof 
        public int x, y;
        public List<string> values;             // for the "flags" if they contains strings type and only values
        public List<int> valuesblock;           // values of the flags if not strings and not iS_FLOAT, (int24)-1 = no blocks or iS_FLOAT has already a value
        public int valueoflevel;                // value of iscratch._iSi.values[index]
        public int enclosedlevel;               // any block enclosing this one (=curpos) (-1:none)
        /// <summary>
        /// Size measured by display.drawblock on each iS_renderblock call; the next block of the
        /// after chain is placed at this block's y plus cy minus 14.
        /// </summary>
        public uint cx, cy;
        /// <summary>
        /// Offsets from the block's base position to the inner areas where the after2 and after3
        /// chains are drawn.
        /// </summary>
        public int area2x, area3x, area2y, area3y;
        /// <summary>
        /// While dontdraw is set, render calls skip the block unless preview is also set; preview
        /// also greys the block and keeps it out of the hit-test list.
        /// </summary>
        public int dontdraw;
        public int preview;                     // force draw on preview
        public int stat;
        public int next;
        public double time;
        public double curtime;
        public List<double> pcvalues;
        public List<int> isnum;
        public List<int> pccvalues;
        public List<int> varindex;
        public int extrastatus;
        public int extradata;
        public GameObject obj;
        public string lastdebuginfos;			// store last debug infos
    }
    /// <summary>
    /// Hit-test record for one drawn block: its rectangle (made relative to the canvas origin by
    /// iS_render), the block index, its label pieces and inner area offsets.
    /// </summary>
    public struct _iPi
    {
        public uint index;
        public int x, y, cx, cy, area2y, area3y;
        public List<_iSu> iSus;
    }
    /// <summary>
    /// Clickable palette element; iS_renderpalette produces buttons with id 4096 for '+' and 4096
    /// plus the variable number for '...'.
    /// </summary>
    public struct _iUi  // user interface struct
    {
        public int id;
        public int type;
        public int x, y;
        public uint cx, cy;
    }
    public struct _iVi
    {
        public string name;
        public double value;
        public string svalue;
        public int isnum;
    }

    // iscratch _iSu structure
    public static class su
    { // iScratch script unit
        /// <summary>
        /// Values of _iSu.type: String is literal text, String2 comes from a {2...} marker, Value
        /// from {V...} and Bvalue from {B}.
        /// </summary>
        public const int String = 1;
        public const int String2 = 2;
        public const int Value = 3;
        public const int Bvalue = 4;
    }

    /// <summary>
    /// Values of _iSi.type; iS_parseblockdef maps the first field of a definition line to one of
    /// these, and any other word is rejected with -3.
    /// </summary>
    public static class bt
    {
        public const int unknow = 0;
        public const int starter = 1;
        public const int regular = 2;
        public const int value = 3;
        public const int bvalue = 4;
        public const int If = 5;
        public const int ifelse = 6;
        public const int forever = 7;
        public const int loop = 8;
    }

    public static class c
    { // constantes de l'interface
        public static class t
        { // types des éléments d'interface (_iUi.type)
            public const int button = 1;
        }
    }
    public static int curpalette = -1;
    /// <summary>
    /// Counts iS_render calls; the first ten calls are drawn with run forced off.
    /// </summary>
    public static int drawruncount = 0;


    /// <summary>
    /// Scale passed to the latest beforedraw call.
    /// </summary>
    public static float globalscale = 0.0f;
    /// <summary>
    /// Graphics transform captured by the first beforedraw call, before the scale matrix replaces
    /// it.
    /// </summary>
    public static RendaVel.Runtime.Drawing.Drawing2D.Matrix initialmat = null;
    /// <summary>
    /// Number of beforedraw calls; the scale matrix is installed only when this reaches 1.
    /// </summary>
    public static int BD;

    /// <summary>
    /// Categories in definition order; a block's cat field is its category's 1-based position here,
    /// and iS_renderpalette relies on the last entry being the variables category.
    /// </summary>
    public static List<_iSc> _iScs = new List<_iSc>();

    /// <summary>
    /// Splits a label into pieces, each {...} marker becoming a flag piece and the text around
    /// markers becoming String pieces; for example 'move {V:10} steps' yields String 'move ', Value
    /// with initvalue '10', then String ' steps'. Pieces are appended to iSus, which is not
    /// cleared.
    /// </summary>
    public static void iS_parseblockname(string name, ref List<_iSu> iSus)
    {
        int p = 0, l;
        do
        {
            l = name.IndexOf('{', p);
            int e;
            _iSu blockdata;

            // A marker is recognised only if a '}' follows the '{'; otherwise the rest of the
            // name, '{' included, becomes a single String piece.
            if (l != -1 && (e = name.IndexOf('}', l + 1)) != -1)
            {
                // Text between the current position and the '{' becomes a String piece; a marker
                // at the very start adds none.
                if (l - p > 0)
                {
                    blockdata.type = su.String;
                    blockdata.str = "";
                    blockdata.options = "";
                    blockdata.initvalue = "";
                    blockdata.x = 0;
                    blockdata.y = 0;
                    blockdata.width = 0;
                    blockdata.height = 0;
                    blockdata.editx = 0;
                    blockdata.edity = 0;
                    blockdata.editcx = 0;
                    blockdata.editcy = 0;
                    while (p < l)
                    {
                        blockdata.str += name[p];
                        p++;
                    }
                    iSus.Add(blockdata);
                    p++;
                }
                // l now points at the marker letter; a letter other than B, V or 2 adds no piece,
                // and the whole marker is dropped when p jumps past '}'.
                l++;
                if (name[l] == 'B')
                {
                    _iSu flagdata;
                    flagdata.type = su.Bvalue;
                    flagdata.str = "";
                    flagdata.options = "";
                    flagdata.initvalue = "";
                    flagdata.x = 0;
                    flagdata.y = 0;
                    flagdata.width = 0;
                    flagdata.height = 0;
                    flagdata.editx = 0;
                    flagdata.edity = 0;
                    flagdata.editcx = 0;
                    flagdata.editcy = 0;
                    iSus.Add(flagdata);
                }
                else
                {
                    if (name[l] == 'V')
                    {
                        _iSu flagdata;
                        flagdata.type = su.Value;
                        flagdata.str = "";
                        flagdata.options = "";
                        flagdata.initvalue = "";
                        flagdata.x = 0;
                        flagdata.y = 0;
                        flagdata.width = 0;
                        flagdata.height = 0;
                        flagdata.editx = 0;
                        flagdata.edity = 0;
                        flagdata.editcx = 0;
                        flagdata.editcy = 0;
                        l++;
                        // Options are read up to ']' or '}': '{V[a;b]:a}' gives options 'a;b' and
                        // initvalue 'a', while '{V[a}' stops at '}' with options 'a'.
                        if (name[l] == '[')
                        {
                            l++;
                            while (name[l] != ']' && name[l] != '}')
                            {
                                flagdata.options += name[l];
                                l++;
                            }
                            if (name[l] == ']') l++;
                        }
                        // Everything after ':' up to the closing brace becomes the default shown
                        // in the flag.
                        if (name[l] == ':')
                        {
                            l++;
                            while (name[l] != '}')
                            {
                                flagdata.initvalue += name[l];
                                l++;
                            }
                        }
                        iSus.Add(flagdata);
                    }
                    else
                    {
                        if (name[l] == '2')
                        {
                            _iSu flagdata;
                            flagdata.type = su.String2;
                            flagdata.str = "";
                            flagdata.options = "";
                            flagdata.initvalue = "";
                            flagdata.x = 0;
                            flagdata.y = 0;
                            flagdata.width = 0;
                            flagdata.height = 0;
                            flagdata.editx = 0;
                            flagdata.edity = 0;
                            flagdata.editcx = 0;
                            flagdata.editcy = 0;
                            l++;
                            // For '{2:abc}' str becomes 'abc'; a bare '{2}' yields an empty str.
                            if (name[l] == ':')
                            {
                                l++;
                                while (name[l] != '}')
                                {
                                    flagdata.str += name[l];
                                    l++;
                                }
                            }
                            iSus.Add(flagdata);
                        }
                    }
                }
                // Resume scanning just after the marker's closing brace.
                p = e + 1;
            }
            else
            {
                // Text after the last marker, or a whole name without markers, becomes the final
                // String piece; an empty name adds nothing.
                if (p < name.Length)
                {
                    _iSu blockdata2;
                    blockdata2.type = su.String;
                    blockdata2.str = name.Substring(p);
                    blockdata2.options = "";
                    blockdata2.initvalue = "";
                    blockdata2.x = 0;
                    blockdata2.y = 0;
                    blockdata2.width = 0;
                    blockdata2.height = 0;
                    blockdata2.editx = 0;
                    blockdata2.edity = 0;
                    blockdata2.editcx = 0;
                    blockdata2.editcy = 0;
                    iSus.Add(blockdata2);
                }
                break;
            }
        } while (l != -1);
    }
    /// <summary>
    /// Removes the block at index item and rewrites every after, after2, after3, before, valueof
    /// and valuesblock link of the remaining blocks so they keep pointing at the same blocks. For
    /// example, deleting item 3 turns links equal to 3 into -1, links equal to 5 into 4 and leaves
    /// links equal to 2 unchanged. Always returns 0.
    /// </summary>
    public static int is_deleteblock(ref _iS iS, int item)
    {
        int index, count = iS._iSis.Count;
        _iSi itemdata;
        for (index = 0; index < count; index++)
        {
            itemdata = iS._iSis[index];
            // Links to the deleted block are cleared before the shift below; as -1 is never
            // greater than item, the cleared link is not decremented into an index of another
            // block.
            if (itemdata.after == item) itemdata.after = -1;
            if (itemdata.after2 == item) itemdata.after2 = -1;
            if (itemdata.after3 == item) itemdata.after3 = -1;
            if (itemdata.before == item) itemdata.before = -1;
            if (itemdata.valueof == item) itemdata.valueof = -1;
            if (itemdata.after > item) itemdata.after--;
            if (itemdata.after2 > item) itemdata.after2--;
            if (itemdata.after3 > item) itemdata.after3--;
            if (itemdata.before > item) itemdata.before--;
            if (itemdata.valueof > item) itemdata.valueof--;
            // valuesblock is a List, so the edits below act on the list shared with the stored
            // block without a write-back.
            int flag, flagcount = itemdata.valuesblock.Count;
            for (flag = 0; flag < flagcount; flag++)
            {
                if (itemdata.valuesblock[flag] != -1)
                {
                    if (itemdata.valuesblock[flag] == item) itemdata.valuesblock[flag] = -1;
                    if (itemdata.valuesblock[flag] > item) itemdata.valuesblock[flag]--;
                }
            }
            iS._iSis[index] = itemdata;
        }
        // Removal happens only after relinking, since RemoveAt shifts every later entry down by
        // one.
        iS._iSis.RemoveAt(item);
        return 0;
    }
    /// <summary>
    /// Rebuilds iSis from block definition lines separated by '\r\n', each holding '#'-separated
    /// fields: type, category id, block id, name, outline color, fill color, the last four numeric
    /// fields in hexadecimal. Returns 0 on success, or -4 for too few fields, -3 for an unknown
    /// type, -5 for an unknown category id and -6 for a repeated block id. iSis is cleared first,
    /// so after an error it holds only the lines accepted before it.
    /// </summary>
    static int iS_parseblockdef(string def)
    {
        iSis.Clear();
        int p = 0, l, j;
        uint step;
        string type, cat, b, f, s;
        _iSi blockdata;

        do
        {
            // l is relative to p; j is the absolute end of the current line, or the end of the
            // text for the last line.
            l = def.Substring(p).IndexOf("\r\n");
            if (l >= 0) j = p + l; else j = p + def.Substring(p).Length;
            step = 0;
            type = "";
            cat = "";
            b = "";
            f = "";
            s = "";
            blockdata.id = 0;
            blockdata.name = "";
            blockdata.pcolor = 0;
            blockdata.fcolor = 0;
            blockdata.type = 0;
            blockdata.cat = -1;
            blockdata.before = -1;
            blockdata.beforearea = 0;//0=above 1=in 2=after
            blockdata.after = -1; blockdata.after2 = -1; blockdata.after3 = -1;
            blockdata.valueof = -1;
            blockdata.posvalueof = -1;
            blockdata.x = 0;
            blockdata.y = 0;
            blockdata.values = new List<string>();
            blockdata.valuesblock = new List<int>();
            blockdata.valueoflevel = -1;
            blockdata.enclosedlevel = -1;
            blockdata.cx = 0;
            blockdata.cy = 0;
            blockdata.area2x = 0;
            blockdata.area2y = 0;
            blockdata.area3x = 0;
            blockdata.area3y = 0;
            blockdata.dontdraw = 0;
            blockdata.preview = 0;
            blockdata.stat = 0;
            blockdata.next = 0;
            blockdata.time = 0.0;
            blockdata.curtime = 0.0;
            blockdata.pcvalues = new List<double>();
            blockdata.isnum = new List<int>();
            blockdata.pccvalues = new List<int>();
            blockdata.varindex = new List<int>();
            blockdata.obj = null;

            while (p < j)
            {
                int k;
                // k is the next '#' clamped to the line end, so each field stops at whichever
                // comes first; an empty field between '##' still advances step.
                if ((k = def.Substring(p).IndexOf('#')) >= 0) k += p; else k = p + def.Substring(p).Length;
                if (k > j) k = j;
                while (p < k)
                {
                    switch (step)
                    {
                        case 0: type += def[p]; break;
                        case 1: cat += def[p]; break;
                        case 2: s += def[p]; break;
                        case 3: blockdata.name += def[p]; break;
                        case 4: b += def[p]; break;
                        case 5: f += def[p]; break;
                    }
                    p++;
                }
                // Skips the '#' or, at the line end, the '\r'; the '\n' is skipped by the p++
                // after the line is stored.
                p++;
                step++;
            }
            // A line must reach the name field; a text ending in '\r\n' leaves an empty final line
            // that returns -4 here.
            if (step < 4)
            {
                return (-4);
            }
            if (type == "starter") blockdata.type = bt.starter;
            else
            {
                if (type == "regular") blockdata.type = bt.regular;
                else
                {
                    if (type == "value") blockdata.type = bt.value;
                    else
                    {
                        if (type == "bvalue") blockdata.type = bt.bvalue;
                        else
                        {
                            if (type == "if") blockdata.type = bt.If;
                            else
                            {
                                if (type == "ifelse") blockdata.type = bt.ifelse;
                                else
                                {
                                    if (type == "forever") blockdata.type = bt.forever;
                                    else
                                    {
                                        if (type == "loop") blockdata.type = bt.loop;
                                        else return (-3);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            int num = 0;
            // The category field is a hexadecimal id searched in _iScs; with categories of ids 1
            // and 2 in that order, a field '2' finds index 1 and stores cat 2.
            num = Convert.ToInt32(cat, 16);
            int count = _iScs.Count;
            int index;
            for (index = 0; index < count; index++)
            {
                if (_iScs[index].id == num)
                {
                    break;
                }
            }
            if (index == count)
            {
                return (-5);
            }
            blockdata.cat = index + 1;
            blockdata.pcolor = Convert.ToUInt32(b, 16);
            blockdata.fcolor = Convert.ToUInt32(f, 16);
            blockdata.id = Convert.ToUInt32(s, 16);
            blockdata.lastdebuginfos = "";
            // Block ids must be unique across the definitions; the first repeat stops the parse
            // with -6.
            int count2 = iSis.Count;
            for (int index2 = 0; index2 < count2; index2++)
            {
                if (iSis[index2].id == blockdata.id)
                {
                    return (-6);
                }
            }
            blockdata.extradata = 0;
            blockdata.extrastatus = 0;
            iSis.Add(blockdata);
            // Steps over the '\n' to the start of the next line.
            p++;
        } while (l >= 0);
        return (0);
    }

    /// <summary>
    /// Rebuilds _iScs from lines of the form name#id#color, id and color in hexadecimal. Returns 0,
    /// -4 when a line has fewer than three fields, or -5 when an id repeats. _iScs is cleared
    /// first, so an error leaves the categories accepted so far.
    /// </summary>
    static int iS_parsecatsdef(string def)
    {
        _iScs.Clear();
        int p = 0, l, j;
        uint step;
        string cat, b, s;
        // One struct is reused for every line; its fields are reset at the top of each pass before
        // being filled and appended by value.
        _iSc blockdata = new _iSc();

        do
        {
            l = def.Substring(p).IndexOf("\r\n");
            if (l >= 0) j = p + l; else j = p + def.Substring(p).Length;
            step = 0;
            cat = "";
            b = "";
            s = "";
            blockdata.color = 0;
            blockdata.id = 0;
            blockdata.name = "";
            blockdata.x = 0;
            blockdata.y = 0;
            blockdata.cx = 0;
            blockdata.cy = 0;
            blockdata.obj = null;

            while (p < j)
            {
                int k;
                if ((k = def.Substring(p).IndexOf('#')) >= 0) k += p; else k = p + def.Substring(p).Length;
                if (k > j) k = j;
                while (p < k)
                {
                    switch (step)
                    {
                        case 0: blockdata.name += def[p]; break;
                        case 1: s += def[p]; break;
                        case 2: cat += def[p]; break;
                    }
                    p++;
                }
                p++;
                step++;
            }
            if (step < 3)
            {
                return (-4);
            }
            blockdata.color = Convert.ToUInt32(cat, 16);
            blockdata.id = Convert.ToUInt32(s, 16);
            int count = _iScs.Count;

            for (int index = 0; index < count; index++)
            {
                if (_iScs[index].id == blockdata.id)
                {
                    return (-5);
                }
            }
            _iScs.Add(blockdata);
            p++;
        } while (l >= 0);

        return (0);
    }

    /// <summary>
    /// Draws block i, whose index is also passed as curpos, records its size and hit rectangle,
    /// then recursively draws the blocks plugged into its flags, the block after it and the blocks
    /// in its two inner areas. Positions stored in those child blocks are computed relative to xref
    /// and yref plus the offset. Returns 1 when the block's flag count changed and its values were
    /// reset, so the caller knows layout must be recomputed; deeper calls' results are not
    /// propagated.
    /// </summary>
    public static int iS_renderblock(int palette, int handle, int calconly, uint curpos, int xref, int yref, int x, int y, int i, ref uint getcx, ref uint getcy, int highligth, int drawshadow, int ghost, ref List<_iPi> piPis, ref List<_iSi> iSis, int run, ref List<_iVi> piVis, uint offsetx, uint offsety)
    {
        int maxlevel = x;
        uint cx = 0, cy = 0;
        int recalcrequested = 0;

        int blocki = i;

        // The shadow is drawn 10 units down and right, only for blocks not enclosed by another
        // one.
        if (drawshadow != 0 && iSis[blocki].enclosedlevel == -1)
        {
            List<_iSu> flagdata = new List<_iSu>();
            int area2y = 0, area3y = 0;
            display.drawblock(palette, calconly, iSis[blocki].type, iSis[blocki].name, x + 10, y + 10, 0xC0404040u, 0xC0404040u, 0xC0808080u, 1f, ref getcx, ref getcy, ref flagdata, curpos, ref iSis, ref area2y, ref area3y);
        }

        int area2y1 = 0, area3y1 = 0;
        List<_iSu> flagdata1 = new List<_iSu>();
        // In run mode a block with a nonzero stat gets a 10-unit outline; otherwise the
        // highlighted block gets 5 and others 1.
        float thicknesspen;
        if (run != 0)
        {
            thicknesspen = iSis[(int)curpos].stat != 0 ? 10.0f : 1.0f;
        }
        else
        {
            thicknesspen = highligth == curpos ? 5.0f : 1.0f;
        }
        display.drawblock(palette, calconly, iSis[blocki].type, iSis[blocki].name, x, y, ((ghost != 0 || iSis[blocki].preview != 0) ? 0xC0C0C0C0U : iSis[blocki].pcolor), ((ghost != 0 || iSis[blocki].preview != 0) ? 0xC0C0C0C0U : iSis[blocki].fcolor), 0x00ffffffU, thicknesspen, ref cx, ref cy, ref flagdata1, curpos, ref iSis, ref area2y1, ref area3y1);
        // Debug text from the interpreter is cached in lastdebuginfos and drawn to the right of
        // the block, at x plus its measured width.
        if (run != 0 && INTER != null)
        {
            string di = INTER.is_getdebuginfo(ref iSis, ref piVis, (int)curpos);
            if (di.Length > 0)
            {
                if (di != iSis[(int)curpos].lastdebuginfos)
                {
                    _iSi val = iSis[(int)curpos];
                    val.lastdebuginfos = di;
                    iSis[(int)curpos] = val;
                }
                display.displayinfos(x + (int)cx, y, di);
            }

        }
        // _iSi is a struct, so the measured size must be copied out, changed and stored back into
        // the list.
        _iSi val2 = iSis[blocki];
        val2.cx = cx;
        val2.cy = cy;
        iSis[blocki] = val2;

        // When drawblock reports a different number of flags than values holds, values is rebuilt
        // from each flag's initvalue and one -1 per flag is appended to valuesblock.
        if (flagdata1.Count != iSis[blocki].values.Count)
        {
            recalcrequested = 1;
            iSis[blocki].values.Clear();
            for (int j = 0; j < flagdata1.Count; j++)
            {
                iSis[blocki].values.Add(flagdata1[j].initvalue);
                iSis[blocki].valuesblock.Add(-1);//create required space
            }
        }
        getcx = cx; getcy = cy;
        // Preview blocks are drawn but get no hit-test record.
        if (iSis[blocki].preview == 0)
        {
            _iPi piP;
            piP.x = x; piP.y = y; piP.cx = (int)cx; piP.cy = (int)cy; piP.index = curpos; piP.iSus = flagdata1;
            piP.area2y = area2y1; piP.area3y = area3y1;
            piPis.Add(piP);
        }
        // Blocks plugged into flags are drawn at their own stored x, y; afterwards the offset is
        // added to their stored position.
        int blockflags = iSis[(int)curpos].valuesblock.Count;
        for (int n = 0; n < blockflags; n++)
        {
            int curblock = iSis[(int)curpos].valuesblock[n];
            if (curblock == -1) continue;
            uint _cx = 0, _cy = 0;
            if (iSis[curblock].dontdraw != 0 && iSis[curblock].preview == 0) continue;

            iS_renderblock(palette, handle, calconly, (uint)curblock, xref, yref, iSis[curblock].x, iSis[curblock].y, curblock, ref _cx, ref _cy, highligth, 0, ghost, ref piPis, ref iSis, run, ref piVis, offsetx, offsety);

            _iSi val3 = iSis[curblock];
            val3.x += (int)offsetx;
            val3.y += (int)offsety;
            iSis[curblock] = val3;
        }
        // The following block is drawn at the same left edge, 14 units above this block's bottom;
        // a block at y 100 with cy 80 puts the next at y 166.
        if (iSis[blocki].after != -1)
        {
            int cx1 = maxlevel;
            int cy1 = y;
            cy1 += (int)iSis[blocki].cy - 14;
            uint _cur = (uint)iSis[blocki].after;
            blocki = (int)_cur;
            _iSi val5 = iSis[blocki];
            val5.x = cx1 - xref + (int)offsetx;
            val5.y = cy1 - yref + (int)offsety;
            iSis[blocki] = val5;

            if (iSis[blocki].dontdraw == 0 || iSis[blocki].preview != 0)
            {
                uint _cx = 0, _cy = 0;

                iS_renderblock(palette, handle, calconly, _cur, xref, yref, cx1, cy1, blocki, ref _cx, ref _cy, highligth, drawshadow, ghost, ref piPis, ref iSis, run, ref piVis, offsetx, offsety);
            }
        }
        // blocki was redirected to the after block above, so it is reset before reading this
        // block's inner area links.
        blocki = (int)curpos;
        // The after2 chain starts at the block's origin moved by area2x, area2y.
        if (iSis[blocki].after2 != -1)
        {
            int cx2 = maxlevel;
            int cy2 = y;
            cx2 += iSis[blocki].area2x;
            cy2 += iSis[blocki].area2y;
            uint _cur2 = (uint)iSis[blocki].after2;
            int blocki2 = (int)_cur2;
            _iSi val10 = iSis[blocki2];
            val10.x = cx2 - xref + (int)offsetx;
            val10.y = cy2 - yref + (int)offsety;
            iSis[blocki2] = val10;
            if (iSis[blocki2].dontdraw == 0 || iSis[blocki2].preview == 1)
            {
                uint _cx = 0, _cy = 0;
                iS_renderblock(palette, handle, calconly, _cur2, xref, yref, cx2, cy2, blocki2, ref _cx, ref _cy, highligth, drawshadow, ghost, ref piPis, ref iSis, run, ref piVis, offsetx, offsety);
            }
        }
        // The after3 chain starts at the block's origin moved by area3x, area3y.
        if (iSis[blocki].after3 != -1)
        {
            int cx3 = maxlevel;
            int cy3 = y;
            cx3 += iSis[blocki].area3x;
            cy3 += iSis[blocki].area3y;
            uint _cur3 = (uint)iSis[blocki].after3;
            int blocki3 = (int)_cur3;
            _iSi val15 = iSis[blocki3];
            val15.x = cx3 - xref + (int)offsetx;
            val15.y = cy3 - yref + (int)offsety;
            iSis[blocki3] = val15;
            if (iSis[blocki3].dontdraw == 0 || iSis[blocki3].preview != 0)
            {
                uint _cx = 0, _cy = 0;
                iS_renderblock(palette, handle, calconly, _cur3, xref, yref, cx3, cy3, blocki3, ref _cx, ref _cy, highligth, drawshadow, ghost, ref piPis, ref iSis, run, ref piVis, offsetx, offsety);
            }
        }
        return recalcrequested;
    }

    /// <summary>
    /// Draws a whole program inside the rectangle x, y, cx, cy, starting from each block that has
    /// no before and no valueof link and is visible. Offsets are divided by scale before use, the
    /// hit-test list iPis is rebuilt with coordinates relative to x, y, and the return value is 1
    /// if any root call asked for recalculation.
    /// </summary>
    public static int iS_render(int handle, int calconly, _iS s, int x, int y, uint cx, uint cy, float scale, int drawback, ref List<_iPi> iPis, int highlight, int run, List<_iVi> piVis, ref uint maxx, ref uint maxy, uint offsetx, uint offsety)
    {
        // During the first ten calls run is forced to 0, so no run highlighting or debug text is
        // drawn.
        if (drawruncount++ < 10) run = 0;

        uint _maxx = 0, _maxy = 0;
        int recalcversion = 0;
        // With calconly set, the scale transform and clip are not touched.
        if (calconly == 0)
        {
            beforedraw(scale);

            display.setclip(x, y, cx, cy, scale);
        }
        iPis.Clear();
        // The background size is divided by scale so that it fills the area after the scale
        // transform is applied.
        if (drawback != 0)
        {
            cx = (uint)((float)cx / scale); cy = (uint)((float)cy / scale);
            display.fill(x, y, cx, cy, talsaromain.playermode ? 0x00FFFFFFU : 0xC0FFFFFFU);
        }
        // s is a struct copy, but _iSis is a List, so sizes and positions written by
        // iS_renderblock reach the caller's list.
        for (int i = 0; i < s._iSis.Count; i++)
        {
            if (s._iSis[i].before == -1 && s._iSis[i].valueof == -1 && (s._iSis[i].dontdraw == 0 || s._iSis[i].preview != 0))
            {
                uint _cx = 0, _cy = 0;
                if (iS_renderblock(0, handle, calconly, (uint)i, x, y, s._iSis[i].x + x - (int)((float)offsetx / scale), s._iSis[i].y + y - (int)((float)offsety / scale), i, ref _cx, ref _cy, highlight, 0, 0, ref iPis, ref s._iSis, run, ref piVis, (uint)((float)offsetx / scale), (uint)((float)offsety / scale)) != 0)
                    recalcversion = 1;
            }
        }

        // Makes every hit rectangle relative to the canvas origin.
        for (int i = 0; i < iPis.Count; i++)
        {
            _iPi val = iPis[i];
            val.x -= x; val.y -= y;
            iPis[i] = val;
        }

        maxx = _maxx; maxy = _maxy;
        return recalcversion;
    }

    /// <summary>
    /// Records the scale in globalscale and resets the clip on every call; only the first call
    /// saves the current transform and installs a matrix scaling both axes by scale.
    /// </summary>
    static void beforedraw(float scale)
    {
        BD++;
        globalscale = scale;
        var mat = new Matrix();
        if (BD == 1)
        {
            initialmat = display.ge.Graphics.Transform;
            mat.Scale(scale, scale);
            display.ge.Graphics.Transform = mat;
        }

        ((RendaVel.Runtime.Drawing.IGraphics)display.ge.Graphics).ResetClip();
    }

    /// <summary>
    /// Draws a 10-wide vertical scrollbar thumb 15 units from the right edge; its length is
    /// cy*cy/maxcy and its start offset/maxcy*cy, so cy 400, maxcy 1600 and offset 800 give a
    /// 100-long thumb starting at 200, both divided by scale.
    /// </summary>
    public static void iS_drawverticalscrollbar(int handle, int x, int y, uint cx, uint cy, float scale, uint maxcy, uint offset)
    {
        uint height = (uint)((float)cy * (cy) / maxcy);
        uint scrolloffset = (uint)((float)offset / maxcy * (cy));
        display.fill(x + (int)cx - 15, (int)((float)scrolloffset / scale), 10, (uint)((float)height / scale), K.SCROLLBARCOLOR);
    }
    /// <summary>
    /// Horizontal counterpart: thumb length cx*cx/maxcx starting at offset/maxcx*cx, drawn 10 high
    /// and 15 units above the bottom edge.
    /// </summary>
    public static void iS_drawhorizontalscrollbar(int handle, int x, int y, uint cx, uint cy, float scale, uint maxcx, uint offset)
    {
        uint width = (uint)((float)cx * (cx) / maxcx);
        uint scrolloffset = (uint)((float)offset / maxcx * (cx));
        display.fill(x + (int)(scrolloffset / scale), y + (int)cy - 15, (uint)((float)width / scale), 10, K.SCROLLBARCOLOR);
    }

    /// <summary>
    /// Category and variable count seen by the previous iS_renderpalette call, used to skip
    /// rebuilding the variable blocks.
    /// </summary>
    static int lastcat, lastnvars;
    /// <summary>
    /// Draws the palette: the left third of cx lists categories, 80 units per row, and the other
    /// two thirds show the blocks of category cat, or all blocks when cat is -1, stacked with 10
    /// units between them and scrolled by offsetscrollpalettey. piUis is rebuilt with the palette
    /// buttons, and maxcy receives the bottom y of the stack. When the selected category or the
    /// variable count changed, or forceupdate is set, the variable blocks are regenerated; the
    /// return is 1 when regeneration happened or a block's flags were reset.
    /// </summary>
    public static int iS_renderpalette(int handle, int calconly, int cat, ref List<_iSi> iSis, int x, int y, uint cx, uint cy, float scale, ref List<_iPi> iPis, int highlight, int drawback, ref List<_iUi> piUis, ref _iS piS, int forceupdate, ref uint maxcy, int offsetscrollpalettey, int curlang)
    {
        int recalcversion = 0;
        iPis.Clear();
        beforedraw(scale);
        if (drawback != 0)
        {
            display.fill(x, y, cx, cy, K.PALETTEBACKGROUNDCOLOR);
            display.line(x + (int)cx, y, x + (int)cx, y + (int)cy, K.PALETTELIMITLINECOLOR, 1f);
            // The category column is filled above and below the selected row, leaving the selected
            // row in the palette background so it joins the block area.
            if (cat > 1)
            {
                display.fill(x, y, cx / 3, (uint)((cat - 1) * 80), 0x00FFFFFF);
                display.line(x, y + (cat - 1) * 80, x + (int)(cx / 3), y + (cat - 1) * 80, K.PALETTELIMITLINECOLOR, 1f);
                display.line(x + (int)(cx / 3), y + (cat - 1) * 80, x + (int)(cx / 3), y, K.PALETTELIMITLINECOLOR, 1f);
            }
            if (cy > cat * 80)
            {
                display.fill(x, y + cat * 80, cx / 3, (uint)(cy - cat * 80), 0x00FFFFFF);
                display.line(x, y + cat * 80, x + (int)(cx / 3), y + cat * 80, K.PALETTELIMITLINECOLOR, 1f);
                display.line(x + (int)(cx / 3), y + cat * 80, x + (int)(cx / 3), y + (int)cy, K.PALETTELIMITLINECOLOR, 1f);
            }
        }
        int catcount = _iScs.Count, i;
        uint dy = 0;
        for (i = 0; i < catcount; i++)
        {
            uint _cx = 0, _cy = 0;
            int _x = 0, _y = 0;
            uint _cx2 = 0, _cx3 = 0;
            display.rendercatname(0, y + (int)dy, _iScs[i].name, _iScs[i].color, ref _x, ref _y, ref _cx2, ref _cx3, ref _cx, ref _cy, i + 1 == cat ? 1 : 0);
            _iSc val = _iScs[i];
            val.x = _x; val.y = _y; val.cx = _cx2; val.cy = _cx3;
            _iScs[i] = val;
            dy += _cy;
        }
        // From here x is the left edge of the block area.
        x += (int)(cx / 3);
        int blockscount = iSis.Count;
        // Scroll offset in unscaled units; negative so the stack moves up as the offset grows.
        int hs = (int)(-offsetscrollpalettey / scale);
        piUis.Clear();
        for (i = 0; i < blockscount; i++)
        {
            uint _cx = 0, _cy = 0;
            if (cat == -1 || iSis[i].cat == cat)
            {
                List<_iVi> flagdata = new List<_iVi>();
                if (iS_renderblock(1, handle, calconly, (uint)i, 10 + x, 10 + y + hs, 10 + x, 10 + y + hs, i, ref _cx, ref _cy, highlight, 0, 0, ref iPis, ref iSis, 0, ref flagdata, 0, 0) != 0)
                    recalcversion = 1;

                // Variable blocks have ids above 0x10000000 and get a '...' button in the right
                // tenth of the block area; its id is 4096 plus the variable number, so id
                // 0x10000003 gives button 4099.
                if (iSis[i].id > 0x10000000)
                {
                    int dummy = (int)(cx - cx / 3);
                    display.drawbutton(x + dummy * 9 / 10, y + 10 + hs, (uint)(dummy / 10), 80, "...");
                    _iUi uipi;
                    uipi.id = 4096 + (int)iSis[i].id - 0x10000000;
                    uipi.type = c.t.button;
                    uipi.x = x + dummy * 9 / 10;
                    uipi.y = y + 10 + hs;
                    uipi.cx = (uint)(dummy / 10);
                    uipi.cy = K.HEIGHT;
                    piUis.Add(uipi);
                }
                y += (int)_cy + 10;
            }
        }
        // y has been advanced past each drawn block plus 10, so it marks the bottom of the stack.
        maxcy = (uint)y;
        // The variables category, last in _iScs and with id 4096 when init added it, gets a '+'
        // button with id 4096.
        if ((cat == catcount) && _iScs.Count > 0 && _iScs[(cat) - 1].id == 4096)
        {
            int dummy = (int)(cx - cx / 3);
            display.drawbutton(x + dummy / 4, 10 + hs, (uint)(dummy / 2), 80, "+");
            _iUi uipi;
            uipi.id = 4096;
            uipi.type = c.t.button;
            uipi.x = x + dummy / 4;
            uipi.y = 10 + hs;
            uipi.cx = (uint)(dummy / 2);
            uipi.cy = K.HEIGHT;
            piUis.Add(uipi);
        }
        // Nothing to rebuild when the category and the variable count are unchanged; blocks added
        // below appear from the next call, since this call has already drawn.
        if ((forceupdate == 0 && cat == lastcat) && (lastnvars == piS._iVis.Count))
            return (recalcversion);
        lastnvars = piS._iVis.Count;
        blockscount = iSis.Count;
        // Removes the previously generated variable blocks, iterating backwards so that RemoveAt
        // does not shift entries not yet checked.
        for (i = blockscount; i > 0; i--)
        {
            if (iSis[i - 1].cat == catcount && _iScs[catcount - 1].id == 4096)
            {
                iSis.RemoveAt(i - 1);
            }
        }
        lastcat = cat;
        _iSi val2;
        // Regenerates one value block per variable, with ids 0x10000000 plus the 1-based variable
        // number.
        if (cat == catcount && _iScs[cat - 1].id == 4096)
        {
            blockscount = piS._iVis.Count;
            for (i = 0; i < blockscount; i++)
            {
                val2.name = piS._iVis[i].name;
                val2.pcolor = 0x104080;
                val2.fcolor = 0x1A8CFF;
                val2.type = bt.value;
                val2.cat = cat;
                val2.before = -1;
                val2.valueof = -1;
                val2.posvalueof = -1;
                val2.x = 0;
                val2.y = 0;
                val2.values = new List<string>();
                val2.valuesblock = new List<int>();
                val2.valueoflevel = -1;
                val2.enclosedlevel = -1;
                val2.cx = 0;
                val2.cy = 0;
                val2.beforearea = 0;
                val2.after = -1; val2.after2 = -1; val2.after3 = -1;
                val2.area2x = 0;
                val2.area2y = 0;
                val2.area3x = 0;
                val2.area3y = 0;
                val2.dontdraw = 0;
                val2.preview = 0;
                val2.stat = 0;
                val2.next = 0;
                val2.time = 0.0;
                val2.curtime = 0.0;
                val2.pcvalues = new List<double>();
                val2.isnum = new List<int>();
                val2.pccvalues = new List<int>();
                val2.varindex = new List<int>();
                val2.obj = null;
                val2.extradata = 0;
                val2.extrastatus = 0;
                val2.id = 0x10000000 + (uint)i + 1;
                val2.lastdebuginfos = "";
                iSis.Add(val2);
            }
            if (blockscount > 0)
            {
                // Builds the set block label from all variable names as options, defaulting to the
                // first; variables a and b give 'Set {V[a;b]:a} to {V:0}', with 'Mettre' and 'à'
                // when the language is French.
                val2.name = language.newlang == "fr" ? "Mettre" : "Set";
                val2.name += " {V[";
                for (i = 0; i < blockscount; i++)
                {
                    if (i > 0) val2.name += ";";
                    val2.name += piS._iVis[i].name;
                }
                val2.name += "]:";
                val2.name += piS._iVis[0].name;
                val2.name += "} ";
                val2.name += language.newlang == "fr" ? "à" : "to";
                val2.name += " {V:0}";
                val2.pcolor = 0x104080;
                val2.fcolor = 0x1A8CFF;
                val2.cat = cat;
                val2.before = -1;
                val2.valueof = -1;
                val2.posvalueof = -1;
                val2.x = 0;
                val2.y = 0;
                val2.values = new List<string>();
                val2.valuesblock = new List<int>();
                val2.valueoflevel = -1;
                val2.enclosedlevel = -1;
                val2.cx = 0;
                val2.cy = 0;
                val2.beforearea = 0;
                val2.after = -1; val2.after2 = -1; val2.after3 = -1;
                val2.area2x = 0;
                val2.area2y = 0;
                val2.area3x = 0;
                val2.area3y = 0;
                val2.dontdraw = 0;
                val2.preview = 0;
                val2.stat = 0;
                val2.next = 0;
                val2.time = 0.0;
                val2.curtime = 0.0;
                val2.pcvalues = new List<double>();
                val2.isnum = new List<int>();
                val2.pccvalues = new List<int>();
                val2.varindex = new List<int>();
                val2.obj = null;
                val2.extradata = 0;
                val2.extrastatus = 0;
                val2.id = 0x10000000 + 0;
                val2.type = bt.regular;
                val2.lastdebuginfos = "";
                iSis.Add(val2);

                //update already changed blocks
                blockscount = piS._iSis.Count;
                // Set blocks already placed in the program share id 0x10000000, so their label is
                // refreshed to list the current variables.
                for (i = 0; i < blockscount; i++)
                {
                    if (piS._iSis[i].id == 0x10000000)
                    {
                        _iSi val3 = piS._iSis[i];
                        val3.name = val2.name;
                        piS._iSis[i] = val3;
                    }
                }
                recalcversion = 1;
            }
        }
        return (recalcversion);
    }

    /// <summary>
    /// Palette block templates filled by iS_parseblockdef; iS_renderpalette also appends and
    /// removes variable blocks here.
    /// </summary>
    public static List<_iSi> iSis = new List<_iSi>();

    /// <summary>
    /// Parses the category text, with a variables category of hexadecimal id 1000 (4096) appended,
    /// then the block text. Returns 0, -1 if categories failed or -2 if blocks failed, logging the
    /// parser's error code.
    /// </summary>
    public static int init(string cats, string blocks)
    {
        // The appended line is joined with '\r\n', so cats must not already end in a line break,
        // or an empty line would fail the category parse.
        cats = cats + "\r\n" + language.gettranslation("Variables") + "#1000#1a8cff";
        int e = iS_parsecatsdef(cats);
        if (e < 0)
        {
            Debug.LogError("iScratch: error " + e.ToString() + " parsing categories definitions");
            return (-1);
        }
        e = iS_parseblockdef(blocks);
        if (e < 0)
        {
            Debug.LogError("iScratch: error " + e.ToString() + " parsing blocks definitions");
            return (-2);
        }
        return (0);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
