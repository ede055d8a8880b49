/*
 * Simulates a two-wheeled robot in Unity and lets two program engines drive it: a block
 * interpreter, through message-ID events, and a Python machine, through the IFunction.Apply entry
 * point. Start subscribes the handlers to the msystem, interpretor and ipython components found on
 * the same object. Scripts only store motor powers in glm and grm and set LED colors; FixedUpdate
 * turns those powers, or the sliders in manual mode, into hinge-motor target velocities and
 * mirrors sensor readings to the UI. Save, load and clone carry the body color, and the network
 * methods send and apply the body and wheel poses plus the LED colors. mbotlinesensor raycasts
 * every frame to produce the rstat and lstat flags that both engines read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;

using UnityEngine.UI;
using SixThreeZero.UI;

using PythonSharp;
using PythonSharp.DataModel;
using PythonSharp.Language;
using PythonSharp.Operand;
using PythonSharp.Library;
using PythonSharp.Exceptions;

public class mbot:MonoBehaviour,IFunction
{
	/// <summary>
	/// These IDs match the hex ids in frblockdef (e000000 to e00000a), which ties each block
	/// definition to its case in the is_extern handlers.
	/// </summary>
	const uint MSG_ID_USDISTMESURE=0xE000000;
	const uint MSG_ID_LINERSENSOR=0xE000001;
	const uint MSG_ID_LINELSENSOR=0xE000002;
	const uint MSG_ID_SETMOTORS=0xE000008;
	const uint MSG_ID_SETCOLORR=0xE000009;
	const uint MSG_ID_SETCOLORL=0xE00000A;

	msystem M;
	public HingeJoint lwheel,rwheel;
	public mbotussensor us;
	public mbotlinesensor ls;
	public Renderer ledr,ledl;
	public VLB.VolumetricLightBeam vlr;
	public VLB.VolumetricLightBeam vll;
	
	public AudioSource audiomotors;
	bool playingmotorsound=false;
	
	public GameObject manualimage;
	public GameObject autoimage;
	/// <summary>
	/// Commanded left and right powers, clamped to -100..100 by the script handlers; FixedUpdate
	/// doubles them into target velocity, so 100 gives 200.
	/// </summary>
	int glm=0;
	int grm=0;
	
	interpretor INTER;
	ipython IPY;
	Machine machine;

	string _True ;
	string _False;
	
	public GameObject whenrun;
	public GameObject anytime;
	public Scrollbar sclm,scrm;
	public Text tlm,trm;
	public Image lled,rled;
	public Slider usdistance;
	public Text textdistance;
	public GameObject rlinesensor;
	public GameObject llinesensor;
	
	/// <summary>
	/// Set whenever the body color may have changed, so the next FixedUpdate refreshes the
	/// bodycolor swatch.
	/// </summary>
	bool uidirty=true;
	public Image bodycolor;

	bool run=false;
	Color32 saveColor;
	
	/// <summary>
	/// Set through ip_externprogmodechanged; while false in auto mode, FixedUpdate zeroes motors
	/// and LEDs on every step.
	/// </summary>
	bool progrunning=false;

	public GameObject link,unlink;

	/// <summary>
	/// Tick and values of the last packet sent, compared by getnetworkpacketlen to decide whether a
	/// new packet is needed.
	/// </summary>
	int lastsendtick=0;
	Vector3 lastv1,lastv2,lastv3;
	Quaternion lastq1,lastq2,lastq3;
	Color lastcol1,lastcol2;

	/// <summary>
	/// Inputs are percentages; dividing by 100 gives Unity's 0..1 range, so (50,0,100) becomes
	/// (0.5,0,1). The beam color set here is what the network packet sends for this LED.
	/// </summary>
	void setledr(float r,float g,float b)
	{
		ledr.material.SetColor("_EmissionColor",new Color(r/100f,g/100f,b/100f));
		ledr.material.SetColor("_Color",new Color(r/100f,g/100f,b/100f));
		vlr.color=new Color(r/100f,g/100f,b/100f);
	}
	void setledl(float r,float g,float b)
	{
		ledl.material.SetColor("_EmissionColor",new Color(r/100f,g/100f,b/100f));
		ledl.material.SetColor("_Color",new Color(r/100f,g/100f,b/100f));
		vll.color=new Color(r/100f,g/100f,b/100f);
	}
	
	/// <summary>
	/// In manual mode FixedUpdate reads the two enabled sliders instead of glm and grm.
	/// </summary>
	public void setmanual()
	{
		manual=true;
		autoimage.SetActive(false);
		manualimage.SetActive(true);
		sclm.enabled=true;
		scrm.enabled=true;
	}
	public void setauto()
	{
		manual=false;
		autoimage.SetActive(true);
		manualimage.SetActive(false);
		sclm.enabled=false;
		scrm.enabled=false;
	}
	
	/// <summary>
	/// Runs on the msystem warmup event. Clearing the import flags means Python calls fail in Apply
	/// until the script imports mbot again. Motors, the ultrasonic distance (400), line flags, LEDs
	/// and the mode all start from a known state before run lets FixedUpdate take over.
	/// </summary>
	void is_externwarmup()
	{
		for(int j=0;j<_importloaded.Length;j++) _importloaded[j]=0;
		
		glm=0;
		grm=0;
		JointMotor m0;
		m0=lwheel.motor;
		m0.targetVelocity=0;
		lwheel.motor=m0;
		m0=rwheel.motor;
		m0.targetVelocity=0;
		rwheel.motor=m0;
		
		us.distance=400;
		ls.rstat=false;
		ls.lstat=false;
		
		setledl(0,0,0);
		setledr(0,0,0);	

		setauto();//default

		whenrun.SetActive(true);
		anytime.SetActive(!talsaromain.playermode);
		
		run=true;
	}
	/// <summary>
	/// Stops any motion left on the rigid body, if one is attached.
	/// </summary>
	void is_externreset()
	{
		Rigidbody rb=GetComponent<Rigidbody>();
		if(rb)
		{
			rb.velocity=new Vector3(0,0,0);
			rb.angularVelocity=new Vector3(0,0,0);
		}
	}
	/// <summary>
	/// Clearing run stops FixedUpdate from driving the wheels and refreshing the panels. Start also
	/// calls this, so the robot begins idle.
	/// </summary>
	void is_externterminate()
	{
		setledl(0,0,0);
		setledr(0,0,0);	
		
		run=false;
		
		autoimage.SetActive(false);
		manualimage.SetActive(false);
		whenrun.SetActive(false);
	}
	/// <summary>
	/// Supplies display text for the sensor blocks; for any other id, result is left untouched.
	/// </summary>
	void is_debuginfos(uint id,ref List<iscratch._iSi>piS,uint pos,ref string result)
	{
		switch(id)
		{
		case MSG_ID_USDISTMESURE:
			result=us.distance+" cm";
			break;
		case MSG_ID_LINERSENSOR:
			result=ls.rstat?_True:_False;
			break;
		case MSG_ID_LINELSENSOR:
			result=ls.lstat?_True:_False;
			break;
		}
	}		
	/// <summary>
	/// Only the ultrasonic block reports a number; other ids leave v unchanged.
	/// </summary>
	void is_externvalue(uint id,ref iscratch._iS piS,ref double v,uint pos,uint poscvalue)
	{
		switch(id)
		{
		case MSG_ID_USDISTMESURE:
		{
			v=us.distance;
		}
			break;
		}
	}
	void is_externbvalue(uint id,ref iscratch._iS piS,ref bool v,uint pos,uint poscvalue)
	{
		switch(id)
		{
		case MSG_ID_LINERSENSOR:
		{
			v=ls.rstat;
		}
			break;
		case MSG_ID_LINELSENSOR:
		{
			v=ls.lstat;
		}
			break;
		}
	
	}
	/// <summary>
	/// Executes the command blocks. Each case hands control to the next block unless next is -1,
	/// reads the block inputs at positions 1, 3 and 5 through computevalue, clamps them, applies
	/// the effect and sets the block's stat to 0.
	/// </summary>
	void is_externcycle(uint id,ref iscratch._iS piS,ref int tobeactivated,int next,int count)
	{
		switch(id)
		{
		case MSG_ID_SETCOLORR:
		{
			if(next!=-1) tobeactivated=next;
			
			float f0=(float)INTER.computevalue(ref piS,(uint)count,1);
			float f1=(float)INTER.computevalue(ref piS,(uint)count,3);
			float f2=(float)INTER.computevalue(ref piS,(uint)count,5);
			// Each component is clamped to 0..100, so 150 becomes 100 and -5 becomes 0.
			if(f0>100) f0=100;
			if(f0<0) f0=0;
			if(f1>100) f1=100;
			if(f1<0) f1=0;
			if(f2>100) f2=100;
			if(f2<0) f2=0;			
			
			setledr(f0,f1,f2);

			// The entry is copied into a local, its stat changed and the local stored back into
			// _iSis, so the update lands in the list.
			iscratch._iSi iSi=piS._iSis[count];
			INTER.setstat(ref iSi.stat,0);//yield
			piS._iSis[count]=iSi;
		}
			break;
		case MSG_ID_SETCOLORL:
		{
			if(next!=-1) tobeactivated=next;

			float f0=(float)INTER.computevalue(ref piS,(uint)count,1);
			float f1=(float)INTER.computevalue(ref piS,(uint)count,3);
			float f2=(float)INTER.computevalue(ref piS,(uint)count,5);
			if(f0>100) f0=100;
			if(f0<0) f0=0;
			if(f1>100) f1=100;
			if(f1<0) f1=0;
			if(f2>100) f2=100;
			if(f2<0) f2=0;			
			
			setledl(f0,f1,f2);

			iscratch._iSi iSi=piS._iSis[count];				
			INTER.setstat(ref iSi.stat,0);//yield
			piS._iSis[count]=iSi;
		}
			break;
		// The first input drives the right motor (grm) and the second the left (glm), in the same
		// order as the block label. The int cast truncates, so 45.7 becomes 45 before clamping to
		// -100..100.
		case MSG_ID_SETMOTORS:
		{
			if(next!=-1) tobeactivated=next;
			
			int S0=(int)INTER.computevalue(ref piS,(uint)count,1);
			int S1=(int)INTER.computevalue(ref piS,(uint)count,3);
			
			if(S0>100) S0=100;
			if(S0<-100) S0=-100;
			if(S1>100) S1=100;
			if(S1<-100) S1=-100;

			glm=S1;
			grm=S0;
			
			iscratch._iSi iSi=piS._iSis[count];				
			INTER.setstat(ref iSi.stat,0);//yield
			piS._iSis[count]=iSi;
		}
			break;					}
	}
	/// <summary>
	/// Handles every Python call registered in ip_addpfunctions, dispatching on the environment
	/// name. It throws TypeError unless ip_importloaded has marked the mbot import. Sensor getters
	/// return their value; setters return null.
	/// </summary>
	public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
	{
		if(_importloaded[0]==0)
		{
			throw new TypeError("no mbot module imported");
		}
		
		switch(name)
		{
		case "mbot_rightlinesensor":
		{
			// && binds tighter than ||, so the call fails when either list is non-null and
			// non-empty.
			if(arguments!=null  && arguments.Count!=0 || namedArguments!=null && namedArguments.Count!=0)
			{
				throw new TypeError("mbot.rightlinesensor expect no argument");
			}
			return ls.rstat;
		}
		case "mbot_leftlinesensor":
		{
			if(arguments!=null  && arguments.Count!=0 || namedArguments!=null && namedArguments.Count!=0)
			{
				throw new TypeError("mbot.leftlinesensor expect no argument");
			}
			return ls.lstat;
		}
		case "mbot_usdist":
		{
			if(arguments!=null  && arguments.Count!=0 || namedArguments!=null && namedArguments.Count!=0)
			{
				throw new TypeError("mbot.usdist expect no argument");
			}
			return us.distance;
		}
		case "mbot_rightled":
		{
			// A null argument list, a count other than three, or any named argument is rejected.
			if(arguments==null || arguments.Count!=3 || namedArguments!=null && namedArguments.Count!=0)
			{
				throw new TypeError("mbot.rightled expect 3 arguments");
			}
			float f0=0;
			// Each argument is parsed from its string form; a value float.TryParse cannot read
			// leaves 0.
			float.TryParse(arguments[0].ToString(),out f0);
			float f1=0;
			float.TryParse(arguments[1].ToString(),out f1);
			float f2=0;
			float.TryParse(arguments[2].ToString(),out f2);
			if(f0>100) f0=100;
			if(f0<0) f0=0;
			if(f1>100) f1=100;
			if(f1<0) f1=0;
			if(f2>100) f2=100;
			if(f2<0) f2=0;			
			
			setledr(f0,f1,f2);
		}
			break;		
		case "mbot_leftled":
		{
			if(arguments==null || arguments.Count!=3 || namedArguments!=null && namedArguments.Count!=0)
			{
				throw new TypeError("mbot.leftled expect 3 arguments");
			}
			float f0=0;
			float.TryParse(arguments[0].ToString(),out f0);
			float f1=0;
			float.TryParse(arguments[1].ToString(),out f1);
			float f2=0;
			float.TryParse(arguments[2].ToString(),out f2);
			if(f0>100) f0=100;
			if(f0<0) f0=0;
			if(f1>100) f1=100;
			if(f1<0) f1=0;
			if(f2>100) f2=100;
			if(f2<0) f2=0;			
			
			setledl(f0,f1,f2);
		}
			break;
		case "mbot_mot":
		{
			if(arguments==null || arguments.Count!=2 || namedArguments!=null && namedArguments.Count!=0)
			{
				throw new TypeError("mbot.mot expect 2 arguments");
			}
			float f0=0;
			float.TryParse(arguments[0].ToString(),out f0);
			float f1=0;
			float.TryParse(arguments[1].ToString(),out f1);
			
			// Values are truncated, then clamped: mbot.mot(150,-30.9) gives right 100 and left
			// -30.
			int S0=(int)f0;
			int S1=(int)f1;
			
			if(S0>100) S0=100;
			if(S0<-100) S0=-100;
			if(S1>100) S1=100;
			if(S1<-100) S1=-100;

			glm=S1;
			grm=S0;
		}
			break;			
		}
		return null;
		
	}
	/// <summary>
	/// Binds each underscore name to this component in the machine environment, so a Python call to
	/// that name reaches Apply with the name as its first argument. The keywords table maps the
	/// dotted names scripts use onto these names.
	/// </summary>
	void ip_addpfunctions(ref Machine _machine)
	{ 
		machine=_machine;
		
		machine.environment.SetValue("mbot_mot",this);
		machine.environment.SetValue("mbot_rightled",this);
		machine.environment.SetValue("mbot_leftled",this);
		machine.environment.SetValue("mbot_usdist",this);
		machine.environment.SetValue("mbot_rightlinesensor",this);
		machine.environment.SetValue("mbot_leftlinesensor",this);
	}

	/// <summary>
	/// One block per \r\n-separated line, with '#'-separated fields: block kind, a number, the hex
	/// message ID, the label with {V:default} inputs, and two hex color fields. The text goes
	/// through language.gettranslation before use.
	/// </summary>
	string frblockdef="regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff\r\nregular#2#e000009#Led droite R{V:100}% V{V:0}% B{V:0}%#f06080#f0bfff\r\nregular#2#e00000a#Led gauche R{V:100}% V{V:0}% B{V:0}%#f06080#f0bfff\r\nbvalue#2#e000001#Capteur de ligne droit#706025#e6bf4c\r\nbvalue#2#e000002#Capteur de ligne gauche#706025#e6bf4c\r\nvalue#2#e000000#Distance capteur us en cm#706025#e6bf4c";
	string frcatdef="mBot#2#ff6699";
	void ip_getscratchblocksandcats(ref string cats,ref string blks)
	{
		cats=language.gettranslation(frcatdef);
		blks=language.gettranslation(frblockdef);
	}

	void ip_getrkeywords(ref ipython.keyword[] rkeywords)
	{
		rkeywords=keywords;
	}
	void ip_getimports(ref string[] imports)
	{
		imports=_imports;
	}	
	/// <summary>
	/// pos indexes _imports; the only entry, "mbot", is index 0, which Apply checks.
	/// </summary>
	void ip_importloaded(int pos)
	{
		_importloaded[pos]=1;
	}	
	
	string[] pwordsfr={ "mbot","Bibilothèque pour mBot",
						"mbot.mot(50,50)","mbot.mot(<droite>,<gauche>)\nParamètres: défini la puissance des moteurs droit et gauche entre -100 et 100",
						"mbot.rightled(100,0,0)","mbot.rightled(<rouge>,<vert>,<bleu>)\nParamètres: défini la couleur de la led de droite par les trois comosantes rouge, vert et bleu entre 0 et 100",
						"mbot.leftled(100,0,0)","mbot.leftled(<rouge>,<vert>,<bleu>)\nParamètres: défini la couleur de la led de gauche par les trois comosantes rouge, vert et bleu entre 0 et 100",
						"mbot.usdist()","Retourne la distance mesurée par le capteur Ultra Son en cm",
						"mbot.rightlinesensor()","Retourne l'état vrai ou faux du capteur de ligne droit",
						"mbot.leftlinesensor()","Retourne l'état vrai ou faux du capteur de ligne gauche"
						};
												
	/// <summary>
	/// o is the dotted name written in scripts and n the environment name registered in
	/// ip_addpfunctions; the array is static, so all instances share it.
	/// </summary>
	public static ipython.keyword[] keywords= new ipython.keyword[] { new ipython.keyword() {o="mbot.mot",n="mbot_mot"},
																	new ipython.keyword() {o="mbot.rightled",n="mbot_rightled"},
																	new ipython.keyword() {o="mbot.leftled",n="mbot_leftled"},
																	new ipython.keyword() {o="mbot.usdist",n="mbot_usdist"},
																	new ipython.keyword() {o="mbot.rightlinesensor",n="mbot_rightlinesensor"},
																	new ipython.keyword() {o="mbot.leftlinesensor",n="mbot_leftlinesensor"} 
																};

	string[] pwordsen={ "mbot","mBot library",
						"mbot.mot(50,50)","mbot.mot(<right>,<left>)\nArguments: set the right and left motors power between -100 and 100",
						"mbot.rightled(100,0,0)","mbot.rightled(<red>,<green>,<blue>)\nArguments: set the right led color by defining the 3 basic colors red, green and blue between 0 and 100",
						"mbot.leftled(100,0,0)","mbot.leftled(<red>,<green>,<blue>)\nArguments: set the left led color by defining the 3 basic colors red, green and blue between 0 and 100",
						"mbot.usdist()","Return ultrasonic sensor distance in cm",
						"mbot.rightlinesensor()","Return the right line sensor stat: True or False",
						"mbot.leftlinesensor()","Return the left line sensor stat: True or False" };

	/// <summary>
	/// Returns pairs of example call and help text; any language other than "fr" gets English.
	/// </summary>
	void ip_getpwords(ref string[] pwords) //interpretor askes for language of py words
	{
		if(language.newlang=="fr")
		{
			pwords=pwordsfr;
		}
		else
		pwords=pwordsen;
	}
	string startpythonfr="#Script Python associé au robot mBot\n\n"+
						"# mbot.mot(<droite>,<gauche>)\n"+
						"# mbot.rightled(<rouge>,<vert>,<bleu>)\n"+
						"# mbot.leftled(<rouge>,<vert>,<bleu>)\n"+
						"# mbot.usdist()\n"+
						"# mbot.rightlinesensor()\n"+
						"# mbot.leftlinesensor()\n\n\n"+
						"import mbot\n\n";
	string startpythonen="#Python script for the mBot robot\n\n"+
						"# mbot.mot(<right>,<left>)\n"+
						"# mbot.rightled(<red>,<green>,<blue>)\n"+
						"# mbot.leftled(<red>,<green>,<blue>)\n"+
						"# mbot.usdist()\n"+
						"# mbot.rightlinesensor()\n"+
						"# mbot.leftlinesensor()\n\n\n"+
						"import mbot\n\n";

	/// <summary>
	/// Same language rule as ip_getpwords; both templates end with "import mbot" so a new script
	/// passes the import check in Apply.
	/// </summary>
	void ip_getstartprog(ref string startprog)
	{
		if(language.newlang=="fr")
			startprog=startpythonfr;
		else
			startprog=startpythonen;
	}
	
	/// <summary>
	/// Import flags parallel to _imports: set by ip_importloaded, cleared on warmup.
	/// </summary>
	int[] _importloaded=new int[1];
	string[] _imports={"mbot"};
	
	/// <summary>
	/// Each subscription block runs only when its component exists on the same object. The
	/// True/False labels are translated once here for is_debuginfos.
	/// </summary>
	void Start()
	{
		_True=language.gettranslation("Vrai");
		_False=language.gettranslation("Faux");
		
		uidirty=true;
		
		IPY=gameObject.GetComponent<ipython>();
		INTER= gameObject.GetComponent<interpretor>();
		M=gameObject.GetComponent<msystem>();
		
		if(M)
		{
			M.externprogmodechanged+= new msystem.is_externprogmodechanged(ip_externprogmodechanged);
			M.getscratchblockandcats+= new msystem.ip_getscratchblocksandcats(ip_getscratchblocksandcats);
			
			M.externwarmupeevent+=new msystem.is_externwarmup(is_externwarmup);
			M.externterminateevent+=new msystem.is_externterminate(is_externterminate);
			M.externreset+=new msystem.is_externreset(is_externreset);

			M.externload+=new msystem.is_externload(load);			
			M.externsave+=new msystem.is_externsave(save);			
			M.externclone+=new msystem.is_externclone(clone);
			M.getnetworkpacketlen+=new msystem.is_getnetworkpacketlen(getnetworkpacketlen);
			M.getnetworkpacket+=new msystem.is_getnetworkpacket(getnetworkpacket);
			M.receivenetworkpacket+=new msystem.is_receivenetworkpacket(receivenetworkpacket);
		}
		if(INTER)
		{
			INTER.externcycleevent+=new interpretor.is_externcycle(is_externcycle);
			INTER.externvalueevent+=new interpretor.is_externvalue(is_externvalue);
			INTER.externbvalueevent+=new interpretor.is_externbvalue(is_externbvalue);
			INTER.externdebuginfosevent+=new interpretor.is_externdebuginfos(is_debuginfos);
		}
		if(IPY)
		{
			IPY.externgetpwords+= new ipython.ip_getpwords(ip_getpwords);
			IPY.externgetstartprog+=new ipython.ip_getstartprog(ip_getstartprog);
			IPY.externgetimports+= new ipython.ip_getimports(ip_getimports);
			IPY.externimportloaded+=new ipython.ip_importloaded(ip_importloaded);
			IPY.externaddpfunctions+=new ipython.ip_addpfunctions(ip_addpfunctions);
			IPY.externgetrkeywords+= new ipython.ip_getrkeywords(ip_getrkeywords);
			
		}
		
		is_externterminate();
	}

	bool manual=false;
	
	
	/// <summary>
	/// Final choice from the picker: applies the color, marks the scene changed and re-enables the
	/// interaction that setbodycolor disabled.
	/// </summary>
	public void OnColorChanged(Color32 col)
	{
		dosetbodycolor(col);
		talsaromain.scenechanged=true;
		talsaromain.pleaseenableinteract=true;
	}
    /// <summary>
    /// Live preview while the picker is open; it sets no scene flags.
    /// </summary>
    public void OnColorChange(Color32 col)
    {
		dosetbodycolor(col);
	}
	/// <summary>
	/// Restores the color saved when the picker was opened.
	/// </summary>
	public void OnColorCancel()
	{
		dosetbodycolor(saveColor);
		talsaromain.pleaseenableinteract=true;
	}
	
	/// <summary>
	/// Saves the current color for OnColorCancel and blocks interaction until one of the picker
	/// callbacks re-enables it.
	/// </summary>
	public void setbodycolor()
	{
		saveColor=getbodycolor();
		talsaromain.pleasedisableinteract=true;
		UI_ColorPicker.Display(saveColor, true, false, OnColorChanged, OnColorChange, OnColorCancel);
	}
	
	public void ip_externprogmodechanged(bool running)
	{
		progrunning=running;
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
	/// <summary>
	/// While link is active, the two sliders mirror each other. The inequality check lets a
	/// mirrored change stop when it comes back through the other handler.
	/// </summary>
	public void onscrmchange()
	{
		if(link.activeInHierarchy)//ensures we have this event only on scrmchanged
		{
			if(sclm.value!=scrm.value)
			{
				sclm.value=scrm.value;
			}
		}
	}
	public void onsclmchange()
	{
		if(link.activeInHierarchy)
		{
			if(sclm.value!=scrm.value)
			{
				scrm.value=sclm.value;
			}
		}
	}
	
	/// <summary>
	/// Physics-step loop. Manual mode maps a slider value of 0..1 to a velocity of (v-0.5)*400, so
	/// 0 gives -200 and 1 gives 200, the same range as auto mode's power*2.
	/// </summary>
	void FixedUpdate()
	{
		if(uidirty)
		{
			bodycolor.color=getbodycolor();
			uidirty=false;
		}
		
		if(run)
		{
			if(M.monitoredios)
			{		
				usdistance.value=(float)us.distance;
				
				rlinesensor.SetActive(ls.rstat);
				llinesensor.SetActive(ls.lstat);
			
				rled.color=ledr.material.GetColor("_Color");
				lled.color=ledl.material.GetColor("_Color");
			
				// Halving the target velocity undoes the *2 scaling, so 200 shows as 100%.
				tlm.text=((int)(lwheel.motor.targetVelocity/2))+"%";
				trm.text=((int)(rwheel.motor.targetVelocity/2))+"%";

				textdistance.text=us.distance+" cm";
			}
			
			if(manual)
			{
				if(M.monitoredios)
				{
					JointMotor m0;
					m0=lwheel.motor;
					m0.targetVelocity=(sclm.value-0.5f)*400;
					lwheel.motor=m0;
					m0=rwheel.motor;
					m0.targetVelocity=(scrm.value-0.5f)*400;
					rwheel.motor=m0;	
				}
			}
			else
			{
				// Without a running program, auto mode forces the motors and LEDs off on every
				// step.
				if(!progrunning)
				{
					setledl(0,0,0);
					setledr(0,0,0);
					
					glm=0;
					grm=0;
				}
				
				JointMotor m0;
				m0=lwheel.motor;
				m0.targetVelocity=(glm*2);
				lwheel.motor=m0;
				
				m0=rwheel.motor;
				m0.targetVelocity=(grm*2);
				rwheel.motor=m0;
				
				if(M.monitoredios)
				{
					sclm.enabled=true;
					// This equals 0.5+power/200, so -100 moves the slider to 0, 50 to 0.75 and 100
					// to 1. Enabling the slider around the write and disabling it again keeps the
					// slider locked for the user.
					sclm.value=1-(0.5f-(glm/200f));
					sclm.enabled=false;
					scrm.enabled=true;
					scrm.value=1-(0.5f-(grm/200f));
					scrm.enabled=false;
				}
			}
		}
	}

	void Update()
	{
	}

	//bodycolor
	bool issamemat(Material mat1,string name2)
	{
		// Unity adds " (Instance)" to the name of a material instantiated through
		// Renderer.material; stripping it lets the name compare to "body".
		if(mat1==null) return false;
		string name1=mat1.name;
		int pos=name1.IndexOf(" (Instance)");
		if(pos>=0) name1=name1.Substring(0,pos);
		return (name1==name2);
	}
	/// <summary>
	/// Searches child renderers, inactive ones included, and returns the color of the first "body"
	/// material, or opaque black if none is found.
	/// </summary>
	Color32 getbodycolor()
	{
		Renderer[]ra=GetComponentsInChildren<Renderer>(true);

		int i;
		for(i=0;i<ra.Length;i++)
			if(issamemat(ra[i].material,"body"))
				break;
			
		Color32 c=new Color32(0,0,0,255);
		if(i<ra.Length)
		{
			c=(Color32)(ra[i].material.GetColor("_Color"));
		}
		
		return c;
	}
	
	/// <summary>
	/// Writes a 4, then the body color.
	/// </summary>
	public bool save(ref byte[]buff)
	{
		talsaromain.push(ref buff,4); //version
		Color32 c=getbodycolor();
		talsaromain.push(ref buff,c);
		
		return true;
	}
	/// <summary>
	/// Unlike getbodycolor, this recolors every renderer with a "body" material, not just the
	/// first.
	/// </summary>
	void dosetbodycolor(Color32 col)
	{
		uidirty=true;
		
		Renderer[]ra=GetComponentsInChildren<Renderer>(true);
		
		for(int i=0;i<ra.Length;i++)
			if(issamemat(ra[i].material,"body"))
			{
				ra[i].material.SetColor("_Color",col);
			}
	}
	/// <summary>
	/// Reads only a color at pos; if the pop fails, the body keeps its color and false is returned.
	/// </summary>
	public bool load(ref byte[] buff,ref int pos)
	{
		Color32 savecolor=new Color32(0,0,0,0);
		
		if(talsaromain.pop(ref buff,ref pos,ref savecolor))
		{			
			dosetbodycolor(savecolor);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Copies the body color from the mbot on the other msystem's object.
	/// </summary>
	public void clone(msystem m)
	{
		dosetbodycolor(m.gameObject.GetComponent<mbot>().getbodycolor());
		uidirty=true;
	}

	/// <summary>
	/// When sending, 0 means skip: the key-frame delay has not elapsed and neither the poses nor
	/// the LED colors have changed since the last packet. 96 fits the layout getnetworkpacket
	/// writes with 4-byte fields: a 4-byte length, three 12-byte vectors, three 16-byte quaternions
	/// and two 4-byte colors.
	/// </summary>
	public int getnetworkpacketlen(bool forsending)
	{
		if(forsending && Environment.TickCount-lastsendtick<=talsaromain.networkkeyframedelay && 
			vlr.color==lastcol1 && vll.color==lastcol2 &&
			!talsaromain.isdiff(lastv1,transform.position) && !talsaromain.isdiff(lastq1,transform.rotation) &&
			!talsaromain.isdiff(lastv2,rwheel.gameObject.transform.localPosition) && !talsaromain.isdiff(lastq2,rwheel.gameObject.transform.localRotation) &&
			!talsaromain.isdiff(lastv3,lwheel.gameObject.transform.localPosition) && !talsaromain.isdiff(lastq3,lwheel.gameObject.transform.localRotation)
			)
		{
			return 0;
		}
		return 96;
	}
	
	/// <summary>
	/// Field order is the contract with receivenetworkpacket: length, body position and rotation,
	/// right wheel rotation then position, left wheel rotation then position, right color, left
	/// color. Each value sent is cached for the next change check.
	/// </summary>
	public byte[] getnetworkpacket()
	{
		int len=getnetworkpacketlen(true);
		byte[]b=new byte[0];
		if(len==0) return b;
		
		talsaromain.push(ref b,len);
		
		talsaromain.push(ref b,transform.position);
		lastv1=talsaromain.clone(transform.position);
		talsaromain.push(ref b,transform.rotation);
		lastq1=talsaromain.clone(transform.rotation);
		
		talsaromain.push(ref b,rwheel.gameObject.transform.localRotation);
		lastq2=talsaromain.clone(rwheel.gameObject.transform.localRotation);
		talsaromain.push(ref b,rwheel.gameObject.transform.localPosition);
		lastv2=talsaromain.clone(rwheel.gameObject.transform.localPosition);

		talsaromain.push(ref b,lwheel.gameObject.transform.localRotation);
		lastq3=talsaromain.clone(lwheel.gameObject.transform.localRotation);
		talsaromain.push(ref b,lwheel.gameObject.transform.localPosition);
		lastv3=talsaromain.clone(lwheel.gameObject.transform.localPosition);
		
		talsaromain.push(ref b,(Color32)vlr.color);
		lastcol1=vlr.color;
		talsaromain.push(ref b,(Color32)vll.color);
		lastcol2=vll.color;
		
		lastsendtick=Environment.TickCount;
		
		// A length mismatch is only logged; the packet is still returned.
		if(b.Length!=len)
		{
			Debug.LogError("packet len error");
		}
		
		return b;
	}

	/// <summary>
	/// The packet is applied only when its stored length equals both the expected 96 and the buffer
	/// size; anything else is ignored.
	/// </summary>
	public void receivenetworkpacket(byte[] b)
	{
		int pos=0;
		int nlen=0;
		if(b.Length>=4) talsaromain.pop(ref b,ref pos,ref nlen);
		
		if(nlen==getnetworkpacketlen(false) && b.Length==nlen)
		{
			Vector3 v=new Vector3(0,0,0);
			talsaromain.pop(ref b,ref pos,ref v);
			transform.position=new Vector3(v.x,v.y,v.z);
			Quaternion q=new Quaternion();
			talsaromain.pop(ref b,ref pos,ref q);
			transform.rotation=new Quaternion(q.x,q.y,q.z,q.w);
			
			talsaromain.pop(ref b,ref pos,ref q);
			rwheel.gameObject.transform.localRotation=new Quaternion(q.x,q.y,q.z,q.w);
			talsaromain.pop(ref b,ref pos,ref v);
			rwheel.gameObject.transform.localPosition=new Vector3(v.x,v.y,v.z);

			talsaromain.pop(ref b,ref pos,ref q);
			lwheel.gameObject.transform.localRotation=new Quaternion(q.x,q.y,q.z,q.w);
			talsaromain.pop(ref b,ref pos,ref v);
			lwheel.gameObject.transform.localPosition=new Vector3(v.x,v.y,v.z);
			
			Color32 c=new Color32();
			talsaromain.pop(ref b,ref pos,ref c);
			// Color32 channels of 0..255 are converted back to percentages, so 255 becomes 100.
			setledr(c.r*100/255f,c.g*100/255f,c.b*100/255f);
			talsaromain.pop(ref b,ref pos,ref c);
			setledl(c.r*100/255f,c.g*100/255f,c.b*100/255f);
		}
	}	
}

/// <summary>
/// Each frame, casts a ray four units long from each ref1 toward its ref2 against layer 8 only. Any
/// hit makes the flag false; no hit, or a missing reference, leaves it true. This overwrites the
/// false values set in is_externwarmup.
/// </summary>
public class mbotlinesensor:MonoBehaviour
{
	public int distance=0;
	public GameObject grref1,grref2;
	public GameObject glref1,glref2;

	public bool rstat,lstat;
	
	void Start()
	{
		rstat=true;
		lstat=true;
	}

	void Update()
	{
		rstat=true;
		if(grref1!=null && grref2!=null)
		{
			Vector3 p=grref1.transform.position;
			Vector3 d=(grref2.transform.position-grref1.transform.position).normalized;
			Debug.DrawLine(grref1.transform.position,grref2.transform.position,Color.red);
			// RaycastAll returns every hit along the ray, but only whether any exist matters: the
			// loop below stops after its first pass.
			RaycastHit [] rh=Physics.RaycastAll(p,d,4,(1<<8));
			if(rh.Length!=0)
			{
				for(int i=0;i<rh.Length;i++)
				{
					rstat=false;
					break;
				}
			}
		}
		lstat=true;
		if(glref1!=null && glref2!=null)
		{
			Vector3 p=glref1.transform.position;
			Vector3 d=(glref2.transform.position-glref1.transform.position).normalized;
			Debug.DrawLine(glref1.transform.position,glref2.transform.position,Color.red);
			RaycastHit [] rh=Physics.RaycastAll(p,d,4,(1<<8));
			if(rh.Length!=0)
			{
				for(int i=0;i<rh.Length;i++)
				{
					lstat=false;
					break;
				}
			}
		}
	}
}
