/*
 * Drives a two-wheeled robot that can fire projectiles, from Scratch-style blocks, from a Python
 * module named aandd, or from on-screen scrollbars in manual mode. Start hooks its methods into
 * the events of the msystem, interpretor and ipython components on the same object. The block and
 * Python paths both write the motor powers glm and grm, and FixedUpdate passes them to
 * driving.Drive on each physics step while run is true. FixedUpdate also destroys any hinge joint
 * under too much load and records it, so the restore handler can rebuild it. Warmup and terminate
 * bracket a run, and the network methods pack and unpack the pose of the body, its five parts and
 * all projectiles.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements IFunction so the Python machine can call Apply for the four aandd names bound in
/// ip_addpfunctions.
/// </summary>
public class angelanddemon : MonoBehaviour, PythonSharp.Language.IFunction
{
    private msystem M;

    /// <summary>
    /// Sensor read as the distance to an enemy, while sne gives the distance to anything else; both
    /// are read by the value blocks, the Python getters and the monitor sliders.
    /// </summary>
    public Angelanddemonussensor se=null;
    public Angelanddemonussensor sne = null;
    public Driving driving=null;
    public aandlaunch launch=null;
    public GameObject projectilesparents=null;

    public GameObject manualimage = null;
    public GameObject autoimage = null;

    /// <summary>
    /// Settings of a hinge joint, taken just before FixedUpdate destroys it, so is_externrestore
    /// can add an equivalent joint back. listjointpos is its slot in hjs, and isawheel is 0 for
    /// other joints, 1 for driving.hjr and 2 for driving.hjl.
    /// </summary>
    public struct jointparams
    {
        public GameObject parent;
        public Rigidbody connected;
        public Vector3 axis;
        public Vector3 anchor;
        public Vector3 connectedanchor;
        public int listjointpos;
        public bool usemotor;
        public float motorforce;
        public int isawheel;
    }
    /// <summary>
    /// Saved local pose of the first five objects in gsavepos, filled by is_externrsaveinitial and
    /// written back by is_externrestore; both loops index gsavepos from 0 to 4.
    /// </summary>
    Vector3[] saveposs = new Vector3[5];
    Quaternion[] saverots = new Quaternion[5];
    
    /// <summary>
    /// Current motor powers, kept within -100..100 by the block and Python paths; in auto mode
    /// FixedUpdate passes them to driving.Drive as (glm, grm).
    /// </summary>
    int glm = 0;
    int grm = 0;
    /// <summary>
    /// Joints watched for overload. A slot becomes null when its joint is destroyed and is refilled
    /// on restore.
    /// </summary>
    public HingeJoint[] hjs;
    public GameObject[] gsavepos;

    bool saveinitialcalled = false;

    /// <summary>
    /// Joints destroyed since the last restore, in the order they broke.
    /// </summary>
    System.Collections.Generic.List<jointparams> destroyedjoints = new System.Collections.Generic.List<jointparams>();

    interpretor INTER;
    ipython IPY;

    PythonSharp.Machine machine;

    /// <summary>
    /// In manual mode the motor scrollbars become interactive, and FixedUpdate drives from their
    /// values instead of glm and grm.
    /// </summary>
    public void setmanual()
    {
        manual = true;

        autoimage.SetActive(false);
        manualimage.SetActive(true);
        sclm.enabled = true;
        scrm.enabled = true;

    }
    public void setauto()
    {
        manual = false;

        autoimage.SetActive(true);
        manualimage.SetActive(false);
        sclm.enabled = false;
        scrm.enabled = false;
    }

    /// <summary>
    /// Block definitions for the Scratch palette, passed through language.gettranslation. The
    /// e00000x ids in this string are the ones tested as 0xE00000x in is_externcycle,
    /// is_externvalue and is_debuginfos: the two regular blocks are handled as cycles and the two
    /// value blocks as values.
    /// </summary>
    string frblockdef = "regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff\r\nregular#2#e000007#Tirer un projectile#f06080#f0bfff\r\nvalue#2#e000006#Distance à un ennemi en cm#f06080#f0bfff\r\nvalue#2#e000005#Distance à autre chose qu'un ennemi en cm#f06080#f0bfff";
    string frcatdef = "Anges et démons#2#ff6699";

    /// <summary>
    /// Pairs of an insertable snippet and its help text for the Python editor, chosen by language
    /// in ip_getpwords.
    /// </summary>
    string[] pwordsfr = { "aandd", "Bibilothèque pour angel and daemon", 
                        "aandd.mot(50,50)", "aandd.mot(<droite>,<gauche>)\nParamètres: défini la puissance des moteurs droit et gauche entre -100 et 100",
                        "aandd.shoot()", "Tire un projectile",
                        "aandd.disttoenemy()", "Retourne la distance à un enemmi en cm",
                        "aandd.disttonotanenemy()", "Retourne la distance en cm à autre chose qu'un ennemi"
                        };
    string[] pwordsen = { "aandd", "angel and daemon library",
                        "aandd.mot(50,50)", "aandd.mot(<right>,<left>)\nArguments: set the right and left motors power between -100 and 100",
                        "aandd.shoot()", "Fire a projectile",
                        "aandd.disttoenemy()", "Return the distance to an enemy in cm",
                        "aandd.disttonotanenemy()", "Return the distance to something else than an enemy in cm"
                        };

    /// <summary>
    /// Initial script offered in the Python editor; its import aandd line is what allows Apply to
    /// run.
    /// </summary>
    string startpythonfr = "#Script Python associé au robot Angel and Daemon\n\n" +
                           "# aandd.mot(<droite>,<gauche>)\n" +
                           "# aandd.shoot()\n" +
                           "# aandd.disttoenemy()\n" +
                           "# aandd.disttonotanenemy()\n" +
                           "\n\nimport aandd\n\n";

    string startpythonen = "#Python script for the angel and daemon robot\n\n" +
                           "# aandd.mot(<right>,<left>)\n" +
                           "# aandd.shoot()\n" +
                           "# aandd.disttoenemy()\n" +
                           "# aandd.distnotanenemy()\n" +
                           "\n\nimport aandd\n\n";

    /// <summary>
    /// One flag per entry in _imports. ip_importloaded sets it to 1 and is_externwarmup clears it,
    /// so Apply rejects calls until the running script has imported aandd.
    /// </summary>
    int[] _importloaded = new int[1];
    string[] _imports = { "aandd" };
    

    /// <summary>
    /// Copies the current local pose of gsavepos into saveposs and saverots, and records that a
    /// save exists.
    /// </summary>
    void is_externrsaveinitial()
    {

        for (int i = 0; i < 5; i++)
        {
            saveposs[i] = gsavepos[i].transform.localPosition;
            saverots[i] = gsavepos[i].transform.localRotation;
        }
        saveinitialcalled = true;
    }

    /// <summary>
    /// Returns the robot to its saved state: it removes the projectiles, resets the launcher,
    /// restores the saved poses with zero velocity and rebuilds every joint that FixedUpdate
    /// destroyed.
    /// </summary>
    void is_externrestore()
    {
        // Resets the count that the network change check compares against; while any child is
        // still counted under projectilesparents, that check sees a difference and sends a packet.
        nlastprojectiles = 0;

        // Without an earlier save, the current pose becomes the saved one, so the restore loop
        // below leaves the pose as it is.
        if (!saveinitialcalled)
        {
            is_externrsaveinitial();
        }

        for (int i = projectilesparents.transform.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(projectilesparents.transform.GetChild(i).gameObject);
        }

        launch.reset();

        for (int i = 0; i < 5; i++)
        {
            gsavepos[i].transform.localPosition = saveposs[i];
            gsavepos[i].transform.localRotation = saverots[i];
            // Velocities are cleared only on objects that have a Rigidbody, so a moved body does
            // not keep the motion it had before the restore.
            if (gsavepos[i].GetComponent<Rigidbody>())
            {
                gsavepos[i].GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
                gsavepos[i].GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, 0);
            }
        }

        // Each recorded joint gets a new HingeJoint on the same object. The joint goes back into
        // its original hjs slot and, for wheels, into driving.hjr or driving.hjl, so that Drive
        // acts on the new joint.
        for (int i = 0; i < destroyedjoints.Count; i++)
        {
            HingeJoint hj2 = destroyedjoints[i].parent.AddComponent<HingeJoint>();
            hjs[destroyedjoints[i].listjointpos] = hj2;
            hj2.connectedBody = destroyedjoints[i].connected;
            hj2.axis = destroyedjoints[i].axis;
            hj2.anchor = destroyedjoints[i].anchor;
            hj2.connectedAnchor = destroyedjoints[i].connectedanchor;

            hj2.useMotor = destroyedjoints[i].usemotor;
            // JointMotor is a struct, so the motor is read as a copy, changed, then assigned back;
            // changing hj2.motor.force in place would not reach the joint.
            JointMotor motor = hj2.motor;
            motor.force = destroyedjoints[i].motorforce;
            hj2.motor = motor;

            if (destroyedjoints[i].isawheel == 1) driving.hjr = hj2;
            if (destroyedjoints[i].isawheel == 2) driving.hjl = hj2;

        }
        // The list is replaced once all joints are rebuilt, so a second restore does not add them
        // twice.
        destroyedjoints = new System.Collections.Generic.List<jointparams>();
    }

    /// <summary>
    /// Prepares a run: it forgets earlier imports, stops the motors, sets both sensor distances to
    /// 400, selects auto mode and shows the run-time panel.
    /// </summary>
    void is_externwarmup()
    {
        for (int i = 0; i < _importloaded.Length; i++) _importloaded[i] = 0;

        glm = 0;
        grm = 0;
        driving.Drive(0, 0);
        
        se.distance = 400;
        sne.distance = 400;
        setauto();

        whenrun.SetActive(true);

        run = true;
    }
    /// <summary>
    /// Ends a run. FixedUpdate stops driving, and both mode images and the run-time panel are
    /// hidden; Start also calls this so the robot begins in that hidden state.
    /// </summary>
    void is_externterminate()
    {
        run = false;
        autoimage.SetActive(false);
        manualimage.SetActive(false);

        whenrun.SetActive(false);
    }

    /// <summary>
    /// Supplies the text shown when debugging a value block, e.g. "37 cm" for 0xE000006 when
    /// se.distance is 37; other ids leave result unchanged.
    /// </summary>
    void is_debuginfos(uint id, ref System.Collections.Generic.List<iscratch._iSi> piS, uint pos, ref string result)
    {
        if (id == 0xE000006)
        {
            result = se.distance.ToString() + " cm";
            return;
        }
        if (id == 0xE000005)
        {
            result = sne.distance.ToString() + " cm";
            return;
        }
    }

    /// <summary>
    /// Returns the sensor reading for a value block; ids not listed here leave v unchanged.
    /// </summary>
    void is_externvalue(uint id, ref iscratch._iS piS, ref double v, uint pos, uint poscvalue)
    {
        if (id == 0xE000005) { v = sne.distance; return; }
        if (id == 0xE000006) { v = se.distance; return; }
    }
    /// <summary>
    /// No boolean blocks are defined, so v is never set.
    /// </summary>
    void is_externbvalue(uint id, ref iscratch._iS piS, ref bool v, uint pos, uint poscvalue)
    {
       
    }

    /// <summary>
    /// Runs a regular block in a single call. It marks the next block to activate when there is
    /// one, and sets this block's stat to 0 on a copy that is then stored back into _iSis.
    /// </summary>
    void is_externcycle(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
    {
        if (id == 0xE000008)
        { 
            if (next != -1) tobeactivated = next;
            int l = 0;
            int r = 0;
            // Operands 1 and 3 are the block's two {V:100} fields. The values are truncated to int
            // and clamped, so 150 becomes 100 and -250 becomes -100.
            l = (int)INTER.computevalue(ref piS, (uint)count, 1);
            r = (int)INTER.computevalue(ref piS, (uint)count, 3);
            if (l > 100) l = 100;
            if (l < -100) l = -100;
            if (r > 100) r = 100;
            if (r < -100) r = -100;
            // The value read into l ends up in grm and the one in r in glm. Only the stored powers
            // change here; FixedUpdate sends them to driving.Drive on its next step.
            glm = r;
            grm = l;
            iscratch._iSi block = piS._iSis[count]; INTER.setstat(ref block.stat, 0); piS._iSis[count] = block;
        }


        if (id == 0xE000007)
        {
            // Only raises launch.launch; the actual firing is left to the aandlaunch component.
            launch.launch = true;
            if (next != -1) tobeactivated = next;
            iscratch._iSi block = piS._iSis[count]; INTER.setstat(ref block.stat, 0); piS._iSis[count] = block;
        }

    }

    /// <summary>
    /// Entry point for the four aandd Python functions, where name is the underscore form listed in
    /// keywords. Every call throws TypeError until the module has been imported in the current run.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, PythonSharp.Language.IContext context, System.Collections.Generic.IList<object> arguments, System.Collections.Generic.IDictionary<string, object> namedArguments)
    {
        if (_importloaded[0] == 0)
        {
            throw new PythonSharp.Exceptions.TypeError("no aandd module imported");
        }
        switch (name)
        {
            case "aandd_mot":
                {
                    if ((arguments == null || arguments.Count != 2) || (namedArguments != null && namedArguments.Count != 0))
                    {
                        throw new PythonSharp.Exceptions.TypeError("aandd.mot expect 2 arguments");
                    }
                    // Each argument goes through ToString and float.TryParse, so a value that does
                    // not parse becomes 0. The float is then truncated and clamped, e.g. 55.9
                    // gives 55 and 180 gives 100.
                    float l = 0; float.TryParse(arguments[0].ToString(), out l);
                    float r = 0; float.TryParse(arguments[1].ToString(), out r);
                    int left = (int)l;
                    int right = (int)r;
                    if (left > 100) left = 100;
                    if (left < -100) left = -100;
                    if (right > 100) right = 100;
                    if (right < -100) right = -100;
                    // The first argument ends up in grm and the second in glm. Drive is called at
                    // once, and in auto mode FixedUpdate keeps applying the same pair.
                    glm = right;
                    grm = left;
                    driving.Drive(glm,grm);
                    break;
                }

            case "aandd_shoot":
                {
                    if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0))
                    {
                        throw new PythonSharp.Exceptions.TypeError("aandd.shoot expect no arguments");
                    }
                    launch.launch = true;
                    break;
                }

            case "aandd_disttoenemy":
                {
                    if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0))
                    {
                        throw new PythonSharp.Exceptions.TypeError("aandd.disttoenemy expect no argument");
                    }
                    // Returns the raw sensor value boxed as an object; the mot and shoot cases
                    // return null.
                    return se.distance;
                }
            case "aandd_disttonotanenemy":
                {
                    if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0))
                    {
                        throw new PythonSharp.Exceptions.TypeError("aandd.disttonotanenemy expect no argument");
                    }
                    return sne.distance;
                }

        }

        // Reached by mot, shoot and any name that matches no case.
        return null;
    }

    /// <summary>
    /// Maps each dotted name used in scripts (o) to the identifier bound in ip_addpfunctions (n),
    /// which is the name Apply switches on.
    /// </summary>
    public static ipython.keyword[] keywords=new ipython.keyword[]{
                    new ipython.keyword { o = "aandd.mot", n = "aandd_mot" },
                    new ipython.keyword { o = "aandd.shoot", n = "aandd_shoot" },
                    new ipython.keyword { o = "aandd.disttoenemy", n = "aandd_disttoenemy" },
                    new ipython.keyword { o = "aandd.disttonotanenemy", n = "aandd_disttonotanenemy" }
                    };

    /// <summary>
    /// Keeps the machine and binds this component as the value of each of the four underscore names
    /// in its environment.
    /// </summary>
    void ip_addpfunctions(ref PythonSharp.Machine _machine)
    {
        machine = _machine;       
        machine.environment.SetValue("aandd_mot", this);
        machine.environment.SetValue("aandd_shoot", this);
        machine.environment.SetValue("aandd_disttoenemy", this);
        machine.environment.SetValue("aandd_disttonotanenemy", this);

    }

    void ip_getscratchblocksandcats(ref string cats, ref string blks)
    {
        cats = language.gettranslation(frcatdef);
        blks = language.gettranslation(frblockdef);
    }
    void ip_getrkeywords(ref ipython.keyword[] rkeywords)
    {
        rkeywords = keywords;
    }
    void ip_getimports(ref string[] imports)
    {
        imports = _imports;
    }
    /// <summary>
    /// Called with the index in _imports of a module the script imported; index 0 is aandd.
    /// </summary>
    void ip_importloaded(int pos)
    {
        _importloaded[pos] = 1;
    }
    

    /// <summary>
    /// French snippets are used only when language.newlang is fr; every other language gets the
    /// English set.
    /// </summary>
    void ip_getpwords(ref string[] pwords)
    {
        if (language.newlang == "fr")
        {
            pwords = pwordsfr;
        }
        else pwords = pwordsen;


    }

    void ip_getstartprog(ref string startprog)
    { 
        if (language.newlang == "fr")
        {
            startprog = startpythonfr;
        }
        else startprog = startpythonen;

    }


    /// <summary>
    /// Subscribes to the events of whichever of msystem, interpretor and ipython are on the same
    /// object; a missing component leaves its handlers unbound. Ends with is_externterminate so the
    /// run-only UI starts hidden.
    /// </summary>
    private void Start()
    {
        uidirty = true;

        IPY = GetComponent<ipython>();
        INTER = GetComponent<interpretor>();

        M = GetComponent<msystem>();
        if (M)
        {
            M.externrestore += new msystem.is_externrestore(is_externrestore);
            M.externsaveinitial += new msystem.is_externsaveinitial(is_externrsaveinitial);
            M.externprogmodechanged += new msystem.is_externprogmodechanged(ip_externprogmodechanged);
            M.getscratchblockandcats += new msystem.ip_getscratchblocksandcats(ip_getscratchblocksandcats);

            M.externwarmupeevent += new msystem.is_externwarmup(is_externwarmup);
            M.externterminateevent += new msystem.is_externterminate(is_externterminate);
            M.externclone += new msystem.is_externclone(clone);
            M.getnetworkpacketlen += new msystem.is_getnetworkpacketlen(getnetworkpacketlen);
            M.getnetworkpacket += new msystem.is_getnetworkpacket(getnetworkpacket);
            M.receivenetworkpacket += new msystem.is_receivenetworkpacket(receivenetworkpacket);

        }

        if (INTER)
        {
            INTER.externcycleevent += new interpretor.is_externcycle(is_externcycle);
            INTER.externvalueevent += new interpretor.is_externvalue(is_externvalue);
            INTER.externbvalueevent += new interpretor.is_externbvalue(is_externbvalue);

            INTER.externdebuginfosevent += new interpretor.is_externdebuginfos(is_debuginfos);
        }

        if (IPY)
        {
            IPY.externgetpwords += new ipython.ip_getpwords(ip_getpwords);
            IPY.externgetstartprog += new ipython.ip_getstartprog(ip_getstartprog);
            IPY.externgetimports += new ipython.ip_getimports(ip_getimports);
            IPY.externimportloaded += new ipython.ip_importloaded(ip_importloaded);
            IPY.externaddpfunctions+= new ipython.ip_addpfunctions(ip_addpfunctions);
            IPY.externgetrkeywords += new ipython.ip_getrkeywords(ip_getrkeywords);
        }

        is_externterminate();
    }

    /// <summary>
    /// true after setmanual and false after setauto; read by FixedUpdate and dofire.
    /// </summary>
    bool manual = false;

    /// <summary>
    /// Runs every physics step. It first destroys overloaded joints, then, while run is true,
    /// updates the monitor and drives the wheels in manual or auto mode.
    /// </summary>
    void FixedUpdate()
    {
        for (int i = 0; i < hjs.Length; i++)
        {
            if (hjs[i] != null)
            {
                // A joint goes once its reaction force or torque exceeds 400. Its settings are
                // saved first, because Destroy removes the component and is_externrestore needs
                // them to rebuild it.
                if (hjs[i].currentForce.magnitude > 400 || hjs[i].currentTorque.magnitude > 400)
                {
                    jointparams j;
                    j.parent = hjs[i].gameObject;
                    j.connected = hjs[i].connectedBody;
                    j.axis = hjs[i].axis;
                    j.anchor = hjs[i].anchor;
                    j.connectedanchor = hjs[i].connectedAnchor;
                    j.listjointpos = i;
                    j.usemotor = hjs[i].useMotor;
                    j.motorforce = hjs[i].motor.force;
                    j.isawheel = 0;
                    if (hjs[i] == driving.hjr) j.isawheel = 1;
                    if (hjs[i] == driving.hjl) j.isawheel = 2;
                    destroyedjoints.Add(j);
                    UnityEngine.Object.Destroy(hjs[i]);
                    // Nulling the slot makes the null check above skip it until a restore refills
                    // it.
                    hjs[i] = null;

                }
            }
        }
        // uidirty is only cleared here; no UI work follows from it.
        if (uidirty)
        {

            uidirty = false;
        }

        if (run)
        {

            // monitoredios gates the on-screen readouts. Wheel velocities are halved for display,
            // e.g. 150 shows as 75%.
            if (M.monitoredios)
            {
                float vr=0, vl=0;
                driving.getvelocity(ref vr, ref vl);
                tlm.text = (vl / 2).ToString() + "%";
                trm.text = (vr / 2).ToString() + "%";
                edistance.value = (float)se.distance;
                textedistance.text = se.distance.ToString() + " cm";
                nedistance.value = (float)sne.distance;
                textnedistance.text = sne.distance.ToString() + " cm";
            
            }
            if (manual)
            {
                if (M.monitoredios)
                {
                    // Scrollbar values 0..1 map to -200..200, e.g. 0.75 gives (0.25 * 400) = 100.
                    // scrm feeds the first Drive argument and sclm the second, and driving happens
                    // only while monitoredios is true.
                    driving.Drive((int)((scrm.value-0.5f) * 400), (int)((sclm.value-0.5f) * 400));
                }
               
            }
            else
            {
               
                // With no program running, auto mode holds the wheels still even if glm and grm
                // were set earlier.
                if (!progrunning)
                {
                    glm = 0;
                    grm = 0;
                }
                driving.Drive(glm, grm);
                if (M.monitoredios)
                {
                    // A power of -100..100 maps to 0..1 as 0.5 + power / 200, e.g. glm 50 gives
                    // 0.75. Each scrollbar is enabled only to set its value and is then disabled
                    // again, so it stays read-only in auto mode.
                    sclm.enabled = true;
                    sclm.value = 1 - (0.5f - glm / 200.0f);
                    sclm.enabled = false;

                    scrm.enabled = true;
                    scrm.value = 1 - (0.5f - grm / 200.0f);
                    scrm.enabled = false;
                }

            }

        }

    }

    bool progrunning = false;

    /// <summary>
    /// Called by msystem when the program starts or stops; auto mode drives only while this is
    /// true.
    /// </summary>
    public void ip_externprogmodechanged(bool running)
    {
        progrunning = running;
    }



    void Update()
    {
    }
    /// <summary>
    /// Marks the UI for refresh after a clone; nothing is copied from m.
    /// </summary>
    public void clone(msystem m)
    {
        uidirty = true;
    }
    //UI part
    public Scrollbar sclm;
    public Scrollbar scrm;
    public Text tlm;
    public Text trm;
    public Slider edistance;
    public Slider nedistance;
    public Text textedistance;
    public Text textnedistance;

    public Button fire;

    bool uidirty = false;
    bool run = false;

    public GameObject link;
    public GameObject unlink;

    public GameObject torso;
    public GameObject larm;
    public GameObject rarm;
    public GameObject lwheel;
    public GameObject rwheel;
    public GameObject whenrun=null;


    /// <summary>
    /// Fire button handler. It fires only in manual mode, since in auto mode shooting comes from
    /// the program.
    /// </summary>
    public void dofire()
    {
        if (manual)
        {
            launch.launch = true;
        }
    }

    /// <summary>
    /// link and unlink are shown alternately, and link being visible is what makes the two
    /// scrollbars move together.
    /// </summary>
    public void onlink()
    {
        link.SetActive(true);
        unlink.SetActive(false);
    }

    public void onunlink()
    {
        link.SetActive(false);
        unlink.SetActive(true);
    }

    /// <summary>
    /// While linked, copies scrm into sclm. If setting sclm in turn triggers onsclmchange, its
    /// inequality check finds the values equal, which stops the exchange after one step.
    /// </summary>
    public void onscrmchange()
    {
        if (link.activeInHierarchy)
        {
            if (sclm.value != scrm.value) { sclm.value = scrm.value; }
        }
    }
    public void onsclmchange()
    {
        if (link.activeInHierarchy)
        {
            if (sclm.value != scrm.value) { scrm.value = sclm.value; }
        }
    }


    // PACKETS
    // - robot parts transforms (position + quaternion) - 7 floats each
    // - all clients projectiles transform (position + quaternion) - 7 floats * N projectiles
    int lastsendtick = 0;
    bool lastvisibleprojectile = false;

    /// <summary>
    /// Pose last sent for the body (index 0), rwheel, lwheel, torso, larm and rarm (1 to 5) and
    /// each projectile (6 onward); used to decide whether a new packet is needed.
    /// </summary>
    Vector3[] lastv = null;
    Quaternion[] lastq = null;
    int nlastprojectiles = 0;

    /// <summary>
    /// Returns the size of the next packet, or 0 when forsending is true and nothing needs sending.
    /// A packet is due when the key-frame delay has passed since the last send, the projectile
    /// count changed, or any tracked position or rotation differs from the last sent one according
    /// to talsaromain.isdiff; with forsending false it always returns the full size.
    /// </summary>
    public int getnetworkpacketlen(bool forsending)
    {

        // The cache arrays are recreated whenever the projectile count changes, with new entries
        // zeroed. Because getnetworkpacket calls this first, its writes to index 6 + i always fit.
        if (lastv == null || lastv.Length != 6 + projectilesparents.transform.childCount) lastv = new Vector3[6 + projectilesparents.transform.childCount];
        if (lastq == null || lastq.Length != 6 + projectilesparents.transform.childCount) lastq = new Quaternion[6 + projectilesparents.transform.childCount];


        int l = 0;
        bool send = false;
        if (forsending) // Is it time to send a key frame (no linear regression possible) or a modifier frame ?
        {
            // Environment.TickCount counts milliseconds, so networkkeyframedelay is compared in
            // the same unit.
            if (System.Environment.TickCount - lastsendtick > talsaromain.networkkeyframedelay) send = true;
            else
            {
                if (nlastprojectiles != projectilesparents.transform.childCount) send = true;
                else if (talsaromain.isdiff(base.transform.position, lastv[0]) || talsaromain.isdiff(base.transform.rotation, lastq[0]) ||
                    talsaromain.isdiff(rwheel.transform.localPosition, lastv[1]) || talsaromain.isdiff(rwheel.transform.localRotation, lastq[1]) ||
                    talsaromain.isdiff(lwheel.transform.localPosition, lastv[2]) || talsaromain.isdiff(lwheel.transform.localRotation, lastq[2]) ||

                    talsaromain.isdiff(torso.transform.localPosition, lastv[3]) || talsaromain.isdiff(torso.transform.localRotation, lastq[3]) ||
                    talsaromain.isdiff(larm.transform.localPosition, lastv[4]) || talsaromain.isdiff(larm.transform.localRotation, lastq[4]) ||
                    talsaromain.isdiff(rarm.transform.localPosition, lastv[5]) || talsaromain.isdiff(rarm.transform.localRotation, lastq[5])
                    )
                {
                    send = true;
                }
                else
                {
                    // Stops at the first projectile whose position or rotation changed.
                    for (int i = 0; i < projectilesparents.transform.childCount; i++)
                    {
                        if (talsaromain.isdiff(projectilesparents.transform.GetChild(i).localPosition, lastv[6 + i]))
                        {
                            send = true;
                            break;
                        }
                        if (talsaromain.isdiff(projectilesparents.transform.GetChild(i).localRotation, lastq[6 + i]))
                        {
                            send = true;
                            break;
                        }
                    }
                }
            }
        }
        else send = true;





        if (send)
        {
            // Length header, six part transforms and N projectile transforms of 7 floats each,
            // then the visibility flag and the projectile count: with 2 projectiles, 4 + 8 * 28 +
            // 4 + 4 = 236.
            l = 4 + (6 + projectilesparents.transform.childCount) * 7 * sizeof(float) + 4 + 4;
        }


        return l;
    }
    /// <summary>
    /// Writes the packet in the order receivenetworkpacket reads it, starting with the total length
    /// from getnetworkpacketlen(true). Each value sent is also copied into lastv or lastq, so the
    /// next change check compares against it.
    /// </summary>
    public byte[] getnetworkpacket()
    {
        int l = getnetworkpacketlen(true);

        byte[] b = new byte[0];

        talsaromain.push(ref b, l);
        // The body uses its world position and rotation; every other part uses its local
        // transform.
        talsaromain.push(ref b, base.transform.position);
        lastv[0] = talsaromain.clone(base.transform.position);
        talsaromain.push(ref b, base.transform.rotation);
        lastq[0] = talsaromain.clone(base.transform.rotation);

        talsaromain.push(ref b, rwheel.transform.localPosition);
        lastv[1] = talsaromain.clone(rwheel.transform.localPosition);
        talsaromain.push(ref b, rwheel.transform.localRotation);
        lastq[1] = talsaromain.clone(rwheel.transform.localRotation);
        talsaromain.push(ref b, lwheel.gameObject.transform.localPosition);
        lastv[2] = talsaromain.clone(lwheel.gameObject.transform.localPosition);
        talsaromain.push(ref b, lwheel.gameObject.transform.localRotation);
        lastq[2] = talsaromain.clone(lwheel.gameObject.transform.localRotation);

        talsaromain.push(ref b, torso.transform.localPosition);
        lastv[3] = talsaromain.clone(torso.transform.localPosition);
        talsaromain.push(ref b, torso.transform.localRotation);
        lastq[3] = talsaromain.clone(torso.transform.localRotation);
        talsaromain.push(ref b, larm.transform.localPosition);
        lastv[4] = talsaromain.clone(larm.transform.localPosition);
        talsaromain.push(ref b, larm.transform.localRotation);
        lastq[4] = talsaromain.clone(larm.transform.localRotation);
        talsaromain.push(ref b, rarm.transform.localPosition);
        lastv[5] = talsaromain.clone(rarm.transform.localPosition);
        talsaromain.push(ref b, rarm.transform.localRotation);
        lastq[5] = talsaromain.clone(rarm.transform.localRotation);




        // Visibility of the launcher's projectile is sent as an int, 1 or 0, ahead of the
        // projectile count.
        talsaromain.push(ref b, launch.projectile.activeSelf ? 1 : 0);
        lastvisibleprojectile = launch.projectile.activeSelf;
        talsaromain.push(ref b, projectilesparents.transform.childCount);
        nlastprojectiles = projectilesparents.transform.childCount;


        for (int i = 0; i < projectilesparents.transform.childCount; i++)
        {
            talsaromain.push(ref b, projectilesparents.transform.GetChild(i).localPosition);
            lastv[6 + i] = talsaromain.clone(projectilesparents.transform.GetChild(i).localPosition);
            talsaromain.push(ref b, projectilesparents.transform.GetChild(i).localRotation);
            lastq[6 + i] = talsaromain.clone(projectilesparents.transform.GetChild(i).localRotation);
        }
        // Restarts the key-frame timer used by getnetworkpacketlen.
        lastsendtick = System.Environment.TickCount;

        // The computed length must equal the number of bytes actually written.
        if (b.Length != l) Debug.LogError("packet len error");


        return b;
    }


    /// <summary>
    /// Applies a packet from getnetworkpacket. It checks that the first int equals the packet's own
    /// length, then sets the body and part transforms and the launcher projectile's visibility, and
    /// makes the children of projectilesparents match the received projectiles.
    /// </summary>
    public void receivenetworkpacket(byte[] b)
    {
        int pos = 0;
        int len = 0;
        if (b.Length >= 4) talsaromain.pop(ref b, ref pos, ref len);

        // A packet whose header does not match its actual size is ignored entirely.
        if (b.Length == len)
        {

            Vector3 p = new Vector3(0, 0, 0);
            talsaromain.pop(ref b, ref pos, ref p);
            base.transform.position = new Vector3(p.x, p.y, p.z);

            Quaternion q = new Quaternion();
            talsaromain.pop(ref b, ref pos, ref q);
            base.transform.rotation = new Quaternion(q.x, q.y, q.z, q.w);


            talsaromain.pop(ref b, ref pos, ref p);
            talsaromain.pop(ref b, ref pos, ref q);
            rwheel.transform.localPosition = p;
            rwheel.transform.localRotation = q;

            talsaromain.pop(ref b, ref pos, ref p);
            talsaromain.pop(ref b, ref pos, ref q);
            lwheel.transform.localPosition = p;
            lwheel.transform.localRotation = q;

            talsaromain.pop(ref b, ref pos, ref p);
            talsaromain.pop(ref b, ref pos, ref q);
            torso.transform.localPosition = p;
            torso.transform.localRotation = q;

            talsaromain.pop(ref b, ref pos, ref p);
            talsaromain.pop(ref b, ref pos, ref q);
            larm.transform.localPosition = p;
            larm.transform.localRotation = q;

            talsaromain.pop(ref b, ref pos, ref p);
            talsaromain.pop(ref b, ref pos, ref q);
            rarm.transform.localPosition = p;
            rarm.transform.localRotation = q;
            int vp = 0;
            talsaromain.pop(ref b, ref pos, ref vp);
            launch.projectile.SetActive(vp == 1);

            int n = 0;
            talsaromain.pop(ref b, ref pos, ref n);
            // n is checked against the full packet size before any projectile is touched, e.g. n =
            // 2 needs exactly 236 bytes. The long cast keeps the product from overflowing int when
            // n is very large.
            if (n < 0 || 4 + (6 + (long)n) * 7 * sizeof(float) + 4 + 4 != b.Length) return;
            // Missing projectiles are cloned from launch.projectile and parented; surplus ones are
            // destroyed from the end, so indices 0 to n - 1 remain the ones the loop below fills.
            if (projectilesparents.transform.childCount != n)
            {
                if (projectilesparents.transform.childCount < n)
                {
                    for (int i = projectilesparents.transform.childCount; i < n; i++)
                    {
                        GameObject projectile = Instantiate(this.launch.projectile);
                        projectile.transform.SetParent(projectilesparents.transform);
                    }
                }
                else
                {
                    for (int i = projectilesparents.transform.childCount - 1; i >= n; i--)
                    {
                        UnityEngine.Object.Destroy(projectilesparents.transform.GetChild(i).gameObject);
                    }
                }
            }
            for (int i = 0; i < n; i++)
            {
                talsaromain.pop(ref b, ref pos, ref p);
                talsaromain.pop(ref b, ref pos, ref q);
                projectilesparents.transform.GetChild(i).localPosition = p;
                projectilesparents.transform.GetChild(i).localRotation = q;
                // Each received projectile is activated, including clones of a launcher projectile
                // that was inactive.
                projectilesparents.transform.GetChild(i).gameObject.SetActive(true);
            }
        }

    }
}
