/*
 * Connects a drone object in the scene to a block interpreter and a Python interpreter. Start
 * subscribes handlers to events on the sibling msystem, interpretor and ipython components. Warmup
 * and terminate events switch the run state and UI panels, block events read the drone's position
 * or speed and issue movement commands, and Python calls arrive in Apply under the names
 * registered by ip_addpfunctions. The manual flag, set by setmanual and setauto, skips most
 * movement while programs keep advancing. A separate path recolours materials named body through a
 * colour picker and restores the saved colour on cancel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PythonSharp.Language;
using PythonSharp.Exceptions;
using PythonSharp;
public class tellodrone : MonoBehaviour, IFunction
{
	msystem M=null;
	public dronemanage DM=null;
	public GameObject whenrun=null;
	public GameObject anytime=null;

	/// <summary>
	/// Colour read just before the picker opens, so OnColorCancel can put it back after live
	/// previews have changed the materials.
	/// </summary>
	Color32 saveColor;
	interpretor INTER=null;
	ipython IPY=null;
	Machine machine;

	public GameObject manualimage=null;
	public GameObject autoimage=null;
	public GameObject actionuis=null;

	/// <summary>
	/// Set whenever the body colour is written and cleared on the next FixedUpdate.
	/// </summary>
	bool uidirty=false;
	public UnityEngine.UI.Image bodycolor=null;
	
	/// <summary>
	/// Final picker callback: keeps the colour, marks the scene as changed and asks for interaction
	/// to be re-enabled, since setbodycolor disabled it.
	/// </summary>
	public void OnColorChanged(Color32 col)
	{
		dosetbodycolor(col);
		talsaromain.scenechanged=true;
		talsaromain.pleaseenableinteract=true;
	}
	/// <summary>
	/// Live preview while the user drags in the picker; nothing is saved or flagged here.
	/// </summary>
	public void OnColorChange(Color32 col)
	{
		dosetbodycolor(col);	
	}
	/// <summary>
	/// Restores the colour captured in setbodycolor, undoing any previews.
	/// </summary>
	public void OnColorCancel()
	{
		dosetbodycolor(saveColor);	
		talsaromain.pleaseenableinteract=true;
	}
	
	/// <summary>
	/// Order matters: the current colour must be saved before Display, because the preview callback
	/// starts overwriting the materials at once.
	/// </summary>
	public void setbodycolor()
	{
		saveColor=getbodycolor();
		talsaromain.pleasedisableinteract=true;
		SixThreeZero.UI.UI_ColorPicker.Display(saveColor,true,false,OnColorChanged,OnColorChange,OnColorCancel);
	}
	
	/// <summary>
	/// Unity appends " (Instance)" to the names of per-renderer material copies, so the suffix is
	/// cut before comparing; for example "body (Instance)" becomes "body" and matches "body", while
	/// a null material never matches.
	/// </summary>
	bool issamemat(Material mat1,string name2)
	{
		if(mat1==null)return false;
		string n=mat1.name;
		int idx=n.IndexOf(" (Instance)");
		if(idx>=0)n=n.Substring(0,idx);
		return n==name2;
	}
	/// <summary>
	/// Includes inactive children (true), so hidden parts are recoloured too. Reading
	/// Renderer.material gives each renderer its own material instance, so only this object
	/// changes.
	/// </summary>
	void dosetbodycolor(Color32 col)
	{
		uidirty=true;
		Renderer[] renderers=this.GetComponentsInChildren<Renderer>(true);
		for(int i=0;i<renderers.Length;i++)
		{			
			if(issamemat(renderers[i].material,"body"))
			{
				renderers[i].material.SetColor("_Color",col);
			}
		}

	}
	/// <summary>
	/// Returns the colour of the first renderer whose material is named body. If none matches, the
	/// loop ends with i equal to Length and opaque black is returned.
	/// </summary>
	Color32 getbodycolor()
	{
		Renderer[] renderers=this.GetComponentsInChildren<Renderer>(true);
		int i;
		for(i=0;i<renderers.Length;i++)
		{			
			if(issamemat(renderers[i].material,"body"))
			{
				break;
			}
		}
		Color32 c2=new Color32(0,0,0,255);
		if(i<renderers.Length)
		{
			c2=renderers[i].material.GetColor("_Color");
		}
		return c2;

	}

	/// <summary>
	/// Reset event from msystem; it only forwards to DM.init.
	/// </summary>
	void is_externreset()
	{
		DM.init();
	}
	/// <summary>
	/// Warmup before a run: the import flags are cleared so a Python script has to import the tello
	/// module again before Apply accepts calls, and the drone starts in automatic mode.
	/// </summary>
	void is_externwarmup()
	{
		DM.gotorun();
		for(int i=0;i<_importloaded.Length;i++)_importloaded[i]=0;
		whenrun.SetActive(true);
		// The always-visible panel is hidden in player mode.
		anytime.SetActive(!talsaromain.playermode);
		setauto();
		run=true;
	}
	/// <summary>
	/// Also called from Start, so every panel begins hidden and run begins false.
	/// </summary>
	void is_externterminate()
	{
		run=false;
		autoimage.SetActive(false);
		manualimage.SetActive(false);
		whenrun.SetActive(false);
	}
	/// <summary>
	/// Text for the debugger: the same selector as is_externvalue, formatted to two decimals. An
	/// unknown selector leaves v at 0 and gives "0.00".
	/// </summary>
	void is_debuginfos(uint id,ref List<iscratch._iSi>piS,uint pos,ref string result)
	{
		switch(id)
		{
			case 0xE00000C: //position du drone
				double v=0;
				// The cases follow the order of the value block's dropdown in frblockdef: 0 to 2
				// are position, 3 is yaw, 4 to 6 are linear velocity and 7 is yaw rate.
				switch(piS[(int)pos].pccvalues[1])//paramètre	
				{
				case 0:
				v=DM.gameObject.transform.position.x/10;
				break;
				case 1:
				// Height is scaled like the other axes and then lowered by a fixed offset; for
				// example y = 5 gives 0.5 - 0.027 = 0.473.
				v=DM.gameObject.transform.position.y/10-0.027;
				break;
				case 2:
				v=DM.gameObject.transform.position.z/10;
				break;
				case 3:
				v=DM.gameObject.transform.rotation.eulerAngles.y;
				break;
				case 4:
				v=DM.gameObject.GetComponent<Rigidbody>().velocity.x/10;
				break;
				case 5:
				v=DM.gameObject.GetComponent<Rigidbody>().velocity.y/10;
				break;
				case 6:
				v=DM.gameObject.GetComponent<Rigidbody>().velocity.z/10;
				break;
				case 7:
				v=DM.gameObject.GetComponent<Rigidbody>().angularVelocity.y;
				break;
				}
				result=v.ToString("0.00");
				break;
		}
	}
	/// <summary>
	/// Numeric value for the e00000c block, computed the same way as in is_debuginfos. An unknown
	/// selector leaves v as the caller passed it.
	/// </summary>
	void is_externvalue(uint id,ref iscratch._iS piS,ref double v,uint pos,uint poscvalue)
	{
		switch(id)
		{
			case 0xE00000C: //position du drone
				switch(piS._iSis[(int)pos].pccvalues[1])//paramètre	
				{
				case 0:
				v=DM.gameObject.transform.position.x/10;
				break;
				case 1:
				v=DM.gameObject.transform.position.y/10-0.027;
				break;
				case 2:
				v=DM.gameObject.transform.position.z/10;
				break;
				case 3:
				v=DM.gameObject.transform.rotation.eulerAngles.y;
				break;
				case 4:
				v=DM.gameObject.GetComponent<Rigidbody>().velocity.x/10;
				break;
				case 5:
				v=DM.gameObject.GetComponent<Rigidbody>().velocity.y/10;
				break;
				case 6:
				v=DM.gameObject.GetComponent<Rigidbody>().velocity.z/10;
				break;
				case 7:
				v=DM.gameObject.GetComponent<Rigidbody>().angularVelocity.y;
				break;
				}
				break;
		}
	}
	/// <summary>
	/// No boolean block is handled, so v keeps the value the caller passed in.
	/// </summary>
	void is_externbvalue(uint id,ref iscratch._iS piS,ref bool v,uint pos,uint poscvalue)
	{
	}
	/// <summary>
	/// Runs one command block. Every case follows the same pattern: move the drone unless manual is
	/// set, pass control to next unless it is -1, then mark the block's status as 0.
	/// </summary>
	void is_externcycle(uint id,ref iscratch._iS piS,ref int tobeactivated,int next,int count)
	{
		switch(id)
		{
			case 0xE000000: //décoller
				// In manual mode the drone does not move, but the block still completes so the
				// program does not stall.
				if(!manual)
				{
					DM.takeoff();
				}
				if(next!=-1)tobeactivated=next;
				// The entry is copied out, its stat is changed through setstat, and the copy is
				// written back into _iSis so the change is stored.
				iscratch._iSi iSi0=piS._iSis[count];
				INTER.setstat(ref iSi0.stat,0);
				piS._iSis[count]=iSi0;
				break;
			case 0xE000001: //attérir
				if(!manual)
				{
					DM.land();
				}
				if(next!=-1)tobeactivated=next;
				iscratch._iSi iSi1=piS._iSis[count];
				INTER.setstat(ref iSi1.stat,0);
				piS._iSis[count]=iSi1;
				break;
			case 0xE000003: //monter
				if(!manual)
				{
					// Block distances are divided by 10 before use; for example "Monter 50 cm"
					// raises requestedflylevel by 5.
					DM.requestedflylevel+=((float)INTER.computevalue(ref piS,(uint)count,1))/10;//distance
				}
				if(next!=-1)tobeactivated=next;
				iscratch._iSi iSi2=piS._iSis[count];
				INTER.setstat(ref iSi2.stat,0);
				piS._iSis[count]=iSi2;
				break;
			case 0xE000004: //descendre
				if(!manual)
				{
					DM.requestedflylevel-=((float)INTER.computevalue(ref piS,(uint)count,1))/10;//distance
				}
				if(next!=-1)tobeactivated=next;
				iscratch._iSi iSi3=piS._iSis[count];
				INTER.setstat(ref iSi3.stat,0);
				piS._iSis[count]=iSi3;
				break;
			case 0xE000005: //gauche
				if(!manual)
				{
					// Left and right share rorl with opposite signs: 50 on the left block gives
					// rorl(-5).
					DM.rorl(-((float)INTER.computevalue(ref piS,(uint)count,1))/10);//distance
				}
				if(next!=-1)tobeactivated=next;
				iscratch._iSi iSi4=piS._iSis[count];
				INTER.setstat(ref iSi4.stat,0);
				piS._iSis[count]=iSi4;
				break;
			case 0xE000006: //droite
				if(!manual)
				{
					DM.rorl(((float)INTER.computevalue(ref piS,(uint)count,1))/10);//distance
				}
				if(next!=-1)tobeactivated=next;
				iscratch._iSi iSi5=piS._iSis[count];
				INTER.setstat(ref iSi5.stat,0);
				piS._iSis[count]=iSi5;
				break;
			case 0xE000007: //avancer
				if(!manual)
				{
					DM.forb(((float)INTER.computevalue(ref piS,(uint)count,1))/10);//distance
				}
				if(next!=-1)tobeactivated=next;
				iscratch._iSi iSi6=piS._iSis[count];
				INTER.setstat(ref iSi6.stat,0);
				piS._iSis[count]=iSi6;
				break;
			case 0xE000008: //reculer
				if(!manual)
				{
					DM.forb(-((float)INTER.computevalue(ref piS,(uint)count,1))/10);//distance
				}
				if(next!=-1)tobeactivated=next;
				iscratch._iSi iSi7=piS._iSis[count];
				INTER.setstat(ref iSi7.stat,0);
				piS._iSis[count]=iSi7;
				break;
			case 0xE000009: //tourner sens horaire
				if(!manual)
				{
					// Angles are used as given, with no /10 scaling: 90 adds 90 to
					// requestedrotation, and the anticlockwise block subtracts.
					DM.requestedrotation+=(float)INTER.computevalue(ref piS,(uint)count,1);
				}
				if(next!=-1)tobeactivated=next;
				iscratch._iSi iSi8=piS._iSis[count];
				INTER.setstat(ref iSi8.stat,0);
				piS._iSis[count]=iSi8;
			break;
			case 0xE00000A: //tourner sens anti horaire
				if(!manual)
				{
					DM.requestedrotation-=(float)INTER.computevalue(ref piS,(uint)count,1);
				}
				if(next!=-1)tobeactivated=next;
				iscratch._iSi iSi9=piS._iSis[count];
				INTER.setstat(ref iSi9.stat,0);
				piS._iSis[count]=iSi9;
			break;
		// Reads x, y and z from parameter slots 1, 3 and 5, divides each by 10, and passes them to
		// navigatetomp with the index in pccvalues[7]. Unlike the other moves, this case does not
		// check manual.
		case 0xE00000B: //aller vers le mission pad
			float v0=(float)this.INTER.computevalue(ref piS,(uint)count,1);
			float v1=(float)this.INTER.computevalue(ref piS,(uint)count,3);
			float v2=(float)this.INTER.computevalue(ref piS,(uint)count,5);
			int mtoused=piS._iSis[count].pccvalues[7];
			DM.navigatetomp(mtoused,v0/10,v1/10,v2/10);
			if(next!=-1)tobeactivated=next;
			iscratch._iSi iSi10=piS._iSis[count];
			INTER.setstat(ref iSi10.stat,0);
			piS._iSis[count]=iSi10;
			break;
		}
	}
	/// <summary>
	/// Entry point for Python calls to any of the names registered in ip_addpfunctions, which all
	/// point at this object; name selects the command. An unknown name does nothing and returns
	/// null.
	/// </summary>
	public object Apply(string name,MonoBehaviour MB,
		IContext context, IList<object> arguments,
		IDictionary<string, object> namedArguments)
	{ 
		// Slot 0 stands for "tello" in _imports; it is set by ip_importloaded and cleared at each
		// warmup.
		if(_importloaded[0]==0)
		{
			throw new TypeError("no tello module imported");
		}
		switch(name)
		{
		case "tello_turncw":
			// Exactly one positional argument is required and no keyword arguments; a null
			// namedArguments counts as none.
			if (arguments == null || arguments.Count != 1 ||
			namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError("tello.turncw expect 1 argument");
			}
			if(!manual)
			{
				float v=0;
				// The argument is parsed from its string form, and a failed parse leaves 0, so the
				// call moves nothing. As with the blocks, tello.up(50) adds 50/10 = 5.
				float.TryParse(arguments[0].ToString(),out v);
				DM.requestedrotation+=v;
			}
			break;
		case "tello_turnacw":
			if (arguments == null || arguments.Count != 1 ||
			namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError("tello.turnacw expect 1 argument");
			}
			if(!manual)
			{
				float v=0;
				float.TryParse(arguments[0].ToString(),out v);
				DM.requestedrotation-=v;
			}
			break;
		case "tello_up":
			if (arguments == null || arguments.Count != 1 ||
			namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError("tello.up expect 1 argument");
			}
			if(!manual)
			{
				float d=0;
				float.TryParse(arguments[0].ToString(),out d);
				DM.requestedflylevel+=d/10;
			}
			break;
		case "tello_down":
			if (arguments == null || arguments.Count != 1 ||
			namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError("tello.down expect 1 argument");
			}
			if(!manual)
			{
				float d=0;
				float.TryParse(arguments[0].ToString(),out d);
				DM.requestedflylevel-=d/10;
			}
			break;
		case "tello_left":
			if (arguments == null || arguments.Count != 1 ||
			namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError("tello.left expect 1 argument");
			}
			if(!manual)
			{
				float d=0;
				float.TryParse(arguments[0].ToString(),out d);
				DM.rorl(-d/10);
			}
			break;
		case "tello_right":
			if (arguments == null || arguments.Count != 1 ||
			namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError("tello.right expect 1 argument");
			}
			if(!manual)
			{
				float d=0;
				float.TryParse(arguments[0].ToString(),out d);
				DM.rorl(d/10);
			}
			break;
		case "tello_forward":
			if (arguments == null || arguments.Count != 1 ||
			namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError("tello.forward expect 1 argument");
			}
			if(!manual)
			{
				float d=0;
				float.TryParse(arguments[0].ToString(),out d);
				DM.forb(d/10);
			}
			break;
		case "tello_backward":
			if (arguments == null || arguments.Count != 1 ||
			namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError("tello.backward expect 1 argument");
			}
			if(!manual)
			{
				float d=0;
				float.TryParse(arguments[0].ToString(),out d);
				DM.forb(-d/10);
			}
			break;
		// Takeoff and land run whether or not manual is set. Here a null arguments list is
		// accepted as no arguments.
		case "tello_takeoff":
			if (arguments != null && arguments.Count != 0 ||
			namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError("tello.takeoff expect no argument");
			}
			DM.takeoff();
			break;
		case "tello_land":
			if (arguments != null && arguments.Count != 0 ||
			namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError("tello.land expect no argument");
			}
			DM.land();
			break;
		}
		// Every command returns None to Python.
		return null;
	 }
	/// <summary>
	/// Keeps the machine and binds each flat name to this object, so the interpreter routes these
	/// calls to Apply.
	/// </summary>
	void ip_addpfunctions(ref Machine _machine)
	{
		machine=_machine;
		machine.environment.SetValue("tello_takeoff", this);
		machine.environment.SetValue("tello_land", this);
		machine.environment.SetValue("tello_up", this);
		machine.environment.SetValue("tello_down", this);
		machine.environment.SetValue("tello_right", this);
		machine.environment.SetValue("tello_left", this);
		machine.environment.SetValue("tello_forward", this);
		machine.environment.SetValue("tello_backward", this);
		machine.environment.SetValue("tello_turncw", this);
		machine.environment.SetValue("tello_turnacw", this);
	}
	/// <summary>
	/// One block per line, with fields separated by #. The third field is the id that
	/// is_externcycle or is_externvalue switches on; for example e000003 reaches case 0xE000003.
	/// The text is written in French and passed through language.gettranslation.
	/// </summary>
	string frblockdef="regular#2#e000000#Décoller#000000#101010"+
		"\r\nregular#2#e000001#Attérir#000000#101010"+
		"\r\nregular#2#e000003#Monter {V:50}cm#000000#101010"+
		"\r\nregular#2#e000004#Descendre {V:50}cm#000000#101010"+
		"\r\nregular#2#e000005#Aller à gauche {V:50}cm#000000#101010"+
		"\r\nregular#2#e000006#Aller à droite {V:50}cm#000000#101010"+
		"\r\nregular#2#e000007#Avancer {V:50}cm#000000#101010"+
		"\r\nregular#2#e000008#Reculer {V:50}cm#000000#101010"+
		"\r\nregular#2#e000009#Tourner {V:90}degrés sens horaire#000000#101010"+
		"\r\nregular#2#e00000a#Tourner {V:90}degrés sens anti horaire#000000#101010"+
		"\r\nregular#2#e00000b#Aller vers le the mission pad x{V:50}cm y{V:50}cm z{V:50}cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010"+
		"\r\nvalue#2#e00000c#Valeur de {V[Position X;Position Y;Position Z;Rotation;Vitesse X;Vitesse Y;Vitesse Z;Vitesse rotation]:Position Y}#202020#c0c0c0";

	string frcatdef="Tello#2#ff6699";

	/// <summary>
	/// Pairs of snippet and help text for the editor: the French list is used when language.newlang
	/// is "fr", otherwise the English one.
	/// </summary>
	string[] pwordsfr=new string[]{
		"tello","Bibliothèque pour Tello",
		"tello.takeoff()","tello.takeoff()\nFait décoller le drone",
		"tello.land()","tello.land()\nFait attérir le drone",
		"tello.up(50)","tello.up(<distance en cm>)\nFait monter le drone\nParamètre : distance en cm",
		"tello.down(50)","tello.down(<distance en cm>)\nFait descendre le drone\nParamètre : distance en cm",
		"tello.right(50)","tello.right(<distance en cm>)\nFait déplacer le drone vers la droite\nParamètre : distance en cm",
		"tello.left(50)","tello.left(<distance en cm>)\nFait déplacer le drone vers la gauche\nParamètre : distance en cm",
		"tello.forward(50)","tello.forward(<distance en cm>)\nFait déplacer le drone vers l'avant\nParamètre : distance en cm",
		"tello.backward(50)","tello.backward(<distance en cm>)\nFait déplacer le drone vers l'arrière\nParamètre : distance en cm",
		"tello.turncw(90)","tello.turncw(<angle en degrés>)\nFait tourner le drone dans le sens horaire\nParamètre : angle en dégrés",
		"tello.turnacw(90)","tello.turnacw(<angle en degrés>)\nFait tourner le drone dans le sens anti horaire\nParamètre : angle en dégrés"
	};
	string[] pwordsen= new string[]{
		"tello","Tello library",
		"tello.takeoff()","tello.takeoff()\nMake the drone taking off",
		"tello.land()","tello.land()\nMake the drone landing",
		"tello.up(50)","tello.up(<distance in cm>)\nMove up\nArgument: distance in cm",
		"tello.down(50)","tello.down(<distance in cm>)\nMove down\nArgument: distance in cm",
		"tello.right(50)","tello.right(<distance in cm>)\nMove right\nArgument: distance in cm",
		"tello.left(50)","tello.left(<distance in cm>)\nMove left\nArgument: distance in cm",
		"tello.forward(50)","tello.forward(<distance in cm>)\nMove forward\nArgument: distance in cm",
		"tello.backward(50)","tello.backward(<distance in cm>)\nMove backward\nArgument: distance in cm",
		"tello.turncw(90)","tello.turncw(<angle in degrees>)\nTurn clockwise\nArgument : angle in degrees",
		"tello.turnacw(90)","tello.turnacw(<angle in degrees>)\nTurn anticlockwise\nArgument : angle in degrees"
	};
	/// <summary>
	/// Pairs the dotted names used in scripts with the flat names registered in ip_addpfunctions.
	/// </summary>
	public static ipython.keyword[] keywords=new ipython.keyword[]{
		new ipython.keyword(){o="tello.takeoff",n="tello_takeoff"},
		new ipython.keyword(){o="tello.land",n="tello_land"},
		new ipython.keyword(){o="tello.up",n="tello_up"},
		new ipython.keyword(){o="tello.down",n="tello_down"},
		new ipython.keyword(){o="tello.right",n="tello_right"},
		new ipython.keyword(){o="tello.left",n="tello_left"},
		new ipython.keyword(){o="tello.forward",n="tello_forward"},
		new ipython.keyword(){o="tello.backward",n="tello_backward"},
		new ipython.keyword(){o="tello.turncw",n="tello_turncw"},
		new ipython.keyword(){o="tello.turnacw",n="tello_turnacw"}
	};
	/// <summary>
	/// Starting script for a new program; its import line sets the flag that Apply checks.
	/// </summary>
	string startpythonfr="#Script Python associé au drone Tello mBot"+
	"\n"+
	"\n# tello.takeoff()"+
	"\n# tello.land()"+
	"\n# tello.up(<distance>)"+
	"\n# tello.down(<distance>)"+
	"\n# tello.right(<distance>)"+
	"\n# tello.left(<distance>)"+
	"\n# tello.forward(<distance>)"+
	"\n# tello.backward(<distance>)"+
	"\n# tello.turncw(<angle>)"+
	"\n# tello.turnacw(<angle>)"+
	"\n"+
	"\n"+
	"\nimport tello"+
	"\n"+
	"\n";
	string startpythonen="#Python script for the Tello drone"+
	"\n"+
	"\n# tello.takeoff()"+
	"\n# tello.land()"+
	"\n# tello.up(<distance>)"+
	"\n# tello.down(<distance>)"+
	"\n# tello.right(<distance>)"+
	"\n# tello.left(<distance>)"+
	"\n# tello.forward(<distance>)"+
	"\n# tello.backward(<distance>)"+
	"\n# tello.turncw(<angle>)"+
	"\n# tello.turnacw(<angle>)"+
	"\n"+
	"\n"+
	"\nimport tello"+
	"\n"+
	"\n";

	void ip_getscratchblocksandcats(ref string cats,ref string blks)
	{			
		cats=language.gettranslation(frcatdef);
		blks=language.gettranslation(frblockdef);
	}
	void ip_getrkeywords(ref ipython.keyword[] rkeywords)
	{			
		rkeywords=keywords;
	}	
	/// <summary>
	/// One flag per entry in _imports, at the same index.
	/// </summary>
	int[] _importloaded=new int[1];
	string[] _imports=new string[]{
		"tello",
	};
	void ip_getimports(ref string[] imports)
	{			
		imports=_imports;
	}	
	/// <summary>
	/// pos indexes both _imports and _importloaded, so it must be 0 while "tello" is the only
	/// import.
	/// </summary>
	void ip_importloaded(int pos)
	{			
		_importloaded[pos]=1;
	}	
	void ip_getpwords(ref string[] pwords)
	{			
		if(language.newlang=="fr")
		{
			pwords=pwordsfr;
		}
		else pwords=pwordsen;
	}	
	void ip_getstartprog(ref string startprog)
	{			
		if(language.newlang=="fr")
		{
			startprog=startpythonfr;
		}
		else startprog=startpythonen;
	}		
	// Start is called before the first frame update
	void Start()
	{
		// Each subscription below is made only if that component exists on the same object. A
		// missing component leaves its events unhandled and does not throw.
		IPY=gameObject.GetComponent<ipython>();
		INTER=this.gameObject.GetComponent<interpretor>();
		M=this.gameObject.GetComponent<msystem>();
		if(M)
		{
			M.externprogmodechanged+=ip_externprogmodechanged;
			M.getscratchblockandcats+=ip_getscratchblocksandcats;
			M.externwarmupeevent+=is_externwarmup;
			M.externterminateevent+=is_externterminate;
			M.externreset+=is_externreset;
		}
		if(INTER)
		{
			INTER.externcycleevent+=is_externcycle;
			INTER.externvalueevent+=is_externvalue;
			INTER.externbvalueevent+=is_externbvalue;
			INTER.externdebuginfosevent+=is_debuginfos;
		}
		if(IPY)
		{
			IPY.externgetpwords+=ip_getpwords;
			IPY.externgetstartprog+=ip_getstartprog;
			IPY.externgetimports+=ip_getimports;
			IPY.externimportloaded+=ip_importloaded;
			IPY.externaddpfunctions+=ip_addpfunctions;
			IPY.externgetrkeywords+=ip_getrkeywords;
		}
		
		is_externterminate();
	}
	/// <summary>
	/// Command blocks and Python movement calls still complete in manual mode but no longer move
	/// the drone; the manual panels replace the automatic indicator.
	/// </summary>
	public void setmanual()
	{
		manual=true;
		autoimage.SetActive(false);
		manualimage.SetActive(true);
		actionuis.SetActive(true);
	}	
	/// <summary>
	/// Also applied at every warmup, so each run starts in automatic mode.
	/// </summary>
	public void setauto()
	{
		manual=false;
		autoimage.SetActive(true);
		manualimage.SetActive(false);
		actionuis.SetActive(false);
	}	
	bool manual=false;
	bool run=false;
	bool progrunning=false;
	/// <summary>
	/// Stores the program-running state and calls DM.gotorun whenever a program starts; stopping
	/// only clears the flag.
	/// </summary>
	public void ip_externprogmodechanged(bool running)
	{
		progrunning=running;
		if(running)
		{
			DM.gotorun();			
		}
	}
	/// <summary>
	/// Clears uidirty on every physics step, whether or not a run is active.
	/// </summary>
	void FixedUpdate()
	{
		if(uidirty)
		{
			uidirty=false;
		}
		// run becomes true only in is_externwarmup, which is subscribed only when M exists, so M
		// is set whenever M.monitoredios is read here.
		if(run)
		{
			if(M.monitoredios)
			{
			}
		
			if(manual)
			{
				if(M.monitoredios)
				{
				}				
			}
			else
			{
				if(!progrunning)
				{
				}	
				if(M.monitoredios)
				{
				}				
			}
		}

	}
	void Update()
	{
	}				
}
