/*
 * A proximity sensor that keeps a list of objects currently inside its trigger collider, counting
 * only those that carry an msystem. It exposes "is anything detected" in four ways: a Scratch
 * boolean block, a Python function called through Apply, a debug string and a UI Toggle. Start
 * registers the lifecycle callbacks with `mbs`. On a later Update it registers the Scratch, Python
 * and UI callbacks with the substub on the root object. addpfunctions builds the function names
 * `fname` and `fname2`, and Apply and getrkeywords later read them. Apply also refuses to run
 * until importloaded has been called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PythonSharp.Language;
using PythonSharp.Exceptions;
using static iscratch;
public class subsensorproximity : MonoBehaviour , PythonSharp.Language.IFunction
{

	///////
	///for scratch and python

	public msubsystem mbs;
	public GameObject root;
	/// <summary>
	/// Set by getscratchblockandcats; sdebuginfos and sbvalue answer only for this block id.
	/// </summary>
	int scratchblockid;
	PythonSharp.Machine machine;
	string fname,fname2;
	string _True, _False;
	/// <summary>
	/// Slot 0 is set to 1 by importloaded; Apply throws while it is still 0.
	/// </summary>
	int[] _importloaded = new int[1]{ 0 };
	/// <summary>
	/// Start sets this to 1, and Update links to the substub once and then brings it back to 0.
	/// </summary>
	int pleaselinktostub = 0;
	public Toggle TG;

	void importloaded(int pos) { _importloaded[pos] = 1; }

	///////
	///for external
	//////
	props.prop[] props = new props.prop[6]
	{
		new props.prop  { type = typeof(misubdevice), propertyname="subdevicename", name_fr = "Nom", name_en = "Name", prefabindex = 3, special = 0, linkedpropindex = -1 },
		new props.prop  { type = typeof(msubsystem), propertyname="visibility", name_fr = "Visible", name_en = "Visible", prefabindex = 2, special = 0, linkedpropindex = 0 },
		new props.prop { type = typeof(Transform), propertyname = "localPosition", name_fr = "Position (m)", name_en = "Position (m)", prefabindex = 0, special = 0, linkedpropindex =-1 },
		new props.prop { type = typeof(Transform), propertyname = "localRotation", name_fr = "Rotation (degrés)", name_en = "Rotation (degrees)", prefabindex = 0, special = 0, linkedpropindex = -1, },
		new props.prop { type = typeof(Transform), propertyname = "localScale", name_fr = "Echelle", name_en = "Scale", prefabindex = 0, special = 1, linkedpropindex = 3, },
		new props.prop { type = typeof(Transform), propertyname = "localScale", name_fr = "Dimension (m)", name_en = "Size (m)", prefabindex = 0, special = 3, linkedpropindex = 2 }
	};
	private static Type[] componentstobesaved = new Type[]{
		typeof(midevice),
		typeof(misubdevice),
		typeof(msubsystem),
		typeof(Transform),
		typeof(Rigidbody),
		typeof(MeshFilter),
		typeof(MeshCollider) };

	/// <summary>
	/// Holds distinct objects that have an msystem and are inside the trigger; play and stop
	/// replace it with an empty list.
	/// </summary>
	public List<GameObject> incontact = new List<GameObject>();
	props.prop[] getprops() { return props; }

	void coldstart()
	{

	}

	void play()
	{
		// Starting with an empty list means contacts recorded before play do not count.
		incontact = new List<GameObject>();
	}

	void stop()
	{
		incontact = new List<GameObject>();
	}

	void refresh()
	{
	}

	void initialize()
	{
	}

	void sdebuginfos(interpretor INTER, uint id, ref List<_iSi> piS, uint pos, ref string result)
	{
		if (id == scratchblockid)
		{
			// The debug text is the translated true or false word cached in Start.
			result = incontact.Count>0 ? _True : _False;
		}
	}


	void sbvalue(interpretor INTER, uint id, ref _iS piS, ref bool v, uint pos, uint valuepos)
	{
		if (id == scratchblockid)
		{
			v = incontact.Count>0;
		}		
	}

	int spawned(out string error)
	{
		// Uses the same rule as spawning a part: there must be a parent, and that parent must have
		// a Rigidbody.
		if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
		{
			error = language.gettranslation("Un capteur doit avoir un objet parent");
			return -1;
		}

		coldstart();
		error = "";
		return 0;
	}


	void getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
	{
		misubdevice subdev = GetComponent<misubdevice>();

		// Block definitions are separated by CRLF.
		if (blks.Length > 0) blks += "\r\n";

		// The block id is written in hex, so a `blkids` of 26 gives "bvalue#2#1a#" followed by the
		// label.
		blks += "bvalue#2#" + blkids.ToString("x") + "#";
		blks += language.gettranslation("Objet détecté");
		if (subdev!=null && subdev.subdevicename != null && subdev.subdevicename.Length > 0)
		{
			if (subdev.subdevicename != "")
			{
				string sun = talsaromain.tolanguagespecific2(subdev.subdevicename);
				// A name that starts with a non-digit is joined with the translated word "pour",
				// while a name that starts with a digit gets only a space.
				if (sun[0] < '0' || sun[0] > '9')
				{
					blks += " " + language.gettranslation("pour") + " ";
				}
				else blks += " ";

				blks += sun;
			}
		}
		blks += "#706025#e6bf4c";

		// The block takes the current id, and the counter is advanced so the next block gets the
		// next value.
		scratchblockid = blkids++;
	}

	void getstartprog(ref string startprog, string devicename)
	{
		startprog += "# " + devicename + ".";
		misubdevice subdev = GetComponent<misubdevice>();
		if (subdev != null && subdev.subdevicename != null && subdev.subdevicename.Length > 0)
		{
			// The language is switched to "en" only around nametopythonclass and is then restored,
			// so the class name comes out in its English form.
			string lgsave = language.newlang;
			language.newlang = "en";
			startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(subdev.subdevicename));
			language.newlang = lgsave;
			startprog += ".";
		}
		// Produces "# dev.isobjectdetected()\n" when there is no subdevice name, or "#
		// dev.<class>.isobjectdetected()\n" when there is one.
		startprog += "isobjectdetected";
		startprog += "()\n";
	}

	void addpfunctions(ref PythonSharp.Machine _machine, string devicename)
	{
		fname = "";
		fname2 = "";
		machine = _machine;
		misubdevice subdev = GetComponent<misubdevice>();
		if (subdev != null && subdev.subdevicename != null && subdev.subdevicename.Length > 0)
		{
			string lgsave = language.newlang;
			language.newlang = "en";
			fname += substub.nametopythonclass(talsaromain.tolanguagespecific2(subdev.subdevicename));
			language.newlang = lgsave;
			fname2 = fname;
			fname += "_"; fname2 += ".";
		}
		fname += "isobjectdetected";
		fname2 += "isobjectdetected";

		// If the device is "robot" and nametopythonclass yields "Left", then `fname` becomes
		// "robot_Left_isobjectdetected" and `fname2` becomes "robot.Left.isobjectdetected".
		fname = devicename + "_" + fname;
		fname2 = devicename + "." + fname2;
		
		// The underscore name is bound to this object, and Apply is then called with that name.
		machine.environment.SetValue(fname, this);
	}

	void getpwords(ref string[] pwords, string devicename)
	{
		string ns = devicename + ".";

		misubdevice subdev = GetComponent<misubdevice>();

		if (subdev != null && subdev.subdevicename != null && subdev.subdevicename.Length > 0)
		{
			string lgsave = language.newlang;
			language.newlang = "en";
			ns += substub.nametopythonclass(talsaromain.tolanguagespecific2(subdev.subdevicename));
			language.newlang = lgsave;
			ns += ".";
		}

		ns += "isobjectdetected";

		// Two entries are appended: the call signature and its help text.
		Array.Resize<string>(ref pwords, pwords.Length + 2);
		pwords[pwords.Length - 2] = ns + "()";

		// The language of the help text follows language.newlang.
		if (language.newlang == "fr")
		{
			pwords[pwords.Length - 1] += ns + "()\nRetourne l'état du capteur de proximité";
		}
		else
		{
			pwords[pwords.Length - 1] = ns + "()\nReturn proximity sensor stat";
		}
	}

	void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
	{
		Array.Resize<ipython.keyword>(ref rkeywords, rkeywords.Length + 1);
		// Maps the dotted name (`o`) to the underscore name (`n`), so this needs addpfunctions to
		// have run first.
		rkeywords[rkeywords.Length - 1].o = fname2;
		rkeywords[rkeywords.Length - 1].n = fname;

	}
	///////

	public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
	{
		if (_importloaded[0] == 0)
		{
			throw new TypeError("no module imported for " + fname);
		}

		if (name == fname)
		{
			// Any positional or named argument raises a TypeError.
			if (arguments != null && arguments.Count != 0 || namedArguments != null && namedArguments.Count != 0)
			{
				throw new TypeError(fname + " expect no argument");
			}

			// The result is true as soon as one object is in contact.
			return incontact.Count>0;
		}
		// Names other than `fname` return null.
		return null;
	}


	void Start()
	{
		_True = language.gettranslation("Vrai");
		_False = language.gettranslation("Faux");
		landsdef _landsdef = GetComponent< landsdef>();
		if (_landsdef)
		{
			_landsdef.componentstobesaved = componentstobesaved;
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
		// Linking to the substub is deferred to Update.
		pleaselinktostub =1;
	}

	void sim( ){}
	void simnoprog( ){}


	void addtolist(ref List<GameObject> l,GameObject o)
	{
		// Objects without an msystem are ignored, both here and on removal.
		if (o.GetComponent<msystem>() == null) return;
		int i = 0;
		for (; i < l.Count; i++)
		{
			if (l[i] == o)
			{
				break;
			}
		}
		// The object is added only if the loop ran to the end, which means it was not already in
		// the list.
		if(i==l.Count) l.Add(o);
	}

	void removefromlist(ref List<GameObject> l, GameObject o)
	{
		if (o.GetComponent<msystem>() == null) return;
		for (int i = 0; i < l.Count; i++)
		{
			if (l[i] == o)
			{
				// Only the first matching entry is removed.
				l.RemoveAt(i);
				break;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		addtolist(ref incontact, other.gameObject);

	}

	void OnTriggerExit(Collider other)
	{
		removefromlist(ref incontact, other.gameObject);

	}

	void touis2()
	{
		// The toggle shows the detected state.
		TG.isOn = incontact.Count > 0;
	}

	void Update()
	{
		if(pleaselinktostub>0)
		{
			substub _substub = root.GetComponent<substub>();
			// The pre-decrement runs only once a substub is found, so the handlers are attached
			// once. Until then the check repeats every frame.
			if (_substub && --pleaselinktostub==0 )
			{
				_substub.sgetscratchblockandcats += getscratchblockandcats;
				_substub.sexterndebuginfos += sdebuginfos;
				_substub.sexternbvalue += sbvalue;
				_substub.sexternsimnoprog += simnoprog;
				_substub.sexternsim += sim;
				_substub.sgetstartprog += getstartprog;
				_substub.saddpfunctions += addpfunctions;
				_substub.simportloaded += importloaded;
				_substub.sgetpwords += getpwords;
				_substub.sgetrkeywords += getrkeywords;
				_substub.sexterntouis2 += touis2;
			}
		}
	}

}
