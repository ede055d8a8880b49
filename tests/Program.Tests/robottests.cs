using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The robots of the editor's library (scene 3), spawned, selected, run and driven by hand
// through their ios panel; the rules they rest on (a PID's output, the drone's forces on takeoff and landing).
public class robottests
{
	// The scene editor behind the licence check, one robot spawned from the library and selected, its ios tab shown
	internal static GameObject spawn(string name)
	{
		app.signedin("3");
		app.load(3);
		Assert.True(ready());
		GameObject g = app.add(name);
		app.select(g);
		Assert.True(g.GetComponent<msystem>().monitoredios);
		app.run("click setiostab");
		return g;
	}

	// The editor has loaded (its loading message gone): the scene takes the user's actions again
	internal static bool ready()
	{
		int calm = 0;
		for (int i = 0; i < 600 && calm < 20; i++)
		{
			Host.Frame();
			calm = talsaromain.interactdisabled ? 0 : calm + 1;
		}
		return calm >= 20;
	}

	// The editor's run (its runsim button): the simulation on, each system warmed up
	internal static void run()
	{
		talsaromain t = Object.FindObjectOfType<talsaromain>();
		if (t)
			app.run("click runsim");
		else
		{
			Physics.autoSimulation = true;
			foreach (msystem m in Object.FindObjectsOfType<msystem>())
				m.run();
		}
		Host.RunFrames(2);
	}

	// Frames with real time passing (the eyes, the catapult and the drone count Environment.TickCount)
	internal static bool realtime(System.Func<bool> done, int ms = 3000)
	{
		int end = System.Environment.TickCount + ms;
		while (!done() && System.Environment.TickCount < end)
		{
			Host.RunFrames(1);
			Thread.Sleep(5);
		}
		return done();
	}

	[Fact]
	public void the_library_holds_the_five_robots_with_their_system_names()
	{
		app.signedin("3");
		app.load(3);
		foreach (string n in new[] { "mBot", "Codey Rocky", "Dash", "Tello", "Angel and Demon" })
		{
			GameObject g = app.add(n);
			Assert.Equal(n, g.GetComponent<msystem>().internalname);
			Assert.NotNull(g.GetComponent<interpretor>());
			Assert.NotNull(g.GetComponent<ipython>());
		}
		Host.RunFrames(3);
		Assert.Equal(5, Object.FindObjectsOfType<msystem>().Length);
	}

	[Fact]
	public void mbot_is_driven_by_hand_with_its_sliders_and_linked_sliders_move_together()
	{
		GameObject g = spawn("mBot");
		mbot r = g.GetComponent<mbot>();
		run();
		app.run("click autoimage/setmanual");
		app.run("slide sclm 1");
		app.run("slide scrm 0");
		Assert.Equal(200f, r.lwheel.motor.targetVelocity);
		Assert.Equal(-200f, r.rwheel.motor.targetVelocity);
		Assert.Contains("tlm text \"100%\"", app.run("show"));

		app.run("click onlink");
		app.run("slide sclm 0.75");
		Assert.Equal(0.75f, r.scrm.value);
		Assert.Equal(100f, r.rwheel.motor.targetVelocity);
		app.run("click onunlink");
		app.run("slide sclm 0.5");
		Assert.Equal(0.75f, r.scrm.value);

		app.run("click manualimage/setauto");
		Assert.Equal(0f, r.lwheel.motor.targetVelocity);
	}

	[Fact]
	public void mbot_sees_an_object_in_front_and_its_body_colour_is_saved_loaded_and_cloned()
	{
		GameObject g = spawn("mBot");
		mbot r = g.GetComponent<mbot>();
		GameObject wall = new GameObject("wall");
		wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
		wall.transform.position = g.transform.position + new Vector3(0, 0.4f, 3);
		run();
		Assert.InRange(r.us.distance, 15, 16);   // 1.6 units from the sensor to the wall
		Assert.Contains("textdistance text \"" + r.us.distance + " cm\"", app.run("show"));

		app.run("click anytime/setbodycolor");
		app.run("type UI_ColorPicker/hex FF0000");
		app.run("click UI_ColorPicker/ok");
		Assert.Equal(Color.red, g.transform.Find("(vup#1)mBot.a").GetComponent<Renderer>().material.GetColor("_Color"));
		app.run("click stopsim");
		foreach (string button in new[] { "save", "load" })   // the scene saved, then loaded again
		{
			app.settle();
			app.run("click " + button);
			app.pick("redmbot");
		}
		Assert.True(app.until(() => g == null && Object.FindObjectOfType<mbot>() is mbot n && n.GetComponent<msystem>().deferedload == null));
		app.settle();
		app.select(Object.FindObjectOfType<mbot>().gameObject);   // then cloned through the editor's clone button
		app.run("click cloneobject");
		app.settle();
		mbot[] two = Object.FindObjectsOfType<mbot>();
		Assert.Equal(2, two.Length);
		Assert.All(two, b => Assert.Equal(new Color32(255, 0, 0, 255), (Color32)b.transform.Find("(vup#1)mBot.a").GetComponent<Renderer>().material.GetColor("_Color")));
	}

	[Fact]
	public void codey_rocky_shows_the_text_on_its_led_matrix_and_takes_its_colour_by_hand()
	{
		GameObject g = spawn("Codey Rocky");
		codeyrocky r = g.GetComponent<codeyrocky>();
		run();
		app.run("click autoimage/setmanual");
		app.run("type matrixtext Hi");
		app.run("slide sledr 1");
		app.run("slide sledb 0.5");
		app.run("slide sclm 1");
		Assert.Equal("Hi", r.ledmat.curstring);
		Assert.Equal("Hi", r.ledmat.GetComponentInChildren<TextMesh>().text);
		Assert.Equal(new Color(1, 0, 0.5f), r.led.LineColor);
		Assert.Equal(1000, r.val.lspeed);

		// a long text scrolls on the two-character matrix
		app.run("type matrixtext Hello");
		Assert.Equal("Hello", r.ledmat.curstring);
		Host.RunFrames(10);
		Assert.NotEqual("He", r.ledmat.shown);
	}

	[Fact]
	public void dash_turns_its_head_lights_its_eyes_and_drives_by_hand()
	{
		GameObject g = spawn("Dash");
		dashanddot r = g.GetComponent<dashanddot>();
		run();
		app.run("click autoimage/setmanual");
		app.run("slide sch 1");
		app.run("slide sce 1");
		app.run("slide sclm 1");
		Assert.Equal(1000f, r.lwheel.motor.targetVelocity);
		Assert.Equal(90f, r.head.hangle);
		Host.RunFrames(25);
		float y = r.head.transform.localRotation.eulerAngles.y;
		Assert.InRange(y, 89.5f, 90.5f);
		Assert.True(realtime(() => r.eyes.eyes[11].activeSelf));
		Assert.Contains("th text \"90°\"", app.run("show"));
	}

	[Fact]
	public void tello_takes_off_and_lands_by_hand_and_detects_a_mission_pad()
	{
		GameObject g = spawn("Tello");
		dronemanage d = g.GetComponent<dronemanage>();
		run();
		app.run("click autoimage/setmanual");
		app.run("click switchtakeoff");
		Assert.Equal(1, d.fly_takeoff);
		Assert.Equal("ton", d.to.sprite.name);
		Host.RunFrames(3);
		foreach (drone m in d.motors)
			Assert.True(m.force > 1.2017f);

		// the joysticks: up/down raises the wanted height, rotate turns the wanted heading, move goes forward
		app.run("slide updown 1");
		app.run("slide rotate 1");
		app.run("slide move 1");
		Assert.True(d.requestedflylevel > 10.1f);
		Assert.True(d.requestedrotation >= 20);
		Assert.True(d.gflyz > 0.15f);
		app.run("slide updown 0");
		app.run("slide rotate 0");
		app.run("slide move 0");

		app.run("click switchtakeoff");
		Assert.Equal("toff", d.to.sprite.name);
		Assert.True(app.until(() => d.motors[0].force == 0));

		GameObject pad = new GameObject("Mission Pad 3");
		pad.AddComponent<BoxCollider>().size = new Vector3(2, 0.1f, 2);
		pad.transform.position = g.transform.position + new Vector3(0, -0.5f, 0);
		Host.RunFrames(2);
		Assert.Equal(3, d.mpd.mpdetected);
		Assert.Equal(0, d.fall);
	}

	[Fact]
	public void tello_body_colour_is_set()
	{
		GameObject g = spawn("Tello");
		g.GetComponent<tellodrone>().OnColorChanged(new Color32(0, 255, 0, 255));
		Renderer body = g.transform.Find("subdrone/body").GetComponent<Renderer>();
		Assert.Equal(new Color32(0, 255, 0, 255), (Color32)body.material.GetColor("_Color"));
	}

	[Fact]
	public void a_pid_gives_proportional_integral_and_derivative_terms()
	{
		PID p = new PID { kp = 2, ki = 1, kd = 0.5f };
		p.init();
		Assert.Equal(12.6f, p.Update(10, 4, 0.1f), 3);   // 2*6 + 1*0.6, no derivative on the first step
		Assert.Equal(-1f, p.Update(10, 6, 0.1f), 3);     // 2*4 + 1*1.0 + 0.5*(4-6)/0.1
		p.init();
		Assert.Equal(2f, p.Update(1, 0, 0), 3);          // no time: no integral, no derivative
	}

	[Fact]
	public void dronemanage_sets_full_thrust_on_takeoff_and_lets_it_fall_off_on_landing()
	{
		GameObject g = spawn("Tello");
		dronemanage d = g.GetComponent<dronemanage>();
		run();
		d.takeoff();
		Host.RunFrames(2);   // each step gives the motors the power of the step before
		// on the ground (altitude -0.3) the altitude PID saturates at +100: thrust (120.17+100)/100 on each motor,
		// torques alternate in sign (motors 0 and 2 one way, 1 and 3 the other)
		for (int i = 0; i < 4; i++)
		{
			Assert.InRange(d.motors[i].force, 2.2017f, 2.2018f);
			Assert.InRange(d.motors[i].torque * (i % 2 == 0 ? 1 : -1), 220.17f, 220.18f);
		}
		d.land();
		Host.RunFrames(2);
		Assert.InRange(d.motors[0].force, 2.18f, 2.1818f);  // power falls by 2 each step on the ground
		Host.RunFrames(120);
		Assert.Equal(0f, d.motors[0].force);
		Assert.Equal(0, d.fly_takeoff);
	}

	[Fact]
	public void angel_and_demon_drives_fires_its_catapult_and_restores_a_broken_joint()
	{
		GameObject g = spawn("Angel and Demon");
		angelanddemon r = g.GetComponent<angelanddemon>();
		run();
		app.run("click autoimage/setmanual");
		app.run("slide sclm 1");
		app.run("slide scrm 0");
		Assert.Equal(400f, r.driving.hjl.motor.targetVelocity);
		Assert.Equal(400f, r.driving.hjr.motor.targetVelocity);   // the right wheel turns the other way round

		app.run("click dofire");
		Assert.True(realtime(() => r.projectilesparents.transform.childCount == 1));
		GameObject shot = r.projectilesparents.transform.GetChild(0).gameObject;
		Assert.False(shot.GetComponent<Rigidbody>().isKinematic);
		Assert.False(r.launch.projectile.activeSelf);

		HingeJoint arm = r.hjs[3];
		r.larm.GetComponent<Rigidbody>().AddForce(new Vector3(0, 1000, 0));
		Host.RunFrames(3);
		Assert.Null(r.hjs[3]);
		g.GetComponent<msystem>().restore();
		Assert.NotNull(r.hjs[3]);
		Assert.NotSame(arm, r.hjs[3]);
		Assert.True(r.launch.projectile.activeSelf);
		Host.RunFrames(1);
		Assert.Equal(0, r.projectilesparents.transform.childCount);
	}

	[Fact]
	public void angel_and_demon_tells_an_enemy_from_anything_else()
	{
		GameObject g = spawn("Angel and Demon");
		angelanddemon r = g.GetComponent<angelanddemon>();
		GameObject enemy = new GameObject("enemy");
		enemy.layer = 9;
		enemy.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		enemy.transform.position = g.transform.position + new Vector3(0, 0.5f, 2.5f);
		run();
		Assert.InRange(r.se.distance, 10, 11);
		Assert.Equal(400, r.sne.distance);
		enemy.layer = 0;
		Host.RunFrames(2);
		Assert.Equal(400, r.se.distance);
		Assert.InRange(r.sne.distance, 10, 11);
		Assert.Contains("textnedistance text \"" + r.sne.distance + " cm\"", app.run("show"));
	}

	// The speeds that Codey Rocky writes into values reach its wheels: its sliders and its program drive it
	[Fact]
	public void codey_rocky_drives_by_hand_and_from_its_program()
	{
		GameObject g = spawn("Codey Rocky");
		run();
		app.run("click autoimage/setmanual");
		app.run("click onlink");   // the two sliders move together
		app.run("slide sclm 1");
		app.run("wait 1");
		Assert.InRange(g.transform.position.z, 0.5f, 1f);   // straight ahead at 200°/s on wheels of radius 0.2
		Assert.InRange(g.transform.position.x, -0.01f, 0.01f);
		app.run("click manualimage/setauto");
		python(g, "import rocky\nrocky.drive(50,-50)\n");
		app.run("wait 0.5");
		Assert.True(Quaternion.Angle(g.transform.rotation, Quaternion.identity) > 10);
	}

	// The sensor-rotation radial slider turns the sensor cylinder (348° at 0, 180° less at 100)
	[Fact]
	public void codey_rocky_turns_its_sensors_with_the_radial_slider()
	{
		GameObject g = spawn("Codey Rocky");
		Transform cyl = g.GetComponentInChildren<processsensor>().sensorcylinder.transform;
		app.run("slide radialsliderrotatesensors 50");
		Assert.InRange(Quaternion.Angle(cyl.localRotation, Quaternion.Euler(258, 0, 0)), 0, 0.1f);
	}

	// Angel and Demon reads another Angel and Demon ahead and a cube behind it, drives straight on equal
	// motors, and its catapult throws forward
	[Fact]
	public void angel_and_demon_sees_an_enemy_and_a_cube_drives_straight_and_throws_forward()
	{
		GameObject g = spawn("Angel and Demon");
		angelanddemon r = g.GetComponent<angelanddemon>();
		app.add("Angel and Demon").transform.position = new Vector3(0, 0, 3);
		app.add("cube").transform.position = new Vector3(0, 0.5f, 5);
		run();
		string s = app.run("show");
		Assert.Contains("textedistance text \"13 cm\"", s);    // from the sensor, 0.9 ahead, to the other's body, 0.8 before its middle
		Assert.Contains("textnedistance text \"36 cm\"", s);   // to the cube's face at 4.5
		app.run("click autoimage/setmanual");
		app.run("click onlink");
		app.run("slide sclm 0.25");
		app.run("wait 1");
		Assert.True(g.transform.position.z < -0.3f);
		Assert.InRange(g.transform.position.x, -0.01f, 0.01f);
		Assert.InRange(Quaternion.Angle(g.transform.rotation, Quaternion.identity), 0, 0.5f);
		app.run("click dofire");
		Assert.True(realtime(() => r.projectilesparents.transform.childCount == 1));
		Transform shot = r.projectilesparents.transform.GetChild(0);
		Vector3 p = shot.position;
		app.run("wait 0.5");
		Assert.True(shot.position.z > p.z + 1);
		Assert.InRange(shot.position.x, p.x - 0.01f, p.x + 0.01f);
	}

	[Fact]
	public void codey_rocky_reads_the_colour_and_light_of_what_is_in_front()
	{
		GameObject g = spawn("Codey Rocky");
		codeyrocky r = g.GetComponent<codeyrocky>();
		GameObject red = new GameObject("red");
		red.AddComponent<BoxCollider>();
		red.AddComponent<MeshRenderer>().material.color = Color.red;
		red.transform.position = g.transform.position + new Vector3(0, 0.2f, 1.25f);   // 1 cm in front of the sensor
		run();
		Assert.InRange(r.psensor.distance, 0.9f, 1.1f);
		Assert.Equal(255u, r.psensor.valcolr);
		Assert.Equal(0u, r.psensor.valcolg);
		Assert.True(r.psensor.valir > 60);
		Assert.Contains("tr text \"255/255\"", app.run("show"));
		red.transform.position += new Vector3(0, 0, 0.475f);   // 5.75 cm, halfway between the marks 6.5 (20) and 5 (30)
		Host.RunFrames(2);
		Assert.InRange(r.psensor.valir, 24u, 26u);
	}

	// manager.select and the other manager functions pick the systems whose name starts with the given prefix
	[Fact]
	public void the_manager_selects_systems_by_name_prefix()
	{
		app.signedin("3");
		app.load(3);
		Assert.True(ready());
		GameObject m1 = app.add("mBot");
		GameObject m2 = app.add("mBot");
		GameObject d = app.add("Dash");
		GameObject man = app.add("manager");
		Host.RunFrames(2);
		System.Reflection.MethodInfo select = typeof(manager).GetMethod("selectsystems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		select.Invoke(man.GetComponent<manager>(), new object[] { "mBot" });
		List<GameObject> sel = RLD.RTObjectSelection.Get.SelectedObjects;
		Assert.Equal(2, sel.Count);
		Assert.Contains(m1, sel);
		Assert.Contains(m2, sel);
		select.Invoke(man.GetComponent<manager>(), new object[] { "Da" });
		Assert.Equal(new List<GameObject> { d }, RLD.RTObjectSelection.Get.SelectedObjects);
		select.Invoke(man.GetComponent<manager>(), new object[] { "" });
		Assert.Equal(4, RLD.RTObjectSelection.Get.SelectedObjects.Count);
	}

	// A Python program run on the robot (its editor's run button does ip.run()), kept alive by a closing loop
	internal static ipython python(GameObject g, string prog, int frames = 5)
	{
		ipython ip = g.GetComponent<ipython>();
		ip.prog = prog + "while True:\n    time.sleep(0.1)\n";
		ip.run();
		Host.RunFrames(frames);
		Assert.True(ip.isrunning());
		return ip;
	}

	[Fact]
	public void codey_rocky_shows_clears_lights_and_drives_from_python_and_has_its_blocks()
	{
		GameObject g = spawn("Codey Rocky");
		codeyrocky r = g.GetComponent<codeyrocky>();
		Assert.Contains("#e000000#Afficher {V:hello}", g.GetComponent<msystem>().getblockdef());
		run();
		python(g, "import codey\nimport rocky\ncodey.show(\"Hi\")\ncodey.setred(255)\ncodey.setblue(128.6)\nrocky.drive(50.5,-20)\n"
			+ "time.sleep(0.3)\ncodey.clear()\ncodey.led.show(0,255,0)\n");
		Assert.Equal("Hi", r.ledmat.curstring);
		Assert.Equal(new Color(1, 0, 128 / 255f), r.led.LineColor);
		Assert.Equal(500, r.val.lspeed);
		Assert.Equal(-200, r.val.rspeed);
		Host.RunFrames(20);
		Assert.Equal("", r.ledmat.curstring);
		Assert.Equal(new Color(0, 1, 0), r.led.LineColor);
	}

	[Fact]
	public void dash_drives_turns_its_head_and_lights_its_eyes_from_python_and_has_its_blocks()
	{
		GameObject g = spawn("Dash");
		dashanddot r = g.GetComponent<dashanddot>();
		Assert.Contains("#e000008#Mot. droit", g.GetComponent<msystem>().getblockdef());
		run();
		python(g, "import dash\ndash.mot(50,-30)\ndash.headangle(dash.dist()-420)\ndash.showeye(7)\n");   // nothing in front: 400 cm
		Assert.Equal(-300f, r.lwheel.motor.targetVelocity);
		Assert.Equal(500f, r.rwheel.motor.targetVelocity);
		Assert.Equal(-20f, r.head.hangle);
		Assert.True(realtime(() => r.eyes.eyes[11].activeSelf));
	}

	[Fact]
	public void tello_takes_off_moves_and_lands_from_python_and_has_its_blocks()
	{
		GameObject g = spawn("Tello");
		dronemanage d = g.GetComponent<dronemanage>();
		Assert.Contains("#e000000#Décoller", g.GetComponent<msystem>().getblockdef());
		run();
		float level = d.requestedflylevel, rot = d.requestedrotation, x = d.gflyx, z = d.gflyz;
		python(g, "import tello\ntello.takeoff()\ntello.up(50)\ntello.down(20)\ntello.turncw(90)\ntello.turnacw(30)\n"
			+ "tello.forward(100)\ntello.backward(40)\ntello.right(30)\ntello.left(10)\ntime.sleep(0.3)\ntello.land()\n", 3);
		Assert.Equal(1, d.fly_takeoff);
		Assert.True(d.motors[0].force > 1.2017f);
		Assert.Equal(level + 3, d.requestedflylevel, 3);   // up 50 cm, down 20 cm (1 unit = 10 cm)
		Assert.Equal(rot + 60, d.requestedrotation, 3);
		Assert.Equal(x + 2, d.gflyx, 2);                   // facing +z: right 3, left 1; forward 10, backward 4
		Assert.Equal(z + 6, d.gflyz, 2);
		Assert.True(app.until(() => d.fly_takeoff == 0, 40));
	}

	[Fact]
	public void angel_and_demon_drives_from_its_sensors_and_shoots_from_python_and_has_its_blocks()
	{
		GameObject g = spawn("Angel and Demon");
		angelanddemon r = g.GetComponent<angelanddemon>();
		Assert.Contains("#e000007#Tirer un projectile", g.GetComponent<msystem>().getblockdef());
		GameObject enemy = new GameObject("enemy");
		enemy.layer = 9;
		enemy.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		enemy.transform.position = g.transform.position + new Vector3(0, 0.5f, 2.5f);
		run();
		python(g, "import aandd\naandd.mot(aandd.disttonotanenemy()/8,aandd.disttoenemy())\naandd.shoot()\n");
		Assert.Equal(100f, r.driving.hjl.motor.targetVelocity);                   // left 400/8
		Assert.InRange(r.driving.hjr.motor.targetVelocity, -22f, -20f);           // right: the enemy 10 cm away
		Assert.True(realtime(() => r.projectilesparents.transform.childCount == 1));
	}

	// A block program (as blockstests builds one): "Quand le programme démarre", the robot's own blocks in a row, then
	// "Attendre 10 secondes" to keep it running; each block is its id and its value slots as text
	internal static iscratch._iS blocks(params (uint id, string[] v)[] own)
	{
		iscratch._iSi b(uint id, int type, string[] v, int after) => new iscratch._iSi { id = id, type = type, name = "", values = new List<string>(v),
			valuesblock = v.Select(x => -1).ToList(), after = after, after2 = -1, after3 = -1, isnum = new List<int>(), varindex = new List<int>(),
			pcvalues = new List<double>(), pccvalues = new List<int>() };
		List<iscratch._iSi> l = new List<iscratch._iSi> { b(0x06000001, iscratch.bt.starter, new string[0], 1) };
		for (int i = 0; i < own.Length; i++)
			l.Add(b(own[i].id, iscratch.bt.regular, own[i].v, i + 2));
		l.Add(b(0x07000001, iscratch.bt.regular, new[] { "", "10", "" }, -1));
		return new iscratch._iS { _iSis = l, _iVis = new List<iscratch._iVi>() };
	}

	// Tello's block "go to the mission pad" hands on to the next block, as its other blocks do
	[Fact]
	public void tello_takes_off_after_its_go_to_the_mission_pad_block()
	{
		GameObject g = spawn("Tello");
		dronemanage d = g.GetComponent<dronemanage>();
		g.GetComponent<interpretor>().myiS = blocks((0xE00000Bu, new[] { "", "50", "", "50", "", "50", "", "m1", "" }),   // mission pad
			(0xE000000u, new[] { "" }));                                                                                  // Décoller
		app.run("click runsim");
		Assert.True(realtime(() => d.fly_takeoff == 1));
	}

	// By blocks: each robot's own blocks (ids from its getblockdef) run with the editor's run button
	[Fact]
	public void codey_dash_tello_and_angel_and_demon_run_their_own_blocks()
	{
		app.signedin("3");
		app.load(3);
		Assert.True(ready());
		string[] names = { "Codey Rocky", "Dash", "Tello", "Angel and Demon" };
		string[] ids = { "#e000000#Afficher", "#e000008#Mot. droit", "#e000000#Décoller", "#e000007#Tirer" };
		(uint, string[])[][] progs = {
			new[] { (0xE000000u, new[] { "", "Hi", "" }) },                                                  // Afficher Hi
			new[] { (0xE000008u, new[] { "", "50", "", "-30", "" }) },                                       // Mot. droit 50% et gauche -30%
			new[] { (0xE000000u, new[] { "" }) },                                                           // Décoller
			new[] { (0xE000008u, new[] { "", "50", "", "20", "" }), (0xE000007u, new[] { "" }) } };          // Mot. 50% et 20%, Tirer
		GameObject[] g = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			g[i] = app.add(names[i]);
			g[i].transform.position = new Vector3(i * 5, 0, 0);
		}
		Host.RunFrames(2);
		for (int i = 0; i < 4; i++)
		{
			Assert.Contains(ids[i], g[i].GetComponent<msystem>().getblockdef());
			g[i].GetComponent<interpretor>().myiS = blocks(progs[i]);
		}
		app.run("click runsim");
		Host.RunFrames(5);
		Assert.All(g, o => Assert.True(o.GetComponent<interpretor>().isrunning()));
		Assert.Equal("Hi", g[0].GetComponent<codeyrocky>().ledmat.curstring);
		dashanddot dash = g[1].GetComponent<dashanddot>();
		Assert.Equal(500f, dash.rwheel.motor.targetVelocity);
		Assert.Equal(-300f, dash.lwheel.motor.targetVelocity);
		dronemanage d = g[2].GetComponent<dronemanage>();
		Assert.Equal(1, d.fly_takeoff);
		Assert.True(d.motors[0].force > 1.2017f);
		angelanddemon a = g[3].GetComponent<angelanddemon>();
		Assert.Equal(100f, a.driving.hjl.motor.targetVelocity);   // left 50% (the wheels turn at twice the power)
		Assert.Equal(-40f, a.driving.hjr.motor.targetVelocity);   // right 20%, the other way round
		Assert.True(realtime(() => a.projectilesparents.transform.childCount == 1));
	}

	// A manager's Python program starts, selects, hides and counts systems by name prefix, reads a property,
	// counts what entered its zone (contactmanager) and keeps the challenge's steps (challengehandle)
	[Fact]
	public void the_manager_runs_a_challenge_over_the_systems_of_the_scene()
	{
		app.signedin("3");
		app.load(3);
		Assert.True(ready());
		GameObject man = app.add("manager");
		GameObject mb = app.add("mBot");
		GameObject da = app.add("Dash");
		GameObject tx = app.add("text3d");
		Host.RunFrames(2);
		man.transform.position = Vector3.zero;
		mb.transform.position = new Vector3(0, 0, -10);
		da.transform.position = new Vector3(20, 0, 0);
		tx.transform.position = new Vector3(-20, 0, 0);
		run();   // (the run starts the programs there are: these come after)
		mb.GetComponent<ipython>().prog = "import mbot\nmbot.mot(50,50)\nwhile True:\n    time.sleep(0.1)\n";
		da.GetComponent<ipython>().prog = "import dash\ndash.mot(50,50)\nwhile True:\n    time.sleep(0.1)\n";
		mb.transform.position = Vector3.zero;   // the mBot enters the manager's zone
		Host.RunFrames(2);
		python(man, "import manager\nmanager.setstepnumbers(2)\nmanager.startsystems(\"mB\")\nmanager.selectsystems(\"Da\")\nmanager.hidesystems(\"text\")\n"
			+ "time.sleep(0.4)\nmanager.endstep(manager.startedsystems(\"mB\"))\n"
			+ "manager.abort(\"c\" + str(manager.numberofobjectscomeintocontact(\"\", \"\")) + \" x\" + str(manager.systemproperty(0, \"Da\")))\n"
			+ "manager.stopsystems(\"mB\")\nmanager.showsystems(\"\")\n", 8);
		Assert.True(mb.GetComponent<ipython>().isrunning());
		Assert.Equal(100f, mb.GetComponent<mbot>().lwheel.motor.targetVelocity);
		Assert.False(da.GetComponent<ipython>().isrunning());
		Assert.Equal(new List<GameObject> { da }, RLD.RTObjectSelection.Get.SelectedObjects);
		Assert.False(tx.GetComponent<text3d>().TM.gameObject.activeSelf);
		Assert.Equal(new[] { false, false }, challengehandle.steps);

		string log = app.run("wait 0.5");
		Assert.Equal(new[] { true, false }, challengehandle.steps);
		Assert.True(challengehandle.aborted);
		Assert.Equal("c1 x2.0", challengehandle.message);
		Assert.Contains("1[x] 2[ ] Perdu : c1 x2.0", log);
		Assert.False(mb.GetComponent<ipython>().isrunning());
		Assert.True(tx.GetComponent<text3d>().TM.gameObject.activeSelf);
	}

	// The challenge shows its steps, its end and its loss with the abort message in a message panel
	[Fact]
	public void the_challenge_shows_its_state_on_the_screen()
	{
		app.signedin("3");
		app.load(3);
		Assert.True(ready());
		GameObject man = app.add("manager");
		Host.RunFrames(2);
		run();
		python(man, "import manager\nmanager.setstepnumbers(1)\nmanager.endstep(1)\ntime.sleep(0.5)\n"
			+ "manager.setstepnumbers(2)\nmanager.endstep(1)\nmanager.abort(\"trop tard\")\n");
		Assert.Contains("message text \"Défi : 1[x] Défi terminé !\"", app.run("show"));
		string s = app.run("wait 0.6") + app.run("show");
		Assert.Contains("message text \"Défi : 1[x] 2[ ] Perdu : trop tard\"", s);
		Assert.DoesNotContain("terminé", s);
	}

	// An mBot driven across the finishing line knocks its cards over and is counted by the line's
	// contact manager (a manager's program ends its challenge on it); reset stands the cards again
	[Fact]
	public void a_robot_crossing_the_finishing_line_is_counted_and_reset_stands_the_cards_again()
	{
		app.signedin("3");
		app.load(3);
		Assert.True(ready());
		GameObject line = app.add("finishingline");
		GameObject man = app.add("manager");
		Host.RunFrames(2);
		// each placed by its position in the object toolbox, in metres (before the mBot comes: it would hide the manager)
		foreach ((GameObject o, string axis, string metres) in new[] { (line, "z", "0.2"), (man, "x", "1") })
		{
			app.select(o);
			app.run("type Canvas/panelobject/objecttoolbox/tab0/position/" + axis + " " + metres);
		}
		GameObject mb = app.add("mBot");
		Assert.Equal(2f, line.transform.position.z, 3);
		finishingline f = line.GetComponent<finishingline>();
		Vector3 p = f.cards[1].transform.position;
		Quaternion q = f.cards[1].transform.rotation;
		mb.GetComponent<ipython>().prog = "import mbot\nmbot.mot(100,100)\nwhile True:\n    time.sleep(0.1)\n";
		man.GetComponent<ipython>().prog = "import manager\nmanager.setstepnumbers(1)\n"
			+ "while manager.numberofobjectscomeintocontact(\"mB\", \"finishingline\") == 0:\n    time.sleep(0.1)\nmanager.endstep(1)\n";
		app.run("click runsim");
		Assert.True(app.until(() => challengehandle.finished, 300));
		Assert.Contains("Défi terminé", app.run("show"));
		app.run("wait 1");
		Assert.True(f.cards[1].transform.position.z > p.z + 0.2f);
		Assert.True(Vector3.Angle(f.cards[1].transform.up, Vector3.up) > 45);   // knocked over: lying, lower
		Assert.True(f.cards[1].transform.position.y < p.y - 0.3f);
		app.run("click stopsim");
		app.run("click resetsim");
		Assert.Equal(p, f.cards[1].transform.position);
		Assert.Equal(q, f.cards[1].transform.rotation);
	}

	// The five robots with their extension data (Codey's sensor angle, the mBot's colour) and programs, in a scene
	// saved and loaded again, then cloned
	[Fact]
	public void the_robots_come_back_from_a_saved_scene_and_are_cloned_with_their_data()
	{
		string[] names = { "mBot", "Codey Rocky", "Dash", "Tello", "Angel and Demon" };
		app.signedin("3");
		app.load(3);
		Assert.True(ready());
		for (int i = 0; i < names.Length; i++)
		{
			GameObject g = app.add(names[i]);
			g.transform.position = new Vector3(i * 5, 0, 0);
			g.GetComponent<ipython>().prog = "# " + names[i] + "\n";
		}
		Host.RunFrames(2);
		Object.FindObjectOfType<codeyrocky>().radialsliderrotatesensors.Value = 45;
		Object.FindObjectOfType<mbot>().OnColorChanged(new Color32(255, 0, 0, 255));
		byte[] scene = talsaromain.projecttobytes();

		app.load(3);
		Assert.True(ready());
		Assert.Empty(Object.FindObjectsOfType<msystem>());
		List<int> devices = new List<int>(), medias = new List<int>();
		Assert.True(talsaromain.bytestoproject(scene, ref devices, ref medias) >= 0);
		msystem[] all() => Object.FindObjectsOfType<msystem>();
		Assert.True(app.until(() => all().Length == 5 && all().All(m => m.deferedload == null)));
		Assert.Equal(names.OrderBy(n => n), all().Select(m => m.internalname).OrderBy(n => n));
		foreach (msystem m in all())
			Assert.Equal("# " + m.internalname + "\n", m.GetComponent<ipython>().prog);
		Assert.Equal(45f, Object.FindObjectOfType<codeyrocky>().radialsliderrotatesensors.Value);
		Transform cyl = Object.FindObjectOfType<processsensor>().sensorcylinder.transform;   // the loaded angle turns the sensors
		Assert.InRange(Quaternion.Angle(cyl.localRotation, Quaternion.Euler(267, 0, 0)), 0, 0.1f);
		Color32 red = new Color32(255, 0, 0, 255);
		Color32 colour(mbot b) => (Color32)b.transform.Find("(vup#1)mBot.a").GetComponent<Renderer>().material.GetColor("_Color");
		Assert.Equal(red, colour(Object.FindObjectOfType<mbot>()));

		RLD.RTObjectSelection.Get.SetSelectedObjects(all().Select(m => m.gameObject).ToList(), false);
		Host.RunFrames(2);
		app.run("click cloneobject");
		Host.RunFrames(3);
		Assert.Equal(10, all().Length);
		Assert.All(Object.FindObjectsOfType<codeyrocky>(), c => Assert.Equal(45f, c.radialsliderrotatesensors.Value));
		Assert.All(Object.FindObjectsOfType<mbot>(), b => Assert.Equal(red, colour(b)));
		Assert.Equal(2, all().Count(m => m.internalname == "Angel and Demon" && m.GetComponent<ipython>().prog == "# Angel and Demon\n"));
	}
}
