/*
 * Reports whether any msystem object is inside the sensor's trigger, as a boolean for scratch
 * blocks, Python calls and a UI toggle. Enter and exit trigger events add to and remove from the
 * incontact list, and every reader only checks whether that list is empty. Start caches the
 * translated true/false words, records the root object and hooks the lifecycle callbacks into
 * msubsystem. Update waits for the root's substub and then subscribes the scratch, Python and UI
 * callbacks once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class subsensorline : MonoBehaviour, PythonSharp.Language.IFunction
{

    public msubsystem mbs;

    public GameObject root;
    /// <summary>
    /// Hex id of this sensor's block; sdebuginfos and sbvalue respond only when the id matches.
    /// </summary>
    int scratchblockid = 0;

    PythonSharp.Machine machine;
    string fname;
    string fname2;
    /// <summary>
    /// Translated words filled in Start and shown as the debug text.
    /// </summary>
    string _True;
    string _False;
    int pleaselinktostub;
    public UnityEngine.UI.Toggle TG;
    /// <summary>
    /// Property descriptors handed out through getprops; Start sets go on each entry to this
    /// GameObject.
    /// </summary>
    private props.prop[] props = {
        new props.prop(){ type=typeof(misubdevice), propertyname="subdevicename", name_fr="Nom", name_en="Name", prefabindex =3, linkedpropindex =-1
    },

    new props.prop(){ type=typeof(msubsystem), propertyname="visibility", special=0, name_fr="Visible", name_en="Visible", prefabindex =2, linkedpropindex =0
    },

                    new props.prop(){ type=typeof(Transform), propertyname="localPosition", name_fr="Position (m)", name_en="Position (m)", prefabindex =0, linkedpropindex =-1
    },
                    new props.prop(){ type=typeof(Transform), propertyname="localRotation", name_fr="Rotation (degrés)", name_en="Rotation (degrees)", prefabindex =0, linkedpropindex =-1
    },


                    new props.prop(){ type=typeof(Transform), propertyname="localScale", special=1, name_fr="Echelle", name_en="Scale", prefabindex =0, linkedpropindex =3
    },
                    new props.prop(){ type=typeof(Transform), propertyname="localScale", special=3, name_fr="Dimension (m)", name_en="Size (m)", prefabindex =0, linkedpropindex =2
    } };

    private props.prop[] getprops()
    {
        return props;
    }


    void coldstart()
    {
    }

    void play()
    {
    }
    void stop()
    {
    }
    void refresh()
    {
    }
    void initialize()
    {
    }
    /// <summary>
    /// Shows the translated true word while any contact is held, and the false word otherwise.
    /// </summary>
    void sdebuginfos(interpretor INTER, uint id, ref List<iscratch._iSi> piS, uint pos, ref string result)
    {
        if (id == scratchblockid)
        {
            result = (incontact.Count > 0) ? _True : _False;
        }
    }
    /// <summary>
    /// Boolean value of this sensor's block: true while incontact is not empty.
    /// </summary>
    void sbvalue(interpretor INTER, uint id, ref iscratch._iS piS, ref bool v, uint pos, uint valuepos)
    {
        if (id == scratchblockid)
        {
            v = (incontact.Count > 0) ? true : false;
        }
    }
    /// <summary>
    /// Fails with -1 and a translated message unless the parent has a Rigidbody; otherwise it runs
    /// coldstart and returns 0.
    /// </summary>
    int spawned(out string error)
    {
        if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
        {
            error = language.gettranslation("Un capteur doit avoir un objet parent");
            return -1;
        }
        else
        {
            coldstart();
            error = "";
            return 0;
        }
    }
    /// <summary>
    /// Appends a boolean block line, records the current blkids as this block's id and increments
    /// the counter. Unlike the distance sensor, the "pour" word is always added before a non-empty
    /// name.
    /// </summary>
    void getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
    {
        misubdevice md = GetComponent<misubdevice>();
        if (blks.Length > 0)
            blks += "\r\n";
        blks += "bvalue#2#" + blkids.ToString("x") + "#";
        blks += language.gettranslation("Ligne détectée");
        if (md != null && md.subdevicename != null && md.subdevicename.Length > 0)
        {
            if (md.subdevicename != "")
            {
                blks += " " + language.gettranslation("pour") + " ";
                blks += talsaromain.tolanguagespecific2(md.subdevicename);
            }
        }
        blks += "#706025#e6bf4c";
        scratchblockid = blkids;
        blkids++;

    }

    void getstartprog(ref string startprog, string devicename)
    {
        startprog += "# " + devicename + ".";
        misubdevice md = GetComponent<misubdevice>();
        if (md != null && md.subdevicename != null && md.subdevicename.Length > 0)
        {
            // English is forced while converting the name and then restored, so generated
            // identifiers do not depend on the user's language.
            string oldlang = language.newlang;
            language.newlang = "en";
            startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(md.subdevicename));
            language.newlang = oldlang;
            startprog += ".";
        }
        startprog += "islinedetected";
        startprog += "()\n";
    }

    /// <summary>
    /// Builds the underscored name fname, which is registered in the environment and checked in
    /// Apply, and the dotted name fname2. For example, "robot" with no subdevice name gives
    /// "robot_islinedetected" and "robot.islinedetected".
    /// </summary>
    void addpfunctions(ref PythonSharp.Machine _machine, string devicename)
    {
        fname = "";
        fname2 = "";
        machine = _machine;
        misubdevice md = GetComponent<misubdevice>();
        if (md != null && md.subdevicename != null && md.subdevicename.Length > 0)
        {
            string oldlang = language.newlang;
            language.newlang = "en";
            fname += substub.nametopythonclass(talsaromain.tolanguagespecific2(md.subdevicename));
            language.newlang = oldlang;
            fname2 = fname;
            fname += "_";
            fname2 += ".";
        }
        fname += "islinedetected";
        fname2 += "islinedetected";
        fname = devicename + "_" + fname;
        fname2 = devicename + "." + fname2;


        machine.environment.SetValue(fname, (PythonSharp.Language.IFunction)this);
    }

    /// <summary>
    /// Set by importloaded; while it is still 0, Apply throws.
    /// </summary>
    int[] _importloaded = new int[1];
    void importloaded(int pos)
    {
        _importloaded[pos] = 1;
    }
    /// <summary>
    /// Adds the call text and a help text in French or English for this sensor's islinedetected
    /// call.
    /// </summary>
    void getpwords(ref string[] pwords, string devicename)
    {
        string fname = devicename + ".";
        misubdevice md = GetComponent<misubdevice>();
        if (md != null && md.subdevicename != null && md.subdevicename.Length > 0)
        {
            string oldlang = language.newlang;
            language.newlang = "en";
            fname += substub.nametopythonclass(talsaromain.tolanguagespecific2(md.subdevicename));
            language.newlang = oldlang;
            fname += ".";
        }
        fname += "islinedetected";
        Array.Resize(ref pwords, pwords.Length + 2);
        pwords[pwords.Length - 2] = fname + "()";

        if (language.newlang == "fr")
        {
            pwords[pwords.Length - 1] += fname + "()\nRetourne l'état du capteur de ligne";
        }
        else
        {
            pwords[pwords.Length - 1] = fname + "()\nReturn line sensor stat";
        }
    }

    /// <summary>
    /// Pairs the dotted name with the registered underscored name. Both come from the last
    /// addpfunctions call.
    /// </summary>
    void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
    {
        Array.Resize(ref rkeywords, rkeywords.Length + 1);
        rkeywords[rkeywords.Length - 1].o = this.fname2;
        rkeywords[rkeywords.Length - 1].n = this.fname;
    }

    /// <summary>
    /// Rejects calls before the import is loaded or when arguments are given. It returns null for
    /// other names and otherwise returns whether any contact is held.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, PythonSharp.Language.IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        if (_importloaded[0] == 0)
        {
            throw new PythonSharp.Exceptions.TypeError("no module imported for " + fname);
        }
        if (name == this.fname)
        {
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0))
            {
                throw new PythonSharp.Exceptions.TypeError(fname + " expect no argument");
            }
            return (incontact.Count > 0) ? true : false;

        }
        // Not found.
        return null;
    }

    void Start()
    {
        _True = language.gettranslation("Vrai");
        _False = language.gettranslation("Faux");
        landsdef ld = GetComponent<landsdef>();
        if (ld)
        {
            ld.componentstobesaved = componentstobesaved;
        }

        // Climbs to the top-level ancestor, where Update expects to find the substub.
        root = gameObject;
        while (root.transform.parent != null)
        {
            root = root.transform.parent.gameObject;
        }


        for (int i = 0; i < props.Length; i++)
        {
            props[i].go = gameObject;
        }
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
    static System.Type[] componentstobesaved = {
        typeof(midevice),typeof(misubdevice),typeof(msubsystem),typeof(Transform),typeof(Rigidbody),typeof(MeshFilter),typeof(MeshCollider)};

    void sim()
    {

    }
    void simnoprog()
    {
    }


    /// <summary>
    /// Adds an msystem object once; duplicates and objects without msystem are ignored. Unlike the
    /// distance sensor, the root object is not excluded here.
    /// </summary>
    void addtolist(ref List<GameObject> l, GameObject o)
    {
        if (o.GetComponent<msystem>() == null)
            return;
        int j;
        for (j = 0; j < l.Count; j++)
        {
            if (l[j] == o)
            {
                break;
            }
        }
        if (j == l.Count)
            l.Add(o);
    }
    /// <summary>
    /// Drops the first matching entry. Objects without msystem were never added and are skipped.
    /// </summary>
    void removefromlist(ref List<GameObject> l, GameObject o)
    {
        if (o.GetComponent<msystem>() == null)
            return;
        for (int j = 0; j < l.Count; j++)
        {
            if (l[j] == o)
            {
                l.RemoveAt(j);
                return;
            }
        }
    }
    public List<GameObject> incontact = new List<GameObject>();
    void OnTriggerEnter(Collider other)
    {
        addtolist(ref incontact, other.gameObject);
    }
    void OnTriggerExit(Collider other)
    {
        removefromlist(ref incontact, other.gameObject);
    }


    /// <summary>
    /// Mirrors the detection state on the toggle.
    /// </summary>
    void touis2()
    {
        TG.isOn = (incontact.Count >0)?true:false;
    }



    // Update is called once per frame
    void Update()
    {
        // Polls every frame until the root has a substub, then subscribes the callbacks exactly
        // once. The decrement runs only after the substub is found.
        if (pleaselinktostub > 0)
        {
            substub Lss = root.GetComponent<substub>();
            if (Lss && --pleaselinktostub == 0)
            {
                Lss.sgetscratchblockandcats += getscratchblockandcats;
                Lss.sexterndebuginfos += sdebuginfos;
                Lss.sexternbvalue += sbvalue;
                Lss.sexternsimnoprog += simnoprog;
                Lss.sexternsim += sim;
                Lss.sgetstartprog += getstartprog;
                Lss.saddpfunctions += addpfunctions;
                Lss.simportloaded += importloaded;
                Lss.sgetpwords += getpwords;
                Lss.sgetrkeywords += getrkeywords;
                Lss.sexterntouis2 += touis2;
            }
        }
    }
}
