using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The program editors' common opening, for the block and Python tests
static class programeditor
{
	// The scene editor, an mBot from the library selected, and Programmer clicked with the given editor chosen
	// (progdropdown 1: blocks ("Scratch"), 2: Python); returns the mBot
	internal static GameObject open(int progmode)
	{
		GameObject g = mbot();
		app.run($"choose progdropdown {progmode}");
		app.run("click editprog");
		return g;
	}

	// The scene editor, an mBot from the library selected with the mouse
	internal static GameObject mbot()
	{
		app.run("release");
		iseditor.disable = false;
		app.signedin("3");
		app.load(3);
		app.settle();
		app.run("click mBot");
		app.settle();
		GameObject g = GameObject.Find("mBot(Clone)");
		app.select(g);
		return g;
	}
}

// Block programs edited with the mouse in the block editor, saved and loaded with the object, run on the mBot
public class blockstests
{

	// The scene editor, an mBot from the library selected, and its block editor opened (Programmer with "Scratch")
	static GameObject openblocks()
	{
		GameObject g = programeditor.open(1);
		Host.RunFrames(2);
		return g;
	}

	// Where a string of the block canvas was drawn, in mouse coordinates (the last one of that text)
	static Vector2 at(string text)
	{
		var d = RendaVel.Runtime.Drawing.Graphics.drawn.Last(x => x.text.StartsWith(text));
		return new Vector2(d.x, Screen.height - d.y);
	}

	// Drags the block whose text starts so, by (dx, dy) with the mouse
	static void drag(string text, float dx, float dy)
	{
		Vector2 p = at(text);
		app.run($"mouse {p.x:0} {p.y:0}");
		app.run("press");
		app.run($"mouse {p.x + dx / 2:0} {p.y + dy / 2:0}");
		app.run($"mouse {p.x + dx:0} {p.y + dy:0}");
		app.run("release");
	}

	static void clickat(string text)
	{
		Vector2 p = at(text);
		app.run($"mouse {p.x:0} {p.y:0}");
		app.run("press");
		app.run("release");
	}

	// The starter "Quand ..." placed in the program, then the mBot's motor block attached under it
	static void startermotor(string starter)
	{
		clickat("Evènements");
		drag(starter, 1155, -335);
		clickat("mBot");
		drag("Mot. droit", 1155, at(starter).y - 45 - at("Mot. droit").y);
	}

	[Fact]
	public void the_editor_opens_for_the_mbot_with_the_base_and_mbot_blocks()
	{
		openblocks();
		string s = app.run("show");
		Assert.Contains("blockcanvas canvas", s);
		Assert.Contains("\"Contrôle\"", s);
		Assert.Contains("\"mBot\"", s);
		Assert.Contains("\"Quand le programme démarre\"", s);
		clickat("mBot");
		Assert.Contains("\"Led droite R\"", app.run("show"));
		Assert.InRange(Screen.height - at("Mot. droit").y, 0, 30);   // the category's first block at the palette's top
	}

	[Fact]
	public void a_program_built_with_the_mouse_drives_the_mbot_wheels_until_stopped()
	{
		GameObject g = openblocks();
		interpretor inter = g.GetComponent<interpretor>();
		startermotor("Quand le programme");
		Assert.Equal(2, inter.myiS._iSis.Count);
		Assert.Equal(1, inter.myiS._iSis[0].after);
		clickat("100");
		app.run("type valfield 50");
		Assert.Equal("50", inter.myiS._iSis[1].values[3]);
		app.run("click runsim");
		app.run("click scratchtoolbox/runprog");
		Host.RunFrames(5);
		mbot r = g.GetComponent<mbot>();
		Assert.Equal(200f, r.rwheel.motor.targetVelocity);
		Assert.Equal(100f, r.lwheel.motor.targetVelocity);
		Assert.True(inter.isrunning());
		app.run("click scratchtoolbox/stopprog");
		Assert.False(inter.isrunning());
	}

	[Fact]
	public void a_key_block_reacts_to_a_key_held_in_the_console()
	{
		GameObject g = openblocks();
		startermotor(" est pressée");
		app.run("click runsim");
		app.run("click scratchtoolbox/runprog");
		mbot r = g.GetComponent<mbot>();
		Host.RunFrames(3);
		Assert.Equal(0f, r.lwheel.motor.targetVelocity);
		app.run("keydown Space");
		Host.RunFrames(3);
		Assert.Equal(200f, r.lwheel.motor.targetVelocity);
		app.run("keyup Space");
	}

	[Fact]
	public void the_program_is_saved_and_loaded_in_its_hex_form_and_the_editor_closes()
	{
		GameObject g = openblocks();
		interpretor inter = g.GetComponent<interpretor>();
		startermotor("Quand le programme");
		string saved = "";
		iseditor.iS_save(ref inter.myiS, ref saved);
		Assert.StartsWith("49005300430052004100540043004800", saved);
		iscratch._iS loaded = new iscratch._iS { _iSis = new List<iscratch._iSi>(), _iVis = new List<iscratch._iVi>() };
		Assert.True(iseditor.iS_load(g, ref loaded, saved) >= 0);
		Assert.Equal(2, loaded._iSis.Count);
		string again = "";
		iseditor.iS_save(ref loaded, ref again);
		Assert.Equal(saved, again);
		app.run("click exitscratch");
		Assert.False(Object.FindObjectOfType<talsaromain>().iscratcheditor.gameObject.activeSelf);
	}

	// What the screen draws: the program dropdown locked once the mBot has a program (choose refuses it), the body colour
	[Fact]
	public void show_lists_the_locked_program_dropdown_which_choose_refuses_and_the_body_colour()
	{
		openblocks();
		startermotor("Quand le programme");
		app.run("click exitscratch");
		app.settle();
		Assert.Contains("progdropdown dropdown 1 \"Scratch\" [Manuel|Scratch|Python] (disabled)", app.run("show"));
		Assert.Contains("progdropdown is disabled", app.run("choose progdropdown 2"));
		Assert.Equal(1, Object.FindObjectOfType<talsaromain>().progdropdown.value);
		app.run("click setiostab");
		Assert.Contains("ios/anytime/bodycolor image RGBA(0.200, 0.502, 0.902, 1.000)", app.run("show"));
	}

	// A click over the UI doesn't reach the 3D view: with the mouse left over the empty scene, the mBot stays selected
	[Fact]
	public void a_click_on_a_button_leaves_the_mbot_selected()
	{
		GameObject g = programeditor.mbot();
		Assert.Equal(new[] { g }, RLD.RTObjectSelection.Get.SelectedObjects);
		app.run("mouse 2 2");
		app.run("click fittoview");
		app.run("press");
		app.run("release");
		Assert.Equal(new[] { g }, RLD.RTObjectSelection.Get.SelectedObjects);
	}

	[Fact]
	public void blocks_nest_in_a_loop_are_deleted_by_dragging_back_variables_are_added_and_renamed_and_the_modes_switch()
	{
		GameObject g = openblocks();
		interpretor inter = g.GetComponent<interpretor>();
		drag("Quand le programme", 1155, -335);
		Assert.Single(inter.myiS._iSis);
		clickat("Contrôle");
		drag("Répéter", 1155, at("Quand le programme").y - 45 - at("Répéter").y);
		clickat("mBot");
		drag("Mot. droit", 1155 + 30, at("Répéter").y - 45 - at("Mot. droit").y);
		var s = inter.myiS._iSis;
		Assert.Equal(3, s.Count);
		Assert.Equal((1, -1), (s[0].after, s[1].after));
		Assert.Equal((2, 1, 2), (s[1].after2, s[2].before, s[2].beforearea));
		Assert.Equal(s[1].enclosedlevel + 1, s[2].enclosedlevel);
		drag("Quand le programme", -1155, 0);
		Assert.Empty(inter.myiS._iSis);
		clickat("Variables");
		clickat("+");
		app.run("type variablename vitesse");
		app.run("click addaviableok");
		Assert.Equal("vitesse", Assert.Single(inter.myiS._iVis).name);
		clickat("...");
		app.run("type editvariablename allure");
		app.run("click editaviableok");
		Assert.Equal("allure", Assert.Single(inter.myiS._iVis).name);
		app.run("click onblockandscript");
		Assert.Equal(0, iseditor.progmode);
		Assert.True(GameObject.Find("blockcanvas") && GameObject.Find("scriptpanel"));
		app.run("click onscript");
		Assert.Equal(1, iseditor.progmode);
		Assert.False(GameObject.Find("blockcanvas"));
		app.run("click onblock");
		Assert.Equal(2, iseditor.progmode);
		Assert.True(GameObject.Find("blockcanvas"));
		Assert.False(GameObject.Find("scriptpanel"));
	}

	// A block whose value slots hold numbers (v) or other blocks (b, -1 for none)
	static iscratch._iSi blk(uint id, double[] v, int[] b)
	{
		return new iscratch._iSi { id = id, pcvalues = new List<double>(v), valuesblock = new List<int>(b), values = new List<string>() };
	}

	[Fact]
	public void the_interpretor_computes_arithmetic_comparisons_and_variables()
	{
		interpretor inter = new GameObject("i").AddComponent<interpretor>();
		iscratch._iS s = new iscratch._iS { _iSis = new List<iscratch._iSi>(), _iVis = new List<iscratch._iVi>() };
		s._iVis.Add(new iscratch._iVi { name = "x", value = 7, isnum = 1 });
		s._iSis.Add(blk(0x0FFF0003, new double[] { 0, 0 }, new[] { -1, 1 }));          // Afficher (slot 1)
		s._iSis.Add(blk(0x08000002, new double[] { 2, 0, 0 }, new[] { -1, -1, 2 }));   // 2 + (...)
		s._iSis.Add(blk(0x08000004, new double[] { 0, 0, 4 }, new[] { 3, -1, -1 }));   // (...) * 4
		s._iSis.Add(blk(0x08000003, new double[] { 0, 0, 1 }, new[] { 4, -1, -1 }));   // x - 1
		s._iSis.Add(blk(0x10000001, new double[0], new int[0]));                       // x
		Assert.Equal(26, inter.computevalue(ref s, 0, 1));
		s._iSis[3] = blk(0x08000005, new double[] { 0, 0, 0 }, new[] { 4, -1, -1 }); // x / 0 gives 0
		Assert.Equal(2, inter.computevalue(ref s, 0, 1));
		var cmp = typeof(interpretor).GetMethod("computebvalue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		int b(uint id, double l, double r)
		{
			s._iSis[1] = blk(id, new double[] { l, 0, r }, new[] { -1, -1, -1 });
			object[] a = { s, 0u, 1u };
			return (int)cmp.Invoke(inter, a);
		}
		Assert.Equal(1, b(0x08000006, 1, 2));
		Assert.Equal(0, b(0x08000006, 2, 2));
		Assert.Equal(1, b(0x08000007, 2, 2));
		Assert.Equal(0, b(0x08000008, 2, 3));
		Assert.Equal(1, b(0x08000008, 3, 2));
	}

	// A program block: its id, type (iscratch.bt), value slots as text (v) or blocks (b, -1 for none), the blocks after and inside it
	static iscratch._iSi block(uint id, int type, string[] v, int[] b = null, int after = -1, int after2 = -1, int after3 = -1)
	{
		return new iscratch._iSi { id = id, type = type, name = "", values = new List<string>(v), valuesblock = b != null ? new List<int>(b) : v.Select(x => -1).ToList(),
			after = after, after2 = after2, after3 = after3, isnum = new List<int>(), varindex = new List<int>(), pcvalues = new List<double>(), pccvalues = new List<int>() };
	}

	// "Mettre <var> à <value or block>"
	static iscratch._iSi set(string var, string value, int valueblock = -1, int after = -1)
	{
		return block(0x10000000, iscratch.bt.regular, new[] { "", var, "", value }, new[] { -1, -1, -1, valueblock }, after);
	}

	static iscratch._iS program(string[] vars, params iscratch._iSi[] blocks)
	{
		return new iscratch._iS { _iSis = blocks.ToList(), _iVis = vars.Select(n => new iscratch._iVi { name = n }).ToList() };
	}

	[Fact]
	public void runsim_runs_a_program_that_waits_prints_the_distance_and_lights_the_leds_from_the_line_sensors()
	{
		app.run("release");
		app.signedin("3");
		app.load(3);
		Assert.True(app.until(() => !talsaromain.interactdisabled, 600));
		GameObject g = app.add("mBot");
		Host.RunFrames(2);
		mbot r = g.GetComponent<mbot>();
		msystem m = g.GetComponent<msystem>();
		interpretor inter = g.GetComponent<interpretor>();
		GameObject wall = new GameObject("wall");
		wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
		wall.transform.position = g.transform.position + new Vector3(0, 0.4f, 3);
		GameObject line = app.add("strip");              // the library's strip, under the left line sensor only
		line.transform.localScale = new Vector3(0.1f, 1, 0.5f);
		line.transform.position = g.transform.position + new Vector3(-0.15f, 0.01f, 0.6f);
		string[] green = { "", "0", "", "100", "", "0", "" }, red = { "", "100", "", "0", "", "0", "" };
		inter.myiS = program(new string[0],
			block(0x06000001, iscratch.bt.starter, new string[0], after: 1),          // 0 Quand le programme démarre
			block(0x0FFF0001, iscratch.bt.regular, new[] { "" }, after: 2),           // 1 Ouvrir la console
			block(0x07000001, iscratch.bt.regular, new[] { "", "1", "" }, after: 3),  // 2 Attendre 1 secondes
			block(0x0FFF0003, iscratch.bt.regular, new[] { "", "" }, new[] { -1, 4 }, 5), // 3 Afficher (4)
			block(0x0E000000, iscratch.bt.value, new string[0]),                      // 4 Distance capteur us
			block(0x07000004, iscratch.bt.ifelse, new[] { "", "", "" }, new[] { -1, 6, -1 }, 9, 7, 8), // 5 Si (6) alors 7 autrement 8
			block(0x0E000001, iscratch.bt.bvalue, new string[0]),                     // 6 Capteur de ligne droit
			block(0x0E000009, iscratch.bt.regular, green),                            // 7 Led droite verte
			block(0x0E000009, iscratch.bt.regular, red),                              // 8 Led droite rouge
			block(0x07000004, iscratch.bt.ifelse, new[] { "", "", "" }, new[] { -1, 10, -1 }, -1, 11, 12),
			block(0x0E000002, iscratch.bt.bvalue, new string[0]),                     // 10 Capteur de ligne gauche
			block(0x0E00000A, iscratch.bt.regular, green),
			block(0x0E00000A, iscratch.bt.regular, red));
		app.run("click runsim");
		int t = System.Environment.TickCount;
		Host.RunFrames(5);
		Assert.True(inter.isrunning());
		Assert.True(m.miniconsole.activeSelf);
		Assert.Equal("", m.console.text);
		Assert.Equal(Color.black, r.ledr.material.GetColor("_Color"));
		Assert.True(app.until(() => m.console.text.Length > 0, 300));
		Assert.True(System.Environment.TickCount - t >= 950);
		Assert.InRange(r.us.distance, 15, 16);
		Assert.Equal(r.us.distance.ToString("0.0000") + "\n", m.console.text);
		Host.RunFrames(3);
		Assert.Equal(new Color(0, 1, 0), r.ledr.material.GetColor("_Color"));
		Assert.Equal(new Color(1, 0, 0), r.ledl.material.GetColor("_Color"));
	}

	[Fact]
	public void the_interpretor_repeats_n_times_repeats_until_branches_and_sets_variables()
	{
		GameObject o = new GameObject("i");
		o.AddComponent<msystem>();
		interpretor inter = o.AddComponent<interpretor>();
		int plus = 0x08000002, eq = 0x08000007;
		inter.myiS = program(new[] { "x", "n", "a", "b" },
			block(0x06000001, iscratch.bt.starter, new string[0], after: 1),          // 0 Quand le programme démarre
			block(0x07000007, iscratch.bt.loop, new[] { "", "5", "" }, after: 3, after2: 2), // 1 Répéter 5 fois
			set("x", "", 11),                                                         // 2   x = x + 2
			block(0x07000006, iscratch.bt.loop, new[] { "", "", "" }, new[] { -1, 13, -1 }, 5, 4), // 3 Répéter jusqu'à n > 2
			set("n", "", 15),                                                         // 4   n = n + 1
			block(0x07000004, iscratch.bt.ifelse, new[] { "", "", "" }, new[] { -1, 16, -1 }, 8, 6, 7), // 5 Si x = 10
			set("a", "1"), set("a", "2"),                                             // 6, 7
			block(0x07000004, iscratch.bt.ifelse, new[] { "", "", "" }, new[] { -1, 17, -1 }, -1, 9, 10), // 8 Si x = 11
			set("b", "1"), set("b", "2"),                                             // 9, 10
			block((uint)plus, iscratch.bt.value, new[] { "", "", "2" }, new[] { 12, -1, -1 }), // 11 x + 2
			block(0x10000001, iscratch.bt.value, new string[0]),                      // 12 x
			block(0x08000008, iscratch.bt.bvalue, new[] { "", "", "2" }, new[] { 14, -1, -1 }), // 13 n > 2
			block(0x10000002, iscratch.bt.value, new string[0]),                      // 14 n
			block((uint)plus, iscratch.bt.value, new[] { "", "", "1" }, new[] { 14, -1, -1 }), // 15 n + 1
			block((uint)eq, iscratch.bt.bvalue, new[] { "", "", "10" }, new[] { 12, -1, -1 }), // 16 x = 10
			block((uint)eq, iscratch.bt.bvalue, new[] { "", "", "11" }, new[] { 12, -1, -1 })); // 17 x = 11
		inter.run();
		Host.RunFrames(30);
		Assert.Equal(new double[] { 10, 3, 1, 2 }, inter.myiS._iVis.Select(v => v.value));
	}
}
