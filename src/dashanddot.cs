/*
 * Connects a simulated Dash robot to two scripting front ends: a Scratch-like block interpreter
 * and a Python interpreter. Start subscribes its callbacks to the msystem, interpretor and ipython
 * components found on the same GameObject. Blocks (through is_externcycle) and Python calls
 * (through Apply) only store clamped goals in glm, grm, gah and ge. FixedUpdate later copies those
 * goals to the wheel hinge motors, the head and the eyes, or in manual mode takes the outputs from
 * the scrollbars instead. Warmup starts a run in auto mode and clears the import flag, and
 * terminate makes FixedUpdate stop acting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static iscratch;
using PythonSharp.Exceptions;
using PythonSharp.Language;


public class dashanddot : MonoBehaviour,IFunction
{
	//
	// General attributes
	//

	private msystem M;

	//
	// Specific parts
	//
	public HingeJoint lwheel;
	public HingeJoint rwheel;
	public dashdotsensor sensor;
	public dashanddothead head;
	public dashdoteyes eyes;
	//
	// Scratch extension specific
	//

	private int
		glm,
		grm,
		ge;

	/// <summary>
	/// Head angle goal in degrees, clamped to -90..90.
	/// </summary>
	private float
		gah;

	/// <summary>
	/// True between warmup and terminate; FixedUpdate does nothing while it is false.
	/// </summary>
	private bool run;

	private interpretor INTER;
	private ipython IPY;
	PythonSharp.Machine machine;

	private bool uidirty;
	/// <summary>
	/// Set by setmanual and setauto; every warmup returns to auto.
	/// </summary>
	private bool manual;
	public GameObject manualimage;
	public GameObject autoimage;
	public GameObject whenrun;
	public GameObject anytime;

	public Scrollbar sclm;
	public Scrollbar scrm;	
	public Slider usdistance;

	public Text textdistance;
	public Text tlm;
	public Text trm;

	public Scrollbar sch;
	public Scrollbar sce;	
	public Text th;
	public Text te;

	/// <summary>
	/// Bodies whose linear and angular velocities are zeroed by is_externreset.
	/// </summary>
	public Rigidbody[] rbs;

	/// <summary>
	/// Set from msystem's program-mode event; in auto mode a false value makes FixedUpdate zero
	/// every goal on each step.
	/// </summary>
	bool progrunning = false;
	public GameObject link;
	public GameObject unlink;


	//
	// Emulator callbacks
	//

	void is_externwarmup()
	{
		// Clearing the flag means a Python script has to import dash again in each run, otherwise
		// Apply throws.
		for (var v=0; v<_importloaded.Length; ++v) _importloaded[v]=0;
		glm=grm=ge=0;
		gah=0;
		JointMotor jm=lwheel.motor;
		jm.targetVelocity=0;
		lwheel.motor=jm;
		jm=rwheel.motor;
		jm.targetVelocity=0;
		rwheel.motor=jm;
		// 400 is the value the sensor reports when its ray hits nothing.
		sensor.distance=400;

		run=true;

		setauto();
		whenrun.SetActive(true);
		anytime.SetActive(!talsaromain.playermode);
	}

	void is_externreset()
	{
		// Puts the outputs back to rest: eyes off, head straight, motors stopped, sensor at its
		// no-hit value; unlike warmup it leaves the goals, the mode and the import flags as they
		// are.
		eyes.activeeyese=0;
		head.hangle=0;
		JointMotor jm=lwheel.motor;
		jm.targetVelocity=0;
		lwheel.motor=jm;
		jm=rwheel.motor;
		jm.targetVelocity=0;
		rwheel.motor=jm;
		sensor.distance=400;

		for (var i=0; i<rbs.Length;i++)
		{
			rbs[i].velocity=new Vector3(0,0,0);
			rbs[i].angularVelocity=new Vector3(0,0,0);
		}
	}

	void is_externterminate()
	{
		run=false;
		autoimage.SetActive(false);
		manualimage.SetActive(false);
		whenrun.SetActive(false);
	}
	void ip_getscratchblocksandcats(ref string cats,ref string blks)
	{
		cats=language.gettranslation(frcatdef);
		blks=language.gettranslation(frblockdef);
	}

	void is_debuginfos(uint id,ref System.Collections.Generic.List<iscratch._iSi> piS,uint pos,ref string result)
	{
		uint ref1 = id;
		// Only this one block id gets debug text; for any other id result is left untouched.
		if (ref1 != 234881024) return;
		result = sensor.distance+" cm";
	}

	void is_externvalue(uint id,ref _iS piS,ref double v,uint pos,uint poscvalue)
	{
		switch (id)
		{
		// The sensor-distance value block; for any other id v is left unchanged.
		case 0xe000000:
			v = sensor.distance;
			break;
		}
	}


    void is_externbvalue(uint id, ref _iS piS, ref bool v, uint pos, uint poscvalue)
    {
    }

    void is_externcycle(uint id,ref _iS piS,ref int tobeactivated,int next,int count)
	{
		_iSi si;
		switch (id)
		{
		case 0xe000008:
			// Hands control to the following block; when next is -1 tobeactivated keeps its value.
			if ((next != -1)) tobeactivated = next;
			// Argument position 1 holds the right motor power and position 3 the left one, in the
			// order of the two fields in the block text; for example 150 and -30 end up as grm=100
			// and glm=-30.
			int t3 = (int)INTER.computevalue(ref piS, (uint)count, 1);
			int tt3 = (int)INTER.computevalue(ref piS, (uint)count, 3);
			
			if (t3 > 100) t3 = 100;
			if (t3 < -100) t3 = -100;
			if (tt3 > 100) tt3 = 100;
			if (tt3 < -100) tt3 = -100;
			glm = tt3;
			grm = t3;
			si = piS._iSis[count];
			INTER.setstat(ref si.stat, 0);
			piS._iSis[count] = si;
			break;
		case 0xe000007:
			if ((next != -1)) tobeactivated = next;
			// Fractional angles are kept; 120 is stored as 90.
			float th = (float)INTER.computevalue(ref piS, (uint)count, 1);
			if (th < -90) th = -90;
			if (th > 90) th = 90;
			gah = th;
			si = piS._iSis[count];
			INTER.setstat(ref si.stat, 0);
			piS._iSis[count] = si;
			break;
		case 0xe000006:
			if ((next != -1)) tobeactivated = next;
			// The value is truncated to an int before clamping, so 3.9 gives eye level 3.
			int th2 = (int)INTER.computevalue(ref piS, (uint)count, 1);
			if (th2 < 0) th2 = 0;
			if (th2 > 7) th2 = 7;
			ge = th2;
			si = piS._iSis[count];
			INTER.setstat(ref si.stat, 0);
			piS._iSis[count] = si;
			break;
		}
	}

	public object Apply(string name,MonoBehaviour MB,IContext context,System.Collections.Generic.IList<object> arguments,System.Collections.Generic.IDictionary<string,object> namedArguments)
	{
		// Flag 0 is set by ip_importloaded when the script imports dash, the only entry of
		// _imports, and is cleared again at every warmup.
		if (_importloaded[0]==0)
		{
			throw new TypeError("no dash module imported");
		}

		switch (name)
		{
		case "dash_dist":
			// A null argument list counts as empty here, whereas the other cases require a
			// non-null positional list.
			if (((arguments != null) && (arguments.Count != 0)) || ((namedArguments != null) && (namedArguments.Count != 0)))
			{
				throw new TypeError("dash.dist expect no argument");
			}

			return sensor.distance;
		case "dash_mot":
			if (((arguments == null) || (arguments.Count != 2)) || ((namedArguments != null) && (namedArguments.Count != 0)))
			{
				throw new TypeError("dash.mot expect 2 arguments");
			}

			float d;
			// Each argument is parsed from its ToString text; when parsing fails TryParse leaves
			// 0, so a bad argument stops that motor instead of raising an error.
			float.TryParse(arguments[0].ToString(),out d);
			float th;
			float.TryParse(arguments[1].ToString(),out th);
			// Truncation toward zero: 49.9 becomes 49.
			int t1=(int)d;
			int t2=(int)th;

			if (t1 > 100) t1 = 100;
			if (t1 < -100) t1 = -100;
			if (t2 > 100) t2 = 100;
			if (t2 < -100) t2 = -100;
			// The first argument drives the right motor and the second the left one, as the help
			// text says.
			glm = t2;
			grm = t1;
			break;
		case "dash_headangle":
			if (((arguments == null) || (arguments.Count != 1)) || ((namedArguments != null) && (namedArguments.Count != 0)))
			{
				throw new TypeError("dash.headangle expect 1 arguments");
			}

			// Parses straight into the goal; an unparsable argument sets gah to 0.
			float.TryParse(arguments[0].ToString(),out gah);
			if (gah < -90) gah = -90;
			if (gah > 90) gah = 90;
			break;
		case "dash_showeye":
			if (((arguments == null) || (arguments.Count != 1)) || ((namedArguments != null) && (namedArguments.Count != 0)))
			{
				throw new TypeError("dash.showeye expect 1 arguments");
			}

			// int.TryParse rejects text such as "3.5", which leaves ge at 0.
			int.TryParse(arguments[0].ToString(),out ge);
			if (ge < 0) ge = 0;
			if (ge > 7) ge = 7;
			break;
		}
		
		// return the "None" type
		return null;
	} // end of Apply()


	void ip_addpfunctions(ref PythonSharp.Machine _machine)
	{
		machine=_machine;

		// Every name maps to this same object; Apply tells the functions apart by its name
		// argument.
		machine.environment.SetValue("dash_mot",this);
		machine.environment.SetValue("dash_dist",this);
		machine.environment.SetValue("dash_headangle",this);
		machine.environment.SetValue("dash_showeye",this);
	}

	void ip_getrkeywords(ref ipython.keyword[] rkeywords)
	{
		rkeywords=keywords;
	}


	void ip_getimports(ref string [] imports)
	{
		imports=_imports;
	}

	/// <summary>
	/// pos indexes _importloaded in the order of _imports, which has a single entry here.
	/// </summary>
	void ip_importloaded(int pos)
	{
		_importloaded[pos]=1;
	}

	void ip_getpwords(ref string[] pwords)
	{
		if (language.newlang=="fr")
		{
			pwords=pwordsfr;
		}
		else pwords=pwordsen;
	}

	/// <summary>
	/// One block per line with fields split by '#'; the hex ids here are the ones is_externcycle
	/// and is_externvalue switch on.
	/// </summary>
	private string frblockdef="regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff"+
							  "\r\nregular#2#e000007#Tourner la tête à {V:0} degrés#f06080#f0bfff"+
							  "\r\nregular#2#e000006#Afficher oeil {V:7}#f06080#f0bfff"+
							  "\r\nvalue#2#e000000#Distance capteur en cm#706025#e6bf4c";

	private string frcatdef="Dash#2#ff6699";

	private string [] pwordsfr={"dash","Bibilothèque pour Dash",
								"dash.mot(50,50)","dash.mot(<droite>,<gauche>)\nParamètres: défini la puissance des moteurs droit et gauche entre -100 et 100",
								"dash.dist()","Retourne la distance mesurée par le capteur en cm",
								"dash.headangle(90)","dash.headangle(<angle>)\nParamètre: défini l'angle de la tête en degrés entre -90 et 90",
								"dash.showeye(7)","dash.showeye(<v>)\nParamètre: défini la hauteur d'affichage des segments de l'oeil entre 0 et 7"};

	private string [] pwordsen={"dash","Dash library",
								"dash.mot(50,50)","dash.mot(<right>,<left>)\nArguments: set the right and left motors power between -100 and 100",
								"dash.dist()","Return sensor distance in cm",
								"dash.headangle(90)","dash.headangle(<angle>)\nArgument: set the head angle in degrees between -90 and 90",
								"dash.showeye(7)","dash.showeye(<v>)\nArgument: set the eye segments display between 0 and 7"};

	private string startpythonfr="#Script Python associé au robot Dash\n\n"+
								 "# dash.mot(<droite>,<gauche>)\n# dash.headangle(<angle>)\n# dash.showeye(<v>)\n# dash.dist()\n\n\nimport dash\n\n";

	private string startpythonen="#Python script for the Dash robot\n\n"+
								 "# dash.mot(<right>,<left>)\n# dash.headangle(<angle>)\n# dash.showeye(<v>)\n# dash.dist()\n\n\nimport dash\n\n";



	void ip_getstartprog(ref string startprog)
	{
		if (language.newlang=="fr")
		{
			startprog=startpythonfr;
		}
		else startprog=startpythonen;
	}

	/// <summary>
	/// Maps the dotted names users write in Python to the flat names registered in
	/// ip_addpfunctions.
	/// </summary>
	public static ipython.keyword[] keywords=
	{
		new ipython.keyword{o="dash.mot",n="dash_mot"},

		new ipython.keyword{o="dash.dist",n="dash_dist"},

		new ipython.keyword{o="dash.headangle",n="dash_headangle"},

		new ipython.keyword{o="dash.showeye",n="dash_showeye"}
	};

	private int [] _importloaded=new int[1];
	private string [] _imports={"dash"};


	void Start ()
	{
		uidirty=true;

		IPY=gameObject.GetComponent<ipython>();
		INTER=gameObject.GetComponent<interpretor>();
		M=gameObject.GetComponent<msystem>();
		if (M!=null)
		{
			M.externprogmodechanged+=ip_externprogmodechanged;
			M.getscratchblockandcats+=ip_getscratchblocksandcats;
			M.externwarmupeevent+=is_externwarmup;
			M.externterminateevent+=is_externterminate;
			M.externreset+=is_externreset;
		}
		if (INTER!=null)
		{
			INTER.externcycleevent+=is_externcycle;
			INTER.externvalueevent+=is_externvalue;
			INTER.externbvalueevent+=is_externbvalue;
			INTER.externdebuginfosevent+=is_debuginfos;
		}
		if (IPY!=null)
		{
			IPY.externgetpwords+=ip_getpwords;
			IPY.externgetstartprog+=ip_getstartprog;
			IPY.externgetimports+=ip_getimports;
			IPY.externimportloaded+=ip_importloaded;
			IPY.externaddpfunctions+=ip_addpfunctions;
			IPY.externgetrkeywords+=ip_getrkeywords;
		}

		// Starts idle, with the mode images hidden, until msystem sends a warmup.
		is_externterminate();
	}

	public void setmanual()
	{
		manual=true;
		autoimage.SetActive(false);
		manualimage.SetActive(true);
		sclm.enabled=true;
		scrm.enabled=true;
		sce.enabled=true;
		sch.enabled=true;
	}

	public void setauto()
	{
		manual=false;
		autoimage.SetActive(true);
		manualimage.SetActive(false);
		sclm.enabled=false;
		scrm.enabled=false;
		sce.enabled=false;
		sch.enabled=false;
	}

	public void ip_externprogmodechanged(bool running)
	{
		progrunning=running;
	}


	void FixedUpdate ()
	{

		if (uidirty)
		{
			uidirty=false;
		}

		if (run)
		{
			// The readouts are refreshed only while M.monitoredios is true.
			if (M.monitoredios)
			{
				usdistance.value=(float)	sensor.distance;
				// Target velocity is ten times the percent, so dividing by 10 shows the power
				// again: 500 reads as 50%.
				tlm.text=((int)(lwheel.motor.targetVelocity/10.0f)).ToString()+"%";
				trm.text=((int)(rwheel.motor.targetVelocity/10.0f)).ToString()+"%";
				th.text=((int)head.hangle).ToString()+"°";
				te.text=(eyes.activeeyese).ToString();
				textdistance.text=sensor.distance+" cm";
				if (sce.value<0) sce.value=0;
			}

			if (manual)
			{
				if (M.monitoredios)
				{
					JointMotor jm=lwheel.motor;
					// Maps the bar's 0..1 range to -1000..1000; 0.75 gives 500, the same scale
					// auto mode uses.
					jm.targetVelocity=((sclm.value-0.5f)*2000.0f);
					lwheel.motor=jm;
					jm=rwheel.motor;
					jm.targetVelocity=((scrm.value-0.5f)*2000.0f);
					rwheel.motor=jm;
					// Truncates, so a bar at 0.5 gives eye level 3 and only 1.0 reaches 7.
					eyes.activeeyese=(int)(sce.value*7.0f);
					head.hangle=(sch.value-0.5f)*180.0f;
				}
			}
			else
			{
				// With no program running, the goals are forced to zero on every step, so the
				// robot stops with its head centred and eyes off.
				if (!progrunning)
				{
					glm=0;
					grm=0;
					ge=0;
					gah=0;
				}
				JointMotor jm=lwheel.motor;
				// Percent times 10: a glm of 100 becomes a target velocity of 1000.
				jm.targetVelocity=glm*10;
				lwheel.motor=jm;
				jm=rwheel.motor;
				jm.targetVelocity=grm*10;
				rwheel.motor=jm;
				eyes.activeeyese=ge;
				head.hangle=gah;
				if (M.monitoredios)
				{
					sclm.enabled=true;
					// Inverse of the manual mapping, 0.5 + glm/200, so -100, 0 and 100 place the
					// bar at 0, 0.5 and 1.
					sclm.value=1-(0.5f-(float)glm/200.0f);
					// Each bar is enabled just for the write and left disabled afterwards, the
					// state setauto sets.
					sclm.enabled=false;
					scrm.enabled=true;
					scrm.value=1-(0.5f-(float)grm/200.0f);
					scrm.enabled=false;
					sce.enabled=true;
					sce.value=(float)ge/7.0f;
					sce.enabled=false;
					sch.enabled=true;
					sch.value=1-(0.5f-gah/180.0f);
					sch.enabled=false;
				}
			}
		}
	}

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

	public void onscrmchange()
	{
		if (link.activeInHierarchy)
		{
			// When linked, the moved bar copies its value to the other one; the inequality test
			// ends the exchange once both match.
			if (sclm.value!=scrm.value)
			{
				sclm.value=scrm.value;
			}
		}
	}

	public void onsclmchange()
	{
		if (link.activeInHierarchy)
		{
			if (sclm.value!=scrm.value)
			{
				scrm.value=sclm.value;
			}
		}
	}

	void Update ()
	{
	}
}
