/*
 * Shows user text on a TextMesh in a chosen color, edited through an input field and a color
 * picker. Edits set thetext and textdirty, and FixedUpdate applies them through
 * talsaromain.tolanguagespecific2; uidirty makes it copy the color and text back into the panel.
 * msystem calls save, load and clone to persist the text and color or to copy them from another
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SixThreeZero.UI;

public class text3d : MonoBehaviour
{

    private msystem M;

    string thetext = "";
    bool textdirty = false;

    public GameObject anytime;

    bool uidirty = false;
    public Image textcolor;
    public TextMesh TM=null;
    public InputField IF;


    public void show(bool show)
    {
        TM.gameObject.SetActive(show);
    }

    private void Start()
    {
        uidirty = true;
        M = GetComponent<msystem>();
        if (M)
        {
            M.externload += new msystem.is_externload(load);
            M.externsave += new msystem.is_externsave(save);
            M.externclone += new msystem.is_externclone(clone);
        }

        
    }

    Color32 saveColor;

    /// <summary>
    /// Picker commit: keeps the color, marks the scene as changed and re-enables the interaction
    /// that setbodycolor disabled.
    /// </summary>
    public void OnColorChanged(Color32 col)
    {
        TM.color = col;

        talsaromain.scenechanged = true;

        talsaromain.pleaseenableinteract = true;
    }

    /// <summary>
    /// Live preview while the picker is open; nothing is recorded.
    /// </summary>
    public void OnColorChange(Color32 col)
    {
        TM.color = col;
    }

    /// <summary>
    /// Restores the color saved when the picker opened and re-enables interaction.
    /// </summary>
    public void OnColorCancel()
    {
        TM.color = saveColor;

        talsaromain.pleaseenableinteract = true;
        
    }

    /// <summary>
    /// Remembers the current color for cancel, blocks other interaction and opens the picker with
    /// the commit, preview and cancel callbacks.
    /// </summary>
    public void setbodycolor()
    {
        saveColor = TM.color;
        talsaromain.pleasedisableinteract = true;
        UI_ColorPicker.Display(saveColor, true, false, OnColorChanged, OnColorChange, OnColorCancel);


    }
   
    public void settext()
    {
        thetext = IF.text;
        textdirty = true;
    }

    void FixedUpdate()
    {
        if (textdirty)
        {
            textdirty = false;
            TM.text = talsaromain.tolanguagespecific2(thetext);
        }

        if (uidirty)
        {
            textcolor.color = TM.color;
            IF.text = thetext;
            
            uidirty = false;
        }
    }


    void Update()
    {
    }


    public bool save(ref byte[] buff)
    {
        // The leading length is 4 + 4 + 2 bytes per character, e.g. 18 for a 5-character text, and
        // is followed by the color and the text.
        talsaromain.push(ref buff, 4+4+thetext.Length*sizeof(char));
        
        Color32 c = TM.color;
        talsaromain.push(ref buff, c);
        talsaromain.push(ref buff, thetext);
        return true;


    }


    /// <summary>
    /// Reads the color, then the text, from pos. Returns false if either read fails; the color is
    /// already applied when only the text fails.
    /// </summary>
    public bool load(ref byte[] buff, ref int pos)
    {

        Color32 c = new Color32(0,0,0,0);
        if (talsaromain.pop(ref buff, ref pos, ref c))
        {
            TM.color = c;

            string str = "";
            if (talsaromain.pop(ref buff, ref pos, ref str))
            {
                thetext = str;
                textdirty = true;
                uidirty = true;
                return true;
            }

        }

        return false;

    }

    /// <summary>
    /// Copies color and text from m's text3d, and the dirty flags make FixedUpdate rebuild the mesh
    /// text and the panel.
    /// </summary>
    public void clone(msystem m)
    {
        TM.color = m.gameObject.GetComponent<text3d>().TM.color;
        thetext = m.gameObject.GetComponent<text3d>().thetext;
        textdirty = true;
        uidirty = true;

    }


}
