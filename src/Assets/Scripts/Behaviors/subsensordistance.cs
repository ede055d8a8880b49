/*
 * Turns trigger contacts into a distance reading for the scratch blocks and the Python machine.
 * Trigger callbacks keep two parallel lists: the touched msystem objects and their distances from
 * the sensor origin. getshortest reduces these to the smallest distance divided by the sensor's x
 * scale, and every reader falls back to 1 when nothing is in range. Start hooks the lifecycle
 * callbacks into msubsystem. Update waits for a substub on the root object and then subscribes the
 * scratch, Python and UI callbacks once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class subsensordistance : MonoBehaviour, PythonSharp.Language.IFunction
{

    public msubsystem mbs;

    public GameObject root;
    /// <summary>
    /// Hex id given to this sensor's block by getscratchblockandcats; sdebuginfos and svalue answer
    /// only for a matching id.
    /// </summary>
    int scratchblockid = 0;

    PythonSharp.Machine machine;
    /// <summary>
    /// Underscored name registered in the Python environment and matched in Apply; fname2 holds the
    /// dotted form of the same name.
    /// </summary>
    string fname;
    string fname2;
    /// <summary>
    /// Set to 1 in Start; Update counts it down to 0 once the root's substub is found, so the
    /// substub subscriptions happen only once.
    /// </summary>
    int pleaselinktostub;
    public UnityEngine.UI.Slider SL;
    public UnityEngine.UI.Text TXT;
    /// <summary>
    /// Property descriptors returned through getprops; Start sets go on each entry to this sensor's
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
        // Contacts collected before this point are dropped, so the lists start empty. The two
        // lists must be replaced together to keep their indices aligned.
        incontact = new List<GameObject>();
        distances = new List<float>();
    }
    void stop()
    {
        incontact = new List<GameObject>();
        distances = new List<float>();
    }
    void refresh()
    {
    }
    void initialize()
    {
    }
    /// <summary>
    /// Fills the debug text with the current reading to two decimals, or "1.00" when nothing is in
    /// range.
    /// </summary>
    void sdebuginfos(interpretor INTER, uint id, ref List<iscratch._iSi> piS, uint pos, ref string result)
    {
        if (id == scratchblockid)
        {
            float ds;
            if (getshortest(out ds) == false)
                ds = 1f;
            result = ds.ToString("0.00");
        }
    }
    /// <summary>
    /// Supplies the numeric value of this sensor's block: the scaled shortest distance, or 1 when
    /// no contact is held.
    /// </summary>
    void svalue(interpretor INTER, uint id, ref iscratch._iS piS, ref double v, uint pos, uint valuepos)
    {
        if (id == scratchblockid)
        {
            float ds;
            if (getshortest(out ds) == false)
                ds = 1f;
            v = ds;
        }
    }
    /// <summary>
    /// Returns -1 with a translated message unless the sensor's parent carries a Rigidbody;
    /// otherwise it runs coldstart and returns 0.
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
    /// Appends one block definition line and claims the current blkids as this sensor's id. For
    /// example, blkids 26 writes "1a" and leaves blkids at 27.
    /// </summary>
    void getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
    {
        misubdevice md = GetComponent<misubdevice>();

        if (blks.Length > 0)
            blks += "\r\n";
        blks += "value#2#" + blkids.ToString("x") + "#";
        blks += language.gettranslation("Capteur de distance (valeur entre 0 et 1)");
        if (md != null && md.subdevicename != null && md.subdevicename.Length > 0)
        {
            if (md.subdevicename != "")
            {
                string s = talsaromain.tolanguagespecific2(md.subdevicename);
                // A converted name that starts with a digit is appended after a plain space,
                // without the translated "pour".
                if (s[0] < '0' || s[0] > '9')
                {
                    blks += " " + language.gettranslation("pour") + " ";
                }
                else
                    blks += " ";
                blks += s;
            }
        }
        blks += "#706025#e6bf4c";
        scratchblockid = blkids;
        blkids++;

    }

    /// <summary>
    /// Appends a commented call line such as "# robot.distancesensor()" to the start program. A
    /// converted subdevice name is inserted between the two parts when one is set.
    /// </summary>
    void getstartprog(ref string startprog, string devicename)
    {
        startprog += "# " + devicename + ".";
        misubdevice md = GetComponent<misubdevice>();
        if (md != null && md.subdevicename != null && md.subdevicename.Length > 0)
        {
            // Conversion runs with the language forced to English and then restored, so generated
            // identifiers do not depend on the user's language.
            string oldlang = language.newlang;
            language.newlang = "en";
            startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(md.subdevicename));
            language.newlang = oldlang;
            startprog += ".";
        }
        startprog += "distancesensor";
        startprog += "()\n";
    }

    /// <summary>
    /// Builds both call names and registers this object under the underscored one. For example,
    /// with devicename "robot" and a converted name "Left", fname becomes
    /// "robot_Left_distancesensor" and fname2 becomes "robot.Left.distancesensor".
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
        fname += "distancesensor";
        fname2 += "distancesensor";
        fname = devicename + "_" + fname;
        fname2 = devicename + "." + fname2;


        machine.environment.SetValue(fname, (PythonSharp.Language.IFunction)this);
    }

    /// <summary>
    /// Set to 1 by the substub through importloaded; Apply refuses calls while it is still 0.
    /// </summary>
    int[] _importloaded = new int[1];
    void importloaded(int pos)
    {
        _importloaded[pos] = 1;
    }
    /// <summary>
    /// Adds two entries: the call text, and the call text followed by a description in French or
    /// English.
    /// </summary>
    void getpwords(ref string[] pwords, string devicename)
    {
        string fname = devicename + ".";
        misubdevice md = GetComponent<misubdevice>();
        if (md != null && md.subdevicename != null && md.subdevicename.Length > 0)
        {
            string oldlang = language.newlang;
            language.newlang = "en";
            string s2 = talsaromain.tolanguagespecific2(md.subdevicename);
            string s = substub.nametopythonclass(s2);
            fname += s;
            language.newlang = oldlang;
            fname += ".";
        }
        fname += "distancesensor";
        Array.Resize(ref pwords, pwords.Length + 2);
        pwords[pwords.Length - 2] = fname + "()";

        if (language.newlang == "fr")
        {
            pwords[pwords.Length - 1] += fname + "()\nRetourne la valeur du capteur de distance entre 0 et 1";
        }
        else
        {
            pwords[pwords.Length - 1] = fname + "()\nReturn distance sensor value between 0 and 1";
        }
    }

    /// <summary>
    /// Pairs the dotted name with the underscored registered name. It depends on addpfunctions
    /// having filled both fields first.
    /// </summary>
    void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
    {
        Array.Resize(ref rkeywords, rkeywords.Length + 1);
        rkeywords[rkeywords.Length - 1].o = this.fname2;
        rkeywords[rkeywords.Length - 1].n = this.fname;
    }

    /// <summary>
    /// Python entry point. It throws a TypeError before the import is loaded or when any argument
    /// is passed. It returns null for any other name, and otherwise returns the reading, with 1
    /// meaning nothing is in range.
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
            float ds;
            if (getshortest(out ds) == false)
                ds = 1;
            return ds;

        }
        // Not found.
        return null;
    }


    // Use this for initialization
    void Start()
    {

        landsdef ld = GetComponent<landsdef>();
        if (ld)
        {
            ld.componentstobesaved = componentstobesaved;
        }

        // Walks up to the top-most ancestor. addtolist and removefromlist ignore that object, and
        // Update looks for the substub on it.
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
    /// Records or updates a contact's distance, keeping the index in incontact equal to its index
    /// in distances. Objects without msystem and the root object are skipped. A duplicate updates
    /// the existing entry instead of adding another.
    /// </summary>
    void addtolist(ref List<GameObject> l, GameObject o, float distance)
    {
        if (o.GetComponent<msystem>() == null)
            return;
        if (o == root)
            return;
        int j;
        for (j = 0; j < l.Count; j++)
        {
            if (l[j] == o)
            {
                distances[j] = distance;
                break;
            }
        }

        if (j == l.Count)
        {
            l.Add(o);
            distances.Add(distance);
        }
    }
    /// <summary>
    /// Removes a contact and its distance at the same index, so the two lists stay aligned.
    /// </summary>
    void removefromlist(ref List<GameObject> l, GameObject o)
    {
        if (o.GetComponent<msystem>() == null)
            return;
        if (o == root)
            return;
        for (int j = 0; j < l.Count; j++)
        {
            if (l[j] == o)
            {
                l.RemoveAt(j);
                distances.RemoveAt(j);
                return;
            }
        }
    }
    public List<GameObject> incontact = new List<GameObject>();
    public List<float> distances = new List<float>();

    /// <summary>
    /// Returns false when there is no non-null contact; dist is still divided and overwritten by
    /// the callers. For example, distances 0.5 and 0.3 with x scale 2 give 0.15.
    /// </summary>
    bool getshortest(out float dist)
    {
        int i;
        bool found = false;
        dist = 1e13f;
        for (i = 0; i < incontact.Count; i++)
        {
            // Entries for destroyed objects compare equal to null in Unity and are skipped.
            if (incontact[i] == null) continue;
            if (found == false)
            {
                dist = distances[i];
                found = true;
            }
            else
            {
                dist = Math.Min(dist, distances[i]);
            }
        }
        dist = dist / gameObject.transform.localScale.x;
        return found;
    }
    /// <summary>
    /// Runs on every physics step while an object overlaps, so the stored distance follows moving
    /// objects. The distance is measured from the sensor's local origin to the nearest point of the
    /// other collider.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        Vector3 pmin = gameObject.transform.TransformPoint(new Vector3(0f, 0f, 0f));

        Vector3 closestPoint = other.ClosestPoint(pmin);
        float d = Vector3.Distance(pmin, closestPoint);

        addtolist(ref incontact, other.gameObject, d);
    }
    void OnTriggerEnter(Collider other)
    {
        Vector3 pmin = gameObject.transform.TransformPoint(new Vector3(0f, 0f, 0f));

        Vector3 closestPoint = other.ClosestPoint(pmin);

        float d = Vector3.Distance(pmin, closestPoint);

        addtolist(ref incontact, other.gameObject, d);
    }
    /// <summary>
    /// Removes the object whose collider left the trigger, so it no longer counts toward the
    /// reading.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        removefromlist(ref incontact, other.gameObject);
    }


    /// <summary>
    /// Writes the reading to the text label to two decimals.
    /// </summary>
    void touis()
    {
        float ds = 1f;
        if (getshortest(out ds) == false)
            ds = 1f;
        TXT.text = ds.ToString("0.00");
    }

    /// <summary>
    /// Moves the slider to the reading, or to 1 when no contact is held.
    /// </summary>
    void touis2()
    {
        float ds;
        if (getshortest(out ds) == true)
        {
            SL.value = ds;
        }
        else
        {
            SL.value = 1f;
        }
    }



    // Update is called once per frame
    void Update()
    {

        if (pleaselinktostub > 0)
        {
            substub Lss = root.GetComponent<substub>();
            if (Lss && --pleaselinktostub == 0)
            {
                Lss.sgetscratchblockandcats += getscratchblockandcats;
                Lss.sexterndebuginfos += sdebuginfos;
                Lss.sexternvalue += svalue;
                Lss.sexternsimnoprog += simnoprog;
                Lss.sexternsim += sim;
                Lss.sgetstartprog += getstartprog;
                Lss.saddpfunctions += addpfunctions;
                Lss.simportloaded += importloaded;
                Lss.sgetpwords += getpwords;
                Lss.sgetrkeywords += getrkeywords;
                // Both touis2 and touis are attached to the same event, so a single UI refresh
                // updates the slider and the label.
                Lss.sexterntouis2 += touis2;
                Lss.sexterntouis2 += touis;
            }
        }
    }
}
