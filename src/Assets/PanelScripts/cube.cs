/*
 * Keeps a body colour on this object's renderer material and shows it in a UI image. The colour is
 * edited through a colour picker and is saved, loaded and cloned through hooks registered on
 * msystem. Every colour change sets uidirty, and the next Update copies the material colour into
 * the image. Opening the picker disables interaction on talsaromain. Committing or cancelling
 * turns it back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class cube : MonoBehaviour {

    public Image bodycolor;
    bool uidirty = false;

    bool run = false;

    /// <summary>
    /// Colour before the picker opened, restored on cancel.
    /// </summary>
    Color32 saveColor;

    bool manual = false;

    msystem M;


    /// <summary>
    /// Final commit from the picker. Marks the scene changed, which the live preview callback does
    /// not.
    /// </summary>
    public void OnColorChanged(Color32 col)
    {
        dosetbodycolor(col);
        talsaromain.scenechanged = true;
        talsaromain.pleaseenableinteract = true;
    }

    public void OnColorChange(Color32 col)
    {
        dosetbodycolor(col);
    }

    public void OnColorCancel()
    {
        dosetbodycolor(saveColor);
        talsaromain.pleaseenableinteract = true;
    }


    public void setbodycolor()
    {
        saveColor = getbodycolor();
        talsaromain.pleasedisableinteract = true;
        SixThreeZero.UI.UI_ColorPicker.Display(
            saveColor,
            true,
            false,
            OnColorChanged,
            OnColorChange,
            OnColorCancel);

    }

    private Color32 getbodycolor()
    {
        Renderer birend = this.GetComponent<Renderer>();
        Color32 c = (Color32)birend.material.GetColor("_Color");
        return c;
    }

    /// <summary>
    /// Writes the value 4, then the colour. Always returns true.
    /// </summary>
    public bool save(ref byte [] buff)
    {

        talsaromain.push(ref buff, 4);

        Color32 co = getbodycolor();
        talsaromain.push(ref buff, co);


        return true;

    }

    void dosetbodycolor(Color32 col)
    {
        uidirty = true;
        Renderer birend = GetComponent<Renderer>();
        talsaromain.applymatcol(birend.material, col);
    }

    /// <summary>
    /// If the pop fails, returns false and leaves the colour unchanged.
    /// </summary>
    public bool load(ref byte[] buff, ref int pos)
    {
        Color32 c = new Color32(0, 0, 0, 0);

        if (talsaromain.pop(ref buff, ref pos, ref c))
        {
            dosetbodycolor(c);

            return true;
        }
        else return false;


    }

    /// <summary>
    /// Copies the body colour from m's cube component.
    /// </summary>
    public void clone(msystem m)
    {
        dosetbodycolor(m.gameObject.GetComponent<cube>().getbodycolor());
        uidirty = true;

    }

    // Use this for initialization
    void Start () {
        uidirty = true;
        M = this.gameObject.GetComponent<msystem>();
        if (M)
        {
            M.externload += new msystem.is_externload(this.load);
            M.externsave += new msystem.is_externsave(this.save);
            M.externclone += new msystem.is_externclone(this.clone);
        }


    }


    // Update is called once per frame
    void Update () {
        if(uidirty)
        {

            bodycolor.color = getbodycolor();
            uidirty = false;
        }

       
       
        

    }
}
