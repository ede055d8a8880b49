using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A call that a UI event makes on a component by the handler's name, as Unity's serialized listeners do
// (the target follows the copy when the prefab is instantiated).
public class uicall : MonoBehaviour
{
	public MonoBehaviour target;
	public string method = "";

	public void call()
	{
		// The handler is looked up by name on the target's runtime type and called with no
		// arguments, so it must be public and take none. A name that matches no method gives a
		// null method, and the call throws.
		target.GetType().GetMethod(method).Invoke(target, null);
	}
	/// <summary>
	/// The value is dropped; the named method takes no arguments.
	/// </summary>
	public void callfloat(float v)
	{
		call();
	}
	public void callstring(string s)
	{
		call();
	}
}

// The robots of the editor's library (scene 3), made in code as their prefabs would hold them:
// the children and components that their scripts and Inspector fields look up, and their ios panel.
// Sizes: 1 unit = 10 cm (the sensors give hit.distance*10 in cm); the robots face +z.
public static partial class scenebuilders
{
	static partial void robotprefabs(List<GameObject> prefabs)
	{
		prefabs.Add(Host.Prefab(robotmbot()));
		prefabs.Add(Host.Prefab(robotcodeyrocky()));
		prefabs.Add(Host.Prefab(robotdash()));
		prefabs.Add(Host.Prefab(robottello()));
		prefabs.Add(Host.Prefab(robotangelanddemon()));
	}

	// ---- pieces ----

	// The root: a Rigidbody, msystem, the robot's script, the block and Python interpreters; the ios panel (hidden until selected),
	// the mini-console, and the body's box collider of the given size
	static T robotroot<T>(string name, Vector3 size, out msystem m, out GameObject ios, bool rigidbody = true) where T : MonoBehaviour
	{
		GameObject root = new GameObject(name);
		if (rigidbody)
			root.AddComponent<Rigidbody>();
		m = root.AddComponent<msystem>();
		m.internalname = name;
		m.displayname = name;
		T script = root.AddComponent<T>();
		root.AddComponent<interpretor>();
		root.AddComponent<ipython>();
		ios = build.ui(root, "ios");
		ios.SetActive(false);
		m.ios = ios;
		// the mini-console that the blocks open, print to and close
		m.miniconsole = build.ui(root, "miniconsole");
		m.console = build.ui<TMPro.TMP_InputField>(m.miniconsole, "console");
		// Read-only, so the text only grows through printminiconsole.
		m.console.readOnly = true;
		m.miniconsole.SetActive(false);
		BoxCollider body = root.AddComponent<BoxCollider>();
		body.size = size;
		body.center = new Vector3(0, size.y / 2, 0);   // the robot stands on its origin
		return script;
	}

	static GameObject part(GameObject parent, string name, Vector3 localpos)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = localpos;
		return g;
	}

	// A visible part with a box collider and a material of the given name and colour
	static GameObject solid(GameObject parent, string name, Vector3 localpos, Vector3 size, string material, Color color)
	{
		GameObject g = part(parent, name, localpos);
		g.AddComponent<MeshFilter>();
		Material mat = new Material(Shader.Find("Standard"));
		mat.name = material;
		mat.color = color;
		g.AddComponent<MeshRenderer>().sharedMaterial = mat;
		// A zero size means no box collider. Wheels then add a sphere, and the other parts rely on
		// the root's body collider.
		if (size != Vector3.zero)
			g.AddComponent<BoxCollider>().size = size;
		return g;
	}

	// A wheel on a motorised HingeJoint joined to the body, its collider reaching down to the robot's origin
	static HingeJoint wheel(GameObject root, string name, Vector3 localpos)
	{
		GameObject w = solid(root, name, localpos, Vector3.zero, "wheel", Color.black);
		// A radius equal to the height puts the sphere's bottom at the robot's origin: the mBot's
		// wheels sit 0.3 up with a radius of 0.3.
		w.AddComponent<SphereCollider>().radius = localpos.y;
		w.AddComponent<Rigidbody>();
		HingeJoint hj = w.AddComponent<HingeJoint>();
		// Needs the root's Rigidbody; without one, connectedBody is null and the joint holds to
		// the world.
		hj.connectedBody = root.GetComponent<Rigidbody>();
		// Turning about x rolls the wheel along z, the way the robots face.
		hj.axis = new Vector3(1, 0, 0);
		hj.useMotor = true;
		// JointMotor is a struct, so the copy is changed and written back; otherwise the force
		// would not reach the joint. The target velocity stays at its default of 0 here.
		JointMotor jm = hj.motor;
		jm.force = 100;
		hj.motor = jm;
		return hj;
	}

	// The two driving wheels, lwheel and rwheel, x to each side of the middle and y up
	static void wheels(GameObject root, float x, float y, out HingeJoint l, out HingeJoint r)
	{
		l = wheel(root, "lwheel", new Vector3(-x, y, 0));
		r = wheel(root, "rwheel", new Vector3(x, y, 0));
	}

	// Two points: a sensor's ray goes from the first through the second
	static void rayrefs(GameObject sensor, Vector3 from, Vector3 to, out GameObject g1, out GameObject g2)
	{
		g1 = part(sensor, "gref1", from);
		g2 = part(sensor, "gref2", to);
	}

	static Scrollbar scrollbar(GameObject parent, string name, float value, MonoBehaviour target, string handler)
	{
		Scrollbar s = build.ui<Scrollbar>(parent, name);
		s.value = value;
		if (handler != null)
			s.onValueChanged.AddListener(call(s.gameObject, target, handler).callfloat);
		return s;
	}

	static uicall call(GameObject g, MonoBehaviour target, string handler)
	{
		uicall c = g.AddComponent<uicall>();
		c.target = target;
		c.method = handler;
		return c;
	}

	static Image image(GameObject parent, string name)
	{
		return build.ui<Image>(parent, name);
	}

	static Sprite sprite(string name)
	{
		Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	// The panel's common part: whenrun (shown while running) with the manual/auto switch, anytime (editor only)
	static GameObject modes(GameObject ios, MonoBehaviour robot, out GameObject whenrun, out GameObject anytime, out GameObject manualimage, out GameObject autoimage)
	{
		whenrun = build.ui(ios, "whenrun");
		anytime = build.ui(ios, "anytime");
		manualimage = build.ui(whenrun, "manualimage");
		autoimage = build.ui(whenrun, "autoimage");
		// The button shown with autoimage switches to manual mode, and the one with manualimage
		// switches to automatic.
		handler(autoimage, "setmanual", robot, "Mode manuel");
		handler(manualimage, "setauto", robot, "Mode automatique");
		return whenrun;
	}

	// link (shown when the two motor sliders move together) holds onunlink; unlink holds onlink
	static void links(GameObject parent, MonoBehaviour robot, out GameObject link, out GameObject unlink)
	{
		link = build.ui(parent, "link");
		unlink = build.ui(parent, "unlink");
		handler(link, "onunlink", robot);
		handler(unlink, "onlink", robot);
		// link starts hidden, so the two motor sliders start unlinked.
		link.SetActive(false);
	}

	// The two motors' controls: link and unlink, then a scrollbar each (onsclmchange, onscrmchange)
	static void motors(GameObject parent, MonoBehaviour robot, out GameObject link, out GameObject unlink, out Scrollbar sclm, out Scrollbar scrm)
	{
		links(parent, robot, out link, out unlink);
		// 0.5 is the middle of the scrollbar.
		sclm = scrollbar(parent, "sclm", 0.5f, robot, "onsclmchange");
		scrm = scrollbar(parent, "scrm", 0.5f, robot, "onscrmchange");
	}

	// The two motors' powers as texts
	static void motortexts(GameObject parent, out Text tlm, out Text trm)
	{
		tlm = build.text(parent, "tlm", "0%");
		trm = build.text(parent, "trm", "0%");
	}

	static Button handler(GameObject parent, string name, MonoBehaviour target, string label = null)
	{
		Button b = build.button(parent, name, null, label);
		// The button's name is also the method it calls on target, so renaming one means renaming
		// the other.
		b.onClick.AddListener(call(b.gameObject, target, name).call);
		return b;
	}

	// ---- mBot ----
	static GameObject robotmbot()
	{
		// 1.2 x 0.7 x 1.7 units, which is 12 x 7 x 17 cm.
		mbot r = robotroot<mbot>("mBot", new Vector3(1.2f, 0.7f, 1.7f), out msystem m, out GameObject ios);
		GameObject root = r.gameObject;
		solid(root, "(vup#1)mBot.a", new Vector3(0, 0.4f, 0), Vector3.zero, "body", new Color(0.2f, 0.5f, 0.9f));
		wheels(root, 0.65f, 0.3f, out r.lwheel, out r.rwheel);

		r.us = part(root, "ussensor", new Vector3(0, 0.4f, 0.8f)).AddComponent<mbotussensor>();
		// The ray starts 0.1 ahead of the sensor and points along +z. The points are 1.1 - 0.1 = 1
		// unit apart, which is 10 cm.
		rayrefs(r.us.gameObject, new Vector3(0, 0, 0.1f), new Vector3(0, 0, 1.1f), out r.us.gref1, out r.us.gref2);

		r.ls = part(root, "linesensor", new Vector3(0, 0.1f, 0.6f)).AddComponent<mbotlinesensor>();
		r.ls.grref1 = part(r.ls.gameObject, "grref1", new Vector3(0.15f, 0, 0));
		// Each line sensor points straight down, 0.15 (1.5 cm) to the right or left of the middle.
		r.ls.grref2 = part(r.ls.gameObject, "grref2", new Vector3(0.15f, -1, 0));
		r.ls.glref1 = part(r.ls.gameObject, "glref1", new Vector3(-0.15f, 0, 0));
		r.ls.glref2 = part(r.ls.gameObject, "glref2", new Vector3(-0.15f, -1, 0));

		r.ledr = solid(root, "ledr", new Vector3(0.3f, 0.75f, 0.3f), Vector3.zero, "led", Color.black).GetComponent<Renderer>();
		r.ledl = solid(root, "ledl", new Vector3(-0.3f, 0.75f, 0.3f), Vector3.zero, "led", Color.black).GetComponent<Renderer>();
		r.vlr = r.ledr.gameObject.AddComponent<VLB.VolumetricLightBeam>();
		r.vll = r.ledl.gameObject.AddComponent<VLB.VolumetricLightBeam>();
		r.audiomotors = root.AddComponent<AudioSource>();

		modes(ios, r, out r.whenrun, out r.anytime, out r.manualimage, out r.autoimage);
		GameObject w = r.whenrun;
		motors(w, r, out r.link, out r.unlink, out r.sclm, out r.scrm);
		motortexts(w, out r.tlm, out r.trm);
		r.lled = image(w, "lled");
		r.rled = image(w, "rled");
		// 0 to 400 cm, starting at the far end to match the text below.
		r.usdistance = build.slider(w, "usdistance", 0, 400, 400);
		r.textdistance = build.text(w, "textdistance", "400 cm");
		r.rlinesensor = build.ui(w, "rlinesensor");
		r.llinesensor = build.ui(w, "llinesensor");
		handler(r.anytime, "setbodycolor", r, "Couleur");
		r.bodycolor = image(r.anytime, "bodycolor");
		return root;
	}

	// ---- Codey Rocky ----
	static GameObject robotcodeyrocky()
	{
		codeyrocky r = robotroot<codeyrocky>("Codey Rocky", new Vector3(1, 1, 1.2f), out msystem m, out GameObject ios);
		GameObject root = r.gameObject;
		solid(root, "body", new Vector3(0, 0.5f, 0), Vector3.zero, "body", new Color(0.9f, 0.9f, 0.9f));
		// the speeds that the script writes into values reach the wheels' motors through Driving
		Driving d = root.AddComponent<Driving>();
		wheels(root, 0.5f, 0.2f, out d.hjl, out d.hjr);
		d.hjr.axis = new Vector3(-1, 0, 0);   // Driving turns the right wheel the other way round

		GameObject lm = part(root, "ledmatrix", new Vector3(0, 0.8f, 0.5f));
		lm.AddComponent<ledmatrix>();
		part(lm, "text", Vector3.zero).AddComponent<TextMesh>();
		part(root, "values", Vector3.zero).AddComponent<values>();

		r.led = solid(root, "led", new Vector3(0, 1.05f, 0.3f), Vector3.zero, "led", Color.black).AddComponent<VolumetricLines.VolumetricLineBehavior>();
		r.led.LineColor = Color.black;

		GameObject cyl = part(root, "sensorcylinder", new Vector3(0, 0.2f, 0.6f));
		processsensor ps = cyl.AddComponent<processsensor>();
		rayrefs(cyl, new Vector3(0, 0, 0.05f), new Vector3(0, 0, 1.05f), out ps.gref1, out ps.gref2);
		ps.sensorcylinder = cyl;

		modes(ios, r, out r.whenrun, out r.anytime, out r.manualimage, out r.autoimage);
		GameObject w = r.whenrun;
		motors(w, r, out r.link, out r.unlink, out r.sclm, out r.scrm);
		motortexts(w, out r.tlm, out r.trm);
		build.rgb(w, "sled", 1, out r.sledr, out r.sledg, out r.sledb);
		r.matrixtext = build.input(w, "matrixtext");
		r.sir = build.slider(w, "sir", 0, 40, 0);
		r.sl = build.slider(w, "sl", 0, 100, 0);
		build.rgb(w, "s", 255, out r.sr, out r.sg, out r.sb);
		r.tir = build.text(w, "tir", "");
		r.tl = build.text(w, "tl", "");
		r.tr = build.text(w, "tr", "");
		r.tg = build.text(w, "tg", "");
		r.tb = build.text(w, "tb", "");
		r.radialsliderrotatesensors = build.ui<KreliStudio.UIRadialSlider>(r.anytime, "radialsliderrotatesensors");
		ps.radialsliderrotatesensors = r.radialsliderrotatesensors;
		// This slider calls rotatesensors on the sensor, not on the robot.
		r.radialsliderrotatesensors.onValueChanged.AddListener(call(r.radialsliderrotatesensors.gameObject, ps, "rotatesensors").callfloat);
		return root;
	}

	// ---- Dash ----
	static GameObject robotdash()
	{
		dashanddot r = robotroot<dashanddot>("Dash", new Vector3(1.4f, 1.2f, 1.4f), out msystem m, out GameObject ios);
		GameObject root = r.gameObject;
		solid(root, "body", new Vector3(0, 0.6f, 0), Vector3.zero, "body", new Color(0.2f, 0.6f, 0.9f));
		wheels(root, 0.6f, 0.25f, out r.lwheel, out r.rwheel);
		// The body first, then the two wheels.
		r.rbs = new Rigidbody[] { root.GetComponent<Rigidbody>(), r.lwheel.GetComponent<Rigidbody>(), r.rwheel.GetComponent<Rigidbody>() };

		r.sensor = part(root, "sensor", new Vector3(0, 0.4f, 0.7f)).AddComponent<dashdotsensor>();
		rayrefs(r.sensor.gameObject, new Vector3(0, 0, 0.05f), new Vector3(0, 0, 1.05f), out r.sensor.gref1, out r.sensor.gref2);

		GameObject head = solid(root, "head", new Vector3(0, 1.4f, 0), Vector3.zero, "body", new Color(0.2f, 0.6f, 0.9f));
		r.head = head.AddComponent<dashanddothead>();
		GameObject eyes = part(head, "eyes", new Vector3(0, 0, 0.5f));
		r.eyes = eyes.AddComponent<dashdoteyes>();
		r.eyes.eyes = new GameObject[12];
		for (int i = 0; i < 12; i++)
			r.eyes.eyes[i] = solid(eyes, "eye" + i, new Vector3(Mathf.Cos(i * Mathf.PI / 6) * 0.2f, Mathf.Sin(i * Mathf.PI / 6) * 0.2f, 0), Vector3.zero, "eye", Color.white);

		modes(ios, r, out r.whenrun, out r.anytime, out r.manualimage, out r.autoimage);
		GameObject w = r.whenrun;
		motors(w, r, out r.link, out r.unlink, out r.sclm, out r.scrm);
		// A null handler adds no listener.
		r.sch = scrollbar(w, "sch", 0.5f, r, null);
		r.sce = scrollbar(w, "sce", 0, r, null);
		r.usdistance = build.slider(w, "usdistance", 0, 400, 400);
		r.textdistance = build.text(w, "textdistance", "400 cm");
		motortexts(w, out r.tlm, out r.trm);
		r.th = build.text(w, "th", "0°");
		r.te = build.text(w, "te", "0");
		return root;
	}

	// ---- Tello ----
	// The root is the flying body (dronemanage and its Rigidbody); the four motors are bodies fixed to it that pass it
	// their thrust and torque. Its origin stands 0.3 above the floor (dronemanage's altitude 0); it stays level.
	static GameObject robottello()
	{
		tellodrone r = robotroot<tellodrone>("Tello", new Vector3(1, 0.4f, 1), out msystem m, out GameObject ios);
		GameObject root = r.gameObject;
		m.defaulthigh = 0.3f;
		// Replaces robotroot's centre of 0.2 (half of 0.4). The box now spans -0.3 to 0.1, so its
		// bottom is on the floor when the origin stands 0.3 up.
		root.GetComponent<BoxCollider>().center = new Vector3(0, -0.1f, 0);
		Rigidbody body = root.GetComponent<Rigidbody>();
		body.mass = 0.29f;   // with the motors, the 0.49 kg that dronemanage's balance thrust (4 x 1.2017) holds up
		body.drag = 1.5f;
		// Only turning about y stays free, so the drone stays level while it yaws.
		body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		dronemanage d = root.AddComponent<dronemanage>();
		r.DM = d;
		d.audios = root.AddComponent<AudioSource>();
		d.subdrone = part(root, "subdrone", new Vector3(0, 0.2f, 0));
		solid(d.subdrone, "body", Vector3.zero, Vector3.zero, "body", new Color(0.9f, 0.9f, 0.9f));
		d.h = new GameObject[4];
		d.rh = new GameObject[4];
		d.motors = new drone[4];
		d.power = new float[4];
		for (int i = 0; i < 4; i++)
		{
			// Propellers 0 to 3 go round the corners: front right (0.45, 0.45), front left, back
			// left, back right, with +z forward and -x on the left.
			Vector3 p = new Vector3(i == 0 || i == 3 ? 0.45f : -0.45f, 0.1f, i < 2 ? 0.45f : -0.45f);
			d.h[i] = solid(d.subdrone, "propeller" + i, p, Vector3.zero, "propeller", Color.gray);
			d.rh[i] = part(d.subdrone, "blur" + i, p);
			// The blur object starts hidden.
			d.rh[i].SetActive(false);
			GameObject mo = part(root, "motor" + i, p);
			mo.AddComponent<Rigidbody>().mass = 0.05f;
			mo.AddComponent<FixedJoint>().connectedBody = body;
			d.motors[i] = mo.AddComponent<drone>();
		}
		d.pid = new PID { kp = 20, ki = 0, kd = 10 };
		d.pidrotation = new PID { kp = 50, ki = 0, kd = 10 };
		d.pidx = new PID { kp = 5, ki = 0, kd = 5 };
		d.pidz = new PID { kp = 5, ki = 0, kd = 5 };
		// A trigger 1 high, centred 0.5 below the origin. It spans -1 to 0, that is from 0.7 below
		// the floor to 0.3 above it, and it detects without pushing anything.
		GameObject mp = part(root, "mpdetector", new Vector3(0, -0.5f, 0));
		BoxCollider mpc = mp.AddComponent<BoxCollider>();
		mpc.isTrigger = true;
		mpc.size = new Vector3(0.5f, 1, 0.5f);
		d.mpd = mp.AddComponent<mpdetector>();
		d.ton = sprite("ton");
		d.toff = sprite("toff");
		d.tonvisu = sprite("tonvisu");
		d.toffvisu = sprite("toffvisu");

		modes(ios, r, out r.whenrun, out r.anytime, out r.manualimage, out r.autoimage);
		GameObject w = r.whenrun;
		r.actionuis = build.ui(w, "actionuis");
		GameObject a = r.actionuis;
		Button to = build.button(a, "switchtakeoff", d.switchtakeoff, "Décoller / Atterrir");
		d.to = to.gameObject.AddComponent<Image>();
		d.updown = joystick(a, "updown", AxisOptions.Vertical);
		d.rotate = joystick(a, "rotate", AxisOptions.Horizontal);
		d.move = joystick(a, "move", AxisOptions.Both);
		JoystickAxis mx = build.ui<JoystickAxis>(a, "movelr");
		// movelr reads only the horizontal axis of the move joystick.
		mx.stick = d.move;
		mx.horizontal = true;
		d.fb = build.input(a, "fb");
		d.fb.onEndEdit.AddListener(call(d.fb.gameObject, d, "fbchange").callstring);
		d.rl = build.input(a, "rl");
		d.rl.onEndEdit.AddListener(call(d.rl.gameObject, d, "rlbchange").callstring);
		d.high = build.text(w, "high", "");
		d.rot = build.text(w, "rot", "");
		d.lr = build.text(w, "lr", "");
		d.bf = build.text(w, "bf", "");
		d.tovisu = image(w, "tovisu");
		d.mpd.detectedmp = build.text(w, "detectedmp", "");
		handler(r.anytime, "setbodycolor", r, "Couleur");
		r.bodycolor = image(r.anytime, "bodycolor");
		return root;
	}

	static Joystick joystick(GameObject parent, string name, AxisOptions axis)
	{
		Joystick j = build.ui<Joystick>(parent, name);
		j.axisOptions = axis;
		build.ui(j.gameObject, "handle");
		return j;
	}

	// ---- Angel and Demon ----
	// Enemies are on layer 9: se looks for them, sne for anything else on the Default layer.
	static GameObject robotangelanddemon()
	{
		angelanddemon r = robotroot<angelanddemon>("Angel and Demon", new Vector3(1.4f, 0.6f, 1.6f), out msystem m, out GameObject ios);
		GameObject root = r.gameObject;
		root.layer = 9;   // another Angel and Demon's enemy sensor sees its body
		Rigidbody rootrb = root.GetComponent<Rigidbody>();
		r.torso = solid(root, "torso", new Vector3(0, 0.8f, 0), Vector3.zero, "body", new Color(0.9f, 0.3f, 0.3f));
		r.torso.transform.localRotation = Quaternion.Euler(0, -90, 0);   // its x forward: the catapult throws along the arm's right, forward
		r.torso.AddComponent<Rigidbody>();
		HingeJoint tj = r.torso.AddComponent<HingeJoint>();
		tj.connectedBody = rootrb;
		tj.axis = new Vector3(0, 1, 0);

		r.larm = solid(r.torso, "larm", new Vector3(0, 0.2f, 0.6f), Vector3.zero, "arm", Color.gray);
		r.larm.AddComponent<Rigidbody>();
		HingeJoint lj = r.larm.AddComponent<HingeJoint>();
		lj.connectedBody = r.torso.GetComponent<Rigidbody>();
		r.rarm = solid(r.torso, "rarm", new Vector3(0, 0.2f, -0.6f), Vector3.zero, "arm", Color.gray);
		r.rarm.AddComponent<Rigidbody>();
		// The right arm is turned 90° about z and hinges about its own z.
		r.rarm.transform.localRotation = Quaternion.Euler(0, 0, 90);
		HingeJoint rj = r.rarm.AddComponent<HingeJoint>();
		rj.connectedBody = r.torso.GetComponent<Rigidbody>();
		rj.axis = new Vector3(0, 0, 1);

		wheels(root, 0.7f, 0.3f, out HingeJoint lw, out HingeJoint rw);
		rw.axis = new Vector3(-1, 0, 0);   // the right wheel turns the other way round (Driving)
		// The wheels are on layer 9 too, so an enemy sensor sees them as well as the body.
		lw.gameObject.layer = rw.gameObject.layer = 9;
		r.lwheel = lw.gameObject;
		r.rwheel = rw.gameObject;
		r.driving = root.AddComponent<Driving>();
		r.driving.hjl = lw;
		r.driving.hjr = rw;
		r.hjs = new HingeJoint[] { lw, rw, tj, lj, rj };
		r.gsavepos = new GameObject[] { r.torso, r.larm, r.rarm, r.lwheel, r.rwheel };

		r.se = part(root, "enemysensor", new Vector3(0, 0.5f, 0.85f)).AddComponent<Angelanddemonussensor>();
		rayrefs(r.se.gameObject, new Vector3(0, 0, 0.05f), new Vector3(0, 0, 1.05f), out r.se.gref1, out r.se.gref2);
		// Layer 9 only.
		r.se.layermask = 1 << 9;
		r.sne = part(root, "notenemysensor", new Vector3(0, 0.5f, 0.85f)).AddComponent<Angelanddemonussensor>();
		rayrefs(r.sne.gameObject, new Vector3(0, 0, 0.05f), new Vector3(0, 0, 1.05f), out r.sne.gref1, out r.sne.gref2);
		// 1 is layer 0, Default, only.
		r.sne.layermask = 1;

		r.projectilesparents = part(root, "projectiles", Vector3.zero);
		r.launch = part(r.rarm, "launch", new Vector3(0, 0.5f, 0)).AddComponent<aandlaunch>();
		r.launch.projectilesparents = r.projectilesparents;
		r.launch.projectileSpeed = 500;
		GameObject pr = solid(r.launch.gameObject, "projectile", new Vector3(0, 0.2f, 0), new Vector3(0.2f, 0.2f, 0.2f), "projectile", Color.yellow);
		// Kinematic, so physics does not move it and it stays on the arm.
		pr.AddComponent<Rigidbody>().isKinematic = true;
		pr.AddComponent<aanddprojectile>();
		r.launch.projectile = pr;

		GameObject whenrun = modes(ios, r, out r.whenrun, out GameObject anytime, out r.manualimage, out r.autoimage);
		motors(whenrun, r, out r.link, out r.unlink, out r.sclm, out r.scrm);
		motortexts(whenrun, out r.tlm, out r.trm);
		r.edistance = build.slider(whenrun, "edistance", 0, 400, 400);
		r.nedistance = build.slider(whenrun, "nedistance", 0, 400, 400);
		r.textedistance = build.text(whenrun, "textedistance", "400 cm");
		r.textnedistance = build.text(whenrun, "textnedistance", "400 cm");
		// A child of manualimage, so the fire button shows only while manualimage is active.
		r.fire = handler(r.manualimage, "dofire", r, "Tirer");
		return root;
	}
}
