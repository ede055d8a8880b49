/*
 * Drives an RGB LED sub-part: the colour held in ledcolor is shown on the material of the led
 * renderer (_Color and _EmissionColor) and, when present, on the volumetric beam vl. Start hooks
 * lifecycle callbacks onto the msubsystem in mbs, and Update hooks the programming and UI
 * callbacks onto the root object's substub once it exists. Programs set the colour through a block
 * with three percentage inputs or a Python setcolor(r, g, b) call. Both paths clamp each value to
 * 0–100 and divide it by 100 before storing it in ledcolor, and sim then displays it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VLB;
using PythonSharp.Language;

public class subledrgb : MonoBehaviour, IFunction
{
    public msubsystem		mbs;
    public GameObject		root;
    /// <summary>
    /// Color32 holds bytes 0–255; the 0–1 Color values assigned elsewhere are converted into it.
    /// </summary>
    public Color32          ledcolor;
    public Slider           SLR;
    public Slider           SLG;
    public Slider           SLB;

    /// <summary>
    /// Only name, visibility and transform properties; Start sets each entry's go to this object.
    /// </summary>
    private props.prop[] props = {
new props.prop() { type=typeof(misubdevice), propertyname="subdevicename", name_fr="Nom", name_en="Name", prefabindex=3, linkedpropindex =-1},
new props.prop() { type=typeof(msubsystem), propertyname="visibility", name_fr="Visible", name_en="Visible", prefabindex=2, special=0, linkedpropindex =0},
new props.prop() { type=typeof(UnityEngine.Transform), propertyname="localPosition", name_fr="Position (m)", name_en="Position (m)", prefabindex=0, linkedpropindex =-1},
new props.prop() { type=typeof(UnityEngine.Transform), propertyname="localRotation", name_fr="Rotation (degrés)", name_en="Rotation (degrees)", prefabindex=0, linkedpropindex =-1},
new props.prop() { type=typeof(UnityEngine.Transform), propertyname="localScale", name_fr="Echelle", name_en="Scale", prefabindex=0, special=1, linkedpropindex =3},
new props.prop() { type=typeof(UnityEngine.Transform), propertyname="localScale", name_fr="Dimension (m)", name_en="Size (m)", prefabindex=0, special=3, linkedpropindex =2}
};

    private props.prop[]  getprops()
    {
        return props;
    }

    /// <summary>
    /// Forces full alpha on the stored colour, blacks out the beam and the material, and destroys
    /// the second child when there are exactly two children.
    /// </summary>
    private void    initialize()
    {
        if (ledcolor.a != 255)
            ledcolor.a = 255;
        if (vl)
            vl.color = Color.black;
        led.material.SetColor("_EmissionColor", Color.black);
        led.material.SetColor("_Color", Color.black);
        if (gameObject.transform.childCount==2)
        {
            Destroy(gameObject.transform.GetChild(1).gameObject);
        }
    }

    /// <summary>
    /// Pushes ledcolor to the beam, if there is one, and to both material colours.
    /// </summary>
    private void    refresh()
    {
        if (vl)
            vl.color = ledcolor;
        led.material.SetColor("_Color", ledcolor);
        led.material.SetColor("_EmissionColor", ledcolor);
    }
    /// <summary>
    /// Each run starts from a dark LED.
    /// </summary>
    private void    play()
    {
        ledcolor = Color.black;
        refresh ();
    }

    /// <summary>
    /// Darkens the stored colour, the beam and the material at once, without waiting for refresh.
    /// </summary>
    private void    stop()
    {
        ledcolor = Color.black;
        if (vl)
            vl.color = Color.black;
        led.material.SetColor("_EmissionColor", Color.black);
        led.material.SetColor("_Color", Color.black);
    }

    /// <summary>
    /// Nothing to prepare; spawned still calls it.
    /// </summary>
    private void    coldstart()
    {

    }

    private static Type[] componentstobesaved =
    {
        typeof(midevice),
        typeof(misubdevice),
        typeof(msubsystem),
        typeof(UnityEngine.Transform),
        typeof(UnityEngine.MeshFilter),
        typeof(UnityEngine.MeshCollider)
    };
    /// <summary>
    /// Returns -1 with a translated message when there is no parent or the parent has no Rigidbody;
    /// otherwise it returns 0.
    /// </summary>
    private int      spawned(out string error)
    {
        if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
        {
            error = language.gettranslation("Une led doit avoir un objet parent");
            return -1;
        }
        else
        {
            coldstart ();
            error = "";
            return 0;
        }
    }

    /// <summary>
    /// Id of this part's block, set in getscratchblockandcats and matched in externcycle.
    /// </summary>
    private int      scratchblockid;
    /// <summary>
    /// Handles only this part's block: it chains to next, then evaluates inputs 1, 3 and 5 as red,
    /// green and blue percentages. The (int) cast truncates each value, and each is clamped to
    /// 0–100; for example 150, 50 and -5 become 100, 50 and 0. The stat is reset, and the colour is
    /// then stored for sim to display.
    /// </summary>
    private void     externcycle(interpretor INTER, uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
    {
        if (id == scratchblockid)
        {
            if (next != -1)
                tobeactivated = next;
            int v = (int)INTER.computevalue(ref piS, (uint)count, 1);
            if (v > 100)
                v = 100;
            if (v < 0)
                v = 0;
            int vg= (int)INTER.computevalue(ref piS, (uint)count, 3);
            if (vg > 100)
                vg = 100;
            if (vg < 0)
                vg = 0;
            int vd= (int)INTER.computevalue(ref piS, (uint)count, 5);
            if (vd > 100)
                vd = 100;
            if (vd < 0)
                vd = 0;

            iscratch._iSi ln = piS._iSis[count];
            INTER.setstat(ref ln.stat, 0);
            piS._iSis[count] = ln;

            ledcolor = new Color(v/100f, vg/100f, vd/100f);
        }
    }

    /// <summary>
    /// Unlike the rotation part, this block is always added. It is one CRLF-separated line in the
    /// form regular#2#&lt;hex id&gt;#&lt;text&gt;#&lt;colour&gt;#&lt;colour&gt;, and blkids is
    /// advanced by one for the next part.
    /// </summary>
    private void     getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
    {
        misubdevice	misd = GetComponent<misubdevice>();

        if (blks.Length > 0)
            blks += "\r\n";
        blks += "regular#2#" + blkids.ToString("x") + "#";
        blks += language.gettranslation("Défini la couleur") + " ";
        if (misd != null && misd.subdevicename != null && misd.subdevicename.Length > 0)
        {
            if (misd.subdevicename != "")
            {
                blks += " " + language.gettranslation("pour") + " ";
                blks += talsaromain.tolanguagespecific2(misd.subdevicename);
            }
        }
        // The three {V:100} slots are the inputs evaluated as 1, 3 and 5 in externcycle.
        blks += " " + language.gettranslation("Rouge {V:100}%, Vert {V:100}%, Bleu {V:100}%");
        blks += "#f06080#f0bfff";
        scratchblockid = blkids;
        blkids++;
    }

    /// <summary>
    /// Appends the usage hint; for devicename "lamp" and no sub-name, it reads "#
    /// lamp.setcolor(&lt;red&gt;,&lt;green&gt;,&lt;blue&gt;)".
    /// </summary>
    private void     getstartprog(ref string startprog, string devicename)
    {
        startprog += "# " + devicename + ".";
        misubdevice	misd = GetComponent<misubdevice>();
        if (misd != null && misd.subdevicename != null && misd.subdevicename.Length > 0)
        {
            string s = language.newlang;
            language.newlang = "en";
            startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(misd.subdevicename));
            language.newlang = s;
            startprog += ".";
        }
        startprog += "setcolor";
        startprog += "(<red>,<green>,<blue>)\n";
    }

    private string   fname;
    private string   fname2;
    private PythonSharp.Machine  machine;

    /// <summary>
    /// Registers fname (underscore form, such as "lamp_setcolor") in the machine environment with
    /// this object as the handler, and keeps fname2 (dot form) for getrkeywords.
    /// </summary>
    private void     addpfunctions(ref PythonSharp.Machine _machine, string devicename)
    {
        fname = "";
        fname2 = "";
        machine = _machine;

        misubdevice	misd = GetComponent<misubdevice>();
        if (misd != null && misd.subdevicename != null && misd.subdevicename.Length > 0)
        {
            string s = language.newlang;
            language.newlang = "en";
            fname += substub.nametopythonclass(talsaromain.tolanguagespecific2(misd.subdevicename));
            language.newlang = s;
            fname2 = fname;

            fname += "_";
            fname2 += ".";
        }
        fname += "setcolor";
        fname2 += "setcolor";
        fname = devicename + "_" + fname;
        fname2 = devicename + "." + fname2;
        machine.environment.SetValue(fname, this);
    }

    private int[]    _importloaded = new int[1];
    private void     importloaded(int pos)
    {
        _importloaded[pos] = 1;
    }

    /// <summary>
    /// Needs exactly three positional arguments and no named ones. Each argument's text goes
    /// through int.TryParse, so "50.5" does not parse and gives 0. Each value is clamped to 0–100
    /// and scaled by 1/100, so (100, 0, 0) gives pure red.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        if (_importloaded[0] == 0)
        {
            throw new PythonSharp.Exceptions.TypeError("no module imported for " + fname);
        }
        if (name == fname)
        {
            if (arguments == null || arguments.Count != 3 || namedArguments != null && namedArguments.Count != 0)
                throw new PythonSharp.Exceptions.TypeError(fname + " expect 3 argument");
            else
            {
                int v=0;
                int.TryParse (arguments[0].ToString(), out v);
                int vg=0;
                int.TryParse (arguments[1].ToString(), out vg);
                int vd=0;
                int.TryParse (arguments[2].ToString(), out vd);
                if (v > 100)
                    v = 100;
                if (v < 0)
                    v = 0;
                if (vg > 100)
                    vg = 100;
                if (vg < 0)
                    vg = 0;
                if (vd > 100)
                    vd = 100;
                if (vd < 0)
                    vd = 0;

                ledcolor = new Color(v/100f, vg/100f, vd/100f);
            }
        }
        return null;
    }



    /// <summary>
    /// Appends an example call, setcolor(100,0,0), and a signature with its help text in the
    /// current language.
    /// </summary>
    private void     getpwords(ref string[] pwords, string devicename)
    {
        string f = devicename + ".";
        misubdevice	misd = GetComponent<misubdevice>();
        if (misd != null && misd.subdevicename != null && misd.subdevicename.Length > 0)
        {
            string s = language.newlang;
            language.newlang = "en";
            f += substub.nametopythonclass(talsaromain.tolanguagespecific2(misd.subdevicename));
            language.newlang = s;
            f += ".";
        }
        f += "setcolor";
        Array.Resize (ref pwords, pwords.Length + 2);
        pwords[pwords.Length - 2] = f + "(100,0,0)";
        if (language.newlang == "fr")
            pwords[pwords.Length - 1] = f + "(<R (de 0 à 100>,G (de 0 à 100), B (de 0 à 100))\nParamètre: défini la couleur de la led par ses trois composantes rouge, vert et bleu";
        else
            pwords[pwords.Length - 1] = f + "(< R(from 0 to 100 >, G(from 0 to 100), B(from 0 to 100))\nArguments: set the led color by defining the 3 components red, green and blue";
    }
    /// <summary>
    /// Depends on fname and fname2 from addpfunctions having been set first.
    /// </summary>
    private void     getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
    {
        Array.Resize(ref rkeywords, rkeywords.Length + 1);
        rkeywords[rkeywords.Length - 1].o = fname2;
        rkeywords[rkeywords.Length - 1].n = fname;
    }
    private int      pleaselinktostub = 0;

    public Renderer led;
    public VLB.VolumetricLightBeam	vl;

    private void     Start()
    {
        landsdef scsv = GetComponent<landsdef>();
        if (scsv)
        {
            scsv.componentstobesaved = componentstobesaved;
        }

        root = gameObject;
        while (root.transform.parent != null)
            root = root.transform.parent.gameObject;
        for (int i = 0; i < props.Length; i++)
            props[i].go = gameObject;
        if (mbs)
        {
            mbs._externspawned += spawned;
            mbs._externcoldstart += coldstart;
            mbs._externgetprops += getprops;
            mbs._externplay += play;
            mbs._externstop += stop;
            mbs._externrefresh += refresh;
            mbs._externinitialize += initialize;
        }
        pleaselinktostub = 1;
    }

    /// <summary>
    /// Darkens only the material; ledcolor and the beam are left unchanged.
    /// </summary>
    private void     simnoprog()
    {
        led.material.SetColor("_Color", Color.black);
        led.material.SetColor("_EmissionColor", Color.black);
    }
    private void     sim()
    {
        if (vl)
            vl.color = ledcolor;
        led.material.SetColor("_Color", ledcolor);
        led.material.SetColor("_EmissionColor", ledcolor);
    }

    /// <summary>
    /// Slider values are used directly as 0–1 colour components on the material; ledcolor is not
    /// changed.
    /// </summary>
    private void     fromuis()
    {
        Color	actlight = new Color(SLR.value, SLG.value, SLB.value);
        led.material.SetColor("_Color", actlight);
        led.material.SetColor("_EmissionColor", actlight);
    }

    private void     touis()
    {

    }

    /// <summary>
    /// Converts the stored bytes to 0–1 slider values (255 becomes 1). The sliders are enabled
    /// while they are set, and then all three take back SLR's previous enabled state.
    /// </summary>
    private void     touis2()
    {
        bool _tmps = SLR.enabled;
        SLR.enabled = true;
        SLG.enabled = true;
        SLB.enabled = true;
        SLR.value = ledcolor.r / 255f;
        SLG.value = ledcolor.g / 255f;
        SLB.value = ledcolor.b / 255f;
        SLR.enabled = _tmps;
        SLG.enabled = _tmps;
        SLB.enabled = _tmps;
    }
    private void     setmanu()
    {
        SLR.enabled = true;
        SLG.enabled = true;
        SLB.enabled = true;
    }
    private void     setauto()
    {
        SLR.enabled = false;
        SLG.enabled = false;
        SLB.enabled = false;
    }
    /// <summary>
    /// Looks up the substub on root every frame until it exists, then hooks the callbacks once.
    /// </summary>
    private void     Update()
    {
        if (pleaselinktostub > 0)
        {
            substub scs = root.GetComponent<substub>();
            if (scs && --pleaselinktostub == 0)
            {
                scs.sgetscratchblockandcats += new substub.ips_getscratchblocksandcats(getscratchblockandcats);
                scs.sexterncycle += new substub.ips_externcycle(externcycle);
                scs.sexternsimnoprog += new substub.ips_externsimnoprog(simnoprog);
                scs.sexternsim += new substub.ips_externsim(sim);
                scs.sgetstartprog += new substub.ips_getstartprog(getstartprog);
                scs.saddpfunctions += new substub.ips_addpfunctions(addpfunctions);
                scs.simportloaded += new substub.ips_importloaded(importloaded);
                scs.sgetpwords += new substub.ips_getpwords(getpwords);
                scs.sgetrkeywords += new substub.ips_getrkeywords(getrkeywords);
                scs.sexterntouis += new substub.ips_externtouis(touis);
                scs.sexterntouis2 += new substub.ips_externtouis2(touis2);
                scs.sexternfromuis += new substub.ips_externfromuis(fromuis);
                scs.ssetauto += new substub.ips_externsetauto(setauto);
                scs.ssetmanu += new substub.ips_externsetmanu(setmanu);
            }
        }
    }
}
