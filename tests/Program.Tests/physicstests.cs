using System.Linq;
using UnityEngine;
using Xunit;

// Plain physics in the stand-in: bodies fall and rest on the floor, wheels roll their robot, a drone's motors lift it
public class physicstests
{
	const string tb = "Canvas/panelobject/objecttoolbox/";

	// An object from the editor's library, clicked in the view to select it, its position typed in metres in the toolbox
	static GameObject add(string name, string axis = null, string metres = null)
	{
		app.deselect();
		GameObject g = app.add(name);
		app.select(g);
		// The toolbox edits the selection, so exactly this object must be selected.
		Assert.Equal(g, Assert.Single(talsaromain.selectedObjects));
		if (axis != null)
			app.run("type " + tb + "tab0/position/" + axis + " " + metres);
		return g;
	}

	static void editor()
	{
		app.signedin("3");
		talsaromainmenu.mode = 0;
		app.load(3);
		app.settle();
	}

	[Fact]
	public void a_raised_cube_falls_and_rests_on_the_floor_and_reset_puts_it_back()
	{
		editor();
		GameObject c = add("cube", "y", "0.3");
		Assert.Equal(3f, c.transform.position.y, 3);
		app.run("click runsim");
		app.run("wait 0.3");
		// After 0.3 s the cube has left 3 but not yet landed.
		Assert.InRange(c.transform.position.y, 0.6f, 2.9f);
		app.run("wait 1");
		Assert.Equal(0.5f, c.transform.position.y, 2);   // the unit cube on the floor
		app.run("click stopsim");
		app.run("click resetsim");
		Assert.Equal(3f, c.transform.position.y, 3);
	}

	// 100%: 200°/s on wheels of radius 0.3, 1.05 units (10.5 cm) a second; 1.3 between the wheels
	[Fact]
	public void an_mbot_drives_by_hand_turns_from_python_and_drives_to_a_cube_from_blocks()
	{
		editor();
		// 0.5 m puts the cube 5 units ahead on z.
		add("cube", "z", "0.5");
		GameObject g = add("mBot");
		mbot r = g.GetComponent<mbot>();
		app.run("click runsim");
		app.run("click setiostab");
		app.run("click autoimage/setmanual");
		app.run("click onlink");
		// At full power for 0.5 s the robot covers 1.05 × 0.5 ≈ 0.53 units, straight along z.
		app.run("slide sclm 1");
		app.run("wait 0.5");
		Assert.InRange(g.transform.position.z, 0.45f, 0.6f);
		Assert.Equal(0f, g.transform.position.x, 2);
		app.run("click manualimage/setauto");
		app.run("click stopsim");
		app.run("click resetsim");
		Assert.Equal(Vector3.zero, g.transform.position);

		app.run("choose progdropdown 2");
		app.run("click editprog");
		app.run("wait 0.3");
		app.run("type pythonprog \"import mbot\\nmbot.mot(100,-100)\\nwhile True:\\n    time.sleep(0.1)\\n\"");
		app.run("click runsim");
		app.run("click pythontoolbox/runprog");
		app.run("wait 1");
		// Wheels at ±1.05 units/s, 1.3 apart, turn the robot at 2 × 1.05 / 1.3 ≈ 1.6 rad/s, about
		// 93° in one second.
		Assert.InRange(Mathf.DeltaAngle(0, g.transform.eulerAngles.y), -100, -80);   // 1.6 rad/s, in place
		Assert.InRange(g.transform.position.magnitude, 0, 0.05f);
		app.run("click pythontoolbox/stopprog");
		app.run("click stopsim");
		app.run("click resetsim");
		// The Python program is cleared so it doesn't run alongside the block program next.
		app.run("type pythonprog \"\"");
		app.run("click exitpython");

		// Both motors at 100 for one second move the robot 1.05 units forward.
		g.GetComponent<interpretor>().myiS = robottests.blocks((0xE000008u, new[] { "", "100", "", "100", "" }));
		app.run("click runsim");
		int d = r.us.distance;   // 36 cm from the sensor to the cube
		app.run("wait 1");
		Assert.InRange(g.transform.position.z, 0.95f, 1.15f);
		// 1.05 units is about 10.5 cm, so the sensor reading drops by roughly that much.
		Assert.InRange(r.us.distance, d - 12, d - 9);
		Assert.Contains("textdistance text \"" + r.us.distance + " cm\"", app.run("show"));
	}

	// A device made in the device editor (Premium): a body on two motorised wheels named left and right (cylinders of
	// radius 0.5 laid along x, 0.6 to each side, 0.3 down), saved on the server
	static void car(string name)
	{
		app.signedin("2");
		app.load(4);
		app.run("click basicbody");
		GameObject b = talsarodeviceeditor.mdevices[0].o;
		b.GetComponent<midevice>().devicename = "Car";
		foreach (string side in new[] { "left", "right" })
		{
			devicetests.select(b);
			app.run("click Canvas/library/basicwheel");
			// The frames let the new wheel appear as the last entry of mdevices before it is
			// named.
			Host.RunFrames(3);
			talsarodeviceeditor.mdevices.Last().o.GetComponent<misubdevice>().subdevicename = side;
		}
		foreach (subbasicwheel w in b.GetComponentsInChildren<subbasicwheel>())
		{
			w.transform.localPosition = new Vector3(w.GetComponent<misubdevice>().subdevicename == "left" ? -0.6f : 0.6f, -0.3f, 0);
			w.transform.localRotation = Quaternion.Euler(0, 0, -90);
			w.transform.localScale = new Vector3(1, 0.2f, 1);
			w.usemotor = true;
			// refresh applies the changed transform and motor setting to the subsystem.
			w.GetComponent<msubsystem>().refresh();
		}
		talsarodeviceeditor ed = Object.FindObjectOfType<talsarodeviceeditor>();
		// Saving only works once the toolbox is back, so this waits for it in real time.
		Assert.True(robottests.realtime(() => ed.toolbox.activeInHierarchy, 8000));
		app.run("click save");
		app.pick(name);
		Assert.True(robottests.realtime(() => ed.msgs[1].activeSelf, 8000)); // saveok
	}

	[Fact]
	public void dash_angel_and_demon_and_a_custom_device_drive_forward_from_their_programs()
	{
		car("car16");
		editor();
		GameObject dash = add("Dash", "x", "-0.5");
		GameObject aandd = add("Angel and Demon", "x", "0.5");
		// The saved device can only be clicked once the library has loaded it from the server.
		Assert.True(app.until(() => misystems.prefabs != null && System.Array.Exists(misystems.prefabs, p => p.UnityPrefab.name == "car16")));
		app.run("click Canvas/edittoolbox/library/car16");
		Assert.True(app.until(() => Object.FindObjectOfType<substub>() != null && Object.FindObjectOfType<substub>().GetComponentsInChildren<subbasicwheel>().Length == 2));
		GameObject dev = Object.FindObjectOfType<substub>().gameObject;
		Host.RunFrames(5);

		dash.GetComponent<interpretor>().myiS = robottests.blocks((0xE000008u, new[] { "", "100", "", "100", "" }));
		aandd.GetComponent<ipython>().prog = "import aandd\naandd.mot(100,100)\nwhile True:\n    time.sleep(0.1)\n";
		dev.GetComponent<ipython>().prog = "import car\ncar.left.setpower(100)\ncar.right.setpower(100)\nwhile True:\n    time.sleep(0.1)\n";
		app.run("click runsim");
		app.run("wait 1");
		Assert.InRange(dash.transform.position.z, 3.5f, 4.5f);    // 1000°/s on wheels of 0.25: 4.4 a second
		Assert.InRange(aandd.transform.position.z, 0.8f, 1.1f);   // 200°/s on wheels of 0.3
		Assert.InRange(dev.transform.position.z, 2.5f, 3.2f);     // 360°/s on wheels of 0.5
		// -0.5 m and 0.5 m start the robots at x = -5 and 5; they must not drift sideways.
		Assert.Equal(-5f, dash.transform.position.x, 1);
		Assert.Equal(5f, aandd.transform.position.x, 1);
		Assert.Equal(0f, dev.transform.position.x, 1);
	}

	// Tello's altitude 1 m is 10 units above its resting level; it starts 1 m to the left of the manager's zone, where it lands
	[Fact]
	public void tello_takes_off_turns_moves_and_lands_in_the_managers_zone()
	{
		editor();
		// -1 m is x = -10.
		GameObject g = add("Tello", "x", "-1");
		app.run("click Canvas/edittoolbox/library/manager");
		GameObject man = Object.FindObjectOfType<manager>().gameObject;
		dronemanage d = g.GetComponent<dronemanage>();
		g.GetComponent<ipython>().prog = "import tello\ntello.takeoff()\ntime.sleep(5)\ntello.turncw(90)\ntime.sleep(2.5)\ntello.forward(100)\n"
			+ "time.sleep(4)\ntello.land()\nwhile True:\n    time.sleep(0.1)\n";
		app.run("click runsim");
		app.run("click setiostab");
		app.run("wait 5");
		Assert.Matches("high text \"(1\\.0|0\\.9[5-9])", app.run("show"));
		// Resting at 0.3, one metre up is 10.3; the range allows for settling.
		Assert.InRange(g.transform.position.y, 10f, 10.8f);
		app.run("wait 2.5");
		Assert.Contains("rot text \"90deg\"", app.run("show"));
		app.run("wait 4");
		// After turning 90° clockwise from +z, moving forward 100 cm is 10 units along +x, from
		// -10 to 0.
		Assert.Equal(0f, g.transform.position.x, 0);
		// Still in the air, nothing has entered the zone yet.
		Assert.Empty(man.GetComponent<contactmanager>().entered);
		// Landed means the altitude text reads 0.00m and the motors are off.
		Assert.True(app.until(() => d.high.text.StartsWith("0.00m") && d.motors[0].force == 0, 300));
		Assert.Equal(0.3f, g.transform.position.y, 2);
		Assert.Equal(new[] { g }, man.GetComponent<contactmanager>().entered);
	}
}
