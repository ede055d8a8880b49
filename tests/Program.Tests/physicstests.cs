using System.Linq;
using UnityEngine;
using Xunit;

// Issue 16: plain physics in the stand-in: bodies fall and rest on the floor, wheels roll their robot, a drone's motors lift it
public class physicstests
{
	const string tb = "Canvas/panelobject/objecttoolbox/";

	// An object from the editor's library, clicked in the view to select it, its position typed in metres in the toolbox
	static GameObject add(string name, string axis = null, string metres = null)
	{
		app.run("click Canvas/edittoolbox/library/" + name);
		app.settle();
		GameObject g = Object.FindObjectsOfType<msystem>().Last(m => m.internalname == name).gameObject;
		Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position + new Vector3(0, 0.3f, 0));
		app.run(System.FormattableString.Invariant($"mouse {p.x} {p.y}"));
		app.run("press");
		app.run("release");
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
	public void job1_a_raised_cube_falls_and_rests_on_the_floor_and_reset_puts_it_back()
	{
		editor();
		GameObject c = add("cube", "y", "0.3");
		Assert.Equal(3f, c.transform.position.y, 3);
		app.run("click runsim");
		app.run("wait 0.3");
		Assert.InRange(c.transform.position.y, 0.6f, 2.9f);
		app.run("wait 1");
		Assert.Equal(0.5f, c.transform.position.y, 2);   // the unit cube on the floor
		app.run("click stopsim");
		app.run("click resetsim");
		Assert.Equal(3f, c.transform.position.y, 3);
	}
}
