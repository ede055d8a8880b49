/*
 * Lets the user recolor a strip's material with a color picker and mirrors the color on a UI
 * image. It joins msystem's load, save and clone events so the color is saved, restored and
 * copied.
 */
using UnityEngine;
using UnityEngine.UI;

public class strip : MonoBehaviour
{
    public Image bodycolor;
    bool uidirty;
    bool run;
    Color32 saveColor;
    msystem M;
    bool manual = false;

    /// <summary>
    /// Confirmation from the picker: applies the color, marks the scene changed and re-enables the
    /// interaction that setbodycolor switched off.
    /// </summary>
    public void OnColorChanged(Color32 col)
    {
        dosetbodycolor(col);
        talsaromain.scenechanged = true;
        talsaromain.pleaseenableinteract = true;
    }

    /// <summary>
    /// Preview during picking; nothing is marked changed.
    /// </summary>
    public void OnColorChange(Color32 col)
    {
        dosetbodycolor(col);
    }
    /// <summary>
    /// Puts back the color captured when the picker opened.
    /// </summary>
    public void OnColorCancel()
    {
        dosetbodycolor(this.saveColor);
        talsaromain.pleaseenableinteract = true;
    }

    public void setbodycolor()
    {

        saveColor = getbodycolor();
        talsaromain.pleasedisableinteract = true;
        SixThreeZero.UI.UI_ColorPicker.Display(saveColor, true, false, OnColorChanged, OnColorChange, OnColorCancel);
    }
    private Color32 getbodycolor()
    {
        Renderer R = GetComponent<Renderer>();
        Color32 col = (Color32)R.material.GetColor("_Color");
        return col;
    }

    /// <summary>
    /// Pushes 4 and then the color; load pops only the color from pos.
    /// </summary>
    public bool save(ref byte[] buff)
    {
        talsaromain.push(ref buff, 4);
        Color32 col = getbodycolor();
        talsaromain.push(ref buff, col);
        return true;
    }

    private void dosetbodycolor(Color32 col)
    {
        uidirty = true;
        Renderer R = GetComponent<Renderer>();
        talsaromain.applymatcol(R.material, col);

    }

    /// <summary>
    /// On a failed pop the color is left untouched and false is returned.
    /// </summary>
    public bool load(ref byte[] buff, ref int pos)
    {
        Color32 col=new Color32(0, 0, 0, 0);
        if (talsaromain.pop(ref buff, ref pos, ref col))
        {
            dosetbodycolor(col);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Takes the color from the strip component of the msystem being cloned.
    /// </summary>
    public void clone(msystem m)
    {
        dosetbodycolor(m.gameObject.GetComponent<strip>().getbodycolor());
        uidirty = true;

    }
    /// <summary>
    /// Event hooks are added only when an msystem component is present.
    /// </summary>
    void Start()
    {
        uidirty = true;
        M = base.gameObject.GetComponent<msystem>();
        if (M)
        {
            M.externload += new msystem.is_externload(load);
            M.externsave += new msystem.is_externsave(save);
            M.externclone += new msystem.is_externclone(clone);
        }


    }

    // Update is called once per frame
    void Update()
    {
        // uidirty limits the swatch refresh to once after each change.
        if (uidirty)
        {
            this.bodycolor.color = (Color)getbodycolor();
            uidirty = false;
        }
    }

}
