/*
 * Controls a hinged sub-part whose hinge spring can be driven to a target angle by a block
 * program, by Python code or by a UI slider. Start hooks the lifecycle callbacks (spawn, cold
 * start, play, stop, refresh, initialize, property list) onto the msubsystem in mbs. Update then
 * waits until a substub exists on the root object and hooks the programming and UI callbacks onto
 * it once. The fields usespring, spring, damper and targetposition mirror the HingeJoint spring:
 * initialize reads them from the joint, and refresh and sim write them back. Program code only
 * changes targetposition, and while usespring is false the block, start-program, Python and help
 * hooks add nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VLB;
using PythonSharp.Language;

public class subbasicrotation : MonoBehaviour, IFunction
{
    public bool                     usespring;
    public float                    targetposition;
    public float                    spring = 10;
    public float                    damper = 1;
    public msubsystem               mbs;
    public GameObject               root;
    public msystem                  M;
    /// <summary>
    /// Editable properties shown for this part: each entry names a component type, a property on it
    /// and its French and English labels. Start sets every entry's go to this object before
    /// getprops hands the array out.
    /// </summary>
    private props.prop[] props = {
new props.prop() { type=typeof(misubdevice), propertyname="subdevicename", name_fr="Nom", name_en="Name", prefabindex=3, linkedpropindex =-1},
new props.prop() { type=typeof(msubsystem), propertyname="visibility", name_fr="Visible", name_en="Visible", prefabindex=2, special=0, linkedpropindex =0},
new props.prop() { type=typeof(UnityEngine.Transform), propertyname="localPosition", name_fr="Position (m)", name_en="Position (m)", prefabindex=0, linkedpropindex =-1},
new props.prop() { type=typeof(UnityEngine.Transform), propertyname="localRotation", name_fr="Rotation (degrés)", name_en="Rotation (degrees)", prefabindex=0, linkedpropindex =-1},
new props.prop() { type=typeof(UnityEngine.Transform), propertyname="localScale", name_fr="Echelle", name_en="Scale", prefabindex=0, special=1, linkedpropindex =3},
new props.prop() { type=typeof(UnityEngine.Transform), propertyname="localScale", name_fr="Dimension (m)", name_en="Size (m)", prefabindex=0, special=3, linkedpropindex =2},
new props.prop() { type=typeof(UnityEngine.Rigidbody), propertyname="mass", name_fr="Masse (kg)", name_en="Mass (kg)", prefabindex=1, special=0, linkedpropindex =-1},
new props.prop() { type=typeof(subbasicrotation), propertyname="usespring", name_fr="Motorisé", name_en="Use motor", prefabindex=2, linkedpropindex =-1},
new props.prop() { type=typeof(subbasicrotation), propertyname="damper", name_fr="Amortissement", name_en="Damping", prefabindex=1, linkedpropindex =-1},
new props.prop() { type=typeof(subbasicrotation), propertyname="spring", name_fr="Couple net global (N)", name_en="Torque (N)", prefabindex=1, linkedpropindex =-1},
new props.prop() { type=typeof(subbasicrotation), propertyname="targetposition", name_fr="Angle", name_en="Angle", prefabindex=1, linkedpropindex =-1}
};

    /// <summary>
    /// Returned through mbs._externgetprops; the caller gets this instance's array itself, with go
    /// already set by Start.
    /// </summary>
    private props.prop[]  getprops()
    {
        return props;
    }

    /// <summary>
    /// Pulls the current hinge spring settings into the public fields so that the editor and later
    /// refresh calls start from the joint's real values; without a HingeJoint the fields keep their
    /// previous values.
    /// </summary>
    private void    initialize()
    {
        HingeJoint mygameobject = GetComponent<HingeJoint>();
        if (mygameobject)
        {
            usespring = mygameobject.useSpring;
            JointSpring js = mygameobject.spring;
            spring = js.spring;
            damper = js.damper;
            targetposition = js.targetPosition;
        }
    }
    /// <summary>
    /// JointSpring is a struct, so the spring is read into js, changed, and then assigned back;
    /// changing js alone would leave the joint untouched.
    /// </summary>
    private void    refresh()
    {
        HingeJoint mygameobject = GetComponent<HingeJoint>();
        if (mygameobject)
        {
            mygameobject.useSpring = usespring;
            JointSpring js = mygameobject.spring;
            js.spring = spring;
            js.damper = damper;
            js.targetPosition = targetposition;
            mygameobject.spring = js;
        }
    }
    /// <summary>
    /// Prepares the hinge for a run: the joint is reset to the saved target angle, the body's
    /// motion is stopped, and refresh then pushes every spring field to the joint.
    /// </summary>
    private void    play()
    {
        HingeJoint mygameobject = GetComponent<HingeJoint>();
        if (mygameobject)
        {
            Vector3 o;
            o.x = mygameobject.anchor.x;
            o.y = mygameobject.anchor.y;
            o.z = mygameobject.anchor.z;
            // A shifted anchor is written and then the saved one is restored, so the anchor ends
            // unchanged but has been assigned twice.
            mygameobject.anchor = new Vector3 (mygameobject.anchor.x, mygameobject.anchor.y + 10f, mygameobject.anchor.z);
            mygameobject.anchor = o;

            JointSpring js = mygameobject.spring;
            js.targetPosition = targetposition;
            mygameobject.spring = js;

            // Velocities are cleared so the run does not start with motion left over from before.
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb)
            {
                rb.velocity = new Vector3 (0f, 0f, 0f);
                rb.angularVelocity = new Vector3 (0f, 0f, 0f);
            }
        }
        refresh ();
    }

    /// <summary>
    /// Only the field is reset; the joint sees the zero angle on the next refresh or sim.
    /// </summary>
    private void    stop()
    {
        targetposition = 0f;
    }

    /// <summary>
    /// Gives the collider the same mesh as the filter and ties the hinge to the parent's Rigidbody;
    /// transform.parent must not be null here, which spawned checks before calling this.
    /// </summary>
    private void    coldstart()
    {
        MeshFilter theMF = GetComponent<MeshFilter>();
        MeshCollider theMC = GetComponent<MeshCollider>();
        if (theMF && theMC)
        {
            theMC.sharedMesh = theMF.mesh;
        }
        HingeJoint _hj = GetComponent<HingeJoint>();
        if (_hj)
        {
            _hj.connectedBody = transform.parent.gameObject.GetComponent<Rigidbody>();
        }
    }

    /// <summary>
    /// Component types handed to landsdef in Start.
    /// </summary>
    private static Type[] componentstobesaved =
    {
        typeof(midevice),
        typeof(misubdevice),
        typeof(msubsystem),
        typeof(UnityEngine.Transform),
        typeof(UnityEngine.Rigidbody),
        typeof(UnityEngine.HingeJoint),
        typeof(UnityEngine.MeshFilter),
        typeof(UnityEngine.MeshCollider)
    };
    /// <summary>
    /// Returns -1 with a translated message when there is no parent or the parent has no Rigidbody;
    /// otherwise it cold-starts and returns 0 with an empty error.
    /// </summary>
    private int      spawned(out string error)
    {
        if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
        {
            error = language.gettranslation("Cet objet doit avoir un objet parent");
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
    /// Id assigned to this part's block by getscratchblockandcats; externcycle compares incoming
    /// block ids against it.
    /// </summary>
    private int      scratchblockid;
    /// <summary>
    /// Runs one step of the block program. It acts only on this part's block: it chains to next
    /// when one exists, evaluates input 1 as the new target angle, and resets the block's stat
    /// through INTER.setstat. The joint gets the angle on the next sim.
    /// </summary>
    private void     externcycle(interpretor INTER, uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
    {
        if (!usespring)
            return;

        if (id == scratchblockid)
        {
            if (next != -1)
                tobeactivated = next;
            float v = (float)INTER.computevalue(ref piS, (uint)count, 1);
            targetposition = v;

            // The entry is copied out, its stat is changed through INTER.setstat, and the copy is
            // stored back into the array.
            iscratch._iSi ln = piS._iSis[count];
            INTER.setstat(ref ln.stat, 0);
            piS._iSis[count] = ln;
        }
    }

    /// <summary>
    /// Without the motor the part gets no block, and ios on its msubsystem is cleared. With it, one
    /// line in the form regular#2#&lt;hex id&gt;#&lt;text&gt;#&lt;colour&gt;#&lt;colour&gt; is
    /// appended, separated from earlier lines by CRLF. For example, blkids 26 gives the id "1a" and
    /// leaves blkids at 27 for the next part.
    /// </summary>
    private void     getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
    {
        if (!usespring)
        {
            msubsystem my = GetComponent<msubsystem>();
            if (my)
            {
                my.ios = null;
            }
        }
        else
        {
            misubdevice	misd = GetComponent<misubdevice>();
            if (blks.Length > 0)
                blks += "\r\n";
            blks += "regular#2#" + blkids.ToString("x") + "#";
            blks += language.gettranslation("Défini l'angle en degrés");
            // The "for <name>" clause is added only when the sub-device has a non-empty name.
            if (misd != null && misd.subdevicename != null && misd.subdevicename.Length > 0)
            {
                if (misd.subdevicename != "")
                {
                    blks += " " + language.gettranslation("pour") + " ";
                    blks += talsaromain.tolanguagespecific2(misd.subdevicename);
                }
            }
            // {V:0} marks the block's value input, evaluated later in externcycle.
            blks += " " + language.gettranslation("à") + " {V:0}";
            blks += "#f06080#f0bfff";
            scratchblockid = blkids;
            blkids++;
        }
    }

    /// <summary>
    /// Appends a commented usage hint to the starter program. For devicename "robot" and no
    /// sub-device name, the hint reads "# robot.setangle(&lt;angle (degrees)&gt;)"; with a name,
    /// the converted name and a dot go before setangle.
    /// </summary>
    private void     getstartprog(ref string startprog, string devicename)
    {
        if (!usespring)
            return;

        startprog += "# " + devicename + ".";
        misubdevice	misd = GetComponent<misubdevice>();
        if (misd != null && misd.subdevicename != null && misd.subdevicename.Length > 0)
        {
            // language.newlang is switched to "en" only while the name is converted, then
            // restored, so the Python name does not depend on the UI language.
            string s = language.newlang;
            language.newlang = "en";
            startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(misd.subdevicename));
            language.newlang = s;
            startprog += ".";
        }
        startprog += "setangle";
        if (language.newlang == "fr")
            startprog += "(<angle (en degrés)>)\n";
        else
            startprog += "(<angle (degrees)>)\n";
    }

    private string   fname;
    private string   fname2;
    private PythonSharp.Machine  machine;

    /// <summary>
    /// Builds two names for the Python function: fname uses underscores and is registered in the
    /// machine environment with this object as the handler, and fname2 uses dots. For devicename
    /// "robot" with no sub-name, they are "robot_setangle" and "robot.setangle". Apply and
    /// getrkeywords depend on these fields, so this must run first.
    /// </summary>
    private void     addpfunctions(ref PythonSharp.Machine _machine, string devicename)
    {
        if (!usespring)
            return;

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
        fname += "setangle";
        fname2 += "setangle";
        fname = devicename + "_" + fname;
        fname2 = devicename + "." + fname2;
        machine.environment.SetValue(fname, this);
    }

    /// <summary>
    /// One-slot flag set by importloaded; Apply throws until slot 0 is 1, so pos must be 0.
    /// </summary>
    private int[]    _importloaded = new int[1];
    private void     importloaded(int pos)
    {
        _importloaded[pos] = 1;
    }

    /// <summary>
    /// Entry point from the Python machine. It needs exactly one positional argument and no named
    /// ones. The argument's text goes through float.TryParse, so a value that does not parse gives
    /// 0. Calls under any name other than fname return null and change nothing.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        if (!usespring)
        {
            return null;
        }

        if (_importloaded[0] == 0)
        {
            throw new PythonSharp.Exceptions.TypeError("no module imported for " + fname);
        }
        if (name == fname)
        {
            if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
                throw new PythonSharp.Exceptions.TypeError(fname + " expect 1 argument");
            else
            {
                float v=0;
                float.TryParse (arguments[0].ToString(), out v);
                targetposition = v;
            }
        }
        return null;
    }



    /// <summary>
    /// Appends two help entries: an example call with 20 and a signature with a description in the
    /// current language.
    /// </summary>
    private void     getpwords(ref string[] pwords, string devicename)
    {
        if (!usespring)
        {
            return;
        }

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
        f += "setangle";
        Array.Resize (ref pwords, pwords.Length + 2);
        pwords[pwords.Length - 2] = f + "(20)";
        if (language.newlang == "fr")
            pwords[pwords.Length - 1] += f + "(<angle (en degrés)>)\nParamètre: défini l'angle en degrés";
        else
            pwords[pwords.Length - 1] = f + "(<angle (degrees)>)\nArgument: set the angle";
    }
    /// <summary>
    /// Adds one keyword pair linking the dotted name (o) to the registered underscore name (n); it
    /// uses the names stored by addpfunctions.
    /// </summary>
    private void     getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
    {
        if (!usespring)
            return;
        Array.Resize(ref rkeywords, rkeywords.Length + 1);
        rkeywords[rkeywords.Length - 1].o = fname2;
        rkeywords[rkeywords.Length - 1].n = fname;
    }
    /// <summary>
    /// Set to 1 by Start; Update keeps looking for the substub each frame and hooks the callbacks
    /// once when it is found and this counter drops to 0.
    /// </summary>
    private int      pleaselinktostub = 0;
    private substub sbs;

    /// <summary>
    /// root becomes the topmost ancestor, which is where Update looks for the substub and msystem.
    /// </summary>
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

    private void     simnoprog()
    {
        targetposition = 0f;
    }
    /// <summary>
    /// Runs during simulation and copies every spring field to the joint, including the
    /// targetposition set by program code.
    /// </summary>
    private void     sim()
    {
        HingeJoint mygameobject = GetComponent<HingeJoint>();
        if (mygameobject)
        {
            mygameobject.useSpring = usespring;
            JointSpring js = mygameobject.spring;
            js.spring = spring;
            js.damper = damper;
            js.targetPosition = targetposition;
            mygameobject.spring = js;
        }
    }

    public Slider sl;
    public Text txt;
    /// <summary>
    /// Writes the slider value straight into the joint's target angle; targetposition itself is not
    /// changed.
    /// </summary>
    private void     fromuis()
    {
        HingeJoint mygameobject = GetComponent<HingeJoint>();
        JointSpring js = mygameobject.spring;
        js.targetPosition = sl.value;
        mygameobject.spring = js;
    }

    /// <summary>
    /// Shows the joint's target angle truncated to an integer, so 45.7 is shown as 45.
    /// </summary>
    private void     touis()
    {
        HingeJoint mygameobject = GetComponent<HingeJoint>();
        if (mygameobject != null)
        {
            txt.text = ((int)mygameobject.spring.targetPosition).ToString();
        }
    }

    /// <summary>
    /// The slider is enabled while its value is set and is then left disabled, whatever its state
    /// was before.
    /// </summary>
    private void     touis2()
    {
        sl.enabled = true;

        HingeJoint mygameobject = GetComponent<HingeJoint>();
        if (mygameobject)
        {
            sl.value = mygameobject.spring.targetPosition;
        }

        sl.enabled = false;
    }
    private void     setmanu()
    {
        sl.enabled = true;
    }
    private void     setauto()
    {
        sl.enabled = false;
    }
    /// <summary>
    /// Also refreshes sbs and M on every frame until the substub has been found.
    /// </summary>
    private void     Update()
    {
        if (pleaselinktostub > 0)
        {
            sbs = root.GetComponent<substub>();
            M = root.GetComponent<msystem>();
            if (sbs && --pleaselinktostub == 0)
            {
                sbs.sgetscratchblockandcats += new substub.ips_getscratchblocksandcats(getscratchblockandcats);
                sbs.sexterncycle += new substub.ips_externcycle(externcycle);
                sbs.sexternsimnoprog += new substub.ips_externsimnoprog(simnoprog);
                sbs.sexternsim += new substub.ips_externsim(sim);
                sbs.sgetstartprog += new substub.ips_getstartprog(getstartprog);
                sbs.saddpfunctions += new substub.ips_addpfunctions(addpfunctions);
                sbs.simportloaded += new substub.ips_importloaded(importloaded);
                sbs.sgetpwords += new substub.ips_getpwords(getpwords);
                sbs.sgetrkeywords += new substub.ips_getrkeywords(getrkeywords);
                sbs.sexterntouis += new substub.ips_externtouis(touis);
                sbs.sexterntouis2 += new substub.ips_externtouis2(touis2);
                sbs.sexternfromuis += new substub.ips_externfromuis(fromuis);
                sbs.ssetauto += new substub.ips_externsetauto(setauto);
                sbs.ssetmanu += new substub.ips_externsetmanu(setmanu);
            }
        }
    }
}
