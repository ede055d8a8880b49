/*
 * Provides keyword autocompletion and syntax coloring for a TMP input field that holds program
 * text. Update does work only while the progchanged countdown lasts or while an arrow, Escape,
 * Enter or Tab key is held. In a working frame it rebuilds the colored copy in syntaxhl, reads the
 * word to the left of the caret, filters the static words table by that prefix and shows the
 * matches in a popup placed at the word. Arrow keys move the selection, Escape dismisses the popup
 * for the current word, and Enter replaces the typed prefix with the chosen entry by replaying
 * keyboard events into the field. postocp and cptopos convert between text offsets and column/line
 * positions, and both split the current text again on each call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;

public class completion : MonoBehaviour
{
    /// <summary>
    /// Indices of keyword/help pairs in words, ordered by keyword length with the longest first.
    /// Update fills this lazily, and init clears it so the order is rebuilt.
    /// </summary>
    List<int> wordsbylength = new List<int>();
    /// <summary>
    /// Flat pairs: an even index holds a keyword and the following odd index holds the help text
    /// shown while that keyword is selected.
    /// </summary>
    public static string[] words;
    List<string> curkeywords;
    /// <summary>
    /// Index of the highlighted entry within curkeywords. The arrow handling keeps it between 0 and
    /// nkw-1, and it is reset to 0 whenever the match list changes.
    /// </summary>
    int compos;
    int nkw;
    public GameObject completionwindow;
    public TMP_Text complist;
    public TMP_Text help;
    /// <summary>
    /// True while the popup is showing; the arrow and Enter keys act on the list only when this is
    /// set.
    /// </summary>
    public static bool complistison;
    string lastprog;
	string keyw = "";
    RectTransform lastrecttransform;
    int lastcaretpos;
    int posxstartkeyword, posystartkeyword;
    /// <summary>
    /// Text offset of a word whose popup was dismissed with Escape. While the caret's word still
    /// starts at this offset, no popup is rebuilt; -1 means no word is suppressed.
    /// </summary>
    int dontshowforthispos = -1;
    /// <summary>
    /// Plain match list from the previous pass, compared with the new one to decide whether the
    /// selection goes back to the top.
    /// </summary>
    string lastbrutlist;
    /// <summary>
    /// Edge flags so that a held arrow key moves the selection only once per press.
    /// </summary>
    bool updown;
    bool downdown;
    bool tabdown;
    /// <summary>
    /// Set through hidew. While it is true, each working frame hides the popup and skips all other
    /// work until init clears it.
    /// </summary>
    static bool shide;
    /// <summary>
    /// Frame countdown. When no navigation key is held, Update works only while this is above zero
    /// and uses up one per frame.
    /// </summary>
    public static int progchanged;
    public static bool pleaseinit;
   
    
    public void init()
    {
        shide = false;
        wordsbylength = new List<int>();
    }

    void Start()
    {
        init();
    }
    
    /// <summary>
    /// Text offsets of letters that must be uppercase after an Enter completion; the next working
    /// frame applies them and empties the list.
    /// </summary>
    List<int> pleaseupper = new List<int>();
    
    public TMP_InputField prog,syntaxhl;

    /// <summary>
    /// Converts a column and line into an offset in prog.text by adding each earlier line's length
    /// plus one for its newline. Returns -1 when the line does not exist or the column is past the
    /// line end; a column equal to the line length is allowed and points at the newline. Example:
    /// for "ab\ncd", x=1 and y=1 give 3+1=4, which is the 'd'.
    /// </summary>
    int postocp(int x, int y)
    {
        int i = 0, j = 0, p = 0;
        string[] ss = prog.text.Split('\n');
        while(j<y && j<ss.Length)
        {
            p += ss[j].Length+1;
            j++;
        }
        if (j != y)
            return -1;
        if (x > ss[j].Length)
            return -1;
        p += x;
        return (p);
    }
    
    char getcharat(int x, int y)
    {
        // Character 0 stands for a position outside the text.
        char c = (char)0;
        int p = postocp(x, y);
        if (p >= 0)
        {
            c = prog.text[p];
        }
        return (c);
    }

    void setcharat(int x, int y, char newc)
    {
        int p = postocp(x, y);
        if (p >= 0)
        {
            prog.text = prog.text.Substring(0, p) + newc + prog.text.Substring(p+1);
        }

    }
    void inscharat(int x, int y, char newc)
    {
        int p = postocp(x, y);
        if (p >= 0)
        {
            // Unlike setcharat, this inserts before position p and keeps the character already
            // there.
            prog.text = prog.text.Substring(0, p) + newc + prog.text.Substring(p);
        }

    }

    void cptopos(int cp, out int x, out int y)
    {
        string[] ss = prog.text.Split('\n');
        x = 0; 
        y = 0;
        while (y < ss.Length && cp > ss[y].Length)
        {
            cp -= ss[y].Length + 1;
            y++;
        }
        if (y >= ss.Length)
        {

        }
        else if (cp > ss[y].Length)
        {
            x = 0;
            y = 0;
        }
        else
        {
            x = cp;
        }
        
    }

    public static void hidew()
    {
        shide = true;
    }

    /// <summary>
    /// Builds a TextMeshPro rich-text copy of prog.text one position at a time. At each position
    /// the keywords are tried longest first, so a longer keyword wins over one that is its prefix.
    /// A match outside strings and comments is emitted whole in green and the loop jumps past it;
    /// otherwise the single character is wrapped in a color for digits, identifier characters,
    /// string contents or comments.
    /// </summary>
    string tosyntaxrtf(string s)
    {
        bool instr = false;
        string r = "";
        bool incomment = false;
        bool inquote = false;
        for (int lg = 0; lg < prog.text.Length; lg++)
        {
            // A double quote toggles inquote unless inside a comment, and a '#' outside quotes
            // starts a comment that runs to the next newline.
            if (!incomment && prog.text[lg] == '"') inquote = !inquote;
            if (!inquote && prog.text[lg] == '#') incomment = true;
            if (incomment && prog.text[lg] == '\n') incomment = false;
            int i;
            for (i = 0; i < wordsbylength.Count; i++)
            {
                string wd = "";
                int j;
                // Only the leading run of letters, digits, '.' and '_' of a keyword is matched, so
                // anything stored after that run is not searched for.
                for (j = 0; j < words[2 * wordsbylength[i]].Length; j++)
                {
                    if ("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ._".IndexOf(words[2 * wordsbylength[i]][j]) < 0)
                        break;
                    wd += words[2 * wordsbylength[i]][j];
                }
                int l = wd.Length;
                if (prog.text.Length - lg >= l && wd == prog.text.Substring(lg, l))
                {
                    if (!instr && !incomment)
                    {
                        r += "<color=#006000ff>";
                        r += wd;
                        r += "</color>";
                        lg += l - 1;
                    }
                    break;
                }
            }
            // Reached when no keyword matched at this position, or when inside a quote or comment,
            // where the character is always emitted on its own.
            if (i == wordsbylength.Count || incomment || inquote)
            {
                bool b1 = false, b3 = false;
                if (!instr)
                {
                    if ("0123456789".IndexOf(prog.text[lg]) >= 0)
                    {
                        b1 = true;
                    }
                    else if ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ._".IndexOf(prog.text[lg]) >= 0)
                    {
                        b3 = true;
                    }
                }
                bool b = false;
                // A quote that closes the string clears instr and sets b, so the opening-quote
                // check below does not start a new string on the same character.
                if (instr && prog.text[lg] == '"')
	            {
                    instr = false;
                    b = true;
                }
                bool fb = false;
                if (!incomment)
                {
                    if (instr)
                    {
                        r +="<color=#000000ff>";
                        fb = true;
                    }
                    if (b1)
                    {
                        r +="<color=#c06000ff>";
                        fb = true;
                    }
                    if (b3)
                    {
                        r +="<color=#8000ffff>";
                        fb = true;
                    }
                    if (!b && !instr && prog.text[lg] == '"')
                    {
                        instr = true;
                    }
                }
                else
                {
                    r += "<color=#404000ff>";
                    fb = true;
                }

                r += prog.text[lg];
                if (fb)
                {
                    r += "</color>";
                }
            }
        }
        return (r);
    }

    void Update()
    {
        if (pleaseinit)
        {
            pleaseinit = false;
            init();
        }
        // With no navigation key held, the arrow edge flags are cleared and the frame continues
        // only while the progchanged countdown lasts.
        if(!Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.UpArrow) && !Input.GetKey(KeyCode.Escape) && !Input.GetKey(KeyCode.Return) && !Input.GetKey(KeyCode.KeypadEnter) && !Input.GetKey(KeyCode.Tab))
        {
            downdown = false;
            updown = false;
            if (progchanged == 0) return;
            progchanged--;
        }

        int x2, x1, y1;
		// Bubble sort of the pair indices by descending keyword length, done once words is
		// available.
		if (wordsbylength.Count == 0 && words!=null)
        {
            for (int i = 0; i < words.GetLength(0) / 2; i++)
            {
                wordsbylength.Add(i);
            }
            bool swapped = true;
            while (swapped)
            {
                swapped = false;
                for (int i = 0; i < wordsbylength.Count - 1; i++)
                {
                    if (words[2 * wordsbylength[i]].Length < words[2 * wordsbylength[i + 1]].Length)
                    {
                        int aux = wordsbylength[i];
                        wordsbylength[i] = wordsbylength[i + 1];
                        wordsbylength[i + 1] = aux;
                        swapped = true;
                    }
                }
            }
        }
        if (shide)
        {
            if (completionwindow)
                completionwindow.SetActive(false);
            complistison = false;
            return;
        }
        if (syntaxhl)
        {
            // The overlay field gets the colored text and the same text-rect offsets, so it
            // scrolls in step with prog.
            syntaxhl.text = tosyntaxrtf(prog.text);
            syntaxhl.textComponent.GetComponent<RectTransform>().offsetMin = prog.textComponent.GetComponent<RectTransform>().offsetMin;
            syntaxhl.textComponent.GetComponent<RectTransform>().offsetMax = prog.textComponent.GetComponent<RectTransform>().offsetMax;
        }
		if (help) help.text = "";
        // Uppercase pass for the letters typed by the previous Enter completion. Afterwards the
        // text rect and caret rect are reset to zero offsets.
        if (pleaseupper.Count > 0)
        {
            for (int i = 0; i < pleaseupper.Count; i++)
            {
                prog.text = prog.text.Substring(0, pleaseupper[i]) + prog.text.Substring(pleaseupper[i], 1).ToUpper() + prog.text.Substring(pleaseupper[i] + 1);
            }
            pleaseupper = new List<int>();
            prog.textComponent.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            prog.textComponent.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
            GameObject g = null;
            if (prog.transform.GetChild(0).Find("prog Input Caret"))
                g = prog.transform.GetChild(0).Find("prog Input Caret").gameObject;
            if (g)
            {
                g.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                g.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
            }
        }
		if (complist) complist.text = "";
        // Escape hides the popup and records the start offset of the current word, so that word
        // does not reopen the popup.
        if (Input.GetKey(KeyCode.Escape))
        {
            if (completionwindow) completionwindow.SetActive(false);
            complistison = false;
            dontshowforthispos = postocp(posxstartkeyword, posystartkeyword);
            prog.ActivateInputField();
            return;
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            if (complistison)
            {
                // The input field has already moved the caret for the arrow key; restoring the
                // saved position keeps the caret at the word while the selection moves.
                prog.caretPosition = lastcaretpos;
                if (!downdown)
                {
                    if (compos < nkw - 1) compos++;
                    downdown = true;
                }
            }
        }
        else downdown = false;
        if (Input.GetKey(KeyCode.UpArrow))
        {
            if (complistison)
            {
                prog.caretPosition = lastcaretpos;
                if (!updown)
                {
                    if (compos > 0) compos--;
                }
                updown = true;
            }
        }
        else updown = false;
        // Enter completion: the text and caret go back to the snapshot from the last frame before
        // Enter. The typed prefix is then erased with backspace events and the chosen keyword is
        // typed one key event at a time. Uppercase letters are queued in pleaseupper at the
        // offsets they will occupy. Update returns whenever Enter is held, whether or not the list
        // is showing.
        if (Input.GetKey(KeyCode.KeypadEnter) || Input.GetKey(KeyCode.Return))
        {
            if (complistison)
            {
                iseditor.disablescriptwarning = 1;
                prog.text = lastprog;
                prog.caretPosition = lastcaretpos;
                for (int i = 0, j = keyw.Length; i < j; i++)
                {
                    prog.ProcessEvent(Event.KeyboardEvent("backspace"));
                }
                for (int i = 0, j = curkeywords[compos].Length; i < j; i++)
                {
                    string s = curkeywords[compos].Substring(i, 1);
                    if (s[0] >= 'A' && s[0] <= 'Z')
                    {
                        pleaseupper.Add(postocp(posxstartkeyword + i, posystartkeyword));
                    }
                    prog.ProcessEvent(Event.KeyboardEvent(s));
                }
                prog.ForceLabelUpdate();
                complist.text = "";
                if (completionwindow) completionwindow.SetActive(false);
                complistison = false;
            }

            return;
        }
        keyw = "";

        // Snapshot used to undo what the field does with the Enter key and to restore the caret on
        // arrow keys.
        lastprog = prog.text;
        lastcaretpos = prog.caretPosition;
        lastrecttransform = prog.textComponent.GetComponent<RectTransform>();
        x1 = 0;
        y1 = 0;
        cptopos(prog.caretPosition, out x1, out y1);
        posystartkeyword = y1;
        // Walks left from the caret over letters and '.', building keyw and its start column.
        // Example: on the line "x = pri" with the caret at column 7, keyw is "pri" and it starts
        // at column 4. Digits and '_' end this scan, unlike in tosyntaxrtf.
        x2 = x1 - 1;
        for (; x2 >= 0; x2--)
        {
            char c = getcharat(x2, y1);
            if ("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz.".IndexOf(c) >= 0)
            {
                posxstartkeyword = x2;
                keyw = c + keyw;
            }
            else
            {
                break;
            }
        }
        if (dontshowforthispos == postocp(posxstartkeyword, y1))
        {
            return;
        }
        dontshowforthispos = -1;
        curkeywords = new List<string>();
        // Collects every keyword that starts with keyw, ignoring case. s is the rich-text list
        // with the selected entry in green, and s2 is the same list without tags.
        if (keyw.Length > 0 && words != null)
        {
            string s = "";
            int ld = words.Length / 2;
            int j = keyw.Length;
            int nkwx = 0;
            string s2 = "";

            for (int i = 0; i < ld; i++)
            {
                if (words[2 * i].Length >= j && String.Equals(keyw, words[2 * i].Substring(0, j), StringComparison.CurrentCultureIgnoreCase))
                {
                    // An exact, case-sensitive match means the word is already complete, so the
                    // popup closes.
                    if (words[2 * i] == keyw)
                    {
                        if (completionwindow) completionwindow.SetActive(false);
                        complistison = false;
                        return;
                    }
                    if (compos == nkwx)
					{
						if (help) help.text = words[2*i+1];
						s += "<color=#00c000ff>";
					}
                    s += words[2 * i];
                    s2 += words[2 * i];
                    curkeywords.Add(words[2 * i]);
                    if (compos == nkwx)
                    {
                        s += "</color>";
                    }
                    s2 += "\n";
                    s += "\n";
                    nkwx++;
                }
            }
            nkw = nkwx;
            if (s.Length > 0)
            {
                complist.text = s;
                if (lastbrutlist != s2)
                {
                    compos = 0;
                }
            }
            lastbrutlist = s2;
        }
        // Shows the popup when it has entries, unless an arrow key is held while it is hidden. It
        // is positioned only when it turns on, from the bottom-left corner of the word's first
        // character shifted by fixed offsets and the text rect's vertical offset, so it stays in
        // place while the word grows.
        if ((completionwindow.activeInHierarchy || (!Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.UpArrow))) &&  complist != null && complist.text.Length > 0)
        {
            if (!complistison)
            {
                int p = postocp(posxstartkeyword, y1);
                if (p >= 0)
                {
                    float x = prog.textComponent.textInfo.characterInfo[p].bottomLeft.x;
                    float y = prog.textComponent.textInfo.characterInfo[p].bottomLeft.y;
                    float offx = 250;
                    float offy = 200;
                    if (completionwindow) completionwindow.GetComponent<RectTransform>().localPosition = new Vector3(x + offx, y - offy/2 + prog.textComponent.GetComponent<RectTransform>().offsetMin.y, 0);
                    if (completionwindow)
                    {
                        completionwindow.SetActive(true);
                    }
                    complistison = true;
                }
            }
        }
        else
        {
            if (completionwindow) completionwindow.SetActive(false);
            complistison = false;
        }        
    }
    
    
    public void progchange()
    {
    }
    

}
