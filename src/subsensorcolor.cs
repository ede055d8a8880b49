using UnityEngine;
using PythonSharp.Language;
using PythonSharp.Exceptions;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// A colour sensor. It tracks trigger contacts with msystem objects and reports the RGB of the
/// _Color of the nearest one. It offers three value blocks and three python functions, always in
/// the order red, green, blue, with ids scratchblockid, +1 and +2.
/// </summary>
public class subsensorcolor : MonoBehaviour, IFunction
{
	props.prop[] props = {	new props.prop() {type = typeof(misubdevice), propertyname = "subdevicename",name_fr="Nom",name_en="Name", prefabindex = 3,    linkedpropindex = -1},
						new props.prop() {type = typeof(msubsystem), propertyname = "visibility",name_fr="Visible",name_en="Visible", prefabindex = 2, special = 0, linkedpropindex = 0}, 
						new props.prop() {type = typeof(Transform), propertyname = "localPosition",name_fr="Position (m)",name_en="Position (m)", prefabindex = 0,   linkedpropindex = -1}, 	
						new props.prop() {type = typeof(Transform), propertyname = "localRotation",name_fr="Rotation (degrés)",name_en="Rotation (degrees)", prefabindex = 0,   linkedpropindex = -1},
						new props.prop() {type = typeof(Transform), propertyname = "localScale",name_fr="Echelle",name_en="Scale", prefabindex = 0, special = 1, linkedpropindex = 3},
						new props.prop() {type = typeof(Transform), propertyname = "localScale",name_fr="Dimension (m)",name_en="Size (m)", prefabindex = 0, special = 3, linkedpropindex = 2}};

	//-------------------- import names
	int[] _importloaded = new int[1];

	public msubsystem mbs;

	public GameObject root;

	/// <summary>
	/// incontact and distances are parallel lists: index i of each refers to the same object. Every
	/// add or remove must touch both lists.
	/// </summary>
	public List<GameObject> incontact = new List<GameObject>( );
	public List<float>      distances = new List<float>( );

	//======================= standard functions


	// get and return current properties, return null if no property
	private props.prop[] getprops( )
	{
		return props;
	}
	
	// called after spawning (used to initialize)
	private void coldstart( )
	{

	}

	// start simulation
	private void play( )
	{
		// Each start and stop of simulation begins with no contacts.
		incontact = new List<GameObject>( );
		distances = new List<float>( );
	}

	// stop simulation
	private void stop( )
	{
		incontact = new List<GameObject>( );
		distances = new List<float>( );
	}

	// refresh from prop
	private void refresh( )
	{

	}

	// initialize
	private void initialize( )
	{

	}

	//======================= substub functions

	/*scratchblockid is a positive integer (blkid) which allows substub to calculate automatically scratch block function calls*/
	private int scratchblockid;

	private static Type[] componentstobesaved = { typeof(midevice), typeof(misubdevice), typeof(msubsystem), typeof(Transform),typeof(Rigidbody), typeof(MeshFilter), typeof(MeshCollider)};
	/// <summary>
	/// Gives the component as text with two decimals. For example, 0.5 becomes "0.50", and with no
	/// contact the text is "0.00". Other ids leave result untouched.
	/// </summary>
	private void sdebuginfos(interpretor INTER, uint id, ref List<iscratch._iSi> piS, uint pos, ref String result)
	{
		if (id == scratchblockid)
		{
            float dist;
            float r;
            float g;
            float b;
            if (!getshortest(out dist,out r,out g,out b)) r = 0;
            result = r.ToString("0.00");
		}
        if (id == scratchblockid + 1)
        {
            float dist;
            float r;
            float g;
            float b;
            if (!getshortest(out dist, out r, out g, out b)) g = 0;
            result = g.ToString("0.00");
        }
        if (id == scratchblockid + 2)
        {
            float dist;
            float r;
            float g;
            float b;
            if (!getshortest(out dist, out r, out g, out b)) b = 0;
            result = b.ToString("0.00"); 
        }
	}
    /// <summary>
    /// The numeric form of sdebuginfos, using the same id offsets.
    /// </summary>
    private void svalue(interpretor INTER, uint id, ref iscratch._iS piS, ref double v, uint pos, uint valuepos)
    {
        if (id == scratchblockid)
        {
            float dist;
            float r;
            float g;
            float b;
            if (!getshortest(out dist, out r, out g, out b)) r = 0;
            v = r;
        }
        if (id == scratchblockid + 1)
        {
            float dist;
            float r;
            float g;
            float b;
            if (!getshortest(out dist, out r, out g, out b)) g = 0;
            v = g;
        }
        if (id == scratchblockid + 2)
        {
            float dist;
            float r;
            float g;
            float b;
            if (!getshortest(out dist, out r, out g, out b)) b = 0;
            v = b;
        }
    }

    /*spawned is called after the "substub" component has been created and connected to its parent (and further components higher in the root-to-leaf hierarchy)
     it shall return 0 if the substub "legally" accepts to attach to the parent, and return a non zero error in the other case. If no error is returned, then substub goes the the "cold start process*/
    private int spawned(out String error)
    {
        if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
        {
            error = language.gettranslation("Un capteur doit avoir un objet parent");
            return -1;
        }
        coldstart();

        error = "";
        return 0;
    }

    //this is very important: substub has an internal counter "_blockid" for scratch. calculate the value of "scratchblockid" for each of your scratch block
    //to figure out which "prpgramming device you belong to, use the _database as follows: find the name of the declared device from the name _name using:_database._declares[_name][0]  (like in yupdatefromproto)
    private void getscratchblockandcats(ref int blkids, ref String cats, ref String blks)
    {
        scratchblockid = blkids;
        misubdevice is2 = GetComponent<misubdevice>();
        if (blks.Length > 0) blks += "\r\n";
        blks += "value#2#" + blkids.ToString("x") + "#"; //compress scratch block declaration wint 2 parameters
        blks += language.gettranslation("Composante rouge") + " ";
        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            if (is2.subdevicename != "")
            {

                string nn2 = talsaromain.tolanguagespecific2(is2.subdevicename);
                // A translated "pour" is inserted before a name that does not start with a digit;
                // a name starting with a digit only gets a space. This assumes tolanguagespecific2
                // returns at least one character, because nn2[0] would throw on an empty string.
                if ((nn2[0] < '0') || (nn2[0] > '9'))
                {
                    blks += " " + language.gettranslation("pour") + " ";
                }
                else blks += " ";

                blks += nn2;
            }
        }
        blks += "#706025#e6bf4c";
        blkids++;

        if (blks.Length > 0) blks += "\r\n";
        blks += "value#2#" + blkids.ToString("x") + "#"; //compress scratch block declaration wint 2 parameters
        blks += language.gettranslation("Composante verte") + " ";
        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            if (is2.subdevicename != "")
            {

                string nn2 = talsaromain.tolanguagespecific2(is2.subdevicename);
                if ((nn2[0] < '0') || (nn2[0] > '9'))
                {
                    blks += " " + language.gettranslation("pour") + " ";
                }
                else blks += " ";

                blks += nn2;
            }
        }
        blks += "#706025#e6bf4c";
        blkids++;

        if (blks.Length > 0) blks += "\r\n";
        blks += "value#2#" + blkids.ToString("x") + "#"; //compress scratch block declaration wint 2 parameters
        blks += language.gettranslation("Composante bleue") + " ";
        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            if (is2.subdevicename != "")
            {

                string nn2 = talsaromain.tolanguagespecific2(is2.subdevicename);
                if ((nn2[0] < '0') || (nn2[0] > '9'))
                {
                    blks += " " + language.gettranslation("pour") + " ";
                }
                else blks += " ";

                blks += nn2;
            }
        }
        blks += "#706025#e6bf4c";
        blkids++;
    }

    //substub can produce python program from pysharp. to do that it needs to create an initial scratch part. Shis procedure shall generate one (or several lines of python programm only for this blocks) that only refer internal _blockid not the pysharp functions
    //of course _blockid must be strictly corresponding to those generated by "getscratchblockandcats" (see above)
    private void getstartprog(ref string startprog, string devicename)
    {
        startprog += "# " + devicename + ".";

        misubdevice is2 = GetComponent<misubdevice>();
        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            string svi2 = language.newlang;
            language.newlang = "en";

            startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(is2.subdevicename));
            language.newlang = svi2;
            startprog += ".";
        }
        startprog += "redcomponent";
        startprog += "()\n";

        startprog += "# " + devicename + ".";
        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            string svi2 = language.newlang;
            language.newlang = "en";

            startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(is2.subdevicename));
            language.newlang = svi2;
            startprog += ".";
        }
        startprog += "greencomponent";
        startprog += "()\n";

        startprog += "# " + devicename + ".";
        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            string svi2 = language.newlang;
            language.newlang = "en";

            startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(is2.subdevicename));
            language.newlang = svi2;
            startprog += ".";
        }
        startprog += "bluecomponent";
        startprog += "()\n";
    }

    //substub needs to invoke the method "SetValue" of the targetted machine to allow scripting of this device from the python machine.
    //the function "SetValue" has two parameters:
    //* fname is the "full name" used to identify the function in the target machine
    //* a "MonoBehaviour" generic id to the code to be executed (being this object by passing "this")

    //substub also need to produce the type of function "direct call" used in script by the python from substub.getrkeywords, to specify the possible completions from substub.getpwords possible for this device

    //addpfunctions  function is called to automatically generate the linked python function to the scratch blocks and produce the correct full function name strings "names" to be both added to the machine using "SetValue"  (see below) and also stored in fname vector in this farm and "formated" using fname2, to build the correct full function name for "getrkeywords".
    string[] fname;
    string[] fname2;
    PythonSharp.Machine machine;
    /// <summary>
    /// Slots 0, 1 and 2 are red, green and blue. Apply and getrkeywords index these arrays in that
    /// order. Each flat name is registered with the machine, which then calls Apply with it.
    /// </summary>
    private void addpfunctions(ref PythonSharp.Machine _machine, string devicename)
    {
        //form the function names fname and fname2
        fname = new string[3];
        fname2 = new string[3];

        fname[0] = ""; fname2[0] = "";
        machine = _machine;

        misubdevice is2 = GetComponent<misubdevice>();
        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            string svi2 = language.newlang;
            language.newlang = "en";

            fname[0] += substub.nametopythonclass(talsaromain.tolanguagespecific2(is2.subdevicename));
            language.newlang = svi2;
            fname2[0] = fname[0];
            fname[0] += "_";
            fname2[0] += ".";
        }

        fname[0] += "redcomponent"; fname2[0] += "redcomponent";

        fname[0] = devicename + "_" + fname[0];
        fname2[0] = devicename + "." + fname2[0];

        machine.environment.SetValue(fname[0], this);


        fname[1] = ""; fname2[1] = "";
        machine = _machine;

        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            string svi2 = language.newlang;
            language.newlang = "en";

            fname[1] += substub.nametopythonclass(talsaromain.tolanguagespecific2(is2.subdevicename));
            language.newlang = svi2;
            fname2[1] = fname[1];
            fname[1] += "_";
            fname2[1] += ".";
        }

        fname[1] += "greencomponent"; fname2[1] += "greencomponent";

        fname[1] = devicename + "_" + fname[1];
        fname2[1] = devicename + "." + fname2[1];

        machine.environment.SetValue(fname[1], this);


        fname[2] = ""; fname2[2] = "";
        machine = _machine;

        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            string svi2 = language.newlang;
            language.newlang = "en";

            fname[2] += substub.nametopythonclass(talsaromain.tolanguagespecific2(is2.subdevicename));
            language.newlang = svi2;
            fname2[2] = fname[2];
            fname[2] += "_";
            fname2[2] += ".";
        }

        fname[2] += "bluecomponent"; fname2[2] += "bluecomponent";

        fname[2] = devicename + "_" + fname[2];
        fname2[2] = devicename + "." + fname2[2];

        machine.environment.SetValue(fname[2], this);
    }

    



    //remenber which import is visited/not visited
    private void importloaded(int pos)
    {

        // _importloaded has one slot, so 0 is the only valid pos.
        _importloaded[pos] = 1;
    }

    // "pwords" is the list of possible completion keywords
    // "rkeywords is the list "automatic substitutions" to be done between what the coder may type (o-old keywords) and what is actually sent to the running python machine (n-new keywords). t
    // those two list must be strictly corresponding
    // _importloaded ensure that if the machine has not specified the import of the correct subdevice name then it cannot use it, but produce an exceptionn instead. Indeed, substub automatic processus dpes not use this modification, but produce another "alternative" list of keyword "alternativepwords" to be added in this procedure only if loadimport=1 for the corresponding device

    private void getpwords(ref string[] pwords, string devicename)
    {
        string n4;
        n4 = devicename + ".";

        misubdevice is2 = GetComponent<misubdevice>();
        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            string svi2 = language.newlang;
            language.newlang = "en";

            n4 += substub.nametopythonclass(talsaromain.tolanguagespecific2(is2.subdevicename));
            language.newlang = svi2;
            n4 += ".";
        }
        n4 += "redcomponent";

        Array.Resize(ref pwords, pwords.Length + 2);
        pwords[pwords.Length - 2] = n4 + "()";
        if (language.newlang == "fr")
        {
            pwords[pwords.Length - 1] = n4 + "()\nRetourne la composante rouge du capteur de couleur entre 0 et 1";
        }
        else
        {
            pwords[pwords.Length - 1] = n4 + "()\nReturn color sensor red component between 0 and 1";
        }




        n4 = devicename + ".";

        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            string svi2 = language.newlang;
            language.newlang = "en";

            n4 += substub.nametopythonclass(talsaromain.tolanguagespecific2(is2.subdevicename));
            language.newlang = svi2;
            n4 += ".";
        }
        n4 += "greencomponent";

        Array.Resize(ref pwords, pwords.Length + 2);
        pwords[pwords.Length - 2] = n4 + "()";
        if (language.newlang == "fr")
        {
            pwords[pwords.Length - 1] = n4 + "()\nRetourne la composante verte du capteur de couleur entre 0 et 1";
        }
        else
        {
            pwords[pwords.Length - 1] = n4 + "()\nReturn color sensor green component between 0 and 1";
        }

        n4 = devicename + ".";

        if (is2 != null && is2.subdevicename != null && is2.subdevicename.Length > 0)
        {
            string svi2 = language.newlang;
            language.newlang = "en";

            n4 += substub.nametopythonclass(talsaromain.tolanguagespecific2(is2.subdevicename));
            language.newlang = svi2;
            n4 += ".";
        }
        n4 += "bluecomponent";

        Array.Resize(ref pwords, pwords.Length + 2);
        pwords[pwords.Length - 2] = n4 + "()";
        if (language.newlang == "fr")
        {
            pwords[pwords.Length - 1] = n4 + "()\nRetourne la composante bleue du capteur de couleur entre 0 et 1";
        }
        else
        {
            pwords[pwords.Length - 1] = n4 + "()\nReturn color sensor blue component between 0 and 1";
        }
    }
    /// <summary>
    /// Adds three old-to-new mappings. fname2 and fname must already have been built by
    /// addpfunctions.
    /// </summary>
    private void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
    {

        Array.Resize(ref rkeywords, rkeywords.Length + 3);
        rkeywords[rkeywords.Length - 3].o = fname2[0];
        rkeywords[rkeywords.Length - 3].n = fname[0];
        rkeywords[rkeywords.Length - 2].o = fname2[1];
        rkeywords[rkeywords.Length - 2].n = fname[1];
        rkeywords[rkeywords.Length - 1].o = fname2[2];
        rkeywords[rkeywords.Length - 1].n = fname[2];
    }

    int pleaselinktostub = 0;


    //Apply is the function called from the *running* machine which executes the python program.
    //you need to shape them for each of your elementary subsystem accordin to the following template, with the exact same names and number of arguments and types

    public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        //please ensure that the subdevice name is imported
        if (_importloaded[0] == 0)
        {
            throw new TypeError("no module imported for " + fname);
        }

        //then write the your function calls. any pythonsharp object can be both examined to checked their correct number and types.
        if (name == fname[0])
        {
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0))
            {
                throw new TypeError(fname[0] + " expect no argument");
            }


            float dist;
            float r;
            float g;
            float b;
            if (!getshortest(out dist, out r, out g, out b)) r = 0;
            return r;
        }

        if (name == fname[1])
        {
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0))
            {
                throw new TypeError(fname[1] + " expect no argument");
            }


            float dist;
            float r;
            float g;
            float b;
            if (!getshortest(out dist, out r, out g, out b)) g = 0;
            return g;
        }

        if (name == fname[2])
        {
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0))
            {
                throw new TypeError(fname[2] + " expect no argument");
            }


            float dist;
            float r;
            float g;
            float b;
            if (!getshortest(out dist, out r, out g, out b)) b = 0;
            return b;
        }
        return null;
    }


    //========================= Simulation


    void Start()
    {
        landsdef ld = GetComponent<landsdef>();

        if (ld)
        {
            ld.componentstobesaved = componentstobesaved;
        }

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


    void sim()
    {

    }

    void simnoprog()
    {
    }

    /// <summary>
    /// Ignores the parent's collider, objects without msystem, and the sensor's own root. A known
    /// object only has its distance refreshed, and a new one is appended. distances is written
    /// directly, so l must be incontact.
    /// </summary>
    private void addtolist(ref List<GameObject> l, GameObject o,float distance)
    {
        if (transform.parent != null && transform.parent == o.transform)
        {
            return;
        }
        if (o.GetComponent<msystem>() == null) return;

        if (o == this.root) return;

        int i;
        for (i = 0; i < l.Count; i++)
        {
            if (l[i] == o)
            {
                distances[i] = distance;
                break;
            }
        }

        // i equals l.Count only when the loop finished without a match.
        if (i == l.Count)
        {
            l.Add(o);
            distances.Add(distance);
        }

    }

    /// <summary>
    /// Applies the same filters as addtolist, then removes the first match from both lists.
    /// </summary>
    private void removefromlist(ref List<GameObject> l, GameObject o)
    {
        if (o.GetComponent<msystem>() == null) return;

        if (o == this.root) return;

        for (int i = 0; i < l.Count; i++)
        {
            if (l[i] == o)
            {
                l.RemoveAt(i);
                distances.RemoveAt(i);
                return;
            }
        }
    }


    /// <summary>
    /// Returns the colour of the nearest non-null contact. Destroyed objects compare equal to null
    /// in Unity and are skipped. A strict &lt; means the earliest entry wins a tie. With no contact
    /// it returns false with r, g and b at 0, and dist at 1e13 divided by the scale.
    /// </summary>
    private bool getshortest(out float dist, out float r, out float g, out float b)
    {
        r = 0;
        g = 0;
        b = 0;

        int i;
        bool defined = false;
        int bestgoindex = -1;
        dist = 1e13f;

        for (i = 0; i < incontact.Count; i++)
        {
            if (incontact[i] == null) continue;
            if (!defined)
            {
                dist = distances[i];
                defined = true;
                bestgoindex = i;
            }
            else
            {
                if (distances[i] < dist)
                {
                    dist = distances[i];
                    bestgoindex = i;
                }
            }
        }

        // Distance is expressed in units of the sensor's own x scale. For example, 0.3 with
        // localScale.x 2 gives 0.15. A zero x scale gives infinity.
        dist = dist / gameObject.transform.localScale.x;

        

        if (defined)
        {
            Renderer renderer = incontact[bestgoindex].GetComponent<Renderer>();
            if (renderer)
            {
                // Renderer.material gives this renderer its own material instance on first access.
                Material mat = renderer.material;
                if (mat)
                {
                    r = mat.GetColor("_Color").r;
                    g = mat.GetColor("_Color").g;
                    b = mat.GetColor("_Color").b;
                }
            }
        }
        return defined;
    }

    void OnTriggerStay(Collider other)
    {
        // Distance from the sensor origin in world space to the collider's nearest point. It is 0
        // when the origin lies inside the collider.
        Vector3 pp = gameObject.transform.TransformPoint(new Vector3(0, 0, 0));
        Vector3 closestPoint = other.ClosestPoint(pp);
        float distance = Vector3.Distance(pp, closestPoint);

        addtolist(ref incontact, other.gameObject, distance);
    }

    /// <summary>
    /// Enter and stay both go through addtolist, so the distance is refreshed every physics step.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        Vector3 pp = gameObject.transform.TransformPoint(new Vector3(0, 0, 0));
        Vector3 closestPoint = other.ClosestPoint(pp);
        float distance = Vector3.Distance(pp, closestPoint);

        addtolist(ref incontact, other.gameObject, distance);
    }

    void OnTriggerExit(Collider other)
    {
        removefromlist(ref incontact, other.gameObject);
    }

    public Slider SLR;
    public Slider SLG;
    public Slider SLB;
    public Text TXTR;
    public Text TXTG;
    public Text TXTB;

    private void touis()
    {
        float dist;
        float r=0;
        float g=0;
        float b=0;
        if (!getshortest(out dist, out r, out g, out b)) dist = 1;
        // Labels use two decimals, for example "R=0.25".
        TXTR.text = "R=" + r.ToString("0.00");
        TXTG.text = "G=" + g.ToString("0.00");
        TXTB.text = "B=" + b.ToString("0.00");
    }
    private void touis2()
    {
        float dist;
        float r=0;
        float g=0;
        float b=0;
        getshortest(out dist, out r, out g, out b);
        // The sliders show one minus the component. For example, r 0.25 gives 0.75, and no contact
        // gives 1.
        SLR.value = 1 - r;
        SLG.value = 1 - g;
        SLB.value = 1 - b;
    }


    void Update()
    {


        if (pleaselinktostub > 0)
        {
            substub ss = root.GetComponent<substub>(); //we should do this here, since data structures that holds device names need to be rebuilt when a new device is added
            // The decrement only happens once a substub is found, so the subscription happens
            // exactly once.
            if (ss && (--pleaselinktostub == 0))
            {
                ss.sgetscratchblockandcats += getscratchblockandcats;
                ss.sexterndebuginfos += sdebuginfos;
                ss.sexternvalue += svalue;

                ss.sexternsimnoprog += simnoprog;
                ss.sexternsim += sim;


                ss.sgetstartprog += getstartprog;

                ss.saddpfunctions += addpfunctions;

                ss.simportloaded += importloaded;

                ss.sgetpwords += getpwords;
                ss.sgetrkeywords += getrkeywords;


                // Both run on the same event in subscription order: touis2 sets the sliders, then
                // touis sets the labels.
                ss.sexterntouis2 += touis2;
                ss.sexterntouis2 += touis;
            }
        }


    }



}
